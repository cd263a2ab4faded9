using System.Collections.Generic;

// style buff master
public class StyleBuffEntity : EntityBase
{
	public StyleBuffEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	/// <summary>
	/// Returns the first record of the group, or null when the group has none.
	/// </summary>
	public StyleBuffDetail Find(int _styleBuffGroupNo)
	{
		StyleBuffDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			StyleBuffDetail detail = detailList[i] as StyleBuffDetail;
			if( detail.StyleBuffGroupNo == _styleBuffGroupNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}

	public List<StyleBuffDetail> FindCollection(string _param)
	{
		return FindCollection<StyleBuffDetail>(_param);
	}
}
