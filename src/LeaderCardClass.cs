/*
 * Holds a helper's leader card as plain fields, filled from one server JSON object by
 * CreateFromJSON.
 */
using System.Collections.Generic;

/// <summary>
/// ヘルパー(フレンド)のリーダーカード
/// </summary>
public class LeaderCardClass
{
	/// <summary>
	/// Read through getLongValue from "cardSerial"; every other field is read as an int.
	/// </summary>
	public long Serial;
	public int ItemNo;
	public int RareNo;
	public int CardLevel;
	public int Status;
	public int Attack;
	public int Hp;
	public int Recover;
	public int LimitbreakAttack;
	public int LimitbreakHp;
	public int LimitbreakRecover;
	public int SpecialAttackLevel;
	public int Style1No;
	public int Style1Lv;
	public int Style2No;
	public int Style2Lv;

	/// <summary>
	/// Each field is read from the JSON key of the same name in camelCase, except Serial, which
	/// comes from "cardSerial". The object returned is new on each call.
	/// </summary>
	public static LeaderCardClass CreateFromJSON(Dictionary<string, object> json)
	{
		LeaderCardClass card = new LeaderCardClass();
		card.Serial = JsonUtil.getLongValue(json, "cardSerial");
		card.ItemNo = JsonUtil.getIntValue(json, "itemNo");
		card.RareNo = JsonUtil.getIntValue(json, "rareNo");
		card.CardLevel = JsonUtil.getIntValue(json, "cardLevel");
		card.Status = JsonUtil.getIntValue(json, "status");
		card.Attack = JsonUtil.getIntValue(json, "attack");
		card.Hp = JsonUtil.getIntValue(json, "hp");
		card.Recover = JsonUtil.getIntValue(json, "recover");
		card.LimitbreakAttack = JsonUtil.getIntValue(json, "limitbreakAttack");
		card.LimitbreakHp = JsonUtil.getIntValue(json, "limitbreakHp");
		card.LimitbreakRecover = JsonUtil.getIntValue(json, "limitbreakRecover");
		card.SpecialAttackLevel = JsonUtil.getIntValue(json, "specialAttackLevel");
		// The two style slots are each read as a number and a level pair.
		card.Style1No = JsonUtil.getIntValue(json, "style1No");
		card.Style1Lv = JsonUtil.getIntValue(json, "style1Lv");
		card.Style2No = JsonUtil.getIntValue(json, "style2No");
		card.Style2Lv = JsonUtil.getIntValue(json, "style2Lv");
		return card;
	}
}
