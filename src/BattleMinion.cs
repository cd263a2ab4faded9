/*
 * A helper fighter that can join either side. Init picks one of two fixed card rows by type,
 * places the minion at x 600 or -600, and chooses its attack and target at once. moveF eases it
 * toward the target, and hit applies each hit directly to the opposing BattlePlayer or
 * BattleEnemy. After attacking, or once no opponent is left, it walks away toward x 700 or -700
 * and ends in Halt.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIROVEL.Engine;

public class BattleMinion : BattleActor
{
	/// <summary>
	/// Type 0 selects one card and attack 0; any other value selects the other card and attack 1.
	/// </summary>
	private int type;
	private bool isEnemy;

	public static BattleMinion Create(BattleController bc, GameObject parent, int no, int type, bool isEnemy, int attackPower)
	{
		GameObject g = new GameObject("minion");
		g.transform.SetParent(parent.transform, false);
		g.layer = (int)Layer.Battle;
		BattleMinion target = g.AddComponent<BattleMinion>();
		if (target.Init(bc, parent, no, type, isEnemy, attackPower) != 0) {
			GameObject.Destroy(g);
			return null;
		}

		return target;
	}

	public int Init(BattleController bc_, GameObject parent, int no_, int type_, bool isEnemy_, int attackPower)
	{
		bc = bc_;
		type = type_;
		isEnemy = isEnemy_;

		int cardId = (type == 0) ? 904101 : 905201;
		Master mas = SingletonBehaviour<Master>.Instance;
		CardDetail ed = mas.FindEntity<CardEntity>().Find(cardId);

		Param.CharaNo = (int)ed.CharaNo;
		Param.ForceNo = 0;
		Param.GroupNo = 0;

		// Enemy-side minions use index no_ + 6 and "_e.dss", player-side ones use no_ and
		// "_p.dss", and both use a special turn of 0.
		int id = InitActor(bc, parent, (isEnemy) ? no_ + 6 : no_, ed.AttackNo1, ed.AttackNo2, ed.SpecialAttackNo, 0, ed.DssBaseName + ((isEnemy) ? "_e.dss" : "_p.dss"));

		AttackPower = (SecureInt)attackPower;

		// With int bounds the y is -60..199; x starts on the minion's own side.
		setPos(new Vector2((isEnemy) ? 600 : -600, Random.Range(-60, 200)));
		basePos = currentPos;

		randomWait = Random.Range(0f, 0.5f);

		List<BattleActor> pls = bc.GetLiveActorList(!isEnemy);
		// Targets go round-robin over live opponents, so no_ 5 with 3 live opponents picks pls[2].
		minionSetAttack((type == 0) ? 0 : 1, pls[no_ % pls.Count].Param.No);

		return id;
	}

	private void minionSetAttack(int attackNo, int tgt)
	{
		TargetNo = tgt;
		setAttack(attackNo, TargetNo);
		totalTime = Random.Range(0.5f, 1f);

		Debug.Log("minion target:" + TargetNo);

		damageType = DamageCalculation.DamageType.Attack;
		if (currentAttack == 2) {
			damageType = DamageCalculation.DamageType.Special;
		}

		BattleActor atk = this;
		BattleActor def = bc.GetActorList(!isEnemy)[TargetNo];

		rawDamage = DamageCalculation.CalcRawDamage(damageType, atk, bc.IsPVP());
		calculatedDamage = BuffDebuff.CalcBufferedDamage(damageType, atk, rawDamage, def, bc.GetBuffs());
	}

	protected override void moveF()
	{
		time += Time.deltaTime;
		if (time >= totalTime) {
			time = totalTime;
			state = nextState;
		}

		// SmoothStep eases in and out, and clamping time makes the ratio end at exactly 1.
		Vector2 p = Vector2.Lerp(virtualBasePos, targetPos, Mathf.SmoothStep(0f, 1f, time / totalTime));
		setPos(p);

		if (state == nextState) {
			switch (state) {
			case State.Attack:
			case State.AttackSP:
				// If the whole opposing side is dead and the attack is not an ally buff, the
				// minion walks away instead of attacking.
				if (bc.GetLiveActorNum(!Param.IsEnemy) == 0 && !BuffDebuff.IsForAlly(attackInfo[currentAttack].Detail.AttackBuffGroupNo)) {    // もはや攻撃決定済み
					// 全滅で、移動攻撃だともうmoveTurnしない、というか、相手がいないのでできないのだ
					basePos = currentPos;
					SetTargetPos(new Vector2((isEnemy) ? -700 : 700, Random.Range(-60, 200)));
					state = State.MoveF;
					virtualBasePos = basePos;
					nextState = State.Halt;
					ChangePose(Motion.Walk);
					totalTime = Random.Range(1f, 1.5f);
					time = 0;
				} else {
					ChangePose(attackInfo[currentAttack].AttackMotion);
					if (pauseAfterMove) {
						Pause(true);
					}
				}
				break;
			case State.Rampage:  // 吸撃
				ChangePose(Motion.Rampage);
				break;
			case State.Halt:					// 初期化
				break;
			}
		}
	}

	public void hit(int dam)
	{
		hitCount++;
		BattleActor tp = bc.GetActorList(!isEnemy)[TargetNo];			// false -> 標的はプレイヤー
		int dam2 = calcCurrentDamage(dam, calculatedDamage);
		bool isFinal = (hitCount >= attackInfo[currentAttack].HitCount);

		if (isEnemy) {
			BattlePlayer target = bc.GetPlayer(TargetNo);
			if (target != null)
				target.Damage(dam2, isFinal);
		} else {
			BattleEnemy target = bc.GetEnemy(TargetNo);
			if (target != null) {
				// A player-side hit first lowers the target's ReservedDamage by dam2, not below 0,
				// then applies the damage.
				target.ReservedDamage -= dam2;
				if (target.ReservedDamage < 0) {
					target.ReservedDamage = 0;
				}
				target.Damage(dam2, isFinal);
			}
		}

		ShowDamage(dam2, tp, (hitCount == attackInfo[currentAttack].HitCount) ? true : false, damageType == DamageCalculation.DamageType.Critical);

		if (isFinal) {
			int bg = attackInfo[currentAttack].Detail.AttackBuffGroupNo;
			if (bg != 0) {
				BuffDebuff.Buff[] bas = BuffDebuff.MakeBuffFromAttack(bc, bg, this);
				foreach (BuffDebuff.Buff ba in bas) {
					BuffDebuff.Impact(bc, this, TargetNo, ba);
				}
			}
		}
	}

	protected override void attack()
	{
		base.attack();

		// When the attack state ends, the minion heads off the far side over 1 to 1.5 seconds and
		// finishes in Halt.
		if (state != State.Attack) {
			// 攻撃が終わって帰宅
			basePos = currentPos;
			SetTargetPos(new Vector2((isEnemy) ? -700 : 700, Random.Range(-60, 200)));
			state = State.MoveF;
			virtualBasePos = basePos;
			nextState = State.Halt;
			ChangePose(Motion.Walk);
			totalTime = Random.Range(1f, 1.5f);
			time = 0;
		}
	}

	// Update is called once per frame
	protected override void Update()
	{
		// Same rule as BattleEnemy.Update: pauseAfterMove is cleared once the live list fetched
		// with false is empty.
		if (pauseAfterMove && bc.GetLiveActorList(false).Count == 0)
			pauseAfterMove = false;

		base.Update();
	}
}
