/*
 * Shows the monthly PvP ranking as a paged list and lets the player step between months, pages,
 * four ranking types and a friends-only view. Every button handler first checks isCallingApi, then
 * updates the year, month, page or type state, sends GameRequest.Pvp.GetPvpRankingMonth and blocks
 * touch. getPvpRankingMonth is the single callback: it unblocks touch, commits a pending month
 * change, rebuilds the row objects from rank_list and refreshes the page buttons. Month changes go
 * through api_call_year and api_call_month, so the shown month moves only once the request
 * succeeds. PvpRankingChangeViewList supplies the type picker, and each row is a PvpRankingTeam
 * filled through SetParam.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

public class PvpRanking : MonoBehaviour
{
    public GameObject PanelBase;

    public Button PreviousMonthBtn;
    public Button NextMonthBtn;
    public Button PreviousRankBtn;
    public Button NextRankBtn;

    public Text FriendRankingText;

    public Text Title;

    public PvpRankingChangeViewList PvpRankingChangeScript;

    public ComScroll CommonScroll;

    ComWindowAnimation startAnm;

    Text monthText;
    GameObject messageObj;
    /// <summary>
    /// Last rank_list array from a response. Its Count drives the scroll reset, and it is cleared
    /// when a new result arrives or the panel is re-enabled.
    /// </summary>
    IList rankingList;
    /// <summary>
    /// Row objects instantiated from rank_list. They are destroyed before each rebuild so rows from
    /// the previous page, month or type do not remain under PanelBase.
    /// </summary>
    List<GameObject> rankingIcons;

    /// <summary>
    /// Set by the month buttons so the callback knows to copy api_call_year and api_call_month into
    /// year and month. It is reset on failure so a failed request leaves the shown month unchanged.
    /// </summary>
    bool isChangeMonth = false;
    int year = 2015;
    int month = 11;
    /// <summary>
    /// Year and month of the latest request. They differ from year and month only while a month
    /// change is pending or after one failed, and retryGetRanking relies on that difference.
    /// </summary>
    int api_call_year = 2015;
    int api_call_month = 11;

    /// <summary>
    /// Current page. Zero means no page is chosen yet: the request is sent with 0, and the callback
    /// then takes the page from my_data, falling back to 1.
    /// </summary>
    int pageNo;
    int totalPage;

    /// <summary>
    /// Becomes true once the not-participating alert has been shown for the current month, so
    /// paging or switching type does not show it again. It is cleared on enable and on each month
    /// change.
    /// </summary>
    bool isSankaCheck = false;

    /// <summary>
    /// Sent to the server as its enum value plus one, so POINT (0) is requested as 1 and DAMAGE (3)
    /// as 4.
    /// </summary>
    PvpRankingChangeViewList.RankType rankType = PvpRankingChangeViewList.RankType.POINT;

    /// <summary>
    /// Stops the button handlers from sending a second request while one is in flight. The callback
    /// clears it first thing.
    /// </summary>
    bool isCallingApi = false;

    /// <summary>
    /// Toggled by PressFriendRanking and passed on every request except the one in OnEnable, which
    /// passes false.
    /// </summary>
    bool isFriendRanking = false;

    /// <summary>
    /// 初期化
    /// </summary>
	public void Awake()
    {
        // GameObjectの取得.
        startAnm = GetComponent<ComWindowAnimation>();

        GameObject obj;

        // The month label and the message object are found by fixed child paths, so renaming those
        // children in the prefab breaks these lookups.
        obj = transform.Find("ImageBgMask/BgBase2/BgBase1/ImageFrame/MonthHeaderBase/Month").gameObject;
        if (obj) monthText = obj.GetComponent<Text>();

        messageObj = transform.Find("ImageBgMask/BgBase2/BgBase1/Message").gameObject;

        rankingIcons = new List<GameObject>();

        if (Title)
        {
            Title.text = LocalizedString.Get("pvpTitleRanking");
        }
    }

    public void Start()
    {
        GameObject marq_obj;
        marq_obj = gameObject.transform.Find("HeaderBase/MarqueeBase/Marquee").gameObject;
        if (marq_obj)
        {
            // Fills the header marquee with the texts registered for the monthly PvP ranking page.
            marq_obj.GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.Pvp_MonthlyRanking));
        }
    }

    public void OnEnable()
    {
        // Each time the panel is shown it returns to the current server month and page 0. Both
        // pairs of year and month fields are set equal, so no month change is pending.
        DateTime d = ServerTime.GetDateTime;
        year = api_call_year = d.Year;
        month = api_call_month = d.Month;
        setMonthText();

        pageNo = 0;

        // This first request keeps the current rankType and always asks for the full ranking.
        // Touch stays blocked until the callback runs.
        GameRequest.Pvp.GetPvpRankingMonth(pageNo, ((int)rankType + 1), year, month, false, getPvpRankingMonth);

        Menu.SetInvalidTouch(true);

        if (startAnm) startAnm.StartInAnimation();

        isSankaCheck = false;

        isFriendRanking = false;
        if (FriendRankingText)
        {
            FriendRankingText.text = LocalizedString.Get("pvpFriendRanking");
        }

        // The old message and rows are cleared at once, so the previous visit's list is not shown
        // while the new request is pending.
        messageObj.SetActive(false);

        if(rankingList != null)
        {
            rankingList.Clear();
        }

        foreach (var icon in rankingIcons)
        {
            Destroy(icon);
        }
    }

    public void PressBack()
    {
        if (isCallingApi) return;

        SoundManager.Play(275, -1);

        // The page never drops below 1 here. Example: page 3 requests page 2, and page 1 requests
        // page 1 again.
        if (pageNo > 1) pageNo--;

        GameRequest.Pvp.GetPvpRankingMonth(pageNo, ((int)rankType + 1), year, month, isFriendRanking, getPvpRankingMonth);

        Menu.SetInvalidTouch(true);
        isCallingApi = true;
    }

    public void PressTop()
    {
        if (isCallingApi) return;

        SoundManager.Play(275, -1);

        // Page 1 is requested explicitly rather than 0, so the callback keeps page 1 instead of
        // jumping to the page from my_data.
        pageNo = 1;

        GameRequest.Pvp.GetPvpRankingMonth(pageNo, ((int)rankType + 1), year, month, isFriendRanking, getPvpRankingMonth);

        Menu.SetInvalidTouch(true);
        isCallingApi = true;
    }

    public void PressNext()
    {
        if (isCallingApi) return;

        SoundManager.Play(275, -1);

        // There is no upper bound here. setPageButtonInteractable makes NextRankBtn
        // non-interactable once pageNo reaches totalPage.
        pageNo++;

        GameRequest.Pvp.GetPvpRankingMonth(pageNo, ((int)rankType + 1), year, month, isFriendRanking, getPvpRankingMonth);

        Menu.SetInvalidTouch(true);
        isCallingApi = true;
    }

    public void PressRankingChange()
    {
        if (isCallingApi) return;

        SoundManager.Play(275, -1);

        if (PvpRankingChangeScript == null) return;

        // The picker's three buttons are bound to the three types other than the current one, kept
        // in the order point, win, winning streak, damage. PvpRankingChangeViewList.Open labels
        // its buttons in the same order.
        switch (rankType)
        {
            case PvpRankingChangeViewList.RankType.POINT:
                PvpRankingChangeScript.Open(rankType, PressWin, PressWinning, PressMaxDamage, false);
                break;

            case PvpRankingChangeViewList.RankType.WIN:
                PvpRankingChangeScript.Open(rankType, PressStarPoint, PressWinning, PressMaxDamage, false);
                break;

            case PvpRankingChangeViewList.RankType.WINNING:
                PvpRankingChangeScript.Open(rankType, PressStarPoint, PressWin, PressMaxDamage, false);
                break;

            case PvpRankingChangeViewList.RankType.DAMAGE:
                PvpRankingChangeScript.Open(rankType, PressStarPoint, PressWin, PressWinning, false);
                break;
        }
    }

    public void PressFriendRanking()
    {
        if (isCallingApi) return;

        // The button label names the view that the next press switches to, not the current one.
        if(isFriendRanking)
        {
            isFriendRanking = false;
            if (FriendRankingText)
            {
                FriendRankingText.text = LocalizedString.Get("pvpFriendRanking");
            }
        }
        else
        {
            isFriendRanking = true;
            if (FriendRankingText)
            {
                FriendRankingText.text = LocalizedString.Get("pvpAllRanking");
            }
        }

        SoundManager.Play(275, -1);

        // Switching view resets to point ranking and page 0, so the result opens at the page taken
        // from my_data.
        rankType = PvpRankingChangeViewList.RankType.POINT;

        pageNo = 0;

        GameRequest.Pvp.GetPvpRankingMonth(pageNo, ((int)rankType + 1), year, month, isFriendRanking, getPvpRankingMonth);

        Menu.SetInvalidTouch(true);
        isCallingApi = true;
    }

    public void PressStarPoint()
    {
        if (isCallingApi) return;

        SoundManager.Play(275, -1);

        // All four type handlers follow one pattern: set the type, reset to page 0 so the page
        // comes from my_data, send the request, then close the picker.
        rankType = PvpRankingChangeViewList.RankType.POINT;

        pageNo = 0;

        GameRequest.Pvp.GetPvpRankingMonth(pageNo, ((int)rankType + 1), year, month, isFriendRanking, getPvpRankingMonth);

        Menu.SetInvalidTouch(true);
        isCallingApi = true;

        PvpRankingChangeScript.Close();
    }

    public void PressWin()
    {
        if (isCallingApi) return;

        SoundManager.Play(275, -1);

        rankType = PvpRankingChangeViewList.RankType.WIN;

        pageNo = 0;

        GameRequest.Pvp.GetPvpRankingMonth(pageNo, ((int)rankType + 1), year, month, isFriendRanking, getPvpRankingMonth);

        Menu.SetInvalidTouch(true);
        isCallingApi = true;

        PvpRankingChangeScript.Close();
    }

    public void PressWinning()
    {
        if (isCallingApi) return;

        SoundManager.Play(275, -1);

        rankType = PvpRankingChangeViewList.RankType.WINNING;

        pageNo = 0;

        GameRequest.Pvp.GetPvpRankingMonth(pageNo, ((int)rankType + 1), year, month, isFriendRanking, getPvpRankingMonth);

        Menu.SetInvalidTouch(true);
        isCallingApi = true;

        PvpRankingChangeScript.Close();
    }

    public void PressMaxDamage()
    {
        if (isCallingApi) return;

        SoundManager.Play(275, -1);

        rankType = PvpRankingChangeViewList.RankType.DAMAGE;

        pageNo = 0;

        GameRequest.Pvp.GetPvpRankingMonth(pageNo, ((int)rankType + 1), year, month, isFriendRanking, getPvpRankingMonth);

        Menu.SetInvalidTouch(true);
        isCallingApi = true;

        PvpRankingChangeScript.Close();
    }

    public void PressPreviousMonth()
    {
        if (isCallingApi) return;

        SoundManager.Play(275, -1);

        pageNo = 0;

        // Wraps across the year: January of year Y requests December of Y-1. year and month stay
        // unchanged until the callback succeeds.
        if (month == 1)
        {
            api_call_year = year - 1;
            api_call_month = 12;
        }
        else
        {
            api_call_year = year;
            api_call_month = month - 1;
        }

        isChangeMonth = true;

        GameRequest.Pvp.GetPvpRankingMonth(pageNo, ((int)rankType + 1), api_call_year, api_call_month, isFriendRanking, getPvpRankingMonth);

        Menu.SetInvalidTouch(true);
        isCallingApi = true;

        // Clearing this lets the not-participating alert show once for the newly chosen month.
        isSankaCheck = false;
    }

    public void PressNextMonth()
    {
        if (isCallingApi) return;

        SoundManager.Play(275, -1);

        pageNo = 0;

        // Example: December of Y requests January of Y+1. setMonthText disables this button once
        // the shown month reaches the current server month.
        if (month == 12)
        {
            api_call_year = year + 1;
            api_call_month = 1;
        }
        else
        {
            api_call_year = year;
            api_call_month = month + 1;
        }

        isChangeMonth = true;

        GameRequest.Pvp.GetPvpRankingMonth(pageNo, ((int)rankType + 1), api_call_year, api_call_month, isFriendRanking, getPvpRankingMonth);

        Menu.SetInvalidTouch(true);
        isCallingApi = true;

        isSankaCheck = false;
    }

    private void getPvpRankingMonth(RequestParameter _parameter)
    {
        messageObj.SetActive(false);

        // Touch and the in-flight flag are released before any early return, so a forced move, an
        // error alert or a retry prompt still leaves the buttons usable.
        Menu.SetInvalidTouch(false);
        isCallingApi = false;

        // When the request layer reports a forced move, the PvP top is closed and the response is
        // not processed.
        if (GameRequest.AppRequestHandling.IsForceMoving(_parameter))
        {
            PvpTop.OnClose();
            return;
        }

        if (_parameter != null && _parameter.IsFailed)
        {
            Debug.Log(_parameter.Error);
            // The pending month change is dropped, but api_call_year and api_call_month keep the
            // failed month so retryGetRanking can request it again.
            isChangeMonth = false;
            if (_parameter.EnableRetry)
            {
                string msg = LocalizedString.Get("errorMessageRetry");
                msg = string.Format(msg, _parameter.UserError);
                CommonAlert.Show(msg, CommonAlert.CA_YESNO, retryGetRanking);
            }
            else
            {
                CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES);
            }
            return;
        }

        // Only a successful month request moves the shown month. The label and both month buttons
        // are then refreshed from the new values.
        if (isChangeMonth)
        {
            isChangeMonth = false;

            year = api_call_year;
            month = api_call_month;

            setMonthText();
        }

        messageObj.SetActive(false);
        if (rankingList != null)
        {
            rankingList.Clear();
        }

        foreach (var icon in rankingIcons)
        {
            Destroy(icon);
        }

        Hashtable result = _parameter.Response;

        // メッセージ
        if (result.ContainsKey("result"))
        {
            // The payload lives under result. If it is missing or is not a dictionary, the old
            // rows are already gone and only the page buttons and scroll are refreshed.
            if (result["result"] is IDictionary)
            {
                Hashtable dataHashtable = new Hashtable(result["result"] as IDictionary);
                if (dataHashtable.ContainsKey("message"))
                {
                    string message = dataHashtable["message"].ToString();
                    // An empty message hides the message object. A non-empty one is shown only if
                    // the object has a Text component.
                    if(message != string.Empty)
                    {
                        Text messageText = messageObj.GetComponent<Text>();
                        if(messageText)
                        {
                            messageObj.SetActive(true);
                            messageText.text = message;
                        }
                    }
                    else
                    {
                        messageObj.SetActive(false);
                    }
                }

                // 自分のランキング（参加していない場合は0）
                if (dataHashtable.ContainsKey("my_data"))
                {
                    if (dataHashtable["my_data"] is IDictionary)
                    {
                        Hashtable myDataHashtable = new Hashtable(dataHashtable["my_data"] as IDictionary);

                        // 参加していない場合
                        if (myDataHashtable.ContainsKey("rank"))
                        {
                            int myRank = int.Parse(myDataHashtable["rank"].ToString());

                            // A rank of 0 marks a player who is not in this ranking. The alert
                            // appears at most once per month, because isSankaCheck stays set until
                            // a month change or re-enable.
                            if (myRank == 0 && !isSankaCheck)
                            {
                                isSankaCheck = true;
                                CommonAlert.Show(LocalizedString.Get("pvpNotParticipateRanking"), CommonAlert.CA_YES);
                            }
                        }
                            
                        // 自分のページ
                        if(pageNo == 0 && myDataHashtable.ContainsKey("page"))
                        {
                            // Only a request sent with page 0 takes its page from my_data, so
                            // explicit paging is never pulled back. A page of 0 becomes 1.
                            // Example: switching type with a my_data page of 4 lands on page 4.
                            pageNo = int.Parse(myDataHashtable["page"].ToString());

                            if (pageNo == 0) pageNo = 1;
                        }
                    }
                }
                // 総ページ数
                if(dataHashtable.ContainsKey("total_page"))
                {
                    // Used only by setPageButtonInteractable. If a response omits it, the previous
                    // value is kept.
                    totalPage = int.Parse(dataHashtable["total_page"].ToString());
                }
                if (dataHashtable.ContainsKey("rank_list"))
                {
                    if (dataHashtable["rank_list"] is IList)
                    {
                        rankingList = dataHashtable["rank_list"] as IList;
                        rankingIcons.Clear();

                        int i = 0;
                        // Each element is cast to Dictionary<string, object>, so rank_list entries
                        // must be of that type. i advances only for rows that have a
                        // PvpRankingTeam and is passed to SetParam as the row's position.
                        foreach (Dictionary<string, object> data in rankingList)
                        {
                            GameObject obj = Instantiate(ResourceManager.Instance.Load("PvpRankingTeam", typeof(GameObject), "PvpTop")) as GameObject;
                            if (!obj) continue;
                            rankingIcons.Add(obj);


                            if (PanelBase)
                            {
                                // Rows are parented in list order, so their sibling order under
                                // PanelBase follows rank_list.
                                obj.transform.SetParent(PanelBase.transform);
                            }

                            PvpRankingTeam script = obj.GetComponent<PvpRankingTeam>();
                            if (script) script.SetParam(rankType, data, i++, false);

                        }
                    }
                }


            }
        }

        // ページを進めるボタンの有効無効
        setPageButtonInteractable();


        // OverScrollView領域の対策。Scroll位置を変更する
        if (CommonScroll && rankingList != null)
        {
            // Resets the scroll for the new row count, so an old scroll offset cannot leave the
            // view past the end of a shorter list.
            CommonScroll.ResetScroll(rankingList.Count);
        }
    }

    void retryGetRanking()
    {
        // Works out again whether the retry is a month change by comparing the requested month
        // with the shown one. Retries for paging or type have equal values and leave the month
        // alone.
        isChangeMonth = (api_call_year != year || api_call_month != month);
        GameRequest.Pvp.GetPvpRankingMonth(pageNo, ((int)rankType + 1), api_call_year, api_call_month, isFriendRanking, getPvpRankingMonth, null, true);
        Menu.SetInvalidTouch(true);
        isCallingApi = true;
    }

    /// <summary>
    /// 月の文言を設定
    /// </summary>
    private void setMonthText()
    {
        if (monthText == null) return;

        monthText.text = year + "年" + month + "月";

        // 最初の月より前には戻れない
        if (PreviousMonthBtn)
        {
            // Previous is disabled when the shown month is at or before the fixed earliest month
            // in this check.
            if (year < 2015 || (year == 2015 && month <= 11))
            {
                PreviousMonthBtn.interactable = false;
            }
            else
            {
                PreviousMonthBtn.interactable = true;
            }
        }

        // 本日よりも次の月は押せない
        DateTime now = ServerTime.GetDateTime;
        if (NextMonthBtn)
        {
            // Example: with the server time in June, showing June or any later month disables
            // Next, while showing May enables it.
            if (year > now.Year || (year == now.Year && month >= now.Month))
            {
                NextMonthBtn.interactable = false;
            }
            else
            {
                NextMonthBtn.interactable = true;
            }
        }
    }

    /// <summary>
    /// ランキングページへボタンの有効無効
    /// </summary>
    private void setPageButtonInteractable()
    {
        // Example: pageNo 3 with totalPage 3 enables Previous and disables Next, and pageNo 1 with
        // totalPage 1 disables both. pageNo 0 counts as a first page.
        if (pageNo <= 1)
        {
            if (PreviousRankBtn)
            {
                PreviousRankBtn.interactable = false;
            }
        }
        else
        {
            if (PreviousRankBtn)
            {
                PreviousRankBtn.interactable = true;
            }
        }

        if (pageNo >= totalPage)
        {
            if (NextRankBtn)
            {
                NextRankBtn.interactable = false;
            }
        }
        else
        {
            if (NextRankBtn)
            {
                NextRankBtn.interactable = true;
            }
        }
    }
}
