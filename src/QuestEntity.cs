/*
 * Typed access to the quest master: Find returns the first record whose QuestNo matches, or null,
 * by a linear scan; FindCollection forwards a filter string to the base generic query.
 */
using System.Collections.Generic;

// quest master
public class QuestEntity : EntityBase
{
	public QuestEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public QuestDetail Find(int _questNo)
	{
		QuestDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			QuestDetail detail = detailList[i] as QuestDetail;
			if( detail.QuestNo == _questNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}

	public List<QuestDetail> FindCollection(string _param)
	{
		return FindCollection<QuestDetail>(_param);
	}
}
