/*
 * Finds area records, either one by AreaNo or a list by a condition string such as the "areaNo >
 * 0" that AreaSelect passes.
 */
using System.Collections.Generic;

// area master
public class AreaEntity : EntityBase
{
	public AreaEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public AreaDetail Find(int _areaNo)
	{
		AreaDetail ret = null;
		// Returns the first match in list order, or null.
		for( int i = 0; i < detailList.Count; i++ )
		{
			AreaDetail detail = detailList[i] as AreaDetail;
			if( detail.AreaNo == _areaNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}

	public List<AreaDetail> FindCollection(string _param)
	{
		return FindCollection<AreaDetail>(_param);
	}
}
