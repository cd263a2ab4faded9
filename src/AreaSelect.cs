/*
 * Wires the area buttons to the master's areas in order, enabling only areas with an unlocked
 * location. A press is passed on to AreaAbilityTop, and the chosen area number is kept for
 * GetAreaNo, reset to 0 on each enable.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// エリアアビリティのエリア選択画面.
/// エリアのボタン(areaButtons, マスタのエリア順)を押すとそのエリアを選び、AreaAbilityTop にアビリティ編集を開かせる.
/// 解放された拠点が1つも無いエリアは押せない.
/// </summary>
public class AreaSelect : MonoBehaviour
{
	/// <summary>
	/// エリアのボタン(AreaEntity の順).
	/// </summary>
	public Button[] areaButtons;

	private int selectAreaNo = 0;

	/// <summary>
	/// 選んだエリア(選んでいなければ0).
	/// </summary>
	public int GetAreaNo()
	{
		return selectAreaNo;
	}

	private void OnEnable()
	{
		// Runs before Start on the first enable and again on every later one, so a reopened screen
		// reports no area until a button is pressed.
		selectAreaNo = 0;
	}

	private void Start()
	{
		if (areaButtons == null)
		{
			return;
		}
		List<AreaDetail> areaList = SingletonBehaviour<Master>.Instance.FindEntity<AreaEntity>().FindCollection("areaNo > 0");
		for (int i = 0; i < areaButtons.Length; i++)
		{
			Button button = areaButtons[i];
			if (button == null)
			{
				continue;
			}
			// Buttons beyond the area count are hidden: with 5 buttons and 3 areas, buttons 3 and
			// 4 are turned off.
			if (i >= areaList.Count)
			{
				button.gameObject.SetActive(false);
				continue;
			}
			// Copied to a local so each listener keeps its own area instead of sharing the loop
			// variable.
			int areaNo = areaList[i].AreaNo;
			button.interactable = isUnlockArea(areaNo);
			button.onClick.AddListener(() => { selectArea(areaNo); });
		}
	}

	/// <summary>
	/// 解放された拠点があるか.
	/// </summary>
	private static bool isUnlockArea(int _areaNo)
	{
		foreach (LocationUnlockState state in FieldMapLocationInfo.GetLocationStateList(_areaNo).Values)
		{
			// An area with no location states returns false, so its button stays disabled.
			if (state != LocationUnlockState.Lock)
			{
				return true;
			}
		}
		return false;
	}

	private void selectArea(int _areaNo)
	{
		selectAreaNo = _areaNo;
		// The nearest parent AreaAbilityTop is preferred, then any in the scene; without one, only
		// the selection is stored.
		AreaAbilityTop top = GetComponentInParent<AreaAbilityTop>();
		if (top == null)
		{
			top = FindObjectOfType<AreaAbilityTop>();
		}
		if (top != null)
		{
			top.ChangeAreaAbilitySelect();
		}
	}
}
