/*
 * Event mission master; Find scans detailList and returns the first row with the given MissionNo,
 * or null if none matches.
 */
using System.Collections.Generic;

// mission event master
public class MissionEventEntity : EntityBase
{
	public MissionEventEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public MissionEventDetail Find(int _missionNo)
	{
		MissionEventDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			MissionEventDetail detail = detailList[i] as MissionEventDetail;
			if( detail.MissionNo == _missionNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
