using System.Collections.Generic;

// card growth master (exp and growth rate per card level)
public class CardGrowthEntity : EntityBase
{
	public CardGrowthEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public List<CardGrowthDetail> FindCollection(string _param)
	{
		return FindCollection<CardGrowthDetail>(_param);
	}
}
