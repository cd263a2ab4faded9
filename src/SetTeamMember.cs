/*
 * Drives a card-picking screen for team building in one of two modes. In normal mode the player
 * picks one card, or the remove button, for a single team slot. In all-set mode the player toggles
 * up to six cards into an ordered list. SetParam loads the current team and the fixed and
 * favourite serials, and Start wires the buttons, toggles and saved sort. After SetStart or Start
 * sets m_isStart, the next Update lays out the view, animates it in and builds the list through
 * onSort, createAllCard and setViewIcon. Button callbacks only raise flags on charaObject entries,
 * and Update polls them to fill m_selectSerial or m_allSetList for the caller to read.
 */
using PRIROVEL.Engine;
using PRIROVEL.Utility;
using PRIROVEL.CharaDetail;
using UnityEngine;
using UnityEngine.UI;
using System.Linq;
using GameObjectExtensions;
using System.Collections;
using System.Collections.Generic;
using System;
using Text = UnityEngine.UI.Text;

public class SetTeamMember : MonoBehaviour
{
	const float scrollFirstY = 250f;
	const float scrollMaxY = 250f;
	const float scrollMinY = -200.0f;
	const float scrollMinY2 = -105f;
	const int maxMemberNum = 6;

	/// <summary>
	/// Copy of the team passed to SetParam, keeping only Serial and SlotNo. It is used to mark
	/// cards as in the team and to block a second card of a character already in the team.
	/// </summary>
	private List<SetTeam.TeamMemberData> m_teamMemberList;
	/// <summary>
	/// Frames currently shown, in display order. In normal mode entry 0 is the remove button, whose
	/// serial is 0.
	/// </summary>
	private List<charaObject> m_charaObjectList;

	/// <summary>
	/// In all-set mode this holds six serials, nonzero ones first and zeros after. Position plus
	/// one is the order number drawn on a card.
	/// </summary>
	private List<long> m_allSetList = null;		// 全員の編成予定情報

	/// <summary>
	/// Serial already in the slot being edited; 0 means the slot is empty. That card cannot be
	/// touched, and the remove button is disabled when this is 0 or equals the favourite serial.
	/// </summary>
	private long m_setMemberSelectSerial;			// 外す事の出来ないメンバー
	private long m_favSerial;						// ファボカードシリアル

	private GameObject m_window;                    //ウィンドウ
	private GameObject m_setTeamMemberBase;         //メンバー選択枠
	private GameObject m_bgBase1;                   //背景
	private GameObject m_bgBase2;
	private GameObject m_panelBaseObj;
	private GameObject m_Toggle0;    
	private GameObject m_Toggle1;
	private GameObject m_Toggle2;
	private GameObject m_Toggle3;

	private GameObject m_sortMaskImage;				//ソート時のリストに対するマスク
	private GameObject m_allSetBase;				// 全部編成ボタン

	private ScrollRect m_scrollObject;				//スクロールビューRectオブジェクト

	/// <summary>
	/// Sort index chosen in the CommonSort dialog, saved to LocalCache under
	/// CommonSort.SetTeamSortKey so it survives reopening.
	/// </summary>
	private int m_pageNum = 0;						//番号ページ
	/// <summary>
	/// Sort name passed to CardCache.Sort. The name "Style" switches to the StyleSort view instead.
	/// </summary>
	private string m_sortName = string.Empty;       //sort名
	private GameObject m_imageBgMaskObj;

	private GameObject m_styleSort = null;
	private GameObject m_styleFilterImage = null;
	private bool m_isStyeSort = false;						// スタイルソート状態
	/// <summary>
	/// Kind last picked in the style filter, reapplied whenever the style view is rebuilt.
	/// </summary>
	private StyleSort.STYLESORT_KIND m_stylSortKind = StyleSort.STYLESORT_KIND.SORT_ATTAK;	// 現在のカードソートの種類

	/// <summary>
	/// One-shot request for Update to lay out, animate and sort. It is cleared once that work is
	/// done.
	/// </summary>
	private bool m_isStart;
	/// <summary>
	/// Set by the close button when no sort dialog is open, and read by the caller through IsBack.
	/// onClose clears it.
	/// </summary>
	private bool m_isBack = false;
	/// <summary>
	/// Set by OnClose. Update then runs onClose on its next frame.
	/// </summary>
	private bool m_isEnd = false;
	private bool m_isDecideAllSet = false;
	
	/// <summary>
	/// Makes the tutorial refresh in Update run only once.
	/// </summary>
	private bool m_isTutorialDemoEnd = false;
	private bool m_isAllSet = false;	// 全部編成ボタンを押して始まった手を知らせる
	/// <summary>
	/// Info page index cycled 0 to 6 by onSubSort. It selects the "mergeInfo" text and is passed to
	/// each frame's SetStatus.
	/// </summary>
	private int m_subNum = 0;
	/// <summary>
	/// Result for the caller: -1 means nothing chosen yet, 0 means the remove button, and a
	/// positive value is a card serial.
	/// </summary>
	private long m_selectSerial;

    /// <summary>
    /// セットスタート
    /// </summary>
    public void SetStart()
    {
        // The object must be active before its Update can run the start work requested below.
        gameObject.SetActive(true);

		// m_window is only resolved in Start, so on the first call the reposition is skipped.
		// Later calls put the window back at y 900 before Update plays its position animation.
		if (m_window != null) {
			Vector2 windowPos = m_window.GetComponent<RectTransform>().anchoredPosition;
			windowPos.y = 900f;
			m_window.GetComponent<RectTransform>().anchoredPosition = windowPos;
		}
		// Refreshes touchability of frames left from a previous opening; Update rebuilds them
		// after that.
		setViewIcon ();

        m_isStart = true;
    }

    public bool IsBack()
    {
        return m_isBack;
    }

    /// <summary>
    /// 戻る
    /// </summary>
    public void OnClose()
    {
        m_isEnd = true;
    }

    public long GetSelectSerial()
    {
        return m_selectSerial;
    }

    public void SetSelectSerial(long value)
    {
        m_selectSerial = value;
    }
	
	/// <summary>
	/// 全部編成状態をセットする
	/// </summary>
	public void SetAllSet(bool value)
	{
		m_isAllSet = value;
	}
	
	/// <summary>
	/// 全部編成状態を返す
	/// </summary>
	public bool IsAllSet()
	{
		return m_isAllSet;
	}
	
	/// <summary>
	/// 全部編成予定情報を返す
	/// </summary>
	/// <returns></returns>
	public List<long> GetAllSet()
	{
		return m_allSetList;
	}
	
	// 全部編成予定で決定ボタンが押されたかどうか
    public bool IsDecideAllSet
    {
        set { m_isDecideAllSet = value; }
        get { return m_isDecideAllSet; }
    }

    /// <summary>
    /// セットパラメーター
    /// </summary>
    /// <param name="teamlist">チーム情報.</param>
    /// <param name="setMemberSelectSerial">外す事の出来ないメンバー.</param>
    /// <param name="favSerial">ファボカードシリアル.</param>
    public void SetParam(List<SetTeam.TeamMemberData> teamlist, long setMemberSelectSerial , long favSerial)
    {
        // The list object is reused across calls and is only emptied, so it is refilled from
        // scratch each time.
        if (m_teamMemberList == null)
        {
            m_teamMemberList = new List<SetTeam.TeamMemberData>();
        }
        else
        {
            m_teamMemberList.Clear();
        }

		m_setMemberSelectSerial = setMemberSelectSerial;
		m_favSerial = favSerial;
		
		// 渡した引数から編成メンバー情報を取り出す
		List<long> serialList = new List<long>();
        foreach (SetTeam.TeamMemberData member in teamlist)
        {
            // Each member is copied into a new object, so later changes here do not touch the
            // caller's entries.
            SetTeam.TeamMemberData data = new SetTeam.TeamMemberData();
            data.Serial = member.Serial;
            data.SlotNo = member.SlotNo;
            m_teamMemberList.Add(data);
			serialList.Add( member.Serial );
        }
		
		// 全部編成ボタンが押されてるならチーム情報から全部編成情報を作成する
		if( m_isAllSet )
		{
			// 線上に配置
			serialList[0] = teamlist[5].Serial;
			// Positions 0 to 5 take team entries 5, 4, 3, 0, 1, 2. For example, team serials
			// a,b,c,d,e,f become f,e,d,a,b,c.
			serialList[1] = teamlist[4].Serial;
			serialList[2] = teamlist[3].Serial;
			serialList[3] = teamlist[0].Serial;
			serialList[4] = teamlist[1].Serial;
			serialList[5] = teamlist[2].Serial;
			
			// 空のデータを詰める処理
			if( m_allSetList == null )
			{
				m_allSetList = new List<long>();
			}
			// Compacts the list: zeros are dropped and the list is padded back to six. For
			// example, f,0,d,a,0,c becomes f,d,a,c,0,0.
			m_allSetList.Clear();
			foreach( long serial in serialList )
			{
				if( serial != 0 )
				{
					m_allSetList.Add( serial );
				}
			}
			int listcnt = m_allSetList.Count;
			if( listcnt < 6 )
			{
				for( int i=0; i<6-listcnt; i++ )
				{
					m_allSetList.Add( 0 );
				}
			}
			
			// Clears any earlier single pick so that only the all-set list counts.
			m_selectSerial = -1;
		}

        // SetParam can run before Start, so the coroutine finds the panel itself before resetting
        // the scroll.
        StartCoroutine(scrollCoroutine());
    }

    void Start()
    {
        // Starts with no pick and requests the start work in the first Update.
        m_selectSerial = -1;
        m_isStart = true;
        m_subNum = 0;

		// ウインドウ
        m_window = gameObject.transform.FindChild("Window").gameObject;
        m_bgBase1 = gameObject.transform.FindChild("Window/ImageBgMask/BgBase2/BgBase1").gameObject;
        m_bgBase2 = gameObject.transform.FindChild("Window/ImageBgMask/BgBase2").gameObject;

		// メンバー選択枠
        m_setTeamMemberBase = m_bgBase1.transform.FindChild("SetTeamMemberBase").gameObject;

		//キャラオブジェクトのリスト
		m_charaObjectList = new List<charaObject>();

		//ソート
        m_Toggle0 = m_bgBase1.transform.FindChild("PlateBase/Toggle0").gameObject;
        // Each toggle works as an exclusion filter in createAllCard. Any change re-sorts and
        // rebuilds the list.
        m_Toggle0.GetComponentInParent<Toggle>().onValueChanged.AddListener(delegate(bool next) 
		{
			SoundManager.Play(275);
			onSort();
		});
		
        m_Toggle1 = m_bgBase1.transform.FindChild("PlateBase/Toggle1").gameObject;
        m_Toggle1.GetComponentInParent<Toggle>().onValueChanged.AddListener(delegate(bool next) 
		{
			SoundManager.Play(275);
			onSort();
		});
        m_Toggle2 = m_bgBase1.transform.FindChild("PlateBase/Toggle2").gameObject;
        m_Toggle2.GetComponentInParent<Toggle>().onValueChanged.AddListener(delegate(bool next) 
		{
			SoundManager.Play(275);
			onSort();
		});
        m_Toggle3 = m_bgBase1.transform.FindChild("PlateBase/Toggle3").gameObject;
        m_Toggle3.GetComponentInParent<Toggle>().onValueChanged.AddListener(delegate(bool next) 
		{
			SoundManager.Play(275);
			onSort();
		});
		
		// ソートタイプ
		m_sortMaskImage = m_window.transform.FindChild("SortMaskImage").gameObject;
		// The mask covers the list only while the sort dialog is open; showSortDialog shows it and
		// SortCallback hides it.
		m_sortMaskImage.SetActive(false);
		
		// スクロールビュー
		GameObject rectObj = m_setTeamMemberBase.transform.FindChild("ImageScrollView/ScrollRect").gameObject;
		m_scrollObject = rectObj.GetComponent<ScrollRect>();
		m_scrollObject.onValueChanged.AddListener(delegate(Vector2 vector2) {
			controllScroll(vector2);
		});

		// スクロールビュー内のパネルベース
		GameObject panelBaseObj = rectObj.transform.FindChild ("PanelBase").gameObject;
		m_panelBaseObj = panelBaseObj;
		
		GameObject sortButton = m_bgBase1.transform.FindChild("PlateBase/SortButtonBase/Button").gameObject;
		// The sound plays here only when no sort dialog is already enabled; showSortDialog then
		// plays its own.
		sortButton.GetComponentInParent<Button>().onClick.AddListener(delegate () {
			if (!CommonSort.CheckEnable()) {
				SoundManager.Play(275);
			}
			showSortDialog();
		});
		GameObject sortText = sortButton.transform.FindChild ("Text").gameObject;
		Text text = sortText.GetComponent<Text>();
		text.text = LocalizedString.Get("sortInfo");
		
		GameObject subButton = m_bgBase1.transform.FindChild("PlateBase/InfoButtonBase/Button").gameObject;
		subButton.GetComponentInParent<Button>().onClick.AddListener( delegate() {
			SoundManager.Play(275);
			onSubSort();
		});
		GameObject subButtonText = subButton.transform.FindChild ("Text").gameObject;
		Text text2 = subButtonText.GetComponent<Text>();
		text2.text = LocalizedString.Get("mensInfo");
		
		GameObject closeButton = gameObject.transform.FindChild("ButtonClose").gameObject;
		// When the sort dialog is open the first press only closes it. Otherwise m_isBack is
		// raised for the caller, and the screen itself stays open.
		closeButton.GetComponent<Button>().onClick.AddListener(delegate(){
			if (!m_isBack)
			{
				SoundManager.Play(278);
			}
			if (CommonSort.CheckEnable()) {
				CommonSort.OnClose();
				m_sortMaskImage.SetActive(false);
			} else {
				m_isBack = true;
			}
		});
		// プレイヤーパラメータから前回取得したSORT設定を取得する
		m_pageNum = 0;
		// Int32.Parse throws if the cached value's string form is not an integer.
		object localCache = PRIROVEL.Engine.SingletonBehaviour<LocalCache>.Instance.Get( CommonSort.SetTeamSortKey );
		if( localCache != null ) {
			m_pageNum = System.Int32.Parse( localCache + string.Empty );
		}
		
        GameObject sortInfoText = m_bgBase1.transform.FindChild("PlateBase/SortImage/InfoText").gameObject;
		string str = LocalizedString.Get( "mergeSort" + m_pageNum );
		sortInfoText.GetComponent<Text>().text = str;
		
        m_sortName = CommonSort.getSortString(m_pageNum);
        CommonSort.init();
		
		// ソートに関わらず順序の変わらないオブジェクト
		m_imageBgMaskObj = m_window.transform.FindChild ("ImageBgMask").gameObject;
		GameObject imageScrollView = m_setTeamMemberBase.transform.FindChild ("ImageScrollView").gameObject;
		// The style sort view and its filter image are created once per Start and stay hidden
		// until SortCallback selects "Style".
		m_styleSort = Instantiate (ResourceManager.Instance.Load ("StyleSort", typeof(GameObject), "SetTeam")) as GameObject;
		m_styleSort.GetComponent<StyleSort> ().SetTagName( "SetTeam" );
		m_styleSort.transform.SetParent (imageScrollView.transform);
		m_styleFilterImage = Instantiate (ResourceManager.Instance.Load ("StyleFilterImage", typeof(GameObject), "SetTeam")) as GameObject;
		m_styleFilterImage.transform.SetParent (m_imageBgMaskObj.transform);
		m_isStyeSort = false;
		m_styleSort.SetActive (false);
		m_styleFilterImage.SetActive (false);

		string myTeam = "所持数 " + CardCache.Count ().ToString () + "/" + PlayerParameterCache.GetCharaMax ().ToString () + " ";
		GameObject myTeamText = m_window.transform.FindChild ("HeaderBase/StatusBase/Text").gameObject;
		myTeamText.GetComponent<Text> ().text = myTeam;

        GameObject headerTextObj = m_window.transform.FindChild("HeaderBase/HeaderBase/TextHeader").gameObject;
        headerTextObj.GetComponent<Text>().text = LocalizedString.Get("titleSetMember");

        GameObject marqueObj = m_window.transform.FindChild("HeaderBase/SetTeamMemberMarqueeBase/SetTeamMemberMarquee").gameObject;
        marqueObj.GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.SetTeam_SetMember));
		
		// m_panelBaseObj is set above, which scrollReset needs.
		scrollReset();

        GameObject infoText = m_bgBase1.transform.FindChild("PlateBase/InfoImage/InfoText").gameObject;
		infoText.GetComponent<Text>().text = LocalizedString.Get("mergeInfo" + m_subNum);
		
		// 全部編成の時に使うから最初は非表示
		m_allSetBase = m_setTeamMemberBase.transform.FindChild("AllSetBase").gameObject;
		m_allSetBase.SetActive(false);

        // Applies the saved sort and writes it back to LocalCache. For any name other than "Style"
        // this already builds the list through onSort.
        SortCallback(m_pageNum);

        // During this tutorial step every control except the card frames is disabled. setViewIcon
        // then restricts the frames too.
        if (Tutorial.Instance.IsTutorialStep(TutorialStep.SET_TEAM))
        {
            Tutorial.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.SET_TEAM, Tutorial.DEMO_NAVI_NAME_NO.SET_TEAM_02);

            Tutorial.Instance.DeleteFingerAnime();

            sortButton.GetComponent<Button>().interactable = false;
            subButton.GetComponent<Button>().interactable = false;
            subButton.GetComponent<Button>().interactable = false;
            closeButton.GetComponent<Button>().interactable = false;

            m_Toggle0.GetComponent<Toggle>().interactable = false;
            m_Toggle1.GetComponent<Toggle>().interactable = false;
            m_Toggle2.GetComponent<Toggle>().interactable = false;
            m_Toggle3.GetComponent<Toggle>().interactable = false;
        }
    }

	//スクロールバーの表示非表示
	void setScrollBar()
	{
		GameObject scroll = m_setTeamMemberBase.transform.FindChild("ImageScrollView/Scrollbar").gameObject;
		GameObject scrollStopBar = m_setTeamMemberBase.transform.FindChild("ImageScrollView/ImageScrollStop2").gameObject;
		// The all-set layout raises the scrollbar bottom from 35 to 100 and the stop bar from -260
		// to -185. It also shrinks the style view by a further 75, which leaves room for the
		// AllSetBase row of six icons.
		if (!m_isAllSet) {
			Vector2 pos = scroll.GetComponent<RectTransform>().offsetMin;
			pos.y = 35f;
			scroll.GetComponent<RectTransform>().offsetMin = pos;
			Vector2 scrollPos = scrollStopBar.GetComponent<RectTransform>().anchoredPosition;
			scrollPos.y = -260.0f;
			scrollStopBar.GetComponent<RectTransform>().anchoredPosition = scrollPos;
			GameObject scrollView = m_setTeamMemberBase.transform.FindChild("ImageScrollView").gameObject;
			m_styleSort.GetComponent<StyleSort> ().SetRect (0, 125, 0, -10);
			float scrollW = scrollView.GetComponent<RectTransform> ().sizeDelta.x;
			float scrollH = scrollView.GetComponent<RectTransform> ().sizeDelta.y - 40f;
			m_styleSort.GetComponent<StyleSort> ().SetHeigh (scrollW, scrollH);
			m_styleFilterImage.GetComponent<StyleFilter> ().SetPosition(new Vector2 (0, 100));
		} else {
			Vector2 pos = scroll.GetComponent<RectTransform>().offsetMin;
			pos.y = 100f;
			scroll.GetComponent<RectTransform>().offsetMin = pos;
			Vector2 scrollPos = scrollStopBar.GetComponent<RectTransform>().anchoredPosition;
			scrollPos.y = -185.0f;
			scrollStopBar.GetComponent<RectTransform>().anchoredPosition = scrollPos;
			GameObject scrollView = m_setTeamMemberBase.transform.FindChild("ImageScrollView").gameObject;
			m_styleSort.GetComponent<StyleSort> ().SetRect(0, 200, 0, -10);
			float scrollW = scrollView.GetComponent<RectTransform> ().sizeDelta.x;
			float scrollH = scrollView.GetComponent<RectTransform> ().sizeDelta.y - 40f - 75f;
			m_styleSort.GetComponent<StyleSort> ().SetHeigh (scrollW, scrollH);
			m_styleFilterImage.GetComponent<StyleFilter> ().SetPosition (new Vector2 (0, 175));
		}
	}

    void subCallBack()
    {
        // Chains the animations: the inner background animates after the outer one finishes, then
        // the menu is told that loading has ended.
        m_bgBase2.GetComponent<WindowAnimation>().PosStartAnimation(startCallBack, 0);
    }
    
    void startCallBack()
    {
		Menu.LoadEndCallback();
    }

    IEnumerator scrollCoroutine()
    {
		// Lets this coroutine run when SetParam comes before Start. It resolves only the objects
		// it needs for the panel.
		if (m_panelBaseObj == null) {
			if (m_setTeamMemberBase == null) {
				if (m_bgBase1 == null) {
					m_bgBase1 = gameObject.transform.FindChild ("Window/ImageBgMask/BgBase2/BgBase1").gameObject;
				}
					m_setTeamMemberBase = m_bgBase1.transform.FindChild ("SetTeamMemberBase").gameObject;
			}

			GameObject ScrollRect = m_setTeamMemberBase.transform.FindChild ("ImageScrollView/ScrollRect").gameObject;
			GameObject PanelBase = ScrollRect.transform.FindChild ("PanelBase").gameObject;
			m_panelBaseObj = PanelBase;
		}
		m_panelBaseObj.transform.localPosition = Vector3.zero;
		// Waits briefly so the list changes made this frame are in place before the panel is
		// repositioned.
		yield return new WaitForSeconds (0.01f);
		scrollReset ();
    }
	
	// スクロールビュー表示分からスクロールビューの最大値調整
	void scrollReset()
	{
		if (m_setTeamMemberBase == null) {
			m_setTeamMemberBase = m_bgBase1.transform.FindChild ("SetTeamMemberBase").gameObject;
		}
		GameObject ScrollRect = m_setTeamMemberBase.transform.FindChild ("ImageScrollView/ScrollRect").gameObject;
		float cellH = ScrollRect.GetComponent<RectTransform> ().sizeDelta.y;
		float cellX = 4f;
		float tmpY = 0f;
		int cardCnt = CardCache.Count();
		// With more than 19 cards the panel starts at a fixed y. Otherwise y = 100 × (count / 5 +
		// 1) − viewport height − 10. For example, 12 cards in a 595 high viewport give 3 rows and
		// y = 300 − 595 − 10 = −305.
		if( cardCnt > 19 ) {
			tmpY = -137f;
		} else {
			int loop = cardCnt / 5 + 1;
			// The clamp matters only if the card count were negative.
			if( loop < 0 ){
				loop = 0;
			}
			tmpY = (100 * loop) - cellH - 10f;;
		}
		m_panelBaseObj.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (cellX, tmpY);
	}

	// メンバー情報のサブソート
    public void onSubSort()
    {
        // Cycles 0,1,…,6 and then back to 0.
        m_subNum++;
        if (m_subNum > 6)
        {
            m_subNum = 0;
        }
		
        GameObject infoText = m_bgBase1.transform.FindChild("PlateBase/InfoImage/InfoText").gameObject;
		infoText.GetComponent<Text>().text = LocalizedString.Get ("mergeInfo" + m_subNum);

		// Only the active view is refreshed: the style view in style mode, otherwise the frames.
		if (m_isStyeSort) {
			updateSortStatus ();
		} else {
			setCharaFrameStatus ();
		}
    }

    /// <summary>
    ///showSortDialog
    /// </summary>
	void showSortDialog()
    {
		m_sortMaskImage.SetActive(true);
        SoundManager.Play(275);
		// SortCallback receives the chosen index, and it also closes the mask.
		CommonSort.Show(CommonSort.CS_POS, 0, -800, 0, -96, m_pageNum, SortCallback);
    }

    /// <summary>
    ///sortcallback
    /// </summary>
    /// <param name="num">Number.</param>
    public void SortCallback(int num)
    {
        m_pageNum = num;
		PRIROVEL.Engine.SingletonBehaviour<LocalCache>.Instance.Add( CommonSort.SetTeamSortKey, num );
		// 並び順文字列を取得する
		string sortString = CommonSort.getSortString( num );
        m_sortName = sortString;
		// A non-style sort hides the style view and rebuilds the frame list. "Style" only switches
		// views, because changeStyleSort rebuilds the style view itself.
		if( sortString != "Style" ) {
	        changeStyleSort(false, StyleSort.STYLESORT_KIND.SORT_ATTAK);
            
            // スタイル選択以外なら一覧を更新
		    onSort();
		} else {
	        changeStyleSort(true, StyleSort.STYLESORT_KIND.SORT_ATTAK);
		}
		
        GameObject sortInfoText = m_bgBase1.transform.FindChild("PlateBase/SortImage/InfoText").gameObject;
		sortInfoText.GetComponent<Text>().text = LocalizedString.Get( "mergeSort" + num );
        m_sortMaskImage.SetActive(false);
    }

    /// <summary>
    /// onSort
    /// </summary>
    private void onSort()
    {
        // The order of CardCache indexes after this sort becomes the display order in
        // createAllCard.
        CardCache.Sort(m_sortName, 1);
        createAllCard();
    }

    /// <summary>
    /// Creates all card.
    /// </summary>
    private void createAllCard()
    {
		//sortを選んだときはメンバーの所有状態をスタイルソートに反映する
		if (m_isStyeSort) {
			changeStyleSort(m_isStyeSort, m_stylSortKind);
			return;
		}
		
        //リストあったら消去
		GameObject panelBaseObj = m_panelBaseObj;
        if(panelBaseObj != null)
        {
            // Destroy only takes effect at the end of the frame, so children are hidden first to
            // keep them out of view now.
            foreach (Transform child in panelBaseObj.transform) {
                child.gameObject.SetActive(false);
                Destroy(child.gameObject);
            }
        }

        m_charaObjectList.Clear();
		
        //外すボタンの生成
		if (!m_isAllSet) {
			charaObject obj0 = new charaObject ();
			obj0.Create (0, 0, panelBaseObj);
			obj0.SetCharaFrame (0, 0, false);
			// The remove button is greyed out and ignores touches when the slot is empty or holds
			// the favourite card.
			if (m_favSerial == m_setMemberSelectSerial || m_setMemberSelectSerial == 0)
			{
				obj0.NoRemove(true);
			}
			else
			{
				obj0.NoRemove(false);
			}
			m_charaObjectList.Add (obj0);
		}
        
        //別のリストに代入してリストに反映するよ
        bool cuteflag =  m_Toggle0.GetComponentInParent<Toggle>().isOn;
        bool coolflag =  m_Toggle1.GetComponentInParent<Toggle>().isOn;
        bool passoflag = m_Toggle2.GetComponentInParent<Toggle>().isOn;
        bool smileflag = m_Toggle3.GetComponentInParent<Toggle>().isOn;
		
		int cardCount = CardCache.Count ();
        for (int ii = 0; ii < cardCount; ii++)
        {
            long serial = CardCache.GetSerial(ii);
            CardClass card = CardCache.Find(serial);
            int itemNo = card.ItemNo;
            CardEntity cardTable = PRIROVEL.Engine.SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>();
            CardDetail cardDetail = cardTable.Find(itemNo);

            int forceNo = cardDetail.ForceNo;
			// Force numbers 1, 2 and 3 follow their own toggles, and every other number from 4 up
			// follows Toggle3. Number 24 is hidden only when all four toggles are on.
			if (forceNo != 24) {
				if (forceNo == 1 && cuteflag) {
					continue;
				}
				if (forceNo == 2 && coolflag) {
					continue;
				}
				if (forceNo == 3 && passoflag) {
					continue;
				}
				if (forceNo >= 4 && smileflag) {
					continue;
				}
			} else {
				if (cuteflag && coolflag && passoflag && smileflag) {
					continue;
				}
			}

			charaObject obj = new charaObject ();
			// The frame is built with its CardCache index, and setViewIcon later re-indexes frames
			// by display position.
			obj.Create (ii, serial, panelBaseObj);

			string objectName = "TeamCharaListData." + ii;
            int targetNum = CardCache.GetNum(serial);
			addInformation (objectName, targetNum, obj.GetCharaFrame (), serial);
			
            m_charaObjectList.Add(obj);
        }
		
		// Sets the touchability and New marks for the new frames, and binds each frame to its
		// serial.
		setViewIcon ();
    }
	
	// メンバーリストの表示情報を更新
	void setCharaFrameStatus()
	{
		int cnt = 0;
		foreach (charaObject obj in m_charaObjectList)
		{
			// The remove button has no card status, so it is skipped and cnt counts cards only.
			if (obj.IsRemove)
			{
				continue;
			}
			
			long serial = obj.GetSerial();
			string objectName = "CharaListData." + cnt;
			addInformation (objectName, CardCache.GetNum(serial), obj.GetCharaFrame (), serial);
			cnt++;
		}
	}

	/// <summary>
	/// Adds the information. (繰り返し処理)
	/// </summary>
	/// <param name="objectName">Object name.</param>
	/// <param name="num">Number.</param>
	/// <param name="parent">Parent.</param>
	/// <param name="serial">Serial.</param>
	void addInformation(string objectName, int num, GameObject parent, long serial)
	{
		// num is the card's CardCache index. The status shown depends on the current info page
		// m_subNum.
		parent.GetComponent<CharaFrame>().SetStatus(num, m_subNum);
		parent.GetComponent<CharaFrame>().SetLock(num);

		if (m_isAllSet) {
			if (CardCache.GetIsTeam(num) != 1) {
				parent.GetComponent<CharaFrame>().SetNew(num);
			}

			// 一番前は1からの数字にする（1~6）
			int prevCount = 1;
			bool isAdded = false;
			foreach( long selectserial in m_allSetList )
			{
				if( selectserial < 0 )
				{
					continue;
				}

				if( selectserial > 0 )
				{
					if( serial == selectserial )	// 選択シリアル発見
					{
						Color allSetColor = new Color( 0xd0/255f, 0xfd/255f, 0xff/255f );
						parent.GetComponent<CharaFrame>().SetSelectNum(num, prevCount, allSetColor);
						isAdded = true;
					}
				}
				prevCount++;
			}

			// 全部編成に選択されていない
			if( !isAdded )
			{
				// 表示更新
				parent.GetComponent<CharaFrame>().DeleteSelectPrefab();
			}
		} else {
			bool isSet = false;
			foreach (SetTeam.TeamMemberData data in m_teamMemberList) {
				if (data.Serial == serial){
					isSet = true;
					break;
				}
			}

			// Team members show "編成中" and lose the New mark. Other cards can show New when their
			// team flag is not 1.
			if (isSet){
				parent.GetComponent<CharaFrame>().SetText(num, "編成中");
				parent.GetComponent<CharaFrame>().DeleteNew();
			} else {
				parent.GetComponent<CharaFrame>().DeleteText();
				if (CardCache.GetIsTeam(num) != 1) {
					parent.GetComponent<CharaFrame>().SetNew(num);
				}
			}
		}
	}

	/// <summary>
	/// setViewIconを行うメソッドです
	/// </summary>
	void setViewIcon()
	{
		int cnt = 0;
		foreach (charaObject obj in m_charaObjectList)
		{
			//表示リスト
			long serial = obj.GetSerial();
			// Cards are locked by isNoTouch's rules. During the team tutorial every card is locked
			// except, once the demo ends, those whose CharaNo is 10, which get the finger guide.
			bool noTouch = isNoTouch(serial);

			if (serial > 0)
			{
				if (Tutorial.Instance.IsTutorialStep(TutorialStep.SET_TEAM))
				{
					noTouch = true;
				}

				if (Tutorial.Instance.IsTutorialStep(TutorialStep.SET_TEAM))
				{
					if (Tutorial.Instance.IsEndDemo())
					{
						CardClass cardClass = CardCache.Find(serial);
						CardEntity cards = Master.Instance.FindEntity<CardEntity>();
						CardDetail cardDetail = cards.Find(cardClass.ItemNo);

						if (cardDetail.CharaNo == 10)
						{
							obj.SetTutorial();
							noTouch = false;
						}
					}
				}
			}
			// cnt is the display position. SetCharaFrame refreshes touch and lock every time, but
			// rebinds only when the serial changed.
			obj.SetCharaFrame (cnt, serial, noTouch);
			//newの表示更新
			if (serial > 0){
				bool isSet = false;
				foreach (SetTeam.TeamMemberData data in m_teamMemberList) {
					if (data.Serial == serial) {
						isSet = true;
						break;
					}
				}
				// Current team members never show the New mark here.
				if (isSet){
					obj.GetCharaFrame().GetComponent<CharaFrame>().DeleteNew();
				} else {
					int targetNum = CardCache.GetNum(serial);
					obj.GetCharaFrame().GetComponent<CharaFrame>().SetNew(targetNum);
				}
			}

			cnt++;
		}
	}

	/// <summary>
	/// メソッドisNoTouchです
	/// </summary>
	/// <returns><c>true</c>, if no touch was ised, <c>false</c> otherwise.</returns>
	/// <param name="serial">Serial.</param>
	bool isNoTouch(long serial)
	{
		// Serial 0 is the remove button; its own lock comes from NoRemove, not from here.
		if (serial == 0)
		{
			return false;
		}
		Master master = PRIROVEL.Engine.SingletonBehaviour<Master>.Instance;
		bool noTouch = false;
		
		if (m_isAllSet)
		{
            // All-set rules: a card already in the list stays touchable so it can be removed.
            // Otherwise it is locked when the list has six entries or holds a card with the same
            // CharaNo. For example, with six entries filled, any card not among them is locked.
            bool isFull = false;
			int count = 0;

            // 有効なキャラ数をカウントする
            foreach (long allset in m_allSetList)
            {
                // 0は空き
                if (allset != 0)
                {
                    count++;
                }
            }

            // 有効なキャラ数が6名以上ならまりっと
            if (count >= 6)
            {
                isFull = true;
            }
            // 既に編成済みのキャラクターを割り当てようしているか?
			foreach (long allset in m_allSetList)
			{
				// A match stops the scan, which undoes any lock set by the full check on earlier
				// entries.
				if (allset == serial)
				{
					noTouch = false;
					break;
				}

                // 選択中のキャラクターがもう限界
                if (isFull)
                {
                    noTouch = true;
                }
                // カードの配置
				else if (serial > 0 && allset > 0)
				{
                    noTouch = false;

					CardClass sourCard = CardCache.Find(serial);
					CardEntity sourCards = Master.Instance.FindEntity<CardEntity>();
					CardDetail sourCardDetail = sourCards.Find(sourCard.ItemNo);
					
					CardClass listCard = CardCache.Find(allset);
					CardEntity listCards = Master.Instance.FindEntity<CardEntity>();
					CardDetail listCardDetail = listCards.Find(listCard.ItemNo);

                    // 編成済みのキャラクターなら除外
					if (sourCardDetail.CharaNo == listCardDetail.CharaNo)
					{
						noTouch = true;
						break;
					}
				}
			}
			
			// アビリティ専用キャラはタッチさせない
			CardClass card = CardCache.Find(serial);
			CardEntity cardTable = PRIROVEL.Engine.SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>();
			CardDetail cardDetail = cardTable.Find(card.ItemNo);
			// A ListType above 1 locks the card even if it is already in the list.
			if (cardDetail.ListType > 1)
			{
				noTouch = true;
			}
			return noTouch;
		}
		
		// ファボと外す事の出来ないメンバーはリストをタッチできなくする手前処理
        if (m_setMemberSelectSerial == 0 && serial == m_favSerial)
        {
            return true;
        }

        long id = m_setMemberSelectSerial;

		//選んだカードはタッチさせない
		if (id == serial)
		{
			return true;
		}
		
		// アビリティ専用キャラはタッチさせない
		CardClass card2 = CardCache.Find(serial);
		CardEntity cards2 = master.FindEntity<CardEntity>();
		CardDetail cardDetail2 = cards2.Find(card2.ItemNo);
		if (cardDetail2.ListType > 1)
		{
			return true;	// 選択できない
		}

        // チーム内のキャラとシリアルの比較
		List<SetTeam.TeamMemberData> teamMemberList = m_teamMemberList;
		// The scan returns at the first team entry that decides the result. A card that is itself
		// in another slot returns touchable. A card sharing its CharaNo with another member is
		// touchable only when the slot being edited holds that same character, so it can be
		// swapped; otherwise it is locked.
		foreach (SetTeam.TeamMemberData data in teamMemberList)
		{
			//すでに入っているキャラはタッチさせない
			if (data.Serial != serial )
			{
				// チーム内に枠が空いてる&&チーム内に既にこのキャラクターが居ないか確認
				if (data.Serial > 0)
				{
					
					CardClass card3 = CardCache.Find(data.Serial);
					CardEntity cards3 = master.FindEntity<CardEntity>();
					CardDetail cardDetail3 = cards3.Find(card3.ItemNo);
					// A negative slot serial skips the character check.
					if (id >= 0 && cardDetail2.CharaNo == cardDetail3.CharaNo)
					{
						// 他のキャラを編成中ならすぐ編成できる
						if (id > 0)
						{
							CardClass card4 = CardCache.Find(id);
							CardEntity cards4 = master.FindEntity<CardEntity>();
							CardDetail cardDetail4 = cards4.Find(card4.ItemNo);
							if (cardDetail2.CharaNo == cardDetail4.CharaNo)
							{
								return false;
							}
							return true;
						}
						// 編成していないなら既に編成中のキャラは編成できない
						else
						{
							return true;
						}
					}
				}
			}
			// 選択されているデータとシリアルが一致したら編成中なのでこれもタッチさせない
			else
			{
                if (id == serial){
                    return true;	// 選択できない
				}
				return false;		// 選択可能
			}
		}

		return noTouch;
	}

	// ステータスソート変更
	void changeStyleSort(bool stylesort , StyleSort.STYLESORT_KIND kind)
	{
		// Style mode and list mode show opposite sets of objects, so exactly one of the two views
		// is visible.
		GameObject imageScrollView = m_setTeamMemberBase.transform.FindChild ("ImageScrollView/ScrollRect").gameObject;
		GameObject scrollbar = m_setTeamMemberBase.transform.FindChild ("ImageScrollView/Scrollbar").gameObject;
		GameObject imageScrollStop1 = m_setTeamMemberBase.transform.FindChild ("ImageScrollView/ImageScrollStop1").gameObject;
		GameObject imageScrollStop2 = m_setTeamMemberBase.transform.FindChild ("ImageScrollView/ImageScrollStop2").gameObject;

		m_isStyeSort = stylesort;
		if (m_isStyeSort) {
			// スタイルソート
			m_styleSort.SetActive (true);
			m_styleFilterImage.SetActive (true);
			imageScrollView.SetActive (false);
			scrollbar.SetActive(false);
			imageScrollStop1.SetActive (false);
			imageScrollStop2.SetActive (false);
			GameObject ss = m_styleSort;
			StyleSort sorter = ss.GetComponent<StyleSort> ();
			bool cuteflag = m_Toggle0.GetComponentInParent<Toggle> ().isOn;
			bool coolflag = m_Toggle1.GetComponentInParent<Toggle> ().isOn;
			bool passoflag = m_Toggle2.GetComponentInParent<Toggle> ().isOn;
			bool smileflag = m_Toggle3.GetComponentInParent<Toggle> ().isOn;
			// The sorter is rebuilt with the four toggle filters and the kind, and then gets fresh
			// touch and order data.
			sorter.Reset (StyleSort.STYLESORT_MODE.MODE_SET_TEAM, kind, cuteflag, coolflag, passoflag, smileflag);
			updateSortStatus ();
			m_styleFilterImage.GetComponent<StyleFilter> ().SetKind (kind);
		} else {
			// ふるいソート
			m_styleSort.SetActive (false);
			m_styleFilterImage.SetActive (false);
			imageScrollView.SetActive (true);
			scrollbar.SetActive(true);
			imageScrollStop1.SetActive (true);
			imageScrollStop2.SetActive (true);
		}
	}

	// スタイルソート状態更新
	void updateSortStatus()
	{
		// Does nothing unless the style view exists and is active.
		if (m_styleSort == null) {
			return;
		}
		if (!m_isStyeSort) {
			return;
		}
		// メンバーリストの表示物をセット
		StyleSort styleSorter = m_styleSort.GetComponent<StyleSort> ();
		List<StyleSort.charaStatus> list = styleSorter.GetCharaStatus ();

		// 全部編成の場合
		if( m_isAllSet )
		{
			foreach (StyleSort.charaStatus status in list) {
				long serial = status.Serial;
				
				// タッチ可能かどうか
				status.IsNoTouch = isNoTouch (serial);
				
				// 枠数表記変更処理
				status.SubNum = m_subNum;
				// In all-set mode the team mark is replaced by the order number, which uses the
				// same 1-based counting as addInformation. Num 0 hides the number.
				status.IsTeam = false;
				
				// チェックが付いている場合
				bool isAdded = false;
				int prevCount = 1;
				foreach( long allSet in m_allSetList )
				{
					if( allSet < 0 )
					{
						continue;
					}
					
					if( allSet > 0 )
					{
						if( status.Serial == allSet )
						{
							status.Num = prevCount;
							UnityEngine.Color color = new UnityEngine.Color( 0xd0/255f, 0xfd/255f, 0xff/255f );
							status.Color = color;
							isAdded = true;
							break;
						}
					}
					prevCount ++;
				}
				
				if( !isAdded ) {
					// 順番表示非表示_チェック違う場合はアクティブOFF
					status.Num = 0;
				}
			}
		}
		// 通常編成の場合
		else
		{
			foreach (StyleSort.charaStatus status in list) {
				long serial = status.Serial;
				
				// タッチ可能かどうか
				status.IsNoTouch = isNoTouch (serial);
				
				// 枠数表記変更処理
				status.SubNum = m_subNum;
				
				bool isSet = false;
				foreach (SetTeam.TeamMemberData data in m_teamMemberList) {
					if (data.Serial == serial){
						isSet = true;
						break;
					}
				}
				// 編成中のメンバーかどうか
				status.IsTeam = isSet;
			}
		}
		
		// The edited status list is written back so the sorter can redraw.
		styleSorter.SetCharaStatus (list);
	}

	// ステータスソートの更新処理
	void updateStyleSort()
	{
		// Polled every frame from Update. A filter kind of 0 or more is a new pick. It is saved
		// and the filter is reset so the pick is handled only once, and then the view is rebuilt
		// with it.
		if (m_isStyeSort) {
			if (m_styleFilterImage != null) {
				int kind = m_styleFilterImage.GetComponent<StyleFilter> ().GetKind ();
				if (kind >= 0) {
					m_stylSortKind = (StyleSort.STYLESORT_KIND)kind;
					// 現在のソートの種類を保存したので一旦クリアする
					m_styleFilterImage.GetComponent<StyleFilter> ().ResetKind ();
					changeStyleSort (m_isStyeSort, m_stylSortKind);
				}
			}

			if (m_styleSort == null) {
				return;
			}
			// Only positive serials come from the style view, so the remove button cannot be
			// picked there. The touch is consumed before it is handled.
			long serial = m_styleSort.GetComponent<StyleSort> ().GetTouchSerial ();
			if (serial > 0) {
				m_styleSort.GetComponent<StyleSort> ().resetTouchSerial ();
				
				// 全部編成なら別処理
				if( m_isAllSet ) {
					touchIconAllSelect(serial);
				}
				// 通常編成
				else {
					SoundManager.Play (275);
					// シリアル選択
					m_selectSerial = serial;
				}
			}
		}
	}

	// スクロールの可動域制限
	void controllScroll(Vector2 vector2 )
	{
		GameObject imageScrollView = m_setTeamMemberBase.transform.FindChild ("ImageScrollView/ScrollRect").gameObject;
		// Clamps the panel's y between 90 − viewport height and content height − viewport height.
		// For example, with a 595 viewport and 1000 content, y stays between −505 and 405.
		float tmpY = 90f;
		float cellH = imageScrollView.GetComponent<RectTransform> ().sizeDelta.y;
		float contentY = m_panelBaseObj.GetComponent<RectTransform> ().sizeDelta.y;
		// Content of height 0 leaves the scroll unclamped.
		if( contentY == 0 ) {
			return;
		}
		Vector2 panelPos = m_panelBaseObj.GetComponent<RectTransform> ().anchoredPosition;
		
		float maxScrollPositionY = contentY - cellH;		
		// 全部編成の場合はスクロールを制限してしまう為、調整
		if( m_isAllSet )
		{
			maxScrollPositionY = contentY - cellH;
		}
		
		if (panelPos.y > maxScrollPositionY)
		{
			m_panelBaseObj.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (panelPos.x, maxScrollPositionY);
		}
		if (panelPos.y < (tmpY - cellH))
		{
			m_panelBaseObj.GetComponent<RectTransform> ().anchoredPosition = new Vector2 (panelPos.x, tmpY - cellH);
		}
	}
	
	// 全部編成の状態から一意のアイコンを更新する表示
	void updateAllSetIcon()
	{
		int prevCount = 1;
		foreach( long serial in m_allSetList )
		{
			if( serial < 0 )
			{
				continue;
			}
			
			GameObject allSetIcon = null;
			// Icon1 to Icon6 under AllSetBase mirror m_allSetList position by position.
			allSetIcon = m_allSetBase.transform.FindChild("Icon" + prevCount).gameObject;
			// An empty position loses any icon it had.
			if( serial == 0 ) {
				// 子オブジェクトを削除する
				if( allSetIcon.transform.childCount > 0 )
				{
					foreach( Transform child in allSetIcon.transform )
					{
						child.gameObject.SetActive(false);
						Destroy(child.gameObject);
					}
				}
			}
			else if( serial > 0 ) {
				// 子が存在しない場合は生成
				if( allSetIcon.transform.childCount == 0 ) {
					GameObject obj = Instantiate(ResourceManager.Instance.Load("CharaFrame", typeof(GameObject) ,"SetTeam")) as GameObject;
					obj.transform.SetParent(allSetIcon.transform);
					obj.GetComponent<CharaFrame>().SetParam(prevCount, serial, "imageData.", 0, "CharaFrame");
					obj.transform.localPosition = Vector3.zero;
					obj.GetComponent<CharaFrame>().SetScale( new Vector3( 0.5f,0.5f,1f ) );
					obj.name = "CharaFrame";
				}
				// 子が既に存在しているならオブジェクト参照から更新する
				else {
					GameObject obj = allSetIcon.FindChildRecursively("CharaFrame");
					obj.transform.SetParent(allSetIcon.transform);
					obj.GetComponent<CharaFrame>().SetParam(prevCount, serial, "imageData.", 0, "CharaFrame");
					obj.transform.localPosition = Vector3.zero;
					obj.GetComponent<CharaFrame>().SetScale( new Vector3( 0.5f,0.5f,1f ) );
					obj.name = "CharaFrame";
				}
			}
			
			prevCount ++;
		}
	}
	
    //毎フレーム呼び出される処理
    void Update()
    {
		// チュートリアル中のみ
        if ( !m_isTutorialDemoEnd && Tutorial.Instance.IsTutorialStep(TutorialStep.SET_TEAM) && Tutorial.Instance.IsEndDemo() && Tutorial.Instance.IsDemo())
        {
			setViewIcon();
            m_isTutorialDemoEnd = true;
        }

        // One-time start work: choose the mode's layout, animate the window in, then sort and
        // build the list.
        if (m_isStart)
        {
			// 全部編成
			if( m_isAllSet ) {
				m_allSetBase.SetActive(true);
				
				updateAllSetIcon();
			} else {
				m_allSetBase.SetActive(false);
			}

			
			// 全部編成ボタファンクション
			if( m_isAllSet )
			{
                GameObject buttonGo = m_allSetBase.transform.FindChild("ImageBg/ButtonGo").gameObject;
				// A press does nothing while the list has no positive serial; otherwise it raises
				// IsDecideAllSet for the caller.
				buttonGo.GetComponentInParent<Button>().onClick.AddListener(delegate () {
                    // 空の場合は何もしない
                    int count = 0;
                    foreach (long serial in m_allSetList)
                    {
                        if (serial > 0)
                        {
                            count++;
                        }
                    }
                    if (count == 0)
                    {
                        return;
                    }
					SoundManager.Play(275);
					IsDecideAllSet = true;
				});
			}
			
			// スクロールビューの高さ調整
            GameObject scrolViewObj = m_setTeamMemberBase.transform.FindChild("ImageScrollView/ScrollRect").gameObject;
			Vector2 scrolVPos = scrolViewObj.GetComponent<RectTransform>().anchoredPosition;
			Vector2 scrolVSize = scrolViewObj.GetComponent<RectTransform>().sizeDelta;
			// 全部編成時の高さ
			if( m_isAllSet ) { 
				scrolVPos.y = 50.0f;
				scrolVSize.y = 505.0f;
			} else {
				scrolVPos.y = 5.0f;
				scrolVSize.y = 595.0f;
			}

			scrolViewObj.GetComponent<RectTransform>().anchoredPosition = scrolVPos;
			scrolViewObj.GetComponent<RectTransform>().sizeDelta = scrolVSize;
			
			// スクロールバー表示非表示更新
			setScrollBar ();

			m_window.GetComponent<WindowAnimation>().PosStartAnimation(null, 0);
            m_bgBase1.GetComponent<WindowAnimation>().PosStartAnimation(subCallBack, 0);
			
			// ソート実行（並び替え処理）
			onSort();
			
            m_isStart = false;
        }

        // Closing takes priority, so touches are not processed on the frame the screen closes.
        if (m_isEnd)
        {
            onClose();
        }
        else
        {
            foreach (charaObject obj in m_charaObjectList)
            {
                // シリアルと並び順の更新
                // 編成先に送る為に必要
				if( obj.IsTouch() ) {
					// 受付前に一度初期化する
					obj.SetTouch(false);
					
					// 全部編成時は別処理		
					if( m_isAllSet ) {
						// The rest of this frame is skipped, including updateStyleSort, after the
						// list has been changed.
						touchIconAllSelect( obj.GetSerial() );
						return;
						
					// 通常編成
					} else {
						if( obj.IsRemove ) {
							SoundManager.Play(280);
						} else {
							SoundManager.Play(275);
						}
						// Stores 0 when the remove button was pressed; the caller reads it through
						// GetSelectSerial.
						m_selectSerial = obj.GetSerial();
					}
				}
				// リストの枠押したとき
				else if( obj.IsChange )
				{
					// Raised when the detail dialog changed lock or new state, so the marks are
					// redrawn.
					obj.IsChange = false;
					setViewIcon();
				}
            }
        }
		
		// ステータスソート更新
		updateStyleSort ();
    }

	// 全部編成でアイコンを押したときの動作
	private void touchIconAllSelect(long serial ) {
		bool isSelected = false;
		int count = 0;
		// A serial already in the list is removed. Otherwise it goes into the first zero, and when
		// there is no zero (six picked) nothing is added.
		foreach( long allSetSerial in m_allSetList ) {
			if( serial == allSetSerial ) {
				m_allSetList[count] = 0;
				isSelected = true;
				break;
			}
			count ++;
		}
		
		// リストにチェックが入っている場合は削除する
		if( isSelected ) {
			SoundManager.Play(280);

			// 空のデータを詰める処理
			List<long> outputList = new List<long>();
			foreach( long allsetserial in m_allSetList ) {
				if( allsetserial != 0 ) {
					outputList.Add( allsetserial );
				}
			}
			int listcnt = outputList.Count;
			if( listcnt < 6 ) {
				for( int i=0; i<6-listcnt; i++ ) {
					outputList.Add( 0 );
				}
			}
			m_allSetList = outputList;
		} else {
			SoundManager.Play(279);

			// 空いている枠に指定シリアルを追加する
			count = 0;
			foreach( long allSetSerial in m_allSetList ) {
				if( allSetSerial == 0 ) {
					m_allSetList[count] = serial;
					break;
				}
				count ++;
			}
		}
		
		// Icons, frame numbers and touchability all depend on the new list, so all three are
		// refreshed.
		updateAllSetIcon();
		if( m_isStyeSort ) {
			updateSortStatus();
		} else {
			setCharaFrameStatus();
		}
		
		// 画像リストの表示更新
		setViewIcon();

		// 全部編成ボタンのタッチ更新必ず後に処理
		int allCnt = 0;
		foreach( long allsetserial in m_allSetList ) {
			if( allsetserial > 0 ) {
				allCnt ++;
			}
		}

		// 完了ボタン
		GameObject buttonGo = m_allSetBase.transform.FindChild("ImageBg/ButtonGo").gameObject;

		// 0の状態はデフォルトに戻すので全部編成ボタン非アクティブにさせる
		if( allCnt == 0 ) {
			// The finish button is enabled only while at least one card is picked.
			buttonGo.GetComponent<Button>().interactable = false;
		}
		else {
			buttonGo.GetComponent<Button>().interactable = true;
		}
	}

	// バックキー制御
	// 子オブジェクトの非アクティブ化と親の非アクティブ化、そしてオブジェクト削除
    public void onClose()
    {
        // Resets the flags so a later SetStart begins clean. The frames are destroyed here and
        // rebuilt by the next start pass in Update.
        m_isBack = false;
        m_isEnd = false;

        gameObject.SetActive(false);

        if (CommonSort.CheckEnable())
        {
            CommonSort.OnClose();
        }
		
		if( m_panelBaseObj != null )
		{
			foreach (Transform child in m_panelBaseObj.transform) {
			    child.gameObject.SetActive(false);
				Destroy(child.gameObject);
			}
		}
		
		m_charaObjectList.Clear();
		
	}


	/// <summary>
	/// Wraps one list entry, either the remove button (serial 0) or a CharaFrame. Its click
	/// listeners only set a touch flag, which SetTeamMember.Update reads and clears.
	/// </summary>
	public class charaObject
	{
		GameObject m_charaFrame;
		bool m_isRemove;
		bool m_isNoRemove;
		long m_serial;
		bool m_isTouch;
		bool m_isChange;
		/// <summary>
		/// Lock and new values saved when the detail dialog opens, so onCloseAction can tell
		/// whether either changed.
		/// </summary>
		int m_oldLock;
		int m_oldNew;
		
		public GameObject GetCharaFrame()
		{
			return m_charaFrame;
		}
		
		public bool IsRemove
		{
			set { m_isRemove = value; }
			get { return m_isRemove; }
		}
		
		public bool IsChange
		{
			set { m_isChange = value; }
			get { return m_isChange; }
		}

		public void Create(int num, long serial, GameObject panelBase)
		{
            m_serial = serial;
			// Serial 0 builds the remove button prefab; any other serial builds a CharaFrame.
			if (serial == 0)
			{
				m_isRemove = true;
				m_isTouch = false;
				GameObject obj = Instantiate(ResourceManager.Instance.Load("RemoveButton", typeof(GameObject), "SetTeam")) as GameObject;
				obj.transform.SetParent(panelBase.transform);
				m_charaFrame = obj;
			}
			else
			{
				m_isRemove = false;
				m_isTouch = false;
				GameObject gameObject = Instantiate(ResourceManager.Instance.Load("CharaFrame", typeof(GameObject), "SetTeam")) as GameObject;
				gameObject.GetComponent<CharaFrame>().SetParam(num, serial, "CharaListData." + serial, 0, "CharaFrame");
				gameObject.transform.SetParent(panelBase.transform);
				m_charaFrame = gameObject;

				if (serial > 0)
				{
					// The long press reads m_serial when it fires, so it follows later rebinding
					// by SetCharaFrame.
					m_charaFrame.GetComponent<CharaFrame>().onLongPress.AddListener(delegate () {
						openCharaDetail(m_serial);
					});
					m_charaFrame.GetComponent<CharaFrame>().EnableLongPress(true);
				}
			}
		}

		void openCharaDetail(long serial)
		{
			// Long press is ignored during the team tutorial.
			if (Tutorial.Instance.IsTutorialStep(TutorialStep.SET_TEAM))
			{
				return; // チュートリアル中はロング押し出詳細表示を行わないようにする
			}

			m_oldLock = int.Parse(CardCache.Get(serial, "islock"));
			m_oldNew = int.Parse(CardCache.Get(serial, "isnew"));
			
			// The card's new flag is cleared before its details open.
			CardCache.SetIsNew(CardCache.GetNum(serial), 0);
			
			PRIROVEL.CharaDetail.CharaDetail.OpenDialog(serial, false, false, true, onCloseAction, true);
		}
		
		// キャラクター詳細を開いてアクションが発生したら
		void onCloseAction()
		{
            int newLock = int.Parse(CardCache.Get(m_serial, "islock"));
			int newNew = int.Parse(CardCache.Get(m_serial, "isnew"));
			// The flag is only raised here; Update reacts by refreshing all frames.
			if (m_oldLock != newLock || m_oldNew != newNew)
			{
				IsChange = true;
			}
		}

		public void SetCharaFrame(int index, long serial, bool noTouch)
		{
			// メモリが吹っ飛んでるからだめな場合はスキップ
			if (m_charaFrame == null) {
				return;
			}
			
			Master master = PRIROVEL.Engine.SingletonBehaviour<Master>.Instance;
			if (!master) {
				return;
			}
			
			// Touch state is applied even to the remove button, before the early return below.
			setNoTouch(noTouch);
			
			if (m_isRemove){
				return;
			}
			
            if (serial > 0) {
				int num = CardCache.GetNum (serial);
				m_charaFrame.GetComponent<CharaFrame> ().SetLock (num);
			}
			
			// Rebinding is needed only when the serial changed; lock was already refreshed above.
			if (m_serial == serial){
				return;
			}
			
			m_serial = serial;
			
			if (serial > 0)
			{
                string objectName = "CharaListData." + serial;
				m_charaFrame.GetComponent<CharaFrame>().SetParam(index, serial, objectName, 0, "CharaFrame");
				m_charaFrame.GetComponent<CharaFrame>().SetLongPress();
			}

            m_charaFrame.name = "no:" + serial;
		}
		
		public void SetTutorial()
		{
			Tutorial.Instance.SetTapFingerAnime(m_charaFrame, new Vector3(0f, 0f, -1f), "SetTeam");
		}

		public void NoRemove(bool value)
		{
			m_isNoRemove = value;
			// When locked the button is greyed and its listener does nothing. When unlocked, a
			// click sets the touch flag and plays a sound only if no touch is already pending.
			if(value == true)
			{
				m_charaFrame.GetComponent<Image>().color = new Color(0.3f, 0.3f, 0.3f);
				m_charaFrame.GetComponent<Button>().onClick.AddListener(delegate () {
				});
			}
			else
			{
				m_charaFrame.GetComponent<Image>().color = Color.white;
				m_charaFrame.GetComponent<Button>().onClick.AddListener(delegate () {
					if (m_isNoRemove) {
						m_isTouch = false;
						return;
					}

					if (!m_isTouch)
					{
						SoundManager.Play(275);
					}
					m_isTouch = true;
				});
			}
		}

		public void setNoTouch(bool noTouch)
		{
			// The remove button gets a flag-setting listener unless it was locked by NoRemove.
			if (IsRemove)
			{
				if (m_isNoRemove)
				{
					return;
				}

				m_charaFrame.GetComponent<Button>().onClick.AddListener(delegate () {
					if (m_isNoRemove) {
						m_isTouch = false;
						return;
					}
					m_isTouch = true;
				});
				return;
			}

			// A locked card has frame touch disabled and gets an empty listener. A touchable card
			// gets a listener that sets the flag for Update.
			m_charaFrame.GetComponent<CharaFrame>().SetFrameTouchEnable(!noTouch);
			if (noTouch)
			{
				m_charaFrame.GetComponent<Button>().onClick.AddListener(delegate () {
					// 一致してる場合はタッチさせないようにするスクリプト不要
				});		
			}
			else
			{
				if (m_isNoRemove)
				{
					return;
				}

				m_charaFrame.GetComponent<Button>().onClick.AddListener(delegate () {
					if (m_isNoRemove) {
						m_isTouch = false;
						return;
					}
					m_isTouch = true;
				});
			}
		}

		public void SetVisible(bool active)
		{
			m_charaFrame.SetActive(active);
		}
		
		public bool IsTouch()
		{
			return m_isTouch;
		}
		
		public void SetTouch(bool value)
		{
			m_isTouch = value;
		}
		
		public long GetSerial()
		{
			return m_serial;
		}
	}

}
