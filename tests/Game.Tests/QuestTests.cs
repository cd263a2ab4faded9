using System;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
using GameObjectExtensions;
using Xunit;

public class QuestTests
{
	// From the field map: location 1's EpisodeList, its first episode, the first quest's details and decide, the first helper,
	// then the team's go. The icons' buttons are clicked by their own listeners (EpisodeList reads the touch through its own
	// touch areas, which have no size here).
	internal static void DecideFirstQuest(GameSession _session)
	{
		FieldMapTests.OpenFieldMap(_session);
		SingletonBehaviour<LocationAgent>.Instance.Get(1).TouchEvent(new TouchInfo());
		GameObject episodeList = SingletonBehaviour<PFSceneManager>.Instance.GetScene("EpisodeList");
		EngineHost.Step(30);

		EpisodeIcon episode = UnityEngine.Object.FindObjectOfType<EpisodeIcon>();
		Assert.Equal(1, episode.EpsodeDetail.EpisodeNo);
		episode.transform.Find("EpisodeImage").GetComponent<Button>().onClick.Invoke();
		EngineHost.Step(30);
		GameSession.Tap(episodeList, "ImageEpisode/QuestInfoImage/DecideButtonBase/DecideButton");
		EngineHost.Step(30);

		HelperList helperList = UnityEngine.Object.FindObjectOfType<HelperList>();
		helperList.gameObject.FindChildRecursively("HelperIcon(Clone)").transform.Find("Button").GetComponent<Button>().onClick.Invoke();
		EngineHost.Step(30);
		TeamSelect teamSelect = UnityEngine.Object.FindObjectOfType<TeamSelect>();
		teamSelect.gameObject.FindChildRecursively("ButtonGo").GetComponent<Button>().onClick.Invoke();
	}

	[Fact]
	public void DecidingAQuestWithTeamAndHelperStartsItsBattle()
	{
		using (GameSession session = new GameSession())
		{
			DecideFirstQuest(session);
			GameSession.Until(() => SingletonBehaviour<PFSceneManager>.Instance.GetScene("BattleController") != null);

			// startQuest spent quest 1's stamina (4 of 30) and opened a battle
			Assert.Equal(26, session.Server.Player.Stamina);
			Assert.Equal(1, session.Server.Player.BattleNo);
			Assert.Null(SingletonBehaviour<PFSceneManager>.Instance.GetScene("EpisodeList"));
		}
	}

	[Fact]
	public void WithoutEnoughStaminaTheStaminaPopupShowsAndNothingIsSent()
	{
		using (GameSession session = new GameSession())
		{
			session.Server.Player.Stamina = 3;
			DecideFirstQuest(session);
			GameSession.Until(() => SingletonBehaviour<PFSceneManager>.Instance.GetScene("UmehoshiPopup") != null);
			EngineHost.Step(30);

			Assert.Equal(3, session.Server.Player.Stamina);
			Assert.Equal(0, session.Server.Player.BattleNo);
			Assert.Null(SingletonBehaviour<PFSceneManager>.Instance.GetScene("BattleController"));
			Assert.NotNull(SingletonBehaviour<PFSceneManager>.Instance.GetScene("EpisodeList"));
		}
	}

	[Fact]
	public void ACostAboveTheStaminaMaximumIsRefusedWithItsAlert()
	{
		using (GameSession session = new GameSession())
		{
			session.Server.Player.Stamina = session.Server.Player.StaminaMax = 3;
			DecideFirstQuest(session);
			GameSession.Until(() => CommonAlert.CheckEnable());

			Assert.Equal(LocalizedString.Get("noStamina"), EngineHost.FindPath("AlertCanvas/Alert/ImageBg/TextParent/TextAlert").GetComponent<Text>().text);
			Assert.Null(SingletonBehaviour<PFSceneManager>.Instance.GetScene("UmehoshiPopup"));
			Assert.Equal(0, session.Server.Player.BattleNo);
		}
	}
}
