using System.Collections.Generic;

// special attack master
public class SpecialAttackEntity : EntityBase
{
	public SpecialAttackEntity(Dictionary<string, object> _recodeInfo) : base(_recodeInfo)
	{
	}

	public SpecialAttackDetail Find(int _specialAttackNo)
	{
		SpecialAttackDetail ret = null;
		for( int i = 0; i < detailList.Count; i++ )
		{
			SpecialAttackDetail detail = detailList[i] as SpecialAttackDetail;
			if( detail.SpecialAttackNo == _specialAttackNo )
			{
				ret = detail;
				break;
			}
		}
		return ret;
	}
}
