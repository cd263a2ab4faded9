/*
 * Wraps the chain member master and passes FindCollection queries to the base class typed as
 * ChainMemberDetail.
 */
using System.Collections.Generic;

// chain member master
public class ChainMemberEntity : EntityBase
{
	public ChainMemberEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public List<ChainMemberDetail> FindCollection(string _param)
	{
		return FindCollection<ChainMemberDetail>(_param);
	}
}
