/*
 * Wraps the chain master. Find scans the rows in order and returns the first with the given chain
 * number, or null. FindCollection passes queries to the base.
 */
using System.Collections.Generic;

// chain master
public class ChainEntity : EntityBase
{
	public ChainEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public ChainDetail Find(int _chainNo)
	{
		ChainDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			ChainDetail detail = detailList[i] as ChainDetail;
			if( detail.ChainNo == _chainNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}

	public List<ChainDetail> FindCollection(string _param)
	{
		return FindCollection<ChainDetail>(_param);
	}
}
