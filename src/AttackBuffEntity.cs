using System.Collections.Generic;

// attack buff master
public class AttackBuffEntity : EntityBase
{
	public AttackBuffEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	/// <summary>
	/// Returns the first record of the group, or null when the group has none.
	/// </summary>
	public AttackBuffDetail Find(int _attackBuffGroupNo)
	{
		AttackBuffDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			AttackBuffDetail detail = detailList[i] as AttackBuffDetail;
			if( detail.AttackBuffGroupNo == _attackBuffGroupNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}

	public List<AttackBuffDetail> FindCollection(string _param)
	{
		return FindCollection<AttackBuffDetail>(_param);
	}
}
