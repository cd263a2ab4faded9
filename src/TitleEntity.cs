using System.Collections.Generic;

// title master
public class TitleEntity : EntityBase
{
	public TitleEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public TitleDetail Find(int _titleNo)
	{
		TitleDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			TitleDetail detail = detailList[i] as TitleDetail;
			if( detail.TitleNo == _titleNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}

	public List<TitleDetail> FindCollection(string _param)
	{
		return FindCollection<TitleDetail>(_param);
	}
}
