using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One gacha banner row from master data, linking to up to five detail rows by number.
/// </summary>
public class GachaDispDetail : DetailBase
{
	/// <summary>
	/// Clone uses this empty constructor, so field defaults apply until the object initializer
	/// overwrites them.
	/// </summary>
	public GachaDispDetail () {}
	public GachaDispDetail (Dictionary<string, object> _param) {
		Set(_param);
	}

	public override DetailBase Clone()
	{
		// Every field must be listed here; a field added to the class but not here comes back at
		// its default in the copy.
		return new GachaDispDetail ()
		{
			gachaDispNo = gachaDispNo,
			changeDate = changeDate,
			gachaTitle = gachaTitle,
			gachaDetail1No = gachaDetail1No,
			gachaDetail2No = gachaDetail2No,
			gachaDetail3No = gachaDetail3No,
			gachaDetail4No = gachaDetail4No,
			gachaDetail5No = gachaDetail5No
		};
	}
	public int			GachaDispNo				{ get { return gachaDispNo; } }
	public System.DateTime		ChangeDate			{ get { return changeDate; } }
	public string			GachaTitle			{ get { return gachaTitle; } }
	public int			GachaDetail1No			{ get { return gachaDetail1No; } }
	public int			GachaDetail2No			{ get { return gachaDetail2No; } }
	public int			GachaDetail3No			{ get { return gachaDetail3No; } }
	public int			GachaDetail4No			{ get { return gachaDetail4No; } }
	public int			GachaDetail5No			{ get { return gachaDetail5No; } }
	
	private	int		gachaDispNo						= 0 ;  //ガチャ表示番号
	private	int		gachaDetail1No					= 0 ;  //ガチャ詳細番号1
	private	int		gachaDetail2No					= 0 ;  //ガチャ詳細番号2
	private	int		gachaDetail3No					= 0 ;  //ガチャ詳細番号3
	private	int		gachaDetail4No					= 0 ;  //ガチャ詳細番号4
	private	int		gachaDetail5No					= 0 ;  //ガチャ詳細番号5
	/// <summary>
	/// Left as default(DateTime), which is DateTime.MinValue, when the row does not set it.
	/// </summary>
	private System.DateTime		changeDate						= default(System.DateTime) ;  //変更日
	private string		gachaTitle						= string.Empty ;  //ガチャタイトル
}
