using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One draw-effect row from master data; every value is a number except the float weight.
/// </summary>
public class GachaPerformanceDetail : DetailBase
{
	public GachaPerformanceDetail () {}
	public GachaPerformanceDetail (Dictionary<string, object> _param) {
		Set(_param);
	}

	/// <summary>
	/// Copies all fourteen fields; a new field must be added here too or the copy keeps its
	/// default.
	/// </summary>
	public override DetailBase Clone()
	{
		return new GachaPerformanceDetail ()
		{
			gachaPerfNo = gachaPerfNo,
			rareNo = rareNo,
			changeNotice = changeNotice,
			deniro1 = deniro1,
			chance1 = chance1,
			chanceResult1 = chanceResult1,
			speechNo = speechNo,
			deniro2 = deniro2,
			chance2 = chance2,
			chanceResult2 = chanceResult2,
			battleNo = battleNo,
			starNo = starNo,
			changeRare = changeRare,
			weight = weight
		};
	}
	public int			GachaPerfNo				{ get { return gachaPerfNo; } }
	public int			RareNo					{ get { return rareNo; } }
	public int			ChangeNotice			{ get { return changeNotice; } }
	public int			Deniro1					{ get { return deniro1; } }
	public int			Chance1					{ get { return chance1; } }
	public int			ChanceResult1			{ get { return chanceResult1; } }
	public int			SpeechNo				{ get { return speechNo; } }
	public int			Deniro2					{ get { return deniro2; } }
	public int			Chance2					{ get { return chance2; } }
	public int			ChanceResult2			{ get { return chanceResult2; } }
	public int			BattleNo				{ get { return battleNo; } }
	public int			StarNo					{ get { return starNo; } }
	public int			ChangeRare				{ get { return changeRare; } }
	/// <summary>
	/// Float, unlike the other values, so fractional weights survive loading.
	/// </summary>
	public float		Weight					{ get { return weight; } }
	
	/// <summary>
	/// Every numeric field defaults to 0 when the row does not set it.
	/// </summary>
	private	int		gachaPerfNo						= 0 ;  //ガチャ演出番号
	private	int		rareNo							= 0 ;  //レア度
	private	int		changeNotice					= 0 ;  //変化告知
	private	int		deniro1							= 0 ;  //デ・ニーロ1
	private	int		chance1							= 0 ;  //チャンス1
	private	int		chanceResult1					= 0 ;  //チャンス結果1
	private	int		speechNo						= 0 ;  //セリフ番号
	private	int		deniro2							= 0 ;  //デ・ニーロ2
	private	int		chance2							= 0 ;  //チャンス2
	private	int		chanceResult2					= 0 ;  //チャンス結果2
	private	int		battleNo						= 0 ;  //バトル番号
	private	int		starNo							= 0 ;  //星演出番号
	private	int		changeRare						= 0 ;  //変化レア度
	private	float	weight							= 0 ;  //比重
}
