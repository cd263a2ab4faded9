/*
 * Returns evolution master rows as EvolutionDetail lists through the base class's generic
 * FindCollection.
 */
using System.Collections.Generic;

// evolution master
public class EvolutionEntity : EntityBase
{
	public EvolutionEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public List<EvolutionDetail> FindCollection(string _param)
	{
		return FindCollection<EvolutionDetail>(_param);
	}
}
