/*
 * Typed access to the pvp async emission master: FindCollection passes the filter text to the base
 * generic FindCollection with PvpAsyncEmissionDetail as the record type.
 */
using System.Collections.Generic;

// pvp async emission master
public class PvpAsyncEmissionEntity : EntityBase
{
	public PvpAsyncEmissionEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public List<PvpAsyncEmissionDetail> FindCollection(string _param)
	{
		return FindCollection<PvpAsyncEmissionDetail>(_param);
	}
}
