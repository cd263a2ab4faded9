/*
 * Runs the player information screen. Start binds the buttons, fills the labels and, in
 * takeover-only mode, hides the window and opens the password popup. Only one popup exists at a
 * time; Update polls it, destroys it once it reports closed, and then either refreshes the labels
 * or closes the whole screen. OnClose releases resources and the scene under resourceTag and then
 * calls Menu.PopupCallback.
 */
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;

/// <summary>
/// プレイヤー情報画面 (PlayerParameterシーン)
/// Shows the player's name, comment and ID with buttons that open PlayerParameterPopup (the
/// "PlayerParameterPopupBase" prefab on AlertCanvas) to change the name or the comment or to set the
/// takeover password. OnInheritance before the scene loads opens the password entry at once, and
/// the screen closes with it.
/// </summary>
public class PlayerParameter : PFScene
{
	private const string resourceTag = "PlayerParameter";

	private const int NAME_LIMIT = 10;			// 名前の文字数上限
	private const int COMMENT_LIMIT = 30;		// コメントの文字数上限
	private const int PASSWORD_LIMIT = 16;		// パスワードの文字数上限
	private const int PASSWORD_SMALL = 8;		// パスワードの文字数下限

	/// <summary>
	/// Static, so it can be set before the scene exists; Start copies it into isInheritanceOnly and
	/// clears it, so it affects only the next opening.
	/// </summary>
	private static bool isInheritanceRequest = false;

	private PlayerParameterPopup popup = null;
	private bool isInheritanceOnly = false;

	/// <summary>
	/// 引き継ぎ設定から開く
	/// </summary>
	public static void OnInheritance()
	{
		isInheritanceRequest = true;
	}

	public override void Start()
	{
		this.isInheritanceOnly = isInheritanceRequest;
		isInheritanceRequest = false;

		Transform param = this.transform.FindChild("Window/Parameter");
		param.FindChild("NameButton").GetComponent<Button>().onClick.AddListener(() => {
			this.openPopup(PlayerParameterPopup.POPUP_MODE.MODE_NAME);
		});
		param.FindChild("CommentButton").GetComponent<Button>().onClick.AddListener(() => {
			this.openPopup(PlayerParameterPopup.POPUP_MODE.MODE_COMMENT);
		});
		param.FindChild("InheritanceButton").GetComponent<Button>().onClick.AddListener(() => {
			this.openPopup(PlayerParameterPopup.POPUP_MODE.MODE_INHERITANCE);
		});
		this.transform.FindChild("ButtonClose").GetComponent<Button>().onClick.AddListener(() => {
			// Close does nothing while a popup is open; the popup has to close first.
			if (this.popup != null) {
				return;
			}
			SoundManager.Play(278, -1, 100, false, false);
			OnClose();
		});

		this.updateParam();

		if (this.isInheritanceOnly) {
			// In takeover-only mode the main window is hidden, so only the popup shows.
			this.transform.FindChild("Window").gameObject.SetActive(false);
			this.openPopup(PlayerParameterPopup.POPUP_MODE.MODE_INHERITANCE);
		}
	}

	private void updateParam()
	{
		Transform param = this.transform.FindChild("Window/Parameter");
		param.FindChild("Name").GetComponent<Text>().text = PlayerParameterCache.GetPlayerName();
		param.FindChild("Comment").GetComponent<Text>().text = PlayerParameterCache.GetComment();
		param.FindChild("PlayerID").GetComponent<Text>().text = SingletonBehaviour<GameRequest.AppRequest>.Instance.FriendCode;
	}

	private void openPopup(PlayerParameterPopup.POPUP_MODE _mode)
	{
		// A press while a popup is open does nothing, sound included.
		if (this.popup != null) {
			return;
		}
		SoundManager.Play(275, -1, 100, false, false);

		GameObject canvas = GameObject.Find("AlertCanvas");
		// The prefab is loaded with resourceTag, the same tag OnClose passes to Unload.
		GameObject obj = Instantiate(ResourceManager.Instance.Load("PlayerParameterPopupBase", typeof(GameObject), resourceTag)) as GameObject;
		obj.transform.SetParent(canvas.transform, false);
		this.popup = obj.GetComponent<PlayerParameterPopup>();

		switch (_mode) {
		case PlayerParameterPopup.POPUP_MODE.MODE_NAME:
			// Name and comment popups open with an empty string, not the current value.
			this.popup.SetParam(LocalizedString.Get("paramNameTitle"), string.Empty, NAME_LIMIT, _mode);
			break;
		case PlayerParameterPopup.POPUP_MODE.MODE_COMMENT:
			this.popup.SetParam(LocalizedString.Get("paramCommentTitle"), string.Empty, COMMENT_LIMIT, _mode);
			break;
		// Any other mode sets up the password entry with a length of 8 to 16 characters.
		default:
			this.popup.SetInheritance(LocalizedString.Get("paramPasswordExplain"), LocalizedString.Get("paramPasswordTitle"), LocalizedString.Get("paramPasswordConfirm"), PASSWORD_LIMIT, PASSWORD_SMALL);
			break;
		}
	}

	public override void Update()
	{
		if (this.popup == null) {
			return;
		}
		// The popup only reports that it has closed; this screen destroys it.
		if (!this.popup.IsClose()) {
			return;
		}
		Destroy(this.popup.gameObject);
		this.popup = null;

		if (this.isInheritanceOnly) {
			OnClose();
			return;
		}
		// Re-reads name, comment and ID, so a change made in the popup shows on the screen.
		this.updateParam();
	}

	public static void OnClose()
	{
		// Static, so it can run without an instance; it releases resources and then the scene
		// under the same tag before notifying Menu.
		SingletonBehaviour<ResourceManager>.Instance.Unload(resourceTag);
		SingletonBehaviour<PFSceneManager>.Instance.UnloadScene(resourceTag);
		Menu.PopupCallback();
	}
}
