/*
 * Shows a takeover dialog under the Canvas, built from a prefab, where the player enters a friend
 * ID and password. OK checks the ID's format and sends an "inheritance" request; Close or the back
 * key discards the window. applyAccount saves the account the server returns through AppRequest.
 * inheritanceCallBack then offers a retry, shows the error, or closes the window and runs the
 * caller's success action. tapGard blocks a second send while a request is in flight. onDestroy
 * clears every reference so that Show can build a new window.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;
using GameRequest;

/// <summary>
/// 引き継ぎウインドウ
/// The player enters the friend ID and the takeover password set on the old device; on success
/// the account the server returns is stored and the caller's callback runs.
/// </summary>
public class InheritanceWindow : SingletonBehaviour<InheritanceWindow>
{
	/// <summary>
	/// The same tag loads the prefab in Show and unloads it in onDestroy, so the two must match.
	/// </summary>
	private const string resourceTag = "InheritanceWindow";

	GameObject window = null;

	UnityAction successCall = null;

	/// <summary>
	/// Set when a request is sent and cleared in inheritanceCallBack; while it is true, taps on OK
	/// and the back key are ignored.
	/// </summary>
	bool tapGard = false;

	InputField idInputField = null;
	InputField passwordInputField = null;

	/// <summary>
	/// Also tears the window down if the singleton itself is destroyed while the window is open.
	/// </summary>
	protected override void OnDestroy()
	{
		this.onDestroy();
		base.OnDestroy();
	}

	/// <summary>表示</summary>
	public void Show(UnityAction _successCall)
	{
		// If a window already exists, this second Show is ignored and the first caller's success
		// action is kept.
		if (this.CheckEnable()) {
			return;
		}

		this.tapGard = false;
		this.successCall = _successCall;

		GameObject canvas = GameObject.Find("Canvas");
		this.window = GameObject.Instantiate(ResourceManager.Instance.LoadDirect("InheritanceWindow", typeof(GameObject), resourceTag)) as GameObject;
		this.window.transform.SetParent(canvas.transform, false);

		Transform bg = this.window.transform.FindChild("ImageBg");
		bg.FindChild("Title").GetComponent<Text>().text = LocalizedString.Get("userTakeOver");
		bg.FindChild("Message").GetComponent<Text>().text = LocalizedString.Get("inheritanceMessage");
		bg.FindChild("ButtonYes/Text").GetComponent<Text>().text = LocalizedString.Get("ok");
		bg.FindChild("ButtonNo/Text").GetComponent<Text>().text = LocalizedString.Get("close");

		RectTransform rect = this.window.GetComponent<RectTransform>();
		// Zero offsets stretch the window over its parent's anchor area.
		rect.offsetMax = Vector2.zero;
		rect.offsetMin = Vector2.zero;

		this.idInputField = bg.FindChild("IDParent").GetComponent<InputField>();
		this.passwordInputField = bg.FindChild("PasswordParent").GetComponent<InputField>();
		this.idInputField.text = string.Empty;
		this.passwordInputField.text = string.Empty;

		bg.FindChild("ButtonYes").GetComponent<Button>().onClick.AddListener(() => {
			SoundManager.Play(282, -1, 100, false, false);
			this.inheritanceRequest(false);
		});
		bg.FindChild("ButtonNo").GetComponent<Button>().onClick.AddListener(() => {
			SoundManager.Play(283, -1, 100, false, false);
			this.onDestroy();
		});

		bg.GetComponent<WindowAnimation>().ScaleStartAnimation(null);
	}

	void retryInheritanceRequest()
	{
		this.inheritanceRequest(true);
	}

	/// <summary>
	/// _retry is only passed through to AppRequest.Send; the retry alert calls this with true
	/// through retryInheritanceRequest.
	/// </summary>
	void inheritanceRequest(bool _retry)
	{
		string friendID = this.idInputField.text.Trim();
		string password = this.passwordInputField.text.Trim();

		string reason = string.Empty;
		// A badly formed friend ID gets an alert with the reason, but an empty password is ignored
		// without any message.
		if (!FindFriend.CheckFriendID(friendID, out reason)) {
			CommonAlert.Show(reason, CommonAlert.CA_YES);
			return;
		}
		if (password.Length <= 0) {
			return;
		}
		// 通信中は受け付けない
		if (this.tapGard) {
			return;
		}
		this.tapGard = true;

		Hashtable param = new Hashtable();
		param["friendCode"] = friendID;
		param["password"] = password;
		// Two handlers are passed: the static applyAccount stores the account and uses no window
		// state, and inheritanceCallBack updates the window.
		AppRequest.Send("inheritance", param, applyAccount, this.inheritanceCallBack, null, _retry);
	}

	/// <summary>
	/// 引き継いだアカウントを端末に保存する
	/// </summary>
	static void applyAccount(RequestParameter _parameter)
	{
		Dictionary<string, object> result = AppRequest.GetResult(_parameter);
		// With no result, nothing is stored on the device.
		if (result == null) {
			return;
		}
		// Adding string.Empty turns each object into a string, and a null value becomes an empty
		// string.
		SingletonBehaviour<AppRequest>.Instance.SetAccount(result["userloginId"] + string.Empty, result["friendCode"] + string.Empty, result["password"] + string.Empty);
	}

	void inheritanceCallBack(RequestParameter _parameter)
	{
		// The guard is released first, so a retry or a new tap is accepted whatever the outcome.
		this.tapGard = false;

		if (AppRequestHandling.IsForceMoving(_parameter, () => this.onDestroy())) {
			return;
		}

		if (_parameter.IsFailed) {
			if (_parameter.EnableRetry) {
				string message = string.Format(LocalizedString.Get("errorMessageRetry"), _parameter.UserError);
				// Choosing yes resends the same ID and password with retry set to true.
				CommonAlert.Show(message, CommonAlert.CA_YESNO, this.retryInheritanceRequest, null, null, string.Empty, string.Empty);
			} else {
				CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);
			}
			return;
		}

		// The action is copied before onDestroy sets successCall to null, so it can still be
		// called afterwards.
		UnityAction call = this.successCall;
		this.onDestroy();
		if (call != null) {
			call();
		}
	}

	/// <summary>有効確認</summary>
	public bool CheckEnable()
	{
		// Unity's bool conversion of the window also treats an object that has been destroyed but
		// not yet nulled as absent.
		if (this.window) {
			return true;
		}
		return false;
	}

	/// <summary>BackButton要否: Back closes the window; the title stays.</summary>
	public bool IsBackPress()
	{
		// While a request is in flight Back does nothing; the method returns false in every case.
		if (!this.tapGard) {
			SoundManager.Play(283, -1, 100, false, false);
			this.onDestroy();
		}
		return false;
	}

	/// <summary>破棄</summary>
	public void onDestroy()
	{
		// A second call finds window null and returns, so it is harmless to call this more than
		// once.
		if (null == this.window) {
			return;
		}
		ResourceManager.Instance.Unload(resourceTag);
		Destroy(this.window);
		this.window = null;
		this.successCall = null;
		this.idInputField = null;
		this.passwordInputField = null;
	}
}
