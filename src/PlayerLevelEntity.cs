/*
 * Player level master; Find scans the records in order and returns the first whose level number
 * matches, or null when none does.
 */
using System.Collections.Generic;

// player level master
public class PlayerLevelEntity : EntityBase
{
	public PlayerLevelEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public PlayerLevelDetail Find(int _levelNo)
	{
		PlayerLevelDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			PlayerLevelDetail detail = detailList[i] as PlayerLevelDetail;
			if( detail.LevelNo == _levelNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
