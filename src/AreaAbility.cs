/*
 * Turns a list of area ability numbers into per-force stat bonuses read from master data. Create
 * builds an instance and runs init, which sizes one slot per force. For each ability, init finds
 * its area and adds the ability's value to each of the area's up to four forces, scaled by that
 * force's percentage. Slots stay null until a force receives a bonus, and the four getters return
 * the rounded-up total or 0. IsActive reports whether any player in a battle belongs to a force
 * holding a nonzero bonus.
 */
using System.Collections.Generic;
using UnityEngine;

public class AreaAbility {

    // 量は% 54.5% -> value = 54.5 とする
    public class AABuff {

        public float AttackUp;
        public float HpUp;
        public float RecoverUp;
        public float SpAttackUp;
    }

    /// <summary>
    /// One slot per force, indexed by force number minus 1; a null slot means no ability reached
    /// that force, and setBuff only adds to a slot, so several abilities on the same force stack.
    /// </summary>
    AABuff[] aaBuff;

    public AreaAbility()
    {
    }

    public static AreaAbility Create(int[] areaAbilityNo)
    {
        AreaAbility areaAbility;

        areaAbility = new AreaAbility();

        areaAbility.init(areaAbilityNo);

        return areaAbility;
    }

    void init(int[] areaAbilityNo)
    {
        Master master = Master.Instance;

        List<ForceDetail> forceList = master.FindEntity<ForceEntity>().FindCollection("forceNo>0");
        int num = forceList.Count;
        // Force numbers are expected to run from 1 to count without gaps, because buffs are stored
        // at index forceNo - 1; a mismatch is only logged and construction continues.
        if (forceList[num - 1].ForceNo != num)
        {
            Debug.LogError("ForceMaster mismatch. maybe skip number?");
        }
        aaBuff = new AABuff[num];
        
        // An unknown ability or area number is logged and skipped, so the remaining abilities
        // still apply.
        foreach (int areaNo in areaAbilityNo)
        {
            AreaAbilityDetail areaAbility = master.FindEntity<AreaAbilityEntity>().Find(areaNo);
            if (areaAbility == null)
            {
                Debug.LogError("areaAbilityNo:" + areaNo + " not found");
                continue;
            }

            AreaDetail area = master.FindEntity<AreaEntity>().Find(areaAbility.AreaNo);
            if (area == null)
            {
                Debug.LogError("areaNo:" + areaAbility.AreaNo + " not found");
                continue;
            }

            // A force number of 0 marks an unused force column on the area.
            if (area.ForceNo1 != 0)
            {
                setBuff(area.ForceNo1, area.ForcePer1, areaAbility.Category, areaAbility.Value);
            }
            if (area.ForceNo2 != 0)
            {
                setBuff(area.ForceNo2, area.ForcePer2, areaAbility.Category, areaAbility.Value);
            }
            if (area.ForceNo3 != 0)
            {
                setBuff(area.ForceNo3, area.ForcePer3, areaAbility.Category, areaAbility.Value);
            }
            if (area.ForceNo4 != 0)
            {
                setBuff(area.ForceNo4, area.ForcePer4, areaAbility.Category, areaAbility.Value);
            }
        }
    }

    void setBuff(int forceNo, int forcePer, int category, int value)
    {
        if (aaBuff[forceNo - 1] == null)
        {
            aaBuff[forceNo - 1] = new AABuff();
        }

        // The product is taken in integers before the float division: value 10 with forcePer 50
        // gives 500 / 100 = 5.0 added to the chosen stat.
        float setValue = value * forcePer / 100.0f;

        // Category 1 is attack, 2 HP, 3 recovery and 4 special attack; any other category leaves
        // the stats unchanged, though the slot has already been allocated.
        switch (category)
        {
            case 1:
                aaBuff[forceNo - 1].AttackUp += setValue;

                break;
            case 2:
                aaBuff[forceNo - 1].HpUp += setValue;

                break;
            case 3:
                aaBuff[forceNo - 1].RecoverUp += setValue;

                break;
            case 4:
                aaBuff[forceNo - 1].SpAttackUp += setValue;

                break;
            default:

            break;
        }
    }

    /// <summary>
    /// Force 0 and forces without a slot yield 0; otherwise the float total is rounded up, so an
    /// accumulated 54.5 returns 55.
    /// </summary>
    public int GetAttackUp(int forceNo)
    {
        if (forceNo == 0)
        {
            return 0;
        }

        if (aaBuff[forceNo - 1] == null)
        {
            return 0;
        }
        return Mathf.CeilToInt(aaBuff[forceNo - 1].AttackUp);
    }

    public int GetHpUp(int forceNo)
    {
        if (forceNo == 0)
        {
            return 0;
        }

        if (aaBuff[forceNo - 1] == null)
        {
            return 0;
        }
        return Mathf.CeilToInt(aaBuff[forceNo - 1].HpUp);
    }

    public int GetRecoverUp(int forceNo)
    {
        if (forceNo == 0)
        {
            return 0;
        }

        if (aaBuff[forceNo - 1] == null)
        {
            return 0;
        }
        return Mathf.CeilToInt(aaBuff[forceNo - 1].RecoverUp);
    }

    public int GetSpAttackUp(int forceNo)
    {
        if (forceNo == 0)
        {
            return 0;
        }

        if (aaBuff[forceNo - 1] == null)
        {
            return 0;
        }
        return Mathf.CeilToInt(aaBuff[forceNo - 1].SpAttackUp);
    }

    // 効果のあるものがいるか判定
    public bool IsActive(BattleController bc)
    {
        // Players with force 0 are skipped, and the first nonzero stat in any player's force slot
        // returns true, so a slot that only received an unknown category and stays all zero counts
        // as inactive.
        foreach (BattlePlayer bp in bc.GetPlayerList())
        {
            int forceNo = bp.Param.ForceNo;
            if (forceNo == 0)
            {
                continue;
            }
            if (aaBuff[forceNo - 1] != null)
            {
                if (aaBuff[forceNo - 1].AttackUp != 0)
                {
                    return true;
                }
                if (aaBuff[forceNo - 1].HpUp != 0)
                {
                    return true;
                }
                if (aaBuff[forceNo - 1].RecoverUp != 0)
                {
                    return true;
                }
                if (aaBuff[forceNo - 1].SpAttackUp != 0)
                {
                    return true;
                }
            }
        }

        return false;
    }
}
