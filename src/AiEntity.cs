/*
 * Gives the AI master's records as AiDetail through EntityBase's generic FindCollection.
 */
using System.Collections.Generic;

// ai master
public class AiEntity : EntityBase
{
	public AiEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public List<AiDetail> FindCollection(string _param)
	{
		return FindCollection<AiDetail>(_param);
	}
}
