/*
 * Wraps the drop master records and returns DropDetail lists through the base class's generic
 * FindCollection.
 */
using System.Collections.Generic;

// drop master
public class DropEntity : EntityBase
{
	public DropEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public List<DropDetail> FindCollection(string _param)
	{
		return FindCollection<DropDetail>(_param);
	}
}
