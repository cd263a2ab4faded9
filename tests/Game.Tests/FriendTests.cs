/*
 * Drives the friend, invite, mission, profile and settings screens of a signed-in player by taps
 * and typed text, and checks the results in the test server's player record and the client's local
 * cache. Every test first reaches the field map with ToFieldMap, then opens its screen through
 * fromMenu or a map button. The list helpers read only the active rows of the friend list, by
 * their name text, and confirm drives a row's question-and-answer alert pair before the list is
 * read again.
 */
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
	/// <summary>Opens the screen from the field map's menu.</summary>
	static void fromMenu(string _scene)
	{
		// The icon is tapped right after the menu button; this method steps no frame between the
		// two taps.
		GameSession.Tap("MOUI/MenuButton");
		GameSession.Tap("MOUI/Icons/" + _scene);
	}

	/// <summary>
	/// A path relative to the FriendList scene's root, shared by rows and row, so both see the same
	/// set of rows.
	/// </summary>
	const string FriendRows = "Window/ImageBgMask/BgBase2/BgBase1/HelperListBase/ImageScrollView/ScrollRect/PanelBase";

	/// <summary>The names on the shown rows of the friend list, sorted.</summary>
	static List<string> rows(GameObject _list)
	{
		// Only active rows are read, so rows the list keeps hidden never show up in the result.
		List<string> names = new List<string>();
		foreach (Transform row in _list.transform.Find(FriendRows))
		{
			if (row.gameObject.activeSelf) names.Add(row.Find("HeaderImage/NameText").GetComponent<Text>().text);
		}
		// Ordinal order compares code points, so the kana names sort the same under any culture,
		// e.g. たけし, ひろし, まさお.
		names.Sort(string.CompareOrdinal);
		return names;
	}

	/// <summary>
	/// Returns the first active row whose name text matches exactly, or null when there is none.
	/// </summary>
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
		// The first TapAlert answers the question. The second closes the answer alert, and it runs
		// only once that alert's text equals the localized _done message. The two steps after it
		// let the list redraw before rows reads it.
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
			session.ToFieldMap();
			fromMenu("FriendList");
			// Waits for at least one row as well as the scene, because the rows can still be empty
			// just after the scene appears.
			GameSession.Until(() => GameSession.Scene("FriendList") != null && rows(GameSession.Scene("FriendList")).Count > 0);
			GameObject list = GameSession.Scene("FriendList");

			// まさお has sent a request: the list opens on the received requests.
			Assert.Equal(new List<string> { "まさお" }, rows(list));
			confirm(list, "まさお", "Buttons/ApprovalFriendButton", "textAcceptFriend");
			Assert.Equal(3, session.Server.Player.FindOther("11111112").FriendStatus);	// friend, as FriendParameter's PARAM_MODE_FRIEND
			// Once the one received request is accepted, the received list is empty.
			Assert.Empty(rows(list));

			// Switches to the friends tab, which now holds the two existing friends and the one
			// just accepted.
			GameSession.Tap(list, "PlateBase/FriendListButtonBG/Button");
			EngineHost.Step(2);
			Assert.Equal(new List<string> { "たけし", "ひろし", "まさお" }, rows(list));
			confirm(list, "まさお", "Buttons/DeleteFriendButton", "textRemoveFriend");
			// Removal sets the other player's status back to 0.
			Assert.Equal(0, session.Server.Player.FindOther("11111112").FriendStatus);
			Assert.Equal(new List<string> { "たけし", "ひろし" }, rows(list));
		}
	}

	[Fact]
	public void AnInviteCodeIsCheckedAcceptedOnceAndTheRequestSentToItsPlayerShowsUnderPending()
	{
		using (GameSession session = new GameSession())
		{
			session.ToFieldMap();
			fromMenu("InviteFriend");
			EngineHost.Step(5);
			GameObject invite = GameSession.Scene("InviteFriend");
			InputField code = invite.transform.Find("Window/ImageBgMask/BgBase2/BgBase1/ImageFrame/InviteIDBase/InviteCode/FriendIDParent").GetComponent<InputField>();
			const string Send = "Window/ImageBgMask/BgBase2/BgBase1/ImageFrame/InviteIDBase/InviteCode/ButtonBG/Button";

			// A malformed code is refused before any request.
			Assert.True(EngineHost.Type(EngineHost.PathOf(code.gameObject), "1111111x"));
			GameSession.Tap(invite, Send);
			EngineHost.Step(30);
			Assert.Equal(string.Empty, session.Server.Player.InvitedBy);
			Assert.Null(GameSession.LastAlert());

			Assert.True(EngineHost.Type(EngineHost.PathOf(code.gameObject), "11111113"));
			GameSession.Tap(invite, Send);
			// The key is used as it stands in the localized table.
			GameSession.Until(() => GameSession.AlertText() == LocalizedString.Get("textInviteSccess"));
			GameSession.TapAlert();
			// The inviter is found and offered a friend request.
			GameSession.Until(() => GameSession.Scene("InviteFriendAlert") != null);
			EngineHost.Step(5);
			GameSession.Tap(GameSession.Scene("InviteFriendAlert"), "ImageBg/ButtonParent/ImageYesBack/ButtonYes");
			GameSession.Until(() => GameSession.AlertText() == LocalizedString.Get("textClaimedFriend"));
			GameSession.TapAlert();

			Assert.Equal("11111113", session.Server.Player.InvitedBy);
			Assert.Equal(1, session.Server.Player.FindOther("11111113").FriendStatus);	// request sent, PARAM_MODE_TO
			// After a successful invite the code entry is hidden, so a code is accepted only once.
			Assert.False(invite.transform.Find("Window/ImageBgMask/BgBase2/BgBase1/ImageFrame/InviteIDBase/InviteCode").gameObject.activeSelf);

			GameSession.Tap("InviteFriend/ButtonClose");
			GameSession.Until(() => GameSession.Scene("InviteFriend") == null);
			fromMenu("FriendList");
			GameSession.Until(() => GameSession.Scene("FriendList") != null && rows(GameSession.Scene("FriendList")).Count > 0);
			// The pending tab lists the one request sent to the inviter.
			GameSession.Tap(GameSession.Scene("FriendList"), "PlateBase/ClaimedListButtonBG/Button");
			EngineHost.Step(2);
			Assert.Equal(new List<string> { "ゆうき" }, rows(GameSession.Scene("FriendList")));
		}
	}

	// the take-over mission's go button opens the player's parameter screen with its password entry at once
	[Fact]
	public void TheTakeOverMissionSetsThePasswordTypedTwice()
	{
		using (GameSession session = new GameSession())
		{
			session.ToFieldMap();
			GameSession.Tap("FieldMapArea/moveButtonLeft/MissionButton");
			const string List = "ImageBgMask/BgBase2/BgBase1/ShopView/ListBase/ImageScrollView/ScrollRect/PanelBase";
			// Waits for items in the list before switching to the Mission footer tab, then picks
			// the active item by its title text.
			GameSession.Until(() => GameSession.Scene("Mission") != null && GameSession.Scene("Mission").transform.Find(List).childCount > 0);
			GameSession.Tap(GameSession.Scene("Mission"), "ImageBgMask/BgBase2/BgBase1/Footer/Mission/Button");
			Transform item = GameSession.Scene("Mission").transform.Find(List).Cast<Transform>().First(i => i.gameObject.activeSelf && i.Find("Body/Panel/Title/TextBg/Text").GetComponent<Text>().text == "Set a take-over password");
			GameSession.Tap(item.gameObject, "Body/Panel/Link/Button");
			// The popup is opened under AlertCanvas by the item's link button. The test waits for
			// it, then steps twenty frames before typing.
			GameSession.Until(() => GameSession.Child("AlertCanvas", "PlayerParameterPopupBase") != null);
			EngineHost.Step(20);
			GameObject popup = GameSession.Child("AlertCanvas", "PlayerParameterPopupBase");
			// The same password goes into both fields, and two frames are stepped before OK is
			// tapped.
			Assert.True(EngineHost.Type(EngineHost.PathOf(popup) + "/PlayerParameterPopup/TextParent/Text1Parent", "Abc12345"));
			Assert.True(EngineHost.Type(EngineHost.PathOf(popup) + "/PlayerParameterPopup/TextParent2/Text2Parent", "Abc12345"));
			EngineHost.Step(2);
			GameSession.Tap(popup, "PlayerParameterPopup/ButtonParent/ImageBack/ButtonOK");
			GameSession.Until(() => session.Server.Player.InheritPassword == "Abc12345");
		}
	}

	[Fact]
	public void TheMenuOpensThePlayersProfileWhereNameAndCommentChangeButATooLongOrEmptyNameIsRefused()
	{
		using (GameSession session = new GameSession())
		{
			session.ToFieldMap();
			fromMenu("PlayerParameter");
			EngineHost.Step(5);
			const string Popup = "AlertCanvas/PlayerParameterPopupBase(Clone)/PlayerParameterPopup";
			GameSession.Tap("PlayerParameter/Window/Parameter/NameButton");
			EngineHost.Step(20);

			// too long: cut to ten with an alert; empty: OK sends nothing
			Assert.True(EngineHost.Type(Popup + "/TextParent/Text1Parent", "HeroHeroHero"));
			// Twelve characters are typed and the limit is ten, so the alert shows and the field
			// keeps only the first ten, "HeroHeroHe".
			GameSession.Until(() => GameSession.AlertText() == string.Format(LocalizedString.Get("overMoji"), 10));
			GameSession.TapAlert();
			Assert.Equal("HeroHeroHe", EngineHost.FindPath(Popup + "/TextParent/Text1Parent").GetComponent<InputField>().text);
			// With an empty name, OK sends no request, so the server still has the name "Hero".
			Assert.True(EngineHost.Type(Popup + "/TextParent/Text1Parent", string.Empty));
			EngineHost.Step(2);
			GameSession.Tap(Popup + "/ButtonParent/ImageBack/ButtonOK");
			EngineHost.Step(30);
			Assert.Equal("Hero", session.Server.Player.Name);

			// The popup stays open after the refused OK, so the new name is typed into the same
			// field; the wait then lasts until the popup closes.
			Assert.True(EngineHost.Type(Popup + "/TextParent/Text1Parent", "Rename"));
			EngineHost.Step(2);
			GameSession.Tap(Popup + "/ButtonParent/ImageBack/ButtonOK");
			GameSession.Until(() => GameSession.Child("AlertCanvas", "PlayerParameterPopupBase") == null);
			GameSession.Tap("PlayerParameter/Window/Parameter/CommentButton");
			EngineHost.Step(20);
			Assert.True(EngineHost.Type(Popup + "/TextParent/Text1Parent", "Hello"));
			EngineHost.Step(2);
			GameSession.Tap(Popup + "/ButtonParent/ImageBack/ButtonOK");
			GameSession.Until(() => session.Server.Player.Comment == "Hello");
			// Saving the comment leaves the earlier rename in place.
			Assert.Equal("Rename", session.Server.Player.Name);
		}
	}

	/// <summary>Opens the settings as the menu does, taps the stamina reminder toggle, then OK and YES.</summary>
	static void switchStaminaReminder()
	{
		fromMenu("AppSetting");
		EngineHost.Step(2);
		GameSession.Tap("AppSetting/StaminaToggle");
		GameSession.Tap("AppSetting/DecideBtn");
		// The save question's text is checked as shown before YES is tapped; the wait then lasts
		// until the settings scene closes.
		Assert.Equal("変更を保存しますか?", GameSession.AlertText());
		GameSession.TapAlert();
		GameSession.Until(() => GameSession.Scene("AppSetting") == null);
	}

	[Fact]
	public void TheStaminaReminderIsRemovedWhenSwitchedOffAndRegisteredForTheTimeToFullWhenOn()
	{
		using (GameSession session = new GameSession())
		{
			// Stamina is set before ToFieldMap, so the reminder's time-to-full follows from a
			// known value.
			session.Server.Player.Stamina = 10;
			session.ToFieldMap();

			// on from the sign-up: the first tap switches it off, the second on again
			switchStaminaReminder();
			// When the reminder is off, the cache holds "0" and no notification is registered
			// under id 1.
			Assert.Equal("0", SingletonBehaviour<LocalCache>.Instance.Get("AppSet_Stamina").ToString());
			Assert.False(PushNotification.Instance.Registered.ContainsKey(1));

			switchStaminaReminder();
			// When the reminder is on again, the cache holds "1" and id 1 is registered. The time
			// is 20 × 180 = 3600 seconds, and the range down to 3590 allows for seconds already
			// passed.
			Assert.Equal("1", SingletonBehaviour<LocalCache>.Instance.Get("AppSet_Stamina").ToString());
			// 20 short of 30, 180 seconds each
			Assert.InRange(PushNotification.Instance.Registered[1].Seconds, 3590, 3600);
		}
	}
}
