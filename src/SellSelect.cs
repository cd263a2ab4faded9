using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 売却画面の陣営トグル
/// Four toggles; one that is on hides the cards of its force (Sell.addData).
/// </summary>
public class SellSelect : MonoBehaviour
{
	public GameObject Toggle0;
	public GameObject Toggle1;
	public GameObject Toggle2;
	public GameObject Toggle3;

	// 陣営トグルの状態取得
	public bool[] GetToggleState()
	{
		// Unassigned or hidden toggles report false, so they filter nothing.
		bool[] isToggleState = new bool[4] { false, false, false, false };
		GameObject[] toggles = { Toggle0, Toggle1, Toggle2, Toggle3 };
		for (int i = 0; i < toggles.Length; ++i) {
			if (toggles[i] && toggles[i].activeSelf) {
				isToggleState[i] = toggles[i].GetComponentInParent<Toggle>().isOn;
			}
		}
		return isToggleState;
	}
}
