/*
 * Computes the base integer damage of an actor's attack from its attack power, a small random
 * spread and a per-type factor.
 */
using System;
using UnityEngine;

public static class DamageCalculation
{
	public enum DamageType
	{
		Attack,
		Special,
		Critical,
		Rampage,
		Cooperation,
		None
	}
	
	public static float getDamageMultiplier(DamageType type, BattleActor attacker, bool isPVP)
	{
		if (isPVP) {
			return attacker.Param.IsEnemy ? 1.0f : 1.0f;
		}
		switch (type) {
			case DamageType.Attack:
			case DamageType.Critical:
			case DamageType.Rampage:
				return attacker.Param.IsEnemy ? 1.0f : 1.0f;
			case DamageType.Special:
				return attacker.Param.IsEnemy ? 1.0f : 1.0f;
		}
		return 1.0f;
	}
	
	/// <summary>
	/// Returns 0 unless skipDamageFlg is set or the current attack's DamageFlg is 1. Attack power
	/// is cut to an int and scaled by a random 1.0 to 1.05. Attack and Special then apply the
	/// attack's DamageRate, Critical doubles before applying it, and Rampage uses a fixed 0.4 with
	/// no DamageRate. Example: power 1000, roll 1.02, rate 1.5 and Critical give 3060.
	/// </summary>
	public static int CalcRawDamage(DamageType type, BattleActor attacker, bool isPVP, bool skipDamageFlg = false)
	{
		float dmg = 0.0f;
		float rnd;
		
		rnd = (int)attacker.AttackPower * UnityEngine.Random.Range (1.0f, 1.05f);
		if (skipDamageFlg || attacker.GetCurrentAttackDetail().DamageFlg == 1)
		{
			dmg = rnd;
			switch (type)
			{
				case DamageType.Rampage:
					dmg *= 0.4f;
					break;
				case DamageType.Attack:
					dmg *= attacker.GetCurrentAttackDetail().DamageRate;
					break;
				case DamageType.Special:
					dmg *= attacker.GetCurrentAttackDetail().DamageRate;
					break;
				case DamageType.Critical:
					dmg *= 2.0f;
					dmg *= attacker.GetCurrentAttackDetail().DamageRate;
					break;
				case DamageType.None:
					break;
				default:
					Debug.LogError("unknown DamageType:" + type);
					break;
			}
			dmg *= getDamageMultiplier(type, attacker, isPVP);
		}
		return (int)dmg;
	}
}
