/*
 * A daily mission: the base fields plus a daily limit and its master row. Both its Key and its
 * receive-request entry include DailyLimit, so the same mission number on different days stays
 * distinct.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// デイリーミッション(日ごとに同じミッションNoが出るので期限と組で見分ける)
/// </summary>
public class MissionDailyClass : MissionClassBase
{
	public MissionDailyDetail Detail;
	// その日の期限
	public DateTime DailyLimit = DateTime.MaxValue;

	public override int EmissionItemNo
	{
		get { return this.Detail != null ? this.Detail.EmissionItemNo : 0; }
	}

	public override string Key
	{
		// Appends the limit to the second; a missing dailyLimit gives MaxValue's text, which all
		// such rows of a number share.
		get { return base.Key + ":" + this.DailyLimit.ToString("yyyyMMddHHmmss"); }
	}

	/// <summary>
	/// 報酬受取リクエストの1件分
	/// </summary>
	public Hashtable GetRequestDictionary()
	{
		Hashtable hash = new Hashtable();
		hash["missionNo"] = this.MissionNo;
		// This text format differs from the Key's; this is the one sent in the receive request.
		hash["dailyLimit"] = this.DailyLimit.ToString("yyyy-MM-dd HH:mm:ss");
		return hash;
	}

	public static MissionDailyClass CreateFromJSON(Dictionary<string, object> json)
	{
		MissionDailyClass mission = new MissionDailyClass();
		mission.setFromJSON(json);
		mission.DailyLimit = getDate(json, "dailyLimit", DateTime.MaxValue);
		MissionDailyEntity entity = SingletonBehaviour<Master>.Instance.FindEntity<MissionDailyEntity>();
		mission.Detail = entity != null ? entity.Find(mission.MissionNo) : null;
		return mission;
	}
}
