/*
 * Merge bonus master table with a lookup by bonus number.
 */
using System.Collections.Generic;

// merge bonus master
public class MergeBonusEntity : EntityBase
{
	public MergeBonusEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public MergeBonusDetail Find(int _mergeBonusNo)
	{
		MergeBonusDetail ret = null;
		// Scans detailList in order and returns the first row whose MergeBonusNo matches, or null
		// when none does.
		for( int i = 0; i < detailList.Count; i++ )
		{
			MergeBonusDetail detail = detailList[i] as MergeBonusDetail;
			if( detail.MergeBonusNo == _mergeBonusNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
