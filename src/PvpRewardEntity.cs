/*
 * Wraps the base generic FindCollection so callers get PvpRewardDetail records without naming the
 * type.
 */
using System.Collections.Generic;

// pvp reward master
public class PvpRewardEntity : EntityBase
{
	public PvpRewardEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public List<PvpRewardDetail> FindCollection(string _param)
	{
		return FindCollection<PvpRewardDetail>(_param);
	}
}
