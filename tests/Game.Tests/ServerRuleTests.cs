using System.Collections.Generic;
using System.Linq;
using Xunit;

/// <summary>Rules the server stand-in keeps: mission counting, fame points, quest challenges and rewards, merge styles, area abilities' unlock and bonus, take-over, album, PvP event standing.</summary>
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
	public void AWonBattleClearsTheChallengesWhoseConditionsItMetAndTheyStayCleared()
	{
		GameServer.Player player = new GameServer.Player(new GameServer.MasterData(GameSession.MasterPath));
		// the stats' cardNo: cards 2 and 3 are of forces 2 and 3, card 4 of force 1
		Dictionary<string, object> noForce1 = new Dictionary<string, object> { { "cardNo", new List<object> { 2L, 3L, 0L } } };
		Dictionary<string, object> force1 = new Dictionary<string, object> { { "cardNo", new List<object> { 2L, 4L } } };

		// quest 1's challenges: 1 the clear, 2 Force 1 in the team, no third and fourth (0 not, 1 cleared before, 2 cleared now)
		Assert.Equal(new[] { 0, 0, 0, 0 }, player.ClearChallenges(1, false, force1));
		Assert.Equal(new[] { 2, 0, 0, 0 }, player.ClearChallenges(1, true, noForce1));
		Assert.Equal(new[] { 1, 2, 0, 0 }, player.ClearChallenges(1, true, force1));
		Assert.Equal(new[] { 1, 1, 0, 0 }, player.ClearChallenges(1, false, null));

		Dictionary<string, object> quest1 = (Dictionary<string, object>)player.QuestsJson()[0];
		Assert.Equal(new object[] { 1, 1, 0, 0 }, new[] { quest1["challenge1ClearFlag"], quest1["challenge2ClearFlag"], quest1["challenge3ClearFlag"], quest1["challenge4ClearFlag"] });
	}

	[Fact]
	public void AQuestsFirstClearAndEachChallengesFirstClearGiveTheirRewardsOnce()
	{
		using (GameSession session = new GameSession())
		{
			session.SignIn();
			GameServer.Player player = session.Server.Player;
			// quest 1 won with one card in the stats (card 2 of force 2, card 4 of force 1)
			System.Action<long> win = cardNo =>
			{
				Assert.False(GameSession.Run(cb => GameRequest.AppRequest.Send("startQuest", new System.Collections.Hashtable { { "questNo", 1 }, { "teamNo", 1 } }, null, GameRequest.AppRequest.ToDelegate(cb), null, false)).IsFailed);
				Assert.False(GameSession.Run(cb => GameRequest.AppRequest.Send("endQuest", new System.Collections.Hashtable { { "questNo", 1 }, { "battleNo", player.BattleNo }, { "result", 1 },
					{ "stats", new System.Collections.Hashtable { { "cardNo", new System.Collections.ArrayList { cardNo } } } } }, null, GameRequest.AppRequest.ToDelegate(cb), null, false)).IsFailed);
			};
			System.Func<long[]> gemsAndStones = () => new[] { player.FreeGem, player.Items.GetValueOrDefault(2000005) };
			long[] before = gemsAndStones();

			// the first clear's 5 gems and the clear challenge's 5; then Force 1's challenge gives its Growth Stone; a third win gives nothing
			win(2);
			Assert.Equal(new[] { before[0] + 10, before[1] }, gemsAndStones());
			win(4);
			Assert.Equal(new[] { before[0] + 10, before[1] + 1 }, gemsAndStones());
			win(4);
			Assert.Equal(new[] { before[0] + 10, before[1] + 1 }, gemsAndStones());
		}
	}

	[Fact]
	public void AFullBoxSendsNewCardsToTheRoomButABattlesDropsGoInBeyondItsMax()
	{
		GameServer.Player player = new GameServer.Player(new GameServer.MasterData(GameSession.MasterPath));
		player.Give(1, player.CharaMax - player.Cards.Count + 1);
		Assert.Equal(player.CharaMax, player.Cards.Count);
		Assert.Single(player.Temporary);

		// a drop (endQuest): one card over the max, which the next quest start shows as the full box
		player.Give(1, 1, null, true);
		Assert.Equal(player.CharaMax + 1, player.Cards.Count);
		Assert.Single(player.Temporary);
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

	[Fact]
	public void AnAreaAbilityIsUnlockedWithItemsAndZeniAndRefusedWhenTheItemsAreShort()
	{
		using (GameSession session = new GameSession())
		{
			session.SignIn();

			Assert.False(GameSession.Run(cb => GameRequest.AreaAbility.UnlockAreaAbility(1, cb)).IsFailed);
			Assert.False(GameSession.Run(cb => GameRequest.AreaAbility.UnlockAreaAbility(2, cb)).IsFailed);

			// 1 + 2 stones and 500 + 1000 zeni spent, on the server and in the caches
			Assert.Equal(2, session.Server.Player.Items[2000005]);
			Assert.Equal(2, ItemCache.Find(2000005).ItemCnt);
			Assert.Equal(8500, PlayerParameterCache.GetZeni());
			Assert.Equal(new List<long> { 1, 2 }, AreaAbilityCache.Find(1).UnlockList.Cast<object>().Select(System.Convert.ToInt64));

			// the third needs 3 stones
			PRIROVEL.Engine.RequestParameter refused = GameSession.Run(cb => GameRequest.AreaAbility.UnlockAreaAbility(3, cb));
			Assert.True(refused.IsFailed);
			Assert.Equal("素材が足りません。", refused.UserError);
			Assert.Equal(2, session.Server.Player.Items[2000005]);
			Assert.Equal(8500, session.Server.Player.Zeni);
		}
	}

	[Fact]
	public void TheChosenAreaAbilitiesGiveTheAreasForcesTheirShareOfTheBonus()
	{
		using (GameSession session = new GameSession())
		{
			session.SignIn();
			GameSession.Run(cb => GameRequest.AreaAbility.UnlockAreaAbility(1, cb));
			GameSession.Run(cb => GameRequest.AreaAbility.UnlockAreaAbility(2, cb));
			session.Server.Player.FamePnt[1] = 2;

			Assert.False(GameSession.Run(cb => GameRequest.AreaAbility.SetAreaAbility(1, new List<int> { 1, 2 }, cb)).IsFailed);
			Assert.False(GameSession.Run(cb => GameRequest.User.GetUserData(cb)).IsFailed);

			// as a battle builds it: attack +5 and +10 in area 1, whose forces 1, 2, 3 get 50%, 30%, 20% (rounded up)
			global::AreaAbility bonus = global::AreaAbility.Create(AreaAbilityCache.AreaAbilitySetList().ToArray());
			Assert.Equal(new[] { 8, 5, 3 }, new[] { bonus.GetAttackUp(1), bonus.GetAttackUp(2), bonus.GetAttackUp(3) });
			Assert.Equal(0, bonus.GetHpUp(1));
			Assert.Equal(0, bonus.GetAttackUp(0));
		}
	}

	[Fact]
	public void TheTakeOverCodeSetPasswordShowsSignsInWithThatPasswordOnly()
	{
		using (GameSession session = new GameSession())
		{
			session.SignIn();
			System.Collections.IDictionary set = (System.Collections.IDictionary)GameSession.Run(cb => GameRequest.User.SetPassword("Abc12345", cb)).Response["result"];
			System.Func<string, PRIROVEL.Engine.RequestParameter> takeOver = password => GameSession.Run(cb => GameRequest.AppRequest.Send("inheritance",
				new System.Collections.Hashtable { { "friendCode", set["transCode"] + "" }, { "password", password } }, null, GameRequest.AppRequest.ToDelegate(cb), null, false));

			Assert.True(takeOver("Abc00000").IsFailed);
			PRIROVEL.Engine.RequestParameter signedIn = takeOver("Abc12345");
			Assert.False(signedIn.IsFailed);
			Assert.Equal(session.Server.Player.UserloginId, ((System.Collections.IDictionary)signedIn.Response["result"])["userloginId"]);
		}
	}

	[Fact]
	public void TheAlbumListsTheCardsOwnedAndTheOnesOnlySeenInAPvpBattle()
	{
		using (GameSession session = new GameSession())
		{
			session.SignIn();
			// さとる's team: cards 5, 6 and 37, none owned
			Assert.False(GameSession.Run(cb => GameRequest.Pvp.StartPvp(1, 1, "11111114", new List<int>(), cb)).IsFailed);

			System.Collections.IDictionary album = (System.Collections.IDictionary)GameSession.Run(cb => GameRequest.Card.GetAlbum(p => cb(p), null, false)).Response["result"];
			Dictionary<long, long> status = ((System.Collections.IList)album["cards"]).Cast<System.Collections.IDictionary>().ToDictionary(c => System.Convert.ToInt64(c["itemNo"]), c => System.Convert.ToInt64(c["getStatus"]));
			Assert.Equal(new Dictionary<long, long> { { 1, 2 }, { 2, 2 }, { 3, 2 }, { 4, 2 }, { 5, 1 }, { 6, 1 }, { 37, 1 } }, status);
		}
	}

	[Fact]
	public void PvpDataGivesThePlayersRankAndPointsInTheOpenEventOnceFoughtThere()
	{
		using (GameSession session = new GameSession())
		{
			session.SignIn();
			GameServer.Player player = session.Server.Player;
			System.Func<System.Collections.IList> events = () => (System.Collections.IList)((System.Collections.IDictionary)GameSession.Run(cb => GameRequest.Pvp.GetPvpData(cb)).Response["result"])["pvpEvent"];

			// event 2 is open, not yet fought in
			Assert.Empty(events());

			// the player's 4 event points; a rival ahead (6), one even (4, ahead as the ranking orders them), one with points of the monthly mode only
			player.PvpResults.Add(new GameServer.PvpResult { EventNo = 2, Win = 1, Point = 4 });
			player.PvpResults.Add(new GameServer.PvpResult { FriendCode = player.Others[0].FriendCode, EventNo = 2, Win = 1, Point = 6 });
			player.PvpResults.Add(new GameServer.PvpResult { FriendCode = player.Others[1].FriendCode, EventNo = 2, Win = 1, Point = 4 });
			player.PvpResults.Add(new GameServer.PvpResult { FriendCode = player.Others[2].FriendCode, EventNo = 1, Win = 1, Point = 9 });
			System.Collections.IDictionary standing = (System.Collections.IDictionary)Assert.Single(events());
			Assert.Equal(new long[] { 2, 3, 4 }, new[] { "eventNo", "rank", "eventPt" }.Select(k => System.Convert.ToInt64(standing[k])).ToArray());
		}
	}
}
