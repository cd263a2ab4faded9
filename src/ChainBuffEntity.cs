/*
 * Wraps the chain buff master and passes FindCollection queries to the base class typed as
 * ChainBuffDetail.
 */
using System.Collections.Generic;

// chain buff master
public class ChainBuffEntity : EntityBase
{
	public ChainBuffEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public List<ChainBuffDetail> FindCollection(string _param)
	{
		return FindCollection<ChainBuffDetail>(_param);
	}
}
