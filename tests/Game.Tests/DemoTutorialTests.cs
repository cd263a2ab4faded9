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
	static bool DemoLoaded
	{
		get { return SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo") != null; }
	}

	// the texts the story scene shows (telops and dialogue)
	static string[] Shown()
	{
		return GameObject.Find("DemoCanvas").GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
	}

	// the next-page cursor: the scene waits for a tap
	static bool Waiting()
	{
		GameObject cursor = GameObject.Find("DemoUICanvas(Clone)/Cursor");
		return cursor != null && cursor.activeInHierarchy;
	}

	// the story scene of demo 1, started as the quest start starts it (BattleController, Step.InitQuest)
	static void StartStory()
	{
		SingletonBehaviour<Master>.Instance.Add(File.ReadAllText(GameSession.MasterPath));
		SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Demo");
		DemoDetail demo = SingletonBehaviour<Master>.Instance.FindEntity<DemoEntity>().Find(1);
		Demo.Demo.SetParam(demo.DemoFileName, demo.DemoKey, Demo.Demo.DEMO_KIND.DEMO_KIND_QUEST);
		Demo.Demo.SetFadeOutBGM();
	}

	// a tap on the screen, then frames until the scene waits again or ends
	static void TapScreen()
	{
		Assert.True(EngineHost.Tap("DemoCanvas"));
		GameSession.Until(() => !Waiting());
		GameSession.Until(() => Waiting() || Demo.Demo.IsEndDemo());
	}

	[Fact]
	public void StorySceneAdvancesOneTapPerLineToItsEndAndCloses()
	{
		using (new GameSession())
		{
			StartStory();
			GameSession.Until(Waiting);
			Assert.Equal(new string[] { "Long ago in a small town..." }, Shown());
			EngineHost.Step(60);
			Assert.True(Waiting());
			Assert.False(Demo.Demo.IsEndDemo());

			TapScreen();
			Assert.Contains("Hello there.", Shown());
			TapScreen();
			Assert.Contains("Shall we go?", Shown());
			Assert.DoesNotContain("Hello there.", Shown());
			Assert.False(Demo.Demo.IsEndDemo());
			TapScreen();
			Assert.True(Demo.Demo.IsEndDemo());

			// the caller closes the scene when it reports its end
			Demo.Demo.OnClose();
			EngineHost.Step(1);
			Assert.False(DemoLoaded);
		}
	}

	[Fact]
	public void SkipEndsTheStoryAtOnce()
	{
		using (new GameSession())
		{
			StartStory();
			GameSession.Until(Waiting);
			Assert.True(EngineHost.Tap("DemoUICanvas(Clone)/skipButton/SkipButton"));
			EngineHost.Step(5);

			Assert.True(Demo.Demo.IsEndDemo());
			Assert.DoesNotContain("Hello there.", Shown());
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
		}
	}

	[Fact]
	public void FreshPlayerSignsUpThroughTitleIntoTheTutorialBattleWithTheTeam()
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
			GameSession.Until(() => SingletonBehaviour<PFSceneManager>.Instance.GetScene("BattleStatusUICanvas") != null, 3000);
			EngineHost.Step(30);

			// the first battle's step is sent, then the quest is started, and the battle carries the tutorial's first phase
			Assert.Equal(new string[] { "setStep", "startQuest" }, session.Server.Commands.Skip(session.Server.Commands.Count - 2));
			Assert.Equal((int)TutorialStep.FIRST_BATTLE, session.Server.Player.Step);
			BattleController bc = SingletonBehaviour<PFSceneManager>.Instance.GetScene("BattleController").GetComponent<BattleController>();
			Assert.True(bc.IsTutorial());
			Assert.Equal(1, bc.Work.param.Tutorial);
			// with the enemies of its quest's rounds in the master data
			Assert.Equal(new int[] { 2, 3 }, bc.Work.eParam.Rounds.Select(r => (int)r.Enemies[0].EnemyNo).ToArray());

			// the player's team (slot order, as the server holds it) is the battle's team
			Dictionary<string, object> team = (Dictionary<string, object>)((List<object>)session.Server.Player.Team["teams"])[0];
			long[] serials = ((List<object>)team["cards"]).Cast<Dictionary<string, object>>().OrderBy(c => Convert.ToInt64(c["slotNo"])).Select(c => Convert.ToInt64(c["cardSerial"])).ToArray();
			Assert.Equal(serials, bc.Work.param.players.Select(p => p.CardSerial).ToArray());
			Assert.Equal(session.Server.Player.Cards.Where(c => serials.Contains(c.Serial)).Sum(c => c.Hp), (int)bc.Work.MaxHp);

			// its first guide is up and holds every member until it points one out
			Assert.True(Tutorial.Instance.IsDemo());
			Assert.True(bc.GetPlayerList().All(p => p.IsActed()));
		}
	}
}
