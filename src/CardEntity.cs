/*
 * Wraps the card master. Find scans the rows in order and returns the first with the given item
 * number, or null. FindCollection passes queries to the base.
 */
using System.Collections.Generic;

// card master
public class CardEntity : EntityBase
{
	public CardEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public CardDetail Find(int _itemNo)
	{
		CardDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			CardDetail detail = detailList[i] as CardDetail;
			if( detail.ItemNo == _itemNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}

	public List<CardDetail> FindCollection(string _param)
	{
		return FindCollection<CardDetail>(_param);
	}
}
