using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
using Xunit;

/// <summary>
/// The debug screens the code carries, each loaded by its scene name through PFSceneManager.
/// </summary>
public class DebugScreenTests
{
	[Fact]
	public void DebugCharaListShowsEveryCardWithItsNumberAndCloses()
	{
		using (new GameSession())
		{
			SingletonBehaviour<Master>.Instance.Add(File.ReadAllText(GameSession.MasterPath));
			List<CardDetail> cards = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().FindCollection("itemNo > 0");
			Assert.NotEmpty(cards);

			GameObject scene = GameSession.Open("DebugCharaList", 10);
			Transform panel = scene.transform.Find("ImageBgBase/ScrollRect/PanelBase");
			Assert.Equal(cards.Count, panel.childCount);
			for (int i = 0; i < cards.Count; i++)
			{
				Transform frame = panel.GetChild(i);
				Assert.Equal("Member." + i, frame.name);
				Assert.Equal(cards[i].ImageBaseName + "_th", frame.Find("Image").GetComponent<Image>().sprite.name);
			}

			GameSession.Tap(scene, "ButtonClose");
			EngineHost.Step(1);
			Assert.Null(SingletonBehaviour<PFSceneManager>.Instance.GetScene("DebugCharaList"));
		}
	}

	[Fact]
	public void ScreenDebugSwitchesModesAndShowsTheScreenInfo()
	{
		using (new GameSession())
		{
			GameObject scene = GameSession.Open("ScreenDebug");
			ScreenDebug screen = scene.GetComponent<ScreenDebug>();
			Assert.True(scene.transform.Find("DebugCanvas").GetComponent<Canvas>().enabled);

			screen.ChangeMode("1");
			Assert.False(screen.BaseInfo.activeSelf);
			screen.ChangeMode("0");
			Assert.True(screen.BaseInfo.activeSelf);
			EngineHost.Step(1);
			string info = screen.BaseInfo.transform.Find("Contents/Panel/Text").GetComponent<Text>().text;
			Assert.Contains("Screen.width : " + Screen.width, info);
			Assert.Contains("\tDebugCanvas\n", info);

			screen.OnClose();
			EngineHost.Step(1);
			Assert.Null(SingletonBehaviour<PFSceneManager>.Instance.GetScene("ScreenDebug"));
		}
	}

	[Fact]
	public void DemoDebugBrowsesTheStoryScriptsAndPlaysTheChosenScene()
	{
		string cwd = Directory.GetCurrentDirectory();
		using (GameSession session = new GameSession())
		{
			session.SignIn();
			// DemoDebug lists the scripts of the project's story folder, relative to where the program runs
			string project = Path.Combine(Path.GetTempPath(), "prirovel_demodebug");
			string scripts = Path.Combine(project, "Assets", "AssetBundleData", "Demo", "DemoScript", "Resources");
			if (Directory.Exists(project)) Directory.Delete(project, true);
			Directory.CreateDirectory(scripts);
			File.Copy(Path.Combine(EngineHost.ResourcesPath, "demo_0001.txt"), Path.Combine(scripts, "demo_0001.txt"));
			Directory.SetCurrentDirectory(project);
			try
			{
				GameObject scene = GameSession.Open("DemoDebug");
				GameSession.Tap(scene, "DemoTitleScrollView/Content/demo");
				EngineHost.Step(2);
				Assert.Equal("demo", scene.transform.Find("File").GetComponent<Text>().text);
				GameSession.Tap(scene, "DemoFileScrollView/Content/demo_0001");
				EngineHost.Step(2);
				Assert.True(scene.transform.Find("DemoKeyScrollView").gameObject.activeSelf);
				GameSession.Tap(scene, "DemoKeyScrollView/Content/demo_0001");
				GameSession.Until(() => SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo") != null, 10);

				// the scene plays its lines to the end (a tap moves the story on), then the key list is back
				bool said = false;
				for (int i = 0; i < 3000 && SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo") != null; i++)
				{
					EngineHost.Step(1);
					foreach (Text t in GameObject.Find("DemoCanvas").GetComponentsInChildren<Text>()) said |= t.text.Contains("Shall we go?");
					if (i % 30 == 29) EngineHost.Tap("DemoCanvas");
				}
				Assert.True(said);
				Assert.Null(SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo"));
				EngineHost.Step(2);
				Assert.True(scene.transform.Find("DemoKeyScrollView/Content/demo_0001").gameObject.activeInHierarchy);
			}
			finally
			{
				Directory.SetCurrentDirectory(cwd);
			}
		}
	}

	[Fact]
	public void SampleGetsThePlayersCardsFromTheServer()
	{
		using (GameSession session = new GameSession())
		{
			session.SignIn();
			// a card the player gains on the server after sign-in reaches the client only through Sample's GetCardList
			GameServer.ServerCard extra = session.Server.Player.NewCard(6, 0, 0);
			session.Server.Player.Cards.Add(extra);
			Assert.Null(CardCache.Find(extra.Serial));

			GameSession.Open("Sample");
			GameSession.Until(() => session.Server.Commands.Contains("getCardList") && CardCache.Find(extra.Serial) != null);
			Assert.Equal(6, CardCache.Find(extra.Serial).ItemNo);
		}
	}
}
