using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
using Xunit;

public class BattleTests
{
	[Fact]
	public void RetiringFromThePauseMenuEndsTheQuestAndReturnsToTheMap()
	{
		using (GameSession session = new GameSession())
		{
			QuestTests.DecideFirstQuest(session);
			GameSession.Until(() => GameSession.Scene("BattleStatusUICanvas") != null);
			BattleController bc = GameSession.Scene("BattleController").GetComponent<BattleController>();
			EngineHost.Step(30);

			// the battle is on screen and saved, so that News could offer to resume it
			Assert.NotNull(GameSession.Scene("Battle"));
			Assert.Same(GameSession.Scene("BattleStatusUICanvas").GetComponent<BattleStatusController>(), bc.statusUI);
			Assert.True(BattleWork.IsSaveDataExists());

			// pause menu, retire, and its confirmation
			bc.statusUI.OpenMenuDialog();
			EngineHost.Step(5);
			bc.statusUI.GetMenuDialog().RetireButtonCallback();
			GameSession.Until(() => GameSession.Scene("ContinueReconfirmationPopup") != null);
			EngineHost.Step(5);
			GameSession.Tap(GameSession.Scene("ContinueReconfirmationPopup"), "ImageBg/ButtonParent/ImageYesBack/ButtonYes");
			GameSession.Until(() => session.Server.Commands.Contains("endQuest"));
			GameSession.Until(() => GameSession.Scene("FieldMap") != null && GameSession.Scene("BattleController") == null);

			// a retire clears nothing, closes the battle and its save
			Assert.Equal(0, session.Server.Player.Quests[1]);
			Assert.Equal(2, session.Server.Player.BattleNo);
			Assert.False(BattleWork.IsSaveDataExists());
			Assert.Null(GameSession.Scene("ResultCanvas4"));
		}
	}

	[Fact]
	public void ASavedBattleResumesAsNewsDoes()
	{
		using (GameSession session = new GameSession())
		{
			QuestTests.DecideFirstQuest(session);
			GameSession.Until(() => GameSession.Scene("BattleStatusUICanvas") != null);
			EngineHost.Step(30);
			int hp = (int)GameSession.Scene("BattleController").GetComponent<BattleController>().Work.Hp;
			Assert.True(BattleWork.IsSaveDataExists());

			// the program stops mid-battle: only the save is left; News' "return" opens the controller and resumes
			SingletonBehaviour<PFSceneManager>.Instance.LoadScene("FieldMap");
			SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("BattleController");
			EngineHost.Step(5);
			BattleController bc = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("BattleController").GetComponent<BattleController>();
			Assert.True(bc.ResumeBattle());
			GameSession.Until(() => GameSession.Scene("BattleStatusUICanvas") != null);

			Assert.Equal(1, bc.Work.GetQuestNo());
			Assert.Equal(hp, (int)bc.Work.Hp);
			Assert.NotNull(GameSession.Scene("Battle"));
			Assert.Equal(new[] { "startQuest" }, session.Server.Commands.Where(c => c == "startQuest"));
		}
	}
}
