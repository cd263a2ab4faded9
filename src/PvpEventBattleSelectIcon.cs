/*
 * Drives one PvP battle-select banner, set up either as the regular panel through SetParam or as
 * an event panel through SetParamEvent. Each setup rewires the rule and ranking buttons and starts
 * an asynchronous banner sprite load, and LoadEndDelegateBattleImage shows the sprite when the
 * load finishes. For events, SetParamEvent reads the event's end and aggregate times from master
 * data and picks a ranking phase by comparing them with server time. Update then counts down to
 * the end time and moves the phase forward as each time passes. One PvpTop, found by object name,
 * is shared by all instances and receives the ranking scene changes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PRIROVEL.Engine;

public class PvpEventBattleSelectIcon : MonoBehaviour {

    /// <summary>
    /// Event ranking phase: HOLDING until endDate, AGGREGATE from endDate until aggregateDateTime,
    /// RESULT after that. ALLREADY is the starting value and SetParam never changes it, so Update
    /// leaves the ranking button of a regular panel alone.
    /// </summary>
    private enum RankingState
    {
        ALLREADY = 0,
        HOLDING,
        AGGREGATE,
        RESULT
    }

    public GameObject TimeObj = null;       //! 残り時間の表示
    public GameObject NormalBattle = null;  //! バナーの下につける文字表示
    public GameObject LimitBattle = null;   //! バナーの下につける文字表示
    public GameObject EndDataObj = null;    //! バナーの下について文字表示

    public Button BtnRule = null;           //! ルールボタン
    public Button BtnRanking = null;        //! ランキングボタン

    public Text RuleText = null;            //! ルールボタンのテキスト
    public Text RankingText = null;         //! ランキングボタンのテキスト
    public Text Time = null;                //! 残り時間
    public Text EndDataText = null;         //! バナーの下について文字表示

    public Image BattleImage = null;        //! 対戦バナー画像

    /// <summary>
    /// Set only by SetParamEvent. A regular panel keeps the default value, but SetParam hides
    /// TimeObj, so no countdown is computed from it.
    /// </summary>
    private DateTime endDate;
    /// <summary>
    /// Time at which ranking results become available; checked before endDate in SetParamEvent so a
    /// finished event shows RESULT rather than AGGREGATE.
    /// </summary>
    private DateTime aggregateDateTime;

    private RankingState rankingState = RankingState.ALLREADY;

    public DateTime EndDate
    {
        /**
         * ゲッター
         * @param none
         * @return DateTime 終了時間
         */
        get { return endDate; }
    }

    /// <summary>
    /// Static, so only the first instance to wake runs the scene search and every later banner
    /// reuses the result. Both ranking button listeners call into it on click.
    /// </summary>
    private static PvpTop PvpTopScript = null;

    void Awake()
    {
        if (PvpTopScript == null)
        {
            // Looks for the instance name Unity gives an instantiated PvpTop prefab; if none
            // exists the field stays null and the next Awake tries again.
            GameObject pvpTopObj = GameObject.Find("PvpTop(Clone)");
            if (pvpTopObj)
            {
                PvpTopScript = pvpTopObj.GetComponent<PvpTop>();
            }
        }
        if (BattleImage)
        {
            // Kept hidden until LoadEndDelegateBattleImage receives a sprite, so an empty image is
            // never drawn.
            BattleImage.enabled = false;
        }
        if (RankingText)
        {
            RankingText.text = LocalizedString.Get("pvpBtnNameRanking");
        }
    }

    //レギュラーのパネルセット
    public void SetParam()
    {
        // The regular panel hides the countdown and all caption objects, which also stops Update
        // from writing the remaining time.
        if (TimeObj)
        {
            TimeObj.SetActive(false);
        }
        if (NormalBattle)
        {
            NormalBattle.SetActive(false);
        }
        if (LimitBattle)
        {
            LimitBattle.SetActive(false);
        }
        if (EndDataObj)
        {
            EndDataObj.SetActive(false);
        }

        if (BtnRule)
        {
            // Clearing before adding keeps one handler per button when the same banner is set up
            // again or switched between regular and event modes.
            BtnRule.onClick.RemoveAllListeners();
            BtnRule.onClick.AddListener(delegate ()
            {
                SoundManager.Play(275);
                WebViewController.OpenWebView(WebViewController.Mode.PvpNormal);
            });
        }

        if (BtnRanking)
        {
            BtnRanking.onClick.RemoveAllListeners();
            BtnRanking.onClick.AddListener(delegate ()
            {
                SoundManager.Play(275);
                PvpTopScript.ChangeSceneRanking();
            });
        }

        if (RuleText)
        {
            RuleText.fontSize = 20;
            RuleText.text = LocalizedString.Get("pvpRuleNormal");
        }

        Master master = SingletonBehaviour<Master>.Instance;

        if (master == null)
        {
            Debug.LogError("Master is not found.");
            return;
        }

        //ここからバナー画像を取って来るところ（レギュラー）
        PvpAsyncTypeDetail typeDetail = master.FindEntity<PvpAsyncTypeEntity>().Find(1);
        // The regular banner uses type entry 1; if it is absent no load starts and the image stays
        // disabled.
        if(typeDetail != null)
        {
            // The result arrives later in LoadEndDelegateBattleImage, which assigns the sprite and
            // enables the image.
            SingletonBehaviour<ResourceManager>.Instance.LoadAsync(typeDetail.ImageBanner, typeof(Sprite), "PvpTop", LoadEndDelegateBattleImage, null);
            //BattleImageのロードの開始
        }

        if (BattleImage)
        {
            BattleImage.enabled = false;
        }

    }

    //イベントのパネルセット
    public void SetParamEvent(int _eventNo)
    {
        // Event panels show the countdown and the limited-battle caption; the countdown is hidden
        // again further down if the event has already ended.
        if (TimeObj)
        {
            TimeObj.SetActive(true);
        }
        if (NormalBattle)
        {
            NormalBattle.SetActive(false);
        }
        if (LimitBattle)
        {
            LimitBattle.SetActive(true);
        }

        PvpAsyncEntity asyncEntity = SingletonBehaviour<Master>.Instance.FindEntity<PvpAsyncEntity>();
        PvpAsyncDetail asyncDetail = asyncEntity.Find(_eventNo);
        // Without an event row the method stops here, so endDate, the buttons' previous listeners
        // and the texts keep whatever an earlier call set.
        if(asyncDetail == null)
        {
            return;
        }

        endDate = asyncDetail.EndDate;
        aggregateDateTime = asyncDetail.AggregateDate;

        // Phase chosen by server time. Example with end 12:00 and aggregate 15:00: at 11:00
        // HOLDING, at 13:00 AGGREGATE with the button disabled, at 16:00 RESULT with the button
        // enabled.
        if (aggregateDateTime <= ServerTime.GetDateTime)
        {
            rankingState = RankingState.RESULT;
            if (BtnRanking)
            {
                BtnRanking.interactable = true;
            }
            if (RankingText)
            {
                RankingText.fontSize = 16;
                RankingText.text = LocalizedString.Get("pvpBtnNameRankingResult");
            }
        }
        else if (endDate <= ServerTime.GetDateTime)
        {
            rankingState = RankingState.AGGREGATE;
            if (BtnRanking)
            {
                BtnRanking.interactable = false;
            }
            if (RankingText)
            {
                RankingText.fontSize = 20;
                RankingText.text = LocalizedString.Get("pvpBtnNameAggregate");
            }
        }
        else
        {
            // HOLDING leaves the ranking button's interactable flag and text as they were, which
            // is the text Awake set unless an earlier setup changed it.
            rankingState = RankingState.HOLDING;
        }

        if (EndDataObj)
        {
            EndDataObj.SetActive(true);
            if (EndDataText)
            {
                string dateStr = string.Empty;
                if (rankingState == RankingState.AGGREGATE)
                {
                    dateStr = "\u30E9\u30F3\u30AD\u30F3\u30B0\u96C6\u8A08\u4E2D";
                }
                else if (rankingState == RankingState.RESULT)
                {
                    dateStr = "\u7D50\u679C\u767A\u8868\u4E2D";
                }
                else {
                    // While holding, shows the event period as start and end times. Each time has
                    // an unpadded year followed by two-digit month, day, hour and minute.
                    dateStr = asyncDetail.StartDate.Year.ToString() + "/" + asyncDetail.StartDate.Month.ToString("00") + "/" + asyncDetail.StartDate.Day.ToString("00") + " " + asyncDetail.StartDate.Hour.ToString("00") + ":" + asyncDetail.StartDate.Minute.ToString("00")
                            + " \uFF5E " + asyncDetail.EndDate.Year.ToString() + "/" + asyncDetail.EndDate.Month.ToString("00") + "/" + asyncDetail.EndDate.Day.ToString("00") + " " + asyncDetail.EndDate.Hour.ToString("00") + ":" + asyncDetail.EndDate.Minute.ToString("00");
                }
                EndDataText.text = dateStr;
            }
        }

        // Hiding the countdown once the event has ended keeps Update from showing a negative
        // remaining time.
        if (endDate <= ServerTime.GetDateTime)
        {
            if (TimeObj)
            {
                TimeObj.SetActive(false);
            }
        }

        if (BtnRule)
        {
            BtnRule.onClick.RemoveAllListeners();
            BtnRule.onClick.AddListener(delegate ()
            {
                SoundManager.Play(275);
                WebViewController.OpenWebView(WebViewController.Mode.PvpEvent);
            });
        }

        if (BtnRanking)
        {
            BtnRanking.onClick.RemoveAllListeners();
            // The listener captures _eventNo, so the ranking scene opens for the event this banner
            // was last set up with.
            BtnRanking.onClick.AddListener(delegate ()
            {
                SoundManager.Play(275);
                // 個人ランキングへ
                PvpTopScript.ChangeSceneEventRanking(_eventNo);
            });
        }

        if (RuleText)
        {
            RuleText.fontSize = 16;
            RuleText.text = LocalizedString.Get("pvpRuleEvent");
        }

        Master master = SingletonBehaviour<Master>.Instance;

        if (master == null)
        {
            Debug.LogError("Master is not found.");
            return;
        }

        //ここからバナー画像を取って来るところ（イベント）
        PvpAsyncTypeDetail typeDetail = master.FindEntity<PvpAsyncTypeEntity>().Find(_eventNo);
        // Event banners look up the banner type by the event number itself.
        if (typeDetail != null)
        {
            SingletonBehaviour<ResourceManager>.Instance.LoadAsync(typeDetail.ImageBanner, typeof(Sprite), "PvpTop", LoadEndDelegateBattleImage, null);
            //BattleImageのロードの開始
        }
        if (BattleImage)
        {
            BattleImage.enabled = false;
        }
    }

    void LoadEndDelegateBattleImage(LoadParameter p)
    {
        // On a failed load nothing changes, so the image stays disabled.
        if (!p.IsFailed)
        {
            Sprite sprite = p.ResultObject as Sprite;
            if (BattleImage)
            {
                BattleImage.sprite = sprite;
                BattleImage.enabled = true;
            }
        }
    }

    void Update()
    {
        if (TimeObj)
        {
            if (TimeObj.activeSelf)
            {
                if (Time)
                {
                    // Remaining time. Example: 1 day 3 hours shows only the day count followed by
                    // a suffix; 3 h 5 m 9 s shows "3:05:09"; 12 h 0 m 0 s shows "12:00:00".
                    TimeSpan span = endDate - ServerTime.GetDateTime;
                    if(span.Days > 0)
                    {
                        Time.text = span.Days + "日";
                    }
                    else
                    {
                        if (span.Hours < 10)
                        {
                            Time.text = span.Hours.ToString("0");
                        }
                        else
                        {
                            Time.text = span.Hours.ToString("00");
                        }
                        Time.text = Time.text + ":" + span.Minutes.ToString("00") + ":" + span.Seconds.ToString("00");
                    }
                }
                // The countdown hides itself the first frame server time reaches endDate.
                if (endDate <= ServerTime.GetDateTime)
                {
                    TimeObj.SetActive(false);
                }
            }
        }

        if (BtnRanking)
        {
            // Repeats SetParamEvent's phase transitions so an open screen moves from HOLDING to
            // AGGREGATE to RESULT without being set up again. Each step fires once, because the
            // state changes when it runs.
            if (rankingState == RankingState.HOLDING)
            {
                if (endDate <= ServerTime.GetDateTime)
                {
                    if (BtnRanking)
                    {
                        BtnRanking.interactable = false;
                    }
                    if (RankingText)
                    {
                        RankingText.fontSize = 20;
                        RankingText.text = LocalizedString.Get("pvpBtnNameAggregate");
                    }
                    rankingState = RankingState.AGGREGATE;

                    if (EndDataText)
                    {
                        EndDataText.text = "ランキング集計中";
                    }
                }
            }else if(rankingState == RankingState.AGGREGATE)
            {
                // Re-enables the ranking button and switches to the result label once the
                // aggregate time has passed.
                if (aggregateDateTime <= ServerTime.GetDateTime)
                {
                    if (BtnRanking)
                    {
                        BtnRanking.interactable = true;
                    }
                    if (RankingText)
                    {
                        RankingText.fontSize = 16;
                        RankingText.text = LocalizedString.Get("pvpBtnNameRankingResult");
                    }
                    rankingState = RankingState.RESULT;

                    if (EndDataText)
                    {
                        EndDataText.text = "結果発表中";
                    }
                }
            }
        }
    }
}
