/// <summary>
/// Shows or hides five emblem filter toggles and reports which of them are on. A hidden or
/// unassigned toggle always reads as off, and Awake starts with all five hidden.
/// </summary>
public class ItemSort : UnityEngine.MonoBehaviour {
    public UnityEngine.GameObject Toggle0;
    public UnityEngine.GameObject Toggle1;
    public UnityEngine.GameObject Toggle2;
    public UnityEngine.GameObject Toggle3;
    public UnityEngine.GameObject Toggle4;

    private void Awake() {
        SetView(false);
    }

    // エンブレムトグルの状態取得
    public bool[] GetToggleState() {
        // Index n follows field Toggle n. Each Toggle component is taken from that object or from
        // its nearest parent that holds one.
        bool[] isToggleState = new bool[5] { false, false, false, false, false };
        if (Toggle0 && Toggle0.activeSelf) {
            isToggleState[0] = Toggle0.GetComponentInParent<UnityEngine.UI.Toggle>().isOn;
        }
        if (Toggle1 && Toggle1.activeSelf) {
            isToggleState[1] = Toggle1.GetComponentInParent<UnityEngine.UI.Toggle>().isOn;
        }
        if (Toggle2 && Toggle2.activeSelf) {
            isToggleState[2] = Toggle2.GetComponentInParent<UnityEngine.UI.Toggle>().isOn;
        }
        if (Toggle3 && Toggle3.activeSelf) {
            isToggleState[3] = Toggle3.GetComponentInParent<UnityEngine.UI.Toggle>().isOn;
        }
        if (Toggle4 && Toggle4.activeSelf) {
            isToggleState[4] = Toggle4.GetComponentInParent<UnityEngine.UI.Toggle>().isOn;
        }
        return isToggleState;
    }

    // 表示制御
    public void SetView(bool isView) {
        // Unassigned fields are skipped, so a partial setup switches only the toggles that are
        // set.
        if (Toggle0) { Toggle0.SetActive(isView); }
        if (Toggle1) { Toggle1.SetActive(isView); }
        if (Toggle2) { Toggle2.SetActive(isView); }
        if (Toggle3) { Toggle3.SetActive(isView); }
        if (Toggle4) { Toggle4.SetActive(isView); }
    }
}
