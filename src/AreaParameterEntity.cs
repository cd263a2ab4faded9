/*
 * Looks up an area's parameter record by AreaNo.
 */
using System.Collections.Generic;

// area parameter master
public class AreaParameterEntity : EntityBase
{
	public AreaParameterEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public AreaParameterDetail Find(int _areaNo)
	{
		AreaParameterDetail ret = null;
		// Linear scan returning the first match, or null when the area has no record.
		for( int i = 0; i < detailList.Count; i++ )
		{
			AreaParameterDetail detail = detailList[i] as AreaParameterDetail;
			if( detail.AreaNo == _areaNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
