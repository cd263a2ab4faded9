/*
 * Fills one required-item tile with an icon and a name above an owned/needed count, and dims the
 * tile when too few are owned.
 */
using UnityEngine;
using UnityEngine.UI;

public class AAItemDetail : MonoBehaviour {

	public Image Gray;
	public Text ItemCntText;
	public ItemFrame ItemFrame;	// アイテム枠

	public void setItemDetail(int itemCnt, int itemNeedCnt, int itemNo, string _name) {
		if (this.ItemFrame) {
			this.ItemFrame.SetItemFrame (itemNo, "tagItem");
		}
		if (ItemCntText) {
			string displayText = _name + "\n" + itemCnt + "/" + itemNeedCnt;
			ItemCntText.text = displayText;
		}
		// Owning fewer than needed, such as 2/5, grays the tile and text; 5/5 or more shows it in
		// plain white.
		if (itemCnt < itemNeedCnt) {
			if (Gray) {
				Gray.enabled = true;
			}
			if (ItemCntText) {
				ItemCntText.color = new Color (95.0f / 255.0f, 95.0f / 255.0f, 95.0f / 255.0f);
			}
        } else {
			if (Gray) {
				Gray.enabled = false;
			}
			if (ItemCntText) {
				ItemCntText.color = new Color (1.0f, 1.0f, 1.0f);
			}
		}
	}
}
