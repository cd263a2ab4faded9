using System.Collections.Generic;

// quest reward master
public class QuestRewardEntity : EntityBase
{
	public QuestRewardEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	/// <summary>
	/// Returns the first record of the group, or null when the group has none.
	/// </summary>
	public QuestRewardDetail Find(int _questRewardGroupNo)
	{
		QuestRewardDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			QuestRewardDetail detail = detailList[i] as QuestRewardDetail;
			if( detail.QuestRewardGroupNo == _questRewardGroupNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}

	public List<QuestRewardDetail> FindCollection(string _param)
	{
		return FindCollection<QuestRewardDetail>(_param);
	}
}
