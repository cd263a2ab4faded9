/*
 * Runs one enemy actor in a battle. Create builds a GameObject and runs Init for story rounds or
 * InitPVP for asynchronous PvP. Both read master data and the enemy's slot in bc.Work.eWork, which
 * holds the saved Hp, SpCount and Tension used when a battle resumes. resetTurn clears per-turn
 * state, DoPreAction and DoAction run AI commands and pick an attack, and hit delivers each hit to
 * the player side through EnemyAI. Damage and Heal keep Hp and eWork in step, and Update redraws
 * the HP bar and special-attack counter from them; BattleLog appends timestamped debug lines to a
 * text file.
 */
using UnityEngine;
using PRIROVEL.Engine;

/// <summary>
/// 敵
/// </summary>
public class BattleEnemy : BattleActor
{
	/// <summary>
	/// Full width and height of the HP bar sprites. Widths scale by Hp / MaxHp, so MaxHp 1200 and
	/// Hp 300 give a green bar 64 * 300 / 1200 = 16 wide.
	/// </summary>
	private const short hpw = 64;
	private const short hph = 9;

	private EnemyAI enemyAI;
	public  EnemyAI.AiPattern[] aiPatterns;

	public int Phase;				// 今いるフェイズ

	private SpriteStudio hpBar;
	private SpriteStudio spCount;
	public SecureInt Hp;
	public SecureInt ReservedDamage;
	/// <summary>
	/// Hp value drawn by the red trailing bar; it lags behind Hp after damage and eases toward it
	/// in Update.
	/// </summary>
	private int barRed;
	/// <summary>
	/// Seconds left before the red bar starts easing; every call to Damage resets it to 1.5.
	/// </summary>
	private float barRedHoldTimer;

	private bool isBoss;
	private bool useSp;
	/// <summary>
	/// Base chance of a recover-item drop. Damage compares it with Random.Range(0f, 1f) after
	/// adding any RecoverDropUp buff.
	/// </summary>
	private float recoverItemRate;
	private int aiGroupNo;
	public int AiActionNo;		// 何回目のAIアクションか？

	/// <summary>
	/// True while a multi-hit attack is still landing, because Damage sets it to !isFinal; Update
	/// freezes the red bar until the last hit.
	/// </summary>
	private bool inDamage;
	/// <summary>
	/// Makes KillCount and the drops happen once, even if Damage is called again at zero Hp.
	/// </summary>
	private bool killed;

	/// <summary>
	/// Create the specified parent, no and isResume.
	/// </summary>
	/// <param name="parent">Parent.</param>
	/// <param name="no">No.</param>
	/// <param name="pvp">If set to <c>true</c> pvp.</param>
	/// <param name="isResume">If set to <c>true</c> is resume.</param>
	public static BattleEnemy Create(GameObject parent, int no, bool pvp = false, bool isResume = false)
	{
		GameObject g = new GameObject("actor");
		g.transform.SetParent(parent.transform, false);
		g.layer = (int)Layer.Battle;
		BattleEnemy target = g.AddComponent<BattleEnemy>();
		if (pvp) {
			// A nonzero result from either init path destroys the new object and returns null.
			if (target.InitPVP(parent, no, isResume) != 0) {
				GameObject.Destroy(g);
				return null;
			}
		} else {
			if (target.Init(parent, no, isResume) != 0) {
				GameObject.Destroy(g);
				return null;
			}
		}

		// enemyAI is assigned only after Init succeeds, so neither init path may use it; DoAction
		// and setAttack rely on it.
		target.enemyAI = parent.GetComponent<EnemyAI>();

		return target;
	}

	public int Init(GameObject parent, int no_, bool isResume)
	{
		// The BattleController is looked up on the grandparent, so parent must be a child of the
		// controller's object.
		bc = parent.transform.parent.GetComponent<BattleController>();

		int roundNo = (int)bc.Work.RoundNo;

		Master mas = SingletonBehaviour<Master>.Instance;
		EnemyEntity ene = mas.FindEntity<EnemyEntity>();

		int enemyNo = (int)bc.Work.eParam.Rounds[roundNo].Enemies[no_].EnemyNo;
		EnemyDetail ed = ene.Find(enemyNo);

		MaxHp = (SecureInt)ed.Hp;

		ResistStun = 0f;
		ResistDot = 0f;

		string dssName = string.Empty;

		Param.CardNo = (int)ed.ItemNo;
		// Card data supplies the sprite base name. With CardNo 0 the name stays empty and only the
		// suffix below is used.
		if (Param.CardNo == 0) {
			Debug.LogError("CardNo == 0");
		} else {
			CardEntity crd = mas.FindEntity<CardEntity>();
			CardDetail c = crd.Find(Param.CardNo);
			Param.CharaNo = (int)c.CharaNo;
			Param.ForceNo = (int)c.ForceNo;
			Param.GroupNo = (int)c.GroupNo;
			dssName = c.DssBaseName;
		}

		// AnimationType 2 selects the "_x.dss" animation set; any other value selects "_e.dss".
		if (ed.AnimationType == 2) {
			dssName += "_x.dss";
		} else {
			dssName += "_e.dss";
		}

		SpecialAttackEntity spe = mas.FindEntity<SpecialAttackEntity>();
		SpecialAttackDetail sd = spe.Find(ed.SpecialAttackNo);
		int spTurn;
		if (sd != null) {
			spTurn = CardCache.GetSpTurn(sd.LevelTurnMin, sd.LevelTurnMax, ed.SpecialAttackLevel, sd.SpecialAttackLevelMax);
		} else {
			Debug.LogError("spAttack" + ed.SpecialAttackNo + " not found");
			// Without a special-attack row the countdown starts at 9999.
			spTurn = 9999;
		}

		// On resume, Hp comes from eWork and the saved countdown and tension are kept. A fresh
		// battle seeds all three instead.
		if (isResume) {
			Hp = bc.Work.eWork[no_].Hp;
		} else {
			Hp = MaxHp;
			bc.Work.eWork[no_].Hp = Hp;
			bc.Work.eWork[no_].SpCount = spTurn;
			bc.Work.eWork[no_].Tension = 0;
		}

		// Starting the red bar at Hp means no drain animation plays on the first frame.
		barRed = Hp;

		// Enemy-side actors get indices from 6 up (no_ + 6).
		int id = InitActor(bc, parent, no_ + 6, ed.AttackNo1, ed.AttackNo2, ed.SpecialAttackNo, spTurn, dssName);

		AttackPower = (SecureInt)ed.Attack;
		RecoverPower = (SecureInt)1000;

		isBoss = (ed.IsBoss != 0);
		useSp = (ed.UseSpecialAttack != 0);
		recoverItemRate = ed.RecoverItemRate;

		aiGroupNo = ed.AiGroupNo;
		aiPatterns = EnemyAI.CreateAiPattern(aiGroupNo);
		AiActionNo = 0;
		Phase = 1;

		hpBar = SpriteStudio.Create("ui_hp_bar.dss", 0);
		hpBar.transform.SetParent(this.transform, false);
		hpBar.gameObject.layer = (int)Layer.Battle;

		// The bar's x starts at -30 and shifts by basePos.x * (1 - e.y), and its y is 300 * e.x.
		// Both factors come from PseudoPerspective of the base position.
		Vector3 e = BattleController.PseudoPerspective(basePos.x, basePos.y);
		float xx = -30f - basePos.x * (1 - e.y);
		hpBar.transform.localPosition = new Vector3(xx, 300 * e.x, -200);

		if (useSp) {
			spCount = SpriteStudio.Create("ui_hp_01.dss", "count_e", true, "SS");				// 名前は違うけど_p(味方側のやつ)とは違う
			spCount.transform.SetParent(this.transform, false);
			xx = -45f - basePos.x * (1 - e.y);
			spCount.transform.localPosition = new Vector3(xx, 280 * e.x, -201);
			spCount.gameObject.layer = (int)Layer.Battle;

			// The counter is read from eWork, so a resumed battle shows the saved countdown.
			setSpCountUV(bc.Work.eWork[no_].SpCount);
		}

		if (isBoss) {
			buffIcon.SetBoss(true);			// デバフでボスは表示したくないので
		}

		killed = false;

		return id;
	}

	public int InitPVP(GameObject parent, int no_, bool isResume)
	{
		bc = parent.transform.parent.GetComponent<BattleController>();

		AsyncPVPParam ari = bc.Work.pvpParam;

		Master mas = SingletonBehaviour<Master>.Instance;

		// PvP enemies are built from the opponent record in bc.Work.pvpParam rather than from
		// EnemyEntity; Hp, attack, recover power and countdown all come from it.
		Param.CardNo = (int)ari.Enemies[no_].CardNo;
		CardEntity crd = mas.FindEntity<CardEntity>();

		CardDetail ed = crd.Find(Param.CardNo);
		Param.CharaNo = ed.CharaNo;
		Param.ForceNo = ed.ForceNo;
		Param.GroupNo = ed.GroupNo;
		string dssName = ed.DssBaseName;
		dssName += "_e.dss";

		if (isResume) {
			Hp = bc.Work.eWork[no_].Hp;
		} else {
			Hp = ari.Enemies[no_].Hp;
			bc.Work.eWork[no_].Hp = Hp;
			// SpTurn and SpCount both start at the opponent's AttackSpTurn, so the countdown
			// starts full. InitActor below reads SpTurn back from eWork.
			bc.Work.eWork[no_].SpTurn = bc.Work.eWork[no_].SpCount = ari.Enemies[no_].AttackSpTurn;
			bc.Work.eWork[no_].Tension = 0;
		}

		int id = InitActor(bc, parent, no_ + 6, ed.AttackNo1, ed.AttackNo2, ed.SpecialAttackNo, bc.Work.eWork[no_].SpTurn, dssName);

		AttackPower = ari.Enemies[no_].Atk;
		RecoverPower = ari.Enemies[no_].Recover;
		MaxHp = ari.Enemies[no_].Hp;

		ResistStun = 0f;
		ResistDot = 0f;

		barRed = Hp;

		// PvP enemies are never bosses, always show the special counter and use AI group 0.
		isBoss = false;
		useSp = true;
		recoverItemRate = ari.Enemies[no_].RecoverItemRate;

		aiGroupNo = 0;
		aiPatterns = EnemyAI.CreateAiPattern(aiGroupNo);
		AiActionNo = 0;
		Phase = 1;

		hpBar = SpriteStudio.Create("ui_hp_bar.dss", 0);
		hpBar.transform.SetParent(this.transform, false);
		hpBar.gameObject.layer = (int)Layer.Battle;

		Vector3 e = BattleController.PseudoPerspective(basePos.x, basePos.y);
		// These offsets (-35 and -52) differ from those in Init (-30 and -45).
		float xx = -35f - basePos.x * (1 - e.y);
		hpBar.transform.localPosition = new Vector3(xx, 300 * e.x, -200);

		if (useSp) {
			spCount = SpriteStudio.Create("ui_hp_01.dss", "count_e", true, "SS");				// 名前は違うけど_p(味方側のやつ)とは違う
			spCount.transform.SetParent(this.transform, false);
			xx = -52f - basePos.x * (1 - e.y);
			spCount.transform.localPosition = new Vector3(xx, 280 * e.x, -201);
			spCount.gameObject.layer = (int)Layer.Battle;

			setSpCountUV(bc.Work.eWork[no_].SpCount);
		}

		killed = false;

		return id;
	}

	// Update is called once per frame
	protected override void Update()
	{
		// 動きが初期化されて一番上にいる人がいなくなったので、第二陣を解除する。
		if (pauseAfterMove && bc.GetLiveActorList(false).Count == 0)
			pauseAfterMove = false;

		base.Update();

		if (MaxHp == 0)
			Debug.LogError("maxHp = 0");

		// The bars show only in Idle or Damage and are hidden in every other state.
		if (state != State.Damage && state != State.Idle) {
			if (hpBar.gameObject.activeSelf)
				hpBar.gameObject.SetActive(false);
			if (useSp)
				spCount.gameObject.SetActive(false);
		} else {
			if (!hpBar.gameObject.activeSelf)
				hpBar.gameObject.SetActive(true);
			hpBar.SetWH("hp_bar_green", (short)(hpw * Hp / MaxHp), hph);

			// When the hold runs out, the red bar closes a tenth of the gap each frame. For
			// example, barRed 1000 and Hp 400 give 1000 + (400 - 1000) / 10 = 940.
			if (!inDamage) {
				if (barRedHoldTimer > 0)
					barRedHoldTimer -= Time.deltaTime;
				else {
					if (barRed != Hp) {
						barRed += (Hp - barRed) / 10;
					}

					hpBar.SetWH("hp_bar_red", (short)(hpw * barRed / MaxHp), hph);
				}
			}

			if (useSp) {
				if (!spCount.gameObject.activeSelf)
					spCount.gameObject.SetActive(true);
				// The counter is redrawn every frame from eWork, so changes made by DoAction or
				// attack appear without any extra call.
				setSpCountUV(bc.Work.eWork[Param.Idx].SpCount);
			}
		}
	}

	private void setSpCountUV(int val)
	{
		if (!useSp) return;
		// Shows val + 1 across two digit cells 20 UV units apart. val 12 becomes 13, so the ones
		// cell gets offset (13 % 10) * 20 = 60 and the tens cell shows at (13 / 10) * 20 = 20; val
		// 4 becomes 5 and hides the tens cell.
		val++;
		spCount.SetUVOffset("count_base", (val % 10) * 20, 0);
		if (val < 10) {
			spCount.SetVisible("count_2digits", false);
		} else {
			spCount.SetVisible("count_2digits", true);
			spCount.SetUVOffset("count_2digits", (val / 10) * 20, 0);
		}
	}

	protected override void attack()
	{
		base.attack();

		// Once the special attack has finished, the eWork countdown is refilled from the special's
		// SpTurn.
		if (state != State.Attack && currentAttack == 2) {			//　アタックが変わったのだったら
			bc.Work.eWork[Param.Idx].SpCount = attackInfo[2].SpTurn;
		}
	}

	/// <summary>
	/// 行動開始前のスキル発動処理
	/// </summary>
	public void DoPreAction()
	{
		// Runs doAiAction0 for every AI action whose ActionNo equals AiActionNo and whose Phase
		// equals the current Phase. Nothing runs while AiActionNo is 0.
		if (AiActionNo > 0) {
			foreach (EnemyAI.AiPattern p in aiPatterns) {
				foreach (EnemyAI.AiAction a in p.Actions) {
					if (a.ActionNo == AiActionNo && a.Phase == Phase) {
						doAiAction0(p, a);
					}
				}
			}
		}
	}

	/// <summary>
	/// 行動開始
	/// </summary>
	public void DoAction()
	{
		if (pause || pauseAct)
			return;

		// Enemies that are dead, stunned or have already acted do nothing; resetTurn clears acted.
		if (!acted && Hp > 0 && state != State.Stun) {
			// 行動決定
			bool doIt = false;
			// AI commands run before the attack is chosen, so they can change Phase or the angry
			// icon first.
			if (AiActionNo > 0) {
				foreach (EnemyAI.AiPattern p in aiPatterns) {
					foreach (EnemyAI.AiAction a in p.Actions) {
						if (a.ActionNo == AiActionNo && a.Phase == Phase) {
							doAiAction(p, a);
						}
					}
				}
			}

			// A special is chosen as soon as GetSpTurn() is 0. Otherwise the enemy waits until
			// Param.No * 0.3 seconds after turn start (2.4 seconds for No 8), so enemies act at
			// different times.
			if (useSp && GetSpTurn() == 0) {
				setAttack(2);
				SpEffect.Create(this);
				doIt = true;
			} else if (enemyAI.GetTimeFromTurnStart() > Param.No * 0.3f) {            // 味方と同じように溜める
				// With int bounds, Random.Range excludes the maximum, so this picks attack 0 or 1.
				setAttack(Random.Range(0, 2));							// 今は通常攻撃か防御
				doIt = true;
			}

			if (doIt) {
				acted = true;
				if (bc.Work.eWork[Param.Idx].SpCount > 0) {
					bc.Work.eWork[Param.Idx].SpCount--;			// べつにオーバーフローしても大丈夫だが（敵SP感知のビット立つ意味があるし）
				}
			}
		}
	}

	/// <summary>
	/// 攻撃受けて
	/// </summary>
	/// <param name="dam">Dam.</param>
	/// <param name="isFinal">アクターの全ヒットを受けて死んだか</param>
	public void Damage(int dam, bool isFinal, bool isDot = false)
	{
		// Damage is applied per hit; isFinal marks the last hit of the attacker's sequence.
		inDamage = !isFinal;

		// 回復ドロップ率
		float upPower = BuffDebuff.GetPower(BuffDebuff.FilterOut(bc.GetBuffs(), Param), BuffDebuff.BuffId.RecoverDropUp);
		float final = recoverItemRate + upPower;
		if (isFinal && !isDot && (Random.Range(0f, 1f) < final)) {
			RecoverItem.Create(this, 0.5f);
			bc.Work.Stats.AddRecoverItem(1);
		}

		// Hp is lowered before the death check and clamped to 0 afterwards. eWork is written at
		// the end so a resume sees the result.
		Hp -= dam;
		barRedHoldTimer = 1.5f;

		bc.Work.Stats.AddGivenDamage(dam);

		if (Hp <= 0) {
			// base.CureStun is called directly because this class's override refuses to act once
			// Hp is 0.
			if (state == State.Stun) {
				base.CureStun();
			}
			// Only the final hit starts the Lose sequence. Earlier hits that reach 0 play Damage,
			// and actors already in Lose, Halt or WalkIn keep their state.
			if (isFinal && state != State.Lose && state != State.Halt && state != State.WalkIn) {
				bc.EraseLockon(Param.No);		// lock on とれる
				Debug.Log("Knocked");
				state = State.Lose;
				// getDeadType picks the death presentation: 1 gives the Lose pose with a sound, 2
				// gives a slowed Damage pose, 3 gives setMoveBOut, and any other value gives the
				// Knocked pose with a sound.
				if (bc.getDeadType(Param.Idx) == 1) {
					ChangePose(Motion.Lose);
					SoundManager.Play("SE_BA_TAORE");
				} else if (bc.getDeadType(Param.Idx) == 2) {
					ChangePose(Motion.Damage);
					SetSpeed(0.15f, 1.38f);
					state = State.Lose;
				} else if (bc.getDeadType(Param.Idx) == 3) {
					setMoveBOut();
				} else {
					ChangePose(Motion.Knocked);
					CmdParser.callSound("@SE_DAM_ADD_TOBI");
				}

				if (!killed) {
					killed = true;
					bc.KillCount++;
					// ドロップを出す
					if (bc.IsPVP()) {
						int dp = (int)bc.Work.pvpParam.Enemies[Param.Idx].DropPoint;
						bc.Work.Stats.AddStar(dp);
						bc.statusUI.DropStar(transform.position, dp);
					} else {
						dropItem(bc.Work.eParam.Rounds[bc.Work.RoundNo].Enemies[Param.Idx].DropList);
					}
				}
			} else {
				if (state != State.Lose && state != State.Halt && state != State.WalkIn) {
					state = State.Damage;
					ChangePose(Motion.Damage);
				}
			}
			Hp = 0;
		} else {
			state = State.Damage;
			ChangePose(Motion.Damage);
		}
		bc.Work.eWork[Param.Idx].Hp = Hp;
	}

	public void Heal(int dam)
	{
		Hp += dam;
		// Heal caps Hp at MaxHp and redraws the green bar at once. The red bar, now below Hp,
		// grows back toward it in Update.
		if (Hp > MaxHp) Hp = MaxHp;
		bc.Work.eWork[Param.Idx].Hp = Hp;

		ShowHeal(dam, true);

		hpBar.SetWH("hp_bar_green", (short)(hpw * Hp / MaxHp), hph);
	}

	/// <summary>
	/// ターン開始の呼び出し
	/// </summary>
	/// <param name="noBuffCheck">If set to <c>true</c> stun処理が起こる?</param>
	public void resetTurn(bool noBuffCheck = false)
	{
		ReservedDamage = 0;
		shownDamage = 0;

		// Dead enemies keep acted set and skip all status effects.
		if (Hp > 0)
			acted = false;

		if (Hp <= 0)
			return;

		if (noBuffCheck)
			return;

		// 状態異常
		if (state == State.Stun) {
			stunTurn--;
			// A stun ends when its turn count reaches 0 or a stunReleseRate roll succeeds. While
			// it holds, acted is set so DoAction skips this enemy.
			if (stunTurn == 0 || Random.Range(0f, 1f) < stunReleseRate) {
				CureStun();
			} else {
				acted = true;
			}
		}

		if (dotTurn > 0) {
			// Damage over time deals MaxHp * dotPower before buffs (1200 * 0.05 = 60). It passes
			// isDot so it never drops a recover item, but it can still kill.
			int dm = (int)(MaxHp * dotPower);
			int bdm = BuffDebuff.CalcBufferedDamage(DamageCalculation.DamageType.None, null, dm, this, bc.GetBuffs());
			Damage(bdm, true, true);
			ShowDamage(bdm, this);

			// For this effect and the heal and SP-jamming effects below, the count drops each turn
			// and the effect ends at zero or early on a random release roll.
			if (--dotTurn == 0 || Random.Range(0f, 1f) < dotReleseRate) {
				CureDot();
			}
		}

		if (hotTurn > 0) {
			int dm = (int)(MaxHp * hotPower);
			int bdm = BuffDebuff.CalcBufferedHeal(DamageCalculation.DamageType.None, null, dm, this, bc.GetBuffs());
			Heal(bdm);

			if (--hotTurn == 0 || Random.Range(0f, 1f) < hotReleseRate) {
				hotTurn = 0;
			}
		}

		if (jammingSpTurn > 0) {
			if (--jammingSpTurn == 0 || Random.Range(0f, 1f) < jammingSpReleseRate) {
				jammingSpTurn = 0;
				buffIcon.SetJammingSpAttack(false);
			}
		}
	}

	public void ShowEdge(bool f)
	{
		currentMotion.ShowEdge(f);
	}

	// 攻撃方法　詳細確定
	private void setAttack(int attackNo)
	{
		// The target comes from EnemyAI. Outside the tutorial, non-special attacks turn Critical
		// with chance 0.01 + 0.01 * CriticalRate power, so power 4 gives 5%.
		TargetNo = enemyAI.SelectTarget();
		setAttack(attackNo, TargetNo);

		BattleActor atk = this;
		BattlePlayer def = bc.GetPlayer(TargetNo);
		damageType = DamageCalculation.DamageType.Attack;
		if (currentAttack == 2) {
			damageType = DamageCalculation.DamageType.Special;
		} else if (!bc.IsTutorial()) {
			float critRate = BuffDebuff.GetPower(BuffDebuff.FilterOut(bc.GetBuffs(), Param), BuffDebuff.BuffId.CriticalRate, def);
			float criRatio = 0.01f + 0.01f * critRate;
			if (Random.Range(0f, 1f) < criRatio) {
				damageType = DamageCalculation.DamageType.Critical;
			}
		}

		// The buff-adjusted total is stored in calculatedDamage, and hit later splits it per hit
		// through calcCurrentDamage.
		rawDamage = DamageCalculation.CalcRawDamage(damageType, atk, bc.IsPVP());
		calculatedDamage = BuffDebuff.CalcBufferedDamage(damageType, atk, rawDamage, def, bc.GetBuffs());
	}

	/// <summary>
	/// 行動が終わったかどうか
	/// </summary>
	public bool IsActEnd()
	{
		// Stunned or dead enemies count as finished; a living enemy finishes only after acting and
		// returning to Idle.
		if (state == State.Stun)
			return true;
		if (Hp <= 0)
			return true;
		if (!acted)
			return false;
		if (state == State.Idle)
			return true;
		return false;
	}

	public bool IsLive()
	{
		if (Hp <= 0) return false;

		return true;
	}

	public bool IsDead()
	{
		// Unlike IsLive, this also requires state Halt, so an enemy still in its Lose motion is
		// neither live nor dead.
		if (Hp > 0) return false;

		if (state != State.Halt) return false;

		return true;
	}

	public void hit(int dam)
	{
		if (inCoop || currentAttack == 2) {
			if (TargetNo >= 0 && GetCurrentAttackDetail().DamageFlg == 1) {
				SoundManager.Play("SE_DAM_ADD_SP");
			}
		}
		// The hit is counted even in Rampage, which then skips damage and buffs.
		hitCount++;
		if (state == State.Rampage) {
			return;
		}
		// A hit is final when hitCount reaches the attack's HitCount, for example the third hit of
		// a three-hit attack.
		bool isFinal = (hitCount >= attackInfo[currentAttack].HitCount);

		BattleActor tp = null;
		int dam2 = 0;
		// Damage goes to EnemyAI.HitTarget only when a target is set and the attack's DamageFlg is
		// 1. Otherwise dam2 stays 0 and tp stays null.
		if (TargetNo >= 0 && GetCurrentAttackDetail().DamageFlg == 1) {
			tp = bc.GetActorList(false)[TargetNo];			// false -> 標的はプレイヤー
			dam2 = calcCurrentDamage(dam, (int)calculatedDamage);

			enemyAI.HitTarget(dam2, TargetNo, this, isFinal);

			if (!isFinal) {
				ShowDamage(dam2, tp, false, damageType == DamageCalculation.DamageType.Critical);
			}
		}

		// On the final hit, the attack's buff group is applied to the target and the closing
		// damage number is shown.
		if (isFinal) {
			int bg = attackInfo[currentAttack].Detail.AttackBuffGroupNo;
			if (bg != 0) {
				BuffDebuff.Buff[] bas = BuffDebuff.MakeBuffFromAttack(bc, bg, this);
				foreach (BuffDebuff.Buff ba in bas) {
					BuffDebuff.Impact(bc, this, TargetNo, ba);
				}
			}

			ShowDamage(dam2, tp, true, damageType == DamageCalculation.DamageType.Critical);
		}
	}

	private void dropItem(EnemyParam.DropItem[] items)
	{
		if (items == null) return;
		if (items.Length == 0) return;

		// テスト中なので好きなものをドロップ
		foreach (EnemyParam.DropItem i in items) {
			// Items are sent to separate drop effects by item number, and only the 2000001 branch
			// also adds its count to bc.Work.Zeni.
			if (i.itemNo < 2000000) {
				bc.statusUI.DropChara(transform.position, i.itemCnt);
			} else if (i.itemNo == 2000001) {
				bc.statusUI.DropZeni(transform.position, i.itemCnt);
				bc.Work.Zeni += i.itemCnt;
			} else if (i.itemNo == 2000003) {
				bc.statusUI.DropGem(transform.position, i.itemCnt);
			} else {
				bc.statusUI.DropOtherItem(transform.position, i.itemCnt);
			}
		}
	}

	public void AddTension(int val)
	{
		bc.Work.eWork[Param.Idx].Tension += val;
		// Tension is clamped to 0..100, so 95 + 10 stops at 100. A negative val lowers it.
		if (bc.Work.eWork[Param.Idx].Tension > 100) {
			bc.Work.eWork[Param.Idx].Tension = 100;
		}
		if (bc.Work.eWork[Param.Idx].Tension < 0) {
			bc.Work.eWork[Param.Idx].Tension = 0;
		}
	}

	public void SubTension(int val)
	{
		// Uses the same clamp, so a negative val raises tension.
		bc.Work.eWork[Param.Idx].Tension -= val;
		if (bc.Work.eWork[Param.Idx].Tension > 100) {
			bc.Work.eWork[Param.Idx].Tension = 100;
		}
		if (bc.Work.eWork[Param.Idx].Tension < 0) {
			bc.Work.eWork[Param.Idx].Tension = 0;
		}
	}

	public void SetPhase(int x)
	{
		Phase = x;
	}

	public void DisableAiAction(int actionNo, int phase)
	{
		foreach (EnemyAI.AiPattern p in aiPatterns) {
			foreach (EnemyAI.AiAction a in p.Actions) {
				// Sets Rate to zero on the first action whose ActionNo equals AiActionNo and whose
				// Phase equals phase, then stops searching.
				if (a.ActionNo == AiActionNo && a.Phase == phase) {
					a.Rate = 0.0f;
					return;
				}
			}
		}
	}

	/// <summary>
	/// スキル発動
	/// 開戦前
	/// </summary>
	private void doAiAction0(EnemyAI.AiPattern pattern, EnemyAI.AiAction act)
	{
		int whom = EnemyAI.GetWhom(this, act, pattern.Whose);

		// A negative target from GetWhom logs an error and skips the action. Only BuffM is
		// handled, applying buff group ParamM with target -1.
		if (whom < 0) {
			Debug.LogError("whom < 0");
			return;
		}

		switch (act.ActionType) {
		case EnemyAI.ActionType.BuffM:
			BuffDebuff.Buff[] bas = BuffDebuff.MakeBuffFromAttack(bc, (int)act.ParamM, this);
			foreach (BuffDebuff.Buff ba in bas) {
				BuffDebuff.Impact(bc, this, -1, ba);
			}
			break;
		}
	}

	/// <summary>
	/// スキル発動
	/// この敵キャラが行動する時点
	/// </summary>
	private void doAiAction(EnemyAI.AiPattern pattern, EnemyAI.AiAction act)
	{
		int whom = EnemyAI.GetWhom(this, act, pattern.Whose);

		if (whom < 0) {
			Debug.LogError("whom < 0");
			return;
		}

		// Commands are split on spaces and tabs. For example, "angry off go phase 2" turns the
		// angry icon on and then off, then sets phase 2; "phase" and "2" match no case and are
		// passed over.
		string[] coms = act.Command.Trim().Split(new char[] { ' ', '\t' }, System.StringSplitOptions.RemoveEmptyEntries);

		for (int i = 0; i < coms.Length; i++) {
			switch (coms[i]) {
			case "angry":
				buffIcon.SetAngry(true);
				if (i + 1 < coms.Length) {
					if (coms[i + 1] == "on") {
						i++;
					} else if (coms[i + 1] == "off") {
						i++;
						buffIcon.SetAngry(false);
					}
				}
				break;

			case "once":
				DisableAiAction(act.ActionNo, act.Phase);
				break;

			case "go":
				int x;
				if (i + 2 < coms.Length && coms[i + 1] == "phase" && int.TryParse(coms[i + 2], out x)) {
					SetPhase(x);
				}
				break;
			}
		}
	}

	public override void Stun(int turn, float releseRate)
	{
		// Dead enemies ignore stun changes.
		if (!IsLive())
			return;

		base.Stun(turn, releseRate);
	}

	public override void CureStun()
	{
		if (!IsLive())
			return;

		base.CureStun();
	}
}


public class BattleLog
{
	private static readonly string filename = Platform.DocumentPath + "/battleLog.txt";

	/// <summary>
	/// Conditional("DEBUG") removes calls to Clear and Write from builds compiled without the DEBUG
	/// symbol.
	/// </summary>
	[System.Diagnostics.Conditional("DEBUG")]
	public static void Clear()
	{
		System.IO.File.Delete(filename);
	}

	[System.Diagnostics.Conditional("DEBUG")]
	public static void Write(string str)
	{
		System.IO.FileInfo fi = new System.IO.FileInfo(filename);
		System.IO.StreamWriter sw = fi.AppendText();

		// An empty string writes a blank line; any other text is prefixed with DateTime.Now in "u"
		// (universal sortable) format.
		if (str == string.Empty)
			sw.WriteLine(string.Empty);
		else
			sw.WriteLine(System.DateTime.Now.ToString("u") + ": " + str);
		sw.Close();
	}
}
