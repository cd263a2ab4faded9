/*
 * Typed access to the quest location master: Find scans detailList and returns the first record
 * with a matching QuestNo, or null. FindCollection forwards a filter string to the base generic
 * query for every matching record.
 */
using System.Collections.Generic;

// quest location master
public class QuestLocationEntity : EntityBase
{
	public QuestLocationEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public QuestLocationDetail Find(int _questNo)
	{
		QuestLocationDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			QuestLocationDetail detail = detailList[i] as QuestLocationDetail;
			if( detail.QuestNo == _questNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}

	public List<QuestLocationDetail> FindCollection(string _param)
	{
		return FindCollection<QuestLocationDetail>(_param);
	}
}
