using System.Collections.Generic;

// group master
public class GroupEntity : EntityBase
{
	public GroupEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	/// <summary>
	/// Returns the first record of the group, or null when the group has none.
	/// </summary>
	public GroupDetail Find(int _groupNo)
	{
		GroupDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			GroupDetail detail = detailList[i] as GroupDetail;
			if( detail.GroupNo == _groupNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
