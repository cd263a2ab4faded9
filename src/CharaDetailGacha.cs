/*
 * Turns the character detail frame into a gacha result view, driven by flags that the caller sets.
 * SetParam and SetIsMultiGacha must be called before SetIsGacha(true) takes effect. The next
 * Update then runs a one-time setup: it hides the back button and the normal detail parts, adds
 * the large card image and a button bar, and adds a blocking wall or a new badge where needed,
 * then enters GACHA_WAIT. From then on each Update either runs the fake sequence, which shakes the
 * image and ends by itself, or waits for button taps and multi-draw progress. Callers poll IsInit,
 * IsEnd, IsNextGacha and IsFake to learn the state.
 */
#region Using Statements
using UnityEngine;
using PRIROVEL.Engine;
using UnityEngine.UI;
using System.Collections.Generic;
#endregion // Using Statements

public class CharaDetailGacha : MonoBehaviour
{
	/// <summary>
	/// Set only through SetIsGacha; the setup block in Update waits for it.
	/// </summary>
	private	bool				m_isGahca;
	private	bool				m_isInit;
	private	bool				m_isEnd;
	/// <summary>
	/// Set by the button under OKImageBg; during a multi draw it ends the result.
	/// </summary>
	private	bool				m_isNext;
	private bool				m_isNextGacha;
	private bool				m_isMultiGacha;
	/// <summary>
	/// When true, a one-time alert is shown in the wait step, and m_isTempEnd records that it has
	/// been shown.
	/// </summary>
	private bool				m_isTemp;
	private bool				m_isTempEnd;
	private int					m_itemNo;
	/// <summary>
	/// A value above zero adds the GachaSingleNew badge during setup.
	/// </summary>
	private int 				m_isNew;

	/// <summary>
	/// Starts as GACHA_INIT, which the switch has no case for, so nothing runs in the wait step
	/// until setup has finished.
	/// </summary>
	GACHA_STEP					m_step;					// 現在のステップ
	private enum GACHA_STEP
	{
		GACHA_INIT,											// 初期化
		GACHA_WAIT,											// ガチャ
	};

	private GameObject			m_charaMask;
	private GameObject			m_headerParamBase;
	private GameObject			m_footerParamBase;
	private GameObject			m_gachaCharaDetailImage;
	private GameObject			m_gachaYesNoBase;
	
	private bool				m_isFake;
	/// <summary>
	/// Seconds since the fake sequence began; it stops advancing just past 2.5.
	/// </summary>
	private float				m_fakeTimer;
	/// <summary>
	/// Seconds since the last shake move; a new move needs at least 0.02.
	/// </summary>
	private float				m_shakeTimer;
	/// <summary>
	/// Rarity after the random step-down for rarity 4 or 5; otherwise equal to m_rareNo.
	/// </summary>
	private	int					m_firstRareNo;
	private	int					m_rareNo;


	public void SetIsGacha( bool value )
	{
		this.m_isGahca = value;
	}

	/// <summary>
	/// Copies ItemNo and IsNew from the drawn entry; the values are used only if this is called
	/// before the setup frame.
	/// </summary>
	public void SetParam( Gacha.gachaChara gachaChara, bool isFake, bool isTemp )
	{
		this.m_itemNo	= gachaChara.ItemNo;
		this.m_isNew	= gachaChara.IsNew;
		this.m_isFake	= isFake;
		this.m_isTemp	= isTemp;
	}

	public bool IsInit()
	{
		return this.m_isInit;
	}

	public bool IsEnd()
	{
		return this.m_isEnd;
	}

	public bool IsNextGacha()
	{
		return this.m_isNextGacha;
	}

	public void SetIsNextGacha( bool value )
	{
		this.m_isNextGacha = value;
	}

	public void SetIsMultiGacha( bool value )
	{
		this.m_isMultiGacha = value;
	}

	public bool IsFake()
	{
		return this.m_isFake;
	}

	/// <summary>
	/// 初期化処理
	/// </summary>
	void Start()
	{
	}
	
	/// <summary>
	/// 更新処理
	/// </summary>
	void Update()
	{
		// ガチャリザルト起動
		if( this.m_isGahca == true && this.m_isInit == false )
		{
			// Finds the frame's back button by its ButtonBack name and hides it while the result
			// is shown.
			GameObject buttonBack = GameObject.Find( "ButtonBack" );
			if( buttonBack )buttonBack.SetActive( false );
			
			// キャラクリップ
			this.m_charaMask = this.gameObject.transform.FindChild( "MainWindow/ImageBgMask/BgBase2/CharaMask" ).gameObject;

			// キャラ画像
			GameObject gachaCharaDetailImage = Instantiate( SingletonBehaviour<ResourceManager>.Instance.Load( "GachaCharaDetailImage", typeof( GameObject ), "CharaDetailGacha" ) ) as GameObject;
			gachaCharaDetailImage.transform.SetParent( this.m_charaMask.transform );
			Vector2 pos_gachaCharaDetailImage = gachaCharaDetailImage.GetComponent<RectTransform>().anchoredPosition;
			// y is fixed at 15, which the fake shake also uses as its rest point.
			pos_gachaCharaDetailImage.y = 15.0f;
			gachaCharaDetailImage.GetComponent<RectTransform>().anchoredPosition = pos_gachaCharaDetailImage;

			this.m_gachaCharaDetailImage = gachaCharaDetailImage;

			// キャラ詳細に写っているもの
			GameObject charaDetailImage	= this.m_charaMask.transform.FindChild( "CharaView/CharaDetailImage" ).gameObject;
			charaDetailImage.SetActive( false );
			GameObject effectPanel		= this.m_charaMask.transform.FindChild( "CharaView/EffectPanel" ).gameObject;
			effectPanel.SetActive( false );

			// ウィンドウ
			GameObject mainWindow		= this.gameObject.transform.FindChild( "MainWindow" ).gameObject;

			// イエス･ノーウィンドウベース
			GameObject gachaYesNoBase = Instantiate( SingletonBehaviour<ResourceManager>.Instance.Load( "GachaYesNoBase", typeof( GameObject ), "Gacha" ) ) as GameObject;
			gachaYesNoBase.transform.SetParent( mainWindow.transform );
			Vector2 pos_gachaYesNoBase = gachaYesNoBase.GetComponent<RectTransform>().anchoredPosition;
			pos_gachaYesNoBase.y = -10.0f;
			gachaYesNoBase.GetComponent<RectTransform>().anchoredPosition = pos_gachaYesNoBase;

			this.m_isNext		= false;

			// okImageBg holds the YesImageBg area and yesImageBg holds the NoImageBg area; both
			// start hidden, and later in setup they are shown again unless the draw is fake.
			GameObject okImageBg		= gachaYesNoBase.transform.FindChild( "ButtonBase/YesImageBg" ).gameObject;
			okImageBg.SetActive( false );
			GameObject yesImageBg		= gachaYesNoBase.transform.FindChild( "ButtonBase/NoImageBg" ).gameObject;
			yesImageBg.SetActive( false );

			GameObject ButtonGo_ok		= gachaYesNoBase.transform.FindChild( "ButtonBase/OKImageBg/ButtonGo" ).gameObject;
			// The button under OKImageBg only sets m_isNext and does nothing once the result has
			// ended.
			ButtonGo_ok.GetComponent<Button>().onClick.AddListener( () =>
			{
				if( this.m_isEnd == true ) return;

				SoundManager.Play( 275, -1, 100, false );	//Play OK SE
				this.m_isNext = true;
			});

			if( SingletonBehaviour<Tutorial>.Instance.IsTutorialStep( TutorialStep.ASSETS_DOWNLOAD ) )
			{
				SingletonBehaviour<Tutorial>.Instance.SetTapFingerAnime( ButtonGo_ok, new Vector3( 0, 0, -1 ), "Gacha", 0, 0, "Default" );
			}

			GameObject ButtonGo_yes		= yesImageBg.transform.FindChild( "ButtonGo" ).gameObject;
			// The button under NoImageBg ends the result, unless another draw has already been
			// requested.
			ButtonGo_yes.GetComponent<Button>().onClick.AddListener( () =>
			{
				if( this.m_isEnd == true || this.m_isNextGacha == true ) return;

				SoundManager.Play( 278, -1, 100, false );	//Play NO SE
				this.m_isEnd = true;
			});

			if( SingletonBehaviour<Tutorial>.Instance.IsTutorialStep( TutorialStep.ASSETS_DOWNLOAD ) )
			{
				SingletonBehaviour<Tutorial>.Instance.SetTapFingerAnime( ButtonGo_yes, new Vector3( 0, 0, -1 ), "Gacha", 0, 0, "Default" );
			}

			GameObject ButtonGo_no		= okImageBg.transform.FindChild( "ButtonGo" ).gameObject;
			// The button under YesImageBg requests another draw through m_isNextGacha.
			ButtonGo_no.GetComponent<Button>().onClick.AddListener( () =>
			{
				if( this.m_isEnd == true ) return;

				SoundManager.Play( 275, -1, 100, false );	//Play OK SE
				this.SetIsNextGacha( true );
			});

			if( SingletonBehaviour<Tutorial>.Instance.IsTutorialStep( TutorialStep.ASSETS_DOWNLOAD ) )
			{
				//チュートリアル中はもう一回ガチャできないように
				ButtonGo_no.GetComponent<Button>().interactable = false;
			}

			this.m_gachaYesNoBase = gachaYesNoBase;

			// レアリティが最低レアのフェイクガチャ
			if( this.m_isFake == true )
			{
				// Stretched to the full window by zero offsets and moved above every sibling.
				GameObject clearWall = Instantiate( SingletonBehaviour<ResourceManager>.Instance.Load( "ClearWall", typeof( GameObject ), "Gacha" ) ) as GameObject;
				clearWall.transform.SetParent( mainWindow.transform );
				clearWall.GetComponent<RectTransform>().anchoredPosition	= Vector2.zero;
				clearWall.GetComponent<RectTransform>().offsetMax			= Vector2.zero;
				clearWall.GetComponent<RectTransform>().offsetMin			= Vector2.zero;
				clearWall.transform.SetAsLastSibling();

				// Restarts the fake sequence timing from zero.
				this.m_fakeTimer = 0.0f;
			}

			// 新規獲得
			if( this.m_isNew > 0 )
			{
				GameObject obj = Instantiate( SingletonBehaviour<ResourceManager>.Instance.Load( "GachaSingleNew", typeof( GameObject ), "Gacha" ) ) as GameObject;
				obj.transform.SetParent( mainWindow.transform );
				obj.GetComponent<RectTransform>().anchoredPosition = new Vector2( 200.0f, 220.0f );
			}

			// ヘッダパロメータ
			this.m_headerParamBase = this.gameObject.transform.FindChild( "MainWindow/HeaderParamBase" ).gameObject;
			// Kept hidden while it is adjusted and switched on again near the end of setup.
			this.m_headerParamBase.SetActive( false );
			// フッタパラメータ
			this.m_footerParamBase = this.gameObject.transform.FindChild( "MainWindow/FooterParamBase" ).gameObject;
			this.m_footerParamBase.SetActive( false );
			Vector2 pos_footorParam = this.m_footerParamBase.GetComponent<RectTransform>().anchoredPosition;
			pos_footorParam.y = 70.0f;
			this.m_footerParamBase.GetComponent<RectTransform>().anchoredPosition = pos_footorParam;

			GameObject battleCharaView = this.m_footerParamBase.transform.FindChild( "BattleCharaView" ).gameObject;
			if( SingletonBehaviour<Tutorial>.Instance.IsTutorialStep( TutorialStep.GACHA ) )
			{
				// キャラビューを消す
				battleCharaView.SetActive( false );
			}

			// お気に入りロックボタン消す
			GameObject favoriteLockButton = this.m_footerParamBase.transform.FindChild( "Mask/HScrollView/Containts/Param1/FavoriteLockButton" ).gameObject;
			favoriteLockButton.SetActive( false );
			// エリア能力ボタン消す
			GameObject areaAbilityButton = this.m_footerParamBase.transform.FindChild( "Mask/HScrollView/Containts/Param1/AreaAbilityButton" ).gameObject;
			areaAbilityButton.SetActive( false );

			GameObject textHeader		= this.gameObject.transform.FindChild( "MainWindow/HeaderBase/HeaderBase/TextHeader" ).gameObject;
			textHeader.GetComponent<Text>().text = string.Empty;

			// An item number of 0 or below skips the image load and rarity setup, and the prefab's
			// image stays active.
			if( this.m_itemNo > 0 )
			{
				// カードから Detail 取る
				int id = this.m_itemNo;
				CardDetail cardDetail = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find( id );

				// Hidden until LoadSprite assigns the loaded sprite and shows it again.
				this.m_gachaCharaDetailImage.SetActive( false );
				// 画像
				SingletonBehaviour<ResourceManager>.Instance.LoadAsync( cardDetail.ImageBaseName + "_large", typeof( Sprite ), "CharaDetailGacha", LoadSprite
					, this.m_gachaCharaDetailImage
					);

				this.m_rareNo = cardDetail.RareNo;
				this.m_firstRareNo = this.m_rareNo;

				// Rarity 4: the draw gives 0 or 1, and 1 shows rarity 3 first; multi draws keep
				// the true rarity.
				if( this.m_firstRareNo == 4 )
				{
					// キャラ演出演出高度４以上
					int down = Random.Range( 0, 2 );
					if( this.m_isMultiGacha == true )
					{
						down = 0;
					}
					if( down > 0 )
					{
						this.m_firstRareNo--;
					}
				}
				else if( this.m_firstRareNo == 5 )
				{
					// ガチャ最高レアリティ
					int down = Random.Range( 0, 3 );
					if( this.m_isMultiGacha == true )
					{
						down = 0;
					}
					if( down > 1 )
					{
						this.m_firstRareNo = this.m_firstRareNo - 2;
					}
					else if( down > 0 )
					{
						this.m_firstRareNo--;
					}
				}
			}

			GameObject ButtonGoArea	= this.m_gachaYesNoBase.transform.FindChild( "ButtonBase/OKImageBg" ).gameObject;
			GameObject YesArea		= this.m_gachaYesNoBase.transform.FindChild( "ButtonBase/YesImageBg" ).gameObject;
			GameObject NoArea		= this.m_gachaYesNoBase.transform.FindChild( "ButtonBase/NoImageBg" ).gameObject;

			// The OK area stays hidden after setup; in a fake draw the other two are hidden as
			// well, so no button is shown.
			ButtonGoArea.SetActive( false );

			this.m_headerParamBase.SetActive( true );
			this.m_footerParamBase.SetActive( true );

			if( this.m_isFake == true )
			{
				NoArea.SetActive( false );
				YesArea.SetActive( false );
			}
			else
			{
				NoArea.SetActive( true );
				YesArea.SetActive( true );
			}

			// Set before the switch below, so the wait step also runs in this same frame.
			this.m_step = GACHA_STEP.GACHA_WAIT;
			this.m_isInit = true;
		}

		// 現在のステップに応じて処理を分岐する
		switch( this.m_step )
		{
		case GACHA_STEP.GACHA_WAIT:
			if( this.m_isFake == true )
			{
				// Shake offsets: both lists hold ten entries, so one index from Random.Range(0,
				// 10), which is 0 to 9, picks an x and a y.
				List<float> randList = new List<float>();
				randList.Add( 1.0f ); randList.Add( -1.0f ); randList.Add( 0.5f ); randList.Add( 0.0f );
				randList.Add( 1.0f ); randList.Add( -1.0f ); randList.Add( 0.5f ); randList.Add( 0.0f ); randList.Add( -0.5f ); randList.Add( -0.5f );

				List<float> randList2 = new List<float>();
				randList2.Add(  0.5f ); randList2.Add( 0.0f ); randList2.Add( -0.5f );
				randList2.Add(  0.5f ); randList2.Add( 0.0f ); randList2.Add( -0.5f );
				randList2.Add(  1.0f ); randList2.Add( -1.0f );
				randList2.Add(  1.0f ); randList2.Add( -1.0f );

				// At 1.5 s the fake result ends by itself; the sounds play only in the frame where
				// m_isEnd first becomes true.
				if( this.m_fakeTimer >= 1.5f )
				{
					if( this.m_isEnd == false )
					{
						SoundManager.Play( "SE_GA_WHITE_OUT", -1, 100, false );
						SoundManager.Play( "SE_GA_PURU_PURU", -1, 100, false );
					}
					this.m_isEnd = true;
				}

				// The amplitude grows with time: at 2.0 s the factor is (2.0 - 1.0) * 10 = 10, so
				// index 0 moves x by 10 and y by 5.
				if( this.m_fakeTimer > 1.5f &&
					this.m_shakeTimer >= 0.02f	)
				{
					int rand = Random.Range( 0, 10 );
					float x = randList[rand] * (this.m_fakeTimer - 1.0f) * 10.0f;
					float y = randList2[rand] * (this.m_fakeTimer - 1.0f) * 10.0f;

					Vector2 pos = this.m_gachaCharaDetailImage.GetComponent<RectTransform>().anchoredPosition;
					pos.x = 0.0f + x;;
					// Offsets are applied around the rest point (0, 15), not added to the previous
					// shake.
					pos.y = 15.0f + y;

					this.m_gachaCharaDetailImage.GetComponent<RectTransform>().anchoredPosition = pos;
					this.m_shakeTimer = 0.0f;
				}

				this.m_shakeTimer += Time.deltaTime;
				// The timer stops just past 2.5 s, which caps the factor at about 15.
				if( this.m_fakeTimer <= 2.5f )
				{
					this.m_fakeTimer += Time.deltaTime;
				}
			}
			else
			{
				// Runs once because m_isTempEnd is set first; the alert carries this single item
				// number.
				if( this.m_isTempEnd == false && this.m_isTemp == true )
				{
					this.m_isTempEnd = true;

					GameObject messageWindow = CommonAlert.Show( LocalizedString.Get( "gachaResultTemp" ), CommonAlert.CA_YES, null, null, null, "O K", string.Empty );
					Alert.SetGachaResult( new List<int>() { m_itemNo }, messageWindow );
				}

				if( this.m_isTemp == true )
				{
					// In multi draws the OK tap ends the result; single draws end only through the
					// NoImageBg button.
					if( this.m_isTempEnd == true && this.m_isMultiGacha == true && this.m_isNext == true )
					{
						this.m_isEnd = true;
					}
				}
				else
				{
					if( this.m_isMultiGacha == true && this.m_isNext == true )
					{
						this.m_isEnd = true;
					}
				}
			}
			break;
		}
	}
	

	/// <summary>
	/// 画像ロード
	/// </summary>
	/// <param name="_parameter">ロードパラメータ</param>
	void LoadSprite( LoadParameter _parameter )
	{
		// On failure, a result that is not a sprite, or a missing target, the method does nothing
		// and the image stays hidden.
		if( _parameter.IsFailed == false )
		{
			var sprite = _parameter.ResultObject as Sprite;
			if( sprite == null )
			{
				return;
			}

			// Data is the image object passed as the last argument to LoadAsync.
			var image = _parameter.Data as GameObject;
			if( image == null )
			{
				return;
			}

			image.GetComponent<Image>().sprite = sprite;
			image.SetActive( true );
		}
	}

	/// <summary>
	/// 破棄処理
	/// </summary>
	void OnDestroy()
	{
		// Runs only while the manager still exists, and releases every asset loaded under
		// CharaDetailGacha.
		if( SingletonBehaviour<ResourceManager>.Instance != null )
		{
			// アセット解放
			SingletonBehaviour<ResourceManager>.Instance.Unload( "CharaDetailGacha" );
		}
	}
}
