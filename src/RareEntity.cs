/*
 * Typed access to the rare master: Find scans detailList in order and returns the first record
 * whose RareNo matches, or null.
 */
using System.Collections.Generic;

// rare master
public class RareEntity : EntityBase
{
	public RareEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public RareDetail Find(int _rareNo)
	{
		RareDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			RareDetail detail = detailList[i] as RareDetail;
			if( detail.RareNo == _rareNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
