/*
 * Drives a quest information panel with a popup for quest details. Start wires the detail and
 * decide buttons and hides the dim overlay, and Update runs a small state machine: the list view,
 * then popup setup, a grow animation, and an open popup that waits for close or back input.
 * SetQuestNo only marks a change, and the next list-view frame rebuilds every section through
 * resetQuestInfo. That rebuild needs the popup object passed in by SetQuestDetailObj. Callers poll
 * IsInfo and IsNext, and async sprite loads report back through LoadForce and loadEndDelegate.
 */
using System.Collections.Generic;
using UnityEngine;
using PRIROVEL.Engine;
using UnityEngine.UI;

public class QuestInfo : MonoBehaviour {

	// Use this for initialization
	void Start () {
        // The surrounding list is found by its clone name. Its close button and dim overlay are
        // later toggled by the popup states in Update.
        GameObject episodeList = GameObject.Find("EpisodeList(Clone)");
        m_buttonClose = episodeList.transform.FindChild("ImageEpisode/ButtonClose").gameObject;
        m_questInfoBlack = episodeList.transform.FindChild("QuestInfoBlack").gameObject;
        m_questInfoBlack.SetActive(false);

        // Setting m_isChange here makes the first list-view frame fill the panel for whatever
        // m_QuestNo holds.
        m_isChange = true;
        m_step = QUEST_STEP.BASIC_UPDATE;
        m_isBack = false;

        GameObject detailButton = this.gameObject.transform.FindChild("DetailButtonBase/DetailButton").gameObject;
        bool isTutorialBattle = false;
        // During the second and third tutorial battles the detail button is disabled, so the popup
        // can't be opened.
        if (Tutorial.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE) ||
            Tutorial.Instance.IsTutorialStep(TutorialStep.THIRD_BATTLE))
        {
            isTutorialBattle = true;
        }
        if (isTutorialBattle)
        {
            detailButton.GetComponent<Button>().interactable = false;
        }
        else
        {
            detailButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                // The tap sound plays only on the first press. Later taps keep m_IsInfo true
                // without replaying it until closing the popup clears the flag.
                if (!m_IsInfo)
                {
			        SoundManager.Play((int)SoundManager.SE.TAP_DECIDE, -1);
                }
                m_IsInfo = true;
            });
        }

        GameObject decideButton = this.gameObject.transform.FindChild("DecideButtonBase/DecideButton").gameObject;
        decideButton.GetComponent<Button>().onClick.AddListener(() =>
        {
            // The sound plays once, and the flag then stays true until a caller clears it with
            // SetNext.
            if (!m_isNext)
            {
			    SoundManager.Play((int)SoundManager.SE.TAP_DECIDE, -1);
            }
            m_isNext = true;
        });
        m_decideButton = decideButton;

        // Null defers building the five EX character images to the first resetQuestInfo call.
        m_EXCharaImageList = null;
	}

    /// <summary>
    /// This is the callback for the force icon load started in resetQuestInfo. Data carries the
    /// Force image object that was hidden before the request, so it becomes visible only when a
    /// Sprite result arrives. On failure or a non-sprite result it stays hidden.
    /// </summary>
    public void LoadForce(LoadParameter _parameter)
    {
        if (!_parameter.IsFailed)
        {
            Sprite sprite = _parameter.ResultObject as Sprite;
            if (sprite == null)
            {
                return;
            }
            GameObject jobImage = _parameter.Data as GameObject;
            jobImage.GetComponent<Image>().sprite = sprite;
            jobImage.SetActive(true);
        }
    }

    /// <summary>
    /// This is the callback for the enemy face thumbnail, and Data is the EnemyFace object. On any
    /// load that didn't fail and whose target exists, it assigns the result cast to Sprite and
    /// shows the object.
    /// </summary>
    public void loadEndDelegate(LoadParameter p)
    {
        if (!p.IsFailed)
        {
            Sprite sprite = p.ResultObject as Sprite;
            GameObject enemyImage = p.Data as GameObject;
            if (enemyImage == null)
            {
                return;
            }
            enemyImage.GetComponent<Image>().sprite = sprite;
            enemyImage.SetActive(true);
        }
    }

    private void resetQuestInfo(int questNo)
    {
        // Returns before touching any UI when the quest number isn't positive or no popup object
        // has been set. Update clears m_isChange regardless, so the panel stays unfilled until
        // SetQuestNo is called again.
        if (questNo <= 0)
        {
            return;
        }
        if (m_questDetail == null)
        {
            return;
        }
        QuestDetail questDetail = Master.Instance.FindEntity<QuestEntity>().Find(questNo);
        QuestClass questClass = QuestCache.Find(questNo);

        GameObject infoText = this.gameObject.transform.FindChild("InfoText").gameObject;
        infoText.GetComponent<Text>().text = PRIROVEL.Utility.Text.ReplaceBreak(questDetail.Info);

        List<int> enemyList = new List<int>();
        // A quest with no rounds stops here, so every later section keeps what the previous quest
        // left in it.
        List<RoundDetail> roundDetailList = Master.Instance.FindEntity<RoundEntity>().FindCollection("questNo == " + questNo.ToString());
        if (roundDetailList.Count <= 0)
        {
            return;
        }
        // Each round adds up to six enemy numbers. Zero slots are skipped, and repeats across
        // rounds are kept.
        foreach (RoundDetail roundDetail in roundDetailList)
        {
            if (roundDetail.EnemyNo1 != 0) { enemyList.Add(roundDetail.EnemyNo1); }
            if (roundDetail.EnemyNo2 != 0) { enemyList.Add(roundDetail.EnemyNo2); }
            if (roundDetail.EnemyNo3 != 0) { enemyList.Add(roundDetail.EnemyNo3); }
            if (roundDetail.EnemyNo4 != 0) { enemyList.Add(roundDetail.EnemyNo4); }
            if (roundDetail.EnemyNo5 != 0) { enemyList.Add(roundDetail.EnemyNo5); }
            if (roundDetail.EnemyNo6 != 0) { enemyList.Add(roundDetail.EnemyNo6); }
        }
        // The detail button sits at -80 when the quest consumes nothing, and at -50 when the
        // consume-item row is shown.
        if (questDetail.ConsumeItemNo == 0 || questDetail.ConsumeItemCnt == 0)
        {
            GameObject detailButtonBase = this.gameObject.transform.FindChild("DetailButtonBase").gameObject;
            Vector2 pos = detailButtonBase.GetComponent<RectTransform>().anchoredPosition;
            pos.y = -80.0f;
            detailButtonBase.GetComponent<RectTransform>().anchoredPosition = pos;
        }
        else
        {
            GameObject detailButtonBase = this.gameObject.transform.FindChild("DetailButtonBase").gameObject;
            Vector2 pos = detailButtonBase.GetComponent<RectTransform>().anchoredPosition;
            pos.y = -50.0f;
            detailButtonBase.GetComponent<RectTransform>().anchoredPosition = pos;
        }

        //ボスドロップ画像処理
        List<int> bossList = new List<int>(); 
        List<DropDetail> dropDetailList = new List<DropDetail>();
        // Only boss enemies count. For each one, every drop row in its drop group with a positive
        // item number is collected, in the order the master returns them.
        foreach (int enemyNo in enemyList)
        {
            if (enemyNo <= 0)
            {
                continue;
            }
            EnemyDetail enemyDetail = Master.Instance.FindEntity<EnemyEntity>().Find(enemyNo);
            if (enemyDetail != null)
            {
                if (enemyDetail.IsBoss > 0)
                {
                    bossList.Add(enemyNo);
                    int dropGroupNo = enemyDetail.DropGroupNo;
                    List<DropDetail> lst = Master.Instance.FindEntity<DropEntity>().FindCollection("dropGroupNo == " + dropGroupNo.ToString());
                    foreach (DropDetail dropDetail in lst)
                    {
                        int itemNo = dropDetail.EmissionItemNo;
                        if (itemNo > 0)
                        {
                            dropDetailList.Add(dropDetail);
                        }
                    }
                }
            }
        }


        // isEmit is false during the two tutorial battles and is passed to the boss-drop and
        // first-clear reward slots.
        bool isEmit = true;
        if (Tutorial.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE) ||
    Tutorial.Instance.IsTutorialStep(TutorialStep.THIRD_BATTLE))
        {
            isEmit = false;
        }

        GameObject bossRewardBase = this.gameObject.transform.FindChild("DropItemBase").gameObject;
        int itemChildCnt = bossRewardBase.transform.childCount;
        // Each reward slot is instantiated once, when its base has no children. Later resets find
        // that same clone by name and reuse it.
        if (itemChildCnt == 0)
        {
            GameObject itemObject = GameObject.Instantiate(ResourceManager.Instance.Load("RewardItemObject", typeof(GameObject), "Quest")) as GameObject;
            itemObject.transform.SetParent(bossRewardBase.transform);
            itemObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }
        GameObject bossRewardObject = bossRewardBase.transform.FindChild("RewardItemObject(Clone)").gameObject;
        int dLen = dropDetailList.Count;
        if (bossRewardObject != null && dLen > 0)
        {
            // Only the last collected drop is shown. For example, a boss dropping A and B followed
            // by a boss dropping C shows C.
            int itemNo = dropDetailList[dLen - 1].EmissionItemNo;
            bossRewardObject.GetComponent<RewardItemObject>().SetEmissionItem(itemNo, 0, "Quest", true, isEmit);
            bossRewardObject.GetComponent<RewardItemObject>().SetScale(0.75f);
        }


        //はじめて報酬処理
        GameObject rewardBase = this.gameObject.transform.FindChild("RewardItemBase").gameObject;
        int childCnt = rewardBase.transform.childCount;
        if (childCnt == 0)
        {
            GameObject itemObject = GameObject.Instantiate(ResourceManager.Instance.Load("RewardItemObject", typeof(GameObject), "Quest")) as GameObject;
            itemObject.transform.SetParent(rewardBase.transform);
            itemObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
        }
        GameObject rewardObject = rewardBase.transform.FindChild("RewardItemObject(Clone)").gameObject;
        GameObject stampObject = this.gameObject.transform.FindChild("RewardItemStamp").gameObject;
        stampObject.SetActive(false);
        // The first-clear reward uses the first row of its group. Once Clear_Cnt is above zero, it
        // is grayed and stamped.
        if (rewardObject != null && questDetail.QuestFirstRewardGroupNo > 0)
        {
            int questRewardGroupNo = questDetail.QuestFirstRewardGroupNo;
            List<QuestRewardDetail> questRewardList = Master.Instance.FindEntity<QuestRewardEntity>().FindCollection("questRewardGroupNo == " + questRewardGroupNo.ToString());
            if (questRewardList.Count > 0)
            {
                QuestRewardDetail questRewardDetail = questRewardList[0];
                rewardObject.GetComponent<RewardItemObject>().SetEmissionItem(questRewardDetail.EmissionItemNo, questRewardDetail.DropCnt, "Quest", true, isEmit);
                if (questClass.Clear_Cnt > 0)
                {
                    stampObject.SetActive(true);
                    rewardObject.GetComponent<RewardItemObject>().SetColor(Color.gray);
                }
                else
                {
                    stampObject.SetActive(false);
                    rewardObject.GetComponent<RewardItemObject>().SetColor(Color.white);
                }
                rewardObject.GetComponent<RewardItemObject>().SetScale(0.75f);
            }
        }

        //挑戦権処理
        GameObject useItemImage = GameObjectExtensions.Extensions.FindChildRecursively(this.gameObject, "UseItemImage");
        GameObject useItemText = GameObjectExtensions.Extensions.FindChildRecursively(this.gameObject, "UseItemText");
        useItemImage.SetActive(false);
        useItemText.SetActive(false);
        // Each reset starts with m_isGo true and the decide button enabled, and only a missing
        // consume item turns both off. Update reads m_isGo to re-enable the button after the
        // tutorial demo.
        m_isGo = true;
        m_decideButton.GetComponent<Button>().interactable = true;
        if (questDetail.ConsumeItemNo > 0 && questDetail.ConsumeItemCnt > 0)
        {
            int itemGroupNo = questDetail.ConsumeItemNo;         
            // ConsumeItemNo is an emission-item number. Its ItemNo gives the item used for the
            // icon, the name and the cache count.
            EmissionItemDetail itemGroupDetail = Master.Instance.FindEntity<EmissionItemEntity>().Find(itemGroupNo);
            int itemNo = itemGroupDetail.ItemNo;
            int consumeNum = questDetail.ConsumeItemCnt;
            useItemImage.SetActive(true);
            useItemText.SetActive(true);

            // Like the reward slots, the icon is made once and reused on later resets.
            if (useItemImage.transform.childCount == 0)
            {
                GameObject newItemObject = GameObject.Instantiate(ResourceManager.Instance.Load("RewardItemObject", typeof(GameObject), "Quest")) as GameObject;
                newItemObject.transform.SetParent(useItemImage.transform);
            }
            GameObject itemObject = useItemImage.transform.FindChild("RewardItemObject(Clone)").gameObject;
            itemObject.GetComponent<RewardItemObject>().SetIcon(itemNo, "Quest", true);
            itemObject.GetComponent<RewardItemObject>().SetScale(0.5f);
            ItemDetail itemDetail = Master.Instance.FindEntity<ItemEntity>().Find(itemNo);
            useItemText.GetComponent<Text>().text = itemDetail.Name + "×" + consumeNum + "必要";
            //2000003,2000001は、選択時にアイテムをもってなくてもいけるように対応
            if (itemNo == 2000003 || itemNo == 2000001)
            {
                m_decideButton.GetComponent<Button>().interactable = true;
            }
            else
            {
                ItemClass itemClass = ItemCache.Find(itemNo);
                if (itemClass != null)
                {
                    // For example, with consumeNum 3 an ItemCnt of 2 disables the button and sets
                    // m_isGo false, while 3 enables it. An item absent from the cache counts as
                    // none held.
                    if (itemClass.ItemCnt >= consumeNum)
                    {
                        m_decideButton.GetComponent<Button>().interactable = true;
                    }
                    else
                    {
                        //挑戦権がたりないよ表示
                        m_isGo = false;
                        m_decideButton.GetComponent<Button>().interactable = false;
                    }
                }
                else
                {
                    //挑戦権がたりないよ表示
                    m_isGo = false;
                    m_decideButton.GetComponent<Button>().interactable = false;
                }
            }
        }


        GameObject titleChallenge = this.m_questDetail.transform.FindChild("TitleChallenge/ChallengeText").gameObject;
        titleChallenge.GetComponent<Text>().text = LocalizedString.Get("QuestInfoText1");
        GameObject titleEnemy = this.m_questDetail.transform.FindChild("TitleEnemy/EnemyText").gameObject;
        titleEnemy.GetComponent<Text>().text = LocalizedString.Get("QuestInfoText2");
        GameObject titleEXChara = this.m_questDetail.transform.FindChild("TitleEXChara/EXCharaText").gameObject;
        titleEXChara.GetComponent<Text>().text = LocalizedString.Get("QuestInfoText3");
        // The five EX character images are created under EXCharaBase1 to EXCharaBase5 on the first
        // reset only and reused afterwards.
        if (this.m_EXCharaImageList == null)
        {
            this.m_EXCharaImageList = new List<GameObject>();
            for (int i = 1; i <= 5; ++i)
            {
                GameObject parentObj = this.m_questDetail.transform.FindChild("EXCharaBase" + i).gameObject;
                GameObject charaImageObj = UnityEngine.Object.Instantiate(ResourceManager.Instance.Load("EXCharaImage", typeof(GameObject), "Quest")) as GameObject;
                charaImageObj.transform.SetParent(parentObj.transform);
                m_EXCharaImageList.Add(charaImageObj);
            }
        }
        // All five boss slots are hidden first, so a quest with fewer bosses leaves nothing from
        // the previous one showing.
        GameObject enemyImage1 = this.m_questDetail.transform.FindChild("EnemyImage1").gameObject;
        enemyImage1.SetActive(false);
        GameObject enemyImage2 = this.m_questDetail.transform.FindChild("EnemyImage2").gameObject;
        enemyImage2.SetActive(false);
        GameObject enemyImage3 = this.m_questDetail.transform.FindChild("EnemyImage3").gameObject;
        enemyImage3.SetActive(false);
        GameObject enemyImage4 = this.m_questDetail.transform.FindChild("EnemyImage4").gameObject;
        enemyImage4.SetActive(false);
        GameObject enemyImage5 = this.m_questDetail.transform.FindChild("EnemyImage5").gameObject;
        enemyImage5.SetActive(false);
        List<int> enemyRegisterList = new List<int>();
        int index = 1;
        // Bosses fill slots in order, at most five. A boss whose card (enemyDetail.ItemNo) is
        // already shown skips ++index through continue, so it takes no slot: bosses A, B and a
        // second A fill slots 1 and 2 only.
        foreach (int enemyNo in bossList)
        {
            if (index > 5)
            {
                break;
            }
            if (enemyNo > 0)
            {
                EnemyDetail enemyDetail = Master.Instance.FindEntity<EnemyEntity>().Find(enemyNo);
                if (enemyRegisterList.Exists((x) => x == enemyDetail.ItemNo))
                {
                    continue;
                }
                GameObject enemyImageBase = this.m_questDetail.transform.FindChild("EnemyImage" + index).gameObject;
                enemyImageBase.SetActive(true);
                GameObject enemyImage = enemyImageBase.transform.FindChild("IconFrameImage/EnemyFace").gameObject;
                CardDetail cardDetail = Master.Instance.FindEntity<CardEntity>().Find(enemyDetail.ItemNo);
                enemyImage.SetActive(false);
                // The face and force icons are hidden and then loaded asynchronously, and the
                // callbacks show them once sprites arrive. The face uses the card's image base
                // name plus "_th".
                ResourceManager.Instance.LoadAsync(cardDetail.ImageBaseName + "_th", typeof(Sprite), "Quest", new LoadEndDelegate(loadEndDelegate), enemyImage);
                GameObject nameText = enemyImageBase.transform.FindChild("NameText").gameObject;
                nameText.GetComponent<Text>().text = cardDetail.Name;
                GameObject jobImage = enemyImage.transform.FindChild("Force").gameObject;
                //タイプの処理
                ForceDetail forceDetail = Master.Instance.FindEntity<ForceEntity>().Find(cardDetail.ForceNo);
                string forceImageStr = "";
                int forceNo = 0;
                // A card with no force row falls back to attribute 0. Values up to 5 are
                // zero-padded to two digits, so 3 gives ui_icon_force_a_03, and anything above 5
                // uses the 05 icon.
                if (forceDetail != null)
                {
                    forceNo = forceDetail.ForceAttributeNo;
                }
                if (forceNo <= 5)
                {
                    forceImageStr = "ui_icon_force_a_" + forceNo.ToString("00");
                }
                else
                {
                    forceImageStr = "ui_icon_force_a_05";
                }
                jobImage.SetActive(false);
                ResourceManager.Instance.LoadAllAsync("common", forceImageStr, typeof(Sprite), "Quest", new PRIROVEL.Engine.LoadEndDelegate(LoadForce), jobImage);

                enemyRegisterList.Add(enemyDetail.ItemNo);
            }
            ++index;
        }

        // cflagList and challengeNoList are parallel by position: entry i-1 holds the clear flag
        // and the challenge number for ChallengeImage i.
        List<int> cflagList = new List<int>();
        cflagList.Add(questClass.Challenge1_Clear_Flag);
        cflagList.Add(questClass.Challenge2_Clear_Flag);
        cflagList.Add(questClass.Challenge3_Clear_Flag);
        cflagList.Add(questClass.Challenge4_Clear_Flag);
        List<int> challengeNoList = new List<int>();
        challengeNoList.Add(questDetail.Challenge1No);
        challengeNoList.Add(questDetail.Challenge2No);
        challengeNoList.Add(questDetail.Challenge3No);
        challengeNoList.Add(questDetail.Challenge4No);

 
        // This grey (149/255, about 0.58 per channel) marks cleared challenges on both the reward
        // icon and the text.
        Color stampColor = new Color(149f/255f, 149f / 255f, 149f / 255f);
        for (int i = 1; i <= 4; ++i)
        {
            int challengeNo = challengeNoList[i - 1];
            GameObject challengeImageObj = this.m_questDetail.transform.FindChild("ChallengeFieldBase/ChallengeImage"+i).gameObject;
            QuestChallengeDetail questChallengeDetail = Master.Instance.FindEntity<QuestChallengeEntity>().Find(challengeNo);
            GameObject infoTextObj = challengeImageObj.transform.FindChild("InfoText").gameObject;
            if (questChallengeDetail != null)
            {
                infoTextObj.SetActive(true);
                string infoTextStr = questChallengeDetail.Info;
                // Info is a format string. Challenge type 5 fills it with the character name
                // looked up from ConditionValue, type 6 with the force name, and any other type
                // with the raw ConditionValue number.
                if (questChallengeDetail.ChallengeNo == 5)
                {
                    CharaDetail charaDetail = Master.Instance.FindEntity<CharaEntity>().Find(questChallengeDetail.ConditionValue);
                    string name = charaDetail.Name;
                    infoTextStr = string.Format(infoTextStr, name);
                }
                else if (questChallengeDetail.ChallengeNo == 6)
                {
                    ForceDetail forceDetail = Master.Instance.FindEntity<ForceEntity>().Find(questChallengeDetail.ConditionValue);
                    string name = forceDetail.Name;
                    infoTextStr = string.Format(infoTextStr, name);
                }
                else
                {
                    infoTextStr = string.Format(infoTextStr, questChallengeDetail.ConditionValue);
                }
                infoTextStr = PRIROVEL.Utility.Text.ReplaceBreak(infoTextStr);
                infoTextObj.GetComponent<Text>().text = PRIROVEL.Utility.Text.ReplaceBreak(infoTextStr);

                int questRewardGroupNo = questChallengeDetail.QuestRewardGroupNo;
                // The challenge reward is fetched as a single row keyed by the group number,
                // unlike the first-clear reward, which queries a collection.
                QuestRewardDetail questRewardDetail = Master.Instance.FindEntity<QuestRewardEntity>().Find(questRewardGroupNo);
                GameObject presentBase = challengeImageObj.transform.FindChild("PresentItemBase").gameObject;
                childCnt = presentBase.transform.childCount;
                if (childCnt == 0)
                {
                    GameObject itemObject = GameObject.Instantiate(ResourceManager.Instance.Load("RewardItemObject", typeof(GameObject), "Quest")) as GameObject;
                    itemObject.transform.SetParent(presentBase.transform);
                    itemObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                }
                rewardObject = presentBase.transform.FindChild("RewardItemObject(Clone)").gameObject;
                if (rewardObject != null && questRewardDetail != null)
                {
                    int emissionItemNo = questRewardDetail.EmissionItemNo;
                    rewardObject.GetComponent<RewardItemObject>().SetEmissionItem(emissionItemNo, questRewardDetail.DropCnt, "Quest", true, true);
                    if (cflagList[i - 1] > 0)
                    {
                        rewardObject.GetComponent<RewardItemObject>().SetColor(stampColor);
                    }
                    else
                    {
                        rewardObject.GetComponent<RewardItemObject>().SetColor(Color.white);
                    }
                    rewardObject.GetComponent<RewardItemObject>().SetScale(0.75f);
                }
            }
            else
            {
                // With no challenge row the text is hidden, but the stamp section below still
                // follows that slot's clear flag.
                infoTextObj.SetActive(false);
            }
            //スタンプ処理
            GameObject stampImage = challengeImageObj.transform.FindChild("StampImage").gameObject;
            GameObject challengeImage = challengeImageObj.transform.FindChild("ChallengeIconBaseImage/OnImage").gameObject;
            if (challengeImageObj != null)
            {
                // A cleared challenge shows its stamp and lit icon and greys its text. An
                // uncleared one hides both and resets the text to white.
                if (cflagList[i - 1] > 0)
                {
                    stampImage.SetActive(true);
                    challengeImage.SetActive(true);
                    infoTextObj.GetComponent<Text>().color = stampColor;
                    
                }
                else
                {
                    stampImage.SetActive(false);
                    challengeImage.SetActive(false);
                    infoTextObj.GetComponent<Text>().color = Color.white;
                }
            }
        }

        //EXキャラ表示
        string extremeUnlockWhereStr = "questNo == " + questNo.ToString();
        List<QuestExtremeUnlockDetail> extremeUnlockList = Master.Instance.FindEntity<QuestExtremeUnlockEntity>().FindCollection(extremeUnlockWhereStr);
        GameObject titleEXCharaObj = this.m_questDetail.transform.FindChild("TitleEXChara").gameObject;
        GameObject ExCharaBase1Obj = this.m_questDetail.transform.FindChild("EXCharaBase1").gameObject;
        GameObject ExCharaBase2Obj = this.m_questDetail.transform.FindChild("EXCharaBase2").gameObject;
        GameObject ExCharaBase3Obj = this.m_questDetail.transform.FindChild("EXCharaBase3").gameObject;
        GameObject ExCharaBase4Obj = this.m_questDetail.transform.FindChild("EXCharaBase4").gameObject;
        GameObject ExCharaBase5Obj = this.m_questDetail.transform.FindChild("EXCharaBase5").gameObject;
        // The EX section is shown only when the quest has at least one extreme-unlock row. Each of
        // the five images then receives the quest number and its 1-based slot index.
        if (extremeUnlockList.Count > 0)
        {
            titleEXCharaObj.SetActive(true);
            ExCharaBase1Obj.SetActive(true);
            ExCharaBase2Obj.SetActive(true);
            ExCharaBase3Obj.SetActive(true);
            ExCharaBase4Obj.SetActive(true);
            ExCharaBase5Obj.SetActive(true);
            index = 1;
            foreach (GameObject o in m_EXCharaImageList)
            {
                o.GetComponent<EXChara>().SetParam(questNo, index);
                ++index;
            }
        }
        else
        {
            titleEXCharaObj.SetActive(false);
            ExCharaBase1Obj.SetActive(false);
            ExCharaBase2Obj.SetActive(false);
            ExCharaBase3Obj.SetActive(false);
            ExCharaBase4Obj.SetActive(false);
            ExCharaBase5Obj.SetActive(false);
        }
    }

    /// <summary>
    /// The panel refreshes on the next Update frame in the list view, not while the popup is open.
    /// </summary>
    public void SetQuestNo(int value)
    {
        m_QuestNo = value;
        m_isChange = true;
    }

    /// <summary>
    /// The popup states are: list view, popup setup, grow animation, and open popup waiting for
    /// close.
    /// </summary>
    enum QUEST_STEP
    {
        BASIC_UPDATE,
        DETAIL_INIT,
        DETAIL_SCALE,
        DETAIL_UPDATE,
    }

    public void OnClose()
    {
    }

    public bool IsInfo()
    {
        return m_IsInfo;
    }
    /// <summary>
    /// Callers poll this after the decide button is pressed and clear it with SetNext(false) before
    /// the next press can register.
    /// </summary>
    public bool IsNext()
    {
        return m_isNext;
    }
    public void SetNext(bool value)
    {
        m_isNext = value;
    }

    /// <summary>
    /// This must be set before the first list-view frame, or resetQuestInfo returns without filling
    /// the panel.
    /// </summary>
    public void SetQuestDetailObj(GameObject obj)
    {
        m_questDetail = obj;
    }

    /// <summary>
    /// Builds a character dialog preview from an emission item: the card comes from ItemNo and the
    /// style from the first row for StyleSelectNo1, with the card's minimum stats and zero exp,
    /// skill points, limit break and awakening. It returns without opening anything when the card
    /// or style rows are missing.
    /// </summary>
    private void openCharaDetail(EmissionItemDetail enemyDetail)
    {
        int itemNo = enemyDetail.ItemNo;
        CardDetail heroDetail = Master.Instance.FindEntity<CardEntity>().Find(itemNo);
        if (heroDetail == null)
        {
            return;
        }
        int level = enemyDetail.CardLevel;
        int selectNo = enemyDetail.StyleSelectNo1;
        List<StyleWeightDetail> charaStyleList = Master.Instance.FindEntity<StyleWeightEntity>().FindCollection("styleSelectNo == " + selectNo.ToString());
        if (charaStyleList.Count == 0)
        {
            return;
        }
        int styleNo = charaStyleList[0].CharaStyleNo;
        int isOpenDialog = 1;
        int skillFlag = 1;
        int skillPoint = 0;
        int hp = heroDetail.HpMin;
        int atk = heroDetail.AttackMin;
        int rec = heroDetail.RecoverMin;
        int skillLevel = 0;
        int exp = 0;
        int limitBreak = 0;
        int awake = 0;
        PRIROVEL.CharaDetail.CharaDetail.OpenDialog(itemNo, level, isOpenDialog, styleNo, skillFlag, skillPoint, skillLevel, hp, atk, rec, exp, limitBreak, awake,
            false, true, true, null, true);
    }

    // Update is called once per frame
    void Update () {
        // Tutorial gating runs every frame before the states. The decide button stays disabled
        // until the tutorial demo ends and is then enabled only if resetQuestInfo found enough
        // consume items.
        bool isTutorialBattle = false;
        if (Tutorial.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE) ||
            Tutorial.Instance.IsTutorialStep(TutorialStep.THIRD_BATTLE))
        {
            isTutorialBattle = true;
        }
        if (isTutorialBattle)
        {
            if (!Tutorial.Instance.IsEndDemo())
            {
                m_decideButton.GetComponent<Button>().interactable = false;
            }
            else if (m_isGo)
            {
                m_decideButton.GetComponent<Button>().interactable = true;
            }
        }

        switch (m_step)
        {
            case QUEST_STEP.BASIC_UPDATE:
                int currentNo = m_QuestNo;

                // A pending quest change takes priority, so a detail press is noticed only on a
                // frame with no change pending.
                if (m_isChange)
                {
                    resetQuestInfo(currentNo);
                    m_isChange = false;
                }
                else
                {
                    if (m_IsInfo)
                    {
                        m_step = QUEST_STEP.DETAIL_INIT;
                    }
                }
                break;
            case QUEST_STEP.DETAIL_INIT:
                // The popup starts collapsed at scale 0. While it is open, the list's close button
                // is hidden and the dim overlay is shown.
                m_questDetail.transform.localScale = new Vector3(0.0f, 0.0f, 1.0f);
                m_questDetail.SetActive(true);
                m_buttonClose.SetActive(false);
                m_questInfoBlack.SetActive(true);
                m_step = QUEST_STEP.DETAIL_SCALE;
                break;
            case QUEST_STEP.DETAIL_SCALE:
                {
                    float sc = m_questDetail.transform.localScale.y;
                    if (sc <= 1.0f)
                    {
                        // Scale grows by deltaTime*5 each frame and is clamped at 1. At 60 fps
                        // that is about 0.083 per frame, so the popup opens in roughly 12 frames,
                        // about 0.2 s.
                        sc += Time.deltaTime * 0.25f * 20;
                        if (sc >= 1.0f)
                        {
                            sc = 1.0f;
                            m_step = QUEST_STEP.DETAIL_UPDATE;
                        }
                    }
                    m_questDetail.transform.localScale = new Vector3(sc, sc, 1.0f);
                }
                break;
            case QUEST_STEP.DETAIL_UPDATE:
                // The close button's listener sets m_isBack, and the m_isBack guard plays the
                // close sound only once per close.
                GameObject questDetailCloseButton = m_questDetail.transform.FindChild("CloseButtonBase/CloseButtonImage").gameObject;
                questDetailCloseButton.GetComponent<Button>().onClick.AddListener(() =>
                {
                    if (!m_isBack)
                    {
			            SoundManager.Play((int)SoundManager.SE.TAP_CLOSE, -1);
                    }
                    m_isBack = true;
                });

                // Closing restores the list view and returns to the first state. Clearing m_IsInfo
                // lets the detail button open the popup again.
                if (m_isBack)
                {
                    m_questInfoBlack.SetActive(false);
                    m_buttonClose.SetActive(true);
                    m_questDetail.SetActive(false);
                    m_IsInfo = false;
                    m_step = QUEST_STEP.BASIC_UPDATE;
                    m_isBack = false;
                }
                if (!m_isBack)
                {
                    // Tipsが開かれていたら何もしない
                    if (PFSceneManager.Instance.GetScene("Tips"))
                    {
                        break;
                    }
                    else if (PFSceneManager.Instance.GetScene("DummyIndicator"))
                    {
                        break;
                    }
                    else if (PFSceneManager.Instance.GetScene("CharaMaxPopup"))
                    {
                        break;
                    }
                    else if (PFSceneManager.Instance.GetScene("UmehoshiPopup"))
                    {
                        break;
                    }
                    else if (PFSceneManager.Instance.GetScene("Demo"))
                    {
                        break;
                    }
                    else if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
                    {
                        break;
                    }
                    else if (CommonAlert.CheckEnable())
                    {
                        break;
                    }
                    // The back press only sets m_isBack, and the close block above acts on it in
                    // the next frame.
                    bool bBack = PFSceneManager.Instance.IsBackPressed(this.gameObject);
                    if (bBack)
                    {
			            SoundManager.Play((int)SoundManager.SE.TAP_CLOSE, -1);
                        m_isBack = true;
                    }
                }
                break;
        }
    }

    /// <summary>
    /// Update reads this every list-view frame but applies it only when m_isChange is set, so
    /// changes should go through SetQuestNo.
    /// </summary>
    public int m_QuestNo;
    public bool m_IsInfo;
    public bool m_isNext;
    private GameObject m_questDetail;
    private GameObject m_buttonClose;
    private GameObject m_questInfoBlack;
    private QUEST_STEP m_step;
    private bool m_isChange;
    private bool m_isBack;
    private List<GameObject> m_EXCharaImageList;
    private GameObject m_decideButton;
    private bool m_isGo;
}
