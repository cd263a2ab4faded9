/*
 * Decides enemy actions from master-data AI rows and applies enemy hits to players.
 * CreateAiPattern turns the rows of one AI group into patterns, each a condition plus weighted
 * actions. ThinkAction later walks those patterns, evaluates each condition through getWhose and
 * getWhat, and stores the chosen action number on the enemy. The static helpers read the
 * BattleController in the static bc field, so Init must run before any pattern is evaluated. The
 * per-instance timer is reset by TurnStart and advanced each frame by Update.
 */
using UnityEngine;

using System;
using System.Collections.Generic;
using PRIROVEL.Engine;

public class EnemyAI : MonoBehaviour
{
    /// <summary>
    /// A condition, meaning the value of What for the actor given by Whose must lie in [Min, Max]
    /// inclusive, together with the actions that may be chosen while it holds.
    /// </summary>
    public class AiPattern
    {
        public int GroupNo;
        public Whose Whose;
        public int ParamN;
        public What What;
        public float Min;
        public float Max;
        public AiAction[] Actions;
    }

    public class AiAction
    {
        /// <summary>
        /// Numbered from 1 across the whole AI group, not per pattern; 0 on the enemy means no
        /// action was chosen.
        /// </summary>
        public int ActionNo;
        /// <summary>
        /// Taken from the Command prefix; only actions whose Phase equals the enemy's current Phase
        /// take part in the draw.
        /// </summary>
        public int Phase;
        public float Rate;
        public Whom Whom;
        public ActionType ActionType;
        public float ParamM;
        public string Command;
    }

    /// <summary>
    /// Values match the numeric codes in the master data, since they are cast directly from
    /// AiDetail fields.
    /// </summary>
    public enum Whose  // pattern
    {
        Self = 1,
        OrderN = 2,
        CharaN = 3,
        CardN = 4,
        PlayerOrderN = 5,
        PlayerCharaN = 6,
        PlayerCardN = 7,
    }

    public enum What  // pattern
    {
        Hp = 1,
        Buffed = 2,
        PlayerHp = 3,
        TurnOfRound = 4,
        Live = 5,
    }

    public enum Whom  // action
    {
        Auto = 0,
    }

    public enum ActionType  // action
    {
        BuffM = 1,
    }

    /// <summary>
    /// Static, so one controller is shared by every EnemyAI instance and by the static methods
    /// below.
    /// </summary>
    private static BattleController bc;
    private float time;
    
    public void Init(BattleController controller)
    {
        bc = controller;
    }

    public void TurnStart()
    {
        // Resets the turn timer and lets each enemy run its pre-action step at the start of a
        // turn.
        time = 0.0f;
        foreach (BattleEnemy be in bc.GetEnemyList())
        {
            be.DoPreAction();
        }
    }

    public void Update()
    {
        time += Time.deltaTime;
    }

    public float GetTimeFromTurnStart()
    {
        return time;
    }

    public int SelectTarget()
    {
        List<BattlePlayer> players = bc.GetPlayerList();
        // A random player index; if that slot's card number is 0, the slot counts as empty and the
        // first player is targeted instead, e.g. index 2 with CardNo 0 gives 0.
        int no = UnityEngine.Random.Range(0, players.Count);
        if (players[no].Param.CardNo == 0)  // not enabled
        {
            no = 0;
        }
        return no;
    }

    public void HitTarget(int dam, int playerNo, BattleEnemy be, bool isFinal)
    {
        // A negative player number means there is no target, so nothing is hit.
        if (playerNo >= 0)
        {
            BattlePlayer bp = bc.GetPlayer(playerNo);
            bp.Damage(dam, isFinal, false);
            // Slow motion is applied only after a super attack that leaves the player alive.
            if (be != null && bp.IsLive() && be.IsSuperAttack())
            {
                bp.SetSpeed(0.15f, 1.38f);
            }
        }
    }

    public static AiPattern[] CreateAiPattern(int aiGroupNo)
    {
        // Group 0 gets no table-driven patterns and yields null, the same result as a group with
        // no rows.
        if (aiGroupNo == 0)  // boss
        {
            return null;
        }
        else  // normal
        {
            Master master = PRIROVEL.Engine.SingletonBehaviour<Master>.Instance;
            AiEntity aie = master.FindEntity<AiEntity>();
            string filter = "aiGroupNo==" + aiGroupNo;
            List<AiDetail> details = aie.FindCollection(filter);
            if (details.Count > 0)
            {
                List<AiPattern> patterns = new List<AiPattern>();
                List<AiAction> actions = new List<AiAction>();
                AiPattern pattern = null;
                // Example: rows P, A, A, P, A give two patterns, holding actions 1–3 and 4–5.
                int no = 1;
                foreach (AiDetail detail in details)
                {
                    // A row whose five condition fields are all zero is a plain action and joins
                    // the current pattern. Any other row starts a new pattern and also supplies
                    // that pattern's first action.
                    if (detail.TargetType == 0 && detail.TargetValue1 == 0 && detail.MonitoringType == 0 && detail.ValueMin == 0 && detail.ValueMax == 0)  // action
                    {
                        actions.Add(createAction(detail, no++));
                    }
                    else  // pattern
                    {
                        // The previous pattern receives the actions gathered since its row. Action
                        // rows that come before the first pattern row are not flushed here, so
                        // they end up in the first pattern.
                        if (pattern != null)
                        {
                            pattern.Actions = actions.ToArray();
                            patterns.Add(pattern);
                            actions.Clear();
                        }
                        pattern = new AiPattern();
                        pattern.GroupNo = detail.AiGroupNo;
                        pattern.Whose = (Whose)detail.TargetType;
                        pattern.ParamN = detail.TargetValue1;
                        pattern.What = (What)detail.MonitoringType;
                        pattern.Min = detail.ValueMin;
                        pattern.Max = detail.ValueMax;
                        actions.Add(createAction(detail, no++));
                    }
                }
                // Flushes the last pattern. If the group had only action rows, pattern stays null
                // and an empty array is returned rather than null.
                if (pattern != null)
                {
                    pattern.Actions = actions.ToArray();
                    patterns.Add(pattern);
                    actions.Clear();
                }
                return patterns.ToArray();
            }
            else
            {
                return null;
            }
        }
    }

    public static void ThinkAction(BattleEnemy me)
    {
        if (me.aiPatterns != null)
        {
            AiPattern[] patterns = me.aiPatterns;
            // 0 remains the result when no pattern matches or no pattern has an action for the
            // current phase.
            me.AiActionNo = 0;
            foreach (AiPattern pattern in patterns)  // pattern
            {
                // Sums the rates of this phase's actions; a pattern with no weight is skipped
                // without evaluating its condition.
                float sum = 0.0f;
                foreach (AiAction mg in pattern.Actions)  // action
                {
                    if (mg.Phase == me.Phase)
                    {
                        sum += mg.Rate;
                    }
                }
                if (sum == 0.0f)
                {
                    continue;
                }

                int whose = getWhose(me, pattern);
                float value = getWhat(me, pattern, whose);
                // Patterns are tried in order, and the first whose condition holds decides even if
                // later ones would also match.
                if (value >= pattern.Min && value <= pattern.Max)  // think ok
                {
                    // Weighted draw: with rates 30 and 70, r lies in 0–100, and r below 30 picks
                    // the first action while larger values pick the second.
                    float r = UnityEngine.Random.Range(0.0f, sum);
                    float rr = 0.0f;
                    foreach (AiAction mg in pattern.Actions)  // action
                    {
                        if (mg.Phase == me.Phase)
                        {
                            rr += mg.Rate;
                            if (r < rr)  // decide
                            {
                                me.AiActionNo = mg.ActionNo;
                                return;
                            }
                        }
                    }
                }
            }
        }
    }

    private static AiAction createAction(AiDetail detail, int num)
    {
        AiAction mg = new AiAction();
        mg.ActionNo = num;
        mg.Rate = detail.ActiveRate;
        mg.Whom = (Whom)detail.ActionTarget;
        mg.ActionType = (ActionType)detail.ActionType;
        mg.ParamM = detail.ActionValue1;
        mg.Phase = 0;
        mg.Command = detail.Command;
        // A phase prefix is 1 to 3 characters before ':' that parse as an integer, so "2:attack"
        // gives phase 2; without such a prefix the phase stays 0.
        int idx = detail.Command.IndexOf(':');
        int phase;
        if (idx >= 1 && idx <= 3 && int.TryParse(detail.Command.Substring(0, idx), out phase))
        {
            mg.Phase = phase;
        }
        return mg;
    }

    /// <summary>
    /// Encodes the observed actor as one int: player orders as they are and enemy orders plus 6.
    /// For example, OrderN with ParamN 2 becomes 7. -1 means no matching actor was found.
    /// </summary>
    private static int getWhose(BattleEnemy me, AiPattern pattern)
    {
        switch (pattern.Whose)
        {
            case Whose.Self:
                return me.Param.Order + 6;
            case Whose.OrderN:
                return pattern.ParamN - 1 + 6;
            case Whose.CharaN:
                // The first actor in the true list with a matching number is used; orders from
                // this list carry the +6 enemy offset.
                foreach (var w in bc.GetActorList(true))
                {
                    if (w.Param.CharaNo == pattern.ParamN)
                    {
                        return w.Param.Order + 6;
                    }
                }
                return -1;
            case Whose.CardN:
                foreach (var w in bc.GetActorList(true))
                {
                    if (w.Param.CardNo == pattern.ParamN)
                    {
                        return w.Param.Order + 6;
                    }
                }
                return -1;
            case Whose.PlayerOrderN:
                foreach (var w in bc.GetActorList(false))
                {
                    if (w.Param.Order == pattern.ParamN - 1)
                    {
                        return w.Param.Order;
                    }
                }
                return -1;
            case Whose.PlayerCharaN:
                foreach (var w in bc.GetActorList(false))
                {
                    if (w.Param.CharaNo == pattern.ParamN)
                    {
                        return w.Param.Order;
                    }
                }
                return -1;
            case Whose.PlayerCardN:
                foreach (var w in bc.GetActorList(false))
                {
                    if (w.Param.CardNo == pattern.ParamN)
                    {
                        return w.Param.Order;
                    }
                }
                return -1;
            default:
                Debug.LogError("unknown Whose:" + pattern.Whose + " (group:" + pattern.GroupNo + ")");
                break;
        }
        return -1;
    }

    private static float getWhat(BattleEnemy me, AiPattern pattern, int whose)
    {
        switch (pattern.What)
        {
            // These three kinds ignore whose and are answered before it is checked. PlayerHp is a
            // 0–1 fraction, e.g. 50 of 200 gives 0.25.
            case What.PlayerHp:
                return (float)(int)bc.Work.Hp / (float)(int)bc.Work.MaxHp;
            case What.TurnOfRound:
                return (int)bc.Work.TurnNo;
            case What.Live:
                return bc.GetLiveActorNum(true);
        }
        // An unresolved actor evaluates to 0, so the condition can still pass when Min is 0 or
        // below.
        if (whose < 0)
        {
            Debug.LogError("!");
            return 0;
        }

        BattleActor w;
        // Values below 6 are player orders; the rest are enemy orders once the offset is removed.
        if (whose < 6)
        {
            w = bc.GetPlayerAtOrder(whose);
        }
        else
        {
            w = bc.GetEnemyAtOrder(whose - 6);
        }
        switch (pattern.What)
        {
            case What.Hp:
                SecureInt hp = w.GetEnemy().Hp;
                // A percentage, unlike PlayerHp: 50 of 200 gives 25.
                return (float)(100 * (int)hp) / (float)(int)w.GetEnemy().MaxHp;

            case What.Buffed:
                // Min doubles as the buff id. Returning Min when the buff is present and 0
                // otherwise means a pattern with Min equal to Max passes only while the buff is
                // active, provided the id is positive.
                BuffDebuff.Buff buff = BuffDebuff.FilterOut(bc.GetBuffs(), w.Param, (BuffDebuff.BuffId)(int)pattern.Min);
                if (pattern.Min != pattern.Max)
                {
                    Debug.LogError("buffed min != max");
                }
                return (buff != null) ? pattern.Min : 0.0f;
        }
        return 0.0f;
    }

    /// <summary>
    /// Returns the whose code as an int; the enemy and action arguments are not read.
    /// </summary>
    public static int GetWhom(BattleEnemy me, AiAction act, Whose whose)
    {
        return (int)whose;
    }
}
