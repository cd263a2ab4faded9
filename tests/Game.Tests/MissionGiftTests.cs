/*
 * Tests the mission and gift screens, both reached by the field map's left-side buttons, with each
 * fact owning a session in a using block. openMission and openGifts wait until their lists are
 * filled, since the lists load after the screen opens. The tests then tap, and they wait with
 * Until on server state, alert text or the Gifts component's IsUpdateNow flag before comparing the
 * server player, the caches and the shown rows. shown reads titles only from active rows, so
 * hidden rows never count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
using GameRequest;
using Xunit;

public class MissionGiftTests
{
	/// <summary>
	/// Path relative to the Mission scene's root, for both Find and the Tap overload that takes an
	/// object.
	/// </summary>
	const string MissionList = "ImageBgMask/BgBase2/BgBase1/ShopView/ListBase/ImageScrollView/ScrollRect/PanelBase";

	/// <summary>The titles of the shown items of a list.</summary>
	static List<string> shown(Transform _list, string _title)
	{
		List<string> titles = new List<string>();
		foreach (Transform item in _list)
		{
			// Inactive rows are skipped, so rows hidden after a receive vanish from the result,
			// and the order stays the hierarchy's order.
			if (item.gameObject.activeSelf) titles.Add(item.Find(_title).GetComponent<Text>().text);
		}
		return titles;
	}

	// Mission from the field map's button, once its list is filled
	static GameObject openMission(GameSession _session)
	{
		FieldMapTests.OpenFieldMap(_session);
		GameSession.Tap("FieldMapArea/moveButtonLeft/MissionButton");
		// The scene is null until it loads, so it is checked before childCount is read.
		GameSession.Until(() => GameSession.Scene("Mission") != null && GameSession.Scene("Mission").transform.Find(MissionList).childCount > 0);
		return GameSession.Scene("Mission");
	}

	// Gifts from the field map's button, once its list is filled
	static Gifts openGifts(GameSession _session)
	{
		FieldMapTests.OpenFieldMap(_session);
		GameSession.Tap("FieldMapArea/moveButtonLeft/PresentButton");
		// Waits for GiftList to hold entries, not just for the scene to exist.
		GameSession.Until(() => GameSession.Scene("GiftsFrame") != null && GameSession.Scene("GiftsFrame").GetComponentInChildren<Gifts>().GiftList.Count > 0);
		return GameSession.Scene("GiftsFrame").GetComponentInChildren<Gifts>();
	}

	[Fact]
	public void MissionShowsTheClearedMissionAndReceivingAllAddsItsReward()
	{
		using (GameSession session = new GameSession())
		{
			// Counting a cleared quest 1 before the screen opens leaves one achieved mission
			// waiting in the list.
			session.Server.Player.CountMission(GameServer.Player.MISSION_QUEST_CLEAR, 1);
			GameObject mission = openMission(session);
			Transform list = mission.transform.Find(MissionList);

			// A cleared mission waits: the screen opens on the achievements, with it alone.
			Assert.Equal(new List<string> { "Clear Quest 1" }, shown(list, "Body/Panel/Title/TextBg/Text"));
			long gem = session.Server.Player.FreeGem;
			GameSession.Tap(mission, "ImageBgMask/BgBase2/BgBase1/FooterReceiver/ReceiveAll/Button");
			GameSession.Until(() => GameSession.AlertText() == LocalizedString.Get("textMissionReceived"));

			// The mission's reward is 5 gems, and its State moves to 2 once it has been received.
			Assert.Equal(gem + 5, session.Server.Player.FreeGem);
			Assert.Equal(2, session.Server.Player.Missions[0].State);
			Assert.Empty(shown(list, "Body/Panel/Title/TextBg/Text"));
			// The cache no longer reports an achievement, so nothing is left to flag.
			Assert.False(MissionCache.HasAchieve());
		}
	}

	[Fact]
	public void AMissionsGoButtonOpensTheScreenItIsAbout()
	{
		using (GameSession session = new GameSession())
		{
			GameObject mission = openMission(session);
			Transform list = mission.transform.Find(MissionList);

			// The footer's Mission tab switches from the achievements to the missions in progress,
			// where the merge mission is listed.
			GameSession.Tap(mission, "ImageBgMask/BgBase2/BgBase1/Footer/Mission/Button");
			Assert.Contains("Merge 3 times", shown(list, "Body/Panel/Title/TextBg/Text"));
			Transform merge = list.Cast<Transform>().First(item => item.gameObject.activeSelf && item.Find("Body/Panel/Title/TextBg/Text").GetComponent<Text>().text == "Merge 3 times");
			GameSession.Tap(merge.gameObject, "Body/Panel/Link/Button");
			EngineHost.Step(2);

			Assert.NotNull(GameSession.Scene("Merge"));
			// Following a mission's link replaces the Mission screen; it does not stack on top of
			// it.
			Assert.Null(GameSession.Scene("Mission"));
		}
	}

	[Fact]
	public void GiftsReceivingAllEmptiesTheListAddsTheItemsAndTheHistoryShowsThem()
	{
		using (GameSession session = new GameSession())
		{
			Gifts gifts = openGifts(session);
			Transform content = gifts.GiftsScrollView.Find("Content");
			Assert.Equal(new List<string> { "ログインボーナス", "キャラプレゼント" }, shown(content, "Title/Text"));
			long gem = session.Server.Player.FreeGem;
			int cards = session.Server.Player.Cards.Count;

			GameSession.Tap("GiftsFrame/Gifts/ReceiveGiftAkkBtn");
			// The exact text reports two gifts received, and the alert is tapped away before
			// IsUpdateNow is polled.
			GameSession.Until(() => GameSession.AlertText() == "プレゼントを2件受け取りました。");
			GameSession.TapAlert();
			GameSession.Until(() => !gifts.IsUpdateNow);

			Assert.Empty(session.Server.Player.Gifts);
			// Together the two gifts add 10 gems and one card.
			Assert.Equal(gem + 10, session.Server.Player.FreeGem);
			Assert.Equal(cards + 1, session.Server.Player.Cards.Count);
			Assert.Empty(gifts.GiftList);
			// With the list empty, the receive-all button is disabled.
			Assert.False(gifts.ReceiveGiftAkkBtn.interactable);

			GameSession.Tap(gifts.gameObject, "ImageBgMask/BgBase2/BgBase1/ModeChangePlate/ButtonReceiveLogs");
			// The history loads after the tap, so the wait needs both entries and the update flag
			// cleared.
			GameSession.Until(() => gifts.ReceiveLogList.Count == 2 && !gifts.IsUpdateNow);
			Assert.Equal(new List<string> { "ログインボーナス", "キャラプレゼント" }, shown(gifts.ReceiveLogsScrollView.Find("Content"), "Title/Text"));
		}
	}

	[Fact]
	public void GiftsHistoryThatFailsToLoadLeavesTheTabsUsableWhenTheRetryIsDeclined()
	{
		using (GameSession session = new GameSession())
		{
			Gifts gifts = openGifts(session);

			// Stopping the server makes the history request fail and raise an alert;
			// TapAlert(false) declines the retry, and IsUpdateNow must end false.
			session.Server.Stop();
			GameSession.Tap(gifts.gameObject, "ImageBgMask/BgBase2/BgBase1/ModeChangePlate/ButtonReceiveLogs");
			GameSession.Until(() => GameSession.LastAlert() != null);
			GameSession.TapAlert(false);
			EngineHost.Step(5);

			Assert.False(gifts.IsUpdateNow);
		}
	}

	[Fact]
	public void GiftsRoomTabTappedWhileAGiftIsBeingReceivedLeavesNoRoomOpenAfterClosing()
	{
		using (GameSession session = new GameSession())
		{
			Gifts gifts = openGifts(session);
			Transform row = gifts.GiftsScrollView.Find("Content").Cast<Transform>().Last(item => item.gameObject.activeSelf);

			// The room tab is tapped at once, while the receive is still in flight.
			GameSession.Tap(row.gameObject, "Receive");
			GameSession.Tap(gifts.gameObject, "ImageBgMask/BgBase2/BgBase1/ModeChangePlate/ButtonRoom");
			GameSession.Until(() => GameSession.LastAlert() != null);
			GameSession.TapAlert();
			GameSession.Until(() => !gifts.IsUpdateNow);
			GameSession.Tap(gifts.gameObject, "ButtonBack");
			// Steps long enough for the close to finish, after which neither screen may remain.
			EngineHost.Step(100);

			Assert.Null(GameSession.Scene("GiftsFrame"));
			Assert.Null(GameSession.Scene("Room"));
		}
	}

	[Fact]
	public void RoomMovesCharactersIntoTheBoxUpToItsFreeSpace()
	{
		using (GameSession session = new GameSession())
		{
			// a full box (4 of 4): three characters received go to the temporary box; then two places are freed
			GameServer.Player player = session.Server.Player;
			// Filling the box sends the three given cards to Temporary; raising CharaMax by 2 then
			// frees two places.
			player.CharaMax = player.Cards.Count;
			player.Give(player.Cards[0].ItemNo, 3);
			player.CharaMax += 2;
			GameSession.Tap(openGifts(session).gameObject, "ImageBgMask/BgBase2/BgBase1/ModeChangePlate/ButtonRoom");
			// The frame imageData.2 existing means all three held characters are listed.
			GameSession.Until(() => GameSession.Scene("Room") != null && GameObject.Find("imageData.2") != null);
			GameObject room = GameSession.Scene("Room");

			// three listed; only two can be picked
			foreach (string frame in new[] { "imageData.0", "imageData.1", "imageData.2" }) GameSession.Tap(GameObject.Find(frame), "");
			// The third pick is refused, so the footer stops at 2 of 2.
			Assert.Equal("<color=red>2/2</color>", room.transform.Find("Footer1/TextFooter1").GetComponent<Text>().text);
			GameSession.Tap(room, "Footer1/ButtonOk");
			GameSession.Until(() => GameSession.AlertText() == LocalizedString.Get("roomGet"));

			// 4 + 2 moved in makes 6 cards, and the one that did not fit stays in Temporary.
			Assert.Equal(6, player.Cards.Count);
			Assert.Single(player.Temporary);
		}
	}
}
