/*
 * Builds a filtered, scrolling list of owned items. SetItemIcon reads the item cache, keeps
 * entries matching the current category (and, for the emblem category, the sort toggles) and
 * queues them. Update then instantiates one ItemIcon per paced step under the scroll panel and
 * hides rows far from the vertical origin. The category buttons set selectNo, refresh the label,
 * close the category picker and rebuild the queue. The select button is disabled while the picker
 * is open and re-enabled by each rebuild.
 */
using PRIROVEL.Engine;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ItemSelect : MonoBehaviour {
    //-------------------------------------------------------
    //管理用
    //-------------------------------------------------------
    public enum ItemChanged {
        ALL = 0,
        EVOLUTION = 1,
        AREABONUS = 2,
        ANOTHER = 3,
        MAX,
    };
    public enum ItemType {
        NON = 0,
        ZENI = 1,
        EXP = 2,
        OTOKOGI = 3,
        EMBLEM_COM = 4,
        EMBLEM_SCHOOL = 5,
        EMBLEM_PRIVATE = 6,
        FAME_PT = 7,
        TICKET = 8,
        MAX
    };

    private string[] changeList = new string[] { "すべて", "V進化", "地区ボーナス", "その他" };
    private const string resourceTag = "Item";

    public GameObject NonItemTextImage = null;
    public GameObject BlackMask = null;
    public Text Title = null;
    public Text itemSelectText = null;
    public Text NonItemText = null;
    public Button itemSelectButton = null;
    public ItemSort itemSortScript = null;
    public ItemChangeViewList ChangeScript = null;

    private ComWindowAnimation startAnm = null;
    private GameObject ScrollBase = null;

    /// <summary>
    /// Starts as ALL, the enum's default, so the first list built in Awake shows every category.
    /// </summary>
    private ItemSelect.ItemChanged selectNo;

    private struct ItemIconInfo {
        public GameObject obj;
        public ItemIcon script;
    }
    private List<ItemIconInfo> itemIconInfos;

    private struct LoadReserve {
        public int itemNo;
        public int itemCnt;
        public string imageName;
        public string name;
        public string info;
        public ItemSelect.ItemType itemType;
    }
    /// <summary>
    /// Items waiting to become icons, consumed from the front by Update; loadWait counts Update
    /// calls until the next one.
    /// </summary>
    private List<LoadReserve> loadReserve;
    private int loadWait;

    //-------------------------------------------------------
    //実処理
    //-------------------------------------------------------
    public void Awake() {
        loadReserve = new List<LoadReserve>();
        // The path must exist under this object, since the chained .gameObject needs a found
        // transform and all icons are parented to it.
        ScrollBase = gameObject.transform.Find("ImageBgMask/BgBase2/SelectBase/HelperListBase/ImageScrollView/ScrollRect/PanelBase").gameObject;
        itemIconInfos = new List<ItemIconInfo>();

        // Only queues the items; the icons themselves appear later, from Update.
        SetItemIcon();

        if (itemSelectText && (int)selectNo < (int)ItemChanged.MAX) {
            itemSelectText.text = changeList[(int)selectNo];
        }

        if (Title) {
            Title.text = LocalizedString.Get("itemTitle");
        }

        if (NonItemText) {
            NonItemText.text = LocalizedString.Get("itemNoItem");
        }

        startAnm = GetComponent<ComWindowAnimation>();

        if (BlackMask) {
            BlackMask.SetActive(false);
        }
    }

    public void Update() {
        if (loadReserve.Count > 0) {
            // After each icon loadWait is 10, so the next icon comes on the 11th Update. The very
            // first icon waits nothing because loadWait starts at 0, but after a rebuild the
            // countdown left over from before still runs.
            if (loadWait == 0) {
                // アイコン生成
                ResourceManager loadmgr = SingletonBehaviour<ResourceManager>.Instance;
                Object OBJ = loadmgr.Load("ItemIcon", typeof(GameObject), resourceTag);
                GameObject obj = Instantiate(OBJ) as GameObject;
                if (obj) {
                    ItemIcon script = obj.GetComponent<ItemIcon>();
                    if (script) {
                        ItemIconInfo info;
                        info.obj = obj;
                        info.script = script;

                        obj.transform.SetParent(ScrollBase.transform);
                        script.SetParam(loadReserve[0].itemNo, loadReserve[0].itemCnt, loadReserve[0].imageName, loadReserve[0].name, loadReserve[0].info, loadReserve[0].itemType);
                        itemIconInfos.Add(info);
                    }
                }
                // キューを解放
                loadReserve.RemoveAt(0);
                loadWait = 10;
            } else {
                loadWait--;
            }
        }

        // 画面外要素を非表示にし、パフォーマンス向上を狙う
        foreach (ItemIconInfo info in itemIconInfos) {
            // Rows more than 500 world units above or below y = 0 are hidden, and every created
            // row is rechecked each frame.
            if (Mathf.Abs(info.obj.transform.position.y) < 500) {
                info.script.SetVisible(true);
            } else {
                info.script.SetVisible(false);
            }
        }
    }

    public void OnEnable() {
        if (startAnm) {
            startAnm.StartInAnimation(null);
        }
    }

    public void PressedToggleBtn() {
        SoundManager.Play(275);
        SetItemIcon();
    }

    // Changeボタン押された時にアイテムリスト変更に変更
    public void PressedChangeBtn() {
        SoundManager.Play(275);
        if (ChangeScript) {
            if (BlackMask) {
                BlackMask.SetActive(true);
            }
            // The picker opens on the current selection. The mask and the disabled select button
            // stay until a category press closes the picker through ChangeViewItemList and
            // SetItemIcon re-enables the button.
            ChangeScript.Open(selectNo);
        }
        if (itemSelectButton) {
            itemSelectButton.interactable = false;
        }
    }

    // 「すべて」ボタンが押された時に実行
    public void PressedAllBtn() {
        SoundManager.Play(275);
        // selectNo must be set before ChangeViewItemList, which uses it for both the label and the
        // filter.
        selectNo = ItemSelect.ItemChanged.ALL;
        ChangeViewItemList();
        if (itemSortScript) {
            itemSortScript.SetView(false);
        }
    }

    // 「V進化」ボタンが押された時に実行
    public void PressedVEvolutionBtn() {
        SoundManager.Play(275);
        selectNo = ItemSelect.ItemChanged.EVOLUTION;
        ChangeViewItemList();
        if (itemSortScript) {
            // The toggles are shown only after the rebuild. Coming from another category,
            // GetToggleState therefore still sees them inactive and returns all false, so nothing
            // is filtered until PressedToggleBtn rebuilds.
            itemSortScript.SetView(true);
        }
    }

    // 「地区ボーナス」ボタンが押された時に実行
    public void PressedAreaBonusBtn() {
        SoundManager.Play(275);
        selectNo = ItemSelect.ItemChanged.AREABONUS;
        ChangeViewItemList();
        if (itemSortScript) {
            itemSortScript.SetView(false);
        }
    }

    // 「その他」ボタンが押された時に実行
    public void PressedAnotherBtn() {
        SoundManager.Play(275);
        selectNo = ItemSelect.ItemChanged.ANOTHER;
        ChangeViewItemList();
        if (itemSortScript) {
            itemSortScript.SetView(false);
        }
    }

    // 所持アイテムならicon表示
    private void SetItemIcon() {
        // Rows follow ItemChanged order. ALL holds every listed type, and each of the other three
        // rows is a subset of it.
        ItemType[][] typeList = new ItemType[][]
            {
                new ItemType[] {ItemType.TICKET,ItemType.EMBLEM_COM,ItemType.EMBLEM_SCHOOL,ItemType.EMBLEM_PRIVATE,ItemType.FAME_PT},
                new ItemType[] {ItemType.EMBLEM_COM,ItemType.EMBLEM_SCHOOL,ItemType.EMBLEM_PRIVATE },
                new ItemType[] {ItemType.FAME_PT},
                new ItemType[] {ItemType.TICKET}
            };
        // GetToggleState also returns five entries, so the indexes 0 to 4 used below stay in
        // range.
        bool[] isToggleState = new bool[5];
        if (selectNo == ItemSelect.ItemChanged.EVOLUTION && itemSortScript) {
            isToggleState = itemSortScript.GetToggleState();
        }
        // 既存のものをすべて破棄
        foreach (ItemIconInfo info in itemIconInfos) {
            Destroy(info.obj);
        }
        itemIconInfos.Clear();
        // ロード予約キューを解放
        loadReserve.Clear();

        // 表示を切り替える
        foreach (KeyValuePair<int, ItemClass> pair in ItemCache.Items) {
            // Entries below 2000000, without a detail record, or with a zero count are never
            // queued.
            if (pair.Value.ItemNo < 2000000) {
                continue;
            }

            if (pair.Value.Detail == null) {
                continue;
            }

            if (pair.Value.ItemCnt == 0) {
                continue;
            }

            bool typeCheck = false;
            int type;
            // A Detail.Type that matches no type in the selected row is left out; this includes
            // NON, ZENI, EXP and OTOKOGI in every category.
            ItemType[] itemTypes = typeList[(int)selectNo];
            for (int i = 0; i < itemTypes.Length; i++) {
                type = (int)itemTypes[i];
                if (type == pair.Value.Detail.Type) {
                    typeCheck = true;
                    break;
                }
            }

            if (!typeCheck) {
                continue;
            }

            //V進化のエンブレムのsortingCheck
            if (selectNo == ItemChanged.EVOLUTION) {
                // Each toggle hides one ForceNo group. ForceNo 1 to 3 map to toggles 0 to 2,
                // ForceNo 4 and above map to toggle 3, and ForceNo 0 shares toggle 4 with every
                // EMBLEM_COM item. For example, a school emblem with ForceNo 2 is skipped while
                // toggle 1 is on, and a negative ForceNo is never skipped.
                if (pair.Value.Detail.Type == (int)ItemType.EMBLEM_SCHOOL || pair.Value.Detail.Type == (int)ItemType.EMBLEM_PRIVATE) {
                    if (0 == pair.Value.Detail.ForceNo && isToggleState[4]) {
                        continue;
                    } else if (1 == pair.Value.Detail.ForceNo && isToggleState[0]) {
                        continue;
                    } else if (2 == pair.Value.Detail.ForceNo && isToggleState[1]) {
                        continue;
                    } else if (3 == pair.Value.Detail.ForceNo && isToggleState[2]) {
                        continue;
                    } else if (4 <= pair.Value.Detail.ForceNo && isToggleState[3]) {
                        continue;
                    }
                } else if (pair.Value.Detail.Type == (int)ItemType.EMBLEM_COM) {
                    if (isToggleState[4]) {
                        continue;
                    }
                }
            }

            // ロード予約
            if (loadReserve != null) {
                LoadReserve reserve;
                reserve.itemNo = pair.Value.ItemNo;
                reserve.itemCnt = pair.Value.ItemCnt;
                reserve.imageName = pair.Value.Detail.ImageName;
                reserve.name = pair.Value.Detail.Name;
                reserve.info = pair.Value.Detail.Info;
                reserve.itemType = (ItemType)pair.Value.Detail.Type;
                loadReserve.Add(reserve);
            }
        }

        if (itemSelectButton) {
            itemSelectButton.interactable = true;
        }

        // With nothing queued the empty notice shows. Under ALL the category button is also
        // disabled, since every other category is a subset of ALL and would be empty too.
        if (loadReserve.Count == 0) {
            if (NonItemTextImage) {
                NonItemTextImage.SetActive(true);
            }
            if (selectNo == ItemChanged.ALL
              && itemSelectButton) {
                itemSelectButton.interactable = false;
            }
        } else {
            if (NonItemTextImage) {
                NonItemTextImage.SetActive(false);
            }
        }
    }

    private void ChangeViewItemList() {
        if (itemSelectText && (int)selectNo < (int)ItemChanged.MAX) {
            itemSelectText.text = changeList[(int)selectNo];
        }

        if (ChangeScript) {
            if (BlackMask) {
                BlackMask.SetActive(false);
            }
            ChangeScript.Close();
        }

        SetItemIcon();
    }
}
