using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
using GameRequest;
using Xunit;

public class FriendTests
{
	/// <summary>Opens the screen from the field map's menu (whose state is static: a test before may have left a screen open).</summary>
	static void fromMenu(string _scene)
	{
		Menu.OnClose();
		GameSession.Tap("MOUI/MenuButton");
		GameSession.Tap("MOUI/Icons/" + _scene);
	}

	const string FriendRows = "Window/ImageBgMask/BgBase2/BgBase1/HelperListBase/ImageScrollView/ScrollRect/PanelBase";

	/// <summary>The names on the shown rows of the friend list, sorted.</summary>
	static List<string> rows(GameObject _list)
	{
		List<string> names = new List<string>();
		foreach (Transform row in _list.transform.Find(FriendRows))
		{
			if (row.gameObject.activeSelf) names.Add(row.Find("HeaderImage/NameText").GetComponent<Text>().text);
		}
		names.Sort(string.CompareOrdinal);
		return names;
	}

	static GameObject row(GameObject _list, string _name)
	{
		foreach (Transform row in _list.transform.Find(FriendRows))
		{
			if (row.gameObject.activeSelf && row.Find("HeaderImage/NameText").GetComponent<Text>().text == _name) return row.gameObject;
		}
		return null;
	}

	/// <summary>Taps a row's button, YES on the question, then OK on the answer; the list is drawn again.</summary>
	static void confirm(GameObject _list, string _name, string _button, string _done)
	{
		GameSession.Tap(row(_list, _name), _button);
		GameSession.TapAlert();
		GameSession.Until(() => GameSession.AlertText() == LocalizedString.Get(_done));
		GameSession.TapAlert();
		EngineHost.Step(2);
	}

	[Fact]
	public void AReceivedRequestIsAcceptedThenTheFriendIsRemoved()
	{
		using (GameSession session = new GameSession())
		{
			session.SignIn();
			GameSession.OpenMap();
			fromMenu("FriendList");
			GameSession.Until(() => GameSession.Scene("FriendList") != null && rows(GameSession.Scene("FriendList")).Count > 0);
			GameObject list = GameSession.Scene("FriendList");

			// まさお has sent a request: the list opens on the received requests.
			Assert.Equal(new List<string> { "まさお" }, rows(list));
			confirm(list, "まさお", "Buttons/ApprovalFriendButton", "textAcceptFriend");
			Assert.Equal(FRIEND_STATUS.FRIEND, session.Server.Player.FindOther("11111112").FriendStatus);
			Assert.Empty(rows(list));

			GameSession.Tap(list, "PlateBase/FriendListButtonBG/Button");
			EngineHost.Step(2);
			Assert.Equal(new List<string> { "たけし", "ひろし", "まさお" }, rows(list));
			confirm(list, "まさお", "Buttons/DeleteFriendButton", "textRemoveFriend");
			Assert.Equal(FRIEND_STATUS.NONE, session.Server.Player.FindOther("11111112").FriendStatus);
			Assert.Equal(new List<string> { "たけし", "ひろし" }, rows(list));
		}
	}

	[Fact]
	public void AnInviteCodeIsCheckedAcceptedOnceAndTheRequestSentToItsPlayerShowsUnderPending()
	{
		using (GameSession session = new GameSession())
		{
			session.SignIn();
			GameSession.OpenMap();
			fromMenu("InviteFriend");
			EngineHost.Step(5);
			GameObject invite = GameSession.Scene("InviteFriend");
			InputField code = invite.transform.Find("Window/ImageBgMask/BgBase2/BgBase1/ImageFrame/InviteIDBase/InviteCode/FriendIDParent").GetComponent<InputField>();
			const string Send = "Window/ImageBgMask/BgBase2/BgBase1/ImageFrame/InviteIDBase/InviteCode/ButtonBG/Button";

			// A malformed code is refused before any request.
			code.text = "1111111x";
			GameSession.Tap(invite, Send);
			EngineHost.Step(30);
			Assert.Equal(string.Empty, session.Server.Player.InvitedBy);
			Assert.Null(GameSession.LastAlert());

			code.text = "11111113";
			GameSession.Tap(invite, Send);
			GameSession.Until(() => GameSession.AlertText() == LocalizedString.Get("textInviteSccess"));
			GameSession.TapAlert();
			// The inviter is found and offered a friend request.
			GameSession.Until(() => GameSession.Scene("InviteFriendAlert") != null);
			EngineHost.Step(5);
			GameSession.Tap(GameSession.Scene("InviteFriendAlert"), "ImageBg/ButtonParent/ImageYesBack/ButtonYes");
			GameSession.Until(() => GameSession.AlertText() == LocalizedString.Get("textClaimedFriend"));
			GameSession.TapAlert();

			Assert.Equal("11111113", session.Server.Player.InvitedBy);
			Assert.False(invite.transform.Find("Window/ImageBgMask/BgBase2/BgBase1/ImageFrame/InviteIDBase/InviteCode").gameObject.activeSelf);
			Assert.Equal("招待コードは入力済みです。", GameSession.Run(cb => Invite.GetInviteCmd("11111114", cb)).UserError);

			GameSession.Tap("InviteFriend/ButtonClose");
			GameSession.Until(() => GameSession.Scene("InviteFriend") == null);
			fromMenu("FriendList");
			GameSession.Until(() => GameSession.Scene("FriendList") != null && rows(GameSession.Scene("FriendList")).Count > 0);
			GameSession.Tap(GameSession.Scene("FriendList"), "PlateBase/ClaimedListButtonBG/Button");
			EngineHost.Step(2);
			Assert.Equal(new List<string> { "ゆうき" }, rows(GameSession.Scene("FriendList")));
		}
	}

	/// <summary>Opens the name (or comment) popup of the profile and types _text into it (the end of the edit included).</summary>
	static GameObject type(GameObject _profile, string _button, string _text)
	{
		GameSession.Tap(_profile, "Window/Parameter/" + _button);
		EngineHost.Step(1);
		GameObject popup = GameSession.Child("AlertCanvas", "PlayerParameterPopupBase");
		EngineHost.Step(20);
		Assert.True(EngineHost.Type("AlertCanvas/" + popup.name + "/PlayerParameterPopup/TextParent/Text1Parent", _text));
		EngineHost.Step(2);
		return popup;
	}

	static void ok(GameObject _popup)
	{
		GameSession.Tap(_popup, "PlayerParameterPopup/ButtonParent/ImageBack/ButtonOK");
		GameSession.Until(() => _popup == null);
	}

	[Fact]
	public void TheProfileNameAndCommentAreChangedAndReadBackWhileTooLongOrEmptyInputIsRefused()
	{
		using (GameSession session = new GameSession())
		{
			session.SignIn();
			GameSession.OpenMap();
			SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("PlayerParameter");
			EngineHost.Step(2);
			GameObject profile = GameSession.Scene("PlayerParameter");
			Text name = profile.transform.Find("Window/Parameter/Name").GetComponent<Text>();
			Assert.Equal("Tester", name.text);

			ok(type(profile, "NameButton", "しんいち"));
			Assert.Equal("しんいち", session.Server.Player.Name);
			Assert.Equal("しんいち", name.text);

			ok(type(profile, "CommentButton", "よろしくお願いします"));
			Assert.Equal("よろしくお願いします", session.Server.Player.Comment);
			Assert.Equal("よろしくお願いします", profile.transform.Find("Window/Parameter/Comment").GetComponent<Text>().text);

			// Eleven characters: cut to ten with the "overMoji" alert.
			GameObject popup = type(profile, "NameButton", "あいうえおかきくけこさ");
			Assert.Equal(string.Format(LocalizedString.Get("overMoji"), 10), GameSession.AlertText());
			GameSession.TapAlert();
			Assert.Equal("あいうえおかきくけこ", popup.transform.Find("PlayerParameterPopup/TextParent/Text1Parent").GetComponent<InputField>().text);
			// Empty: OK goes off, and a tap sends nothing.
			Assert.True(EngineHost.Type("AlertCanvas/" + popup.name + "/PlayerParameterPopup/TextParent/Text1Parent", string.Empty));
			EngineHost.Step(2);
			Assert.False(popup.transform.Find("PlayerParameterPopup/ButtonParent/ImageBack/ButtonOK").GetComponent<Button>().interactable);
			GameSession.Tap(popup, "PlayerParameterPopup/ButtonParent/ImageBack/ButtonOK");
			EngineHost.Step(30);
			Assert.Equal("しんいち", session.Server.Player.Name);
		}
	}

	/// <summary>Opens the settings as the menu does, taps the stamina reminder toggle, then OK and YES.</summary>
	static void switchStaminaReminder()
	{
		fromMenu("AppSetting");
		EngineHost.Step(2);
		GameSession.Tap("AppSetting/StaminaToggle");
		GameSession.Tap("AppSetting/DecideBtn");
		Assert.Equal("変更を保存しますか?", GameSession.AlertText());
		GameSession.TapAlert();
		GameSession.Until(() => GameSession.Scene("AppSetting") == null);
	}

	[Fact]
	public void TheStaminaReminderIsRegisteredForTheTimeToFullAndRemovedWhenSwitchedOff()
	{
		using (GameSession session = new GameSession())
		{
			session.Server.Player.Stamina = 10;
			session.SignIn();
			GameSession.OpenMap();

			switchStaminaReminder();
			Assert.Equal("1", SingletonBehaviour<LocalCache>.Instance.Get("AppSet_Stamina").ToString());
			// 20 short of 30, 180 seconds each
			Assert.InRange(PushNotification.Instance.Registered[1].Seconds, 3590, 3600);

			switchStaminaReminder();
			Assert.Equal("0", SingletonBehaviour<LocalCache>.Instance.Get("AppSet_Stamina").ToString());
			Assert.False(PushNotification.Instance.Registered.ContainsKey(1));
		}
	}

	[Fact]
	public void NoStaminaReminderIsRegisteredWhenStaminaIsAlreadyFull()
	{
		using (GameSession session = new GameSession())
		{
			session.SignIn();
			GameSession.OpenMap();

			switchStaminaReminder();

			Assert.Equal("1", SingletonBehaviour<LocalCache>.Instance.Get("AppSet_Stamina").ToString());
			Assert.Empty(PushNotification.Instance.Registered);
		}
	}

	[Fact]
	public void TheTermsOfUseLoadInTheWebViewFromTheServersPage()
	{
		using (GameSession session = new GameSession())
		{
			session.SignIn();
			GameSession.OpenMap();
			SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("UserPolicy");
			EngineHost.Step(2);

			GameSession.Tap(GameSession.Scene("UserPolicy"), "Base/ImageBgMask/BgBase2/BgBase1/LinkScrollView/Content/ApplicationButton");
			Assert.NotNull(GameSession.Scene("WebViewController"));
			WebView view = GameObject.Find("WebViewObject(Clone)").GetComponent<WebView>();
			GameSession.Until(() => !view.Loading);

			Assert.Equal(session.Server.BaseUrl + "page/Application", view.Url);
			Assert.Contains("<title>Application</title>", view.Html);
		}
	}

	[Fact]
	public void TheSupportPageOpensWithTheKeyTheServerGives()
	{
		using (GameSession session = new GameSession())
		{
			session.SignIn();
			GameSession.OpenMap();

			WebViewController.OpenWebView(WebViewController.Mode.SupportFromMenu, null, null);
			GameSession.Until(() => GameObject.Find("WebViewObject(Clone)") != null);
			WebView view = GameObject.Find("WebViewObject(Clone)").GetComponent<WebView>();
			GameSession.Until(() => !view.Loading);

			string key = session.Server.Player.UserloginId + "-" + SingletonBehaviour<ApplicationInfomation>.Instance.ApplicationVersion;
			Assert.Equal(session.Server.BaseUrl + "page/Support?key=" + key, view.Url);
			Assert.Contains("<title>Support</title>", view.Html);
		}
	}
}
