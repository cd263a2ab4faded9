/*
 * Finds a buff type master row by number with a linear scan, returning the first match or null
 * when none exists.
 */
using System.Collections.Generic;

// buff type master
public class BuffTypeEntity : EntityBase
{
	public BuffTypeEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public BuffTypeDetail Find(int _buffTypeNo)
	{
		BuffTypeDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			BuffTypeDetail detail = detailList[i] as BuffTypeDetail;
			if( detail.BuffTypeNo == _buffTypeNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
