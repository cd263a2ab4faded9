using System;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// マーキー文言の取得
/// </summary>
public static class MarqueeUtil
{
	/// <summary>
	/// Texts of a screen in marquee number order: rows of the page whose dates hold now (an unset
	/// end date is open); a row tied to a campaign only while that campaign runs.
	/// </summary>
	public static List<string> GetMarqueeTextList(MarqeePageDefine _page)
	{
		List<string> ret = new List<string>();
		List<MarqueeDetail> details = SingletonBehaviour<Master>.Instance.FindEntity<MarqueeEntity>().FindCollection("pageNo==" + (int)_page);
		details.Sort((MarqueeDetail a, MarqueeDetail b) => { return a.MarqueeNo - b.MarqueeNo; });

		DateTime now = ServerTime.GetDateTime;
		foreach (MarqueeDetail detail in details) {
			if (detail.BeginDate > now) {
				continue;
			}
			if (detail.EndDate != default(DateTime) && detail.EndDate < now) {
				continue;
			}
			if (detail.CampaignNo > 0 && !isCampaignRunning(detail.CampaignNo)) {
				continue;
			}
			ret.Add(detail.MarqueeText);
		}
		return ret;
	}

	private static bool isCampaignRunning(int _campaignNo)
	{
		List<CampaignDetail> campaigns = SingletonBehaviour<Master>.Instance.FindEntity<CampaignEntity>().FindCollection("campaignNo==" + _campaignNo);
		foreach (CampaignDetail campaign in campaigns) {
			if (CampaignUtil.IsDuring(campaign.BeginDate, campaign.EndDate)) {
				return true;
			}
		}
		return false;
	}
}
