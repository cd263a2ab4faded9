/*
 * Keeps one process-wide cache of the player's parameters and answers queries on it, all through
 * static members that share the single playerParameterClass instance. Server data enters through
 * SetTable, which getUserDataCallback reaches when a response holds result.player. It also enters
 * through SetAreaInfo, SetHelperRewardInfo and SetGachaInfo, which insert or update list entries
 * keyed by their numbers. The getXValue helpers read a key from the incoming dictionary and fall
 * back to the cached value, so a partial payload leaves missing fields unchanged. Display helpers
 * project stamina and battle points forward from the cached values using elapsed server time.
 */
using PRIROVEL.Engine;
using System;
using System.Collections;
using System.Collections.Generic;

public class PlayerParameterCache
{
	/// <summary>
	/// Single store read and written by the static members here; the getXValue helpers also read it
	/// back as the fallback for keys missing from a payload.
	/// </summary>
	private static PlayerParameterClass playerParameterClass = new PlayerParameterClass();

	// スタミナの回復にかかる時間（単位:秒）
	public const int STAMINA_TIME = 180;

	// バトルポイントの回復にかかる時間（単位:秒）
	private const int BATTLE_POINT_TIME = 3600;

	/// <summary>
	/// Only the GiftNum getter applies this cap; the setter stores the raw count, so 12000 is kept
	/// but read back as 9999.
	/// </summary>
	public const int GIFT_NUM_DISPLAY_MAX = 9999;

	// 最後にお知らせが更新された時間
	private static DateTime lastNewsUpdateDate = DateTime.MinValue;

	// 最後にお知らせを見た時間
	private static DateTime lastNewsOpenDate = DateTime.MinValue;

	// プレゼントの個数
	private static int giftNum = 0;

	// 最後にヘルパー報酬データを受け取った時間
	private static DateTime lastHelperRewardDataReceiveDate = DateTime.MinValue;

	// RequestCallback
	private RequestDelegate requestCallback;

	/// <summary>
	/// Both dates start at DateTime.MinValue, so this stays false until SetLastNewsUpdateDate
	/// stores a date later than LastNewsOpenDate.
	/// </summary>
	public static bool IsExistNewNews { get { return lastNewsUpdateDate > lastNewsOpenDate; } }
	public static DateTime LastNewsUpdateDate { get { return lastNewsUpdateDate; } }
	public static DateTime LastNewsOpenDate { get { return lastNewsOpenDate; } set { lastNewsOpenDate = value; } }
	public static int GiftNum { 
		get 
		{ 
			if (GIFT_NUM_DISPLAY_MAX < giftNum)
			{
				return GIFT_NUM_DISPLAY_MAX;
			}
			return giftNum; 
		} 
		set { giftNum = value; } 
	}
	public static DateTime LastHelperRewardDataReceiveDate { get { return lastHelperRewardDataReceiveDate; } }
	
	// PVP情報
	public static PvpInfo pvpInfo;

	/// <summary>
	/// ユーザ情報の取得
	/// </summary>
	/// <param name="param">パラメータ</param>
	private void getUserDataCallback(RequestParameter param)
	{
		Debug.Log("getUserDataCallback");

		// A null parameter returns silently and a failed request only logs its error; in both
		// cases the cache is left untouched.
		if (param != null)
		{
			if (param.IsFailed)
			{
				Debug.LogWarning(param.Error);
				return;
			}
		}
		else
		{
			return;
		}

		Hashtable response = param.Response;

		// Only a response whose result entry is a dictionary is used; anything else is ignored
		// without a log.
		if (response.ContainsKey("result") &&
			response["result"] is IDictionary)
		{
			IDictionary result = response["result"] as IDictionary;

			// player
			if (result.Contains("player"))
			{
				// The player entry must be a Dictionary<string, object> or this cast throws
				// InvalidCastException; keys absent from it keep their cached values through
				// SetTable's helpers.
				SetTable((Dictionary<string, object>)result["player"]);
			}
		}
	}

	/// <summary>
	/// PlayerParameterClassへの値格納処理
	/// </summary>
	/// <param name="data">値格納元</param>
	public static void SetTable(Dictionary<string, object> data)
	{
		// playerName
		playerParameterClass.PlayerName = getStringValue(data, "playerName");
		// comment
		playerParameterClass.Comment = getStringValue(data, "comment");
		// stamina
		playerParameterClass.Stamina = getIntValue(data, "stamina");
		// staminaMax
		playerParameterClass.StaminaMax = getIntValue(data, "staminaMax");
		// remainSecStamina
		playerParameterClass.RemainSecStamina = getIntValue(data, "remainSecStamina");
		// remainSecStaminaMax
		playerParameterClass.RemainSecStaminaMax = getIntValue(data, "remainSecStaminaMax");
		// remainSecBattle
		playerParameterClass.RemainSecBattle = getIntValue(data, "remainSecBattle");
		// remainSecBattleMax
		playerParameterClass.RemainSecBattleMax = getIntValue(data, "remainSecBattleMax");
		// level
		playerParameterClass.Level = getIntValue(data, "level");
		// exp
		playerParameterClass.Exp = getIntValue(data, "exp");
		// needExp
		playerParameterClass.NeedExp = getIntValue(data, "needExp");
		// expTotal
		playerParameterClass.ExpTotal = getIntValue(data, "expTotal");
		// zeni
		playerParameterClass.Zeni = getLongValue(data, "zeni");
		// charaMax
		playerParameterClass.CharaMax = getIntValue(data, "charaMax");
		// teamMax
		playerParameterClass.TeamMax = getIntValue(data, "teamMax");
		// step
		playerParameterClass.Step = getIntValue(data, "step");
		// battlePnt
		playerParameterClass.BattlePnt = getIntValue(data, "battlePnt");
		// battleMax
		playerParameterClass.BattleMax = getIntValue(data, "battleMax");
		// totalGem
		playerParameterClass.TotalGem = getLongValue(data, "totalGem");
		// paidGem
		playerParameterClass.PaidGem = getLongValue(data, "paidGem");
		// freeGem
		playerParameterClass.FreeGem = getLongValue(data, "freeGem");
		// starPt
		playerParameterClass.StarPt = getIntValue(data, "starPt");
		// gradeNo
		playerParameterClass.GradeNo = getIntValue(data, "gradeNo");
		// charaSysLimit
		playerParameterClass.CharaSysLimit = getIntValue(data, "charaSysLimit");
		// teamSysLimit
		playerParameterClass.TeamSysLimit = getIntValue(data, "teamSysLimit");
		// leaderSerial
		playerParameterClass.LeaderSerial = getLongValue(data, "leaderSerial");
		// titleNo
		playerParameterClass.TitleNo = getIntValue(data, "titleNo");
		// registTime
		playerParameterClass.RegistTime = getDateTimeValue(data, "registTime");
		// ローカルプッシュ通知（スタミナ）更新
		AppSetting.SetLocalNotificationsStamina();
		// ローカルプッシュ通知（バトルポイント）更新
		AppSetting.SetLocalNotificationsBattle();
	}

	/// <summary>
	/// エリア別情報
	/// </summary>
	/// <param name="list">取得リスト</param>
	public static void SetAreaInfo(IList list)
	{
		// Each element must be a Dictionary<string, object> or the foreach cast throws. If the
		// list repeats an areaNo, the first occurrence adds an entry and later ones update that
		// same entry, so the last values win.
		foreach (Dictionary<string, object> area in list)
		{
			int area_no = getIntValue(area, "areaNo");
			int fame_pnt = getIntValue(area, "famePnt");
			int title_no = getIntValue(area, "titleNo");

			// FindAreaInfo returns the stored entry for this number or, when none exists, a fresh
			// object that is not in the list; the Contains check below tells these two cases
			// apart.
			AreaInfo area_info = FindAreaInfo(area_no);
			if (!playerParameterClass.Area.Contains(area_info))
			{
				// リストに格納されていないためリストに追加
				area_info = new AreaInfo();
				area_info.AreaNo = area_no;
				area_info.FamePnt = fame_pnt;
				area_info.TitleNo = title_no;

				playerParameterClass.Area.Add(area_info);
			}
			else
			{
				// リストに格納されていればデータを更新
				area_info.FamePnt = fame_pnt;
				area_info.TitleNo = title_no;
			}
		}
	}
	
	/// <summary>
	/// ヘルパー報酬別情報
	/// </summary>
	/// <param name="list">取得リスト</param>
	public static void SetHelperRewardInfo(IList list)
	{
		// Same insert-or-update pattern as SetAreaInfo, keyed by areaNo; the payload keys
		// addFamePnt and count go to AddFamePnt and RentedLeaderCnt.
		foreach (Dictionary<string, object> area in list)
		{
			int area_no = getIntValue(area, "areaNo");
			int fame_pnt = getIntValue(area, "addFamePnt");
			int count    = getIntValue(area, "count");

			HelperRewardInfo helper_reward_info = FindHelperRewardInfo(area_no);
			if (!playerParameterClass.HelperReward.Contains(helper_reward_info))
			{
				// リストに格納されていないためリストに追加
				helper_reward_info = new HelperRewardInfo();
				helper_reward_info.AreaNo = area_no;
				helper_reward_info.AddFamePnt = fame_pnt;
				helper_reward_info.RentedLeaderCnt = count;

				playerParameterClass.HelperReward.Add(helper_reward_info);
			}
			else
			{
				// リストに格納されていればデータを更新
				helper_reward_info.AddFamePnt = fame_pnt;
				helper_reward_info.RentedLeaderCnt = count;
			}
		}
	}

	/// <summary>
	/// ガチャプレイ情報
	/// </summary>
	/// <param name="list">取得リスト</param>
	public static void SetGachaInfo(IList list)
	{
		// Same insert-or-update pattern keyed by gachaDoNo. A number not yet cached makes
		// FindGachaInfo log a not-found warning before the entry is added, so a first load logs
		// one warning per new gacha.
		foreach (Dictionary<string, object> gacha in list)
		{
			Debug.Log("gachaDoNo : " + getIntValue(gacha, "gachaDoNo"));
			Debug.Log("gachaPlayCnt : " + getIntValue(gacha, "gachaPlayCnt"));

			int gacha_no = getIntValue(gacha, "gachaDoNo");
			int gacha_play = getIntValue(gacha, "gachaPlayCnt");

			GachaInfo gacha_info = FindGachaInfo(gacha_no);
			if (!playerParameterClass.Gacha.Contains(gacha_info))
			{
				// リストに格納されていないためリストに追加
				gacha_info = new GachaInfo();
				gacha_info.GachaDoNo = gacha_no;
				gacha_info.GachaPlayCnt = gacha_play;

				playerParameterClass.Gacha.Add(gacha_info);
			}
			else
			{
				// リストに格納されていればデータを更新
				gacha_info.GachaPlayCnt = gacha_play;
			}
		}
	}

	/// <summary>
	/// エリアNoより該当するエリアを検索
	/// </summary>
	/// <param name="area_no">エリアNo</param>
	/// <returns>エリア</returns>
	public static AreaInfo FindAreaInfo(int area_no)
	{
		// Never returns null: a missing area yields a zero-filled object that is not added to the
		// list, so changes made to it are not kept in the cache.
		AreaInfo area_info = playerParameterClass.Area.Find(area => area.AreaNo == area_no);
		if (area_info == null)
		{
			// リストにデータがなければとりあえず初期化して返す
			area_info = new AreaInfo();
			area_info.AreaNo = area_no;
			area_info.FamePnt = 0;
			area_info.TitleNo = 0;
		}
		return area_info;
	}

	/// <summary>
	/// エリアNoより該当するヘルパー報酬を検索
	/// </summary>
	/// <param name="area_no">エリアNo</param>
	/// <returns>ヘルパー報酬</returns>
	public static HelperRewardInfo FindHelperRewardInfo(int area_no)
	{
		// Same as FindAreaInfo: a miss yields an unstored object with zero reward values.
		HelperRewardInfo helper_reward_info = playerParameterClass.HelperReward.Find(area => area.AreaNo == area_no);
		if (helper_reward_info == null)
		{
			// リストにデータがなければとりあえず初期化して返す
			helper_reward_info = new HelperRewardInfo();
			helper_reward_info.AreaNo = area_no;
			helper_reward_info.AddFamePnt = 0;
			helper_reward_info.RentedLeaderCnt = 0;
		}
		return helper_reward_info;
	}

	/// <summary>
	/// 最後にヘルパー報酬データを受け取った時間のセット
	/// </summary>
	/// <param name="json">レスポンス</param>
	/// <param name="key">キー</param>
	public static void SetLastHelperRewardDataReceiveDate(Dictionary<string, object> json, string key)
	{
		// jsonで返って来た時
		if (json != null)
		{
			// A null dictionary leaves the stored date as it was. A present key with a null value
			// sets DateTime.MinValue, and a missing key falls back to the player cache under that
			// key.
			lastHelperRewardDataReceiveDate = getDateTimeValue(json, key);
		}
	}

	/// <summary>
	/// 最後にお知らせが更新された時間のセット
	/// </summary>
	public static void SetLastNewsUpdateDate(Dictionary<string, object> json, string key)
	{
		// jsonで返って来た時
		if (json != null)
		{
			// Same rules as SetLastHelperRewardDataReceiveDate; storing a date later than
			// LastNewsOpenDate makes IsExistNewNews true.
			lastNewsUpdateDate = getDateTimeValue(json, key);
		}
	}

	/// <summary>
	/// ガチャNoより該当するガチャを検索
	/// </summary>
	/// <param name="gacha_no">ガチャNo</param>
	/// <returns>ガチャ</returns>
	public static GachaInfo FindGachaInfo(int gacha_no)
	{
		// Unlike the area and helper lookups, a miss here logs a warning; the returned placeholder
		// has a play count of 0 and is not stored.
		GachaInfo gacha_info = playerParameterClass.Gacha.Find(area => area.GachaDoNo == gacha_no);
		if (gacha_info == null)
		{
			// リストにデータがなければとりあえず初期化して返す
			Debug.LogWarning("GachaNo [ " + gacha_no + " ] is not found.");
			gacha_info = new GachaInfo();
			gacha_info.GachaDoNo = gacha_no;
			gacha_info.GachaPlayCnt = 0;
		}
		return gacha_info;
	}

	/// <summary>
	/// 現在キャッシュしている値を返す
	/// </summary>
	/// <returns>PlayerParameterClassの値</returns>
	public static PlayerParameterClass GetAll()
	{
		// Logs when the reference is null but returns it anyway, so callers such as Set check for
		// null themselves.
		PlayerParameterClass obj = playerParameterClass;
		if (obj == null)
		{
			Debug.LogWarning("PlayerParameterClass is not found.");
		}
		return obj;
	}

	/// <summary>
	/// 指定したキーの値を返す
	/// </summary>
	/// <param name="keys">キー配列</param>
	/// <returns>指定したキーの値</returns>
	public static Hashtable Get(List<string> keys)
	{
		// Values come back as the strings produced by PlayerParameterClass.Get; a key listed twice
		// makes Hashtable.Add throw ArgumentException.
		Hashtable hash = new Hashtable();

		foreach (string key in keys)
		{
			hash.Add(key, playerParameterClass.Get(key));
		}

		return hash;
	}

	/// <summary>
	/// 指定したキーの値を設定する
	/// </summary>
	/// <param name="hash">キーと値</param>
	/// <returns>結果</returns>
	public static bool Set(Hashtable hash)
	{
		PlayerParameterClass obj = GetAll();
		if (obj == null)
		{
			Debug.LogWarning("PlayerParameterClass is not found.");
			return false;
		}

		// Every key must be a string or the foreach cast throws. Every value is passed as its
		// ToString text, so a null value throws NullReferenceException. True is returned once all
		// pairs have been handed to obj.Set.
		foreach (string key in hash.Keys)
		{
			obj.Set(key, hash[key].ToString());
		}

		return true;
	}



	/// <summary>
	/// Json形式の文字列から値を取得する
	/// </summary>
	/// <param name="json">レスポンス</param>
	/// <param name="key">キー</param>
	/// <returns>値</returns>
	private static int getIntValue(Dictionary<string, object> json, string key)
	{
		// Key present: the payload value is parsed, and on a format error TryParse leaves 0 and a
		// warning is logged, so a malformed field replaces the cached value with 0. Key missing or
		// json null: the cached text is reused, where int.Parse throws on non-numeric text and an
		// empty value gives 0.
		int val = 0;
		// json
		if (json != null && json.ContainsKey(key))
		{
			if (!int.TryParse(json[key].ToString(), out val))
			{
				Debug.LogWarning("Json : key [ " + key + " ] is format error.");
			}
		}
		// キャッシュしてある値
		else
		{
			string value = playerParameterClass.Get(key);
			if (value != string.Empty)
			{
				val = int.Parse(value);
			}
		}
		return val;
	}

	/// <summary>
	/// Same lookup order and fallbacks as getIntValue, with long parsing for the Zeni, gem and
	/// serial fields.
	/// </summary>
	private static long getLongValue(Dictionary<string, object> json, string key)
	{
		long val = 0;
		// json
		if (json != null && json.ContainsKey(key))
		{
			if (!long.TryParse(json[key].ToString(), out val))
			{
				Debug.LogWarning("Json : key [ " + key + " ] is format error.");
			}
		}
		// キャッシュしてある値
		else
		{
			string value = playerParameterClass.Get(key);
			if (value != string.Empty)
			{
				val = long.Parse(value);
			}
		}
		return val;
	}

	/// <summary>
	/// A present key with a null value yields an empty string. Otherwise the lookup order matches
	/// getIntValue, with no parsing.
	/// </summary>
	private static string getStringValue(Dictionary<string, object> json, string key)
	{
		string val = string.Empty;
		// json
		if (json != null && json.ContainsKey(key))
		{
			val = json[key] != null ? json[key].ToString() : string.Empty;
		}
		// キャッシュしてある値
		else
		{
			string value = playerParameterClass.Get(key);
			if (value != string.Empty)
			{
				val = value;
			}
		}
		return val;
	}

	/// <summary>
	/// A present non-null value goes through DateTime.Parse, which throws on bad text and follows
	/// the current culture. A present null gives DateTime.MinValue. A missing key with an empty
	/// cache gives new DateTime(), which is also DateTime.MinValue.
	/// </summary>
	private static DateTime getDateTimeValue(Dictionary<string, object> json, string key)
	{
		DateTime val = new DateTime();
		// json
		if (json != null && json.ContainsKey(key))
		{
			// 値が null でなければ
			if (json[key] != null)
			{
				val = System.DateTime.Parse(json[key].ToString());
			}
			else
			{
				// null なら初期化された日を設定
				val = DateTime.MinValue;
			}

		}
		// キャッシュしてある値
		else
		{
			string value = playerParameterClass.Get(key);
			if (value != string.Empty)
			{
				val = System.DateTime.Parse(value);
			}
		}
		return val;
	}

	/// <summary>
	/// 表示用スタミナを返す
	/// </summary>
	public static int GetDisplayStamina()
	{
		// キャッシュしているスタミナ数
		int cacheStamina = GetStamina();

		// 戻り値
		int retStamina = cacheStamina;

		// スタミナの最大数
		int stminaMax = GetStaminaMax();
		// キャッシュしてからスタミナが全回復するまでにかかる時間
		int remainSecStamina = GetRemainSecStamina();
		// 100%になるまでの時間
		int maxRemainSecStamina = GetRemainSecStaminaMax();

		// 既に最大数以上ならば計算の必要なし
		if (cacheStamina > stminaMax)
		{
			// Stamina already above the maximum is returned as cached, with no recovery added;
			// stamina equal to the maximum still goes through the checks below.
			return cacheStamina;
		}

		// キャッシュしている時間を取得
		TimeSpan cacheTimeSpan = ServerTime.GetDateTime - GetStaminaLastUpdate();
		// キャッシュしてからの経過時間
		int remainSec = (int)cacheTimeSpan.TotalSeconds;

		// キャッシュしてからの時間が、最大時間を超えていたら最大値を返す
		if (remainSec >= maxRemainSecStamina)
		{
			// Once the elapsed time reaches the full-recovery time, the maximum is shown however
			// low the cached value was.
			return stminaMax;
		}

		// 経過時間よりスタミナが回復するまでの時間が長ければキャッシュしているスタミナ数をそのまま戻す
		if(remainSecStamina > remainSec)
		{
			return cacheStamina;
		}

		// キャッシュしてから回復したスタミナ数を計算
		int plusStamina = (remainSec - remainSecStamina) / STAMINA_TIME;

		// The +1 counts the point gained when the first timer (remainSecStamina) ran out, and each
		// further 180 seconds adds one more. Example: cached 10, remainSecStamina 60, elapsed 500,
		// full-recovery time 7200 gives (500 - 60) / 180 = 2, so 10 + 2 + 1 = 13.
		retStamina += plusStamina + 1;

		return retStamina;
	}

		/// <summary>
	/// 表示用のバトルポイント
	/// </summary>
	public static int GetDisplayBattlePnt()
	{
		int cacheBattlePnt = playerParameterClass.BattlePnt;

		int retBattlePnt = cacheBattlePnt;

		int battleMax = GetBattleMax();
		int remainSecBattle = GetRemainSecBattle();
		int maxRemainSecBattle = GetRemainSecBattleMax();
		
		if (retBattlePnt > battleMax)
		{
			return retBattlePnt;
		}
		
		// Elapsed seconds since the cached battle-point update, on server time; the int cast
		// truncates toward zero.
		TimeSpan cacheTimeSpan = ServerTime.GetDateTime - GetBattlePntLastUpdate();
		int remainSec = (int)cacheTimeSpan.TotalSeconds;

		if (remainSec >= maxRemainSecBattle)
		{
			return battleMax;
		}

		if (remainSecBattle > remainSec)
		{
			return retBattlePnt;
		}
		
		int plusBattlePnt =  (remainSec - remainSecBattle) / BATTLE_POINT_TIME;
		// Same +1 rule as stamina with a 3600-second step. Example: cached 2, remainSecBattle
		// 1000, elapsed 5000, full time 10800 gives (5000 - 1000) / 3600 = 1, so 2 + 1 + 1 = 4.
		retBattlePnt += plusBattlePnt + 1;

		return retBattlePnt;
	}

	/// <summary>
	/// バトルポイントの回復時間を取得します(単位=秒)
	/// </summary>
	public static int GetRemainSecBattleTime()
	{
		int ret = 0;

		int RemainTimeBattle = (int)(ServerTime.GetDateTime - GetBattlePntLastUpdate()).TotalSeconds;
		if (GetRemainSecBattle() > RemainTimeBattle)
		{
			// Still within the first timer, e.g. remainSecBattle 1000 and elapsed 400 leave 600
			// seconds.
			ret = GetRemainSecBattle() - RemainTimeBattle;
		}
		else
		{
			// After the first timer ends, points recur every BATTLE_POINT_TIME seconds, so the
			// remainder of the overshoot gives the position in the current cycle. Example:
			// remainSecBattle 1000, elapsed 5000 gives (5000 - 1000) % 3600 = 400, so 3200 seconds
			// remain. Exactly on a boundary the result is 3600, not 0.
			ret = BATTLE_POINT_TIME - ((RemainTimeBattle - GetRemainSecBattle()) % BATTLE_POINT_TIME);
		}

		return ret;
	}

	/// <summary>
	/// プレイヤー名
	/// </summary>
	public static string GetPlayerName()
	{
		return playerParameterClass.PlayerName;
	}

	/// <summary>
	/// コメント
	/// </summary>
	public static string GetComment()
	{
		return playerParameterClass.Comment;
	}

	/// <summary>
	/// スタミナ
	/// </summary>
	public static int GetStamina()
	{
		return playerParameterClass.Stamina;
	}

	/// <summary>
	/// スタミナ最大値
	/// </summary>
	public static int GetStaminaMax()
	{
		return playerParameterClass.StaminaMax;
	}

	/// <summary>
	/// スタミナ更新日
	/// </summary>
	public static DateTime GetStaminaLastUpdate()
	{
		return playerParameterClass.StaminaLastUpdate;
	}

	/// <summary>
	/// スタミナ回復残り秒数
	/// </summary>
	public static int GetRemainSecStamina()
	{
		return playerParameterClass.RemainSecStamina;
	}

	/// <summary>
	/// スタミナ最大秒数
	/// </summary>
	public static int GetRemainSecStaminaMax()
	{
		return playerParameterClass.RemainSecStaminaMax;
	}

	/// <summary>
	/// バトルpt回復残り秒数
	/// </summary>
	public static int GetRemainSecBattle()
	{
		return playerParameterClass.RemainSecBattle;
	}

	/// <summary>
	/// バトルpt最大秒数
	/// </summary>
	public static int GetRemainSecBattleMax()
	{
		return playerParameterClass.RemainSecBattleMax;
	}

	/// <summary>
	/// レベル
	/// </summary>
	public static int GetLevel()
	{
		return playerParameterClass.Level;
	}

	/// <summary>
	/// 経験値
	/// </summary>
	public static int GetExp()
	{
		return playerParameterClass.Exp;
	}

	/// <summary>
	/// 次のレベルまでの必要経験値
	/// </summary>
	public static int GetNeedExp()
	{
		return playerParameterClass.NeedExp;
	}

	/// <summary>
	/// 総経験値
	/// </summary>
	public static int GetExpTotal()
	{
		return playerParameterClass.ExpTotal;
	}

	/// <summary>
	/// ゼニー
	/// </summary>
	public static long GetZeni()
	{
		return playerParameterClass.Zeni;
	}

	/// <summary>
	/// キャラ最大数
	/// </summary>
	public static int GetCharaMax()
	{
		return playerParameterClass.CharaMax;
	}

	/// <summary>
	/// チーム数
	/// </summary>
	public static int GetTeamMax()
	{
		return playerParameterClass.TeamMax;
	}

	/// <summary>
	/// 開始ステップ数
	/// </summary>
	public static int GetStep()
	{
		return playerParameterClass.Step;
	}

	/// <summary>
	/// 称号No
	/// </summary>
	public static int GetTitleNo()
	{
		return playerParameterClass.TitleNo;
	}

	/// <summary>
	/// バトルポイント最大値
	/// </summary>
	public static int GetBattleMax()
	{
		return playerParameterClass.BattleMax;
	}

	/// <summary>
	/// バトルポイント更新日
	/// </summary>
	public static DateTime GetBattlePntLastUpdate()
	{
		return playerParameterClass.BattlePntLastUpdate;
	}

	/// <summary>
	/// 合計Gem
	/// </summary>
	public static long GetTotalGem()
	{
		return playerParameterClass.TotalGem;
	}

	/// <summary>
	/// 有料Gem
	/// </summary>
	public static long GetPaidGem()
	{
		return playerParameterClass.PaidGem;
	}

	/// <summary>
	/// 無料Gem
	/// </summary>
	public static long GetFreeGem()
	{
		return playerParameterClass.FreeGem;
	}

	/// <summary>
	/// スターポイント
	/// </summary>
	public static int GetStarPt()
	{
		return playerParameterClass.StarPt;
	}

	/// <summary>
	/// グレードNo
	/// </summary>
	public static int GetGradeNo()
	{
		return playerParameterClass.GradeNo;
	}

	/// <summary>
	/// キャラ上限
	/// </summary>
	public static int GetCharaSysLimit()
	{
		return playerParameterClass.CharaSysLimit;
	}

	/// <summary>
	/// チーム上限
	/// </summary>
	public static int GetTeamSysLimit()
	{
		return playerParameterClass.TeamSysLimit;
	}

	/// <summary>
	/// 登録日時
	/// </summary>
	public static DateTime GetRegistTime()
	{
		return playerParameterClass.RegistTime;
	}

	/// <summary>
	/// 最大チーム数
	/// </summary>
	public static int GeTeamMax()
	{
		// Returns the same TeamMax value as GetTeamMax.
		return playerParameterClass.TeamMax;
	}
	/// <summary>
	/// エリア別情報の取得
	/// </summary>
	public static List<AreaInfo> GeArea()
	{
		return playerParameterClass.Area;
	}
}
