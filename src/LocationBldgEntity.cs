/*
 * Location building master table, with a lookup by building number and collection queries passed
 * on to the base class.
 */
using System.Collections.Generic;

// location bldg master
public class LocationBldgEntity : EntityBase
{
	public LocationBldgEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	/// <summary>
	/// Scans the records in order and returns the first match, or null.
	/// </summary>
	public LocationBldgDetail Find(int _locationBldgNo)
	{
		LocationBldgDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			LocationBldgDetail detail = detailList[i] as LocationBldgDetail;
			if( detail.LocationBldgNo == _locationBldgNo )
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
	public List<LocationBldgDetail> FindCollection(string _param)
	{
		return FindCollection<LocationBldgDetail>(_param);
	}
}
