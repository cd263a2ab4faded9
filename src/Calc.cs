using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// カードの計算式
/// Exp, stats, merge cost, sell price and style exp worked out from the card's own values and the
/// card, card growth and rarity masters. Card exp and style exp are accumulated totals.
/// </summary>
public static class Calc
{
	/// <summary>
	/// スタイル1レベルに必要な経験値 (CardCache.GetStyleMaxExp1)
	/// </summary>
	public const int STYLE_LEVEL_EXP = 100;

	/// <summary>
	/// 売却価格の合計: each card's price as the server gives it.
	/// </summary>
	public static int CalcSellCards(List<long> _serials)
	{
		int price = 0;
		foreach (long serial in _serials) {
			CardClass card = CardCache.Find(serial);
			if (card == null) {
				continue;
			}
			price += card.Price;
		}
		return price;
	}

	/// <summary>
	/// Accumulated exp a card of the rarity and growth type needs to reach _level: the sum of the
	/// exp each lower level needs to go up (card growth levelExp).
	/// </summary>
	public static int CalcLvupExp(int _rareNo, int _growthNo, int _level)
	{
		List<CardGrowthDetail> rows = SingletonBehaviour<Master>.Instance.FindEntity<CardGrowthEntity>().FindCollection("rareNo==" + _rareNo + ", growthNo==" + _growthNo);
		int exp = 0;
		foreach (CardGrowthDetail row in rows) {
			if (row.CardLevel < _level) {
				exp += row.LevelExp;
			}
		}
		return exp;
	}

	public static int CalcLvupExp(long _serial, int _level)
	{
		CardClass card = CardCache.Find(_serial);
		if (card == null) {
			return 0;
		}
		return CalcLvupExp(card.Detail.RareNo, card.Detail.GrowthNo, _level);
	}

	/// <summary>
	/// Exp the card has beyond the start of _level.
	/// </summary>
	public static int CalcExtraExp(long _serial, int _level)
	{
		CardClass card = CardCache.Find(_serial);
		if (card == null) {
			return 0;
		}
		return card.Exp - CalcLvupExp(_serial, _level);
	}

	/// <summary>
	/// Level the card reaches when _addExp is added to its accumulated _exp, at most its maximum
	/// level.
	/// </summary>
	public static int CalcLvupLevel(long _serial, int _level, int _exp, int _addExp)
	{
		CardClass card = CardCache.Find(_serial);
		if (card == null) {
			return _level;
		}
		int total = _exp + _addExp;
		int level = _level;
		while (level < card.Detail.CardLevelMax && total >= CalcLvupExp(_serial, level + 1)) {
			++level;
		}
		return level;
	}

	/// <summary>
	/// Exp the materials give: base exp times level of each.
	/// </summary>
	public static int CalcMergeExp(long _targetSerial, List<long> _materials)
	{
		int exp = 0;
		foreach (long serial in _materials) {
			CardClass card = CardCache.Find(serial);
			if (card == null) {
				continue;
			}
			exp += card.Detail.BaseExp * card.CardLevel;
		}
		return exp;
	}

	/// <summary>
	/// Merge cost: the target rarity's mergeZeni times the target's level, for each material.
	/// </summary>
	public static long CalcMergeZeni(long _targetSerial, List<long> _materials)
	{
		CardClass target = CardCache.Find(_targetSerial);
		if (target == null) {
			return 0;
		}
		RareDetail rare = SingletonBehaviour<Master>.Instance.FindEntity<RareEntity>().Find(target.Detail.RareNo);
		if (rare == null) {
			return 0;
		}
		return (long)(rare.MergeZeni * target.CardLevel * _materials.Count);
	}

	/// <summary>
	/// Stat gains of a merge: the level-up from _level to _newLevel, and the limit break that each
	/// material of the same character adds (up to the card's limit).
	/// </summary>
	public static PlayerStatus CalcStatus(long _targetSerial, int _level, int _newLevel, List<long> _materials)
	{
		PlayerStatus status = new PlayerStatus();
		CardClass target = CardCache.Find(_targetSerial);
		if (target == null) {
			return status;
		}
		CardDetail detail = target.Detail;

		status.Hp = calcParam(detail, detail.HpMin, detail.HpMax, _newLevel) - calcParam(detail, detail.HpMin, detail.HpMax, _level);
		status.Atk = calcParam(detail, detail.AttackMin, detail.AttackMax, _newLevel) - calcParam(detail, detail.AttackMin, detail.AttackMax, _level);
		status.Recover = calcParam(detail, detail.RecoverMin, detail.RecoverMax, _newLevel) - calcParam(detail, detail.RecoverMin, detail.RecoverMax, _level);

		int sameChara = 0;
		foreach (long serial in _materials) {
			CardClass card = CardCache.Find(serial);
			if (card != null && card.Detail.CharaNo == detail.CharaNo) {
				++sameChara;
			}
		}
		status.LbHp = limitBreak(target.LimitBreakHp, detail.LimitbreakHpRiseValue * sameChara, detail.LimitbreakHpMax);
		status.LbAtk = limitBreak(target.LimitBreakAtk, detail.LimitbreakAttackRiseValue * sameChara, detail.LimitbreakAttackMax);
		status.LbRecover = limitBreak(target.LimitBreakRecover, detail.LimitbreakRecoverRiseValue * sameChara, detail.LimitbreakRecoverMax);
		return status;
	}

	/// <summary>
	/// Style exp of a merge: each material style the target also has gives its style exp bonus
	/// (times the campaign rate) to that style.
	/// </summary>
	public static SkillStyleLvup CalcSkillStyleLvup(long _targetSerial, List<long> _materials, float _expMagnify)
	{
		CardClass target = CardCache.Find(_targetSerial);
		if (target == null) {
			return new SkillStyleLvup();
		}
		int gain1 = 0;
		int gain2 = 0;
		foreach (long serial in _materials) {
			CardClass card = CardCache.Find(serial);
			if (card == null) {
				continue;
			}
			gain1 += styleGain(target.Style1No, card);
			gain2 += styleGain(target.Style2No, card);
		}
		int exp1 = target.Style1Exp + (int)(gain1 * _expMagnify);
		int exp2 = target.Style2Exp + (int)(gain2 * _expMagnify);
		return CalcStyleResult(target.Style1Lv, exp1, target.Style2Lv, exp2);
	}

	/// <summary>
	/// Levels two styles rise to reach their accumulated exp.
	/// </summary>
	public static SkillStyleLvup CalcStyleResult(int _style1Lv, int _style1Exp, int _style2Lv, int _style2Exp)
	{
		SkillStyleLvup ret = new SkillStyleLvup();
		ret.Style1Exp = _style1Exp;
		ret.Style2Exp = _style2Exp;
		ret.Style1LvUpCount = System.Math.Max(0, CalcStyleLevel(_style1Exp) - _style1Lv);
		ret.Style2LvUpCount = System.Math.Max(0, CalcStyleLevel(_style2Exp) - _style2Lv);
		return ret;
	}

	/// <summary>
	/// Style level of an accumulated style exp (STYLE_LEVEL_EXP each level).
	/// </summary>
	public static int CalcStyleLevel(int _exp)
	{
		return 1 + _exp / STYLE_LEVEL_EXP;
	}

	private static int styleGain(int _styleNo, CardClass _material)
	{
		if (_styleNo <= 0) {
			return 0;
		}
		int gain = 0;
		if (_material.Style1No == _styleNo) {
			gain += _material.Style1ExpBonus;
		}
		if (_material.Style2No == _styleNo) {
			gain += _material.Style2ExpBonus;
		}
		return gain;
	}

	/// <summary>
	/// A stat at a level: min plus the growth rate of the level times (max - min).
	/// </summary>
	private static int calcParam(CardDetail _detail, int _min, int _max, int _level)
	{
		List<CardGrowthDetail> rows = SingletonBehaviour<Master>.Instance.FindEntity<CardGrowthEntity>().FindCollection("rareNo==" + _detail.RareNo + ", growthNo==" + _detail.GrowthNo + ", cardLevel==" + _level);
		float rate = 0.0f;
		if (rows.Count > 0) {
			rate = rows[0].GrowthRate;
		}
		return _min + (int)((_max - _min) * rate);
	}

	private static int limitBreak(int _now, int _rise, int _max)
	{
		int rest = _max - _now;
		if (rest <= 0 || _rise <= 0) {
			return 0;
		}
		return (_rise < rest) ? _rise : rest;
	}
}
