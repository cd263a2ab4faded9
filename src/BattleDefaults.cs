/*
 * Builds battle lookup tables once, when the class is first used: per-hit damage shares, tension
 * bonuses by player count and action order, and default hit sounds.
 */
using System.Collections.Generic;

/// <summary>
/// 戦闘の既定値の表.
/// </summary>
public static class BattleDefaults
{
	/// <summary>
	/// 1回の攻撃の最大ヒット数.
	/// </summary>
	private const int MaxHitCount = 30;

	/// <summary>
	/// 同時に行動するプレイヤーの最大数.
	/// </summary>
	private const int MaxActor = 6;

	/// <summary>
	/// ヒット数ごとのダメージの配分(パーセント). DamageRate[ヒット数][何ヒット目-1].
	/// どの行も合計が100になるよう均等に分け、割り切れない分は最後のヒットに足す(3ヒットなら 33,33,34).
	/// </summary>
	public static readonly int[][] DamageRate = makeDamageRate();

	/// <summary>
	/// 行動で溜まるテンションのボーナス. tensionBonus[生きているプレイヤー数-1][そのターンで何番目の行動か].
	/// 同じターンで後に行動するほど多く溜まる(10 から 5 ずつ増える).
	/// 行動数が生きているプレイヤー数を超えた時は、最後の値を使う.
	/// </summary>
	public static readonly int[][] tensionBonus = makeTensionBonus();

	/// <summary>
	/// ヒットエフェクト名ごとの既定のヒット音(コマンドの se: で上書きされる).
	/// </summary>
	public static readonly Dictionary<string, string> HitSE = new Dictionary<string, string>()
	{
		{ "echoL_01", "SE_BA_ECHO_01" },
		{ "echoL_02", "SE_BA_ECHO_02" },
	};

	private static int[][] makeDamageRate()
	{
		// Row 0 is empty, so a zero-hit attack has no shares.
		int[][] table = new int[MaxHitCount + 1][];
		table[0] = new int[0];
		for (int hit = 1; hit <= MaxHitCount; hit++)
		{
			table[hit] = new int[hit];
			int rate = 100 / hit;
			for (int i = 0; i < hit; i++)
			{
				table[hit][i] = rate;
			}
			// Example: 7 hits give 100 / 7 = 14 each, 98 in all, so the last hit gets 16.
			table[hit][hit - 1] += 100 - rate * hit;
		}
		return table;
	}

	private static int[][] makeTensionBonus()
	{
		int[][] table = new int[MaxActor][];
		for (int n = 1; n <= MaxActor; n++)
		{
			table[n - 1] = new int[MaxActor];
			for (int act = 0; act < MaxActor; act++)
			{
				// Example: with 3 players alive, the fifth action (act 4) is capped to order 2 and
				// gets 20.
				int order = (act < n) ? act : n - 1;
				table[n - 1][act] = 10 + 5 * order;
			}
		}
		return table;
	}
}
