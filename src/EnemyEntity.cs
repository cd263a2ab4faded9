/*
 * Finds an enemy master row by enemy number with a linear scan of detailList.
 */
using System.Collections.Generic;

// enemy master
public class EnemyEntity : EntityBase
{
	public EnemyEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public EnemyDetail Find(int _enemyNo)
	{
		EnemyDetail ret = null;
		// The first match wins; null is returned when no row has the number.
		for( int i = 0; i < detailList.Count; i++ )
		{
			EnemyDetail detail = detailList[i] as EnemyDetail;
			if( detail.EnemyNo == _enemyNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
