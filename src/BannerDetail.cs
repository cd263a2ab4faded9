/*
 * One banner master record: an order number, an image name, a scene and a URL to move to, a begin
 * and an end DateTime, and info text. The record is passed to Set and copied whole by Clone.
 */
using System;
using System.Collections.Generic;

// バナーマスター詳細
public class BannerDetail : DetailBase
{
	private int bannerNo = 0;
	private int orderNo = 0;
	private string imageName = string.Empty;
	private string moveScene = string.Empty;
	private string moveUrl = string.Empty;
	/// <summary>
	/// Both dates default to new DateTime(), which is DateTime.MinValue, when Set gives them no
	/// value.
	/// </summary>
	private DateTime beginDate = new DateTime();
	private DateTime endDate = new DateTime();
	private string info = string.Empty;

	public BannerDetail() { }

	public BannerDetail(Dictionary<string, object> _param) { Set(_param); }

	/// <summary>クローン作成</summary>
	public override DetailBase Clone()
	{
		// DateTime is a struct, so the clone gets its own copies of both dates.
		return new BannerDetail()
		{
			bannerNo = this.bannerNo,
			orderNo = this.orderNo,
			imageName = this.imageName,
			moveScene = this.moveScene,
			moveUrl = this.moveUrl,
			beginDate = this.beginDate,
			endDate = this.endDate,
			info = this.info
		};
	}

	public int BannerNo { get { return this.bannerNo; } }
	public int OrderNo { get { return this.orderNo; } }
	public string ImageName { get { return this.imageName; } }
	public string MoveScene { get { return this.moveScene; } }
	public string MoveUrl { get { return this.moveUrl; } }
	public DateTime BeginDate { get { return this.beginDate; } }
	public DateTime EndDate { get { return this.endDate; } }
	public string Info { get { return this.info; } }
}
