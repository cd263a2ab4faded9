/*
 * Shows the result of a multi-character gacha: up to ten character icons, plus a parameter area
 * for the selected character with its stats, style levels, large image and battle animation.
 * Callers must call AddCharaIcon, and optionally SetFirstSelect, before Start runs, because Start
 * reads the icon list and the first-selection serial. Callers then poll IsEnd, IsNextGacha and
 * IsFake. Each frame, Update turns icon touch flags into a selection change, blinks the outlines,
 * slides the image in and replays the battle animation every three seconds. When any added
 * character is change-flagged, the end and more buttons are hidden, ClearWall is shown, and the
 * flagged icon shakes until an effect loads over it and IsEnd turns true.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PRIROVEL;
using PRIROVEL.Engine;
using PRIROVEL.CharaDetail;

/// <summary>
/// マルチガチャの結果画面
/// </summary>
public class GachaMultiResult : MonoBehaviour
{
	/// <summary>
	/// キャラアイコンオブジェクトクラス
	/// </summary>
	class IconObject
	{
		/// <summary>
		/// キャラフレーム
		/// </summary>
		private GameObject m_charaFrame;
		/// <summary>
		/// アイテム番号
		/// </summary>
		private int m_itemNo;
		/// <summary>
		/// NEWフラグ
		/// </summary>
		private int m_isNew;
		/// <summary>
		/// フェイクかどうか
		/// </summary>
		private bool m_isChange;
		/// <summary>
		/// タッチフラグ
		/// </summary>
		private bool m_isTouch;
		/// <summary>
		/// The full result record is kept so the long-press handler can pass its stats and style
		/// data to the detail dialog.
		/// </summary>
		private Gacha.gachaChara m_gachaChara;

		#region Property
		public int ItemNo { get { return m_itemNo; } set { m_itemNo = value; } }
		public int IsNew { get { return m_isNew; } set { m_isNew = value; } }
		public bool IsChange { get { return m_isChange; } set { m_isChange = value; } }
		public bool IsTouch { get { return m_isTouch; } set { m_isTouch = value; } }
		public Gacha.gachaChara GachaChara { get { return m_gachaChara; } set { m_gachaChara = value; } }
		#endregion Property

		/// <summary>
		/// オブジェクト生成処理
		/// </summary>
		/// <param name="parent">親</param>
		/// <param name="gachaChara">ガチャキャラクター情報</param>
		public void Create(GameObject parent, Gacha.gachaChara gachaChara)
		{
			m_gachaChara = gachaChara;
			ItemNo = gachaChara.ItemNo;
			IsNew = gachaChara.IsNew;
			IsChange = gachaChara.IsChange;
			// キャラフレーム生成
			m_charaFrame = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("CharaFrame", typeof(GameObject), "Gacha")) as GameObject;
			m_charaFrame.transform.SetParent(parent.transform);
			m_charaFrame.GetComponent<CharaFrame>().SetParamItemNo(0, ItemNo, "imageData.", 0, "Gacha");
			// IsNew is an int: any positive value marks the frame as new, while zero or less
			// leaves it unmarked.
			if (IsNew > 0)
			{
				m_charaFrame.GetComponent<CharaFrame>().SetNew();
			}
			m_charaFrame.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
			// A click only raises IsTouch, and the owning screen's Update consumes it, so the
			// selection changes on the next Update. Clicks on a change-flagged icon are ignored.
			m_charaFrame.GetComponent<Button>().onClick.AddListener(() =>
			{
				if (m_isChange)
				{
					return;
				}
				IsTouch = true;
			});
			// m_gachaChara is read when the press fires, so assigning GachaChara later changes
			// which record the dialog shows.
			m_charaFrame.GetComponent<CharaFrame>().onLongPress.AddListener(() => { openCharaDetail(m_gachaChara); });
			m_charaFrame.GetComponent<CharaFrame>().EnableLongPress(true);
			if (gachaChara.IsTemp)
			{
				m_charaFrame.GetComponent<CharaFrame>().SetTeamp(true);
			}
			else
			{
				m_charaFrame.GetComponent<CharaFrame>().SetTeamp(false);
			}
		}
        /// <summary>
        /// 選択状態にする
        /// </summary>
		public void SetSelect()
		{
			// The outline colour set here is overwritten every frame, because Update pushes the
			// blink colour through SetSelectColor.
			m_charaFrame.GetComponent<CharaFrame>().SetSelect(0, new Color(1f, 1f, 1f));
		}
        /// <summary>
        /// 選択状態解除
        /// </summary>
		public void DeleteSelect()
		{
			m_charaFrame.GetComponent<CharaFrame>().DeleteSelect();
		}
        /// <summary>
        /// キャラ詳細ウィンドウを開く
        /// </summary>
		private void openCharaDetail(Gacha.gachaChara gachaChara)
		{
			// Change-flagged icons never open the detail dialog, which matches the click guard in
			// Create.
			if (m_isChange)
			{
				return;
			}
			int hp = gachaChara.Hp;
			int atk = gachaChara.Attack;
			int rkv = gachaChara.Recover;
			int upHp = gachaChara.LimitbreakHp;
			int upAtk = gachaChara.LimitbreakAttack;
			int upRkv = gachaChara.LimitbreakRecover;
			
			PRIROVEL.CharaDetail.CharaDetail.OpenDialog(gachaChara.ItemNo, gachaChara.CardLevel, gachaChara.SpecialAttackLevel,
				gachaChara.Style1No, gachaChara.Style1Lv, gachaChara.Style2No, gachaChara.Style2Lv,
				hp, atk, rkv, upHp, upAtk, upRkv, false, false, false, (UnityAction)null, true);
		}
        /// <summary>
        /// 縁取りを設定する
        /// </summary>
        /// <param name="c">縁取りの色</param>
		public void SetSelectColor(Color c)
		{
			m_charaFrame.GetComponent<CharaFrame>().SetSelectColor(c);
		}
        /// <summary>
        /// キャラフレームを返す
        /// </summary>
        /// <returns>キャラフレーム</returns>
		public GameObject GetCharaFrame()
		{
			// The screen reads and rewrites this frame's anchored position to shake the
			// change-flagged icon.
			return m_charaFrame;
		}
	}

	/// <summary>
	/// キャラパラメータの位置（X座標）
	/// </summary>
	const float CHARA_PARAM_X = 0f;
	/// <summary>
	/// 進化最大スキルレベルパラメータの位置（X座標）
	/// </summary>
	const float EVOL_PARAM_X = 70f;
	/// <summary>
	/// 初期スキルレベル情報の位置（X座標）
	/// </summary>
	const float STYLE_PARAM_X = -280f;
	/// <summary>
	/// 横向きキャラアニメーションの位置（X座標）
	/// </summary>
	const float BATTLECHARA_PARAM_X = -300f;
	/// <summary>
	/// キャラ立ち絵画像の位置
	/// </summary>
	const float CHARA_IMAGE_POS_X = 0f;
	/// <summary>
	/// NEW画像の位置（X座標）
	/// </summary>
	const float NEW_POS_X = 194f;
	/// <summary>
	/// 移動用の位置（X座標）
	/// </summary>
	const float MOVE_POS_X = 200f;
	/// <summary>
	/// 点滅の速さ
	/// </summary>
	const float FLICK_SPEED = 1f;

	/// <summary>
	/// 自動アクションの間隔
	/// </summary>
	private const float animeTime = 3f;

	#region Local Variables

	/// <summary>
	/// This is created by LoadEffect on the change-flagged icon's slot; loadGachaEffect destroys
	/// any existing one before requesting a new one.
	/// </summary>
	private SpriteStudio m_gachaEffect;
	/// <summary>
	/// 結果画面のウィンドウ
	/// </summary>
	GameObject m_window;
	/// <summary>
	/// 結果画面のベース
	/// </summary>
	GameObject m_bgBase1;
	/// <summary>
	/// 結果画面のベース
	/// </summary>
	GameObject m_bgBase2;
	/// <summary>
	/// キャラパラメータ
	/// </summary>
	GameObject m_charaParam;
	/// <summary>
	/// 進化最大スキルレベルパラメータ
	/// </summary>
	GameObject m_evolParam;
	/// <summary>
	/// 初期スキルレベル情報
	/// </summary>
	GameObject m_styleParam;
	/// <summary>
	/// NEW画像
	/// </summary>
	GameObject m_newImage;
	/// <summary>
	/// キャラ立ち絵
	/// </summary>
	GameObject m_charaImage;

	/// <summary>
	/// This battle animation view is hidden while the character detail dialog is open, and it is
	/// replayed through goAction.
	/// </summary>
	GameObject m_battleCharaView;
	/// <summary>
	/// キャラ立ち絵の横位置
	/// </summary>
	float m_inPosX;
	/// <summary>
	/// キャラアイコンリスト
	/// </summary>
	List<IconObject> m_iconObjectList;
	/// <summary>
	/// 閉じるフラグ
	/// </summary>
	bool m_isEnd;
	/// <summary>
	/// The more button sets this flag and it never clears; once it is set, the end button ignores
	/// clicks.
	/// </summary>
	bool m_isNextGacha;
	/// <summary>
	/// フェイクフラグ
	/// </summary>
	bool m_isChange;
	/// <summary>
	/// フェイク演出タイマー
	/// </summary>
	float m_fakeTimer;
	/// <summary>
	/// 揺れアニメタイマー
	/// </summary>
	float m_shakeTimer;
	/// <summary>
	/// Set once Update has found the change-flagged icon and stored its rest position, so that
	/// search runs only once.
	/// </summary>
	bool m_isInit;
	/// <summary>
	/// フェイクのインデックス
	/// </summary>
	int m_fakeIndex;
	/// <summary>
	/// 最初に表示するキャラ
	/// </summary>
	long m_firstSelectSerial;
	/// <summary>
	/// With white as the base, the outline oscillates between white/1.5 and white*1.5 on every
	/// channel, alpha included.
	/// </summary>
	private Color m_preColor;
	private float m_flickTime;
	/// <summary>
	/// This is the rest position of the shaking icon; each shake offset is added to it instead of
	/// piling up frame after frame.
	/// </summary>
	private Vector2 m_fakePos = Vector2.zero;
	/// <summary>
	/// Index of the selected icon. It is -1 until Start selects one, and stays -1 if the
	/// first-selection serial matches no icon.
	/// </summary>
	private int m_select = -1;
	/// <summary>
	/// Seconds since the last goAction; when it reaches animeTime (3 s), Update replays the
	/// animation.
	/// </summary>
	private float m_autoActionTimer;
	/// <summary>
	/// Makes the temporary-character alert show at most once per screen.
	/// </summary>
	private bool m_isTempEnd;

	#endregion Local Variabless

	#region Public Function
	/// <summary>
	/// キャラアイコンを表示する
	/// </summary>
	/// <param name="index">インデックス</param>
	/// <param name="gachaChara">ガチャキャラクター情報</param>
	public void AddCharaIcon(int index, Gacha.gachaChara gachaChara)
	{
		// The list is created here, not in Start, so icons can be added before Start runs; Start
		// also needs at least one call here, or the list is still null.
		if (m_iconObjectList == null)
		{
			m_iconObjectList = new List<IconObject>();
		}
		// Indexes 0 to 9 map to the children IconBase0 to IconBase9. Higher indexes are dropped,
		// and Update assumes list position equals slot index, so calls must run in order from 0.
		if (index >= 10)
		{
			return;//１０キャラ以上は出ないのでポジションがない。
		}
		// The flag only ever turns on, so one change-flagged character puts the whole screen into
		// the fake sequence.
		if (gachaChara.IsChange)
		{
			m_isChange = gachaChara.IsChange;
		}
		GameObject IconBaseImage = transform.FindChild("ImageBgMask/BgBase2/BgBase1/IconBaseImage").gameObject;
		GameObject IconBase = IconBaseImage.transform.FindChild("IconBase" + index).gameObject;

		IconObject iconObj = new IconObject();
		iconObj.Create(IconBase, gachaChara);
		m_iconObjectList.Add(iconObj);
	}

	/// <summary>
	/// 最初に表示するキャラを設定
	/// </summary>
	/// <param name="serial">キャラごとに一意に付与されるキャラクターシリアル</param>
	public void SetFirstSelect(long serial)
	{
		// Zero means no preference, in which case Start selects the first icon.
		m_firstSelectSerial = serial;
	}

	/// <summary>
	/// 画面を閉じたかどうか
	/// </summary>
	public bool IsEnd() {
		return m_isEnd;
	}
	public bool IsNextGacha() {
		return m_isNextGacha;
	}
	/// <summary>
	/// フェイクかどうかを返す
	/// </summary>
	/// <returns>フェイクかどうか</returns>
	public bool IsFake()
	{
		return m_isChange;
	}
	#endregion Public Function

	#region Unity Function
	/// <summary>
	/// 初期処理
	/// </summary>
	private void Start()
	{
		m_window = this.gameObject;
		m_bgBase1 = transform.FindChild("ImageBgMask/BgBase2/BgBase1").gameObject;
		m_bgBase2 = transform.FindChild("ImageBgMask/BgBase2").gameObject;

		// The window and BgBase1 start their animations together; BgBase1's completion calls
		// subCallBack, which then animates BgBase2.
		m_window.GetComponent<WindowAnimation>().PosStartAnimation(null, 0);// 枠
		m_bgBase1.GetComponent<WindowAnimation>().PosStartAnimation(new UnityAction(subCallBack), 0);
		//フラッシュ用
		m_preColor = Color.white;
		m_flickTime = 0;

		GameObject paramBase = transform.FindChild("Mask/ParamBase").gameObject;

		//キャラ情報関連
		GameObject obj = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("CharaParam", typeof(GameObject), "Gacha")) as GameObject;
		obj.transform.SetParent(paramBase.transform);
		m_charaParam = obj;
		m_charaParam.SetActive(false);

		obj = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("EvolParam", typeof(GameObject), "Gacha")) as GameObject;
		obj.transform.SetParent(paramBase.transform);
		m_evolParam = obj;
		m_evolParam.SetActive(false);

		obj = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("StyleParam", typeof(GameObject), "Gacha")) as GameObject;
		obj.transform.SetParent(paramBase.transform);
		m_styleParam = obj;
		m_styleParam.SetActive(false);

		obj = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("BattleCharaView", typeof(GameObject), "Gacha")) as GameObject;
		obj.transform.SetParent(paramBase.transform);
		m_battleCharaView = obj;
		m_battleCharaView.SetActive(false);

		m_charaImage = paramBase.transform.FindChild("CharaImageMask/CharaImage").gameObject;
		m_charaImage.SetActive(false);

		m_newImage = paramBase.transform.FindChild("NewImage").gameObject;
		m_newImage.SetActive(false);

		// 終了ボタン
		GameObject endButton = m_bgBase1.transform.FindChild("PlateBase/ButtonBase/EndImageBg/Button").gameObject;
		// In fake mode the whole end container is hidden and no listener is added; the screen is
		// closed by Update's fake sequence instead.
		if (m_isChange)
		{
			GameObject yesImage = m_bgBase1.transform.FindChild("PlateBase/ButtonBase/EndImageBg").gameObject;
			yesImage.SetActive(false);
		}
		else
		{
			endButton.GetComponent<Button>().onClick.AddListener(
			() =>
			{
				// Once either flag is set, the end button does nothing, so end and more cannot
				// both be chosen by clicks.
				if (m_isEnd || m_isNextGacha)
				{
					return;
				}
				SoundManager.Play(278, -1);
				m_isEnd = true;
			});
		}
		// フェイク判定ボタン
		GameObject clearWall = transform.FindChild("ClearWall").gameObject; 
		if (m_isChange)
		{
			clearWall.SetActive(true);
		}
		else
		{
			clearWall.SetActive(false);
		}

		// 次へボタン
		GameObject moreButton = m_bgBase1.transform.FindChild("PlateBase/ButtonBase/MoreImageBg/Button").gameObject;
		if (m_isChange)
		{
			GameObject moreImage = m_bgBase1.transform.FindChild("PlateBase/ButtonBase/MoreImageBg").gameObject;
			moreImage.SetActive(false);
		}
		else
		{
			moreButton.GetComponent<Button>().onClick.AddListener(
			() =>
			{
				// Only m_isEnd is checked here, so repeated presses after choosing more just play
				// the sound again and keep the flag set.
				if (m_isEnd)
				{
					return;
				}
				SoundManager.Play(275, -1);
				m_isNextGacha = true;
			});
		}
		GameObject moreImageText = moreButton.transform.FindChild("Text").gameObject;
		moreImageText.GetComponent<Text>().text = LocalizedString.Get("moreGachaButton");
		
		GameObject endImageText = endButton.transform.FindChild("Text").gameObject;
		endImageText.GetComponent<Text>().text = LocalizedString.Get("gachaNo");

		// During the asset-download tutorial step, the more button is disabled and a tap-finger
		// animation points at the end button.
		if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.ASSETS_DOWNLOAD))
		{
			moreButton.GetComponent<Button>().interactable = false;

			SingletonBehaviour<Tutorial>.Instance.SetTapFingerAnime(
				endButton, new Vector3(0, 0, -1), "Gacha", 0, 0, "Default");
		}

		// The image starts offset by 200 to the right; Update slides it to 0 at 1000 units per
		// second, which takes about 0.2 s.
		m_inPosX = MOVE_POS_X;
		setPosAll();
		if (m_iconObjectList.Count > 0)
		{
			if (m_firstSelectSerial == 0)
			{
				// With a single result no outline is drawn, but that character's parameters are
				// still shown.
				if (m_iconObjectList.Count > 1)//１キャラの選択をなくす
				{
					m_iconObjectList[0].SetSelect();
				}
				m_select = 0;
				setCharaParam(m_iconObjectList[0].GachaChara);
			}
			else
			{
				// Every icon whose serial matches is selected, and the last match sets m_select;
				// with no match nothing is shown until the user taps an icon.
				int loop = 0;
				foreach (IconObject iconObj in m_iconObjectList)
				{
					if (iconObj.GachaChara._Serial == m_firstSelectSerial)
					{
						iconObj.SetSelect();
						m_select = loop;
						setCharaParam(iconObj.GachaChara);
					}
					loop++;
				}
			}
		}

		GameObject headerText = m_window.transform.FindChild("HeaderBase/HeaderBase/TextHeader").gameObject;
		headerText.GetComponent<Text>().text = LocalizedString.Get("titleGacha");

		// 流れるテキスト
		GameObject marquee = m_window.transform.FindChild("HeaderBase/MarqueeBase/Marquee").gameObject;
		marquee.GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.Gacha_Gacha));
	}

	/// <summary>
	/// コールバック関数
	/// </summary>
	void subCallBack()
	{
		// Chains the second background animation after BgBase1 finishes, so the two bases animate
		// one after the other.
		m_bgBase2.GetComponent<WindowAnimation>().PosStartAnimation(new UnityAction(startCallBack), 0);
	}
	/// <summary>
	/// コールバック関数
	/// </summary>
	void startCallBack() {
	}
		/// <summary>
	/// キャラクターパラメータを表示する
	/// </summary>
	/// <param name="gachaChara">ガチャキャラクター情報</param>
	private void setCharaParam(Gacha.gachaChara gachaChara)
	{
		// The slide offset is reset before any checks, so each new selection slides the image in
		// again. A null record, ItemNo 0 or a missing card entry leaves the previous display in
		// place.
		m_inPosX = MOVE_POS_X;
		if (gachaChara == null)
		{
			return;
		}
		int iId = gachaChara.ItemNo;
		if (gachaChara.ItemNo == 0)
		{
			return;
		}
		CardDetail dt = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find(iId);
		if (dt == null)
		{
			return;
		}
		m_charaParam.GetComponent<CharaParam>().SetParam(iId);
		m_charaParam.SetActive(true);

		m_evolParam.GetComponent<EvolParam>().SetParam(iId);

		m_styleParam.GetComponent<StyleParam>().SetParam(gachaChara.Style1No, gachaChara.Style1Lv, gachaChara.Style2No, gachaChara.Style2Lv, "Gacha");
		m_styleParam.SetActive(true);

		string imgfile = dt.ImageBaseName + "_large";
		// The image stays hidden until LoadSprite gets the new sprite, so the previous character's
		// picture does not show while loading.
		m_charaImage.SetActive(false);
		SingletonBehaviour<ResourceManager>.Instance.LoadAsync(imgfile, typeof(Sprite), "Gacha", LoadSprite, m_charaImage);

		if (gachaChara.IsNew > 0)
		{
			m_newImage.SetActive(true);
		}
		else
		{
			m_newImage.SetActive(false);
		}
		string dssfile = dt.DssBaseName;
		m_battleCharaView.GetComponent<BattleCharaView>().ActorSetUp(dssfile, iId, "GachaChara", goAction);
		m_battleCharaView.SetActive(true);
	}
	void goAction()
	{
		// Resetting the timer after MoveAnime pushes the next automatic replay three seconds
		// later.
		m_battleCharaView.GetComponent<BattleCharaView>().MoveAnime();
		m_autoActionTimer = 0f;
	}
	/// <summary>
	/// スプライトを読み込んで設定する
	/// </summary>
	private void LoadSprite(LoadParameter p)
	{
		// A failed load, a non-sprite result or a missing target object leaves the image hidden.
		if (!p.IsFailed)
		{
			Sprite sprite = p.ResultObject as Sprite;
			if (sprite == null) {
				return;
			}
			GameObject obj = p.Data as GameObject;
			if (obj == null) {
				return;
			}
			obj.GetComponent<Image>().sprite = sprite;
			obj.SetActive(true);
		}
	}
	/// <summary>
	/// 更新処理
	/// </summary>
	void Update()
	{
		// Runs on the first Update in fake mode. It moves the flagged icon's IconBase to last
		// sibling so it draws above the others; if several are flagged, the last one wins.
		if (!m_isInit && m_isChange)
		{
			int loop = 0;
			foreach (IconObject iconObj in m_iconObjectList)
			{
				if (iconObj.IsChange)
				{
					GameObject IconBaseImage = transform.FindChild("ImageBgMask/BgBase2/BgBase1/IconBaseImage").gameObject;
					GameObject IconBase = IconBaseImage.transform.FindChild("IconBase" + loop).gameObject;
					IconBase.transform.SetAsLastSibling();
					m_fakeIndex = loop;
				}
				loop++;
			}
			// The rest position is stored after the search, and the shake offsets are measured
			// from it.
			m_fakePos = m_iconObjectList[m_fakeIndex].GetCharaFrame().GetComponent<RectTransform>().anchoredPosition;
			m_isInit = true;
		}
		if (m_isChange && m_isInit)
		{
			// At 1.5 s, the effect request and both sounds fire only on the frame m_isEnd first
			// turns true, because it stays true afterwards.
			if (m_fakeTimer >= 1.5f)
			{
				if (!m_isEnd)
				{
					loadGachaEffect();
				}
				if (!m_isEnd)
				{
					SoundManager.Play("SE_GA_WHITE_OUT");
					SoundManager.Play("SE_GA_PURU_PURU");
				}
				m_isEnd = true;
			}
			// Shaking starts strictly after 1.5 s and moves the icon at most once every 0.02 s.
			if (m_fakeTimer > 1.5f && m_shakeTimer >= 0.02f)
			{
				List<float> NPosX = new List<float>();
				NPosX.Add(1.0f);
				NPosX.Add(-1.0f);
				NPosX.Add(0.5f);
				NPosX.Add(0.0f);
				NPosX.Add(1.0f);
				NPosX.Add(-1.0f);
				NPosX.Add(0.5f);
				NPosX.Add(0.0f);
				NPosX.Add(-0.5f);
				NPosX.Add(-0.5f);

				List<float> NPosY = new List<float>();
				NPosY.Add(0.5f);
				NPosY.Add(0.0f);
				NPosY.Add(-0.5f);
				NPosY.Add(0.5f);
				NPosY.Add(0.0f);
				NPosY.Add(-0.5f);
				NPosY.Add(1.0f);
				NPosY.Add(-1.0f);
				NPosY.Add(1.0f);
				NPosY.Add(-1.0f);
				// Random.Range with int bounds excludes the maximum, so this picks one of the ten
				// offset pairs.
				int rand = Random.Range(0, 10);
				// Amplitude grows with time: at a timer of 2.0 and an entry of 1.0 the offset is
				// 1.0 × 1.0 × 10 = 10 units, topping out near 15 units.
				float xpos = NPosX[rand] * (m_fakeTimer - 1f) * 10;
				float ypos = NPosY[rand] * (m_fakeTimer - 1f) * 10;
				Vector2 pos = m_iconObjectList[m_fakeIndex].GetCharaFrame().GetComponent<RectTransform>().anchoredPosition;
				pos.x = m_fakePos.x + xpos;
				pos.y = m_fakePos.y + ypos;
				m_iconObjectList[m_fakeIndex].GetCharaFrame().GetComponent<RectTransform>().anchoredPosition = pos;
				m_shakeTimer = 0f;

			}
			m_shakeTimer += Time.deltaTime;
			// The timer stops growing once it passes 2.5, so the shake keeps its largest amplitude
			// from then on.
			if (m_fakeTimer <= 2.5f)
			{
				m_fakeTimer += Time.deltaTime;
			}
		}

		// In fake mode this block never runs, so the temporary-character alert is shown only for
		// normal results.
		if (!m_isTempEnd && !m_isChange)
		{
			m_isTempEnd = true;

			List<int> list = new List<int>();
			foreach(IconObject iconObj in m_iconObjectList) {
				if (iconObj.GachaChara.IsTemp)
				{
					list.Add(iconObj.ItemNo);
				}
			}
			if (list.Count > 0)
			{
				// The alert receives the ItemNo of every temporary character in the result.
				GameObject alert = CommonAlert.Show(LocalizedString.Get("gachaResultTemp"), CommonAlert.CA_YES, null, null, null, "O K", string.Empty);
				Alert.SetGachaResult(list, alert);
			}
		}
		int count = 0;
		foreach(IconObject iconObj in m_iconObjectList)
		{
			// Every icon gets the same blink colour each frame, so all outlines pulse in step.
			iconObj.SetSelectColor(getBlinkColor());
			if (iconObj.IsTouch)
			{
				// Touching the icon that is already selected changes nothing.
				if (m_select != count)
				{
					m_select = count;
					SoundManager.Play(275, -1);
					iconObj.IsTouch = false;
					setCharaParam(iconObj.GachaChara);
					// All outlines and touch flags are cleared before the new icon is reselected.
					// If several icons were touched in the same frame, the first one in list order
					// wins.
					foreach (IconObject iObj in m_iconObjectList)
					{
						iObj.DeleteSelect();
						iObj.IsTouch = false;
					}
					m_autoActionTimer = 0f;
					iconObj.SetSelect();
				}
			}
			count++;
		}
		// The battle view is hidden while the detail dialog is open and shown again once the
		// dialog is closed.
		if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
		{
			m_battleCharaView.SetActive(false);
		}
		else
		{
			m_battleCharaView.SetActive(true);
		}

		// Positions are reapplied every frame so that changes to m_inPosX move the image.
		setPosAll();

		// キャラ立ち絵の移動
		if (m_inPosX > 0)
		{
			// Example: starting at 200 with a 0.016 s frame, the offset drops by 16 per frame and
			// is clamped at 0.
			m_inPosX -= Time.deltaTime * 1000;
			if (m_inPosX < 0)
			{
				m_inPosX = 0;
			}
		}
		m_flickTime += Time.deltaTime * FLICK_SPEED;
		m_autoActionTimer += Time.deltaTime;
		if (m_autoActionTimer >= animeTime)
		{
			goAction();
		}
	}
	/// <summary>
	/// 位置情報を更新
	/// </summary>
	private void setPosAll()
	{
		m_charaParam.GetComponent<RectTransform>().anchoredPosition = new Vector2(CHARA_PARAM_X, 30f);
		m_evolParam.GetComponent<RectTransform>().anchoredPosition = new Vector2(EVOL_PARAM_X, 0+340f);
		m_styleParam.GetComponent<RectTransform>().anchoredPosition = new Vector2(STYLE_PARAM_X, 0+260f);
		m_battleCharaView.GetComponent<RectTransform>().anchoredPosition = new Vector2(BATTLECHARA_PARAM_X, -65f);
		// Only the character image's X uses a changing value (m_inPosX); every other element sits
		// at a fixed position.
		m_charaImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0+m_inPosX, CHARA_IMAGE_POS_X);
		m_newImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(NEW_POS_X, 0+245f);
	}
	/// <summary>
	/// 選択状態の縁取りの点滅情報を計算して返す
	/// </summary>
	/// <returns>選択状態の縁取りの点滅情報</returns>
	private Color getBlinkColor()
	{
		// PingPong(t, 1) rises from 0 to 1 and falls back over two seconds. At t = 0.5 each
		// channel is about 1.08, halfway between 0.667 and 1.5.
		return (Color.Lerp(m_preColor / 1.5f, m_preColor * 1.5f, Mathf.PingPong(m_flickTime, 1)));
	}
	/// <summary>
	/// ガチャエフェクトを読み込む
	/// </summary>
	private void loadGachaEffect()
	{
		// Any previous effect is destroyed first, so at most one effect hangs under the icon
		// slots.
		if (m_gachaEffect != null)
		{
			Destroy(m_gachaEffect.gameObject);
			m_gachaEffect = null;
		}
		if (m_gachaEffect == null)
		{
			string resFileName = "gacharesult";
			Hashtable ht = new Hashtable();
			ht.Add("name", resFileName + ".dss");
			// The Hashtable carries the ".dss" file name through the asynchronous load to
			// LoadEffect.
			SingletonBehaviour<ResourceManager>.Instance.LoadAsync(resFileName, typeof(SpriteStudio), "GachaMovie", LoadEffect, ht);
		}
	}
	/// <summary>
	/// ガチャエフェクトを読み込んで設定する
	/// </summary>
	private void LoadEffect(LoadParameter _parameter)
	{
		if (_parameter.IsFailed)
		{
			return;
		}

		Hashtable o = _parameter.Data as Hashtable;
		if (o == null)
		{
			return;
		}
		string resFileName = o["name"].ToString();
		// ダウンロード完了処理
		SpriteStudio dss = SpriteStudio.Create(resFileName, (int)ToolSetting.RenderLayer.GACHA_MODEL, true, "GachaMovie");
		if (dss == null)
		{
			return;
		}
		m_gachaEffect = dss;
		GameObject IconBaseImage = transform.FindChild("ImageBgMask/BgBase2/BgBase1/IconBaseImage").gameObject;
		// The effect is parented at the local origin of the change-flagged icon's slot, found
		// through m_fakeIndex, so it plays over that icon.
		GameObject IconBase = IconBaseImage.transform.FindChild("IconBase" + m_fakeIndex).gameObject;
		m_gachaEffect.transform.SetParent(IconBase.transform);
		m_gachaEffect.transform.localPosition = Vector3.zero;
	}
	#endregion Unity Function
}
