/*
 * Wraps the base generic FindCollection so filter results come back as QuestTipsDetail records.
 */
using System.Collections.Generic;

// quest tips master
public class QuestTipsEntity : EntityBase
{
	public QuestTipsEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public List<QuestTipsDetail> FindCollection(string _param)
	{
		return FindCollection<QuestTipsDetail>(_param);
	}
}
