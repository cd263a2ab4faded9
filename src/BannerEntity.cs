/*
 * Gives banner records as BannerDetail through EntityBase's generic FindCollection with a
 * condition string.
 */
using System.Collections.Generic;

// banner master
public class BannerEntity : EntityBase
{
	public BannerEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public List<BannerDetail> FindCollection(string _param)
	{
		return FindCollection<BannerDetail>(_param);
	}
}
