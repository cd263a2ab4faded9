using System;
using UnityEngine;
using PRIROVEL.Engine;
using Xunit;

public class FieldMapTests
{
	// the start-up's end for a player past the tutorial, by taps from Title (GameSession.ToFieldMap); the menu is open to taps
	internal static FieldMapArea OpenFieldMap(GameSession _session)
	{
		_session.ToFieldMap();
		Assert.False(SingletonBehaviour<MapTouchAgent>.Instance.IsStop());
		return GameSession.Scene("FieldMapArea").GetComponent<FieldMapArea>();
	}

	[Fact]
	public void ATapOnALocationsBuildingOpensItsEpisodeList()
	{
		using (GameSession session = new GameSession())
		{
			OpenFieldMap(session);
			// the press reaches the map's touch through the touch mask laid over the map
			GameSession.Tap("ModelRoot/Map/UniquBldg[1]");
			GameSession.Until(() => GameSession.Scene("EpisodeList") != null);
			EngineHost.Step(30);
			Assert.Equal("Location 1", EngineHost.FindPath(GameSession.FullPath("EpisodeList/ImageEpisode/TitleImage/Text")).GetComponent<UnityEngine.UI.Text>().text);
		}
	}

	[Fact]
	public void ADragScrollsTheMap()
	{
		using (GameSession session = new GameSession())
		{
			OpenFieldMap(session);
			Vector3 before = EngineHost.FindPath("ModelRoot/Map").transform.localPosition;
			GameSession.Drag("MapCanvas/mapCanvasMiddleRoot/TouchMask/Mask", -100, 0, 10);
			EngineHost.Step(30);
			Assert.True(EngineHost.FindPath("ModelRoot/Map").transform.localPosition.x < before.x);
		}
	}

	[Fact]
	public void MoveAreaMovesTheMapToAnUnlockedArea()
	{
		using (GameSession session = new GameSession())
		{
			// a quest of area 2 is open: the map starts there, at the newest quest
			session.Server.Player.Quests[4] = 0;
			OpenFieldMap(session);
			Assert.Equal(2, MapOverlayController.Instance.GetOpenAreaNo());
			GameSession.Tap("FieldMapArea/BackButton");
			GameSession.Until(() => GameSession.Scene("MoveArea") != null);
			EngineHost.Step(30);
			GameSession.Tap("MoveArea/MoveAreaImage/Mask/CityImage(Clone)/AreaImageIcon(Clone)[1]/AreaViewImage");
			GameSession.Until(() => MapOverlayController.Instance.GetOpenAreaNo() == 1 && SingletonBehaviour<LocationAgent>.Instance.Get(1) != null);
			Assert.Null(GameSession.Scene("MoveArea"));
		}
	}

	[Fact]
	public void ATapOnAMapItemPicksItUpOnce()
	{
		using (GameSession session = new GameSession())
		{
			OpenFieldMap(session);
			int count;
			session.Server.Player.Items.TryGetValue(2000004, out count);
			// the area's map item (its first event character) is hit through the touch mask, as the game's touch code finds it
			GameSession.Tap("ModelRoot/Map/CharaRoot[1]");
			GameSession.Until(() => GameSession.AlertText() != null);
			Assert.Equal("Received Stamina Drink Rare 2 x1.", GameSession.AlertText());
			GameSession.TapAlert();
			EngineHost.Step(30);
			// its row's item is given, and the item is no more on the map
			Assert.Equal(count + 1, session.Server.Player.Items[2000004]);
			Assert.Single(session.Server.Commands, c => c == "getMapItem");
			Assert.Empty(session.Server.Player.EventItemsJson());
		}
	}

	[Fact]
	public void ATapOnANoticesTitleOpensItsDetailAndClosesTheOneOpen()
	{
		using (GameSession session = new GameSession())
		{
			OpenFieldMap(session);
			GameSession.Tap("FieldMapArea/moveButtonLeft/NewsButton");
			const string Content = "NewsFrame/News/ImageBgMask/BgBase2/BgBase1/NewsScrollView/Content/";
			Func<int, bool> open = n => EngineHost.FindPath(GameSession.FullPath(Content + "NewsDetail(Clone)[" + n + "]/BodyMask/Body")).activeInHierarchy;
			GameSession.Until(() => EngineHost.FindPath(GameSession.FullPath(Content + "NewsDetail(Clone)[6]")) != null);
			EngineHost.Step(5);
			Assert.False(open(5));
			// the fifth title opens its detail, the sixth opens its own and closes the fifth's, a second tap closes it
			GameSession.Tap(Content + "NewsTitle(Clone)[5]");
			EngineHost.Step(5);
			Assert.True(open(5));
			GameSession.Tap(Content + "NewsTitle(Clone)[6]");
			EngineHost.Step(5);
			Assert.False(open(5));
			Assert.True(open(6));
			GameSession.Tap(Content + "NewsTitle(Clone)[6]");
			EngineHost.Step(5);
			Assert.False(open(6));
		}
	}
}
