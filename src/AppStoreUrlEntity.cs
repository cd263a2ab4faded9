/*
 * Looks up store URL records by number.
 */
using System.Collections.Generic;

// app store url master
public class AppStoreUrlEntity : EntityBase
{
	public AppStoreUrlEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public AppStoreUrlDetail Find(int _no)
	{
		AppStoreUrlDetail ret = null;
		// Linear scan in list order: the first record whose No matches wins, and null comes back
		// when none does.
		for( int i = 0; i < detailList.Count; i++ )
		{
			AppStoreUrlDetail detail = detailList[i] as AppStoreUrlDetail;
			if( detail.No == _no )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
