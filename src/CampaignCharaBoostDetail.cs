/*
 * Holds one row of the campaign chara boost master: two numbers that DetailBase.Set fills by field
 * name. Clone copies both into a new row.
 */
using System.Collections.Generic;

// キャンペーン対象キャラマスター詳細
public class CampaignCharaBoostDetail : DetailBase
{
	private int campaignCharaBoostNo = 0;
	private int itemNo = 0;

	public CampaignCharaBoostDetail() { }

	public CampaignCharaBoostDetail(Dictionary<string, object> _param) { Set(_param); }

	/// <summary>クローン作成</summary>
	public override DetailBase Clone()
	{
		return new CampaignCharaBoostDetail()
		{
			campaignCharaBoostNo = this.campaignCharaBoostNo,
			itemNo = this.itemNo
		};
	}

	public int CampaignCharaBoostNo { get { return this.campaignCharaBoostNo; } }
	public int ItemNo { get { return this.itemNo; } }
}
