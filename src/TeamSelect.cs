/*
 * Shows a pre-quest team picker: one saved team at a time in a panel of five member frames plus a
 * helper frame, with horizontal swipes to move between teams. Outside code calls SetStart with the
 * helper, quest number and team number. The next Update then refills the quest cost text, episode
 * badge and both team panels. Buttons, long presses and the back key only raise flags (back,
 * decide, go to team setup, open detail). Outside code polls these through the Is/Set accessors,
 * and Update acts on the detail and setup flags. The TouchFunc drag handler moves and snaps two
 * reusable panels that swap roles whenever a swipe completes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using PRIROVEL.CharaDetail;
using PRIROVEL.Engine;

/// <summary>
/// view.
/// </summary>
public class TeamSelect : MonoBehaviour 
{
    /// <summary>
    /// Set by the close button listener and by the back key in Update, then read and cleared by
    /// outside code through IsBack/SetBack. Once it is true, neither path plays the sound again.
    /// </summary>
    private bool m_isBack = false;
    /// <summary>
    /// 戻る処理をするかどうか.
    /// </summary>
    public bool IsBack()
    {
        return m_isBack;
    }

    /// <summary>
    /// 戻る処理をするかどうかのセット.
    /// </summary>
    public void SetBack(bool value)
    {
        m_isBack = value;
    }

    /// <summary>
    /// Raised only by the decide button listener. During the SECOND_BATTLE and THIRD_BATTLE
    /// tutorial steps it stays false until the tutorial demo has ended.
    /// </summary>
    private bool m_isDecide = false;
    /// <summary>
    /// 決定処理をするかどうか.
    /// </summary>
    public bool IsDecide()
    {
        return m_isDecide;
    }

    /// <summary>
    /// 決定処理をするかどうかのセット.
    /// </summary>
    public void SetDecide(bool value)
    {
        m_isDecide = value;
    }

    /// <summary>
    /// Raised in Update when a panel's team setup button was pressed without a scroll. Cleared at
    /// every refresh that SetStart or Start triggers.
    /// </summary>
    private bool m_isMoveSetTeam = false;
    /// <summary>
    /// チーム編成画面に変わるかどうか.
    /// </summary>
    public bool IsMoveSetTeam()
    {
        return m_isMoveSetTeam;
    }

    /// <summary>
    /// チーム編成画面に変わるかどうかのセット.
    /// </summary>
    public void SetMoveSetTeam(bool value)
    {
        m_isMoveSetTeam = value;
    }

    /// <summary>
    /// 選択したチームのナンバーをセット.
    /// </summary>
    /// <param name="value"></param>
    public void SetSelectTeamNo(int value)
    {
        m_selectTeamNo = value;
    }

    /// <summary>
    /// 選択したチームのナンバーを返す.
    /// </summary>
    /// <returns></returns>
    public int GetSelectTeamNo()
    {
        return m_selectTeamNo;
    }

    /// <summary>
    /// Selects which colour and label set setColorIcon applies to the episode kind badge.
    /// </summary>
    private enum EPISODE_ICON_POS
    {
        ICON_MAIN = 0,
        ICON_SPECIAL,
        ICON_OPTION
    }

    /// <summary>
    /// Wraps one member slot: the instantiated CharaFrame, the slot object it lives under, and the
    /// serial it shows. Serial 0 marks an empty slot and -1 marks the helper. IsGoDetail is a
    /// one-shot flag that a long press raises and TeamObject.GetDetail consumes.
    /// </summary>
    private class MemberObject
    {
        private GameObject m_charaFrame = null;
        private GameObject m_parent = null;
        private long m_serial = 0;
        public GameObject CharaFrame
        {
            set
            {
                m_charaFrame = value;
            }
            get
            {
                return m_charaFrame;
            }
        }
        public long Serial
        {
            set
            {
                m_serial = value;
            }
            get
            {
                return m_serial;
            }
        }
        private bool m_isGoDetail = false;
        public bool IsGoDetail
        {
            set
            {
                m_isGoDetail = value;
            }
            get
            {
                return m_isGoDetail;
            }
        }
        /// <summary>
        /// Instantiates the CharaFrame prefab from the Quest resource group under the given slot
        /// and centres it at anchored position zero. It keeps the slot so SetParam can later toggle
        /// the slot's "Image" child.
        /// </summary>
        public void Create(GameObject parent)
        {
            m_parent = parent;
            GameObject charaFrameObj = Instantiate(ResourceManager.Instance.Load("CharaFrame", typeof(GameObject), "Quest")) as GameObject;
            charaFrameObj.transform.SetParent(parent.transform);
            charaFrameObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            this.CharaFrame = charaFrameObj;
        }
        /// <summary>
        /// Shows campaign state for this frame using the quest's episode number. It does nothing if
        /// the quest is not found in master data or no frame exists.
        /// </summary>
        public void SetCampaign(int index, int questNo, int itemNo)
        {
            QuestDetail quest = Master.Instance.FindEntity<QuestEntity>().Find(questNo);
            if(this.CharaFrame != null && quest != null)
            {
                this.CharaFrame.GetComponent<CharaFrame>().SetCampaign(index, itemNo, quest.EpisodeNo);
            }
        }
        /// <summary>
        /// Stores the serial first, so GetDetail reports it even for empty slots, where 0 reads as
        /// "nothing pressed".
        /// </summary>
        public void SetParam(int teamNo, int index, long serial)
        {
            m_serial = serial;
            // A positive serial shows the character and hides the slot's "Image" placeholder. Zero
            // or a negative value hides the frame and shows the placeholder instead.
            if (serial > 0)
            {
                string charaKey = "M." + teamNo.ToString() + "." + serial.ToString();
                this.CharaFrame.SetActive(true);
                this.CharaFrame.GetComponent<CharaFrame>().SetParam(index, serial, charaKey, 0, "CharaFrame");
                // A long press only raises IsGoDetail here; Update later turns it into the detail
                // dialog.
                this.CharaFrame.GetComponent<CharaFrame>().onLongPress.AddListener(() =>
                {
                    openCharaDetail();
                });
                this.CharaFrame.GetComponent<CharaFrame>().EnableLongPress(true);
                
                GameObject noSet = m_parent.transform.FindChild("Image").gameObject;
                noSet.SetActive(false);
            }
            else
            {
                this.CharaFrame.SetActive(false);
                GameObject noSet = m_parent.transform.FindChild("Image").gameObject;
                noSet.SetActive(true);
            }
        }
        /// <summary>
        /// Fills the helper slot from the helper's leader card master data instead of an owned
        /// serial. Setting m_serial to -1 is what lets Update tell a helper long press (negative)
        /// apart from an owned character (positive).
        /// </summary>
        public void SetParam(int teamNo, int index, HelperClass helper)
        {
            m_serial = -1;
            CardDetail card = Master.Instance.FindEntity<CardEntity>().Find(helper.LeaderCard.ItemNo);
            this.CharaFrame.GetComponent<CharaFrame>().SetParam(index, card.ImageBaseName + "_th", card.ForceNo, card.RareNo, "M." + teamNo.ToString() + ".-1", 0, "CharaFrame");
            this.CharaFrame.GetComponent<CharaFrame>().onLongPress.AddListener(() =>
            {
                openCharaDetail();
            });
            this.CharaFrame.GetComponent<CharaFrame>().EnableLongPress(true);
            GameObject noSet = m_parent.transform.FindChild("Image").gameObject;
            noSet.SetActive(false);
        }
        /// <summary>
        /// Ignored during the SECOND_BATTLE and THIRD_BATTLE tutorial steps, so no detail request
        /// is ever queued then.
        /// </summary>
        private void openCharaDetail()
        {
            if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE) ||
                SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.THIRD_BATTLE))
            {
                return;
            }
            this.IsGoDetail = true;

        }

    }

    /// <summary>
    /// One swipeable team panel built from the TeamSelectImage prefab, holding six MemberObjects.
    /// Indices 0 to 4 are members and index 5 is the helper. TeamNo records which team the panel
    /// currently shows, so the drag code can skip reloading it.
    /// </summary>
    private class TeamObject
    {
        /// <summary>
        /// チーム選択イメージ.
        /// </summary>
        private GameObject m_teamSelectImage = null;
        /// <summary>
        /// キャラクターフレームの格納.
        /// </summary>
        private List<MemberObject> m_MemberObjectList = null;

        // チームナンバー.
        private int m_teamNo = 0;
        public int TeamNo
        {
            set
            {
                m_teamNo = value;
            }
            get
            {
                return m_teamNo;
            }
        }
        /// <summary>
        /// 編成へ押したか.
        /// </summary>
        private bool m_isGoSetTeam = false;
        public bool IsGoSetTeam
        {
            set
            {
                m_isGoSetTeam = value;
            }
            get
            {
                return m_isGoSetTeam;
            }
        }

        /// <summary>
        /// Slots are found by name, FrameImage1 to FrameImage6, and stored in order at list indices
        /// 0 to 5.
        /// </summary>
        public void Create(GameObject parent)
        {
            m_teamSelectImage = Instantiate(ResourceManager.Instance.Load("TeamSelectImage", typeof(GameObject), "Quest")) as GameObject;
            m_teamSelectImage.transform.SetParent(parent.transform);
            m_teamSelectImage.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

            m_MemberObjectList = new List<MemberObject>();
            for (int i = 1; i <= 6; ++i)
            {
                GameObject chara = m_teamSelectImage.transform.FindChild("FrameImage" + i).gameObject;
                MemberObject character = new MemberObject();
                character.Create(chara);
                m_MemberObjectList.Add(character);
            }

            //チーム編成への.
            IsGoSetTeam = false;
            GameObject buttonSetTeamObj = m_teamSelectImage.transform.FindChild("SetTeamButtonBase/Button").gameObject;
            bool buttonEnable = false;
            // buttonEnable is true only during the two tutorial steps, and then the setup button
            // is made non-interactive.
            if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE) ||
                    SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.THIRD_BATTLE))
            {
                buttonEnable = true;
            }
            if (buttonEnable) // チュートリアル中は編成ボタンを無効化.
            {
                buttonSetTeamObj.GetComponent<Button>().interactable = false;
            }
            else
            {
                // Plays the sound only on the first press before Update consumes the flag.
                // Repeated taps in the same frame just keep IsGoSetTeam true.
                buttonSetTeamObj.GetComponent<Button>().onClick.AddListener(() =>
                {
                    if (!IsGoSetTeam)
                    {
                        SoundManager.Play(275);
                    }
                    IsGoSetTeam = true;
                });
            }
        }
        /// <summary>
        /// TeamNo is assigned before the lookup. If TeamCache has no such team, the panel keeps its
        /// previous names and frames but reports the new number.
        /// </summary>
        public void SetParam(int teamNo, HelperClass helper, int questNo)
        {
            TeamNo = teamNo;

            TeamClass team = TeamCache.Find(teamNo);
            if (team == null)
            {
                return;
            }

            GameObject teamNameObj = m_teamSelectImage.transform.FindChild("TitleImage/Text").gameObject;
            teamNameObj.GetComponent<Text>().text = team.TeamName;

            List<TeamMemberClass> list = team.MemberList;

            // index counts only the filled slots. A member with a negative serial is skipped and
            // later members shift left. For example, serials [12, -1, 30] fill slots 0 and 1 with
            // 12 and 30.
            int index = 0;
            foreach (TeamMemberClass member in list)
            {
                long ser = member.Serial;
                if (ser >= 0)
                {
                    MemberObject chara = m_MemberObjectList[index];
                    chara.SetParam(teamNo, index, ser);
                    CardClass card = CardCache.Find(ser);
                    // The campaign marker is applied only when the card is present in CardCache.
                    // Serial 0 members still fill a slot as an empty frame.
                    if(card != null)
                    {
                        chara.SetCampaign(index, questNo, CardCache.Find(ser).ItemNo);
                    }
                    ++index;
                }
            }

            // Pads the remaining member slots up to index 4 with serial 0, so they show the empty
            // placeholder. Slot 5 is left for the helper.
            for (; index < 5; ++index)
            {
                m_MemberObjectList[index].SetParam(teamNo, index, 0);
            }

            // ヘルパーの挿入.
            int helperIndex = 5;
            // The helper always occupies index 5, and its campaign marker uses the leader card's
            // item number.
            MemberObject charaHelper = m_MemberObjectList[helperIndex];
            charaHelper.SetParam(teamNo, helperIndex, helper);
            charaHelper.SetCampaign(helperIndex, questNo, helper.LeaderCard.ItemNo);

            // 友好支援..
            bool isFriend = false;
            // A FriendStatus of 3 or more shows FriendImage; anything lower shows HelperImage.
            // Neither changes if either child is missing.
            if(helper.FriendStatus >= 3)
            {
                isFriend = true;
            }
            GameObject helperSupport = m_teamSelectImage.transform.FindChild("HelperImage").gameObject;
            GameObject friendSupport = m_teamSelectImage.transform.FindChild("FriendImage").gameObject;
            if (helperSupport != null && friendSupport != null)
            {
                if (isFriend)
                {
                    helperSupport.SetActive(false);
                    friendSupport.SetActive(true);
                }
                else
                {
                    helperSupport.SetActive(true);
                    friendSupport.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Returns the serial of the first frame whose long-press flag is set and clears that flag,
        /// so each press is reported once. The result is positive for an owned character, -1 for
        /// the helper and 0 when nothing was pressed.
        /// </summary>
        public long GetDetail()
        {
            foreach (MemberObject charaFrame in m_MemberObjectList)
            {
                if (charaFrame.IsGoDetail)
                {
                    charaFrame.IsGoDetail = false;
                    return charaFrame.Serial;
                }
            }
            return 0;
        }
        /// <summary>
        /// The panel's horizontal anchored position drives all swipe logic in TouchFunc. 0 is
        /// centred and ±540 is a full panel width away.
        /// </summary>
        public float GetPosX()
        {
            return m_teamSelectImage.GetComponent<RectTransform>().anchoredPosition.x;
        }
        /// <summary>
        /// Changes only x and keeps the current y.
        /// </summary>
        public void SetPosX(float x)
        {
            Vector2 pos = m_teamSelectImage.GetComponent<RectTransform>().anchoredPosition;
            pos.x = x;
            m_teamSelectImage.GetComponent<RectTransform>().anchoredPosition = pos;
        }
    }
    /// <summary>
    /// ウィンドウ.
    /// </summary>
    GameObject m_window = null;
    /// <summary>
    /// チーム選択のベース.
    /// </summary>
    GameObject m_teamSelectBase = null;
    /// <summary>
    /// 背景.
    /// </summary>
    GameObject m_bgBase1 = null;
    /// <summary>
    /// 決定ボタン.
    /// </summary>
    GameObject m_decideButton = null;
    /// <summary>
    /// 選択したヘルパーデータ.
    /// </summary>
    HelperClass m_selectHelperData = null;
    /// <summary>
    /// チーム選択アイコン.
    /// </summary>
    List<GameObject> m_iconTeamSelectList = null;

    /// <summary>
    /// MemberObjectを格納している.
    /// </summary>
    List<TeamObject> m_teamObjectList = null;
    /// <summary>
    /// エピソードアイコン.
    /// </summary>
    GameObject m_episodeObject = null;
    /// <summary>
    /// 初期化完了.
    /// </summary>
    bool m_isInit;

    /// <summary>
    /// 次のシーンで来たかどうか
    /// </summary>
    bool m_isStart = false;

    /// <summary>
    /// 選択したチームのインデックス.
    /// </summary>
    private int m_selectTeamIndex = 0;

    /// <summary>
    /// 選択したチーム ナンバー.
    /// </summary>
    private int m_selectTeamNo = 0;

    /// <summary>
    /// クエストの番号.
    /// </summary>
    private int m_questNo = 0;
    /// <summary>
    /// クエストで選んでいたチームナンバー.
    /// </summary>
    private int m_questSelectTeam = 0;

    /// <summary>
    /// Created in Start with a full-screen rect whose callback is TouchFunc.
    /// </summary>
    TouchHandler m_touch = null;
    /// <summary>
    /// True while a drag that began on the team area (the TouchImage on m_teamSelectBase) is in
    /// progress. While it is false, TouchFunc animates the panel toward a snap position.
    /// </summary>
    bool m_isTouchBegin = false;

    /// <summary>
    /// スクロール移動させた場合 true.
    /// </summary>
    bool m_isScrollMove = false;

    /// <summary>
    /// 押したときのposX.
    /// </summary>
    private float m_oldPosX = 0.0f;

    /// <summary>
    /// 押したときのタッチのposX.
    /// </summary>
    private float m_oldTouchPosX = 0.0f;

    /// <summary>
    /// 閉じるボタン.
    /// </summary>
    GameObject m_buttonClose = null;

    // スタートで外部から呼ぶもの.
    public void SetStart(HelperClass value, int questNo, int selectTeam)
    {
        Debug.Log("selectTeam:" + selectTeam.ToString());
        // Both m_questSelectTeam and m_selectTeamNo are set, so the chosen team applies whether or
        // not Start has run yet. Start copies m_questSelectTeam into m_selectTeamNo.
        m_questNo = questNo;
        m_questSelectTeam = selectTeam;

        m_selectTeamNo = selectTeam;
        this.gameObject.SetActive(true);

        // On a repeat call, the window is put back at the same y of 900 that Start uses. Update
        // then replays the entry animation, because m_isInit is already true.
        if (m_window != null)
        {
            Vector2 pos = m_window.GetComponent<RectTransform>().anchoredPosition;
            pos.y = 900.0f;
            m_window.GetComponent<RectTransform>().anchoredPosition = pos;
        }

        m_selectHelperData = value;
        m_isStart = true;
    }

	/// <summary>
    /// 初期処理.
    /// </summary>
	void Start () 
    {
        // Zeroing both offsets makes this rect exactly match its anchors.
        RectTransform backRectTrans = this.gameObject.GetComponent<RectTransform>();
        backRectTrans.offsetMax = Vector2.zero;
        backRectTrans.offsetMin = Vector2.zero;

        // m_isStart is set so the first Update fills in the quest and team data.
        m_isInit = false;
        m_isStart = true;
        m_selectTeamIndex = 0;
        m_selectTeamNo = m_questSelectTeam;

        m_teamObjectList = new List<TeamObject>();


        // 閉じるボタン.
        m_buttonClose = this.gameObject.transform.FindChild("ButtonClose").gameObject;
        // The close button only raises m_isBack, and the sound plays only on its first transition
        // to true.
        m_buttonClose.GetComponent<Button>().onClick.AddListener(() =>
        {
            if(!m_isBack)
            {
                SoundManager.Play(278);
            }
            m_isBack = true;
        });

        // In the two tutorial steps the close button is disabled. This also blocks the back key,
        // since Update checks this button's interactable state.
        if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE) ||
            SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.THIRD_BATTLE))
        {
            m_buttonClose.GetComponent<Button>().interactable = false;
        }

        // 背景.
        m_window = this.gameObject.transform.FindChild("Window").gameObject;
        m_bgBase1 = this.gameObject.transform.FindChild("Window/ImageBgMask/BgBase2/BgBase1").gameObject;
        m_teamSelectBase = m_bgBase1.transform.FindChild("TeamSelectBase").gameObject;

        // The window starts at y 900, the position the entry animation starts from.
        Vector2 posWindow = m_window.GetComponent<RectTransform>().anchoredPosition;
        posWindow.y = 900.0f;
        m_window.GetComponent<RectTransform>().anchoredPosition = posWindow;


        GameObject buttomDecide = m_bgBase1.transform.FindChild("PlateBase/ButtonBase/ImageBg/ButtonGo").gameObject;
        // The decide button only sets m_isDecide. During the tutorial steps, presses are dropped
        // until the demo has ended.
        buttomDecide.GetComponent<Button>().onClick.AddListener(() =>
        {
            //決定ボタンが押された.
            bool tutorialEnable = false;
            if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE) ||
                SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.THIRD_BATTLE))
            {
                tutorialEnable = true;
            }
            if (tutorialEnable)
            {
                if (!SingletonBehaviour<Tutorial>.Instance.IsEndDemo()) // デモが終わっていないなら.
                {
                    return;
                }
            }
            m_isDecide = true;
        });
        m_decideButton = buttomDecide;

        m_window.GetComponent<WindowAnimation>().PosStartAnimation(null, 0);


        // Only the background animation gets subCallBack. That callback sets m_isInit, which gates
        // TouchFunc and makes later refreshes replay the animations.
        m_bgBase1.GetComponent<WindowAnimation>().PosStartAnimation(subCallBack, 0);

        List<TeamClass> teamList = TeamCache.GetAll();
        m_iconTeamSelectList = new List<GameObject>();

        m_touch = new TouchHandler();
        m_touch.Init();

        // The rect covers the whole screen, so TouchFunc receives every touch. It narrows drags to
        // the team area itself with TouchImage checks.
        Rect teamTouchRect = new Rect(0, 0, Screen.width, Screen.height);

        m_touch.AddRect(ref teamTouchRect, TouchFunc);

        GameObject teamNumBase = m_bgBase1.transform.FindChild("TeamNumBase").gameObject;

        int teamCount = teamList.Count;
        for (int i = 1; i <= teamCount; ++i)
        {
            // Indicator icons are created only when there are at least two teams. With one team
            // the list stays empty and setIconTeamSelect does nothing.
            if (teamCount > 1)
            {
                int margin = 20;

                GameObject teamNumImageObj = Instantiate(ResourceManager.Instance.Load("TeamNumImage", typeof(GameObject), "Quest")) as GameObject;
                teamNumImageObj.transform.SetParent(teamNumBase.transform);
                teamNumImageObj.transform.localScale = Vector3.one;
                teamNumImageObj.name = "TeamNumImage" + i.ToString();

                Vector3 pos = teamNumImageObj.transform.localPosition;
                pos.y = 0;
                // Both branches centre the row with icons 20 apart. For 3 teams, addWidth = 20,
                // giving x = -20, 0, 20. For 4 teams, addWidth = 30, giving x = -30, -10, 10, 30.
                if (teamCount % 2 > 0)
                {
                    int addWidth = ((teamCount - 1) / 2) * margin;
                    pos.x = -addWidth + ((i - 1) * margin);
                }
                else
                {
                    int addWidth = (margin * (teamCount - 1)) / 2;
                    pos.x = -addWidth + ((i - 1) * margin);
                }
                teamNumImageObj.transform.localPosition = pos;
                m_iconTeamSelectList.Add(teamNumImageObj);
            }
        }



        // Only two panels exist however many teams there are. One shows the selected team and the
        // other is reloaded with the neighbouring team as the user drags.
        int teamObjectCount = 2;
        GameObject parent = m_bgBase1.transform.FindChild("TeamSelectBase").gameObject;
        for (int i = 0; i < teamObjectCount; ++i)
        {
            
            TeamObject teamObject1 = new TeamObject();
            teamObject1.Create(parent);
            m_teamObjectList.Add(teamObject1);
        }

        // The episode icon is shown or hidden and tinted in Update, depending on the quest's
        // episode.
        m_episodeObject = Instantiate(ResourceManager.Instance.Load("EpisodeIconBase", typeof(GameObject), "Quest")) as GameObject;
        EpisodeIcon epIcon = m_episodeObject.GetComponent<EpisodeIcon>();

        GameObject iconParent = m_bgBase1.transform.FindChild("EpisodeIconBase").gameObject;
        epIcon.Create(null, iconParent);
        epIcon.SetPosition(0, 0);

        // ヘッダー.
        GameObject headerObj = m_window.transform.FindChild("HeaderBase/HeaderBase/TextHeader").gameObject;
        headerObj.GetComponent<Text>().text = LocalizedString.Get("titleTeamSelect");

        // マーキー.
        GameObject teamSelectMarquee = m_window.transform.FindChild("HeaderBase/TeamSelectMarqueeBase/TeamSelectMarquee").gameObject;
        teamSelectMarquee.GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.Quest_TeamSelect));
    }

    /// <summary>
    /// Passed to the background animation in Start and Update. Its only effect is to set m_isInit.
    /// </summary>
    private void subCallBack()
    {
        m_isInit = true;
    }

    /// <summary>
    /// Team numbers are 1-based while icons were created in team order. For example, m_selectTeamNo
    /// 2 lights the OnImage of icon index 1 and turns off all the others.
    /// </summary>
    private void setIconTeamSelect()
    {
        if (m_iconTeamSelectList.Count > 0)
        {
            int teamIndex = m_selectTeamNo - 1;

            int count = 0;
            foreach (GameObject obj in m_iconTeamSelectList)
            {
                GameObject onImageobj = obj.transform.FindChild("OnImage").gameObject;
                if (teamIndex == count)
                {
                    onImageobj.SetActive(true);
                }
                else
                {
                    onImageobj.SetActive(false);
                }
                ++count;
            }
        }
    }

    /// <summary>
    /// Sets the badge colour, label colour and label text for the given kind, then activates the
    /// badge.
    /// </summary>
    private void setColorIcon(GameObject obj, EPISODE_ICON_POS id)
    {
        GameObject textObj = obj.transform.FindChild("Text").gameObject;

        switch (id)
        {
            case TeamSelect.EPISODE_ICON_POS.ICON_MAIN:

                //色
                obj.GetComponent<Image>().color = new Color(249.0f / 255.0f, 240.0f / 255.0f, 90.0f / 255.0f);
                textObj.GetComponent<Text>().color = new Color(255.0f / 255.0f, 198.0f / 255.0f, 75.0f / 255.0f);

                //テキスト
                textObj.GetComponent<Text>().text = "メイン";

                obj.SetActive(true);
                break;
            case TeamSelect.EPISODE_ICON_POS.ICON_SPECIAL:

                obj.GetComponent<Image>().color = new Color(124.0f / 255.0f, 255.0f / 255.0f, 118.0f / 255.0f);
                textObj.GetComponent<Text>().color = new Color(124.0f / 255.0f, 198.0f / 255.0f, 75.0f / 255.0f);

                textObj.GetComponent<Text>().text = "スペシャル";

                obj.SetActive(true);

                break;
            case TeamSelect.EPISODE_ICON_POS.ICON_OPTION:

                obj.GetComponent<Image>().color = new Color(243.0f / 255.0f, 65.0f / 255.0f, 65.0f / 255.0f);
                textObj.GetComponent<Text>().color = new Color(255.0f / 255.0f, 155.0f / 255.0f, 106.0f / 255.0f);

                textObj.GetComponent<Text>().text = "拠点機能";

                obj.SetActive(true);

                break;
        }
    }

    /// <summary>
    /// 更新処理.
    /// </summary>
    void Update()
    {
        // During the tutorial steps, the decide button's interactable state follows whether the
        // demo has ended. It is re-evaluated every frame.
        bool tutorialButtonEnable = false;
        if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE) ||
                SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.THIRD_BATTLE))
        {
            tutorialButtonEnable = true;
        }
        if (tutorialButtonEnable)
        {
            if (!SingletonBehaviour<Tutorial>.Instance.IsEndDemo()) // デモが終わっていないなら.
            {
                m_decideButton.GetComponent<Button>().interactable = false;
            }
            else
            {
                m_decideButton.GetComponent<Button>().interactable = true;
            }
        }

        // Touches are processed before the state branch, so a swipe's m_isScrollMove is already
        // set when the flags below are checked.
        m_touch.Update();
        // A refresh is requested by Start or SetStart and runs once, after which m_isStart is
        // cleared. Otherwise this frame polls the panels' flags.
        if (m_isStart)
        {
            // m_isInit is true only after the first background animation has run its callback. So
            // the entry animations replay on later SetStart calls but not on the first one, which
            // Start already animated.
            if (m_isInit)
            {
                m_window.GetComponent<WindowAnimation>().PosStartAnimation(null, 0);
                m_bgBase1.GetComponent<WindowAnimation>().PosStartAnimation(subCallBack, 0);
            }


            QuestDetail question = Master.Instance.FindEntity<QuestEntity>().Find(m_questNo);


            GameObject vitObj = m_bgBase1.transform.FindChild("PlateBase/VitBase/Text").gameObject;


            // A positive consume item number shows that item's name and count, with the count
            // comma-formatted. Otherwise the quest's stamina cost is shown.
            int consumeItemNo = question.ConsumeItemNo;
            if (consumeItemNo > 0)
            {
                EmissionItemDetail emitItemDetail = Master.Instance.FindEntity<EmissionItemEntity>().Find(consumeItemNo);
                if (emitItemDetail != null)
                {
                    int itemNo = emitItemDetail.ItemNo;
                    ItemDetail itemDetail = Master.Instance.FindEntity<ItemEntity>().Find(itemNo);
                    vitObj.GetComponent<Text>().text = "消費" + itemDetail.Name + "×" + PRIROVEL.Utility.Text.CommaText(question.ConsumeItemCnt.ToString());
                }
            }
            else
            {
                // The text colour is reset each refresh so a campaign colour from an earlier quest
                // does not linger.
                vitObj.GetComponent<Text>().color = new Color(255.0f / 255.0f, 238.0f / 255.0f, 122.0f / 255.0f);
                int questVit = question.Vit;
                List<CampaignDetail> questCampaignList = new List<CampaignDetail>();
                // Only the first running stamina campaign for this quest's episode applies, and
                // the result is rounded up. For example, Vit 10 × 0.5 gives 5, and Vit 10 × 0.33 =
                // 3.3 gives 4.
                if (CampaignUtil.IsRunning(CampaignType.QuestStaminaDOWN, ref questCampaignList))
                {
                    foreach (CampaignDetail detail in questCampaignList)
                    {
                        if (detail.EpisodeNo == question.EpisodeNo)
                        {
                            questVit = (int)Math.Ceiling(questVit * detail.CampaignValue);
                            vitObj.GetComponent<Text>().color = CampaignUtil.TextColor;
                            break;
                        }
                    }
                }
                vitObj.GetComponent<Text>().text = "消費スタミナ" + questVit.ToString();
            }

            // クエストレベルの変更.
            GameObject questNoObj = m_bgBase1.transform.FindChild("QuestNoImage/Text").gameObject;
		    // A positive quest level shows the localized "QuestLevel<n>" string. Otherwise the
		    // story number is shown followed by 話.
		    if(question.QuestLevel > 0)
		    {
				string questLevel = LocalizedString.Get("QuestLevel" + question.QuestLevel.ToString ());
				questNoObj.GetComponent<Text>().text = questLevel;
		    }
            else
            {
                questNoObj.GetComponent<Text>().text = question.StoryNo.ToString() + "話";
            }

            // Both panels are loaded with the selected team and centred. TouchFunc later moves the
            // non-current one a width away and reloads it with a neighbour once a drag starts.
            foreach (TeamObject teamObject in m_teamObjectList)
            {
                teamObject.SetParam(m_selectTeamNo, m_selectHelperData, m_questNo);
                teamObject.SetPosX(0);
            }
            setIconTeamSelect();

            // エピソードのアイコン.
            if (m_questNo > 0)
            {
                EpisodeDetail episode = Master.Instance.FindEntity<EpisodeEntity>().Find(question.EpisodeNo);

                if (episode != null)
                {
                    m_episodeObject.SetActive(true);
                    m_episodeObject.GetComponent<EpisodeIcon>().SetEpisode(episode);
                }
                else
                {
                    m_episodeObject.SetActive(false);
                }

                // An episode kind of 1 or less gets the silver icon and main badge, and a higher
                // kind gets the yellow icon and special badge. With no episode found, the badge is
                // left unchanged.
                GameObject episodeObj = m_bgBase1.transform.FindChild("MainEpImage").gameObject;
                //通常クエストとスペシャルクエスト.
                if (episode != null && episode.EpisodeKind <= 1) //通常.
                {
                    m_episodeObject.GetComponent<EpisodeIcon>().SetIconColor("silver");
                    setColorIcon(episodeObj, EPISODE_ICON_POS.ICON_MAIN);
                }
                else if (episode != null && episode.EpisodeKind > 1) //スペシャル.
                {
                    m_episodeObject.GetComponent<EpisodeIcon>().SetIconColor("yellow");
                    setColorIcon(episodeObj, EPISODE_ICON_POS.ICON_SPECIAL);
                }
            }

            m_isMoveSetTeam = false;
            m_isStart = false;
        }
        else
        {
            // At most one action is taken per frame, and each return also skips the episode icon
            // update and back key check below. A press made while the panel had been scrolled is
            // consumed but ignored.
            foreach (TeamObject teamObject in m_teamObjectList)
            {
                if (teamObject.IsGoSetTeam)
                {
                    teamObject.IsGoSetTeam = false;
                    if(m_isScrollMove)
                    {
                        return;
                    }

                    m_isMoveSetTeam = true;
                    return;
                }
                // GetDetail clears the long-press flag even when the action is then skipped for
                // scrolling or the tutorial, so a dropped press is not retried.
                long charaSerial = teamObject.GetDetail();
                if (charaSerial > 0)
                {
                    if(m_isScrollMove)
                    {
                        return;
                    }
                    bool tutorialEnable = false;
                    if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE) ||
                        SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.THIRD_BATTLE))
                    {
                        tutorialEnable = true;
                    }
                    if (tutorialEnable)
                    {
                        return;
                    }
                    PRIROVEL.CharaDetail.CharaDetail.OpenDialog(charaSerial, false, false, true, null, true);
                }
                else if (charaSerial < 0)
                {
                    // A negative serial can only come from the helper slot, so the dialog is built
                    // from the helper's leader card stats rather than an owned serial.
                    if (m_isScrollMove)
                    {
                        return;
                    }

                    LeaderCardClass data = m_selectHelperData.LeaderCard;
                    int itemNo = data.ItemNo;
                    int cardLevel = data.CardLevel;
                    int specialAttackLevel = data.SpecialAttackLevel;
                    int style1No = data.Style1No;
                    int style1Lv = data.Style1Lv;
                    int style2No = data.Style2No;
                    int style2Lv = data.Style2Lv;
                    int hp = data.Hp;
                    int attack = data.Attack;
                    int recover = data.Recover;
                    int limitbreakHp = data.LimitbreakHp;
                    int limitbreakAttack = data.LimitbreakAttack;
                    int limitbreakRecover = data.LimitbreakRecover;


                    PRIROVEL.CharaDetail.CharaDetail.OpenDialog(itemNo, cardLevel, specialAttackLevel, style1No, style1Lv, style2No, style2Lv, hp, attack, recover, limitbreakHp, limitbreakAttack, limitbreakRecover, true, false, true, null, true);
                    return;
                }
            }
        }

        
        // Called here every frame that reaches this point, after the state branch.
        m_episodeObject.GetComponent<EpisodeIcon>().Update();

        // A do/while(false) used as a chain of early breaks. The back key is honoured only when
        // m_isBack is not already set, the close button is shown and interactable, and none of the
        // named scenes, the character detail dialog or a common alert is open.
        do
        {
            if (m_isBack)
            {
                break;
            }
            if (!m_buttonClose.activeSelf) // ボタンが消えているなら.
            {
                break;
            }
            if (!m_buttonClose.GetComponent<Button>().interactable)
            {
                break;
            }

            if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("Tips"))
            {
                break;
            }

            if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("DummyIndicator"))
            {
                break;
            }

            if(SingletonBehaviour<PFSceneManager>.Instance.GetScene("CharaMaxPopup"))
            {
                break;
            }

            if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("UmehoshiPopup"))
            {
                break;
            }
            if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo"))
            {
                break;
            }

            if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
            {
                break;
            }

            if (CommonAlert.CheckEnable())
            {
                break;
            }

            // Same effect as the close button, but the sound is always played, since the earlier
            // break has already excluded m_isBack being set.
            bool isBackPressed = SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(gameObject);

            if (isBackPressed)
            {
                // 戻るキーが押された時.
                SoundManager.Play(278);
                m_isBack = true;
            }
        } while (false);

    }

    /// <summary>
    /// Drives dragging and snapping of the two team panels. Nothing happens before the entry
    /// animation callback, during the tutorial steps, or while the named popup scene is open.
    /// </summary>
    private void TouchFunc(TouchInfo _info)
    {
        if(!m_isInit)
        {
            return;
        }

        if(m_teamObjectList.Count == 0)
        {
            return;
        }

        if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE) ||
                SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.THIRD_BATTLE))
        {
            return;
        }

        if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("UmehoshiPopup"))
        {
            return;
        }

        // Each new touch resets the drag and scroll flags before the dialog checks. So a fresh
        // gesture starts clean even if a dialog then blocks it.
        if (_info.TouchType == TouchEventType.Began)
        {
            m_isTouchBegin = false;
            m_isScrollMove = false;
            Menu.SetInvalidTouch(false);
        }
        if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
        {
            return;
        }
        if (CommonAlert.CheckEnable())
        {
            return;
        }

        if (m_teamObjectList.Count > 1)
        {
            GameObject obj = m_teamSelectBase;


            // A move that leaves the team area ends the drag, which lets the snap logic below take
            // over on the same call.
            if (m_isTouchBegin && _info.TouchType == TouchEventType.Moved && !obj.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Moved))
            {
                m_isTouchBegin = false;
            }

            // nowIndex is the panel showing the selected team, and nowEotherIndex is the other of
            // the two.
            int nowIndex = m_selectTeamIndex;
            int nowEotherIndex = 1;
            if (nowIndex == 0)
            {
                nowEotherIndex = 1;
            }
            else
            {
                nowEotherIndex = 0;
            }
            TeamObject teamObject = m_teamObjectList[nowIndex];


            // A displacement of more than 10 units marks this gesture as a scroll. Update then
            // ignores button and long-press actions until the next touch begins.
            if (teamObject.GetPosX() > 10 || teamObject.GetPosX() < -10)
            {
                m_isScrollMove = true;
            }

            TeamObject teamObjectOhter = m_teamObjectList[nowEotherIndex];


            // Records the panel x and touch x at the start of a drag, and later moves are measured
            // from them.
            if (!m_isTouchBegin && obj.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Began))
            {
                m_oldPosX = teamObject.GetPosX();
                m_oldTouchPosX = _info.DevicePos.x;
                m_isTouchBegin = true;
            }
            else if (m_isTouchBegin)
            {
                if (_info.TouchType == TouchEventType.Moved || _info.TouchType == TouchEventType.Stationary)
                {
                    // The panel follows the finger by the same delta. For example, a start at
                    // panel x 0 and touch x 300, with the touch now at 180, puts the panel at
                    // -120.
                    float addPos = _info.DevicePos.x - m_oldTouchPosX;
                    teamObject.SetPosX(m_oldPosX + addPos);
                }
            }

            float width = 540.0f;

            // A panel moved right reveals the previous team on its left, wrapping from team 1 to
            // the last team. The other panel is reloaded only when it holds a different team, so
            // dragging does not rebuild it every call.
            if(teamObject.GetPosX() > 0)
            {
                int nextTeamNo = m_selectTeamNo - 1;
                if(nextTeamNo <= 0)
                {
                    nextTeamNo = TeamCache.GetAll().Count;
                }
                if(m_teamObjectList[nowEotherIndex].TeamNo != nextTeamNo)
                {
                    m_teamObjectList[nowEotherIndex].SetParam(nextTeamNo, m_selectHelperData, m_questNo);
                }
            }
            else if(teamObject.GetPosX() < 0)
            {
                // A panel moved left reveals the next team on its right, wrapping from the last
                // team back to 1. For example, with 3 teams and team 3 selected, the other panel
                // loads team 1.
                int nextTeamNo = m_selectTeamNo + 1;
                if(nextTeamNo > TeamCache.GetAll().Count)
                {
                    nextTeamNo = 1;
                }
                if(m_teamObjectList[nowEotherIndex].TeamNo != nextTeamNo)
                {
                    m_teamObjectList[nowEotherIndex].SetParam(nextTeamNo, m_selectHelperData, m_questNo);
                }
            }

            // When no drag is active, the panel snaps at 2000 units per second scaled by
            // Time.deltaTime. Within a quarter width (135) of centre it springs back to 0; beyond
            // that it keeps moving outward to a full width (540).
            if (!m_isTouchBegin)
            {
                // 540 / 4 = 135 is the threshold between returning to the current team and
                // switching to the neighbour.
                float oneFourthWidth = width / 4; // 1/4のwidthきり替え.
                float nowPosX = teamObject.GetPosX();
                if (nowPosX != 0)
                {
                    if (nowPosX > 0 && nowPosX <= oneFourthWidth)
                    {
                        nowPosX -= Time.deltaTime * 2000.0f;
                        if (nowPosX < 0)
                        {
                            nowPosX = 0;
                        }
                        teamObject.SetPosX(nowPosX);
                    }
                    else if (nowPosX < 0 && nowPosX >= -oneFourthWidth)
                    {
                        nowPosX += Time.deltaTime * 2000.0f;
                        if (nowPosX > 0)
                        {
                            nowPosX = 0;
                        }
                        teamObject.SetPosX(nowPosX);
                    }
                    else if (nowPosX > oneFourthWidth)
                    {
                        // Moving outward: for example, from x 200 at a deltaTime of 0.016, one
                        // call adds 32, giving 232. Once it reaches 540, the selection switches.
                        nowPosX += Time.deltaTime * 2000.0f;
                        if (nowPosX >= width)
                        {
                            nowPosX = width;
                            // Reaching full width swaps the panel roles. The selected team number
                            // comes from the incoming panel, already loaded with the neighbour,
                            // and the indicator icons follow.
                            if (m_selectTeamIndex == 0)
                            {
                                m_selectTeamIndex = 1;
                                nowEotherIndex = 0;
                            }
                            else
                            {
                                m_selectTeamIndex = 0;
                                nowEotherIndex = 1;
                            }
                            m_selectTeamNo = m_teamObjectList[m_selectTeamIndex].TeamNo;
                            teamObject.SetPosX(nowPosX);
                            setIconTeamSelect();
                        }
                        else
                        {
                            teamObject.SetPosX(nowPosX);
                        }
                    }
                    else if (nowPosX < -oneFourthWidth)
                    {
                        nowPosX -= Time.deltaTime * 2000.0f;
                        if (nowPosX <= -width)
                        {
                            // In this direction the outgoing panel is also parked at +width.
                            // Because its x is now positive, the placement step below puts the
                            // incoming panel at 0.
                            nowPosX = width;

                            if (m_selectTeamIndex == 0)
                            {
                                m_selectTeamIndex = 1;
                                nowEotherIndex = 0;
                            }
                            else
                            {
                                m_selectTeamIndex = 0;
                                nowEotherIndex = 1;
                            }
                            m_selectTeamNo = m_teamObjectList[m_selectTeamIndex].TeamNo;
                            teamObject.SetPosX(nowPosX);
                            setIconTeamSelect();
                        }
                        else
                        {
                            teamObject.SetPosX(nowPosX);
                        }
                    }
                }
            }
            // Keeps the other panel exactly one width from the current one, on the side opposite
            // its offset. For example, a current x of -120 places the other at 420, and a current
            // x of 540 places it at 0.
            if (teamObject.GetPosX() > 0)
            {
                teamObjectOhter.SetPosX(teamObject.GetPosX() - width);
            }
            else
            {
                teamObjectOhter.SetPosX(teamObject.GetPosX() + width);
            }
        }
    }
}
