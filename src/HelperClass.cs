/*
 * Represents one helper entry from a server reply, filled by CreateFromJSON with strings and
 * integers read through JsonUtil. EndDate stays MinValue unless the reply has a non-empty endDate.
 * That single value marks a campaign friend and decides, against ServerTime, whether it is still
 * valid.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// ヘルパー(フレンド・フレンド申請・キャンペーンフレンド)
/// </summary>
public class HelperClass
{
	public string FriendCode = string.Empty;
	public string Player_Name = string.Empty;
	public string Comment = string.Empty;
	public string Level = string.Empty;
	public int GradeNo;
	public int TitleNo;
	public int FriendStatus;
	public int IsHelper;
	public int LocationNo;
	public string UpdateDate = string.Empty;
	// キャンペーンフレンドの期限(通常のフレンドは MinValue)
	public DateTime EndDate = DateTime.MinValue;
	public LeaderCardClass LeaderCard;

	/// <summary>
	/// キャンペーンフレンドかどうか(期限がある)
	/// </summary>
	public bool IsCampaignFriend()
	{
		return this.EndDate > DateTime.MinValue;
	}

	/// <summary>
	/// Forwards to IsCampaignFriend with no difference in behaviour.
	/// </summary>
	public bool IsCampaingFriend()
	{
		return this.IsCampaignFriend();
	}

	/// <summary>
	/// 期限内のキャンペーンフレンドかどうか
	/// </summary>
	public bool IsValidCampaignFriend()
	{
		return this.IsCampaignFriend() && ServerTime.GetDateTime <= this.EndDate;
	}

	public static HelperClass CreateFromJSON(Dictionary<string, object> json)
	{
		HelperClass helper = new HelperClass();
		helper.FriendCode = JsonUtil.getStringValue(json, "friendCode");
		helper.Player_Name = JsonUtil.getStringValue(json, "playerName");
		helper.Comment = JsonUtil.getStringValue(json, "comment");
		// Level is read as an integer and stored as its text, so 25 becomes "25".
		helper.Level = JsonUtil.getIntValue(json, "level").ToString();
		helper.GradeNo = JsonUtil.getIntValue(json, "gradeNo");
		helper.TitleNo = JsonUtil.getIntValue(json, "titleNo");
		helper.FriendStatus = JsonUtil.getIntValue(json, "friendStatus");
		helper.IsHelper = JsonUtil.getIntValue(json, "isHelper");
		helper.LocationNo = JsonUtil.getIntValue(json, "locationNo");
		helper.UpdateDate = JsonUtil.getStringValue(json, "updateDate");
		string endDate = JsonUtil.getStringValue(json, "endDate");
		if (endDate.Length > 0)
		{
			// DateTime.Parse throws FormatException on text it cannot read as a date, which stops
			// the whole entry from being built.
			helper.EndDate = DateTime.Parse(endDate);
		}
		// Without a dictionary under leaderCard, LeaderCard stays null.
		if (json.ContainsKey("leaderCard") && json["leaderCard"] is Dictionary<string, object>)
		{
			helper.LeaderCard = LeaderCardClass.CreateFromJSON((Dictionary<string, object>)json["leaderCard"]);
		}
		return helper;
	}
}
