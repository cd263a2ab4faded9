/*
 * Wraps the chara master. Find scans every row in order and returns the first whose chara number
 * matches, or null when none does.
 */
using System.Collections.Generic;

// chara master
public class CharaEntity : EntityBase
{
	public CharaEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public CharaDetail Find(int _charaNo)
	{
		CharaDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			CharaDetail detail = detailList[i] as CharaDetail;
			if( detail.CharaNo == _charaNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
