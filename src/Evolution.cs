/*
 * Runs a character evolution screen as a small state machine over EvolutionPageState: pick a
 * source card from a filtered and sorted list, swipe between its evolution routes, review the
 * chosen result, confirm, watch the animation, then see the result. Start resolves the UI roots,
 * calls init to cache objects and build mEvoDetailInCache (item number to routes), and wires every
 * button in setCallbacks. A chain of window animations then opens the source list. The static
 * mEvolutionPageState is what Update, the footer button and onBackKey switch on. A confirmed
 * evolution goes through DoEvolution to the server, and evolutionDelegate updates the caches and
 * starts the animation that Update later turns into the result page.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;
using PRIROVEL.CharaDetail;

/// <summary>
/// Several members are static (page state, back button, icon template, sort page, BGM volume), so
/// they are shared by every instance, and the static OnClose can reach only those.
/// </summary>
public class Evolution : PFScene
{
	// メンバ-定義
	private const string resourceTag = "Evolution";
	/// <summary>
	/// Shared page state. Start sets it to SrcSelect, each Init… view method sets its own page, and
	/// OnClose returns it to Non. The footer button, the back key and Update all branch on it.
	/// </summary>
	private static EvolutionPageState mEvolutionPageState = EvolutionPageState.Non;
	/// <summary>
	/// Only ever assigned false here; UpdateGear turns the gears only while it is true.
	/// </summary>
	private bool mIsGearRot = false;
	//進化タブ 基本絞り込み
	private bool toggle0 = false;
	private bool toggle1 = false;
	private bool toggle2 = false;
	private bool toggle3 = false;
	
	/// <summary>
	/// Degrees added per UpdateGear call. The left gear gets +rot and the right gear -rot about z,
	/// so the two turn in opposite directions.
	/// </summary>
	private static float rot = 10.0f; // ギヤ1回あたりの回転角度
	
	private GameObject m_bgBase1;
	private GameObject m_panelBase;
	private GameObject GearLeft;
	private GameObject GearRight;
	private GameObject CharaObject;
	private GameObject ScrollViewObject;
	private GameObject ScrollPanel;
	private GameObject ScrollStop1;
	private GameObject ScrollStop2;
	/// <summary>
	/// Instantiated once in init and used as a template that addInformation clones into every
	/// frame. The static OnClose destroys it.
	/// </summary>
	private static GameObject SelectIconPrefab;
	/// <summary>
	/// Set when the sort dialog opens; Update clears it once CommonSort reports the dialog is no
	/// longer enabled.
	/// </summary>
	private bool stateSortDialog = false;
	private GameObject ScrollRect;
	private GameObject Scrollbar;

	/// <summary>
	/// Created in LoadButtonEndDelegate and destroyed in OnDestroy. Update invokes its onClick for
	/// a hardware back press, so both kinds of back input end in onBackKey.
	/// </summary>
	private static GameObject mBackButton = null;
	/// <summary>
	/// Index into keyList and the sort page handed to CommonSort. init resets it to 0 and then
	/// replaces it with the value stored under EvolutionSortKey when one exists, so the 4 here is
	/// always overwritten before use.
	/// </summary>
	private static int pageNum = 4;
	/// <summary>
	/// Cycles 0 to 6 through the info button. It selects the "mergeInfo"+subNum label and is passed
	/// to CharaFrame.SetStatus, which decides what each frame shows.
	/// </summary>
	private static int subNum = 0;
	/// <summary>
	/// Maps a row index in the style sort list to that row's card serial. updateSortStatus clears
	/// and refills it each time.
	/// </summary>
	private static Dictionary<int, long> styleSortHash = new Dictionary<int, long>();
	/// <summary>
	/// Sort keys in pageNum order, so CardCache.Sort receives keyList[pageNum]. Index 12 is
	/// "style", which is the value OnSort checks to switch style sort on.
	/// </summary>
	private static List<string> keyList = new List<string>();

	/// <summary>
	/// RGB (250, 180, 0) scaled to 0–1. SetStyleInfoUtilSelectDst paints the style Exp gauge with
	/// it.
	/// </summary>
	private static readonly Color mNewerStyleTextColor = new Color(0xfa / 255.0f, 0xb4 / 255.0f, 0.0f / 255.0f); // 新しい文字の色
	/// <summary>
	/// Captured in Start from the app setting. The animation lowers the master volume to 30% of
	/// this value; the result page and OnClose restore it. It is static because OnClose is static.
	/// </summary>
	private static float mBGMVolume = 100.0f;


    //--------------------------
    //  ★キャッシュバージョン
    //--------------------------
    private GameObject m_styleSort;
    /// <summary>
    /// Style filter panel, created in init and shown or hidden together with m_styleSort.
    /// </summary>
    private GameObject m_styleFilterImage;
    /// <summary>
    /// Chooses which list is shown: true shows the style sort panel, false shows the normal
    /// ScrollRect list of frames.
    /// </summary>
    private bool m_isStyeSort=false;
    /// <summary>
    /// Current style sort kind. changeStyleSort replaces it with the value stored under
    /// EvolutionStyleSortKey whenever one exists.
    /// </summary>
    private StyleSort.STYLESORT_KIND m_stylSortKind = StyleSort.STYLESORT_KIND.SORT_ATTAK;

	/// <summary>
	/// タイトルヘッダ設定
	/// </summary>
	private void SetTitleText( string txt )
	{
		// Sets the header title text through a fixed child path.
		this.transform.FindChild("HeaderBase/HeaderBase/TextHeader").GetComponent<Text>().text = txt;
	}
	
	/// <summary>
	/// 流れる文字列-表示
	/// </summary>
	private void ShowMarquee( bool isShow )
	{
		// MarqueeBase and MarqueeSub are kept opposite: showing the scrolling marquee hides the
		// sub header, and the reverse.
		this.transform.FindChild( "HeaderBase/MarqueeBase" ).gameObject.SetActive( isShow );
		this.transform.FindChild( "HeaderBase/MarqueeSub" ).gameObject.SetActive( !isShow );
	}
	
	/// <summary>
	/// 流れる文字列-テキスト設定
	/// </summary>
	private void SetMarqueeText( MarqeePageDefine pageDefine )
	{
		// Loads the marquee lines for the given page from MarqueeUtil into the Marquee component.
		this.transform.FindChild( "HeaderBase/MarqueeBase/Marquee" ).GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList( pageDefine ) );
	}

	/// <summary>
	/// ステータスバー-表示
	/// </summary>
	private void ShowStatusBar( bool isShow )
	{
		this.transform.FindChild( "HeaderBase/StatusBase" ).gameObject.SetActive( isShow );
	}
	
	/// <summary>
	/// ステータスバー-テキスト設定
	/// </summary>
	private void SetStatusBarText( string txt )
	{
		// Turns the text and the left image back on before writing, so the text shows even if
		// something hid those parts earlier.
		this.transform.FindChild( "HeaderBase/StatusBase/Text" ).gameObject.SetActive( true );
		this.transform.FindChild( "HeaderBase/StatusBase/ImageStatusLeft" ).gameObject.SetActive( true );
		this.transform.FindChild( "HeaderBase/StatusBase/Text" ).GetComponent<Text>().text = txt;
	}

	/// <summary>
	/// Turns each gear by rot once per call, and only while mIsGearRot is true.
	/// </summary>
	private void UpdateGear()
	{
		if ( mIsGearRot ) {
			Vector3 r1 = new Vector3(0.0f, 0.0f, rot);
			Vector3 r2 = new Vector3(0.0f, 0.0f, -rot);
			GearLeft.transform.Rotate(r1);
			GearRight.transform.Rotate(r2);
		}
	}

	/// <summary>
	/// フッター表示管理
	/// </summary>
	/// <param name="pageState">ページの状態</param>
	private void ShowFooter( EvolutionPageState pageState )
	{
		// Hides both footers first, so after the switch at most one is visible. EvolutionAnim
		// shows neither.
		this.m_bgBase1.transform.FindChild( "Footer1" ).gameObject.SetActive( false );
		this.m_bgBase1.transform.FindChild( "FooterSelectEvo" ).gameObject.SetActive( false );

		switch( pageState )
		{
		case EvolutionPageState.SrcSelect:
			{
				this.m_bgBase1.transform.FindChild( "Footer1" ).gameObject.SetActive( true );

				// Clears all filters through the properties, which also switch the UI Toggles off.
				// For any toggle that was on, this fires its onValueChanged listener from
				// setCallbacks, which calls OnSort(false) and rebuilds the list.
				this.Toggle0 = false;
				this.Toggle1 = false;
				this.Toggle2 = false;
				this.Toggle3 = false;

			}
			break;
		case EvolutionPageState.DestSelect:
			{
				this.m_bgBase1.transform.FindChild( "FooterSelectEvo" ).gameObject.SetActive( true );
				// The same footer button serves DestSelect, DestDetail and Result, each with its
				// own label. The click handler in setCallbacks switches on these same states.
				this.m_bgBase1.transform.FindChild( "FooterSelectEvo/ButtonBg/Button/Text" ).GetComponent<Text>().text = "次へ";
				this.m_bgBase1.transform.FindChild( "FooterSelectEvo/Info" ).gameObject.SetActive( true );
			}
			break;
		case EvolutionPageState.DestDetail:
			{
				this.m_bgBase1.transform.FindChild( "FooterSelectEvo" ).gameObject.SetActive( true );
				this.m_bgBase1.transform.FindChild( "FooterSelectEvo/ButtonBg/Button/Text" ).GetComponent<Text>().text = "進化";
				this.m_bgBase1.transform.FindChild( "FooterSelectEvo/Info" ).gameObject.SetActive( true );
			}
			break;
		// During the animation both footers stay hidden.
		case EvolutionPageState.EvolutionAnim:
			{
			}
			break;
		case EvolutionPageState.Result:
			{
				this.m_bgBase1.transform.FindChild( "FooterSelectEvo" ).gameObject.SetActive( true );
				this.m_bgBase1.transform.FindChild( "FooterSelectEvo/ButtonBg/Button/Text" ).GetComponent<Text>().text = "O K";
				// On the result page the cost info is hidden and only the button remains.
				this.m_bgBase1.transform.FindChild( "FooterSelectEvo/Info" ).gameObject.SetActive( false );
			}
			break;
		}
	}

	/// <summary>
	/// Enables the footer button and shows the cost with thousands separators. The cost turns grey
	/// when it is more than the player's zeni; for example, a cost of 5000 with 3000 owned shows
	/// grey. When it is affordable, it is white, or the campaign colour while a cost-down campaign
	/// runs.
	/// </summary>
	private void SetFooterButtonEvolution( bool isActive, int zeni ) {
		this.m_bgBase1.transform.FindChild( "FooterSelectEvo/ButtonBg/Button" ).GetComponent<Button>().interactable = isActive;
		this.m_bgBase1.transform.FindChild( "FooterSelectEvo/Info/Zeni" ).GetComponent<Text>().text = PRIROVEL.Utility.Text.CommaText( zeni );

		if ( zeni > PlayerParameterCache.GetZeni() ) {
			this.m_bgBase1.transform.FindChild( "FooterSelectEvo/Info/Zeni" ).GetComponent<Text>().color = UnityEngine.Color.gray;
		} else {
			this.m_bgBase1.transform.FindChild( "FooterSelectEvo/Info/Zeni" ).GetComponent<Text>().color = mIsCampaignRunning ? CampaignUtil.TextColor : UnityEngine.Color.white;
		}
	}

	/// <summary>
	/// Hides the message box when evolution is possible; otherwise shows it with the given text.
	/// </summary>
	private void SetCanEvolutionMessage( bool isEvolutionOK, string txt ) {
		if (isEvolutionOK) {
			this.m_bgBase1.transform.FindChild( "SelectEvoWayView/Message" ).gameObject.SetActive( false );
		} else {
			this.m_bgBase1.transform.FindChild( "SelectEvoWayView/Message" ).gameObject.SetActive( true );
			this.m_bgBase1.transform.FindChild( "SelectEvoWayView/Message/Text" ).GetComponent<Text>().text = txt;
		}
	}

	/// <summary>
	/// Each ToggleN property stores the flag and mirrors it to the matching UI Toggle under
	/// Footer1/ImageBoard.
	/// </summary>
	private bool Toggle0 {
		get	{
			return this.toggle0;
		}
		
		set {
			this.toggle0 = value;
			this.m_bgBase1.transform.FindChild( "Footer1/ImageBoard/Toggle0" ).GetComponent<Toggle>().isOn = value;
		}
	}
	
	private bool Toggle1 {
		get	{
			return this.toggle1;
		}		
		set	{
			this.toggle1 = value;
			this.m_bgBase1.transform.FindChild( "Footer1/ImageBoard/Toggle1" ).GetComponent<Toggle>().isOn = value;
		}
	}
	
	private bool Toggle2 {
		get {
			return this.toggle2;
		}

		set {
			this.toggle2 = value;
			this.m_bgBase1.transform.FindChild( "Footer1/ImageBoard/Toggle2" ).GetComponent<Toggle>().isOn = value;
		}
	}
	
	private bool Toggle3 {
		get	{
			return this.toggle3;
		}
		
		set	{
			this.toggle3 = value;
			this.m_bgBase1.transform.FindChild( "Footer1/ImageBoard/Toggle3" ).GetComponent<Toggle>().isOn = value;
		}
	}

	/// <summary>
	/// Shows or hides the source card list.
	/// </summary>
	private void ShowScrollView( bool isShow ) {
		this.m_bgBase1.transform.FindChild( "ImageScrollView" ).gameObject.SetActive( isShow );
	}

	/// <summary>
	/// Shows or hides the route selection view.
	/// </summary>
	private void ShowEvolutionWayView( bool isShow ) {
		this.m_bgBase1.transform.FindChild( "SelectEvoWayView" ).gameObject.SetActive( isShow );
	}

	/// <summary>
	/// Shows or hides the light effects placed over the route selection view.
	/// </summary>
	private void ShowSelectEvolutionWayViewSpriteStudioObjects( bool isShow ) {
		this.m_bgBase1.transform.FindChild( "SelectEvoWayView/SpriteStudioObjects" ).gameObject.SetActive( isShow );
	}

	/// <summary>
	/// Shows or hides the detail view used for DestDetail and Result.
	/// </summary>
	private void ShowEvolutionDetailView( bool isShow ) {
		this.m_bgBase1.transform.FindChild( "EvoDetailView" ).gameObject.SetActive( isShow );
	}

	/// <summary>
	/// Shows or hides EvoAnimView.
	/// </summary>
	private void ShowEvolutionAnimeView( bool isShow ) {
		this.m_bgBase1.transform.FindChild( "EvoAnimView" ).gameObject.SetActive( isShow );
	}

	/// <summary>
	/// 画面初期化.
	/// </summary>
    public virtual void Start()
	{
        // Without a scene name, Start returns before any UI root is resolved or any callback is
        // registered.
        if (String.IsNullOrEmpty(this.SceneName))
        {
            return;
        }
		// Fills mCampaigns by ref. CalcEvolutionZeni, SetFooterButtonEvolution and DoEvolution all
		// depend on these two results.
		this.mIsCampaignRunning = CampaignUtil.IsRunning( CampaignType.EvolutionCostDOWN, ref this.mCampaigns );
        
		// m_bgBase1 and m_panelBase must be assigned before init and setCallbacks, because both
		// look up children under them.
		m_bgBase1 = this.transform.FindChild("ImageBgMask/BgBase2/BgBase1").gameObject;
		m_panelBase = this.transform.FindChild("ImageBgMask/BgBase2/BgBase1/ImageScrollView/ScrollRect/PanelBase").gameObject;
		
		// init runs first: it creates the style sort objects, the icon template and the evolution
		// lookup, and reads the saved sort page that the callbacks and list building need.
		init();
		setCallbacks();
		
		// The state is set before the list exists. The list itself is built later by the animation
		// chain: m_bgBase1 finishes, then onWindowAnimationStop starts BgBase2, then startCallBack
		// calls InitEvolutionSrcCharaView.
		mEvolutionPageState = EvolutionPageState.SrcSelect;
		ShowFooter( mEvolutionPageState );
		this.GetComponent<WindowAnimation>().PosStartAnimation();
		this.m_bgBase1.GetComponent<WindowAnimation>().PosStartAnimation(onWindowAnimationStop);

		this.SetTitleText( LocalizedString.Get( "titleEvolution" ) );
		this.ShowMarquee( true );
		
		// Shows the info label for the current subNum, which keeps its value between visits
		// because it is static.
		this.m_bgBase1.transform.FindChild( "Footer1/ImageBoard/ImageInfoTextBg/TextInfoTitle" ).GetComponent<Text>().text = LocalizedString.Get( "mergeInfo"+subNum );
		
		ShowEvolutionWayView( false );
		ShowEvolutionDetailView( false );
		ShowSelectEvolutionWayViewSpriteStudioObjects( false );
		ShowEvolutionAnimeView( false );

		// Starts the first-time explanation for this screen.
		Tutorial tutorial = SingletonBehaviour<Tutorial>.Instance;
		tutorial.StartFirstExplain( Tutorial.DEMO_NAVI_FILE_NO.FIRST_EXPLAIN, Tutorial.DEMO_NAVI_NAME_NO.EVOLUTION, Tutorial.FIRST_EXPLAIN.EVOLUTION );

		mBGMVolume = AppSetting.GetBGMVolume(); // 進化ﾑｰﾋﾞｰ後のBGM音量をメモっておく

		// Shows the menu's back control and marks the evolution icon as the current menu.
		Menu.SetBackVisilbe( true );
		Menu.SetMenuIcon( Menu.SET_MENU_ICON.ICON_EVOLUTION );
	}

	/// <summary>
	/// Clones the loaded back button under Canvas. Subtracting its anchoredPosition and then adding
	/// (40, 40) moves it from the prefab's anchored offset to a fixed offset. For example, an
	/// anchoredPosition of (100, 50) moves it by (-60, -10). A null load leaves mBackButton unset.
	/// </summary>
	private void LoadButtonEndDelegate( GameObject buttonObj )
	{
		if( buttonObj == null )
		{
			return;
		}
		mBackButton = Instantiate( buttonObj ) as GameObject;
		mBackButton.transform.SetParent( GameObject.Find( "Canvas" ).transform );
		Vector3 cPos = ( Vector2 )mBackButton.GetComponent<RectTransform>().anchoredPosition;
		mBackButton.transform.localPosition -= cPos;
		mBackButton.transform.localPosition += new Vector3( 40.0f, 40.0f, 0.0f );
		mBackButton.name = "ButtonBack";
		// The clone's click always goes to onBackKey, which picks the action from the page state.
		mBackButton.GetComponent<Button>().onClick.AddListener( ()=> 
		{
			onBackKey();
		});
	}

	private void setCallbacks() {
		ResourceManager rsMgr = SingletonBehaviour<ResourceManager>.Instance;
		// Loaded under resourceTag, so rsMgr.Unload(resourceTag) in OnClose releases it along with
		// the rest of this screen's resources.
		LoadButtonEndDelegate(rsMgr.Load( "ButtonBack", typeof(GameObject), resourceTag ) as GameObject );    

		//---------------------------
		//  絞り込みタブ入力コールバック
		//---------------------------
		GameObject soreteiWindow = this.m_bgBase1.transform.FindChild("Footer1/ImageBoard").gameObject;
		// Each filter listener writes the field directly instead of the property, which would set
		// isOn again. It then rebuilds with OnSort(false), which keeps the current sort page.
		soreteiWindow.transform.FindChild("Toggle0").GetComponent<Toggle>().onValueChanged.AddListener((bool val) => {
			this.toggle0 = val;
			OnSort(false);
			playSe();
		});
		soreteiWindow.transform.FindChild("Toggle1").GetComponent<Toggle>().onValueChanged.AddListener((bool val) => {
			this.toggle1 = val;
			OnSort(false);
			playSe();
		});
		soreteiWindow.transform.FindChild("Toggle2").GetComponent<Toggle>().onValueChanged.AddListener((bool val) => {
			this.toggle2 = val;
			OnSort(false);
			playSe();
		});
		soreteiWindow.transform.FindChild("Toggle3").GetComponent<Toggle>().onValueChanged.AddListener((bool val) => {
			this.toggle3 = val;
			OnSort(false);
			playSe();
		});
		// Moves to the next info mode, wrapping from 6 back to 0 (6 becomes 7, which resets to 0).
		// It then refreshes the label and rebuilds the list so each frame shows the new mode.
		soreteiWindow.transform.FindChild("ButtonInfo0").GetComponent<Button>().onClick.AddListener(() => {
			subNum++;
			if(subNum > 6){
				subNum = 0;
			}
			soreteiWindow.transform.FindChild("ImageInfoTextBg/TextInfoTitle").GetComponent<Text>().text = LocalizedString.Get( "mergeInfo"+subNum );
			OnSort(false);
			playSe();
		});
		// 並び替えボタンクリック
		soreteiWindow.transform.FindChild("ButtonSort").GetComponent<Button>().onClick.AddListener(() => {
			playSe();
			showSortDialog();
		});

		// 進化ボタン押下
		this.m_bgBase1.transform.FindChild( "FooterSelectEvo/ButtonBg/Button" ).GetComponent<Button>().onClick.AddListener(() => 
		{
			// isButtonActive is false while a confirmation alert or a character detail dialog is
			// open, so taps then do nothing.
			if ( this.isButtonActive == false ) 
			{
				return;
			}
			playSe();
			switch( mEvolutionPageState )
			{
			// From route selection, the button opens the detail page for the route the selector
			// currently shows.
			case EvolutionPageState.DestSelect:
				this.InitEvolutionCharaDetailView();
				break;
			// Buttons stay disabled until the alert is answered. "No" enables them again; "yes"
			// sends the request, and evolutionDelegate enables them when the response arrives.
			case EvolutionPageState.DestDetail:
				this.isButtonActive = false;
				CommonAlert.Show( mAskEvolutionOperationText, CommonAlert.CA_YESNOALERT, ()=>
				{
					this.DoEvolution( false );
				}, () =>
				{
					this.isButtonActive = true;
				},null,string.Empty,string.Empty);
				break;
			// On the result page, OK goes back to a freshly built source list.
			case EvolutionPageState.Result:
				this.InitEvolutionSrcCharaView();
				break;
			}
		});

		// 進化先キャラ選択の左右矢印
		this.m_bgBase1.transform.FindChild( "SelectEvoWayView/Arrows/Right/ArrowOverlay" ).GetComponent<Button>().onClick.AddListener( () =>
		{
			// The arrows only move the selector. The selector reports the new cursor through
			// mOnCursorChange, which init points at CharaSelectCallback, and that redraws the
			// swipe view.
			this.m_bgBase1.transform.FindChild( "SelectEvoWayView/EvolutionSet" ).GetComponent<EvolutionCharaSelecter>().MoveRight();
		});
		this.m_bgBase1.transform.FindChild( "SelectEvoWayView/Arrows/Left/ArrowOverlay" ).GetComponent<Button>().onClick.AddListener( () =>
		{
			this.m_bgBase1.transform.FindChild( "SelectEvoWayView/EvolutionSet" ).GetComponent<EvolutionCharaSelecter>().MoveLeft();
		});
	}

	private void DoEvolution( bool isRetry )
	{
		// Campaign numbers go into the request only when exactly one campaign is running; with
		// none, the list is sent empty.
		List<int> campingNoList = new List<int>();
		if ( mCampaigns.Count == 1 ) {
			campingNoList.Add( mCampaigns[0].CampaignNo );
		} else {
			// 複数存在しても使えるので了とする
		}
		// Sends the source serial and the destination emission number chosen in
		// SetEvolutionCharaSwipeView. The reply goes to evolutionDelegate.
		GameRequest.Card.EvolutionCard( mSelectedCharaSerial, mSelectedEvolutionCharaItemEmissionNo, campingNoList, new RequestDelegate( evolutionDelegate ), null, isRetry );
	}

	/// <summary>
	/// Routes the back key by page state. SrcSelect and Result close the screen, DestSelect returns
	/// to the list, DestDetail returns to route selection, and EvolutionAnim has no case, so back
	/// does nothing there.
	/// </summary>
	private void onBackKey()
	{
		// モーダル表示前はボタンの動作を止める
		if ( this.isButtonActive == false ) {
			return;
		}
		// No back sound during the animation, which matches that page ignoring back.
		if ( mEvolutionPageState != EvolutionPageState.EvolutionAnim ) {
			playSeBack();
		}
		switch( mEvolutionPageState ) {
		case EvolutionPageState.SrcSelect:
			OnClose();
			mEvolutionPageState = EvolutionPageState.Non;
			break;
		case EvolutionPageState.DestSelect:
			InitEvolutionSrcCharaView();
			break;
		case EvolutionPageState.DestDetail:
			InitEvolutionCharaSelectView();
			break;
		case EvolutionPageState.Result:
			OnClose();
			break;
		}
	}

	/// <summary>
	/// 破棄時の後始末
	/// </summary>
	public virtual void OnDestroy()
	{
		// Releases the static back button and the 1x1 texture made for hiding item slots. Both are
		// recreated the next time they are needed.
		if( mBackButton != null )
		{
			Destroy( mBackButton );
			mBackButton = null;
		}
		
		if ( itemHideTex != null ) {
			Destroy (itemHideTex);
			itemHideTex = null;
		}
	}

	/// <summary>
	/// 画面破棄
	/// </summary>
	public static void OnClose()
	{
		// Being static, this can release only shared state: it resets the page state and camera,
		// destroys the icon template, closes a sort dialog left open, restores the menu, unloads
		// everything tagged with resourceTag, and unloads the scene.
		mEvolutionPageState = EvolutionPageState.Non;
		CameraUtil.GameCameraInit();
		Destroy( SelectIconPrefab );

		if(CommonSort.CheckEnable()){
			CommonSort.OnClose();
		}
		Menu.PopupCallback();
		Menu.SetBackVisilbe( false );
		TextureCache.UnloadAll();
		
		ResourceManager rsMgr = SingletonBehaviour<ResourceManager>.Instance;
		rsMgr.Unload( resourceTag );
		PFSceneManager psMgr = SingletonBehaviour<PFSceneManager>.Instance;
		psMgr.UnloadScene( resourceTag );

		// 結果表示時後のBGM音量に戻す
		SoundManager.SetMasterVolume( 0, (int)mBGMVolume, 0 );
	}

	//=============================
	//  ソートダイアログ表示
	//=============================
	private void showSortDialog(){
		// Opens the sort dialog with the current pageNum as its selection. The chosen value comes
		// back through SortCallback.
		CommonSort.Show(CommonSort.CS_POS,0 ,-800,0,-106,pageNum,SortCallback,null);
		stateSortDialog=true;
	}
	
	//=============================
	//  ソートダイアログ閉じる
	//=============================
	private void closeSortDialog(){
		// Clears the flag and closes the dialog only when one is actually open.
		if(CommonSort.CheckEnable()){
			stateSortDialog=false;
			CommonSort.OnClose();
		}
	}

	/// <summary>
	/// ソートダイアログのコールバック
	/// </summary>
	public void SortCallback(int num)
	{
		// Does nothing when the same page is chosen again. A new choice is saved under
		// EvolutionSortKey, so init restores it the next time the screen opens.
		if(pageNum != num){
			pageNum = num;
			SingletonBehaviour<LocalCache>.Instance.Add(CommonSort.EvolutionSortKey, num);
			string keyStr = CommonSort.getSortString(num);
			// Any key other than "Style" shows the normal list, turns style sort off and re-sorts.
			// The "Style" key hides the list, sets the sort title here (OnSort is not called on
			// this path) and turns style sort on.
			if(keyStr != "Style"){
                SwitchListView(true);
                changeStyleSort( false, StyleSort.STYLESORT_KIND.SORT_ATTAK );    // ★キャッシュバージョン
				OnSort(false);
			}else{
                SwitchListView(false);
				this.m_bgBase1.transform.FindChild("Footer1/ImageBoard/ImageSortTextBg/TextSortTitle").GetComponent<Text>().text = LocalizedString.Get( "mergeSort"+pageNum );
                changeStyleSort( true, StyleSort.STYLESORT_KIND.SORT_ATTAK );    // ★キャッシュバージョン
			}
		}
	}
    //******************
    // リストビューのON/OFF
    //******************
    private void SwitchListView(bool isShow){
        // Turns the normal list's scroll rect, scrollbar and both scroll stops on or off together.
        this.transform.FindChild("ImageBgMask/BgBase2/BgBase1/ImageScrollView/ScrollRect").gameObject.SetActive( isShow );
		this.transform.FindChild("ImageBgMask/BgBase2/BgBase1/ImageScrollView/Scrollbar").gameObject.SetActive( isShow );
		this.transform.FindChild("ImageBgMask/BgBase2/BgBase1/ImageScrollView/ImageScrollStop1").gameObject.SetActive( isShow );
		this.transform.FindChild("ImageBgMask/BgBase2/BgBase1/ImageScrollView/ImageScrollStop2").gameObject.SetActive( isShow );
    }
    //******************
    //  スタイルソート
    //******************
    private void changeStyleSort(bool stylesort ,StyleSort.STYLESORT_KIND kind){
        // Switches between the style sort panel and the normal list. When switching on, it
        // restores the saved kind, applies any filter pick, resets the panel with the current
        // force filters, and refreshes every row.
        m_isStyeSort = stylesort;

        if ( m_isStyeSort ) {
            m_styleSort.SetActive(true);
            m_styleFilterImage.SetActive(true);

            // 今までのソートを隠す
            ScrollRect.SetActive(false);
			Scrollbar.SetActive(false);

            // スタイルソートの分類を保存
            StyleSort box = m_styleSort.GetComponent<StyleSort>();

            // The four force filters are copied into box.Reset, so the style sort hides the same
            // forces as the normal list.
            bool o0 = this.Toggle0;
            bool o1 = this.Toggle1;
            bool o2 = this.Toggle2;
            bool o3 = this.Toggle3;
            int kindV = (int)kind;
            // A stored kind takes priority over the kind argument, so the SORT_ATTAK passed by
            // SortCallback only applies when nothing is stored yet. The cached object is turned
            // into a string and parsed as an int.
            var n = SingletonBehaviour<LocalCache>.Instance.Get( CommonSort.EvolutionStyleSortKey );
            if( n != null ) {
                kindV = int.Parse( n + "" );
            }
            m_stylSortKind = (StyleSort.STYLESORT_KIND)kindV;

            m_styleFilterImage.GetComponent<StyleFilter>().SetKind( (StyleSort.STYLESORT_KIND)kindV );
            // SetKind leaves no kind pending, so this re-enters changeStyleSort only for a kind
            // tapped before, and ResetKind afterwards prevents a second pass on the next frame.
            updateStyleSort();
            m_styleFilterImage.GetComponent<StyleFilter>().ResetKind();

            // スタイルソートの初期設定 
            box.Reset( StyleSort.STYLESORT_MODE.MODE_EVOLUTION, m_stylSortKind, o0, o1, o2, o3 );
            // Runs after Reset, so each row's icon, status and the index-to-serial map reflect the
            // new order.
            updateSortStatus();

            // キャラクター情報を再読み込み(ソートで順番が変わることに対応)
            this.UpdateCharaFrameStyleSort();
        } else {
            // Switching off hides the style panel and filter, and shows the normal ScrollRect and
            // Scrollbar again.
            m_styleSort.SetActive(false);
            m_styleFilterImage.SetActive(false);
            // 今までのソートを表示
            ScrollRect.SetActive(true);
			Scrollbar.SetActive(true);
        }
    }

    /// <summary>
    /// Refreshes the status display of each style sort row. It finds rows by the scene-wide name
    /// "CharaListData."+i, so it assumes only the style panel uses those names.
    /// </summary>
    private void UpdateCharaFrameStyleSort()
    {
        StyleSort box = m_styleSort.GetComponent<StyleSort>();
        List<StyleSort.charaStatus> list = box.GetCharaStatus();
        string msg = "CharaListData.";
        for (int i = 0; i < list.Count; i++)
        {
            long serial = list[i].Serial;

            // 対象のキャラクター番号
            int id = CardCache.GetNum(serial);
            string objName = msg + i;
            GameObject obj = GameObject.Find( objName );
            
            obj.GetComponent<CharaFrame>().SetStatus(id,subNum);
        }
    }


    //************************
    //  スタイルソート状態更新
    //************************
    private void updateSortStatus(){
        // Runs only while style sort is shown and its object exists.
        if(m_styleSort == null){
            return;
        }
        if(m_isStyeSort == false){
            return;
        }
        StyleSort box = m_styleSort.GetComponent<StyleSort>();
        List<StyleSort.charaStatus> list = box.GetCharaStatus();
        int cnt = 0;
        styleSortHash.Clear();
        foreach(StyleSort.charaStatus cs in list){
            // シリアル番号
            long serial = cs.Serial;
            // 対象のキャラクター番号
            int id = CardCache.GetNum(serial);
            // Row i lives at CharaListData.i under the panel. addInformation gets an empty name
            // and the card's CardCache index, and redraws that row's icon, tint and status.
            GameObject obj = m_styleSort.transform.FindChild("StyleScrollRect/PanelBase/CharaListData."+cnt).gameObject;
            addInformation("",id,obj,serial);
            styleSortHash.Add(cnt,serial);
            cnt++;
        }
        // Writes the same list back to the panel after the rows have been decorated.
        box.SetCharaStatus(list);
    }
    //**************************
    //  スタイルソート情報更新
    //**************************
    private void updateStyleSort(){
        //-----------------
        //  スタイルソート
        //-----------------
        if(m_isStyeSort){
            //*****************
            //  フィルター変更
            //*****************
            if(m_styleFilterImage != null){
                // Called every frame from Update. A kind of 0 or more means the filter has a new
                // pick. It is cleared, saved to LocalCache (changeStyleSort reads it back from
                // there) and applied by rebuilding the panel.
                int kind = m_styleFilterImage.GetComponent<StyleFilter>().GetKind();
                if(kind >= 0){
                    m_stylSortKind = (StyleSort.STYLESORT_KIND)kind;
                    m_styleFilterImage.GetComponent<StyleFilter>().ResetKind();
                    
                    SingletonBehaviour<LocalCache>.Instance.Add( CommonSort.EvolutionStyleSortKey, kind );
                    changeStyleSort(m_isStyeSort , m_stylSortKind);
                }
            }

            if(m_styleSort == null){
                return;
            }
            // A touch serial above 0 means a row was tapped. It is reset before handling, so the
            // next frame does not handle the same tap again.
            long touchSerial = m_styleSort.GetComponent<StyleSort>().GetTouchSerial();
            
            if(touchSerial > 0){
                //**************
                //  進化先選択
                //**************
                m_styleSort.GetComponent<StyleSort>().resetTouchSerial();
                
                //-------------------------
                //  進化先の存在チェック
                //-------------------------
                if ( canEvolution( CardCache.Find( touchSerial ).ItemNo ) )
                {
                    mSelectedCharaSerial = touchSerial;
                    mEvolutionPageState = EvolutionPageState.DestSelect;
                    InitEvolutionCharaSelectView();
                }
            }
        }
    }
    /// <summary>
    /// Returns the number of rows currently in the style sort list.
    /// </summary>
    private int getStyleSortCount(){
        StyleSort box = m_styleSort.GetComponent<StyleSort>();
        List<StyleSort.charaStatus> list = box.GetCharaStatus();
        return list.Count;
    }

    
    /// <summary>
    /// Sizes the style panel to the scroll view minus 20 in width and 120 in height; a 496 x 588
    /// view gives 476 x 468. The filter is then placed at y.
    /// </summary>
    private void moveStyleSortWindow(float y){
        Vector2 mList = ScrollViewObject.GetComponent<RectTransform>().sizeDelta;
        // ソート操作の大きさ変更
        m_styleSort.GetComponent<StyleSort>().SetHeigh(mList.x-20,mList.y-120);
        
        // サイズ調整済みのウィンドウを探す
        GameObject filter = GameObject.Find("ImageBgBase/StyleFilterImage(Clone)");
        if(filter != null){
            filter.GetComponent<StyleFilter>().SetPosition(new Vector2(0.0f,y));
        }
    }
    
	/// <summary>
	/// フレーム更新
	/// </summary>
	public void Update()
	{
        //-------------------
        //  ソートダイアログ
        //-------------------
        if(stateSortDialog){
            // Clears the flag once the dialog has closed itself.
            if(!CommonSort.CheckEnable()){
                stateSortDialog=false;
            }
        }
        
        // Polls the style filter and style panel for taps every frame, because those report
        // through state rather than callbacks.
        updateStyleSort();

		// 進化キャラ選択ページでキャラ詳細OKを押された場合の処理(保存のタイミングはOKを押された直後)
		if (mEvolutionPageState == EvolutionPageState.DestSelect) {
			if(PRIROVEL.CharaDetail.CharaDetail.CheckEnable()){
				ShowSelectEvolutionWayViewSpriteStudioObjects( false );
			} else {
				ShowSelectEvolutionWayViewSpriteStudioObjects( true );
			}
		}

		// 進化アニメーションの最後まで再生しきったらリザルトページに移動
		if (mEvolutionPageState == EvolutionPageState.EvolutionAnim) {
			// Leaves the animation when it has finished or when a touch begins, so a tap skips it.
			// Then the sound is stopped, the animation object is destroyed, menu touch is
			// re-enabled (InitEvolutionAnimation blocked it) and the result page opens.
			if ( ( mEvolutionAnime != null  && mEvolutionAnime.IsFinished() ) || ( SingletonBehaviour<InputManager>.Instance.ValidTouchCount() >= 1 && SingletonBehaviour<InputManager>.Instance.GetTouchInfo(0).TouchType == TouchEventType.Began ) )
			{
				SoundManager.StopMaster( 1, 0 ); // 進化アニメの再生は終わったので SE は止める

				mEvolutionAnime.gameObject.SetActive( false );
				Destroy( mEvolutionAnime.gameObject );

	            Menu.SetInvalidTouch( false );

				InitResultView();
			}
		}
		
		// A hardware back press is ignored while a "Demo(Clone)" object exists. Otherwise it goes
		// through the back button's click, and so to onBackKey.
		if( SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed( gameObject ) )
		{
			GameObject demo = GameObject.Find( "Demo(Clone)" );
			if( demo != null )
			{
				return;
			}
			mBackButton.GetComponent<Button>().onClick.Invoke();
		}
	}

	/// <summary>
	/// Second step of the opening chain: it stops the gears and starts the BgBase2 window
	/// animation, which then calls startCallBack.
	/// </summary>
	private void onWindowAnimationStop()
	{
	// ウィンドウの回転を止める
		mIsGearRot = false;
		
		this.transform.FindChild("ImageBgMask/BgBase2").GetComponent<WindowAnimation>().PosStartAnimation(startCallBack);
	}

	/// <summary>
	/// Last step of the chain: it builds the source list and tells the menu that loading has ended.
	/// </summary>
	private void startCallBack()
	{
		this.InitEvolutionSrcCharaView();
		Menu.LoadEndCallback();
	}

	/// <summary>
	/// 初期化
	/// </summary>
	private void init()
	{
		// keyList is static, so it is cleared first; without that, every init would append a
		// second set of keys. The order must match pageNum and the "mergeSort"+pageNum labels.
		keyList.Clear ();
        keyList.Add("force");
        keyList.Add("rarenow");
        keyList.Add("level");
        keyList.Add("group");
        keyList.Add("createdate");
		keyList.Add("limitbreak");
        keyList.Add("atk");
        keyList.Add("hp");
        keyList.Add("recover");
        keyList.Add("potential");
        keyList.Add("maxpotential");
        keyList.Add("price");
        keyList.Add("style");
        keyList.Add("special");
		keyList.Add("favorite");

		// The gears are looked up by name across the whole scene.
		GearLeft = GameObject.Find("ImageGearLeft");
		GearRight = GameObject.Find("ImageGearRight");
        CharaObject = m_bgBase1.transform.FindChild("EvoDetailView/Detail/CharaPanel").gameObject;
        ScrollViewObject = m_bgBase1.transform.Find("ImageScrollView").gameObject;
        ScrollPanel = m_bgBase1.transform.Find("ImageScrollView/ScrollRect/PanelBase").gameObject;
        ScrollStop1 = m_bgBase1.transform.Find("ImageScrollView/ImageScrollStop1").gameObject;
        ScrollStop2 = m_bgBase1.transform.Find("ImageScrollView/ImageScrollStop2").gameObject;

		// Instantiates the icon prefab once. addInformation clones this instance for each frame,
		// and OnClose destroys it.
		SelectIconPrefab = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("EvolutionIcon", typeof(GameObject), resourceTag)) as GameObject;
        // ScrollRect and Scrollbar must be assigned before the changeStyleSort call below, because
        // its off branch uses both.
        ScrollRect = m_bgBase1.transform.Find("ImageScrollView/ScrollRect").gameObject;
        Scrollbar = m_bgBase1.transform.Find("ImageScrollView/Scrollbar").gameObject;

		//-------------------------
		//  スタイルソートキャッシュ
		//-------------------------
        // スタイルソートの初期設定 
        m_styleSort = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("StyleSort", typeof(GameObject), resourceTag)) as GameObject;
        m_styleSort.GetComponent<StyleSort>().SetTagName(resourceTag);
        m_styleSort.transform.SetParent( ScrollViewObject.transform );
		m_styleSort.GetComponent<StyleSort>().SetRect(0,120,0,0);

        //****************
        //  絞り込み初期化
        //****************
        m_styleFilterImage = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("StyleFilterImage", typeof(GameObject), resourceTag)) as GameObject;
		// Parenting with worldPositionStays false keeps the filter's prefab layout relative to the
		// scroll view.
		m_styleFilterImage.transform.SetParent( m_bgBase1.transform.Find("ImageScrollView"), false );
        moveStyleSortWindow(80);
		// m_isStyeSort is still false here, so this hides the style objects and shows the normal
		// list.
		changeStyleSort( m_isStyeSort, m_stylSortKind );


		
		// スクロールの定義
		m_bgBase1.transform.Find ("ImageScrollView/ScrollRect").GetComponent< ScrollRect >().onValueChanged.AddListener ((Vector2 vector2) => {
			this.controllScroll (vector2);
		});

		// 属性
		this.charaParam = transform.FindChild ("HeaderBase/CharaParam").GetComponent<CharaParam> ();
		// チームステータス
		this.battleBaseParam = m_bgBase1.transform.FindChild ("EvoDetailView/BattleBaseParam").GetComponent<BattleBaseParam> ();

		// 進化ルート入手用のテーブルを作って保存しておく
		UpdateLocalEvolutionDetailDictionary ();

		CameraUtil.GameCameraInit ();

		// 進化キャラ選択画面でスワイプしたときの処理の定義
		m_bgBase1.transform.FindChild ("SelectEvoWayView/EvolutionSet").GetComponent<EvolutionCharaSelecter> ().mOnCursorChange = CharaSelectCallback;

		// Restores the sort page saved by SortCallback, or 0 when nothing is stored.
		pageNum = 0;
        var n = SingletonBehaviour<LocalCache>.Instance.Get( CommonSort.EvolutionSortKey );
        if( n != null ) {
            pageNum = int.Parse(n + "");
        }
		CommonSort.init();

		return;
	}

	/// <summary>
	/// 進化検索用のコレクションをキーごとに持っておく（ステータスから進化先を調べるときに使用）
	/// </summary>
	private void UpdateLocalEvolutionDetailDictionary() {
		// Builds the route lookup for every item number in CardCache. Items numbered 36 or below
		// always get an empty list, so canEvolution is false for them. Other items are queried
		// from master data once, as "itemNo == 120" for item 120. Entries are never removed, so an
		// item's routes remain after its card leaves CardCache.
		EvolutionEntity evolutionEnt = SingletonBehaviour<Master>.Instance.FindEntity<EvolutionEntity> ();
		// 持ってるキャラごとに進化検索用のリストを作成しておく
		int cache_count = CardCache.Count();
		for (int i = 0; i < cache_count; i++) {
			if(CardCache.GetItemNo (i) <= 36){
				mEvoDetailInCache [CardCache.GetItemNo (i)] = new List<EvolutionDetail> (); // キャットフードを作るやつは進化不可のため初期化だけしておく
			}
			if ( mEvoDetailInCache.ContainsKey( CardCache.GetItemNo( i ) ) == false ) {
				List<EvolutionDetail> arr = evolutionEnt.FindCollection ("itemNo == " + CardCache.GetItemNo (i));
				mEvoDetailInCache [CardCache.GetItemNo (i)] = arr;
			}
		}
	}
	
	/// <summary>
	/// 進化ルートがあるかチェックする
	/// </summary>
	private bool canEvolution (int itemID)
	{
		// True only when the item has an entry, the entry is not null and it has at least one
		// route. An item that was never cached gives false.
		bool evo = false;

		if( mEvoDetailInCache.ContainsKey( itemID ) && mEvoDetailInCache [itemID] != null && mEvoDetailInCache [itemID].Count != 0 ) {
			evo = true;
		}

		return evo;
	}

	/// <summary>
	/// 進化元キャラ一覧の表示
	/// </summary>
	private void InitEvolutionSrcCharaView()
	{
		// Rebuilds the lookup so it covers any item numbers that reached CardCache since the last
		// build.
		UpdateLocalEvolutionDetailDictionary();

		mEvolutionPageState = EvolutionPageState.SrcSelect;

		this.ShowScrollView( true );
		ShowEvolutionWayView( false );
		ShowEvolutionDetailView( false );
		ShowSelectEvolutionWayViewSpriteStudioObjects( false );
		ShowEvolutionAnimeView( false );

		this.ShowMarquee( true );
		SetMarqueeText( MarqeePageDefine.Evolution_SrcSelect );

		this.ShowStatusBar( true );
		this.charaParam.gameObject.SetActive( false );

		this.ShowStatusBar( true );
		// Shows owned cards against the maximum; 85 cards with a maximum of 200 gives "85/200"
		// after the label.
		string displayFormat = "所持数 {0}/{1}";
		int totalCharaNum = CardCache.Count();
		this.SetStatusBarText( string.Format( displayFormat, totalCharaNum.ToString(), PlayerParameterCache.GetCharaMax() ) );

		ShowFooter( EvolutionPageState.SrcSelect );

		// Fixed layout for the list page: view and scroll rect sizes, scrollbar and scroll stop
		// positions. The route and detail pages leave these untouched.
		ScrollViewObject.GetComponent<RectTransform>().sizeDelta = new UnityEngine.Vector2(496.0f,588.0f);
		ScrollViewObject.transform.localPosition = new UnityEngine.Vector3(-10.0f,0.0f,0.0f);
		ScrollRect.GetComponent<RectTransform>().sizeDelta = new UnityEngine.Vector2(496.0f,598.0f);
		ScrollRect.transform.localPosition = new UnityEngine.Vector3(6.0f,6.0f,0.0f);
		// Re-sorts and rebuilds the list with the current page and filters.
		OnSort( false );
		this.m_bgBase1.transform.FindChild( "Footer1/ImageBoard/ImageInfoTextBg/TextInfoTitle" ).GetComponent<Text>().text = LocalizedString.Get( "mergeInfo"+subNum );

		Scrollbar.transform.localPosition = new UnityEngine.Vector3(258,242,0.0f);
		Scrollbar.GetComponent<RectTransform>().sizeDelta = new UnityEngine.Vector2(10,-62);

		Vector3 sp = ScrollPanel.transform.localPosition;
		ScrollPanel.transform.localPosition = new UnityEngine.Vector3( sp.x,260,0.0f);
		ScrollStop1.transform.localPosition = new UnityEngine.Vector3(253,248,0.0f);
		ScrollStop2.transform.localPosition = new UnityEngine.Vector3(253,-279,0.0f);

		// The coroutine puts the panel at zero right away, then after a short wait sets the
		// resting position through scrollReset.
		StartCoroutine( scrollCoroutine() );

		// ResultAnim 子生成物が存在する場合は削除する
		foreach( Transform child in m_bgBase1.transform.FindChild( "EvoDetailView/ResultAnim" ) )
		{
			child.gameObject.SetActive( false );
			Destroy( child.gameObject );
		}
	}

	/// <summary>
	/// スクロールビューの位置をリセット[コルーチン]
	/// </summary>
	private IEnumerator scrollCoroutine()
	{
		// The wait of one short frame lets the layout settle before scrollReset reads the sizes.
		ScrollPanel.transform.localPosition = Vector3.zero;
		yield return new WaitForSeconds(0.01f);
		scrollReset ();
	}

	/// <summary>
	/// スクロールビューの位置をリセット
	/// </summary>
	private void scrollReset ()
	{
		// Places the list. With more than 20 cards, y is -124. Otherwise the number of rows is
		// (count-1)/5+1, at 100 per row, and y is 100*rows minus the rect height. For example, 12
		// cards and a 598 rect give 3 rows and y = -298. C# integer division sends 0 cards to 1
		// row.
		float _objH = this.ScrollRect.GetComponent< RectTransform > ().sizeDelta.y;

		float _posX = 4.0f;
		float _posY;

		int dataCount = 20;
		int cacheCnt = CardCache.Count();
		if(cacheCnt > dataCount){
			_posY = - 100 - 24;
		} else {
			int index = (cacheCnt-1)/5 + 1;
			if(index < 0) index = 0;
			_posY = 100 * index - _objH;
		}
		ScrollPanel.GetComponent< RectTransform > ().anchoredPosition = new Vector2 (_posX, _posY);
	}
	
	/// <summary>
	/// スクロールビューの制御
	/// </summary>
	/// <param name="vector2">Vector2.</param>
	private void controllScroll ( Vector2 vector2 )
	{
		// Keeps the panel's y between 90-objH and panelH-objH. With objH 598 and panelH 1000, that
		// is -508 to 402. Both checks use the position read before either write, and the lower
		// clamp is applied last.
		float _upLimit = 100.0f - 10.0f;
		float _objH = this.ScrollRect.GetComponent< RectTransform > ().sizeDelta.y;

		float panelH = this.ScrollPanel.GetComponent<RectTransform>().sizeDelta.y;
		Vector2 sp = ScrollPanel.GetComponent< RectTransform > ().anchoredPosition;
		if ( ( sp.y ) > panelH - _objH ) {
			ScrollPanel.GetComponent< RectTransform > ().anchoredPosition = new Vector2 (sp.x, panelH - _objH);
		}
		
		if ( ( sp.y ) < _upLimit - _objH ) {
			ScrollPanel.GetComponent< RectTransform > ().anchoredPosition = new Vector2 (sp.x, _upLimit - _objH);
		}
	}


	/// <summary>
	/// 並び替えボタンカスタマイズ
	/// </summary>
	/// <param name="next">次の並び順に進めるか</param>
	public void OnSort( bool next = true )
	{
		// With next, the page advances and wraps from the last key back to 0. Without it, the page
		// stays, and page 12 (the "style" key) forces style sort on. The filter listeners and list
		// refreshes all pass false.
		if(next){
			pageNum++;
			if (pageNum > keyList.Count-1) {
				pageNum = 0;
			}
		}else{
			if(pageNum == 12){
				m_isStyeSort = true;
			}
		}
		this.m_bgBase1.transform.FindChild( "Footer1/ImageBoard/ImageSortTextBg/TextSortTitle" ).GetComponent<Text>().text = LocalizedString.Get( "mergeSort"+pageNum );

		// Sorts the shared CardCache in place with the key for this page. Frame names and every
		// index-based lookup follow this order.
		if ( pageNum <= keyList.Count - 1 ) {
			CardCache.Sort( keyList[ pageNum ], 1 );
		}

        addAllData();
	}
    
    /// <summary>
    /// In style mode, the style panel is rebuilt. Otherwise every frame under the panel is
    /// destroyed and one frame is added per cached card, in cache order; addData drops the filtered
    /// ones.
    /// </summary>
    private void addAllData(){
        if(m_isStyeSort){
            changeStyleSort(m_isStyeSort,m_stylSortKind);
        }else{
			foreach( Transform tmp in m_panelBase.transform )
			{
				tmp.gameObject.SetActive( false );
				Destroy( tmp.gameObject );
			}

            long serial = 0;
            int cacheCnt = CardCache.Count();
            for (int i = 0; i < cacheCnt; i++)
            {
                serial = CardCache.GetSerial(i);
                addData(i,serial);
            }
        }
    }
	/// <summary>
	/// キャラ一覧への追加
	/// </summary>
	private void addData( int numberInCache, long serial )
	{
		int force = CardCache.GetForce (numberInCache);
		// Force filters: a card is skipped when the toggle for its force is on.
		if ( force == 1 && this.Toggle0 ) {
			return;
		}
		if ( force == 2 && this.Toggle1 ) {
			return;
		}
		if ( force == 3 && this.Toggle2 ) {
			return;
		}
		if ( force >= 4 && this.Toggle3 ) {
			return;
		}

		GameObject tmp; //生成ボタンオブジェクト
		tmp = Instantiate( SingletonBehaviour<ResourceManager>.Instance.Load("ImageFrame", typeof(GameObject), resourceTag ) ) as GameObject;
		// 生成オブジェクトの、親オブジェクト
		tmp.transform.SetParent( m_panelBase.transform);

		string msg =  "imageData.";
		// Frames are named "imageData." plus the card's current cache index, so the same card can
		// get a different name after a re-sort.
		string objName = msg + numberInCache.ToString();
		tmp.name =  objName;

		// Bit 0x0001 marks the frame as locked for items with no route and for chara number 852.
		// SetParamItemNo receives the value.
		int locked = 0;
		if (canEvolution (CardCache.GetItemNo (numberInCache)) == false) {
			locked = 0x0001;
		}
		int cid = CardCache.GetCharaNo(numberInCache);
		if (cid == 852) { // マイクCちゃんは進化できない
			locked = 0x0001;
		}
		tmp.GetComponent<CharaFrame>().SetParamItemNo( numberInCache, CardCache.GetItemNo (numberInCache), "imageData.", locked, resourceTag );
		
		// タッチイベント登録
		// キャットフード製造機だったら押せない
		tmp.GetComponent<Button>().onClick.RemoveAllListeners();
		if ( canEvolution( CardCache.GetItemNo( numberInCache ) ) ) {

			tmp.GetComponent<Button>().onClick.AddListener( () =>
			{
				playSe();
				// The serial is read from the cache index when the click happens. The route index
				// is reset so route selection opens on the first route.
				long serialTmp = CardCache.GetSerial( numberInCache );
				this.mSelectedCharaSerial = serialTmp;
				mEvolutionPageState = EvolutionPageState.DestSelect;
				mSelectedEvolutionCharaIndex = 0;
				InitEvolutionCharaSelectView();
				
				return;
			});
			
		}
      
        addInformation(objName,numberInCache,tmp,serial);

        // 長押しで詳細ダイアログ
        tmp.GetComponent<CharaFrame>().onLongPress.AddListener(()=>{
            // Long press opens the detail dialog with buttons disabled. When it closes, the frame
            // is redrawn and buttons are enabled again only if the page is still SrcSelect.
            long selectedChara = CardCache.GetSerial(numberInCache);
            isButtonActive = false;
            PRIROVEL.CharaDetail.CharaDetail.OpenDialog(selectedChara, false, false, true, ()=>{
                // モードが変わってたら何もしないで終了
                if(mEvolutionPageState != EvolutionPageState.SrcSelect){
                    return;
                }
                addInformation("",numberInCache,tmp,selectedChara);
                isButtonActive = true;
                return;
            },true);
        });
        tmp.GetComponent<CharaFrame>().EnableLongPress(true);
    }

    private void addInformation(string objectName,int numberInCache,GameObject parent,long serial){

    	int evoFlag = 0; // 0:進化できない 1:素材不足 2:進化できる
        // 進化用アイテム
        foreach( var evoItem in mEvoDetailInCache[ CardCache.Find( serial ).ItemNo ] ) {
            bool isItemOk = true;
            bool isZeniOk = false;
            bool isLvMaxOk = false;
            checkEvolutionCondition( CardCache.Find( serial ).ItemNo, evoItem, ref isItemOk );
            if ( isItemOk ) {
                isZeniOk = PlayerParameterCache.GetZeni() >= CalcEvolutionZeni( evoItem.Zeni );
                // "Max level" means the level at this cache index equals the card master's
                // CardLevelMax for the same item.
                isLvMaxOk = CardCache.GetCardLevel( numberInCache ) == SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find( CardCache.GetItemNo( numberInCache ) ).CardLevelMax;
            }
            int _flag = 0;
            if ( isItemOk == false ) {
                _flag = 0;
            } else {
                if ( isZeniOk && isLvMaxOk ) {
                    _flag = 2;
                } else {
                    _flag = 1;
                }
                if ( evoFlag < _flag ) {
                    evoFlag = _flag;
                }
            }
        }
		
        // 選択用の生成オブジェクトの子オブジェクトを破棄
        Transform child = parent.transform.FindChild("IconPref");
        // The old icon is renamed before Destroy. Destroy only takes effect at the end of the
        // frame, so a later FindChild("IconPref") in the same frame cannot return it.
        if (child != null){
            child.gameObject.SetActive(false);
            child.gameObject.name = "dest";
            Destroy(child.gameObject);
        }

        

        // 色
        if ( evoFlag == 2 ) {
            // Frames whose card can evolve now get a tint, RGB (216, 172, 255) scaled to 0–1.
            parent.GetComponent<CharaFrame>().SetSelect(numberInCache, new Color (0xD8 / 255.0f, 0xAC / 255.0f, 0xFF / 255.0f));
        }
		
        // アイコン生成
        GameObject pref =  (GameObject)Instantiate(SelectIconPrefab);
        // The new icon is parented without keeping its world position, and its effect frame starts
        // hidden.
        pref.transform.SetParent( parent.transform, false );
        pref.name = "IconPref";
        pref.transform.FindChild( "EffectFrame" ).gameObject.SetActive( false );

        // アイコン表記
        if (evoFlag == 2)
        {
            pref.transform.FindChild("CanEvolution").gameObject.SetActive(true);
        }
        else if (evoFlag == 1)
        {
            pref.transform.FindChild("EnoughItem").gameObject.SetActive(true);
        }
        else if (CardCache.GetIsTeam(numberInCache) == 1)
        {
            pref.transform.FindChild("AtParty").gameObject.SetActive(true);
        }
        else
        {
            parent.GetComponent<CharaFrame>().SetNew(numberInCache);
        }
        parent.GetComponent<CharaFrame>().SetStatus(numberInCache,subNum);
        parent.GetComponent<CharaFrame>().SetLock( numberInCache );
    }
	/// <summary>
	/// 対象が進化可能か
	/// </summary>
	private bool checkEvolutionCondition( int itemNo, int dstNumLeft, int dstNumRight ) {
		// True when any route in the inclusive range has all its items; an empty range such as
		// 2..1 returns false. SetEvolutionCharaSwipeView uses this to decide whether the side
		// effects keep playing.
		bool result = false;
		for ( int i = dstNumLeft ; i <= dstNumRight ; i++ ) {
			result |= checkEvolutionCondition( itemNo, i );
		}

		return result;
	}
    /// <summary>
    /// 対象が進化可能か
    /// </summary>
    private bool checkEvolutionCondition(int itemNo , int dstNum){
        // Checks the items of one route, by index, for the given item.
        bool result=false;
        checkEvolutionCondition( itemNo, mEvoDetailInCache[ itemNo ][ dstNum ], ref result );
        return result;
    }

	/// <summary>
	/// 対象が進化可能か
	/// </summary>
	private void checkEvolutionCondition( int itemNo , EvolutionDetail evoDetail, ref bool isItemsOk ) {
		// Checks item counts only; zeni and level are checked by the callers. Slots whose item
		// number is 0 are skipped. A slot fails if the item is not held or too few are held;
		// needing 3 with 2 held fails. Any failure leaves false.
		bool itemOk = true;
		bool result = true;
		if( evoDetail.EvolutionItemNo1 != 0 )
		{
			ItemClass itemInfo1 = ItemCache.Find( evoDetail.EvolutionItemNo1 );
			if ( itemInfo1 != null && evoDetail.EvolutionItemCnt1 <= itemInfo1.ItemCnt ) {
				result &= itemOk;
			} else {
				result = false;
			}
		}
		
		if( evoDetail.EvolutionItemNo2 != 0 )
		{
			ItemClass itemInfo2 = ItemCache.Find( evoDetail.EvolutionItemNo2 );
			if ( itemInfo2 != null && evoDetail.EvolutionItemCnt2 <= itemInfo2.ItemCnt ) {
				result &= itemOk;
			} else {
				result = false;
			}
		}
		if( evoDetail.EvolutionItemNo3 != 0 )
		{
			ItemClass itemInfo3 = ItemCache.Find( evoDetail.EvolutionItemNo3 );
			if ( itemInfo3 != null && evoDetail.EvolutionItemCnt3 <= itemInfo3.ItemCnt ) {
				result &= itemOk;
			} else {
				result = false;
			}
		}
		if( evoDetail.EvolutionItemNo4 != 0 )
		{
			ItemClass itemInfo4 = ItemCache.Find( evoDetail.EvolutionItemNo4 );
			if ( itemInfo4 != null && evoDetail.EvolutionItemCnt4 <= itemInfo4.ItemCnt ) {
				result &= itemOk;
			} else {
				result = false;
			}
		}
		if( evoDetail.EvolutionItemNo5 != 0 )
		{
			ItemClass itemInfo5 = ItemCache.Find( evoDetail.EvolutionItemNo5 );
			if ( itemInfo5 != null && evoDetail.EvolutionItemCnt5 <= itemInfo5.ItemCnt ) {
				result &= itemOk;
			} else {
				result = false;
			}
		}
		isItemsOk = result;
	}
	
    //****************
	//  決定ボタン音
    //****************
    private static void playSe()
	{
        // Sound for confirm and select actions.
        SoundManager.Play( 275, -1, 100, false, false );
    }
    //****************
    //  戻るボタン音    
    //****************
    private static void playSeBack()
    {
        // Sound for the back key; not played during the animation.
        SoundManager.Play( 278, -1, 100, false, false );
    }

	/// <summary>
	/// 複製されたキャラクター情報のリストを破棄する	
	/// </summary>
	private void DeleteCopyedView()
	{
		// Each clone is detached before Destroy. That removes it from EvolutionSet straight away,
		// because Destroy only takes effect at the end of the frame.
		foreach( GameObject tmp in mAddingCharaAfterObject )
		{
			tmp.SetActive( false );
			tmp.transform.SetParent( null );
			Destroy( tmp );
		}
		mAddingCharaAfterObject.Clear();
	}

	/// <summary>
	/// Builds route selection for mSelectedCharaSerial: source stats on the left, then one
	/// CharaAfter panel per route. The item must have at least one route, because route 0 is read
	/// directly.
	/// </summary>
	private void InitEvolutionCharaSelectView() {
		mEvolutionPageState = EvolutionPageState.DestSelect;

		long serial = mSelectedCharaSerial;
		int targetItemId = CardCache.Find (serial).ItemNo; // 進化元のアイテムID
		
		this.ShowScrollView( false );
		ShowEvolutionWayView( true );
		ShowEvolutionDetailView( false );
		ShowSelectEvolutionWayViewSpriteStudioObjects( false );
		ShowEvolutionAnimeView( false );

		this.ShowStatusBar( false );
		this.ShowMarquee( true );
		SetMarqueeText( MarqeePageDefine.Evolution_DestSelect );
		this.charaParam.gameObject.SetActive( false );
		
		ShowFooter( EvolutionPageState.DestSelect );

		// 進化元キャラのステータス表示
		SetCharaStatusTextInSelectEvolutionWayPageBefore( this.m_bgBase1.transform.FindChild( "SelectEvoWayView/CharaBefore/CharaStat" ).gameObject, serial );

		// 最初に進化後のステータスを表示しておく (今はスライドで変わるので以下の処理はいらないが・・・)
		int emissionItemIDAfter = mEvoDetailInCache[ CardCache.Find( mSelectedCharaSerial ).ItemNo ][ 0 ].NextEmissionItemNo;
		int itemIDAfter = SingletonBehaviour<Master>.Instance.FindEntity<EmissionItemEntity>().Find(emissionItemIDAfter).ItemNo;
		SetCharaStatusTextInSelectEvolutionWayPageAfter( this.m_bgBase1.transform.FindChild( "SelectEvoWayView/EvolutionSet/CharaAfter/CharaStat" ).gameObject, itemIDAfter, serial, emissionItemIDAfter );
		SetItemStatusView( CardCache.Find( mSelectedCharaSerial ).ItemNo, 0, this.m_bgBase1.transform.FindChild( "SelectEvoWayView/EvolutionSet/CharaAfter" ).gameObject );

		// 複数選択の場合はCharaAfterをコピーする
		DeleteCopyedView();
		if ( mEvoDetailInCache[ targetItemId ].Count > 1 ) {
			for ( int i = 1 ; i < mEvoDetailInCache[ targetItemId ].Count ; i++ ) {
				GameObject CharaAfterCopy = Instantiate(this.m_bgBase1.transform.FindChild( "SelectEvoWayView/EvolutionSet/CharaAfter" ).gameObject) as GameObject;
				CharaAfterCopy.transform.position += new Vector3( 510 * i, 0, 0 );
				CharaAfterCopy.transform.SetParent( this.m_bgBase1.transform.FindChild("SelectEvoWayView/EvolutionSet"), false );
				CharaAfterCopy.name = "CharaAfter"+ i;

				emissionItemIDAfter = mEvoDetailInCache[ CardCache.Find( mSelectedCharaSerial ).ItemNo ][ i ].NextEmissionItemNo;
				itemIDAfter = SingletonBehaviour<Master>.Instance.FindEntity<EmissionItemEntity>().Find(emissionItemIDAfter).ItemNo;
				SetCharaStatusTextInSelectEvolutionWayPageAfter( CharaAfterCopy.transform.FindChild( "CharaStat" ).gameObject, itemIDAfter, serial, emissionItemIDAfter );
				SetItemStatusView( CardCache.Find( mSelectedCharaSerial ).ItemNo, i, CharaAfterCopy );

				mAddingCharaAfterObject.Add( CharaAfterCopy );
			}
			// A different confirmation text is used when the item has more than one route.
			mAskEvolutionOperationText = LocalizedString.Get( "textAskEvoluitonMultiWay" );
		} else {
			mAskEvolutionOperationText = LocalizedString.Get( "textAskEvoluiton" );
		}

		// The selector starts at mSelectedEvolutionCharaIndex: 0 after a tap in the list, or the
		// previous route when coming back from DestDetail.
		this.m_bgBase1.transform.FindChild( "SelectEvoWayView/EvolutionSet" ).GetComponent<EvolutionCharaSelecter>().Initialize( this.mSelectedEvolutionCharaIndex );
		SetEvolutionCharaSwipeView( mSelectedEvolutionCharaIndex );
	}

	/// <summary>
	/// Called for every cursor change. It saves the chosen route and its destination emission
	/// number, which DoEvolution and the detail page read, and then redraws the counter, effects,
	/// arrows, message and footer for that route.
	/// </summary>
	private void SetEvolutionCharaSwipeView ( int number ) {
		mSelectedEvolutionCharaIndex = number;
		int charaItemID = CardCache.Find(this.mSelectedCharaSerial).ItemNo;
		mSelectedEvolutionCharaItemEmissionNo = mEvoDetailInCache[ charaItemID ][ number ].NextEmissionItemNo;

		EvolutionCharaSelecter evolutionCharaSelecter = this.m_bgBase1.transform.FindChild( "SelectEvoWayView/EvolutionSet" ).GetComponent<EvolutionCharaSelecter>();

		SetSwipePageCounter( evolutionCharaSelecter.Count, number );

		ShowSelectEvolutionWayViewSpriteStudioObjects( true );
		// Effects from the previous cursor are removed from all three slots before new ones are
		// made.
		foreach( Transform child in this.m_bgBase1.transform.FindChild( "SelectEvoWayView/SpriteStudioObjects/Center" ).transform )
		{
			child.gameObject.SetActive( false );
			Destroy( child.gameObject );
		}
		foreach( Transform child in this.m_bgBase1.transform.FindChild( "SelectEvoWayView/SpriteStudioObjects/Right" ).transform )
		{
			child.gameObject.SetActive( false );
			Destroy( child.gameObject );
		}
		foreach( Transform child in this.m_bgBase1.transform.FindChild( "SelectEvoWayView/SpriteStudioObjects/Left" ).transform )
		{
			child.gameObject.SetActive( false );
			Destroy( child.gameObject );
		}
		// Both arrows start hidden and are shown only when the selector reports a route on that
		// side.
		this.m_bgBase1.transform.FindChild("SelectEvoWayView/Arrows/Right").gameObject.SetActive(false);
		this.m_bgBase1.transform.FindChild("SelectEvoWayView/Arrows/Left").gameObject.SetActive(false);

		SpriteStudio currentLightAnim, leftLightAnim, rightLightAnim;

		if ( evolutionCharaSelecter.IsExistRightSide( number ) ) {
			rightLightAnim = SpriteStudio.Create( "ui_evolution_eff.dss", 1, true, resourceTag );
			rightLightAnim.gameObject.transform.SetParent( this.m_bgBase1.transform.FindChild("SelectEvoWayView/SpriteStudioObjects/Right"), false );
			this.m_bgBase1.transform.FindChild("SelectEvoWayView/Arrows/Right").gameObject.SetActive(true);

			bool isEvolutionOK = false;
			// The right effect is stopped when no route to the right has all its items; for cursor
			// 0 of 3 routes, routes 1 and 2 are checked.
			isEvolutionOK = checkEvolutionCondition( charaItemID , number + 1, mEvoDetailInCache[ charaItemID ].Count - 1 );

			if ( isEvolutionOK == false ) {
				rightLightAnim.gameObject.AddComponent<EvolutionAnimStopper>().SetSpriteStudioObject( rightLightAnim );
			}
		}
		if ( evolutionCharaSelecter.IsExistLeftSide( number ) ) {
			leftLightAnim = SpriteStudio.Create( "ui_evolution_eff.dss", 1, true, resourceTag );
			leftLightAnim.gameObject.transform.SetParent( this.m_bgBase1.transform.FindChild("SelectEvoWayView/SpriteStudioObjects/Left"), false );
			// A scale of -1 on x mirrors the left effect.
			leftLightAnim.gameObject.transform.localScale = new Vector3( -1, 1 );
			this.m_bgBase1.transform.FindChild("SelectEvoWayView/Arrows/Left").gameObject.SetActive(true);
			
			bool isEvolutionOK = false;
			// The left effect is checked against routes 0 up to the cursor minus 1.
			isEvolutionOK = checkEvolutionCondition( charaItemID , 0, number - 1 );

			if ( isEvolutionOK == false ) {
				leftLightAnim.gameObject.AddComponent<EvolutionAnimStopper>().SetSpriteStudioObject( leftLightAnim );
			}
		}

		currentLightAnim = SpriteStudio.Create( "ui_evolution_eff.dss", 0, true, resourceTag );
		currentLightAnim.gameObject.transform.SetParent( this.m_bgBase1.transform.FindChild("SelectEvoWayView/SpriteStudioObjects/Center"), false );

		bool isEvolutionOKCurrent = false;
		// The centre effect checks the current route's items only.
		checkEvolutionCondition( charaItemID, this.mEvoDetailInCache[ charaItemID ][ number ], ref isEvolutionOKCurrent );

		if ( isEvolutionOKCurrent == false ) {
			currentLightAnim.gameObject.AddComponent<EvolutionAnimStopper>().SetSpriteStudioObject( currentLightAnim );
		}

		// The zeni check uses the campaign-discounted cost, the same amount the footer shows.
		bool isZeniOk = PlayerParameterCache.GetZeni() >= CalcEvolutionZeni(this.mEvoDetailInCache[ charaItemID ][ number ].Zeni);
		bool isLvMaxOk = CardCache.Find( mSelectedCharaSerial ).CardLevel == SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find( charaItemID ).CardLevelMax;
		if ( isEvolutionOKCurrent && isZeniOk && isLvMaxOk ) {
			this.SetCanEvolutionMessage( true, string.Empty );
		} else {
			// The message joins the item and zeni shortfalls into one line, then adds the level
			// line after a newline. Enough items and zeni with the card below max level shows only
			// the level line.
			string message = string.Empty;
			if ( isZeniOk == false && isEvolutionOKCurrent == false ) {
				message = "ゼニと進化アイテムが足りません";
			} else if ( isZeniOk == false && isEvolutionOKCurrent == true ) {
				message = "ゼニが足りません";
			} else if ( isZeniOk == true && isEvolutionOKCurrent == false ) {
				message = "進化アイテムが足りません";
			}
			if ( isLvMaxOk == false ) {
				message += ( message == string.Empty ? string.Empty : System.Environment.NewLine ) + "進化対象のレベルが最大ではありません";
			}

			this.SetCanEvolutionMessage( false, message );
		}
		// The footer button turns on only when items, zeni and max level all hold for this route.
		this.SetFooterButtonEvolution( isEvolutionOKCurrent && isZeniOk && isLvMaxOk, CalcEvolutionZeni(this.mEvoDetailInCache[ charaItemID ][ number ].Zeni) );
	}

	/// <summary>
	/// Called by the selector with the new cursor index.
	/// </summary>
	private void CharaSelectCallback( int cursor ) {
		SetEvolutionCharaSwipeView( cursor );
	}

	/// <summary>
	/// 読み込み開始： 詳細時キャラ大
	/// </summary>
	public void LoadEndDelegateLargeChara( LoadParameter _parameter )
	{
		// A failed load returns quietly; a missing file logs a warning.
		if( _parameter.IsFailed )
		{
			// error
			return;
		}
		if( _parameter.ResultObject == null )
		{
			Debug.LogWarning("Image file not found. " + _parameter.FileName );
			return;
		}
		// Data holds the target object's name, which is used to find the Image across the scene.
		// The character panel animation starts only after the sprite is assigned.
		GameObject.Find( _parameter.Data.ToString() ).GetComponent<Image>().sprite = _parameter.ResultObject as Sprite;
		
		CharaObject.GetComponent<WindowAnimation>().PosStartAnimation();
	}

	/// <summary>
	/// いくつあるなかで何番目のページか表示するやつ
	/// </summary>
	private void SetSwipePageCounter ( int total, int current )
	{
		// Redraws the page dots for route selection; no dots are drawn when there is only one
		// route.
		GameObject teamNums = this.m_bgBase1.transform.FindChild( "SelectEvoWayView/ViewCounter" ).gameObject;
		
		// The current index becomes 1-based so it can be compared with the loop's i.
		current++;//表示を1～に直す
		
		foreach( Transform tmp in teamNums.transform ) {
			tmp.gameObject.SetActive( false );
			Destroy( tmp.gameObject );
		}
		
		for( int i=1; i<=total; i++ ) {
			if( total > 1 ) {
				GameObject obj = Instantiate( this.transform.FindChild( "TeamNumImage" ).gameObject ) as GameObject;
				obj.SetActive( true );
				obj.transform.SetParent( teamNums.transform );
				obj.transform.localScale = Vector3.one;
				obj.name = "TeamNumImage" + i.ToString() ;
				
				Vector3 pos = obj.transform.localPosition;
				pos.y = 0;
				int span = 20;
				// Centres the dots 20 apart. Three dots sit at -20, 0 and 20; four dots, with
				// integer division, sit at -30, -10, 10 and 30.
				if( total%2>0 ) {
					int sa = ( total-1 )/2* span;
					pos.x = -sa + ( i-1 )*span;
				} else {
					int av = span*( total-1 )/2;
					pos.x = -av + ( i-1 )*span;
				}
				obj.transform.localPosition = pos;
				obj.transform.FindChild( "OnImage" ).gameObject.SetActive(i==current);
			}
		}
	}


	// 進化前のステータスを準備
	private void SetCharaStatusTextInSelectEvolutionWayPageBefore( GameObject statusWindow, long serial ) {

		// Fills the left-hand panel with the source card's real level and stats. Each call adds a
		// new CharaFrame under the panel's CharaFrame holder.
		CardClass mCard = CardCache.Find( serial );
		CardDetail cardMaster = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find( mCard.ItemNo );
		
		GameObject CharaFrameCopy = Instantiate( SingletonBehaviour<ResourceManager>.Instance.Load( "CharaFrame", typeof(GameObject), resourceTag ) as GameObject );
		CharaFrameCopy.GetComponent<CharaFrame>().SetParamItemNo( 0, mCard.ItemNo, "imageData.", 0, resourceTag );
		CharaFrameCopy.transform.SetParent( statusWindow.transform.FindChild( "CharaFrame" ) );
		CharaFrameCopy.SetActive( true );
		CharaFrameCopy.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		
		// Long press opens the detail for the owned card, with buttons disabled until the dialog
		// closes.
		CharaFrameCopy.GetComponent<CharaFrame>().onLongPress.AddListener( ()=>{
			long selectedChara = serial;
			isButtonActive = false;
			PRIROVEL.CharaDetail.CharaDetail.OpenDialog( selectedChara, false, false, false, ()=>
			{
				this.isButtonActive = true;
				return;
			}, true );
		});
		CharaFrameCopy.GetComponent<CharaFrame>().EnableLongPress(true);

		statusWindow.transform.FindChild("NickName/Text").GetComponent<Text>().text = cardMaster.NickName;
		statusWindow.transform.FindChild("Level").GetComponent<Text>().text = string.Format("Lv {0}", mCard.CardLevel);

		statusWindow.transform.FindChild("Name").GetComponent<Text>().text = cardMaster.Name;
		statusWindow.transform.FindChild("Hp/Val").GetComponent<Text>().text = mCard.Hp.ToString();
		statusWindow.transform.FindChild("Attack/Val").GetComponent<Text>().text = mCard.Atk.ToString();
		statusWindow.transform.FindChild("Recover/Val").GetComponent<Text>().text = mCard.Recover.ToString();

		SetStyleInfoUtilSelectDst( statusWindow.transform.FindChild("Style1"), mCard.Style1No, mCard.Style1Lv, mCard.Style1Exp, mCard.Style1No ); // before なので style1, style2 は同じものが入る
		SetStyleInfoUtilSelectDst( statusWindow.transform.FindChild("Style2"), mCard.Style2No, mCard.Style2Lv, mCard.Style2Exp, mCard.Style2No );

		EvolutionGauge evoGauge = statusWindow.GetComponent<EvolutionGauge>();
		// Each gauge's maximum is the master maximum plus the limit break maximum, filled with the
		// card's current value and its limit break part.
		evoGauge.SetHp( cardMaster.HpMax + cardMaster.LimitbreakHpMax, mCard.Hp, mCard.LimitBreakHp, 0, 0 );
		evoGauge.SetAttack( cardMaster.AttackMax + cardMaster.LimitbreakAttackMax, mCard.Atk, mCard.LimitBreakAtk, 0, 0 );
		evoGauge.SetRecover( cardMaster.RecoverMax + cardMaster.LimitbreakRecoverMax, mCard.Recover, mCard.LimitBreakRecover, 0, 0 );
	}

	// 進化先キャラのスタイルを探す
	private void SetStyleInfoUtilSelectDst ( Transform styleObj, int styleNo, int styleLv, int styleExp, int styleNoBefore ) {
		CharaStyleDetail targetStyle = SingletonBehaviour<Master>.Instance.FindEntity<CharaStyleEntity>().Find( styleNo );
		CharaStyleDetail targetStyleBefore = SingletonBehaviour<Master>.Instance.FindEntity<CharaStyleEntity>().Find( styleNoBefore );

		if (targetStyle == null) {
			styleObj.gameObject.SetActive(false);
			return;
		}
		styleObj.gameObject.SetActive(true);

		if ( styleNoBefore != styleNo ) {
			EvolutionRankupDetail srcEvoRank = SingletonBehaviour<Master>.Instance.FindEntity<EvolutionRankupEntity>().Find( styleNoBefore );
			if ( srcEvoRank != null ) {
				styleObj.FindChild("ActionName").GetComponent<Text>().text = GetTaggedString( targetStyle.Name, targetStyleBefore.Name );
			} else {
				styleObj.FindChild("ActionName").GetComponent<Text>().text = GetTaggedString( targetStyle.Name, string.Empty );
			}
		} else {
			styleObj.FindChild("ActionName").GetComponent<Text>().text = targetStyle.Name;
		}

		styleObj.FindChild("Level").GetComponent<Text>().text = string.Format("Lv {0}", styleLv);

		StyleBuffDetail styleBuff = SingletonBehaviour<Master>.Instance.FindEntity<StyleBuffEntity>().Find( targetStyle.StyleBuffGroupNo );
		styleObj.FindChild("BuffImages").GetComponent<BuffImages>().SetBuffIcons( styleBuff, resourceTag );
		styleObj.FindChild("New").gameObject.SetActive( styleNo != styleNoBefore );
		
		// 経験値の設定
		int nextNeeded = 0;
		int exp = 0;
		// CalcStyleNow turns the level and total exp into the exp within the level and the exp
		// needed for the next one, which the gauge then shows.
		StyleParam.CalcStyleNow( styleLv, styleExp, ref nextNeeded, ref exp );
		StyleParam.InitGauge( styleObj.FindChild( "Exp" ), exp, nextNeeded, 0 );

		// Recolours Fill1 after InitGauge has set it.
		SetExpFill1Color( styleObj.FindChild( "Exp" ), mNewerStyleTextColor );
	}

	/// <summary>
	/// 新しい文字に色を付ける
	/// </summary>
	private string GetTaggedString( string targetStr, string otherStr ) {
		// Finds the length of the shared prefix within otherStr and colours the rest of targetStr.
		// "AbcX" against "AbcY" gives "Abc" followed by "X" inside the colour tag. An empty
		// otherStr colours the whole string.
		int i = 0;
		for (i = 0; i < otherStr.Length; i++) {
			if ( targetStr[i] != otherStr[i] ) {
				break;
			}
		}

		string str1 = string.Empty;
		string str2 = string.Empty;

		if ( otherStr != string.Empty ) {
			str1 = targetStr.Substring( 0, i );
			str2 = targetStr.Substring( i, targetStr.Length - i );
		} else {
			str1 = string.Empty;
			str2 = targetStr;
		}

		return str1 + "<color=#ffb400>" + str2 + "</color>";
	}

	/// <summary>
	/// StyleParamが返す色は必ず黄色になるので、色を上書きする。
	/// </summary>
	/// <param name="target">StyleParamを配置しているオブジェクト</param>
	private void SetExpFill1Color( Transform target, Color color ) {
		// Writes the colour straight to the Fill1 child image.
		target.FindChild( "Fill1" ).GetComponent<Image>().color = color;
	}

	// 進化前後のスタイルを準備
	private void SetCharaStatusTextInSelectEvolutionWayPageAfter( GameObject statusWindow, int evolutionItemID, long serial, int emissionCharaNo )
	{
		// Fills one route panel for the destination card. It shows level 1 and the destination's
		// minimum stats, and derives the styles from the destination emission number and the
		// card's current style 2.
		CardClass mCard = CardCache.Find(serial);
		CardDetail cardMaster = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find(evolutionItemID);
		CardDetail cardMasterBefore = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find( CardCache.Find( mSelectedCharaSerial ).ItemNo );

		int style1afterNo = 0, style2afterNo = 0;
		GetEvolutionCharaStyles( emissionCharaNo, mCard.Style2No, ref style1afterNo, ref style2afterNo );

		GameObject CharaFrameCopy = Instantiate( SingletonBehaviour<ResourceManager>.Instance.Load( "CharaFrame", typeof(GameObject), resourceTag ) as GameObject );
		CharaFrameCopy.GetComponent<CharaFrame>().SetParamItemNo( 0, evolutionItemID, "imageData.", 0, resourceTag );
		CharaFrameCopy.transform.SetParent( statusWindow.transform.FindChild( "CharaFrame" ) );
		CharaFrameCopy.SetActive( true );
		CharaFrameCopy.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
		
		CharaFrameCopy.GetComponent<CharaFrame>().onLongPress.AddListener( ()=>{
			isButtonActive = false;
			int ci = evolutionItemID;
			int evo = 1; // これから進化先の情報を見るので1
			// The special attack level carries over only when the destination keeps the same
			// special attack; a level 5 attack stays 5, a different attack starts at 1.
			int style2 = ( cardMaster.SpecialAttackNo == cardMasterBefore.SpecialAttackNo ) ? mCard.SpecialAttackLevel : 1;
			int stId1 = style1afterNo;
			int stLv1 = mCard.Style1Lv;
			int stId2 = style2afterNo;
			int stLv2 = mCard.Style2Lv;
			int hp1 = cardMaster.HpMin;
			int ack1 = cardMaster.AttackMin;
			int rec1 = cardMaster.RecoverMin;
			int hp2 = mCard.LimitBreakHp;
			int ack2 = mCard.LimitBreakAtk;
			int rec2 = mCard.LimitBreakRecover;
			// The detail dialog receives a predicted card built from destination master values,
			// carried-over style levels and the current limit break stats.
			PRIROVEL.CharaDetail.CharaDetail.OpenDialog( ci, evo, style2, stId1, stLv1, stId2, stLv2, hp1, ack1, rec1, hp2, ack2, rec2, true, false, false, ()=>
			{
				this.isButtonActive = true;
				return;
			} , true);
		});
		CharaFrameCopy.GetComponent<CharaFrame>().EnableLongPress(true);
		
		statusWindow.transform.FindChild("NickName/Text").GetComponent<Text>().text = cardMaster.NickName;
		statusWindow.transform.FindChild("Level").GetComponent<Text>().text = string.Format("Lv {0}", 1);
		
		statusWindow.transform.FindChild("Name").GetComponent<Text>().text = cardMaster.Name;
		statusWindow.transform.FindChild("Hp/Val").GetComponent<Text>().text = cardMaster.HpMin.ToString();
		statusWindow.transform.FindChild("Attack/Val").GetComponent<Text>().text = cardMaster.AttackMin.ToString();
		statusWindow.transform.FindChild("Recover/Val").GetComponent<Text>().text = cardMaster.RecoverMin.ToString();
		
		SetStyleInfoUtilSelectDst( statusWindow.transform.FindChild("Style1"), style1afterNo, mCard.Style1Lv, mCard.Style1Exp, mCard.Style1No ); // afterNo, beforeNo
		SetStyleInfoUtilSelectDst( statusWindow.transform.FindChild("Style2"), style2afterNo, mCard.Style2Lv, mCard.Style2Exp, mCard.Style2No );
		
		EvolutionGauge evoGauge = statusWindow.GetComponent<EvolutionGauge>();
		// The gauges compare the card's current stats with the destination's maximum plus limit
		// break maximum.
		evoGauge.SetHp( cardMaster.HpMax + cardMaster.LimitbreakHpMax, mCard.Hp, mCard.LimitBreakHp, 0, 0 );
		evoGauge.SetAttack( cardMaster.AttackMax + cardMaster.LimitbreakAttackMax, mCard.Atk, mCard.LimitBreakAtk, 0, 0 );
		evoGauge.SetRecover( cardMaster.RecoverMax + cardMaster.LimitbreakRecoverMax, mCard.Recover, mCard.LimitBreakRecover, 0, 0 );
	}
	
	
	/// <summary>
	/// 読み込み終了： 画像
	/// </summary>
	public void LoadSprite( LoadParameter p )
	{
		// Data must be the target GameObject. A failed load leaves its sprite unchanged.
		if( !p.IsFailed )
		{
			Sprite sprite = p.ResultObject as Sprite;
			GameObject obj = p.Data as GameObject;
			obj.GetComponent<Image>().sprite = sprite;
		}
	}


	/// <summary>
	/// 進化キャラ詳細ページに切り替える
	/// </summary>
	private void InitEvolutionCharaDetailView()
	{
		// Builds DestDetail from mSelectedEvolutionCharaItemEmissionNo, which
		// SetEvolutionCharaSwipeView set. The emission number leads to an item number, and that
		// leads to the card master of the result.
		mEvolutionPageState = EvolutionPageState.DestDetail;
		
		ShowMarquee( true );
		SetMarqueeText( MarqeePageDefine.Evolution_DestDetail );
		ShowFooter( EvolutionPageState.DestDetail );
		ShowEvolutionWayView( false );
		
		CardDetail cardTmp = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find( SingletonBehaviour<Master>.Instance.FindEntity<EmissionItemEntity>().Find(this.mSelectedEvolutionCharaItemEmissionNo).ItemNo );
		ForceDetail force = SingletonBehaviour<Master>.Instance.FindEntity<ForceEntity>().Find(cardTmp.ForceNo);
		GroupDetail group = SingletonBehaviour<Master>.Instance.FindEntity<GroupEntity>().Find(cardTmp.GroupNo);
		charaParam.gameObject.SetActive(true);
		charaParam.SetParam( cardTmp.Name, cardTmp.NickName, "勢力\u3000" + force.Name, "GRP\u3000" + group.Name );
		charaParam.SetForceIcon( cardTmp.ForceNo );
		charaParam.SetRarity( cardTmp.RareNo );
		
		this.battleBaseParam.gameObject.SetActive( true );

		ShowEvolutionDetailView( true );//スワイプ用ビュー
		ShowSelectEvolutionWayViewSpriteStudioObjects( false );
		ShowEvolutionAnimeView( false );


		// ----------------
		// ここからキャラ情報の初期化
		// ----------------
		
		//--- キャラクター画像 ---
		string imageBaseName = cardTmp.ImageBaseName + "_large";
		string _objName = "CharaPanel/ImageChara";
		// The large image loads asynchronously; LoadEndDelegateLargeChara assigns it and plays the
		// panel animation.
		SingletonBehaviour<ResourceManager>.Instance.LoadAsync( imageBaseName, typeof( Sprite ), resourceTag, LoadEndDelegateLargeChara, _objName );


		//--- カードランク別エフェクト ---
		int _rare = cardTmp.RareNo;
		CharaObject.GetComponent<Effect>().SetRarity( _rare );

		// ----------------
		// ここからキャラウィンドウの初期化
		// ----------------
		CardClass mCard = CardCache.Find(this.mSelectedCharaSerial);

		// 進化先のスキル・スタイルだけ進化前のキャラから参照してくる
		int style1afterNo = 0, style2afterNo = 0;
		// The styles shown are the predicted post-evolution styles. The levels and exp come from
		// the current card, and New icons mark styles that change.
		GetEvolutionCharaStyles( this.mSelectedEvolutionCharaItemEmissionNo, mCard.Style2No, ref style1afterNo, ref style2afterNo );

		StyleParam styleParam = this.m_bgBase1.transform.FindChild( "EvoDetailView/StyleParam" ).GetComponent<StyleParam>();

		styleParam.SetParam( style1afterNo, mCard.Style1Lv, style2afterNo, mCard.Style2Lv, "StyleParam" );
		styleParam.SetStyleWithAccumulationExp( mCard.Style1Lv, mCard.Style1Exp, mCard.Style2Lv, mCard.Style2Exp );
		styleParam.SetNewIconStyle1( mCard.Style1No != style1afterNo );
		styleParam.SetNewIconStyle2( mCard.Style2No != style2afterNo );

		CardDetail cardTmpBefore = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find( CardCache.Find(mSelectedCharaSerial).ItemNo );
		int speclevel = ( cardTmp.SpecialAttackNo == cardTmpBefore.SpecialAttackNo ) ? mCard.SpecialAttackLevel : 1;

		SpecialAttackParam spAtk = this.m_bgBase1.transform.FindChild( "EvoDetailView/SpecialAttackParam" ).GetComponent<SpecialAttackParam>();
		spAtk.SetParam( cardTmp.SpecialAttackNo, speclevel, 0 );
		spAtk.SetNewIcon( cardTmp.SpecialAttackNo != cardTmpBefore.SpecialAttackNo );

        // アクション
		AttackDetail actView = SingletonBehaviour<Master>.Instance.FindEntity<AttackEntity>().Find( cardTmp.AttackNo1 );
		this.m_bgBase1.transform.FindChild("EvoDetailView/ActionParam/Action1/ActionName").GetComponent<Text>().text = actView.Name;
		
		AttackDetail actView2 = SingletonBehaviour<Master>.Instance.FindEntity<AttackEntity>().Find( cardTmp.AttackNo2 );
		this.m_bgBase1.transform.FindChild("EvoDetailView/ActionParam/Action2/ActionName").GetComponent<Text>().text = actView2.Name;
		
		AttackBuffDetail actBuff1 = SingletonBehaviour<Master>.Instance.FindEntity<AttackBuffEntity>().Find( actView.AttackBuffGroupNo );
		this.m_bgBase1.transform.FindChild("EvoDetailView/ActionParam/Action1/BuffImages").GetComponent<BuffImages>().SetBuffIcons( actBuff1, resourceTag );
		
		AttackBuffDetail actBuff2 = SingletonBehaviour<Master>.Instance.FindEntity<AttackBuffEntity>().Find( actView2.AttackBuffGroupNo );
		this.m_bgBase1.transform.FindChild("EvoDetailView/ActionParam/Action2/BuffImages").GetComponent<BuffImages>().SetBuffIcons( actBuff2, resourceTag );

		// 表示ステータスとして、素の最大値を使うように変更（本当はスタイルの最大値アップも考慮しないといけないけど、これの計算方法がわからないままみたい
		this.battleBaseParam.SetHp( cardTmp.HpMax, cardTmp.HpMin, mCard.LimitBreakHp, 0, 0 );
		this.battleBaseParam.SetAttack( cardTmp.AttackMax, cardTmp.AttackMin, mCard.LimitBreakAtk, 0, 0 );
		this.battleBaseParam.SetRecover( cardTmp.RecoverMax, cardTmp.RecoverMin, mCard.LimitBreakRecover, 0, 0 );

		int exp = Calc.CalcLvupExp( cardTmp.RareNo, cardTmp.GrowthNo, 2 );
		this.battleBaseParam.SetExp( 0f, 0, exp, 0);
		// Shows the destination at level 1 out of its CardLevelMax.
		this.battleBaseParam.SetLevel( cardTmp.CardLevelMax, 1, 0 ,0 );

		// The source item number is saved here because evolutionDelegate removes the source card
		// from CardCache before InitEvolutionAnimation reads this value.
		this.mSelectedCharaItemNo = CardCache.Find(this.mSelectedCharaSerial).ItemNo;
	}
	
	/// <summary>
	/// Draws the five material slots of one route on a CharaAfter panel. A slot with a needed count
	/// of 0 shows only its empty frame. Other slots show the item, held count and needed count, and
	/// long press opens a popup with the item's name and its DropLocation text.
	/// </summary>
	private void SetItemStatusView( int itemID, int evolutionNumber, UnityEngine.GameObject CharaAfter ) {
		EvolutionDetail evolutionDetail = mEvoDetailInCache[ itemID ][ evolutionNumber ];
		List<int> itemNums = new List<int>();
		List<int> itemIds = new List<int>();
		List<int> itemNumsHaving = new List<int>();
		itemNums.Add( evolutionDetail.EvolutionItemCnt1 );
		itemIds.Add( evolutionDetail.EvolutionItemNo1 );
		// Items not held count as 0, so the held count shows 0 in grey.
		ItemClass invDetail1 = ItemCache.Find( evolutionDetail.EvolutionItemNo1 );
		itemNumsHaving.Add( ( invDetail1 == null ) ? 0 : invDetail1.ItemCnt );

		itemNums.Add( evolutionDetail.EvolutionItemCnt2 );
		itemIds.Add( evolutionDetail.EvolutionItemNo2 );
		ItemClass invDetail2 = ItemCache.Find( evolutionDetail.EvolutionItemNo2 );
		itemNumsHaving.Add( ( invDetail2 == null ) ? 0 : invDetail2.ItemCnt );

		itemNums.Add( evolutionDetail.EvolutionItemCnt3 );
		itemIds.Add( evolutionDetail.EvolutionItemNo3 );
		ItemClass invDetail3 = ItemCache.Find( evolutionDetail.EvolutionItemNo3 );
		itemNumsHaving.Add( ( invDetail3 == null ) ? 0 : invDetail3.ItemCnt );

		itemNums.Add( evolutionDetail.EvolutionItemCnt4 );
		itemIds.Add( evolutionDetail.EvolutionItemNo4 );
		ItemClass invDetail4 = ItemCache.Find( evolutionDetail.EvolutionItemNo4 );
		itemNumsHaving.Add( ( invDetail4 == null ) ? 0 : invDetail4.ItemCnt );

		itemNums.Add( evolutionDetail.EvolutionItemCnt5 );
		itemIds.Add( evolutionDetail.EvolutionItemNo5 );
		ItemClass invDetail5 = ItemCache.Find( evolutionDetail.EvolutionItemNo5 );
		itemNumsHaving.Add( ( invDetail5 == null ) ? 0 : invDetail5.ItemCnt );

		UnityEngine.Transform items = CharaAfter.transform.FindChild("Items");
		for( int i = 0; i < 5; i++  ) {
			if ( itemNums[i] == 0 ) { // アイテムが無いから非表示にする
				items.transform.FindChild( "Item"+ i +"/CharFrame" ).gameObject.SetActive( true );
				items.transform.FindChild( "Item"+ i +"/ItemFrame" ).gameObject.SetActive( false );
				items.transform.FindChild( "Item"+ i +"/Having" ).gameObject.SetActive( false );
				items.transform.FindChild( "Item"+ i +"/Needs" ).gameObject.SetActive( false );
			} else {
				items.transform.FindChild( "Item"+ i +"/CharFrame" ).gameObject.SetActive( false );
				items.transform.FindChild( "Item"+ i +"/ItemFrame" ).gameObject.SetActive( true );
				items.transform.FindChild( "Item"+ i +"/ItemFrame" ).GetComponent<ItemFrame>().SetItemFrame( itemIds[i], resourceTag, null );
				// Copies the item number into a per-iteration local. The listeners then keep this
				// slot's item instead of sharing the loop variable.
				int itemNo = itemIds[i];
				string targetObject = "Item"+ i +"/ItemFrame";
				items.transform.FindChild( "Item"+ i +"/ItemFrame" ).GetComponent<ItemFrame>().onLongPress.RemoveAllListeners();
				items.transform.FindChild( "Item"+ i +"/ItemFrame" ).GetComponent<ItemFrame>().onLongPress.AddListener(()=>{
					ItemDetail item = getItemDetail(itemNo);
					string itemName = "";
					string itemDescription = "";
					if(item != null){
						itemName = item.Name;
						itemDescription = item.DropLocation;
						
						// The popup window is created on the first long press and reused after
						// that.
						if(this.subWindow == null){
						subWindow = StyleParam.CreateSubWindow(CachedTransform.FindChild("SubWindow"), false, "ItemFrame");
						}
					
						CachedTransform.FindChild("SubWindow/ItemFrame").gameObject.SetActive(true);
						CachedTransform.FindChild("SubWindow/ItemFrame/Style1Back").gameObject.SetActive(true);
						CachedTransform.FindChild("SubWindow").gameObject.SetActive(true);
						
						CachedTransform.FindChild("SubWindow/ItemFrame/Style1Back/TitleBackSub/TitleText").GetComponent<Text>().text = "アイテム";
						CachedTransform.FindChild("SubWindow/ItemFrame/Style1Back/LevelText").GetComponent<Text>().text = string.Empty;
						CachedTransform.FindChild("SubWindow/ItemFrame/Style1Back/TextBack/Name").GetComponent<Text>().text = itemName;
						CachedTransform.FindChild("SubWindow/ItemFrame/Style1Back/TextBack/Info").GetComponent<Text>().text = itemDescription;
					}
				});
				// Releasing the long press hides the popup, but only if it was ever created.
				items.transform.FindChild( "Item"+ i +"/ItemFrame" ).GetComponent<ItemFrame>().onLongPressUp.AddListener(()=>{
					if(CachedTransform.FindChild("SubWindow/ItemFrame") != null){
						CachedTransform.FindChild("SubWindow/ItemFrame").gameObject.SetActive(false);
						CachedTransform.FindChild("SubWindow/ItemFrame/Style1Back").gameObject.SetActive(false);
						CachedTransform.FindChild("SubWindow").gameObject.SetActive(false);
					}
				});
				items.transform.FindChild( "Item"+ i +"/ItemFrame" ).GetComponent<ItemFrame>().EnableLongPress(true);
				
				items.transform.FindChild( "Item"+ i +"/Having" ).gameObject.SetActive( true );
				items.transform.FindChild( "Item"+ i +"/Having" ).GetComponent<Text>().text = itemNumsHaving[ i ].ToString();
				// The held count is grey when below the need; 2 held with 3 needed shows "2" grey
				// followed by "/3".
				items.transform.FindChild( "Item"+ i +"/Having" ).GetComponent<Text>().color = ( itemNumsHaving[i] >= itemNums[i] ) ? Color.white : Color.gray;
				items.transform.FindChild( "Item"+ i +"/Needs" ).gameObject.SetActive( true );
				items.transform.FindChild( "Item"+ i +"/Needs" ).GetComponent<Text>().text = "/" + itemNums[ i ].ToString();
			}
		}
	}

	/// <summary>
	/// このクラスが使用している Transform コンポーネント
	/// </summary>
	public Transform CachedTransform
	{
		// Looks up transform on the first access and reuses the stored value after that.
		get
		{
			if( null == this.cachedTransform )
			{
				this.cachedTransform = this.transform;
			}
			return this.cachedTransform;
		}
	}
	
	/// <summary>
	/// アイテム詳細検索
	/// </summary>
	/// <param name="id">アイテムマスタのID</param>
	private ItemDetail getItemDetail(int id){
		// Returns null when Master or the item is missing, logging an error in either case.
		ItemDetail item = null;
		Master masterInst = SingletonBehaviour<Master>.Instance;
		if(masterInst == null){
			Debug.LogError("Master is not found.");
		}
		else{
			item = masterInst.FindEntity<ItemEntity>().Find(id);
			if(item == null){
				Debug.LogError("Detail error. Please check id : " + id);
			}
		}
		return item;
	}
	
	/// <summary>
	/// 進化した時の処理
	/// </summary>
	private void evolutionDelegate ( RequestParameter _parameter )
	{
		// Buttons are enabled again for every reply. A forced move elsewhere ends in ToHome and
		// stops here.
		this.isButtonActive = true;
		if ( GameRequest.AppRequestHandling.IsForceMoving( _parameter, this.ToHome ) ) {
			return;
		}
		if( _parameter.IsFailed )
		{
            // A retryable failure asks the player and sends the request again; any other failure
            // shows the error and stays on DestDetail.
            if (_parameter.EnableRetry)
            {
				CommonAlert.Show(string.Format(LocalizedString.Get( "errorMessageRetry" ), _parameter.UserError), CommonAlert.CA_YESNO,()=>
                {
					this.DoEvolution( false );
                },null,null,string.Empty,string.Empty);
            }
            else
            {
				CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES,null,null,null,string.Empty,string.Empty);
            }
			return;
		}
		
        Hashtable response = _parameter.Response as Hashtable;
        // A reply without a "result" dictionary returns silently, leaving the page on DestDetail.
        if (!response.ContainsKey("result")) return;
        
        if (!(response["result"] is IDictionary)) return;
        
        Hashtable result = new Hashtable( response["result"] as IDictionary );
		Dictionary< string, object > zeni = result["zeni"] as Dictionary< string, object >;
		long zeniAfter;
		// The new zeni comes back as a string; if it cannot be parsed, TryParse leaves 0.
		long.TryParse( (string)zeni["after"], out zeniAfter );

        Hashtable userData = new Hashtable();
        userData.Add( "zeni", zeniAfter );
        PlayerParameterCache.Set( userData );
        
        // The source card leaves CardCache and the lookup is rebuilt before the animation starts,
        // so the list built later reflects the evolution.
        CardCache.Remove( this.mSelectedCharaSerial );
		this.UpdateLocalEvolutionDetailDictionary();
		
		InitEvolutionAnimation();
	}

	private void ToHome()
	{
		OnClose();
	}
	
	/// <summary>
	/// Plays the evolution animation. Each material slot's item image and frame are loaded into the
	/// animation, unused slots are hidden, the source and result large images are loaded, and the
	/// BGM is lowered. Menu touch stays blocked until Update leaves this page.
	/// </summary>
	private void InitEvolutionAnimation()
	{
		mEvolutionPageState = EvolutionPageState.EvolutionAnim;
		Menu.SetInvalidTouch( true );
		
		ShowEvolutionDetailView( false );
		ShowEvolutionAnimeView( false );
		ShowMarquee( true );
		SetMarqueeText( MarqeePageDefine.Evolution_Anim );
		ShowFooter( EvolutionPageState.EvolutionAnim );
		
		mEvolutionAnime = SpriteStudio.Create( "evolution_anime.dss", 0, true, Evolution.resourceTag );
		mEvolutionAnime.gameObject.layer = LayerMask.NameToLayer( "Game" );
		// The animation is placed on the "Game" layer and the game camera viewport is narrowed for
		// it. InitResultView and OnClose reset the camera.
		CameraUtil.GameCameraSetViewport( 128, 192, 640, 882 );
		mEvolutionAnime.transform.localPosition = mEvolutionAnime.transform.localPosition + new Vector3( 0.0f, -16.0f, 0.0f );

		// The route is looked up by the saved item number, which works after the card's removal
		// because lookup entries are never removed.
		EvolutionDetail evoTarget = mEvoDetailInCache[mSelectedCharaItemNo][ mSelectedEvolutionCharaIndex ];

		// 使わないアイテム枠を隠すためのダミーのテクスチャ
		if ( itemHideTex == null ) {
			// A 1x1 transparent texture made once and reused for every empty slot. OnDestroy
			// releases it.
			itemHideTex = new Texture2D(1,1);
			itemHideTex.SetPixels32(new Color32[]{Color.clear});
			itemHideTex.Apply();
			itemHideTex.name = "NullImage";
		}

		// For a used slot, the item image goes to "item_01" and its rarity frame to "item_01frame"
		// through LoadEndDelegateItemSprite. An empty slot gets the clear texture on both its kira
		// and item parts.
		if (evoTarget.EvolutionItemNo1 != 0)
		{
			ItemDetail item1 = SingletonBehaviour<Master>.Instance.FindEntity<ItemEntity>().Find(evoTarget.EvolutionItemNo1);
			SingletonBehaviour<ResourceManager>.Instance.LoadAsync(item1.ImageName, typeof(Sprite), resourceTag, LoadEndDelegateItemSprite, "item_01");
			SingletonBehaviour<ResourceManager>.Instance.LoadAsync(ItemFrame.GetFramePath(item1.ItemNo, item1.RareNo), typeof(Sprite), resourceTag, LoadEndDelegateItemSprite, "item_01frame");
		} else {
			mEvolutionAnime.ReplaceTextureNoUV( "kira_01" , itemHideTex );
			mEvolutionAnime.ReplaceTextureNoUV( "item_01" , itemHideTex );
		}
		if (evoTarget.EvolutionItemNo2 != 0)
		{
			ItemDetail item2 = SingletonBehaviour<Master>.Instance.FindEntity<ItemEntity>().Find(evoTarget.EvolutionItemNo2);
			SingletonBehaviour<ResourceManager>.Instance.LoadAsync(item2.ImageName, typeof(Sprite), resourceTag, LoadEndDelegateItemSprite, "item_02");
			SingletonBehaviour<ResourceManager>.Instance.LoadAsync(ItemFrame.GetFramePath(item2.ItemNo, item2.RareNo), typeof(Sprite), resourceTag, LoadEndDelegateItemSprite, "item_02frame");
		} else {
			mEvolutionAnime.ReplaceTextureNoUV( "kira_02" , itemHideTex );
			mEvolutionAnime.ReplaceTextureNoUV( "item_02" , itemHideTex );
		}
		if (evoTarget.EvolutionItemNo3 != 0)
		{
			ItemDetail item3 = SingletonBehaviour<Master>.Instance.FindEntity<ItemEntity>().Find(evoTarget.EvolutionItemNo3);
			SingletonBehaviour<ResourceManager>.Instance.LoadAsync(item3.ImageName, typeof(Sprite), resourceTag, LoadEndDelegateItemSprite, "item_03");
			SingletonBehaviour<ResourceManager>.Instance.LoadAsync(ItemFrame.GetFramePath(item3.ItemNo, item3.RareNo), typeof(Sprite), resourceTag, LoadEndDelegateItemSprite, "item_03frame");
		} else {
			mEvolutionAnime.ReplaceTextureNoUV( "kira_03" , itemHideTex );
			mEvolutionAnime.ReplaceTextureNoUV( "item_03" , itemHideTex );
		}
		if (evoTarget.EvolutionItemNo4 != 0)
		{
			ItemDetail item4 = SingletonBehaviour<Master>.Instance.FindEntity<ItemEntity>().Find(evoTarget.EvolutionItemNo4);
			SingletonBehaviour<ResourceManager>.Instance.LoadAsync(item4.ImageName, typeof(Sprite), resourceTag, LoadEndDelegateItemSprite, "item_04");
			SingletonBehaviour<ResourceManager>.Instance.LoadAsync(ItemFrame.GetFramePath(item4.ItemNo, item4.RareNo), typeof(Sprite), resourceTag, LoadEndDelegateItemSprite, "item_04frame");
		} else {
			mEvolutionAnime.ReplaceTextureNoUV( "kira_04" , itemHideTex );
			mEvolutionAnime.ReplaceTextureNoUV( "item_04" , itemHideTex );
		}
		if (evoTarget.EvolutionItemNo5 != 0)
		{
			ItemDetail item5 = SingletonBehaviour<Master>.Instance.FindEntity<ItemEntity>().Find(evoTarget.EvolutionItemNo5);
			SingletonBehaviour<ResourceManager>.Instance.LoadAsync(item5.ImageName, typeof(Sprite), resourceTag, LoadEndDelegateItemSprite, "item_05");
			SingletonBehaviour<ResourceManager>.Instance.LoadAsync(ItemFrame.GetFramePath(item5.ItemNo, item5.RareNo), typeof(Sprite), resourceTag, LoadEndDelegateItemSprite, "item_05frame");
		} else {
			mEvolutionAnime.ReplaceTextureNoUV( "kira_05" , itemHideTex );
			mEvolutionAnime.ReplaceTextureNoUV( "item_05" , itemHideTex );
		}

		CardDetail cardData = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find( mSelectedCharaItemNo );
		// Source and result large images load into "chara_before" and "chara_after" through
		// LoadEndDelegateCharaSprite.
		SingletonBehaviour<ResourceManager>.Instance.LoadAsync( cardData.ImageBaseName + "_large", typeof(Sprite), resourceTag, LoadEndDelegateCharaSprite, "chara_before" );

		int itemID = SingletonBehaviour<Master>.Instance.FindEntity<EmissionItemEntity>().Find(mSelectedEvolutionCharaItemEmissionNo).ItemNo;
		CardDetail cardDataAfter = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find( itemID );
		SingletonBehaviour<ResourceManager>.Instance.LoadAsync( cardDataAfter.ImageBaseName + "_large", typeof(Sprite), resourceTag, LoadEndDelegateCharaSprite, "chara_after" );

		// Fades to 30% of the saved volume over 300; a saved 80 gives 24.
		SoundManager.SetMasterVolume( 0, (int)(mBGMVolume * 0.3f), 300 ); // 音量下げてフェードイン
	}

	/// <summary>
	/// Shows the result page. The camera goes back to normal, the detail view (still filled from
	/// DestDetail) is shown again, a result effect is added under ResultAnim, and the volume
	/// returns with a fade.
	/// </summary>
	private void InitResultView()
	{
		CameraUtil.GameCameraInit();
		
		ShowMarquee( true );
		SetMarqueeText( MarqeePageDefine.Evolution_Result );

		ShowEvolutionDetailView( true );
		
		mEvolutionPageState = EvolutionPageState.Result;
		ShowFooter( EvolutionPageState.Result );

		SpriteStudio newyearAnime = SpriteStudio.Create( "ui_evolution_eff.dss", 2, true, resourceTag );
		newyearAnime.gameObject.transform.SetParent( this.m_bgBase1.transform.FindChild( "EvoDetailView/ResultAnim" ), false );

		SoundManager.SetMasterVolume( 0, (int)mBGMVolume, 300 ); // 音量戻してフェードイン
	}

	/// <summary>
	/// Data is the name of the animation part to retexture. A Sprite gives its whole texture;
	/// failed or empty loads are ignored.
	/// </summary>
	private void LoadEndDelegateItemSprite( LoadParameter _parameter )
	{
		if ( _parameter.IsFailed ) {
			return;
		}
		if ( _parameter.ResultObject == null ) {
			return;
		}

		if ( _parameter.ResultObject is Texture2D ) {
			Texture2D icon = _parameter.ResultObject as Texture2D;
			mEvolutionAnime.ReplaceTextureNoUV(_parameter.Data.ToString(), icon );
		} else if ( _parameter.ResultObject is Sprite ) {
			Sprite icon = _parameter.ResultObject as Sprite;
			mEvolutionAnime.ReplaceTextureNoUV(_parameter.Data.ToString(), icon.texture );
		}
	}

	/// <summary>
	/// Same as the item loader, but passes 512 x 512 to ReplaceTextureNoUV for the character
	/// images.
	/// </summary>
	private void LoadEndDelegateCharaSprite( LoadParameter _parameter )
	{
		if ( _parameter.IsFailed ) {
			return;
		}
		if ( _parameter.ResultObject == null ) {
			return;
		}
		
		if ( _parameter.ResultObject is Texture2D ) {
			Texture2D icon = _parameter.ResultObject as Texture2D;
			mEvolutionAnime.ReplaceTextureNoUV(_parameter.Data.ToString(), icon, null, 512, 512 );
		} else if ( _parameter.ResultObject is Sprite ) {
			Sprite icon = _parameter.ResultObject as Sprite;
			mEvolutionAnime.ReplaceTextureNoUV(_parameter.Data.ToString(), icon.texture, null, 512, 512 );
		}
	}

	/// <summary>
	/// The cost is multiplied by the first campaign's value and truncated by the int cast. 10000 at
	/// 0.7 gives 7000, and 999 at 0.5 gives 499.
	/// </summary>
	private int CalcEvolutionZeni( int defaultZeni ) {
		if ( mIsCampaignRunning ) {
			return (int)(defaultZeni * mCampaigns[0].CampaignValue);
		} else {
			return defaultZeni;
		}
	}

	/// <summary>
	/// 進化で得られるキャラクターのスタイル情報を取得する
	/// </summary>
	/// <param name="style2before">進化前のスタイル2。0は進化前にスタイル2なし</param>
	private static void GetEvolutionCharaStyles( int emisisonNoBefore, int style2before, ref int style1, ref int style2 ) {
		// Both outputs start at 0, so every early return reports no style. Style 1 needs exactly
		// one weight row for StyleSelectNo1 of the emission number passed in (callers pass the
		// destination's).
		style1 = style2 = 0;
		EmissionItemDetail mEvoTargetEmission = SingletonBehaviour<Master>.Instance.FindEntity<EmissionItemEntity>().Find( emisisonNoBefore );
		if (mEvoTargetEmission == null) {
			return;
		}
		
		List<StyleWeightDetail> styleWeightTargetDetail = SingletonBehaviour<Master>.Instance.FindEntity<StyleWeightEntity>().FindCollection( "styleSelectNo == " + mEvoTargetEmission.StyleSelectNo1 );
		if (styleWeightTargetDetail.Count != 1) { // 1個に定まるやつしかあるはずがないので1以外は無効
			return;
		}
		
		CharaStyleDetail charaStyle = SingletonBehaviour<Master>.Instance.FindEntity<CharaStyleEntity>().Find( styleWeightTargetDetail[0].CharaStyleNo );
		if (charaStyle == null) {
			return;
		}
		
		style1 = charaStyle.CharaStyleNo;
		// With no previous style 2, the first weight row of StyleSelectNo2 gives the new style, or
		// 0 when that number is 0.
		if ( style2before == 0 ) { // もともとスタイル2を持っていなかったら新しいのを持たせる
			if ( mEvoTargetEmission.StyleSelectNo2 != 0 ) {
				List<StyleWeightDetail> styleWeightTargetDetail2 = SingletonBehaviour<Master>.Instance.FindEntity<StyleWeightEntity>().FindCollection( "styleSelectNo == " + mEvoTargetEmission.StyleSelectNo2 );
				if (styleWeightTargetDetail2.Count == 0) {
					return;
				}
				
				CharaStyleDetail charaStyle2 = SingletonBehaviour<Master>.Instance.FindEntity<CharaStyleEntity>().Find( styleWeightTargetDetail2[0].CharaStyleNo );
				if (charaStyle2 == null) {
					return;
				}
				
				style2 = charaStyle2.CharaStyleNo;
			} else {
				style2 = 0;
			}
		} else {
			// An existing style 2 moves to its rank-up target when one is defined; otherwise it
			// stays the same.
			EvolutionRankupDetail evoRank = SingletonBehaviour<Master>.Instance.FindEntity<EvolutionRankupEntity>().Find( style2before );
			if ( evoRank != null ) {
				style2 = evoRank.NextCharaStyleNo;
			} else {
				style2 = style2before;
			}
		}
	}

	// メンバ-定義
	private bool isButtonActive = true;

	// ビューの状態
	private enum EvolutionPageState
	{
		SrcSelect,
		DestSelect,
		DestDetail,
		EvolutionAnim,
		Result,
		Non,
	};
	
	// メンバ-定義
	private string mAskEvolutionOperationText = string.Empty;
	
	/// <summary>
	/// Item number to evolution routes. A route's index matches the selector cursor, the CharaAfter
	/// panel suffix and mSelectedEvolutionCharaIndex.
	/// </summary>
	private Dictionary< int, List< EvolutionDetail > >	mEvoDetailInCache = new Dictionary< int, List< EvolutionDetail > >();
	/// <summary>
	/// CharaAfter copies for routes 1 and up; DeleteCopyedView destroys them on each rebuild.
	/// </summary>
	private List< GameObject > mAddingCharaAfterObject = new List<GameObject>();
	/// <summary>
	/// Running cost-down campaigns filled in Start; index 0 sets the discount.
	/// </summary>
	private List< CampaignDetail > mCampaigns = new List<CampaignDetail>();
    // 開いている選択肢を隠す
    private GameObject subWindow;
	private UnityEngine.Transform cachedTransform;
	
	private CharaParam charaParam;
	private BattleBaseParam battleBaseParam;
	/// <summary>
	/// Serial of the source card, set by a list or style panel tap and sent with the request.
	/// </summary>
	private long mSelectedCharaSerial;
	/// <summary>
	/// Cursor of the route selector; InitEvolutionAnimation also reads it to find the route's
	/// materials.
	/// </summary>
	private int mSelectedEvolutionCharaIndex; // 進化させるなら今開いてるやつ
	/// <summary>
	/// The chosen route's NextEmissionItemNo, set in SetEvolutionCharaSwipeView.
	/// </summary>
	private int mSelectedEvolutionCharaItemEmissionNo; // 進化させるなら今開いてるやつ
	/// <summary>
	/// Source item number saved in DestDetail so the animation can still use it after the card is
	/// removed.
	/// </summary>
	private int mSelectedCharaItemNo;
	/// <summary>
	/// Set in Start from CampaignUtil; switches on the discounted cost and the campaign text
	/// colour.
	/// </summary>
	private bool mIsCampaignRunning = false;
	/// <summary>
	/// The running evolution animation; Update destroys it when it finishes or is tapped.
	/// </summary>
	private SpriteStudio mEvolutionAnime;
	/// <summary>
	/// Shared clear texture for empty material slots in the animation.
	/// </summary>
	private Texture2D itemHideTex;
	
}
