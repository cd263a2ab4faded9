using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One group row: number, display name, sort order and description.
/// </summary>
public class GroupDetail : DetailBase
{
	public GroupDetail () {}
	public GroupDetail (Dictionary<string, object> _param) {
		Set(_param);
	}

	/// <summary>
	/// Copies all four fields; keep in step with the field list.
	/// </summary>
	public override DetailBase Clone()
	{
		return new GroupDetail ()
		{
			groupNo = groupNo,
			name = name,
			sortNo = sortNo,
			info = info
		};
	}
	public int			GroupNo					{ get { return groupNo; } }
	public string		Name					{ get { return name; } }
	public int			SortNo					{ get { return sortNo; } }
	public string		Info					{ get { return info; } }
	
	private	int		groupNo							= 0 ;  //グループ番号
	private	int		sortNo							= 0 ;  //並び番号
	private string		name							= string.Empty ;  //名前
	private string		info							= string.Empty ;  //説明
}
