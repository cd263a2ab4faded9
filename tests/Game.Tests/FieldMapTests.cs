using System;
using System.Collections.Generic;
using UnityEngine;
using PRIROVEL.Engine;
using GameRequest;
using Xunit;

public class FieldMapTests
{
	// the start-up's end for a player past the tutorial: FieldMap loaded and sent to the start area (the last location
	// the player stood at, if any), as Download.startFieldMap does
	internal static FieldMapArea OpenFieldMap(GameSession _session, int _lastLocationNo = 0)
	{
		_session.SignIn();
		Assert.False(GameSession.Run(cb => User.SetStep((int)TutorialStep.END, cb)).IsFailed);
		GetUserDataTime.Time = ServerTime.GetDateTime;	// as Title stamps it after getUserData
		if (_lastLocationNo > 0) SingletonBehaviour<LocalCache>.Instance.Add(FieldMap.SaveChacheKey, _lastLocationNo);
		GameObject fieldMap = SingletonBehaviour<PFSceneManager>.Instance.LoadScene("FieldMap");
		fieldMap.GetComponent<FieldMap>().MoveRequestStartArea();
		GameSession.Until(() => MapOverlayController.Instance.GetOpenAreaNo() > 0 && SingletonBehaviour<PFSceneManager>.Instance.GetScene("FieldMapArea").activeSelf);
		// the map's opening notices (e.g. the shrine battle unlocked) wait for their alert's yes
		for (int i = 0; i < 120; i++)
		{
			if (CommonAlert.CheckEnable()) EngineHost.Tap("AlertCanvas/Alert/ImageBg/ButtonParent/ImageYesBack/ButtonYes");
			EngineHost.Step(1);
		}
		Assert.False(SingletonBehaviour<MapTouchAgent>.Instance.IsStop());
		return SingletonBehaviour<PFSceneManager>.Instance.GetScene("FieldMapArea").GetComponent<FieldMapArea>();
	}

	// the button's own click: the area window stays hidden while its sprite from the (missing) atlas is not there, so a tap cannot reach it
	static void tap(GameObject _go)
	{
		_go.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
	}

	[Fact]
	public void TapOnUnlockedLocationOpensItsEpisodeList()
	{
		using (GameSession session = new GameSession())
		{
			OpenFieldMap(session);
			Assert.Equal(1, MapOverlayController.Instance.GetOpenAreaNo());
			Location location = SingletonBehaviour<LocationAgent>.Instance.Get(1);
			Assert.NotEqual(LocationUnlockState.Lock, location.UnlockState);

			location.TouchEvent(new TouchInfo());
			GameSession.Until(() => SingletonBehaviour<PFSceneManager>.Instance.GetScene("EpisodeList") != null);
		}
	}

	[Fact]
	public void TapOnLockedLocationOpensNoEpisodeList()
	{
		using (GameSession session = new GameSession())
		{
			// the player stands at location 2, whose quest is not open yet
			OpenFieldMap(session, 2);
			Location location = SingletonBehaviour<LocationAgent>.Instance.Get(2);
			Assert.Equal(LocationUnlockState.Lock, location.UnlockState);
			Assert.Equal(2, SingletonBehaviour<FieldMapPlayerAgent>.Instance.GetActivePlayer().GetLastLocationNo());

			location.TouchEvent(new TouchInfo());
			Assert.Null(SingletonBehaviour<PFSceneManager>.Instance.GetScene("EpisodeList"));
		}
	}

	// the area icons of the MoveArea screen, by area number (master order of the town's areas)
	static List<GameObject> areaIcons()
	{
		GameObject moveArea = SingletonBehaviour<PFSceneManager>.Instance.GetScene("MoveArea");
		List<GameObject> icons = new List<GameObject>();
		foreach (Transform city in moveArea.transform.Find("MoveAreaImage/Mask"))
		{
			foreach (Transform icon in city)
			{
				if (icon.name != "Name") icons.Add(icon.gameObject);
			}
		}
		return icons;
	}

	[Fact]
	public void MoveAreaRefusesALockedArea()
	{
		using (GameSession session = new GameSession())
		{
			FieldMapArea area = OpenFieldMap(session);

			// area 2 is locked while none of its quests is open
			area.OnClickBackButton("MoveArea");
			GameSession.Until(() => SingletonBehaviour<PFSceneManager>.Instance.GetScene("MoveArea") != null);
			EngineHost.Step(30);
			GameObject locked = areaIcons()[1];
			Assert.True(locked.transform.Find("LockImage").gameObject.activeSelf);
			tap(locked.transform.Find("AreaViewImage").gameObject);
			EngineHost.Step(30);
			Assert.NotNull(SingletonBehaviour<PFSceneManager>.Instance.GetScene("MoveArea"));
			Assert.Equal(1, MapOverlayController.Instance.GetOpenAreaNo());
		}
	}

	[Fact]
	public void MoveAreaMovesTheMapToAnUnlockedArea()
	{
		using (GameSession session = new GameSession())
		{
			// a quest of area 2 is open: the map starts there, at the newest quest
			session.Server.Player.Quests[4] = 0;
			FieldMapArea area = OpenFieldMap(session);
			Assert.Equal(2, MapOverlayController.Instance.GetOpenAreaNo());
			area.OnClickBackButton("MoveArea");
			GameSession.Until(() => SingletonBehaviour<PFSceneManager>.Instance.GetScene("MoveArea") != null);
			EngineHost.Step(30);
			GameObject unlocked = areaIcons()[0];
			Assert.False(unlocked.transform.Find("LockImage").gameObject.activeSelf);
			tap(unlocked.transform.Find("AreaViewImage").gameObject);
			GameSession.Until(() => MapOverlayController.Instance.GetOpenAreaNo() == 1 && SingletonBehaviour<LocationAgent>.Instance.Get(1) != null);
			Assert.Null(SingletonBehaviour<PFSceneManager>.Instance.GetScene("MoveArea"));
		}
	}
}
