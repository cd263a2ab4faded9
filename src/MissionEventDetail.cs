using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Event mission row; like the normal mission plus a begin and end date.
/// </summary>
public class MissionEventDetail : DetailBase
{
	public MissionEventDetail () {}
	public MissionEventDetail (Dictionary<string, object> _param) {
		Set(_param);
	}

	/// <summary>
	/// Copies all fifteen fields, including both dates; a new field must be added here too.
	/// </summary>
	public override DetailBase Clone()
	{
		return new MissionEventDetail ()
		{
			missionNo = missionNo,
			missionType = missionType,
			targetNo = targetNo,
			compValue = compValue,
			appearType1 = appearType1,
			appearValue1 = appearValue1,
			appearType2 = appearType2,
			appearValue2 = appearValue2,
			emissionItemNo = emissionItemNo,
			emissionItemCnt = emissionItemCnt,
			title = title,
			info = info,
			beginDate = beginDate,
			endDate = endDate,
			destinationView = destinationView
		};
	}
	public int			MissionNo				{ get { return missionNo; } }
	public int			MissionType				{ get { return missionType; } }
	public int			TargetNo				{ get { return targetNo; } }
	public int			CompValue				{ get { return compValue; } }
	public int			AppearType1				{ get { return appearType1; } }
	public int			AppearValue1			{ get { return appearValue1; } }
	public int			AppearType2				{ get { return appearType2; } }
	public int			AppearValue2			{ get { return appearValue2; } }
	public int			EmissionItemNo			{ get { return emissionItemNo; } }
	public int			EmissionItemCnt			{ get { return emissionItemCnt; } }
	public string		Title					{ get { return title; } }
	public string		Info					{ get { return info; } }
	/// <summary>
	/// Both dates default to DateTime.MinValue when the row leaves them unset.
	/// </summary>
	public System.DateTime		BeginDate				{ get { return beginDate; } }
	public System.DateTime		EndDate					{ get { return endDate; } }
	public int			DestinationView			{ get { return destinationView; } }
	
	private	int		missionNo						= 0 ;  //ミッション番号
	private	int		missionType						= 0 ;  //ミッション種別
	private	int		targetNo						= 0 ;  //達成対象
	private	int		compValue						= 0 ;  //達成数
	/// <summary>
	/// Type and value pairs are matched by their number, 1 with 1 and 2 with 2.
	/// </summary>
	private	int		appearType1						= 0 ;  //出現種別1
	private	int		appearValue1					= 0 ;  //出現値1
	private	int		appearType2						= 0 ;  //出現種別2
	private	int		appearValue2					= 0 ;  //出現値2
	private	int		emissionItemNo					= 0 ;  //提示アイテム番号
	private	int		emissionItemCnt					= 0 ;  //提示アイテム数
	private string		title							= string.Empty ;  //ミッションタイトル
	private string		info							= string.Empty ;  //ミッション説明
	private System.DateTime		beginDate						= default(System.DateTime) ;  //開始日時
	private System.DateTime		endDate							= default(System.DateTime) ;  //終了日時
	private	int		destinationView					= 0 ;  //遷移先画面
}
