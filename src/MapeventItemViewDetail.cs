using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Item-view map event; same display fields as the other map events but without fame, quest or date
/// conditions.
/// </summary>
public class MapeventItemViewDetail : DetailBase
{
	public MapeventItemViewDetail () {}
	public MapeventItemViewDetail (Dictionary<string, object> _param) {
		Set(_param);
	}

	/// <summary>
	/// Copies all nine fields; a new field must be added here as well.
	/// </summary>
	public override DetailBase Clone()
	{
		return new MapeventItemViewDetail ()
		{
			eventItemViewNo = eventItemViewNo,
			appearAreaNo = appearAreaNo,
			startLocationBldgNo = startLocationBldgNo,
			endLocationBldgNo = endLocationBldgNo,
			viewItemNo = viewItemNo,
			viewDssName = viewDssName,
			viewIconNo = viewIconNo,
			talk = talk,
			playDemoNo = playDemoNo
		};
	}
	public int			EventItemViewNo			{ get { return eventItemViewNo; } }
	public int			AppearAreaNo			{ get { return appearAreaNo; } }
	public int			StartLocationBldgNo		{ get { return startLocationBldgNo; } }
	public int			EndLocationBldgNo		{ get { return endLocationBldgNo; } }
	public int			ViewItemNo				{ get { return viewItemNo; } }
	public string		ViewDssName				{ get { return viewDssName; } }
	public int			ViewIconNo				{ get { return viewIconNo; } }
	public string		Talk					{ get { return talk; } }
	public int			PlayDemoNo				{ get { return playDemoNo; } }
	
	private	int		eventItemViewNo					= 0 ;  //マップイベントアイテム番号
	private	int		appearAreaNo					= 0 ;  //出現地域番号
	private	int		startLocationBldgNo				= 0 ;  //開始ロケーション地域建物
	private	int		endLocationBldgNo				= 0 ;  //終了ロケーション地域建物
	private	int		viewItemNo						= 0 ;  //表示アイテム番号
	private string		viewDssName						= string.Empty ;  //決定演出
	private	int		viewIconNo						= 0 ;  //表示アイコン番号
	private string		talk							= string.Empty ;  //吹き出し
	private	int		playDemoNo						= 0 ;  //再生演出番号
}
