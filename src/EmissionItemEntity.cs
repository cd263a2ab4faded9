/*
 * Looks up emission item master rows. Find scans detailList for a matching item number, and
 * FindCollection passes its parameter to the base class's typed lookup.
 */
using System.Collections.Generic;

// emission item master
public class EmissionItemEntity : EntityBase
{
	public EmissionItemEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public EmissionItemDetail Find(int _emissionItemNo)
	{
		EmissionItemDetail ret = null;
		// The scan runs in list order, so with duplicate numbers only the first row is ever
		// returned, and null comes back when nothing matches.
		for( int i = 0; i < detailList.Count; i++ )
		{
			EmissionItemDetail detail = detailList[i] as EmissionItemDetail;
			if( detail.EmissionItemNo == _emissionItemNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}

	public List<EmissionItemDetail> FindCollection(string _param)
	{
		return FindCollection<EmissionItemDetail>(_param);
	}
}
