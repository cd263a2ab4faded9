using System;
using System.Collections.Generic;
using UnityEngine;
using PRIROVEL.Engine;
using GameRequest;
using Xunit;

public class FieldMapTests
{
	// the start-up's end for a player past the tutorial, by taps from Title (GameSession.ToFieldMap); the menu is open to taps
	internal static FieldMapArea OpenFieldMap(GameSession _session)
	{
		_session.ToFieldMap();
		Assert.False(SingletonBehaviour<MapTouchAgent>.Instance.IsStop());
		return GameSession.Scene("FieldMapArea").GetComponent<FieldMapArea>();
	}

	// the button's own click: the area window stays hidden while its sprite from the (missing) atlas is not there, so a tap cannot reach it
	static void tap(GameObject _go)
	{
		_go.GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
	}

	[Fact]
	public void ATapOnALocationsBuildingOpensItsEpisodeList()
	{
		using (GameSession session = new GameSession())
		{
			OpenFieldMap(session);
			// the press reaches the map's touch through the touch mask laid over the map
			GameSession.Tap("ModelRoot/Map/UniquBldg[1]");
			GameSession.Until(() => GameSession.Scene("EpisodeList") != null);
			EngineHost.Step(30);
			Assert.Equal("Location 1", EngineHost.FindPath(GameSession.FullPath("EpisodeList/ImageEpisode/TitleImage/Text")).GetComponent<UnityEngine.UI.Text>().text);
		}
	}

	[Fact]
	public void ADragScrollsTheMap()
	{
		using (GameSession session = new GameSession())
		{
			OpenFieldMap(session);
			Vector3 before = EngineHost.FindPath("ModelRoot/Map").transform.localPosition;
			GameSession.Drag("MapCanvas/mapCanvasMiddleRoot/TouchMask/Mask", -100, 0, 10);
			EngineHost.Step(30);
			Assert.True(EngineHost.FindPath("ModelRoot/Map").transform.localPosition.x < before.x);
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
