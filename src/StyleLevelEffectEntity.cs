using System.Collections.Generic;

// style level effect master
public class StyleLevelEffectEntity : EntityBase
{
	public StyleLevelEffectEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public List<StyleLevelEffectDetail> FindCollection(string _param)
	{
		return FindCollection<StyleLevelEffectDetail>(_param);
	}
}
