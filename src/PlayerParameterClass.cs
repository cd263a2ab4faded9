/*
 * Holds the player's profile and resource counters from the server response, with string-keyed Get
 * and Set that map JSON key names onto the fields. Stamina and BattlePnt are properties whose
 * setters also stamp the current server time into StaminaLastUpdate and BattlePntLastUpdate. Every
 * write moves that recovery baseline, whether it comes through the property or through
 * Set("stamina") or Set("battlePnt"). Get turns numbers into text with ToString and formats
 * RegistTime with a fixed pattern. Set parses text with int.Parse, long.Parse or DateTime.Parse.
 * The Area, HelperReward and Gacha lists are not reached by either key method.
 */
using System;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// プレイヤー情報(GetUserData の result.player)。
/// Get / Set のキーは応答JSONのキー名。
/// </summary>
public class PlayerParameterClass
{
	/// <summary>
	/// Backing fields for Stamina and BattlePnt. Writing them directly inside the class skips the
	/// timestamp, so the matching LastUpdate time would keep an older value.
	/// </summary>
	private int stamina;
	private int battlePnt;

	public string PlayerName = string.Empty;
	public string Comment = string.Empty;
	public int StaminaMax;
	public int RemainSecStamina;
	public int RemainSecStaminaMax;
	public int RemainSecBattle;
	public int RemainSecBattleMax;
	public int Level;
	public int Exp;
	public int NeedExp;
	public int ExpTotal;
	/// <summary>
	/// Zeni, TotalGem, PaidGem, FreeGem and LeaderSerial are long, and Set parses them with
	/// long.Parse, so values above the int range survive a Set/Get round trip.
	/// </summary>
	public long Zeni;
	public int CharaMax;
	public int TeamMax;
	public int Step;
	public int BattleMax;
	public long TotalGem;
	public long PaidGem;
	public long FreeGem;
	public int StarPt;
	public int GradeNo;
	public int CharaSysLimit;
	public int TeamSysLimit;
	public long LeaderSerial;
	public int TitleNo;
	public DateTime RegistTime;
	/// <summary>
	/// Written by the Stamina setter, whether it is called directly or through Set("stamina"). No
	/// Get or Set key reads or writes this field or BattlePntLastUpdate.
	/// </summary>
	public DateTime StaminaLastUpdate;
	public DateTime BattlePntLastUpdate;

	// エリア別情報
	public List<AreaInfo> Area = new List<AreaInfo>();
	// ヘルパー報酬
	public List<HelperRewardInfo> HelperReward = new List<HelperRewardInfo>();
	// ガチャプレイ情報
	public List<GachaInfo> Gacha = new List<GachaInfo>();

	/// <summary>
	/// スタミナ(設定した時刻を回復計算の基準にする)
	/// </summary>
	public int Stamina
	{
		get { return this.stamina; }
		set
		{
			this.stamina = value;
			// Every assignment resets the baseline to ServerTime.GetDateTime, even one that stores
			// the same number again.
			this.StaminaLastUpdate = ServerTime.GetDateTime;
		}
	}

	/// <summary>
	/// バトルポイント(設定した時刻を回復計算の基準にする)
	/// </summary>
	public int BattlePnt
	{
		get { return this.battlePnt; }
		set
		{
			this.battlePnt = value;
			this.BattlePntLastUpdate = ServerTime.GetDateTime;
		}
	}

	/// <summary>
	/// 指定したキーの値を文字列で返す(未知のキーは空文字)
	/// </summary>
	public string Get(string key)
	{
		// Keys are case-sensitive JSON names. Any key not listed, including the LastUpdate times
		// and the lists, falls through to the empty string.
		switch (key)
		{
			case "playerName": return this.PlayerName;
			case "comment": return this.Comment;
			// Reads through the property, so the value returned is the backing field; reading does
			// not touch the timestamp.
			case "stamina": return this.Stamina.ToString();
			case "staminaMax": return this.StaminaMax.ToString();
			case "remainSecStamina": return this.RemainSecStamina.ToString();
			case "remainSecStaminaMax": return this.RemainSecStaminaMax.ToString();
			case "remainSecBattle": return this.RemainSecBattle.ToString();
			case "remainSecBattleMax": return this.RemainSecBattleMax.ToString();
			case "level": return this.Level.ToString();
			case "exp": return this.Exp.ToString();
			case "needExp": return this.NeedExp.ToString();
			case "expTotal": return this.ExpTotal.ToString();
			case "zeni": return this.Zeni.ToString();
			case "charaMax": return this.CharaMax.ToString();
			case "teamMax": return this.TeamMax.ToString();
			case "step": return this.Step.ToString();
			case "battlePnt": return this.BattlePnt.ToString();
			case "battleMax": return this.BattleMax.ToString();
			case "totalGem": return this.TotalGem.ToString();
			case "paidGem": return this.PaidGem.ToString();
			case "freeGem": return this.FreeGem.ToString();
			case "starPt": return this.StarPt.ToString();
			case "gradeNo": return this.GradeNo.ToString();
			case "charaSysLimit": return this.CharaSysLimit.ToString();
			case "teamSysLimit": return this.TeamSysLimit.ToString();
			case "leaderSerial": return this.LeaderSerial.ToString();
			case "titleNo": return this.TitleNo.ToString();
			// Uses a fixed 24-hour, zero-padded pattern. Get("registTime") returns the same text
			// Set received only if that text was already in this form.
			case "registTime": return this.RegistTime.ToString("yyyy-MM-dd HH:mm:ss");
		}
		return string.Empty;
	}

	/// <summary>
	/// 指定したキーに文字列の値を設定する
	/// </summary>
	public void Set(string key, string value)
	{
		// Unlike Get, an unknown key is logged as a warning instead of being ignored silently; the
		// object is left unchanged.
		switch (key)
		{
			case "playerName": this.PlayerName = value; break;
			case "comment": this.Comment = value; break;
			// Goes through the property, so StaminaLastUpdate is stamped as well. int.Parse throws
			// on null, empty or non-integer text such as "12.5".
			case "stamina": this.Stamina = int.Parse(value); break;
			case "staminaMax": this.StaminaMax = int.Parse(value); break;
			case "remainSecStamina": this.RemainSecStamina = int.Parse(value); break;
			case "remainSecStaminaMax": this.RemainSecStaminaMax = int.Parse(value); break;
			case "remainSecBattle": this.RemainSecBattle = int.Parse(value); break;
			case "remainSecBattleMax": this.RemainSecBattleMax = int.Parse(value); break;
			case "level": this.Level = int.Parse(value); break;
			case "exp": this.Exp = int.Parse(value); break;
			case "needExp": this.NeedExp = int.Parse(value); break;
			case "expTotal": this.ExpTotal = int.Parse(value); break;
			case "zeni": this.Zeni = long.Parse(value); break;
			case "charaMax": this.CharaMax = int.Parse(value); break;
			case "teamMax": this.TeamMax = int.Parse(value); break;
			case "step": this.Step = int.Parse(value); break;
			case "battlePnt": this.BattlePnt = int.Parse(value); break;
			case "battleMax": this.BattleMax = int.Parse(value); break;
			case "totalGem": this.TotalGem = long.Parse(value); break;
			case "paidGem": this.PaidGem = long.Parse(value); break;
			case "freeGem": this.FreeGem = long.Parse(value); break;
			case "starPt": this.StarPt = int.Parse(value); break;
			case "gradeNo": this.GradeNo = int.Parse(value); break;
			case "charaSysLimit": this.CharaSysLimit = int.Parse(value); break;
			case "teamSysLimit": this.TeamSysLimit = int.Parse(value); break;
			case "leaderSerial": this.LeaderSerial = long.Parse(value); break;
			case "titleNo": this.TitleNo = int.Parse(value); break;
			// DateTime.Parse uses the current culture and throws when the text is not a date it
			// recognizes.
			case "registTime": this.RegistTime = DateTime.Parse(value); break;
			default:
				UnityEngine.Debug.LogWarning("Key [" + key + " ] is not found.");
				break;
		}
	}
}
