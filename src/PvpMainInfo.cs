/*
 * Shows the player's standing before PvP matching. SetParamMonthly shows monthly grade and medal
 * count; SetParamEvent shows event rank and points. Each call switches between the monthly and
 * event groups and shows the red or blue progress bar sized by percentage. It also writes the
 * next-reward value and hands the reward item to PvpRewardItem. Awake starts in the monthly layout
 * and locates the next-reward text by child path.
 */
using UnityEngine;
using UnityEngine.UI;

public class PvpMainInfo : MonoBehaviour {

    public GameObject MonthlyObj;
    public GameObject EventObj;

    public GameObject ColorRed;
    public GameObject ColorBlue;

    public Text MonthlyGrade;
    public Text MonthlyPt;
    public Text EventRank;
    public Text EventPt;
    public Text UnitTxt;

    public PvpRewardItem PvpRewardItem;

    /// <summary>
    /// Next-reward label, shared by both layouts and found at runtime rather than assigned in the
    /// inspector.
    /// </summary>
    Text next;

    void Awake()
    {
        // The child at this path is expected to exist; its Text then receives _next in both
        // SetParam methods.
        GameObject nextObj = transform.Find("GradeInfoBase/NextReward").gameObject;
        if (nextObj)
        {
            next = nextObj.GetComponent<Text>();
        }
        if (MonthlyObj)
        {
            MonthlyObj.SetActive(true);
        }
        if (UnitTxt)
        {
            UnitTxt.enabled = true;
        }
        if (EventObj)
        {
            EventObj.SetActive(false);
        }
        if (ColorRed)
        {
            ColorRed.SetActive(true);
        }
        if (ColorBlue)
        {
            ColorBlue.SetActive(false);
        }
    }

    /// <summary>
    /// ノーマルシーンのマッチングに入る前に
    /// </summary>
    public void SetParamMonthly(int grade, int star, int _next, float percentage, int itemNo, int itemCnt)
    {
        // Switches to the monthly layout every call, so the screen can go back and forth between
        // modes.
        if (MonthlyObj)
        {
            MonthlyObj.SetActive(true);
        }
        if (UnitTxt)
        {
            UnitTxt.enabled = true;
        }
        if (EventObj)
        {
            EventObj.SetActive(false);
        }

        if (ColorRed)
        {
            ColorRed.SetActive(true);
            RectTransform rect = ColorRed.GetComponent<RectTransform>();
            if (rect)
            {
                // Bar width is 330 times percentage at a fixed height of 4. For example, 0.5 gives
                // 165 and 1 gives the full 330.
                rect.sizeDelta = new Vector2(330 * percentage, 4);
            }
        }
        if (ColorBlue)
        {
            ColorBlue.SetActive(false);
        }

        if (MonthlyGrade)
        {
            if(grade < 100)
            {
                MonthlyGrade.text = grade.ToString();
            }
            else
            {
                MonthlyGrade.text = grade.ToString();
            }
        }
        if (MonthlyPt)
        {
            MonthlyPt.text = LocalizedString.Get("pvpRankingMedal");
            // Appends the medal count and a counter suffix after the localized label.
            MonthlyPt.text = MonthlyPt.text + " " + star.ToString() + "個";
        }
        if (next)
        {
            next.text = _next.ToString();
        }
        if (PvpRewardItem)
        {
            PvpRewardItem.SetItem(itemNo, itemCnt);
        }
    }

    /// <summary>
    /// イベントシーンのマッチングに入る前に
    /// </summary>
    public void SetParamEvent(int rank, int point, int _next, float percentage, int itemNo, int itemCnt)
    {
        if (MonthlyObj)
        {
            MonthlyObj.SetActive(false);
        }
        if (UnitTxt)
        {
            UnitTxt.enabled = false;
        }
        if (EventObj)
        {
            EventObj.SetActive(true);
        }

        if (ColorRed)
        {
            ColorRed.SetActive(false);
        }
        if (ColorBlue)
        {
            ColorBlue.SetActive(true);
            RectTransform rect = ColorBlue.GetComponent<RectTransform>();
            if (rect)
            {
                // The event bar uses the same 330-unit scale as the monthly bar.
                rect.sizeDelta = new Vector2(330 * percentage, 4);
            }
        }

        if (EventRank)
        {
            // A rank of 0 means the player has not taken part, so a fixed label is shown instead
            // of a number.
            if (rank != 0)
            {
                EventRank.text = rank.ToString();
            }
            else
            {
                EventRank.text = "未参加";
            }
        }
        if (EventPt)
        {
            EventPt.text = LocalizedString.Get("pvpRankingEventPoint");
            EventPt.text = EventPt.text + " " + point.ToString();
        }
        if (next)
        {
            next.text = _next.ToString();
        }
        if (PvpRewardItem)
        {
            PvpRewardItem.SetItem(itemNo, itemCnt);
        }
    }
}
