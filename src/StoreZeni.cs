/*
 * Runs a store scene with exchange rows priced in ゼニ, two web-link buttons, a marquee and a back
 * button, all placed under AlertCanvas. Start calls init, which finds scene objects by name,
 * builds the back button and one buy row per count in a localized comma list, wires listeners, and
 * starts the intro animations and a delayed scroll clamp. Closing goes through the static OnClose,
 * reached from the back button or the back key. OnClose removes the back button, restores the
 * camera, unloads the scene's assets, runs the stored close callback and unloads the scene. The
 * callback and the back button are static fields shared by whichever instance is open.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;
using UnityEngine.UI;
using System;
using PRIROVEL.Utility;
using Text = UnityEngine.UI.Text;

public class StoreZeni : PFScene {

	//---------------------------------------------.
	protected static string sceneName = "StoreZeni";
	/// <summary>
	/// Awake clears this, so SetCloseCallback must be called after the scene object has woken, or
	/// the value is lost.
	/// </summary>
	protected static UnityEngine.Events.UnityAction closeCallback;
	private GameObject GearLeft;
	private GameObject GearRight;
	private GameObject MarqueeObject;
	private GameObject TitleObject;
	private GameObject WebButton1;
	private GameObject WebButton2;
	private ScrollRect ScrollObject;
	private GameObject ScrollPanel;
	/// <summary>
	/// Kept static so the static OnClose can destroy it; it hangs under AlertCanvas, not under this
	/// scene object.
	/// </summary>
	private static GameObject ButtonBackPrefab;
	
	private static float rot = 10f;
	private bool bRot = false; 
	private static string webUrl1 = string.Empty;
	private static string webUrl2 = string.Empty;
	private static float normalListHeight = 300f;
	private static float normalListBottom = -180f;
	
	void init () {

		// アラートキャンバスを親にする
		GameObject RootPanelBack = GameObject.Find("AlertCanvas");
		this.gameObject.transform.SetParent( RootPanelBack.transform );

		// 週賞Web部の取得
		webUrl1 = LocalizedString.Get("storeShikinUrl");
		webUrl2 = LocalizedString.Get("storeTokushoUrl");

		// 歯車の取得
		GearLeft = GameObject.Find("ImageGearLeft");
		GearRight = GameObject.Find("ImageGearRight");

		MarqueeObject = GameObject.Find( "StoreMarquee" );

		// タイトル部の取得
		TitleObject = GameObject.Find("StoreTextHeader");

		// スクロールを取得 
		ScrollObject = GameObject.Find( "ScrollStoreRect" ).GetComponent<ScrollRect>();
		ScrollPanel = GameObject.Find( "ScrollStoreRect/PanelStoreBase" );

		// WEB部ボタンの取得
		WebButton1 = GameObject.Find( "Button1" );
		WebButton2 = GameObject.Find( "Button2" );

		// Backボタンアサイン
		setBackButton();

		// ボタンのフレームをつける
		setBuyButton();

		// スクロール時にオブジェクトの制限
		ScrollObject.onValueChanged.AddListener( vector2 => {
			// The scroll vector is ignored; each change just re-clamps the panel's position.
			controllScroll( vector2 );
		});
		// 証紙Webボタン押下時
		WebButton1.GetComponent<Button>().onClick.AddListener(() => {
			playSe();
			openWebView( webUrl1 );
		});

		// 特商Webボタン押下時
		WebButton2.GetComponent<Button>().onClick.AddListener(() => {
			playSe();
			openWebView( webUrl2 );
		});

		//マルキューテキストを表示
		MarqueeObject.GetComponent<Marquee>().SetTexts( MarqueeUtil.GetMarqueeTextList (MarqeePageDefine.StoreZeni_Top));

		// タイトルを入れる
		string title = LocalizedString.Get( "storeZeniTitle" );
		TitleObject.GetComponent<Text>().text = title;

		// スタートアニメを呼ぶ
		WindowAnimation WindowAnimation = GetComponent<WindowAnimation>();
		WindowAnimation.PosStartAnimation();

		//ウィンドウBGにスタートアニメーションをつける
		Transform p = transform.FindChild("ImageBgMask/BgBase2/BgBase1");
		WindowAnimation HomeAnimator = p.GetComponent<WindowAnimation>();
		HomeAnimator.PosStartAnimation(null,0);

		// スクロールの初期位置を設定する。
		StartCoroutine( scrollCoroutine() );
	}

	// スクロールの初期位置を設定するコルーチン
	IEnumerator scrollCoroutine() {
		// After a short wait the handler is fired once by hand, so the clamp also applies to the
		// starting position before any user scroll.
		yield return new WaitForSeconds( 0.01f );
		ScrollObject.onValueChanged.Invoke( Vector2.zero );
	}

	// 外部用 closeCB設定
	public static void SetCloseCallback( UnityEngine.Events.UnityAction callback = null )
	{
		closeCallback = callback;
	}

	// 購入ボタン設定
	private void setBuyButton() {

		// 男気玉ショップリストの設定値を取得する
		string l = LocalizedString.Get( "umehoshiZeniShopList" );

		// ','ベースでスプリットする。
		string[] list = l.Split(',');
		// The master entry with id 1 supplies the Charge that multiplies every count in the list.
		ShopExchangeZeniDetail shopZeni = Master.Instance.FindEntity<ShopExchangeZeniEntity>().Find(1);
		int val = shopZeni.Charge;

		//男気玉ごとに追加
		for(int index=0;index<list.Length;index++){

			// int.Parse throws on an entry that is not a plain integer, such as an empty one left
			// by a trailing comma. For example, list "10,50" with Charge 100 gives rows 0 and 1
			// priced from 1000 and 5000, each formatted by CommaText and suffixed with ゼニ.
			int gemCnt = int.Parse(list[index]);
			addData(index, PRIROVEL.Utility.Text.CommaText(gemCnt*val) + "ゼニ", "男気玉 x" + gemCnt,gemCnt);

		}

	}

	// ストアアイテム追加
	private void addData( int index, string title, string price, int gemCnt ) {

		// ストアアイテムをロードする。
		GameObject row = Instantiate( ResourceManager.Instance.Load("StoreZeniItem", typeof( GameObject ), sceneName) ) as GameObject;
		if( row == null ) {
			return;
		}

		// アイテムフレームをロードする。
		GameObject itemFrame = Instantiate( ResourceManager.Instance.Load("ItemFrame", typeof( GameObject ), sceneName) ) as GameObject;
		if( itemFrame == null ) {
			return;
		}

		// 親名を決めて親を取得する
		string parentName = "ScrollStoreRect/PanelStoreBase";
		GameObject parentObj = GameObject.Find( parentName );
		if( parentObj == null ) {
			Debug.LogError( "parent Object is NULL." );
			return;
		}

		// 親を指定する
		row.transform.SetParent( parentObj.transform );
		string itemNum = "storeItem." + index.ToString();
		// The unique name storeItem.<index> is what the path lookups below rely on, and the row
		// must already be parented for those paths to resolve.
		row.name = itemNum;
		// SetParent keeps world scale by default, so the local scale is put back to 1.
		row.transform.localScale = new Vector3( 1f, 1f, 1f );

		// 文字情報挿入
		GameObject.Find( itemNum + "/ImageTitleFrame/TextNumTitle" ).GetComponent<Text>().text = title;
		GameObject.Find( itemNum + "/ImagePriceFrame/TextPriceTitle" ).GetComponent<Text>().text = price;

		// テキスト欄は使わない
		GameObject.Find( itemNum + "/ImageTitleFrame/TextInfo" ).GetComponent<Text>().text = string.Empty;

		// 購入ボタンのリスナー設定
		setListener( itemNum + "/ButtonFrame/ImageButtonBg/Button" , gemCnt);

		// 購入ボタンにアイテムフレームをアサイン

		// 画像の親アタッチ部(アサイン部)を探す
		GameObject frameParent = GameObject.Find( itemNum + "/ImageIcon" );

		// ゼニを入れてSetメソッドを呼ぶ
		itemFrame.GetComponent<ItemFrame>().SetItemFrame( 2000001, sceneName, null );

		// アサイン部にフレームをアサインする。
		itemFrame.transform.SetParent( frameParent.transform );

		//画像位置を左上に揃える。
		RectTransform rtransform = itemFrame.GetComponent<RectTransform>();
		rtransform.anchorMin = new Vector2( 0f, 1f );
		rtransform.anchorMax = new Vector2( 0f, 1f );
		rtransform.pivot = new Vector2( 0f, 1f );
		// Top-left anchors and pivot, followed by a zero local position, put the frame's top-left
		// corner on the icon parent's origin.
		itemFrame.transform.localPosition = Vector3.zero;

	}

	// ボタンリスナー設定
	private void setListener( string buttonName, int gemCnt ) {

		// gemCnt is a parameter, so each row's listener keeps its own count.
		GameObject.Find( buttonName ).GetComponent<Button>().onClick.AddListener(() => {
			UmehoshiPopup.ShowGetZeni(gemCnt);
		});

	}

	// webview起動
	private void openWebView( string url ) {
		WebViewController.OpenWebView( url );
	}

	// 縦スクロールの設定
	private void controllScroll( Vector2 vector2 ) {

		// パネルの高さを取得
		float panelSizeY = ScrollPanel.GetComponent<RectTransform>().sizeDelta.y; 

		// 座標を取得
		Vector3 localPos = ScrollPanel.transform.localPosition;

		// 一番上を超えないようリミッターをつける
		if( localPos.y > ( panelSizeY - normalListHeight ) ) {
			// The upper limit is panel height minus 300 and the lower limit is -180. With height
			// 800, y 620 becomes 500 and y -200 becomes -180. Below height 120 the upper limit
			// falls under the lower one, and the first branch wins.
			ScrollPanel.transform.localPosition = new Vector3( localPos.x, panelSizeY - normalListHeight, 0f);
		} else if( localPos.y < normalListBottom ) { // 一番下を超えないのでリミッターをつける
			ScrollPanel.transform.localPosition = new Vector3( localPos.x, normalListBottom, 0f );
		}

	}

	// 歯車を回す処理
	private void gearRotate () {

		// Each call turns the left gear 10 degrees about z and the right gear 10 degrees the other
		// way, but only while bRot is set; Start sets it and subCallBack clears it.
		if( bRot ) {
			Vector3 left = new Vector3( 0, 0, rot );
			Vector3 right = new Vector3( 0, 0, -rot );
			GearLeft.transform.Rotate( left );
			GearRight.transform.Rotate( right );
		}

	}

	// コールバックサブ
	private void subCallBack() {
		bRot = false;
	}
	// コールバック開始時
	private void startCallBack() { // 動作が始まった時に呼ばれる
	}

	void Awake() {
		closeCallback = null;
	}

	// Use this for initialization
	public virtual void Start () {

		// SceneName comes from the base scene; when it is empty init never runs and nothing is
		// built.
		if( string.IsNullOrEmpty( SceneName ) ) {
			return;
		}

		init();

		// クルクル回し開始
		bRot = true;
	}

	// Update is called once per frame
	public virtual void Update () {

		// The back key takes the same close path as the back button.
		if (PFSceneManager.Instance.IsBackPressed(this.gameObject)) {
			Debug.Log ("Back key pressed in " + SceneName);
			OnClose();
		}
	}

	// Destroy
	public virtual void OnDestroy(){
	}
	
	public static void OnClose()
	{
		playSe();

		// The back button sits under AlertCanvas rather than under this object, so it is destroyed
		// here explicitly.
		Destroy( ButtonBackPrefab );

		// カメラを戻す
		CameraUtil.Init();

		// ロードしているアセットをアンロード
		if( ResourceManager.Instance != null ) {
			// The rows, item frames and back button were loaded with sceneName as the third
			// argument, the same key passed to Unload here.
			ResourceManager.Instance.Unload( sceneName );
		}

		// 閉まった時のコールバック
		if( closeCallback != null ) {
			// The close callback runs before UnloadScene removes the scene.
			closeCallback();
		}		

		// 自分を削除
		PFSceneManager.Instance.UnloadScene( sceneName );
	}

	// 戻るボタン設定
	public void setBackButton() {

		// アラートキャンバスを親にする
		GameObject canvas = GameObject.Find("AlertCanvas");
		
		ButtonBackPrefab = Instantiate( ResourceManager.Instance.Load("ButtonBack", typeof( GameObject ), sceneName) ) as GameObject;
		ButtonBackPrefab.transform.SetParent( canvas.transform ); // 親にする
		
		Vector3 pos0 = ButtonBackPrefab.GetComponent<RectTransform>().anchoredPosition;
		// Subtracting the prefab's anchoredPosition cancels its built-in offset, so the fixed (40,
		// 40) below sets the position. For example, an anchored offset of (100, 50) nets a shift
		// of (-60, -10).
		ButtonBackPrefab.transform.localPosition -= pos0; // カメラの場所を考慮
		ButtonBackPrefab.transform.localPosition += new Vector3( 40, 40, 0 ); // 戻るボタンの表示位置
		ButtonBackPrefab.name = "StoreZeniButtonBack";

		// タッチ範囲を指定する
		ButtonBackPrefab.GetComponentInParent<Button>().onClick.AddListener(() => {
			OnClose();
		});

	}

	// 再生
	private static void playSe() {
		SoundManager.Play(275, -1, 100, false, false);
	}

}
