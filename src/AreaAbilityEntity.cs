/*
 * Finds area ability records, either one by its AreaAbilityNo or many by a condition string.
 */
using System.Collections.Generic;

// area ability master
public class AreaAbilityEntity : EntityBase
{
	public AreaAbilityEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public AreaAbilityDetail Find(int _areaAbilityNo)
	{
		AreaAbilityDetail ret = null;
		// Linear scan: on duplicate numbers the earliest record in the list is returned, and null
		// when none matches.
		for( int i = 0; i < detailList.Count; i++ )
		{
			AreaAbilityDetail detail = detailList[i] as AreaAbilityDetail;
			if( detail.AreaAbilityNo == _areaAbilityNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}

	public List<AreaAbilityDetail> FindCollection(string _param)
	{
		return FindCollection<AreaAbilityDetail>(_param);
	}
}
