using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// フレンド検索ポップアップ
/// The player types a friend ID; a valid ID is searched on the server and the player found is
/// offered a friend request (InviteFriendAlert).
/// </summary>
public static class FindFriend
{
	private const string resourceTag = "FindFriend";

	private static GameObject window = null;
	private static bool isButtonActive = true;

	public static void Show()
	{
		if (CheckEnable()) {
			return;
		}
		isButtonActive = true;

		GameObject canvas = GameObject.Find("Canvas");
		window = Object.Instantiate(ResourceManager.Instance.LoadDirect("FindFriend", typeof(GameObject), resourceTag)) as GameObject;
		window.transform.SetParent(canvas.transform, false);

		window.transform.FindChild("ImageBg/Title").GetComponent<Text>().text = LocalizedString.Get("titleFindFriend");
		window.transform.FindChild("ImageBg/FriendIDParent").GetComponent<InputField>().text = string.Empty;

		RectTransform rt = window.GetComponent<RectTransform>();
		rt.offsetMax = Vector2.zero;
		rt.offsetMin = Vector2.zero;

		// 検索
		window.transform.FindChild("ImageBg/ButtonSearch").GetComponent<Button>().onClick.AddListener(() => {
			if (!isButtonActive) {
				return;
			}
			SoundManager.Play(275, -1, 100, false, false);
			string friendID = window.transform.FindChild("ImageBg/FriendIDParent").GetComponent<InputField>().text;
			string reason = string.Empty;
			if (!CheckFriendID(friendID, out reason)) {
				CommonAlert.Show(reason, CommonAlert.CA_YES);
				return;
			}
			isButtonActive = false;
			GameRequest.Friend.SearchCmd(friendID, receiveSearch);
		});

		// 閉じる
		window.transform.FindChild("ImageBg/ButtonClose").GetComponent<Button>().onClick.AddListener(() => {
			SoundManager.Play(278, -1, 100, false, false);
			onDestroy();
		});

		window.transform.FindChild("ImageBg").GetComponent<WindowAnimation>().ScaleStartAnimation(null);
	}

	/// <summary>
	/// Checks the form of a friend ID (digits only, not the player's own); _reason is the text to
	/// show when it is not valid.
	/// </summary>
	public static bool CheckFriendID(string _friendID, out string _reason)
	{
		_reason = string.Empty;
		string id = (_friendID == null) ? string.Empty : _friendID.Trim();

		if (id.Length <= 0) {
			_reason = LocalizedString.Get("friendIdEmpty");
			return false;
		}
		foreach (char c in id) {
			if (c < '0' || c > '9') {
				_reason = LocalizedString.Get("friendIdInvalid");
				return false;
			}
		}
		if (id == SingletonBehaviour<GameRequest.AppRequest>.Instance.FriendCode) {
			_reason = LocalizedString.Get("friendIdSelf");
			return false;
		}
		return true;
	}

	private static void receiveSearch(RequestParameter _parameter)
	{
		isButtonActive = true;
		if (GameRequest.AppRequestHandling.IsForceMoving(_parameter, onDestroy)) {
			return;
		}
		if (_parameter.IsFailed) {
			CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES);
			return;
		}

		Dictionary<string, object> result = _parameter.Response["result"] as Dictionary<string, object>;
		if (result == null) {
			return;
		}
		HelperClass helper = HelperClass.CreateFromJSON(result);
		// No and back close the alert themselves (OnClose, with its back button); a sent request closes it as they do
		InviteFriendAlert.Show(helper, InviteFriendAlert.OnClose, null, null);
	}

	public static bool CheckEnable()
	{
		return (bool)window;
	}

	public static void onDestroy()
	{
		if (window == null) {
			return;
		}
		ResourceManager.Instance.Unload(resourceTag);
		GameObject.Destroy(window);
		window = null;
	}
}
