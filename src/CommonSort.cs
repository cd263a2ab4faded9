/*
 * Shows a sort-choice window on the scene's "Canvas" and reports the chosen index back through a
 * callback. Show creates a full-screen mask and a back button if they do not exist, then the
 * window itself. It greys the button at the current index and wires fifteen buttons to OnButton.
 * OnButton records the index and calls OnClose, which plays a sound, unloads the "Sort" resources,
 * passes the recorded index to the callback and destroys the window and mask. All state is static,
 * and Show does nothing while a window is open; getSortString turns an index into a field-name
 * string.
 */
using UnityEngine;
using PRIROVEL.Engine;
using System;
using UnityEngine.UI;
using UnityEngine.Events;

public class CommonSort : MonoBehaviour {
    public static string MergeBaseSortKey = "MergeBaseSort";
    public static string MergeMaterialSortKey = "MergeMaterialSort";
    public static string MergeBaseStyleSortKey = "MergeBaseStyleSort";
    public static string MergeMatStyleSortKey = "MergeMatStyleSort";
    public static string SetTeamSortKey = "SetTeamSort";
    public static string EvolutionSortKey = "EvolutionSort";
    public static string EvolutionStyleSortKey = "EvolutionStyleSort";
    public static string SellSortKey = "SellSort";
    public static string RoomBaseSortKey = "RoomBaseSort";
    public static string RoomStyleSortKey = "RoomStyleSort";
    /// <summary>
    /// sortType values for Show: CS_POS plays the position animation, and any other value, not only
    /// CS_SCALE, plays the scale animation.
    /// </summary>
    public static int CS_POS = 0;
    public static int CS_SCALE = 1;


    protected static GameObject CommonSortObject;
    protected static GameObject[] toggle;
    protected static GameObject maskObject;
    static GameObject ButtonBackPrefab;
    /// <summary>
    /// Number of sort buttons. Show looks up children ImageButtonBack0 to ImageButtonBack14 and
    /// text keys mergeSort0 to mergeSort14, and wires buttons 0 to 14 one by one; getSortString
    /// covers the same range, so all of these must change together.
    /// </summary>
    protected static int toggleMax = 15;
    /// <summary>
    /// Stored by Show and called by OnClose with the final index.
    /// </summary>
    protected static UnityAction<int> setCloseCall = null;

    /// <summary>
    /// Index of the selected sort: set from toggleNo in Show, replaced by OnButton, and passed to
    /// setCloseCall when the window closes.
    /// </summary>
    static int toggleNew = 0;

    /// <summary>
    /// Resets the selected index to 0; Show sets it again from its toggleNo argument.
    /// </summary>
    public static void init() {
        toggleNew = 0;
    }
    public static void Show(int sortType, int startX, int startY, int showX, int showY, int toggleNo, UnityAction<int> callAction, UnityAction openAction=null)
    {
        // Unity's bool conversion is false once the window has been destroyed, so a new window can
        // open only after OnClose or onDestroy. While one is open, the call changes nothing, not
        // even the callback.
        if (CommonSortObject) {
            return;
        }

        toggleNew = toggleNo;
        setCloseCall = callAction;
        GameObject rectCanvas = GameObject.Find("Canvas");
        // onDestroy destroys the mask, and Unity then compares it equal to null, so the mask and
        // back button are built again on the next Show.
        if (maskObject == null) {
            maskObject = GameObject.Instantiate(
            ResourceManager.Instance.Load("AllViewMask",
                                          typeof(GameObject),
                                          "Sort")) as GameObject;
            maskObject.transform.SetParent(rectCanvas.transform);
            maskObject.transform.localPosition = Vector3.zero;
            // Sizes the mask to the camera's width and height so it covers the whole view.
            maskObject.GetComponent<RectTransform>().sizeDelta = new Vector2(CameraUtil.Width,CameraUtil.Height);
            setBackButton();
        }
        CommonSortObject = GameObject.Instantiate(
            ResourceManager.Instance.Load("CommonSort",
                                          typeof(GameObject),
                                          "Sort")) as GameObject;
        CommonSortObject.transform.SetParent(rectCanvas.transform);
        CommonSortObject.GetComponent<WindowAnimation>().StartPosition = new Vector3(startX, startY, 0);
        CommonSortObject.GetComponent<WindowAnimation>().ShowPosition = new Vector3(showX, showY, 0);
        if (sortType == CS_POS) {
            CommonSortObject.GetComponent<WindowAnimation>().PosStartAnimation(openAction);
        }
        else {
            CommonSortObject.GetComponent<WindowAnimation>().ScaleStartAnimation(openAction);
        }
        // The OK button closes without changing the index, so the callback receives the toggleNo
        // that Show was given.
        GameObject close = CommonSortObject.transform.FindChild("ImageSortBg/ImageButtonOkBack/Button").gameObject;
        close.GetComponent<Button>().onClick.AddListener(() => OnClose());

        toggle = new GameObject[toggleMax];
        for (int i = 0; i < toggle.Length; i++)
        {
            toggle[i] = CommonSortObject.transform.Find("ImageSortBg/ImageButtonBack"+i+"/Button").gameObject;
			Color col = Color.white;
			// The current selection is tinted gray, the rest white.
			if (i == toggleNew) {
				col = Color.gray;
			}
            toggle[i].GetComponent<Image>().color=col;
            // The label is found by a scene-wide path search and filled from the localized key
            // mergeSort plus the index, e.g. mergeSort3 for button 3.
            GameObject.Find("ImageSortBg/ImageButtonBack"+i+"/Button/Text").GetComponent<Text>().text = LocalizedString.Get("mergeSort" + i);
        }

        // Each listener captures a literal index, so button i always reports i.
        toggle[0].GetComponent<Button>().onClick.AddListener(() => OnButton(0));
        toggle[1].GetComponent<Button>().onClick.AddListener(() => OnButton(1));
        toggle[2].GetComponent<Button>().onClick.AddListener(() => OnButton(2));
        toggle[3].GetComponent<Button>().onClick.AddListener(() => OnButton(3));
        toggle[4].GetComponent<Button>().onClick.AddListener(() => OnButton(4));
        toggle[5].GetComponent<Button>().onClick.AddListener(() => OnButton(5));
        toggle[6].GetComponent<Button>().onClick.AddListener(() => OnButton(6));
        toggle[7].GetComponent<Button>().onClick.AddListener(() => OnButton(7));
        toggle[8].GetComponent<Button>().onClick.AddListener(() => OnButton(8));
        toggle[9].GetComponent<Button>().onClick.AddListener(() => OnButton(9));
        toggle[10].GetComponent<Button>().onClick.AddListener(() => OnButton(10));
        toggle[11].GetComponent<Button>().onClick.AddListener(() => OnButton(11));
        toggle[12].GetComponent<Button>().onClick.AddListener(() => OnButton(12));
        toggle[13].GetComponent<Button>().onClick.AddListener(() => OnButton(13));
        toggle[14].GetComponent<Button>().onClick.AddListener(()=>OnButton(14));
    }
    /// <summary>
    /// Maps a sort index to the name of the field to sort by. Index 9 gives "Potential", and any
    /// value outside 0 to 14 falls back to "Force", the same as 0.
    /// </summary>
    public static string getSortString(int selectedNum) {
        string sortValue = "Force";    //　指定なし
        switch (selectedNum) {
            case 0:
                sortValue = "Force";    //　戦力
                break;
            case 1:
                sortValue = "RareNow";  //　RARE
                break;
            case 2:
                sortValue = "CardLevel";    //　Lv
                break;
            case 3:
                sortValue = "Group";    //　グループ
                break;
            case 4:
                sortValue = "CreateDate";   //　入手順
                break;
            case 5:
                sortValue = "LimitBreak";   //　限界突破
                break;
            case 6:
                sortValue = "Atk";  //　攻撃力
                break;
            case 7:
                sortValue = "Hp";   //　体力
                break;
            case 8:
                sortValue = "Recover";  //　回復力
                break;
            case 9:
                sortValue = "Potential";
                break;
            case 10:
                sortValue = "MaxPotential";
                break;
            case 11:
                sortValue = "Price";    //　売値
                break;
            case 12:
                sortValue = "Style";
                break;
            case 13:
                sortValue = "Special";  //　スペシャル
                break;
            case 14:
                sortValue = "Favorite"; //　お気に入り
                break;
        }
        return sortValue;
    }
    /// <summary>
    /// Records the choice before OnClose so the callback receives it.
    /// </summary>
    public static void OnButton(int index) {
        toggleNew = index;
        OnClose();
    }
    public static bool CheckEnable()
    {
        if (CommonSortObject) return true;
        return false;
    }
    /// <summary>
    /// Also reached from the back button and the OK button. The sound, back-button destruction and
    /// resource unload run on every call; the callback and window destruction run only while a
    /// window exists.
    /// </summary>
    public static void OnClose() {
        playSe();
        UnityEngine.Object.Destroy(ButtonBackPrefab);
        if (ResourceManager.Instance != null) {
            ResourceManager.Instance.Unload("Sort");
        }
        if (CommonSortObject != null) {
            if (setCloseCall != null) {
                setCloseCall(toggleNew);
            }
            onDestroy();
        }
    }

    /// <summary>
    /// Destroys the window and mask but not the back button, which OnClose removes itself.
    /// </summary>
    public static void onDestroy() {
        UnityEngine.Object.Destroy(CommonSortObject);
        UnityEngine.Object.Destroy(maskObject);
    }

    static void playSe() {
        SoundManager.Play(275);
    }
    /// <summary>
    /// Creates the back button under the Canvas; Show calls this only when it creates a new mask.
    /// </summary>
    public static void setBackButton() {
        GameObject rectCanvas = GameObject.Find("Canvas");
        GameObject PArent = rectCanvas;
        ButtonBackPrefab = GameObject.Instantiate(ResourceManager.Instance.Load("ButtonBack",
                                      typeof(GameObject),
                                      "Sort")) as GameObject;
        ButtonBackPrefab.transform.SetParent(PArent.transform);
        // Subtracting the prefab's anchoredPosition from its local position cancels that offset,
        // and the next line then moves the button 40 units right and 40 up from that point.
        Vector3 tmpCorrect = ButtonBackPrefab.GetComponent<RectTransform>().anchoredPosition;
        ButtonBackPrefab.transform.localPosition -= tmpCorrect;
        ButtonBackPrefab.transform.localPosition += new Vector3(40, 40, 0);
        ButtonBackPrefab.name = "ButtonBack";
        // GetComponentInParent checks the object itself before its parents; clicking the button
        // closes the window in the same way as the OK button.
        ButtonBackPrefab.GetComponentInParent<Button>().onClick.AddListener(() => OnClose());

    }
}
