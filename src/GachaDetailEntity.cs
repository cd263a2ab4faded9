/*
 * Gacha detail master table over EntityBase's detailList. Find walks the list in order and returns
 * the first GachaDetailDetail with the given GachaDetailNo, or null when none matches.
 */
using System.Collections.Generic;

// gacha detail master
public class GachaDetailEntity : EntityBase
{
	public GachaDetailEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public GachaDetailDetail Find(int _gachaDetailNo)
	{
		GachaDetailDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			GachaDetailDetail detail = detailList[i] as GachaDetailDetail;
			if( detail.GachaDetailNo == _gachaDetailNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
