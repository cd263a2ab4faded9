/*
 * Finds an episode master row by episode number with a linear scan of detailList.
 */
using System.Collections.Generic;

// episode master
public class EpisodeEntity : EntityBase
{
	public EpisodeEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public EpisodeDetail Find(int _episodeNo)
	{
		EpisodeDetail ret = null;
		// The first match wins; null is returned when no row has the number.
		for( int i = 0; i < detailList.Count; i++ )
		{
			EpisodeDetail detail = detailList[i] as EpisodeDetail;
			if( detail.EpisodeNo == _episodeNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
