/*
 * Typed access to the pvp async type master: Find scans detailList in order and returns the first
 * record whose TypeNo equals the argument, or null if there is none.
 */
using System.Collections.Generic;

// pvp async type master
public class PvpAsyncTypeEntity : EntityBase
{
	public PvpAsyncTypeEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public PvpAsyncTypeDetail Find(int _typeNo)
	{
		PvpAsyncTypeDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			PvpAsyncTypeDetail detail = detailList[i] as PvpAsyncTypeDetail;
			if( detail.TypeNo == _typeNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
