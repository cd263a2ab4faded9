/*
 * Wraps the chara style master. Find walks the rows in list order and returns the first with the
 * given style number, or null. FindCollection hands queries to the base class.
 */
using System.Collections.Generic;

// chara style master
public class CharaStyleEntity : EntityBase
{
	public CharaStyleEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public CharaStyleDetail Find(int _charaStyleNo)
	{
		CharaStyleDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			CharaStyleDetail detail = detailList[i] as CharaStyleDetail;
			if( detail.CharaStyleNo == _charaStyleNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}

	public List<CharaStyleDetail> FindCollection(string _param)
	{
		return FindCollection<CharaStyleDetail>(_param);
	}
}
