/*
 * Shows web pages in an overlay dialog scene. The static OpenWebView overloads map a Mode to a
 * URL, load the "WebViewController" scene or reuse the one already loaded, and then call Init,
 * optionally SetMargins, Load or LoadLocalHtml, and OpenDialog, in that order. The static
 * CurrentMode is shared state that decides whether background taps close the dialog, whether there
 * is a back button, which margins are used and what happens on close. The support modes first send
 * a server request, and its reply supplies a key that is added to the page URL. CloseDialog hides
 * the native view and then unloads the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

using PRIROVEL.Engine;
using GameObjectExtensions;


/// <summary>
/// WebView画面のコントローラークラス
/// </summary>
public class WebViewController : PFScene
{
	private WebView webViewObject;		// WebViewコンポーネント
	private GameObject webViewObjectObj;	// WebViewのゲームオブジェクト
	private Rect rect;			// 表示領域の矩形

	public enum Mode{
		Normal,
		Application,
		Payment,
		Settlement,
		Commercial,
		Osl,
		Ads,
		Help,			// アプリ内部からのヘルプページ表示
		HelpFromMenu,		// メニューからのヘルプページ表示
		Support,		// アプリ内部からのお問い合わせページ表示(デバッグ)
		SupportFromMenu,	// メニューからのお問い合わせページ表示
		TitleSupport,		// タイトル画面からの お問い合わせページ表示
		Official,		// お知らせページ
		SupportModel,		// サポート専用モデル用ページ
		PvpNormal,		// PVPガイドノーマルページ
		PvpEvent,		// PVPガイドイベントページ
		Download,		// ランダムDLページ
	}

	public static Mode		CurrentMode		= Mode.Normal;

	private GameObject		ButtonBack;
	
	/// <summary>
	/// WEBビューダイアログが開かれているか判定する
	/// </summary>
	/// <returns><c>true</c> 開かれている。</returns>
	public static bool IsWebViewOpen()
	{
		// WebViewControllerが開いているか判定するAPIが今のところ無いので別手段
		return SingletonBehaviour<PFSceneManager>.Instance.GetScene("WebViewController") != null;
	}
	
	#region WebView関連
	/// <summary>
	/// A null result from LoadSceneAdditive is taken to mean the scene already exists, so its clone
	/// is looked up by name instead. If that lookup also fails, nothing happens.
	/// </summary>
	public static void OpenWebView(string url="", bool is_local=false, Action openCompleteCallback = null, Action<string> msgHandler = null)
	{
		//WebViewの表示をシーン化し、そのシーンにWebViewControllerがアタッチされた
		//WebViewObjectがロードされていればそれをつかい、されていなければ新規にロードされた
		//WebViewObjectがすでにロードされた場合、SceneManagerがシーンを管理しているので次回以降ロードできなくなる
		GameObject webview_controller = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("WebViewController", "WebViewController");
		if(webview_controller == null){
			//シーンがすでに存在したというふうに判断し、シーンを新規作成しない
			webview_controller = GameObject.Find("WebViewController(Clone)");	// クローン見っける
			if(webview_controller == null){
				return;
			}
		}
		
		// Init has to come first, because it assigns webViewObject and webViewObjectObj, and
		// SetMargins, Load and OpenDialog all use them.
		webview_controller.GetComponent<WebViewController>().Init(msgHandler);
		
		// This runs after Init, so in Download mode it replaces the default margins (8, 98, 8,
		// 160) with a much larger bottom margin of 329.
		if(CurrentMode == Mode.Download)webview_controller.GetComponent<WebViewController>().SetMargins(8, 53, 8, 329);

		if(is_local) {
			webview_controller.GetComponent<WebViewController>().LoadLocalHtml(url);
		}else {
			webview_controller.GetComponent<WebViewController>().Load(url);
		}
		
		webview_controller.GetComponent<WebViewController>().OpenDialog();
	}
	
	/// <summary>
	/// 各ページによってWebページを開く。直接指定する場合はOpenWebView(url)を使う。
	/// </summary>
	public static void OpenWebView(Mode mode = Mode.Normal, Action openCompleteCallback = null, Action<string> msgHandler = null)
	{
		// Mode.Normal, and Mode.Download, which has no case below, leave url empty.
		string url = string.Empty;			// WEBビューに表示するURL
		bool is_local = false;				// URLがローカルならtrue、外部URLならfalse

		// Every URL-backed mode reads its address from the environment's WebViewUrls. Help and
		// HelpFromMenu share one entry, and so do Support and SupportFromMenu.
		switch(mode) {
		case Mode.Normal:
			break;
		case Mode.Application:
			url = SingletonBehaviour<ApplicationInfomation>.Instance.Environment.WebViewUrls.Application;
			break;
		case Mode.Payment:
			url = SingletonBehaviour<ApplicationInfomation>.Instance.Environment.WebViewUrls.Payment;
			break;
		case Mode.Settlement:
			url = SingletonBehaviour<ApplicationInfomation>.Instance.Environment.WebViewUrls.Settlement;
			break;
		case Mode.Commercial:
			url = SingletonBehaviour<ApplicationInfomation>.Instance.Environment.WebViewUrls.Commercial;
			break;
		case Mode.Osl:
			url = SingletonBehaviour<ApplicationInfomation>.Instance.Environment.WebViewUrls.Osl;
			break;
		case Mode.Ads:
			url = SingletonBehaviour<ApplicationInfomation>.Instance.Environment.WebViewUrls.Ads;
			break;
		case Mode.Help:
		case Mode.HelpFromMenu:
			url = SingletonBehaviour<ApplicationInfomation>.Instance.Environment.WebViewUrls.Help;
			break;
		case Mode.Support:
		case Mode.SupportFromMenu:
			// The support modes do not open a page here. They make sure the scene exists and start
			// a request, and the page opens later from getSupportCmdDelegate. CurrentMode is set
			// before returning so that the later Init and CloseDialog see the support mode.
			GameObject webview_controller = SingletonBehaviour<PFSceneManager>.Instance.GetScene("WebViewController");
			if(webview_controller == null)
			{
				webview_controller = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("WebViewController");
			}
			webview_controller.GetComponent<WebViewController>().OpenSupportWebView();
			CurrentMode = mode;
			return;
		case Mode.TitleSupport:
			url = SingletonBehaviour<ApplicationInfomation>.Instance.Environment.WebViewUrls.TitleSupport;
			break;
		case Mode.Official:
			url = SingletonBehaviour<ApplicationInfomation>.Instance.Environment.WebViewUrls.Official;
			break;
		case Mode.SupportModel:
			url = SingletonBehaviour<ApplicationInfomation>.Instance.Environment.WebViewUrls.SupportModel;
			break;
		case Mode.PvpNormal:
			url = SingletonBehaviour<ApplicationInfomation>.Instance.Environment.WebViewUrls.PvpNormal;
			break;
		case Mode.PvpEvent:
			url = SingletonBehaviour<ApplicationInfomation>.Instance.Environment.WebViewUrls.PvpEvent;
			break;
		}
		// CurrentMode is static and stays set after the dialog closes, so it carries over into any
		// later open that goes straight through OpenWebView(url).
		CurrentMode = mode;			// 画面の状態を設定
	
		//お知らせ、お問い合わせはブラウザ表示
		if(CurrentMode == Mode.Official || CurrentMode == Mode.TitleSupport){
			Application.OpenURL(url);
			return;
		}

		OpenWebView(url, is_local, openCompleteCallback, msgHandler);
	}

	/// <summary>
	/// ランダムDLページを開く
	/// </summary>
	public static void OpenDownloadWebView(int pageNo = 0)
	{
		// The mode must be set before OpenWebView(url) runs, so that Init skips the tap-to-close
		// listener and the back button and the Download margins are applied. For example, pageNo 3
		// adds "?=3" to the Download URL.
		CurrentMode = Mode.Download;
		string url = SingletonBehaviour<ApplicationInfomation>.Instance.Environment.WebViewUrls.Download + "?=" + pageNo;
		OpenWebView(url);
	}
    public void OpenSupportWebView()
    {
        // Sends the support command request with the application version. The reply is handled
        // asynchronously in getSupportCmdDelegate.
        GameRequest.Support.GetSupportCmd(SingletonBehaviour<ApplicationInfomation>.Instance.ApplicationVersion, getSupportCmdDelegate);
    }
    void getSupportCmdDelegate(RequestParameter _parameter)
    {
        DebugViewer.Log(_parameter.ResponseText);
        // If the request triggers a forced transition, the lambda closes any open dialog and the
        // handler stops without opening a page.
        if (GameRequest.AppRequestHandling.IsForceMoving(_parameter, () =>
        {
            DebugViewer.LogWarning("!!! EndQuest 強制遷移発生 !!!");
            GameObject webview_controller = SingletonBehaviour<PFSceneManager>.Instance.GetScene("WebViewController");
            if (webview_controller == null)
            {
                return;
            }

            //WebView 削除
            webview_controller.GetComponent<WebViewController>().CloseDialog();
        })
        ) return;
        // A failed request closes the dialog that was loaded for it and opens nothing.
        if (_parameter != null && _parameter.IsFailed)
        {
            GameObject webview_controller = SingletonBehaviour<PFSceneManager>.Instance.GetScene("WebViewController");
            if (webview_controller == null)
            {
                return;
            }
            //WebView 削除
            webview_controller.GetComponent<WebViewController>().CloseDialog();
            return;
        }
        Hashtable response = _parameter.Response;
        // If "result" is missing or is not a dictionary, no page is opened.
        if (response.ContainsKey("result") && response["result"] is IDictionary)
        {
            // The as-cast needs a Dictionary<string, object>. Any other IDictionary type gives
            // null here.
            Dictionary<string, object> dictSettlement = response["result"] as Dictionary<string, object>;
            string key = JsonUtil.getStringValue(dictSettlement, "key");
            
            // 送信するURLにサーバーから取得したキーを含める
            string url = SingletonBehaviour<ApplicationInfomation>.Instance.Environment.WebViewUrls.Support;
            // An empty key leaves the bare Support URL. For example, the key "abc" turns it into
            // Support + "?key=abc".
            if (key != string.Empty)
            {
                url += "?key=" + key;
            }
            DebugViewer.Log(url);

            // This uses the URL overload, which leaves CurrentMode at the support mode set
            // earlier.
            OpenWebView(url);
        }
    }

	#endregion
	
	
	void OnDestroy()
	{
		// The shared WebView object is destroyed together with this controller, so a later Init
		// that cannot find it loads a new one from Resources.
		Destroy(webViewObjectObj);
	}
	
	/// <summary>
	/// 初期化
	/// </summary>
	/// <param name="callback">メッセージを受け取った時に呼び出されるコールバック</param>
	public void Init(Action<string> callback = null)
	{
		// WebViewを取得
		GameObject webview = GameObject.Find("WebViewObject(Clone)");
		// An existing "WebViewObject(Clone)" is reused if one is found. Otherwise the prefab is
		// loaded from Resources and instantiated.
		if(webview == null){
			// WebViewがなければWebViewComponentをAddComponentする
			GameObject webviewobj = (GameObject)(Resources.Load("WebViewObject", typeof(GameObject)));
			webview = (GameObject)Instantiate(webviewobj,Vector3.zero,Quaternion.identity);	// プレファブのままシーンにロードするとモデルがきえるので、クローンする
			// Passing false keeps the prefab's local layout under the Canvas, instead of
			// preserving its world position.
			webview.GetComponent<RectTransform>().SetParent(GameObject.Find("Canvas").transform, false);	// シーンを生成し、表示順序がList的なので先に表示されているオブジェクトの手前に表示されるかもしれないので、その回避
		}
		webViewObjectObj = webview;

		// Notes: 背景クリックでウインドウを閉じるイベントの有効化。ボタンを押して表示するヘルプなどのウインドウは有効化しない	
		Button button = webViewObjectObj.transform.FindChild("ImageBgTapArea").GetComponent<Button>();
		// The object may be reused across opens, so listeners are cleared first. Without this,
		// every Init would stack another CloseDialog on the background tap.
		button.onClick.RemoveAllListeners();

		// The shift is relative, so each Init on a reused object moves it a further 100 units
		// along z.
		webViewObjectObj.transform.localPosition -= new Vector3(0, 0, 100);
		// Download mode gets neither tap-to-close nor a back button. Every other mode gets both.
		switch (CurrentMode)
		{
		case Mode.Download:
			break;
		default:
			//appファイル用にダイアログを閉じるイベントを追加
			button.onClick.AddListener(CloseDialog);

			setBackButton();
			break;
		}
		
		if(callback == null)
			callback = defaultHandleMessage;

		// アプリケーションがAndroidかiOS上でしか指定した場所に表示できないので、回避できるところを回避する
		if(Application.platform != RuntimePlatform.WindowsEditor){
			webViewObject = webview.GetComponent<WebView>();
			if(webViewObject == null){
				webViewObject = webview.AddComponent<WebView>();
			}
			webViewObject.Init(callback);
		
			// Centres a 560x776 rectangle on the screen. A 1080x1920 screen, for example, gives
			// xMin 260 and yMin 572. Width and height are set after the min edges, so the final
			// size is exactly 560x776. The rect is only logged.
			rect.xMin = (Screen.width - 560)/2f;
			rect.yMin = (Screen.height - 776)/2f;
					
			rect.width  = 560;
			rect.height = 776;

			DebugViewer.Log("Screen.width :" + Screen.width);
			DebugViewer.Log("Screen.height:" + Screen.height);

			DebugViewer.Log(rect);
			
			// 縦スクロールバー幅が8, 上が98、下が160
			SetMargins(8, 98, 8, 160);		// 表示位置を設定
		}
	}

    void Update()
    {
        // In Download mode the Escape key is ignored.
        if (CurrentMode != Mode.Download)
        {
            // Escape closes the dialog only when the scene manager reports this object as the one
            // that should receive back presses.
            if (SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(gameObject) && Input.GetKeyDown(KeyCode.Escape))
            {
                Debug.Log("Back key pressed in " + SceneName);
                CloseDialog();
            }
        }
    }

	/// <summary>
	/// Scales the top and bottom margins by screen height / 1024 and passes them to the native
	/// view, then resizes the dark "Back" panel. For example, on a 1080x1920 screen with (8, 98, 8,
	/// 160): heightParam is 1.875, so the view gets top 183 and bottom 300. The panel is placed at
	/// y -90 and sized 576 x 782.
	/// </summary>
	public void SetMargins(int left, int top, int right, int bottom)
	{
		float baseWidth = 1024;				// App Viewer 2013-10-16 時点で（おそらく）ゲーム内サイズはなぜか1024x768固定なので、webViewで表示しているwebページ側にもそのサイズになるようにスクリプトを動かしているため、こちらもその前提。

		float baseHeight = 768;

		float ratioHeight = (float)Screen.height / (float)Screen.width;
		
		float heightParam = (float)Screen.height / baseWidth ;
		float widthParam = (float)Screen.width / baseHeight ;

		// widthParam is computed from the 768 base, but only top and bottom are scaled for the
		// call below. sub_left and sub_right are only logged.
		float sub_top    = (float)top    * heightParam;		// 親オブジェクトから該当端までの距離もしくはマージンをとりたい距離
		float sub_bottom = (float)bottom * heightParam;
		float sub_left   = (float)left   * widthParam;
		float sub_right  = (float)right  * widthParam;
		float sub_back_width = 8;		// webview側の縦スクロールバーの横幅。背景の縦幅を広げる
		float sub_back_height = 8;

		Debug.Log(sub_left);
		Debug.Log(sub_right);

		if(webViewObject != null)
		{
			// 親オブジェクトからの余白を調整している
			// 左マージン, 上マージン, 右マージン, 下マージン
			webViewObject.SetMargins(left, (int)sub_top, right, (int)sub_bottom);

		}
		if(webViewObjectObj != null)
		{
			// The panel position and size use the raw, unscaled top and bottom values in canvas
			// units. The 1024 base width divided by the screen aspect gives the panel width.
			webViewObjectObj.transform.FindChild("Back").GetComponent<RectTransform>().anchoredPosition = new Vector2(0, -1 *(top - sub_back_height));		// 背景の高さをweb側余白(top)から少し余裕を持たせた値までに設定。web側余白(bottom)は無視
			webViewObjectObj.transform.FindChild("Back").GetComponent<RectTransform>().sizeDelta = new Vector2(baseWidth/ratioHeight, (baseWidth + (sub_back_width * 2)) - top - bottom);		// 暗幕サイズ調整
		}
	}

	public void defaultHandleMessage(string msg)
	{
		// Messages from the page are comma-separated, and the first field selects the command. For
		// example, "SePlay,NAME" plays the sound effect NAME. An empty message yields one empty
		// field and falls through to default.
		String[] name = msg.Split(',');
		
		DebugViewer.Log("message : " + name[0]);
		switch(name[0]) {
		case "SePlay":
			// SE演出
			if (name.Length > 1 && name.GetValue(1) != null) {
				SoundManager.Play(name[1].ToString(), -1, 100, false, false);
			}
			break;
		default:
			break;
		}
	}

	#region WebView初期化用関数
	public void Load(string url = "")
	{
		// Every web platform loads the URL and then injects a bridge script through a second
		// javascript: URL. The script gives the page a Unity.call function that sends messages
		// back to the callback set in Init.
		switch (Application.platform)
		{
			// AndroidでLoadHTMLしてTitleを持ってくるやり方を使ってたけど、UIWebViewにはDocument.titleを取ってくるメソッドがない
		case RuntimePlatform.Android:
			// On Android only a load listener is added, and it calls Unity.call('loaded') once the
			// page finishes loading.
			webViewObject.LoadUrl(url);
			webViewObject.LoadUrl("javascript:window.addEventListener('load', function() { " +
			                      "  Unity.call('loaded');" +
			                      "}, false);");
			break;
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
		case RuntimePlatform.IPhonePlayer:
			// On Apple platforms window.Unity.call is defined on load. It sends each message by
			// briefly adding an iframe whose src uses the unity: scheme.
			webViewObject.LoadUrl(url);
			webViewObject.LoadUrl("javascript:window.addEventListener('load', function() {"
		                      + "\twindow.Unity = {"
		                      + "\t\tcall:function(msg) {"
		                      + "\t\t\tvar iframe = document.createElement('IFRAME');"
		                      + "\t\t\tiframe.setAttribute('src', 'unity:' + msg);"
		                      + "\t\t\tdocument.documentElement.appendChild(iframe);"
		                      + "\t\t\tiframe.parentNode.removeChild(iframe);"
		                      + "\t\t\tiframe = null;"
		                      + "\t\t}"
		                      + "\t}}, false);");
			break;
		case RuntimePlatform.WindowsWebPlayer:
		case RuntimePlatform.OSXWebPlayer:
			// In the web player, messages go through the parent page's unityWebView.sendMessage,
			// and any click on the window reports 'clicked'.
			webViewObject.LoadUrl(url);
			webViewObject.LoadUrl("javascript:parent.$(function() {"	// parent.$を追加
			                      + "\twindow.Unity = {"
			                      + "\t\tcall:function(msg) {"
			                      + "\t\t\tparent.unityWebView.sendMessage('WebViewObject', msg)"
			                      + "\t\t}"
			                      + "\t};"
			                      + "\tparent.$(window).click(function() {"	// parent.$を追加
			                      + "\t\twindow.Unity.call('clicked');"
				 			      + "\t});"
		                      	+ "});");
			break;			
		default:
			//WebViewなし対応で避難先に書いた
			Application.OpenURL(url);
			break;
		}
	}
	
	/// <summary>
	/// プロジェクト内にあるHTMLを表示する
	/// </summary>
	/// <param name="url">Html path.</param>
	public void LoadLocalHtml(string url = "")
	{
		switch (Application.platform)
		{
		// AndroidでLoadHTMLしてTitleを持ってくるやり方を使ってたけど、UIWebViewにはDocument.titleを取ってくるメソッドがない
		case RuntimePlatform.Android:
			webViewObject.LoadUrl("file:///android_asset/" + url);
			webViewObject.LoadUrl("javascript:window.addEventListener('load', function() { "
			                      +"  Unity.call('loaded');"
			                      +"}, false);");
			break;
		case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
			webViewObject.LoadUrl("file://" + Application.dataPath + "/Raw" + url);
			webViewObject.LoadUrl("javascript:window.addEventListener('load', function() {"
		                      + "\twindow.Unity = {"
		                      + "\t\tcall:function(msg) {"
		                      + "\t\t\tvar iframe = document.createElement('IFRAME');"
		                      + "\t\t\tiframe.setAttribute('src', 'unity:' + msg);"
		                      + "\t\t\tdocument.documentElement.appendChild(iframe);"
		                      + "\t\t\tiframe.parentNode.removeChild(iframe);"
		                      + "\t\t\tiframe = null;"
		                      + "\t\t}"
		                      + "\t}}, false);");
			break;
		default:
		break;
		}
	}
	#endregion

	/// <summary>
	/// 背景タップ領域を非表示にする
    /// </summary>
    public void HideBgTapArea()
    {
		// Hiding the tap area stops background taps from reaching the CloseDialog listener that
		// Init added.
		webViewObjectObj.transform.FindChild("ImageBgTapArea").gameObject.SetActive(false);
    }
			
    /// <summary>
    /// 背景タップ領域を表示する
    /// </summary>
    public void ShowBgTapArea()
    {
		webViewObjectObj.transform.FindChild("ImageBgTapArea").gameObject.SetActive(true);
    }
			
	/// <summary>
	/// ダイアログを開く
	/// </summary>
	public void OpenDialog()
	{
		// Help and support opened from the menu, and the Download page, hide the background tap
		// area, so a tap outside the page does not close them.
		switch (CurrentMode)
		{
		case Mode.HelpFromMenu:
		case Mode.SupportFromMenu:
		case Mode.Download:
			HideBgTapArea();
			break;
		}

		// The GameObject is activated on every platform. The native view is shown only on the
		// platforms where Init attached a WebView component.
		webViewObjectObj.SetActive(true);
		
		switch (Application.platform)
		{
		case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.Android:
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
			webViewObject.Visible = true;
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// ダイアログを閉じる
	/// </summary>
	/// <remarks>
	/// ダイアログ非表示の度にWebViewをdestroyしてしまうと再表示の時に WebView.Init() 後に
	/// MonoBehaviourの LateUpdate が呼ばれる前に各アプリケーション通知の Update メソッドが
	/// 実行されるのでNullアクセスが発生する為 閉じる段階では webViewObject.Visible =
	/// false にしておき オブジェクト自体は削除しない。
	/// </remarks>
	public void CloseDialog()
	{
		// The native view is stopped and hidden rather than destroyed, as the remarks explain. The
		// null check covers a dialog whose Init never attached a WebView.
		switch (Application.platform)
		{
		case RuntimePlatform.IPhonePlayer:
		case RuntimePlatform.Android:
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
			if (webViewObject != null)
			{
				webViewObject.StopLoading();
				webViewObject.Visible = false;
			}
			break;
		default:
			break;
		}
		// Only the menu-opened modes notify the menu through Menu.PopupCallback. The other modes
		// just log or do nothing.
		switch (CurrentMode)
		{
		case Mode.Normal:
			break;
		case Mode.Help:
			Debug.Log("ヘルプページを閉じました");
			break;
		case Mode.HelpFromMenu:
		case Mode.SupportFromMenu:
			Menu.PopupCallback();
			break;
		case Mode.Support:
			Debug.Log("お問い合わせページを閉じました");
			break;
		default:
			break;
		}
		SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("WebViewController");	// ← CloseWebViewDialog関数前に置くとシーンが閉じる前にWebViewを閉じる関数がコールされてnullになる
	}

	public static void OnClose()
	{
		// A static entry point that closes the dialog only if the scene is currently loaded, and
		// does nothing otherwise.
		GameObject webview_controller = SingletonBehaviour<PFSceneManager>.Instance.GetScene("WebViewController");
		if(webview_controller == null)
		{
			//シーンも初期化できていないので、戻ってOK
			//シーンを呼び出した時、Findしたシーンがnullの場合戻っている
			return;
		}

		//シーンにあるWebViewを削除
		webview_controller.GetComponent<WebViewController>().CloseDialog();
	}

	private void setBackButton()
	{
		// Moves ButtonBack by subtracting its anchoredPosition from localPosition and then adding
		// (40, 40). For example, a localPosition of (100, -50, 0) with the same anchoredPosition
		// ends at (40, 40, 0). z is left alone.
		ButtonBack = webViewObjectObj.transform.FindChild("ButtonBack").gameObject;
		Vector3 ButtonBackPosition = ButtonBack.GetComponent<RectTransform>().anchoredPosition;
		ButtonBack.transform.localPosition -= ButtonBackPosition;
		// ボタンの位置をゆとりのある位置へ移動
		ButtonBack.transform.localPosition += new Vector3(40f, 40f, 0);
		ButtonBack.name = "ButtonBack";

		// SetParent keeps the world position here, so the offset applied above is preserved.
		ButtonBack.transform.SetParent(webViewObjectObj.transform);

		// GetComponentInParent looks for a Button on ButtonBack itself first, then on its
		// ancestors.
		ButtonBack.GetComponentInParent<Button>().onClick.AddListener(() =>
			{
				SoundManager.Play("SE_SYS_MODORU", -1, 100, false, false);
				CloseDialog();
			});

		ButtonBack.GetComponent<Image>().enabled = true;
	}
}
