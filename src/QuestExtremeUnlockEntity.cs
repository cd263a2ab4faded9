/*
 * Wraps the base generic FindCollection, passing the filter text through and typing the results as
 * QuestExtremeUnlockDetail.
 */
using System.Collections.Generic;

// quest extreme unlock master
public class QuestExtremeUnlockEntity : EntityBase
{
	public QuestExtremeUnlockEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public List<QuestExtremeUnlockDetail> FindCollection(string _param)
	{
		return FindCollection<QuestExtremeUnlockDetail>(_param);
	}
}
