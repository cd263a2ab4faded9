/*
 * Typed access to the quest challenge master: Find scans detailList in order and returns the first
 * record with the given ChallengeNo, or null when nothing matches.
 */
using System.Collections.Generic;

// quest challenge master
public class QuestChallengeEntity : EntityBase
{
	public QuestChallengeEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public QuestChallengeDetail Find(int _challengeNo)
	{
		QuestChallengeDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			QuestChallengeDetail detail = detailList[i] as QuestChallengeDetail;
			if( detail.ChallengeNo == _challengeNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
