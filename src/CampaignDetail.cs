/*
 * Holds one row of the campaign master: number, name, kind, value, episode and a begin–end period.
 * DetailBase.Set fills the private fields by name from a row dictionary, and Clone copies every
 * field into a new row.
 */
using System;
using System.Collections.Generic;

// キャンペーンマスター詳細
public class CampaignDetail : DetailBase
{
	private int campaignNo = 0;
	private string name = string.Empty;
	private int campaignType = 0;
	private float campaignValue = 0;
	private int episodeNo = 0;
	/// <summary>
	/// A date that is absent or empty in the row stays at DateTime.MinValue, because Set skips null
	/// and empty values.
	/// </summary>
	private DateTime beginDate = new DateTime();
	private DateTime endDate = new DateTime();

	public CampaignDetail() { }

	public CampaignDetail(Dictionary<string, object> _param) { Set(_param); }

	/// <summary>クローン作成</summary>
	public override DetailBase Clone()
	{
		return new CampaignDetail()
		{
			campaignNo = this.campaignNo,
			name = this.name,
			campaignType = this.campaignType,
			campaignValue = this.campaignValue,
			episodeNo = this.episodeNo,
			beginDate = this.beginDate,
			endDate = this.endDate
		};
	}

	public int CampaignNo { get { return this.campaignNo; } }
	public string Name { get { return this.name; } }
	/// <summary>
	/// The raw column is cast, not checked, so a number outside the enum comes back as an unnamed
	/// CampaignType value.
	/// </summary>
	public CampaignType CampaignType { get { return (CampaignType)this.campaignType; } }
	public float CampaignValue { get { return this.campaignValue; } }
	public int EpisodeNo { get { return this.episodeNo; } }
	public DateTime BeginDate { get { return this.beginDate; } }
	public DateTime EndDate { get { return this.endDate; } }
}
