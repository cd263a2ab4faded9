/*
 * Shows the currently selected team as five member image slots, a speech bubble and
 * HP/attack/recovery totals, and lets a horizontal drag rotate which member stands in the front
 * slot. Start caches the child objects, hides the bubble, hooks a full-screen touch handler and
 * the tap button, then calls changeTeam. changeTeam builds m_memberList (empty slots first, filled
 * slots after, last entry being slot 5) and one WordData per member, then calls setTeam to load
 * images, sum stats and fill in the front member's status and line. Update turns a drag recorded
 * by TouchFunc into shifted serials plus position and scale offsets that moveMember eases back to
 * zero each frame. When the offsets reach zero, the bubble grows back in.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;
using PRIROVEL.Engine;

/// <summary>
/// チーム表示画面基底クラス.
/// </summary>
public class TeamViewBase : MonoBehaviour {
    /// <summary>
    /// 切り替えフラグ
    /// </summary>
    private bool m_changeFlg;
    /// <summary>
    /// チーム
    /// </summary>
    private GameObject m_teamViewBase;
    /// <summary>
    /// メンバー
    /// </summary>
    private GameObject m_memberViewBase;
    /// <summary>
    /// 吹き出し
    /// </summary>
    private GameObject m_serifImage;
    /// <summary>
    /// 前回のワードNo
    /// </summary>
    private int m_oldwardNo;
    /// <summary>
    /// キャラデータ
    /// </summary>
    private List<CharaData> m_memberList;
    /// <summary>
    /// ワードデータ
    /// </summary>
    private List<WordData> m_wordList;
    /// <summary>
    /// タッチ
    /// </summary>
    private TouchHandler m_touch;
    /// <summary>
    /// タッチフラグ
    /// </summary>
    private bool m_isTouchBegan;
    /// <summary>
    /// ベースのタッチ座標
    /// </summary>
    private Vector3 m_TouchBeganPos;
    /// <summary>
    /// チーム移動用チーム番号
    /// </summary>
    private int m_turn;
    /// <summary>
    /// 動くフラグ
    /// </summary>
    private bool m_isMove;
    /// <summary>
    /// チームの人数
    /// </summary>
    private int m_maxNum;
    /// <summary>
    /// 移動フラグ
    /// </summary>
    private bool m_isNoMove;

    /// <summary>
    /// ワードデータクラス
    /// </summary>
    public class WordData
    {
        /// <summary>
        /// Holds this card's type-1 lines (or the character's if the card has none) followed by
        /// every non-type-1 line for the character's tone; null until Create runs.
        /// </summary>
        private List<WordDetail> m_wordList; //－［ワードデータリスト］
        /// <summary>
        /// Card serial; setTeam uses it to match a WordData to the slot whose CharaData has the
        /// same serial.
        /// </summary>
        private long m_serial;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public WordData()
        {            
        }

        /// <summary>
        /// ワードデータリスト変数アクセス
        /// </summary>
        /// <value>ワードデータリスト</value>
        public List<WordDetail> WordList
        {
            set
            {
                m_wordList = value;
            }
            get
            {
                return m_wordList;
            }
        }

        /// <summary>
        /// シリアル番号変数アクセス
        /// </summary>
        /// <value>シリアル番号</value>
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

        /// <summary>
        /// ワードデータを作ります.
        /// </summary>
        /// <param name="serial"></param>
        public void Create(long serial)
        {
            // Create resets the list, then fills it from up to three master queries; an earlier
            // list is never kept.
            this.Serial = serial;

            this.WordList = new List<WordDetail>();
            this.WordList.Clear();

            this.WordList = new List<WordDetail>();
            this.WordList.Clear();

            // If the serial is not in the card cache, the list stays empty; changeTeam still
            // stores this WordData, so setTeam then shows an empty line.
            CardClass cardClas = CardCache.Find(serial);

            if (cardClas != null)
            {
                CardDetail cardDetail = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find(cardClas.ItemNo);
                

                // First query: type-1 lines bound to this exact card item number.
                string where = "itemNo == " + cardDetail.ItemNo + ", wordType == 1";
                List<WordDetail> wordList = SingletonBehaviour<Master>.Instance.FindEntity<WordEntity>().FindCollection(where);

                foreach (var word in wordList)
                {
                    this.WordList.Add(word);
                }

                // Fallback only when the card has no own type-1 lines; the character's type-1
                // lines are used instead, so a card never gets both sets.
                if(this.WordList.Count == 0)
                {
                    string where2 = "charaNo == " + cardDetail.CharaNo + ", wordType == 1";
                    List<WordDetail> wordList2 = SingletonBehaviour<Master>.Instance.FindEntity<WordEntity>().FindCollection(where2);

                    foreach (var word in wordList2)
                    {
                        this.WordList.Add(word);
                    }
                }

                //キャラデータからトーン番号を取得
                CharaDetail charaDetail = SingletonBehaviour<Master>.Instance.FindEntity<CharaEntity>().Find(cardDetail.CharaNo);
                // The tone number comes from the character master and selects the shared lines
                // appended below.
                int toneNo = charaDetail.ToneNo;

                //トーン番号からデータ取得
                string where1 = "toneNo == " + toneNo + ", wordType != 1";
                // These carry the other word types (2, 3 and 4) that setTeam filters by event and
                // battle state; they are added whether or not type-1 lines were found.
                List<WordDetail> wordList1 = SingletonBehaviour<Master>.Instance.FindEntity<WordEntity>().FindCollection(where1);

                foreach (var word in wordList1)
                {
                    this.WordList.Add(word);
                }
            }            
        }
    }

    /// <summary>
    /// キャラクターデータクラス
    /// </summary>
    public class CharaData
    {
        /// <summary>
        /// メンバー画像
        /// </summary>
        private GameObject m_memberImage;
        /// <summary>
        /// インデックス
        /// </summary>
        private int m_index;
        /// <summary>
        /// シリアル番号
        /// </summary>
        private long m_serial;
        /// <summary>
        /// 初期座標
        /// </summary>
        private float m_firstX;
        /// <summary>
        /// 座標までの移動
        /// </summary>
        private float m_addX;
        /// <summary>
        /// 拡大率
        /// </summary>
        private float m_scale;
        /// <summary>
        /// 移動速度
        /// </summary>
        private float m_speed;
        /// <summary>
        /// デフォルトスケール
        /// </summary>
        private float m_defScale;
        /// <summary>
        /// スケール変化速度
        /// </summary>
        private float m_scaleSpeed;

        /// <summary>
        /// コンストラクタ
        /// </summary>
        public CharaData()
        {
        }

        /// <summary>
        /// インデックス.
        /// </summary>
        public int Index
        {
            set
            {
                m_index = value;
            }
            get
            {
                return m_index;
            }
        }

        /// <summary>
        /// シリアル番号.
        /// </summary>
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

        /// <summary>
        /// 初期座標.
        /// </summary>
        public float FirstX
        {
            set
            {
                m_firstX = value;
            }
            get
            {
                return m_firstX;
            }
        }

        /// <summary>
        /// 追加座標.
        /// </summary>
        public float AddX
        {
            set
            {
                m_addX = value;
            }
            get
            {
                return m_addX;
            }
        }

        /// <summary>
        /// 拡大.
        /// </summary>
        public float Scale
        {
            set
            {
                m_scale = value;
            }
            get
            {
                return m_scale;
            }
        }

        /// <summary>
        /// 移動速度.
        /// </summary>
        public float Speed
        {
            set
            {
                m_speed = value;
            }
            get
            {
                return m_speed;
            }
        }

        /// <summary>
        /// 初期拡大.
        /// </summary>
        public float DefScale
        {
            set
            {
                m_defScale = value;
            }
            get
            {
                return m_defScale;
            }
        }

        /// <summary>
        /// 拡大速度.
        /// </summary>
        public float ScaleSpeed
        {
            set
            {
                m_scaleSpeed = value;
            }
            get
            {
                return m_scaleSpeed;
            }
        }

        /// <summary>
        /// キャラデータを作ります.
        /// </summary>
        /// <param name="memberImage"></param>
        /// <param name="index"></param>
        /// <param name="serial"></param>
        /// <param name="firstX"></param>
        /// <param name="defScale"></param>
        public void Create(GameObject memberImage, int index, long serial, float firstX, float defScale)
        {
            // Create stores the slot's home x and resting scale and zeroes all motion, so
            // moveMember leaves the image still until Update assigns offsets and speeds.
            m_memberImage = memberImage;
            this.Index = index;
            this.Serial = serial;
            this.FirstX = firstX;
            this.DefScale = defScale;
            // Current scale starts equal to the resting scale, so neither scale branch in
            // moveMember fires at first.
            this.Scale = defScale;
            this.AddX = 0;
            this.Speed = 0;
            this.ScaleSpeed = 0;
        }

        /// <summary>
        /// 座標をセットします.
        /// </summary>
        /// <param name="addX"></param>
        public void SetPosition(float addX)
        {
            Vector3 angles = m_memberImage.transform.localPosition;
            // x is the home x plus the offset still to travel; y and z keep their scene values.
            // For example, FirstX 400 and addX -50 place the image at x 350.
            angles.x = this.FirstX + addX;
            m_memberImage.transform.localPosition = angles;
        }

        /// <summary>
        /// 拡大をセットします.
        /// </summary>
        public void SetScale(float scaleX)
        {
            Vector3 angles = m_memberImage.transform.localScale;
            // Only x and y are scaled, so z keeps its scene value.
            angles.x = scaleX;
            angles.y = scaleX;
            m_memberImage.transform.localScale = angles;
        }
    }

    /// <summary>
    /// 切り替えフラグ
    /// </summary>
    /// <param name="value"></param>
    public void ChangeTeamFlg(bool value)
    {
        // The flag is consumed in the next Update, which rebuilds the view with changeTeam and
        // clears it.
        m_changeFlg = value;
    }

    /// <summary>
    /// 初期化処理
    /// </summary>
    private void Start()
    {
        // Zero stands for no previous line, so the first draw excludes nothing by WordNo unless a
        // line itself has WordNo 0.
        m_oldwardNo = 0;

        m_changeFlg = false;
        m_isTouchBegan = false;
        m_TouchBeganPos = Vector3.zero;
        m_teamViewBase = gameObject;

        m_memberList = new List<CharaData>();
        m_wordList = new List<WordData>();

        m_memberViewBase = gameObject.transform.FindChild("MemberViewBase").gameObject;
        // The bubble is a child of the member view and is looked up once here; setTeam and Update
        // reuse the cached reference.
        m_serifImage = gameObject.transform.FindChild("MemberViewBase/SerifImage").gameObject;

        Vector3 setImagerScale = m_serifImage.transform.localScale;

        setImagerScale.x = 0;
        setImagerScale.y = 0;

        // The bubble is hidden by zero scale rather than by deactivation, so Update can grow it
        // back to 1 once members stop moving.
        m_serifImage.transform.localScale = setImagerScale;

        m_touch = new TouchHandler();

        m_touch.Init();

        Rect rect = new Rect(0, 0, Screen.width, Screen.height);

        // The touch area spans the whole screen; TouchFunc then asks the member view's TouchImage
        // whether a touch actually hits it.
        m_touch.AddRect(ref rect, TouchFunc);

        // changeTeam needs the lists and m_serifImage already set, because setTeam writes to both.
        changeTeam();

        GameObject pTouchImage = m_memberViewBase.transform.FindChild("TouchImage").gameObject;

        // A tap opens the team-setting scene only when no drag has just been recognised, the
        // tutorial is finished and none of the listed overlay scenes is loaded.
        pTouchImage.GetComponent<Button>().onClick.AddListener(() =>
        {
            //移動中は表示しない.
            if (m_isNoMove)
            {
                // m_isNoMove stays true from a recognised drag until that touch ends, so the tap
                // that ends a swipe does not also open the screen.
                return;
            }

            //チュートリアル中は表示しない.
            if (!SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END))
            {
                return;
            }

            //デモ画像が表示されていたら戻る.
            if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo"))
            {
                return;
            }

            //ダミーインジケータ画像が表示されていたら戻る.
            if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("DummyIndicator"))
            {
                return;
            }

            //ウメホシポップアップが表示されていたら戻る.
            if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("UmehoshiPopup"))
            {
                return;
            }

            // The scene is loaded additively only when map touches are not stopped and it is not
            // already loaded, so repeated taps do not stack copies.
            if(!SingletonBehaviour<MapTouchAgent>.Instance.IsStop())
            {
                if (!SingletonBehaviour<PFSceneManager>.Instance.GetScene("SetTeam"))
                {
                    SoundManager.Play(275, -1);
                    SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("SetTeam");
                }
            }
        });
    }

    /// <summary>
    /// チームを切り替えます.
    /// </summary>
    private void changeTeam()
    {
        if (m_teamViewBase == null)
        {
            return;
        }

        // The team number selected in the cache decides which team is drawn; the result is used
        // without a null check.
        int selectTeamNo = TeamCache.SelectTeamNo;

        TeamClass teamClass = TeamCache.Find(selectTeamNo);

        List<TeamMemberClass> memberList = teamClass.MemberList;

        GameObject pTeamNoText = m_teamViewBase.transform.FindChild("WakuImage1/TeamNoText").gameObject;

        // The label shows "チーム" followed by the selected team number.
        pTeamNoText.GetComponent<Text>().text = "チーム" + selectTeamNo.ToString();

        m_memberList.Clear();

        List<long> setMemberList = new List<long>();

        int mCnt = 0;

        // Only positive serials count as members; zero or negative entries mark empty positions
        // and are skipped here and below.
        foreach (var obj in memberList)
        {
            if (obj.Serial > 0)
            {
                setMemberList.Add(obj.Serial);

                mCnt++;
            }
        }

        // m_maxNum later decides whether touches are polled and where the filled slots begin in
        // m_memberList.
        m_maxNum = mCnt;

        GameObject pMember5Image = m_teamViewBase.transform.FindChild("MemberViewBase/Member5Image").gameObject;

        // Slot 5's scene x is the anchor; every filled slot's home x is an offset from it.
        float firstX = pMember5Image.transform.localPosition.x;

        int cnt = 1;
        // Empty slots take the lowest slot numbers, keep their scene position and scale, and get
        // serial 0. With three members, slots 1 and 2 are empty and the members fill slots 3, 4
        // and 5.
        for (int i = 0; i < 5 - mCnt; i++)
        {
            CharaData charaData = new CharaData();

            GameObject pMemberImage = m_teamViewBase.transform.FindChild("MemberViewBase/Member" + cnt.ToString() + "Image").gameObject;

            charaData.Create(pMemberImage, cnt, 0, pMemberImage.transform.localPosition.x, pMemberImage.transform.localScale.x);

            m_memberList.Add(charaData);

            cnt++;
        }

        // Word data is rebuilt in team order for each positive serial, in the same loop that
        // assigns the filled slots.
        m_wordList.Clear();

        foreach (var obj in memberList)
        {
            if (obj.Serial > 0)
            {
                WordData wordData = new WordData();

                wordData.Create(obj.Serial);

                //ワードデータをすべてリストに入れる.
                m_wordList.Add(wordData);

                CharaData charaData = new CharaData();

                GameObject pMemberImage = m_teamViewBase.transform.FindChild("MemberViewBase/Member" + cnt.ToString() + "Image").gameObject;

                // These defaults apply to slot 5, the front slot: full scale at the anchor x.
                float defScale = 1;

                float sx = firstX;

                // Partial teams and full teams use different offset tables. With three members:
                // slot 3 gets scale 0.66 at anchor-170, slot 4 gets 0.72 at anchor-95, and slot 5
                // gets 1 at the anchor.
                if (mCnt < 5)
                {
                    switch (cnt)
                    {
                        case 1:
                            defScale = 0;
                            sx = sx;
                            break;
                        case 2:
                            defScale = 0.62f;
                            sx -= 240;
                            break;
                        case 3:
                            defScale = 0.66f;
                            sx -= 170;
                            break;
                        case 4:
                            defScale = 0.72f;
                            sx -= 95;
                            break;
                        default:
                            break;
                    }

                    // Filled slots get the computed home x and resting scale instead of their
                    // scene values, so the layout depends only on the slot number and team size.
                    charaData.Create(pMemberImage, cnt, obj.Serial, sx, defScale);

                    m_memberList.Add(charaData);

                    cnt++;
                }
                else
                {
                    // Full-team table: slots 1 to 4 sit 260, 210, 150 and 80 units left of the
                    // anchor, with scales 0.6, 0.64, 0.68 and 0.72.
                    switch (cnt)
                    {
                        case 1:
                            defScale = 0.6f;
                            sx -= 260;
                            break;
                        case 2:
                            defScale = 0.64f;
                            sx -= 210;
                            break;
                        case 3:
                            defScale = 0.68f;
                            sx -= 150;
                            break;
                        case 4:
                            defScale = 0.72f;
                            sx -= 80;
                            break;
                        default:
                            break;
                    }

                    charaData.Create(pMemberImage, cnt, obj.Serial, sx, defScale);

                    m_memberList.Add(charaData);

                    cnt++;
                }
            }
        }

        // With the slot data ready, setTeam loads images and fills in the stats and the line for
        // the current serials.
        setTeam();
    }

     /// <summary>
    /// チームを表示します.
    /// </summary>
    private void setTeam()
    {
        if (m_teamViewBase == null)
        {
            return;
        }

        // Team totals summed over filled slots, each including limit-break values and buff
        // bonuses.
        int hp = 0;
        int atk = 0;
        int rec = 0;
        // vcnt is the 1-based slot number; because m_memberList is in slot order, entry n-1 always
        // drives Member{n}Image.
        int vcnt = 1;

        // The buff list is fetched once and analysed per member below.
        List<BuffDebuff.Buff> buffList = TeamCache.GetBuffList();

        foreach (var obj in m_memberList)
        {
            CharaData chara = obj;
                
            GameObject pMemberImage = m_teamViewBase.transform.FindChild("MemberViewBase/Member" + vcnt.ToString() + "Image").gameObject;

            if (pMemberImage != null)
            {
                if (chara.Serial <= 0)
                {
                    // Empty slots are hidden; if even slot 5 is empty, the team has no members, so
                    // the status panel and bubble are hidden as well.
                    pMemberImage.SetActive(false);

                    if (vcnt >= m_memberList.Count)
                    {
                        GameObject pMemberStatusImage = m_teamViewBase.transform.FindChild("MemberViewBase/MemberStatusImage").gameObject;
                        pMemberStatusImage.SetActive(false);
                        m_serifImage.SetActive(false);
                    }
                }
                else
                {
                    pMemberImage.SetActive(true);

                    CardClass cardClass = CardCache.Find(chara.Serial);

                    if (cardClass == null)
                        continue;

                    CardDetail cardDetail = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find(cardClass.ItemNo);

                    // The image is hidden until its sprite finishes loading, so the previous
                    // member's sprite is not shown during the swap.
                    pMemberImage.SetActive(false);

                    // The slot's GameObject is passed as load data; LoadEndDelegateChara uses it
                    // to assign the sprite and show the image.
                    SingletonBehaviour<ResourceManager>.Instance.LoadAsync(
                        cardDetail.ImageBaseName + "_middle",
                        typeof(Sprite),
                        FieldMap.ResourcesTagName,
                        LoadEndDelegateChara,
                        pMemberImage
                    );

                    int addLv = 0;
                    int addAtk = 0;
                    int addRec = 0;

                    // The zero-based slot position fills the number, order and index fields that
                    // the UI buff analysis matches against.
                    int memberIndex = vcnt - 1;
                    BattleActor.ActorParam actorParam = new BattleActor.ActorParam();
                    actorParam.No = memberIndex;
                    actorParam.Order = memberIndex;
                    actorParam.Idx = memberIndex;
                    actorParam.CardNo = cardClass.ItemNo;
                    actorParam.CharaNo = cardDetail.CharaNo;
                    actorParam.ForceNo = cardDetail.ForceNo;
                    actorParam.GroupNo = cardDetail.GroupNo;
                    // Each result gives a buff id and power, and the loop below turns attack and
                    // recovery buffs into flat bonuses.
                    BuffDebuff.BuffResult[] analyzeRet = BuffDebuff.AnalyzeForUI(buffList.ToArray(), actorParam);

                    foreach(BuffDebuff.BuffResult buff in analyzeRet){
                        BuffTypeDetail buffTypeDetails = SingletonBehaviour<Master>.Instance.FindEntity<BuffTypeEntity>().Find((int)buff.BuffId);
                        string buffText = "";
                        buffText = buffText + PRIROVEL.Utility.Text.ReplaceBuffMyParam(buff.BuffId,buffTypeDetails.Info,buff.Power) + " ";
                        if (buff.BuffId == BuffDebuff.BuffId.AttackPower){
                            // The bonus is the base plus limit-break value times the power,
                            // truncated. For example, Atk 1000, LimitBreakAtk 200 and power 0.1
                            // give +120.
                            addAtk += (int)((cardClass.Atk + cardClass.LimitBreakAtk) * buff.Power);
                        }else if (buff.BuffId == BuffDebuff.BuffId.RecoveryPower){
                            addRec += (int)((cardClass.Recover + cardClass.LimitBreakRecover) * buff.Power);
                        }else{
                            addLv = addLv;
                        }
                    }

                    // Only attack and recovery buffs change the totals; HP gets base plus limit
                    // break, plus addLv, which stays 0.
                    hp += cardClass.Hp + cardClass.LimitBreakHp + addLv;
                    atk += cardClass.Atk + cardClass.LimitBreakAtk + addAtk;
                    rec += cardClass.Recover + cardClass.LimitBreakRecover + addRec;

                    // The last entry is slot 5, so only the front member's status, stars and line
                    // are shown.
                    if (vcnt >= m_memberList.Count)
                    {
                        m_serifImage.SetActive(true);

                        GameObject pMemberStatusImage = m_teamViewBase.transform.FindChild("MemberViewBase/MemberStatusImage").gameObject;

                        pMemberStatusImage.SetActive(true);

                        GameObject pMemberNameText = m_teamViewBase.transform.FindChild("MemberViewBase/MemberStatusImage/MemberNameText").gameObject;

                        pMemberNameText.GetComponent<Text>().text = cardDetail.Name;

                        GameObject pMemberNickText = m_teamViewBase.transform.FindChild("MemberViewBase/MemberStatusImage/MemberNickNameText").gameObject;

                        pMemberNickText.GetComponent<Text>().text = cardDetail.NickName;

                        GameObject pMemberLvText = m_teamViewBase.transform.FindChild("MemberViewBase/MemberStatusImage/MemberLevelText").gameObject;

                        pMemberLvText.GetComponent<Text>().text = "Lv" + cardClass.CardLevel;

                        Vector3 addPos = pMemberLvText.transform.localPosition;
                        // The level text is moved right in proportion to the name length: a
                        // 6-character name puts it at 6×30×0.5−10 = 80.
                        addPos.x = cardDetail.Name.Length * 30 * 0.5f - 10;
                        pMemberLvText.transform.localPosition = addPos;

                        GameObject pMouiStarImageBase = m_teamViewBase.transform.FindChild("MemberViewBase/MemberStatusImage/MOUIStarImageBase").gameObject;

                        // Destroy only takes effect at the end of the frame, so the old stars are
                        // also deactivated to hide them at once.
                        foreach (Transform child in pMouiStarImageBase.transform)
                        {
                            child.gameObject.SetActive(false);
                            Destroy(child.gameObject);
                        }

                        // One star per rarity point, placed 30 units apart: rarity 3 gives x = 0,
                        // 30 and 60.
                        for (int i = 0; i < cardDetail.RareNo; i++)
                        {
                            var starPrefab = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("MOUIStarImage", typeof(GameObject))) as GameObject;

                            starPrefab.transform.SetParent(pMouiStarImageBase.transform);

                            var rectTrans = starPrefab.GetComponent<RectTransform>().anchoredPosition;

                            rectTrans.x = i * 30;
                            rectTrans.y = 0;

                            starPrefab.GetComponent<RectTransform>().anchoredPosition = rectTrans;
                        }

                        string font = "DF-TokuButoGothic-W10003";

                        string serif = string.Empty;

                        // The front member's lines are found by serial; if none match, the bubble
                        // gets an empty string and the default font.
                        WordData wordData = m_wordList.Find(x => x.Serial == chara.Serial);

                        if (wordData != null)
                        {
                            //ワードデータのリストを取得
                            List<WordDetail> wordList = wordData.WordList;

                            bool eventFlg = false;

                            bool buttleFlg = false;

                            // Battle lines (type 4) are allowed only when displayed battle points
                            // have reached the maximum, the tutorial is over and the PvP quest is
                            // open (checked below).
                            if (PlayerParameterCache.GetDisplayBattlePnt() >= PlayerParameterCache.GetBattleMax())
                            {
                                buttleFlg = true;
                                //チュートリアル中は出さない
                                if (!SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END))
                                {
                                    buttleFlg = false;
                                }
                            }

                            // Event lines (type 3) are allowed only while the map has an item
                            // object and the tutorial is over.
                            if (SingletonBehaviour<FieldMapEventObjectAgent>.Instance.FindItemObject())
                            {
                                eventFlg = true;
                                //チュートリアル中は出さない
                                if (!SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END))
                                {
                                    eventFlg = false;
                                }
                            }

                            if (!QuestCache.IsOpenPvPQuestNo())
                            {
                                buttleFlg = false;
                            }

                            List<WordDetail> wordListDel = new List<WordDetail>();

                            // Types 1 and 2 are always candidates, types 3 and 4 only when their
                            // flag is set, and the line shown last time is excluded by WordNo so
                            // it does not repeat back to back.
                            foreach (WordDetail model in wordList)
                            {
                                //同じものは出さない
                                if (m_oldwardNo != model.WordNo)
                                {
                                    //共通ワード
                                    if (model.WordType == 1 || model.WordType == 2)
                                    {
                                        //リストに入れてコレクションを作る.
                                        wordListDel.Add(model);
                                    }
                                    else
                                    {
                                        if (m_oldwardNo != model.WordNo && model.WordType == 3 && eventFlg)
                                        {
                                            //リストに入れてコレクションを作る.
                                            wordListDel.Add(model);
                                        }
                                        else if (m_oldwardNo != model.WordNo && model.WordType == 4 && buttleFlg)
                                        {
                                            //リストに入れてコレクションを作る.
                                            wordListDel.Add(model);
                                        }
                                    }
                                }                               
                            }

                            // A weighted draw: each candidate's chance follows its Weight relative
                            // to the sum.
                            int allWeight = 0;

                            foreach (WordDetail model in wordListDel)
                            {
                                allWeight += model.Weight;
                            }

                            // Random.Range with int arguments excludes the maximum, so rd runs
                            // from 0 to allWeight inclusive.
                            int rd = UnityEngine.Random.Range(0, allWeight + 1);

                            int crr = 0;

                            foreach (WordDetail model in wordListDel)
                            {
                                crr += model.Weight;

                                // The first candidate whose running total reaches rd wins. With
                                // weights 3, 5 and 2, rd 0–3 picks the first, 4–8 the second and
                                // 9–10 the third; with no candidates nothing is picked and the
                                // line stays empty.
                                if (rd <= crr)
                                {
                                    // Remembering the chosen WordNo is what the repeat check above
                                    // compares against on the next redraw.
                                    m_oldwardNo = model.WordNo;
                                    serif = model.WordText;
                                    break;
                                }
                            }

                            //光莉だけ字体を変える.
                            if (cardDetail.CharaNo == 318)
                            {
                                font = "DF-KouIn-W4";
                            }
                        }

                        GameObject pWordMarquee = m_serifImage.transform.FindChild("WordMarquee").gameObject;

                        // The marquee gets its text and font, is reset, and is told not to scroll.
                        pWordMarquee.GetComponent<Marquee>().SetText(serif);
                        pWordMarquee.GetComponent<Marquee>().ChangeFont(font);
                        pWordMarquee.GetComponent<Marquee>().Reset();
                        pWordMarquee.GetComponent<Marquee>().SetNoMove(true);
                    }
                }
            }

            vcnt++;
        }

        // The bubble is shrunk to zero on every redraw, so after a rotation it pops in again only
        // when Update sees the motion has ended.
        Vector3 setImagerScale = m_serifImage.transform.localScale;

        setImagerScale.x = 0;
        setImagerScale.y = 0;

        m_serifImage.transform.localScale = setImagerScale;

        GameObject pWakuImage2HPText = m_teamViewBase.transform.FindChild("WakuImage2/HPNumText").gameObject;
        GameObject pWakuImage2AtkText = m_teamViewBase.transform.FindChild("WakuImage2/AtkNumText").gameObject;
        GameObject pWakuImage2RecText = m_teamViewBase.transform.FindChild("WakuImage2/RecNumText").gameObject;
        // Totals are written even when the team is empty, in which case they show 0.
        pWakuImage2HPText.GetComponent<Text>().text = hp.ToString();
        pWakuImage2AtkText.GetComponent<Text>().text = atk.ToString();
        pWakuImage2RecText.GetComponent<Text>().text = rec.ToString();
    }

    /// <summary>
    /// キャラ用
    /// </summary>
    /// <param name="p"></param>
    public void LoadEndDelegateChara(LoadParameter p)
    {
        // A failed load leaves the image inactive, since setTeam deactivated it before loading.
        if (!p.IsFailed)
        {
            Sprite sprite = p.ResultObject as Sprite;

            GameObject pMemberImage = p.Data as GameObject;

            // The load data must be the slot GameObject passed by setTeam; anything else is
            // ignored.
            if (pMemberImage == null)
            {
                return;
            }

            pMemberImage.GetComponent<Image>().sprite = sprite;

            pMemberImage.SetActive(true);
        }
    }

    /// <summary>
    /// タッチ時のイベント登録
    /// </summary>
    /// <param name="_info"></param>
    private void TouchFunc(TouchInfo _info)
    {
        // While map touches are stopped or members are still sliding, drag tracking is dropped, so
        // no new rotation can begin mid-animation.
        if(SingletonBehaviour<MapTouchAgent>.Instance.IsStop() || m_isMove)
        {
            m_isTouchBegan = false;
            return;
        }

        // The swipe-block flag used by the tap button is cleared only when the touch ends.
        if (m_isNoMove)
        {
            if(_info.TouchType == TouchType.Ended)
            {
                m_isNoMove = false;
            }
        }

        // The end of a tracked touch with no large enough move cancels tracking without queuing a
        // turn.
        if (m_isTouchBegan)
        {
            if(_info.TouchType == TouchType.Ended)
            {
                m_isTouchBegan = false;
            }
        }       

        if (!m_isTouchBegan)
        {
            // Tracking starts only on a Began touch inside the member view, and its device
            // position is recorded as the origin.
            if (m_memberViewBase.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Began))
            {
                m_TouchBeganPos = _info.DevicePos;
                m_isTouchBegan = true;
            }
        }
        else
        {
            if (m_memberViewBase.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Moved))
            {
                // A move more than 30 units from the origin queues one turn and stops tracking, so
                // one drag gives one rotation. Starting at x 500 and moving to 540 gives +40, so
                // m_turn becomes -1; moving to 460 gives -40, so m_turn becomes 1.
                if(_info.DevicePos.x - m_TouchBeganPos.x > 30)
                {
                    m_isNoMove = true;
                    m_turn = -1;
                    m_isTouchBegan = false;
                }
                else if (_info.DevicePos.x - m_TouchBeganPos.x < -30)
                {
                    m_isNoMove = true;
                    m_turn = 1;
                    m_isTouchBegan = false;
                }
            }
        }
    }

    /// <summary>
    /// 座標を動かします.
    /// </summary>
    private void moveMember()
    {
        foreach(var charaObj in m_memberList)
        {
            // Each offset is moved toward 0 by Speed × deltaTime and clamped at 0 to avoid
            // overshoot. For example, -260 at speed 2000 with a 0.016 s frame becomes -228.
            float addX = charaObj.AddX;

            if (addX > 0)
            {
                addX -= charaObj.Speed * Time.deltaTime;
                if(addX <= 0)
                {
                    addX = 0;
                }
            }
            else if (addX < 0)
            {
                addX += charaObj.Speed * Time.deltaTime;
                if (addX >= 0)
                {
                    addX = 0;
                }
            }

            charaObj.AddX = addX;
            charaObj.SetPosition(addX);

            float scale = charaObj.Scale;
            float defScale = charaObj.DefScale;

            // Scale eases toward DefScale in the same way, clamped so it ends exactly at the
            // resting value.
            if(scale > defScale)
            {
                scale -= charaObj.ScaleSpeed * Time.deltaTime;

                if(scale <= defScale)
                {
                    scale = defScale;
                }
            }
            else if (scale < defScale)
            {
                scale += charaObj.ScaleSpeed * Time.deltaTime;

                if (scale >= defScale)
                {
                    scale = defScale;
                }
            }

            charaObj.Scale = scale;
            charaObj.SetScale(scale);
        }

        // Motion counts as finished when every position offset is 0; scale easing is not checked,
        // so it may still be finishing.
        bool isNoMove = true;

        foreach(var charaObj in m_memberList)
        {
            if(charaObj.AddX != 0)
            {
                isNoMove = false;
            }
        }

        if(isNoMove)
        {
            m_isMove = false;
        }
    }

    /// <summary>
    /// フレーム更新時
    /// </summary>
    private void Update()
    {
        // Touches are polled only with two or more members, so a one-member or empty team never
        // queues a turn.
        if(m_maxNum > 1)
        {
            m_touch.Update();
        }

        // Because empty slots come first, center is the list index of the first filled slot. With
        // three members it is 2, and the filled indices are 2, 3 and 4.
        int center = 5 - m_maxNum;

        if(m_turn != 0)
        {
            SoundManager.Play(327, -1);

            // Serials are copied first because the loop overwrites them while still reading
            // neighbours' old values.
            List<long> setMemberList = new List<long>();

            foreach(var charaObj in m_memberList)
            {
                setMemberList.Add(charaObj.Serial);
            }

            int cnt = 0;

            for(int i = 0; i < m_memberList.Count; i++)
            {
                // Empty entries are skipped; cnt always equals the loop index here.
                if(m_memberList[cnt].Serial == 0)
                {
                    cnt++;
                }
                else
                {
                    int mucCnt = cnt;

                    // m_turn > 0 (drag left): each filled slot takes the serial from the next
                    // slot, and the front slot (index 4) wraps to center.
                    if (m_turn > 0)
                    {
                        mucCnt += 1;

                        if (mucCnt >= m_memberList.Count)
                        {
                            mucCnt = center;
                        }

                        m_memberList[cnt].Scale = m_memberList[mucCnt].DefScale;
                        // The image starts drawn at its source slot's x and scale, then moveMember
                        // eases it home. For a full team, index 4 gets index 0's serial: AddX =
                        // (anchor−260) − anchor = −260 and scale starts at 0.6.
                        m_memberList[cnt].AddX = m_memberList[mucCnt].FirstX - m_memberList[cnt].FirstX;

                        // The wrapping entry crosses the whole row, so it gets the fast speed;
                        // center and the others use 500 with different scale speeds.
                        if (cnt == 4)
                        {
                            m_memberList[cnt].Speed = 2000;
                            m_memberList[cnt].ScaleSpeed = 3;
                        }
                        else if (cnt == center)
                        {
                            m_memberList[cnt].Speed = 500;
                            m_memberList[cnt].ScaleSpeed = 2.5f;
                        }
                        else
                        {
                            m_memberList[cnt].Speed = 500;
                            m_memberList[cnt].ScaleSpeed = 1;
                        }
                    }
                    else
                    {
                        // m_turn < 0 (drag right): each filled slot takes the serial from the
                        // previous slot, and center wraps to the last index.
                        mucCnt -= 1;

                        if (mucCnt < center)
                        {
                            mucCnt = m_memberList.Count - 1;
                        }

                        m_memberList[cnt].AddX = m_memberList[mucCnt].FirstX - m_memberList[cnt].FirstX;
                        m_memberList[cnt].Scale = m_memberList[mucCnt].DefScale;

                        // Here center is the wrapping entry, so it gets the fast speed and the
                        // front slot gets the 2.5 scale speed.
                        if (cnt == center)
                        {
                            m_memberList[cnt].Speed = 2000;
                            m_memberList[cnt].ScaleSpeed = 3;
                        }
                        else if (cnt == 4)
                        {
                            m_memberList[cnt].Speed = 500;
                            m_memberList[cnt].ScaleSpeed = 2.5f;
                        }
                        else
                        {
                            m_memberList[cnt].Speed = 500;
                            m_memberList[cnt].ScaleSpeed = 1;
                        }
                    }

                    // Each slot's serial becomes its source's old serial, so the members rotate by
                    // one while the slot layout stays fixed.
                    m_memberList[cnt].Serial = setMemberList[mucCnt];

                    cnt++;
                }
            }

            // m_isMove blocks touches until moveMember finds all offsets at 0; setTeam reloads
            // images and recomputes the front member's status and line.
            m_isMove = true;
            m_turn = 0;

            setTeam();
        }

        // A team change requested through ChangeTeamFlg is applied here and rebuilds everything
        // from the cache, replacing any rotation state.
        if (m_changeFlg)
        {
            changeTeam();
            m_changeFlg = false;
        }

        // Easing runs every frame, even when idle, where it only rewrites the resting values.
        moveMember();

        if (!m_isMove)
        {
            Vector3 setImagerScale = m_serifImage.transform.localScale;

            // After motion ends, the bubble grows at 3 per second and is clamped at 1, taking
            // about a third of a second from zero.
            if (setImagerScale.x < 1)
            {
                setImagerScale.x += 3 * Time.deltaTime;
                setImagerScale.y += 3 * Time.deltaTime;

                if (setImagerScale.x > 1)
                {
                    setImagerScale.x = 1;
                    setImagerScale.y = 1;
                }
            }

            m_serifImage.transform.localScale = setImagerScale;
        }
    }
}
