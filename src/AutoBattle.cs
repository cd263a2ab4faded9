using System;
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Per-turn state machine driven by DoAuto once per frame; TurnStart must run before DoAuto each
/// turn, and BattleStart before TurnStart.
/// </summary>
public class AutoBattle {
	private const float spFlickTime = 0.3f;

	private float attackInterval;

	// Permanent things
	private BattleController bc;
	private SpFlick spFlick;

	// Current AI position
	private bool enable;
	private AutoStep step;
	private int index;
	private float timer;
	private int feverRound; // Fever from this round on

	// List of players sorted by tension.
	private List<BattlePlayer> plist;

	public AutoBattle() {
	}

	public bool IsAuto() {
		return enable;
	}

	public void SetAuto( bool f ) {
		// Turning auto off is refused only under the simulator.
		if( !f && isSimulator() ) {
			return;
		}

		enable = f;
	}

	private bool isSimulator() {
		return false;
	}

	public void BattleStart( BattleController bc_, SpFlick spFlick_ ) {
		bc = bc_;
		spFlick = spFlick_;

		// Stays -1 when there are no rounds, which makes every round count as the fever round.
		feverRound = -1;

		if( bc.IsPVP() ) {
			// Instantly use fever in PVP.
			feverRound = 0;
		} else {
			int maxEnemyCount = 0;
			// Find the round with the highest number of enemies to use Fever in.
			for( int i = 0; i < bc.Work.eParam.Rounds.Length; i++ ) {
				var round = bc.Work.eParam.Rounds[i];

				int enemyCount = 0;
				for( int j = 0; j < round.Enemies.Length; j++ ) {
					if ((int)round.Enemies[j].EnemyNo != 0) {
						enemyCount++;
					}
				}

				// Using >= means ties go to the later round, e.g. counts 3,5,5 pick round 2.
				if( enemyCount >= maxEnemyCount ) {
					maxEnemyCount = enemyCount;
					feverRound = i;
				}
			}
		}
	}

	public void TurnStart() {
		// Sort the players by tension.
		plist = new List<BattlePlayer>( bc.GetPlayerList() );
		// Ascending order, so the lowest-tension player acts first; the subtraction comparer
		// assumes tensions are small enough not to overflow.
		plist.Sort( ( BattlePlayer x, BattlePlayer y ) => { return x.GetTension() - y.GetTension(); } );

		// isSimulator always returns false here, so turns start at DoNormalAttack and the fever
		// and special steps are skipped.
		if( isSimulator() ) {
			step = AutoStep.CheckFever;
			attackInterval = 1f / 30f;
		} else {
			step = AutoStep.DoNormalAttack;
			attackInterval = 0.1f;
		}
		
		index = 0;
		timer = 0f;
	}

	public void DoAuto() {
		if( !enable ) {
			return;
		}

		switch( step ) {
		// Determine whether we should Fever.
		case AutoStep.CheckFever:
			// If the fever meter is not "Normal" we don't need to fever it.
			if ((int)bc.Work.FeverMode == 0
			    // If the round has reached the fever round,
			    // or our hp is too low to afford any damage, use fever.
			    && ((int)bc.Work.RoundNo >= feverRound
			    || (int)bc.Work.Hp < (int)bc.Work.MaxHp / 10) ) {
				if( bc.DoFever() ) {
					step = AutoStep.WaitFever;
				} else {
					step = AutoStep.CheckSpAttack;
				}
			} else {
				step = AutoStep.CheckSpAttack;
			}
			break;

		// Wait for fever to go off.
		case AutoStep.WaitFever:
			if( bc.IsEnableUI() ) {
				step = AutoStep.CheckSpAttack;
			}
			break;

		// Check each player to see whether they have a full sp meter.
		case AutoStep.CheckSpAttack:
			if ((int)bc.Work.FeverMode == 0 && index < plist.Count) {
				var p = plist[index];

				// A zero SpCount is treated as a full meter; anything else advances to the next
				// player.
				if ((int)bc.Work.pWork[p.Param.Idx].SpCount == 0 && !p.IsActed() && p.state != BattlePlayer.State.Stun) {
					// If Show fails, index is not advanced, so the same player is retried next
					// frame.
					if( spFlick.Show( p ) ) {
						timer = 0f;
						step = AutoStep.DoSpAttack;
					}
				} else {
					index++;
				}
			} else {
				timer = 0f;
				index = 0;
				step = AutoStep.DoNormalAttack;
			}
			break;

		// Wait for flick.
		case AutoStep.DoSpAttack:
			timer += Time.deltaTime;

			// Waits spFlickTime seconds after showing the flick before sending it.
			if( timer > spFlickTime ) {
				if( spFlick.Go() ) {
					step = AutoStep.WaitSpAttack;
				}
			}
			break;

		// Wait for the special attack.
		case AutoStep.WaitSpAttack:
			var pPs = plist[index];
			
			// Once the player is no longer moving forward or attacking, continue.
			if( pPs.state != BattlePlayer.State.MoveF && pPs.state != BattlePlayer.State.AttackSP ) {
				index++;
				step = AutoStep.CheckSpAttack;
			}
			break;

		// Use Normal Attack on the players.
		case AutoStep.DoNormalAttack:
			if( index < plist.Count ) {
				var p = plist[index];

				// Stunned players are skipped without waiting, and the timer resets so the next
				// player gets a full interval.
				if( p.state == BattlePlayer.State.Stun ) {
					timer = 0f;
					index++;
				} else if( p.state == BattlePlayer.State.Idle
					&& !p.IsPauseAct() 
					&& bc.IsEnableUI() ) {
					timer += Time.deltaTime;

					if( timer > attackInterval ) {
						// The slot is consumed even when the player already acted, keeping the
						// pacing steady.
						if( !p.IsActed() ) {
							p.Fire();
						}

						timer = 0f;
						index++;
					}
				}
			} else {
				step = AutoStep.Halt;
			}
			break;

		case AutoStep.Halt:
		default:
			break;
		}
	}

	private enum AutoStep {
		CheckFever,
		WaitFever,
		CheckSpAttack,
		DoSpAttack,
		WaitSpAttack,
		DoNormalAttack,
		Halt
	};

	private static Comparison<BattlePlayer> xg;
}
