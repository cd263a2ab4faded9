using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
using Xunit;

public class QuestTests
{
	const string Helpers = "Canvas/HelperList(Clone)/Window/ImageBgMask/BgBase2/BgBase1/HelperListBase/ImageScrollView/ScrollRect/PanelBase";

	// From Title to the field map, then by taps: location 1's building, its first episode, the quest's decide, the helper of row
	// _helper, the team's go. Before the decide, quest icons 1 to _quest are tapped in turn (the newest, listed last, is selected
	// at the start), each enlarged as it is selected.
	internal static void DecideFirstQuest(GameSession _session, int _helper = 1, int _quest = 0)
	{
		FieldMapTests.OpenFieldMap(_session);
		GameSession.Tap("ModelRoot/Map/UniquBldg[1]");
		GameSession.Until(() => GameSession.Scene("EpisodeList") != null);
		EngineHost.Step(30);
		GameSession.Tap("EpisodeList/ImageEpisode/EpisodeIconBase/EpisodeIconBase(Clone)[1]/EpisodeImage");
		EngineHost.Step(30);
		for (int q = 1; q <= _quest; q++)
		{
			string icon = "EpisodeList/ImageEpisode/QuestObject/QuestListImage/QuestIconObject/QuestIconImage(Clone)[" + q + "]";
			GameSession.Tap(icon);
			EngineHost.Step(30);
			Assert.Equal(1.2f, EngineHost.FindPath(GameSession.FullPath(icon)).transform.localScale.x);
		}
		GameSession.Tap("EpisodeList/ImageEpisode/QuestInfoImage/DecideButtonBase/DecideButton");
		GameSession.Until(() => EngineHost.FindPath(Helpers + "/HelperIcon(Clone)[" + _helper + "]/Button") != null);
		EngineHost.Step(30);
		GameSession.Tap(Helpers + "/HelperIcon(Clone)[" + _helper + "]/Button");
		GameSession.Until(() => EngineHost.FindPath("Canvas/TeamSelect(Clone)/Window/ImageBgMask/BgBase2/BgBase1/PlateBase/ButtonBase/ImageBg/ButtonGo") != null);
		EngineHost.Step(30);
		GameSession.Tap("Canvas/TeamSelect(Clone)/Window/ImageBgMask/BgBase2/BgBase1/PlateBase/ButtonBase/ImageBg/ButtonGo");
	}

	[Fact]
	public void DecidingAQuestWithTheThirdHelperStartsItsBattleAndLeavesTheMapCleanly()
	{
		using (GameSession session = new GameSession())
		{
			DecideFirstQuest(session, 3);
			GameSession.Until(() => GameSession.Scene("BattleController") != null);
			GameSession.Until(() => GameSession.Scene("FieldMapArea") == null, 3000);
			EngineHost.Step(30);

			// startQuest spent quest 1's stamina (4 of 30) and opened a battle, the third helper's leader at the helper's place
			Assert.Equal(26, session.Server.Player.Stamina);
			Assert.Equal(1, session.Server.Player.BattleNo);
			BattleController bc = GameSession.Scene("BattleController").GetComponent<BattleController>();
			Assert.Equal(session.Server.Player.Others[2].Team[0].ItemNo, bc.Work.param.players.First(p => p != null && p.CardSerial < 0).CardNo);
			Assert.Null(GameSession.Scene("EpisodeList"));
			// the map's teardown made no singletons again
			Assert.Null(GameObject.Find("MapTouchAgent"));
			Assert.Null(GameObject.Find("MiniMap"));
		}
	}
}
