using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Normal mission row; the same fields as the event mission without the date window.
/// </summary>
public class MissionNormalDetail : DetailBase
{
	public MissionNormalDetail () {}
	public MissionNormalDetail (Dictionary<string, object> _param) {
		Set(_param);
	}

	/// <summary>
	/// Copies all thirteen fields; keep in step with the field list.
	/// </summary>
	public override DetailBase Clone()
	{
		return new MissionNormalDetail ()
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
	public int			DestinationView			{ get { return destinationView; } }
	
	private	int		missionNo						= 0 ;  //ミッション番号
	private	int		missionType						= 0 ;  //ミッション種別
	private	int		targetNo						= 0 ;  //達成対象
	private	int		compValue						= 0 ;  //達成数
	/// <summary>
	/// Appear type and value are read as pairs of the same number.
	/// </summary>
	private	int		appearType1						= 0 ;  //出現種別1
	private	int		appearValue1					= 0 ;  //出現値1
	private	int		appearType2						= 0 ;  //出現種別2
	private	int		appearValue2					= 0 ;  //出現値2
	private	int		emissionItemNo					= 0 ;  //提示アイテム番号
	private	int		emissionItemCnt					= 0 ;  //提示アイテム数
	private string		title							= string.Empty ;  //ミッションタイトル
	private string		info							= string.Empty ;  //ミッション説明
	private	int		destinationView					= 0 ;  //遷移先画面
}
