using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// PvP balance factors; attack, HP and recover each have one value per own star rank 1 to 3.
/// </summary>
public class PvpAsyncCorrectionDetail : DetailBase
{
	public PvpAsyncCorrectionDetail () {}
	public PvpAsyncCorrectionDetail (Dictionary<string, object> _param) {
		Set(_param);
	}

	/// <summary>
	/// Copies all ten factors; the suffix number is the star rank and each must be listed.
	/// </summary>
	public override DetailBase Clone()
	{
		return new PvpAsyncCorrectionDetail ()
		{
			correctionNo = correctionNo,
			coeffAttack1 = coeffAttack1,
			coeffHp1 = coeffHp1,
			coeffRecover1 = coeffRecover1,
			coeffAttack2 = coeffAttack2,
			coeffHp2 = coeffHp2,
			coeffRecover2 = coeffRecover2,
			coeffAttack3 = coeffAttack3,
			coeffHp3 = coeffHp3,
			coeffRecover3 = coeffRecover3
		};
	}
	public int			CorrectionNo			{ get { return correctionNo; } }
	public float		CoeffAttack1			{ get { return coeffAttack1; } }
	public float		CoeffHp1				{ get { return coeffHp1; } }
	public float		CoeffRecover1			{ get { return coeffRecover1; } }
	public float		CoeffAttack2			{ get { return coeffAttack2; } }
	public float		CoeffHp2				{ get { return coeffHp2; } }
	public float		CoeffRecover2			{ get { return coeffRecover2; } }
	public float		CoeffAttack3			{ get { return coeffAttack3; } }
	public float		CoeffHp3				{ get { return coeffHp3; } }
	public float		CoeffRecover3			{ get { return coeffRecover3; } }
	
	private	int		correctionNo					= 0 ;
	/// <summary>
	/// Factors default to 0, not 1, when the row does not set them.
	/// </summary>
	private	float	coeffAttack1					= 0 ;  //自身が★1の時の補正
	private	float	coeffHp1						= 0 ;  //自身が★1の時の補正
	private	float	coeffRecover1					= 0 ;  //自身が★1の時の補正
	private	float	coeffAttack2					= 0 ;  //自身が★2の時の補正
	private	float	coeffHp2						= 0 ;  //自身が★2の時の補正
	private	float	coeffRecover2					= 0 ;  //自身が★2の時の補正
	private	float	coeffAttack3					= 0 ;  //自身が★3の時の補正
	private	float	coeffHp3						= 0 ;  //自身が★3の時の補正
	private	float	coeffRecover3					= 0 ;  //自身が★3の時の補正
}
