using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
using Xunit;

/// <summary>
/// The debug screens, each played as its own scene as host/ does with "--scene NAME" (in the project's folder, with the master
/// data), then driven by taps.
/// </summary>
public class DebugScreenTests
{
	// host/'s start with --scene: the master data, then that scene instead of Title
	static GameObject play(string _scene, int _frames = 10)
	{
		SingletonBehaviour<Master>.Instance.Add(File.ReadAllText(GameSession.MasterPath));
		return GameSession.Open(_scene, _frames);
	}

	[Fact]
	public void DebugCharaListShowsTheMasterCharactersAndCloses()
	{
		using (new GameSession())
		{
			GameObject scene = play("DebugCharaList");
			List<CardDetail> cards = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().FindCollection("itemNo > 0");
			Transform panel = scene.transform.Find("ImageBgBase/ScrollRect/PanelBase");
			Assert.True(cards.Count > 1);
			Assert.Equal(cards.Count, panel.childCount);
			for (int i = 0; i < cards.Count; i++)
			{
				Assert.Equal(cards[i].ImageBaseName + "_th", panel.Find("Member." + i + "/Image").GetComponent<Image>().sprite.name);
			}

			GameSession.Tap("DebugCharaList/ButtonClose");
			EngineHost.Step(1);
			Assert.Null(GameSession.Scene("DebugCharaList"));
		}
	}

	[Fact]
	public void ScreenDebugShowsTheScreenInfoAndCloses()
	{
		using (new GameSession())
		{
			GameObject scene = play("ScreenDebug");
			GameSession.Tap("ScreenDebug/DebugCanvas/ButtonBaseInfo");
			EngineHost.Step(1);
			string info = scene.transform.Find("BaseInfo/Contents/Panel/Text").GetComponent<Text>().text;
			Assert.Contains("Screen.width : " + Screen.width, info);
			Assert.Contains("\tDebugCanvas\n", info);

			GameSession.Tap("ScreenDebug/DebugCanvas/ButtonClose");
			EngineHost.Step(1);
			Assert.Null(GameSession.Scene("ScreenDebug"));
		}
	}

	[Fact]
	public void DemoDebugListsTheShippedScriptsAndPlaysTheChosenOneToItsEnd()
	{
		string cwd = Directory.GetCurrentDirectory();
		using (new GameSession())
		{
			// the project's folder, as the editor (and host/) runs in: its story folder is a link to the shipped scripts
			Directory.SetCurrentDirectory(Path.GetDirectoryName(Path.GetDirectoryName(EngineHost.ResourcesPath)));
			try
			{
				GameObject scene = play("DemoDebug");
				GameSession.Tap("DemoDebug/DemoTitleScrollView/Content/demo");
				EngineHost.Step(2);
				GameSession.Tap("DemoDebug/DemoFileScrollView/Content/demo_0001");
				EngineHost.Step(2);
				GameSession.Tap("DemoDebug/DemoKeyScrollView/Content/demo_0001");
				GameSession.Until(() => GameSession.Scene("Demo") != null, 10);

				// a tap moves the story on, to its last line and its end; then the key list is back
				bool said = false;
				for (int i = 0; i < 3000 && GameSession.Scene("Demo") != null; i++)
				{
					EngineHost.Step(1);
					foreach (Text t in GameObject.Find("DemoCanvas").GetComponentsInChildren<Text>()) said |= t.text.Contains("Shall we go?");
					if (i % 30 == 29) EngineHost.Tap("DemoCanvas");
				}
				Assert.True(said);
				Assert.Null(GameSession.Scene("Demo"));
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
	public void TutorialScreenPlaysItsGuidanceThenItsGoButtonCloses()
	{
		using (new GameSession())
		{
			// DebugTutorialBase, at the first tutorial step (a new player's): the quest guidance plays, Go waits for its end
			play("Tutorial");
			const string go = "Tutorial/ImageBgMask/BgBase2/BgBase1/PlateBase/ButtonBase/ImageBg/ButtonGo";
			Button goButton = EngineHost.FindPath(GameSession.FullPath(go)).GetComponent<Button>();
			GameSession.Until(() => GameObject.Find("DemoCanvas").GetComponentsInChildren<Text>().Length > 0 && GameObject.Find("DemoCanvas").GetComponentsInChildren<Text>()[0].text == "Choose the episode.", 100);
			GameSession.Tap(go);
			EngineHost.Step(1);
			Assert.NotNull(GameSession.Scene("Tutorial"));

			for (int i = 0; i < 20 && !goButton.interactable; i++)
			{
				EngineHost.Tap("DemoCanvas");
				EngineHost.Step(30);
			}
			GameSession.Tap(go);
			EngineHost.Step(1);
			Assert.Null(GameSession.Scene("Tutorial"));
			Assert.Null(GameSession.Scene("Demo"));
			Assert.True(EngineHost.FindPath("Canvas/ButtonBack") == null);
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

			play("Sample", 1);
			GameSession.Until(() => CardCache.Find(extra.Serial) != null);
			Assert.Equal(6, CardCache.Find(extra.Serial).ItemNo);
		}
	}
}
