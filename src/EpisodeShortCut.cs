/*
 * Shows an episode shortcut panel built from quest master data and the quest cache, where tapping
 * an episode moves the field map to that episode's quest location. Start parents the scene under
 * EpisodeShortCutBase and builds one icon per episode that has at least one cached quest. When
 * every listed episode is cleared, it adds a placeholder icon for the next episode number. It also
 * turns map touch off and collapses the board to scale 0. Update then runs a step machine: INIT
 * places the board at the stored first position, SCALE grows it and slides it to the origin,
 * UPDATE waits for an icon tap or a close request, and WAIT returns to UPDATE once an EpisodeList
 * scene has opened and closed again. The static first position is read on the first Update, so a
 * value set by SetFirstPos before then is used; otherwise the last stored value, initially zero,
 * applies.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;

public class EpisodeShortCut : PFScene
{
    /// <summary>
    /// Steps run in declaration order once (INIT, then SCALE), after which UPDATE and WAIT
    /// alternate for the rest of the panel's life.
    /// </summary>
    enum EPISODE_STEP
    {
        EPISODE_SELECT_INIT,
        EPISODE_SELECT_SCALE,
        EPISODE_SELECT_UPDATE,
        EPISODE_SELECT_WAIT,
    }

    /// <summary>
    /// Static so a caller can set it before this scene's Start runs; the value also carries over to
    /// later instances.
    /// </summary>
    static Vector3 m_firstPos = Vector3.zero;
    /// <summary>
    /// Static close request shared with outside callers; Start clears it and only the UPDATE step
    /// reads it, so a request made during SCALE or WAIT takes effect once UPDATE is reached again.
    /// </summary>
    public static bool m_CloseFlg = false;
    public static void OnClose()
    {
        m_CloseFlg = true;
    }

    public static void SetFirstPos(Vector3 firstPos)
    {
        m_firstPos = firstPos;
    }

    EPISODE_STEP m_step;       // エピソードショートカットの全体ステップ
    /// <summary>
    /// One entry per distinct episode number, in the order its first cached quest appears in the
    /// query, plus the optional placeholder at the end.
    /// </summary>
    List<episodeObject> m_episodeList;
    GameObject m_imageBoardObj;
    /// <summary>
    /// Overlay shown while in WAIT and hidden again when returning to UPDATE.
    /// </summary>
    GameObject m_blackImage;
    /// <summary>
    /// Board scale factor: it starts at 0 and reaches 1.0 at the end of the SCALE step.
    /// </summary>
    float m_scale;
    /// <summary>
    /// Set when a touch begins outside the board; only Start resets it, so once set, any later
    /// release outside the board closes the panel.
    /// </summary>
    bool m_isTouchBegin;
    TouchHandler m_touch;
    /// <summary>
    /// Remembers that the EpisodeList scene was seen during WAIT, so its later disappearance can be
    /// detected.
    /// </summary>
    bool m_isEpListOpen;

    private void Start()
    {
        // シーンの生成場所を変更
        GameObject uiBase = GameObject.Find("EpisodeShortCutBase");
        this.gameObject.transform.SetParent(uiBase.transform);

        // 初期化
        m_step = EPISODE_STEP.EPISODE_SELECT_INIT;
        m_episodeList = new List<episodeObject>();
        m_scale = 0.0f;
        m_isTouchBegin = false;
        m_isEpListOpen = false;
        // Clears a close request left over from an earlier instance so this panel does not close
        // on its first UPDATE frame.
        m_CloseFlg = false;
        m_touch = new TouchHandler();
        m_touch.Init();

        // 画面サイズ分のタッチ指定
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        // Covers the whole screen so every touch reaches TouchFunc, which then filters by the
        // board itself.
        m_touch.AddRect(ref rect, TouchFunc);
        
        // エピソード分のフィールドマップの画像を作る
        m_imageBoardObj = gameObject.transform.FindChild("ImageBoard").gameObject;
        GameObject scrollViewObj = m_imageBoardObj.transform.FindChild("ScrollView").gameObject;
        GameObject contentObj = scrollViewObj.transform.FindChild("Content").gameObject;
        m_blackImage = m_imageBoardObj.transform.FindChild("BlackImage").gameObject;
        m_blackImage.SetActive(false);

        Master master = SingletonBehaviour<Master>.Instance;
        if (master)
        {
            // Fetches every quest with a positive number; episodes are grouped from this list
            // below.
            List<QuestDetail> questDetailList = master.FindEntity<QuestEntity>().FindCollection("questNo > 0");
            foreach (QuestDetail qd in questDetailList )
            {
                int id = qd.QuestNo;
                int episodeNo = qd.EpisodeNo;
                QuestClass qc = QuestCache.Find(id);
                int number = 0;

                // Quests missing from QuestCache are skipped, so an episode gets an icon only if
                // at least one of its quests is cached.
                if (qc != null)
                {
                    bool isIn = m_episodeList.Exists(x => x.GetEpisodeNo() == episodeNo);

                    if (isIn)
                    {
                        // For an episode already listed, the move target is overwritten; with
                        // cached quests 101 and 102 in episode 1, the target ends as 102, the last
                        // one in query order.
                        episodeObject episode = m_episodeList.Find(x => x.GetEpisodeNo() == episodeNo);
                        episode.SetQuestNo(id);
                    }
                    else
                    {
                        // Creates the icon under the scroll view's Content object, so icons appear
                        // in list order.
                        episodeObject episode = episodeObject.Create(number, contentObj, episodeNo);
                        episode.SetQuestNo(id);
                        m_episodeList.Add(episode);
                    }
                    number++;
                }	
            }

            // Starts true, so an empty list also counts as all cleared and yields a placeholder
            // numbered 1 (0 + 1).
            bool isLast = true;
            int lastEpisode = 0;
            foreach (episodeObject episode in m_episodeList)
            {
                episode.SetStatus();

                if (!episode.IsClear())
                {
                    isLast = false;
                }
                else
                {
                    // Holds the number of the last cleared episode in list order, which is the
                    // last one of all when every episode is cleared.
                    lastEpisode = episode.GetEpisodeNo();
                }
            }

            // 最後に全てクリアしていた場合ひとつゴーストを作る
            if(isLast)
            {
                // With episodes 1 to 3 all cleared, the placeholder is numbered 4. It is added
                // after the status loop, so SetStatus never runs on it, and it has no click
                // listener, so it never triggers a move.
                episodeObject episode = episodeObject.CreateNotice(contentObj, lastEpisode+1);
                m_episodeList.Add(episode);
            }
        }

        // マップ上のタッチを無効
        MapTouchAgent touchMap = SingletonBehaviour<MapTouchAgent>.Instance;
        if(touchMap)
        {
            // Map touch is disabled under this key and re-enabled with the same key after a tap or
            // on close.
            touchMap.Invalid( "EpisodeShortCut" );
        }

        // Applies scale 0 now so the board stays invisible until the SCALE step grows it.
        Vector3 scale = m_imageBoardObj.GetComponent<RectTransform>().localScale;
        scale.x = m_scale;
        scale.y = m_scale;
        m_imageBoardObj.GetComponent<RectTransform>().localScale = scale;
	}

    private void Update()
    {
        // Polling the handler each frame is what dispatches touches to TouchFunc.
        m_touch.Update();
        
        switch (m_step)
        {
            case EPISODE_STEP.EPISODE_SELECT_INIT:
                Vector3 pos = m_firstPos;
                m_imageBoardObj.transform.localPosition = pos;
                m_step = EPISODE_STEP.EPISODE_SELECT_SCALE;
                break;

            // エピソードショートカットが出現する演出
            case EPISODE_STEP.EPISODE_SELECT_SCALE:
                bool isScaleEnd = true;

                    // 拡大する
                float scaleMax = 1.0f;
                float speed = 5.0f;
                // Scale grows 5 units per second, so it reaches 1.0 in about 0.2 s; at 60 fps that
                // is about 0.083 per frame, or 12 frames, and any overshoot is clamped to 1.0.
                if (m_scale < scaleMax)
                {
                    m_scale += speed * Time.deltaTime;
                }
                if (m_scale >= scaleMax)
                {
                    m_scale = scaleMax;
                }
                else
                {
                    isScaleEnd = false;
                }
                Vector3 scale = m_imageBoardObj.GetComponent<RectTransform>().localScale;
                scale.x = m_scale;
                scale.y = m_scale;
                m_imageBoardObj.GetComponent<RectTransform>().localScale = scale;


                    // 移動させる
                Vector3 inFirstPos = m_firstPos;
                Vector3 inEndPos = Vector3.zero;
                // The full offset from the first position to the origin is fixed, and 5 times that
                // offset is added per second, so the slide also lasts about 0.2 s. For example, a
                // first position of (100, -50) with a 0.02 s frame adds (-10, 5).
                Vector3 diffPos = inEndPos - inFirstPos;
                Vector3 changePos = m_imageBoardObj.transform.localPosition;

                changePos += (diffPos * 5.0f * Time.deltaTime);

                // Each axis counts as arrived once it has reached or passed the origin in its
                // direction of travel, and an axis with no offset counts as arrived at once. The
                // board snaps exactly to the origin only when both axes have arrived.
                if ((diffPos.x >= 0.0f && changePos.x >= inEndPos.x) ||
                     (diffPos.x < 0.0f && changePos.x <= inEndPos.x))
                {
                    if ((diffPos.y >= 0.0f && changePos.y >= inEndPos.y) ||
                        (diffPos.y < 0.0f && changePos.y <= inEndPos.y))
                    {
                        m_imageBoardObj.transform.localPosition = inEndPos;
                    }
                    else
                    {
                        m_imageBoardObj.transform.localPosition = changePos;
                        isScaleEnd = false;
                    }
                }
                else
                {
                    m_imageBoardObj.transform.localPosition = changePos;
                    isScaleEnd = false;
                }

                // Moves on only when both the scale and the slide have finished on the same frame.
                if(isScaleEnd)
                {
                    m_step = EPISODE_STEP.EPISODE_SELECT_UPDATE;
                }
                break;
            // タップ待ち
            case EPISODE_STEP.EPISODE_SELECT_UPDATE:
                foreach (episodeObject episode in m_episodeList)
                {
                    if (episode.IsTouch())
                    {
                        // クリックしない状態に戻す
                        episode.SetTouch(false);

                        // ロケーションをもとにマップを動かす
                        int locationNo = episode.GetLocationNo();
                        int questNo = episode.GetQuestNo();

                        MapTouchAgent touchMap = SingletonBehaviour<MapTouchAgent>.Instance;
                        GameObject fieldMap = SingletonBehaviour<PFSceneManager>.Instance.GetScene("FieldMap");
                        if (fieldMap != null)
                        {
                            // When the tapped location has no master entry, no move request is
                            // sent, but map touch is still restored and the panel still enters
                            // WAIT.
                            LocationDetail LD = SingletonBehaviour<Master>.Instance.FindEntity<LocationEntity>().Find(locationNo);
                            if (LD == null)
                            {
                                if (touchMap)
                                {
                                    touchMap.Valid("EpisodeShortCut");
                                }

                                m_blackImage.SetActive(true);
                                m_step = EPISODE_STEP.EPISODE_SELECT_WAIT;
                                // This break leaves only the foreach over episodes, so the close
                                // check below still runs this frame.
                                break;
                            }
                            
                            FieldMap fieldMapClass = fieldMap.GetComponent<FieldMap>();
                            // Hands the area, location and quest to the field map; the actual move
                            // is handled there.
                            fieldMapClass.MoveRequest(LD.AreaNo, locationNo, questNo);
                        }

                        if (touchMap)
                        {
                            touchMap.Valid("EpisodeShortCut");
                        }
                        
                        m_blackImage.SetActive(true);
                        m_step = EPISODE_STEP.EPISODE_SELECT_WAIT;
                    }
                }
                    // Read only after the icon loop, so a tap and a close request on the same
                    // frame both take effect.
                    if(m_CloseFlg)
                    {
                        onClose();
                    }

                break;
            case EPISODE_STEP.EPISODE_SELECT_WAIT:
                // エピソードリストを開いた
                if (!m_isEpListOpen && SingletonBehaviour<PFSceneManager>.Instance.GetScene("EpisodeList"))
                {
                    m_isEpListOpen = true;
                }
                // エピソードリストが開いていたが、閉じた
                else if (m_isEpListOpen && !SingletonBehaviour<PFSceneManager>.Instance.GetScene("EpisodeList"))
                {
                    m_isEpListOpen = false;
                    m_blackImage.SetActive(false);
                    m_step = EPISODE_STEP.EPISODE_SELECT_UPDATE;
                }
                break;
        }
    }
    
    /// <summary>
    /// Reached from both the static close flag and an outside tap. It restores menu and map touch
    /// before unloading this scene by name.
    /// </summary>
    private void onClose()
    {
        Menu.SetInvalidTouch(false);

         MapTouchAgent touchMap = SingletonBehaviour<MapTouchAgent>.Instance;
         if(touchMap)
         {
             touchMap.Valid("EpisodeShortCut");
         }
        SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("EpisodeShortCut");    
    }

    /// <summary>
    /// Acts only in the UPDATE step. A touch that begins where the board's CheackTouch returns
    /// false arms the close, and a later release where CheackTouch again returns false plays a
    /// sound and closes the panel.
    /// </summary>
    void TouchFunc(TouchInfo _info)
    {
        if (m_step == EPISODE_STEP.EPISODE_SELECT_UPDATE)
        {
            if (m_isTouchBegin && _info.TouchType == TouchEventType.Ended)
            {
                TouchImage board = m_imageBoardObj.GetComponent<TouchImage>();
                if (!board.CheackTouch(_info, TouchEventType.Ended))
                {
                    SoundManager.Play(275, -1, 100, false, false);
                    onClose();
                }
            }
            else if(m_isTouchBegin == false && _info.TouchType == TouchEventType.Began)
            {
                TouchImage board = m_imageBoardObj.GetComponent<TouchImage>();
                if (!board.CheackTouch(_info, TouchEventType.Began))
                {
                    m_isTouchBegin = true;
                }
            }
        }
    }

    /// <summary>
    /// Wraps one episode icon together with its episode number, the quest and location to move to,
    /// and its clear and tapped flags.
    /// </summary>
    public class episodeObject
    {
        GameObject m_episodeIcon;
        int m_episodeNo;
        int m_moveQuest;
        int m_moveLocation;

        // クリアしたか
        bool m_isClear;
        // クリックされたか
        bool m_isTouch;

        public episodeObject()
        {
        }

        /// <summary>
        /// Loads and instantiates the icon prefab under the given parent and wires the button. When
        /// Master exists, it fills in the name and quest count and decides the clear state. The
        /// episode counts as cleared unless some cached quest of it has Clear_Cnt of 0 or less. For
        /// example, with three quests of which two are cached, with clear counts 1 and 0, it is not
        /// cleared; uncached quests never block clearing.
        /// </summary>
        public static episodeObject Create(int index, GameObject parent, int episodeNo)
        {
            episodeObject obj = new episodeObject();
            obj.m_episodeIcon = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("EpisodeSCIcon", typeof(GameObject), "Episode")) as GameObject;
            obj.m_episodeIcon.transform.SetParent(parent.transform);
            obj.m_episodeNo = episodeNo;

            Button episode = obj.m_episodeIcon.GetComponent<Button>();
            episode.onClick.AddListener(() =>
            {
                // The sound plays only on the first tap; further taps before the flag is reset
                // just keep it set.
                if (!obj.m_isTouch)
                {
                    SoundManager.Play(275, -1, 100, false, false);
                }
                obj.m_isTouch = true;
            });

            Master master = SingletonBehaviour<Master>.Instance;
            if (master)
            {
                EpisodeDetail ED = master.FindEntity<EpisodeEntity>().Find(episodeNo);
                
                GameObject episodeNameText = obj.m_episodeIcon.transform.FindChild("EpisodeNameText").gameObject;
                episodeNameText.GetComponent<Text>().text = ED.Name;

                obj.m_isClear = true;

                string str = "episodeNo == " + episodeNo.ToString();
                List<QuestDetail> questDetailList = master.FindEntity<QuestEntity>().FindCollection(str);

                int questNum = questDetailList.Count;

                GameObject questNumText = obj.m_episodeIcon.transform.FindChild("QuestNumText").gameObject;
                questNumText.GetComponent<Text>().text = questNum.ToString();

                GameObject noticeText = obj.m_episodeIcon.transform.FindChild("NoticeText").gameObject;
                noticeText.SetActive(false);

                foreach (QuestDetail qd in questDetailList)
                {
                    int id = qd.QuestNo;
                    QuestClass qc = QuestCache.Find(id);
                    if (qc != null && qc.Clear_Cnt <= 0)
                    {
                        obj.m_isClear = false;
                    }
                }
            }	

            return obj;
        }

        /// <summary>
        /// Builds the placeholder icon with question-mark texts and the notice shown. It sets the
        /// number text itself because SetStatus is not called for it, and it adds no click
        /// listener.
        /// </summary>
        public static episodeObject CreateNotice(GameObject parent,int episodeNo)
        {
            episodeObject obj = new episodeObject();
            obj.m_episodeIcon = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("EpisodeSCIcon", typeof(GameObject), "Episode")) as GameObject;
            obj.m_episodeIcon.transform.SetParent(parent.transform);
            obj.m_episodeNo = episodeNo;
            
            GameObject questNumText = obj.m_episodeIcon.transform.FindChild("QuestNumText").gameObject;
            questNumText.GetComponent<Text>().text = "？";

            GameObject episodeNameText = obj.m_episodeIcon.transform.FindChild("EpisodeNameText").gameObject;
            episodeNameText.GetComponent<Text>().text = "？？？？";

            GameObject noticeText = obj.m_episodeIcon.transform.FindChild("NoticeText").gameObject;
            noticeText.SetActive(true);

            GameObject episodeNumText = obj.m_episodeIcon.transform.FindChild("EpisodeNumText").gameObject;
            episodeNumText.GetComponent<Text>().text = episodeNo.ToString();

            return obj;
        }

        public int GetEpisodeNo()
        {
            return m_episodeNo;
        }

        /// <summary>
        /// Also looks up the quest's location through QuestLocationEntity; without Master, only the
        /// quest number changes and the location keeps its previous value.
        /// </summary>
        public void SetQuestNo(int no)
        {
            m_moveQuest = no;
            Master master = SingletonBehaviour<Master>.Instance;
            if (master)
            {
                QuestLocationDetail QLD = master.FindEntity<QuestLocationEntity>().Find(no);

                m_moveLocation = QLD.LocationNo;
            }

        }

        public int GetQuestNo()
        {
            return m_moveQuest;
        }
        
        public int GetLocationNo()
        {
            return m_moveLocation;
        }

        public bool IsTouch()
        {
            return m_isTouch;
        }

        public void SetTouch(bool value)
        {
            m_isTouch = value;
        }

        /// <summary>
        /// Hides the clear, complete and next images, then shows clear or next according to the
        /// clear flag; this method never shows the complete image. It also writes the episode
        /// number text.
        /// </summary>
        public void SetStatus()
        {
            int episodeNum = m_episodeNo;

            GameObject clearImage = m_episodeIcon.transform.FindChild("ClearImage").gameObject;
            clearImage.SetActive(false);
            GameObject completeImage = m_episodeIcon.transform.FindChild("CompleteImage").gameObject;
            completeImage.SetActive(false);
            GameObject nextImage = m_episodeIcon.transform.FindChild("NextImage").gameObject;
            nextImage.SetActive(false);

            if(m_isClear)
            {
                clearImage.SetActive(true);
            }
            else
            {
                nextImage.SetActive(true);
            }

            GameObject episodeNumText = m_episodeIcon.transform.FindChild("EpisodeNumText").gameObject;
            episodeNumText.GetComponent<Text>().text = episodeNum.ToString();
        }

        public bool IsClear()
        {
            return m_isClear;
        }
    }
}
