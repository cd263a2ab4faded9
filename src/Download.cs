/*
 * Runs the asset download screen. After the player confirms an alert, it downloads pending asset
 * bundles and then raw files one at a time, and each completion callback starts the next request.
 * Each frame, Update adds up the progress of every request into a percentage bar and uses it to
 * move a sliding loading animation. When both queues are empty it loads the common bundles under
 * one tag, highest priority first, and may reload the sound table before moving on. Start must run
 * before Do, because Start creates the request lists and finds the UI objects that later steps
 * use.
 */
using UnityEngine;
using GameObjectExtensions;
using System.Collections;
using System;
using System.Collections.Generic;
using System.Reflection;
using PRIROVEL.Engine;
using UnityEngine.Events;
using UnityEngine.UI;
using MiniJSON;
using LightJson = MiniJSON.Json;
public class Download : PFScene
{
	/// <summary>
	/// Tag under which LoadCommon loads the common bundles; LoadCommon unloads everything under it
	/// first, so a repeat pass replaces the earlier load instead of adding to it.
	/// </summary>
	const string resourcesTag = "commonAssetsBundleKey";

	/// <summary>
	/// The animation slides in from x -400 to -230, follows progress linearly from -230 to 230,
	/// then slides out to 400.
	/// </summary>
	Vector3 AnimeStartPosition = new Vector3(-400f,33f,0f);
	Vector3 AnimeEndPosition = new Vector3(400f,33f,0f);
	Vector3 AnimeSubStartPosition = new Vector3(-230f,33f,0f);
	Vector3 AnimeSubEndPosition = new Vector3(230f,33f,0f);

	/// <summary>
	/// Total Size of every queued bundle and raw file, summed once in doDownload and used by Update
	/// as the denominator; it stays 0 until doDownload runs.
	/// </summary>
	long maxDownloadSize;
	/// <summary>
	/// Rebuilt from zero every frame in Update from the progress of each request.
	/// </summary>
	long nowDownloadSize;

	/// <summary>
	/// Keeps every request started, including finished ones, so their completed sizes still count
	/// toward the per-frame total.
	/// </summary>
	List<LoadParameter> loadParameterList;
	List<LoadParameter> loadParameterListForRawFile;
	
	Text		textComponent;

	/// <summary>
	/// Set by Do and read again in doDownload, so the bundle list is rebuilt for the same download
	/// type.
	/// </summary>
	DownLoadType 		downloadType = DownLoadType.DownloadPage;
	/// <summary>
	/// Lets indicatorHide hide the indicator only when indicatorShow has shown it.
	/// </summary>
	bool dispIndicator = false;

	/// <summary>
	/// Null until doDownload builds it; doDownload returns early while both queues exist.
	/// </summary>
	Queue<BundleInfo> downloadQueue;

	/** rawフェイルダウンロードリスト */
	Queue<RawFileInfo> downloadRawFileQueue;

	SpriteStudio 	spriteStudio;
	Image			progressImage;
	GameObject		animeRoot;
	GameObject		nextButton;
	/// <summary>
	/// Called once, when the first request starts.
	/// </summary>
	FaildActionDelegate	doDownloadFunction = null;
	/// <summary>
	/// Called by downloadEnd on failure and forwarded to the News screen as its failure handler.
	/// </summary>
	FaildActionDelegate faildFunction = null;
	/// <summary>
	/// Current animation phase, swapped from updateAnimeIn to updateAnime to updateAnimeOut and
	/// finally to null, which stops the animation.
	/// </summary>
	UpdateDelegate	updateAnimeFunc = null;


	public delegate void FaildActionDelegate();

	private delegate void UpdateDelegate(float _deltaTime,float progress);

	/// <summary>
	/// Resolves a type name in three stages: Type.GetType, then the assembly named by the text
	/// before the first dot, then each assembly this one references. For "UnityEngine.Texture2D",
	/// the second stage loads assembly "UnityEngine" and searches it. A load failure in the second
	/// stage is swallowed so the search can go on. Returns null when no stage finds the type, and
	/// doDownload then drops that bundle.
	/// </summary>
	static System.Type GetType(string _typeName)
	{
		System.Type type = System.Type.GetType(_typeName);
		if(type != null)
		{
			return type;
		}
		if(_typeName.Contains("."))
		{
			string assemblyName = _typeName.Substring(0, _typeName.IndexOf('.'));
			Assembly assembly = null;
			try
			{
				assembly = Assembly.Load(assemblyName);
			}
			catch(Exception)
			{
			}
			if(assembly != null)
			{
				type = assembly.GetType(_typeName);
				if(type != null)
				{
					return type;
				}
			}
		}
		
		Assembly currentAssembly = Assembly.GetExecutingAssembly();
		AssemblyName[] referencedAssemblies = currentAssembly.GetReferencedAssemblies();
		foreach(AssemblyName assemblyName in referencedAssemblies)
		{
			Assembly assembly = Assembly.Load(assemblyName);
			if(assembly != null)
			{
				type = assembly.GetType(_typeName);
				if(type != null)
				{
					return type;
				}
			}
		}
		
		return type;
	}

	/// <summary>
	/// True while the current request is a raw file, false while it is a bundle.
	/// </summary>
	private bool isRawFileDownloadNow;

	private void indicatorShow()
	{
		LoadIndicator.Instance.Show(false, false );
		dispIndicator = true;
	}

	private void indicatorHide()
	{
		if( dispIndicator == false ) return;
		LoadIndicator.Instance.Hide( false );
		dispIndicator = false;
	}

	/// <summary>
	/// Empties and nulls both request lists, so Update's null checks skip the progress sum from
	/// then on.
	/// </summary>
	public void OnDestroy()
	{
		if( this.loadParameterList != null )
		{
			this.loadParameterList.Clear();
			this.loadParameterList = null;
		}

		if( this.loadParameterListForRawFile != null )
		{
			this.loadParameterListForRawFile.Clear();
			this.loadParameterListForRawFile = null;
		}
	}


	/// <summary>
	/// Used as the No action of the confirmation alert and as the OK action of failure alerts; in
	/// both cases the download ends as failed.
	/// </summary>
	private void AlertCallBack()
	{
		this.downloadEnd(true);
	}

	/// <summary>
	/// Shows or hides the attention text and the progress bar together.
	/// </summary>
	private void dispDownload(bool _active)
	{
		this.gameObject.FindChildRecursively("Attention").SetActive( _active );
		this.gameObject.FindChildRecursively("Progress").SetActive( _active );
	}

	// Use this for initialization
	void Start () 
	{
		// The percentage text stays hidden until doDownload begins.
		textComponent = this.gameObject.FindChildRecursively("Rate").GetComponent<Text>();
		textComponent.gameObject.SetActive( false );

		this.maxDownloadSize = 0;
		this.nowDownloadSize = 0;
		this.loadParameterList = new List<LoadParameter>();
		this.loadParameterListForRawFile = new List<LoadParameter>();

		GameObject nextButton = this.gameObject.FindChildRecursively("NextButton");
		nextButton.SetActive( false );

		nextButton.GetComponent<Button>().onClick.AddListener(() =>
		{
			SoundManager.Play(274,-1,100,false,false);
			onTapNextButton();
		} );
		this.nextButton = nextButton;



		this.animeRoot = this.gameObject.FindChildRecursively("AnimeRoot");
		this.animeRoot.transform.localPosition = this.AnimeStartPosition;
		this.progressImage = this.gameObject.FindChildRecursively("Bar").GetComponent<Image>();


		// Localized文言設定
		string attentionStr = LocalizedString.Get("downloadAttention");
		this.gameObject.FindChildRecursively("Attention").GetComponent<Text>().text = attentionStr;

		string nextText = LocalizedString.Get("startGame");
		this.nextButton.FindChild("Text").GetComponent<Text>().text = nextText;

		// Hides the download UI until a download actually starts.
		this.dispDownload(false);
	}

	/// <summary>
	/// Fetches both pending lists only to decide whether to ask the player. If both are empty it
	/// goes straight to LoadCommon with the indicator still showing; downloadEnd hides it later.
	/// Otherwise it closes Tips, keeps the screen awake and shows a yes/no alert: Yes opens the web
	/// view and downloads, No ends as failed. The raw-file list always uses DownloadPage, whatever
	/// _downloadType is.
	/// </summary>
	public void Do(DownLoadType _downloadType, FaildActionDelegate _doDownloadFunction, FaildActionDelegate _faildFunction)
	{
		this.downloadType = _downloadType;
		this.doDownloadFunction = _doDownloadFunction;
		this.faildFunction = _faildFunction;
		List<BundleInfo> downloadList = ManifestController.Instance.GetDoDownloadList(_downloadType);

		List<RawFileInfo> rawFileDownloadList = RawFileManifestController.Instance.GetDoDownloadList(DownLoadType.DownloadPage);

		indicatorShow();
		
		if( downloadList.Count <= 0 )
		{
			if( rawFileDownloadList.Count <= 0 )
			{
				this.LoadCommon();
				return;
			}
		}

		GameObject tipsObject = base.GetPFSceneManager().GetScene("Tips");
		if( tipsObject != null )
		{
			Tips tips = tipsObject.GetComponent<Tips>();
			tips.Finish(false);
		}
		// downloadEnd restores the normal sleep setting.
		Screen.sleepTimeout = SleepTimeout.NeverSleep;
		
		indicatorHide();
		string alertMessage = LocalizedString.Get("downloadConfirmation");
		CommonAlert.Show( alertMessage, CommonAlert.CA_YESNO, this.OnTapYes,this.AlertCallBack,null);
	}

	void OnTapYes()
	{
		// The coroutine is started by its name, so this string must match the method name.
		this.StartCoroutine( "webviewOpenWait" );
	}

	/// <summary>
	/// Opens the download web view with mode 0 during the tutorial and mode 2 after it, then waits
	/// one frame before starting the download.
	/// </summary>
	IEnumerator webviewOpenWait()
	{
		bool isTutorial = Tutorial.Instance.IsTutorialStep( TutorialStep.END ) == false;

		int mode = 0;
		if( isTutorial )
		{
			mode = 0;
		}
		else
		{
			mode = 2;
		}

		WebViewController.OpenDownloadWebView( mode );

		yield return null;

		this.doDownload();
	}

		/// <summary>
		/// ダウンロード
		/// </summary>
	private void doDownload()
	{
		// Returns early if a download is already set up, so a repeat call does not start a second
		// chain.
		if( downloadQueue != null && downloadRawFileQueue != null ) return;
		
		List<BundleInfo> downloadList = ManifestController.Instance.GetDoDownloadList(downloadType);
		downloadQueue = new Queue<BundleInfo>();

		// rawファイルデータ準備
		List<RawFileInfo> rawFileDownloadList = RawFileManifestController.Instance.GetDoDownloadList(DownLoadType.DownloadPage);
		downloadRawFileQueue = new Queue<RawFileInfo>();
		
		// Bundles whose class name cannot be resolved are skipped, and their size is left out of
		// the total.
		for( int i=0; i<downloadList.Count; i++ )
		{
			BundleInfo info = downloadList[i];
			
			string assetName = string.Empty;
			string className = string.Empty;
			bool hasSubAssets = false;
			ManifestController.Instance.GetAssetInfo(info,out assetName, out className,out hasSubAssets);
			System.Type type = Download.GetType(className);
			if( type == null )
			{
				continue;
			}
			this.maxDownloadSize += info.Size;
			downloadQueue.Enqueue(info);
		}

		for( int i=0; i<rawFileDownloadList.Count; i++ )
		{
			RawFileInfo info = rawFileDownloadList[i];
			this.maxDownloadSize += info.Size;
			downloadRawFileQueue.Enqueue(info);
		}
		
		string assetNameForDownload = string.Empty;
		string classNameForDownload = null;
		bool hasSubAssetsForDownload = false;

		Debug.Log(downloadQueue.Count);

		textComponent.gameObject.SetActive( true );

		// Only one request runs at a time. Bundles go first and raw files start only when there
		// are no bundles; downloadEndDelegate starts each following request.
		if( downloadQueue.Count == 0 )
		{
			if( downloadRawFileQueue.Count == 0 )
			{
				this.LoadCommon();
				return;
			}
			RawFileInfo info = downloadRawFileQueue.Dequeue();
			// A raw entry with a null name counts as nothing to download.
			if( info.Name == null )
			{
				this.LoadCommon();
				return;
			}
			assetNameForDownload = info.Name + info.Extension;			
			// Raw files are requested as plain UnityEngine.Object.
			System.Type type = typeof(UnityEngine.Object);

			if( doDownloadFunction != null)
			{
				doDownloadFunction();
			}

			this.startRootAnimetion();
			indicatorShow();
			this.dispDownload(true);
			
			// Loading animation object, destroyed in downloadEnd.
			this.spriteStudio = SpriteStudio.Create("loading.dss",0,true,"SS");
			this.spriteStudio.transform.SetParent(animeRoot.transform,false);

			// The RawFileInfo is passed as the request data so that Update can cast it back and
			// read its Size.
			LoadParameter parameter = RawFileLoader.Instance.LoadAsync(RawFileLoader.Instance.DownloadBaseUrl, assetNameForDownload, type, LoadType.DownloadOnly, info, downloadEndDelegate, info);
			this.loadParameterListForRawFile.Add(parameter);
			isRawFileDownloadNow = true;
		}
		else
		{
			BundleInfo info = downloadQueue.Dequeue();
			ManifestController.Instance.GetAssetInfo(info,out assetNameForDownload, out classNameForDownload, out hasSubAssetsForDownload);
			System.Type type = Download.GetType(classNameForDownload);
			
			if(doDownloadFunction != null)
			{
				doDownloadFunction();
			}
			this.startRootAnimetion();
			indicatorShow();
			this.dispDownload(true);
			
			this.spriteStudio = SpriteStudio.Create("loading.dss",0,true,"SS");
			this.spriteStudio.transform.SetParent(animeRoot.transform,false);

			// The BundleInfo is passed as the request data; Update casts it back to BundleInfo.
			LoadParameter parameter = ResourceManager.Instance.LoadAsync(assetNameForDownload,type,null,LoadType.DownloadOnly,downloadEndDelegate,info);
			this.loadParameterList.Add( parameter );
			isRawFileDownloadNow = false;


		}
	}

	/// <summary>
	/// Completion callback shared by all download requests. On success it starts the next request,
	/// bundles before raw files, the same order doDownload uses. With two bundles and one raw file:
	/// doDownload starts bundle 1, this callback starts bundle 2, then the raw file, then
	/// LoadCommon. On failure it closes the web view and either ends as failed at once or shows a
	/// failure alert whose OK does the same.
	/// </summary>
	void downloadEndDelegate(LoadParameter _parameter)
	{
		if( _parameter.IsFailed )
		{
			DebugViewer.LogWarning("download Failed: bundle" + _parameter.AssetBundleName +" file:" + _parameter.FileName);
			indicatorHide();
			WebViewController.OnClose();
			// When CommonAlert.CheckEnable returns true, no new alert is shown and the download
			// ends as failed at once.
			if(CommonAlert.CheckEnable() )
			{
				this.downloadEnd(true);
				return;
			}else
			{
				string alertMessage = LocalizedString.Get("downloadFailed");
				
				CommonAlert.Show( alertMessage, CommonAlert.CA_YES, this.AlertCallBack,null,null);
			}
			// Only the bundle queue is cleared and nulled here.
			downloadQueue.Clear();
			downloadQueue = null;
			return;
		}
		
		
		if( downloadQueue.Count <= 0)
		{
			// キューが空だったら
			if( downloadRawFileQueue.Count <= 0 )
			{
				this.nowDownloadSize = this.maxDownloadSize;
				this.LoadCommon();
				// Nulling both queues lets the guard in doDownload allow a new download later.
				downloadQueue.Clear();
				downloadQueue = null;
				
				downloadRawFileQueue.Clear();
				downloadRawFileQueue = null;

				return;
			}
		}
		//次の未ダウンロードdataを読み込む
		string assetNameForDownload = string.Empty;
		string classNameForDownload = null;
		bool hasSubAssetsForDownload = false;
		LoadParameter parameter;
		// ロードしている対象がRawFileでなったら
		if( downloadQueue.Count <= 0 )
		{
			RawFileInfo info = downloadRawFileQueue.Dequeue();
			assetNameForDownload = info.Name + info.Extension;		

			System.Type type = typeof(UnityEngine.Object);

			textComponent.gameObject.SetActive( true );

			parameter = RawFileLoader.Instance.LoadAsync(RawFileLoader.Instance.DownloadBaseUrl, assetNameForDownload, type, LoadType.DownloadOnly,info, downloadEndDelegate, info);
			this.loadParameterListForRawFile.Add( parameter );
			isRawFileDownloadNow = true;
		}
		else
		{
			BundleInfo info = downloadQueue.Dequeue();
			
			ManifestController.Instance.GetAssetInfo(info,out assetNameForDownload, out classNameForDownload,out hasSubAssetsForDownload);
			System.Type type = Download.GetType(classNameForDownload);
			
			textComponent.gameObject.SetActive( true );

			parameter = ResourceManager.Instance.LoadAsync(assetNameForDownload,type,null,LoadType.DownloadOnly,downloadEndDelegate,info);
			this.loadParameterList.Add( parameter );
			isRawFileDownloadNow = false;
		}
	}

	/// <summary>
	/// Loads every common bundle one after another under resourcesTag. The queue travels as the
	/// request data, so loadEndDelegate can take the next entry. An empty list ends as a success.
	/// </summary>
	void LoadCommon()
	{
		List<BundleInfo> commonList = ManifestController.Instance.GetCommonList();

		if( commonList.Count <= 0 )
		{
			// ダウンロード終了
			this.downloadEnd(true);
			return;
		}

		// Comparing b minus a sorts by CommonPriority from high to low: priorities 1, 5, 3 become
		// 5, 3, 1.
		commonList.Sort(delegate(BundleInfo a, BundleInfo b) 
		                {
			return b.CommonPriority - a.CommonPriority;
		});

		Queue<BundleInfo> commonQueue = new Queue<BundleInfo>();
		for( int i=0;i<commonList.Count; i++ )
		{
			commonQueue.Enqueue(commonList[i]);
		}

		ResourceManager.Instance.Unload(resourcesTag);
		
		BundleInfo info = commonQueue.Dequeue();
		
		string assetNameForDownload = string.Empty;
		string classNameForDownload = string.Empty;
		bool hasSubAssetsForDownload = false;
		ManifestController.Instance.GetAssetInfo(info,out assetNameForDownload, out classNameForDownload,out hasSubAssetsForDownload);
		System.Type type = Download.GetType(classNameForDownload);

		// Bundles with sub-assets are loaded with LoadAllAsync; the others with LoadAsync.
		if(hasSubAssetsForDownload)
		{
			ResourceManager.Instance.LoadAllAsync(assetNameForDownload,type,resourcesTag,loadEndDelegate,commonQueue);
		}
		else
		{
			ResourceManager.Instance.LoadAsync(assetNameForDownload,type,resourcesTag,loadEndDelegate,commonQueue);
		}
	}


	/// <summary>
	/// Completion callback for each common-bundle load. On success it takes the next bundle from
	/// the queue carried in the request data; when the queue is empty it ends the download as a
	/// success. On failure, if CommonAlert.CheckEnable returns true, it just returns and does not
	/// end the download; otherwise it shows an alert whose OK ends the download as failed.
	/// </summary>
	void loadEndDelegate(LoadParameter _parameter)
	{
		if( _parameter.IsFailed )
		{
			DebugViewer.LogWarning("Common load Failed: bundle " +_parameter.FileName);
			indicatorHide();
			WebViewController.OnClose();
			if(CommonAlert.CheckEnable() )
			{
				return;
			}
			string alertMessage = LocalizedString.Get("loadFailed");
			CommonAlert.Show( alertMessage, CommonAlert.CA_YES, this.AlertCallBack,null,null);
			return;
		}

		Queue<BundleInfo> commonQueue = _parameter.Data as Queue<BundleInfo>;
		
		if( commonQueue.Count <= 0)
		{
			// ダウンロード終了
			this.downloadEnd(_parameter.IsFailed);
			return;
		}
		BundleInfo info = commonQueue.Dequeue();
		
		string assetNameForDownload = string.Empty;
		string classNameForDownload = string.Empty;
		bool hasSubAssetsForDownload = false;
		ManifestController.Instance.GetAssetInfo(info,out assetNameForDownload, out classNameForDownload,out hasSubAssetsForDownload);
		System.Type type = Download.GetType(classNameForDownload);

		if(hasSubAssetsForDownload)
		{
			ResourceManager.Instance.LoadAllAsync(assetNameForDownload,type,resourcesTag,loadEndDelegate,commonQueue);
		}
		else
		{
			ResourceManager.Instance.LoadAsync(assetNameForDownload,type,resourcesTag,loadEndDelegate,commonQueue);
		}
	}

	/// <summary>
	/// In both outcomes it restores normal screen sleep, hides the indicator and destroys the
	/// loading animation. On failure it closes the web view, runs the failure callback, closes Tips
	/// and unloads this Download scene. On success it goes on to soundUpdate.
	/// </summary>
	void downloadEnd(bool _isFailed)
	{
		// スリープオン
		Screen.sleepTimeout = SleepTimeout.SystemSetting;
		indicatorHide();

		if( this.spriteStudio != null )
		{
			DestroyObject(this.spriteStudio.gameObject);
			this.spriteStudio = null;

		}

		if(_isFailed)
		{
			WebViewController.OnClose();
			if( faildFunction != null)
			{
				faildFunction();
			}
			GameObject tipsObject = base.GetPFSceneManager().GetScene("Tips");
			if( tipsObject != null )
			{
				Tips tips = tipsObject.GetComponent<Tips>();
				tips.Finish(false);
			}
			base.GetPFSceneManager().UnloadScene("Download");
		} 
		else
		{
			soundUpdate();
			return;
		}
	}

	/// <summary>
	/// Reads the saved raw manifest, parses it as JSON and collects each entry under "bundles"
	/// whose "e" is .ogg or .m4a. For example, key "bgm01" with e ".ogg" and asset "pk" adds
	/// "bgm01.ogg,pk,". If anything was collected the sound table is reloaded; otherwise, or if
	/// parsing fails, it goes straight to nextPage.
	/// </summary>
	void soundUpdate()
	{
		string filePath = string.Empty;
		string fileData = string.Empty;
		PlayerSave.CheckRawManifestFile(ref fileData,ref filePath);
		
		Debug.Log("SoundUpdate");

		object ret = LightJson.Deserialize(fileData);

		if (ret == null)
		{
			//実際は発生する事ないはず
			//エラーの場合を考慮してタイトルに戻る
			this.nextPage();
			return;
		}

		Dictionary<string, object> manifestContent = ret as Dictionary<string, object>;
		
		if (manifestContent == null)
		{
			//実際は発生する事ないはず
			//エラーの場合を考慮してタイトルに戻る
			this.nextPage();
			return;
		}

		//music,seのアップデート対象かチェック
		string line = string.Empty;

		Dictionary<string, object> bundles = manifestContent["bundles"] as Dictionary<string, object>;
		foreach (string key in bundles.Keys)
		{
			Dictionary<string, object> asset = bundles[key] as Dictionary<string, object>;
			if (asset == null)
			{
				continue;
			}
			
			// Adding the value to "" turns it into a string, and a null value becomes an empty
			// string.
			string extOgg = "" + asset["e"];			
			string extDatapackage = "" + asset["asset"];
			
			if( ( extOgg == ".ogg" || extOgg == ".m4a" ) == false )
			{
				continue;
			}

			line += key + extOgg + "," + extDatapackage + ",";

		}

		if( line != string.Empty )
		{
			Debug.Log(line);
			
				//SE,Bgmのサウンドテーブルの再ロード処理を実装
				SoundManager.AudioPath = "Audio";
				string path = string.Empty;
				string basePath = string.Empty;

				// Without asset bundles, the table path depends on the platform: a_sound.sdt on
				// Windows and Android, i_sound.sdt on macOS and iOS. On other platforms the path
				// stays empty, and basePath is only written to the log.
				if( PRIROVEL.Engine.SingletonBehaviour<ApplicationInfomation>.Instance.Environment.UseAssetBundle == false )
				{
					DNSound.RemoveAddTable();

					if(Application.platform == RuntimePlatform.WindowsEditor || 
					   Application.platform == RuntimePlatform.WindowsPlayer || 
					   Application.platform == RuntimePlatform.Android )
					{
						path = Platform.AssetPath + "/RawFile/" + "Audio" + "/a_sound.sdt";
						basePath = Platform.AssetPath + "/RawFile/" + SoundManager.AudioPath + "/ogg/";
					}
					else if(Application.platform == RuntimePlatform.OSXEditor || 
					        Application.platform == RuntimePlatform.OSXPlayer ||
					        Application.platform == RuntimePlatform.IPhonePlayer )
					{
						path = Platform.AssetPath + "/RawFile/" + "Audio" + "/i_sound.sdt";
						basePath = Platform.AssetPath + "/RawFile/" + SoundManager.AudioPath + "/m4a/";
					}

					Debug.Log(path);
					Debug.Log(basePath);

					DNSound.UpdateTable(path, 123, false);
				}
				else
				{
					// With asset bundles, it searches the temporary audio folder for the
					// platform's sound table file; the loop keeps the name of the last file found.
					// If none is found, the path ends at the separator.
					string findFileName = "*.sdt";
					
					if(Application.platform == RuntimePlatform.WindowsEditor || 
					   Application.platform == RuntimePlatform.WindowsPlayer || 
					   Application.platform == RuntimePlatform.Android )
					{
						findFileName = "a_sound*.sdt";
					}
					else if(Application.platform == RuntimePlatform.OSXEditor || 
					        Application.platform == RuntimePlatform.OSXPlayer ||
					        Application.platform == RuntimePlatform.IPhonePlayer )
					{
						findFileName = "i_sound*.sdt";
					}

					string[] file = System.IO.Directory.GetFiles(SoundManager.AudioTemporaryPath, findFileName, System.IO.SearchOption.TopDirectoryOnly); 
					
					string removeFileName = string.Empty;
					
					foreach(string removeFile in file)
					{
						removeFileName = System.IO.Path.GetFileName(removeFile);
					}
					
					path = SoundManager.AudioTemporaryPath + "/" + removeFileName;

					DNSound.RemoveAddTable();
					DNSound.UpdateTable(path, 123, false);

					// Passes the collected "name,asset," list to DNSound.
					DNSound.SetFileNameList(line);
				}


				this.StartCoroutine("WaitSoundTableLoading");



		}
		else
		{
			this.nextPage();
		}
	}

	/// <summary>
	/// Polls every frame until DNSound.GetUpdateTableStatus(123) returns 2. Then it stops all
	/// sounds, waits one second, unloads, waits another second and loads everything again. It waits
	/// until no load labels remain before going to the next page.
	/// </summary>
	IEnumerator WaitSoundTableLoading()
	{

		while(DNSound.GetUpdateTableStatus(123) != 2)
		{
			yield return new WaitForEndOfFrame();
		}



		SoundManager.StopAll(1000);
		yield return new WaitForSeconds(1); // wait for amb fade out
		DNSound.UnloadAll();
		yield return new WaitForSeconds(1);
		
		DNSound.LoadAll();

		while(DNSound.GetLoadWaitLabelNum() > 0)
		{
			yield return new WaitForEndOfFrame();
			
		}

		this.nextPage();
	}

	/// <summary>
	/// If the web view is still open, it shows the Next button and starts music so the player can
	/// move on; otherwise it moves on at once.
	/// </summary>
	void nextPage()
	{
		if( WebViewController.IsWebViewOpen() == true )
		{
			this.nextButton.SetActive( true );
			SoundManager.Play("BGM_01",-1,100,false,false);
			return;
		}
		else
		{
			this.onTapNextButton();
		}
	}

	/// <summary>
	/// Disables the button so repeat taps do nothing. Before the tutorial reaches END it resumes
	/// the tutorial at the cached step; after that it opens the news frame and sends News failures
	/// to faildFunction.
	/// </summary>
	void onTapNextButton()
	{
		nextButton.GetComponent<Button>().interactable = false;
		WebViewController.OnClose();

		int _step = PlayerParameterCache.GetStep();

		bool isTutorial = Tutorial.Instance.IsTutorialStep( TutorialStep.END ) == false;

		if( isTutorial == true )
		{
			this.goTutorial(_step);
		}
		else
		{
			SoundManager.Play("BGM_01",-1,100,false,false);
			// ニュースページへ
			GameObject gameObject = this.GetPFSceneManager().LoadSceneAdditive("NewsFrame");
			News.CurrentMode = News.Mode.NewsAfterLogin;
			if( gameObject != null )
			{
				gameObject.transform.FindChild("News").GetComponent<News>().failedFunction = () =>
				{
					this.faildFunction();
				};
			}

		}

	}

	/// <summary>
	/// Tries to resume a saved battle. If ResumeBattle returns false, it unloads the battle scene
	/// and loads the field map at the start area.
	/// </summary>
	void onTapReturnYes()
	{
		bool loadOk = false;
		
		GameObject obj = null;	
		
		obj = base.GetPFSceneManager().LoadSceneAdditive("BattleController");
		
		loadOk = true;
		
		if( obj.GetComponent<BattleController>().ResumeBattle() == false ) 
		{
			base.GetPFSceneManager().UnloadScene("BattleController");
			loadOk = false;
		}
		
		if( loadOk == false )
		{
			GameObject fieldMap = base.GetPFSceneManager().LoadScene("FieldMap");
			FieldMap fieldMapComponent = fieldMap.GetComponent<FieldMap>();
			fieldMapComponent.MoveRequestStartArea();
		}
	}
	
	/// <summary>
	/// Deletes the saved battle and loads the field map at the start area.
	/// </summary>
	void onTapReturnNo()
	{
		BattleWork.RemoveSaveData();
		
		GameObject fieldMap = base.GetPFSceneManager().LoadScene("FieldMap");
		FieldMap fieldMapComponent = fieldMap.GetComponent<FieldMap>();
		fieldMapComponent.MoveRequestStartArea();
	}
	
	/// <summary>
	/// Same steps as onTapReturnNo: deletes the saved battle and goes to the start area.
	/// </summary>
	void onTapExpired()
	{
		BattleWork.RemoveSaveData();
		
		GameObject fieldMap = base.GetPFSceneManager().LoadScene("FieldMap");
		FieldMap fieldMapComponent = fieldMap.GetComponent<FieldMap>();
		fieldMapComponent.MoveRequestStartArea();
	}	

	// チュートリアル再開
	void goTutorial( int _step )
	{
		// Without a Title scene the tutorial cannot resume, so nothing happens.
		GameObject title = GetPFSceneManager().GetScene("Title");
		if( title == null )
		{
			return;
		}
		// A saved battle from a started quest is resumed. If resuming fails, the tutorial battle
		// starts instead. Either way, the step checks below are skipped.
		if( BattleWork.IsSaveDataExists() == true && QuestCache.IsStartQuest() )
		{
			GameObject objBattleUpdater = base.GetPFSceneManager().LoadSceneAdditive("BattleController");
			
			bool loadOk = true;
			
			if( objBattleUpdater.GetComponent<BattleController>().ResumeBattle() == false ) 
			{
				base.GetPFSceneManager().UnloadScene("BattleController");
				loadOk = false;
			}
			
			if( loadOk == false )
			{
				title.GetComponent<ToBattleTutorial>().StartTutorialBattle();
			}
			else
			{
				this.GetPFSceneManager().LoadSceneAdditive("Tips");
			}
			return;
		}
		
		// Routing by step: 50 starts the tutorial battle, 600 first saves step 700 on the server
		// and goes to the field map in its callback, and 300 goes straight to the field map.
		if( _step <= 100 )
		{

			title.GetComponent<ToBattleTutorial>().StartTutorialBattle();
			return;
		}
		// チュートリアルのジャンプ仕様対応
		// エントリーパーティ
		if( _step == 600 )
		{
			// 戦闘終了を記憶させる
			GameRequest.User.SetStep(700,this.setStepEndCallback );
			return;
		}
		
		StartCoroutine("startFieldMap");
	}

	/// <summary>
	/// Stops if IsForceMoving handles the response. On failure it shows the server's user error
	/// with an OK that ends the download as failed; on success it goes to the field map.
	/// </summary>
	void setStepEndCallback(RequestParameter _parameter)
	{
		if( GameRequest.AppRequestHandling.IsForceMoving(_parameter,this.AlertCallBack ) == true ) return;
		if(_parameter.IsFailed) {
			CommonAlert.Show( _parameter.UserError, CommonAlert.CA_YES, this.AlertCallBack,null,null);
			return;
		}
		this.StartCoroutine("startFieldMap");
	}

	/// <summary>
	/// Reuses the open Tips scene or loads one, waits each frame until it closes, then loads the
	/// field map at the start area.
	/// </summary>
	IEnumerator startFieldMap()
	{
		Debug.Log("startFieldMap in");
		GameObject tipsObject = GetPFSceneManager().GetScene("Tips");
		if( tipsObject == null )
		{
			tipsObject = this.GetPFSceneManager().LoadSceneAdditive("Tips");
		}
		Tips tips = tipsObject.GetComponent<Tips>();
		
		while( tips.IsClosed() == false )
		{
			Debug.Log("startFieldMap while");
			yield return null;
		}
		GameObject fieldMap = GetPFSceneManager().LoadScene("FieldMap");
		FieldMap fieldMapComponent = fieldMap.GetComponent<FieldMap>();
		fieldMapComponent.MoveRequestStartArea();
		Debug.Log("startFieldMap end");
	}

	/// <summary>
	/// Resets the animation to its start position and begins the slide-in phase.
	/// </summary>
	private void startRootAnimetion()
	{
		if( this.animeRoot == null )
		{
			return;
		}
		this.animeRoot.transform.localPosition = this.AnimeStartPosition;
		this.updateAnimeFunc = this.updateAnimeIn;
	}

	/// <summary>
	/// Each frame moves 10% of the remaining distance toward -230; from -400 the first step moves
	/// 17, to -383. It switches to the tracking phase when closer than 0.1 or once progress passes
	/// 5%.
	/// </summary>
	private void updateAnimeIn(float _deltaTime,float _progress)
	{
		if( this.animeRoot == null )
		{
			return;
		}
		Vector3 diff = this.AnimeSubStartPosition - this.animeRoot.transform.localPosition;

		if( diff.magnitude < 0.1f || _progress > 5f)
		{
			this.animeRoot.transform.localPosition = this.AnimeSubStartPosition;
			this.updateAnimeFunc = this.updateAnime;
			return;
		}

		this.animeRoot.transform.localPosition = diff * 0.1f +  this.animeRoot.transform.localPosition;
	}

	/// <summary>
	/// Places the animation linearly between -230 and 230 by progress; at 50% it sits at x 0. At
	/// 100% or more it snaps to 230 and starts the slide-out.
	/// </summary>
	private void updateAnime(float _deltaTime,float _progress)
	{
		if( this.animeRoot == null )
		{
			return;
		}

		if( _progress >= 100 )
		{
			this.animeRoot.transform.localPosition = this.AnimeSubEndPosition;
			this.updateAnimeFunc = this.updateAnimeOut;
			return;
		}

		Vector3 endStartDiff = this.AnimeSubEndPosition - this.AnimeSubStartPosition;
		Vector3 pos = this.AnimeSubStartPosition + (endStartDiff * (_progress / 100) );
		this.animeRoot.transform.localPosition = pos;

	}

	/// <summary>
	/// Eases toward 400 by 10% of the remaining distance each frame; once closer than 0.1 it snaps
	/// there and clears the phase, which stops the animation.
	/// </summary>
	private void updateAnimeOut(float _deltaTime,float _progress)
	{
		if( this.animeRoot == null )
		{
			return;
		}
		Vector3 endPos = this.AnimeEndPosition;
		Vector3 diff = endPos - this.animeRoot.transform.localPosition;

		if( diff.magnitude < 0.1f)
		{
			this.animeRoot.transform.localPosition = endPos;
			this.updateAnimeFunc = null;
			return;
		}
		
		this.animeRoot.transform.localPosition = diff * 0.1f + this.animeRoot.transform.localPosition;

	}

	// Update is called once per frame
	void Update () 
	{
		this.nowDownloadSize = 0;
		if( this.loadParameterList != null )
		{

			for( int i=0; i<loadParameterList.Count; i++ )
			{
				LoadParameter parameter = this.loadParameterList[i];
				BundleInfo info = (BundleInfo)parameter.Data;
				long size = (long)(info.Size * parameter.DownloadProgress);
				this.nowDownloadSize += size;
			}
		}

		if( this.loadParameterListForRawFile != null )
		{
			
			for( int i=0; i<loadParameterListForRawFile.Count; i++ )
			{
				LoadParameter parameter = this.loadParameterListForRawFile[i];
				RawFileInfo info = (RawFileInfo)parameter.Data;
				long size = (long)(info.Size * parameter.DownloadProgress);
				this.nowDownloadSize += size;
			}
		}

		float	rateT = (float)this.nowDownloadSize / (float)this.maxDownloadSize;
		float	rate100 = rateT * 100.0f;
		if( this.progressImage != null )
		{
			this.progressImage.fillAmount = rateT;
		}
		if( this.textComponent != null )
		{
			// The "f0" format rounds to a whole percentage.
			this.textComponent.text = string.Format("{0:f0}%",rate100);
		}

		if( this.updateAnimeFunc != null )
		{
			this.updateAnimeFunc(Time.deltaTime,rate100);
		}
	}
}
