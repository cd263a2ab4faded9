/*
 * Holds one quest's progress as plain integer counters and flags: play and clear counts, plus
 * clear, challenge, unlock, start and per-condition flags. Identity is the quest number alone, and
 * both Equals and GetHashCode use it, so list lookups and hashed collections match quests by
 * number. Get and Set expose every field under its camel-case name as text, letting callers read
 * and write fields through string keys.
 */
using System;

public class QuestClass : IEquatable<QuestClass> 
{
	// クエストNo.
	private int questNo;

	// クリアFlag（0：未クリア、1：クリア）
	private int completeFlag;

	// プレイカウント
	private int playCnt;

	// クリアカウント
	private int clearCnt;

	// チャレンジ1クリアFlag
	private int challenge1ClearFlag;

	// チャレンジ2クリアFlag
	private int challenge2ClearFlag;

	// チャレンジ3クリアFlag
	private int challenge3ClearFlag;

	// チャレンジ4クリアFlag
	private int challenge4ClearFlag;

	// 解放Flag
	private int unlockFlag;

	// 挑戦開始Flag
	private int startFlag;

	// クリア条件1のクリアFlag
	private int condition1Flag;

	// クリア条件2のクリアFlag
	private int condition2Flag;

	// クリア条件3のクリアFlag
	private int condition3Flag;

	// クリア条件4のクリアFlag
	private int condition4Flag;

	// クリア条件5のクリアFlag
	private int condition5Flag;

	/// <summary>
	/// コンストラクタ
	/// </summary>
	public QuestClass(int questNo)
	{
		// Only the quest number is set; every other flag and counter starts at 0.
		Quest_No = questNo;
	}

	// プロパティ
	// クエストNo.の管理
	public int Quest_No
	{
		get
		{
			return questNo;
		}
		set
		{
			questNo = value;
		}
	}

	// クリアFlag（0：未クリア、1：クリア）
	public int Complete_Flag
	{
		get
		{
			return completeFlag;
		}
		set
		{
			completeFlag = value;
		}
	}

	// プレイカウントの管理
	public int Play_Cnt
	{
		get
		{
			return playCnt;
		}
		set
		{
			playCnt = value;
		}
	}

	// クリアカウントの管理
	public int Clear_Cnt
	{
		get
		{
			return clearCnt;
		}
		set
		{
			clearCnt = value;
		}
	}

	// チャレンジ1クリアFlag
	public int Challenge1_Clear_Flag
	{
		get
		{
			return challenge1ClearFlag;
		}
		set
		{
			challenge1ClearFlag = value;
		}
	}

	// チャレンジ2クリアFlag
	public int Challenge2_Clear_Flag
	{
		get
		{
			return challenge2ClearFlag;
		}
		set
		{
			challenge2ClearFlag = value;
		}
	}

	// チャレンジ3クリアFlag
	public int Challenge3_Clear_Flag
	{
		get
		{
			return challenge3ClearFlag;
		}
		set
		{
			challenge3ClearFlag = value;
		}
	}

	// チャレンジ4クリアFlag
	public int Challenge4_Clear_Flag
	{
		get
		{
			return challenge4ClearFlag;
		}
		set
		{
			challenge4ClearFlag = value;
		}
	}

	// 解放Flag
	public int Unlock_Flag
	{
		get
		{
			return unlockFlag;
		}
		set
		{
			unlockFlag = value;
		}
	}

	// 挑戦開始Flag
	public int Start_Flag
	{
		get
		{
			return startFlag;
		}
		set
		{
			startFlag = value;
		}
	}

	// クリア条件1のクリアFlag
	public int Condition1Flag
	{
		get
		{
			return condition1Flag;
		}
		set
		{
			condition1Flag = value;
		}
	}

	// クリア条件2のクリアFlag
	public int Condition2Flag
	{
		get
		{
			return condition2Flag;
		}
		set
		{
			condition2Flag = value;
		}
	}

	// クリア条件3のクリアFlag
	public int Condition3Flag
	{
		get
		{
			return condition3Flag;
		}
		set
		{
			condition3Flag = value;
		}
	}

	// クリア条件4のクリアFlag
	public int Condition4Flag
	{
		get
		{
			return condition4Flag;
		}
		set
		{
			condition4Flag = value;
		}
	}

	// クリア条件5のクリアFlag
	public int Condition5Flag
	{
		get
		{
			return condition5Flag;
		}
		set
		{
			condition5Flag = value;
		}
	}

	/// <summary>
	///	オブジェクトの比較
	/// </summary>
	/// <param name="quest">比較するクラスオブジェクト</param>
	public bool Equals(QuestClass quest)
	{
		// Two objects with the same number are equal even when their progress differs. The
		// argument must not be null here; the object overload below filters null before
		// delegating.
		return this.Quest_No.Equals(quest.Quest_No);
	}

	/// <summary>
	///	オブジェクトの比較
	/// </summary>
	/// <param name="obj">比較するクラスオブジェクト</param>
	public override bool Equals(object obj)
	{
		if (obj == null)
		{
			return false;
		}

		QuestClass itemObj = obj as QuestClass;
		if (itemObj == null)
		{
			return false;
		}

		return this.Equals(itemObj);
	}

	/// <summary>
	///	HashCode
	/// </summary>
	public override int GetHashCode()
	{
		// Matches Equals by hashing only Quest_No, so changing Quest_No on an object already in a
		// hashed collection leaves it filed under its old hash.
		return this.Quest_No.GetHashCode();
	}

	/// <summary>
	///	クラス内パラメータ取得
	/// </summary>
	/// <param name="key">キー</param>
	public string Get(string key)
	{
		string value = string.Empty;

		// An unknown key logs a warning and yields an empty string. Values come back as decimal
		// text that Set can parse back.
		switch (key)
		{
			case "questNo":
				value = this.Quest_No.ToString();
				break;
			case "completeFlag":
				value = this.Complete_Flag.ToString();
				break;
			case "playCnt":
				value = this.Play_Cnt.ToString();
				break;
			case "clearCnt":
				value = this.Clear_Cnt.ToString();
				break;
			case "challenge1ClearFlag":
				value = this.Challenge1_Clear_Flag.ToString();
				break;
			case "challenge2ClearFlag":
				value = this.Challenge2_Clear_Flag.ToString();
				break;
			case "challenge3ClearFlag":
				value = this.Challenge3_Clear_Flag.ToString();
				break;
			case "challenge4ClearFlag":
				value = this.Challenge4_Clear_Flag.ToString();
				break;
			case "unlockFlag":
				value = this.Unlock_Flag.ToString();
				break;
			case "startFlag":
				value = this.Start_Flag.ToString();
				break;
			case "condition1Flag":
				value = this.Condition1Flag.ToString();
				break;
			case "condition2Flag":
				value = this.Condition2Flag.ToString();
				break;
			case "condition3Flag":
				value = this.Condition3Flag.ToString();
				break;
			case "condition4Flag":
				value = this.Condition4Flag.ToString();
				break;
			case "condition5Flag":
				value = this.Condition5Flag.ToString();
				break;
			default:
				UnityEngine.Debug.LogWarning("Key [" + key + " ] is not found.");
				value = string.Empty;
				break;
		}

		return value;
	}

	/// <summary>
	///	クラス内パラメータ設定
	/// </summary>
	/// <param name="key">キー</param>
	/// <param name="value">値</param>
	/// <returns>結果</returns>
	public bool Set(string key, string value)
	{
		// Takes the same key names as Get. int.Parse throws on null or non-numeric text before
		// anything is assigned. An unknown key logs a warning and returns false with the object
		// unchanged.
		switch (key)
		{
			case "questNo":
				// Setting questNo changes the identity that Equals and GetHashCode use.
				this.Quest_No = int.Parse(value);
				break;
			case "completeFlag":
				this.Complete_Flag = int.Parse(value);
				break;
			case "playCnt":
				this.Play_Cnt = int.Parse(value);
				break;
			case "clearCnt":
				this.Clear_Cnt = int.Parse(value);
				break;
			case "challenge1ClearFlag":
				this.Challenge1_Clear_Flag = int.Parse(value);
				break;
			case "challenge2ClearFlag":
				this.Challenge2_Clear_Flag = int.Parse(value);
				break;
			case "challenge3ClearFlag":
				this.Challenge3_Clear_Flag = int.Parse(value);
				break;
			case "challenge4ClearFlag":
				this.Challenge4_Clear_Flag = int.Parse(value);
				break;
			case "unlockFlag":
				this.Unlock_Flag = int.Parse(value);
				break;
			case "startFlag":
				this.Start_Flag = int.Parse(value);
				break;
			case "condition1Flag":
				this.Condition1Flag = int.Parse(value);
				break;
			case "condition2Flag":
				this.Condition2Flag = int.Parse(value);
				break;
			case "condition3Flag":
				this.Condition3Flag = int.Parse(value);
				break;
			case "condition4Flag":
				this.Condition4Flag = int.Parse(value);
				break;
			case "condition5Flag":
				this.Condition5Flag = int.Parse(value);
				break;
			default:
				UnityEngine.Debug.LogWarning("Key [" + key + " ] is not found.");
				return false;
		}

		return true;
	}

}
