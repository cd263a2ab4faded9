using System.Collections.Generic;

// special master
public class SpecialEntity : EntityBase
{
	public SpecialEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public SpecialDetail Find(int _specialNo)
	{
		SpecialDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			SpecialDetail detail = detailList[i] as SpecialDetail;
			if( detail.SpecialNo == _specialNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}

	public List<SpecialDetail> FindCollection(string _param)
	{
		return FindCollection<SpecialDetail>(_param);
	}
}
