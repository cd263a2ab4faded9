using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// General map-event row; same shape as the battle row but with appearPriority and no
/// startEpisodeNo.
/// </summary>
public class MapeventGeneralDetail : DetailBase
{
	public MapeventGeneralDetail () {}
	public MapeventGeneralDetail (Dictionary<string, object> _param) {
		Set(_param);
	}

	/// <summary>
	/// Copies all sixteen fields; keep in step with the field list.
	/// </summary>
	public override DetailBase Clone()
	{
		return new MapeventGeneralDetail ()
		{
			mapeventGeneralNo = mapeventGeneralNo,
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
			appearPriority = appearPriority,
			talk = talk,
			playDemoNo = playDemoNo
		};
	}
	public int			MapeventGeneralNo		{ get { return mapeventGeneralNo; } }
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
	/// DateTime.MinValue when the row leaves it unset.
	/// </summary>
	public System.DateTime		StartDate				{ get { return startDate; } }
	public System.DateTime		EndDate					{ get { return endDate; } }
	public int			AppearPriority			{ get { return appearPriority; } }
	public string		Talk					{ get { return talk; } }
	public int			PlayDemoNo				{ get { return playDemoNo; } }
	
	private	int		mapeventGeneralNo				= 0 ;  //マップイベント汎用番号
	private	int		appearAreaNo					= 0 ;  //出現地域番号
	private	int		startLocationBldgNo				= 0 ;  //開始ロケーション地域建物
	private	int		endLocationBldgNo				= 0 ;  //終了ロケーション地域建物
	private	int		viewItemNo						= 0 ;  //表示アイテム番号
	private string		viewDssName						= string.Empty ;  //決定演出
	private	int		viewIconNo						= 0 ;  //表示アイコン番号
	private	int		startFamePoint					= 0 ;  //出現名声条件
	private	int		endFamePoint					= 0 ;  //名声条件解除
	private	int		clearQuestNo					= 0 ;  //クリアクエスト解除
	private	int		nonclearQuestNo					= 0 ;  //非クリアクエスト解除
	private System.DateTime		startDate						= default(System.DateTime) ;  //出現条件開始日時
	private System.DateTime		endDate							= default(System.DateTime) ;  //出現条件終了日時
	/// <summary>
	/// Defaults to 0 when unset.
	/// </summary>
	private	int		appearPriority					= 0 ;  //出現優先度
	private string		talk							= string.Empty ;  //吹き出し
	private	int		playDemoNo						= 0 ;  //再生演出番号
}
