using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
using Xunit;

public class BattleTests
{
	/// <summary>Quest 1 decided from the map (QuestTests' way); its battle on screen.</summary>
	internal static BattleController start(GameSession _session)
	{
		QuestTests.DecideFirstQuest(_session);
		GameSession.Until(() => GameSession.Scene("BattleStatusUICanvas") != null);
		return GameSession.Scene("BattleController").GetComponent<BattleController>();
	}

	/// <summary>Steps frames until _done; every 10 frames the next member who has not acted yet is tapped (its button), as a player does.</summary>
	internal static void fight(BattleController _bc, Func<bool> _done, int _frames = 3000)
	{
		for (int i = 0; i < _frames && !_done(); i++)
		{
			if (i % 10 == 0)
			{
				BattlePlayer member = _bc.GetPlayerList().FirstOrDefault(p => p.IsLive() && !p.IsActed() && p.state == BattleActor.State.Idle);
				if (member != null) GameSession.Tap(member.button.gameObject);
			}
			EngineHost.Step(1);
			System.Threading.Thread.Sleep(1);
		}
		Assert.True(_done(), "the battle did not get there");
	}

	/// <summary>The results, page by page through their Next button (a tap on the page first skips what it is still showing), until the
	/// field map is back.</summary>
	internal static void throughResults()
	{
		GameSession.Until(() => GameSession.Scene("ResultCanvas4") != null, 1200);
		for (int i = 0; i < 1200 && GameSession.Scene("ResultCanvas4") != null; i++)
		{
			if (i % 20 == 19)
			{
				Button next = GameSession.Scene("ResultCanvas4").GetComponentsInChildren<Button>().FirstOrDefault(b => b.name == "NextButton" && b.interactable);
				if (next != null) GameSession.Tap(next.gameObject);
				else
				{
					Button skip = GameSession.Scene("ResultCanvas4").GetComponentsInChildren<Button>().FirstOrDefault(b => b.name == "FullScreenButton");
					if (skip != null) GameSession.Tap(skip.gameObject);
				}
			}
			EngineHost.Step(1);
			System.Threading.Thread.Sleep(1);
		}
		GameSession.Until(() => GameSession.Scene("FieldMap") != null && GameSession.Scene("BattleController") == null);
		EngineHost.Step(10);
	}

	/// <summary>What a battle leaves behind once it is over: nothing of it among the root objects or on the canvas.</summary>
	static void nothingLeft()
	{
		string[] battleRoots = { "OverUICanvas", "HpGaugeEffectPool", "TeamStyleEffectPool", "DropItemPool", "ChanceButton", "UpperBattleUICanvas", "ButtonBack", "crows" };
		Assert.Empty(EngineHost.Roots().Where(r => battleRoots.Contains(r.name)).Select(r => r.name));
		Assert.Null(EngineHost.FindPath("Canvas/FadeImage"));
	}

	[Fact]
	public void AWonQuestShowsTheExpZeniAndDropsEndQuestSendsBackAndReturnsToTheMap()
	{
		using (GameSession session = new GameSession())
		{
			BattleController bc = start(session);
			List<Dictionary<string, object>> drops = session.Server.Player.BattleDrops.ToList();
			long zeni = session.Server.Player.Zeni;
			int cards = session.Server.Player.Cards.Count;

			// round after round: each tap's attack lowers an enemy's HP, the enemies hit back
			fight(bc, () => bc.GetEnemyList().Any(e => (int)e.Hp < (int)e.MaxHp));
			fight(bc, () => bc.Work.RoundNo == 1);
			fight(bc, () => (int)bc.Work.Hp < (int)bc.Work.MaxHp || GameSession.Scene("ResultCanvas4") != null);
			fight(bc, () => session.Server.Commands.Contains("endQuest"));
			GameSession.Until(() => GameSession.Scene("ResultCanvas4").transform.Find("Window/Pages/ExpViewer").gameObject.activeSelf);

			// won: the enemies' drops are the player's, quest 1 is clear and its exp is gained
			long droppedZeni = drops.Where(d => (long)d["itemNo"] == GameServer.Player.ZENI).Sum(d => (long)d["itemCnt"]);
			Assert.Equal(zeni + droppedZeni, session.Server.Player.Zeni);
			Assert.Equal(droppedZeni, bc.Work.Zeni);
			Assert.Equal(cards + drops.Count(d => (long)d["itemNo"] < 2000000), session.Server.Player.Cards.Count);
			Assert.Equal(1, session.Server.Player.Quests[1]);
			Assert.Equal(10, session.Server.Player.Exp);
			// the missions page: quest 1's two challenges cleared now (the clear; card 1 of force 1 in the team)
			BattleMissionResultViewer missions = GameSession.Scene("ResultCanvas4").GetComponent<ResultUIController>().missionResultViewer;
			Assert.Equal(new[] { 2, 2, 0, 0 }, new[] { missions.Challenge1ClearState, missions.Challenge2ClearState, missions.Challenge3ClearState, missions.Challenge4ClearState });

			// the rewards page counts the zeni up and lists the characters dropped
			ClearRewardViewer reward = GameSession.Scene("ResultCanvas4").GetComponent<ResultUIController>().clearRewardViewer;
			Button next = GameSession.Scene("ResultCanvas4").transform.Find("Window/NextButton").GetComponent<Button>();
			GameSession.Until(() => next.interactable);
			GameSession.Tap(next.gameObject);
			GameSession.Until(() => reward.gameObject.activeSelf && reward.transform.Find("ZeniText").GetComponent<Text>().text == droppedZeni.ToString());
			Assert.Equal(drops.Count(d => (long)d["itemNo"] < 2000000), reward.transform.Find("CharaList").childCount);

			throughResults();
			Assert.Null(GameSession.Scene("ResultCanvas4"));
			nothingLeft();
			Assert.Equal(0, session.Server.Player.QuestInPlay);
		}
	}

	[Fact]
	public void ATapOnTheRewardsPageAsItOpensLeavesItsNextGoingOnOnePage()
	{
		using (GameSession session = new GameSession())
		{
			BattleController bc = start(session);
			fight(bc, () => session.Server.Commands.Contains("endQuest"));
			GameSession.Until(() => GameSession.Scene("ResultCanvas4").transform.Find("Window/Pages/ExpViewer").gameObject.activeSelf);
			ResultUIController results = GameSession.Scene("ResultCanvas4").GetComponent<ResultUIController>();
			Button next = GameSession.Scene("ResultCanvas4").transform.Find("Window/NextButton").GetComponent<Button>();
			GameSession.Until(() => next.interactable);

			// the rewards page, a tap on it to see it all before its banner is in, then its Next once it is all there: the first-clear page, not past it
			GameSession.Tap(next.gameObject);
			EngineHost.Step(3);
			GameSession.Tap(results.clearRewardViewer.FullScreenButton.gameObject);
			GameSession.Until(() => next.interactable);
			EngineHost.Step(30);
			GameSession.Tap(next.gameObject);
			EngineHost.Step(30);
			Assert.True(results.firstClearRewardViewer.gameObject.activeSelf);
			Assert.False(results.missionResultViewer.gameObject.activeSelf);
		}
	}

	[Fact]
	public void AutoBattleWinsTheQuestWithNoTapsOnTheMembers()
	{
		using (GameSession session = new GameSession())
		{
			BattleController bc = start(session);
			// the auto switch, turned on again for each round (a round's clear turns it off)
			for (int i = 0; i < 3000 && !session.Server.Commands.Contains("endQuest"); i++)
			{
				GameObject off = EngineHost.FindPath("OverUICanvas/Automatic/Button01");
				if (i % 30 == 29 && off != null && off.activeInHierarchy && bc.GetEnemyList().Any(e => e.IsLive())) GameSession.Tap(off);
				EngineHost.Step(1);
				System.Threading.Thread.Sleep(1);
			}
			Assert.Equal(1, session.Server.Player.Quests[1]);
			throughResults();
		}
	}

	[Fact]
	public void ALostBattleOffersAContinueForGemsAndRefusingTheNextEndsInTheResults()
	{
		using (GameSession session = new GameSession())
		{
			// the new player's team with a helper of no relation (row 4; with a friend's, row 1, it does not lose) against quest 5's strong enemy, its icon the second at location 1
			session.Server.Player.Quests[5] = 0;
			long gems = session.Server.Player.FreeGem;
			QuestTests.DecideFirstQuest(session, 4, 2);
			GameSession.Until(() => GameSession.Scene("BattleStatusUICanvas") != null);
			BattleController bc = GameSession.Scene("BattleController").GetComponent<BattleController>();
			Assert.Equal(5, bc.Work.GetQuestNo());

			// lost: the continue for gems
			fight(bc, () => GameSession.Scene("UmehoshiPopup") != null);
			EngineHost.Step(30);
			GameObject offer = GameSession.Scene("UmehoshiPopup");
			GameSession.Tap(offer.transform.Find("ImageBg/ButtonParent").GetComponentsInChildren<Button>().First(b => b.name == "ButtonYes").gameObject);
			GameSession.Until(() => GameSession.AlertText() != null);
			GameSession.TapAlert();
			Assert.Contains("roundContinue", session.Server.Commands);
			Assert.True(session.Server.Player.FreeGem < gems);
			GameSession.Until(() => (int)bc.Work.Hp == (int)bc.Work.MaxHp);

			// lost again: no, and yes to ending it
			fight(bc, () => GameSession.Scene("UmehoshiPopup") != null);
			EngineHost.Step(30);
			GameSession.Tap(GameSession.Scene("UmehoshiPopup"), "ImageBg/ButtonParent/ImageNoBack/ButtonNo");
			GameSession.Until(() => GameSession.Scene("ContinueReconfirmationPopup") != null);
			EngineHost.Step(30);
			GameSession.Tap(GameSession.Scene("ContinueReconfirmationPopup"), "ImageBg/ButtonParent/ImageYesBack/ButtonYes");
			GameSession.Until(() => session.Server.Commands.Contains("endQuest"));

			throughResults();
			Assert.Equal(0, session.Server.Player.Quests[5]);
			Assert.Equal(0, session.Server.Player.Exp);
			nothingLeft();
		}
	}

	[Fact]
	public void RetiringFromThePauseMenuEndsTheQuestAndReturnsToTheMap()
	{
		using (GameSession session = new GameSession())
		{
			BattleController bc = start(session);
			EngineHost.Step(30);

			// the battle is on screen and saved, so that it could be resumed
			Assert.NotNull(GameSession.Scene("Battle"));
			Assert.Same(GameSession.Scene("BattleStatusUICanvas").GetComponent<BattleStatusController>(), bc.statusUI);
			Assert.True(BattleWork.IsSaveDataExists());

			// the pause button, the menu's retire, and its confirmation
			GameSession.Tap("UpperBattleUICanvas/MenuOpenButton");
			EngineHost.Step(5);
			GameSession.Tap(bc.statusUI.GetMenuDialog().gameObject, "Back/RetireButton");
			GameSession.Until(() => GameSession.Scene("ContinueReconfirmationPopup") != null);
			EngineHost.Step(5);
			GameSession.Tap(GameSession.Scene("ContinueReconfirmationPopup"), "ImageBg/ButtonParent/ImageYesBack/ButtonYes");
			GameSession.Until(() => session.Server.Commands.Contains("endQuest"));
			throughResults();

			// a retire clears nothing, closes the battle and its save
			Assert.Equal(0, session.Server.Player.Quests[1]);
			Assert.Equal(2, session.Server.Player.BattleNo);
			Assert.False(BattleWork.IsSaveDataExists());
			nothingLeft();
		}
	}

	[Fact]
	public void ABattleLeftInTheMiddleResumesAfterARestart()
	{
		using (GameSession session = new GameSession())
		{
			BattleController bc = start(session);
			fight(bc, () => bc.Work.RoundNo == 1);
			EngineHost.Step(30);
			int hp = (int)bc.Work.Hp;

			// the app closed mid-battle and started again: after the start-up, News offers to return to the quest in play
			session.Restart();
			EngineHost.Step(30);
			GameSession.Tap("Title/ButtonRoot/Next");
			GameSession.Until(() => EngineHost.FindPath("Canvas/NewsFrame(Clone)/News/ImageBgMask/BgBase2/BgBase1/ButtonPlate/NextButton") != null, 1200);
			GameSession.Until(() => GameSession.Scene("Tips") == null);
			GameSession.Tap("Canvas/NewsFrame(Clone)/News/ImageBgMask/BgBase2/BgBase1/ButtonPlate/NextButton");
			GameSession.Until(() => GameSession.AlertText() == LocalizedString.Get("interruptionReturn"));
			GameSession.TapAlert();
			GameSession.Until(() => GameSession.Scene("BattleStatusUICanvas") != null, 1200);
			bc = GameSession.Scene("BattleController").GetComponent<BattleController>();

			Assert.Equal(1, bc.Work.GetQuestNo());
			Assert.Equal(1, bc.Work.RoundNo);
			Assert.Equal(hp, (int)bc.Work.Hp);
			Assert.Single(session.Server.Commands, c => c == "startQuest");

			// and plays on to its end
			fight(bc, () => session.Server.Commands.Contains("endQuest"));
			Assert.Equal(1, session.Server.Player.Quests[1]);
		}
	}

	[Fact]
	public void ATutorialBattleLeftInTheMiddleResumesAloneAfterARestart()
	{
		using (GameSession session = new GameSession())
		{
			// a new player: the terms, a name, the tutorial's first battle as its guidance asks (the special attack flicked) and its results
			GameSession.Open("Title", 30);
			GameSession.Tap("Title/ButtonRoot/Next");
			GameSession.Until(() => AgreementWindow.CheckEnable());
			GameSession.Tap("Canvas/AgreementWindow(Clone)/ImageBg/ButtonYes");
			GameSession.Until(() => SingletonBehaviour<NameWindow>.Instance.CheckEnable());
			Assert.True(EngineHost.Type("Canvas/NameWindow(Clone)/Input/InputTitleParent", "Hero"));
			EngineHost.Step(2);
			GameSession.Tap("Canvas/NameWindow(Clone)/Input/ButtonYes");
			GameSession.Until(() => EngineHost.FindPath("Canvas/NameWindow(Clone)/Result").activeInHierarchy);
			EngineHost.Step(1);
			GameSession.Tap("Canvas/NameWindow(Clone)/Result/ButtonYes");
			GameSession.Until(() => GameSession.Scene("BattleStatusUICanvas") != null, 3000);
			for (int i = 0; i < 60 && GameSession.Scene("ResultCanvas4") == null; i++)
			{
				EngineHost.Drag("Canvas/BattleController(Clone)/buttons/BattleButton[5]", 0, 200, 60);
				EngineHost.Step(5);
				EngineHost.Tap("Canvas/BattleController(Clone)/buttons/BattleButton[4]");
				EngineHost.Step(5);
				EngineHost.Tap("Canvas/BattleController(Clone)/buttons/BattleButton[1]");
				EngineHost.Step(5);
			}
			throughResults();

			// the second quest from the map's quest office: the episode, quest, helper and go, its story a line a tap, into the battle
			EngineHost.Step(200);
			GameSession.Tap("ModelRoot/Map/Location[3]");
			GameSession.Until(() => GameSession.Scene("EpisodeList") != null);
			EngineHost.Step(60);
			GameSession.Tap("EpisodeList/ImageEpisode/EpisodeIconBase/EpisodeIconBase(Clone)[1]/EpisodeImage");
			EngineHost.Step(60);
			GameSession.Tap("EpisodeList/ImageEpisode/QuestInfoImage/DecideButtonBase/DecideButton");
			GameSession.Until(() => EngineHost.FindPath("Canvas/HelperList(Clone)/Window/ImageBgMask/BgBase2/BgBase1/HelperListBase/ImageScrollView/ScrollRect/PanelBase/HelperIcon(Clone)[1]/Button") != null);
			EngineHost.Step(60);
			GameSession.Tap("Canvas/HelperList(Clone)/Window/ImageBgMask/BgBase2/BgBase1/HelperListBase/ImageScrollView/ScrollRect/PanelBase/HelperIcon(Clone)[1]/Button");
			EngineHost.Step(60);
			GameSession.Tap("Canvas/TeamSelect(Clone)/Window/ImageBgMask/BgBase2/BgBase1/PlateBase/ButtonBase/ImageBg/ButtonGo");
			for (int i = 0; i < 1200 && GameSession.Scene("BattleStatusUICanvas") == null; i++)
			{
				if (i % 90 == 89) GameSession.Tap("DemoCanvas");
				EngineHost.Step(1);
				System.Threading.Thread.Sleep(1);
			}
			EngineHost.Step(60);

			// the app closed mid-battle and started again (the device build, through Download): the start-up goes back into that battle,
			// and the map is not loaded over it
			session.Restart();
			SingletonBehaviour<ApplicationInfomation>.Instance.Environment.UseAssetBundle = true;
			GameSession.Tap("Title/ButtonRoot/Next");
			for (int i = 0; i < 3000 && GameSession.Scene("BattleStatusUICanvas") == null; i++)
			{
				Assert.Null(GameSession.Scene("FieldMap"));
				EngineHost.Step(1);
				System.Threading.Thread.Sleep(1);
			}
			EngineHost.Step(100);
			Assert.NotNull(GameSession.Scene("BattleStatusUICanvas"));
			Assert.Null(GameSession.Scene("FieldMap"));
			Assert.Equal(2, session.Server.Commands.Count(c => c == "startQuest"));
		}
	}
}
