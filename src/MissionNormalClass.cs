/*
 * A normal mission: the base progress fields plus its master row, looked up by mission number when
 * built from JSON. Without a master row, EmissionItemNo is 0.
 */
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// 通常ミッション
/// </summary>
public class MissionNormalClass : MissionClassBase
{
	public MissionNormalDetail Detail;

	public override int EmissionItemNo
	{
		get { return this.Detail != null ? this.Detail.EmissionItemNo : 0; }
	}

	public static MissionNormalClass CreateFromJSON(Dictionary<string, object> json)
	{
		MissionNormalClass mission = new MissionNormalClass();
		mission.setFromJSON(json);
		MissionNormalEntity entity = SingletonBehaviour<Master>.Instance.FindEntity<MissionNormalEntity>();
		mission.Detail = entity != null ? entity.Find(mission.MissionNo) : null;
		return mission;
	}
}
