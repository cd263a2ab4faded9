/*
 * Map event item view master table, with a lookup by view number over the base class's records.
 */
using System.Collections.Generic;

// mapevent item view master
public class MapeventItemViewEntity : EntityBase
{
	public MapeventItemViewEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	/// <summary>
	/// Scans in order and returns the first match, or null.
	/// </summary>
	public MapeventItemViewDetail Find(int _eventItemViewNo)
	{
		MapeventItemViewDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			MapeventItemViewDetail detail = detailList[i] as MapeventItemViewDetail;
			if( detail.EventItemViewNo == _eventItemViewNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
