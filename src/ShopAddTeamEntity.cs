using System.Collections.Generic;

// shop add team master
public class ShopAddTeamEntity : EntityBase
{
	public ShopAddTeamEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public List<ShopAddTeamDetail> FindCollection(string _param)
	{
		return FindCollection<ShopAddTeamDetail>(_param);
	}
}
