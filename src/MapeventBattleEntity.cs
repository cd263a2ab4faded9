/*
 * Map event battle master table, with a lookup by event battle number over the base class's
 * records.
 */
using System.Collections.Generic;

// mapevent battle master
public class MapeventBattleEntity : EntityBase
{
	public MapeventBattleEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	/// <summary>
	/// Scans in order and returns the first match, or null.
	/// </summary>
	public MapeventBattleDetail Find(int _eventBattleNo)
	{
		MapeventBattleDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			MapeventBattleDetail detail = detailList[i] as MapeventBattleDetail;
			if( detail.EventBattleNo == _eventBattleNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
