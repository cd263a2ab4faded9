/*
 * General map event master table, with a lookup by number and collection queries passed on to the
 * base class.
 */
using System.Collections.Generic;

// mapevent general master
public class MapeventGeneralEntity : EntityBase
{
	public MapeventGeneralEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	/// <summary>
	/// Scans in order and returns the first match, or null.
	/// </summary>
	public MapeventGeneralDetail Find(int _mapeventGeneralNo)
	{
		MapeventGeneralDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			MapeventGeneralDetail detail = detailList[i] as MapeventGeneralDetail;
			if( detail.MapeventGeneralNo == _mapeventGeneralNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}

	/// <summary>
	/// Calls the generic base FindCollection with the detail type fixed.
	/// </summary>
	public List<MapeventGeneralDetail> FindCollection(string _param)
	{
		return FindCollection<MapeventGeneralDetail>(_param);
	}
}
