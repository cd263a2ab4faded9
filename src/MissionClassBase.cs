/*
 * Common progress fields of a mission, filled from one server JSON object by setFromJSON, which
 * the subclass factories call. Missing date strings fall back to MinValue, or to MaxValue for the
 * deadline, so an unset deadline is never reached.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// ミッションの進捗(通常・デイリー・イベント共通)
/// </summary>
public class MissionClassBase
{
	public enum MissionState
	{
		InProgress = 0,		// 進行中
		Completed = 1,		// 達成(未受取)
		Received = 2,		// 受取済み
	}

	public int MissionNo;
	public int Progress;
	public MissionState CurrentMissionState = MissionState.InProgress;
	public DateTime CompleteDate = DateTime.MinValue;
	public DateTime ReceivedDate = DateTime.MinValue;
	// 受取期限
	public DateTime DeadLine = DateTime.MaxValue;

	public bool IsCompleted
	{
		get { return this.CurrentMissionState == MissionState.Completed; }
	}

	public bool IsReceived
	{
		get { return this.CurrentMissionState == MissionState.Received; }
	}

	/// <summary>
	/// キャッシュ内で同じミッションを見分けるキー
	/// </summary>
	public virtual string Key
	{
		// Example: normal mission 12 gives "MissionNormalClass:12"; the type name keeps equal
		// numbers of different kinds apart.
		get { return GetType().Name + ":" + this.MissionNo; }
	}

	/// <summary>
	/// 報酬の排出アイテム番号
	/// </summary>
	public virtual int EmissionItemNo
	{
		get { return 0; }
	}

	protected void setFromJSON(Dictionary<string, object> json)
	{
		this.MissionNo = JsonUtil.getIntValue(json, "missionNo");
		this.Progress = JsonUtil.getIntValue(json, "progress");
		// The integer is cast without a range check; a value outside 0 to 2 matches neither
		// IsCompleted nor IsReceived.
		this.CurrentMissionState = (MissionState)JsonUtil.getIntValue(json, "state");
		this.CompleteDate = getDate(json, "completeDate", DateTime.MinValue);
		this.ReceivedDate = getDate(json, "receivedDate", DateTime.MinValue);
		this.DeadLine = getDate(json, "deadLine", DateTime.MaxValue);
	}

	protected static DateTime getDate(Dictionary<string, object> json, string key, DateTime defaultValue)
	{
		string value = JsonUtil.getStringValue(json, key);
		// An empty string gives the default; other text goes to DateTime.Parse, which throws if it
		// can't read it.
		if (value.Length <= 0)
		{
			return defaultValue;
		}
		return DateTime.Parse(value);
	}
}
