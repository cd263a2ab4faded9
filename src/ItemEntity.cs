/*
 * Item master table, with a lookup by item number that scans the records held in the base class.
 */
using System.Collections.Generic;

// item master
public class ItemEntity : EntityBase
{
	public ItemEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	/// <summary>
	/// Returns the first record with that number, or null when none matches.
	/// </summary>
	public ItemDetail Find(int _itemNo)
	{
		ItemDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			ItemDetail detail = detailList[i] as ItemDetail;
			if( detail.ItemNo == _itemNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
