/*
 * Holds one area's number together with its setting and unlock lists from server data. Equality
 * and the hash code use only the area number, which lets AreaAbilityCache find or remove entries
 * with a bare number; the copy constructor shares the same list references.
 */
using System;
using System.Collections;

public class AreaAbilityClass : IEquatable<AreaAbilityClass> {
	// プロパティ
	int areaNo;	
	public int AreaNo
	{
		get { return areaNo; }
		set { areaNo = value; }
	}

	IList settingList;	
	public IList SettingList
	{
		get { return settingList; }
		set { settingList = value; }
	}

	IList unlockList;	
	public IList UnlockList
	{
		get { return unlockList; }
		set { unlockList = value; }
	}

	// コンストラクタ(コピー)
	public AreaAbilityClass(AreaAbilityClass source)
	{
		this.areaNo = source.AreaNo;
		this.settingList = source.SettingList;
		this.unlockList = source.UnlockList;
	}

	public AreaAbilityClass(int areaNo)
	{
		this.areaNo = areaNo;
	}
	
	// 照合
	public bool Equals(AreaAbilityClass areaAbility)
	{
		return this.areaNo.Equals(areaAbility.AreaNo);
	}
	
	// 照合
	public override bool Equals(Object obj)
	{
		if (obj == null)
			return false;
		
		AreaAbilityClass areaAbilityObj = obj as AreaAbilityClass;
		if (areaAbilityObj == null)
			return false;
		else
			return Equals(areaAbilityObj);
	}
	
	// ハッシュ値を返す
	public override int GetHashCode()
	{
		return AreaNo.GetHashCode();
	}
}
