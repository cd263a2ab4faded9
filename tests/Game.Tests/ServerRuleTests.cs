using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>Rules the server stand-in keeps: mission counting, fame points, merge styles.</summary>
public class ServerRuleTests
{
	[Fact]
	public void MissionsCountTheActionsTheyNameUpToTheirGoal()
	{
		GameServer.Player player = new GameServer.Player(new GameServer.MasterData(GameSession.MasterPath));

		player.CountMission(GameServer.Player.MISSION_QUEST_PLAY, 1);
		player.CountMission(GameServer.Player.MISSION_MERGE);
		player.CountMission(GameServer.Player.MISSION_MERGE);

		// "Play Quest 1" (normal 3, daily 101) done; "Clear Quest 1" not played to a win; "Merge 3 times" at 2 of 3
		Assert.Equal(new[] { 3, 101 }, player.Missions.Where(m => m.State == 1).Select(m => m.MissionNo).ToArray());
		Assert.Equal(2, player.Missions.First(m => m.MissionNo == 2).Progress);
		player.CountMission(GameServer.Player.MISSION_MERGE);
		Assert.Equal(1, player.Missions.First(m => m.MissionNo == 2).State);
	}

	[Fact]
	public void ClearingAQuestGivesItsAreaFamePointsAndTheTitleTheyReach()
	{
		GameServer.Player player = new GameServer.Player(new GameServer.MasterData(GameSession.MasterPath));

		player.AddFame(1, true);	// quest 1 at location 1 of area 1: fame_pt 10 + fame_pt_first 20
		player.AddFame(3, true);	// quest 3: 30 + 60
		Dictionary<string, object> area1 = (Dictionary<string, object>)player.AreaJson()[0];

		Assert.Equal(120, area1["famePnt"]);
		Assert.Equal(2L, area1["titleNo"]);	// Title 2 from 100 points
		Assert.Equal(0, player.Fame(2));
	}

	[Fact]
	public void MergeRaisesTheStylesAsTheClientsPreviewShows()
	{
		using (GameSession session = new GameSession(false))
		{
			GameServer.Player player = session.Server.Player;
			player.Give(1, 2);	// two spare cards of item 1 (styles 1 and 2, as the target's)
			session.SignIn();
			long target = player.Cards[0].Serial;
			List<long> materials = player.Cards.Skip(4).Select(c => c.Serial).ToList();
			SkillStyleLvup preview = Calc.CalcSkillStyleLvup(target, materials, 1f);

			Assert.False(GameSession.Run(cb => GameRequest.Card.MergeCard(target, materials, new List<int>(), cb)).IsFailed);

			Assert.Equal(new[] { 1 + preview.Style1LvUpCount, 1 + preview.Style2LvUpCount }, new[] { player.Cards[0].Style1Lv, player.Cards[0].Style2Lv });
			Assert.Equal(new[] { 3, 3 }, new[] { player.Cards[0].Style1Lv, player.Cards[0].Style2Lv });
		}
	}
}
