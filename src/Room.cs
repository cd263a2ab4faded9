/*
 * Shows the player's characters as a paged, filterable and sortable list, lets the player pick up
 * to a capped number of them, and submits the picks to the server. Start calls init, which wires
 * every button and toggle, restores the saved sort index and style filter from LocalCache, and
 * then calls OnGetList. OnGetList requests one page through GameRequest.Card.GetTemporary.
 * getTempDelegate refills CardCache and redraws through OnSelectMember, OnSort, addAllData and
 * resetNum. The picked serials live in materialList, and resetNum turns them into numbered badges
 * and frame touch locks. Sort index 12 switches to a StyleSort view, where styleSortHash maps view
 * positions back to serials and Update polls that view for filter changes and touches.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using System;
using PRIROVEL.Engine;
using PRIROVEL.CharaDetail;
/// <summary>
/// Scene controller for the list. Most of its state lives in instance fields that the listener
/// lambdas registered in init share, while the selection template, the style position map and the
/// previous selection count are static.
/// </summary>
public class Room : PFScene
{
	/// <summary>
	/// Badge labels indexed by selection order. resetNum increments its counter before indexing, so
	/// the first pick gets entry 1. Entry 10 is the last one, which matches SELECT_MAX.
	/// </summary>
	private string[] selectNum = {"0", "①", "②", "③", "④", "⑤", "⑥", "⑦", "⑧", "⑨", "⑩"};

	/// <summary>
	/// pagerNow is the 1-based page sent to the server. pagerMax is the total page count from the
	/// last response, and when it is 0 setPagerNum shows "0/0".
	/// </summary>
	private int pagerNow = 1;
	private int pagerMax = 1;
	/// <summary>
	/// True while the CommonSort dialog is open. Update clears it once CommonSort.CheckEnable
	/// reports false.
	/// </summary>
	private bool stateSortDialog = false;

	/// <summary>
	/// Sort keys indexed by the sort index stored in pageNum. OnSort passes keyList[pageNum] to
	/// CardCache.Sort only while the index is in range (0 to 14). Index 12 is "style".
	/// </summary>
	private List<string> keyList = new List<string>();

	// パラメータ
	// private

	private GameObject ImageScrollView;
	private GameObject FooterMask2;
	private GameObject FooterMask0;
	private GameObject FooterMask2Top;
	private GameObject Footer0;
	private GameObject Footer1;
	private GameObject Footer2;
	private GameObject TextFooter1;
	private GameObject ShowButton1;
	private GameObject ShowButton2;
	private GameObject CloseButton1;
	private GameObject CloseButton2;
	private GameObject ButtonInfo;
	private GameObject ButtonSort;
	private GameObject ButtonRelease;
	private GameObject ButtonOk;
	private GameObject ButtonStart;
	private GameObject ButtonBefore;
	private GameObject ButtonAfter;
	private GameObject ButtonEnd;
	private GameObject TextFooter;
	private GameObject TextInfoTitle;
	private GameObject TextSortTitle;
	private GameObject Toggle0;
	private GameObject Toggle1;
	private GameObject Toggle2;
	private GameObject Toggle3;
	private GameObject PanelBase;
	private GameObject ScrollStop1;
	private GameObject ScrollStop2;
	/// <summary>
	/// Selection badge template, created in init and destroyed in OnClose. resetNum clones it under
	/// each picked frame as a child named "SelectPrefab".
	/// </summary>
	private static GameObject SelectPrefab;
	private ScrollRect ScrollObject;

	/// <summary>
	/// Hard cap on picks per submission. selectMax is the live cap that showCharaCount derives from
	/// the free capacity.
	/// </summary>
	private int SELECT_MAX = 10;
	private int selectMax;

	/// <summary>
	/// Serials of picked cards in pick order. A serial's position in this list becomes its badge
	/// number.
	/// </summary>
	private List<long> materialList = new List<long>();

	/// <summary>
	/// Holds the sort index chosen in the sort dialog, not a pager page. It is persisted under
	/// RoomBaseSortKey, and the value 12 selects style sort.
	/// </summary>
	private int pageNum = 0;
	/// <summary>
	/// Cycles 0 to 6 through OnSubSort. It picks the "mergeInfo" label and is passed to
	/// CharaFrame.SetStatus for every frame.
	/// </summary>
	private int subNum = 0;
	/// <summary>
	/// charaTotal is the player's character capacity. charaNow is CardCache.CountMain after the
	/// latest list fetch. showCharaCount compares the two.
	/// </summary>
	private int charaTotal = 0;
	private int charaNow = 0;
	/// <summary>
	/// Set when a SetTemporary request is sent and cleared in setTempDelegate, so OnReceive cannot
	/// send a second submission while one is pending.
	/// </summary>
	private bool isReceiving = false;
	/// <summary>
	/// Lower bound used by controllScroll, so at least one icon row stays inside the view.
	/// </summary>
	private float iconHeight = 90.0f;
	/// <summary>
	/// Last footer state. footerEnable ignores a close request when the footer is already closed.
	/// </summary>
	private bool footerState = true;
	/// <summary>
	/// Style filter kind plus one, persisted under RoomStyleSortKey and defaulting to 1.
	/// getTempDelegate subtracts one to get the kind back, so buffType 3 becomes kind 2.
	/// </summary>
	private int buffType;

	private Color colorSelect = new Color(0.81f,0.99f,1.00f,1.00f);
	private static string sceneName = "Room";

	/// <summary>
	/// Maps a position in the StyleSort list to its card serial. One serial can occupy two
	/// positions, which is why getStyleSortNum takes an occurrence count.
	/// </summary>
	private static Dictionary<int, long> styleSortHash = new Dictionary<int, long>();

	private string stringNothing = null;	// 「該当データが見つかりません。」
	private string stringMax = null;
	private string stringTitle = null;

	private GameObject ScrollText;
	private GameObject ScrollRect;
	private GameObject Scrollbar;

	private GameObject m_styleSort = null;
	private GameObject m_styleFilterImage = null;
	private bool m_isStyeSort = false;
	private StyleSort.STYLESORT_KIND m_stylSortKind;

	/// <summary>
	/// Selection count left by the previous resetNum. When it equals selectMax and the count has
	/// just dropped, resetNum re-enables every frame. Being static, it carries over to the next
	/// time the scene opens.
	/// </summary>
	private static int oldMaterialCount = 0;

	//-------------------------------------------------
	// Use this for initialization
	public override void Start()
	{
		// Without a scene name the scene skips CardCache setup and init entirely.
		if(String.IsNullOrEmpty(SceneName))
		{
			return;
		}
		
		// Puts CardCache into room use before init fills it. OnClose ends this with
		// CardCache.roomEnd.
		CardCache.roomUse();
		
		init();
	}

	public override void Update()
	{
		// Polls rather than using a callback, so the flag drops once the dialog closes by any
		// route.
		if (stateSortDialog)
		{
			if (!CommonSort.CheckEnable())
			{
				stateSortDialog = false;
			}
		}

		// Runs every frame so that style filter changes and touches in the StyleSort view are
		// picked up.
		updateStyleSort();

	}

	/// <summary>
	/// Static teardown. It ends the room cache, destroys the badge template, unloads this scene's
	/// resources and "CharaFrame", closes any open sort dialog, notifies Menu and finally unloads
	/// the scene. ToHome also calls it when a request forces a move.
	/// </summary>
	public static void OnClose()
	{
		CardCache.roomEnd();
		Destroy(SelectPrefab);

		if (SingletonBehaviour<ResourceManager>.Instance != null) {
			SingletonBehaviour<ResourceManager>.Instance.Unload(sceneName);
			SingletonBehaviour<ResourceManager>.Instance.Unload("CharaFrame");
		}

		if (CommonSort.CheckEnable())
		{
			CommonSort.OnClose();
		}
		Menu.PopupCallback();
		PFSceneManager.Instance.UnloadScene(sceneName);
	}

	/// <summary>
	/// Sound 275 is the default click. The footer show and close buttons pass 277.
	/// </summary>
	private static void playSe(int seNum = 275){
		SoundManager.Play(seNum, -1, 100, false, false);
	}
	
	//-------------------------------------------------
	// 初期化
	//-------------------------------------------------
	private void init()
	{
		// The order of these keys defines the meaning of each sort index, so inserting a key
		// shifts every saved index and moves style sort away from 12.
		keyList.Clear();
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

		// GameObject.Find only returns active objects, so every one of these must be active when
		// init runs or the listener wiring below fails.
		ImageScrollView 	= GameObject.Find("ImageScrollView");
		FooterMask2 		= GameObject.Find("FooterMask2");
		FooterMask0 		= GameObject.Find("FooterMask0");
		FooterMask2Top 		= GameObject.Find("FooterMask2Top");
		Footer0				= GameObject.Find("Footer0");
		Footer1				= GameObject.Find("Footer1");
		Footer2				= GameObject.Find("Footer2");
		TextFooter1			= GameObject.Find("TextFooter1");
		ShowButton1			= GameObject.Find("Footer1/ButtonShow");
		ShowButton2			= GameObject.Find("Footer2/ButtonShow");
		CloseButton1		= GameObject.Find("Footer1/ButtonClose");
		CloseButton2		= GameObject.Find("Footer2/ButtonClose");
		ButtonInfo 			= GameObject.Find("ButtonInfo");
		ButtonSort 			= GameObject.Find("ButtonSort");
		ButtonRelease 		= GameObject.Find("ButtonRelease");
		ButtonOk 			= GameObject.Find("ButtonOk");
		ButtonStart 		= GameObject.Find("ButtonStart");
		ButtonBefore 		= GameObject.Find("ButtonBefore");
		ButtonAfter 		= GameObject.Find("ButtonAfter");
		ButtonEnd 			= GameObject.Find("ButtonEnd");
		TextFooter 			= GameObject.Find("TextFooter");
		TextInfoTitle 		= GameObject.Find("TextInfoTitle");
		TextSortTitle 		= GameObject.Find("TextSortTitle");
		Toggle0 			= GameObject.Find("Toggle0");
		Toggle1 			= GameObject.Find("Toggle1");
		Toggle2 			= GameObject.Find("Toggle2");
		Toggle3 			= GameObject.Find("Toggle3");
		PanelBase 			= GameObject.Find("ScrollRect/PanelBase");
		ScrollText 			= GameObject.Find("ImageScrollView/Text");

		ScrollStop1			= GameObject.Find("ImageScrollStop1");
		ScrollStop2			= GameObject.Find("ImageScrollStop2");

		ScrollObject		= GameObject.Find("ScrollRect").GetComponent<ScrollRect>();

		SelectPrefab 		= Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("SelectPrefab", typeof(GameObject), sceneName)) as GameObject;

		//-------------------------------------------------
		// ソートトグル
		//-------------------------------------------------
		Toggle0.GetComponent<Toggle>().onValueChanged.AddListener((next) => {
			// Any of the four filter toggles closes the footer and refetches the current page with
			// the new filter set. The page number is not reset.
			playSe();
			footerEnable(false, 2);
			OnGetList();
		});
		Toggle1.GetComponent<Toggle>().onValueChanged.AddListener((next) => {
			playSe();
			footerEnable(false, 2);
			OnGetList();
		});
		Toggle2.GetComponent<Toggle>().onValueChanged.AddListener((next) => {
			playSe();
			footerEnable(false, 2);
			OnGetList();
		});
		Toggle3.GetComponent<Toggle>().onValueChanged.AddListener((next) => {
			playSe();
			footerEnable(false, 2);
			OnGetList();
		});

		//-------------------------------------------------
		// 説明ボタン
		//-------------------------------------------------
		ButtonInfo.GetComponent<Button>().onClick.AddListener(()=>{
			// The info button advances subNum and re-sorts locally without a server call.
			playSe();
			footerEnable(false, 2);
			OnSubSort();
		});

		//-------------------------------------------------
		// 並び替えボタン
		//-------------------------------------------------
		ButtonSort.GetComponent<Button>().onClick.AddListener(()=>{
			playSe();
			footerEnable(false, 2);
			showSortDialog();
		});

		//-------------------------------------------------
		// 解除ボタン
		//-------------------------------------------------
		ButtonRelease.GetComponent<Button>().onClick.AddListener(()=>{
			// Release clears every pick. The footer is closed with page 1 so that Footer2 sits
			// under FooterMask2.
			playSe();
			footerEnable(false, 1);
			releaseMember();
		});

		//-------------------------------------------------
		// 確定ボタン
		//-------------------------------------------------
		ButtonOk.GetComponent<Button>().onClick.AddListener(()=>{
			// Confirm sends the picks. OnReceive does nothing while a request is pending or
			// nothing is picked.
			playSe();
			footerEnable(false, 1);
			OnReceive();
		});

		//-------------------------------------------------
		// 表示ボタン
		//-------------------------------------------------
		ShowButton1.GetComponent<Button>().onClick.AddListener(()=>{
			// The show and close buttons only animate the footer. The page argument only matters
			// when closing.
			playSe(277);
			footerEnable(true, 1);
		});
		ShowButton2.GetComponent<Button>().onClick.AddListener(()=>{
			playSe(277);
			footerEnable(true, 2);
		});

		//-------------------------------------------------
		// 閉じるボタン
		//-------------------------------------------------
		CloseButton1.GetComponent<Button>().onClick.AddListener(()=>{
			playSe(277);
			footerEnable(false, 1);
		});
		CloseButton2.GetComponent<Button>().onClick.AddListener(()=>{
			playSe(277);
			footerEnable(false, 2);
		});

		//-------------------------------------------------
		// 最初へ
		//-------------------------------------------------
		ButtonStart.GetComponent<Button>().onClick.AddListener(()=>{
			// Each pager button first moves pagerNow and updates the buttons' interactable state,
			// and only then calls OnGetList, which requests pagerNow.
			playSe();
			footerEnable(false, 0);
			pagerStart();
			OnGetList();
		});

		//-------------------------------------------------
		// 前へ
		//-------------------------------------------------
		ButtonBefore.GetComponent<Button>().onClick.AddListener(()=>{
			playSe();
			footerEnable(false, 0);
			pagerBefore();
			OnGetList();
		});

		//-------------------------------------------------
		// 次へ
		//-------------------------------------------------
		ButtonAfter.GetComponent<Button>().onClick.AddListener(()=>{
			playSe();
			footerEnable(false, 0);
			pagerAfter();
			OnGetList();
		});

		//-------------------------------------------------
		// 最後へ
		//-------------------------------------------------
		ButtonEnd.GetComponent<Button>().onClick.AddListener(()=>{
			playSe();
			footerEnable(false, 0);
			pagerEnd();
			OnGetList();
		});


		// Release and confirm stay disabled until updateCharaCount sees at least one pick.
		ButtonRelease.GetComponent<Button>().interactable = false;
		ButtonOk.GetComponent<Button>().interactable = false;


		// Every scroll change is passed to controllScroll, which clamps the content position.
		ScrollObject.onValueChanged.AddListener((Vector2 vector2) => {
			controllScroll(vector2);
		});


		charaTotal = PlayerParameterCache.GetCharaMax();

		// Preloads frame sprites asynchronously under this scene's tag, so OnClose's
		// Unload(sceneName) frees them too.
		SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync("frame", typeof(Sprite), sceneName, null);

		//--------------
		// スタイルソート設定
		//--------------
		GameObject imageGafObj =  GameObject.Find("ImageBgMask/BgBase2/BgBase1/ImageBgBase").gameObject;
		// Scroll parts that changeStyleSort hides and shows when switching between the normal list
		// and the StyleSort view.
		ScrollRect = GameObject.Find("ImageScrollView/ScrollRect").gameObject;
		Scrollbar = GameObject.Find("ImageScrollView/Scrollbar").gameObject;
		// The StyleSort view is parented into the scroll view. Both setScrollPos and
		// moveStyleSortWindow later resize it from that view's size.
		m_styleSort = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("StyleSort", typeof(GameObject), sceneName)) as GameObject;
		m_styleSort.GetComponent<StyleSort>().SetTagName(sceneName);
		m_styleSort.transform.SetParent(ImageScrollView.transform);
		m_styleSort.GetComponent<StyleSort>().SetRect(0, 114, 0, 0);

		// The filter is parented under ImageBgBase with Unity's default "(Clone)" name, which is
		// the path moveStyleSortWindow uses to find it.
		m_styleFilterImage = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("StyleFilterImage", typeof(GameObject), sceneName)) as GameObject;
		m_styleFilterImage.transform.SetParent(imageGafObj.transform);

		// m_isStyeSort is still false here, so changeStyleSort hides the style objects and shows
		// the normal list.
		moveStyleSortWindow(0.0f);
		changeStyleSort(m_isStyeSort, m_stylSortKind);
		
		//-------------------------------------------------
		// フッター初期化
		//-------------------------------------------------
		Footer0.transform.localPosition = Vector3.zero;
		// Resets all three footers to their mask origin before the first animation.
		Footer1.transform.localPosition = Vector3.zero;
		Footer2.transform.localPosition = Vector3.zero;

		//-------------------------------------------------
		// テキスト初期化
		//-------------------------------------------------
		TextInfoTitle.GetComponent<Text>().text = LocalizedString.Get("mergeInfo" + subNum);
		
		// These labels are optional. Each one is filled only when the object exists.
		GameObject titleObj = GameObject.Find("RoomTitle");
		if(titleObj != null){
			titleObj.GetComponent<Text>().text = LocalizedString.Get("roomTitle");
		}
		GameObject roomMarqueeObj = GameObject.Find("RoomMarquee");
		if(roomMarqueeObj != null){
			roomMarqueeObj.GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.Room_Room));
		}
		GameObject titleFooterObj1 = GameObject.Find("TextFooterTitle1");
		if(titleFooterObj1 != null){
			titleFooterObj1.GetComponent<Text>().text = LocalizedString.Get("roomJoinCount");
		}
		GameObject titleFooterObj2 = GameObject.Find("TextFooterTitle2");
		if(titleFooterObj2 != null){
			titleFooterObj2.GetComponent<Text>().text = LocalizedString.Get("roomMemberCount");		// 「編成」
		}
		
		// The counter header strings are cached once here because showCharaCount uses them on
		// every refresh.
		stringMax = LocalizedString.Get("roomMemberMax");		// 「編成に加えられるキャラはここまでです」
		stringTitle = LocalizedString.Get("roomMemberCount");	// 「編成」
		stringNothing = LocalizedString.Get("roomNothing");		// 「該当データが見つかりません。」
		ScrollText.GetComponent<Text>().text = stringNothing;
		ScrollText.SetActive(false);

		// Closes the footer instantly. footerState starts true, so this first close gets past
		// footerEnable's guard.
		footerOff();

		//--------------
		// ソート順をローカルから復元
		//--------------
		int orderNum = 0;
		// The cached sort index is read back through its string form and defaults to 0 when
		// nothing was saved.
		object orderObj = SingletonBehaviour<LocalCache>.Instance.Get(CommonSort.RoomBaseSortKey);
		if (orderObj != null)
		{
			orderNum = int.Parse(orderObj + "");
		}
		pageNum = orderNum;

		int bufNum = 1;
		// The style filter type defaults to 1, which is kind 0 after getTempDelegate subtracts
		// one.
		orderObj = SingletonBehaviour<LocalCache>.Instance.Get(CommonSort.RoomStyleSortKey);
		if (orderObj != null)
		{
			bufNum = int.Parse(orderObj + "");
		}
		buffType = bufNum;

		string sortString = CommonSort.getSortString(orderNum);

		// Style sort has its own scrolling, so the list scrollbar and scroll stops are hidden up
		// front.
		if (sortString.Equals("Style")) {
			Scrollbar.SetActive(false);
			ScrollStop1.SetActive(false);
			ScrollStop2.SetActive(false);
		}

		CommonSort.init();
		
		// First fetch. Its result drives the pager, the cache and the redraw.
		OnGetList();
	}

	//-------------------------------------------------
	// ページャ数字部分設定
	//-------------------------------------------------
	private void setPagerNum()
	{
		// Shows current over total, for example "2/5". When there are no pages it shows "0/0"
		// whatever pagerNow holds.
		int num = 0;
		if (pagerMax > 0)
		{
			num = pagerNow;
		}
		string pagerString = string.Format("{0}/{1}", num, pagerMax);
		TextFooter.GetComponent<Text>().text = pagerString;
	}

	//-------------------------------------------------
	// ページャ初期化
	//-------------------------------------------------
	private void pagerReset(int now, int end)
	{
		// Sets both values and derives every pager button. For now=3 and end=3, start and before
		// are enabled while after and end are disabled. A single page or none disables after and
		// end.
		pagerNow = now;
		pagerMax = end;

		bool bar = false;
		bool end2 = true;

		if(now > 1){
			bar = true;
		}
		ButtonStart.GetComponent<Button>().interactable = bar;
		ButtonBefore.GetComponent<Button>().interactable = bar;
		if(pagerMax <= 1){
			end2 = false;
		}else
		if(now == end){
			end2 = false;
		}
		ButtonAfter.GetComponent<Button>().interactable = end2;
		ButtonEnd.GetComponent<Button>().interactable = end2;

		setPagerNum();
	}

	/// <summary>
	/// Disables start and before. After and end are only changed when there is at most one page,
	/// otherwise they keep their current state.
	/// </summary>
	private void pagerInit(int now, int end)
	{
		pagerNow = now;
		pagerMax = end;

		ButtonStart.GetComponent<Button>().interactable = false;
		ButtonBefore.GetComponent<Button>().interactable = false;
		if(pagerMax <= 1){
			ButtonAfter.GetComponent<Button>().interactable = false;
			ButtonEnd.GetComponent<Button>().interactable = false;
		}
		
		setPagerNum();
	}

	private void pagerStart()
	{
		// Jumps to page 1 and enables forward navigation only when more than one page exists.
		pagerNow = 1;
		ButtonStart.GetComponent<Button>().interactable = false;
		ButtonBefore.GetComponent<Button>().interactable = false;
		if(pagerMax > 1){
			ButtonAfter.GetComponent<Button>().interactable = true;
			ButtonEnd.GetComponent<Button>().interactable = true;
		}

		setPagerNum();
	}

	private void pagerBefore()
	{
		// Does nothing at page 1 apart from refreshing the label. Going back always enables after
		// and end.
		if(pagerNow > 1){
			pagerNow--;
			ButtonAfter.GetComponent<Button>().interactable = true;
			ButtonEnd.GetComponent<Button>().interactable = true;

			if(pagerNow <= 1){
				ButtonStart.GetComponent<Button>().interactable = false;
				ButtonBefore.GetComponent<Button>().interactable = false;
			}
		}

		setPagerNum();
	}

	private void pagerAfter()
	{
		// Does nothing on the last page. Reaching pagerMax disables after and end.
		if(pagerNow < pagerMax){
			pagerNow++;
			ButtonStart.GetComponent<Button>().interactable = true;
			ButtonBefore.GetComponent<Button>().interactable = true;
			if(pagerNow == pagerMax){
				ButtonAfter.GetComponent<Button>().interactable = false;
				ButtonEnd.GetComponent<Button>().interactable = false;
			}
		}

		setPagerNum();
	}

	private void pagerEnd()
	{
		// Sets the page to pagerMax without checks, so with zero pages it becomes 0.
		pagerNow = pagerMax;
		ButtonStart.GetComponent<Button>().interactable = true;
		ButtonBefore.GetComponent<Button>().interactable = true;
		ButtonAfter.GetComponent<Button>().interactable = false;
		ButtonEnd.GetComponent<Button>().interactable = false;

		setPagerNum();
	}

	//--------------
	// フッター表示切（アイコン表示）
	//--------------
	private void footerOff(){
		// page -1 matches no case in footerEnable, so Footer2 keeps its current parent. A zero
		// duration makes the close instant.
		footerEnable(false, -1, 0.0f);
	}

	//--------------
	// フッター表示切
	//--------------
	private void footerEnable(bool footerOpen, int page, float duray = 0.2f){
		// Durations are applied before the guard, so even an ignored close changes the duration of
		// the next animation.
		float dura = duray;
		FooterMask2.GetComponent<WindowAnimation>().Duration = dura;
		FooterMask2Top.GetComponent<WindowAnimation>().Duration = dura;
		
		// Closing an already closed footer would replay the end animation, so it is skipped.
		if(!footerOpen && !footerState){
			return;
		}

		// FooterMask0 is moved to a fixed position on every open or close.
		FooterMask0.transform.localPosition = new Vector3(-288.0f,-294.0f,0.0f);

		footerState = footerOpen;
		if(footerOpen){
			footerMaskShow();
			CloseButton1.SetActive(true);
			CloseButton2.SetActive(true);
			// Opening calls footerMaskShow straight away and then animates both masks in.
			FooterMask2.GetComponent<WindowAnimation>().PosStartAnimation(null, 1);
			FooterMask2Top.GetComponent<WindowAnimation>().PosStartAnimation(null, 1);
		}else{
			// Before closing, Footer2 is moved under the mask matching the caller. Cases 0 and 1
			// use FooterMask2, case 2 uses FooterMask2Top, and any other value leaves it where it
			// is.
			switch(page){
			case 0: Footer2.transform.SetParent(FooterMask2.transform);			break;
			case 1: Footer2.transform.SetParent(FooterMask2.transform);			break;
			case 2: Footer2.transform.SetParent(FooterMask2Top.transform);		break;
			}
			CloseButton1.SetActive(false);
			CloseButton2.SetActive(false);
			// footerMaskHide runs as the completion callback of FooterMask2's close, so the scroll
			// layout updates after the animation.
			FooterMask2.GetComponent<WindowAnimation>().PosEndAnimation(footerMaskHide, 1);
			FooterMask2Top.GetComponent<WindowAnimation>().PosEndAnimation(null, 1);
		}
	}

	//--------------
	// フッタマスクの表示
	//--------------
	private void footerMaskShow(){
		setScrollPos(true);
	}

	//--------------
	// フッタマスクの非表示
	//--------------
	private void footerMaskHide(){
		setScrollPos(false);
	}

	//--------------
	// スクロールの位置
	//--------------
	public void setScrollPos(bool showFooter){
		// In style mode the filter is kept visible and the StyleSort view is realigned after the
		// resize.
		if(m_isStyeSort){
			m_styleFilterImage.SetActive(true);
		}

		// The layout is the same fixed size whichever value showFooter has: 495 by 414 (344 + 70)
		// for both the outer view and the inner ScrollRect.
		float imageScrollViewHeigh	= 344.0f + 70.0f;			// Scrollの高さ

		ImageScrollView.GetComponent<RectTransform>().sizeDelta= new Vector2(495.0f, imageScrollViewHeigh);
		ImageScrollView.transform.localPosition = new Vector3(-5.0f, 92f, 0.0f);
		
		ScrollRect.GetComponent<RectTransform>().sizeDelta = new Vector2(495.0f, 414.0f);
		ScrollRect.transform.localPosition = new Vector3(0.0f, 0.0f, 0.0f);

		if(m_isStyeSort){
			moveStyleSortWindow(0.0f);
		}
	}

	//-------------------------------------------------
	// スタイルソート変更
	//-------------------------------------------------
	private void changeStyleSort(bool stylesort ,StyleSort.STYLESORT_KIND kind){
		// Enabling swaps the list for the StyleSort view and rebuilds it in merge mode with the
		// given kind and the four toggle states. It then fills styleSortHash, redraws the badges
		// and places the filter at y 266. Disabling only swaps the visibility back.
		m_isStyeSort = stylesort;
		if(m_isStyeSort){
			m_styleSort.SetActive(true);
			m_styleFilterImage.SetActive(true);

			ScrollRect.SetActive(false);
			Scrollbar.SetActive(false);
			ScrollText.SetActive(false);
			GameObject buf = m_styleSort;

			StyleSort soundSort = buf.GetComponent<StyleSort>();
			bool hs = Toggle0.GetComponentInParent<Toggle>().isOn;
			bool hs2 = Toggle1.GetComponentInParent<Toggle>().isOn;
			bool hs3 = Toggle2.GetComponentInParent<Toggle>().isOn;
			bool hs4 = Toggle3.GetComponentInParent<Toggle>().isOn;
			soundSort.Reset(StyleSort.STYLESORT_MODE.MODE_MERGE, kind, hs, hs2, hs3, hs4 );
			updateSortStatus();
			resetNum();

			moveStyleSortWindow(266.0f);
			setScrollPos(true);
		} else
		{
			m_styleSort.SetActive(false);
			m_styleFilterImage.SetActive(false);

			ScrollRect.SetActive(true);
			Scrollbar.SetActive(true);
			ScrollText.SetActive(true);
		}
	}

	/// <summary>
	/// Rebuilds styleSortHash from the StyleSort list. Each position count maps to its serial, and
	/// the matching "CharaListData.count" frame gets its status from CardCache.GetNum. The list is
	/// written back afterwards.
	/// </summary>
	private void updateSortStatus(){
		if(m_styleSort == null){
			return;
		}
		
		if(!m_isStyeSort){
			return;
		}
		StyleSort buf = m_styleSort.GetComponent<StyleSort>();
		
		List<StyleSort.charaStatus> data = buf.GetCharaStatus();
		int count = 0;

		// Cleared first because Add throws on an existing key, and positions restart at 0 on every
		// rebuild.
		styleSortHash.Clear();

		foreach(StyleSort.charaStatus cur in data){
			long ser = cur.Serial;
			int sort_num = CardCache.GetNum(ser);
			string tag = "CharaListData."+ count;

			GameObject buf2 = GameObject.Find(tag);
			if(buf2 != null){
				buf2.GetComponent<CharaFrame>().SetStatus(sort_num, subNum);
			}
			styleSortHash.Add(count, ser);
			count++;
		}

		buf.SetCharaStatus(data);
	}

	/// <summary>
	/// A kind of 0 or more means the user picked a new filter. It is stored, reset so it is handled
	/// once, persisted as kind+1 and refetched. A positive touched serial toggles that card's pick.
	/// </summary>
	private void updateStyleSort(){
		if(m_isStyeSort){
			// ■フィルター
			if(m_styleFilterImage != null){
				int kind = m_styleFilterImage.GetComponent<StyleFilter>().GetKind();
				if(kind >=0 ){
					m_stylSortKind = (StyleSort.STYLESORT_KIND)kind;
					m_styleFilterImage.GetComponent<StyleFilter>().ResetKind();
					buffType = kind + 1;
					SingletonBehaviour<LocalCache>.Instance.Add(CommonSort.RoomStyleSortKey, buffType);
					OnGetList();
				}
			}

			// ■キャラ
			if(m_styleSort == null){
				return;
			}
			long touch = m_styleSort.GetComponent<StyleSort>().GetTouchSerial();
			
			if ( touch > 0 ){
				m_styleSort.GetComponent<StyleSort>().resetTouchSerial();
				selectCardBySerial(touch);
			}
		}
	}

	/// <summary>
	/// Number of entries currently shown in the StyleSort list.
	/// </summary>
	private int getStyleSortCount(){
		StyleSort buff = m_styleSort.GetComponent<StyleSort>();
		List<StyleSort.charaStatus> data = buff.GetCharaStatus();
		return data.Count;
	}

	//-------------------------------------------------
	// ソートダイアログ表示
	//-------------------------------------------------
	private void showSortDialog()
	{
		// Opens the shared sort dialog at the current sort index. SortCallback receives the
		// choice.
		CommonSort.Show(CommonSort.CS_POS, 0, -800, 0, -96, pageNum, SortCallback);
		stateSortDialog = true;
	}
	//-------------------------------------------------
	// ソートダイアログ非表示
	//-------------------------------------------------
	private void closeSortDialog()
	{
		// Only closes the dialog when it is actually open, which keeps stateSortDialog in step.
		if (CommonSort.CheckEnable())
		{
			stateSortDialog = false;
			CommonSort.OnClose();
		}
	}

	//-------------------------------------------------
	// ダイアログ（ソート）戻処理
	//-------------------------------------------------
	public void SortCallback(int num)
	{
		// Choosing the current index again does nothing. A new index is persisted before the list
		// is refetched.
		if( pageNum != num)
		{
			pageNum = num;

			SingletonBehaviour<LocalCache>.Instance.Add(CommonSort.RoomBaseSortKey, num);

			// ソートがスタイルソートでなかった時、スクロールバーを表示
			string sortString = CommonSort.getSortString(num);

			// Leaving style sort restores the list scrollbar and switches style mode off with
			// SORT_ATTAK as a placeholder kind.
			if (!sortString.Equals("Style")) {
				Scrollbar.SetActive(true);
				ScrollStop1.SetActive(true);
				ScrollStop2.SetActive(true);

				// スタイルソートOFF
				changeStyleSort(false, StyleSort.STYLESORT_KIND.SORT_ATTAK);

				OnGetList();
			}
			// ソートがスタイルソートの時
			else{
				// Entering style sort hides list scrolling and reloads the saved filter type,
				// defaulting to 1. OnSort turns style mode on when the sort index is 12.
				Scrollbar.SetActive(false);
				ScrollStop1.SetActive(false);
				ScrollStop2.SetActive(false);

				TextSortTitle.GetComponent<Text>().text = LocalizedString.Get("mergeSort" + pageNum);

				int orderNum = 1;
				object orderObj = SingletonBehaviour<LocalCache>.Instance.Get(CommonSort.RoomStyleSortKey);
				
				if (orderObj != null)
				{
					orderNum = int.Parse(orderObj.ToString());
				}

				buffType = orderNum;
				OnGetList();
			}
		}
	}

	//-------------------------------------------------
	// データ追加（ページ全部）
	//-------------------------------------------------
	private void addAllData()
	{
		// In style mode the StyleSort view does its own rebuild, so no list frames are created.
		if (m_isStyeSort)
		{
			changeStyleSort(m_isStyeSort, m_stylSortKind);
			return;
		}

		string key = "PanelBase";
		
		//--------------
		// もともとの削除
		//--------------
		GameObject buf = GameObject.Find(key);
		// Each old frame is deactivated before Destroy because Destroy takes effect at the end of
		// the frame. Inactive objects are invisible to GameObject.Find, so the new "imageData.N"
		// frames built below cannot be confused with the old ones.
		if (buf != null) {
			foreach (Transform ch in buf.transform) {
				ch.gameObject.SetActive(false);
				Destroy(ch.gameObject);
			}
		}
		
		long ser = 0;
		// One frame is added per cached card in cache order, so frame index N matches
		// CardCache.GetSerial(N).
		int max = CardCache.Count();
		
		//--------------
		// 新しくカードを追加
		//--------------
		for(int i = 0; i < max; i++)
		{
			ser = CardCache.GetSerial(i);
			addData(i, ser);
		}
		
		// Also recomputes selectMax before resetNum runs.
		showCharaCount(charaNow);
		if (!m_isStyeSort) {
			string ShowText = string.Empty;
			// The info text is emptied when cards exist and shows the "nothing found" message when
			// the page is empty.
			if (max == 0) {
				ShowText = stringNothing;
			}
			ScrollText.SetActive(true);
			ScrollText.GetComponent<Text>().text = ShowText;
		}
	}
	
	//-------------------------------------------------
	// データ追加（１件）
	//-------------------------------------------------
	private void addData(int num, long serial)
	{
		// Frames are named "imageData." plus the index because selectCard, resetNum and
		// releaseMember find them by that path.
		string parentName = "PanelBase";
		string objectName = "imageData.";
		
		GameObject newImageData = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ImageFrame", typeof(GameObject), sceneName)) as GameObject;
		
		if (newImageData != null) {
			// itemNo comes from the cache as a string and is parsed here. A missing or non-numeric
			// value throws.
			int ItemNo = int.Parse(CardCache.Get(serial, "itemNo"));
			newImageData.GetComponent<CharaFrame>().SetParamItemNo(num, ItemNo, objectName, 0, sceneName);
			
			// A tap selects by list index, and a long press opens the detail dialog by serial.
			// Both lambdas capture this call's num and serial.
			newImageData.GetComponent<Button>().onClick.RemoveAllListeners();
			// 追加
			newImageData.GetComponent<Button>().onClick.AddListener(() => { selectCard(num); });
			newImageData.GetComponent<CharaFrame>().onLongPress.AddListener(() => { openCharaDetail(serial); });
			newImageData.GetComponent<CharaFrame>().EnableLongPress(true);
		}
		
		GameObject parent = GameObject.Find(parentName);
		// Without PanelBase the frame is left unparented and unnamed, and the method stops.
		if (parent == null) {
			Debug.LogError("parent Object is NULL. : " + parentName);
			return;
		}
		
		// 作成したImageのParentをScrollViewにする
		newImageData.transform.SetParent(parent.transform);
		
		// 名前設定
		string newName = objectName + num.ToString();
		
		newImageData.name = newName;
		
		// 大きさを調整
		GameObject.Find(newName).GetComponent<RectTransform>().transform.localScale = new Vector3(1f, 1f, 1f);
		
		// Status uses the card's list index and the current subNum label.
		if (newImageData != null) {
			newImageData.GetComponent<CharaFrame>().SetStatus(num, subNum);
		}
	}

	private void openCharaDetail(long serial)
	{
		PRIROVEL.CharaDetail.CharaDetail.OpenDialog(serial, false, false, false, null, true);
	}
	
	//-------------------------------------------------
	// 選択処理
	//-------------------------------------------------
	private void selectCard(int num, long sortSerial = 0){
		// Toggles the pick of the card at list index num, or of sortSerial when one is given.
		// Removing a pick destroys its badge. Adding only happens while fewer than selectMax are
		// picked, so with selectMax 3 and three picks a fourth tap changes nothing. resetNum then
		// renumbers everything.
		playSe();
		string objectName = "imageData.";
		if (m_isStyeSort) {
			objectName = "CharaListData.";
		}

		int count = materialList.Count;
		string imagePath = objectName + num;
		
		GameObject imageData = GameObject.Find(imagePath);
		
		long serial = CardCache.GetSerial(num);

		if (sortSerial != 0)
		{
			serial = sortSerial;
		}
	
		if (materialList.Contains(serial)){
			// リストから削除
			materialList.Remove(serial);
			if (imageData != null) {
				foreach (Transform ch in imageData.transform) {
					if(ch.name.Contains("SelectPrefab")){
						ch.gameObject.SetActive(false);
						Destroy(ch.gameObject);
					}
				}
			}
		}else
		if (!materialList.Contains(serial) && count < selectMax) {
			// リストに追加
			materialList.Add(serial);
		}

		resetNum();
	}
	
	//-------------------------------------------------
	// 選択処理（スタイルソート用）
	//-------------------------------------------------
	private void selectCardBySerial(long sortSerial){
		// Style mode variant keyed by serial. The same card can appear at two StyleSort positions,
		// so both are found and, on removal, both badges are cleared.
		playSe();

		int findcount = 1;
		int num = CardCache.GetNum( sortSerial );

		int num2 = -1;

		string objectName = "imageData.";
		if (m_isStyeSort) {
			objectName = "CharaListData.";
			
			num = getStyleSortNum( sortSerial , 1 );
			num2 = getStyleSortNum( sortSerial , 2 );
			// findcount becomes 2 only when a second position was returned.
			if ( num2 != -1 ){
				findcount = 2;
			}
		}

		int count = materialList.Count;
		long serial = CardCache.GetSerial(num);
		
		if (sortSerial != 0)
		{
			serial = sortSerial;
		}
		
		// Removal walks each occurrence, switching to num2 on the second pass.
		if (materialList.Contains(serial)){
			// リストから削除
			materialList.Remove(serial);
			for ( int i = 0 ; i < findcount ; i++)
			{
				if ( i == 1 ){
					num = num2;
				}

				string imagePath = objectName + num;
				
				GameObject imageData = GameObject.Find(imagePath);
				foreach (Transform ch in imageData.transform) {
					if(ch.name.Contains("SelectPrefab")){
						ch.gameObject.SetActive(false);
						Destroy(ch.gameObject);
					}
				}
			}
		}else
		if (!materialList.Contains(serial) && count < selectMax) {
			// リストに追加
			materialList.Add(serial);
		}
		
		resetNum();
	}

	/// <summary>
	/// Returns the key of the findCount-th match in the dictionary's enumeration order, or the last
	/// match found when there are fewer matches. For a serial at keys 3 and 8, findCount 1 gives 3
	/// and 2 gives 8. An absent serial gives -1 and logs a warning.
	/// </summary>
	private int getStyleSortNum (long serial, int findCount = 1){
		int num = -1;
		int ctn = 0;
		if ( styleSortHash.ContainsValue(serial) ){
			foreach( KeyValuePair<int ,long> n in styleSortHash ){
				if ( n.Value == serial){
					num = n.Key;
					ctn++;
					if( ctn == findCount){
						break;
					}
				}
			}
		}
		if ( num == -1){
			Debug.LogWarning("Serial Error : "+serial);
		}
		return num;
	}

	//-------------------------------------------------
	// 番号の再設定
	//-------------------------------------------------
	private void resetNum()
	{
		// Nothing is drawn until init has created the badge template.
		if (SelectPrefab == null) {
			return;
		}

		string objectName = "imageData.";
		if (m_isStyeSort) {
			objectName = "CharaListData.";
		}

		// First this locks or unlocks frame touch based on how full the selection is, then it
		// redraws the numbered badges.
		int num = 0;
		int count = materialList.Count;

		if (m_isStyeSort)
		{
			// スタイルソートのフレームTouch不許可処理
			StyleSort buf = m_styleSort.GetComponent<StyleSort>();
			List<StyleSort.charaStatus> data = buf.GetCharaStatus();
			
			// When the selection is full, or no picks are allowed at all, every unpicked frame is
			// made untouchable. With selectMax 10 and 10 picks, only the 10 picked frames stay
			// tappable.
			if( (selectMax != 0 && count == selectMax ) || selectMax == 0){
				foreach(StyleSort.charaStatus curData in data){
					long ser = curData.Serial;
					string tag = objectName + num;
					
					GameObject uiData = GameObject.Find(tag);
					if(uiData != null){
						if ( !materialList.Contains(ser) ){
							uiData.GetComponent<CharaFrame>().SetFrameTouchEnable(false);
						}
					}
					
					num++;
				}
			} else
			if(selectMax != 0 && oldMaterialCount == selectMax){
				int maxCount = data.Count;
				for (int i = 0; i < maxCount; i++){
					string tag = objectName + num;
					GameObject buffObj = GameObject.Find(tag);
					if(buffObj != null){
						buffObj.GetComponent<CharaFrame>().SetFrameTouchEnable(true);
					}
					
					num++;
				}
			} 
		}else{
			// スタイルソート以外のフレームTouch不許可処理
			int max = CardCache.Count();
			if( (selectMax != 0 && count == selectMax ) || selectMax == 0){
				for (int i = 0; i < max; i++){
					string tag = objectName + i.ToString();
					long ser = CardCache.GetSerial(i);
					 
					GameObject buffObj = GameObject.Find(tag);

					if ( buffObj != null ){
						if ( !materialList.Contains(ser) ){
							buffObj.GetComponent<CharaFrame>().SetFrameTouchEnable(false);
						}
					}
				}
			} else
			if(selectMax != 0 && oldMaterialCount == selectMax){
				for (int i = 0; i < max; i++){
					string tag = objectName + i.ToString();
					GameObject buffObj = GameObject.Find(tag);
					if(buffObj != null){
						buffObj.GetComponent<CharaFrame>().SetFrameTouchEnable(true);
					}
				}
			}
		}

		// Recorded after the touch pass so that the next call can detect a drop from full.
		oldMaterialCount = count;

		num = 0;

		// 使用カード
		foreach (long curData in materialList){
			num++;
			int number = CardCache.GetNum( curData );
			if (m_isStyeSort) {
				number = getStyleSortNum( curData , 1 );
			}			
			string tag = objectName + number+"/SelectPrefab/TextNum";
			
			GameObject buffObj = GameObject.Find(tag);
			if (buffObj == null) {
				string tag2 = objectName + number;
				
				GameObject buffObj2 = GameObject.Find(tag2);
				if (buffObj2 != null) {
					GameObject goSel = (GameObject)GameObject.Instantiate(SelectPrefab);
					goSel.name = "SelectPrefab";
					goSel.transform.SetParent(buffObj2.transform);
					goSel.transform.localPosition = Vector3.zero;
					
					Image image = GameObject.Find(tag2 + "/SelectPrefab/ImageBack").GetComponent<Image>();
					image.color = colorSelect;
					
					GameObject.Find(tag2 + "/SelectPrefab/TextNum").GetComponent<Text>().text = selectNum[num];
				}
			} else{
				GameObject.Find(tag).GetComponent<Text>().text = selectNum[num];
			}
			
		}

		// num now equals the number of picks and drives the footer counter and the button states.
		updateCharaCount(num);

		// 使用カード(スタイルソート)
		num = 0;

		// Style mode labels each pick's second occurrence with the same number.
		if (m_isStyeSort)
		{
			// 使用カード2
			foreach (long curData2 in materialList){
				num++;
				int number = getStyleSortNum( curData2 , 2 );
				string tag = objectName + number+"/SelectPrefab/TextNum";
				
				GameObject buffObj = GameObject.Find(tag);
				if (buffObj == null) {
					string tag2 = objectName + number;
					
					GameObject buffObj2 = GameObject.Find(tag2);
					if (buffObj2 != null) {
						GameObject goSel = (GameObject)GameObject.Instantiate(SelectPrefab);
						goSel.name = "SelectPrefab";
						goSel.transform.SetParent(buffObj2.transform);
						goSel.transform.localPosition = Vector3.zero;
						
						Image image = GameObject.Find(tag2 + "/SelectPrefab/ImageBack").GetComponent<Image>();
						image.color = colorSelect;
						
						GameObject.Find(tag2 + "/SelectPrefab/TextNum").GetComponent<Text>().text = selectNum[num];
					}
				} else{
					GameObject.Find(tag).GetComponent<Text>().text = selectNum[num];
				}
				
			}
		}
	}
	
	//-------------------------------------------------
	// 数表示の変更（画面上部）
	//-------------------------------------------------
	private void showCharaCount(int nowCount)
	{
		// The header shows charaNow against charaTotal and turns red with the capacity message
		// once the count reaches the total. nowCount only feeds selectMax.
		string text2 = string.Format("{0}/{1}", charaNow, charaTotal);
		
		string text1 = stringTitle + " " + text2;	// 「編成」
		
		if (charaNow >= charaTotal) {
			text2 = "<color=red>" + text2 + "</color>";
			text1 = stringMax;						// 「編成に加えられるキャラはここまでです」
		}
		
		GameObject.Find("TextFooter2").GetComponent<Text>().text = text2;
		
		// 手持ちキャラ数
		GameObject foundObj = GameObject.Find("StatusBase/Text");
		if (foundObj != null) {
			foundObj.GetComponent<Text>().text = text1;
		}
		
		// The cap is the free capacity limited to SELECT_MAX. With charaTotal 100, a count of 95
		// gives 5, a count of 85 gives 10 and a count of 100 gives 0.
		selectMax = SELECT_MAX;
		int checkNum = charaTotal - nowCount;
		if (checkNum > 0 && checkNum < SELECT_MAX) {
			selectMax = checkNum;
		} else
		if (checkNum <= 0) {
			selectMax = 0;
		}
		
		// The footer counter restarts at zero. resetNum sets the real count afterwards.
		string text3 = string.Format("{0}/{1}", 0, selectMax);
		TextFooter1.GetComponent<Text>().text = text3;
	}
	
	//-------------------------------------------------
	// 数表示の変更（画面下部）
	//-------------------------------------------------
	private void updateCharaCount(int count)
	{
		// Release and confirm need at least one pick. The counter turns red at the cap, which
		// includes "0/0" when selectMax is 0.
		bool flg = false;
		if (count > 0) {
			flg = true;
		}
		
		ButtonRelease.GetComponent<Button>().interactable = flg;
		
		ButtonOk.GetComponent<Button>().interactable = flg;
		
		// 画面下部の「〇/⑩」の文字を作成
		string countText = string.Format("{0}/{1}", count, selectMax);
		
		if (count >= selectMax) {
			countText = "<color=red>" + countText + "</color>";
		}
		TextFooter1.GetComponent<Text>().text = countText;
	}
	
	public void OnSubSort()
	{
		// Wraps after 6, so the values go 0 to 6 and then back to 0.
		subNum++;
		if (subNum > 6)
		{
			subNum = 0;
		}
		TextInfoTitle.GetComponent<Text>().text = LocalizedString.Get("mergeInfo" + subNum);
		
		OnSort();
	}
	
	public void OnSort()
	{
		// Sort index 12 switches on style mode before the rebuild, so addAllData takes the
		// StyleSort path.
		if (pageNum == 12)
		{
			m_isStyeSort = true;
			
		}
		TextSortTitle.GetComponent<Text>().text = LocalizedString.Get("mergeSort" + pageNum);
		
		
		// Sorts the local cache, which only orders the cards already fetched for this page.
		if (pageNum <= keyList.Count - 1)
		{
			CardCache.Sort(keyList[pageNum], 1);
		}
		
		addAllData();
		
		resetNum();

		setScrollPos(true);
	}
	
	//-------------------------------------------------
	// コンポーネントの解除
	//-------------------------------------------------
	private void releaseMember()
	{
		// カード
		string buffName = "imageData.";
		if (m_isStyeSort) {
			buffName = "CharaListData.";
		}
		
		// Each picked frame has its colour reset to white and its badge destroyed before the list
		// is cleared. In style mode a position of -1 is skipped.
		foreach (long curData in materialList){

			// 管理番号の取得
			int num = CardCache.GetNum( curData );
			if ( m_isStyeSort ){
				num = getStyleSortNum( curData , 1 );
			}
			
			if ( num == -1 ){
				continue;
			}

			// 管理番号からGameObjectを走査
			GameObject imageData = GameObject.Find(buffName+num.ToString());
			if (imageData != null) {
				imageData.GetComponent<CharaFrame>().setChildColor(imageData, Color.white);
			}
			
			// 番号（１、２、３・・・）オブジェクトを削除する
			foreach (Transform ch in imageData.transform) {
				if(ch.name.Contains("SelectPrefab")){
					ch.gameObject.SetActive(false);
					Destroy(ch.gameObject);
				}
			}
		}


		// カード（スタイルソート）
		if (m_isStyeSort )
		{
			// Second occurrences in the StyleSort view are cleared the same way.
			foreach (long curData in materialList){
				
				// 管理番号の取得
				int num = CardCache.GetNum( curData );
				num = getStyleSortNum( curData , 2 );
				
				if ( num == -1 ){
					continue;
				}
				
				// 管理番号からGameObjectを走査
				GameObject imageData = GameObject.Find(buffName+num.ToString());
				imageData.GetComponent<CharaFrame>().setChildColor(imageData, Color.white);
				
				// 番号（１、２、３・・・）オブジェクトを削除する
				foreach (Transform ch in imageData.transform) {
					if(ch.name.Contains("SelectPrefab")){
						ch.gameObject.SetActive(false);
						Destroy(ch.gameObject);
					}
				}
			}
		}
		
		// リスト初期化
		materialList.Clear();
		
		// With an empty selection, resetNum re-enables the frames that were locked when the
		// selection was full.
		resetNum();
	}
	
	//-------------------------------------------------
	// キャラ選択時
	//-------------------------------------------------
	public void OnSelectMember()
	{
		// Redraws the page, resets the style window, redraws the badges and then repositions the
		// list.
		ImageScrollView.SetActive(true);
		
		OnSort();
		
		moveStyleSortWindow(0.0f);

		resetNum();

		// スクロール位置を変更する
		StartCoroutine (scrollCoroutine());
	}

	IEnumerator scrollCoroutine() {
		// The x offset is set at once, while the y position waits for a short delay before
		// scrollReset runs.
		PanelBase.transform.localPosition = new Vector3(4.0f, 0.0f, 0.0f);
		yield return new WaitForSeconds(0.01f);
		scrollReset();
	}

	/// <summary>
	/// Positions the content by row count, with 5 cards per row and 100 units per row. With 7 cards
	/// there are 2 rows, so y = 200 - 414 = -214. An empty cache gives (0-1)/5 = 0 under integer
	/// division, so 1 row. More than 15 cards uses a fixed -132.
	/// </summary>
	private void scrollReset(){
		float viewHeigh = ImageScrollView.GetComponent<RectTransform>().sizeDelta.y;
		float scrollPosX = 4.0f;
		float scrollPosY;

		// キャラ一覧の位置
		int i = CardCache.Count();
		if(i > 15){
			scrollPosY = -132.0f;
		}else{
			int yCnt = ((i - 1)/5)+1;
			if(yCnt < 0){
				yCnt = 0;
			}
			scrollPosY = (100 * yCnt)-viewHeigh;
		}

		PanelBase.GetComponent<RectTransform>().anchoredPosition = new Vector2(scrollPosX, scrollPosY);
	}

	private void controllScroll(Vector2 vector2)
	{
		// Clamps the content y between iconHeight - viewHeigh and imageheigh - viewHeigh. With a
		// view of 414 the floor is 90 - 414 = -324. Both checks use the position read before
		// either write, so the floor wins when the content is shorter than the view.
		float viewHeigh = ImageScrollView.GetComponent<RectTransform>().sizeDelta.y;
		float imageheigh = PanelBase.GetComponent<RectTransform>().sizeDelta.y;
		Vector2 pos = PanelBase.GetComponent<RectTransform>().anchoredPosition;
		if(pos.y > (imageheigh-viewHeigh)){
			PanelBase.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x, imageheigh-viewHeigh);
		}
		if (pos.y < (iconHeight - viewHeigh))
		{
			PanelBase.GetComponent<RectTransform>().anchoredPosition = new Vector2(pos.x, iconHeight - viewHeigh);
		}
	}

	//-------------------------------------------------
	// スタイルソートの位置
	//-------------------------------------------------
	private void moveStyleSortWindow(float y){
		// ■スタイルソートの位置調整
		Vector2 vec = ImageScrollView.GetComponent<RectTransform>().sizeDelta;
		// StyleSort is sized from the scroll view, so 495 by 414 becomes 475 by 294. It is then
		// offset 120 from the top, and the filter is moved to the given y.
		m_styleSort.GetComponent<StyleSort>().SetHeigh(vec.x-20.0f, vec.y-120.0f);
		
		m_styleSort.GetComponent<StyleSort>().SetRect(0, 120, 0, 0);
		
		// フィルター
		GameObject buf = GameObject.Find("ImageBgBase/StyleFilterImage(Clone)");
		if(buf != null){
			buf.GetComponent<StyleFilter>().SetPosition(new Vector2(0.0f,y));
		}
	}
	
	//-------------------------------------------------
	// 確定処理開始
	//-------------------------------------------------
	public void OnReceive(){
		// The local pageNum is the pager page, while this.pageNum is the sort index.
		int pageNum = pagerNow;
		List<int> flgList = new List<int>();
		int sort = this.pageNum;
		int subsort_num = (this.pageNum == 12) ? buffType : 0;
		
		// Each switched-off toggle adds its number (1 to 4), so the list sent names the excluded
		// groups.
		flgList.Clear();
		if (!Toggle0.GetComponentInParent<Toggle>().isOn) {
			flgList.Add(1);
		}
		if (!Toggle1.GetComponentInParent<Toggle>().isOn) {
			flgList.Add(2);
		}
		if (!Toggle2.GetComponentInParent<Toggle>().isOn) {
			flgList.Add(3);
		}
		if (!Toggle3.GetComponentInParent<Toggle>().isOn) {
			flgList.Add(4);
		}
		
		// Submits only when no request is pending and at least one card is picked. isReceiving is
		// set before sending.
		if (!isReceiving && materialList.Count > 0) {
			isReceiving = true;
			GameRequest.Card.SetTemporary(pageNum, flgList, sort ,subsort_num, materialList, setTempDelegate);
		}
	}

	private void ToHome()
	{
		// Callback that IsForceMoving can use to leave the scene.
		OnClose();
	}

	private void setTempDelegate(RequestParameter _parameter){

		// Cleared first so a later confirm can submit again whatever the outcome.
		isReceiving = false;

		if( GameRequest.AppRequestHandling.IsForceMoving(_parameter, ToHome) ){
			Debug.LogError("[STORE] setTempDelegate failed to Home. " + _parameter.Error );
			return;
		}
		
		if(_parameter != null && _parameter.IsFailed)
		{
			if(_parameter.EnableRetry)
			{
				// On a retryable failure the user is asked, and "yes" resends the current page,
				// sort and picks with the final argument set to true.
				string str = string.Format(LocalizedString.Get("errorMessageRetry"), _parameter.UserError);
				CommonAlert.Show(str, CommonAlert.CA_YESNO,()=>{
					int pageNum = pagerNow;
					List<int> flgList = new List<int>();
					int sort = this.pageNum;
					int subsort_num = (this.pageNum == 12) ? buffType : 0;

					GameRequest.Card.SetTemporary(pageNum, flgList, sort ,subsort_num, materialList, setTempDelegate, null, true);
				}, () => {
					return;
				});
			}
			else
			{
				string error = _parameter.UserError;
				CommonAlert.Show(error, CommonAlert.CA_YES);
			}
		}
		else
		{
			// On success the list is refetched and the result alert gets materialList before the
			// selection is cleared and the badges are redrawn.
			OnGetList();
			
			string msg = LocalizedString.Get("roomGet");
			CommonAlert.Show(msg, CommonAlert.CA_YES, null, null, materialList);
			
			materialList.Clear();
			resetNum();
		}
		
		
	}
	
	//-------------------------------------------------
	// 一覧取得
	//-------------------------------------------------
	public void OnGetList(bool _retry = false){

		// The local pageNum is the pager page, while this.pageNum is the sort index.
		int pageNum = pagerNow;
		List<int> flgList = new List<int>();
		int sort = this.pageNum;
		
		flgList.Clear();
		if (!Toggle0.GetComponentInParent<Toggle>().isOn) {
			flgList.Add(1);
		}
		if (!Toggle1.GetComponentInParent<Toggle>().isOn) {
			flgList.Add(2);
		}
		if (!Toggle2.GetComponentInParent<Toggle>().isOn) {
			flgList.Add(3);
		}
		if (!Toggle3.GetComponentInParent<Toggle>().isOn) {
			flgList.Add(4);
		}
		
		// A request is only made when at least one toggle is off.
		if (flgList.Count > 0) {
			int subsort_num = (this.pageNum == 12) ? buffType : 0;
			GameRequest.Card.GetTemporary(pageNum, flgList, sort, subsort_num, getTempDelegate, null, _retry);
		}else
		{
			// When every toggle is on no request is made. The pager gets zero pages (shown as
			// "0/0"), the cache is emptied and the empty list is redrawn.
			int maxPage = 0;
			int newPage = 1;
			
			if(maxPage > 0)
			{
				pagerNow = newPage;
			}
			
			pagerReset(pagerNow, maxPage);
			
			CardCache.roomUse();
			CardCache.Clear();

			charaNow = CardCache.CountMain();
			OnSelectMember();
		}
	}
	
	private void getTempDelegate(RequestParameter _parameter)
	{
		// A forced move hands control to ToHome and nothing else runs.
		if( GameRequest.AppRequestHandling.IsForceMoving(_parameter, ToHome) ){
			Debug.LogError("[STORE] getTempDelegate failed to Home. " + _parameter.Error );
			return;
		}

		if(_parameter != null && _parameter.IsFailed)
		{
			if(_parameter.EnableRetry)
			{
				string str = string.Format(LocalizedString.Get("errorMessageRetry"), _parameter.UserError);
				CommonAlert.Show(str, CommonAlert.CA_YESNO,()=>{
					OnGetList(true);
				}, () => {
					return;
				});
			}
			else
			{
				string error = _parameter.UserError;
				CommonAlert.Show(error, CommonAlert.CA_YES);
			}
			// Failures return here, after the alert, without touching the pager or the cache.
			return;
		}
		else
		{
			// Style変更
			if( pageNum == 12 ){
				changeStyleSort(m_isStyeSort, m_stylSortKind);
				int bufType = ( buffType > 0 )? buffType - 1 : 0;
				m_styleFilterImage.GetComponent<StyleFilter>().SetKind((StyleSort.STYLESORT_KIND)bufType);
				updateStyleSort();
				m_stylSortKind = (StyleSort.STYLESORT_KIND)bufType;
				m_styleFilterImage.GetComponent<StyleFilter>().ResetKind();
			}

			// データ取得成功
			Hashtable data = _parameter.Response;
			// The response must contain result.pager holding "room", "totalPage" and "page". If
			// either dictionary is missing, the pager and cache are left unchanged.
			if (data.ContainsKey("result") && data["result"] is IDictionary) {
				Hashtable result = new Hashtable((IDictionary)data["result"]);
				
				if (result.Contains ("pager") && result ["pager"] is IDictionary) {
					Hashtable result_pager = new Hashtable((IDictionary)result ["pager"]);
					
					IList dataList = result_pager ["room"] as IList;
					int maxPage = int.Parse (result_pager ["totalPage"].ToString());
					int newPage = int.Parse (result_pager ["page"].ToString());
					// The server's page is only adopted when at least one page exists.
					if(maxPage > 0)
					{
						pagerNow = newPage;
					}
					
					pagerReset(pagerNow, maxPage);
					
					// The cache is replaced with the fetched rows, charaNow is recounted and the
					// screen is redrawn.
					CardCache.roomUse();
					CardCache.Clear();
					if (dataList != null) {
						CardCache.Add(dataList);
					}
					
					charaNow = CardCache.CountMain();
					OnSelectMember();
				}
			}
		}
		// Refreshes the header and selectMax after a successful response.
		showCharaCount(charaNow);
	}
}
