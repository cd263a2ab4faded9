/*
 * Finds an attack record by AttackNo.
 */
using System.Collections.Generic;

// attack master
public class AttackEntity : EntityBase
{
	public AttackEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public AttackDetail Find(int _attackNo)
	{
		AttackDetail ret = null;
		// Linear scan: the first matching record wins, and null means no such attack.
		for( int i = 0; i < detailList.Count; i++ )
		{
			AttackDetail detail = detailList[i] as AttackDetail;
			if( detail.AttackNo == _attackNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
