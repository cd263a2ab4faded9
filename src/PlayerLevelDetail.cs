using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One player-level row: stamina, friend slots and the experience the level needs.
/// </summary>
public class PlayerLevelDetail : DetailBase
{
	public PlayerLevelDetail () {}
	public PlayerLevelDetail (Dictionary<string, object> _param) {
		Set(_param);
	}

	/// <summary>
	/// Copies all four fields.
	/// </summary>
	public override DetailBase Clone()
	{
		return new PlayerLevelDetail ()
		{
			levelNo = levelNo,
			vit = vit,
			friendCnt = friendCnt,
			levelExp = levelExp
		};
	}
	public int			LevelNo					{ get { return levelNo; } }
	public int			Vit						{ get { return vit; } }
	public int			FriendCnt				{ get { return friendCnt; } }
	public int			LevelExp				{ get { return levelExp; } }
	
	private	int		levelNo							= 0 ;  //プレイヤーレベル番号
	private	int		vit								= 0 ;  //初期体力
	private	int		friendCnt						= 0 ;  //ともだち枠
	/// <summary>
	/// Defaults to 0 when the row does not set it.
	/// </summary>
	private	int		levelExp						= 0 ;  //必要経験値
}
