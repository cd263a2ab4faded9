using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
using Xunit;

public class DemoTutorialTests
{
	// the guidance on screen (the navigation story scene's line)
	static string Shown()
	{
		return string.Join("|", GameObject.Find("DemoCanvas").GetComponentsInChildren<Text>().Select(t => t.text).Where(t => t.Length > 0));
	}

	// Frames until the battle's results, as a player does: every 10 frames a tap on the member the guidance leaves free (the others
	// count as having acted); each new line of guidance and each member tapped once guidance showed are noted.
	static void play(BattleController _bc, List<string> _shown, List<int> _tapped)
	{
		for (int i = 0; i < 6000 && GameSession.Scene("ResultCanvas4") == null; i++)
		{
			BattlePlayer member = _bc.GetPlayerList().FirstOrDefault(p => p.IsLive() && !p.IsActed() && p.state == BattleActor.State.Idle);
			BattleTutorial tutorial = _bc.GetComponentInChildren<BattleTutorial>();
			if (i % 10 == 0 && member != null && tutorial != null && !tutorial.CanFire() && Tutorial.Instance.IsFingerAnime())
			{
				// the guidance asks for the special attack: held, then flicked up
				GameSession.Drag(EngineHost.PathOf(member.button.gameObject), 0, 200, 60);
				_tapped.Add(-member.Param.Order);
			}
			else if (i % 10 == 0 && tutorial != null && Tutorial.Instance.IsFingerAnime() && _bc.Work.FeverMode == BcWork.FEVER_MODE.NON && _bc.statusUI.GetFeverActiveSpriteStudio().gameObject.activeInHierarchy)
			{
				// the guidance points at the fever button: a press at its text part's screen point
				Rect text = _bc.statusUI.GetFeverActiveSpriteStudio().GetPartsRect("text");
				float rate = 1024f / Screen.height;
				EngineHost.Press((text.x + text.width / 2 + 384 - (768 - Screen.width * rate) / 2) / rate, (text.y + text.height / 2 + 512) / rate);
				_tapped.Add(100);
			}
			else if (i % 10 == 0 && member != null && GameSession.Tap(member.button.gameObject) && _shown.Count > 0) _tapped.Add(member.Param.Order);
			string line = Shown();
			if (line.Length > 0 && (_shown.Count == 0 || _shown.Last() != line)) _shown.Add(line);
			EngineHost.Step(1);
			System.Threading.Thread.Sleep(1);
		}
	}

	[Fact]
	public void ANewPlayerIsGuidedThroughTwoBattlesTheTeamAndThePresentOnToTheThirdBattle()
	{
		using (GameSession session = new GameSession())
		{
			GameSession.Open("Title", 30);
			Assert.True(EngineHost.Tap("Canvas/Title(Clone)/ButtonRoot/Next"));
			GameSession.Until(() => AgreementWindow.CheckEnable(), 3000);
			Assert.True(EngineHost.Tap("Canvas/AgreementWindow(Clone)/ImageBg/ButtonYes"));
			GameSession.Until(() => SingletonBehaviour<NameWindow>.Instance.CheckEnable(), 3000);
			Assert.True(EngineHost.Type("Canvas/NameWindow(Clone)/Input/InputTitleParent", "Hero"));
			EngineHost.Step(2);
			Assert.True(EngineHost.Tap("Canvas/NameWindow(Clone)/Input/ButtonYes"));
			GameSession.Until(() => EngineHost.FindPath("Canvas/NameWindow(Clone)/Result").activeSelf, 3000);
			EngineHost.Step(1);
			Assert.True(EngineHost.Tap("Canvas/NameWindow(Clone)/Result/ButtonYes"));
			GameSession.Until(() => GameSession.Scene("BattleStatusUICanvas") != null, 3000);

			// the first battle's step is sent, then its quest started: the battle carries the tutorial's first phase and the quest's enemies
			Assert.Equal(new string[] { "setStep", "startQuest" }, session.Server.Commands.Skip(session.Server.Commands.Count - 2));
			Assert.Equal((int)TutorialStep.FIRST_BATTLE, session.Server.Player.Step);
			BattleController bc = GameSession.Scene("BattleController").GetComponent<BattleController>();
			Assert.Equal(1, bc.Work.param.Tutorial);
			Assert.Equal(new int[] { 2, 3, 1 }, bc.Work.eParam.Rounds.Select(r => (int)r.Enemies[0].EnemyNo).ToArray());

			List<string> shown = new List<string>();
			List<int> tapped = new List<int>();
			play(bc, shown, tapped);
			BattleTests.throughResults();
			GameSession.Until(() => GameSession.Scene("FieldMapArea") != null && Shown() == "Tap the quest office to take the next quest.");

			// the guidance came in the order of the battle's steps (those that wait for no action pass at once), the members it pointed
			// out were the first tapped, and its special attack was flicked
			string[] steps = { "Tap the glowing character to attack.", "Now tap this one too.", "This gauge shows the team's HP.",
				"Defeat every enemy to clear the round.", "Tap two characters one after the other to attack together.",
				"A strong enemy appears.", "Hold the character then flick up to fire the special attack." };
			Assert.Equal(steps, shown.Where(steps.Contains).Distinct().ToArray());
			Assert.Equal(new int[] { 4, 3 }, tapped.Take(2).ToArray());
			Assert.Contains(-4, tapped);
			// the won quest moved the player on to the second battle's step, whose guidance the map shows
			Assert.Equal("endQuest", session.Server.Commands.Last());
			Assert.Equal((int)TutorialStep.SECOND_BATTLE, session.Server.Player.Step);
			Assert.Equal((int)TutorialStep.SECOND_BATTLE, PlayerParameterCache.GetStep());

			// the second quest, at the quest office, each screen with its guidance: the episode, the quest, a helper, the team's go
			EngineHost.Step(90);
			GameSession.Tap("ModelRoot/Map/Location[3]");
			GameSession.Until(() => Shown() == "Choose the episode.");
			EngineHost.Step(60);
			GameSession.Tap("EpisodeList/ImageEpisode/EpisodeIconBase/EpisodeIconBase(Clone)[1]/EpisodeImage");
			GameSession.Until(() => Shown() == "Choose the quest.");
			EngineHost.Step(60);
			GameSession.Tap("EpisodeList/ImageEpisode/QuestInfoImage/DecideButtonBase/DecideButton");
			GameSession.Until(() => Shown() == "Choose a helper.");
			EngineHost.Step(60);
			GameSession.Tap("Canvas/HelperList(Clone)/Window/ImageBgMask/BgBase2/BgBase1/HelperListBase/ImageScrollView/ScrollRect/PanelBase/HelperIcon(Clone)[1]/Button");
			GameSession.Until(() => Shown() == "Start the quest.");
			EngineHost.Step(60);
			GameSession.Tap("Canvas/TeamSelect(Clone)/Window/ImageBgMask/BgBase2/BgBase1/PlateBase/ButtonBase/ImageBg/ButtonGo");
			// the quest's story before it, a line a tap, then the second battle with its guidance
			GameSession.Until(() => Shown().Contains("Long ago in a small town..."));
			foreach (string line in new string[] { "Hello there.", "Shall we go?", "Tap the glowing character to attack." })
			{
				// the next-page cursor: the scene waits for a tap
				GameSession.Until(() => EngineHost.FindPath("DemoUICanvas(Clone)/Cursor") != null && EngineHost.FindPath("DemoUICanvas(Clone)/Cursor").activeInHierarchy);
				GameSession.Tap("DemoCanvas");
				GameSession.Until(() => Shown().Contains(line), 3000);
			}
			bc = GameSession.Scene("BattleController").GetComponent<BattleController>();
			Assert.Equal(2, bc.Work.param.Tutorial);
			Assert.Equal("startQuest", session.Server.Commands.Last());

			// the second battle: the helper in the third seat, guided after the two of the first; the fever button pressed
			tapped.Clear();
			play(bc, shown, tapped);
			Assert.Equal(new int[] { 4, 3, 2, 100 }, tapped.Take(4).ToArray());
			BattleTests.throughResults();
			Assert.Equal((int)TutorialStep.SET_TEAM, session.Server.Player.Step);
			// the team: from the menu, the second place, the character the guidance unlocks, set
			GameSession.Until(() => GameSession.AlertText() != null);
			GameSession.TapAlert();
			GameSession.Until(() => Shown() == "Open the team screen.");
			GameSession.Tap("Canvas/MOUI(Clone)/MenuButton");
			EngineHost.Step(30);
			GameSession.Tap("Canvas/MOUI(Clone)/Icons/SetTeam");
			GameSession.Until(() => Shown() == "Choose the place to set a character.");
			EngineHost.Step(100);
			GameSession.Tap("Canvas/SetTeam(Clone)/Window/SetTeamBase/TeamObject(Clone)[1]/TeamBase/CharaImage(Clone)[2]/BrankImage");
			GameSession.Until(() => Shown() == "Choose the character to set.");
			EngineHost.Step(100);
			// one finger points at the character to set
			Assert.Single(UnityEngine.Object.FindObjectsOfType<SpriteStudio>(), s => s.name == "navi_touch.dss");
			CharaFrame chara = GameObject.Find("SetTeamMember(Clone)").GetComponentsInChildren<CharaFrame>().First(f => f.Serial == session.Server.Player.Cards[3].Serial);
			GameSession.Tap(chara.gameObject, "");
			GameSession.Until(() => Shown() == "The team is set.");
			EngineHost.Step(100);
			GameSession.Tap("Canvas/SetTeam(Clone)/Window/ImageBgMask/BgBase2/BgBase1/PlateBase/ButtonBase/ImageBg/ButtonGo");
			GameSession.Until(() => GameSession.AlertText() != null);
			GameSession.TapAlert();
			// the present on the map, then the third battle's guidance
			GameSession.Until(() => Shown() == "A present is on the map: tap it to receive it.");
			Assert.Equal((int)TutorialStep.CHARA_PRESENT, session.Server.Player.Step);
			EngineHost.Step(200);
			GameSession.Tap("ModelRoot/Map/CharaRoot[1]");
			GameSession.Until(() => GameSession.AlertText() != null);
			GameSession.TapAlert();
			GameSession.Until(() => Shown() == "Tap the battle sign to take the next quest.");
			Assert.Equal((int)TutorialStep.THIRD_BATTLE, session.Server.Player.Step);
		}
	}

	[Fact]
	public void TitleMovesAPlayerPastTheDownloadStepOnToTheMissionStepAndTheFieldMap()
	{
		using (GameSession session = new GameSession())
		{
			// the device build, as host/ runs it: the step's resources through the Download screen
			SingletonBehaviour<ApplicationInfomation>.Instance.Environment.UseAssetBundle = true;
			session.SignIn("Hero");
			Assert.False(GameSession.Run(cb => GameRequest.User.SetStep((int)TutorialStep.ASSETS_DOWNLOAD, cb)).IsFailed);
			session.Server.Commands.Clear();

			GameSession.Open("Title", 30);
			Assert.True(EngineHost.Tap("Canvas/Title(Clone)/ButtonRoot/Next"));
			GameSession.Until(() => GameSession.AlertText() == LocalizedString.Get("downloadConfirmation"), 3000);
			GameSession.TapAlert(true);
			GameSession.Until(() => File.Exists(BundleLoader.GetBundleFilePath("common")) && EngineHost.FindPath("Canvas/Download(Clone)/NextButton").activeSelf, 3000);
			Assert.True(EngineHost.Tap("Canvas/Download(Clone)/NextButton"));
			GameSession.Until(() => SingletonBehaviour<PFSceneManager>.Instance.GetScene("FieldMap") != null, 3000);

			Assert.Equal((int)TutorialStep.MISSION, session.Server.Player.Step);
			Assert.Equal((int)TutorialStep.MISSION, PlayerParameterCache.GetStep());
			Assert.Equal("setStep", session.Server.Commands.Last());
			Assert.DoesNotContain("getInfoList", session.Server.Commands);
			// where the map's guidance for the mission step takes over
			GameSession.Until(() => Shown() == "Open the missions.");
		}
	}


	[Fact]
	public void APlainNaviStartedOverAFirstExplanationLiftsItsTapWall()
	{
		using (GameSession session = new GameSession())
		{
			// Evolution opened from the menu shows its first-time explanation behind a wall that blocks other taps
			session.ToFieldMap();
			GameSession.Tap("MOUI/MenuButton");
			GameSession.Tap("MOUI/Icons/Evolution");
			GameSession.Until(() => EngineHost.FindPath("AlertCanvas/ClearWall(Clone)") != null);

			Tutorial.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.MISSION, Tutorial.DEMO_NAVI_NAME_NO.MISSION_01);
			EngineHost.Step(5);

			Assert.Null(EngineHost.FindPath("AlertCanvas/ClearWall(Clone)"));
		}
	}
}
