using UnityEngine;
using GameObjectExtensions;
using System.Collections;
using System.Collections.Generic;
using MiniJSON;
using PRIROVEL.Engine;
using GameRequest;
using UnityEngine.UI;

/// <summary>
/// タイトル
/// </summary>
public class Title : PFScene {

	public enum StartOption {
		None,
		Authorize,				// 認証
		Maintenance,			// メンテナンス
		Update,					// アップデート
		DownloadMaster,			// リソース更新
		DownloadData			// リソースダウンロード
	}

	private StartOption option = StartOption.None;
	public StartOption Option {
		get { return option; }
		set { option = value; }
	}

	private long masterVersionNoAssigne = 0;
	public long MasterVersionNoAssigne {
		get { return masterVersionNoAssigne; }
		set { masterVersionNoAssigne = value; }
	}

	private string masterDownloadUrlAssigne = string.Empty;
	public string MasterDownloadUrlAssigne {
		get { return masterDownloadUrlAssigne; }
		set { masterDownloadUrlAssigne = value; }
	}

	private string manifestDownloadUrlAssigne = string.Empty;
	public string ManifestDownloadUrlAssigne {
		get { return manifestDownloadUrlAssigne; }
		set { manifestDownloadUrlAssigne = value; }
	}

	private string manifestDownloadUrlForRawFileAssigne = string.Empty;
	public string ManifestDownloadUrlForRawFileAssigne {
		get { return manifestDownloadUrlForRawFileAssigne; }
		set { manifestDownloadUrlForRawFileAssigne = value; }
	}

	private long manifestVersionNoAssigne = 0;
	public long ManifestVersionNoAssigne {
		get { return manifestVersionNoAssigne; }
		set { manifestVersionNoAssigne = value; }
	}

	private long manifestVersionNoForRawFileAssigne = 0;
	public long ManifestVersionNoForRawFileAssigne {
		get { return manifestVersionNoForRawFileAssigne; }
		set { manifestVersionNoForRawFileAssigne = value; }
	}

	private string maintenanceMessageAssigne = string.Empty;
	public string MaintenanceMessageAssigne {
		get { return maintenanceMessageAssigne; }
		set { maintenanceMessageAssigne = value; }
	}

	private string masterDownloadUrl = string.Empty;
	private long masterVersionNo = 0;

	private string manifestDownloadUrl = string.Empty;
	private long manifestVersionNo = 0;
	private string manifestDownloadUrlForRawFile = string.Empty;
	private long manifestVersionNoForRawFile = 0;

	private bool tapGard = false;
	private bool isFirst = true;
	private bool inReview = true;

	private Button nextButtonComponent = null;
	private Button leftButtonComponent = null;
	private Button rightButtonComponent = null;
	private Button centerButtonComponent = null;

	private GameObject startGame		= null;
	private Animator startGameAnimator	= null;

	/// <summary>
	/// 終了時に呼ばれる
	/// </summary>
	public virtual void OnDestroy() {
	}

	/// <summary>
	/// 画面表示切り替えアンドロイドの表示リサイズが無い場合用
	/// </summary>
	private void NotScreenResizeAndroidSetting() {

		if (Application.platform != RuntimePlatform.Android) {
			return;
		}
		AndroidJNI.AttachCurrentThread();
		AndroidJNI.PushLocalFrame(0);

		try {
			using (AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
				using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity")) {
					activity.Call("runOnUiThread", new AndroidJavaRunnable (RunOnUiThread));
				}
			}
		} catch (System.Exception e) {
			Debug.LogError (e.Message);
		} finally {
			AndroidJNI.PopLocalFrame (System.IntPtr.Zero);
		}
	}

	/// <summary>
	/// 画面表示モードを変更する処理
	/// </summary>
	private void RunOnUiThread() {
		using (AndroidJavaClass unityPlayer = new AndroidJavaClass ("com.unity3d.player.UnityPlayer")) {
			using (AndroidJavaObject activity = unityPlayer.GetStatic<AndroidJavaObject> ("currentActivity")) {
				using (AndroidJavaObject window = activity.Call<AndroidJavaObject> ("getWindow")) {
					window.Call ("setSoftInputMode", 0x00000030);
				}
			}
		}
	}

	/// <summary>
	/// GooglePlayボタンが押された
	/// </summary>
	private void OnTapGooglePlayButton() {
		if (GPGSUtil.IsSignIn() == true) {
			GPGSUtil.SignOut();
			GameObject signinText = base.gameObject.FindChildRecursively ("SigninText");
			if (signinText != null) {
				signinText.SetActive (false);
			}
		} else {
			GameObject button = base.gameObject.FindChild ("Google").FindChild ("Button");
			button.GetComponent<Button> ().interactable = false;
			GPGSUtil.SignIn (siginInCallback);
		}
	}

	private void siginInCallback(bool _isSuccess) {
		GameObject button = base.gameObject.FindChild ("Google").FindChild ("Button");
		button.GetComponent<Button> ().interactable = true;
		if (_isSuccess == true) {
			GameObject signinText = base.gameObject.FindChildRecursively ("SigninText");
			if (signinText != null) {
				signinText.SetActive (true);
			}
		}
	}

	/// <summary>
	/// Start this instance.
	/// </summary>
	public virtual void Start () {

		SingletonBehaviour<ResourceManager>.Instance.UnloadAll ();
		if (SceneName == null || SceneName.Length <= 0) {
			Debug.LogError ("SceneName Null or Empty");
			return;
		}

		// 終了していないシーンを念のため閉じる
		if (SingletonBehaviour<PFSceneManager>.Instance.GetScene ("MOUI") != null) {
			SingletonBehaviour<PFSceneManager>.Instance.UnloadScene ("MOUI");
		}
		if (SingletonBehaviour<PFSceneManager>.Instance.GetScene ("MOUI_Header") != null) {
			SingletonBehaviour<PFSceneManager>.Instance.UnloadScene ("MOUI_Header");
		}

		Menu.OnClose ();

		//初期化
		PlayerSave.Initialize ();

		bool startEnable = true;

		string StartText = LocalizedString.Get ("pressToNext");
		string AssetBundleDeleteText = LocalizedString.Get ("deleteData");
		string TakeOverText = LocalizedString.Get ("userTakeOver");
		string TitleMenuText = LocalizedString.Get ("titleMenu");
		string PushGameText = LocalizedString.Get ("pushGame");
		string CopyRightText = LocalizedString.Get ("copyright");

		string PlayerID = string.Empty;
		if (SingletonBehaviour<AppRequest>.Instance.UserloginId.Length > 0) {
			PlayerID = SingletonBehaviour<AppRequest>.Instance.UserloginId;
		}
		string Version = SingletonBehaviour<ApplicationInfomation>.Instance.ApplicationVersion;

		GameObject nextButton 		= gameObject.FindChildRecursively ("Next");
		GameObject leftButton 		= gameObject.FindChildRecursively ("Left");
		GameObject rightButton 		= gameObject.FindChildRecursively ("Right");
		GameObject centerButton 	= gameObject.FindChildRecursively ("Center");
		GameObject StartButton		= gameObject.FindChildRecursively ("NamePanel");

		string leftButtonText = AssetBundleDeleteText;
		UnityEngine.Events.UnityAction leftButtonAction = onTapAssetBundleDelete;
		if (Login.AlreadySignup () == false) {
			//未ログインの時はテキストを引き継ぎに
			startEnable = false;
			leftButtonText = TakeOverText;
			leftButtonAction = onTapTakeOver;
		}

		nextButtonComponent = nextButton.GetComponent<Button> ();
		nextButtonComponent.onClick.AddListener (() => {
			playSeStart ();
			onTapNext ();
		});
		leftButtonComponent = leftButton.GetComponent<Button> ();
		leftButtonComponent.onClick.AddListener (() => {
			playSeYes ();
			leftButtonAction();
		});
		rightButtonComponent = rightButton.GetComponent<Button> ();
		rightButtonComponent.onClick.AddListener (() => {
			playSeYes ();
			onTapMenu ();
		});
		centerButtonComponent = centerButton.GetComponent<Button> ();
		centerButtonComponent.onClick.AddListener (() => {
			playSeYes ();
			onTapPushGame ();
		});
		StartButton.transform.Find ("Text").GetComponent<Text> ().text = StartText;
		StartButton.transform.Find ("Shadow").GetComponent<Text> ().text = StartText;
		leftButton.transform.Find ("Text").GetComponent<Text> ().text = leftButtonText;
		rightButton.transform.Find ("Text").GetComponent<Text> ().text = TitleMenuText;
		centerButton.transform.Find ("Text").GetComponent<Text> ().text = PushGameText;
		gameObject.transform.Find ("Copyright").GetComponent<Text> ().text = CopyRightText;
		startGame			= gameObject.FindChildRecursively ("ButtonRoot");
		startGameAnimator	= StartButton.GetComponent<Animator> ();

		string data1 = string.Empty;
		string data2 = string.Empty;
		string playerID = LocalizedString.Get ("playerID");
		string appliVersion = LocalizedString.Get ("appliVersion");
		if (PlayerID.Length <= 0) {
			data1 = appliVersion + " " + Version;
		} else {
			data1 = playerID + " " + PlayerID;
			data2 = appliVersion + " " + Version;
		}
		gameObject.transform.Find ("Data1").GetComponent<Text> ().text = data1;
		gameObject.transform.Find ("Data2").GetComponent<Text> ().text = data2;

		// デバッグ情報を表示する
		if (Debug.isDebugBuild) {
			TextAsset resource = Resources.Load ("svn_info") as TextAsset;
			if (resource != null) {
				string server_name = SingletonBehaviour<ApplicationInfomation>.Instance.Environment.RequestUrl;
				string version_name = "";
				string version_date = "";
				string build_date = "";
				string device_name = SystemPlugin.Instance.GetDeviceName ();
				string os_version = SystemPlugin.Instance.GetOsVersion ();
				IList svn_list = (IList)Json.Deserialize (resource.ToString ());
				foreach (IDictionary svn_info in svn_list) {
					if (svn_info.Contains("version_name")) {
						version_name = (string)svn_info ["version_name"];
					}
					if (svn_info.Contains("version_date")) {
						version_date = (string)svn_info ["version_date"];
					}
					if (svn_info.Contains("build_date")) {
						build_date = (string)svn_info ["build_date"];
					}
				}
				if (server_name.Contains("dev-asw")) {
					server_name = "[ 開発環境 ]";
				} else if (server_name.Contains("qc-asw")) {
					server_name = "[ QC環境 ]";
				} else if (server_name.Contains("stg-asw")) {
					server_name = "[ STG環境 ]";
				}
				string debugText = string.Format ("環境:{0}\nリビジョン:{1} ({2})\nビルド日時:{3}\n端末名:{4} ({5})", server_name, version_name, version_date, build_date, device_name, os_version);
				gameObject.transform.Find ("TextInfo").GetComponent<Text> ().text = debugText;
			}
		}

		//審査中なら一ヶ所に固定(初回ボタン表示なら位置を再設定)
		bool isButtonPosDefault = startEnable;
		logined = startEnable;
		if( isButtonPosDefault == true && inReview == true) {
			isButtonPosDefault = false;
		}

		//初回ボタン表示の有無
		centerButton.SetActive (isButtonPosDefault);

		if( isButtonPosDefault == true) {
			leftButton.transform.localPosition 		= new Vector3 (-188f, -396f, 0f);
			centerButton.transform.localPosition 	= new Vector3 (0f, -396f, 0f);
			rightButton.transform.localPosition 	= new Vector3 (188f, -396f, 0f);
		} else {
			leftButton.transform.localPosition 		= new Vector3 (-97f, -396f, 0f);
			rightButton.transform.localPosition 	= new Vector3 (97f, -396f, 0f);
		}

		NotScreenResizeAndroidSetting();

		StartButton.SetActive (true);

		tapGard = false;

		//端末対応チェック
		int deviceId = 0;
		if (Platform.isIgnoreDevice (ref deviceId) == true) {
			string message = LocalizedString.Get ("ignoreDevice");
			CommonAlert.Show (message, CommonAlert.CA_YES, endApplicationYesCallback, null, null, string.Empty, string.Empty);
			return;
		}

		switch (option) {
		case StartOption.Authorize:
			//認証
			StartAuthorize (false);
			break;
		case StartOption.Maintenance:
			//メンテナンス中
			DispMaintenance (maintenanceMessageAssigne);
			break;
		case StartOption.Update:
			//バージョンアップ
			DispVersionUp ();
			break;
		case StartOption.DownloadMaster:
			//マスターデータダウンロード
			StartDownload (manifestDownloadUrlAssigne, manifestVersionNoAssigne, manifestDownloadUrlForRawFileAssigne, manifestVersionNoForRawFileAssigne, masterVersionNoAssigne, masterDownloadUrlAssigne, false);
			break;
		case StartOption.DownloadData:
			//バンドルダウンロード
			StartDownload (manifestDownloadUrlAssigne, manifestVersionNoAssigne, manifestDownloadUrlForRawFileAssigne, manifestVersionNoForRawFileAssigne, masterVersionNoAssigne, masterDownloadUrlAssigne, false);
			break;
		default:
			//スナップ消して、未ログインならInReviewチェック
			StartCoroutine ("waitSplash");
			break;
		}

		// google
		GameObject google = gameObject.FindChildRecursively ("Google");
		if (google != null) {
			(google.transform.FindChild ("SigninText").GetComponent<Text> ()).text = LocalizedString.Get ("googlePlay");
			google.SetActive (true);
			GPGSUtil.Activate ();
			GPGSUtil.CheckAuthenticateState ((bool success) => {
				(google.transform.FindChild ("SigninText")).gameObject.SetActive (success);
			});
			google.FindChild ("Button").GetComponent<Button> ().onClick.AddListener (() => {
				SoundManager.Play (275, -1, 100, false, false);
				OnTapGooglePlayButton ();
			});
		}

		// 先にマスタを解析しておく
		if (SingletonBehaviour<Master>.Instance.ParseEnd == false) {
			string key = string.Empty;
			string json = string.Empty;
			PlayerSave.CheckMasterFile (ref json, ref key);
			if (json.Length > 0 && SingletonBehaviour<Master>.Instance.ParseEnd == false) {
				loadMasterAsync(ref json);
			}
		} else {
			loadEndMaster = true;
		}

		StartCoroutine( "WaitSoundLoading" );
	}

	private IEnumerator WaitSoundLoading() {
		while(SoundManager.GetCurrentStatus() != SoundManager.Status.StatusWait || DNSound.GetLoadWaitLabelNum() != 0)
		{
			// フレーム終了を待つ
			yield return new WaitForEndOfFrame();
		}
		// 音楽を再生。
		SoundManager.Play ("BGM_01", -1, 100, false, false);
	}

	/// <summary>
	/// スプラッシュ消去待ち
	/// </summary>
	private IEnumerator waitSplash(){
		yield return new WaitForSeconds(0.1f);
		checkIsReview ();
	}

	private bool logined = false;

	/// <summary>
	/// 審査モードチェック
	/// </summary>
	private void checkIsReview(){
		if (SingletonBehaviour<AppRequest>.Instance.IsLogged ()) {
			return;
		}

		tapGard = true;
		Login.IsReview (isReviewCallBack);
	}

	/// <summary>
	/// 審査モードチェック応答
	/// </summary>
	private void isReviewCallBack(RequestParameter _parameter){
		tapGard = false;
	}

	/// <summary>
	/// ネクストタップ
	/// </summary>
	private void onTapNext() {
		if( tapGard == true) {
			return;
		}
		tapGard = true;

		int deviceId = 0;
		if (Platform.isSupportDevice (ref deviceId) == false && !InReviewCache.InReview) {
			UnsupportDevice.Show (deviceId, onTapUnSupportConfilm);
			return;
		}

		startRequest ();
	}

	private void onTapUnSupportConfilm() {
		startRequest ();
	}

	/// <summary>
	/// リクエストスタート
	/// </summary>
	private void startRequest() {
		if (Login.AlreadySignup () == false) {
			Login.Start (startResponseCallBackFirst);
		} else {
			Login.Start (startResponseCallBack);
		}
	}

	private void startResponseCallBackFirst(RequestParameter _paramter) {

		tapGard = false;

		if (AppRequestHandling.IsForceMoving (_paramter)) {
			return;
		}

		if (_paramter.IsFailed) {
			//エラー
			CommonAlert.Show (_paramter.UserError, CommonAlert.CA_OK, null, null, null, string.Empty, string.Empty);
			return;
		}

		displayAgreement ();
	}

	private void startResponseCallBack(RequestParameter _paramter) {

		tapGard = false;

		if (AppRequestHandling.IsForceMoving (_paramter)) {
			return;
		}

		if (_paramter.IsFailed) {
			//エラー
			CommonAlert.Show (_paramter.UserError, CommonAlert.CA_OK, null, null, null, string.Empty, string.Empty);
			return;
		}

		StartAuthorize (false);
	}

	/// <summary>
	/// 引き継ぎタブ
	/// </summary>
	private void onTapTakeOver() {

		int deviceId = 0;
		if (Platform.isSupportDevice (ref deviceId) == false && !InReviewCache.InReview) {
			UnsupportDevice.Show (deviceId, () => {
				SingletonBehaviour<InheritanceWindow>.Instance.Show (inheritanceSuccessCallback);
			});
			return;
		}

		SingletonBehaviour<InheritanceWindow>.Instance.Show (inheritanceSuccessCallback);
	}

	/// <summary>
	/// 引き継ぎ成功時
	/// </summary>
	private void inheritanceSuccessCallback() {
		// チュートリアル終了フラグセット(初期添付分)
		SingletonBehaviour<Tutorial>.Instance.SaveFirstExplainAll ();
		// 継承成功時スキップフラグセット
		SaveInheritFieldMap();
		// 引き継ぎ実行の場合は認証
		StartAuthorize(false);
		// 初期値キャッシュに入れる
		SingletonBehaviour<LocalCache>.Instance.Add (AppSetting.SaveChacheKeySagawa, 1);
		SingletonBehaviour<LocalCache>.Instance.Add (AppSetting.SaveChacheKeyStamina, 1);
		SingletonBehaviour<LocalCache>.Instance.Add (AppSetting.SaveChacheKeyVibe, 1);
		SingletonBehaviour<LocalCache>.Instance.Add (AppSetting.SaveChacheKeyBattlePt, 0);	// クリア時0、表示は1
		SingletonBehaviour<LocalCache>.Instance.Add (AppSetting.SaveChacheKeyBurstQuest, 0);// 未クリアのみなので0固定
	}

	/// <summary>
	/// 引き継ぎ成功時フィールドをスキップするため
	/// </summary>
	private void SaveInheritFieldMap(){
		SingletonBehaviour<LocalCache>.Instance.Add( FieldMap.SaveinheritanceClearQuest , true );
		SingletonBehaviour<LocalCache>.Instance.Add( FieldMap.SaveinheritanceUnlockLocation , true );
		SingletonBehaviour<LocalCache>.Instance.Add( FieldMap.SaveinheritanceShrineBattle , true );
		SingletonBehaviour<LocalCache>.Instance.Add( FieldMap.SaveinheritanceFamePoint , true );
		SingletonBehaviour<LocalCache>.Instance.Add( FieldMap.SaveinheritanceTitleName , true );
	}

	/// <summary>
	/// アセットバンドル削除
	/// </summary>
	private void onTapAssetBundleDelete() {

		string message = LocalizedString.Get ("assetBundleDelete");
		string okButtonLabel = LocalizedString.Get ("deleteAssetBundleOK");
		int deviceId = 0;
		if (Platform.isSupportDevice (ref deviceId) == false && !InReviewCache.InReview) {
			UnsupportDevice.Show (deviceId, () => {
				CommonAlert.Show (message, CommonAlert.CA_YESNO, deleteYesCallback, null, null, okButtonLabel, string.Empty);
			});
			return;
		}
		CommonAlert.Show (message, CommonAlert.CA_YESNO, deleteYesCallback, null, null, okButtonLabel, string.Empty);
	}

	private void deleteYesCallback() {
		StartAuthorize (true);
	}

	private void onTapMenu() {
		TitleMenu.Show ();
	}

	/// <summary>
	/// プッシュゲームボタンタップ
	/// </summary>
	private void onTapPushGame() {
		string adId = "IchioshiButton";
		UnityApplilink.Recommend ad = UnityApplilink.GetAd<UnityApplilink.Recommend> (adId);
		UnityApplilink.Open (ad);
	}

	/// <summary>
	/// アプリケーションを終了する
	/// </summary>
	private void endApplicationYesCallback() {
		Application.Quit();
	}

	/// <summary>
	/// アグリーメント表示
	/// </summary>
	private void displayAgreement() {
		tapGard = true;
		AgreementWindow.Show (agreementYesCallback, agreementNoCallback);
	}

	/// <summary>
	/// アグリーメントYES
	/// </summary>
	private void agreementYesCallback() {
		SingletonBehaviour<NameWindow>.Instance.Show (inputNameEndCallBack);
	}

	/// <summary>
	/// アグリーメントNO
	/// </summary>
	private void agreementNoCallback() {
		tapGard = false;
	}

	/// <summary>
	/// 名前入力完了
	/// </summary>
	private void inputNameEndCallBack() {
		tapGard = false;
		StartAuthorize (false);
	}

	/// <summary>
	/// 認証開始
	/// </summary>
	public void StartAuthorize(bool _deleteBundle = false) {
 
		tapGard = true;

		#if !UNITY_EDITOR
		// 念のため一度閉じる
		GameObject tips = SingletonBehaviour<PFSceneManager>.Instance.GetScene("Tips");
		if (tips != null) {
			Tips tipsScript = tips.GetComponent<Tips>();
			tipsScript.Finish(false);
		}

		SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Tips");
		StartCoroutine("tipsWait" ,_deleteBundle);
		#else

		LoadIndicator.Instance.Show(true,false);
		Login.Authorize( userAuthorizationDelegate , _deleteBundle );

		#endif
	}

	private IEnumerator tipsWait(bool _deleteBundle) {
		yield return null;

		GameObject tipsObject = SingletonBehaviour<PFSceneManager>.Instance.GetScene("Tips");
		Tips tips = tipsObject.GetComponent<Tips>();

		while(tips.IsClosed() == false) {
			yield return null;
		}

		LoadIndicator.Instance.Show(true,false);
		Login.Authorize( userAuthorizationDelegate , _deleteBundle );
	} 

	/// <summary>
	/// ユーザー認証
	/// </summary>
	private void userAuthorizationDelegate(RequestParameter _parameter) {

		tapGard = false;
	
		if (AppRequestHandling.IsForceMoving (_parameter)) {
			#if UNITY_EDITOR
			#else
			GameObject tips = SingletonBehaviour<PFSceneManager>.Instance.GetScene( "Tips" );
			if ( tips != null ) {
				Tips tipsScript = tips.GetComponent<Tips>();
				tipsScript.Finish(false);
			}
			#endif
			LoadIndicator.Instance.Hide(false);
			return;
		}

		// ネットワークエラーの場合は認証に失敗する
		if (_parameter.IsFailed) {
			// エラー
			#if UNITY_EDITOR
			#else
			GameObject tips = SingletonBehaviour<PFSceneManager>.Instance.GetScene( "Tips" );
			if ( tips != null ) {
				Tips tipsScript = tips.GetComponent<Tips>();
				tipsScript.Finish(false);
			}
			#endif
			LoadIndicator.Instance.Hide(false);
			CommonAlert.Show( _parameter.UserError , CommonAlert.CA_OK , null , null , null , string.Empty , string.Empty );
			return;
		}

		// ログイン成功
		AdPluginManager.Signin (SingletonBehaviour<AppRequest>.Instance.UserloginId);

		bool _deleteBundle = ( bool )_parameter.UserData;

		// マニフェストのバージョン番号を取得する

		if (_parameter.Response.ContainsKey ("assetNo")) {
			manifestVersionNo = long.Parse (_parameter.Response ["assetNo"] + string.Empty);
		}

		if (_parameter.Response.ContainsKey ("rawFileNo")) {
			manifestVersionNoForRawFile = long.Parse (_parameter.Response ["rawFileNo"] + string.Empty);
		}

		if (_parameter.Response.ContainsKey ("assetUrl")) {
			manifestDownloadUrl = _parameter.Response ["assetUrl"] + string.Empty;
		}
		if (_parameter.Response.ContainsKey ("rawFileUrl")) {
			manifestDownloadUrlForRawFile = _parameter.Response ["rawFileUrl"] + string.Empty;
		}

		// ログにユーザーのIDをセットする
		string userGuid = SingletonBehaviour<AppRequest>.Instance.UserloginId;
		UnityApplilink.SetUserId (userGuid);

		// マスターデータのバージョン番号を取得する
		long masterVersionNo = 0;
		string url = string.Empty;

		if (_parameter.Response.ContainsKey ("masterNo")) {
			masterVersionNo = long.Parse (_parameter.Response ["masterNo"] + string.Empty);
		}
		if (_parameter.Response.ContainsKey ("masterUrl")) {
			url = _parameter.Response ["masterUrl"] + string.Empty;
		}

		// マスター情報を読み込む
		LoadMaster (masterVersionNo, url, _deleteBundle);
	}

	/// <summary>
	/// ダウンロードスタート
	/// </summary>
	public void StartDownload (string _manifestUrl, 
		long manifestNo, 
		string _manifestRawUrl, 
		long _manifestRawNo, 
		long _masterVersionNo, 
		string _masterDownloadUrl, 
		bool _deleteBundle) {

		masterVersionNo = _masterVersionNo;
		masterDownloadUrl = _masterDownloadUrl;

		manifestDownloadUrl = _manifestUrl;
		manifestDownloadUrlForRawFile = _manifestRawUrl;

		manifestVersionNo = manifestNo;
		manifestVersionNoForRawFile = _manifestRawNo;

		LoadMaster (masterVersionNo, masterDownloadUrl, _deleteBundle);
	}

	/// <summary>
	/// マスターデータ処理
	/// </summary>
	public void LoadMaster(long _masterVersionNo , string _masterDownloadUrl , bool _deleteBundle) {

		GameEnvironment Environment = SingletonBehaviour<ApplicationInfomation>.Instance.Environment;

		//Editorの場合は処理しない(リクエスト自体を行っていないため)
		if (Environment.DownloadMaster == true) {
			loadMaster (_masterVersionNo, _masterDownloadUrl, _deleteBundle);
		} else {
			loadManifest (manifestDownloadUrl, manifestVersionNo, manifestDownloadUrlForRawFile, manifestVersionNoForRawFile, _deleteBundle);
		}
		return;
	}

	private void loadMaster(long _masterVersionNo , string _masterDownloadUrl , bool _deleteBundle ) {

		masterVersionNo	= _masterVersionNo;
		masterDownloadUrl = _masterDownloadUrl;

		bool isLoadMaster = false;

		//ローカルなマスターとサーバのマスターを比較して、異なる場合は再取得
		string localMasterVersion = PlayerSave.GetMasterVersion();
		if( localMasterVersion.Length <= 0 ) {
			isLoadMaster = true;
		} else {
			long localVersion = long.Parse( localMasterVersion );
			if ( localVersion < masterVersionNo ) {
				isLoadMaster = true;
			}
		}
		
		if( isLoadMaster == true ) {
			downLoadMaster( _deleteBundle );
			return;
		}
		
		//ダウンロードがいらない場合はローカルのマスターを利用する
			
		//ローカルのマスターを解析
		loadCheckMaster (_deleteBundle);
	}
	
	/// <summary>
	/// マスターデータ取得処理
	/// </summary>
	private void downLoadMaster( bool _deleteBundle ) {

		tapGard = true;
		Hashtable userData = new Hashtable ();
		userData ["version"] = masterVersionNo;
		userData ["deleteBundle"] = _deleteBundle;
		
		RequestParameter param = new RequestParameter ();
		param.requestType = RequestType.Other;
		param.Url = masterDownloadUrl;
		param.Parameter = null;
		param.UserDelegate = downloadMasterDelegate;
		param.UserData = userData;

		SingletonBehaviour<AppRequest>.Instance.PushRequest (param);
	}

	/// <summary>
	/// マスタ ダウンロード完了
	/// </summary>
	private void downloadMasterDelegate(RequestParameter _parameter) {

		tapGard = false;

		if (_parameter != null) {
			if ( _parameter.IsFailed ) {
				//ダウンロードエラー
				#if UNITY_EDITOR
				#else
				GameObject tips = SingletonBehaviour<PFSceneManager>.Instance.GetScene( "Tips" );
				if ( tips != null ) {
					Tips tipsScript = tips.GetComponent<Tips>();
					tipsScript.Finish(false);
				}
				#endif
				LoadIndicator.Instance.Hide(false);
				CommonAlert.Show( _parameter.UserError , CommonAlert.CA_OK , null , null , null , string.Empty , string.Empty );
				return;
			}
		}

		Hashtable userData = _parameter.UserData as Hashtable;
		bool _deleteBundle = ( bool )userData [ "deleteBundle" ];
		long _version = ( long )userData[ "version" ];
		
		string responseText = _parameter.ResponseText;

		DebugViewer.Log ("finish download master : version " + _version);

		//マスター ダウンロード
		PlayerSave.SaveMasterFile (_version, ref responseText);

		// ダウンロードしたマスターを解析する
		loadMasterAsync (ref responseText);

		//マスター 読み込み
		loadCheckMaster (_deleteBundle);
	}

	// マスターロードのロック
	private bool loadEndMaster = false;

	private delegate void checkLoadMaster(object _obj);

	/// <summary>
	/// マスターロードのリクエスト用
	/// </summary>
	private class MasterLoadRequest {
		public checkLoadMaster func;
		public object data;
	}

	private MasterLoadRequest masterLoadRequest = null;

	private void loadMasterAsync(ref string _json) {
		loadEndMaster = false;
		SingletonBehaviour<Master>.Instance.AddAsync (ref _json, (object _obj) => {
			loadEndMaster = true;
		});
	}

	private void loadCheckMaster( bool _deleteBundle ) {
		// マスター情報を読み込む
		masterLoadRequest = new MasterLoadRequest ();
		masterLoadRequest.func = LoadEndMaster;
		masterLoadRequest.data = _deleteBundle;
		tapGard = true;
	}

	/// <summary>
	/// マスター読み込み完了
	/// </summary>
	void LoadEndMaster( object _data ) {

		tapGard = false;

		bool _deleteBundle = ( bool )_data;

		Debug.LogWarning( "Clear!!" );
		//読み込む
		loadManifest (manifestDownloadUrl, manifestVersionNo, manifestDownloadUrlForRawFile, manifestVersionNoForRawFile, _deleteBundle);
	}

	private void loadManifest(
		string _manifestUrl,
		long manifestNo,
		string _manifestRawUrl,
		long _manifestRawNo,
		bool _deleteBundle) {

		manifestDownloadUrl = _manifestUrl;
		manifestDownloadUrlForRawFile = _manifestRawUrl;

		manifestVersionNo = manifestNo;
		manifestVersionNoForRawFile = _manifestRawNo;

		loadManifest (_deleteBundle);
	}

	private void loadManifest( bool _deleteBundle ) {

		GameEnvironment Environment = SingletonBehaviour<ApplicationInfomation>.Instance.Environment;

		if (Environment.UseAssetBundle) {
			loadManifestFile (_deleteBundle);
		} else {
			loadManifestFileForRawFile (_deleteBundle);
		}
		return;
	}

	private void loadManifestFile( bool _deleteBundle ) {

		bool isLoadManifest = false;

		//ローカルなマニフェストファイルとサーバのマニフェストを比較して、異なる場合は再取得
		string localManifestVersion = PlayerSave.GetManifestFileVersion();
		if( localManifestVersion.Length <= 0 ) {
			isLoadManifest = true;
		} else {
			long localVersion = long.Parse( localManifestVersion );
			if ( localVersion < manifestVersionNo ) {
				isLoadManifest = true;
			}
		}

		if( isLoadManifest == true ) {
			downloadManifest( _deleteBundle );
			return;
		}

		//ダウンロードがいらない場合はローカルのマニフェストを利用する
		string json = string.Empty;
		string key = string.Empty;
		PlayerSave.CheckManifestFile( ref json , ref key );
		LoadManifest( json, _deleteBundle );
	}
	
	/// <summary>
	/// マニフェストファイルダウンロード
	/// </summary>
	private void downloadManifest( bool _deleteBundle ) {

		tapGard = true;
		Hashtable userData = new Hashtable ();
		userData ["version"] = manifestVersionNo;
		userData ["deleteBundle"] = _deleteBundle;
		
		RequestParameter param = new RequestParameter ();
		param.requestType = RequestType.Other;
		param.Url = manifestDownloadUrl;
		param.Parameter = null;
		param.UserDelegate = downloadManifestDelegate;
		param.UserData = userData;
		
		SingletonBehaviour<AppRequest>.Instance.PushRequest (param);
		return;
	}
	
	/// <summary>
	/// マニフェストファイルダウンロード完了
	/// </summary>
	private void downloadManifestDelegate( RequestParameter _parameter ) {

		tapGard = false;

		if (_parameter != null) {
			if ( _parameter.IsFailed ) {
				//ダウンロードエラー
				#if UNITY_EDITOR
				#else
				GameObject tips = SingletonBehaviour<PFSceneManager>.Instance.GetScene( "Tips" );
				if ( tips != null ) {
					Tips tipsScript = tips.GetComponent<Tips>();
					tipsScript.Finish(false);
				}
				#endif
				LoadIndicator.Instance.Hide(false);
				CommonAlert.Show( _parameter.UserError , CommonAlert.CA_OK , null , null , null , string.Empty , string.Empty );
				return;
			}
		}
		
		Hashtable userData = _parameter.UserData as Hashtable;
		bool _deleteBundle = ( bool )userData [ "deleteBundle" ];
		long _version = ( long )userData["version"];

		string responseText = _parameter.ResponseText;

		DebugViewer.Log ( "finish download manifest : version " + _version );

		//マニフェストファイルダウンロード
		PlayerSave.SaveManifestFile ( _version , ref responseText );
		SingletonBehaviour<ManifestController>.Instance.SetManifest ( responseText );
		SingletonBehaviour<ManifestController>.Instance.CleanAssetBundleFiles ();
		
		//マニフェストファイル 読み込み
		loadManifestFileForRawFile( _deleteBundle );
		return;
	}
	
	/// <summary>
	/// マニフェストファイル 読み込み
	/// </summary>
	private void LoadManifest( string _json , bool _deleteBundle ) {
		SingletonBehaviour<ManifestController>.Instance.SetManifest( _json );
		loadManifestFileForRawFile( _deleteBundle );
	}
	
	/// <summary>
	/// ローファイル用のマニフェストファイル処理を開始する
	/// </summary>
	private void loadManifestFileForRawFile( bool _deleteBundle ) {

		bool isLoadManifest = false;

		//ローカルなマニフェストファイルとサーバのマニフェストを比較して、異なる場合は再取得
		string localManifestVersion = PlayerSave.GetRawManifestFileVersion();
		if( localManifestVersion.Length <= 0 ) {
			isLoadManifest = true;
		} else {
			long localVersion = long.Parse( localManifestVersion );
			if ( localVersion < manifestVersionNoForRawFile ) {
				isLoadManifest = true;
			}
			Debug.Log( manifestVersionNoForRawFile );
			Debug.Log( localVersion );
		}
		Debug.Log( isLoadManifest );

		if( isLoadManifest == true ) {
			downloadManifestForRawFile( _deleteBundle );
			return;
		}
		
		//ダウンロードがいらない場合はローカルのマニフェストを利用する
		string json = string.Empty;
		string key = string.Empty;
		PlayerSave.CheckRawManifestFile( ref json , ref key );
		loadManifestForRawFile( json, _deleteBundle );
	}
	
	/// <summary>
	/// ローファイル用のマニフェストファイルダウンロード
	/// </summary>
	private void downloadManifestForRawFile( bool _deleteBundle ) {
		
		tapGard = true;
		Hashtable userData = new Hashtable ();
		userData ["veresion"] = manifestVersionNoForRawFile;
		userData ["bundleDelete"] = _deleteBundle;
		
		RequestParameter param = new RequestParameter ();
		param.requestType = RequestType.Other;
		param.Url = manifestDownloadUrlForRawFile;
		param.Parameter = null;
		param.UserDelegate = downloadManifestDelegateForRawFile;
		param.UserData = userData;
		
		SingletonBehaviour<AppRequest>.Instance.PushRequest (param);
		return;
	}
	
	/// <summary>
	/// ローファイル用のマニフェストファイルダウンロード完了
	/// </summary>
	private void downloadManifestDelegateForRawFile( RequestParameter _parameter ) {

		tapGard = false;

		if (_parameter != null) {
			if ( _parameter.IsFailed ) {
				//ダウンロードエラー
				#if UNITY_EDITOR
				#else
				GameObject tips = SingletonBehaviour<PFSceneManager>.Instance.GetScene( "Tips" );
				if ( tips != null ) {
					Tips tipsScript = tips.GetComponent<Tips>();
					tipsScript.Finish(false);
				}
				#endif
				LoadIndicator.Instance.Hide(false);
				CommonAlert.Show( _parameter.UserError , CommonAlert.CA_OK , null , null , null , string.Empty , string.Empty );
				return;
			}
		}
		
		Hashtable userData = _parameter.UserData as Hashtable;
		bool _deleteBundle = ( bool )userData ["bundleDelete"];
		long _version = ( long )userData["veresion"];
		
		string responseText = _parameter.ResponseText;
		
		DebugViewer.Log ( "finish download manifest : version " + _version );
		
		//マニフェストファイルダウンロード
		PlayerSave.SaveRawManifestFile ( _version , ref responseText );
		SingletonBehaviour<RawFileManifestController>.Instance.SetManifest ( responseText );
		SingletonBehaviour<RawFileManifestController>.Instance.CleanRawFiles( "Audio" );
		
		//ユーザーデータを取得する
		getUserData ( _deleteBundle );
		return;
	}
	
	/// <summary>
	/// ローファイル用のマニフェストファイル 読み込み
	/// </summary>
	private void loadManifestForRawFile( string _json , bool _deleteBundle ) {
		tapGard = true;
		SingletonBehaviour<RawFileManifestController>.Instance.SetManifest( _json );
		getUserData ( _deleteBundle );
	}
	
	#region ユーザーデータ取得
	/// <summary>
	/// ユーザー情報を取得する
	/// </summary>
	private void getUserData( bool _deleteBundle ) {

		int deleteData = 1;
		if(BattleWork.IsSaveDataExists()){
			deleteData = 0;
		}

		tapGard = true;
		GameRequest.User.GetUserData( userDataDelegate , _deleteBundle , deleteData );
	}
	
	private void userDataDelegate( RequestParameter _parameter ) {
		
		tapGard = false;
		
		if (AppRequestHandling.IsForceMoving (_parameter)) {
			#if UNITY_EDITOR
			#else
			GameObject tips = SingletonBehaviour<PFSceneManager>.Instance.GetScene( "Tips" );
			if ( tips != null ) {
				Tips tipsScript = tips.GetComponent<Tips>();
				tipsScript.Finish(false);
			}
			#endif
			LoadIndicator.Instance.Hide(false);
			return;
		}
		
		if (_parameter != null) {
			if (_parameter.IsFailed) {
				//エラー
				#if UNITY_EDITOR
				#else
				GameObject tips = SingletonBehaviour<PFSceneManager>.Instance.GetScene( "Tips" );
				if ( tips != null ) {
					Tips tipsScript = tips.GetComponent<Tips>();
					tipsScript.Finish(false);
				}
				#endif
				LoadIndicator.Instance.Hide(false);
				CommonAlert.Show ( _parameter.UserError , CommonAlert.CA_OK , null , null , null , string.Empty , string.Empty );
				return;
			}
		}

		// ユーザーデータの時刻を取得
		GetUserDataTime.Time = ServerTime.GetDateTime;

		bool _deleteBundle = ( bool )_parameter.UserData;
		getItemInfoAPI( _deleteBundle );
	}
	#endregion
	
	#region アイテムデータ取得
	/// <summary>
	/// アイテム情報を取得する
	/// </summary>
	private void getItemInfoAPI( bool _deleteBundle ) {
		tapGard = true;
		StoreApi.GetItemInfo( getItemInfoDelegate , _deleteBundle );
	}
	
	private void getItemInfoDelegate( RequestParameter _parameter ) {
		
		tapGard = false;
		
		if (AppRequestHandling.IsForceMoving (_parameter)) {
			#if UNITY_EDITOR
			#else
			GameObject tips = SingletonBehaviour<PFSceneManager>.Instance.GetScene( "Tips" );
			if ( tips != null ) {
				Tips tipsScript = tips.GetComponent<Tips>();
				tipsScript.Finish(false);
			}
			#endif
			LoadIndicator.Instance.Hide(false);
			return;
		}
		
		if (_parameter != null) {
			if (_parameter.IsFailed) {
				//エラー
				#if UNITY_EDITOR
				#else
				GameObject tips = SingletonBehaviour<PFSceneManager>.Instance.GetScene( "Tips" );
				if ( tips != null ) {
					Tips tipsScript = tips.GetComponent<Tips>();
					tipsScript.Finish(false);
				}
				#endif
				LoadIndicator.Instance.Hide(false);
				CommonAlert.Show ( _parameter.UserError , CommonAlert.CA_OK , null , null , null , string.Empty , string.Empty );
				return;
			}
		}
			
		bool _deleteBundle = ( bool )_parameter.UserData;
		
		Hashtable obj = _parameter.Response;
		if (obj.ContainsKey("result") && obj["result"] is IDictionary ) {
			string json = Json.Serialize(obj["result"]);
			StoreManager.Instance.SetList(json);
			StoreManager.Instance.setItem(json);

			/********GooglePlayAPIを使用する場合は追加********/
			PurchasePlugin.Instance.SetItemList(json);
			PurchasePlugin.Instance.GetList();
			/********ここまで追加********/
			
			long _masterVersionNo = 0;
			string _masterDownloadUrl = string.Empty;
			
			if(obj.ContainsKey("masterNo")) {
				_masterVersionNo = long.Parse ( obj ["masterNo"] + string.Empty );
			}
			if(obj.ContainsKey("masterUrl")) {
				_masterDownloadUrl = obj ["masterUrl"] + string.Empty;
			}
			startTutorialCheck( _deleteBundle );
		}
	}
	#endregion

	private void startTutorialCheck(bool _deleteBundle) {
		if ( SingletonBehaviour<Tutorial>.Instance.IsTutorialStep( TutorialStep.END ) == false ) {
			doDownload( _deleteBundle );
		} else {
			finishTutorial( _deleteBundle );
		}
	}

	#region step
	private void finishTutorial( bool _deleteBundle ) {
		tapGard = true;
		Hashtable userData = new Hashtable ();
		userData ["bundleDelete"] = _deleteBundle;
		int step = PlayerParameterCache.GetStep ();

		if (step != 1000) {
			// 完了をパフォ通信
			AdPluginManager.Complete( SingletonBehaviour<AppRequest>.Instance.UserloginId );
			User.SetStep (1000, setStepEndCallBack, userData);
		} else {
			doDownload( _deleteBundle );
		}

		return;
	}

	/// <summary>
	/// チュートリアルステップ送信 応答
	/// </summary>
	private void setStepEndCallBack(RequestParameter _parameter) {
		tapGard = false;
		if (AppRequestHandling.IsForceMoving (_parameter)) {
			#if UNITY_EDITOR
			#else
			GameObject tips = SingletonBehaviour<PFSceneManager>.Instance.GetScene( "Tips" );
			if ( tips != null ) {
				Tips tipsScript = tips.GetComponent<Tips>();
				tipsScript.Finish(false);
			}
			
			#endif
			LoadIndicator.Instance.Hide(false);
			return;
		}
		if (_parameter.IsFailed) {
			#if UNITY_EDITOR
			#else
			GameObject tips = SingletonBehaviour<PFSceneManager>.Instance.GetScene( "Tips" );
			if ( tips != null ) {
				Tips tipsScript = tips.GetComponent<Tips>();
				tipsScript.Finish(false);
			}
			#endif
			LoadIndicator.Instance.Hide(false);
			CommonAlert.Show( _parameter.UserError , CommonAlert.CA_OK , null , null , null , string.Empty , string.Empty );
			return;
		}

		Hashtable userData = _parameter.UserData as Hashtable;
		bool _deleteBundle = ( bool )userData [ "bundleDelete" ];
		
		doDownload( _deleteBundle );
	}
	#endregion

	/// <summary>
	/// ダウンロード開始
	/// </summary>
	private void doDownload( bool _deleteBundle ) {

		tapGard = true;

		//キャッシュを全て削除する
		#if UNITY_EDITOR
		#else
		if (_deleteBundle) {
			SingletonBehaviour<ManifestController>.Instance.CleanAllAssetBundleFile ();
		}
		#endif

		DownLoadType htmlType = DownLoadType.DownloadPage;

		int step = PlayerParameterCache.GetStep();
		bool tutorialEnd = !SingletonBehaviour<Tutorial>.Instance.IsTutorialStep( TutorialStep.END );

		if( step < 600 ) {
			htmlType = DownLoadType.BeforeTutorial;
		} else {
			htmlType = DownLoadType.DownloadPage;
		}

		GameEnvironment Environment = SingletonBehaviour<ApplicationInfomation>.Instance.Environment;

		//Editorの場合は処理しない(リクエスト自体を行っていないため)
		if (Environment.UseAssetBundle) {
			GameObject download = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive ("Download");
			
			GameObject parent = GameObject.Find("Canvas");
			download.transform.SetParent(parent.transform, false);
			
			download.GetComponent<Download>( ).Do( htmlType , doDownloadFunction , downloadFailed );
		} else if (tutorialEnd && BattleWork.IsSaveDataExists () && QuestCache.IsStartQuest ()) {
			GameObject battle = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive ("BattleController");
			
			bool isResume = true;
			if (battle.GetComponent<BattleController>().ResumeBattle() == false) {
				SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("BattleController");
				isResume = false;
			}
			
			// 念のためFALSEなら最初から
			if (isResume == false) {
				// 最初から
				gameObject.GetComponent<ToBattleTutorial>().StartTutorialBattle();
			} else {
				// フレームアウト時にウインドウの開き待ちとかしない
				SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive ("Tips");
			}
		}
		else if(tutorialEnd && step <= 100 ) {
			gameObject.GetComponent<ToBattleTutorial>().StartTutorialBattle();
		}else if(tutorialEnd && step == 600) {
			tapGard = true;
			User.SetStep (700, setStepCallBack);
		} else if (tutorialEnd) {
			GameObject scene = SingletonBehaviour<PFSceneManager>.Instance.LoadScene ("FieldMap");
			FieldMap fieldMap = scene.GetComponent<FieldMap>();
			fieldMap.MoveRequestStartArea();
		} else {
			GameObject news = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("NewsFrame");
			// ゲームに移行する
			News.CurrentMode = News.Mode.NewsAfterLogin;
			
			if (news != null) {
				news.transform.FindChild ("News").GetComponent<News>().failedFunction = () => {
					downloadFailed();
				};
			}
		}
	}

	private void doDownloadFunction () {
		gameObject.FindChildRecursively ("ButtonRoot").SetActive (false);
		gameObject.FindChildRecursively ("TapBar").SetActive (false);
	}

	private void downloadFailed () {
		tapGard = false;
		gameObject.FindChildRecursively ("TapBar").SetActive (true);
		gameObject.FindChildRecursively ("ButtonRoot").SetActive (true);
	}

	/// <summary>
	/// チュートリアルステップ送信 応答
	/// </summary>
	private void setStepCallBack(RequestParameter _parameter) {
		tapGard = false;
		if (AppRequestHandling.IsForceMoving (_parameter)) {
			#if UNITY_EDITOR
			#else
			GameObject tips = SingletonBehaviour<PFSceneManager>.Instance.GetScene( "Tips" );
			if ( tips != null ) {
				Tips tipsScript = tips.GetComponent<Tips>();
				tipsScript.Finish(false);
			}
			#endif
			LoadIndicator.Instance.Hide(false);
			return;
		}
		if (_parameter.IsFailed) {
			#if UNITY_EDITOR
			#else
			GameObject tips = SingletonBehaviour<PFSceneManager>.Instance.GetScene( "Tips" );
			if ( tips != null ) {
				Tips tipsScript = tips.GetComponent<Tips>();
				tipsScript.Finish(false);
			}
			#endif
			LoadIndicator.Instance.Hide(false);
			CommonAlert.Show( _parameter.UserError , CommonAlert.CA_OK , null , null , null , string.Empty , string.Empty );
			return;
		}
		GameObject scene = SingletonBehaviour<PFSceneManager>.Instance.LoadScene ("FieldMap");
		FieldMap fieldMap = scene.GetComponent<FieldMap>();
		fieldMap.MoveRequestStartArea();
	}

	/// <summary>
	/// メンテナンス表示
	/// </summary>
	public void DispMaintenance( string _message ) {
		Maintenance.Show( _message );
	}

	/// <summary>
	/// VersionUp表示
	/// </summary>
	public void DispVersionUp() {
		string message = LocalizedString.Get ("versionupMessage");
		string buttonLabel = LocalizedString.Get ("versionupButton");
		CommonAlert.Show( message , CommonAlert.CA_OK , onTapVersionUpYes , null , null , buttonLabel , string.Empty );
	}

	private void onTapVersionUpYes() {
		AppStoreUrlEntity _entity = SingletonBehaviour<Master> .Instance .FindEntity< AppStoreUrlEntity >();
		if( _entity == null )
		{
			return;
		}
		
		AppStoreUrlDetail _detail = _entity.Find (Platform.GetRequestNo ());
		if (_detail == null) {
			return;
		}
		Application.OpenURL( _detail.Url );
	}

	/// <summary>
	/// 共通 SEセット
	/// </summary>
	private void playSeStart() {
		SoundManager.Play( 274 , -1 , 100 , false , false );
	}
	
	private void playSeYes() {
		SoundManager.Play( 282 , -1 , 100 , false , false );
	}
	
	private void playSeNo() {
		SoundManager.Play( 283 , -1 , 100 , false , false );
	}

	/// <summary>
	/// ボタン更新.
	/// </summary>
	private void updateButton() {
		if (nextButtonComponent != null) {
			nextButtonComponent.interactable = !tapGard;
		}
		if (leftButtonComponent != null) {
			leftButtonComponent.interactable = !tapGard;
		}
		if (rightButtonComponent != null) {
			rightButtonComponent.interactable = !tapGard;
		}
		if (centerButtonComponent != null) {
			centerButtonComponent.interactable = !tapGard;
		}

		// アニメータの更新
		if (startGameAnimator == null) {
			return;
		}
		if (startGame == null) {
			return;
		}
		if (startGame.activeSelf == false) {
			return;
		}
		int animationParam = startGameAnimator.GetInteger ("WindowState");
		if (tapGard) {
			if (animationParam != 1) {
				startGameAnimator.SetInteger ("WindowState", 1);
			}
		} else {
			if (animationParam != 0) {
				startGameAnimator.SetInteger ("WindowState", 0);
			}
		}
	}

	/// <summary>
	/// 端末の戻るボタンで画面が閉じるかどうかを返す。
	/// </summary>
	/// <returns><c>true</c> if this instance is back pressed the specified _obj; otherwise, <c>false</c>.</returns>
	/// <param name="_obj">Object.</param>
	private bool IsBackPressed(GameObject _obj) {
		GameObject download = SingletonBehaviour<PFSceneManager>.Instance.GetScene ("Download");

		bool ret = SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed (_obj);

		if (ret == false) {
			return ret;
		}

		if (WebViewController.IsWebViewOpen() == true) {
			ret = false;
		} else if (CommonAlert.CheckEnable () == true) {
			CommonAlert.onDestroy();
			ret = false;
		} else if (AgreementWindow.CheckEnable () == true) {
			AgreementWindow.onDestroy();
			agreementNoCallback();
			ret = false;
		} else if (download != null) {
			playSeNo();
			//戻るを促す
			ret = false;
		} else if (SingletonBehaviour<InheritanceWindow>.Instance.CheckEnable () == true) {
			ret = SingletonBehaviour<InheritanceWindow>.Instance.IsBackPress();
		} else if (Maintenance.CheckEnable() == true) {
			Maintenance.onDestroy();
			ret = false;
		} else if (SingletonBehaviour<NameWindow>.Instance.CheckEnable () == true) {
			ret = SingletonBehaviour<NameWindow>.Instance.IsBackPress();
		} else if (TitleMenu.CheckEnable () == true) {
			TitleMenu.onDestroy();
			ret = false;
		} else if (UnsupportDevice.CheckEnable () == true) {
			playSeNo();
			ret = false;
		}

		return ret;
	}

	/// <summary>
	/// 審査中なら真中のボタンを強制的に消す
	/// </summary>
	private void checkInReview() {
		inReview = InReviewCache.InReview;

		if (inReview == false && isFirst == true && logined == true) {
			isFirst = false;

			GameObject leftButton = gameObject.FindChildRecursively( "Left" );
			GameObject rightButton = gameObject.FindChildRecursively( "Right" );
			GameObject centerButton = gameObject.FindChildRecursively( "Center" );

			//ボタンリアル有りに戻す
			centerButton.SetActive( true );

			leftButton.transform.localPosition 			= new Vector3 (-188f, -396f, 0f);
			centerButton.transform.localPosition 		= new Vector3 (0f, -396f, 0f);
			rightButton.transform.localPosition 		= new Vector3 (188f, -396f, 0f);
		}
	}

	/// <summary>
	/// マスターのロード状態を更新する
	/// </summary>
	void updateLoadMaster() {
		if (masterLoadRequest == null) {
			return;
		}

		if(loadEndMaster == false) {
			return;
		}

		if (masterLoadRequest.func != null) {
			masterLoadRequest.func(masterLoadRequest.data);
		}

		masterLoadRequest = null;
	}

	/// <summary>
	/// Update this instance.
	/// </summary>
	public virtual void Update () {

		// 先にマスタを解析していた場合に、解析終了して必要ならスタートする
		updateLoadMaster ();

		//ボタン処理
		updateButton ();

		//審査中ならしかとタブを削除する
		checkInReview();

		//戻る
		if( IsBackPressed( gameObject ) == true ) {
			string message = LocalizedString.Get ("titleBack");
			CommonAlert.Show( message , CommonAlert.CA_YESNO , endApplicationYesCallback , null , null , string.Empty , string.Empty );
		}
	}
}
