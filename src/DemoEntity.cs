/*
 * Wraps the demo master. Find scans the rows in order and returns the first whose demo number
 * matches, or null when none does.
 */
using System.Collections.Generic;

// demo master
public class DemoEntity : EntityBase
{
	public DemoEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public DemoDetail Find(int _demoNo)
	{
		DemoDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			DemoDetail detail = detailList[i] as DemoDetail;
			if( detail.DemoNo == _demoNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
