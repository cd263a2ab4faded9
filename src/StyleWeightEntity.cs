using System.Collections.Generic;

// style weight master
public class StyleWeightEntity : EntityBase
{
	public StyleWeightEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public List<StyleWeightDetail> FindCollection(string _param)
	{
		return FindCollection<StyleWeightDetail>(_param);
	}
}
