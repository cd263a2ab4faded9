/*
 * Marquee master table; a typed wrapper that returns MarqueeDetail rows for a filter string.
 */
using System.Collections.Generic;

// marquee master
public class MarqueeEntity : EntityBase
{
	public MarqueeEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public List<MarqueeDetail> FindCollection(string _param)
	{
		return FindCollection<MarqueeDetail>(_param);
	}
}
