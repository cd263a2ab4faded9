using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One growth-type row: number, name and description.
/// </summary>
public class GrowthDetail : DetailBase
{
	public GrowthDetail () {}
	public GrowthDetail (Dictionary<string, object> _param) {
		Set(_param);
	}

	/// <summary>
	/// Copies all three fields; a field left out here comes back at its default in the copy.
	/// </summary>
	public override DetailBase Clone()
	{
		return new GrowthDetail ()
		{
			growthNo = growthNo,
			name = name,
			info = info
		};
	}
	public int			GrowthNo				{ get { return growthNo; } }
	public string		Name					{ get { return name; } }
	public string		Info					{ get { return info; } }
	
	private	int		growthNo						= 0 ;  //成長タイプ番号
	private string		name							= string.Empty ;  //名前
	private string		info							= string.Empty ;  //説明
}
