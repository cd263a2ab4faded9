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

	private const string Team = "Window/SetTeamBase/TeamObject(Clone)/TeamBase";

	/// <summary>SetTeam opened from the menu over the field map, once its teams are laid out.</summary>
	private static GameObject openSetTeam()
	{
		GameSession.OpenMap();
		GameObject scene = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("SetTeam");
		GameSession.Until(() => laidOut(scene));
		return scene;
	}

	/// <summary>The teams are laid out once the style wheel is made (Find would make a placeholder child: not used to wait).</summary>
	private static bool laidOut(GameObject _scene)
	{
		return _scene.GetComponentsInChildren<PRIROVEL.BattleStatus.TeamStyleChanger>().Length > 0;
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
		InputField field = popup.transform.Find("TeamNamePopup/TextParent/InputField").GetComponent<InputField>();
		field.text = _name;
		field.onEndEdit.Invoke(field.text);
		GameSession.Tap(popup, "TeamNamePopup/ButtonParent/ImageBack/ButtonOK");
		GameSession.Until(() => popup == null);
	}

	private static void decide(GameObject _scene)
	{
		GameObject go = _scene.transform.Find("Window/ImageBgMask/BgBase2/BgBase1/PlateBase/ButtonBase/ImageBg/ButtonGo").gameObject;
		GameSession.Until(() => go.activeInHierarchy);
		Assert.True(GameSession.Tap(go));
		GameSession.Until(() => GameSession.AlertText() != null);
	}

	[Fact]
	public void ReplacingAMemberAndNamingTheTeamIsSentAndShownOnReopening()
	{
		GameServer.ServerCard spare = session.Server.Player.NewCard(5, 0, 0);
		session.Server.Player.Cards.Add(spare);
		session.SignIn();
		GameObject scene = openSetTeam();
		nameTeam(scene, "Reds");

		// the first slot of team 1: the character list opens, the spare character is picked
		GameSession.Tap(scene.transform.Find(Team).GetChild(1).gameObject, "ParamImage");
		GameSession.Until(() => GameObject.Find("SetTeamMember(Clone)") != null && GameObject.Find("SetTeamMember(Clone)").GetComponentsInChildren<CharaFrame>().Any(f => f.Serial == spare.Serial));
		GameSession.Tap(GameObject.Find("SetTeamMember(Clone)").GetComponentsInChildren<CharaFrame>().First(f => f.Serial == spare.Serial).gameObject, "");
		GameSession.Until(() => scene.transform.Find(Team).GetChild(1).GetComponentsInChildren<CharaFrame>().Any(f => f.Serial == spare.Serial));

		decide(scene);
		Assert.Equal(LocalizedString.Get("decideTeam"), GameSession.AlertText());
		GameSession.TapAlert();
		GameSession.Until(() => SingletonBehaviour<PFSceneManager>.Instance.GetScene("SetTeam") == null);

		Assert.Contains("setTeam", session.Server.Commands);
		Assert.Equal(spare.Serial, slotSerial(serverTeam(1), 1));
		Assert.Equal("Reds", serverTeam(1)["name"]);
		Assert.Equal(spare.Serial, TeamCache.Find(1).MemberList[0].Serial);

		scene = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("SetTeam");
		GameSession.Until(() => laidOut(scene));
		Assert.Equal("Reds", scene.transform.Find(Team + "/TeamStatusBase/TeamStatusImage/TeamNameText").GetComponent<Text>().text);
	}

	[Fact]
	public void ANameWithAnNgWordIsRefused()
	{
		session.SignIn();
		GameObject scene = openSetTeam();
		nameTeam(scene, "ばかチーム");

		decide(scene);
		GameSession.TapAlert();
		GameSession.Until(() => GameSession.AlertText() == LocalizedString.Get("ngWardSetTeam"));

		Assert.Equal("チーム1", serverTeam(1)["name"]);
		Assert.Equal("チーム1", scene.transform.Find(Team + "/TeamStatusBase/TeamStatusImage/TeamNameText").GetComponent<Text>().text);
		Assert.NotNull(SingletonBehaviour<PFSceneManager>.Instance.GetScene("SetTeam"));
	}

	[Fact]
	public void ATeamWithNoAttackerCannotBeDecided()
	{
		// team 2 left with no member at all
		session.SignIn();
		Dictionary<string, object> team2 = serverTeam(2);
		foreach (Dictionary<string, object> slot in (List<object>)team2["cards"]) slot["cardSerial"] = 0L;
		team2["leaderSerial"] = 0L;
		Assert.False(GameSession.Run(cb => GameRequest.User.GetUserData(cb)).IsFailed);
		GameObject scene = openSetTeam();

		decide(scene);

		Assert.Equal(string.Format(LocalizedString.Get("teamNoBattle"), 2), GameSession.AlertText());
		GameSession.TapAlert();
		EngineHost.Step(5);
		Assert.DoesNotContain("setTeam", session.Server.Commands);
	}

	[Fact]
	public void BuyingATeamSlotSpendsGemsAndAddsATeam()
	{
		session.SignIn();
		openSetTeam();
		long gems = session.Server.Player.FreeGem;

		// the blank slot's add button: SetTeam's ADD_WAKU step opens the purchase popup
		UmehoshiPopup.ShowPopupDeckMax();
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
