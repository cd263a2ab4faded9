/*
 * Location master table, with a lookup by location number and collection queries passed on to the
 * base class.
 */
using System.Collections.Generic;

// location master
public class LocationEntity : EntityBase
{
	public LocationEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	/// <summary>
	/// Scans the records in order and returns the first match, or null.
	/// </summary>
	public LocationDetail Find(int _locationNo)
	{
		LocationDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			LocationDetail detail = detailList[i] as LocationDetail;
			if( detail.LocationNo == _locationNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Calls the generic base FindCollection with the detail type fixed.
	/// </summary>
	public List<LocationDetail> FindCollection(string _param)
	{
		return FindCollection<LocationDetail>(_param);
	}
}
