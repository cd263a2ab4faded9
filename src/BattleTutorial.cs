/*
 * Runs a scripted battle tutorial, one step at a time, from one of three tables of TutData entries
 * chosen by phase. Each entry is keyed by round and turn. On its first call DoTutorial starts the
 * entry's navi demo, then polls the entry's delegate until it returns nonzero. The delegates share
 * the step counter and several flags (stayPlayerTurn, navi, waitCoop, waitFever, disableFire). The
 * public Can/IsWait methods expose those flags to the battle so it can hold or block actions.
 * Instances must come from Create, because init is what binds the controller and picks the table.
 */
using UnityEngine;
using UnityEngine.UI;
public class BattleTutorial : MonoBehaviour
{
	/// <summary>
	/// Player orders used as arguments to GetPlayerAtOrder and GetButtonPosByIdx; each phase has
	/// its own set.
	/// </summary>
	const int t1YasuOrder = 3;
	const int t1HaruOrder = 4;

	const int t2YasuOrder = 3;
	const int t2HaruOrder = 4;
	const int t2HanaOrder = 2;

	const int t3YasuOrder = 3;
	const int t3HaruOrder = 4;
	const int t3HelperOrder = 2;
	
	const Tutorial.DEMO_NAVI_FILE_NO naviFile = Tutorial.DEMO_NAVI_FILE_NO.QUEST_02;

	public BattleController bc;

	/// <summary>
	/// Active phase table, assigned only in init; the methods that index it assume init has run.
	/// </summary>
	TutData[] tutDataArray;
	int idx = 0;
	/// <summary>
	/// Starts at -1 so that the first DoTutorial call, with idx 0, sees oldIdx != idx and passes
	/// first = true.
	/// </summary>
	int oldIdx = -1;
	/// <summary>
	/// True from the moment an entry's demo is started until its delegate returns nonzero;
	/// IsWaitNavi reports it.
	/// </summary>
	bool navi = false;
	GameObject finger;
	int fingerType = 0;
	float timer = 0;
	bool stayPlayerTurn = false;
	/// <summary>
	/// Sub-state shared by every tutN_xx method; most of them reset it to 0 in their first block,
	/// so a stale value from the previous entry does not leak in.
	/// </summary>
	int step = 0;
	bool disableFire = false;
	bool waitFever = false;
	bool waitCoop = false;

	/// <summary>
	/// One tutorial beat: the battle round and turn it belongs to (1-based, compared against
	/// GetRound/GetTurn), the navi demo to show, and the step function to poll.
	/// </summary>
	class TutData
	{
		public int Round;
		public int Turn;
		public Tutorial.DEMO_NAVI_NAME_NO Name;
		public tutDelegate func;
		public TutData(int round_, int turn_, Tutorial.DEMO_NAVI_NAME_NO name_, tutDelegate func_)
		{
			Round = round_;
			Turn = turn_;
			Name = name_;
			func = func_;
		}
	}

	/// <summary>
	/// Step function contract used by DoTutorial: 0 keeps polling the same entry, 1 advances idx,
	/// and any other nonzero value runs the cleanup without advancing. first is true only on the
	/// first poll of an entry.
	/// </summary>
	delegate int tutDelegate(BattleTutorial bt, bool first);
	////////////////////////////////////////////////////////////////
	private TutData[] phase1 = new TutData[]{
		new TutData(1, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE1_01, (bt, f) => bt.tut1_01(f) ),
		new TutData(1, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE1_02, (bt, f) => bt.tut1_02(f) ),
		new TutData(1, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE1_03, (bt, f) => bt.waitNavi(f) ),
		new TutData(1, 2, Tutorial.DEMO_NAVI_NAME_NO.BATTLE1_04, (bt, f) => bt.tut1_04(f) ),
		new TutData(1, 2, Tutorial.DEMO_NAVI_NAME_NO.BATTLE1_05, (bt, f) => bt.waitNavi(f) ),
		new TutData(1, 2, Tutorial.DEMO_NAVI_NAME_NO.BATTLE1_06, (bt, f) => bt.tut1_06(f) ),
		new TutData(2, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE1_07, (bt, f) => bt.tut1_07(f) ),
		new TutData(2, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE1_08, (bt, f) => bt.waitNavi(f) ),
		new TutData(3, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE1_09, (bt, f) => bt.tut1_09(f) ),
		new TutData(3, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE1_10, (bt, f) => bt.tut1_10(f) ),
		new TutData(3, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE1_11, (bt, f) => bt.tut1_11(f) ),
		new TutData(3, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE1_12, (bt, f) => bt.waitNavi(f) ),
		new TutData(-1, 0, Tutorial.DEMO_NAVI_NAME_NO.QUEST_02_MAP, null ),//終え
	};
	private TutData[] phase2 = new TutData[]{
		new TutData(1, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE2_01, (bt, f) => bt.tut2_01(f) ),
		new TutData(1, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE2_02, (bt, f) => bt.tut2_02(f) ),
		new TutData(1, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE2_03, (bt, f) => bt.tut2_03(f) ),
		new TutData(1, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE2_04, (bt, f) => bt.tut2_04(f) ),
		new TutData(1, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE2_05, (bt, f) => bt.tut2_05(f) ),
		new TutData(2, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE2_06, (bt, f) => bt.tut2_06(f) ),
		new TutData(2, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE2_07, (bt, f) => bt.tut2_07(f) ),
		new TutData(3, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE2_08, (bt, f) => bt.tut2_08(f) ),
		new TutData(3, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE2_09, (bt, f) => bt.waitNavi(f) ),
		new TutData(-1, 0, Tutorial.DEMO_NAVI_NAME_NO.QUEST_02_MAP, null ),//終え
	};
	private TutData[] phase3 = new TutData[]{
		new TutData(1, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE3_01, (bt, f) => bt.tut3_01(f) ),
		new TutData(1, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE3_02, (bt, f) => bt.tut3_02(f) ),
		new TutData(1, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE3_03, (bt, f) => bt.waitNavi(f) ),
		new TutData(1, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE3_04, (bt, f) => bt.tut3_04(f) ),
		new TutData(1, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE3_05, (bt, f) => bt.tut3_05(f) ),
		new TutData(1, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE3_06, (bt, f) => bt.tut3_06(f) ),
		new TutData(2, 1, Tutorial.DEMO_NAVI_NAME_NO.BATTLE3_07, (bt, f) => bt.tut3_07(f) ),
		new TutData(-1, 0, Tutorial.DEMO_NAVI_NAME_NO.QUEST_02_MAP, null ),//終え
	};
	
	////////////////////////////////////////////////////////////////

	public bool IsEnd()
	{
		// Checks for the Round -1 terminator that ends each table.
		if( tutDataArray[idx].Round == -1 ) return true;
		return false;
	}

	/// <summary>
	/// Passes f to TutorialDisable on every player whose Param.Idx differs from order. With the
	/// default -1, every player with a non-negative Idx is affected. Calls with f = false undo a
	/// previous lock.
	/// </summary>
	void disableOtherPlayer(int order = -1, bool f = true)
	{
		var playerList = bc.GetPlayerList();
		foreach( var p in playerList )
		{
			if( p.Param.Idx == order ) continue;
			p.TutorialDisable(f);
		}
	}

	int tap(bool first, int param)
	{
		var player = bc.GetPlayerAtOrder(param);
		if( player.IsActed() ) return 1;
		return 0;
	}

	/// <summary>
	/// Used by entries that only show text. If a demo was started, the entry waits until it ends.
	/// The Turn check reads idx+1, which exists because every table ends with a terminator after
	/// its waitNavi entries. In phase 1, BATTLE1_03 is turn 1 and the next entry is turn 2, so the
	/// player's turn is released. BATTLE1_08 (2,1) followed by (3,1) keeps stayPlayerTurn, because
	/// only Turn is compared.
	/// </summary>
	int waitNavi(bool first)
	{
		if( navi )
		{
			if(!Tutorial.Instance.IsEndDemo()) return 0;
		}
		Debug.Log("waitNavi end");

		if(tutDataArray[idx].Turn != tutDataArray[idx+1].Turn) stayPlayerTurn = false;
		return 1;
	}

	int tut1_01(bool first)
	{
		if(first)
		{
			step = 0;
			stayPlayerTurn = true;
			disableOtherPlayer(-1);
		}

		// Step 0 waits for the demo to reach its first step, then unlocks only the t1HaruOrder
		// player and points at its button. Step 1 removes the finger once the player has acted and
		// finishes when the action has ended.
		if(step == 0)
		{
			if(Demo.Demo.GetStep() >= 1)
			{
				setFingerTap(bc.GetButtonPosByIdx(t1HaruOrder));
				bc.GetPlayerAtOrder(t1HaruOrder).TutorialDisable(false);
				step++;
			}
		}else{
			var player = bc.GetPlayerAtOrder(t1HaruOrder);
			if(player.IsActed()) Tutorial.Instance.DeleteFingerAnime();
			if(player.IsActEnd()) return 1;
		}
		return 0;
	}

	int tut1_02(bool first)
	{
		// Has no step counter: it uses the finger's presence as its state. DoTutorial deleted the
		// previous finger, so the first calls add one once the demo step allows it. After that,
		// each call checks whether the player has acted.
		if(!Tutorial.Instance.IsFingerAnime())
		{
			if(Demo.Demo.GetStep() >= 1)
			{
				bc.GetPlayerAtOrder(t1YasuOrder).TutorialDisable(false);
				setFingerTap(bc.GetButtonPosByIdx(t1YasuOrder));
			}
		}else{
			var player = bc.GetPlayerAtOrder(t1YasuOrder);
			if(player.IsActed()) return 1;
		}
		return 0;
	}

	int tut1_04(bool first)
	{
		if(first)
		{
			step = 0;
			stayPlayerTurn = true;
			disableOtherPlayer(-1);
		}

		if( step == 0 )
		{
			if(Demo.Demo.GetStep() >= 1)
			{
				// Positions and scales here are fixed screen coordinates for the highlight effect.
				setAttention(new Vector2(-22, -140), 1.5f);
				step++;
			}
		}
		if(Tutorial.Instance.IsEndDemo()) return 1;
		return 0;
	}

	int tut1_06(bool first)
	{
		// Unlocks all players and releases the turn, which ends the round 1, turn 2 sequence.
		if(Tutorial.Instance.IsEndDemo())
		{
			disableOtherPlayer(-1,false);
			stayPlayerTurn = false;
			return 1;
		}
		return 0;
	}

	int tut1_07(bool first)
	{
		if(first)
		{
			step = 0;
			stayPlayerTurn = true;
			disableOtherPlayer(-1);
		}

		if(step == 0)
		{
			if(Demo.Demo.GetStep() >= 1)
			{
				// Type 1 finger slides between buttons 3 and 4 in moveFingerStyle, showing a drag
				// between the two players. waitCoop then makes IsWaitCoop hold the battle while
				// either of them is still Idle.
				setFingerStyle(1);
				disableOtherPlayer(-1,false);
				waitCoop = true;
				bc.AddBuffs(BuffDebuff.MakeTutorialBuff());
				step++;
			}
		}
		else if( step == 1 )
		{
			var yasuho = bc.GetPlayerAtOrder(t1YasuOrder);
			var haruka = bc.GetPlayerAtOrder(t1HaruOrder);
			// Both members must have left Idle before the drag hint stops; IsWaitCoop holds the
			// battle while either one is still Idle.
			if( yasuho.state != BattleActor.State.Idle && haruka.state != BattleActor.State.Idle )
			{
				waitCoop = false;
				step++;
				hideFingerStyle();
			}
		}
		else 
		{
			var yasuho = bc.GetPlayerAtOrder(t1YasuOrder);
			var haruka = bc.GetPlayerAtOrder(t1HaruOrder);
			// Waits for both actions to finish before releasing the turn.
			if(yasuho.IsActEnd() && haruka.IsActEnd())
			{
				stayPlayerTurn = false;
				return 1;
			}
		}
		return 0;
	}

	int tut1_09(bool first)
	{
		if(first)
		{
			stayPlayerTurn = true;
			disableOtherPlayer(-1);
		}

		if(Tutorial.Instance.IsEndDemo()) return 1;
		return 0;
	}

	int tut1_10(bool first)
	{
		if(first)
		{
			setAttention(new Vector2(215, -300), 0.6f);
			// Highlights the special-count display on the t1HaruOrder player's button for the
			// demo.
			bc.GetPlayerAtOrder(t1HaruOrder).button.TutorialLightSpCount(true);
		}

		if(Tutorial.Instance.IsEndDemo()) return 1;
		return 0;
	}

	int tut1_11(bool first)
	{
		if(first)
		{
			step = 0;
			disableOtherPlayer(-1);
			// Zeroes the player's special count before the press-and-release hint. disableFire is
			// set only here and nothing in this class clears it, so CanFire stays false from this
			// point on.
			bc.GetPlayerAtOrder(t1HaruOrder).SetSpCountTutorial(0);
			bc.GetPlayerAtOrder(t1HaruOrder).button.TutorialLightSpCount(true);
			setAttention(new Vector2(225, -300), 0.6f);
		}

		if(step == 0)
		{
			if(Demo.Demo.GetStep() >= 1)
			{
				setFingerPressUp(bc.GetButtonPosByIdx(t1HaruOrder));
				disableFire = true;
				bc.GetPlayerAtOrder(t1HaruOrder).TutorialDisable(false);
				Tutorial.Instance.DeleteEffAttention();
				step++;
			}
		}
		else if(step == 1)
		{
			// Step 1 finishes the hint once GetCurrentAttack reports 2. Step 2 waits for the
			// player to return to Idle.
			if(bc.GetPlayerAtOrder(t1HaruOrder).GetCurrentAttack() == 2)
			{
				Tutorial.Instance.DeleteFingerAnime();
				step++;
			}
		}
		else
		{
			var player = bc.GetPlayerAtOrder(t1HaruOrder);
			if(player.state == BattleActor.State.Idle) return 1;
		}
		return 0;
	}

	int tut2_01(bool first)
	{
		if(first)
		{
			stayPlayerTurn = true;
			step = 0;
			disableOtherPlayer(-1);
		}

		if(step == 0)
		{
			// Waits for the whole demo rather than its first step, then repeats the tap,
			// wait-for-action, wait-for-end pattern on the t2HaruOrder player.
			if(Tutorial.Instance.IsEndDemo())
			{
				bc.GetPlayerAtOrder(t2HaruOrder).TutorialDisable(false);
				setFingerTap(bc.GetButtonPosByIdx(t2HaruOrder));
				step++;
			}
		}
		else if(step == 1)
		{
			if(bc.GetPlayerAtOrder(t2HaruOrder).IsActed())
			{
				Tutorial.Instance.DeleteFingerAnime();
				step++;
			}
		}
		else
		{
			var player = bc.GetPlayerAtOrder(t2HaruOrder);
			if(player.IsActEnd()) return 1;
		}
		return 0;
	}
	int tut2_02(bool first)
	{
		if(first)
		{
			step = 0;
		}

		if(step == 0)
		{
			if(Demo.Demo.GetStep() >= 1)
			{
				setAttention(new Vector2(120, -365), 0.7f);
				step++;
			}
		}
		else if(Tutorial.Instance.IsEndDemo()) return 1;
		return 0;
	}

	int tut2_03(bool first)
	{
		if(first)
		{
			// Sets up the finger in first without waiting for a demo step, so the prompt shows as
			// soon as the entry begins.
			bc.GetPlayerAtOrder(t2YasuOrder).TutorialDisable(false);
			setFingerTap(bc.GetButtonPosByIdx(t2YasuOrder));
			step = 0;
		}

		if(step == 0)
		{
			if(bc.GetPlayerAtOrder(t2YasuOrder).IsActed())
			{
				Tutorial.Instance.DeleteFingerAnime();
				step++;
			}
		}
		else
		{
			var player = bc.GetPlayerAtOrder(t2YasuOrder);
			if(player.IsActEnd()) return 1;
		}
		return 0;
	}
	int tut2_04(bool first)
	{
		if(first)
		{
			setAttention(new Vector2(90, -265), 0.7f);
		}
		if(Tutorial.Instance.IsEndDemo()) return 1;
		return 0;
	}

	int tut2_05(bool first)
	{
		if(first)
		{
			// Releases the turn hold before the last round 1 action, so the battle may proceed
			// once this player finishes.
			stayPlayerTurn = false;
			step = 0;
		}

		if(step == 0)
		{
			if(Demo.Demo.GetStep() >= 1)
			{
				bc.GetPlayerAtOrder(t2HanaOrder).TutorialDisable(false);
				setFingerTap(bc.GetButtonPosByIdx(t2HanaOrder));
				step++;
			}
		}
		else if(step == 1)
		{
			if(bc.GetPlayerAtOrder(t2HanaOrder).IsActed())
			{
				Tutorial.Instance.DeleteFingerAnime();
				step++;
			}
		}
		else
		{
			var player = bc.GetPlayerAtOrder(t2HanaOrder);
			if(player.IsActEnd()) return 1;
		}
		return 0;
	}

	int tut2_06(bool first)
	{
		if(first)
		{
			stayPlayerTurn = true;
			step = 0;
			disableOtherPlayer(-1);
		}

		if(step == 0)
		{
			if(Demo.Demo.GetStep() >= 1)
			{
				// At demo step 1, adds 100 tension to every player. At step 2, waitFever makes
				// IsWaitStatusUI true, and the fixed-position tap prompts the player to enter
				// fever. Step 2 waits for FeverMode to leave NON, then locks everyone again. The
				// last step finishes once IsRampage turns false.
				for(int i=0;i<bc.GetPlayerList().Count;i++)
				{
					var player = bc.GetPlayerList()[i];
					player.AddTension(100);
				}
				step++;
			}
		}
		else if(step == 1)
		{
			if(Demo.Demo.GetStep() >= 2)
			{
				waitFever = true;
				setFingerTap(new Vector2(-230, -140));
				step++;
			}
		}
		else if(step == 2)
		{
			if(bc.Work.FeverMode != BcWork.FEVER_MODE.NON)
			{
				Tutorial.Instance.DeleteFingerAnime();
				waitFever = false;
				disableOtherPlayer(-1);
				step++;
			}
		}
		else
		{
			if(bc.IsRampage() == false) return 1;
		}
		return 0;
	}

	int tut2_07(bool first)
	{
		if(first)
		{
			disableOtherPlayer(-1);
		}
		if(Tutorial.Instance.IsEndDemo())
		{
			disableOtherPlayer(-1,false);
			stayPlayerTurn = false;
			return 1;
		}
		return 0;
	}

	int tut2_08(bool first)
	{
		if(first)
		{
			step = 0;
			disableOtherPlayer(-1);
		}

		if(step == 0)
		{
			// After the demo, clears navi and unlocks all players. Step 1 then returns -1 whenever
			// GetLiveActorNum(true) is zero. Because -1 does not advance idx, DoTutorial keeps
			// polling this same entry with first false.
			if(Tutorial.Instance.IsEndDemo())
			{
				navi = false;
				disableOtherPlayer(-1,false);
				step++;
			}
		}
		else
		{
			if(bc.GetLiveActorNum(true) == 0) return -1;
		}
		return 0;
	}

	int tut3_01(bool first)
	{
		if(first)
		{
			stayPlayerTurn = true;
			disableOtherPlayer(-1);
		}

		if(Tutorial.Instance.IsEndDemo()) return 1;
		return 0;
	}
	int tut3_02(bool first)
	{
		if(first)
		{
			setAttention(new Vector2(-85, -35), 0.8f);
		}

		if(Tutorial.Instance.IsEndDemo()) return 1;
		return 0;
	}

	int tut3_04(bool first)
	{
		if(first)
		{
			step = 0;
			setAttention(new Vector2(220, -45), 1.3f);
		}

		if(step == 0)
		{
			if(Tutorial.Instance.IsEndDemo())
			{
				setFingerStyle(0);
				// Opens team style input and shows the type 0 arc finger. The entry ends once the
				// player fetched with GetPlayer(t3YasuOrder) no longer has Param.Order 4.
				bc.statusUI.SetTeamStyleInputEnable();
				step++;
			}
		}
		else
		{
			if(bc.GetPlayer(t3YasuOrder).Param.Order != 4)
			{
				hideFingerStyle();
				return 1;
			}
		}
		return 0;
	}
	int tut3_05(bool first)
	{
		if(first)
		{
			step = 0;
			// Blocks style input while the demo plays, then re-enables it. The entry ends when the
			// player at order 5 has Idx t3YasuOrder. The null check covers an empty order 5 slot.
			bc.statusUI.SetTeamStyleInputDisable();
		}

		if(step == 0)
		{
			if(Tutorial.Instance.IsEndDemo())
			{
				bc.statusUI.SetTeamStyleInputEnable();
				setFingerStyle(0);
				step++;
			}
		}
		else
		{
			var player = bc.GetPlayerAtOrder(5);
			if(player != null && player.Param.Idx == t3YasuOrder)
			{
				hideFingerStyle();
				return 1;
			}
		}
		return 0;
	}
	int tut3_06(bool first)
	{
		if(first)
		{
			step = 0;
			bc.statusUI.SetTeamStyleInputDisable();
		}

		// step is not advanced in this method, so the condition reduces to waiting for the demo to
		// end.
		if( step == 0 && Tutorial.Instance.IsEndDemo())
		{
			disableOtherPlayer(-1,false);
			stayPlayerTurn = false;
			return 1;
		}
		return 0;
	}

	int tut3_07(bool first)
	{
		if(first)
		{
			disableOtherPlayer(-1);
		}
		if(Tutorial.Instance.IsEndDemo())
		{
			bc.statusUI.SetTeamStyleInputEnable();
			// Re-enables style input, starts the turn explicitly and unlocks all players before
			// the terminator.
			bc.SetTurnStart();
			disableOtherPlayer(-1,false);
			return 1;
		}
		return 0;
	}

	public static BattleTutorial Create(BattleController controller, int phase)
	{
		var o = new GameObject("Tutorial");
		// Parenting under the controller ties this object's lifetime to the battle's.
		o.transform.SetParent(controller.transform, false);
		var ret = o.AddComponent<BattleTutorial>();
		ret.init(controller, phase);
		return ret;
	}

	void init(BattleController controller, int phase)
	{
		bc = controller;
		// Records the phase on the controller's work params, where GetPhase, CanStyleChange and
		// IsWaitStatusUI read it back.
		bc.Work.param.Tutorial = phase;

		switch(phase)
		{
		case 1: tutDataArray = phase1; break;
		case 2: tutDataArray = phase2; break;
		case 3: tutDataArray = phase3; break;
		}

		// Skips entries whose round, or turn within the current round, has already passed, so a
		// battle resumed mid-way starts at the right entry. Starting at round 2, turn 1 in phase 1
		// skips six entries to BATTLE1_07. The Round -1 terminator is also below any round, so if
		// every entry is behind, idx reaches Length.
		idx = 0; oldIdx=-1;
		while(idx < tutDataArray.Length )
		{
			if( tutDataArray[idx].Round < GetRound() ) { idx++; continue; }
			if( tutDataArray[idx].Round == GetRound() && tutDataArray[idx].Turn < GetTurn() ) { idx++; continue; }
			break;
		}
	}

	public void OnDestroy()
	{
	}

	public int DoTutorial( Battle.BattleStep bstep)
	{
		// An index past the table, as left by init, reports the tutorial as done.
		if(idx >= tutDataArray.Length) return 1;

		// The terminator matches in any round and turn. Other entries run only in their exact
		// round and turn, otherwise only the finger animation updates.
		if( tutDataArray[idx].Round == -1 || 
			(tutDataArray[idx].Round == GetRound() && tutDataArray[idx].Turn == GetTurn()) )
		{
			var first = (oldIdx!=idx);
			// A demo is started only on the first poll and only for Name values above zero.
			if( first && tutDataArray[idx].Name > 0)
			{
				Tutorial.Instance.StartDemoNavi(naviFile, tutDataArray[idx].Name);
				navi = true;
			}
			oldIdx = idx;

			if( tutDataArray[idx].func != null )
			{
				var ret = tutDataArray[idx].func(this, first);
				if( ret != 0 )
				{
					// Any nonzero result clears the finger, demo and highlight, and resets navi.
					// Only 1 moves on, so the next call has first = true for the new entry.
					if( ret == 1 ) idx++;
					Tutorial.Instance.DeleteFingerAnime();
					Tutorial.Instance.OnCloseDemo();
					Tutorial.Instance.DeleteEffAttention();
					navi = false;
				}
			}
		}

		// Runs on every call, including ones where no entry matched, so the drag finger keeps
		// animating.
		if(finger != null) moveFingerStyle();
		return 0;
	}

	int GetPhase()
	{
		return bc.Work.param.Tutorial;
	}
	int GetRound()
	{
		// Work round and turn numbers are 0-based; the tables are 1-based.
		return (int)bc.Work.RoundNo + 1;
	}
	int GetTurn()
	{
		return (int)bc.Work.TurnNo + 1;
	}

	public bool CanCoop()
	{
		// Phase 1 blocks cooperation during round 1 only. From round 2 (BATTLE1_07 onward) and in
		// other phases it is allowed.
		if(GetPhase()==1 && GetRound() < 2) return false;
		return true;
	}

	public bool CanFire()
	{
		return !disableFire;
	}

	public bool CanStyleChange()
	{
		// Style change opens only in phase 3, from idx 3 (BATTLE3_04) onward.
		if(bc.Work.param.Tutorial <= 2) return false;
		if(idx < 3) return false;
		return true;
	}

	public bool CanLockon()
	{
		return false;
	}

	public bool IsWaitNavi()
	{
		// A held player turn keeps the battle waiting even after the navi has closed.
		if(stayPlayerTurn) return true;
		return navi;
	}
	public bool IsWaitCoop()
	{
		if(!waitCoop) return false;
		// Applies only during BATTLE1_07, so a waitCoop left set cannot stall other entries.
		if(tutDataArray[idx].Name != Tutorial.DEMO_NAVI_NAME_NO.BATTLE1_07) return false;

		var yasuho = bc.GetPlayerAtOrder(t1YasuOrder);
		var haruka = bc.GetPlayerAtOrder(t1HaruOrder);

		if( yasuho.state == BattleActor.State.Idle || haruka.state == BattleActor.State.Idle )
		{
			return true;
		}

		return false;
	}

	public bool IsWaitSpAttack(int order)
	{
		if(idx >= tutDataArray.Length) return false;
		return false;
	}

	public bool IsWaitStatusUI()
	{
		if(waitFever) return true;
		if(bc.Work.param.Tutorial <= 2) return false;
		// In phase 3, indices 3 and 4 are the style-change entries, and 7 is the terminator.
		if(idx == 3 || idx == 4 || idx == 7 ) return true;
		return false;
	}

	public bool WaitBeforeEnemyTurn()
	{
		return false;
	}

	void setFingerTap( Vector2 pos )
	{
		// The fifth argument chooses the finger animation: 0 for a tap, 1 for press-and-release in
		// setFingerPressUp.
		Tutorial.Instance.SetTapFingerAnime(this.gameObject, pos, "tag", 0.0f, 0, "Default");
	}

	void setFingerPressUp( Vector2 pos )
	{
		Tutorial.Instance.SetTapFingerAnime(this.gameObject, pos, "tag", 0.0f, 1, "Default");
	}

	void setAttention( Vector2 pos, float scale )
	{
		Tutorial.Instance.SetEffAttention(this.gameObject, pos, "tag", scale, "Default");
	}

	void setFingerStyle( int type )
	{
		// Resets the animation clock so the motion starts from its first frame. The finger is
		// parented under the root "/Canvas" object.
		timer = 0;
		fingerType = type;

		var parent = GameObject.Find("/Canvas");
		finger = new GameObject("finger");
		finger.transform.SetParent(parent.transform);

		Tutorial.Instance.SetTapFingerImage(finger, Vector2.zero, "tag", 0.0f, "Default");

	}

	void hideFingerStyle()
	{
		if(finger == null) return;
		// Removes the image and the holder object. Clearing the field stops DoTutorial from
		// calling moveFingerStyle.
		Tutorial.Instance.DeleteFingerImage();
		GameObject.Destroy(finger);
		finger = null;
	}

	void moveFingerStyle()
	{
		if(finger == null) return;

		// Type 0 swings the finger along an arc of radius 200 around (250,-200), sweeping from
		// -30° to +30° each second. At timer 0.5 the angle is 0, giving (250,0). At timer 0 it is
		// (150,-26.8).
		if( fingerType == 0 )
		{
			var pos = new Vector2(250, -200);
			timer += Time.deltaTime;
			if(timer > 1) {timer-=1;}
			float rad = (-30 + 60 * ( timer / 1 ) ) * Mathf.Deg2Rad;
			finger.transform.localPosition = new Vector3(pos.x + Mathf.Sin(rad) * 200, pos.y + Mathf.Cos(rad) * 200, 0);
		}
		else if(fingerType==1)
		{
			var b1pos = bc.GetButtonPosByIdx(3);
			var b2pos = bc.GetButtonPosByIdx(4);

			timer += Time.deltaTime;
			// Type 1 loops every 1.2 s. It slides from button 3 to button 4 for 0.3 s and hides
			// until 0.6 s, then slides back until 0.9 s and hides until 1.2 s. At timer 0.15 the
			// finger is halfway to button 4.
			if( timer < 0.3f )
			{
				finger.SetActive(true);
				finger.transform.localPosition = Vector2.Lerp(b1pos,b2pos,timer/0.3f);
			}
			else if( timer < 0.6f )
			{
				finger.SetActive(false);
			}
			else if( timer < 0.6f + 0.3f )
			{
				finger.SetActive(true);
				finger.transform.localPosition = Vector2.Lerp(b2pos,b1pos,(timer-0.6f)/0.3f);
			}
			else if( timer < 1.2f )
			{
				finger.SetActive(false);
			}
			else{
				// On the reset frame the finger keeps its last visibility and position; the next
				// call restarts the loop.
				timer = 0;
			}
		}
	}
}
