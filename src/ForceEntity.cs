/*
 * Force master table over EntityBase's detailList. Find returns the first ForceDetail whose
 * ForceNo matches, or null if none does, and FindCollection hands its parameter to the base's
 * generic query.
 */
using System.Collections.Generic;

// force master
public class ForceEntity : EntityBase
{
	public ForceEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public ForceDetail Find(int _forceNo)
	{
		ForceDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			ForceDetail detail = detailList[i] as ForceDetail;
			if( detail.ForceNo == _forceNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}

	public List<ForceDetail> FindCollection(string _param)
	{
		return FindCollection<ForceDetail>(_param);
	}
}
