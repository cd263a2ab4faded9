using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One news-ticker row with a page, a campaign number and a begin/end date window.
/// </summary>
public class MarqueeDetail : DetailBase
{
	public MarqueeDetail () {}
	public MarqueeDetail (Dictionary<string, object> _param) {
		Set(_param);
	}

	/// <summary>
	/// Copies all six fields; keep in step with the field list.
	/// </summary>
	public override DetailBase Clone()
	{
		return new MarqueeDetail ()
		{
			marqueeNo = marqueeNo,
			pageNo = pageNo,
			campaignNo = campaignNo,
			beginDate = beginDate,
			endDate = endDate,
			marqueeText = marqueeText
		};
	}
	public int			MarqueeNo				{ get { return marqueeNo; } }
	public int			PageNo					{ get { return pageNo; } }
	public int			CampaignNo				{ get { return campaignNo; } }
	public System.DateTime		BeginDate				{ get { return beginDate; } }
	public System.DateTime		EndDate					{ get { return endDate; } }
	public string		MarqueeText				{ get { return marqueeText; } }
	
	private	int		marqueeNo						= 0 ;
	private	int		pageNo							= 0 ;
	private	int		campaignNo						= 0 ;
	/// <summary>
	/// Both dates are DateTime.MinValue when the row does not set them.
	/// </summary>
	private System.DateTime		beginDate						= default(System.DateTime) ;
	private System.DateTime		endDate							= default(System.DateTime) ;
	private string		marqueeText						= string.Empty ;
}
