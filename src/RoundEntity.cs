using System.Collections.Generic;

// round master
public class RoundEntity : EntityBase
{
	public RoundEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public List<RoundDetail> FindCollection(string _param)
	{
		return FindCollection<RoundDetail>(_param);
	}
}
