/*
 * Looks up the rank-up row for a chara style number by scanning detailList in order.
 */
using System.Collections.Generic;

// evolution rankup master
public class EvolutionRankupEntity : EntityBase
{
	public EvolutionRankupEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public EvolutionRankupDetail Find(int _charaStyleNo)
	{
		EvolutionRankupDetail ret = null;
		// Returns the first row that matches, or null when none does.
		for( int i = 0; i < detailList.Count; i++ )
		{
			EvolutionRankupDetail detail = detailList[i] as EvolutionRankupDetail;
			if( detail.CharaStyleNo == _charaStyleNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
