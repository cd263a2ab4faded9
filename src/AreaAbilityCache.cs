/*
 * Keeps one static list of area ability entries that callers fill from parsed JSON, search by area
 * number and flatten into the character numbers currently set. The list is static, so every caller
 * shares it until Clear runs; the component only marks its object to survive scene loads.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;
using PRIROVEL.Engine;

public class AreaAbilityCache : MonoBehaviour 
{
	private static List<AreaAbilityClass> areaAbilityClass = new List<AreaAbilityClass>();

    private void Awake()
    {
        DontDestroyOnLoad(this);}

	// クリア
	public static void Clear()
	{
		areaAbilityClass.Clear();
	}
	
	// エリア削除
	public static bool Remove(int areaNo)
	{
		// Matching goes through AreaAbilityClass.Equals, which compares area numbers only, so a
		// new instance holding just the number finds the stored entry; List.Remove drops only the
		// first match.
		areaAbilityClass.Remove(new AreaAbilityClass(areaNo));
		return true;
	}

	// エリア追加
	public static void Add(AreaAbilityClass areaAbility)
	{
		areaAbilityClass.Add(areaAbility);
	}

	public static void Add(IList list)
	{
		if (list == null)
			return;
		
		// Each element must be a Dictionary<string, object>, or the foreach cast throws. Entries
		// are appended without a duplicate check, and a missing or non-list setting or unlock
		// leaves that list null.
		foreach (Dictionary<string, System.Object> temp in list)
		{
			int areaNo = JsonUtil.getIntValue(temp, "areaNo");
			// エリアリストを生成
			var area = new AreaAbilityClass(areaNo);
			if (temp.ContainsKey("setting"))
				area.SettingList = temp["setting"] as IList;
			if (temp.ContainsKey("unlock"))
				area.UnlockList = temp["unlock"] as IList;
			areaAbilityClass.Add(area);
		}
	}

	public static List<AreaAbilityClass> AreaAbilityClassList
	{
		get { return areaAbilityClass; }
	}

	// 現在装備中エリアリストを取得
	public static List<int> AreaAbilitySetList()
	{
		List<int> ret = new List<int>();
		foreach (AreaAbilityClass temp in areaAbilityClass)
		{
			if (temp.SettingList != null)
			{
				// Each element is unboxed as long before narrowing to int; settings [3, 5] and [7]
				// yield [3, 5, 7].
				foreach (long characterNo in temp.SettingList)
					ret.Add((int)characterNo);
			}
		}
		return ret;
	}
	
	// エリア数を取得
	public static int Count()
	{
		return areaAbilityClass.Count;
	}
	
	// 指定したエリアを取得
	public static AreaAbilityClass Find(int areaNo)
	{
		AreaAbilityClass ret = areaAbilityClass.Find(
			delegate (AreaAbilityClass areaAbility) { return areaAbility.AreaNo == areaNo; }
		);

		return ret;
	}

	// エリアの詳細マスターデータを取得
	static AreaAbilityDetail getAreaAbilityDetail(int id)
	{
		AreaAbilityDetail detail = null;

		Master master = SingletonBehaviour<Master>.Instance;
		if (master == null)
		{
			Debug.LogError("Master is not found.");
			return detail;
		}

		detail = master.FindEntity<AreaAbilityEntity>().Find(id);
		if (detail == null)
		{
			Debug.LogError("Detail error. Please check id : " + id);
			return detail;
		}
		return detail;
	}
}
