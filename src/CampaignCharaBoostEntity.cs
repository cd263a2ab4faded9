/*
 * Wraps the campaign chara boost master and hands FindCollection queries to the base class with
 * the detail type fixed.
 */
using System.Collections.Generic;

// campaign chara boost master
public class CampaignCharaBoostEntity : EntityBase
{
	public CampaignCharaBoostEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public List<CampaignCharaBoostDetail> FindCollection(string _param)
	{
		return FindCollection<CampaignCharaBoostDetail>(_param);
	}
}
