/*
 * Gacha display master table whose FindCollection passes its parameter to EntityBase's generic
 * query, typed as GachaDispDetail.
 */
using System.Collections.Generic;

// gacha disp master
public class GachaDispEntity : EntityBase
{
	public GachaDispEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public List<GachaDispDetail> FindCollection(string _param)
	{
		return FindCollection<GachaDispDetail>(_param);
	}
}
