using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;

/// <summary>
/// メニュー(MOUIシーン)
/// The slide-out menu over the field map. Its icons open the menu screens; the screens talk to it
/// through the static members (touch locks, back button, the icon of the open screen, the end of
/// their start animation).
/// </summary>
public class Menu : PFScene
{
	public enum SET_MENU_ICON
	{
		ICON_SET_CLOSE = 0,		// 閉じる(画面なし)
		ICON_SET_TEAM,			// 編成
		ICON_MERGE,				// 強化
		ICON_EVOLUTION,			// 進化
		ICON_SELL,				// 売却
		ICON_ITEM,				// アイテム
		ICON_LIBRARY,			// ライブラリ
		ICON_FRIENDLIST,		// フレンド
		ICON_INVITE,			// 招待
		ICON_AREA_ABILITY,		// エリアボーナス
		ICON_SETTING,			// 設定
		ICON_PLAYER,			// プレイヤー情報
	}

	/// <summary>
	/// Scene opened by each icon, indexed by SET_MENU_ICON.
	/// </summary>
	private static readonly string[] iconScenes = {
		string.Empty,
		"SetTeam",
		"Merge",
		"Evolution",
		"Sell",
		"Item",
		"Library",
		"FriendList",
		"InviteFriend",
		"AreaAbilityTop",
		"AppSetting",
		"PlayerParameter",
	};

	/// <summary>
	/// The screens that show the back button, the one opened over another first, and how each closes.
	/// </summary>
	private static readonly string[] backScenes = { "FriendParameter", "Gacha", "Evolution", "SetTeam", "Mission", "Umehoshi", "GiftsFrame", "EpisodeList" };
	private static readonly UnityEngine.Events.UnityAction[] backCloses = { FriendParameter.OnClose, Gacha.OnClose, Evolution.OnClose, SetTeam.OnClose, Mission.OnClose, Umehoshi.OnClose, Gifts.OnClose, EpisodeList.OnClose };

	private static Menu instance = null;

	private static bool isInvalidTouch = false;
	private static bool isInvalidTouchBlack = false;
	private static bool isInvalidTouchPopup = false;
	private static bool isTutorialBlack = false;
	private static bool isBackVisible = false;
	private static bool isEnd = false;
	private static int noChangePlate = 0;
	private static float slideX = 0.0f;
	private static SET_MENU_ICON menuIcon = SET_MENU_ICON.ICON_SET_CLOSE;

	private bool isOpen = false;
	private Vector3 basePosition;

	void Awake()
	{
		instance = this;
		this.basePosition = this.transform.localPosition;
	}

	void Start()
	{
		// メニュー開閉ボタン
		this.transform.FindChild("MenuButton").GetComponent<Button>().onClick.AddListener(() => {
			if (isTouchLocked()) {
				return;
			}
			SoundManager.Play(275, -1, 100, false, false);
			this.setOpen(!this.isOpen);
		});

		// 各画面のアイコン
		for (int i = 1; i < iconScenes.Length; ++i) {
			SET_MENU_ICON icon = (SET_MENU_ICON)i;
			this.transform.FindChild("Icons/" + iconScenes[i]).GetComponent<Button>().onClick.AddListener(() => {
				this.onTapIcon(icon);
			});
		}

		// 戻るボタン: closes the screen that shows it (SetBackVisilbe), the newest first
		this.transform.FindChild("ButtonBack").GetComponent<Button>().onClick.AddListener(() => {
			if (isTouchLocked()) {
				return;
			}
			for (int i = 0; i < backScenes.Length; ++i) {
				if (SingletonBehaviour<PFSceneManager>.Instance.GetScene(backScenes[i]) != null) {
					backCloses[i]();
					return;
				}
			}
		});

		refresh();
	}

	void OnDestroy()
	{
		if (instance == this) {
			instance = null;
		}
	}

	public bool IsOpen()
	{
		return this.isOpen;
	}

	/// <summary>
	/// Opens the screen of an icon; no other opens until it closes (PopupCallback).
	/// </summary>
	private void onTapIcon(SET_MENU_ICON _icon)
	{
		if (isTouchLocked() || menuIcon != SET_MENU_ICON.ICON_SET_CLOSE) {
			return;
		}
		SoundManager.Play(282, -1, 100, false, false);
		this.setOpen(false);

		SetMenuIcon(_icon);
		SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive(iconScenes[(int)_icon]);
	}

	private void setOpen(bool _isOpen)
	{
		this.isOpen = _isOpen;
		this.transform.FindChild("Icons").gameObject.SetActive(_isOpen);
	}

	private static bool isTouchLocked()
	{
		return (isInvalidTouch || isInvalidTouchBlack || isInvalidTouchPopup || isTutorialBlack || isEnd);
	}

	/// <summary>
	/// Shows the static state on the menu object, when the MOUI scene is loaded.
	/// </summary>
	private static void refresh()
	{
		if (instance == null) {
			return;
		}
		Transform root = instance.transform;
		root.FindChild("InvalidTouchBlack").gameObject.SetActive(isInvalidTouchBlack || isTutorialBlack);
		root.FindChild("ButtonBack").gameObject.SetActive(isBackVisible);
		Vector3 pos = instance.basePosition;
		pos.x += slideX;
		root.localPosition = pos;
	}

	public static void SetInvalidTouch(bool _isInvalid)
	{
		isInvalidTouch = _isInvalid;
	}

	public static void SetInvalidTouchBlack(bool _isInvalid)
	{
		isInvalidTouchBlack = _isInvalid;
		refresh();
	}

	public static void SetInvalidTouchPopup(bool _isInvalid)
	{
		isInvalidTouchPopup = _isInvalid;
	}

	public static void SetTutorialBlack(bool _isBlack)
	{
		isTutorialBlack = _isBlack;
		refresh();
	}

	public static void SetBackVisilbe(bool _isVisible)
	{
		isBackVisible = _isVisible;
		refresh();
	}

	/// <summary>
	/// アイコン設定: the screen that is open (ICON_SET_CLOSE: none).
	/// </summary>
	public static void SetMenuIcon(SET_MENU_ICON _icon)
	{
		menuIcon = _icon;
	}

	/// <summary>
	/// 0: nothing changed, 1: the screen has unsaved changes, 2: closed after changes, 3: closed
	/// by the menu.
	/// </summary>
	public static void SetNoChangePlate(int _plate)
	{
		noChangePlate = _plate;
	}

	public static int GetNoChangePlate()
	{
		return noChangePlate;
	}

	public static void SetSlideX(float _x)
	{
		slideX = _x;
		refresh();
	}

	public static void SetEndFlg(bool _isEnd)
	{
		isEnd = _isEnd;
	}

	/// <summary>
	/// 画面の開始アニメーション終了: the screen is ready for touch.
	/// </summary>
	public static void LoadEndCallback()
	{
		SetInvalidTouch(false);
	}

	/// <summary>
	/// 画面を閉じてマップに戻った
	/// </summary>
	public static void PopupCallback()
	{
		SetMenuIcon(SET_MENU_ICON.ICON_SET_CLOSE);
		SetInvalidTouch(false);
		LoadIndicator.Instance.Hide(false);
	}

	/// <summary>
	/// 画面の終了処理: the menu closes with the screen.
	/// </summary>
	public static void GoEnd()
	{
		if (instance != null) {
			instance.setOpen(false);
		}
		SetMenuIcon(SET_MENU_ICON.ICON_SET_CLOSE);
	}

	/// <summary>
	/// Back to the first state, keeping the menu scene.
	/// </summary>
	public static void Reset()
	{
		isInvalidTouch = false;
		isInvalidTouchBlack = false;
		isInvalidTouchPopup = false;
		isTutorialBlack = false;
		isBackVisible = false;
		isEnd = false;
		noChangePlate = 0;
		menuIcon = SET_MENU_ICON.ICON_SET_CLOSE;
		if (instance != null) {
			instance.setOpen(false);
		}
		refresh();
	}

	/// <summary>
	/// メニュー終了 (leaving the field map: title, battle)
	/// </summary>
	public static void OnClose()
	{
		Reset();
		slideX = 0.0f;
	}
}
