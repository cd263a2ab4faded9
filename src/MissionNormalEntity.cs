/*
 * Normal mission master; Find scans detailList and returns the first row with the given MissionNo,
 * or null if none matches.
 */
using System.Collections.Generic;

// mission normal master
public class MissionNormalEntity : EntityBase
{
	public MissionNormalEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public MissionNormalDetail Find(int _missionNo)
	{
		MissionNormalDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			MissionNormalDetail detail = detailList[i] as MissionNormalDetail;
			if( detail.MissionNo == _missionNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
