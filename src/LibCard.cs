/*
 * Builds a paged card library screen. Start loads every master card whose displayType is 2, sorts
 * them, and asks the server which ones the player owns; getAlbumDelegate stores that ownership in
 * getCards. SeitonCard filters the sorted list by four faction toggles into viewCards, and setPage
 * spawns one frame object per card for the current page, up to ViewNumMax, under "PanelBase".
 * Images for owned cards are queued in loadReserve and loaded one at a time by Update, and text
 * labels show the stat chosen by OnSubSort. Cells are found again by their names, so naming and
 * destroying them must stay in step.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;
using PRIROVEL.CharaDetail;

using LibCardViewClass = System.Collections.Generic.List<CardDetail>;

public class LibCard : MonoBehaviour
{
	/// <summary>
	/// Pairs a master card with its item number; Equals compares only ItemNo, so two entries for
	/// the same item are equal whatever their Detail.
	/// </summary>
	public class LibCardClass : System.IEquatable<LibCardClass>
	{
		private int itemNo;
		private CardDetail detail = null;
		
		public int ItemNo
		{
			get { return this.itemNo; }
			set { this.itemNo = value; }
		}
		public CardDetail Detail
		{
			get { return this.detail; }
			set { this.detail = value; }
		}
		
		public bool Equals(LibCardClass card)
		{
			return ItemNo.Equals( card.ItemNo );
		}
	}

	/// <summary>
	/// Stat shown in each owned card's label; OnSubSort cycles through the values below MAX, and
	/// MAX only serves as the count for the wrap.
	/// </summary>
	enum DrawSubInfo {
		NON = 0,
		HP,
		ATTACK,
		RECORVER,
		TOTAL,
		MAX,
	}
	 
	/// <summary>
	/// One deferred image load: the spawned frame, its slot index on the page, the card item number
	/// and whether to draw it grayed (1) or not (0).
	/// </summary>
	struct LoadReserve {
		public GameObject gameObject;
		public int index;
		public int itemNo;
		public int gray;
	}

	/// <summary>
	/// Cards per page; page p shows viewCards from p*100 up to p*100+99.
	/// </summary>
	private static int ViewNumMax = 100;
	/// <summary>
	/// Prefix for cell object names; slot 7 becomes "imageData.7", and the same name is used later
	/// to find that cell's text label.
	/// </summary>
	private static string imageName = "imageData.";
	private const string resourceTag = "Library";

	public ComScroll CommonScroll;
	public SellSelect SellSelectScript;
	public ComViewBannerPos Selecting;
	public Text Title;
	public Text InfoTxt;
	public Text SelectingTxt;
	public Button PreviousRankBtn;
	public Button NextRankBtn;

    private ScrollRect ScrollObject;
	private ComWindowAnimation startAnm;
	/// <summary>
	/// Static so that the static OnClose can destroy the instance created in Start.
	/// </summary>
	private static GameObject SelectPrefab;
	
	private List<LibCardClass> libCardClass;
	private LibCardViewClass viewCards;
	private List<LoadReserve> loadReserve;
	/// <summary>
	/// Maps an owned card's item number to the getStatus from the album response; cards missing
	/// here are drawn without an image.
	/// </summary>
	private Dictionary<int, int> getCards;
	private int selectCardPage = 0;
	/// <summary>
	/// Frames left before Update loads the next reserved image.
	/// </summary>
	private int loadWait = 0;
	/// <summary>
	/// Set once the album has been read, so OnEnable rebuilds the list only when ownership is
	/// known.
	/// </summary>
	private bool isApiSuccess = false;

	private DrawSubInfo drawSubInfo = DrawSubInfo.NON;
	/// <summary>
	/// Number of cells spawned on the current page, passed to the scroll reset.
	/// </summary>
	private int viewCardNum;

	public void Awake()
	{
		if( this.Title )
		{
			this.Title.text = LocalizedString.Get( "libraryFaceList" );
		}

		this.libCardClass = new List<LibCardClass>();
		this.viewCards = new LibCardViewClass();
		this.loadReserve = new List<LoadReserve>();
		this.getCards = new Dictionary<int, int>();

        startAnm = GetComponent<ComWindowAnimation>();
	}

    public void Start()
    {
        SelectPrefab = (GameObject)Instantiate(ResourceManager.Instance.Load("SelectPrefab", typeof(GameObject), resourceTag) as GameObject);
        ResourceManager.Instance.LoadAllAsync("frame", typeof(Sprite), resourceTag, LoadEndDelegateAtlas, null);

		setDrawSubInfoTxt();

		Master _master = SingletonBehaviour<Master>.Instance;

        // カードを図鑑要件で絞り込む
        CardEntity cardEntity = _master.FindEntity<CardEntity>();
        // Only cards with displayType 2 appear in the library.
        List<CardDetail> cardDetails = cardEntity.FindCollection("displayType == 2");
        foreach (CardDetail cardDetail in cardDetails)
        {
			LibCardClass detail = new LibCardClass();
			detail.ItemNo = cardDetail.ItemNo;
            detail.Detail = cardDetail;

			this.libCardClass.Add( detail );
        }

		// Orders by DisplaySortNo and then by ItemNo, so cards with equal sort numbers still keep
		// a fixed order.
		this.libCardClass.Sort( (LibCardClass x, LibCardClass y) => { return sortBody( x.Detail.DisplaySortNo, y.Detail.DisplaySortNo, x, y ); } );

		// The back button stays disabled from here until getAlbumDelegate runs, whatever the
		// outcome.
		GameRequest.Card.GetAlbum( new RequestDelegate( getAlbumDelegate ), null, false );

		if( Library.BackBtnObj )
		{
			Library.BackBtnObj.interactable = false;
		}
	}

	/// <summary>
	/// Returns the sign of x-y and falls back to the sign of the item number difference; for sort
	/// numbers 5 and 5 and items 300 and 120 it returns 1, so item 120 comes first.
	/// </summary>
	private int sortBody( int x, int y, LibCardClass orgX, LibCardClass orgY)
	{
		int ret = x-y;
		if (ret>0)
		{
			return 1;
		}
		if (ret<0)
		{
			return -1;
		}
		long iItemNoDiff = orgX.ItemNo - orgY.ItemNo;
		if( iItemNoDiff > 0 )
		{
			return 1;
		}
		if( iItemNoDiff < 0 )
		{
			return -1;
		}
		return 0;
	}

	private void getAlbumDelegate( RequestParameter _parameter )
	{
		if( Library.BackBtnObj )
		{
			Library.BackBtnObj.interactable = true;
		}

		// When the request handler forces a screen change, the library closes without reading the
		// response.
		if ( GameRequest.AppRequestHandling.IsForceMoving( _parameter ) )
		{
			Library.OnClose();
			return;
		}
		// リクエスト失敗時はエラー メッセージを出力してリターン
		if ( _parameter != null && _parameter.IsFailed )
		{
			Debug.Log( _parameter.Error );
			if ( _parameter.EnableRetry )
			{
				string _message = LocalizedString.Get( "errorMessageRetry" );
				_message = string.Format( _message, _parameter.UserError );
				// Choosing yes calls retryGetAlbum, which resends the request and disables the
				// back button again until this callback runs.
				CommonAlert.Show( _message, CommonAlert.CA_YESNO, retryGetAlbum , null );
			}
			else
			{
				CommonAlert.Show( _parameter.UserError, CommonAlert.CA_YES, null, null );
			}
			return;
		}
		Hashtable hashtable = _parameter.Response;
		if ( !hashtable.ContainsKey( "result" ) )
		{
			return;
		}

		if ( ( hashtable[ "result" ] is IDictionary ) == false )
		{
			return;
		}

		Hashtable result = new Hashtable( (IDictionary)hashtable[ "result" ] );

		// 所持済みカードリスト
		IList cards = (IList)result[ "cards" ];

		// Each entry needs an itemNo; Dictionary.Add throws on an item number already present in
		// getCards.
		foreach ( Dictionary<string, System.Object> card in cards )
		{
			int cardItemNo = JsonUtil.getIntValue( card, "itemNo" );
			int cardGetStatus = JsonUtil.getIntValue( card, "getStatus" );
			this.getCards.Add(cardItemNo, cardGetStatus);
		}

		// The first page is built only now, because frame images and labels depend on getCards.
		OnSellMaterial();

		this.isApiSuccess = true;
	}

	private void retryGetAlbum()
	{
		GameRequest.Card.GetAlbum( new RequestDelegate( getAlbumDelegate ), null, true );
		if( Library.BackBtnObj )
		{
			Library.BackBtnObj.interactable = false;
		}
	}
	
	public void LoadEndDelegateAtlas( LoadParameter _parameter )
	{
		if ( _parameter.IsFailed ) return;
    }
	
	public void OnEnable()
	{
		// Clears the cells left from a previous showing before the page is rebuilt.
		this.deleteCharaData();
		if( this.startAnm != null ) {
			this.startAnm.StartInAnimation();
		}

		if( this.isApiSuccess ) {
			this.OnSellMaterial();
		}
	}

	/// <summary>
	/// Static, so it works on the shared SelectPrefab; it also closes the common sort dialog if it
	/// is open before calling the menu's popup callback.
	/// </summary>
	public static void OnClose()
	{
		SoundManager.Play(275, -1);
		Destroy(SelectPrefab);

		if( CommonSort.CheckEnable() ) {
			CommonSort.OnClose();
		}

		Menu.PopupCallback();
	}

	/// <summary>
	/// Loads at most one reserved image per frame. After setPage the first load happens on the
	/// sixth Update, because loadWait counts 5 down to 0, and each later load comes eleven Updates
	/// after the one before, because loadWait restarts at 10.
	/// </summary>
	public void Update()
	{
		if (loadReserve.Count > 0 ) {
			if (loadWait == 0) {
				loadReserve[0].gameObject.GetComponent<CharaFrame>().SetParamItemNo(loadReserve[0].index, loadReserve[0].itemNo, imageName, loadReserve[0].gray, resourceTag);
				loadReserve.RemoveAt(0);
				loadWait = 10;
			} else {
				loadWait--;
			}
		}

	}
	
	public void OnSubSort()
	{
		// Steps NON, HP, ATTACK, RECORVER, TOTAL and back to NON, because MAX is 5.
		drawSubInfo = (DrawSubInfo)(((int)drawSubInfo+1)%(int)DrawSubInfo.MAX);

		SoundManager.Play(275, -1);
		setDrawSubInfoTxt();

		// Only relabels the existing cells of the current page; slot i holds viewCards[i +
		// page*100] and is found by its name.
		for (int i = 0; i < ViewNumMax; i++)
		{
			int _index = i + selectCardPage * ViewNumMax;
			if (_index >= viewCards.Count) break;
			
			string objectName = imageName + i.ToString();
			this.setTextCharaInfo(objectName, viewCards[_index]);
		}
	}

	public void PressedToggleBtn()
	{
		SoundManager.Play(275, -1);
		SeitonCard();
	}
	
	public void PressedBackBtn()
	{
		if (selectCardPage == 0)
		{
			return;
		}

		SoundManager.Play(275, -1);
		selectCardPage--;
		setPage();
		
		CommonScroll.ResetScroll(viewCardNum);
	}

	public void PressedNextBtn()
	{
		// With 250 visible cards the last page index is 250/100 = 2, so Next stops on the third
		// page.
		if (selectCardPage >= viewCards.Count / ViewNumMax)
		{
			return;
		}

		SoundManager.Play(275, -1);
		selectCardPage++;
		setPage();
		
		CommonScroll.ResetScroll(viewCardNum);
	}

	private void closeSortDialog()
	{
		if( CommonSort.CheckEnable() ) {
			CommonSort.OnClose();
		}
	}

	// カード長押し時演出
	private void longPressedCharaDetail(CardDetail cardDetail)
	{
		SoundManager.Play(279, -1);
		// id取得
		Master _master = SingletonBehaviour<Master>.Instance;
		
		// The style number comes from the first emission item's StyleSelectNo1 and then from the
		// first matching style weight row; it stays 0 when StyleSelectNo1 is not positive or when
		// either lookup finds nothing.
		int _charaStyleNo = 0;
		EmissionItemEntity emissionItemEntity = _master.FindEntity<EmissionItemEntity>();
		List<EmissionItemDetail> emissionItemDetails = emissionItemEntity.FindCollection("itemNo == " + cardDetail.ItemNo);
		if (emissionItemDetails != null && emissionItemDetails.Count > 0)
		{
			int styleSelectNo = emissionItemDetails[0].StyleSelectNo1;
			
			if (styleSelectNo > 0)
			{
				StyleWeightEntity styleWeightEntity = _master.FindEntity<StyleWeightEntity>();
				List<StyleWeightDetail> styleWeightDetails = styleWeightEntity.FindCollection("styleSelectNo == " + styleSelectNo);
				
				if (styleWeightDetails != null && styleWeightDetails.Count > 0)
				{
					_charaStyleNo = styleWeightDetails[0].CharaStyleNo;
				}
			}
		}
		
		// SpecialAttack
		int specialAttackMax = 1;
		
		// The special attack level max stays 1 when the card's special attack is not in the
		// master.
		SpecialAttackEntity specialAttackEntity = _master.FindEntity<SpecialAttackEntity>();
		SpecialAttackDetail _specialDetail = specialAttackEntity.Find(cardDetail.SpecialAttackNo);
		if( _specialDetail != null )
		{
			specialAttackMax = _specialDetail.SpecialAttackLevelMax;
		}
		
		// Opens the detail dialog with the card's maximum and limit-break stats, at limit-break
		// level 0 and with no callback.
		PRIROVEL.CharaDetail.CharaDetail.OpenDialog(
							   cardDetail.ItemNo,	// itemNo;
							   cardDetail.CardLevelMax,	// card level max;
							   specialAttackMax,	// specialAttackLevelMax;
							   _charaStyleNo,		// styleId;
							   10, // toActionId;
							   0, // favoriteMark;
							   0, // limitBreakLevel;
							   cardDetail.HpMax, // hp;
							   cardDetail.AttackMax, // attackPower;
							   cardDetail.RecoverMax, // recoverPower;
							   cardDetail.LimitbreakHpMax, // hpLimit;
							   cardDetail.LimitbreakAttackMax, // attackLimit;
							   cardDetail.LimitbreakRecoverMax, // recoverLimit;
							   false, // isTotalHpPlus;
							   false, // isTotalAttackPlus;
							   false, // isTotalRecoverPlus;
							   null, // コールバック
							   false // 所持ラベル
							   );
	}

	/// <summary>
	/// Rebuilds the filtered list from page 0 and moves the scroll back to the start for the new
	/// cell count.
	/// </summary>
	public void OnSellMaterial()
	{		
		CameraUtil.Init();
		SeitonCard();

		// Scroll Position Reset
		CommonScroll.ResetScroll(viewCardNum);
	}
	
	public void SeitonCard()
	{
		// Without a SellSelect all four toggles stay false and every card is shown.
		bool[] _toggleState = new bool[ 4 ];
		if ( SellSelectScript )
		{
			_toggleState = SellSelectScript.GetToggleState();
		}
		this.viewCards.Clear();
		// Filtering always returns to the first page.
		selectCardPage = 0;
		foreach ( LibCardClass _card in this.libCardClass )
		{
			// ForceNo 24 is tested first, so although it is at least 4 it is hidden only when all
			// four toggles are on; toggles 0 to 2 hide ForceNo 1 to 3, and toggle 3 hides every
			// other ForceNo of 4 or more.
			if ( _card.Detail.ForceNo == 24 )
			{
				if ( _toggleState[ 0 ] && _toggleState[ 1 ] && _toggleState[ 2 ] && _toggleState[ 3 ] )
				{
					continue;
				}
			}
			else if ( _card.Detail.ForceNo == 1 && _toggleState[ 0 ] )
			{
				continue;
			}
			else if ( _card.Detail.ForceNo == 2 && _toggleState[ 1 ] )
			{
				continue;
			}
			else if ( _card.Detail.ForceNo == 3 && _toggleState[ 2 ] )
			{
				continue;
			}
			else if ( _card.Detail.ForceNo >= 4 && _toggleState[ 3 ] )
			{
				continue;
			}

			viewCards.Add( _card.Detail );
		}

		setPage();
	}

	private void deleteCharaData()
	{
		string parentObject = "PanelBase";
		GameObject panelBase = GameObject.Find( parentObject );

		if ( panelBase != null )
		{
			foreach (Transform tr in panelBase.transform)
			{
				// GameObject.Find returns only active objects and Destroy takes effect at the end
				// of the frame, so deactivating first keeps old cells from being found by name
				// while new cells with the same names are built in the same frame.
				tr.gameObject.SetActive(false);
				Destroy(tr.gameObject);
			}
		}
	}

	// 画像のセット
	private void setPage()
	{
		this.deleteCharaData();

		// Pending loads belong to destroyed cells, so the queue is emptied before the new cells
		// add theirs.
		loadReserve.Clear();
		loadWait = 5;

		viewCardNum = 0;
		for (int i = 0; i < ViewNumMax; i++)
		{
			int _index = i + selectCardPage * ViewNumMax;
			if (_index >= viewCards.Count) {
				break;
			}

			addData(i, viewCards[_index]);
			viewCardNum++;
		}
		
		//バナー表示
		setPageButtonInteractable();
		if( Selecting )
		{
			// The page count is Count/100 + 1; with 250 cards the first page reads "1 / 3".
			Selecting.SetMaxCnt( viewCards.Count / ViewNumMax + 1 );
			Selecting.SetIconPos( selectCardPage + 1 );
		}
		if ( SelectingTxt )
		{
			SelectingTxt.text = (selectCardPage + 1) + " / " + (viewCards.Count / ViewNumMax + 1);
		}
	}

	//-----------------------------------------------------
	// private
	//-----------------------------------------------------
	private void addData(int index, CardDetail cardDetail )
	{
		string parentObject = "PanelBase";

		// オブジェクトを生成
		GameObject cloneObject = (GameObject)Instantiate(ResourceManager.Instance.Load("ImageFrame", typeof(GameObject), resourceTag) as GameObject);
		if (cloneObject != null)
		{
			// Owned cards get their image later through Update, while cards the player does not
			// own get an imageless frame at once.
			if (getCards.ContainsKey(cardDetail.ItemNo))
			{
				// 所持してるカード
				if (loadReserve != null)
				{
					LoadReserve _reserve;
					_reserve.gameObject = cloneObject;
					_reserve.index = index;
					_reserve.itemNo = cardDetail.ItemNo;
					// Status 1 queues a grayed image and leaves long press off; any other status
					// enables long press, which opens the detail dialog for this card.
					if ( getCards[ cardDetail.ItemNo ] == 1 )
					{
						// 未使用
						_reserve.gray = 1;
					}
					else
					{
						// 使用済
						_reserve.gray = 0;
						cloneObject.GetComponent<CharaFrame>().onLongPress.AddListener(() => {longPressedCharaDetail(cardDetail);} );
						cloneObject.GetComponent<CharaFrame>().EnableLongPress(true);
					}
					loadReserve.Add(_reserve);
				}
			}
			else
			{
				// 画像なしで表示
				cloneObject.GetComponent<CharaFrame>().SetParamNonImage(index, imageName, resourceTag);
			}
		}
		// 親オブジェクト取得
		GameObject parent = GameObject.Find(parentObject);
		if (parent == null)
		{
			Debug.LogError("parent Object is NULL. : " + parentObject);
			return;
		}

		// The cell must be named before setTextCharaInfo, which finds its label through that name,
		// and its scale is set back to 1 after parenting.
		cloneObject.transform.SetParent(parent.transform);
		string objectName = imageName + index.ToString();
		cloneObject.name = objectName;
		transform(objectName).transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);

		setTextCharaInfo(objectName, cardDetail);
	}

	private void setTextCharaInfo(string objectName, CardDetail cardDetail)
	{
		Text text = null;

		GameObject textLabel = GameObject.Find(objectName + "/TextLabel");
		if (textLabel)
		{
			text = textLabel.GetComponent<Text>();
		}

		if (text != null)
		{
			// Labels stay empty for cards that are not owned or have status 1; other cards show
			// the stat chosen by drawSubInfo, so HpMax 1000 plus LimitbreakHpMax 200 gives "1200"
			// under HP.
			if ( !getCards.ContainsKey( cardDetail.ItemNo ) )
			{
				// 未入手
				text.text = string.Empty;
			}
			else if ( getCards[ cardDetail.ItemNo ] == 1 )
			{
				// 入手済みだけど未使用
				text.text = string.Empty;
			}
			else
			{
				// 取得済み
				switch ( drawSubInfo )
				{
				case DrawSubInfo.HP:
					text.text = ( cardDetail.HpMax + cardDetail.LimitbreakHpMax ).ToString();
					break;
				case DrawSubInfo.ATTACK:
					text.text = ( cardDetail.AttackMax + cardDetail.LimitbreakAttackMax ).ToString();
					break;
				case DrawSubInfo.RECORVER:
					text.text = ( cardDetail.RecoverMax + cardDetail.LimitbreakRecoverMax ).ToString();
					break;
				case DrawSubInfo.TOTAL:
					text.text = ( cardDetail.AttackMax + cardDetail.LimitbreakAttackMax + cardDetail.HpMax + cardDetail.LimitbreakHpMax + cardDetail.RecoverMax + cardDetail.LimitbreakRecoverMax ).ToString();
					break;
				default:
					text.text = string.Empty;
					break;;
				}

				// Label placement and font size are set only for cards that show a stat.
				text.transform.localPosition = new Vector3( -41, -9, 0 );
				text.fontSize = 18;
				text.alignment =  TextAnchor.MiddleLeft;
			}
		}
	}

	/// <summary>
	/// Shows the name of the current stat mode in InfoTxt, and does nothing when InfoTxt is not
	/// assigned.
	/// </summary>
	private void setDrawSubInfoTxt()
	{
		if( !InfoTxt ) {
			return;
		}

		switch ( drawSubInfo )
		{
		case DrawSubInfo.NON:
			InfoTxt.text = "なし";
			break;
		case DrawSubInfo.HP:
			InfoTxt.text = "体力";
			break;
		case DrawSubInfo.ATTACK:
			InfoTxt.text = "攻撃力";
			break;
		case DrawSubInfo.RECORVER:
			InfoTxt.text = "回復力";
			break;
		case DrawSubInfo.TOTAL:
			InfoTxt.text = "総合力";
			break;
		default:
			break;;
		}
	}

	/// <summary>
	/// Previous is enabled from page 1 on, and Next is enabled while the page index is below
	/// viewCards.Count / 100.
	/// </summary>
	private void setPageButtonInteractable()
	{
		if (selectCardPage < 1)
		{
			if (PreviousRankBtn) PreviousRankBtn.interactable = false;
		}
		else
		{
			if (PreviousRankBtn) PreviousRankBtn.interactable = true;
		}

		if (selectCardPage >= viewCards.Count / ViewNumMax)
		{
			if (NextRankBtn) NextRankBtn.interactable = false;
		}
		else
		{
			if (NextRankBtn) NextRankBtn.interactable = true;
		}
    }

    /// <summary>
    /// Finds an active object by its full name and returns its RectTransform.
    /// </summary>
    public static RectTransform transform(string objectName)
    {
        return GameObject.Find(objectName).GetComponent<RectTransform>();
    }

    public static Text text(string objectName)
    {
        return GameObject.Find(objectName).GetComponent<Text>();
    }
}
