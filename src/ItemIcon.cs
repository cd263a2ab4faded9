/*
 * Fills one item row with its count, name and description. For emblem, fame point and ticket items
 * it also shows a jump button that calls into a shared Item component found in the scene, and for
 * other item types it hides that button. SetVisible switches the whole row on or off.
 */
using UnityEngine;
using UnityEngine.UI;

public class ItemIcon : MonoBehaviour {
    private const string resourceTag = "Item";
    public GameObject BaseObj = null;
    public GameObject btnObj = null;
    public Text itemName = null;
    public Text info = null;
    public Text cnt = null;
    public Text jump = null;
    public Button btn = null;
    public ItemFrame ItemFrame = null;

    /// <summary>
    /// Shared by all rows: Awake looks it up once and later rows reuse it. Unity's null check is
    /// false for a destroyed object, so a new lookup happens once the found Item is gone.
    /// </summary>
    private static Item itemScript = null;

    private void Awake() {
        // 画面シーンが変わっても次の生成まで
        // このスクリプトが持つ情報は使いまわしていたので参照を保存していた
        if (itemScript) {
            return;
        }

        GameObject itemObj = GameObject.Find("Item(Clone)");
        if (!itemObj) {
            return;
        }

        itemScript = itemObj.GetComponent<Item>();
    }

    public void SetParam(int itemNo, int itemCnt, string image, string _name, string _info, ItemSelect.ItemType itemType) {
        // Rows for numbers below 2000000 keep their prefab defaults; ItemSelect drops the same
        // range before queuing.
        if (itemNo < 2000000) {
            return;
        }

        // 情報を設定
        if (ItemFrame) {
            ItemFrame.SetItemFrame(itemNo, resourceTag, null);
        }

        if (cnt) {
            // Counts above 999 are capped in the label, so 1500 reads "999+" while 999 reads
            // "999".
            if (itemCnt > 999) {
                cnt.text = "999+";
            } else {
                cnt.text = itemCnt.ToString();
            }
        }
        if (itemName) {
            itemName.text = _name;
        }

        if (info) {
            info.text = _info;
        }

        if (!btnObj) {
            return;
        }

        if (itemType == ItemSelect.ItemType.EMBLEM_COM || itemType == ItemSelect.ItemType.EMBLEM_SCHOOL || itemType == ItemSelect.ItemType.EMBLEM_PRIVATE) {
            btnObj.SetActive(true);
            // Without the cached Item the button is still shown with its label but does nothing
            // when pressed.
            if (btn && itemScript) {
                btn.onClick.AddListener(() => { itemScript.PressedEvolutionScene(); });
            }
            if (jump) {
                jump.text = LocalizedString.Get("itemJumpEvolution");
            }
        } else if (itemType == ItemSelect.ItemType.FAME_PT) {
            btnObj.SetActive(true);
            if (btn && itemScript) {
                btn.onClick.AddListener(() => { itemScript.PressedAreaScene(); });
            }
            if (jump) {
                jump.text = LocalizedString.Get("itemJumpAreaBonus");
            }
        } else if (itemType == ItemSelect.ItemType.TICKET) {
            btnObj.SetActive(true);
            if (btn && itemScript) {
                btn.onClick.AddListener(() => { itemScript.PressedGachaScene(); });
            }
            if (jump) {
                jump.text = LocalizedString.Get("itemJumpGacha");
            }
        } else {
            btnObj.SetActive(false);
        }
    }

    public void SetVisible(bool isVisible) {
        if (BaseObj) {
            BaseObj.SetActive(isVisible);
        }
    }
}
