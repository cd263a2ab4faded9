/*
 * Shows a list of buttons for choosing an item category. Open activates it, enables every assigned
 * button, then disables the one for the current category so it cannot be picked again, and plays
 * the window's scale animation when one is set.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemChangeViewList : MonoBehaviour
{
	//class setting
	public Button AllBtn;
	public Button EvolutionBtn;
	public Button AreaBonusBtn;
	public Button AnotherBtn;
	public WindowAnimation wa;

	/// <summary>
	/// The list stays hidden until Open is called.
	/// </summary>
	void Awake ()
	{
		this.gameObject.SetActive (false);
	}

	public void Open (ItemSelect.ItemChanged itemChange)
	{
		this.gameObject.SetActive (true);
		
		if (AllBtn) {
			AllBtn.interactable = true;
		}
		if (EvolutionBtn) {
			EvolutionBtn.interactable = true;
		}
		if (AreaBonusBtn) {
			AreaBonusBtn.interactable = true;
		}
		if (AnotherBtn) {
			AnotherBtn.interactable = true;
		}
		// Unassigned buttons are skipped, and an unlisted category leaves every button enabled.
		switch (itemChange) {
			
		case ItemSelect.ItemChanged.ALL:
			if (AllBtn) {
				AllBtn.interactable = false;
			}
			break;
		case ItemSelect.ItemChanged.EVOLUTION:
			if (EvolutionBtn) {
				EvolutionBtn.interactable = false;
			}
			break;
		case ItemSelect.ItemChanged.AREABONUS:
			if (AreaBonusBtn) {
				AreaBonusBtn.interactable = false;
			}
			break;
		case ItemSelect.ItemChanged.ANOTHER:
			if (AnotherBtn) {
				AnotherBtn.interactable = false;
			}
			break;
		default:
			break;
		} 

		if (wa) {
			wa.ScaleStartAnimation (null);
		}
	}

	public void Close ()
	{
		this.gameObject.SetActive (false);
	}
}
