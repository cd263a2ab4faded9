/*
 * Mob building master; Find scans detailList and returns the first row with the given MobBldgNo,
 * or null.
 */
using System.Collections.Generic;

// mob bldg master
public class MobBldgEntity : EntityBase
{
	public MobBldgEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public MobBldgDetail Find(int _mobBldgNo)
	{
		MobBldgDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			MobBldgDetail detail = detailList[i] as MobBldgDetail;
			if( detail.MobBldgNo == _mobBldgNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
