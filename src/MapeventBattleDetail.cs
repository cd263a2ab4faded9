using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One map-event battle row, shown on a building and limited by fame points, quests and a date
/// window.
/// </summary>
public class MapeventBattleDetail : DetailBase
{
	public MapeventBattleDetail () {}
	public MapeventBattleDetail (Dictionary<string, object> _param) {
		Set(_param);
	}

	/// <summary>
	/// Copies all seventeen fields; a new field must be added here too or the copy keeps its
	/// default.
	/// </summary>
	public override DetailBase Clone()
	{
		return new MapeventBattleDetail ()
		{
			eventBattleNo = eventBattleNo,
			appearAreaNo = appearAreaNo,
			startLocationBldgNo = startLocationBldgNo,
			endLocationBldgNo = endLocationBldgNo,
			viewItemNo = viewItemNo,
			viewDssName = viewDssName,
			viewIconNo = viewIconNo,
			startFamePoint = startFamePoint,
			endFamePoint = endFamePoint,
			clearQuestNo = clearQuestNo,
			nonclearQuestNo = nonclearQuestNo,
			startDate = startDate,
			endDate = endDate,
			appearCnt = appearCnt,
			talk = talk,
			playDemoNo = playDemoNo,
			startEpisodeNo = startEpisodeNo
		};
	}
	public int			EventBattleNo			{ get { return eventBattleNo; } }
	public int			AppearAreaNo			{ get { return appearAreaNo; } }
	public int			StartLocationBldgNo		{ get { return startLocationBldgNo; } }
	public int			EndLocationBldgNo		{ get { return endLocationBldgNo; } }
	public int			ViewItemNo				{ get { return viewItemNo; } }
	public string		ViewDssName				{ get { return viewDssName; } }
	public int			ViewIconNo				{ get { return viewIconNo; } }
	public int			StartFamePoint			{ get { return startFamePoint; } }
	public int			EndFamePoint			{ get { return endFamePoint; } }
	public int			ClearQuestNo			{ get { return clearQuestNo; } }
	public int			NonclearQuestNo			{ get { return nonclearQuestNo; } }
	/// <summary>
	/// Both dates default to DateTime.MinValue when the row leaves them unset.
	/// </summary>
	public System.DateTime		StartDate				{ get { return startDate; } }
	public System.DateTime		EndDate					{ get { return endDate; } }
	public int			AppearCnt				{ get { return appearCnt; } }
	public string		Talk					{ get { return talk; } }
	public int			PlayDemoNo				{ get { return playDemoNo; } }
	public int			StartEpisodeNo			{ get { return startEpisodeNo; } }
	
	private	int		eventBattleNo					= 0 ;  //マップイベントバトル番号
	private	int		appearAreaNo					= 0 ;  //出現地域番号
	private	int		startLocationBldgNo				= 0 ;  //開始ロケーション地域建物
	private	int		endLocationBldgNo				= 0 ;  //終了ロケーション地域建物
	private	int		viewItemNo						= 0 ;  //表示アイテム番号
	private string		viewDssName						= string.Empty ;  //決定演出
	private	int		viewIconNo						= 0 ;  //表示アイコン番号
	/// <summary>
	/// Fame bounds, quest numbers and dates all default to 0 or DateTime.MinValue when the row does
	/// not set them.
	/// </summary>
	private	int		startFamePoint					= 0 ;  //出現名声条件
	private	int		endFamePoint					= 0 ;  //名声条件解除
	private	int		clearQuestNo					= 0 ;  //クリアクエスト解除
	private	int		nonclearQuestNo					= 0 ;  //非クリアクエスト解除
	private System.DateTime		startDate						= default(System.DateTime) ;  //出現条件開始日時
	private System.DateTime		endDate							= default(System.DateTime) ;  //出現条件終了日時
	/// <summary>
	/// Holds an int; carries appearCnt where the general event has appearPriority.
	/// </summary>
	private	int		appearCnt						= 0 ;  //出現確率
	private string		talk							= string.Empty ;  //吹き出し
	private	int		playDemoNo						= 0 ;  //再生演出番号
	/// <summary>
	/// Only this battle row has startEpisodeNo; the general and item-view rows do not.
	/// </summary>
	private	int		startEpisodeNo					= 0 ;  //開始エピソード番号
}
