/*
 * Drives one player-side battle actor and the BattleButton bound to it. Create builds the actor
 * from card master data through Init and wires it to the button. Touch input goes through Pressed
 * or PressedNoAction, and checkGuide runs first in both. Fire, via setAttack, picks a target
 * through PlayerAI, rolls a critical hit, reserves the damage and queues the actor on
 * bc.ActionQueue. hit then applies each blow along with cooperation damage and buffs, and
 * resetTurn ticks status effects at each new turn. HP lives in bc.Work.Hp, shared by all players,
 * while tension and SP count are per player in bc.Work.pWork[Param.Idx], and every change to them
 * is pushed to the button.
 */
using UnityEngine;
using PRIROVEL.Engine;
using System.Collections.Generic;

public class BattlePlayer : BattleActor
{
    /// <summary>
    /// Taken from the parent GameObject in Create. It selects targets, receives damage reservations
    /// and is told of each hit.
    /// </summary>
    private PlayerAI playerAI;
    /// <summary>
    /// Set while the touch rests on the button outside guide mode. If the touch then leaves the
    /// button, Pressed turns that into a fire.
    /// </summary>
    public bool pressed = false;
    /// <summary>
    /// True while the special attack detail is on screen. It keeps Pressed from arming a fire.
    /// </summary>
    private bool guidePressed = false;
    /// <summary>
    /// Time.time of the last call in which the touch was off the button, so Time.time minus this is
    /// how long the current hold has lasted.
    /// </summary>
    private float pressStart = 0;
    /// <summary>
    /// Reset whenever the touch is off the button. Once a hold passes 0.5 seconds, the guide
    /// appears.
    /// </summary>
    private float guideStart = 0;
    public BattleButton button;
    public int helper;

    /// <summary>
    /// Returns null for card number 0 or when Init reports a nonzero result. Param.CardNo must be
    /// set before Init, because Init looks the card up by it. initStyle runs after Init because it
    /// reads attackInfo entries 0 and 1.
    /// </summary>
    public static BattlePlayer Create(GameObject parent, int no, int cardNo, BattleButton bb, int helper_)
    {
        if (cardNo == 0)
        {
            return null;
        }
        GameObject pl = new GameObject("actor");
        pl.transform.SetParent(parent.transform, false);
        pl.layer = 8;
        BattlePlayer bpl = pl.AddComponent<BattlePlayer>();

        bpl.Param.CardNo = cardNo;
        if (bpl.Init(parent, no) != 0)
        {
            return null;
        }
        bpl.playerAI = parent.GetComponent<PlayerAI>();

        bpl.button = bb;
        bpl.helper = helper_;

        bb.SetTension((int)bpl.bc.Work.pWork[no].Tension);
        bb.SetSpCount((int)bpl.bc.Work.pWork[no].SpCount, false);
        bb.SetTexture(bpl.GetTexInfo(0));

        Master m = SingletonBehaviour<Master>.Instance;
        CardDetail cd = m.FindEntity<CardEntity>().Find(cardNo);
        bb.SetRarity(cd.RareNo);

        bpl.initStyle();

        bpl.buffIcon.SetHelper(helper_);

        return bpl;
    }

    /// <summary>
    /// Copies chara, force and group numbers from the card, then hands the controller, the card's
    /// three attack numbers and the asset name to InitActor. Its result is returned, and Create
    /// treats nonzero as failure.
    /// </summary>
    public int Init(GameObject parent, int no_)
    {
        Master m = SingletonBehaviour<Master>.Instance;
        CardDetail cd = m.FindEntity<CardEntity>().Find(Param.CardNo);
        Param.CharaNo = cd.CharaNo;
        Param.ForceNo = cd.ForceNo;
        Param.GroupNo = cd.GroupNo;

        string dssName = cd.DssBaseName;
        // A card without a base name falls back to a generated one. For example, card 123 gives
        // "act_ch00123_b01", which becomes "act_ch00123_b01_p.dss" after the suffix below.
        if (string.IsNullOrEmpty(dssName))
        {
            dssName = string.Format("act_ch{0:00000}_b01", Param.CardNo);
            Debug.LogWarning("CardDetail.dssName not set");
        }
        dssName += "_p.dss";
        // The BattleController is expected on the grandparent of the actor's parent object.
        BattleController controller = parent.transform.parent.GetComponent<BattleController>();
        int result = InitActor(controller, parent, no_, cd.AttackNo1, cd.AttackNo2, cd.SpecialAttackNo, (int)controller.Work.param.players[no_].AttackSpTurn, dssName);
        // Each stat is this player's base value plus the area ability bonus for its force number.
        AttackPower = (SecureInt)((int)bc.Work.param.players[no_].Atk + bc.areaAbility.GetAttackUp(Param.ForceNo));
        RecoverPower = (SecureInt)((int)bc.Work.param.players[no_].Recover + bc.areaAbility.GetRecoverUp(Param.ForceNo));
        MaxHp = (SecureInt)((int)bc.Work.param.players[no_].Hp + bc.areaAbility.GetHpUp(Param.ForceNo));
        ResistStun = 0f;
        ResistDot = 0f;
        return result;
    }

    /// <summary>
    /// Orders 0 to 2 get style 1 and the rest get style 0, matching the attack number Fire and
    /// DoCooperation pick for normal attacks.
    /// </summary>
    private void initStyle()
    {
        button.initStyle(BuffDebuff.MakeBuffFromAttack(bc, attackInfo[0].Detail.AttackBuffGroupNo, this), BuffDebuff.MakeBuffFromAttack(bc, attackInfo[1].Detail.AttackBuffGroupNo, this));
        button.SetStyle(Param.Order < 3 ? 1 : 0);
    }

    public void TutorialDisable(bool f)
    {
        acted = f;
        button.SetEnable(!f);
    }

    /// <summary>
    /// A tap that spends the turn without attacking. Like Fire, it still uses up one SP count,
    /// which never goes below 0.
    /// </summary>
    public void PressedNoAction(float x, float y)
    {
        checkGuide(x, y);
        if (acted)
        {
            return;
        }
        if (button.Contains(x, y))
        {
            acted = true;
            button.SetEnable(false);
            if ((int)bc.Work.pWork[Param.Idx].SpCount > 0)
            {
                BattleWork.PlayerWork pw = bc.Work.pWork[Param.Idx];
                pw.SpCount = (SecureInt)((int)pw.SpCount - 1);
            }
            button.SetSpCount((int)bc.Work.pWork[Param.Idx].SpCount, false);
        }
    }

    /// <summary>
    /// True only when something is already queued and exactly one player has not acted. For
    /// example, 5 players with 4 acted gives 5 - 1 == 4. Pressed calls this only for an unacted
    /// player, so the one left is the caller.
    /// </summary>
    private bool isFinalMember()
    {
        if (bc.ActionQueue.Count == 0)
        {
            return false;
        }
        List<BattlePlayer> players = bc.GetPlayerList();
        int actedCount = 0;
        foreach (BattlePlayer p in players)
        {
            if (p.IsActed())
            {
                actedCount++;
            }
        }
        return players.Count - 1 == actedCount;
    }

    /// <summary>
    /// Holding on the button for more than 0.5 seconds opens the special attack detail once. It
    /// also clears pressed, so letting go after viewing the guide does not fire. Moving off the
    /// button restarts the timer and closes the detail.
    /// </summary>
    public void checkGuide(float x, float y)
    {
        if (button.Contains(x, y))
        {
            if (Time.time - guideStart > 0.5f)
            {
                if (!guidePressed)
                {
                    bc.statusUI.ShowSpAttackDetail(Param.Idx);
                    Debug.Log("guide on " + Param.Idx);
                    guidePressed = true;
                }
                pressed = false;
            }
        }
        else
        {
            guideStart = Time.time;
            if (guidePressed)
            {
                bc.statusUI.HideSpAttackDetail(Param.Idx);
                Debug.Log("guide off " + Param.Idx);
                guidePressed = false;
            }
        }
    }

    /// <summary>
    /// The hold timers only work if this is called again and again with the current touch position.
    /// A true result means a special attack was asked for. A fire always yields false, because Fire
    /// returns false.
    /// </summary>
    public bool Pressed(float x, float y, bool turnStart)
    {
        checkGuide(x, y);
        if (acted)
        {
            button.Contains(-1f, -1f);
            return false;
        }
        bool fire = false;
        bool special = false;
        if (button.Contains(x, y) && !guidePressed)
        {
            pressed = true;
            // A special attack is requested only at turn start, with SP count at 0, after a hold
            // of more than 0.3 seconds and with no SP lock. Clearing pressed keeps the later
            // release from also firing.
            if (turnStart && (int)bc.Work.pWork[Param.Idx].SpCount == 0 && Time.time - pressStart > 0.3f && !button.IsSetSpLock())
            {
                special = true;
                pressed = false;
            }
            // The last player who has not acted fires as soon as the touch lands, with no need to
            // release.
            if (isFinalMember())
            {
                fire = true;
                pressed = false;
            }
        }
        else
        {
            // Off the button, a hold that was armed fires. This is how releasing or sliding off
            // triggers the attack.
            pressStart = Time.time;
            if (pressed)
            {
                fire = true;
            }
            pressed = false;
        }
        if (fire)
        {
            // While the tutorial does not allow firing, the armed press is dropped without acting.
            if (!bc.TutorialCanFire())
            {
                return false;
            }
            return Fire();
        }
        return special;
    }

    /// <summary>
    /// On success, it marks the player acted, queues Param.No, adds the tension bonus outside fever
    /// mode and uses one SP count. When no target exists, the player still counts as acted and the
    /// button is disabled, but nothing is queued.
    /// </summary>
    public bool Fire()
    {
        bc.SetCoopLine(Param.No);
        if (setAttack(Param.Order < 3 ? 1 : 0))
        {
            acted = true;
            button.SetEnable(false);
            bc.ActionQueue.Enqueue(Param.No);
            SoundManager.Play("SE_BA_UI_PUSH", -1, 100, false, false);
            if ((int)bc.Work.FeverMode == 0)
            {
                AddTension(bc.GetTensionBonus());
            }
            if ((int)bc.Work.pWork[Param.Idx].SpCount > 0)
            {
                BattleWork.PlayerWork pw = bc.Work.pWork[Param.Idx];
                pw.SpCount = (SecureInt)((int)pw.SpCount - 1);
            }
            button.SetTension((int)bc.Work.pWork[Param.Idx].Tension);
            button.SetSpCount((int)bc.Work.pWork[Param.Idx].SpCount, false);
        }
        else
        {
            acted = true;
            button.SetEnable(false);
        }
        return false;
    }

    protected override void Update()
    {
        // pauseAfterMove, set in DoCooperation, is cleared once the live-actor list from the
        // controller is empty.
        if (pauseAfterMove && bc.GetLiveActorList(true).Count == 0)
        {
            pauseAfterMove = false;
        }
        base.Update();
    }

    /// <summary>
    /// Attack index 2 is the special attack. setAttack's result is ignored here, so the stats and
    /// the effect run even without a target.
    /// </summary>
    public void SetSpAttack()
    {
        setAttack(2);
        bc.Work.Stats.SpAttack();
        SpEffect.Create(this);
        button.SetEnable(false);
        bc.DisableUI();
    }

    /// <summary>
    /// Returns false and changes nothing when PlayerAI finds no target. Otherwise it sets the
    /// target and attack, picks the damage type, computes raw and buff-adjusted damage, and
    /// reserves that damage with PlayerAI.
    /// </summary>
    private bool setAttack(int attackNo)
    {
        int target = playerAI.SelectTarget();
        if (target < 0)
        {
            return false;
        }
        setAttackTo(attackNo, target);
        // In the tutorial, a normal attack keeps whatever damageType was set before, because no
        // roll happens.
        if (currentAttack == 2)
        {
            damageType = DamageCalculation.DamageType.Special;
        }
        else if (!bc.IsTutorial())
        {
            float criticalUp = BuffDebuff.GetPower(BuffDebuff.FilterOut(bc.GetBuffs(), Param), BuffDebuff.BuffId.CriticalRate, null);
            // The base rate is 3%, scaled by this player's CriticalRate buff. For example,
            // criticalUp 1.0 gives 0.03 + 0.03 = 6%.
            float criticalRate = 0.03f + 0.03f * criticalUp;
            if (Random.Range(0f, 1f) < criticalRate)
            {
                damageType = DamageCalculation.DamageType.Critical;
                bc.Work.Stats.Critical();
            }
            else
            {
                damageType = DamageCalculation.DamageType.Attack;
            }
        }
        rawDamage = (SecureInt)DamageCalculation.CalcRawDamage(damageType, this, bc.IsPVP(), false);
        BattleActor enemy = bc.GetEnemy(TargetNo);
        calculatedDamage = (SecureInt)BuffDebuff.CalcBufferedDamage(damageType, this, (int)rawDamage, enemy, bc.GetBuffs());
        playerAI.ReserveDamage((int)calculatedDamage, TargetNo);
        return true;
    }

    private void setAttackTo(int attackNo, int targetNo)
    {
        // TargetNo must be set before the base setAttack overload runs with the same target.
        TargetNo = targetNo;
        setAttack(attackNo, targetNo);
    }

    protected override void attack()
    {
        base.attack();
        // Once a special attack's state has moved past Attack or AttackSP, the camera is reset and
        // the SP count is recharged to the special's SpTurn.
        if (state != State.Attack && state != State.AttackSP && currentAttack == 2)
        {
            GameCamera cam = bc.GetGameCamera();
            cam.Reset(0.5f);
            bc.Work.pWork[Param.Idx].SpCount = (SecureInt)attackInfo[2].SpTurn;
            button.SetSpCount((int)bc.Work.pWork[Param.Idx].SpCount, true);
        }
    }

    protected override void moveF()
    {
        base.moveF();
        // Runs only for an attacking player outside cooperation while no cooperation is queued. If
        // cooperation is not allowed or this player carries JammingCoop, it returns at once and
        // leaves ActionQueue as it is.
        if (state == State.Attack && !inCoop && bc.CooperationQueue.Count == 0)
        {
            if (!bc.CanCoop() || BuffDebuff.FilterOut(bc.GetBuffs(), Param, BuffDebuff.BuffId.JammingCoop) != null)
            {
                return;
            }
            coopStarter = true;
            List<Cooperation.Result> results = Cooperation.Check(bc);
            // Found cooperations are queued and every player is paused for them. With none found,
            // this player removes itself from the front of ActionQueue only if it is at the head.
            if (results != null && results.Count > 0)
            {
                foreach (Cooperation.Result r in results)
                {
                    bc.CooperationQueue.Enqueue(r);
                }
                foreach (BattlePlayer p in bc.GetPlayerList())
                {
                    p.Pause(true);
                }
            }
            else if (bc.ActionQueue.Count > 0 && bc.ActionQueue.Peek() == Param.No)
            {
                bc.ActionQueue.Dequeue();
            }
        }
    }

    /// <summary>
    /// True once every hit of the current attack has landed and the controller reports this as the
    /// final cooperation attack.
    /// </summary>
    private bool isCoopFinish()
    {
        AttackInfo info = attackInfo[currentAttack];
        return hitCount >= info.HitCount && bc.IsCooperationFinalAttack();
    }

    /// <summary>
    /// hitCount grows on every call, even in Rampage, and the damage and buff logic below is
    /// skipped in that state. Damage applies only with a target and a DamageFlg of 1.
    /// </summary>
    public void hit(int dam)
    {
        if (inCoop || currentAttack == 2)
        {
            if (TargetNo >= 0 && GetCurrentAttackDetail().DamageFlg == 1)
            {
                SoundManager.Play("SE_DAM_ADD_SP", -1, 100, false, false);
            }
        }
        hitCount++;
        if (state == State.Rampage)
        {
            return;
        }
        bool coopFinished = false;
        BattleActor target = null;
        bool showFinalDamage = false;
        int damage = 0;
        if (TargetNo >= 0 && GetCurrentAttackDetail().DamageFlg == 1)
        {
            damage = calcCurrentDamage(dam, (int)calculatedDamage);
            AttackInfo info = attackInfo[currentAttack];
            GameCamera cam = bc.GetGameCamera();
            if (inCoop)
            {
                // During cooperation, damage piles up in the controller. Intermediate hits report
                // 0 to PlayerAI, and only the finishing hit reports and shows the whole
                // cooperation total.
                bc.AddCooperationDamage(damage);
                BattleEnemy enemy = bc.GetEnemy(TargetNo);
                if (isCoopFinish())
                {
                    coopFinished = true;
                    playerAI.HitTarget(bc.GetCooperationDamage(), TargetNo, false, true, this);
                    ShowDamage(bc.GetCooperationDamage(), enemy, true, false);
                }
                else
                {
                    playerAI.HitTarget(0, TargetNo, false, false, null);
                }
                cam.SetShake(0.25f, 30f, 1);
            }
            else
            {
                // For a normal attack, each hit reports its own damage, flagged as last once
                // hitCount reaches HitCount. Earlier hits show their number at once, while the
                // final number waits until the attack buffs below are applied.
                playerAI.HitTarget(damage, TargetNo, true, hitCount >= info.HitCount, this);
                target = bc.GetActorList(true)[TargetNo];
                if (hitCount >= info.HitCount)
                {
                    showFinalDamage = true;
                }
                else
                {
                    ShowDamage(damage, target, false, damageType == DamageCalculation.DamageType.Critical);
                }
                cam.SetShake(0.25f, 30f, 1);
            }
        }
        if (coopFinished)
        {
            // A cooperation buff group applies only on the finishing cooperation hit and only when
            // the group is nonzero.
            int buffGroup = bc.GetCooperationResult().BuffGroup;
            if (buffGroup != 0)
            {
                BuffDebuff.Buff[] buffs = BuffDebuff.MakeBuffFromCoop(bc, buffGroup, this);
                foreach (BuffDebuff.Buff buff in buffs)
                {
                    BuffDebuff.Impact(bc, this, TargetNo, buff);
                }
            }
        }
        // Attack buffs apply once, on the hit that completes the attack's HitCount.
        if (hitCount >= attackInfo[currentAttack].HitCount)
        {
            int attackBuffGroup = attackInfo[currentAttack].Detail.AttackBuffGroupNo;
            if (attackBuffGroup != 0)
            {
                BuffDebuff.Buff[] buffs = BuffDebuff.MakeBuffFromAttack(bc, attackBuffGroup, this);
                foreach (BuffDebuff.Buff buff in buffs)
                {
                    BuffDebuff.Impact(bc, this, TargetNo, buff);
                }
            }
            if (showFinalDamage)
            {
                ShowDamage(damage, target, true, damageType == DamageCalculation.DamageType.Critical);
            }
        }
    }

    /// <summary>
    /// Called at the start of a turn to clear per-turn flags and tick each timed effect.
    /// </summary>
    public void resetTurn()
    {
        shownDamage = 0;
        acted = false;
        coopStarter = false;
        // Stun counts down and is cured at 0 or by a release roll. Otherwise the player stays
        // acted and loses the turn. For example, stunTurn 2 with rate 0.3 becomes 1 and has a 30%
        // chance to end early.
        if (stunTurn > 0)
        {
            stunTurn--;
            if (stunTurn == 0 || Random.Range(0f, 1f) < stunReleseRate)
            {
                CureStun();
            }
            else
            {
                acted = true;
            }
        }
        if (dotTurn > 0)
        {
            // Damage over time is this actor's MaxHp times dotPower. For example, 1000 × 0.05
            // gives 50 before buffs. It goes through Damage with isDot set, so no recovery drop is
            // rolled.
            int dotDamage = (int)((int)MaxHp * dotPower);
            int buffered = BuffDebuff.CalcBufferedDamage(DamageCalculation.DamageType.None, null, dotDamage, this, bc.GetBuffs());
            Damage(buffered, true, true);
            ShowDamage(buffered, this, false, false);
            if (--dotTurn == 0 || Random.Range(0f, 1f) < dotReleseRate)
            {
                CureDot();
            }
        }
        if (hotTurn > 0)
        {
            // Heal over time uses the same MaxHp fraction and ends at 0 turns or on a release
            // roll.
            int hotHeal = (int)((int)MaxHp * hotPower);
            int buffered = BuffDebuff.CalcBufferedHeal(DamageCalculation.DamageType.None, null, hotHeal, this, bc.GetBuffs());
            Heal(buffered, true);
            if (--hotTurn == 0 || Random.Range(0f, 1f) < hotReleseRate)
            {
                hotTurn = 0;
            }
        }
        if (jammingSpTurn > 0)
        {
            if (--jammingSpTurn == 0 || Random.Range(0f, 1f) < jammingSpReleseRate)
            {
                jammingSpTurn = 0;
                button.SetSpLock(false);
                buffIcon.SetJammingSpAttack(false);
            }
        }
        // The button comes back only outside fever mode and when no stun remains.
        if ((int)bc.Work.FeverMode == 0 && stunTurn == 0)
        {
            button.SetEnable(true);
        }
    }

    public void Damage(int dam, bool isFinal, bool isDot = false)
    {
        // In PvP, final non-DoT hits can drop a recovery item. The chance is 20% plus
        // RecoverDropUp, so 0.1 gives 30%.
        if (isFinal && !isDot && bc.IsPVP())
        {
            float dropUp = BuffDebuff.GetPower(BuffDebuff.FilterOut(bc.GetBuffs(), Param), BuffDebuff.BuffId.RecoverDropUp, null);
            float dropRate = 0.2f + dropUp;
            if (Random.Range(0f, 1f) < dropRate)
            {
                RecoverItem.Create(this, 0.5f);
            }
        }
        // The full damage is recorded in the stats even when it takes HP below 0. HP itself is
        // clamped to 0.
        bc.Work.Stats.AddSufferedDamage(dam);
        BattleWork work = bc.Work;
        work.Hp = (SecureInt)((int)work.Hp - dam);
        if ((int)bc.Work.Hp < 0)
        {
            bc.Work.Hp = (SecureInt)0;
        }
        bc.statusUI.SetCurrentHp((int)bc.Work.Hp, false);
        state = State.Damage;
        ChangePose(Motion.Damage);
        button.Shake(0.1f);
    }

    /// <summary>
    /// Healing is capped at bc.Work.MaxHp, the shared maximum, not this actor's MaxHp. ShowHeal
    /// receives the amount asked for, not the amount after the cap.
    /// </summary>
    public void Heal(int dam, bool updateUI = true)
    {
        BattleWork work = bc.Work;
        work.Hp = (SecureInt)((int)work.Hp + dam);
        if ((int)bc.Work.Hp > (int)bc.Work.MaxHp)
        {
            bc.Work.Hp = bc.Work.MaxHp;
        }
        if (updateUI)
        {
            bc.statusUI.SetCurrentHp((int)bc.Work.Hp, false);
        }
        ShowHeal(dam, true);
    }

    /// <summary>
    /// A stunned player always counts as finished. Otherwise the player must have acted and
    /// returned to Idle.
    /// </summary>
    public bool IsActEnd()
    {
        if (state == State.Stun)
        {
            return true;
        }
        if (!acted)
        {
            return false;
        }
        return state == State.Idle;
    }

    /// <summary>
    /// Reads the shared HP, so every player gives the same answer.
    /// </summary>
    public bool IsLive()
    {
        return (int)bc.Work.Hp > 0;
    }

    public bool IsDead()
    {
        return (int)bc.Work.Hp <= 0;
    }

    /// <summary>
    /// The preMove call records position and time so CooperationEnd can restore them. A starter
    /// caught mid-attack pauses where it is, while the other players retarget to coopTarget and
    /// start moving with pauseAfterMove set.
    /// </summary>
    public void DoCooperation(int coopTarget, bool preMove = false)
    {
        if (preMove)
        {
            coopBasePos = currentPos;
            coopBaseTime = time;
            if (coopStarter && state == State.Attack)
            {
                Pause(true);
            }
            else
            {
                setAttackTo(Param.Order < 3 ? 1 : 0, coopTarget);
                virtualBasePos = currentPos;
                Pause(false);
                pauseAfterMove = true;
            }
        }
        else
        {
            pauseAfterMove = false;
            Pause(false);
        }
        inCoop = true;
    }

    /// <summary>
    /// For a player in cooperation, it restores the saved position and time. It then either resumes
    /// a normal attack on a new target or walks back over 0.4 seconds when no target remains.
    /// </summary>
    public void CooperationEnd()
    {
        Pause(false);
        if (inCoop)
        {
            currentPos = coopBasePos;
            time = coopBaseTime;
            int target = playerAI.SelectTarget();
            if (target >= 0)
            {
                setAttackTo(Param.Order < 3 ? 1 : 0, target);
                if (coopBaseTime == 0f)
                {
                    coopBaseTime = 0.016f;
                }
                virtualBasePos = coopBasePos;
                // The resumed motion lasts at least 0.016 seconds. A saved time of 0 becomes
                // 0.016, so totalTime is never zero.
                totalTime = coopBaseTime < 0.016f ? 0.016f : coopBaseTime;
                time = 0f;
            }
            else
            {
                inCoop = false;
                targetPos = coopBasePos;
                state = State.MoveB;
                totalTime = 0.4f;
                time = 0f;
                ChangePose(Motion.MoveB);
            }
            inCoop = false;
        }
        else if (state == State.Attack || state == State.AttackSP)
        {
            // If a player outside cooperation is still attacking an enemy already in Lose, its
            // motion time jumps past the end so the attack finishes.
            if (TargetNo >= 0 && bc.GetEnemyList()[TargetNo].state == State.Lose)
            {
                currentMotion.SetTime(currentMotion.GetTotalTime() + 0.016f);
            }
        }
    }

    public bool IsCooperationEnd()
    {
        return state == State.MoveB || state == State.Idle || state == State.Halt;
    }

    public void AddTension(int val)
    {
        // Tension is scaled by this player's TensionBoost, cut down to an integer and kept within
        // 0 to 100. For example, val 5 with boost 0.3 gives 6.5, which adds 6.
        float boost = BuffDebuff.GetPower(BuffDebuff.FilterOut(bc.GetBuffs(), Param), BuffDebuff.BuffId.TensionBoost, null);
        BattleWork.PlayerWork pw = bc.Work.pWork[Param.Idx];
        pw.Tension = (SecureInt)((int)pw.Tension + (int)(val * (1f + boost)));
        if ((int)bc.Work.pWork[Param.Idx].Tension > 100)
        {
            bc.Work.pWork[Param.Idx].Tension = (SecureInt)100;
        }
        if ((int)bc.Work.pWork[Param.Idx].Tension < 0)
        {
            bc.Work.pWork[Param.Idx].Tension = (SecureInt)0;
        }
        button.SetTension((int)bc.Work.pWork[Param.Idx].Tension);
    }

    /// <summary>
    /// Unlike AddTension, the amount here is not scaled by any buff, and it uses the same 0 to 100
    /// clamp.
    /// </summary>
    public void SubTension(int val)
    {
        BattleWork.PlayerWork pw = bc.Work.pWork[Param.Idx];
        pw.Tension = (SecureInt)((int)pw.Tension - val);
        if ((int)bc.Work.pWork[Param.Idx].Tension > 100)
        {
            bc.Work.pWork[Param.Idx].Tension = (SecureInt)100;
        }
        if ((int)bc.Work.pWork[Param.Idx].Tension < 0)
        {
            bc.Work.pWork[Param.Idx].Tension = (SecureInt)0;
        }
        button.SetTension((int)bc.Work.pWork[Param.Idx].Tension);
    }

    public void SetSpCountTutorial(int val)
    {
        bc.Work.pWork[Param.Idx].SpCount = (SecureInt)val;
        button.SetSpCount(val, true);
    }

    /// <summary>
    /// Ignored once the shared HP is gone, so a dead party's buttons keep their state.
    /// </summary>
    public override void Stun(int turn, float releseRate)
    {
        if (!IsLive())
        {
            return;
        }
        base.Stun(turn, releseRate);
        button.SetStun(true);
    }

    public override void CureStun()
    {
        if (!IsLive())
        {
            return;
        }
        base.CureStun();
        button.SetStun(false);
    }

    /// <summary>
    /// The SP lock on the button is lifted by CureJammingSpAttack or when resetTurn's countdown or
    /// release roll ends it.
    /// </summary>
    public override void JammingSpAttack(int turn, float releseRate)
    {
        base.JammingSpAttack(turn, releseRate);
        button.SetSpLock(true);
    }

    public override void CureJammingSpAttack()
    {
        base.CureJammingSpAttack();
        button.SetSpLock(false);
    }

    public int SelectTargetForce()
    {
        return playerAI.SelectTargetForce();
    }
}
