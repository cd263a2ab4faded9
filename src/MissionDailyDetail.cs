using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Daily mission row; differs from the normal mission only by appearDay.
/// </summary>
public class MissionDailyDetail : DetailBase
{
	public MissionDailyDetail () {}
	public MissionDailyDetail (Dictionary<string, object> _param) {
		Set(_param);
	}

	/// <summary>
	/// Copies all fourteen fields; keep in step with the field list.
	/// </summary>
	public override DetailBase Clone()
	{
		return new MissionDailyDetail ()
		{
			missionNo = missionNo,
			missionType = missionType,
			targetNo = targetNo,
			compValue = compValue,
			appearDay = appearDay,
			appearType1 = appearType1,
			appearValue1 = appearValue1,
			appearType2 = appearType2,
			appearValue2 = appearValue2,
			emissionItemNo = emissionItemNo,
			emissionItemCnt = emissionItemCnt,
			title = title,
			info = info,
			destinationView = destinationView
		};
	}
	public int			MissionNo				{ get { return missionNo; } }
	public int			MissionType				{ get { return missionType; } }
	public int			TargetNo				{ get { return targetNo; } }
	public int			CompValue				{ get { return compValue; } }
	/// <summary>
	/// Holds an int and defaults to 0 when unset.
	/// </summary>
	public int			AppearDay				{ get { return appearDay; } }
	public int			AppearType1				{ get { return appearType1; } }
	public int			AppearValue1			{ get { return appearValue1; } }
	public int			AppearType2				{ get { return appearType2; } }
	public int			AppearValue2			{ get { return appearValue2; } }
	public int			EmissionItemNo			{ get { return emissionItemNo; } }
	public int			EmissionItemCnt			{ get { return emissionItemCnt; } }
	public string		Title					{ get { return title; } }
	public string		Info					{ get { return info; } }
	public int			DestinationView			{ get { return destinationView; } }
	
	private	int		missionNo						= 0 ;  //ミッション番号
	private	int		missionType						= 0 ;  //ミッション種別
	private	int		targetNo						= 0 ;  //達成対象
	private	int		compValue						= 0 ;  //達成数
	private	int		appearDay						= 0 ;  //出現日
	/// <summary>
	/// Appear types and values come in pairs; each value goes with the type of the same number.
	/// </summary>
	private	int		appearType1						= 0 ;  //出現種別1
	private	int		appearValue1					= 0 ;  //出現値1
	private	int		appearType2						= 0 ;  //出現種別2
	private	int		appearValue2					= 0 ;  //出現値2
	/// <summary>
	/// The item number and count form one reward entry.
	/// </summary>
	private	int		emissionItemNo					= 0 ;  //提示アイテム番号
	private	int		emissionItemCnt					= 0 ;  //提示アイテム数
	private string		title							= string.Empty ;  //ミッションタイトル
	private string		info							= string.Empty ;  //ミッション説明
	private	int		destinationView					= 0 ;  //遷移先画面
}
