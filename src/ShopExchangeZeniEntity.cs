using System.Collections.Generic;

// shop exchange zeni master
public class ShopExchangeZeniEntity : EntityBase
{
	public ShopExchangeZeniEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public ShopExchangeZeniDetail Find(int _no)
	{
		ShopExchangeZeniDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			ShopExchangeZeniDetail detail = detailList[i] as ShopExchangeZeniDetail;
			if( detail.No == _no )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
