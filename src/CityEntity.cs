/*
 * Wraps the city master. Find scans the rows in order and returns the first with the given city
 * number, or null. FindCollection passes queries to the base.
 */
using System.Collections.Generic;

// city master
public class CityEntity : EntityBase
{
	public CityEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public CityDetail Find(int _cityNo)
	{
		CityDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			CityDetail detail = detailList[i] as CityDetail;
			if( detail.CityNo == _cityNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}

	public List<CityDetail> FindCollection(string _param)
	{
		return FindCollection<CityDetail>(_param);
	}
}
