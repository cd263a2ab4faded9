using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One merge-bonus row; the bonus itself is a float.
/// </summary>
public class MergeBonusDetail : DetailBase
{
	public MergeBonusDetail () {}
	public MergeBonusDetail (Dictionary<string, object> _param) {
		Set(_param);
	}

	/// <summary>
	/// Copies all three fields.
	/// </summary>
	public override DetailBase Clone()
	{
		return new MergeBonusDetail ()
		{
			mergeBonusNo = mergeBonusNo,
			name = name,
			mergeBonus = mergeBonus
		};
	}
	public int			MergeBonusNo			{ get { return mergeBonusNo; } }
	public string		Name					{ get { return name; } }
	public float		MergeBonus				{ get { return mergeBonus; } }
	
	private	int		mergeBonusNo					= 0 ;  //合成ボーナス番号
	private string		name							= string.Empty ;  //種類名
	/// <summary>
	/// Float, so fractional bonuses are kept; defaults to 0.
	/// </summary>
	private	float	mergeBonus						= 0 ;  //合成ボーナス
}
