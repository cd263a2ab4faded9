/*
 * Pop-up picker with three buttons for switching the PvP ranking type. Open rebinds each button's
 * click to the callback it is given, labels the buttons with the three types other than the one
 * passed in, and then plays the window animation. Close only hides the picker. The RankType enum
 * declared here is what PvpRanking and PvpRankingTeam switch on, and its value plus one is what
 * PvpRanking sends to the server.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

public class PvpRankingChangeViewList : MonoBehaviour
{
    /// <summary>
    /// Values start at 0 and follow the order point, win, winning streak, damage, which is also the
    /// order the picker buttons use.
    /// </summary>
    public enum RankType
    {
        POINT = 0,
        WIN,
        WINNING,
        DAMAGE,
        MAX
    }

    public Button Button1;
    public Button Button2;
    public Button Button3;

    public Text Btn1Text;
    public Text Btn2Text;
    public Text Btn3Text;

    public WindowAnimation wa;

	private void Awake()
    {
        // Starts hidden, so the picker appears only through Open.
        gameObject.SetActive(false);
    }

    /// <summary>
    /// ウィンドウを開く
    /// </summary>
    public void Open(RankType pvpRankingType, UnityAction btn1Action, UnityAction btn2Action, UnityAction btn3Action, bool isEvent)
    {
        gameObject.SetActive(true);

        // ボタン設定.
        if (Button1)
        {
            // Earlier listeners are removed first because Open runs every time the picker is
            // shown. Without this, one click would fire the callbacks from every previous opening.
            Button1.onClick.RemoveAllListeners();
            Button1.onClick.AddListener(delegate () { btn1Action(); });
        }

        if (Button2)
        {
            Button2.onClick.RemoveAllListeners();
            Button2.onClick.AddListener(delegate () { btn2Action(); });
        }

        if (Button3)
        {
            Button3.onClick.RemoveAllListeners();
            Button3.onClick.AddListener(delegate () { btn3Action(); });
        }

        // Labels must match the callback order PvpRanking passes: the remaining types in the order
        // point, win, winning streak, damage. Example: for WIN, button 1 is point, button 2
        // winning streak and button 3 damage.
        switch (pvpRankingType)
        {
            case RankType.POINT:
                if (Btn1Text)
                {
                    Btn1Text.text = LocalizedString.Get("pvpRankingWin");
                }

                if (Btn2Text)
                {
                    Btn2Text.text = LocalizedString.Get("pvpRankingWinningStreak");
                }

                if (Btn3Text)
                {
                    Btn3Text.text = LocalizedString.Get("pvpRankingDamage");
                }
                break;

            case RankType.WIN:
               
                if (Btn1Text)
                {
                    Btn1Text.text = string.Empty;
                    // isEvent makes the point button show the event-point label instead of the
                    // medal label. The POINT case has no point button, so it ignores isEvent.
                    if (isEvent)
                    {
                        Btn1Text.text = LocalizedString.Get("pvpRankingEventPoint");
                    }
                    else
                    {
                        Btn1Text.text = LocalizedString.Get("pvpRankingMedal");
                    }
                }

                if (Btn2Text)
                {
                    Btn2Text.text = LocalizedString.Get("pvpRankingWinningStreak");
                }

                if (Btn3Text)
                {
                    Btn3Text.text = LocalizedString.Get("pvpRankingDamage");
                }
                break;

            case RankType.WINNING:
               
                if (Btn1Text)
                {
                    Btn1Text.text = string.Empty;
                    if (isEvent)
                    {
                        Btn1Text.text = LocalizedString.Get("pvpRankingEventPoint");
                    }
                    else
                    {
                        Btn1Text.text = LocalizedString.Get("pvpRankingMedal");
                    }
                }

                if (Btn2Text)
                {
                    Btn2Text.text = LocalizedString.Get("pvpRankingWin");
                }

                if (Btn3Text)
                {
                    Btn3Text.text = LocalizedString.Get("pvpRankingDamage");
                }
                break;

            case RankType.DAMAGE:
               
                if (Btn1Text)
                {
                    Btn1Text.text = string.Empty;
                    if (isEvent)
                    {
                        Btn1Text.text = LocalizedString.Get("pvpRankingEventPoint");
                    }
                    else
                    {
                        Btn1Text.text = LocalizedString.Get("pvpRankingMedal");
                    }
                }

                if (Btn2Text)
                {
                    Btn2Text.text = LocalizedString.Get("pvpRankingWin");
                }

                if (Btn3Text)
                {
                    Btn3Text.text = LocalizedString.Get("pvpRankingWinningStreak");
                }
                break;
        }

        // The animation starts only after labels and listeners are set.
        if (wa)
        {
            wa.PosStartAnimation();
        }
    }

    /// <summary>
    /// ウィンドウを閉じる
    /// </summary>
    public void Close()
    {
        // Hides the picker without unbinding, so listeners stay until the next Open replaces them.
        gameObject.SetActive(false);
    }
}
