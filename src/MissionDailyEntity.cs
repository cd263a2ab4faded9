/*
 * Daily mission master; Find scans detailList and returns the first row with the given MissionNo,
 * or null if none matches.
 */
using System.Collections.Generic;

// mission daily master
public class MissionDailyEntity : EntityBase
{
	public MissionDailyEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public MissionDailyDetail Find(int _missionNo)
	{
		MissionDailyDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			MissionDailyDetail detail = detailList[i] as MissionDailyDetail;
			if( detail.MissionNo == _missionNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
