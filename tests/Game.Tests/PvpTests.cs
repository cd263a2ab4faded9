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
	/// <summary>From Title to the field map by taps, then PvpTop by the map's PvP button, its modes fetched.</summary>
	static PvpTop open(GameSession _session)
	{
		_session.ToFieldMap();
		GameSession.Tap("FieldMapArea/moveButtonRight/BattleButton");
		GameSession.Until(() => GameSession.Scene("PvpTop") != null && GameSession.Scene("PvpTop").GetComponent<PvpTop>().ScenePvpSelect.activeSelf);
		return GameSession.Scene("PvpTop").GetComponent<PvpTop>();
	}

	/// <summary>PvpTop's battle, the rival list (every rival of the server), the third rival's icon.</summary>
	static PvpTop rivalChosen(GameSession _session)
	{
		PvpTop top = open(_session);
		GameSession.Tap("PvpTop/ScenePvpSelect/BattleButton");
		GameSession.Until(() => top.RivalList != null);
		Assert.Equal(_session.Server.Player.Others.Select(o => o.FriendCode), top.RivalList.Cast<Dictionary<string, object>>().Select(r => (string)r["friendCode"]));
		string icon = "PvpTop/ScenePvpRivalSelect/ImageBgMask/BgBase2/SelectBase/HelperListBase/ImageScrollView/ScrollRect/PanelBase/RivalIcon(Clone)[3]/Button";
		GameSession.Until(() => EngineHost.FindPath(GameSession.FullPath(icon)) != null);
		GameSession.Tap(icon);
		GameSession.Until(() => top.RivalCode == _session.Server.Player.Others[2].FriendCode);
		EngineHost.Step(10);
		return top;
	}

	[Fact]
	public void TheMonthlyRankingListsThePlayerAmongTheRivalsByPoints()
	{
		using (GameSession session = new GameSession())
		{
			session.Server.Player.PvpResults.Add(new GameServer.PvpResult { Date = DateTime.Now, EventNo = 1, Win = 1, Point = 7 });
			PvpTop top = open(session);

			// the event open today is shown first; once the first visit's explanation is over, a swipe across the banners turns to the
			// monthly mode, and its ranking button
			Assert.Equal(2, top.ScenePvpSelect.GetComponent<PvpSelect>().SelectEventNo);
			GameSession.Until(() => !SingletonBehaviour<Tutorial>.Instance.IsFirstExplain());
			GameSession.Drag("PvpTop/ScenePvpSelect/TouchImageArea", 300, 0, 20);
			GameSession.Until(() => top.ScenePvpSelect.GetComponent<PvpSelect>().SelectEventNo == 1);
			Assert.True(GameSession.Tap(top.ScenePvpSelect.GetComponentInChildren<PvpEventBattleSelectIcon>().BtnRanking.gameObject));
			Transform rows = top.ScenePvpRanking.GetComponent<PvpRanking>().PanelBase.transform;
			GameSession.Until(() => rows.childCount == 5);
			Assert.False(top.BattleDecideBtn.gameObject.activeInHierarchy);

			// this month's kept results: ひろし 9, まさお 9, the player 7, ゆうき 6, さとる 6 on the first page (けんじ 3, たけし 0 on the second)
			List<string> names = new List<string>();
			foreach (Transform row in rows) names.Add(row.Find("TitleImage/Rank").GetComponent<Text>().text + " " + row.Find("TitleImage/Title").GetComponent<Text>().text);
			Assert.Equal(new List<string> { "1 ひろし", "2 まさお", "3 Hero", "4 ゆうき", "5 さとる" }, names);
		}
	}

	[Fact]
	public void APvpBattleRunsToItsResultAndTheWinChangesThePoints()
	{
		using (GameSession session = new GameSession())
		{
			GameServer.ServerOther rival = session.Server.Player.Others[2];
			int points = session.Server.Player.StarPt;
			int battleNo = session.Server.Player.BattleNo;

			// PvP from the map, its battle, the third rival's icon, the start: a battle point spent, the battle in PvP mode
			rivalChosen(session);
			GameSession.Tap("PvpTop/ScenePvpRivalDecide/BattleDecideBtn");
			GameSession.Until(() => GameSession.Scene("BattleStatusUICanvas") != null);
			BattleController bc = GameSession.Scene("BattleController").GetComponent<BattleController>();
			Assert.True(bc.IsPVP());
			Assert.Equal(4, session.Server.Player.BattlePnt);
			Assert.Equal(battleNo + 1, session.Server.Player.BattleNo);
			Assert.Equal(rival.Name, bc.Work.pvpParam.Name);

			// the rival's team falls to the taps; the win is sent with endPvp, and the map is back
			BattleTests.fight(bc, () => session.Server.Commands.Contains("endPvp"), 6000);
			GameSession.Until(() => GameSession.Scene("FieldMap") != null && GameSession.Scene("BattleController") == null);
			Assert.True(session.Server.Player.StarPt >= points + 1 + rival.GradeNo);
			Assert.Equal(0, session.Server.Player.PvpEventInPlay);
			Assert.False(BattleWork.IsSaveDataExists());
		}
	}
}
