/*
 * Chooses which enemy a player attacks and tracks damage that is still in flight. SelectTarget and
 * SelectTargetForce pass over enemies whose HP minus ReservedDamage is already zero or less.
 * ReserveDamage adds to that reservation when an attack starts, and HitTarget removes it again as
 * the hit lands.
 */
using UnityEngine;
using System.Collections.Generic;
public class PlayerAI : MonoBehaviour
{
    private BattleController bc;

    public void Init(BattleController controller)
    {
        bc = controller;
    }

    public int SelectTarget()
    {
        List<BattleEnemy> list = bc.GetEnemyList();
        int order = bc.GetLockonEnemy();
        // Keeps the lock-on enemy as long as the hits already pending will not finish it off.
        if (order >= 0 && (int)list[order].Hp - (int)list[order].ReservedDamage > 0)
        {
            return order;
        }
        return SelectTargetForce();
    }

    public int SelectTargetForce()
    {
        // Enemy orders in priority sequence; the method returns the matching enemy's No, not its
        // order.
        var orders = new int[6] { 4, 3, 5, 2, 0, 1 };

        List<BattleEnemy> list = bc.GetEnemyList();
        for (int i = 0; i < 6; i++)
        {
            foreach (BattleEnemy be in list)
            {
                if (be.Param.Order == orders[i] && ((int)be.Hp - (int)be.ReservedDamage) > 0)
                {
                    return be.Param.No;
                }
            }
        }
        // Second pass: if every living enemy is already covered by reserved damage, any enemy with
        // HP left is accepted. The method returns -1 when none are alive.
        for (int i = 0; i < 6; i++)
        {
            foreach (BattleEnemy be in list)
            {
                if (be.Param.Order == orders[i] && (int)be.Hp > 0)
                {
                    return be.Param.No;
                }
            }
        }

        return -1;
    }

    public void ReserveDamage(int dam, int enemyNo)
    {
        // -1 from SelectTargetForce arrives here as "no target" and reserves nothing.
        if (enemyNo < 0)
        {
            return;
        }
        var be = bc.GetEnemy(enemyNo);
        be.ReservedDamage = (SecureInt)((int)be.ReservedDamage + dam);
    }

    public bool HitTarget(int dam, int enemyNo, bool reserved, bool isFinal, BattlePlayer bp)
    {
        if (enemyNo < 0)
        {
            return false;
        }
        var be = bc.GetEnemy(enemyNo);
        if (be != null)
        {
            if (reserved)
            {
                // Clamped at 0 so a hit larger than what was reserved cannot leave a negative
                // reservation.
                be.ReservedDamage = (SecureInt)((int)be.ReservedDamage - dam);
                var d = (int)be.ReservedDamage;
                if (d < 0)
                {
                    be.ReservedDamage = (SecureInt)0;
                }
            }
            be.Damage(dam, isFinal, false);
            // Slow motion follows a super attack when the enemy survives, or when its death type
            // is SP.
            if (bp != null && bp.IsSuperAttack() && (be.IsLive() || bc.getDeadType(be.Param.Idx) == BattleController.DeadType.SP))  // slow motion
            {
                be.SetSpeed(0.15f, 1.38f);
            }
            return true;
        }
        return false;
    }
}
