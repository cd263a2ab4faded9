using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
using GameRequest;
using Xunit;

public class PvpTests
{
	/// <summary>PvpTop opened from the field map with its modes fetched.</summary>
	static PvpTop open()
	{
		GameSession.OpenMap().OnClickPvPButton("PvP");
		GameSession.Until(() => GameSession.Scene("PvpTop") != null && GameSession.Scene("PvpTop").GetComponent<PvpTop>().ScenePvpSelect.activeSelf);
		return GameSession.Scene("PvpTop").GetComponent<PvpTop>();
	}

	/// <summary>PvpTop on the rival list, a rival chosen.</summary>
	static PvpTop rivalChosen(GameSession _session)
	{
		PvpTop top = open();
		top.PressedBtnNextRivalSelect();
		GameSession.Until(() => top.RivalList != null);
		Assert.Equal(_session.Server.Player.Others.Select(o => o.FriendCode), top.RivalList.Cast<Dictionary<string, object>>().Select(r => (string)r["friendCode"]));
		// a rival icon's tap: the code, then the decide view with the rival's team
		top.RivalCode = _session.Server.Player.Others[2].FriendCode;
		top.ChangeSceneRivalDecide();
		EngineHost.Step(5);
		return top;
	}

	[Fact]
	public void StartingAgainstAChosenRivalSpendsABattlePointAndLoadsTheBattleInPvpMode()
	{
		using (GameSession session = new GameSession())
		{
			session.SignIn();
			PvpTop top = rivalChosen(session);
			int battleNo = session.Server.Player.BattleNo;

			top.PressedPvpBattleStart();
			GameSession.Until(() => GameSession.Scene("BattleController") != null);

			Assert.Equal(4, session.Server.Player.BattlePnt);
			Assert.Equal(battleNo + 1, session.Server.Player.BattleNo);
			BattleWork work = GameSession.Scene("BattleController").GetComponent<BattleController>().Work;
			Assert.Equal(BattleParam.BattleMode.AsyncPVP, work.param.battleMode);
			Assert.Equal(session.Server.Player.Others[2].Name, work.pvpParam.Name);
			Assert.Equal(session.Server.Player.Others[2].Team[0].ItemNo, (int)work.pvpParam.Enemies[0].CardNo);
		}
	}

	[Fact]
	public void WithNoBattlePointsTheRefillPopupShowsAndNothingIsSent()
	{
		using (GameSession session = new GameSession())
		{
			session.Server.Player.BattlePnt = 0;
			session.SignIn();
			PvpTop top = rivalChosen(session);
			int battleNo = session.Server.Player.BattleNo;

			top.PressedPvpBattleStart();
			EngineHost.Step(30);

			Assert.NotNull(GameSession.Scene("UmehoshiPopup"));
			Assert.Null(GameSession.Scene("BattleController"));
			Assert.Equal(battleNo, session.Server.Player.BattleNo);
		}
	}

	[Fact]
	public void TheMonthlyRankingListsThePlayerAmongTheRivalsByPoints()
	{
		using (GameSession session = new GameSession())
		{
			session.Server.Player.PvpResults.Add(new GameServer.PvpResult { Date = DateTime.Now, EventNo = 1, Win = 1, Point = 7 });
			session.SignIn();
			PvpTop top = open();

			top.ChangeSceneRanking();
			Transform rows = top.ScenePvpRanking.GetComponent<PvpRanking>().PanelBase.transform;
			GameSession.Until(() => rows.childCount == 5);

			// this month's kept results: ひろし 9, まさお 9, the player 7, ゆうき 6, さとる 6 on the first page (けんじ 3, たけし 0 on the second)
			List<string> names = new List<string>();
			foreach (Transform row in rows) names.Add(row.Find("TitleImage/Rank").GetComponent<Text>().text + " " + row.Find("TitleImage/Title").GetComponent<Text>().text);
			Assert.Equal(new List<string> { "1 ひろし", "2 まさお", "3 Tester", "4 ゆうき", "5 さとる" }, names);
		}
	}

	[Fact]
	public void APvpBattleRunsToItsResultAndTheWinChangesThePoints()
	{
		using (GameSession session = new GameSession())
		{
			FieldMapTests.OpenFieldMap(session);	// past the tutorial
			GameServer.ServerOther rival = session.Server.Player.Others[2];
			int points = session.Server.Player.StarPt;

			// PvP from the map, its battle, the third rival's icon, the start
			GameSession.Tap("FieldMapArea/moveButtonRight/BattleButton");
			GameSession.Until(() => GameSession.Scene("PvpTop") != null && GameSession.Scene("PvpTop").GetComponent<PvpTop>().ScenePvpSelect.activeSelf);
			GameSession.Tap("PvpTop/ScenePvpSelect/BattleButton");
			string icon = "PvpTop/ScenePvpRivalSelect/ImageBgMask/BgBase2/SelectBase/HelperListBase/ImageScrollView/ScrollRect/PanelBase/RivalIcon(Clone)[3]/Button";
			GameSession.Until(() => EngineHost.FindPath(GameSession.FullPath(icon)) != null);
			GameSession.Tap(icon);
			GameSession.Until(() => GameSession.Scene("PvpTop").GetComponent<PvpTop>().RivalCode == rival.FriendCode);
			EngineHost.Step(10);
			GameSession.Tap("PvpTop/BattleDecideBtn");
			GameSession.Until(() => GameSession.Scene("BattleStatusUICanvas") != null);
			BattleController bc = GameSession.Scene("BattleController").GetComponent<BattleController>();
			Assert.True(bc.IsPVP());

			// the rival's team falls to the taps; the win is sent with endPvp, and the map is back
			BattleTests.fight(bc, () => session.Server.Commands.Contains("endPvp"), 6000);
			GameSession.Until(() => GameSession.Scene("FieldMap") != null && GameSession.Scene("BattleController") == null);
			Assert.True(session.Server.Player.StarPt >= points + 1 + rival.GradeNo);
			Assert.Equal(0, session.Server.Player.PvpEventInPlay);
			Assert.False(BattleWork.IsSaveDataExists());
		}
	}
}
