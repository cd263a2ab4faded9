using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
using Xunit;

public class TeamTests : IDisposable
{
	private readonly GameSession session = new GameSession();

	public void Dispose()
	{
		session.Dispose();
	}

	private const string Team = "Window/SetTeamBase/TeamObject(Clone)[1]/TeamBase";

	/// <summary>SetTeam opened by taps on the menu over the field map (after the map's opening notice), once its teams are laid out.</summary>
	private static GameObject openSetTeam()
	{
		GameSession.Tap("MOUI/MenuButton");
		EngineHost.Step(5);
		GameSession.Tap("MOUI/Icons/SetTeam");
		GameSession.Until(() => GameSession.Scene("SetTeam") != null && laidOut(GameSession.Scene("SetTeam")));
		return GameSession.Scene("SetTeam");
	}

	/// <summary>The teams are laid out once the style wheel is made (Find would make a placeholder child: not used to wait).</summary>
	private static bool laidOut(GameObject _scene)
	{
		return _scene.GetComponentsInChildren<PRIROVEL.BattleStatus.TeamStyleChanger>().Length > 0;
	}

	/// <summary>The object at the path under the scene, as host/ finds it (nothing made on demand).</summary>
	private static GameObject find(GameObject _scene, string _path)
	{
		return EngineHost.FindPath(EngineHost.PathOf(_scene) + "/" + _path);
	}

	/// <summary>The stand-in's team (teams as Card.SetTeam last kept them).</summary>
	private Dictionary<string, object> serverTeam(long _teamNo)
	{
		return ((List<object>)session.Server.Player.Team["teams"]).Cast<Dictionary<string, object>>().First(t => Convert.ToInt64(t["teamNo"]) == _teamNo);
	}

	private static long slotSerial(Dictionary<string, object> _team, int _slotNo)
	{
		return ((List<object>)_team["cards"]).Cast<Dictionary<string, object>>().Where(c => Convert.ToInt64(c["slotNo"]) == _slotNo).Select(c => Convert.ToInt64(c["cardSerial"])).First();
	}

	/// <summary>Types a name in the team name popup and decides it.</summary>
	private static void nameTeam(GameObject _scene, string _name)
	{
		GameSession.Tap(_scene, Team + "/TeamStatusBase/NameButtonBase/Button");
		GameSession.Until(() => GameSession.Child("AlertCanvas", "TeamNamePopup") != null);
		GameObject popup = GameSession.Child("AlertCanvas", "TeamNamePopup");
		Assert.True(EngineHost.Type(EngineHost.PathOf(popup) + "/TeamNamePopup/TextParent/InputField", _name));
		GameSession.Tap(popup, "TeamNamePopup/ButtonParent/ImageBack/ButtonOK");
		GameSession.Until(() => popup == null);
	}

	private static void decide(GameObject _scene)
	{
		GameObject go = find(_scene, "Window/ImageBgMask/BgBase2/BgBase1/PlateBase/ButtonBase/ImageBg/ButtonGo");
		GameSession.Until(() => go.activeInHierarchy);
		Assert.True(GameSession.Tap(go));
		GameSession.Until(() => GameSession.AlertText() != null);
	}

	[Fact]
	public void ReplacingAMemberAndNamingTheTeamIsSentAndShownOnReopening()
	{
		GameServer.ServerCard spare = session.Server.Player.NewCard(5, 0, 0);
		session.Server.Player.Cards.Add(spare);
		session.ToFieldMap();
		GameObject scene = openSetTeam();
		nameTeam(scene, "Reds");

		// the first slot of team 1: the character list opens, the spare character is picked
		GameSession.Tap(scene, Team + "/CharaImage(Clone)[1]/ParamImage");
		GameSession.Until(() => GameObject.Find("SetTeamMember(Clone)") != null && GameObject.Find("SetTeamMember(Clone)").GetComponentsInChildren<CharaFrame>().Any(f => f.Serial == spare.Serial));
		GameSession.Tap(GameObject.Find("SetTeamMember(Clone)").GetComponentsInChildren<CharaFrame>().First(f => f.Serial == spare.Serial).gameObject, "");
		GameSession.Until(() => find(scene, Team + "/CharaImage(Clone)[1]").GetComponentsInChildren<CharaFrame>().Any(f => f.Serial == spare.Serial));

		decide(scene);
		Assert.Equal(LocalizedString.Get("decideTeam"), GameSession.AlertText());
		GameSession.TapAlert();
		GameSession.Until(() => SingletonBehaviour<PFSceneManager>.Instance.GetScene("SetTeam") == null);

		Assert.Contains("setTeam", session.Server.Commands);
		Assert.Equal(spare.Serial, slotSerial(serverTeam(1), 1));
		Assert.Equal("Reds", serverTeam(1)["name"]);
		Assert.Equal(spare.Serial, TeamCache.Find(1).MemberList[0].Serial);

		scene = openSetTeam();
		Assert.Equal("Reds", find(scene, Team + "/TeamStatusBase/TeamStatusImage/TeamNameText").GetComponent<Text>().text);
	}

	[Fact]
	public void HoldingAMemberOpensItsDetailsWhosePagesTurnByArrowsAndDrags()
	{
		session.ToFieldMap();
		GameObject scene = openSetTeam();
		GameSession.Hold(EngineHost.PathOf(scene) + "/" + Team + "/CharaImage(Clone)[1]/ParamImage/CharaImageBase/team10", 40);
		GameSession.Until(() => GameSession.Child("Canvas", "CharaDetailFrame") != null);

		// it opens on the middle page, where the battle preview shows (hidden on the first page): the arrows turn to the first page
		// and back, then drags do
		GameObject preview = GameSession.Child("Canvas", "CharaDetailFrame").transform.Find("MainWindow/FooterParamBase/BattleCharaView").gameObject;
		EngineHost.Step(30);
		Assert.True(preview.activeSelf);
		GameSession.Tap("CharaDetailFrame/HScrollViewTransform/PrevParamButton");
		GameSession.Until(() => !preview.activeSelf);
		GameSession.Tap("CharaDetailFrame/HScrollViewTransform/NextParamButton");
		GameSession.Until(() => preview.activeSelf);
		GameSession.Drag("CharaDetailFrame/HScrollViewTransform", 300, 0, 10);
		GameSession.Until(() => !preview.activeSelf);
		GameSession.Drag("CharaDetailFrame/HScrollViewTransform", -300, 0, 10);
		GameSession.Until(() => preview.activeSelf);
	}

	[Fact]
	public void BuyingATeamSlotSpendsGemsAndAddsATeam()
	{
		session.ToFieldMap();
		openSetTeam();
		long gems = session.Server.Player.FreeGem;

		// the carousel swiped past team 2 to the blank slot: its add button opens the purchase popup
		GameSession.Drag("SetTeam/Window/SlideImage", -250, 0, 10);
		EngineHost.Step(30);
		GameSession.Drag("SetTeam/Window/SlideImage", -250, 0, 10);
		EngineHost.Step(30);
		GameSession.Tap("SetTeam/Window/SetTeamBase/TeamObject(Clone)[1]/TeamBrank/AddObject/AddButton");
		GameSession.Until(() => GameSession.Child("AlertCanvas", "UmehoshiPopup") != null);
		GameSession.Tap(GameSession.Child("AlertCanvas", "UmehoshiPopup"), "ImageBg/ButtonParent/ImageYesBack/ButtonYes");
		GameSession.Until(() => GameSession.AlertText() != null);

		Assert.Contains("buy", session.Server.Commands);
		Assert.Equal(gems - 10, session.Server.Player.FreeGem);
		Assert.Equal(3, session.Server.Player.TeamMax);
		Assert.Equal(3, ((List<object>)session.Server.Player.Team["teams"]).Count);
		Assert.Equal(3, PlayerParameterCache.GetTeamMax());
		Assert.Equal(3, TeamCache.GetCount());
		Assert.Equal(gems - 10, PlayerParameterCache.GetTotalGem());
	}
}
