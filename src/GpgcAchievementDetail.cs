using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Maps an episode number to a string achievement ID.
/// </summary>
public class GpgcAchievementDetail : DetailBase
{
	public GpgcAchievementDetail () {}
	public GpgcAchievementDetail (Dictionary<string, object> _param) {
		Set(_param);
	}

	/// <summary>
	/// Copies all three fields; keep in step with the field list.
	/// </summary>
	public override DetailBase Clone()
	{
		return new GpgcAchievementDetail ()
		{
			no = no,
			episodeNo = episodeNo,
			achievementId = achievementId
		};
	}
	public int			No						{ get { return no; } }
	public int			EpisodeNo				{ get { return episodeNo; } }
	public string		AchievementId			{ get { return achievementId; } }
	
	private	int		no								= 0 ;  //番号
	private	int		episodeNo						= 0 ;  //エピソード番号
	/// <summary>
	/// Empty string rather than null when unset.
	/// </summary>
	private string		achievementId					= string.Empty ;  //実績ID
}
