/*
 * Runs the gacha screen as a Unity scene: a horizontal carousel of pick-up banners above a
 * carousel of draw pages, each built from a pair of reusable views that swap roles as the user
 * swipes or a timer advances. Update drives one GACHA_STEP state machine per frame, while button
 * listeners and server callbacks only set flags or request numbers (m_isBack, m_isDecide,
 * DoGachaNo, m_isPopUpOK) that the current step polls and turns into a transition. A draw goes
 * through a confirmation popup, a server request, movie preload and playback, and a white flash,
 * then shows a single-card detail or a multi-card result, with an optional change animation for
 * one flagged card. The list of draw pages comes from master data filtered by server time and
 * remaining plays, and the pick-ups always follow the selected page. Leaving goes through onClose,
 * which restores music, camera, menu and touch state before unloading the scene.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;
using PRIROVEL.Utility;
using PRIROVEL.CharaDetail;
using GameRequest;

/// <summary>
/// Scene component: Start builds the views and listeners, Update runs one GACHA_STEP per frame, and
/// TouchFunc handles drags. Most per-draw flags are cleared both in Start and in the GACHA_RESET
/// step, so a new flag needs resetting in both places to behave the same on first entry and after
/// every draw.
/// </summary>
public class Gacha : PFScene
{
    /// <summary>
    /// Tag passed to every resource load and to MapTouchAgent here; onClose unloads everything
    /// under it in one call and also passes it as the scene name to UnloadScene, so anything loaded
    /// under another tag outlives the screen.
    /// </summary>
    private const string resourceTag = "Gacha";
    /// <summary>
    /// Root "Window" child holding the header, marquee and page arrows; it is hidden while a result
    /// view covers the screen and shown again when that view closes.
    /// </summary>
    private GameObject m_window = null;
    /// <summary>
    /// Full-screen image whose alpha the flash steps ramp up and fade out around the movies.
    /// </summary>
    private GameObject m_flashImage = null;
    /// <summary>
    /// GachaBase under m_bgBase1: parent of both carousel masks and the pick-up dot row, shown and
    /// hidden together with the rest of the lobby.
    /// </summary>
    private GameObject m_gachaBase = null;
    /// <summary>
    /// BgBase1 is nested inside BgBase2; both slide in through WindowAnimation in Start, the inner
    /// one first, and the end of the outer slide marks touch as ready.
    /// </summary>
    private GameObject m_bgBase1 = null;
    private GameObject m_bgBase2 = null;
    /// <summary>
    /// Close button; its listener only raises m_isBack, which the current step turns into onClose
    /// or a return to the lobby.
    /// </summary>
    private GameObject m_buttonClose = null;
    /// <summary>
    /// Region whose TouchImage decides whether a touch starts or keeps a pick-up drag; both pick-up
    /// views are also created under it.
    /// </summary>
    private GameObject m_pickUpMask = null;
    /// <summary>
    /// Same role as m_pickUpMask for the draw-page carousel.
    /// </summary>
    private GameObject m_gachaPageMask = null;
    /// <summary>
    /// CharaDetailFrame instance found by its clone name right after openCharaDetail; null when no
    /// single-card detail is open, which several steps test before using it.
    /// </summary>
    private GameObject m_charaDetail = null;
    /// <summary>
    /// GachaAnimView raw image; every step that touches it only deactivates it, and its texture is
    /// cleared together with mRenderTexture.
    /// </summary>
    private GameObject m_gachaAnime = null;
    /// <summary>
    /// Whole-screen touch handler feeding TouchFunc; Update pumps it before the state machine so
    /// drag flags are current when the step runs.
    /// </summary>
    private TouchHandler m_touch = null;
    /// <summary>
    /// Exactly two pick-up views that alternate as the centred one and its neighbour;
    /// m_pickUpObjectIndex (0 or 1) names the centred one and the other is placed 520 units to its
    /// side.
    /// </summary>
    private List<PickUpObject> m_pickUpObjectList;
    /// <summary>
    /// Pick-up entries of the selected draw page only, rebuilt by setPickUpList whenever the page
    /// changes; zero to four entries.
    /// </summary>
    private List<PickUpData> m_pickUpDataList;
    /// <summary>
    /// Draw pages that passed the date and play-limit filters in setParam, in the order of the five
    /// detail slots of the chosen display record.
    /// </summary>
    private List<GachaDetailDetail> m_gachaDataList;
    //ガチャの一個の表示
    private List<GachaObject> m_gachaObjectList;
    //ページめくり下のものたち
    private List<GameObject> m_iconPickUpList;
    /// <summary>
    /// Dot images under GachaNumBase, one per page and created only when there is more than one
    /// page; their count also decides whether the up arrow shows.
    /// </summary>
    private List<GameObject> m_iconGachaList;
    //ガチャのラベル
    private GameObject m_gachaBanner;
    //詳細画面
    private GameObject m_gachaWindowImage = null;
    //詳細画面
    private GameObject m_gachaWindowImage2 = null;
    /// <summary>
    /// Inner panel of the free-text detail window; its y scale animates from 0 to 1 on open and its
    /// height follows the text.
    /// </summary>
    private GameObject m_windowImage = null;
    /// <summary>
    /// Inner panel of the card-list window, opened the same way by scaling y up from 0.
    /// </summary>
    private GameObject m_windowImage2 = null;
    /// <summary>
    /// Touch region of the card-list window; a drag that begins on it scrolls m_gachaWindowScroll2.
    /// </summary>
    private GameObject m_gachaWindowBaseImage2 = null;
    /// <summary>
    /// Scrolled content of the card-list window; its anchored y is reset to 0 on each fill and
    /// clamped between 0 and a limit derived from m_gachaInfoAddY while dragging.
    /// </summary>
    private GameObject m_gachaWindowScroll2 = null;
    /// <summary>
    /// Multi-card result panel; null when none is shown, and destroyed before any new one is
    /// created so at most one exists.
    /// </summary>
    private GameObject m_gachaResultMuiti = null;

    //ピックアップ
    private const float changeTime = 10f;
    /// <summary>
    /// GachaMovie component on the same object; it preloads, plays and closes both the draw movie
    /// and the change movie, and the result steps poll it for completion.
    /// </summary>
    private GachaMovie m_gachaMovieClass = null;

    /// <summary>
    /// Which of the two pick-up views is centred, 0 or 1.
    /// </summary>
    private int m_pickUpObjectIndex = 0;
    /// <summary>
    /// Index into m_pickUpDataList of the centred pick-up; after a swipe it is copied back from
    /// that view's DataIndex rather than counted up or down.
    /// </summary>
    private int m_pickUpDataIndex = 0;
    /// <summary>
    /// True while a finger drag on the pick-up area is active; while it holds, every touch event
    /// resets the idle timers and updateScroll leaves the position to the finger.
    /// </summary>
    private bool m_isTouchPickUp = false;
    /// <summary>
    /// View x and finger x at drag start; the view follows start x plus the finger offset, so
    /// per-event deltas never accumulate.
    /// </summary>
    private float m_oldPosX = 0;
    private float m_oldTouchPosX = 0;
    /// <summary>
    /// True once the current drag is more than 10 units from its start; UpdatePickUpObject passes
    /// it on so a tap animation cannot start mid-swipe.
    /// </summary>
    private bool m_isMovePickUp = false;
    /// <summary>
    /// Set when the idle timer expires; updateScroll then slides the centred pick-up left at 2000
    /// units per second until it passes -520 and the pair swaps.
    /// </summary>
    private bool m_isAutoMove = false;
    /// <summary>
    /// Seconds without a pick-up drag; past changeTime (10) the carousel auto-advances. It is
    /// zeroed on touches, after a tap-started action and on every rebuild.
    /// </summary>
    private float m_autoMoveTime = 0f;
    /// <summary>
    /// Seconds the centred actor has stood idle; past animeTime it triggers MoveAnime (only once
    /// the tutorial has ended) and restarts from 0, and it is held at 0 while an action runs.
    /// </summary>
    private float m_autoAnimeTime = 0f;
    /// <summary>
    /// With auto-advance at 10 seconds, an idle pick-up starts its action after 3 seconds and again
    /// 3 seconds after each action ends, until the slide to the next entry fires.
    /// </summary>
    private const float animeTime = 3f;

    /// <summary>
    /// Which of the two draw-page views is centred, 0 or 1.
    /// </summary>
    private int m_gachaObjectIndex = 0; 
    /// <summary>
    /// Index into m_gachaDataList of the selected page; it drives the pick-up list, the dots, the
    /// arrows and the end-date label.
    /// </summary>
    private int m_gachaDataIndex = 0;
    /// <summary>
    /// True while a drag on the draw-page area is active.
    /// </summary>
    private bool m_isTouchGacha = false;
    /// <summary>
    /// Despite the Y in their names, these hold the page view's x and the finger's x at drag start,
    /// because the pages slide horizontally.
    /// </summary>
    private float m_oldPosY = 0;
    private float m_oldTouchPosY = 0;

    //Window
    private bool m_isTouchWindow = false;
    /// <summary>
    /// Scroll content y and finger y at the moment a drag on the card-list window began.
    /// </summary>
    private float m_oldWindowPosY = 0f;
    private float m_oldWindowTouchPosY = 0f;


    private const float FIRST_POS_Y = 0f;
    /// <summary>
    /// Set after the pick-up list is rebuilt; each frame Update raises both views' alpha by 5 per
    /// second until 1, which takes 0.2 seconds from 0.
    /// </summary>
    private bool m_isPickUpAlpha = false;

    /// <summary>
    /// Current state of the screen; Start and every return to the lobby go through GACHA_RESET
    /// first so per-draw state is cleared before GACHA_UPDATE runs.
    /// </summary>
    private GACHA_STEP m_step = GACHA_STEP.GACHA_RESET;
    // ボタン押してるかどうかのフラグ
    private bool m_isBack = false;
    /// <summary>
    /// Answer flags shared by every popup and close button: m_isDecide comes from a yes, m_isBack
    /// from a no, the close button or the back key. Whichever step is current reads them, and steps
    /// that open a new question clear both first so an old answer cannot carry over.
    /// </summary>
    private bool m_isDecide = false;
    /// <summary>
    /// Set when the opening slide finishes; TouchFunc ignores all input until then.
    /// </summary>
    private bool m_isInit = false;

    /// <summary>
    /// Number of the pressed draw button (a page's GachaDo1No or GachaDo2No), or the card-list
    /// number after an info press; -1 means none.
    /// </summary>
    private int m_dogachaNo = -1;
    /// <summary>
    /// GachaDetailNo of the page the draw belongs to, used to look the page up again in master data
    /// at every confirmation and request.
    /// </summary>
    private int m_dogachaDetail = -1;
    /// <summary>
    /// Per-digit performance codes handed to the movie; written only when the draw response carries
    /// changeStepUp, otherwise it keeps its previous value.
    /// </summary>
    private List<int> m_gachaResultList = null;
    /// <summary>
    /// Cards from the last draw, "card" entries first and then "temp" entries; Count selects the
    /// single-detail path (1) or the multi-result path (more than 1).
    /// </summary>
    private List<gachaChara> m_getCharaList = null;

    /// <summary>
    /// Released in GACHA_RESET, before each movie and in onClose; the camera target and raw image
    /// are detached first so nothing still points at a released texture.
    /// </summary>
    private RenderTexture mRenderTexture;
    /// <summary>
    /// Position in m_getCharaList of the card flagged for change, or 0 when none is flagged; the
    /// single-card path and the change movie both index with it.
    /// </summary>
    private int m_changeIndex = 0;
    /// <summary>
    /// Id returned when the gacha BGM starts; nonzero means it is playing, and the steps that end
    /// the movie, reset or close switch back to BGM_02 and zero it.
    /// </summary>
    private int m_bgmId = 0;

    /// <summary>
    /// Passed to DoGacha; set only when the draw request is resent from GACHA_DO_RECEST_WAIT, and
    /// cleared after every response.
    /// </summary>
    private bool m_isRetry = false;

    /// <summary>
    /// Running y cursor while the card-list window is filled (starts at -100 and only decreases);
    /// afterwards its magnitude is the content height used to clamp scrolling.
    /// </summary>
    private int m_gachaInfoAddY = 0;

    /// <summary>
    /// States of the screen. The numbering is part of the logic: TouchFunc blocks drags for every
    /// value from GACHA_DO_RECEST_INIT (6) to GACHA_CHANGE_MANY_DETAIL_INIT (22), so reordering or
    /// inserting values changes which states accept swipes.
    /// </summary>
    private enum GACHA_STEP
    {
        GACHA_RESET = 0,
        GACHA_UPDATE = 1,
        GACHA_PICKUP_CHANGE = 2,
        GACHA_DO_INIT = 3,
        GACHA_DO_ONCE_MORE_INIT = 4,
        GACHA_DO_POPUP_WAIT = 5,
        GACHA_DO_RECEST_INIT = 6,
        GACHA_DO_RECEST_WAIT = 7,
        GACHA_DO_RESULT_INIT = 8,
        GACHA_DO_RESULT_WAIT = 9,
        GACHA_DO_RESULT_UPDATE = 10,
        GACHA_DO_RESULT_END = 11,
        GACHA_DO_RESULT_INIT_FLASH = 12,
        GACHA_DO_RESULT_UPDATE_FLASH = 13,
        GACHA_DO_RESULT_WAIT_ONE_INIT = 14,
        GACHA_DO_RESULT_WAIT_ONE = 15,
        GACHA_DO_RESULT_WAIT_MANY = 16,
        GACHA_CHANGE_INIT = 17,
        GACHA_CHANGE_FLASH = 18,
        GACHA_CHANGE_UPDATE = 19,
        GACHA_CHANGE_FLASH2 = 20,
        GACHA_CHANGE_ONE_DETAIL_INIT = 21,
        GACHA_CHANGE_MANY_DETAIL_INIT = 22,
        GACHA_NO_JEM_WAIT = 23,
        GACHA_NO_JEM_BUY = 24,
        GACHA_INFO_RECEST = 25,
        GACHA_INFO_INIT = 26,
        GACHA_INFO_WAIT = 27,
        GACHA_DETAIL_INIT = 28,
        GACHA_DETAIL_WAIT = 29,
    }

    /// <summary>
    /// Positions in the performance code list built from the draw response; MAX (12) is the length
    /// below which gachaDelegate pads the list with zeros.
    /// </summary>
    public enum PERFORMANCE
    {
        RARE_NO = 0,
        CHANGE_NOTIC = 1,
        DENIRO1 = 2,
        CHANCE1 = 3,
        CHANCE_RESULT1 = 4,
        SPEACH = 5,
        DENIRO2 = 6,
        CHANCE2 = 7,
        CHANCE_RESULT2 = 8,
        BATTLE = 9,
        STAR = 10,
        CHANGE = 11,
        MAX = 12,
    }

    /// <summary>
    /// One drawn card as parsed from the draw response and handed to the movie, the detail dialog
    /// and the multi-result panel. ItemNo is the card shown now; for the card flagged for change it
    /// starts as the pre-change number and is replaced by AfterItemNo once the change movie has
    /// run.
    /// </summary>
    public class gachaChara
    {
        private long m_serial = 0;
        private int m_isNew = 0;
        private int m_itemNo = 0;
        /// <summary>
        /// True only for the card whose serial matched changeStepUp; cleared after the change
        /// movie.
        /// </summary>
        private bool m_isChange = false;
        /// <summary>
        /// Card number after the change; for every other card it equals ItemNo, so copying it over
        /// ItemNo changes nothing for them.
        /// </summary>
        private int m_afterItemNo = 0;
        /// <summary>
        /// True for cards that came from the response's "temp" list rather than "card".
        /// </summary>
        private bool m_isTemp = false;

        private int m_cardLevel = 0;
        private int m_attack = 0;
        private int m_hp = 0;
        private int m_recover = 0;
        private int m_limitbreakAttack = 0;
        private int m_limitbreakHp = 0;
        private int m_limitbreakRecover = 0;
        private int m_specialAttackLevel = 0;
        private int m_exp = 0;
        private int m_style1No = 0;
        private int m_style1Lv = 0;
        private int m_style1Exp = 0;
        private int m_style2No = 0;
        private int m_style2Lv = 0;
        private int m_style2Exp = 0;

        public long _Serial { get { return m_serial; } set { m_serial = value; } }
        public int IsNew { get { return m_isNew; } set { m_isNew = value; } }
        public int ItemNo { get { return m_itemNo; } set { m_itemNo = value; } }
        public bool IsChange { get { return m_isChange; } set { m_isChange = value; } }
        public int AfterItemNo { get { return m_afterItemNo; } set { m_afterItemNo = value; } }
        public bool IsTemp { get { return m_isTemp; } set { m_isTemp = value; } }
        public int CardLevel { get { return m_cardLevel; } set { m_cardLevel = value; } }
        public int Attack { get { return m_attack; } set { m_attack = value; } }
        public int Hp { get { return m_hp; } set { m_hp = value; } }
        public int Recover { get { return m_recover; } set { m_recover = value; } }
        public int LimitbreakAttack { get { return m_limitbreakAttack; } set { m_limitbreakAttack = value; } }
        public int LimitbreakHp { get { return m_limitbreakHp; } set { m_limitbreakHp = value; } }
        public int LimitbreakRecover { get { return m_limitbreakRecover; } set { m_limitbreakRecover = value; } }
        public int SpecialAttackLevel { get { return m_specialAttackLevel; } set { m_specialAttackLevel = value; } }
        public int Exp { get { return m_exp; } set { m_exp = value; } }
        public int Style1No { get { return m_style1No; } set { m_style1No = value; } }
        public int Style1Lv { get { return m_style1Lv; } set { m_style1Lv = value; } }
        public int Style1Exp { get { return m_style1Exp; } set { m_style1Exp = value; } }
        public int Style2No { get { return m_style2No; } set { m_style2No = value; } }
        public int Style2Lv { get { return m_style2Lv; } set { m_style2Lv = value; } }
        public int Style2Exp { get { return m_style2Exp; } set { m_style2Exp = value; } }

    }

    /// <summary>
    /// Static so the nested PickUpObject can read it: true while the free-text or card-list window
    /// is open, which hides the pick-up actor, cancels drags and makes the close button clear
    /// m_isBack instead of setting it. Start resets it because a static field keeps its value
    /// between visits.
    /// </summary>
    private static bool m_isWindow = false;

    /// <summary>
    /// One pick-up banner view: a background image plus an optional animated actor built from
    /// SpriteStudio data. Two instances exist; the outer class positions them and feeds them data,
    /// while this class loads the art and plays an action when tapped or when the idle timer fires.
    /// </summary>
    private class PickUpObject
    {
        private GameObject m_pickUpImage = null;

        public GameObject PickUpImage
        {
            get { return m_pickUpImage; }
            set { m_pickUpImage = value; }
        }
        private GameObject m_pickUpCharaImage = null;
        /// <summary>
        /// Action slot last played: 0 before any action, then cycling 1, 2, 3 so each call plays
        /// the next of the first three SpriteStudio components.
        /// </summary>
        private int m_battleCharaIndex;
        /// <summary>
        /// Copy of the outer drag flag from the last UpdatePickUpObject call; MoveAnime refuses to
        /// start while it is true.
        /// </summary>
        private bool m_isMove;
        private int m_dataIndex;
        public bool IsAnimeMove
        {
            get { return m_isAnimeMove; }
            set { m_isAnimeMove = value; }
        }
        public int DataIndex
        {
            get { return m_dataIndex; }
            set { m_dataIndex = value; }
        }
        public bool IsAction
        {
            get { return m_isAction; }
            set { m_isAction = value; }
        }
        /// <summary>
        /// True from MoveAnime until the action's end event; the outer idle timer is held at 0
        /// while it is set.
        /// </summary>
        private bool m_isAnimeMove;
        /// <summary>
        /// One-shot notice that an action started; the outer Update clears it and, for tap-started
        /// actions, restarts the auto-advance timer.
        /// </summary>
        private bool m_isAction;
        /// <summary>
        /// Whether the current entry has an actor to show; false hides the actor and stops the tap
        /// handler from animating it.
        /// </summary>
        private bool m_isAnime;

        /// <summary>
        /// Container holding every animation of the current actor; replaced on each actorSetUp.
        /// </summary>
        GameObject m_actor = null;
        /// <summary>
        /// Instantiates the banner prefab under parent at the origin. Only after the tutorial has
        /// ended it also builds a fixed default actor, so the image has an actor before any entry
        /// is bound.
        /// </summary>
        public void Create(GameObject parent)
        {
            m_pickUpImage = GameObject.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("PickUpImage", typeof(GameObject), resourceTag) as GameObject);
            m_pickUpImage.transform.SetParent(parent.transform);
            m_pickUpImage.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
            if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END))
            {
                string battlename = "act_ch00006_a01";
                actorSetUp(battlename, m_pickUpImage);
            }
        }
        /// <summary>
        /// Binds the view to one pick-up entry: records its index, rebuilds the actor when the
        /// entry names one, hides the image and starts loading the background. The image becomes
        /// visible only in LoadEndDelegateBG, so a failed load leaves it hidden.
        /// </summary>
        public void SetParam(PickUpData data, int dataIndex)
        {
            IsAnimeMove = false;
            m_pickUpImage.GetComponent<Button>().enabled = true;
            DataIndex = dataIndex;
            // An empty PickupBattle, or any tutorial step before END, keeps the previous actor
            // object but marks it as not animated, so UpdatePickUpObject hides it.
            if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END) && data.PickupBattle != string.Empty)
            {
                actorSetUp(data.PickupBattle, m_pickUpImage);
                m_isAnime = true;
            }
            else
            {
                m_isAnime = false;
            }

            m_pickUpImage.SetActive(false);

            SingletonBehaviour<ResourceManager>.Instance.LoadAsync(data.PickupBg, typeof(Sprite), resourceTag, LoadEndDelegateBG, resourceTag);
        }
        /// <summary>
        /// Applies the loaded background sprite. The two null checks catch both an unset field and
        /// an image already destroyed, since Unity's overloaded comparison reports destroyed
        /// objects as null; either way the sprite is dropped.
        /// </summary>
        private void LoadEndDelegateBG(LoadParameter _parameter)
        {
            Sprite sprite = _parameter.ResultObject as Sprite;
            if (sprite == null)
            {
                return;
            }
            if (m_pickUpImage == null)
            {
                return;
            }
            if (m_pickUpImage.Equals(null))
            {
                return;
            }
            m_pickUpImage.GetComponent<UnityEngine.UI.Image>().sprite = sprite;
            m_pickUpImage.SetActive(true);
        }
        /// <summary>
        /// Moves the banner horizontally; updateScroll and TouchFunc drive all pick-up motion
        /// through this and GetPosX.
        /// </summary>
        public void SetPosX(float x)
        {
            Vector2 pos = m_pickUpImage.GetComponent<RectTransform>().anchoredPosition;
            pos.x = x;
            m_pickUpImage.GetComponent<RectTransform>().anchoredPosition = pos;
        }
        public float GetPosX()
        {
            return m_pickUpImage.GetComponent<RectTransform>().anchoredPosition.x;
        }
        /// <summary>
        /// Per-frame visibility of the actor: hidden when the entry has none, otherwise shown only
        /// while the banner sits within 10 units of centre and neither a character detail nor a
        /// window is open. It also stores the outer drag flag for MoveAnime.
        /// </summary>
        public void UpdatePickUpObject(bool isMove)
        {
            if (m_pickUpCharaImage == null)
            {
                return;
            }
            if (!m_isAnime)
            {
                m_pickUpCharaImage.SetActive(false);
                return;
            }
            if (isMove)
            {
                m_isMove = true;
            }
            else
            {
                m_isMove = false;
            }
            Vector2 pos = m_pickUpImage.GetComponent<RectTransform>().anchoredPosition;
            // changeTime (10) doubles as a position tolerance here: at x = 12 the actor hides
            // while at x = -10 it still shows, so it disappears as soon as a swipe moves the
            // banner off centre.
            if (pos.x > changeTime || pos.x < -10f || PRIROVEL.CharaDetail.CharaDetail.CheckEnable() || m_isWindow)
            {
                m_pickUpCharaImage.SetActive(false);
            }
            else
            {
                m_pickUpCharaImage.SetActive(true);
            }
        }
        //0が起動前
        public void MoveAnime()
        {
            // Plays the next action of the actor. Nothing happens during a drag or while the
            // banner is still fading in; otherwise the banner's button is disabled until the
            // action's end event restores it, which also keeps a second tap from restarting it.
            if (m_isMove)
            {
                return;
            }

            // A banner below alpha 1, still in setPickUpList's 0.2-second fade-in, cannot start an
            // action.
            Color color = m_pickUpImage.GetComponent<Image>().color;
            if (color.a < 1f)
            {
                return;
            }

            IsAnimeMove = true;
            GameObject actor = m_actor;
            GameObject parent = m_pickUpImage;
            parent.GetComponent<Button>().enabled = false;
            // Advances the slot: 0 → 1, 1 → 2, 2 → 3, and 3 falls to default → 1, so repeated
            // actions cycle through three slots.
            switch (m_battleCharaIndex)
            {
                case 0:
                default:
                    m_battleCharaIndex = 1;
                    break;
                case 1:
                    m_battleCharaIndex = 2;
                    break;
                case 2:
                    m_battleCharaIndex = 3;
                    break;
            }

            // Every child is hidden first, the idle loop included, so only the chosen action is
            // visible until the end event brings idle back.
            foreach (Transform child in actor.transform)
            {
                child.gameObject.SetActive(false);
            }
            SpriteStudio newChild;
            // The slot picks by position among all SpriteStudio components under the actor,
            // inactive ones included, so slot 2 is the second in hierarchy order; the null test
            // falls back to the first component.
            if (actor.GetComponentsInChildren<SpriteStudio>(true)[m_battleCharaIndex - 1] != null)
            {
                newChild = actor.GetComponentsInChildren<SpriteStudio>(true)[m_battleCharaIndex - 1];
            }
            else
            {
                newChild = actor.GetComponentsInChildren<SpriteStudio>(true)[0];
            }
            // Rewinds to time 0 and applies that frame before activation, so the action starts
            // from its beginning even if it played before.
            newChild.SetTime(0);
            newChild.UpdateWithDelta(0);

            // Both the command channel and a timed event at the animation's end go to
            // AnimEventCallback; only the event carrying "end" is acted on.
            newChild.CommandDelegate = AnimEventCallback;
            newChild.AddEvent(newChild.GetOutAnimationTime(), AnimEventCallback, "end", false);
            newChild.gameObject.SetActive(true);
            // Tells the outer Update that an action began, so a tap-started action can restart the
            // auto-advance timer.
            IsAction = true;
        }
        /// <summary>
        /// Returns the actor to its idle pose by showing children whose animation is named idle and
        /// hiding the rest; runs when the banner is made fully transparent for a rebuild.
        /// </summary>
        private void resetActor()
        {
            GameObject actor = m_actor;
            foreach (Transform child in actor.transform)
            {
                if (child.gameObject == null)
                {
                    continue;
                }
                if (child.gameObject.GetComponent<SpriteStudio>().GetAnimname() == "idle")
                {
                    child.gameObject.SetActive(true);
                }
                else
                {
                    child.gameObject.SetActive(false);
                }
            }
        }
        /// <summary>
        /// Builds the actor for one animation set under parent: removes the previous children,
        /// loads every animation in dssName + "_p.dss" under a new "actor" object, places it, and
        /// binds the banner button to MoveAnime. If loading returns null it stops early, leaving an
        /// empty actor and the previous button listener.
        /// </summary>
        private void actorSetUp(string dssName, GameObject parent)
        {
            GameObject actor = new GameObject("actor");
            m_actor = actor;
            m_pickUpCharaImage = actor;

            // Destroy takes effect at the end of the frame, and the new actor is parented only
            // after this loop, so it is not among the children being removed.
            foreach (Transform child in parent.transform)
            {
                GameObject.Destroy(child.gameObject);
            }
            actor.transform.SetParent(parent.transform, false);
            // Layer 5 is Unity's built-in UI layer; each animation copies it below.
            actor.layer = 5;  // UI
            dssName += "_p.dss";
            SpriteStudio[] tmp = SpriteStudio.CreateAll(dssName, false, true, resourceTag);
            if (tmp == null)
            {
                return;
            }
            //分かりやすいように名前をつける
            foreach (SpriteStudio element in tmp)
            {
                // Each animation object is named after its animation, which lets resetActor and
                // AnimEventCallback find the idle one by name.
                element.transform.SetParent(actor.transform, false);
                element.gameObject.layer = actor.layer;
                element.gameObject.name = element.GetAnimname();
            }
            // Fixed offset and half scale inside the banner; the per-animation offsets are zeroed
            // so every animation sits at this same point.
            actor.transform.localPosition = new Vector3(-200, -120, -50f);
            actor.transform.localScale = new Vector3(0.5f, 0.5f, 1.0f);
            foreach (Transform item in actor.transform)
            {
                item.GetComponent<SpriteStudio>().xofs = 0;
                item.GetComponent<SpriteStudio>().yofs = 0;
            }

            // Listeners are cleared first so rebinding to a new entry leaves a single handler; the
            // handler checks tutorial state and m_isAnime at tap time, not at setup time.
            parent.GetComponent<Button>().onClick.RemoveAllListeners();
            parent.GetComponent<Button>().onClick.AddListener(() =>
            {
                if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END) && m_isAnime)
                {
                    MoveAnime();
                }
            });


            List<SpriteStudio> sortedList = new List<SpriteStudio>();
            // Orders the animations by motion, from Idle to Lose, by name prefix, with a missing
            // motion stored as null. The first entry is then expected to be idle and is the one
            // shown.
            for (BattleActor.Motion n = BattleActor.Motion.Idle; n <= BattleActor.Motion.Lose; n++)
            {
                // The key is the motion name lower-cased, e.g. Motion.Idle gives "idle"; the first
                // animation whose name starts with it fills that slot.
                string key = n.ToString("G").ToLower();
                bool found = false;
                for (int j = 0; j < tmp.Length; j++)
                {
                    if (tmp[j].GetAnimname().StartsWith(key))
                    {
                        sortedList.Add(tmp[j]);
                        found = true;
                        break;
                    }
                }
                if (!found)
                {
                    sortedList.Add(null);
                }
            }
            tmp = sortedList.ToArray();
            // Activates the animation matched to Idle; sortedList is used only for this and does
            // not reorder the children that MoveAnime indexes.
            tmp[0].gameObject.SetActive(true);
        }
        /// <summary>
        /// End-of-action handler: hides the finished animation, shows the first sibling named idle
        /// and re-enables the banner button, which is what lets the next tap or timer start another
        /// action.
        /// </summary>
        private void AnimEventCallback(SpriteStudio ss, object str)
        {
            if (str.ToString() == "end")
            {
                ss.gameObject.SetActive(false);
                foreach (Transform child in ss.gameObject.transform.parent)
                {
                    if (child.GetComponent<SpriteStudio>().GetAnimname() == "idle")
                    {
                        child.gameObject.SetActive(true);
                        break;
                    }
                }
                IsAnimeMove = false;
                m_pickUpImage.GetComponent<Button>().enabled = true;
            }
        }
        /// <summary>
        /// Sets the banner image's alpha; alpha 0 is the rebuild signal from setPickUpList and also
        /// snaps the actor back to idle.
        /// </summary>
        public void SetAlpha(float alpha)
        {
            if (alpha == 0f)
            {
                resetActor();
            }
            Color color = m_pickUpImage.GetComponent<UnityEngine.UI.Image>().color;
            color.a = alpha;
            m_pickUpImage.GetComponent<UnityEngine.UI.Image>().color = color;
        }
        public float GetAlpha()
        {
            return m_pickUpImage.GetComponent<UnityEngine.UI.Image>().color.a;
        }
    }

    /// <summary>
    /// One pick-up slot copied from a draw page's PickupN fields; PickupBg must be non-empty for
    /// the slot to exist, and PickupBattle names the optional actor.
    /// </summary>
    private class PickUpData
    {
        private string m_pickupBg;
        private int m_pickupCardno;
        private string m_pickupPath;
        private string m_pickupBattle;
        public string PickupBg
        {
            get { return m_pickupBg; }
            set { m_pickupBg = value; }
        }
        public int PickupCardno
        {
            get { return m_pickupCardno; }
            set { m_pickupCardno = value; }
        }
        public string PickupPath
        {
            get { return m_pickupPath; }
            set { m_pickupPath = value; }
        }
        public string PickupBattle
        {
            get { return m_pickupBattle; }
            set { m_pickupBattle = value; }
        }
    }

    /// <summary>
    /// One draw-page view: banner, one or two draw buttons with cost and remaining-play labels, the
    /// owned-item count and an info button. Its buttons never act directly; they set DoGachaNo,
    /// GachaInfoNo or IsGachaDetail, which the outer GACHA_UPDATE step reads and clears.
    /// </summary>
    private class GachaObject
    {
        private int m_dataIndex;
        public int DataIndex
        {
            get { return m_dataIndex; }
            set { m_dataIndex = value; }
        }
        private int m_doGachaNo; //ガチャボタンを押したとき
        public int DoGachaNo
        {
            get { return m_doGachaNo; }
            set { m_doGachaNo = value; }
        }
        private int m_gachaInfoNo; //確定するボタンを押したとき
        public int GachaInfoNo
        {
            get { return m_gachaInfoNo; }
            set { m_gachaInfoNo = value; }
        }
        /// <summary>
        /// Set by a tap on the banner or its text button; the outer step opens the free-text window
        /// from it.
        /// </summary>
        private bool m_isGachaDetail;
        public bool IsGachaDetail
        {
            get { return m_isGachaDetail; }
            set { m_isGachaDetail = value; }
        }
        private GameObject m_gachaImage;
        public GameObject GetGachaObj()
        {
            return m_gachaImage;
        }

        private GachaDetailDetail m_gachaData;
        public GachaDetailDetail GetGachaData()
        {
            return m_gachaData;
        }

        private GameObject m_gachaButton1;
        public GameObject GachaButton1
        {
            get { return m_gachaButton1; }
            set { m_gachaButton1 = value; }
        }
        private GameObject m_gachaButton10;
        public GameObject GachaButton10
        {
            get { return m_gachaButton10; }
            set { m_gachaButton10 = value; }
        }
        private GameObject m_gachaInfoButton;
        public GameObject GachaInfoButton
        {
            get { return m_gachaInfoButton; }
            set { m_gachaInfoButton = value; }
        }

        /// <summary>
        /// Item icons are created on the first SetParam and afterwards only re-targeted when the
        /// view is bound to another page.
        /// </summary>
        private GameObject m_haveItemObj;
        private GameObject m_1ItemObj;
        private GameObject m_10ItemObj;

        /// <summary>
        /// Instantiates the page prefab under parent at (0, -55) with every request field at its
        /// idle value, -1 or false.
        /// </summary>
        public void Create(GameObject parent)
        {
            DoGachaNo = -1;
            GachaInfoNo = -1;
            IsGachaDetail = false;
            m_gachaImage = GameObject.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("GachaPageImage", typeof(GameObject), resourceTag) as GameObject);
            m_gachaImage.transform.SetParent(parent.transform);
            Vector2 pos = m_gachaImage.GetComponent<RectTransform>().anchoredPosition;
            pos.x = 0f;
            pos.y = -55f;
            m_gachaImage.GetComponent<RectTransform>().anchoredPosition = pos;
        }
        /// <summary>
        /// Refreshes the owned-count label from the caches; does nothing before SetParam. The Store
        /// close callback calls it on both views so counts reflect a purchase.
        /// </summary>
        public void Reset()
        {
            if (m_gachaData == null)
            {
                return;
            }
            // The owned count always reflects the first button's cost item; gems come from the
            // player total, any other item from the item cache, and an item missing from the cache
            // shows 0.
            int itemNo = m_gachaData.GachaDo1UseitemNo;

            if (itemNo == (int)ItemData.IdType.GEM)
            {
                GameObject HaveJemTextBg = m_gachaImage.transform.FindChild("DoGachaImage/HaveJemImage/Text").gameObject;
                long totalGem = PlayerParameterCache.GetTotalGem();
                string haveJem = "<color=#ff6565>×" + totalGem + "</color>";
                HaveJemTextBg.GetComponent<UnityEngine.UI.Text>().text = haveJem;
            }
            else
            {
                GameObject HaveJemTextBg = m_gachaImage.transform.FindChild("DoGachaImage/HaveJemImage/Text").gameObject;
                int itemCnt = 0;
                ItemClass item = ItemCache.Find(itemNo);
                if (item != null)
                {
                    itemCnt = item.ItemCnt;
                }

                string haveJem = "<color=#ff6565>×" + itemCnt + "</color>";
                HaveJemTextBg.GetComponent<UnityEngine.UI.Text>().text = haveJem;
            }
        }

        /// <summary>
        /// Binds the view to one draw page: starts the banner load, wires the buttons, fills cost
        /// and remaining-play labels and picks a one- or two-button layout depending on whether
        /// GachaDo2No is positive. Listeners are added on every call, and each reads m_gachaData
        /// when pressed, so they act for the page bound last.
        /// </summary>
        public void SetParam(GachaDetailDetail data, int dataIndex)
        {
            m_gachaData = data;
            DataIndex = dataIndex;

            GameObject Banner = m_gachaImage.transform.FindChild("BannerImage").gameObject;
            // The banner stays hidden until LoadEndDelegateBanner has a sprite.
            Banner.SetActive(false);
            SingletonBehaviour<ResourceManager>.Instance.LoadAsync(data.BannerPath, typeof(Sprite), resourceTag, LoadEndDelegateBanner, resourceTag);

            GameObject infoButton = m_gachaImage.transform.FindChild("DoGachaImage/InfoImageBg/ButtonGo").gameObject;
            GachaInfoButton = infoButton;
            infoButton.GetComponent<Button>().onClick.AddListener(() =>
            {
                GachaInfoNo = m_gachaData.GachaDo1No;
            });
            // During the GACHA and ASSETS_DOWNLOAD tutorial steps the card-list button, the banner
            // text button and banner taps are all disabled.
            if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.GACHA) || SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.ASSETS_DOWNLOAD))
            {
                infoButton.SetActive(false);
            }
            GameObject infoButtonText = infoButton.transform.FindChild("Text").gameObject;
            infoButtonText.GetComponent<UnityEngine.UI.Text>().text = LocalizedString.Get("gachaMensListButton");

            Banner.GetComponent<Button>().onClick.AddListener(() =>
            {
                if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.GACHA) || SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.ASSETS_DOWNLOAD))
                {
                    return;
                }
                IsGachaDetail = true;
            });
            GameObject gachaPush = Banner.transform.FindChild("BannerTextImage").gameObject;
            gachaPush.GetComponent<Button>().onClick.AddListener(() =>
            {
                IsGachaDetail = true;
            });
            GameObject gachaPushText = gachaPush.transform.FindChild("Text").gameObject;
            gachaPushText.GetComponent<UnityEngine.UI.Text>().text = LocalizedString.Get("bannerTextImage");
            if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.GACHA) || SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.ASSETS_DOWNLOAD))
            {
                gachaPush.SetActive(false);
            }

            GameObject LimitImage = m_gachaImage.transform.FindChild("DoGachaImage/ImageBg1").gameObject;
            GameObject gachaDo10Image = m_gachaImage.transform.FindChild("DoGachaImage/ImageBg10").gameObject;
            GameObject gachaDo1Image = m_gachaImage.transform.FindChild("DoGachaImage/1UseJemImage").gameObject;
            GameObject gachaDo10Item = m_gachaImage.transform.FindChild("DoGachaImage/10UseJemImage").gameObject;
            //Reset時に正しい値をセットする
            if (m_haveItemObj == null)
            {
                GameObject HaveJemObj = m_gachaImage.transform.FindChild("DoGachaImage/HaveJemImage/ItemBase").gameObject;
                GameObject obj = GameObject.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("RewardItemObject", typeof(GameObject), resourceTag) as GameObject);
                obj.transform.SetParent(HaveJemObj.transform);
                obj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                m_haveItemObj = obj;
            }
            // Icon of the first button's cost item at 0.3 scale; Update reapplies the scale every
            // frame.
            m_haveItemObj.GetComponent<RewardItemObject>().SetIcon(m_gachaData.GachaDo1UseitemNo, resourceTag, true);
            m_haveItemObj.GetComponent<RewardItemObject>().SetScale(0.3f);
            //新規の文字
            GameObject haveTitle = m_gachaImage.transform.FindChild("DoGachaImage/HaveJemImage/Title").gameObject;
            // The owned label is a fixed prefix plus the master item name, or the prefix plus
            // question marks when the item is not in master data.
            ItemDetail itemEntity = SingletonBehaviour<Master>.Instance.FindEntity<ItemEntity>().Find(m_gachaData.GachaDo1UseitemNo);
            if (itemEntity != null)
            {
                haveTitle.GetComponent<UnityEngine.UI.Text>().text = "所持" + itemEntity.Name;
            }
            else
            {
                haveTitle.GetComponent<UnityEngine.UI.Text>().text = "所持？？？";
            }
            // Reset fills the owned count after the icon and title are in place.
            Reset();

            // The remaining-play label starts hidden and is shown only when the page has a
            // positive limit and the tutorial has ended.
            GameObject gachaDo1Limit = m_gachaImage.transform.FindChild("DoGachaImage/1UseLimitImage").gameObject;
            gachaDo1Limit.SetActive(false);
            if (m_1ItemObj == null)
            {
                GameObject do1ItemObj = m_gachaImage.transform.FindChild("DoGachaImage/1UseJemImage/ItemBase").gameObject;
                GameObject obj = GameObject.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("RewardItemObject", typeof(GameObject), resourceTag) as GameObject);
                obj.transform.SetParent(do1ItemObj.transform);
                obj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                m_1ItemObj = obj;
            }
            int do1ItemNo = m_gachaData.GachaDo1UseitemNo;
            m_1ItemObj.GetComponent<RewardItemObject>().SetIcon(do1ItemNo, resourceTag, true);
            m_1ItemObj.GetComponent<RewardItemObject>().SetScale(0.3f);

            GameObject gachaDo1Title = gachaDo1Image.transform.FindChild("Title").gameObject;
            GameObject gachaDo1Text = gachaDo1Image.transform.FindChild("Text").gameObject;
            gachaDo1Title.GetComponent<UnityEngine.UI.Text>().text = data.GachaDo1Cnt + "回";
            gachaDo1Text.GetComponent<UnityEngine.UI.Text>().text = "<color=#ff6565>×" + data.GachaDo1UseitemCnt + "</color>";
            if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END))
            {
                // A limit of 0 or less counts as unlimited here and keeps the label hidden.
                int limitCnt = data.GachaDo1LimitCnt;
                if (limitCnt > 0)
                {
                    GameObject gachaDo1Obj = m_gachaImage.transform.FindChild("DoGachaImage/1UseJemImage").gameObject;
                    RectTransform rt = gachaDo1Obj.GetComponent<RectTransform>();
                    Vector2 size = rt.sizeDelta;
                    size.x = 140f;
                    rt.sizeDelta = size;
                    Vector2 pos = rt.anchoredPosition;
                    pos.x = -180;
                    rt.anchoredPosition = pos;

                    Vector2 limitPos = gachaDo1Limit.GetComponent<RectTransform>().anchoredPosition;
                    limitPos.x = -55f;
                    gachaDo1Limit.GetComponent<RectTransform>().anchoredPosition = limitPos;

                    gachaDo1Limit.SetActive(true);

                    // Remaining plays = limit minus plays recorded for this button, floored at 0;
                    // with limit 3 and 1 play it shows 2. With no record the full limit is shown.
                    GachaInfo gachaInfo = PlayerParameterCache.FindGachaInfo(data.GachaDo1No);
                    if (gachaInfo != null)
                    {
                        limitCnt = limitCnt - gachaInfo.GachaPlayCnt;
                        if (limitCnt < 0)
                        {
                            limitCnt = 0;
                        }
                    }
                    GameObject text = gachaDo1Limit.transform.FindChild("Text").gameObject;
                    text.GetComponent<UnityEngine.UI.Text>().text = "あと" + limitCnt + "回";
                }
                else
                {
                    gachaDo1Limit.SetActive(false);
                }
            }
            GameObject gachaDo1ButtonText = LimitImage.transform.FindChild("ButtonGo/Text").gameObject;
            // A play count of 1 or less gets a plain label; larger counts are prefixed with the
            // count.
            if (data.GachaDo1Cnt <= 1)
            {
                gachaDo1ButtonText.GetComponent<UnityEngine.UI.Text>().text = "探  す";
            }
            else
            {
                gachaDo1ButtonText.GetComponent<UnityEngine.UI.Text>().text = data.GachaDo1Cnt + "回探す";
            }
            GameObject gachaDo1Button = LimitImage.transform.FindChild("ButtonGo").gameObject;
            m_gachaButton1 = gachaDo1Button;
            // Pressing records GachaDo1No for the outer step; in the GACHA tutorial step it also
            // closes the demo and disables the button so it cannot be pressed twice.
            gachaDo1Button.GetComponent<Button>().onClick.AddListener(() =>
               {
                   if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.GACHA))
                   {
                       SingletonBehaviour<Tutorial>.Instance.OnCloseDemo();
                       m_gachaButton1.GetComponent<Button>().interactable = false;
                   }
                   DoGachaNo = m_gachaData.GachaDo1No;
               });
            // The second button's remaining-play label is hidden by default and shown only when
            // that button exists and has a positive limit.
            GameObject gachaDo1Limit2 = m_gachaImage.transform.FindChild("DoGachaImage/10UseLimitImage").gameObject;
            gachaDo1Limit2.SetActive(false);

            GameObject gachaDo10Button = gachaDo10Image.transform.FindChild("ButtonGo").gameObject;
            m_gachaButton10 = gachaDo10Button;

            // A positive GachaDo2No means a second draw option: the buttons go to x = -120 and x =
            // 120 and both cost rows show. Otherwise the single button is centred and the second
            // row hidden.
            if (data.GachaDo2No > 0)
            {
                if (m_10ItemObj == null)
                {
                    GameObject do2ItemObj = m_gachaImage.transform.FindChild("DoGachaImage/10UseJemImage/ItemBase").gameObject;
                    GameObject obj = GameObject.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("RewardItemObject", typeof(GameObject), resourceTag) as GameObject);
                    obj.transform.SetParent(do2ItemObj.transform);
                    obj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                    m_10ItemObj = obj;
                }
                LimitImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(-120f, -135f);
                gachaDo10Image.SetActive(true);
                gachaDo10Image.GetComponent<RectTransform>().anchoredPosition = new Vector2(120f, -135f);
                gachaDo1Image.GetComponent<RectTransform>().anchoredPosition = new Vector2(-170f, -75f);
                if (gachaDo1Limit.activeSelf == true)
                {
                    gachaDo1Image.GetComponent<RectTransform>().anchoredPosition = new Vector2(-170f, -75f);
                }
                gachaDo10Item.SetActive(true);
                gachaDo10Item.GetComponent<RectTransform>().anchoredPosition = new Vector2(70f, -75f);
                int do2ItemNo = m_gachaData.GachaDo2UseitemNo;
                m_10ItemObj.GetComponent<RewardItemObject>().SetIcon(do2ItemNo, resourceTag, true);
                m_10ItemObj.GetComponent<RewardItemObject>().SetScale(0.3f);

                GameObject gachaDo2Title = gachaDo10Item.transform.FindChild("Title").gameObject;
                GameObject gachaDo2Text = gachaDo10Item.transform.FindChild("Text").gameObject;
                gachaDo2Title.GetComponent<UnityEngine.UI.Text>().text = data.GachaDo2Cnt + "回";
                gachaDo2Text.GetComponent<UnityEngine.UI.Text>().text = "<color=#ff6565>×" + data.GachaDo2UseitemCnt + "</color>";

                GameObject gachaDo10ButtonText = gachaDo10Image.transform.FindChild("ButtonGo/Text").gameObject;
                if (data.GachaDo2Cnt <= 1)
                {
                    gachaDo10ButtonText.GetComponent<UnityEngine.UI.Text>().text = "探  す";
                }
                else
                {
                    gachaDo10ButtonText.GetComponent<UnityEngine.UI.Text>().text = data.GachaDo2Cnt + "回探す";
                }
                gachaDo10Button.GetComponent<Button>().onClick.AddListener(() =>
                   {
                       DoGachaNo = m_gachaData.GachaDo2No;
                   });
                // Unlike the first button, the second button's limit label is filled in any
                // tutorial step.
                int limitCnt = data.GachaDo2LimitCnt;
                if (limitCnt > 0)
                {
                    GameObject gachaDo10Obj = m_gachaImage.transform.FindChild("DoGachaImage/10UseJemImage").gameObject;
                    RectTransform rt = gachaDo10Obj.GetComponent<RectTransform>();
                    Vector2 size = rt.sizeDelta;
                    size.x = 140f;
                    rt.sizeDelta = size;
                    Vector2 pos = rt.anchoredPosition;
                    pos.x = 60;
                    rt.anchoredPosition = pos;

                    Vector2 limitPos = gachaDo1Limit2.GetComponent<RectTransform>().anchoredPosition;
                    limitPos.x = 185f;
                    gachaDo1Limit2.GetComponent<RectTransform>().anchoredPosition = limitPos;
                    gachaDo1Limit2.SetActive(true);

                    GachaInfo gachaInfo = PlayerParameterCache.FindGachaInfo(data.GachaDo2No);
                    if (gachaInfo != null)
                    {
                        limitCnt = limitCnt - gachaInfo.GachaPlayCnt;
                        if (limitCnt < 0)
                        {
                            limitCnt = 0;
                        }
                    }
                    GameObject text = gachaDo1Limit2.transform.FindChild("Text").gameObject;
                    text.GetComponent<UnityEngine.UI.Text>().text = "あと" + limitCnt + "回";
                }
                else
                {
                    gachaDo1Limit2.SetActive(false);
                }
            }
            else
            {
                // Single-button layout: button centred at x = 0; when the limit label is showing,
                // the cost row is widened to 200 and the label moved to x = 150.
                LimitImage.GetComponent<RectTransform>().anchoredPosition = new Vector2(0f, -135f);
                gachaDo10Image.SetActive(false);
                gachaDo1Image.GetComponent<RectTransform>().anchoredPosition = new Vector2(-65f, -75f);
                gachaDo10Item.SetActive(false);
                if (gachaDo1Limit.activeSelf == true)
                {
                    GameObject gachaDo1Obj = m_gachaImage.transform.FindChild("DoGachaImage/1UseJemImage").gameObject;
                    RectTransform rt = gachaDo1Obj.GetComponent<RectTransform>();
                    Vector2 size = rt.sizeDelta;
                    size.x = 200f;
                    rt.sizeDelta = size;
                    Vector2 pos = gachaDo1Obj.GetComponent<RectTransform>().anchoredPosition;
                    pos.x = -50;
                    gachaDo1Obj.GetComponent<RectTransform>().anchoredPosition = pos;

                    Vector2 limitPos = gachaDo1Limit.GetComponent<RectTransform>().anchoredPosition;
                    limitPos.x = 150f;
                    gachaDo1Limit.GetComponent<RectTransform>().anchoredPosition = limitPos;
                }
            }
            // Tutorial steps leave the first button non-interactive; in the GACHA step
            // GachaObject.Update enables it once the demo ends.
            if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.GACHA) || SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.ASSETS_DOWNLOAD))
            {
                m_gachaButton1.GetComponent<Button>().interactable = false;
            }

        }
        /// <summary>
        /// Applies the page banner sprite; drops it when the view or banner has been destroyed or
        /// no sprite loaded.
        /// </summary>
        private void LoadEndDelegateBanner(LoadParameter _parameter)
        {
            if (m_gachaImage.Equals(null))
            {
                return;
            }
            GameObject Banner = m_gachaImage.transform.FindChild("BannerImage").gameObject;
            Sprite sprite = _parameter.ResultObject as Sprite;
            if (sprite == null)
            {
                return;
            }
            if (Banner == null)
            {
                return;
            }
            if (Banner.Equals(null))
            {
                return;
            }
            Banner.GetComponent<UnityEngine.UI.Image>().sprite = sprite;
            Banner.SetActive(true);
        }
        /// <summary>
        /// Despite its name this moves the page along x, like PickUpObject.SetPosX; the page
        /// carousel slides horizontally.
        /// </summary>
        public void SetPosY(float x)
        {
            Vector2 pos = m_gachaImage.GetComponent<RectTransform>().anchoredPosition;
            pos.x = x;
            m_gachaImage.GetComponent<RectTransform>().anchoredPosition = pos;
        }
        /// <summary>
        /// Returns the page's x, the value all page swipe and snap logic compares.
        /// </summary>
        public float GetPosY()
        {
            return m_gachaImage.GetComponent<RectTransform>().anchoredPosition.x;
        }
        /// <summary>
        /// Enables or disables both draw buttons; ignored during the GACHA and ASSETS_DOWNLOAD
        /// tutorial steps, where the tutorial controls the first button.
        /// </summary>
        public void SetButtonEnable(bool value)
        {
            if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.GACHA) || SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.ASSETS_DOWNLOAD))
            {
                return;
            }
            GameObject gachaDoImage1Button = m_gachaImage.transform.FindChild("DoGachaImage/ImageBg1/ButtonGo").gameObject;
            gachaDoImage1Button.GetComponent<Button>().interactable = value;
            GameObject gachaDoImage10Button = m_gachaImage.transform.FindChild("DoGachaImage/ImageBg10/ButtonGo").gameObject;
            gachaDoImage10Button.GetComponent<Button>().interactable = value;
        }
        /// <summary>
        /// Per-frame layout pass run from GACHA_UPDATE: places each item icon left of its count
        /// text, shows the tutorial finger on the first button, and reapplies the owned icon's
        /// scale.
        /// </summary>
        public void Update()
        {
            GameObject gachaDo1HaveItemText = m_gachaImage.transform.FindChild("DoGachaImage/HaveJemImage/Text").gameObject;
            float gachaDo1HaveItemTextLen = gachaDo1HaveItemText.GetComponent<RectTransform>().sizeDelta.x;
            GameObject gachaDo1HaveObj = m_gachaImage.transform.FindChild("DoGachaImage/HaveJemImage/ItemBase").gameObject;
            Vector2 do1HaveObjPos = gachaDo1HaveObj.GetComponent<RectTransform>().anchoredPosition;
            // x = -20 - text width keeps a 20-unit gap whatever the count's length; a text 80 wide
            // puts the icon at -100.
            do1HaveObjPos.x = -20f - gachaDo1HaveItemTextLen;
            gachaDo1HaveObj.GetComponent<RectTransform>().anchoredPosition = do1HaveObjPos;

            GameObject gachaDo1Text = m_gachaImage.transform.FindChild("DoGachaImage/1UseJemImage/Text").gameObject;
            float gachaDo1TextLen = gachaDo1Text.GetComponent<RectTransform>().sizeDelta.x;
            GameObject gachaDo1Obj = m_gachaImage.transform.FindChild("DoGachaImage/1UseJemImage/ItemBase").gameObject;
            Vector2 do1ObjPos = gachaDo1Obj.GetComponent<RectTransform>().anchoredPosition;
            do1ObjPos.x = -20f - gachaDo1TextLen;
            gachaDo1Obj.GetComponent<RectTransform>().anchoredPosition = do1ObjPos;

            GameObject gachaDo2Text = m_gachaImage.transform.FindChild("DoGachaImage/10UseJemImage/Text").gameObject;
            float gachaDo2TextLen = gachaDo2Text.GetComponent<RectTransform>().sizeDelta.x;
            GameObject gachaDo2Obj = m_gachaImage.transform.FindChild("DoGachaImage/10UseJemImage/ItemBase").gameObject;
            Vector2 do2ObjPos = gachaDo2Obj.GetComponent<RectTransform>().anchoredPosition;
            do2ObjPos.x = -20f - gachaDo2TextLen;
            gachaDo2Obj.GetComponent<RectTransform>().anchoredPosition = do2ObjPos;

            // In the GACHA tutorial step the first button is enabled and the finger shown only
            // once the demo has ended or no Demo scene is loaded, no finger is running and no
            // alert is open.
            if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.GACHA))
            {
                if (SingletonBehaviour<Tutorial>.Instance.IsEndDemo() || SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo") == false)
                {
                    if (SingletonBehaviour<Tutorial>.Instance.IsFingerAnime() == false)
                    {
                        if (CommonAlert.CheckEnable() == false)
                        {
                            m_gachaButton1.GetComponent<Button>().interactable = true;
                            SingletonBehaviour<Tutorial>.Instance.SetTapFingerAnime(m_gachaButton1, new Vector3(0f, 0f, -1f), resourceTag, 0f, 0, "Default");
                        }
                    }
                }
            }

            if (m_haveItemObj != null)
            {
                m_haveItemObj.GetComponent<RewardItemObject>().SetScale(0.3f);
            }
        }
    }

    // Use this for initialization
    void Start()
    {
        // If a common alert is already showing the screen closes at once. Otherwise Start clears
        // state, looks up the UI parts, creates the two pick-up and two page views, starts the
        // slide-in, disables map touch, builds the page data and registers the touch handler.
        if (CommonAlert.CheckEnable())
        {
            onClose();
            return;
        }
        m_isRetry = false;
        m_step = GACHA_STEP.GACHA_RESET;
        m_dogachaNo = -1;
        m_dogachaDetail = -1;

        m_pickUpObjectIndex = 0;
        m_pickUpDataIndex = 0;
        m_isTouchPickUp = false;
        m_oldPosX = 0;
        m_oldTouchPosX = 0;
        m_isMovePickUp = false;
        m_isAutoMove = false;
        m_autoMoveTime = 0f;
        m_autoAnimeTime = 0f;

        m_gachaObjectIndex = 0;
        m_gachaDataIndex = 0;
        m_oldPosY = 0;
        m_oldTouchPosY = 0;

        m_isPopUpOK = false;
        m_isDecide = false;
        // m_isWindow is static, so it must be reset here or a window left open on an earlier visit
        // would keep hiding the actor and cancelling drags.
        m_isWindow = false;
        m_isPickUpAlpha = false;
        m_iconPickUpList = new List<GameObject>();
        m_iconGachaList = new List<GameObject>();
        m_window = base.gameObject.transform.FindChild("Window").gameObject;

        m_gachaMovieClass = this.gameObject.GetComponent<GachaMovie>();
        m_flashImage = base.gameObject.transform.FindChild("FlashImage").gameObject;

        // When DemoCanvas exists the flash image is moved under it, outside this object's
        // hierarchy.
        GameObject demoCanvas = GameObject.Find("DemoCanvas");
        if (demoCanvas)
        {
            m_flashImage.transform.SetParent(demoCanvas.transform);
        }
        m_flashImage.SetActive(false);
        m_bgBase1 = base.gameObject.transform.FindChild("Window/ImageBgMask/BgBase2/BgBase1").gameObject;
        m_bgBase2 = base.gameObject.transform.FindChild("Window/ImageBgMask/BgBase2").gameObject;

        m_gachaWindowImage = base.gameObject.transform.FindChild("GachaWindowImage").gameObject;
        m_gachaWindowImage.SetActive(false);
        m_windowImage = m_gachaWindowImage.transform.FindChild("WindowImage").gameObject;

        m_gachaWindowImage2 = base.gameObject.transform.FindChild("GachaWindowImage2").gameObject;
        m_gachaWindowImage2.SetActive(false);
        m_windowImage2 = m_gachaWindowImage2.transform.FindChild("WindowImage").gameObject;

        m_gachaWindowBaseImage2 = m_windowImage2.transform.FindChild("BaseImage").gameObject;
        m_gachaWindowScroll2 = m_gachaWindowBaseImage2.transform.FindChild("Base").gameObject;

        m_gachaBase = m_bgBase1.transform.FindChild("GachaBase").gameObject;
        m_pickUpMask = m_gachaBase.transform.FindChild("PickUpMask").gameObject;
        m_gachaPageMask = m_gachaBase.transform.FindChild("GachaPageMask").gameObject;

        m_buttonClose = base.gameObject.transform.FindChild("ButtonClose").gameObject;
        // While a character detail or window is open the press is ignored and m_isBack cleared.
        // The cancel sound plays only on the first press; repeated presses before the step reacts
        // find m_isBack already set.
        m_buttonClose.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable() || m_isWindow)
            {
                m_isBack = false;
                return;
            }
            if (m_isBack == false)
            {
                SoundManager.Play((int)ShortVoice.CANCEL2, -1, 100, false, false);
            }
            m_isBack = true;
        });
        GameObject clearImage = m_bgBase1.transform.FindChild("ImageClear").gameObject;
        clearImage.SetActive(false);
        GameObject gachaPage = m_bgBase1.transform.FindChild("GachaPage").gameObject;
        gachaPage.SetActive(false);

        // The close buttons of the two windows reuse m_isBack, which the window steps read to
        // close; a character detail on top makes them ignore the press.
        GameObject detailButton1 = m_windowImage.transform.FindChild("ImageBg/ButtonGo").gameObject;
        detailButton1.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
            {
                m_isBack = false;
                return;
            }
            if (m_isBack == false)
            {
                SoundManager.Play((int)ShortVoice.CANCEL2, -1, 100, false, false);
            }
            m_isBack = true;
        });

        GameObject detailButton2 = m_windowImage2.transform.FindChild("ImageBg/ButtonGo").gameObject;
        detailButton2.GetComponent<Button>().onClick.AddListener(() =>
        {
            if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
            {
                m_isBack = false;
                return;
            }
            if (m_isBack == false)
            {
                SoundManager.Play((int)ShortVoice.CANCEL2, -1, 100, false, false);
            }
            m_isBack = true;
        });

        m_pickUpObjectList = new List<PickUpObject>();
        GameObject pickUpMask = m_gachaBase.transform.FindChild("PickUpMask").gameObject;
        // Two views suffice for the carousel: one centred and one placed beside it on whichever
        // side is being swiped toward.
        for (int i = 0; i < 2; ++i)
        {
            PickUpObject pickUpObject = new PickUpObject();
            pickUpObject.Create(pickUpMask);
            m_pickUpObjectList.Add(pickUpObject);
        }

        GameObject gachaPageMask = m_gachaBase.transform.FindChild("GachaPageMask").gameObject;
        m_gachaObjectList = new List<GachaObject>();
        for (int i = 0; i < 2; ++i)
        {
            GachaObject gachaObject = new GachaObject();
            gachaObject.Create(gachaPageMask);
            m_gachaObjectList.Add(gachaObject);
        }

        m_gachaAnime = m_bgBase1.transform.FindChild("GachaAnimView").gameObject;
        m_gachaAnime.SetActive(false);
        m_pickUpDataList = new List<PickUpData>();

        m_getCharaList = new List<gachaChara>();


        m_gachaDataList = new List<GachaDetailDetail>();

        // The outer window slides without a callback; the background slide calls subCallBack,
        // which starts the inner slide and enables touch.
        m_window.GetComponent<WindowAnimation>().PosStartAnimation(null, 0);
        m_bgBase1.GetComponent<WindowAnimation>().PosStartAnimation(subCallBack, 0);

        // Map touches are switched off under this tag; onClose switches them back on with the same
        // tag.
        MapTouchAgent tapAgent = SingletonBehaviour<MapTouchAgent>.Instance;
        if (tapAgent)
        {
            tapAgent.Invalid(resourceTag);
        }
        GameObject ButtonSkip = m_window.transform.FindChild("ButtonSkip").gameObject;
        ButtonSkip.SetActive(false);
        GameObject TextHeader = m_window.transform.FindChild("HeaderBase/HeaderBase/TextHeader").gameObject;
        TextHeader.GetComponent<UnityEngine.UI.Text>().text = LocalizedString.Get("titleGacha");
        GameObject marquee = m_window.transform.FindChild("HeaderBase/GachaMarqueeBase/GachaMarquee").gameObject;
        marquee.GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.Gacha_Gacha));
        // initGacha fills the page and pick-up lists and binds the views before the touch handler
        // is registered.
        initGacha();

        m_touch = new TouchHandler();
        m_touch.Init();
        // One rectangle covering the screen; TouchFunc decides per mask which carousel or window a
        // touch belongs to.
        Rect rect = new Rect(0, 0, Screen.width, Screen.height);
        m_touch.AddRect(ref rect, TouchFunc);

        Menu.SetBackVisilbe(true);
        // In the GACHA tutorial step the close button is disabled and the demo navigation starts;
        // the finger is added again later by GachaObject.Update.
        if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.GACHA))
        {
            m_buttonClose.GetComponent<Button>().interactable = false;
            SingletonBehaviour<Tutorial>.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.GACHA, Tutorial.DEMO_NAVI_NAME_NO.GACHA_01);
            SingletonBehaviour<Tutorial>.Instance.DeleteFingerAnime();
        }
    }

    /// <summary>
    /// Rebuilds the lobby from master data: page list, pick-ups, both views, arrows and page dots.
    /// Called from Start, after a failed draw and before each draw movie, so pages whose play limit
    /// has just been used up drop out.
    /// </summary>
    private void initGacha()
    {
        setParam();
        // Keeps the selection valid when the list shrank; with index 3 and three pages left it
        // becomes 2, the last page.
        if (m_gachaDataIndex >= m_gachaDataList.Count)
        {
            m_gachaDataIndex = m_gachaDataList.Count - 1;
        }
        setPickUpList();

        GameObject arrowRightImage = m_window.transform.FindChild("ArrowRightImage").gameObject;
        GameObject arrowLeftImage = m_window.transform.FindChild("ArrowLeftImage").gameObject;
        GameObject arrowTopImage = m_window.transform.FindChild("ArrowTopImage").gameObject;
        GameObject arrowBottomImage = m_window.transform.FindChild("ArrowBottomImage").gameObject;

        setPickUp(m_pickUpObjectIndex, m_pickUpDataIndex);
        setGacha(m_gachaObjectIndex, m_gachaDataIndex);

        // With a single page the neighbour view is never used and stays hidden.
        if (m_gachaDataList.Count <= 1)
        {
            m_gachaObjectList[1].GetGachaObj().SetActive(false);
        }

        if (m_pickUpDataList.Count <= 1)
        {
            arrowRightImage.SetActive(false);
            arrowLeftImage.SetActive(false);
        }
        if (m_gachaDataList.Count <= 1)
        {
            arrowTopImage.SetActive(false);
            arrowBottomImage.SetActive(false);
            GameObject gachaPage = m_bgBase1.transform.FindChild("GachaPage").gameObject;
            gachaPage.SetActive(false);
        }

        GameObject gachaNumBase = m_bgBase1.transform.FindChild("GachaNumBase").gameObject;
        // Old dots are destroyed before new ones are made; because Destroy is deferred, they are
        // also deactivated so they vanish this frame.
        if (m_iconGachaList.Count > 0)
        {
            if (gachaNumBase != null)
            {
                foreach (Transform child in gachaNumBase.transform)
                {
                    child.gameObject.SetActive(false);
                    GameObject.Destroy(child.gameObject);
                }
            }
            m_iconGachaList.Clear();
        }
        // Dots are 20 apart and centred on 0. With 3 pages center = 1 * 20 = 20, giving x = -20,
        // 0, 20; with 4 pages center = 20 * 3 / 2 = 30, giving x = -30, -10, 10, 30. No dots are
        // made for a single page.
        for (int gachaNum = m_gachaDataList.Count, i = 1; i <= gachaNum; ++i)
        {
            if (gachaNum > 1)
            {
                int lenX = 20;
                GameObject obj = GameObject.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("GachaNumImage", typeof(GameObject), resourceTag) as GameObject);
                obj.transform.SetParent(gachaNumBase.transform);
                obj.transform.localScale = Vector3.one;
                obj.name = "GachaNumImage" + i;
                Vector3 pos = obj.transform.localPosition;
                pos.y = 0f;
                if (gachaNum % 2 > 0)
                {
                    int center = ((gachaNum - 1) / 2) * lenX;
                    pos.x = -center + (i - 1) * lenX;
                }
                else
                {
                    int center = (lenX * (gachaNum - 1) / 2);
                    pos.x = -center + (i - 1) * lenX;
                }
                obj.transform.localPosition = pos;
                m_iconGachaList.Add(obj);
            }
        }
        if (m_gachaDataList.Count <= 1)
        {
            gachaNumBase.SetActive(false);
        }
        // setIconGacha also rebuilds the pick-up list for the selected page, so the pick-ups built
        // above are rebuilt from the same page.
        setIconGacha();
        //配列の長さを確認する
        if (m_pickUpDataIndex >= m_pickUpDataList.Count)
        {
            m_pickUpDataIndex = 0;
        }
        if (m_gachaDataIndex >= m_gachaDataList.Count)
        {
            m_gachaDataIndex = 0;
        }


    }



    // Update is called once per frame
    void Update()
    {
        // Touch events are processed first so drag flags changed this frame are seen by the step
        // and by updateScroll.
        m_touch.Update();
        //シーン中に閉じる要求を受けて
        if (m_CloseFlg)
        {
            // A close requested from outside through the static OnClose is honoured in every
            // state.
            m_CloseFlg = false;
            m_isBack = false;
            onClose();
            return;
        }
        // One state runs per frame; states that end with return skip the shared scroll, fade and
        // back-key handling below for that frame.
        switch (m_step)
        {
            // Back to the lobby: closes any result view, restores BGM and camera texture, re-shows
            // the close button and window, clears every per-draw flag and re-enables the draw
            // buttons, then moves on to GACHA_UPDATE.
            case GACHA_STEP.GACHA_RESET:
                {
                    if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END))
                    {
                        Menu.SetInvalidTouchBlack(false);
                    }
                    if (m_charaDetail != null)
                    {
                        m_charaDetail.GetComponent<CharaDetailFrame>().OnClose();
                    }
                    if (m_gachaResultMuiti != null)
                    {
                        GameObject.Destroy(m_gachaResultMuiti);
                        m_gachaResultMuiti = null;
                    }

                    // m_bgmId above 0 means the gacha BGM is still playing from a draw, so the
                    // lobby track is restored.
                    if (m_bgmId > 0)
                    {
                        SoundManager.Play("BGM_02", -1, 100, false, false);
                        m_bgmId = 0;
                    }


                    m_gachaAnime.SetActive(false);
                    // The camera target and raw image are cleared before Release so neither refers
                    // to the released texture.
                    if (mRenderTexture != null)
                    {
                        GameObject.Find("GameCamera").GetComponent<Camera>().targetTexture = null;
                        m_gachaAnime.GetComponent<RawImage>().texture = null;
                        mRenderTexture.Release();
                        mRenderTexture = null;

                    }

                    m_isRetry = false;
                    m_buttonClose.SetActive(true);
                    m_window.SetActive(true);
                    m_isBack = false;
                    m_isDecide = false;
                    m_isPopUpOK = false;
                    m_dogachaNo = -1;
                    m_dogachaDetail = -1;
                    // gachaView(true) restores the lobby hidden during the movie, and
                    // setEnable(true) re-enables the draw buttons disabled when the confirmation
                    // opened.
                    gachaView(true);
                    setEnable(true);
                    GameObject clearImage = m_bgBase1.transform.FindChild("ImageClear").gameObject;
                    clearImage.SetActive(false);

                    m_step = GACHA_STEP.GACHA_UPDATE;
                    break;
                }
            // Lobby state: handles the ASSETS_DOWNLOAD tutorial, closing, the pick-up action
            // timer, requests from the page views and the idle auto-advance.
            case GACHA_STEP.GACHA_UPDATE:
                {
                    // The ASSETS_DOWNLOAD tutorial first starts its demo with the close button
                    // locked; once the demo has ended it points the finger at the close button and
                    // unlocks it.
                    if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.ASSETS_DOWNLOAD) && SingletonBehaviour<Tutorial>.Instance.IsDemo() == false)
                    {
                        m_buttonClose.GetComponent<Button>().interactable = false;
                        SingletonBehaviour<Tutorial>.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.GACHA, Tutorial.DEMO_NAVI_NAME_NO.GACHA_02);
                        SingletonBehaviour<Tutorial>.Instance.DeleteFingerAnime();
                    }
                    else if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.ASSETS_DOWNLOAD) && SingletonBehaviour<Tutorial>.Instance.IsEndDemo() && SingletonBehaviour<Tutorial>.Instance.IsFingerAnime() == false)
                    {
                        SingletonBehaviour<Tutorial>.Instance.SetTapFingerAnime(m_buttonClose, new Vector3(20f, 20f, -1f), FieldMap.ResourcesTagName, 70f, 0, "Default");
                        m_buttonClose.GetComponent<Button>().interactable = true;

                    }
                    // Both the close button and an external close request leave the screen from
                    // the lobby.
                    if (m_isBack || m_CloseFlg)
                    {
                        m_CloseFlg = false;
                        m_isBack = false;
                        onClose();
                        return;
                    }

                    // Stays true unless the action timer fired this frame; an action started by a
                    // tap then restarts the auto-advance timer, but one started by the timer does
                    // not.
                    bool isMoveAutoStop = true;
                    if (m_autoAnimeTime > animeTime)
                    {
                        if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END))
                        {
                            PickUpObject pickup = m_pickUpObjectList[m_pickUpObjectIndex];
                            pickup.MoveAnime();
                        }
                        m_autoAnimeTime = 0f;
                        isMoveAutoStop = false;
                    }
                    // Every pick-up view gets the drag flag and visibility check each frame, and
                    // its one-shot IsAction notice is consumed here.
                    foreach (var item in m_pickUpObjectList)
                    {
                        item.UpdatePickUpObject(m_isMovePickUp);
                        if (item.IsAction == true)
                        {
                            item.IsAction = false;
                            if (isMoveAutoStop == true)
                            {
                                m_autoMoveTime = 0f;
                            }
                        }
                    }

                    // Each page view's request fields are read and cleared; at most one kind is
                    // handled per view, checked in the order draw, card list, free text.
                    foreach (var item in m_gachaObjectList)
                    {
                        int gachaDo = item.DoGachaNo;
                        int gachaInfo = item.GachaInfoNo;
                        bool gachaDetail = item.IsGachaDetail;

                        if (gachaDo >= 0)
                        {
                            item.DoGachaNo = -1;
                            // The centred page must be within 10 units of centre; a press during a
                            // swipe is dropped, and since the field was already cleared it is lost
                            // rather than retried.
                            float pos = m_gachaObjectList[m_gachaObjectIndex].GetPosY();
                            if (pos > changeTime || pos < -10f)
                            {
                                return;
                            }
                            // The draw is identified by the pressed button's number and its page's
                            // detail number; later steps look the page up again by these.
                            m_dogachaNo = gachaDo;
                            m_dogachaDetail = item.GetGachaData().GachaDetailNo;
                            SoundManager.Play((int)ShortVoice.SE_GA_GACHA_BTN, -1, 100, false, false);
                            // The popup banner is created once and reused for every confirmation;
                            // LoadEndDelegateBanner fills it and raises m_isPopUpOK.
                            if (m_gachaBanner == null)
                            {
                                m_gachaBanner = GameObject.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("PopupBannerImage", typeof(GameObject), resourceTag) as GameObject);
                            }
                            GachaDetailDetail data = item.GetGachaData();
                            SingletonBehaviour<ResourceManager>.Instance.LoadAsync(data.BannerPath, typeof(Sprite), resourceTag, LoadEndDelegateBanner, resourceTag);
                            m_isPopUpOK = false;
                            m_step = GACHA_STEP.GACHA_DO_INIT;
                            return;
                        }
                        else if (gachaInfo >= 0)
                        {
                            // A card-list press asks the server for the page's card list;
                            // gachaInfoDelegate opens the window when it answers, and the loop
                            // continues without returning.
                            item.GachaInfoNo = -1;
                            float pos = m_gachaObjectList[m_gachaObjectIndex].GetPosY();
                            if (pos > changeTime || pos < -10f)
                            {
                                return;
                            }
                            SoundManager.Play((int)ShortVoice.SE_GA_GACHA_BTN, -1, 100, false, false);
                            m_dogachaNo = gachaInfo;
                            GameRequest.Gacha.GetGachaCardList(m_dogachaNo, gachaInfoDelegate, null, false);
                            LoadIndicator.Instance.Show(false, false);
                            m_step = GACHA_STEP.GACHA_INFO_RECEST;
                        }
                        else if (gachaDetail == true)
                        {
                            // The free-text detail needs no request: the page's text, with break
                            // markers replaced, is set before the window opens.
                            item.IsGachaDetail = false;
                            float pos = m_gachaObjectList[m_gachaObjectIndex].GetPosY();
                            if (pos > changeTime || pos < -10f)
                            {
                                return;
                            }
                            SoundManager.Play((int)ShortVoice.SE_GA_GACHA_BTN, -1, 100, false, false);
                            string text = item.GetGachaData().Freetext;
                            text = PRIROVEL.Utility.Text.ReplaceBreak(text);
                            setGachaDetail(text);
                            //Window表示　Window内容セット
                            m_step = GACHA_STEP.GACHA_DETAIL_INIT;
                        }
                    }
                    // The idle timers run only when no drag and no auto slide is active; the
                    // action timer is held at 0 while the centred actor is mid-action.
                    if (m_isTouchPickUp == false && m_isAutoMove == false)
                    {
                        m_autoMoveTime += Time.deltaTime;
                        PickUpObject pickup = m_pickUpObjectList[m_pickUpObjectIndex];
                        if (pickup.IsAnimeMove == false)
                        {
                            m_autoAnimeTime += Time.deltaTime;
                        }
                        else
                        {
                            m_autoAnimeTime = 0f;
                        }
                        // After 10 idle seconds updateScroll starts sliding to the next pick-up;
                        // both timers restart from 0.
                        if (m_autoMoveTime > changeTime)
                        {
                            m_isAutoMove = true;
                            m_autoMoveTime = 0f;
                            m_autoAnimeTime = 0f;
                        }
                    }
                    // Page views lay out their icons each frame, in the lobby state only.
                    foreach (var item in m_gachaObjectList)
                    {
                        item.Update();
                    }
                    break;
                }
            // Waits on the shortage or limit alert: no returns to the lobby, yes opens the Store
            // on top. The Store close callback refreshes both pages' owned counts and re-enters
            // GACHA_DO_INIT, so the same draw is checked again after a purchase.
            case GACHA_STEP.GACHA_NO_JEM_WAIT:
                {
                    if (m_isBack)
                    {
                        m_step = GACHA_STEP.GACHA_RESET;
                        return;
                    }
                    if (m_isDecide)
                    {
                        SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Store");
                        Store.SetCloseCallback(() =>
                        {
                            foreach (var item in m_gachaObjectList)
                            {
                                item.Reset();
                            }

                            m_step = GACHA_STEP.GACHA_DO_INIT;
                        });
                        // No case handles GACHA_NO_JEM_BUY, so the machine idles until the Store
                        // callback sets the next step.
                        m_step = GACHA_STEP.GACHA_NO_JEM_BUY;
                        return;
                    }
                    break;
                }
            // Prepares the confirmation for the pressed button: looks up cost, draw count, cost
            // item and remaining plays, blocks the draw when the limit is used up or the item is
            // short, and otherwise shows a yes/no alert and waits.
            case GACHA_STEP.GACHA_DO_INIT:
                {
                    m_window.SetActive(true);
                    GachaDetailDetail detailEntity = SingletonBehaviour<Master>.Instance.FindEntity<GachaDetailEntity>().Find(m_dogachaDetail);
                    int useCnt = 0;
                    int doCnt = 0;
                    int useItemNo = 0;
                    // -1 means no limit check applies, because the button is unlimited or has no
                    // play record; only an exact 0 blocks the draw.
                    int limitCount = -1;
                    if (m_dogachaNo == detailEntity.GachaDo1No)
                    {
                        useCnt = detailEntity.GachaDo1UseitemCnt;
                        doCnt = detailEntity.GachaDo1Cnt;
                        useItemNo = detailEntity.GachaDo1UseitemNo;
                        if (detailEntity.GachaDo1LimitCnt > 0)
                        {
                            GachaInfo gachaInfo = PlayerParameterCache.FindGachaInfo(detailEntity.GachaDo1No);
                            if (gachaInfo != null)
                            {
                                limitCount = detailEntity.GachaDo1LimitCnt - gachaInfo.GachaPlayCnt;
                                if (limitCount < 0)
                                {
                                    limitCount = 0;
                                }
                            }
                        }
                    }
                    else if (m_dogachaNo == detailEntity.GachaDo2No)
                    {
                        useCnt = detailEntity.GachaDo2UseitemCnt;
                        doCnt = detailEntity.GachaDo2Cnt;
                        useItemNo = detailEntity.GachaDo2UseitemNo;
                        if (detailEntity.GachaDo2LimitCnt > 0)
                        {
                            GachaInfo gachaInfo = PlayerParameterCache.FindGachaInfo(detailEntity.GachaDo2No);
                            if (gachaInfo != null)
                            {
                                limitCount = detailEntity.GachaDo2LimitCnt - gachaInfo.GachaPlayCnt;
                                if (limitCount < 0)
                                {
                                    limitCount = 0;
                                }
                            }
                        }
                    }
                    // Used-up limit: the alert's only button maps to onDecidePopupNo, so
                    // GACHA_NO_JEM_WAIT returns to the lobby.
                    if (limitCount == 0)
                    {
                        CommonAlert.Show(LocalizedString.Get("doGachaNoLimit"), CommonAlert.CA_YES, onDecidePopupNo, null, null, string.Empty, string.Empty);
                        m_isDecide = false;
                        m_isBack = false;
                        m_step = GACHA_STEP.GACHA_NO_JEM_WAIT;
                        return;
                    }

                    // When isEnoughUseItem returns false it has already shown its alert and set
                    // the next step.
                    if (isEnoughUseItem(useItemNo) == false)
                    {
                        return;
                    }

                    m_isBack = false;
                    m_isDecide = false;
                    // Pending requests are cleared so a press made while the popup was being
                    // prepared does not start a second draw.
                    foreach (var item in m_gachaObjectList)
                    {
                        item.DoGachaNo = -1;
                        item.GachaInfoNo = -1;
                    }

                    string yesText = LocalizedString.Get("doGacha");
                    ItemDetail item2 = SingletonBehaviour<Master>.Instance.FindEntity<ItemEntity>().Find(useItemNo);
                    string itemName = "???";
                    if (item2 != null)
                    {
                        itemName = item2.Name;
                    }
                    // The localized message takes item name, cost, page title and draw count as
                    // arguments 0 to 3.
                    yesText = string.Format(yesText, itemName, useCnt, detailEntity.GachaTitle, doCnt);
                    string yesButtonText = LocalizedString.Get("gachaYes");
                    string noButtonText = LocalizedString.Get("gachaNo");

                    // Yes sets m_isDecide and no sets m_isBack; GACHA_DO_POPUP_WAIT reacts to
                    // either.
                    CommonAlert.Show(yesText, CommonAlert.CA_YESNO, onDecidePopupYes, onDecidePopupNo, null, yesButtonText, noButtonText);
                    if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.GACHA))
                    {
                        CommonAlert.SetTutorialAlert(resourceTag);
                    }

                    // Draw buttons stay disabled until GACHA_RESET re-enables them.
                    setEnable(false);
                    m_step = GACHA_STEP.GACHA_DO_POPUP_WAIT;
                    break;
                }
            // Same checks as GACHA_DO_INIT for a repeat draw started from a result view, with a
            // different message. A used-up limit here returns straight to the lobby with an alert
            // that has no callback, rather than waiting in GACHA_NO_JEM_WAIT.
            case GACHA_STEP.GACHA_DO_ONCE_MORE_INIT:
                {
                    GachaDetailDetail detailEntity = SingletonBehaviour<Master>.Instance.FindEntity<GachaDetailEntity>().Find(m_dogachaDetail);
                    int limitCount = -1;
                    int useCnt = 0;
                    int doCnt = 0;
                    int useItemNo = 0;
                    if (m_dogachaNo == detailEntity.GachaDo1No)
                    {
                        useCnt = detailEntity.GachaDo1UseitemCnt;
                        doCnt = detailEntity.GachaDo1Cnt;
                        useItemNo = detailEntity.GachaDo1UseitemNo;
                        if (detailEntity.GachaDo1LimitCnt > 0)
                        {
                            GachaInfo gachaInfo = PlayerParameterCache.FindGachaInfo(detailEntity.GachaDo1No);
                            if (gachaInfo != null)
                            {
                                limitCount = detailEntity.GachaDo1LimitCnt - gachaInfo.GachaPlayCnt;
                                if (limitCount < 0)
                                {
                                    limitCount = 0;
                                }
                            }
                        }
                    }
                    else if (m_dogachaNo == detailEntity.GachaDo2No)
                    {
                        useCnt = detailEntity.GachaDo2UseitemCnt;
                        doCnt = detailEntity.GachaDo2Cnt;
                        useItemNo = detailEntity.GachaDo2UseitemNo;
                        if (detailEntity.GachaDo2LimitCnt > 0)
                        {
                            GachaInfo gachaInfo = PlayerParameterCache.FindGachaInfo(detailEntity.GachaDo2No);
                            if (gachaInfo != null)
                            {
                                limitCount = detailEntity.GachaDo2LimitCnt - gachaInfo.GachaPlayCnt;
                                if (limitCount < 0)
                                {
                                    limitCount = 0;
                                }
                            }
                        }
                    }
                    if (limitCount == 0)
                    {
                        CommonAlert.Show(LocalizedString.Get("doGachaNoLimit"), CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);
                        m_isDecide = false;
                        m_isBack = false;
                        m_step = GACHA_STEP.GACHA_RESET;
                        return;
                    }

                    if (isEnoughUseItem(useItemNo) == false)
                    {
                        return;
                    }

                    m_isBack = false;
                    m_isDecide = false;
                    foreach (var item in m_gachaObjectList)
                    {
                        item.DoGachaNo = -1;
                        item.GachaInfoNo = -1;
                    }
                    string yesText = LocalizedString.Get("doGachaOnceMore");
                    ItemDetail item2 = SingletonBehaviour<Master>.Instance.FindEntity<ItemEntity>().Find(useItemNo);
                    string itemName = "???";
                    if (item2 != null)
                    {
                        itemName = item2.Name;
                    }
                    yesText = string.Format(yesText, itemName, useCnt, detailEntity.GachaTitle, doCnt);
                    string yesButtonText = LocalizedString.Get("gachaYes");
                    string noButtonText = LocalizedString.Get("gachaNo");
                    CommonAlert.Show(yesText, CommonAlert.CA_YESNO, onDecidePopupYes, onDecidePopupNo, null, yesButtonText, noButtonText);
                    setEnable(false);
                    m_step = GACHA_STEP.GACHA_DO_POPUP_WAIT;
                    break;
                }
            // Waits on the confirmation alert and attaches the banner once it has loaded. Both
            // answer flags were cleared before the alert opened, so only this alert's answer is
            // seen.
            case GACHA_STEP.GACHA_DO_POPUP_WAIT:
                {
                    if (m_isBack)
                    {
                        //(no)アラートを閉じる時と、(yes)ガチャが終わった時にボタンを可動にする
                        SingletonBehaviour<Tutorial>.Instance.DeleteFingerAnime();
                        GameObject arrowTopImage = m_window.transform.FindChild("ArrowTopImage").gameObject;
                        // Arrows are restored here because the draw path hid them: up shows unless
                        // the last page is selected, down unless the first is.
                        if (m_gachaDataIndex >= m_iconGachaList.Count - 1)
                        {
                            arrowTopImage.SetActive(false);
                        }
                        else
                        {
                            arrowTopImage.SetActive(true);
                        }
                        GameObject arrowBottomImage = m_window.transform.FindChild("ArrowBottomImage").gameObject;
                        if (m_gachaDataIndex <= 0)
                        {
                            arrowBottomImage.SetActive(false);
                        }
                        else
                        {
                            arrowBottomImage.SetActive(true);
                        }
                        // A declined repeat draw returns to the result view it came from: the open
                        // character detail, else the multi-result panel, else the lobby.
                        if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
                        {
                            m_step = GACHA_STEP.GACHA_DO_RESULT_WAIT_ONE;
                        }
                        else if (m_gachaResultMuiti != null)
                        {
                            m_step = GACHA_STEP.GACHA_DO_RESULT_WAIT_MANY;
                        }
                        else
                        {
                            m_step = GACHA_STEP.GACHA_RESET;
                        }

                        return;
                    }
                    // Accepted: touches are blocked and any result view from a previous draw is
                    // closed before the request is sent.
                    if (m_isDecide)
                    {
                        Menu.SetInvalidTouchBlack(true);
                        if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
                        {
                            m_charaDetail.GetComponent<CharaDetailFrame>().OnClose();
                            m_window.SetActive(true);
                        }
                        if (m_gachaResultMuiti != null)
                        {
                            GameObject.Destroy(m_gachaResultMuiti);
                            m_gachaResultMuiti = null;
                        }
                        m_window.SetActive(true);

                        m_isDecide = false;
                        m_isPopUpOK = false;
                        m_isRetry = false;
                        m_step = GACHA_STEP.GACHA_DO_RECEST_INIT;
                        return;
                    }

                    // The banner sprite may finish loading after the alert opened, so it is
                    // attached once m_isPopUpOK is raised, and the flag is cleared so it is
                    // attached only once.
                    if (m_isPopUpOK)
                    {
                        CommonAlert.addGameObject(m_gachaBanner);
                        CommonAlert.SetCautionText(LocalizedString.Get("doGachaCautionText"));
                        m_isPopUpOK = false;
                    }

                    break;
                }
            // Sends the draw request with the current retry flag and shows the loading indicator;
            // the reply arrives in gachaDelegate, which sets the next step or raises a popup flag.
            case GACHA_STEP.GACHA_DO_RECEST_INIT:
                {
                    m_isBack = false;
                    m_isDecide = false;

                    setEnable(false);
                    LoadIndicator.Instance.Show(false, false);
                    GameRequest.Gacha.DoGacha(m_dogachaDetail, m_dogachaNo, gachaDelegate, null, m_isRetry);

                    // ImageClear stays shown for the whole request and is hidden in gachaDelegate
                    // on failure or in GACHA_RESET.
                    GameObject clearImage = m_bgBase1.transform.FindChild("ImageClear").gameObject;
                    clearImage.SetActive(true);

                    m_step = GACHA_STEP.GACHA_DO_RECEST_WAIT;
                    break;
                }
            // Waits on the alert gachaDelegate shows after a failure; a successful response moves
            // the state on from the callback itself. Back rebuilds the lobby data before returning
            // to it.
            case GACHA_STEP.GACHA_DO_RECEST_WAIT:
                {
                    if (m_isBack)
                    {
                        initGacha();
                        m_step = GACHA_STEP.GACHA_RESET;
                        return;
                    }
                    // Yes resends the same draw with the retry flag set.
                    if (m_isDecide)
                    {
                        m_step = GACHA_STEP.GACHA_DO_RECEST_INIT;
                        m_isRetry = true;
                        Menu.SetInvalidTouchBlack(true);
                        return;
                    }
                    break;
                }
            // Shows the loading indicator and starts preloading the movie assets for the drawn
            // cards.
            case GACHA_STEP.GACHA_DO_RESULT_INIT:
                {
                    LoadIndicator.Instance.Show(true, false);
                    m_gachaMovieClass.PreLoadGachaMovie(m_getCharaList);
                    m_step = GACHA_STEP.GACHA_DO_RESULT_WAIT;
                    break;
                }
            // Once preloaded: hides the lobby, starts the gacha BGM, sets the camera viewport,
            // rebuilds the lobby data behind the movie and starts playback with the performance
            // codes.
            case GACHA_STEP.GACHA_DO_RESULT_WAIT:
                {
                    if (m_gachaMovieClass.IsPreloadEnd())
                    {
                        gachaView(false);
                        LoadIndicator.Instance.Hide(false);

                        // The returned id is kept so later steps know the gacha track needs
                        // replacing.
                        m_bgmId = SoundManager.Play("BGM_GACHA", -1, 100, false, false);

                        const int rectY = 110;

                        // CameraUtil.GameCameraInit in onClose undoes this viewport;
                        // GACHA_CHANGE_INIT sets the same one again for the change movie.
                        CameraUtil.GameCameraSetViewport(126, rectY, 638, rectY + 787);

                        if (mRenderTexture != null)
                        {
                            GameObject.Find("GameCamera").GetComponent<Camera>().targetTexture = null;
                            m_gachaAnime.GetComponent<RawImage>().texture = null;
                            mRenderTexture.Release();
                            mRenderTexture = null;

                        }

                        m_gachaAnime.SetActive(false);
                        m_buttonClose.SetActive(false);
                        // Rebuilding now, while the lobby is hidden, updates remaining plays and
                        // drops pages whose limit this draw used up.
                        initGacha();

                        m_gachaMovieClass.MovieStart(m_getCharaList, m_gachaResultList);
                        GameObject arrowTopImage = m_window.transform.FindChild("ArrowTopImage").gameObject;
                        arrowTopImage.SetActive(false);
                        GameObject arrowBottomImage = m_window.transform.FindChild("ArrowBottomImage").gameObject;
                        arrowBottomImage.SetActive(false);
                        Menu.SetInvalidTouchBlack(true);

                        m_step = GACHA_STEP.GACHA_DO_RESULT_UPDATE;
                    }
                    break;
                }
            // Advances the movie each frame until it reports finished.
            case GACHA_STEP.GACHA_DO_RESULT_UPDATE:
                {
                    m_gachaMovieClass.UpdateDoGachaMovie();
                    if (m_gachaMovieClass.IsFinished())
                    {
                        m_step = GACHA_STEP.GACHA_DO_RESULT_INIT_FLASH;
                        break;
                    }
                    break;
                }
            // Restores lobby BGM, plays the white-out sound and shows the flash image at alpha 0.
            case GACHA_STEP.GACHA_DO_RESULT_INIT_FLASH:
                {
                    if (m_bgmId > 0)
                    {
                        SoundManager.Play("BGM_02", -1, 100, false, false);
                        m_bgmId = 0;
                    }
                    SoundManager.Play("SE_GA_WHITE_OUT", -1, 100, false, false);
                    m_flashImage.SetActive(true);
                    Color color = m_flashImage.GetComponent<UnityEngine.UI.Image>().color;
                    color.a = 0f;

                    m_flashImage.GetComponent<UnityEngine.UI.Image>().color = color;
                    m_step = GACHA_STEP.GACHA_DO_RESULT_UPDATE_FLASH;
                    break;
                }
            // Jumps the flash to full alpha in a single frame and closes the movie behind it; the
            // result steps then fade it out.
            case GACHA_STEP.GACHA_DO_RESULT_UPDATE_FLASH:
                {
                    Color color = m_flashImage.GetComponent<UnityEngine.UI.Image>().color;
                    color.a = 1.0f;
                    m_flashImage.GetComponent<UnityEngine.UI.Image>().color = color;
                    m_gachaMovieClass.OnClose();
                    m_gachaAnime.SetActive(false);
                    m_step = GACHA_STEP.GACHA_DO_RESULT_END;
                    break;
                }
            // Chooses the result view by card count: more than 1 builds the multi-result panel,
            // exactly 1 opens the character detail for m_changeIndex, and 0 returns to the lobby.
            case GACHA_STEP.GACHA_DO_RESULT_END:
                {
                    m_gachaBase.SetActive(true);
                    gachaView(true);
                    m_gachaAnime.SetActive(false);
                    if (m_getCharaList.Count > 1)
                    {
                        m_window.SetActive(false);
                        if (m_gachaResultMuiti != null)
                        {
                            GameObject.Destroy(m_gachaResultMuiti);
                            m_gachaResultMuiti = null;
                        }
                        m_gachaResultMuiti = GameObject.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("GachaMultiResult", typeof(GameObject), resourceTag) as GameObject);
                        m_gachaResultMuiti.transform.SetParent(base.gameObject.transform);
                        m_gachaResultMuiti.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                        // Icons are added with their list position as serial, counting from 0.
                        int serial = 0;
                        foreach (var item in m_getCharaList)
                        {
                            m_gachaResultMuiti.GetComponent<GachaMultiResult>().AddCharaIcon(serial, item);
                            serial++;
                        }
                        //窓を表示させる
                        m_step = GACHA_STEP.GACHA_DO_RESULT_WAIT_MANY;
                        return;
                    }
                    else if (m_getCharaList.Count > 0)
                    {
                        //キャラ詳細を表示させる
                        m_window.SetActive(false);
                        // With one card m_changeIndex is 0 whether or not that card is flagged.
                        gachaChara data = m_getCharaList[m_changeIndex];
                        openCharaDetail(data);
                        // The dialog is located by its clone name; taps outside it are disabled so
                        // it closes only through its own controls.
                        m_charaDetail = GameObject.Find("CharaDetailFrame(Clone)");
                        m_charaDetail.GetComponent<CharaDetailFrame>().EnableOutsideFrameTap = false;
                        m_step = GACHA_STEP.GACHA_DO_RESULT_WAIT_ONE_INIT;
                    }
                    else
                    {
                        m_step = GACHA_STEP.GACHA_RESET;
                    }
                    break;
                }
            // Waits until the detail has finished opening its character image, then marks it as a
            // gacha result with the change and temp flags; a missing dialog skips straight on.
            case GACHA_STEP.GACHA_DO_RESULT_WAIT_ONE_INIT:
                {
                    if (m_charaDetail != null)
                    {
                        if (m_charaDetail.GetComponent<PRIROVEL.CharaDetail.CharaDetail>().IsCharaImageOpenComplete == true)
                        {
                            m_charaDetail.GetComponent<CharaDetailGacha>().SetIsGacha(true);
                            m_charaDetail.GetComponent<CharaDetailGacha>().SetParam(m_getCharaList[m_changeIndex], m_getCharaList[m_changeIndex].IsChange, m_getCharaList[m_changeIndex].IsTemp);
                            m_window.SetActive(false);
                            m_step = GACHA_STEP.GACHA_DO_RESULT_WAIT_ONE;
                        }
                    }
                    else
                    {
                        m_step = GACHA_STEP.GACHA_DO_RESULT_WAIT_ONE;
                    }
                    break;
                }
            // Polls the single-card detail: finished with a fake flag starts the change movie,
            // finished otherwise returns to the lobby, a next request starts a repeat draw, and a
            // detail closed by other means also returns to the lobby.
            case GACHA_STEP.GACHA_DO_RESULT_WAIT_ONE:
                {
                    Color color = m_flashImage.GetComponent<UnityEngine.UI.Image>().color;
                    // The flash fades at 2 per second, so alpha 1 reaches 0 after 0.5 seconds and
                    // the image is then deactivated.
                    color.a -= Time.deltaTime * 2f;
                    if (color.a <= 0f)
                    {
                        color.a = 0f;
                        m_flashImage.SetActive(false);
                    }
                    m_flashImage.GetComponent<UnityEngine.UI.Image>().color = color;
                    if (m_charaDetail == null)
                    {
                        m_step = GACHA_STEP.GACHA_RESET;
                        return;
                    }
                    if (m_charaDetail.GetComponent<CharaDetailGacha>().IsEnd())
                    {
                        if (m_charaDetail.GetComponent<CharaDetailGacha>().IsFake() == true)
                        {
                            //置き換え処理をする
                            m_step = GACHA_STEP.GACHA_CHANGE_INIT;
                        }
                        else
                        {
                            m_charaDetail.GetComponent<CharaDetailFrame>().OnClose();
                            m_step = GACHA_STEP.GACHA_RESET;
                        }
                        return;
                    }
                    // The next request is cleared before moving to the repeat-draw step so it is
                    // acted on once.
                    if (m_charaDetail.GetComponent<CharaDetailGacha>().IsNextGacha())
                    {
                        m_charaDetail.GetComponent<CharaDetailGacha>().SetIsNextGacha(false);
                        m_step = GACHA_STEP.GACHA_DO_ONCE_MORE_INIT;
                        return;
                    }
                    if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable() == false)
                    {
                        m_step = GACHA_STEP.GACHA_RESET;
                        return;
                    }
                    foreach (var item in m_pickUpObjectList)
                    {
                        item.UpdatePickUpObject(false);
                    }
                    break;
                }

            // Same fade and polling for the multi-result panel; leaving it destroys the panel and
            // re-shows the window, except when the change movie starts, whose flash step closes
            // it.
            case GACHA_STEP.GACHA_DO_RESULT_WAIT_MANY:
                {
                    Color color = m_flashImage.GetComponent<UnityEngine.UI.Image>().color;
                    color.a -= Time.deltaTime * 2f;
                    if (color.a <= 0.0f)
                    {
                        color.a = 0.0f;
                        m_flashImage.SetActive(false);
                    }
                    m_flashImage.GetComponent<UnityEngine.UI.Image>().color = color;
                    if (m_gachaResultMuiti.GetComponent<GachaMultiResult>().IsEnd())
                    {
                        //一括のとき
                        if (m_gachaResultMuiti.GetComponent<GachaMultiResult>().IsFake() == true)
                        {
                            //置き換え処理をする
                            m_step = GACHA_STEP.GACHA_CHANGE_INIT;
                        }
                        else
                        {
                            GameObject.Destroy(m_gachaResultMuiti);
                            m_gachaResultMuiti = null;
                            m_window.SetActive(true);
                            m_step = GACHA_STEP.GACHA_RESET;
                        }
                        return;
                    }
                    if (m_gachaResultMuiti.GetComponent<GachaMultiResult>().IsNextGacha())
                    {
                        GameObject.Destroy(m_gachaResultMuiti);
                        m_gachaResultMuiti = null;
                        m_window.SetActive(true);
                        m_step = GACHA_STEP.GACHA_DO_ONCE_MORE_INIT;
                        return;
                    }

                    break;
                }
            // Opens the free-text window with its panel flattened to y scale 0 and hides the
            // tutorial finger; m_isWindow freezes the pick-up actor and drags while it is open.
            case GACHA_STEP.GACHA_DETAIL_INIT:
                {
                    foreach (var item in m_gachaObjectList)
                    {
                        item.IsGachaDetail = false;
                    }

                    m_gachaWindowImage.SetActive(true);
                    Vector3 sizeAttack = m_windowImage.transform.localScale;
                    sizeAttack.y = 0.0f;
                    m_windowImage.transform.localScale = sizeAttack;
                    m_isBack = false;
                    m_isWindow = true;
                    if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.GACHA) || SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.ASSETS_DOWNLOAD))
                    {
                        Tutorial.Instance.GetTapFingerAnime().gameObject.SetActive(false);
                    }

                    m_step = GACHA_STEP.GACHA_DETAIL_WAIT;
                    break;
                }
            // Each frame the panel height is set to text height + 150 and its y scale grows by 10
            // per second up to 1, so the window opens over 0.1 seconds; text 300 high gives a
            // 450-high panel.
            case GACHA_STEP.GACHA_DETAIL_WAIT:
                {
                    GameObject gachaDetailText = m_gachaWindowImage.transform.FindChild("WindowImage/BaseImage/GachaDetailText").gameObject;
                    Vector2 textSize = gachaDetailText.GetComponent<RectTransform>().sizeDelta;
                    float textY = textSize.y;
                    Vector2 windowSize = m_windowImage.GetComponent<RectTransform>().sizeDelta;
                    windowSize.y = textY + 150f;
                    m_windowImage.GetComponent<RectTransform>().sizeDelta = windowSize;


                    Vector3 size = m_windowImage.transform.localScale;
                    size.y += Time.deltaTime * changeTime;
                    if (size.y > 1f)
                    {
                        size.y = 1f;
                    }
                    m_windowImage.transform.localScale = size;
                    foreach (var item in m_pickUpObjectList)
                    {
                        item.UpdatePickUpObject(false);
                    }
                    // Closing hides the window, clears m_isWindow and goes straight back to
                    // GACHA_UPDATE without a reset.
                    if (m_isBack)
                    {
                        if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.GACHA))
                        {
                            Tutorial.Instance.GetTapFingerAnime().gameObject.SetActive(true);
                        }
                        m_step = GACHA_STEP.GACHA_UPDATE;
                        m_isBack = false;
                        m_isWindow = false;

                        m_gachaWindowImage.SetActive(false);
                        return;
                    }
                    if (m_CloseFlg)
                    {
                        m_CloseFlg = false;
                        onClose();
                        return;
                    }
                    break;
                }
            // Begins the change sequence: sets the viewport, shows the flash image at its current
            // alpha and hides the lobby.
            case GACHA_STEP.GACHA_CHANGE_INIT:
                {
                    const int rectY = 110;

                    CameraUtil.GameCameraSetViewport(126, rectY, 638, rectY + 787);
                    //Destroyしたらずれそうだからフェードアウトにする
                    Color color = m_flashImage.GetComponent<UnityEngine.UI.Image>().color;
                    m_flashImage.SetActive(true);
                    m_flashImage.GetComponent<UnityEngine.UI.Image>().color = color;
                    gachaView(false);
                    m_step = GACHA_STEP.GACHA_CHANGE_FLASH;
                    break;
                }
            // Raises the flash alpha by 1 per second; at full white it closes whichever result
            // view is open, re-shows the window and starts the change movie for the flagged card.
            case GACHA_STEP.GACHA_CHANGE_FLASH:
                {
                    Color color = m_flashImage.GetComponent<UnityEngine.UI.Image>().color;
                    color.a = color.a + Time.deltaTime * 1f;
                    if (color.a >= 1f)
                    {
                        color.a = 1f;
                        if (m_charaDetail != null)
                        {
                            // OnCloseNow is used here, under full white, and the reference is
                            // cleared so later steps see no open detail.
                            m_charaDetail.GetComponent<CharaDetailFrame>().OnCloseNow();
                            m_charaDetail = null;
                        }
                        if (m_gachaResultMuiti != null)
                        {
                            GameObject.Destroy(m_gachaResultMuiti);
                            m_gachaResultMuiti = null;
                        }
                        m_window.SetActive(true);
                        m_gachaMovieClass.ChangeStart(m_getCharaList[m_changeIndex]);
                        m_step = GACHA_STEP.GACHA_CHANGE_UPDATE;
                    }
                    m_flashImage.GetComponent<UnityEngine.UI.Image>().color = color;

                    break;
                }
            // Fades the flash out at 2 per second while the change movie plays, and shows the
            // flash again when the movie finishes.
            case GACHA_STEP.GACHA_CHANGE_UPDATE:
                {
                    Color color = m_flashImage.GetComponent<UnityEngine.UI.Image>().color;
                    color.a -= Time.deltaTime * 2f;
                    if (color.a <= 0f)
                    {
                        color.a = 0f;
                        m_flashImage.SetActive(false);
                    }
                    m_flashImage.GetComponent<UnityEngine.UI.Image>().color = color;

                    m_gachaMovieClass.UpdateDoGachaMovie();
                    if (m_gachaMovieClass.IsFinished())
                    {
                        m_flashImage.SetActive(true);
                        m_step = GACHA_STEP.GACHA_CHANGE_FLASH2;
                    }
                    break;
                }
            // Brings the flash to white at 3 per second, about a third of a second, then restores
            // the lobby view, closes the movie and rebuilds the result with the changed card.
            case GACHA_STEP.GACHA_CHANGE_FLASH2:
                {
                    Color color = m_flashImage.GetComponent<UnityEngine.UI.Image>().color;
                    color.a += Time.deltaTime * 3f;
                    if (color.a >= 1f)
                    {
                        color.a = 1f;
                        m_gachaBase.SetActive(true);
                        gachaView(true);
                        m_gachaAnime.SetActive(false);
                        m_gachaMovieClass.OnClose();
                        m_window.SetActive(false);
                        if (m_getCharaList.Count == 1)
                        {
                            if (m_charaDetail != null)
                            {
                                m_charaDetail.GetComponent<CharaDetailFrame>().OnCloseNow();
                                m_charaDetail = null;
                            }
                            // The flagged card now shows its after-change number and loses its
                            // flag, so the reopened detail does not offer the change again.
                            m_getCharaList[m_changeIndex].ItemNo = m_getCharaList[m_changeIndex].AfterItemNo;
                            m_getCharaList[m_changeIndex].IsChange = false;

                            openCharaDetail(m_getCharaList[m_changeIndex]);
                            m_charaDetail = GameObject.Find("CharaDetailFrame(Clone)");
                            m_charaDetail.GetComponent<CharaDetailFrame>().EnableOutsideFrameTap = false;
                            m_step = GACHA_STEP.GACHA_CHANGE_ONE_DETAIL_INIT;
                        }
                        else
                        {
                            if (m_gachaResultMuiti != null)
                            {
                                GameObject.Destroy(m_gachaResultMuiti);
                                m_gachaResultMuiti = null;
                            }
                            m_gachaResultMuiti = GameObject.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("GachaMultiResult", typeof(GameObject), resourceTag) as GameObject);
                            m_gachaResultMuiti.transform.SetParent(base.gameObject.transform);
                            m_gachaResultMuiti.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
                            int serial = 0;
                            foreach (var item in m_getCharaList)
                            {
                                item.IsChange = false;
                                // Copying AfterItemNo over ItemNo changes only the flagged card,
                                // since every other card holds the same number in both.
                                item.ItemNo = item.AfterItemNo;
                                m_gachaResultMuiti.GetComponent<GachaMultiResult>().AddCharaIcon(serial, item);
                                serial++;
                            }
                            // The multi panel opens with the changed card selected, found by its
                            // serial.
                            m_gachaResultMuiti.GetComponent<GachaMultiResult>().SetFirstSelect(m_getCharaList[m_changeIndex]._Serial);
                            m_step = GACHA_STEP.GACHA_DO_RESULT_WAIT_MANY;
                        }
                    }
                    m_flashImage.GetComponent<UnityEngine.UI.Image>().color = color;
                    break;
                }
            // Same wait as GACHA_DO_RESULT_WAIT_ONE_INIT, but the change flag is passed as false.
            case GACHA_STEP.GACHA_CHANGE_ONE_DETAIL_INIT:
                {
                    if (m_charaDetail != null)
                    {
                        if (m_charaDetail.GetComponent<PRIROVEL.CharaDetail.CharaDetail>().IsCharaImageOpenComplete == true)
                        {
                            m_charaDetail.GetComponent<CharaDetailGacha>().SetIsGacha(true);
                            m_charaDetail.GetComponent<CharaDetailGacha>().SetParam(m_getCharaList[m_changeIndex], false, m_getCharaList[m_changeIndex].IsTemp);
                            m_window.SetActive(false);
                            m_step = GACHA_STEP.GACHA_DO_RESULT_WAIT_ONE;
                        }
                    }
                    else
                    {
                        m_step = GACHA_STEP.GACHA_DO_RESULT_WAIT_ONE;
                    }
                    break;
                }
            case GACHA_STEP.GACHA_CHANGE_MANY_DETAIL_INIT:
                {
                    break;
                }
            // Waits for the card-list response; a failure alert's no returns to the lobby and its
            // yes resends the request and stays here. Success moves on from gachaInfoDelegate.
            case GACHA_STEP.GACHA_INFO_RECEST:
                {
                    if (m_isBack)
                    {
                        m_isBack = false;
                        m_step = GACHA_STEP.GACHA_RESET;
                        return;
                    }
                    if (m_isDecide)
                    {
                        m_isDecide = false;
                        GameRequest.Gacha.GetGachaCardList(m_dogachaNo, gachaInfoDelegate, null, false);
                        m_step = GACHA_STEP.GACHA_INFO_RECEST;
                        return;
                    }
                    break;
                }
            // Card-list window open: its panel grows to full y scale over 0.1 seconds and the
            // pick-up actor stays hidden; back closes it and destroys every filled row except
            // Title, so the next fill starts clean.
            case GACHA_STEP.GACHA_INFO_WAIT:
                {
                    foreach (var item in m_pickUpObjectList)
                    {
                        item.UpdatePickUpObject(false);
                    }
                    //今のスケールを調べて作る
                    Vector3 sizeAttack = m_windowImage2.transform.localScale;
                    sizeAttack.y += Time.deltaTime * changeTime;
                    if (sizeAttack.y > 1f)
                    {
                        sizeAttack.y = 1f;
                    }
                    m_windowImage2.transform.localScale = sizeAttack;

                    if (m_isBack == true)
                    {
                        if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.GACHA))
                        {
                            Tutorial.Instance.GetTapFingerAnime().gameObject.SetActive(true);
                        }
                        m_step = GACHA_STEP.GACHA_UPDATE;
                        m_isBack = false;
                        m_isWindow = false;
                        m_gachaWindowImage2.SetActive(false);
                        GameObject baseImage = m_gachaWindowImage2.transform.FindChild("WindowImage/BaseImage/Base").gameObject;
                        if (baseImage != null)
                        {
                            foreach (Transform child in baseImage.transform)
                            {
                                if (child.name == "Title")
                                {
                                    continue;
                                }
                                child.gameObject.SetActive(false);
                                GameObject.Destroy(child.gameObject);
                            }
                        }
                        return;
                    }
                    if (m_CloseFlg == true)
                    {
                        m_CloseFlg = false;
                        onClose();
                        return;
                    }
                    break;
                }
        }

        // updateScroll acts only in GACHA_UPDATE, so the carousels freeze during popups, draws and
        // windows.
        updateScroll();
        // The fade-in reads view 0's alpha and writes the same value to both views, keeping the
        // pair in step; at 5 per second it reaches 1 in 0.2 seconds.
        if (m_pickUpObjectList.Count > 0)
        {
            float alpha = m_pickUpObjectList[0].GetAlpha();
            if (m_isPickUpAlpha == true && alpha < 1f)
            {
                alpha = alpha + Time.deltaTime * 5f;
                if (alpha >= 1f)
                {
                    alpha = 1f;
                    m_isPickUpAlpha = false;
                }
                foreach (var item in m_pickUpObjectList)
                {
                    item.SetAlpha(alpha);
                }
            }
        }

        // Hardware back is honoured only while the close button is visible and enabled, no close
        // is already pending, and none of the listed overlay scenes, a character detail or an
        // alert is open.
        if (m_isBack == false && m_buttonClose.activeSelf && m_buttonClose.GetComponent<Button>().interactable == true)
        {
            // 後退キーを検知して、終了処理を通す
            if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("Tips"))
            {
                return;
            }

            if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("DummyIndicator"))
            {
                return;
            }

            if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("CharaMaxPopup"))
            {
                return;
            }

            if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("UmehoshiPopup"))
            {
                return;
            }
            if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo"))
            {
                return;
            }
            if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
            {
                return;
            }

            if (CommonAlert.CheckEnable())
            {
                return;
            }
            // IsBackPressed receives this scene's object; a press plays the cancel sound and
            // raises m_isBack, which the current step handles like the close button.
            bool Canceled = SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(this.gameObject);

            if (Canceled)
            {
                SoundManager.Play((int)ShortVoice.CANCEL2, -1, 100, false, false);
                m_isBack = true;
            }
        }
    }

    /// <summary>
    /// Popup callbacks only raise flags; the current step reads them on its next frame.
    /// </summary>
    private void onDecidePopupYes()
    {
        m_isDecide = true;
    }
    private void onDecidePopupNo()
    {
        m_isBack = true;
    }
    /// <summary>
    /// Applies to both views, including a hidden neighbour, so whichever page is centred later has
    /// the same state.
    /// </summary>
    private void setEnable(bool state)
    {
        foreach (var item in m_gachaObjectList)
        {
            item.SetButtonEnable(state);
        }
    }
    /// <summary>
    /// Checks that the player holds enough of the cost item for the pending draw. itemNo selects
    /// where the owned count comes from (gem total or item cache), while the required count comes
    /// from the button matching m_dogachaNo; when no button matches, the state resets and false is
    /// returned.
    /// </summary>
    private bool isEnoughUseItem(int itemNo)
    {
        long itemCnt = 0L;
        if (itemNo == (int)ItemData.IdType.GEM)
        {

            PlayerParameterClass player = PlayerParameterCache.GetAll();
            itemCnt = player.TotalGem;
        }
        else
        {
            ItemClass item = ItemCache.Find(itemNo);
            if (item != null)
            {
                itemCnt = item.ItemCnt;
            }
        }

        GachaDetailDetail detailEntity = SingletonBehaviour<Master>.Instance.FindEntity<GachaDetailEntity>().Find(m_dogachaDetail);
        int useItem = 0;
        int useCount = 0;
        if (detailEntity.GachaDo1No == m_dogachaNo)
        {
            useItem = detailEntity.GachaDo1UseitemNo;
            useCount = detailEntity.GachaDo1UseitemCnt;
        }
        else if (detailEntity.GachaDo2No == m_dogachaNo)
        {
            useItem = detailEntity.GachaDo2UseitemNo;
            useCount = detailEntity.GachaDo2UseitemCnt;
        }
        else
        {
            m_step = GACHA_STEP.GACHA_RESET;
            return false;
        }

        bool isEnough = false;
        // A cost item of 0 means a free draw and always passes. Otherwise the owned count must be
        // at least the cost: 50 owned against a cost of 50 passes, 49 does not.
        if (useItem == 0)
        {
            isEnough = true;
        }
        else if (itemCnt >= useCount)
        {
            isEnough = true;
        }
        if (isEnough == false)
        {
            // In the GACHA tutorial step a shortage is not reported and the method returns true,
            // so the draw proceeds.
            if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.GACHA) == false)
            {

                string itemName = "???";
                ItemDetail item = SingletonBehaviour<Master>.Instance.FindEntity<ItemEntity>().Find(useItem);
                if (item != null)
                {
                    itemName = item.Name;
                }
                // Short on gems: a yes/no alert whose yes opens the Store through
                // GACHA_NO_JEM_WAIT. Short on another item: an alert whose answers both lead back
                // to the lobby.
                if (useItem == (int)ItemData.IdType.GEM)
                {
                    CommonAlert.Show(itemName + LocalizedString.Get("doGachaNoJem"), CommonAlert.CA_YESNO, onDecidePopupYes, onDecidePopupNo, null, string.Empty, string.Empty);
                }
                else
                {
                    CommonAlert.Show(itemName + LocalizedString.Get("doGachaNoItem"), CommonAlert.CA_YES, onDecidePopupNo, onDecidePopupNo, null, string.Empty, string.Empty);
                }
                m_isDecide = false;
                m_isBack = false;
                m_step = GACHA_STEP.GACHA_NO_JEM_WAIT;
                return false;
            }
        }
        return true;
    }
    /// <summary>
    /// Handler passed to IsForceMoving: leaves the screen through onClose.
    /// </summary>
    private void yesCall()
    {
        onClose();
    }
    /// <summary>
    /// Closes the menu, loads the Title scene with no start option, then closes this screen; used
    /// when a draw request fails and is marked retryable.
    /// </summary>
    private void titleCall()
    {
        Menu.OnClose();
        GameObject title = SingletonBehaviour<PFSceneManager>.Instance.LoadScene("Title");
        title.GetComponent<Title>().Option = Title.StartOption.None;
        onClose();
    }
    /// <summary>
    /// Draw response handler. Forced moves end the screen; failures hide ImageClear and show an
    /// alert; success parses the change data and the cards into m_getCharaList and sets
    /// GACHA_DO_RESULT_INIT.
    /// </summary>
    private void gachaDelegate(RequestParameter _parameter)
    {
        LoadIndicator.Instance.Hide(false);
        // When IsForceMoving returns true it has taken over the response with yesCall, so nothing
        // else runs.
        if (AppRequestHandling.IsForceMoving(_parameter, yesCall))
        {
            return;
        }
        if (_parameter != null && _parameter.IsFailed)
        {
            GameObject clearImage = m_bgBase1.transform.FindChild("ImageClear").gameObject;
            clearImage.SetActive(false);
            // A retryable failure returns to the title screen; any other failure shows the
            // server's user message, whose button raises m_isBack and so leads
            // GACHA_DO_RECEST_WAIT back to the lobby.
            if (_parameter.EnableRetry)
            {
                CommonAlert.Show("通信に失敗しました\nタイトル画面へ戻ります", CommonAlert.CA_YES, titleCall, null, null, string.Empty, string.Empty);
                m_isRetry = false;
            }
            else
            {
                CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES, onDecidePopupNo, null, null, string.Empty, string.Empty);
                m_isRetry = false;
            }
            return;
        }
        m_isRetry = false;
        Hashtable ret = (Hashtable)_parameter.Response;
        if (ret.ContainsKey("result") && ret["result"] is IDictionary)
        {
            Hashtable result = new Hashtable((IDictionary)ret["result"]);

            long changeSerial = 0;
            int changeItemNo = 0;
            int afterItemNo = 0;
            // changeStepUp names the card to change by serial, its shown and after-change numbers,
            // and the performance digits.
            if (result.Contains("changeStepUp"))
            {
                IDictionary changeStepData = result["changeStepUp"] as IDictionary;
                long.TryParse(changeStepData["serialNo"].ToString(), out changeSerial);
                int.TryParse(changeStepData["itemNo"].ToString(), out changeItemNo);
                int.TryParse(changeStepData["afterItemNo"].ToString(), out afterItemNo);
                // An item number of 0 is treated as no change: all three values are zeroed.
                if (changeItemNo == 0)
                {
                    changeSerial = 0;
                    changeItemNo = 0;
                    afterItemNo = 0;
                }

                // Each character of performanceNo becomes one code: "3105" gives 3, 1, 0, 5, and a
                // character that is not a digit gives 0.
                string PerfomanceNo = changeStepData["performanceNo"].ToString();
                List<int> performList = new List<int>();
                int PerfomanceNoSize = PerfomanceNo.Length;
                for (int i = 0; i < PerfomanceNoSize; i++)
                {
                    string str = string.Empty;
                    str = str + PerfomanceNo[i];
                    int perform = 0;
                    int.TryParse(str, out perform);
                    performList.Add(perform);
                }
                // Below 12 codes the loop adds MAX - Count + 1 zeros, so a 4-code list becomes 4 +
                // 9 = 13 entries; every short list ends at 13.
                if (performList.Count < 12)
                {
                    for (int i = performList.Count - 1; i < (int)PERFORMANCE.MAX; i++)
                    {
                        performList.Add(0);
                    }
                }
                m_gachaResultList = performList;
            }
            // Reset before parsing; setGachaResult sets m_changeIndex only when a card's serial
            // matches, so it stays 0 otherwise.
            m_changeIndex = 0;
            m_getCharaList.Clear();
            // "card" entries are added before "temp" entries, and positions continue across the
            // two lists.
            setGachaResult(result, "card", changeSerial, changeItemNo, afterItemNo, false);
            setGachaResult(result, "temp", changeSerial, changeItemNo, afterItemNo, true);
        }
        m_step = GACHA_STEP.GACHA_DO_RESULT_INIT;
    }
    /// <summary>
    /// Appends one gachaChara per entry of result[name]; does nothing when the key is absent. The
    /// card whose serial equals changeSerial gets the change numbers and its combined position in
    /// m_changeIndex; every other card gets its own number for both ItemNo and AfterItemNo.
    /// </summary>
    private void setGachaResult(IDictionary result, string name, long changeSerial, int changeItemNo, int afterItemNo, bool isTemp)
    {
        if (result.Contains(name))
        {
            IList cardList = result[name] as IList;
            // index starts at the current list length, so temp cards after ten cards take
            // positions 10 onward, matching their place in m_getCharaList.
            int index = m_getCharaList.Count;
            foreach (Dictionary<string, object> card in cardList)
            {

                gachaChara getChara = new gachaChara();

                long cardSerial = JsonUtil.getLongValue(card, "cardSerial");
                int isNewAlbum = JsonUtil.getIntValue(card, "isNewAlbum");
                int itemNo = JsonUtil.getIntValue(card, "itemNo");
                int cardLevel = JsonUtil.getIntValue(card, "cardLevel");
                int attack = JsonUtil.getIntValue(card, "attack");
                int hp = JsonUtil.getIntValue(card, "hp");
                int recover = JsonUtil.getIntValue(card, "recover");
                int limitbreakAttack = JsonUtil.getIntValue(card, "limitbreakAttack");
                int limitbreakHp = JsonUtil.getIntValue(card, "limitbreakHp");
                int limitbreakRecover = JsonUtil.getIntValue(card, "limitbreakRecover");
                int specialAttackLevel = JsonUtil.getIntValue(card, "specialAttackLevel");
                int exp = JsonUtil.getIntValue(card, "exp");
                // Style fields go through int.TryParse on their string form; a value that does not
                // parse leaves 0.
                IDictionary style1 = card["style1"] as IDictionary;
                int style1No = 0;
                int.TryParse(style1["charaStyleNo"].ToString(), out style1No);
                int style1Lv = 0;
                int.TryParse(style1["styleLevel"].ToString(), out style1Lv);
                int style1Exp = 0;
                int.TryParse(style1["exp"].ToString(), out style1Exp);
                IDictionary style2 = card["style2"] as IDictionary;
                int style2No = 0;
                int.TryParse(style2["charaStyleNo"].ToString(), out style2No);
                int style2Lv = 0;
                int.TryParse(style2["styleLevel"].ToString(), out style2Lv);
                int style2Exp = 0;
                int.TryParse(style2["exp"].ToString(), out style2Exp);

                getChara._Serial = cardSerial;
                getChara.IsNew = isNewAlbum;
                getChara.CardLevel = cardLevel;
                getChara.Attack = attack;
                getChara.Hp = hp;
                getChara.Recover = recover;
                getChara.LimitbreakAttack = limitbreakAttack;
                getChara.LimitbreakHp = limitbreakHp;
                getChara.LimitbreakRecover = limitbreakRecover;
                getChara.SpecialAttackLevel = specialAttackLevel;
                getChara.Exp = exp;
                getChara.IsTemp = isTemp;
                getChara.Style1No = style1No;
                getChara.Style1Lv = style1Lv;
                getChara.Style1Exp = style1Exp;
                getChara.Style2No = style2No;
                getChara.Style2Lv = style2Lv;
                getChara.Style2Exp = style2Exp;

                // A zeroed changeSerial from gachaDelegate flags no card unless a card's serial is
                // itself 0.
                if (changeSerial == cardSerial)
                {
                    m_changeIndex = index;
                    getChara.ItemNo = changeItemNo;
                    getChara.AfterItemNo = afterItemNo;
                    getChara.IsChange = true;
                }
                else
                {
                    getChara.ItemNo = itemNo;
                    getChara.AfterItemNo = itemNo;
                    getChara.IsChange = false;
                }
                m_getCharaList.Add(getChara);
                ++index;
            }
        }
    }
    /// <summary>
    /// Card-list response handler. Forced moves end the screen; a retryable failure offers retry
    /// (yes) or back (no) while GACHA_INFO_RECEST waits; success fills and opens the card-list
    /// window and sets GACHA_INFO_WAIT.
    /// </summary>
    private void gachaInfoDelegate(RequestParameter _parameter)
    {
        LoadIndicator.Instance.Hide(false);
        if (AppRequestHandling.IsForceMoving(_parameter, yesCall))
        {
            return;
        }
        if (_parameter != null && _parameter.IsFailed)
        {
            // Touch blocking is lifted on failure, but only once the tutorial has ended.
            if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END))
            {
                Menu.SetInvalidTouchBlack(false);
            }
            if (_parameter.EnableRetry)
            {
                string yesText = LocalizedString.Get("errorMessageRetry");
                yesText = string.Format(yesText, _parameter.UserError);
                CommonAlert.Show(yesText, CommonAlert.CA_YESNO, onDecidePopupYes, onDecidePopupNo, null, string.Empty, string.Empty);
                Debug.LogWarning(_parameter.Error);
            }
            else
            {
                CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES, onDecidePopupNo, null, null, string.Empty, string.Empty);
            }
            return;
        }

        Hashtable ret = (Hashtable)_parameter.Response;
        if (ret.ContainsKey("result") && ret["result"] is IDictionary)
        {
            Hashtable result = new Hashtable((IDictionary)ret["result"]);
            setGachaInfo(result);
        }
        // The window opens whether or not result held a dictionary.
        m_gachaWindowImage2.SetActive(true);
        m_isWindow = true;
        Vector3 sizeAttack = m_windowImage2.transform.localScale;
        sizeAttack.y = 0.0f;
        m_windowImage2.transform.localScale = sizeAttack;
        if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.GACHA))
        {
            Tutorial.Instance.GetTapFingerAnime().gameObject.SetActive(false);
        }
        m_step = GACHA_STEP.GACHA_INFO_WAIT;

    }
    /// <summary>
    /// Fills the card-list window: resets the scroll, destroys previous rows except Title, then
    /// adds a tier for each key "8" down to "1", so higher tiers are listed first.
    /// </summary>
    private void setGachaInfo(Hashtable result)
    {
        // Rows start 100 below the top; each add method lowers the cursor as it places rows.
        m_gachaInfoAddY = -100;
        GameObject Base = m_gachaWindowImage2.transform.FindChild("WindowImage/BaseImage/Base").gameObject;
        Vector2 pos = m_gachaWindowScroll2.GetComponent<RectTransform>().anchoredPosition;
        pos.y = 0;
        m_gachaWindowScroll2.GetComponent<RectTransform>().anchoredPosition = pos;
        if (Base != null)
        {
            foreach (Transform child in Base.transform)
            {
                if (child.name == "Title")
                {
                    continue;
                }
                child.gameObject.SetActive(false);
                GameObject.Destroy(child.gameObject);
            }
        }
        //resultが8から
        for (int i = 8; i > 0; --i)
        {
            // The tier number doubles as the star count drawn for it.
            string key = i.ToString();
            IDictionary card = result[key] as IDictionary;
            addChara(Base, card, i);
        }
    }
    /// <summary>
    /// Adds a divider at the cursor, inset 30 from both sides, and lowers the cursor by 10.
    /// </summary>
    private void addLine(GameObject baseImage)
    {
        GameObject info = GameObject.Instantiate(SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Load("GachaInfoLineImage", typeof(GameObject), resourceTag) as GameObject);
        info.transform.SetParent(baseImage.transform);
        RectTransform rectInfo = info.GetComponent<RectTransform>();
        Vector2 position = rectInfo.anchoredPosition;
        position.y = m_gachaInfoAddY;
        info.GetComponent<RectTransform>().anchoredPosition = position;
        Vector2 max = rectInfo.offsetMax;
        max.x = -30;
        rectInfo.offsetMax = max;
        Vector2 min = rectInfo.offsetMin;
        min.x = 30;
        rectInfo.offsetMin = min;
        m_gachaInfoAddY += -10;
    }
    /// <summary>
    /// Adds a row of num stars at the cursor, centred on 0 and 30 apart, and lowers the cursor by
    /// 10.
    /// </summary>
    private void addStar(GameObject baseImage, int num)
    {
        GameObject starBase = GameObject.Instantiate(SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Load("GachaInfoStarBase", typeof(GameObject), resourceTag) as GameObject);
        starBase.transform.SetParent(baseImage.transform);
        RectTransform rectInfo = starBase.GetComponent<RectTransform>();
        Vector2 positionBase = rectInfo.anchoredPosition;
        positionBase.y = m_gachaInfoAddY;
        starBase.GetComponent<RectTransform>().anchoredPosition = positionBase;

        // Same centring as the page dots: 5 stars give center 60 and x = -60, -30, 0, 30, 60; 4
        // stars give center 45 and x = -45, -15, 15, 45.
        for (int n = 1; n <= num; n++)
        {
            int lenX = 30;
            GameObject star = GameObject.Instantiate(SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Load("GachaInfoStarImage", typeof(GameObject), resourceTag) as GameObject);
            star.transform.SetParent(starBase.transform);
            Vector3 pos = star.transform.localPosition;
            pos.y = 0f;
            if (num % 2 > 0)
            {
                int center = ((num - 1) / 2) * lenX;
                pos.x = -center + (n - 1) * lenX;
            }
            else
            {
                int center = (lenX * (num - 1) / 2);
                pos.x = -center + (n - 1) * lenX;
            }
            star.transform.localPosition = pos;
        }

        m_gachaInfoAddY += -10;
    }
    /// <summary>
    /// Adds one tier, skipped entirely when weight is 0 or less; otherwise a divider, num stars,
    /// one 110-high row per known card and 50 of spacing. Trace from -100 with two cards: divider
    /// at -100, stars at -110, cards at -120 and -230, and the cursor ends at -390.
    /// </summary>
    private void addChara(GameObject baseImage, IDictionary data, int num)
    {
        int weight = JsonUtil.getIntValue((Dictionary<string, object>)data, "weight");

        if (weight > 0)
        {
            addLine(baseImage);
            addStar(baseImage, num);
            IList cardNoList = (IList)data["output_cards"];
            if (cardNoList == null)
            {
                // A missing card list stops after the divider and stars, without the 50 spacing.
                return;
            }
            foreach (var item in cardNoList)
            {
                // Card numbers not found in master data are skipped and take no space.
                int cardNo = int.Parse(item.ToString());
                CardDetail cardEntity = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find(cardNo);
                if (cardEntity == null)
                {
                    continue;
                }

                GameObject info = GameObject.Instantiate(SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Load("GachaInfoCharaBase", typeof(GameObject), resourceTag) as GameObject);
                info.transform.SetParent(baseImage.transform);
                RectTransform rectInfo = info.GetComponent<RectTransform>();
                Vector2 position = rectInfo.anchoredPosition;
                position.y = m_gachaInfoAddY;
                info.GetComponent<RectTransform>().anchoredPosition = position;
                Vector2 max = rectInfo.offsetMax;
                max.x = 0;
                rectInfo.offsetMax = max;
                Vector2 min = rectInfo.offsetMin;
                min.x = 0;
                rectInfo.offsetMin = min;

                GameObject forceImage = info.transform.FindChild("ForceImage").gameObject;
                forceImage.SetActive(false);
                string filename = string.Empty;

                GameObject nicknameText = info.transform.FindChild("NickName").gameObject;
                nicknameText.GetComponent<UnityEngine.UI.Text>().text = cardEntity.NickName;
                GameObject nameText = info.transform.FindChild("Name").gameObject;
                nameText.GetComponent<UnityEngine.UI.Text>().text = cardEntity.Name;
                // Rarity 4 or more shows a character frame on the left, which supports long press,
                // and moves the name texts right; lower rarities get a force icon instead, loaded
                // asynchronously and shown by LoadSprite.
                if (cardEntity.RareNo >= 4)
                {
                    GameObject frame = GameObject.Instantiate(SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Load("CharaFrame", typeof(GameObject), resourceTag) as GameObject);
                    frame.transform.SetParent(info.transform);
                    frame.GetComponent<RectTransform>().anchoredPosition = new Vector2(-200, -30f);
                    frame.GetComponent<CharaFrame>().SetParamItemNo(0, cardNo, "imageData.", 0, resourceTag);
                    frame.GetComponent<CharaFrame>().SetLongPressFromItemNo();
                    forceImage.SetActive(false);
                    nicknameText.GetComponent<RectTransform>().anchoredPosition = new Vector2(110, -50f);
                    nameText.GetComponent<RectTransform>().anchoredPosition = new Vector2(110, -80f);
                }
                else
                {
                    // Force numbers below 4 use their own two-digit icon (3 gives _03); 4 and
                    // above share _04.
                    if (cardEntity.ForceNo < 4)
                    {
                        filename = "ui_charalist_filterbutton_" + cardEntity.ForceNo.ToString("00");
                    }
                    else
                    {
                        filename = "ui_charalist_filterbutton_04";
                    }
                    SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.LoadAllAsync("common", filename, typeof(Sprite), resourceTag, LoadSprite, forceImage);
                }
                ForceDetail forceDetail = SingletonBehaviour<Master>.Instance.FindEntity<ForceEntity>().Find(cardEntity.ForceNo);
                GroupDetail groupDetail = SingletonBehaviour<Master>.Instance.FindEntity<GroupEntity>().Find(cardEntity.GroupNo);
                GameObject forceText = info.transform.FindChild("Force").gameObject;
                forceText.GetComponent<UnityEngine.UI.Text>().text = forceDetail.Name;
                GameObject groupText = info.transform.FindChild("Group").gameObject;
                groupText.GetComponent<UnityEngine.UI.Text>().text = groupDetail.Name;
                // Each card row takes 110 of height.
                m_gachaInfoAddY += -110;
            }
            m_gachaInfoAddY += -50;
        }
    }

    /// <summary>
    /// Applies a loaded force icon to the image passed as Data and shows it; a failed load or
    /// missing image leaves it hidden.
    /// </summary>
    private void LoadSprite(LoadParameter p)
    {
        if (!p.IsFailed)
        {
            Sprite resSprite = p.ResultObject as Sprite;
            if (resSprite == null)
            {
                return;
            }

            GameObject img = p.Data as GameObject;
            if (img == null)
            {
                return;
            }

            img.GetComponent<UnityEngine.UI.Image>().sprite = resSprite;

            img.SetActive(true);
        }
    }

    /// <summary>
    /// Per-frame carousel motion, lobby state only. For each carousel it makes sure the neighbour
    /// view holds the entry on the side the centred view is moving toward, animates auto slides and
    /// post-release snapping, swaps the pair once a view has travelled 520, and finally puts the
    /// neighbour 520 beside the centred view.
    /// </summary>
    private void updateScroll()
    {
        if (m_step != GACHA_STEP.GACHA_UPDATE)
        {
            return;
        }
        //ページめくり
        {
            // With one pick-up or none there is nothing to slide, and a pending auto move is
            // cancelled.
            if (m_pickUpDataList.Count > 1)
            {
                float endPos = 520f;
                PickUpObject pickUpObject = m_pickUpObjectList[m_pickUpObjectIndex];
                int nextObjIndex = 1;
                if (m_pickUpObjectIndex == 0)
                {
                    nextObjIndex = 1;
                }
                else
                {
                    nextObjIndex = 0;
                }
                // Moving right reveals the previous entry, wrapping from 0 to the last; moving
                // left reveals the next, wrapping from the last to 0. With 3 entries and index 0,
                // a rightward move binds entry 2 to the neighbour.
                if (pickUpObject.GetPosX() > 0)
                {
                    //一個前のImageがセットされているか
                    int index = m_pickUpDataIndex - 1;
                    if (index < 0)
                    {
                        index = m_pickUpDataList.Count - 1;
                    }

                    PickUpObject prevPickUpObject = m_pickUpObjectList[nextObjIndex];
                    // The neighbour is rebound only when it holds another entry, so its image load
                    // starts once per change of direction, not every frame.
                    if (prevPickUpObject.DataIndex != index)
                    {
                        setPickUp(nextObjIndex, index);
                    }
                }
                else if (pickUpObject.GetPosX() < 0)
                {
                    //一個あとのImageがセットされているか
                    int index = m_pickUpDataIndex + 1;
                    if (index > m_pickUpDataList.Count - 1)
                    {
                        index = 0;
                    }

                    PickUpObject nextPickUpObject = m_pickUpObjectList[nextObjIndex];
                    if (nextPickUpObject.DataIndex != index)
                    {
                        setPickUp(nextObjIndex, index);
                    }
                }

                PickUpObject prevImageButton = m_pickUpObjectList[nextObjIndex];
                // Auto advance slides left at 2000 per second, about a quarter second to cover
                // 520; past -520 the views swap, the index is taken from the new centred view and
                // the dots update.
                if (m_isAutoMove)
                {
                    float pos = pickUpObject.GetPosX();
                    pos -= Time.deltaTime * 2000f;
                    if (pos <= -endPos)
                    {
                        pos = endPos;
                        if (m_pickUpObjectIndex == 0)
                        {
                            m_pickUpObjectIndex = 1;
                            nextObjIndex = 0;
                        }
                        else
                        {
                            m_pickUpObjectIndex = 0;
                            nextObjIndex = 1;
                        }
                        // The index comes from the new centred view, which the neighbour logic
                        // above had bound to the next entry.
                        m_pickUpDataIndex = m_pickUpObjectList[m_pickUpObjectIndex].DataIndex;
                        m_isAutoMove = false;
                        setIconPiskUp();
                    }
                    else
                    {
                        pickUpObject.SetPosX(pos);
                    }
                }
                else
                {
                    // After release the view snaps: within a quarter of 520 (130) of centre it
                    // returns to 0, beyond that it continues out to ±520 and the pair swaps.
                    // Released at 100 it slides back; released at 200 it goes on to 520.
                    if (m_isTouchPickUp == false)
                    {
                        float changeEndPos = endPos / 4f;
                        float pos = pickUpObject.GetPosX();
                        if (pos != 0)
                        {
                            if (pos > 0 && pos <= changeEndPos)
                            {
                                pos = pos - Time.deltaTime * 2000f;
                                if (pos < 0)
                                {
                                    pos = 0;
                                }
                                pickUpObject.SetPosX(pos);
                            }
                            else if (pos < 0 && pos >= -changeEndPos)
                            {
                                pos = pos + Time.deltaTime * 2000f;
                                if (pos > 0)
                                {
                                    pos = 0;
                                }
                                pickUpObject.SetPosX(pos);
                            }
                            else if (pos > changeEndPos)
                            {
                                pos = pos + Time.deltaTime * 2000f;
                                if (pos >= endPos)
                                {
                                    pos = endPos;
                                    //indexを変える
                                    if (m_pickUpObjectIndex == 0)
                                    {
                                        m_pickUpObjectIndex = 1;
                                        nextObjIndex = 0;
                                    }
                                    else
                                    {
                                        m_pickUpObjectIndex = 0;
                                        nextObjIndex = 1;
                                    }
                                    m_pickUpDataIndex = m_pickUpObjectList[m_pickUpObjectIndex].DataIndex;
                                    pickUpObject.SetPosX(pos);
                                    setIconPiskUp();
                                }
                                else
                                {
                                    pickUpObject.SetPosX(pos);
                                }
                            }
                            else if (pos < -changeEndPos)
                            {
                                pos = pos - Time.deltaTime * 2000f;
                                if (pos <= -endPos)
                                {
                                    pos = endPos;
                                    //indexを変える
                                    if (m_pickUpObjectIndex == 0)
                                    {
                                        m_pickUpObjectIndex = 1;
                                        nextObjIndex = 0;
                                    }
                                    else
                                    {
                                        m_pickUpObjectIndex = 0;
                                        nextObjIndex = 1;
                                    }
                                    m_pickUpDataIndex = m_pickUpObjectList[m_pickUpObjectIndex].DataIndex;
                                    setIconPiskUp();
                                }
                                else
                                {
                                    pickUpObject.SetPosX(pos);
                                }
                            }
                        }
                    }
                }
                // The neighbour is placed relative to the centred view every frame, on the side it
                // is moving away from, keeping the two 520 apart.
                if (pickUpObject.GetPosX() > 0)
                {
                    prevImageButton.SetPosX(pickUpObject.GetPosX() - endPos);
                }
                else
                {
                    prevImageButton.SetPosX(pickUpObject.GetPosX() + endPos);
                }
            }
            else
            {
                m_isAutoMove = false;
            }
        }

        //cardlistの処理
        {

            // Same logic for the page carousel without auto advance; positions are x values
            // despite the GetPosY and SetPosY names.
            if (m_gachaDataList.Count > 1)
            {
                float endPos = 520f;
                GachaObject gachaObject = m_gachaObjectList[m_gachaObjectIndex];
                int nextObjIndex = 1;
                if (m_gachaObjectIndex == 0)
                {
                    nextObjIndex = 1;
                }
                else
                {
                    nextObjIndex = 0;
                }

                if (gachaObject.GetPosY() > 0)
                {
                    //一個前のImageがセットされているか
                    int index = m_gachaDataIndex - 1;
                    if (index < 0)
                    {
                        index = m_gachaDataList.Count - 1;
                    }

                    GachaObject prevGachaObject = m_gachaObjectList[nextObjIndex];
                    if (prevGachaObject.DataIndex != index)
                    {
                        setGacha(nextObjIndex, index);
                    }
                }
                else if (gachaObject.GetPosY() < 0)
                {
                    //一個あとのImageがセットされているか
                    int index = m_gachaDataIndex + 1;
                    if (index > m_gachaDataList.Count - 1)
                    {
                        index = 0;
                    }

                    GachaObject nextGachaObject = m_gachaObjectList[nextObjIndex];
                    if (nextGachaObject.DataIndex != index)
                    {
                        setGacha(nextObjIndex, index);
                    }
                }

                GachaObject prevImageButton = m_gachaObjectList[nextObjIndex];
                if (m_isTouchGacha == false)
                {
                    float changeEndPos = endPos / 4f;
                    float pos = gachaObject.GetPosY();
                    if (pos != 0)
                    {
                        if (pos > 0 && pos <= changeEndPos)
                        {
                            pos = pos - Time.deltaTime * 2000f;
                            if (pos < 0)
                            {
                                pos = 0;
                            }
                            //逃げる
                            gachaObject.SetPosY(pos);
                        }
                        else if (pos < 0 && pos >= -changeEndPos)
                        {
                            pos = pos + Time.deltaTime * 2000f;
                            if (pos > 0)
                            {
                                pos = 0;
                            }
                            //逃げる
                            gachaObject.SetPosY(pos);
                        }
                        else if (pos > changeEndPos)
                        {
                            pos = pos + Time.deltaTime * 2000f;
                            if (pos >= endPos)
                            {
                                pos = endPos;
                                //indexを変える
                                if (m_gachaObjectIndex == 0)
                                {
                                    m_gachaObjectIndex = 1;
                                    nextObjIndex = 0;
                                }
                                else
                                {
                                    m_gachaObjectIndex = 0;
                                    nextObjIndex = 1;
                                }
                                m_gachaDataIndex = m_gachaObjectList[m_gachaObjectIndex].DataIndex;
                                gachaObject.SetPosY(pos);

                                // setIconGacha also rebuilds the pick-ups for the newly centred
                                // page.
                                setIconGacha();
                            }
                            else
                            {
                                gachaObject.SetPosY(pos);
                            }
                        }
                        else if (pos < -changeEndPos)
                        {
                            pos = pos - Time.deltaTime * 2000f;
                            if (pos <= -endPos)
                            {
                                pos = endPos;
                                //indexを変える
                                if (m_gachaObjectIndex == 0)
                                {
                                    m_gachaObjectIndex = 1;
                                    nextObjIndex = 0;
                                }
                                else
                                {
                                    m_gachaObjectIndex = 0;
                                    nextObjIndex = 1;
                                }
                                m_gachaDataIndex = m_gachaObjectList[m_gachaObjectIndex].DataIndex;
                                setIconGacha();
                            }
                            else
                            {
                                gachaObject.SetPosY(pos);

                            }
                        }
                    }
                }

                if (gachaObject.GetPosY() > 0)
                {
                    prevImageButton.SetPosY(gachaObject.GetPosY() - endPos);
                }
                else
                {
                    prevImageButton.SetPosY(gachaObject.GetPosY() + endPos);
                }

            }
        }
    }
    /// <summary>
    /// Highlights the dot matching m_pickUpDataIndex by toggling each dot's OnImage; no dots exist
    /// for a single pick-up.
    /// </summary>
    private void setIconPiskUp()
    {
        if (m_iconPickUpList.Count > 0)
        {
            int pickUpNum = m_pickUpDataIndex;
            int num = 0;
            foreach (var item in m_iconPickUpList)
            {
                GameObject onImage = item.transform.FindChild("OnImage").gameObject;
                if (pickUpNum == num)
                {
                    onImage.SetActive(true);
                }
                else
                {
                    onImage.SetActive(false);
                }
                num++;
            }
        }
    }

    /// <summary>
    /// Opens the character detail dialog for one drawn card, passing its current ItemNo and parsed
    /// stats; callers locate the dialog afterwards by name.
    /// </summary>
    private void openCharaDetail(gachaChara gachaChara)
    {
        PRIROVEL.CharaDetail.CharaDetail.OpenDialog(gachaChara.ItemNo, gachaChara.CardLevel, gachaChara.SpecialAttackLevel
            , gachaChara.Style1No, gachaChara.Style1Lv, gachaChara.Style2No, gachaChara.Style2Lv
            , gachaChara.Hp, gachaChara.Attack, gachaChara.Recover, gachaChara.LimitbreakHp, gachaChara.LimitbreakAttack, gachaChara.LimitbreakRecover
            , false, false, true, null, true);
    }
    /// <summary>
    /// Updates the indicators for m_gachaDataIndex: highlights its dot, sets the arrows, fills the
    /// end-date label and rebuilds the pick-ups for that page.
    /// </summary>
    private void setIconGacha()
    {
        if (m_gachaDataList.Count > 0)
        {
            int gachaNum = m_gachaDataIndex;
            int num = 0;
            foreach (var item in m_iconGachaList)
            {
                GameObject onImage = item.transform.FindChild("OnImage").gameObject;
                if (gachaNum == num)
                {
                    GameObject arrowTopImage = m_window.transform.FindChild("ArrowTopImage").gameObject;
                    // The up arrow hides on the last page and the down arrow on the first; with 3
                    // pages and index 1 both show. This runs inside the dot loop, so with no dots
                    // the arrows keep their previous state.
                    if (gachaNum >= m_iconGachaList.Count - 1)
                    {
                        arrowTopImage.SetActive(false);
                    }
                    else
                    {
                        arrowTopImage.SetActive(true);
                    }
                    GameObject arrowBottomImage = m_window.transform.FindChild("ArrowBottomImage").gameObject;
                    if (gachaNum <= 0)
                    {
                        arrowBottomImage.SetActive(false);
                    }
                    else
                    {
                        arrowBottomImage.SetActive(true);
                    }
                    onImage.SetActive(true);
                }
                else
                {
                    onImage.SetActive(false);
                }
                num++;
            }
            //gachaの終了日を表示させる
            GachaDetailDetail detailEntity = m_gachaDataList[m_gachaDataIndex];
            //datetimeから差分を求める
            GameObject limit = m_bgBase1.transform.FindChild("LimitImage").gameObject;
            // The label is hidden when the page ends more than 360 days after the current server
            // time.
            DateTime now = ServerTime.GetDateTime;
            DateTime end = detailEntity.EndDate;
            TimeSpan ts = end - now;
            double days = ts.TotalDays;
            if (days > 360f)
            {
                limit.SetActive(false);
            }
            else
            {
                limit.SetActive(true);
            }

            // The text shows the end as year/month/day hour:minute, with month, day, hour and
            // minute as two digits.
            GameObject text = limit.transform.FindChild("Text").gameObject;
            string endText = "～ " + end.Year.ToString() + "/" + end.Month.ToString("00") + "/" + end.Day.ToString("00")
                + " " + end.Hour.ToString("00") + ":" + end.Minute.ToString("00") + "迄";
            text.GetComponent<UnityEngine.UI.Text>().text = endText;


            setPickUpList();

        }
    }
    /// <summary>
    /// Rebuilds pick-up data and dots for the selected page, rebinds the centred view and starts
    /// the fade-in; returns early with no pages. Up to four PickupN slots are taken in order,
    /// skipping those with an empty background.
    /// </summary>
    private void setPickUpList()
    {

        if (m_gachaDataList.Count <= 0)
        {
            return;

        }
        GachaDetailDetail detailEntity = m_gachaDataList[m_gachaDataIndex];
        if (detailEntity == null)
        {
            return;
        }
        // The list is cleared only after the page passed the checks above; with no page the
        // previous pick-ups remain.
        m_pickUpDataList.Clear();
        string pickup1Bg = detailEntity.Pickup1Bg;
        if (pickup1Bg != string.Empty)
        {
            PickUpData data = new PickUpData();
            data.PickupCardno = detailEntity.Pickup1Cardno;
            data.PickupPath = detailEntity.Pickup1Path;
            data.PickupBg = detailEntity.Pickup1Bg;
            data.PickupBattle = detailEntity.Pickup1Battle;
            m_pickUpDataList.Add(data);
        }
        string pickup2Bg = detailEntity.Pickup2Bg;
        if (pickup2Bg != string.Empty)
        {
            PickUpData data = new PickUpData();
            data.PickupCardno = detailEntity.Pickup2Cardno;
            data.PickupPath = detailEntity.Pickup2Path;
            data.PickupBg = detailEntity.Pickup2Bg;
            data.PickupBattle = detailEntity.Pickup2Battle;
            m_pickUpDataList.Add(data);
        }
        string pickup3Bg = detailEntity.Pickup3Bg;
        if (pickup3Bg != string.Empty)
        {
            PickUpData data = new PickUpData();
            data.PickupCardno = detailEntity.Pickup3Cardno;
            data.PickupPath = detailEntity.Pickup3Path;
            data.PickupBg = detailEntity.Pickup3Bg;
            data.PickupBattle = detailEntity.Pickup3Battle;
            m_pickUpDataList.Add(data);
        }
        string pickup4Bg = detailEntity.Pickup4Bg;
        if (pickup4Bg != string.Empty)
        {
            PickUpData data = new PickUpData();
            data.PickupCardno = detailEntity.Pickup4Cardno;
            data.PickupPath = detailEntity.Pickup4Path;
            data.PickupBg = detailEntity.Pickup4Bg;
            data.PickupBattle = detailEntity.Pickup4Battle;
            m_pickUpDataList.Add(data);
        }

        // The selection returns to the first pick-up and both idle timers restart on every
        // rebuild.
        m_pickUpDataIndex = 0;
        m_autoMoveTime = 0f;
        m_autoAnimeTime = 0f;
        //ページの作成
        GameObject pickUpNumBase = m_gachaBase.transform.FindChild("PickUpNumBase").gameObject;
        // Old dots are destroyed only when some exist; new ones are made only for two or more
        // entries, spaced like the page dots.
        if (m_iconPickUpList.Count > 0)
        {
            if (pickUpNumBase != null)
            {
                foreach (Transform child in pickUpNumBase.transform)
                {
                    child.gameObject.SetActive(false);
                    GameObject.Destroy(child.gameObject);
                }
            }
            m_iconPickUpList.Clear();
        }
        for (int pickUpNum = m_pickUpDataList.Count, i = 1; i <= pickUpNum; ++i)
        {
            if (pickUpNum > 1)
            {
                int lenX = 20;
                GameObject obj = GameObject.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("GachaNumImage", typeof(GameObject), resourceTag) as GameObject);
                obj.transform.SetParent(pickUpNumBase.transform);
                obj.transform.localScale = Vector3.one;
                obj.name = "PickUpNumImage" + i;
                Vector3 pos = obj.transform.localPosition;
                pos.y = 0f;
                if (pickUpNum % 2 > 0)
                {
                    int center = ((pickUpNum - 1) / 2) * lenX;
                    pos.x = -center + (i - 1) * lenX;
                }
                else
                {
                    int center = (lenX * (pickUpNum - 1) / 2);
                    pos.x = -center + (i - 1) * lenX;
                }

                obj.transform.localPosition = pos;
                m_iconPickUpList.Add(obj);
            }
        }
        if (m_pickUpDataList.Count <= 1)
        {
            pickUpNumBase.SetActive(false);
        }
        else
        {
            pickUpNumBase.SetActive(true);
            setIconPiskUp();
        }
        // Only the centred view is rebound; updateScroll rebinds the neighbour when a slide
        // reveals it.
        setPickUp(m_pickUpObjectIndex, m_pickUpDataIndex);

        //画像のアルファ値の初期化処理
        if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END))
        {
            // After the tutorial both views drop to alpha 0, which also returns their actors to
            // idle, and Update fades them back in; earlier steps keep the current alpha.
            foreach (var item in m_pickUpObjectList)
            {
                item.SetAlpha(0f);
            }
        }
        m_isPickUpAlpha = true;
    }
    /// <summary>
    /// Decides whether a page still has plays. Both limits 0 means unlimited and keeps it;
    /// otherwise it is kept when a button with a positive limit has a play record and plays left. A
    /// limited button with no record, or with plays used up, does not keep it.
    /// </summary>
    private bool isSetGacha(GachaDetailDetail data)
    {
        //引く回数が０のやつ
        if (data.GachaDo1LimitCnt == 0 && data.GachaDo2LimitCnt == 0)
        {
            return true;
        }
        if (data.GachaDo1LimitCnt > 0)
        {
            GachaInfo gachaInfo = PlayerParameterCache.FindGachaInfo(data.GachaDo1No);
            if (gachaInfo != null)
            {
                int limitCount = data.GachaDo1LimitCnt - gachaInfo.GachaPlayCnt;
                if (limitCount > 0)
                {
                    return true;
                }
            }
        }
        if (data.GachaDo2LimitCnt > 0)
        {
            GachaInfo gachaInfo = PlayerParameterCache.FindGachaInfo(data.GachaDo2No);
            if (gachaInfo != null)
            {
                int limitCount = data.GachaDo2LimitCnt - gachaInfo.GachaPlayCnt;
                if (limitCount > 0)
                {
                    return true;
                }
            }
        }
        return false;
    }
    /// <summary>
    /// Chooses one display record among those whose changeDate has passed and collects up to five
    /// of its detail pages, keeping those currently open and with plays left. With no display
    /// record the page list is left as it was.
    /// </summary>
    private void setParam()
    {
        DateTime now = ServerTime.GetDateTime;
        // The filter compares changeDate with DateTime.ToString() of the server time inside a
        // query string.
        string query = "changeDate <= " + now;
        var gachaDispList = SingletonBehaviour<Master>.Instance.FindEntity<GachaDispEntity>().FindCollection(query);
        if (gachaDispList.Count <= 0)
        {
            return;
        }


        GachaDispDetail detailEntity = gachaDispList[0];
        // In the GACHA and ASSETS_DOWNLOAD tutorial steps the record with GachaDispNo 1 is used,
        // the last one when several match.
        if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.GACHA) || SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.ASSETS_DOWNLOAD))
        {
            foreach (var item in gachaDispList)
            {
                if (item.GachaDispNo == 1)
                {
                    detailEntity = item;
                }
            }
        }
        else
        {
            // Otherwise the latest changeDate wins among records other than number 1; the first
            // record is the starting choice and is replaced only by a strictly later one, so on a
            // tie the earlier record in list order stays.
            DateTime latest = gachaDispList[0].ChangeDate;
            foreach (var item in gachaDispList)
            {
                if (item.GachaDispNo == 1)
                {
                    continue;
                }
                int ret = item.ChangeDate.CompareTo(latest);
                if (ret > 0)
                {
                    detailEntity = item;
                    latest = detailEntity.ChangeDate;
                }
            }
        }
        if (detailEntity == null)
        {
            return;
        }
        // The page list is rebuilt only once a record was found.
        m_gachaDataList.Clear();

        int gachaDetail1No = detailEntity.GachaDetail1No;
        if (gachaDetail1No > 0)
        {
            GachaDetailDetail gachaDetail = SingletonBehaviour<Master>.Instance.FindEntity<GachaDetailEntity>().Find(gachaDetail1No);
            if (gachaDetail != null)
            {
                // A page is added only when it is inside its date window and isSetGacha keeps it.
                if (isGachaLimit(gachaDetail) && isSetGacha(gachaDetail))
                {
                    m_gachaDataList.Add(gachaDetail);
                }
            }
        }
        int gachaDetail2No = detailEntity.GachaDetail2No;
        if (gachaDetail2No > 0)
        {
            GachaDetailDetail gachaDetail = SingletonBehaviour<Master>.Instance.FindEntity<GachaDetailEntity>().Find(gachaDetail2No);
            if (gachaDetail != null)
            {
                if (isGachaLimit(gachaDetail) && isSetGacha(gachaDetail))
                {
                    m_gachaDataList.Add(gachaDetail);
                }
            }
        }
        int gachaDetail3No = detailEntity.GachaDetail3No;
        if (gachaDetail3No > 0)
        {
            GachaDetailDetail gachaDetail = SingletonBehaviour<Master>.Instance.FindEntity<GachaDetailEntity>().Find(gachaDetail3No);
            if (gachaDetail != null)
            {
                if (isGachaLimit(gachaDetail) && isSetGacha(gachaDetail))
                {
                    m_gachaDataList.Add(gachaDetail);
                }
            }
        }
        int gachaDetail4No = detailEntity.GachaDetail4No;
        if (gachaDetail4No > 0)
        {
            GachaDetailDetail gachaDetail = SingletonBehaviour<Master>.Instance.FindEntity<GachaDetailEntity>().Find(gachaDetail4No);
            if (gachaDetail != null)
            {
                if (isGachaLimit(gachaDetail) && isSetGacha(gachaDetail))
                {
                    m_gachaDataList.Add(gachaDetail);
                }
            }
        }
        int gachaDetail5No = detailEntity.GachaDetail5No;
        if (gachaDetail5No > 0)
        {
            GachaDetailDetail gachaDetail = SingletonBehaviour<Master>.Instance.FindEntity<GachaDetailEntity>().Find(gachaDetail5No);
            if (gachaDetail != null)
            {
                if (isGachaLimit(gachaDetail) && isSetGacha(gachaDetail))
                {
                    m_gachaDataList.Add(gachaDetail);
                }
            }
        }
    }
    /// <summary>
    /// True when begin ≤ now ≤ end by server time, compared in seconds; false for null.
    /// </summary>
    private bool isGachaLimit(GachaDetailDetail detail)
    {
        if (detail == null)
        {
            return false;
        }

        DateTime now = ServerTime.GetDateTime;
        DateTime beginTime = detail.BeginDate;
        DateTime endTime = detail.EndDate;
        TimeSpan beginTs = beginTime - now;
        TimeSpan endTs = endTime - now;
        double beginTotal = beginTs.TotalSeconds;
        double endTotal = endTs.TotalSeconds;
        if (beginTotal > 0f || endTotal < 0f)
        {
            return false;
        }
        return true;
    }
    /// <summary>
    /// Binds one pick-up view to an entry; with no entries it hides that view.
    /// </summary>
    private void setPickUp(int pickUpObjIndex, int pickUpDataIndex)
    {
        if (m_pickUpDataList.Count <= 0)
        {
            m_pickUpObjectList[pickUpObjIndex].PickUpImage.SetActive(false);
            return;
        }
        PickUpData pickUpData = m_pickUpDataList[pickUpDataIndex];
        PickUpObject pickUpObject = m_pickUpObjectList[pickUpObjIndex];
        pickUpObject.SetParam(pickUpData, pickUpDataIndex);
    }
    /// <summary>
    /// Binds one page view to a page; with no pages it hides that view.
    /// </summary>
    private void setGacha(int gachaObjIndex, int gachaDataIndex)
    {
        if (m_gachaDataList.Count <= 0)
        {
            m_gachaObjectList[gachaObjIndex].GetGachaObj().SetActive(false);
            return;
        }
        GachaDetailDetail gachaData = m_gachaDataList[gachaDataIndex];
        GachaObject gachaObject = m_gachaObjectList[gachaObjIndex];
        gachaObject.SetParam(gachaData, gachaDataIndex);
    }

    /// <summary>
    /// Applies the loaded banner to the shared confirmation banner and raises m_isPopUpOK so
    /// GACHA_DO_POPUP_WAIT attaches it; a missing sprite or destroyed banner leaves the flag down
    /// and the alert without a banner.
    /// </summary>
    private void LoadEndDelegateBanner(LoadParameter _parameter)
    {
        GameObject gachaBanner = m_gachaBanner;
        Sprite sprite = _parameter.ResultObject as Sprite;
        if (sprite == null)
        {
            return;
        }
        if (gachaBanner == null)
        {
            return;
        }
        if (gachaBanner.Equals(null))
        {
            return;
        }

        gachaBanner.GetComponent<UnityEngine.UI.Image>().sprite = sprite;
        gachaBanner.SetActive(true);
        m_isPopUpOK = true;
    }

    private void reset()
    {

    }


    /// <summary>
    /// Raised when the confirmation banner sprite is ready; cleared when a draw is chosen and after
    /// the banner is attached.
    /// </summary>
    bool m_isPopUpOK = false;
    /// <summary>
    /// Static so OnClose works without an instance; Update clears it when it acts, and until then
    /// it persists across visits.
    /// </summary>
    private static bool m_CloseFlg = false;

    /// <summary>
    /// Requests closing from outside this scene; the next Update closes it.
    /// </summary>
    public static void OnClose()
    {
        m_CloseFlg = true;
    }
    /// <summary>
    /// End of the background slide: enables touch and starts the inner slide, whose end tells the
    /// menu that loading has finished.
    /// </summary>
    void subCallBack()
    {
        m_isInit = true;
        m_bgBase2.GetComponent<WindowAnimation>().PosStartAnimation(startCallBack, 0);
    }
    void startCallBack()
    {
        Menu.LoadEndCallback();
    }
    /// <summary>
    /// Writes the free text into the detail window; GACHA_DETAIL_WAIT sizes the panel to it.
    /// </summary>
    private void setGachaDetail(string detailtext)
    {
        GameObject gachaDetailText = m_gachaWindowImage.transform.FindChild("WindowImage/BaseImage/GachaDetailText").gameObject;
        gachaDetailText.GetComponent<UnityEngine.UI.Text>().text = detailtext;
    }
    /// <summary>
    /// Touch handler for the whole screen. It first ends drags (on release, when an overlay opens,
    /// or when the finger leaves a mask), then refuses new drags during draw and result states, and
    /// finally starts or continues one drag per carousel and one on the card-list window.
    /// </summary>
    void TouchFunc(TouchInfo _info)
    {
        if (m_isInit == false)
        {
            return;
        }

        // Any touch event during a pick-up drag restarts both idle timers.
        if (m_isTouchPickUp == true)
        {
            m_autoMoveTime = 0f;
            m_autoAnimeTime = 0f;
        }
        // Release, an alert, a character detail or an open window cancels both carousel drags; in
        // the lobby state updateScroll then snaps the views.
        if (_info.TouchType == TouchEventType.Up || CommonAlert.CheckEnable() || PRIROVEL.CharaDetail.CharaDetail.CheckEnable() || m_isWindow)
        {
            m_isTouchGacha = false;
            m_isTouchPickUp = false;
            m_isMovePickUp = false;
        }
        // A pick-up drag also ends when CheackTouch with TouchEventType.None reports a hit on the
        // mask.
        if (m_isTouchPickUp)
        {
            if (m_pickUpMask.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.None))
            {
                m_isTouchPickUp = false;
                m_isMovePickUp = false;
            }
        }
        if (m_isTouchGacha)
        {
            if (m_gachaPageMask.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.None))
            {
                m_isTouchGacha = false;
            }
        }
        if (m_isTouchWindow)
        {
            if (m_gachaWindowBaseImage2.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.None) || _info.TouchType == TouchEventType.Up)
            {
                m_isTouchWindow = false;
            }
        }

        // A move that CheackTouch no longer places on the mask ends the drag.
        if (m_isTouchPickUp)
        {
            if (_info.TouchType == TouchEventType.Moved && m_pickUpMask.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Moved) == false)
            {
                m_isTouchPickUp = false;
            }
        }
        if (m_isTouchGacha)
        {
            if (_info.TouchType == TouchEventType.Moved && m_gachaPageMask.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Moved) == false)
            {
                m_isTouchGacha = false;
            }
        }

        // From GACHA_DO_RECEST_INIT to GACHA_CHANGE_MANY_DETAIL_INIT no drag starts or moves; this
        // depends on the enum order.
        if (m_step >= GACHA_STEP.GACHA_DO_RECEST_INIT && m_step <= GACHA_STEP.GACHA_CHANGE_MANY_DETAIL_INIT)
        {
            return;
        }
        // Pick-up drag only with two or more entries. It begins on a touch that starts on the
        // mask; afterwards each move or stationary event puts the view at its start x plus the
        // finger offset, so start 0 and a finger 40 to the right give x = 40.
        if (m_pickUpDataList.Count > 1)
        {
            PickUpObject pr = m_pickUpObjectList[m_pickUpObjectIndex];
            if (m_isTouchPickUp == false)
            {
                if (m_pickUpMask.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Began))
                {
                    m_oldPosX = pr.GetPosX();
                    m_oldTouchPosX = _info.DevicePos.x;
                    m_isTouchPickUp = true;

                }
            }
            else
            {
                if (_info.TouchType == TouchEventType.Moved || _info.TouchType == TouchEventType.Stationary)
                {
                    float newPos = _info.DevicePos.x - m_oldTouchPosX;
                    // Offsets beyond ±10 mark the drag as a swipe; smaller ones still count as a
                    // tap.
                    if (newPos > changeTime || newPos < -10f)
                    {
                        m_isMovePickUp = true;
                    }
                    else
                    {
                        m_isMovePickUp = false;
                    }

                    pr.SetPosX(m_oldPosX + newPos);
                }
            }
        }
        // The page drag also uses the finger's x, and cannot pull past either end: on the last
        // page a leftward offset is clamped to 0, on the first page a rightward one.
        if (m_gachaDataList.Count > 1)
        {
            GachaObject pr = m_gachaObjectList[m_gachaObjectIndex];
            if (m_isTouchGacha == false)
            {
                if (m_gachaPageMask.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Began))
                {
                    m_oldPosY = pr.GetPosY();
                    m_oldTouchPosY = _info.DevicePos.x;
                    m_isTouchGacha = true;

                }
            }
            else
            {
                if (_info.TouchType == TouchEventType.Moved || _info.TouchType == TouchEventType.Stationary)
                {
                    float newPos = _info.DevicePos.x - m_oldTouchPosY;
                    if (m_gachaDataIndex >= m_gachaDataList.Count - 1)
                    {
                        if (newPos < 0f)
                        {
                            newPos = 0f;
                        }
                    }
                    else if (m_gachaDataIndex <= 0 && newPos > 0f)
                    {
                        newPos = 0f;
                    }
                    pr.SetPosY(m_oldPosY + newPos);
                }
            }
        }

        // Card-list scrolling is vertical: content y = start y + finger offset, clamped to at
        // least 0 and at most the content height minus (panel height + 50).
        if (m_isWindow)
        {
            if (m_isTouchWindow == false)
            {
                if (m_gachaWindowBaseImage2.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Began))
                {
                    m_oldWindowPosY = m_gachaWindowScroll2.GetComponent<RectTransform>().anchoredPosition.y;
                    m_oldWindowTouchPosY = _info.DevicePos.y;
                    m_isTouchWindow = true;

                }
            }
            else
            {
                if (_info.TouchType == TouchEventType.Moved || _info.TouchType == TouchEventType.Stationary)
                {
                    float newPos = _info.DevicePos.y - m_oldWindowTouchPosY;
                    Vector2 pos = m_gachaWindowScroll2.GetComponent<RectTransform>().anchoredPosition;
                    pos.y = m_oldWindowPosY + newPos;
                    float botLen = m_gachaWindowBaseImage2.GetComponent<RectTransform>().sizeDelta.y;
                    // With the cursor at -900 and a panel 400 high, maxPos = 900 - 450 = 450.
                    int maxPos = (m_gachaInfoAddY * -1) - ((int)botLen + 50);
                    if (pos.y < 0)
                    {
                        pos.y = 0;
                    }
                    else if (pos.y > maxPos)
                    {
                        pos.y = maxPos;
                    }
                    m_gachaWindowScroll2.GetComponent<RectTransform>().anchoredPosition = pos;
                }
            }
        }
    }

    /// <summary>
    /// Shows or hides the lobby: page carousel, dots and end-date label together, with the black
    /// overlay set the opposite way. The end-date label is scaled to 0 or 1 rather than
    /// deactivated, so the active state setIconGacha chose from the end date is kept.
    /// </summary>
    private void gachaView(bool value)
    {
        GameObject gachaBase = m_bgBase1.transform.FindChild("GachaBase").gameObject;
        gachaBase.SetActive(value);
        float scale = 0f;
        if (value)
        {
            scale = 1f;
        }
        GameObject limit = m_bgBase1.transform.FindChild("LimitImage").gameObject;
        limit.transform.localScale = new Vector2(scale, scale);
        GameObject gachaNumBase = m_bgBase1.transform.FindChild("GachaNumBase").gameObject;
        gachaNumBase.SetActive(value);
        GameObject imageBlack = m_bgBase1.transform.FindChild("ImageBlack").gameObject;
        imageBlack.SetActive(!value);
    }

    /// <summary>
    /// Leaves the screen: restores BGM and camera, notifies the menu, closes the movie, sort,
    /// detail and Store if open, re-enables map touch, ends the tutorial, unloads this tag's
    /// resources and the GachaMovie tag, and unloads the scene.
    /// </summary>
    private void onClose()
    {
        if (m_bgmId > 0)
        {
            SoundManager.Play("BGM_02", -1, 100, false, false);
            m_bgmId = 0;
        }
        if (mRenderTexture != null)
        {
            GameObject.Find("GameCamera").GetComponent<Camera>().targetTexture = null;
            m_gachaAnime.GetComponent<RawImage>().texture = null;
            mRenderTexture.Release();
            mRenderTexture = null;
        }
        Menu.SetBackVisilbe(false);
        CameraUtil.GameCameraInit();
        Menu.PopupCallback();
        Menu.GoEnd();
        Menu.SetEndFlg(false);
        if (m_gachaMovieClass)
        {
            m_gachaMovieClass.OnClose();
        }
        if (CommonSort.CheckEnable())
        {
            CommonSort.OnClose();
        }
        // The flash image may sit under DemoCanvas, outside this scene object, so it is destroyed
        // here explicitly.
        if (m_flashImage)
        {
            GameObject.Destroy(m_flashImage);
            m_flashImage = null;
        }
        MapTouchAgent tapAgent = SingletonBehaviour<MapTouchAgent>.Instance;
        if (tapAgent)
        {
            tapAgent.Valid(resourceTag);
        }
        if (m_charaDetail != null)
        {
            m_charaDetail.GetComponent<CharaDetailFrame>().OnClose();
        }
        if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("Store"))
        {
            Store.OnClose();
        }
        if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END))
        {
            Menu.SetInvalidTouchBlack(false);
        }
        // Tutorial end handling runs on every exit, whatever step the tutorial is at.
        SingletonBehaviour<Tutorial>.Instance.OnEnd();
        TextureCache.UnloadAll();
        SingletonBehaviour<ResourceManager>.Instance.Unload(resourceTag);
        SingletonBehaviour<ResourceManager>.Instance.Unload("GachaMovie");
        LoadIndicator.Instance.Hide(false);
        SingletonBehaviour<PFSceneManager>.Instance.UnloadScene(resourceTag);
    }

}
