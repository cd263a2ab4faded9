using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One item row from master data.
/// </summary>
public class ItemDetail : DetailBase
{
	public ItemDetail () {}
	public ItemDetail (Dictionary<string, object> _param) {
		Set(_param);
	}

	/// <summary>
	/// Copies all eight fields, including dropLocation; keep in step with the field list.
	/// </summary>
	public override DetailBase Clone()
	{
		return new ItemDetail ()
		{
			itemNo = itemNo,
			name = name,
			info = info,
			imageName = imageName,
			rareNo = rareNo,
			forceNo = forceNo,
			dropLocation = dropLocation,
			type = type
		};
	}
	public int			ItemNo					{ get { return itemNo; } }
	public string		Name					{ get { return name; } }
	public string		Info					{ get { return info; } }
	public string		ImageName				{ get { return imageName; } }
	public int			RareNo					{ get { return rareNo; } }
	public int			ForceNo					{ get { return forceNo; } }
	public string		DropLocation			{ get { return dropLocation; } }
	public int			Type					{ get { return type; } }
	
	private	int		itemNo							= 0 ;  //アイテム番号
	private string		name							= string.Empty ;  //名前
	private string		info							= string.Empty ;  //説明
	/// <summary>
	/// Empty string when the row gives no image name.
	/// </summary>
	private string		imageName						= string.Empty ;  //画像名
	private	int		rareNo							= 0 ;  //レア度
	private	int		forceNo							= 0 ;  //消費転力
	/// <summary>
	/// Has no property other than DropLocation, but Clone still copies it.
	/// </summary>
	private string		dropLocation					= string.Empty ;
	private	int		type							= 0 ;  //種別
}
