/*
 * Typed access to the pvp async master: Find scans detailList in order and returns the first
 * record whose EventNo equals the argument, or null when none matches.
 */
using System.Collections.Generic;

// pvp async master
public class PvpAsyncEntity : EntityBase
{
	public PvpAsyncEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public PvpAsyncDetail Find(int _eventNo)
	{
		PvpAsyncDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			PvpAsyncDetail detail = detailList[i] as PvpAsyncDetail;
			if( detail.EventNo == _eventNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
