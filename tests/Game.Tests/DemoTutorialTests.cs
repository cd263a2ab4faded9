using System;
using System.IO;
using System.Linq;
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
			session.SignIn("Hero");
			Assert.False(GameSession.Run(cb => GameRequest.User.SetStep((int)TutorialStep.ASSETS_DOWNLOAD, cb)).IsFailed);
			session.Server.Commands.Clear();

			GameSession.Open("Title", 30);
			Assert.True(EngineHost.Tap("Canvas/Title(Clone)/ButtonRoot/Next"));
			GameSession.Until(() => SingletonBehaviour<PFSceneManager>.Instance.GetScene("FieldMap") != null, 3000);

			Assert.Equal((int)TutorialStep.MISSION, session.Server.Player.Step);
			Assert.Equal((int)TutorialStep.MISSION, PlayerParameterCache.GetStep());
			Assert.Equal("setStep", session.Server.Commands.Last());
			Assert.DoesNotContain("getInfoList", session.Server.Commands);
		}
	}
}
