/*
 * Gives typed lookups over the WordDetail records that EntityBase builds from a master-data table.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIROVEL.Utility;

// キャラクター詳細
public class WordEntity : EntityBase
{
	public WordEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	/// <summary>
	/// Linear scan returning the first record whose WordNo equals _wordNo, or null.
	/// </summary>
	public WordDetail Find(int _wordNo)
	{
		WordDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			WordDetail cardDetail = detailList[i] as WordDetail;
			if (cardDetail.WordNo == _wordNo) 
			{
				ret = cardDetail;
				break;
			}
		}
		return ret;
	}

	public List<WordDetail> FindCollection(string _param)
	{
		return FindCollection<WordDetail>(_param);
	}
}
