/*
 * Drives one battle participant, player or enemy, through a per-frame state machine of walking in,
 * attacking, retreating, taking damage, reordering and stunning, and places its SpriteStudio
 * animation with a pseudo-perspective. SetPresetPos must run first, because InitActor reads the
 * static formation rows it picks; InitActor then positions the actor, loads one animation per
 * Motion value and builds three AttackInfo entries whose hit counts come from the animations'
 * "hit" command events. Setters such as setAttack, setWalkIn, SetReorder and setRampage load
 * targetPos, totalTime and nextState, and Update advances time and interpolates position until the
 * state hands over. Stun, dot, hot and jamming values live in fields that SetActorBuff and
 * GetActorBuff copy to and from a BattleWork.ActorBuff, and SpTurn is mirrored into the
 * controller's work arrays.
 */
using UnityEngine;
using PRIROVEL.Engine;
using System.Collections.Generic;

public class BattleActor : MonoBehaviour {
  /// <summary>
  /// Built by InitActor with three entries: indices 0 and 1 hold the two normal attacks and index 2
  /// the special attack, which is the one AddSpTurn and IsSuperAttack use. currentAttack indexes
  /// into it.
  /// </summary>
  protected AttackInfo[] attackInfo;
  protected BattleController bc;

  /// <summary>
  /// Per-attack data: the motion to play, its master detail and counts derived from that motion's
  /// command events. NeedWalkF is true for any nonzero ForwardFlg, and setAttack uses it to decide
  /// whether to walk up to the target or only step forward.
  /// </summary>
  public class AttackInfo {
    public Motion AttackMotion;
    public AttackDetail Detail;
    /// <summary>
    /// Only used on index 2; AddSpTurn keeps it between 3 and 9.
    /// </summary>
    public int SpTurn;
    /// <summary>
    /// Sum of the explicit "dam:N%" percentages found in this attack's hit events;
    /// calcCurrentDamage shares the rest of 100 among hits that have no explicit percentage.
    /// </summary>
    public int AssignDamage;
    public int HitCount;
    public bool NeedWalkF;
    public AttackInfo(Motion attackMotion_, AttackDetail detail_) {
      AttackMotion = attackMotion_;
      Detail = detail_;
      SpTurn = 0;
      AssignDamage = 0;
      HitCount = 0;
      NeedWalkF = Detail.ForwardFlg != 0;
    }
  }

  public class ActorParam {
    public int No;
    public int Idx;
    public int Order;
    public int CardNo;
    public int CharaNo;
    public int ForceNo;
    public int GroupNo;
    public bool IsEnemy;
    public ActorParam() {
    }
  }
  /// <summary>
  /// Idx indexes the controller's work arrays and stays fixed, while Order picks the formation slot
  /// and changes in SetReorder. No is the player or enemy list count at the moment InitActor ran.
  /// </summary>
  public ActorParam Param = new ActorParam();
  public SecureInt AttackPower;
  public SecureInt RecoverPower;
  public SecureInt MaxHp;
  public float ResistStun;
  public float ResistDot;

  /// <summary>
  /// Each row holds six x,y pairs read as row[Order*2] and row[Order*2+1]; SetPresetPos picks one
  /// row per side, and enemy x values are negated when used. GetStyleActivatePosPlayer reads the
  /// sixth pair.
  /// </summary>
  protected readonly static int[][] presetArr = new[] {
    new int[]{-230,210, -250, 60, -240,-70, -120,190, -120,90, -115,-32},
    new int[]{-240,200, -280, 90, -250,-40, -120,210,  -90,90, -115,-32},
    new int[]{-240,210, -240,100, -270, -10, -120,190,  -90,70, -115,-32}
  };

  /// <summary>
  /// Same layout as presetArr; used instead of it when SetPresetPos is called with isTrain set.
  /// </summary>
  protected readonly static int[][] presetArrTrain = new[] {
    new int[]{-260,180, -270, 60, -260,-45, -130,150, -130,80, -115,-32},
    new int[]{-260,160, -290, 70, -250,-40, -120,160,  -90,80, -115,-32},
    new int[]{-250,180, -260, 70, -280,-10, -130,150, -100,60, -115,-32}
  };

  private Motion motion;
  public Vector2 basePos;
  /// <summary>
  /// Its role depends on the state: moveF treats it as the destination, while walkIn, reorder and
  /// moveB treat it as the start point and lerp towards basePos.
  /// </summary>
  protected Vector2 targetPos;
  public Vector2 currentPos;
  /// <summary>
  /// Start point of the moveF interpolation; every setter that enters MoveF copies basePos into it
  /// first.
  /// </summary>
  protected Vector2 virtualBasePos;
  /// <summary>
  /// moveB returns here instead of to basePos while inCoop is set and coopStarter is not.
  /// </summary>
  protected Vector2 coopBasePos;
  /// <summary>
  /// time/totalTime is the progress fed to SmoothStep in every movement state; GetActionRate and
  /// SetActionRate read and write it as a fraction.
  /// </summary>
  protected float totalTime;
  protected float time;
  protected float coopBaseTime;
  protected bool coopStarter;

  public State state;
  protected State nextState;
  protected bool acted = false;
  /// <summary>
  /// Indexed by (int)Motion; an entry is null where no animation name matched that motion.
  /// </summary>
  protected SpriteStudio[] motions;
  protected SpriteStudio currentMotion;
  protected int currentAttack;
  protected int hitCount;
  public DamageCalculation.DamageType damageType;
  public SecureInt rawDamage;
  protected SecureInt calculatedDamage;
  protected int totalDamage;
  protected bool inCoop;
  protected float randomWait;
  /// <summary>
  /// Set during a PVP walk-in so that the footstep sound plays when randomWait runs out rather than
  /// at once.
  /// </summary>
  protected bool waitFootSe;

  public int shownDamage = 0;
  protected int stunTurn = 0;
  protected float stunReleseRate = 0;

  protected int dotTurn = 0;
  protected float dotReleseRate = 0;
  protected float dotPower = 0;
  protected int hotTurn = 0;
  protected float hotReleseRate = 0;
  protected float hotPower = 0;
  protected int jammingSpTurn = 0;
  protected float jammingSpReleseRate;

  protected BuffIcon buffIcon;
  public string lastHit;
  public int TargetNo;
  /// <summary>
  /// While set, Update stops after its housekeeping, and ChangePose moves the fixed-delta freeze
  /// over to the newly shown animation.
  /// </summary>
  protected bool pause;
  protected bool pauseAct;
  protected bool pauseAfterMove;

  /// <summary>
  /// InitActor loops from Idle to Walk and uses each value as an index into motions, matching
  /// animations whose names start with the lowercased name (AttackSP looks for "attacksp"), so new
  /// values must stay inside that range and keep their order.
  /// </summary>
  public enum Motion {
    Invalid = -1,
    Idle = 0,
    Attack1,
    Attack2,
    AttackSP,
    Rampage,
    MoveF,
    MoveB,
    Damage,
    Knocked,
    Stan,
    Defy,
    Lose,
    Walk
  }

  public enum State {
    Idle = 0,
    MoveF,
    Attack,
    MoveB,
    Damage,
    Lose,
    AttackSP,
    Stay,
    Halt,
    Rampage,
    WalkIn,
    Reorder,
    Stun
  }

  public AttackDetail GetCurrentAttackDetail() {
    return attackInfo[currentAttack].Detail;
  }

  public bool GetCurrentAttackNeedMoveF() {
    return attackInfo[currentAttack].NeedWalkF;
  }

  public int GetCurrentAttack() {
    return currentAttack;
  }

  /// <summary>
  /// True only while the special attack is on its last hit, since hitCount reaches
  /// attackInfo[2].HitCount on the final hit.
  /// </summary>
  public bool IsSuperAttack() {
    if (currentAttack == 2 &&
        attackInfo[currentAttack].HitCount == hitCount) {
      return true;
    }
    return false;
  }
  /// <summary>
  /// Clamps the result to 3..9 and copies it into this actor's enemy or player work slot by Idx.
  /// Example: SpTurn 8 plus 3 gives 11 and is stored as 9; 4 minus 2 gives 2 and is stored as 3.
  /// </summary>
  public void AddSpTurn(int val) {
    attackInfo[2].SpTurn += val;
    if (attackInfo[2].SpTurn > 9) {
      attackInfo[2].SpTurn = 9;
    }
    if (attackInfo[2].SpTurn < 3) {
      attackInfo[2].SpTurn = 3;
    }
    if (Param.IsEnemy) {
      bc.Work.eWork[Param.Idx].SpTurn = (SecureInt)attackInfo[2].SpTurn;
    } else {
      bc.Work.pWork[Param.Idx].SpTurn = (SecureInt)attackInfo[2].SpTurn;
    }
  }

  public BattleController GetBattleController() {
    return bc;
  }

  /// <summary>
  /// Averages currentPos over the actors in the effect range around target. Enemies count only
  /// while IsLive, players whenever the slot is non-null. Example: two live enemies at (100,0) and
  /// (200,40) give (150,20).
  /// </summary>
  public static Vector2 GetBasePos(BattleController bc, int effectRange,
                                   int target, bool enemy) {
    float x = 0;
    float y = 0;
    int cnt = 0;
    int[] actTarget = BuffDebuff.GetRangeTarget(effectRange, target);
    if (enemy) {
      foreach (int t in actTarget) {
        BattleEnemy c = bc.GetEnemyAtOrder(t);
        if (c != null && c.IsLive()) {
          x += c.currentPos.x;
          y += c.currentPos.y;
          ++cnt;
        }
      }
    } else {
      foreach (int t in actTarget) {
        BattlePlayer c = bc.GetPlayerAtOrder(t);
        if (c != null) {
          x += c.currentPos.x;
          y += c.currentPos.y;
          ++cnt;
        }
      }
    }
    if (cnt == 0) {
      // No actor counted, so fall back to the target slot itself, with a negative target mapped to
      // slot 2.
      if (target < 0) {
        target = 2;
      }
      return bc.GetActorList(enemy)[target].currentPos;
    } else {
      x /= cnt;
      y /= cnt;
      return new Vector2(x, y);
    }
  }

  /// <summary>
  /// Static, so every actor reads the same rows; InitActor and SetReorder depend on SetPresetPos
  /// having filled them.
  /// </summary>
  static int[] presetP;
  static int[] presetE;

  static Vector2 midposP;

  /// <summary>
  /// Picks a random row for each side and keeps them different: if both draws match, the enemy
  /// takes the next row, wrapping. Example with three rows: p = e = 2 gives e = 0.
  /// </summary>
  public static void SetPresetPos(bool isTrain) {
    if (isTrain) {
      int p = Random.Range(0, presetArrTrain.Length);
      int e = Random.Range(0, presetArrTrain.Length);
      if (p == e) {
        e = (p+1)%presetArrTrain.Length;
      }
      presetP = presetArrTrain[p].Clone() as int[];
      presetE = presetArrTrain[e].Clone() as int[];
    } else {
      int p = Random.Range(0, presetArr.Length);
      int e = Random.Range(0, presetArr.Length);
      if (p == e) {
        e = (p+1)%presetArr.Length;
      }
      presetP = presetArr[p].Clone() as int[];
      presetE = presetArr[e].Clone() as int[];
    }
    int totalX = 0;
    int totalY = 0;
    for (int x = 0; x < 6; ++x) {
      totalX += presetP[x*2];
      totalY += presetP[x*2+1];
    }
    // Integer division truncates toward zero, so a sum of -1003 gives -167. reorder bends paths
    // towards this point.
    midposP = new Vector2(totalX/6, totalY/6);
  }

  /// <summary>
  /// Reads the sixth pair of the player row, so SetPresetPos must have run.
  /// </summary>
  public static Vector2 GetStyleActivatePosPlayer() {
    return new Vector2(presetP[10], presetP[11]);
  }

  /// <summary>
  /// no_ from 0 to 5 makes a player in that slot and 6 or more makes an enemy with Idx no_-6.
  /// Returns -1 when the animation file cannot be loaded and 0 once all setup is done.
  /// </summary>
  public int InitActor(BattleController bc_, GameObject parent, int no_,
                       int atk1, int atk2, int atkSp, int spTurn, string filename) {
    gameObject.transform.SetParent(parent.transform, false);
    Master master = SingletonBehaviour<Master>.Instance;

    bc = bc_;
    if (no_ >= 6) {
      Param.IsEnemy = true;
      Param.No = bc.GetEnemyList().Count;
      Param.Idx = no_ - 6;
      Param.Order = no_ - 6;
      // Enemy x is negated so the enemy formation mirrors the player formation across x = 0.
      currentPos.x = - presetE[Param.Order*2];
      currentPos.y = + presetE[Param.Order*2+1];
    } else {
      Param.IsEnemy = false;
      Param.No = bc.GetPlayerList().Count;
      Param.Idx = no_;
      Param.Order = no_;
      currentPos.x = + presetP[Param.Order*2];
      currentPos.y = + presetP[Param.Order*2+1];
    }
    basePos = currentPos;
    randomWait = 0;

    SpriteStudio[] temp = SpriteStudio.CreateAll(filename, false, true, "SS");
    if (temp == null) {
      Debug.LogError(filename + " not nound");
      return -1;
    }
    foreach (SpriteStudio s in temp) {
      s.transform.SetParent(gameObject.transform, false);
      s.SetRefObject(gameObject);
      s.gameObject.layer = gameObject.layer;
      s.CommandDelegate = CmdParser.actorDelegate;
    }
    List<SpriteStudio> l = new List<SpriteStudio>();
    // For each Motion, the first loaded animation whose name begins with the lowercased enum name
    // is taken; a null is added when none matches so that indices stay aligned with the enum.
    for (Motion i = Motion.Idle; i <= Motion.Walk; ++i) {
      string name = i.ToString("G").ToLower();
      bool found = false;
      for (int j = 0;j < temp.Length;++j) {
        if (temp[j].GetAnimname().StartsWith(name) == true) {
          l.Add(temp[j]);
          found = true;
          break;
        }
      }
      if (! found) {
        l.Add(null);
      }
    }
    motions = l.ToArray();
    // Invalid differs from every real motion, so the following ChangePose always performs the
    // switch and activation.
    motion = Motion.Invalid;
    currentMotion = motions[(int)Motion.Idle];
    ChangePose(Motion.Idle);

    SpecialAttackDetail sp = master.FindEntity<SpecialAttackEntity>().Find(atkSp);
    attackInfo = new AttackInfo[3];
    attackInfo[0] = new AttackInfo(Motion.Attack1,
                                   master.FindEntity<AttackEntity>().Find(atk1));
    attackInfo[1] = new AttackInfo(Motion.Attack2,
                                   master.FindEntity<AttackEntity>().Find(atk2));
    // Players get an area-ability bonus as a fraction added to the special attack's damage rate,
    // for example 15 becomes 0.15; enemies get 0.
    float att_up = Param.IsEnemy ? 0 : bc.areaAbility.GetSpAttackUp(Param.ForceNo) / 100f;
    attackInfo[2] = new AttackInfo(Motion.AttackSP, createFromSpecial(sp, att_up));
    attackInfo[2].SpTurn = spTurn;
    // Counts hit events for each attack. Example: events "hit dam:30%", "hit" and "hit" give
    // HitCount 3 and AssignDamage 30.
    for (int i = 0; i < 3; ++i) {
      attackInfo[i].AssignDamage = 0;
      attackInfo[i].HitCount = 0;
      foreach (string e in motions[(int)attackInfo[i].AttackMotion].GetCmdEvents()) {
        if (e.StartsWith("hit")) {
          ++attackInfo[i].HitCount;
          int k = e.IndexOf("dam:");
          int l2;
          if (k >= 0) {
            int m = e.IndexOf("%", k);
            // Takes the text between "dam:" and the next "%"; a missing "%" or non-numeric text
            // adds nothing.
            if (m >= 0 && int.TryParse(e.Substring(k+4, m-k-4), out l2)) {
              attackInfo[i].AssignDamage += l2;
            }
          }
        }
      }
    }
    buffIcon = BuffIcon.Create(bc, this);

    return 0;
  }

  /// <summary>
  /// The chest position and style icon cleanup run even while paused. While randomWait is positive
  /// the sprite stays hidden and no state advances, so a delayed actor neither moves nor animates
  /// its state.
  /// </summary>
  protected virtual void Update() {
    GetChestPos();
    if (styleBuffIcon != null && styleBuffIcon.IsFinished()) {
      Destroy(styleBuffIcon.gameObject);
      styleBuffIcon = null;
    }
    if (pause) {
      return;
    }
    // The frame on which the wait crosses zero still returns early, so the state machine resumes
    // on the next frame.
    if (randomWait > 0) {
      randomWait -= Time.deltaTime;
      if (randomWait < 0) {
        currentMotion.SetVisible(true);
        randomWait = 0;
        if (waitFootSe) {
          if (Param.IsEnemy) {
            SoundManager.Play(footSE("COME_TEKI"), -1);
          } else {
            SoundManager.Play(footSE("COME"), -1);
          }
          waitFootSe = false;
        }
      }
      return;
    }
    // Idle, Stun, Halt and any other state not listed do nothing per frame and wait for an outside
    // setter.
    switch(state) {
    case State.Stay:
      stay();
      break;
    case State.Idle:
    case State.Stun:
      break;
    case State.MoveF:
      moveF();
      break;
    case State.WalkIn:
      walkIn();
      break;
    case State.Reorder:
      reorder();
      break;
    case State.Attack:
    case State.AttackSP:
      attack();
      break;
    case State.MoveB:
      moveB();
      break;
    case State.Damage:
      damage();
      break;
    case State.Rampage:
      waitAndHalt();
      break;
    case State.Lose:
      damageAndHalt();
      break;
    default:
      break;
    }
  }

  /// <summary>
  /// If any of the three attacks has a nonzero DamageFlg and the Rampage animation has an "enemy_p"
  /// part, the actor first walks over 0.25 s to pos shifted by half that part's x (mirrored for
  /// enemies) and then plays Rampage; otherwise it plays Rampage where it stands.
  /// </summary>
  public virtual void setRampage(Vector2 pos) {
    state = State.Rampage;
    bool dirty = !(attackInfo[0].Detail.DamageFlg == 0) ||
                 !(attackInfo[1].Detail.DamageFlg == 0) ||
                 !(attackInfo[2].Detail.DamageFlg == 0);
    int id = motions[(int)Motion.Rampage].GetPartsID("enemy_p");
    if (id >= 0 && dirty) {
      float wx = motions[(int)Motion.Rampage].GetPartsPosX(id) * 0.5f;
      pos.x += Param.IsEnemy ? wx : -wx;
      state = State.MoveF;
      virtualBasePos = basePos;
      nextState = State.Rampage;
      ChangePose(Motion.MoveF);
    } else {
      state = State.Rampage;
      ChangePose(Motion.Rampage);
    }
    SetTargetPos(pos);
    totalTime = 0.25f;
    time = 0.0f;
  }

  /// <summary>
  /// Builds the sound name from the controller's floor type and the given suffix, for example
  /// "SE_BA_FOOT_&lt;floor&gt;_COME".
  /// </summary>
  private string footSE(string seType) {
    string floor = bc.GetFloorType();
    return string.Format("SE_BA_FOOT_{0}_{1}", floor, seType);
  }

  /// <summary>
  /// walkIn lerps from targetPos to basePos, so targetPos is set to an off-screen start, 500 right
  /// for enemies and 300 left for players, and setPos snaps there at once. The walk takes a random
  /// 1 to 2 seconds.
  /// </summary>
  public virtual void setWalkIn() {
    if (Param.IsEnemy) {
      SetTargetPos(new Vector2(basePos.x + 500, basePos.y));
    } else {
      SetTargetPos(new Vector2(basePos.x - 300, basePos.y));
    }
    if (bc.IsPVP()) {
      waitFootSe = true;
    } else if (Param.IsEnemy) {
      SoundManager.Play(footSE("COME_TEKI"), -1);
    } else {
      SoundManager.Play(footSE("COME"), -1);
    }
    state = State.WalkIn;
    nextState = State.Idle;
    ChangePose(Motion.Walk);
    currentMotion.UpdateWithDelta(0);
    totalTime = Random.Range(1.0f, 2.0f);
    time = 0.0f;
    setPos(targetPos);
  }

  /// <summary>
  /// Both sides walk 1000 to the right through moveF over a random 2 to 3 seconds and then stop in
  /// Halt.
  /// </summary>
  public virtual void setWalkOut() {
    SetTargetPos(new Vector2(basePos.x + 1000, basePos.y));
    state = State.MoveF;
    virtualBasePos = basePos;
    nextState = State.Halt;
    ChangePose(Motion.Walk);
    totalTime = Random.Range(2.0f, 3.0f);
    time = 0.0f;
    SoundManager.Play(footSE("OUT"), -1);
  }

  /// <summary>
  /// Reuses walkIn to move from the old base to a base shifted 500 right, playing MoveB at 0.2
  /// speed over 3 s before Halt; basePos stays shifted afterwards.
  /// </summary>
  public virtual void setMoveBOut() {
    SetTargetPos(new Vector2(basePos.x, basePos.y));
    basePos.x += 500;
    state = State.WalkIn;
    nextState = State.Halt;
    ChangePose(Motion.MoveB);
    currentMotion.SetSpeed(0.2f);
    totalTime = 3.0f;
    time = 0.0f;
    
  }


  /// <summary>
  /// Does nothing when the order is unchanged. Otherwise it moves from the current position to the
  /// new slot's preset point over 0.5 s through reorder, with the preset x negated for enemies as
  /// in InitActor.
  /// </summary>
  public void SetReorder(int no_) {
    if (Param.Order != no_) {
      Param.Order = no_;
      targetPos = currentPos;
      if (Param.IsEnemy) {
        basePos = new Vector2(presetE[Param.Order*2], presetE[Param.Order*2+1]);
      } else {
        basePos = new Vector2(presetP[Param.Order*2], presetP[Param.Order*2+1]);
      }
      if (Param.IsEnemy) {
        basePos.x *= -1;
      }
      state = State.Reorder;
      nextState = State.Idle;
      ChangePose(Motion.MoveF);
      totalTime = 0.5f;
      time = 0.0f;
      buffIcon.ReCalculatePseudoPerspective();
      SoundManager.Play(footSE("CHANGE"), -1);
    }
  }

  StyleBuffIcon styleBuffIcon;

  /// <summary>
  /// Replaces any existing icon. Buffs cast by the other side (caster 0 for player, 1 for enemy)
  /// are set to None but kept in the list.
  /// </summary>
  public void SetStyleBuffIcon(bool casterIsPlayer) {
    if (styleBuffIcon != null) {
      Destroy(styleBuffIcon.gameObject);
    }
    List<BuffDebuff.BuffResult> l = BuffDebuff.AnalyzeForStyleBuff(bc.GetBuffs(), Param);
    int casterNo = casterIsPlayer ? 0 : 1;
    for (int i = 0; i < l.Count; ++i) {
      if (l[i].Caster != casterNo) {
        l[i].BuffId = BuffDebuff.BuffId.None;
      }
    }
    styleBuffIcon = StyleBuffIcon.Create(this, l);
  }

  /// <summary>
  /// When the attack needs a forward walk and the target index is valid and alive, the stop point
  /// is the target's position minus the attack animation's "enemy_p" x times the target's scale
  /// (sign flipped for enemy attackers), one unit lower. Example for a player: wx 120, target at
  /// (300,50), scale 0.8 gives (204,49). Otherwise the actor steps 75 towards the other side. It
  /// then moves for 0.25 s into Attack, or AttackSP for attack 2.
  /// </summary>
  protected virtual void setAttack(int attackNo, int tgt) {
    int mi = (int)attackInfo[attackNo].AttackMotion;
    int id = motions[mi].GetPartsID("enemy_p");
    float wx = id < 0 ? 0 : motions[mi].GetPartsPosX(id);
    // A negative tgt means there is no target, and the short forward step is used.
    bool ft = Param.IsEnemy ? tgt >= 0 && bc.GetPlayer(tgt).IsLive() :
                              tgt >= 0 && bc.GetEnemy(tgt).IsLive();
    if (attackInfo[attackNo].NeedWalkF && ft) {
      //移動しない可能性のある攻撃（防衛を除く）はターゲットが生きているか確認する
      Vector2 p;
      float s;
      if (Param.IsEnemy) {
        p = bc.GetPlayer(tgt).currentPos;
        s = bc.GetPlayer(tgt).currentMotion.GetScale();
        wx = -wx;
      } else {
        p = bc.GetEnemy(tgt).currentPos;
        s = bc.GetEnemy(tgt).currentMotion.GetScale();
      }
      targetPos = p;
      targetPos.x -= wx * s;
      targetPos.y -= 1;
    } else {
      //移動しない攻撃は前進デルタ分移動する
      targetPos = currentPos;
      targetPos.x += Param.IsEnemy ? -75 : 75;
    }
    state = State.MoveF;
    virtualBasePos = basePos;
    nextState = (attackNo == 2) ? State.AttackSP : State.Attack;
    ChangePose(Motion.MoveF);
    currentAttack = attackNo;
    totalTime = 0.25f;
    time = 0.0f;
    hitCount = 0;
    totalDamage = 0;
    pauseAfterMove = false;
  }

  /// <summary>
  /// Splits a total val across the current attack's hits and expects hitCount to be already
  /// incremented, since the table is read at hitCount-1. The last hit returns val minus what was
  /// dealt so far, so the parts add up to val exactly despite truncation. Example: val 1000 and a
  /// first hit of 30 give 300; the final hit gets 1000 minus the running total.
  /// </summary>
  protected int calcCurrentDamage(int dam, int val) {
    AttackInfo info = attackInfo[currentAttack];
    int ret;
    if (hitCount >= info.HitCount) {
      ret = val - totalDamage;
    } else {
      if (dam == 0) {
        // A hit without its own percentage shares what is left after AssignDamage: with
        // AssignDamage 30 and a table rate of 50, dam is 70*50/100 = 35.
        dam = (100 - info.AssignDamage)* BattleDefaults.DamageRate[info.HitCount][hitCount-1]/100;
      }
      ret = (val * dam) / 100;
    }
    totalDamage += ret;
    return ret;
  }

  protected virtual void stay() {
    time += Time.deltaTime;
    if (time >= totalTime) {
      time = totalTime;
      state = State.Attack;
      ChangePose(Motion.AttackSP);
    }
  }

  /// <summary>
  /// Lerps from virtualBasePos to targetPos with SmoothStep easing; on arrival it switches to
  /// nextState and starts that state's motion.
  /// </summary>
  protected virtual void moveF() {
    time += Time.deltaTime;
    if (time >= totalTime) {
      // During a tutorial coop wait the actor holds here, returning before setPos, so it keeps the
      // previous frame's position and state until the wait ends.
      if (bc.TutorialIsWaitCoop()) {
        return;
      }
      time = totalTime; state = nextState;
    }
    Vector2 pos = Vector2.Lerp(virtualBasePos, targetPos, Mathf.SmoothStep(0.0f, 1.0f, time / totalTime));
    setPos(pos);
    if(state == nextState) {
      switch(state) {
      case State.Attack:
      case State.AttackSP:
        // With no live opponent left and an attack not aimed at allies, the attack is dropped and
        // the actor retreats for 0.4 s.
        if (bc.GetLiveActorNum(!Param.IsEnemy) == 0 &&
            !BuffDebuff.IsForAlly(attackInfo[currentAttack].Detail.AttackBuffGroupNo)) {
          state = State.MoveB;
          totalTime = 0.4f;
          time = 0.0f;
          ChangePose(Motion.MoveB);
        } else {
          ChangePose(attackInfo[currentAttack].AttackMotion);
          // When pauseAfterMove is set, the actor freezes on the first frame of its attack motion
          // after arriving.
          if (pauseAfterMove) {
            Pause(true);
          }
        }
        break;
      case State.Rampage:
        ChangePose(Motion.Rampage);
        break;
      case State.Halt:
        break;
      }
    }
  }

  /// <summary>
  /// Lerps from the off-screen targetPos to basePos. On arrival, players and PVP enemies get a
  /// rarity icon from their card's master record, and a stunned actor goes to Stun instead of Idle.
  /// </summary>
  private void walkIn() {
    time += Time.deltaTime;
    if (time >= totalTime) {
      time = totalTime; state = nextState;
    }
    Vector2 pos = Vector2.Lerp(targetPos, basePos, Mathf.SmoothStep(0.0f, 1.0f, time / totalTime));
    setPos(pos);
    if(state == nextState) {
      if (!Param.IsEnemy || bc.IsPVP()) {
        Master master = SingletonBehaviour<Master>.Instance;
        CardDetail detail = master.FindEntity<CardEntity>().Find(Param.CardNo);
        RarityIcon.Create(this, detail.RareNo);
      }
      if (stunTurn > 0) {
        state = State.Stun;
        ChangePose(Motion.Stan);
      } else {
        ChangePose(Motion.Idle);
      }
      // A PVP enemy in order 5 with either style set gets two self-destroying effects: one drawn
      // on the sprite, and a text effect on layer 5.
      if (bc.IsPVP() && Param.Order == 5 && Param.IsEnemy) {
        if ((int)bc.Work.pvpParam.Enemies[Param.Idx].Style1No != 0 ||
            (int)bc.Work.pvpParam.Enemies[Param.Idx].Style2No != 0) {
          SpriteStudio s2 = SpriteStudio.Create("style_enemy.dss", "style_enemy_fire_", true, "SS");
          s2.gameObject.layer = gameObject.layer;
          s2.transform.SetParent(transform, false);
          s2.transform.localPosition = new Vector3(0, 0, -1);
          s2.SetPseudoPerspective(currentMotion.GetScale(), currentMotion.GetXScale());
          s2.SetXOfs(currentMotion.GetXOfs());
          s2.SetAutoDestroy(true);
          s2 = SpriteStudio.Create("style_enemy.dss", "style_enemy_txt_", true, "SS");
          s2.gameObject.layer = 5;
          s2.transform.SetParent(transform, false);
          Vector3 pers = BattleController.PseudoPerspective(basePos.x, basePos.y);
          // Uses the same -x*(1 - pers.y) term as SyncSprite, so the text follows the
          // perspective-shifted sprite.
          float xofs = - 30 - basePos.x*(1 - pers.y);
          s2.transform.localPosition = new Vector3(xofs, 50 * pers.x, -1);
          s2.SetAutoDestroy(true);
        }
      }
    }
  }

  /// <summary>
  /// The path bends towards midposP: the weight t*0.6 is zero at both ends and peaks at 0.3
  /// halfway, where the position is pulled 30% of the way to midposP.
  /// </summary>
  private void reorder() {
    time += Time.deltaTime;
    if (time >= totalTime) {
      time = totalTime; state = nextState;
    }
    Vector2 pos = Vector2.Lerp(targetPos, basePos, Mathf.SmoothStep(0.0f, 1.0f, time / totalTime));
    float t = Mathf.SmoothStep(0.0f, 1.0f, time / totalTime);
    if (t >= 0.5f) {
      t = 1.0f - t;
    }
    pos = Vector2.Lerp(pos, midposP, t*0.6f);
    setPos(pos);
    if(state == nextState) {
      if (stunTurn > 0) {
        state = State.Stun;
        ChangePose(Motion.Stan);
      } else {
        ChangePose(Motion.Idle);
      }
    }
  }

  /// <summary>
  /// Each frame offsets the sprite by the "enemy_p" display x times the scale. When the attack
  /// finishes, the foot_p displacement is added to targetPos so that the retreat starts where the
  /// feet ended, and moveB runs for 0.4 s.
  /// </summary>
  protected virtual void attack() {
    int id = currentMotion.GetPartsID("enemy_p");
    if (id >= 0) {
      float wx = currentMotion.GetPartsDispX(id) * currentMotion.GetScale();
      currentMotion.SetXOfs(wx);
    } else {
      Debug.LogWarning("no EnemyPos:" + currentMotion.name);
    }
    //全体スキップするには、プレイヤーへのターゲットが死んでいたらキャンセルする
    if (!Param.IsEnemy &&
        !BuffDebuff.IsForAlly(attackInfo[currentAttack].Detail.AttackBuffGroupNo) &&
        TargetNo >= 0 && bc.GetEnemy(TargetNo).state == State.Lose)
    {
      // A player's attack on an enemy already in Lose is skipped by moving the animation time just
      // past its end.
      currentMotion.SetTime(currentMotion.GetTotalTime() + 0.016f);
    }
    if (currentMotion.IsFinished()) {
      currentMotion.SetXOfs(0);
      targetPos.x += currentMotion.GetPartsDispX("foot_p");
      setPos(targetPos);
      state = State.MoveB;
      totalTime = 0.4f;
      time = 0.0f;
      ChangePose(Motion.MoveB);
      // A coop participant that did not start the coop halts when its retreat ends.
      if (inCoop && !coopStarter) {
        pauseAfterMove = true;
      }
    }
  }

  /// <summary>
  /// Lerps from targetPos back to basePos, or to coopBasePos for a coop follower. With
  /// pauseAfterMove set the actor stays in MoveB at the end with its animation held at 1/120 s;
  /// otherwise it becomes Idle.
  /// </summary>
  protected virtual void moveB() {
    time += Time.deltaTime;
    if (time >= totalTime) {
      time = totalTime;
      if (pauseAfterMove) {
        currentMotion.SetTime(1.0f / 120.0f);
      } else {
        state = State.Idle;
      }
    }
    Vector2 bp = inCoop && !coopStarter ? coopBasePos : basePos;
    Vector2 pos = Vector2.Lerp(targetPos, bp, Mathf.SmoothStep(0.0f, 1.0f, time / totalTime));
    setPos(pos);
    if(state == State.Idle) {
      ChangePose(Motion.Idle);
    }
  }

  /// <summary>
  /// Waits for the damage animation to end, then goes to Stun if turns remain, otherwise Idle.
  /// </summary>
  protected virtual void damage() {
    if (currentMotion.IsFinished()) {
      if (stunTurn > 0) {
        state = State.Stun;
        ChangePose(Motion.Stan);
      } else {
        state = State.Idle;
        ChangePose(Motion.Idle);
      }
    }
  }

  protected virtual void waitAndHalt() {
    if(currentMotion.IsFinished()) {
      state = State.Halt;
    }
  }

  protected void damageAndHalt() {
    if(currentMotion.IsFinished()) {
      // When the controller reports dead type 2 for this Idx, the pose returns to Idle before
      // halting.
      if (bc.getDeadType(Param.Idx) == 2) {
        ChangePose(Motion.Idle);
      }
      state = State.Halt;
    }
  }

  /// <summary>
  /// Switches the active animation only when the motion differs; a missing animation logs an error
  /// and leaves the pose unchanged. The fixed-delta freeze moves with the switch while paused. The
  /// time always restarts, even for the same motion: Idle and Rampage start at a random point up to
  /// 1/30 s before the end, so actors idling together are out of step, and all others start at 0.
  /// </summary>
  public void ChangePose(Motion m) {
    if (motion != m) {
      if (motions[(int)m] == null) {
        Debug.LogError("no motion:" + m);
        return;
      }
      if (pause) {
        currentMotion.DisableFixedDelta();
      }
      currentMotion.gameObject.SetActive(false);
      motion = m;
      currentMotion = motions[(int)motion];
      currentMotion.gameObject.SetActive(true);
      // Reapplies the position and perspective to the newly shown animation.
      setPos(currentPos);
      if (pause) {
        currentMotion.EnableFixedDelta(0);
      }
    }
    if (m == Motion.Idle || m == Motion.Rampage) {
      currentMotion.SetTime(Random.Range(0, currentMotion.GetTotalTime() - 1.0f / 30.0f));
    } else {
      currentMotion.SetTime(0);
    }
    currentMotion.UpdateWithDelta(0);
  }

public void setPosDebug() {
    setPos(currentPos);
}


  /// <summary>
  /// Returns to the base point in Stan or Idle depending on the stun turns left.
  /// </summary>
  public void Reset() {
    if (stunTurn > 0) {
      state = State.Stun;
      ChangePose(Motion.Stan);
    } else {
      state = State.Idle;
      ChangePose(Motion.Idle);
    }
    setPos(basePos);
  }

  /// <summary>
  /// The x and y of PseudoPerspective go to the sprite's perspective and z becomes the transform
  /// depth.
  /// </summary>
  public void setPos(Vector2 target) {
    currentPos = target;
    Vector3 pers = BattleController.PseudoPerspective(target.x, target.y);
    currentMotion.SetPseudoPerspective(pers.x, pers.y);
    transform.localPosition = new Vector3(target.x, target.y, pers.z);
  }

  /// <summary>
  /// Scales obj by pers.x (times xscale horizontally) and places it with x = -currentPos.x +
  /// (currentPos.x + xofs) * pers.y. Example: currentPos.x 100, xofs 20, pers.y 0.9 gives 8.
  /// </summary>
  public void SyncSprite(GameObject obj, float xofs, float yofs, float xscale=1.0f) {
    Vector3 pers = BattleController.PseudoPerspective(currentPos.x, currentPos.y);
    obj.transform.localScale = new Vector3(pers.x*xscale, pers.x, 1);
    float bx = -currentPos.x + (currentPos.x + xofs) * pers.y;
    float by = yofs * pers.x;
    obj.transform.localPosition = new Vector3(bx, by, pers.z);
  }

  public bool IsActed() {
    return acted;
  }

  public void SetTargetPos(Vector2 pos) {
    targetPos = pos;
  }

  public void SetSpeed(float sp, float time) {
    currentMotion.SetSpeed(sp, time);
  }

  /// <summary>
  /// Copies the special attack master row into an AttackDetail by key, adding rateAddition to the
  /// damage rate, for example 1.5 + 0.15 = 1.65.
  /// </summary>
  private AttackDetail createFromSpecial(SpecialAttackDetail sp, float rateAddition = 0) {
    Dictionary<string, object> value = new Dictionary<string, object>();
    value["attackNo"] = sp.SpecialAttackNo;
    value["name"] = sp.Name;
    value["damageFlg"] = sp.DamageFlg;
    value["forwardFlg"] = sp.ForwardFlg;
    value["attackBuffGroupNo"] = sp.AttackBuffGroupNo;
    value["damageRate"] = sp.DamageRate + rateAddition;
    value["raiseTension"] = sp.RaiseTension;
    return new AttackDetail(value);      
  }

  public void AddShownDamage(int dam) {
    Debug.Log("AddShownDamage " + dam);
    shownDamage += dam;
  }

  /// <summary>
  /// Every call shows a single-hit popup and adds to shownDamage; a final call also shows the
  /// running total and clears it. Example: 100, then 150 marked final, shows 100, 150 and 250. A
  /// null target only clears the total when isFinal is set.
  /// </summary>
  public void ShowDamage(int dam, BattleActor tgt, bool isFinal = false, bool isCritical = false) {
    if (tgt == null) {
      if (isFinal) {
        shownDamage = 0;
      }
      return;
    }
    shownDamage += dam;
    DamageDisp.Create(bc.transform, tgt.currentPos, dam, DamageDisp.Type.Damage, false, isCritical, Param);
    if (isFinal) {
      DamageDisp.Create(bc.transform, tgt.currentPos, shownDamage, DamageDisp.Type.Damage, isFinal, isCritical, Param);
      shownDamage = 0;
    }
  }

  /// <summary>
  /// Only a final heal is displayed; other calls only log an error.
  /// </summary>
  public void ShowHeal(int dam, bool isFinal) {
    if (isFinal) {
      DamageDisp.Create(bc.transform, currentPos, dam, DamageDisp.Type.Heal, isFinal, false, null);
    } else {
      Debug.LogError("wow!");
    }
  }

  public int GetTension() {
    if (Param.IsEnemy) {
      return (int)bc.Work.eWork[Param.Idx].Tension;
    } else {
      return (int)bc.Work.pWork[Param.Idx].Tension;
    }
  }

  /// <summary>
  /// Reads the SpCount field of this actor's work slot.
  /// </summary>
  public int GetSpTurn() {
    if (Param.IsEnemy) {
      return (int)bc.Work.eWork[Param.Idx].SpCount;
    } else {
      return (int)bc.Work.pWork[Param.Idx].SpCount;
    }
  }

  public SpriteStudio.TexInfo GetTexInfo(int idx) {
    return currentMotion.GetTexInfo(idx);
  }

  public Texture2D GetTexture(int idx) {
    return currentMotion.GetTexture(idx);
  }

  public string WhoAmI() {
    string str = Param.IsEnemy ? "E" : "P";
    str += Param.Idx + "(" + string.Format("{0:00000}", Param.CharaNo) + ")";
    return str;
  }

  public bool IsSpeedEffect() {
    return currentMotion.IsSpeedEffect();
  }

  /// <summary>
  /// A pause request is ignored while in MoveB, so a retreat runs to its end; an unpause always
  /// applies.
  /// </summary>
  public void Pause(bool f) {
    if (f) {
      if (state != State.MoveB) {
        currentMotion.EnableFixedDelta(0);
        pause = f;
      }
    } else {
      currentMotion.DisableFixedDelta();
      pause = f;
    }
  }

  public void PauseAct(bool f) {
    pauseAct = f;
  }

  public bool IsPauseAct() {
    return pauseAct;
  }

  /// <summary>
  /// Overwrites both turn and rate, unlike Dot and Hot, which keep the longer turn count.
  /// </summary>
  public virtual void Stun(int turn, float releseRate) {
    state = State.Stun;
    ChangePose(Motion.Stan);
    stunTurn = turn;
    stunReleseRate = releseRate;
    buffIcon.SetStun(true);
  }

  public virtual void CureStun() {
    state = State.Idle;
    ChangePose(Motion.Idle);
    stunTurn = 0;
    stunReleseRate = 0;
    buffIcon.SetStun(false);
  }

  public virtual void JammingSpAttack(int turn, float releseRate) {
    jammingSpTurn = turn;
    jammingSpReleseRate = releseRate;
    buffIcon.SetJammingSpAttack(true);
  }

  public virtual void CureJammingSpAttack() {
    jammingSpTurn = 0;
    jammingSpReleseRate = 0;
    buffIcon.SetJammingSpAttack(false);
  }

  /// <summary>
  /// Keeps the larger turn count but always takes the new rate and power. Example: 3 turns left
  /// plus a new 2-turn dot stays at 3 turns with the new power.
  /// </summary>
  public void Dot(int turn, float releseRate, float power) {
    if (turn > dotTurn) {
      dotTurn = turn;
    }
    dotReleseRate = releseRate;
    dotPower = power;
    buffIcon.SetDot(true);
  }

  public void CureDot() {
    dotTurn = 0;
    buffIcon.SetDot(false);
  }

  public void Hot(int turn, float releseRate, float power) {
    if (turn > hotTurn) {
      hotTurn = turn;
    }
    hotReleseRate = releseRate;
    hotPower = power;
  }

  public float GetScale() {
    return currentMotion.GetScale();
  }

  public float GetXScale() {
    return currentMotion.GetXScale();
  }

  public float GetXOfs() {
    return currentMotion.GetXOfs();
  }

  public void SetXOfs(float f) {
    currentMotion.SetXOfs(f);
  }

  public Vector2 GetChestPos() {
    return GetPosOfHeight(200);
  }

  /// <summary>
  /// Starts from the transform's world position, raises it by h scaled by pers.x, moves it by the
  /// foot_p part when present, and subtracts x*(1 - pers.y). Example: h 200 and pers.x 0.8 raise
  /// the point by 160 before the foot adjustment.
  /// </summary>
  public Vector2 GetPosOfHeight(float h) {
    Vector3 pers = BattleController.PseudoPerspective(currentPos.x, currentPos.y);
    float bx = this.gameObject.transform.position.x;
    float by = this.gameObject.transform.position.y + h * pers.x;
    int id = currentMotion.GetPartsID("foot_p");
    if (id >= 0) {
      bx += currentMotion.GetPartsPosX(id) * pers.x;
      by -= currentMotion.GetPartsPosY(id) * pers.x;
    }
    bx -= this.gameObject.transform.position.x * (1- pers.y);
    return new Vector2(bx, by);
  }

  /// <summary>
  /// Param.No is the list count at init time, not Idx.
  /// </summary>
  public BattlePlayer GetPlayer() {
    return bc.GetPlayer(Param.No);
  }

  public BattleEnemy GetEnemy() {
    return bc.GetEnemy(Param.No);
  }

  /// <summary>
  /// Hides the sprite; Update counts the wait down and shows the sprite again when it passes zero.
  /// </summary>
  public void SetRandomWait(float f) {
    randomWait = f;
    currentMotion.SetVisible(false);
  }

  public float GetActionRate() {
    return time / totalTime;
  }

  public void SetActionRate(float rate) {
    time = totalTime * rate;
  }

  /// <summary>
  /// Snapshot of the status fields. GetActorBuff restores only entries with positive turns through
  /// Stun, Dot, Hot and JammingSpAttack, so restoring a stun also switches to the Stan pose and the
  /// Dot and Hot rules keep the larger turn count.
  /// </summary>
  public void SetActorBuff(ref BattleWork.ActorBuff ab) {
    ab.stunTurn = (SecureInt)stunTurn;
    ab.stunReleseRate = stunReleseRate;
    ab.dotTurn = (SecureInt)dotTurn;
    ab.dotReleseRate = dotReleseRate;
    ab.dotPower = dotPower;
    ab.hotTurn = (SecureInt)hotTurn;
    ab.hotReleseRate = hotReleseRate;
    ab.hotPower = hotPower;
    ab.jammingSpTurn = (SecureInt)jammingSpTurn;
    ab.jammingSpReleseRate = jammingSpReleseRate;
  }

  public void GetActorBuff(BattleWork.ActorBuff ab) {
    if ((int)ab.stunTurn > 0) {
      Stun((int)ab.stunTurn, ab.stunReleseRate);
    }
    if ((int)ab.dotTurn > 0) {
      Dot((int)ab.dotTurn, ab.dotReleseRate, ab.dotPower);
    }
    if ((int)ab.hotTurn > 0) {
      Hot((int)ab.hotTurn, ab.hotReleseRate, ab.hotPower);
    }
    if ((int)ab.jammingSpTurn > 0) {
      JammingSpAttack((int)ab.jammingSpTurn, ab.jammingSpReleseRate);
    }
  }
}
