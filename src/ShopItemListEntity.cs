using System.Collections.Generic;

// shop item list master
public class ShopItemListEntity : EntityBase
{
	public ShopItemListEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public ShopItemListDetail Find(int _shopItemNo)
	{
		ShopItemListDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			ShopItemListDetail detail = detailList[i] as ShopItemListDetail;
			if( detail.ShopItemNo == _shopItemNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
