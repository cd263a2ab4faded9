/*
 * Wraps the campaign master and hands FindCollection queries to the base class with CampaignDetail
 * fixed.
 */
using System.Collections.Generic;

// campaign master
public class CampaignEntity : EntityBase
{
	public CampaignEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public List<CampaignDetail> FindCollection(string _param)
	{
		return FindCollection<CampaignDetail>(_param);
	}
}
