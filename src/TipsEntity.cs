using System.Collections.Generic;

// tips master
public class TipsEntity : EntityBase
{
	public TipsEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public List<TipsDetail> FindCollection(string _param)
	{
		return FindCollection<TipsDetail>(_param);
	}
}
