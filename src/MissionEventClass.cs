/*
 * An event mission: the base progress fields plus its master row, looked up by mission number when
 * built from JSON. Without a master row, EmissionItemNo is 0.
 */
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// イベントミッション
/// </summary>
public class MissionEventClass : MissionClassBase
{
	public MissionEventDetail Detail;

	public override int EmissionItemNo
	{
		get { return this.Detail != null ? this.Detail.EmissionItemNo : 0; }
	}

	public static MissionEventClass CreateFromJSON(Dictionary<string, object> json)
	{
		MissionEventClass mission = new MissionEventClass();
		mission.setFromJSON(json);
		MissionEventEntity entity = SingletonBehaviour<Master>.Instance.FindEntity<MissionEventEntity>();
		mission.Detail = entity != null ? entity.Find(mission.MissionNo) : null;
		return mission;
	}
}
