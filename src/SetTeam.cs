/*
 * Runs the team-editing screen. Teams read from TeamCache are copied into m_teamDataList for
 * editing and into m_oldTeamDataList as an untouched baseline, and isChanged compares the two to
 * detect unsaved edits. Update drives a SETDECK_STEP state machine. It waits for the async
 * style-changer load and the window open animation, initialises data, pages and buttons, and then
 * moves between the main view, the member pickers, the name popup, the add-team popup and the save
 * request. Two TeamObject pages, each holding six MemberObject slots, trade places as the user
 * swipes between teams; TouchFunc handles swipes, slot taps, drag-swaps in formation mode and the
 * rotations queued by the style changer. Static fields carry the quest context from OpenFromQuest
 * and close requests from OnClose into the instance, and onClose tears everything down and unloads
 * the scene.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using PRIROVEL.Engine;
using GameRequest;
using PRIROVEL.BattleStatus;
using PRIROVEL.CharaDetail;

public class SetTeam : PFScene
{
  /// <summary>
  /// Rates at which Update advances m_flickTime and m_flickTime2 per second. PingPong over these
  /// gives blink periods of 2 s and about 1.43 s (2 / 1.4), so the slot tint and the style-match
  /// frame pulse out of step; m_flickTime also drives the style effect bobbing.
  /// </summary>
  private const float FLICK_SPEED = 1f;
  private const float FLICK_SPEED2 = 1.4f;

  /// <summary>
  /// One slot of a team. Serial is a card serial when positive, 0 for an empty slot and negative
  /// for the helper slot, which is how MemberObject.SetParam and the pickers read it. Edits only
  /// change Serial, so SlotNo goes back in the save request exactly as loaded.
  /// </summary>
  public class TeamMemberData
  {
    private long cardSerial;
    private int slotNo;

    public long Serial
    {
      get { return cardSerial; }
      set { cardSerial = value; }
    }

    public int SlotNo
    {
      get { return slotNo; }
      set { slotNo = value; }
    }
  }

  /// <summary>
  /// A team as edited on screen. An instance with TeamNo 0 and no members is the placeholder
  /// appended while the player is below the team limit; it renders as the add-team panel and is
  /// left out of the save request.
  /// </summary>
  public class TeamData
  {
    private int teamNo;
    private string name;
    private long leaderSerial;
    /// <summary>
    /// Index order is the on-screen slot order: 0–2 are the left column top to bottom, 3–5 the
    /// right column, and index 5 is read as the leader-skill source.
    /// </summary>
    private List<TeamMemberData> memberList = new List<TeamMemberData>();

    public int TeamNo
    {
      get { return teamNo; }
      set { teamNo = value; }
    }

    public string TeamName
    {
      get { return name; }
      set { name = value; }
    }

    public long LeaderSerial
    {
      get { return leaderSerial; }
      set { leaderSerial = value; }
    }

    public List<TeamMemberData> MemberList
    {
      get { return memberList; }
      set { memberList = value; }
    }
  }

  /// <summary>
  /// Which info panel every slot shows. setNextMode cycles STATUS → STYLE → BUFF → ACTION → STATUS,
  /// and MemberObject.Update slides the panels to match.
  /// </summary>
  private enum SETDECK_MODE
  {
    STATUS = 0,
    STYLE,
    BUFF,
    ACTION,
  }

  /// <summary>
  /// Steps of the Update state machine. NAME_OVER, CLOSE_POPUP, DECIDE_POPUP, API_WAIT and
  /// NG_WARD_WAIT have no case in Update, so the screen idles in them until an alert or request
  /// callback sets the next step.
  /// </summary>
  private enum SETDECK_STEP
  {
    INIT = 0,
    UPDATE,
    NAME_OVER,
    CLOSE_POPUP,
    MEMBER_INIT,
    MEMBER_UPDATE,
    ALL_MEMBER_INIT,
    ALL_MEMBER_UPDATE,
    NAME_WAIT,
    DECIDE_POPUP,
    API_WAIT,
    ADD_WAKU_INIT,
    ADD_WAKU_UPDATE,
    ADD_WAKU_DO_WAIT,
    NG_WARD_WAIT,
  }

  /// <summary>
  /// Tutorial progress: DEMO_START until the opening demo ends, DEMO_END while only slot 1 may be
  /// tapped, SELECTED after that member is picked, SELECTED_DEMO_END when the Go button is
  /// unlocked, and POPUP once Go is pressed. Choosing No in the save popup returns to
  /// SELECTED_DEMO_END.
  /// </summary>
  private enum TUTORIAL_STEP
  {
    NO_TUTORIAL = 0,
    DEMO_START,       // チュートリアル用デモ開始中
    DEMO_END,
    SELECTED,         // SetTeamMemberの選択後

    SELECTED_DEMO_END,
    POPUP,            // チュートリアル用のポップアップ開始
  };

  /// <summary>
  /// Set by the static OnClose from outside the scene. The UPDATE step and both picker steps react
  /// by running onEnd, INIT clears it, and onClose uses it to choose the plate value passed to
  /// Menu.
  /// </summary>
  private static bool m_CloseFlg;

  /// <summary>
  /// Quest context stored by OpenFromQuest before the scene starts. DataInit uses m_QuestSelectTeam
  /// as the initial team, and onClose hands all of these back to EpisodeList.
  /// </summary>
  private static string m_HelperFriendCode = string.Empty;
  private static bool m_isFromQuest;
  private static int m_LocationNo;
  private static int m_QuestNo;
  private static int m_QuestSelectTeam;
  private static EpisodeList.EPISODE_MODE m_EpisodeMode;

  /// <summary>
  /// Parallel lists with one entry per team plus an optional trailing placeholder. m_teamDataList
  /// is edited; m_oldTeamDataList keeps the loaded values so that isChanged can compare them index
  /// by index.
  /// </summary>
  private List<TeamData> m_teamDataList;
  private List<TeamData> m_oldTeamDataList;

  private string m_inputtedName = string.Empty;

  /// <summary>
  /// Static so that the nested MemberObject and TeamObject classes can read it without a reference
  /// to the scene.
  /// </summary>
  private static TUTORIAL_STEP m_tutorialStep;

  private SETDECK_STEP m_step;
  /// <summary>
  /// Step to return to when a retry is declined (noCall) or the close confirmation is declined
  /// (onPopupNo). onEnd stores the current step here before opening that confirmation.
  /// </summary>
  private SETDECK_STEP m_oldStep;
  private SETDECK_MODE m_mode;
  private bool m_isInit;
  /// <summary>
  /// Set when the async load of the style-changer prefab finishes. Update does nothing until it is
  /// true, which keeps the INIT step from running before that load has completed.
  /// </summary>
  private bool m_isLoadEnd;

  private GameObject m_window;

  private GameObject m_setTeamBase;
  private GameObject m_bgBase1;
  private GameObject m_bgBase2;

  private GameObject m_buttonClose;
  private GameObject m_formationButton;

  private GameObject m_setTeamMember;
  private GameObject m_slideImage;
  private GameObject m_moveImage;

  private GameObject m_teamNamePopup;
  /// <summary>
  /// DataInit creates exactly two page objects. The one at m_selectTeamObjIndex shows the selected
  /// team, and the other is filled with the neighbouring team while the user swipes.
  /// </summary>
  private List<TeamObject> m_teamObjectList;

  private List<GameObject> m_iconTeamSelectList;

  private List<GameObject> m_flinkObjectList;

  private bool m_isBack;
  private bool m_isDecide;

  /// <summary>
  /// Becomes true once the current page has been dragged more than 10 units off centre. It blocks
  /// slot taps, chara detail and the formation toggle until the next touch Began resets it.
  /// </summary>
  private bool m_isScrollMove;

  private bool m_isPosChangeMode;

  private bool m_isTouchBegin;

  /// <summary>
  /// Slot being dragged in formation mode, or -1 when no slot is dragged. It starts at 0, so the
  /// first touch Began calls SetFirstPosition(0) once before clearing it.
  /// </summary>
  private int m_dragIndex;

  /// <summary>
  /// Page X and touch X captured when a swipe starts. While dragging, the page sits at m_oldPosX
  /// plus the finger's travel since then.
  /// </summary>
  private float m_oldPosX;
  private float m_oldTouchPosX;

  /// <summary>
  /// m_selectTeamNo is the team number, m_selectTeamDataIndex is its position in m_teamDataList,
  /// and m_selectTeamObjIndex is the page object showing it. The swipe code and setIconTeamSelect
  /// keep the three in step.
  /// </summary>
  private int m_selectTeamNo;
  private int m_selectTeamDataIndex;
  private int m_selectTeamObjIndex;

  /// <summary>
  /// Slot index and serial captured when a slot is tapped, before the picker opens. The member
  /// steps use them to know which slot is being replaced, and reset both to 0 afterwards.
  /// </summary>
  private long m_setMemberSelectSerial;
  private int m_setMemberSelectIndex;

  private AreaAbility m_areaAbility;
  private TouchHandler m_touch;

  private float m_flickTime;
  private float m_flickTime2;

  private Color m_preColor;

  private TeamStyleChanger m_styleChanger;

  /// <summary>
  /// Widgets and cached stats for one of the six slots on a page. SetParam fills it from a
  /// TeamMemberData, SetAddParam adds the buff deltas, and Update animates the panels and the
  /// slot's return to its home position every frame.
  /// </summary>
  private class MemberObject
  {
    private GameObject m_charaImage;
    private GameObject m_charaFrame;

    private GameObject m_paramImage;
    private GameObject m_flinkImage;
    private GameObject m_touchImage;
    private GameObject m_plusImage;

    private GameObject m_charaStatus;
    private GameObject m_charaStyle;
    private GameObject m_charaBuff;
    private GameObject m_charaAction;

    private bool m_isFrameClick;

    private bool m_isMoveFlag;

    private bool m_isGoDetail;

    private bool m_isStyleMatch;

    private int m_index;

    /// <summary>
    /// Home anchored position of the slot under the team base. Drags and rotations move the image
    /// away, and Update eases it back here.
    /// </summary>
    private Vector2 m_firstPosition;

    /// <summary>
    /// Serial currently shown: positive for a card, 0 for empty, negative for the helper.
    /// GetFrameClick, GetGoDetail and GetSerial read it.
    /// </summary>
    private long m_serial;

    private Color m_flinkColor = Color.white;
    private int m_hp;
    private int m_atk;
    private int m_recover;
    private int m_addHp;
    private int m_addAtk;
    private int m_addRecover;

    public bool IsMoveFlag
    {
      get{ return m_isMoveFlag;}
      set{ m_isMoveFlag = value;}
    }

    public bool IsGoDetail
    {
      get{ return m_isGoDetail;}
      set{ m_isGoDetail = value;}
    }

    public bool IsStyleMatch
    {
      get{ return m_isStyleMatch;}
      set{ m_isStyleMatch = value;}
    }

    public Vector2 FirstPosition
    {
      get{ return m_firstPosition;}
      set{ m_firstPosition = value;}
    }

    public long Serial
    {
      get{ return m_serial;}
      set{ m_serial = value;}
    }

    public int HP
    {
      get{ return m_hp;}
      set{ m_hp = value;}
    }

    public int Atk
    {
      get{ return m_atk;}
      set{ m_atk = value;}
    }

    public int Recover
    {
      get{ return m_recover;}
      set{ m_recover = value;}
    }

    public int AddHP
    {
      get{ return m_addHp;}
      set{ m_addHp = value;}
    }

    public int AddAtk
    {
      get{ return m_addAtk;}
      set{ m_addAtk = value;}
    }

    public int AddRecover
    {
      get{ return m_addRecover;}
      set{ m_addRecover = value;}
    }

    public bool IsFrameClick
    {
      get{ return m_isFrameClick;}
      set{ m_isFrameClick = value;}
    }

    /// <summary>
    /// Instantiates the slot prefab under parent and caches its child objects. It hides all four
    /// info panels until the first Update picks one, and attaches a CharaFrame under
    /// ParamImage/CharaImageBase.
    /// </summary>
    public void Create(int index, GameObject parent)
    {
      UnityEngine.Object charaObj = SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Load("CharaImage", typeof(GameObject), "SetTeam");
      m_charaImage = UnityEngine.Object.Instantiate(charaObj) as GameObject;
      m_charaImage.transform.SetParent(parent.transform, false);

      m_charaImage.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

      Serial = 0;
      IsFrameClick = false;

      // Three rows per column: index / 3 picks the column and index % 3 picks the row. Index 0
      // gives (-150, 140), 2 gives (-150, -140), 3 gives (115, 140) and 5 gives (115, -140).
      FirstPosition = new Vector2(-150 + (265 * (index / 3 ) ), 140 - (140 *(index % 3)));

      m_charaImage.GetComponent<RectTransform>().anchoredPosition = FirstPosition;

      m_paramImage = m_charaImage.transform.FindChild("ParamImage").gameObject;
      m_flinkImage = m_charaImage.transform.FindChild("FlinkImage").gameObject;
      m_touchImage = m_charaImage.transform.FindChild("TouchImage").gameObject;

      m_charaStatus = m_charaImage.transform.FindChild("ParamImage/StatusMask/CharaStatus").gameObject;
      m_charaStyle = m_charaImage.transform.FindChild("ParamImage/StatusMask/CharaStyle").gameObject;
      m_charaBuff = m_charaImage.transform.FindChild("ParamImage/StatusMask/CharaBuff").gameObject;
      m_charaAction = m_charaImage.transform.FindChild("ParamImage/StatusMask/CharaAction").gameObject;
      m_plusImage = m_charaImage.transform.FindChild("BrankImage/PlusImage").gameObject;

      m_charaStatus.SetActive(false);
      m_charaStyle.SetActive(false);
      m_charaBuff.SetActive(false);
      m_charaAction.SetActive(false);

      UnityEngine.Object charaFrameObj = SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Load("CharaFrame", typeof(GameObject), "SetTeam");
      GameObject charaFrame = UnityEngine.Object.Instantiate(charaFrameObj) as GameObject;
      GameObject charaFrameParent = m_charaImage.transform.FindChild("ParamImage/CharaImageBase").gameObject;
      charaFrame.transform.SetParent(charaFrameParent.transform);
      charaFrame.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;
      m_charaFrame = charaFrame;
    }

    /// <summary>
    /// Shows one member. The sign of memberData.Serial picks one of three layouts: card, empty slot
    /// or helper. Stats are cached in HP, Atk and Recover for the page totals, and the Add values
    /// are reset so that SetAddParam can fill them afterwards.
    /// </summary>
    public void SetParam(int index, int teamNo,TeamMemberData memberData, long leaderSerial, AreaAbility areaAbility)
    {
      m_index = index;
      AddHP = 0;
      AddAtk = 0;
      AddRecover = 0;

      if(memberData.Serial > 0)
      {
        m_charaFrame.SetActive(true);

        GameObject helper = m_charaImage.transform.FindChild("HelperImage").gameObject;
        helper.SetActive(false);

        GameObject param = m_charaImage.transform.FindChild("ParamImage").gameObject;
        param.SetActive(true);

        GameObject brank = m_charaImage.transform.FindChild("BrankImage").gameObject;
        brank.SetActive(false);

        GameObject name = m_charaImage.transform.FindChild("NameImage").gameObject;
        name.SetActive(true);

        long serial = memberData.Serial;
        CardClass cardData = CardCache.Find(serial);
        CardDetail card = Master.Instance.FindEntity<CardEntity>().Find(cardData.ItemNo);

        // Serial still holds the previously shown value here. The CharaFrame is therefore
        // configured and given its long-press listener only when the slot now shows a different
        // card. A long press sets IsGoDetail, which TeamObject.GetGoDetail later reports.
        if (serial != Serial)
        {
          // 情報を設定
          string name2 = "team" + teamNo.ToString();

          m_charaFrame.GetComponent<CharaFrame>().SetParam(index, serial, name2);
          m_charaFrame.GetComponent<CharaFrame>().SetStatusFromSerial(serial);
          m_charaFrame.GetComponent<CharaFrame>().onLongPress.AddListener(() =>
          {
            IsGoDetail = true;
          });
          m_charaFrame.GetComponent<CharaFrame>().EnableLongPress(true);
        }

        GameObject nameText = name.transform.FindChild("Text").gameObject;
        nameText.GetComponent<UnityEngine.UI.Text>().text = card.Name;

        GameObject hpNumText = param.transform.FindChild("StatusMask/CharaStatus/HPNumText").gameObject;
        // Displayed HP is base plus limit-break plus the area bonus for the card's force. For
        // example, Hp 1200, LimitBreakHp 100 and an area bonus of 50 give 1350. Atk and Recover
        // below are built the same way.
        HP = cardData.Hp + cardData.LimitBreakHp;

        HP += areaAbility.GetHpUp(card.ForceNo);
        hpNumText.GetComponent<UnityEngine.UI.Text>().text = "体力:" + HP.ToString();

        GameObject hpAddText = param.transform.FindChild("StatusMask/CharaStatus/HPAddText").gameObject;
        hpAddText.SetActive(false);
        
        GameObject atkNumText = param.transform.FindChild("StatusMask/CharaStatus/AtkNumText").gameObject;
        Atk = cardData.Atk + cardData.LimitBreakAtk;

        Atk += areaAbility.GetAttackUp(card.ForceNo);
        atkNumText.GetComponent<UnityEngine.UI.Text>().text = "攻撃:" + Atk.ToString();
        
        GameObject atkAddText = param.transform.FindChild("StatusMask/CharaStatus/AtkAddText").gameObject;
        atkAddText.SetActive(false);

        GameObject recoverNumText = param.transform.FindChild("StatusMask/CharaStatus/RecoverNumText").gameObject;
        Recover = cardData.Recover + cardData.LimitBreakRecover;

        Recover += areaAbility.GetRecoverUp(card.ForceNo);
        recoverNumText.GetComponent<UnityEngine.UI.Text>().text = "回復:" + Recover.ToString();
        
        GameObject recoverAddText = param.transform.FindChild("StatusMask/CharaStatus/RecoverAddText").gameObject;
        recoverAddText.SetActive(false);

        int style1No = cardData.Style1No;
        CharaStyleDetail style1Def = Master.Instance.FindEntity<CharaStyleEntity>().Find(style1No);

        GameObject style1NameText = param.transform.FindChild("StatusMask/CharaStyle/Style1NameText").gameObject;
        GameObject style1LvText = param.transform.FindChild("StatusMask/CharaStyle/Style1LvText").gameObject;

        // A style number with no master entry hides both labels for that style.
        if(style1Def != null)
        {
          style1NameText.SetActive(true);
          style1NameText.GetComponent<UnityEngine.UI.Text>().text = style1Def.Name;
          style1LvText.GetComponent<UnityEngine.UI.Text>().text = "Lv" + cardData.Style1Lv.ToString();
        }
        else
        {
          style1NameText.SetActive(false);
          style1LvText.SetActive(false);
        }

        int style2No = cardData.Style2No;
        CharaStyleDetail style2Def = Master.Instance.FindEntity<CharaStyleEntity>().Find(style2No);

        GameObject style2NameText = param.transform.FindChild("StatusMask/CharaStyle/Style2NameText").gameObject;
        GameObject style2LvText = param.transform.FindChild("StatusMask/CharaStyle/Style2LvText").gameObject;

        if(style2Def != null)
        {
          style2NameText.SetActive(true);
          style2NameText.GetComponent<UnityEngine.UI.Text>().text = style2Def.Name;
          style2LvText.GetComponent<UnityEngine.UI.Text>().text = "Lv" + cardData.Style2Lv.ToString();
        }
        else
        {
          style2NameText.SetActive(false);
          style2LvText.SetActive(false);
        }

        GameObject actionKindText = param.transform.FindChild("StatusMask/CharaAction/ActionKindText").gameObject;
        GameObject actionNameText = param.transform.FindChild("StatusMask/CharaAction/ActionNameText").gameObject;

        // Slots 0–2 (left column) show the back action from AttackNo2, and slots 3–5 (right
        // column) show the front action from AttackNo1.
        if(index <= 2)
        {
          actionKindText.GetComponent<UnityEngine.UI.Text>().text = LocalizedString.Get("backAction");
          AttackDetail attackDetail = Master.Instance.FindEntity<AttackEntity>().Find(card.AttackNo2);

          if(attackDetail != null)
          {
            actionNameText.SetActive(true);
            actionNameText.GetComponent<UnityEngine.UI.Text>().text = attackDetail.Name;
          }
          else
          {
            actionNameText.SetActive(false);
          }
        }
        else
        {
          actionKindText.GetComponent<UnityEngine.UI.Text>().text = LocalizedString.Get("frontAction");
          AttackDetail attackDetail = Master.Instance.FindEntity<AttackEntity>().Find(card.AttackNo1);

          if(attackDetail != null)
          {
            actionNameText.SetActive(true);
            actionNameText.GetComponent<UnityEngine.UI.Text>().text = attackDetail.Name;
          }
          else
          {
            actionNameText.SetActive(false);
          }
        }

        // Taps on the frame and on the info panel both mark the slot as clicked. While the slot is
        // in move mode the tap is ignored, so dragging in formation mode does not open the picker.
        m_charaFrame.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
          {
            if(IsMoveFlag)
            {
              return;
            }
            IsFrameClick = true;
        });

        m_paramImage.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
          {
            if(IsMoveFlag)
            {
              return;
            }
            IsFrameClick = true;
        });

        GameObject favImage = m_charaImage.transform.FindChild("FavImage").gameObject;

        // The favourite mark shows on the slot whose serial equals the team's leader serial.
        if(leaderSerial == serial)
        {
          favImage.SetActive(true);
        }
        else
        {
          favImage.SetActive(false);
        }
      }
      else if(memberData.Serial == 0)
      {
        // Empty slot: frame, stats and name are hidden, and the blank image with its plus icon is
        // shown. Its button marks the slot clicked so the picker can fill it, and the stats are
        // zeroed so the page totals ignore it.
        m_charaFrame.SetActive(false);

        GameObject helper = m_charaImage.transform.FindChild("HelperImage").gameObject;
        helper.SetActive(false);

        GameObject param = m_charaImage.transform.FindChild("ParamImage").gameObject;
        param.SetActive(false);

        GameObject brank = m_charaImage.transform.FindChild("BrankImage").gameObject;
        brank.SetActive(true);

        GameObject name = m_charaImage.transform.FindChild("NameImage").gameObject;
        name.SetActive(false);

        HP = 0;
        Atk = 0;
        Recover = 0;
        AddHP = 0;
        AddAtk = 0;
        AddRecover = 0;

        GameObject brankButton = m_charaImage.transform.FindChild("BrankImage").gameObject;
        brankButton.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
          {
            if(IsMoveFlag)
            {
              return;
            }
            IsFrameClick = true;
        });

        GameObject favImage = m_charaImage.transform.FindChild("FavImage").gameObject;
        favImage.SetActive(false);
      }
      else
      {
        // A negative serial is the helper slot. The helper image and placeholder dashes replace
        // the card data, and all stats are zero. No click listener is added here, and
        // GetFrameClick returns -1 for this slot.
        m_charaFrame.SetActive(false);

        GameObject helper = m_charaImage.transform.FindChild("HelperImage").gameObject;
        helper.SetActive(true);

        GameObject param = m_charaImage.transform.FindChild("ParamImage").gameObject;
        param.SetActive(true);

        GameObject brank = m_charaImage.transform.FindChild("BrankImage").gameObject;
        brank.SetActive(false);

        GameObject name = m_charaImage.transform.FindChild("NameImage").gameObject;
        name.SetActive(true);

        GameObject nameText = name.transform.FindChild("Text").gameObject;
        nameText.GetComponent<UnityEngine.UI.Text>().text = "------";

        GameObject actionKindText = param.transform.FindChild("StatusMask/CharaAction/ActionKindText").gameObject;
        GameObject actionNameText = param.transform.FindChild("StatusMask/CharaAction/ActionNameText").gameObject;

        actionKindText.GetComponent<UnityEngine.UI.Text>().text = "なし";
        actionNameText.GetComponent<UnityEngine.UI.Text>().text = string.Empty;

        GameObject hpNumText = param.transform.FindChild("StatusMask/CharaStatus/HPNumText").gameObject;
        hpNumText.GetComponent<UnityEngine.UI.Text>().text = "体力:-";

        GameObject hpAddText = param.transform.FindChild("StatusMask/CharaStatus/HPAddText").gameObject;
        hpAddText.SetActive(false);
        
        GameObject atkNumText = param.transform.FindChild("StatusMask/CharaStatus/AtkNumText").gameObject;
        atkNumText.GetComponent<UnityEngine.UI.Text>().text = "攻撃:-";
        
        GameObject atkAddText = param.transform.FindChild("StatusMask/CharaStatus/AtkAddText").gameObject;
        atkAddText.SetActive(false);

        GameObject recoverNumText = param.transform.FindChild("StatusMask/CharaStatus/RecoverNumText").gameObject;
        recoverNumText.GetComponent<UnityEngine.UI.Text>().text = "回復:-";
        
        GameObject recoverAddText = param.transform.FindChild("StatusMask/CharaStatus/RecoverAddText").gameObject;
        recoverAddText.SetActive(false);

        GameObject style1NameText = param.transform.FindChild("StatusMask/CharaStyle/Style1NameText").gameObject;
        GameObject style1LvText = param.transform.FindChild("StatusMask/CharaStyle/Style1LvText").gameObject;

        style1NameText.GetComponent<UnityEngine.UI.Text>().text = "なし";
        style1LvText.GetComponent<UnityEngine.UI.Text>().text = string.Empty;

        GameObject style2NameText = param.transform.FindChild("StatusMask/CharaStyle/Style2NameText").gameObject;
        GameObject style2LvText = param.transform.FindChild("StatusMask/CharaStyle/Style2LvText").gameObject;

        style2NameText.GetComponent<UnityEngine.UI.Text>().text = string.Empty;
        style2LvText.GetComponent<UnityEngine.UI.Text>().text = string.Empty;

        HP = 0;
        Atk = 0;
        Recover = 0;
        AddHP = 0;
        AddAtk = 0;
        AddRecover = 0;

        GameObject favImage = m_charaImage.transform.FindChild("FavImage").gameObject;
        favImage.SetActive(false);
      }

      // Stored last, so the change check above compares against the previously shown serial on the
      // next call.
      Serial = memberData.Serial;
    }

    /// <summary>
    /// Turns buff rates into absolute deltas of the cached stats and shows them, then lists the
    /// buff texts under CharaBuff. A rate of 0 hides the delta label; a nonzero rate whose result
    /// truncates to 0 shows an empty label.
    /// </summary>
    public void SetAddParam(float addHP, float addAtk, float addRecover, List<string> textList)
    {
      GameObject param = m_charaImage.transform.FindChild("ParamImage").gameObject;
      GameObject hpAddText = param.transform.FindChild("StatusMask/CharaStatus/HPAddText").gameObject;

      if(addHP != 0)
      {
        hpAddText.SetActive(true);
        // Rate times stat, truncated toward zero. HP 1350 with rate 0.1 gives 135, shown green as
        // +135; rate -0.05 gives -67 (from -67.5), shown red.
        int add = (int)((float)HP * addHP);
        AddHP = add;
        
        if(add > 0)
        {
          hpAddText.GetComponent<UnityEngine.UI.Text>().color = Color.green;
          hpAddText.GetComponent<UnityEngine.UI.Text>().text = "+" + add.ToString();
        }
        else if(add < 0)
        {
          hpAddText.GetComponent<UnityEngine.UI.Text>().color = Color.red;
          hpAddText.GetComponent<UnityEngine.UI.Text>().text = add.ToString();
        }
        else
        {
          hpAddText.GetComponent<UnityEngine.UI.Text>().text = string.Empty;
        }
      }
      else
      {
        hpAddText.SetActive(false);
      }

      GameObject atkAddText = param.transform.FindChild("StatusMask/CharaStatus/AtkAddText").gameObject;

      if(addAtk != 0)
      {
        atkAddText.SetActive(true);
        int add = (int)((float)Atk * addAtk);
        AddAtk = add;

        if(add > 0)
        {
          atkAddText.GetComponent<UnityEngine.UI.Text>().color = Color.green;
          atkAddText.GetComponent<UnityEngine.UI.Text>().text = "+" + add.ToString();
        }
        else if(add < 0)
        {
          atkAddText.GetComponent<UnityEngine.UI.Text>().color = Color.red;
          atkAddText.GetComponent<UnityEngine.UI.Text>().text = add.ToString();
        }
        else
        {
          atkAddText.GetComponent<UnityEngine.UI.Text>().text = string.Empty;
        }
      }
      else
      {
        atkAddText.SetActive(false);
      }

      GameObject recoverAddText = param.transform.FindChild("StatusMask/CharaStatus/RecoverAddText").gameObject;

      if(addRecover != 0)
      {
        recoverAddText.SetActive(true);

        int add = (int)((float)Recover * addRecover);
        AddRecover = add;
        
        if(add > 0)
        {
          recoverAddText.GetComponent<UnityEngine.UI.Text>().color = Color.green;
          recoverAddText.GetComponent<UnityEngine.UI.Text>().text = "+" + add.ToString();
        }
        else if(add < 0)
        {
          recoverAddText.GetComponent<UnityEngine.UI.Text>().color = Color.red;
          recoverAddText.GetComponent<UnityEngine.UI.Text>().text = add.ToString();
        }
        else
        {
          recoverAddText.GetComponent<UnityEngine.UI.Text>().text = string.Empty;
        }
      }
      else
      {
        recoverAddText.SetActive(false);
      }

      GameObject buff1Text = param.transform.FindChild("StatusMask/CharaBuff/Buff1Text").gameObject;
      buff1Text.SetActive(false);

      GameObject buff2Text = param.transform.FindChild("StatusMask/CharaBuff/Buff2Text").gameObject;
      buff2Text.SetActive(false);

      GameObject buff3Text = param.transform.FindChild("StatusMask/CharaBuff/Buff3Text").gameObject;
      buff3Text.SetActive(false);

      GameObject buff4Text = param.transform.FindChild("StatusMask/CharaBuff/Buff4Text").gameObject;
      buff4Text.SetActive(false);

      // With no buffs, the first label shows the "none" text and the other three stay hidden.
      if (textList.Count == 0)
      {
        buff1Text.SetActive(true);
        buff1Text.GetComponent<UnityEngine.UI.Text>().text = "なし";
        return;
      }

      // Text number i goes to the child named Buff(i+1)Text, in list order.
      int index = 0;
      foreach(string text in textList)
      {
        GameObject buffText = param.transform.FindChild("StatusMask/CharaBuff/Buff" + (index + 1) + "Text").gameObject;
        buffText.SetActive(true);
        buffText.GetComponent<UnityEngine.UI.Text>().text = text;

        ++index;
      }
    }

    /// <summary>
    /// Per-frame animation for one slot: the tutorial finger on slot 1, sliding of the info panels
    /// for the current mode, easing the slot back to FirstPosition when it is not in move mode, and
    /// the style-match selection frame.
    /// </summary>
    public void Update(SETDECK_MODE mode)
    {
      if (m_tutorialStep == TUTORIAL_STEP.DEMO_END  && !SingletonBehaviour<Tutorial>.Instance.IsFingerAnime()
        && m_index == 1) //2人目のキャラの部分に指アニメーション
      {
        SingletonBehaviour<Tutorial>.Instance.SetTapFingerAnime(m_charaImage
                                                                , new Vector3(0f, 0f, -1f)
                                                                , "SetTeam", 0f, 0);

      }

      GameObject objStatus = null;
      GameObject objAction = null;
      GameObject objStyle = null;

      // Each case names three panels. objStatus is the panel for the current mode, objAction is
      // the panel of the mode before it in the setNextMode cycle, and objStyle is the panel of the
      // mode after it, which is hidden. The fourth panel is deactivated.
      switch(mode)
      {
        case SETDECK_MODE.STATUS:
          m_charaStatus.SetActive(true);
          objStatus = m_charaStatus;
          objAction = m_charaAction;
          objStyle = m_charaStyle;

          m_charaStyle.SetActive(false);
          m_charaBuff.SetActive(false);
        break;
        case SETDECK_MODE.STYLE:
          m_charaStyle.SetActive(true);
          objStatus = m_charaStyle;
          objAction = m_charaStatus;
          objStyle = m_charaBuff;

          m_charaBuff.SetActive(false);
          m_charaAction.SetActive(false);

        break;
        case SETDECK_MODE.BUFF:
          m_charaBuff.SetActive(true);
          objStatus = m_charaBuff;
          objAction = m_charaStyle;
          objStyle = m_charaAction;

          m_charaStatus.SetActive(false);
          m_charaAction.SetActive(false);
        break;
        case SETDECK_MODE.ACTION:
          m_charaAction.SetActive(true);
          objStatus = m_charaAction;
          objAction = m_charaBuff;
          objStyle = m_charaStatus;

          m_charaStatus.SetActive(false);
          m_charaStyle.SetActive(false);
        break;
      }

      // The current panel slides left at 1000 units per second and stops at x 0, and the previous
      // panel slides on to x -130. At 60 fps that is about 17 units per frame, so a 130-unit move
      // takes about 8 frames.
      if (objStatus != null)
      {
        Vector2 posStatus = objStatus.GetComponent<RectTransform>().anchoredPosition;

        if(posStatus.x >= 0)
        {
          posStatus.x -= Time.deltaTime * 1000f;

          if(posStatus.x < 0)
          {
            posStatus.x = 0;
          }
          objStatus.GetComponent<RectTransform>().anchoredPosition = posStatus;
        }
      }

      if (objAction != null)
      {
        Vector2 posAction = objAction.GetComponent<RectTransform>().anchoredPosition;

        if(posAction.x >= -130)
        {
          posAction.x -= Time.deltaTime * 1000f;

          if(posAction.x < -130)
          {
            posAction.x = -130;
          }
          objAction.GetComponent<RectTransform>().anchoredPosition = posAction;
        }
      }

      // The next panel is parked at x 130. After setNextMode it starts from there and slides in
      // while the old panel slides out to -130.
      if (objStyle != null)
      {
        Vector2 posStyle = objStyle.GetComponent<RectTransform>().anchoredPosition;
        posStyle.x = 130;
        objStyle.GetComponent<RectTransform>().anchoredPosition = posStyle;
      }

      // Eases the slot back to its home position. The offset from FirstPosition shrinks by 2000
      // units per second in x and 1300 in y and is clamped at 0, so a rotation offset of (0, -150)
      // closes in about 0.12 s.
      if(!IsMoveFlag)
      {
        Vector2 currentPosition = m_charaImage.GetComponent<RectTransform>().anchoredPosition;
        currentPosition.x -= FirstPosition.x;
        currentPosition.y -= FirstPosition.y;

        if(currentPosition.x > 0)
        {
          currentPosition.x -= Time.deltaTime * 2000f;
          
          if(currentPosition.x < 0)
          {
            currentPosition.x = 0;
          }
        }
        else if(currentPosition.x < 0)
        {
          currentPosition.x += Time.deltaTime * 2000f;
          if(currentPosition.x > 0)
          {
            currentPosition.x = 0;
          }
        }

        if(currentPosition.y > 0)
        {
          currentPosition.y -= Time.deltaTime * 1300f;
          if(currentPosition.y < 0)
          {
            currentPosition.y = 0;
          }
        }
        else if(currentPosition.y < 0)
        {
          currentPosition.y += Time.deltaTime * 1300f;

          if(currentPosition.y > 0)
          {
            currentPosition.y = 0;
          }
        }
        m_charaImage.GetComponent<RectTransform>().anchoredPosition = FirstPosition + currentPosition;
      }

      // Moving slots drop the selection frame. Otherwise, slots whose style matches the
      // leader-skill slot get a frame tinted with the second blink colour.
      if (IsMoveFlag)
      {
        m_charaFrame.GetComponent<CharaFrame>().DeleteSelect();
      }
      else if(IsStyleMatch)
      {
        m_charaFrame.GetComponent<CharaFrame>().SetSelect(0, m_flinkColor);
      }
      else
      {
        m_charaFrame.GetComponent<CharaFrame>().DeleteSelect();
      }
    }

    /// <summary>
    /// Applies the shared blink colours: the flink overlay at half the alpha of preColor, and the
    /// plus icon in preColor unless the slot is in move mode. preColor2 is saved for the selection
    /// frame drawn in Update.
    /// </summary>
    public void UpdateFlink(Color preColor, Color preColor2)
    {
      Color colorBase = preColor;
      colorBase.a = colorBase.a * 0.5f;
      m_flinkImage.GetComponent<UnityEngine.UI.Image>().color = colorBase;

      if(!IsMoveFlag)
      {
        m_plusImage.GetComponent<UnityEngine.UI.Image>().color = preColor;
      }
      else
      {
        m_plusImage.GetComponent<UnityEngine.UI.Image>().color = Color.white;
      }

      m_flinkColor = preColor2;
    }

    /// <summary>
    /// Move mode for formation editing. It shows the flink overlay and, through IsMoveFlag, makes
    /// taps ignored and lets IsTouchAll report this slot.
    /// </summary>
    public void SetFlink(bool value)
    {
      m_flinkImage.SetActive(value);
      IsMoveFlag = value;
    }

    /// <summary>
    /// Reparents the image back under the team object at its home position. This undoes the move to
    /// AlertCanvas made when a drag starts.
    /// </summary>
    public void SetFirstPosition(GameObject teamObject)
    {
      m_charaImage.transform.SetParent(teamObject.transform);
      m_charaImage.GetComponent<RectTransform>().anchoredPosition = FirstPosition;
    }

    /// <summary>
    /// Hit-test used for drag pickup and drop. It reports a touch only while the slot is in move
    /// mode.
    /// </summary>
    public bool IsTouchAll(TouchInfo _info, TouchEventType type)
    {
      if(m_isMoveFlag && m_touchImage.GetComponent<TouchImage>().CheackTouch(_info, type))
      {
        return true;
      }
      return false;
    }

    public GameObject GetCharaObject()
    {
      return m_charaImage;
    }
  }

  /// <summary>
  /// One page showing a whole team: the header, six MemberObject slots, the style effect image and,
  /// for the placeholder team, the add-team panel. Its buttons only raise flags (IsNameChangeFlg,
  /// IsGoBrank) that SetTeam.Update consumes.
  /// </summary>
  private class TeamObject : UnityEngine.Object
  {
    private bool m_isBrank;
    private bool m_isNameChangeFlg;

    private int m_teamNo;

    private bool m_isMoveFlag;
    private bool m_isRightTurnFlag;
    private bool m_isLeftTurnFlag;

    private GameObject m_teamObject;
    private GameObject m_teamBase;
    private GameObject m_teamBrank;

    private GameObject m_styleEffectImage;

    private List<MemberObject> m_MemberObjectList;
    /// <summary>
    /// Base Y of the style effect image, captured at Create. Update(float) bobs the image around
    /// this value.
    /// </summary>
    private float m_styleEffectY;

    private bool m_isGoBrank;

    public bool IsBrank
    {
      get{ return m_isBrank;  }
      set{ m_isBrank = value; }
    }

    public bool IsNameChangeFlg
    {
      get{ return m_isNameChangeFlg;  }
      set{ m_isNameChangeFlg = value; }
    }

    public int TeamNo
    {
      get{ return m_teamNo;  }
      set{ m_teamNo = value; }
    }

    public bool IsMoveFlag
    {
      get{ return m_isMoveFlag;  }
      set{ m_isMoveFlag = value; }
    }

    public bool IsRightTurnFlag
    {
      get{ return m_isRightTurnFlag;  }
      set{ m_isRightTurnFlag = value; }
    }

    public bool IsLeftTurnFlag
    {
      get{ return m_isLeftTurnFlag;  }
      set{ m_isLeftTurnFlag = value; }
    }

    public bool IsGoBrank
    {
      get{ return m_isGoBrank;  }
      set{ m_isGoBrank = value; }
    }

    /// <summary>
    /// Builds the page from the TeamObject prefab with both the team base and the add panel hidden.
    /// It wires the name and add buttons, attaches an item frame for the add cost and creates the
    /// six slots. TeamNo starts at -1, so the first comparison against any real team number or the
    /// placeholder's 0 reports a difference.
    /// </summary>
    public void Create(GameObject parent)
    {
      m_teamNo = -1;

      UnityEngine.Object obj = SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Load("TeamObject", typeof(GameObject), "SetTeam");
      m_teamObject    = UnityEngine.Object.Instantiate(obj) as GameObject;
      m_teamObject.transform.SetParent(parent.transform, false);
      m_teamObject.GetComponent<RectTransform>().anchoredPosition = Vector2.zero;

      m_teamBase      = m_teamObject.transform.FindChild("TeamBase").gameObject;
      m_teamBase.SetActive(false);

      m_teamBrank     = m_teamObject.transform.FindChild("TeamBrank").gameObject;
      m_teamBrank.SetActive(false);
      
      m_styleEffectImage = m_teamObject.transform.FindChild("StyleEffectImage").gameObject;
      
      Vector2 pos = m_styleEffectImage.GetComponent<RectTransform>().anchoredPosition;
      m_styleEffectY = pos.y;

      m_styleEffectImage.SetActive(false);

      m_isNameChangeFlg = false;
      GameObject nameButtonObject = m_teamBase.transform.FindChild("TeamStatusBase/NameButtonBase/Button").gameObject;
      // A press while CharaDetail is open clears the flag instead of setting it. The select sound
      // plays only on the press that raises the flag, not on repeat presses before Update consumes
      // it.
      nameButtonObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
        {
          if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
          {
            m_isNameChangeFlg = false;
            return;
          }

          if (m_isNameChangeFlg == false)
          {
            SoundManager.Play((int)SoundEnums.CommonSe.SELECT, -1);
          }

          m_isNameChangeFlg = true;
        });

      GameObject brankImage = m_teamObject.transform.FindChild("TeamBrank/AddObject/JemImage").gameObject;
      
      obj = SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Load("ItemFrame", typeof(GameObject), "SetTeam");
      GameObject jem = UnityEngine.Object.Instantiate(obj) as GameObject;
      jem.transform.SetParent(brankImage.transform);
      jem.transform.localPosition = Vector3.zero;
      jem.transform.localScale = new Vector3(0.5f, 0.5f, 1);

      jem.GetComponent<ItemFrame>().SetItem((int)SHOP_ITEM.AddTeamDia, "SetTeam");
      
      GameObject addBrank = m_teamObject.transform.FindChild("TeamBrank/AddObject/AddButton").gameObject;
      // Same pattern as the name button: raises IsGoBrank so that Update starts the add-team
      // popup, and is ignored while CharaDetail is open.
      addBrank.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
      {
        if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
        {
          IsGoBrank = false;
          return;
        }
        if (IsGoBrank == false)
        {
          SoundManager.Play((int)SoundEnums.CommonSe.SELECT, -1);
        }

        IsGoBrank = true;
      });

      m_MemberObjectList = new List<MemberObject>();
      // Six slots, indices 0–5, matching the member order of TeamData.MemberList.
      for(int ii = 0; ii < 6 ; ii++)
      {
        MemberObject memberObj = new MemberObject();

        memberObj.Create(ii, m_teamBase);
        m_MemberObjectList.Add(memberObj);
      }

      // During the tutorial the rename button is created disabled.
      if(m_tutorialStep != TUTORIAL_STEP.NO_TUTORIAL )
      {
        nameButtonObject.GetComponent<UnityEngine.UI.Button>().interactable = false;
      }
    }

    /// <summary>
    /// Queues one rotation for TouchFunc. It is refused while the page is in formation mode or
    /// while the opposite rotation is still pending, so at most one direction is queued at a time.
    /// </summary>
    public void OnRightTurnFlag()
    {
      if(m_isMoveFlag)
      {
        return;
      }
      if(IsLeftTurnFlag)
      {
        return;
      }

      IsRightTurnFlag = true;
    }

    public void OnLeftTurnFlag()
    {
      if(m_isMoveFlag)
      {
        return;
      }
      if(IsRightTurnFlag)
      {
        return;
      }

      IsLeftTurnFlag = true;
    }

    public void Destroy()
    {
      if (m_teamObject == null)
      {
        return;
      }
      UnityEngine.Object.Destroy(m_teamObject);
      m_teamObject = null;
    }

    /// <summary>
    /// Updates only the name label. It is used after the save response replaces rejected names.
    /// </summary>
    public void SetName(string name)
    {
      GameObject textObj = m_teamBase.transform.FindChild("TeamStatusBase/TeamStatusImage/TeamNameText").gameObject;
      textObj.GetComponent<UnityEngine.UI.Text>().text = name;
    }

    /// <summary>
    /// Fills the page for one team. The placeholder (TeamNo 0) shows the add-team cost. Otherwise
    /// it computes the leader-skill style buffs from slot 5, fills each slot, applies the buff
    /// deltas, flags style matches and sums the page totals.
    /// </summary>
    public void SetParam(TeamData data,AreaAbility areaAbility)
    {
      TeamNo = data.TeamNo;

      if(data.TeamNo == 0)
      {
        m_teamBase.SetActive(false);
        m_teamBrank.SetActive(true);
        m_styleEffectImage.SetActive(false);


        int teamCount = TeamCache.GetCount();
        // The cost comes from the first ShopAddTeam row whose cond equals the current team count,
        // so the price depends on how many teams the player already has.
        List<ShopAddTeamDetail> shopAddTeamDetail = Master.Instance.FindEntity<ShopAddTeamEntity>().FindCollection("cond == " + teamCount);
        GameObject redGemCount = m_teamObject.transform.FindChild("TeamBrank/AddObject/JemImage/Text").gameObject;
        redGemCount.GetComponent<UnityEngine.UI.Text>().text = "×" + shopAddTeamDetail[0].Cost +  "必要";


        return;
      }

      m_teamBase.SetActive(true);
      m_teamBrank.SetActive(false);
      m_styleEffectImage.SetActive(true);

      int allHP = 0;
      int allAtk = 0;
      int allRecover = 0;

      GameObject teamNo = m_teamBase.transform.FindChild("TeamStatusBase/TeamStatusImage/TeamNumText").gameObject;
      teamNo.GetComponent<UnityEngine.UI.Text>().text = "チーム" + data.TeamNo.ToString();

      GameObject teamName = m_teamBase.transform.FindChild("TeamStatusBase/TeamStatusImage/TeamNameText").gameObject;
      teamName.GetComponent<UnityEngine.UI.Text>().text = data.TeamName;

      List<BuffDebuff.Buff> buffList = new List<BuffDebuff.Buff>();

      if(data == null)
      {
        return;
      }

      long serial = 0;
      CharaStyleDetail style1 = null;
      int style1Lv = 0;
      CharaStyleDetail style2 = null;
      int style2Lv = 0;

      int style1No             = 0;
      int style2No             = 0;

      //リーダースキル
      serial = data.MemberList[5].Serial;
      // The styles of the card in slot 5 act as the leader skill. An empty or helper slot 5 gives
      // no style buffs.
      if(serial > 0)
      {
        CardClass currentCard = CardCache.Find(serial);

        if(currentCard.Style1No > 0)
        {
          style1 = Master.Instance.FindEntity<CharaStyleEntity>().Find(currentCard.Style1No);
          style1Lv = currentCard.Style1Lv;

          style1No = currentCard.Style1No;
        }

        if(currentCard.Style2No > 0)
        {
          style2 = Master.Instance.FindEntity<CharaStyleEntity>().Find(currentCard.Style2No);
          style2Lv = currentCard.Style2Lv;

          style2No = currentCard.Style2No;
        }

        //リーダースキル効果はここで設定する
        foreach(TeamMemberData member in data.MemberList)
        {
          if(member.Serial <= 0)
          {
            continue;
          }
          if(member.Serial == currentCard.CardSerial)
          {
            continue;
          }


          CardClass memberCard = CardCache.Find(member.Serial);

          if(memberCard == null)
          {
            continue;
          }

          // Every other member that carries the same style in either of its style slots adds the
          // leader's base level again. A leader Style1Lv of 2 with two matching members gives a
          // buff level of 2 + 2 + 2 = 6.
          if(style1 != null)
          {
            if(memberCard.Style1No > 0 && memberCard.Style1No == style1.CharaStyleNo)
            {
              style1Lv += currentCard.Style1Lv;
            }
            else if(memberCard.Style2No > 0 && memberCard.Style2No == style1.CharaStyleNo)
            {
              style1Lv += currentCard.Style1Lv;
            }
          }
          if(style2 != null)
          {
            if(memberCard.Style1No > 0 && memberCard.Style1No == style2.CharaStyleNo)
            {
              style2Lv += currentCard.Style2Lv;
            }
            else if(memberCard.Style2No > 0 && memberCard.Style2No == style2.CharaStyleNo)
            {
              style2Lv += currentCard.Style2Lv;
            }
          }
        }

        // Each style's buff group becomes a list of buffs at the summed level. Every member is
        // then evaluated against this same list.
        if(style1 != null)
        {
          int styleBuffGroupNo = style1.StyleBuffGroupNo;
          buffList.AddRange(BuffDebuff.MakeBuffFromStyle(styleBuffGroupNo, style1Lv));
        }

        if(style2 != null)
        {
          int styleBuffGroupNo = style2.StyleBuffGroupNo;
          buffList.AddRange(BuffDebuff.MakeBuffFromStyle(styleBuffGroupNo, style2Lv));
        }
      }

      int styleMatchMemberCount = 0;
      int memberIndex = 0;
      foreach(TeamMemberData member in data.MemberList)
      {
        // SetParam runs first so that the slot's cached HP, Atk and Recover are set before
        // SetAddParam scales them.
        m_MemberObjectList[memberIndex].SetParam(memberIndex, data.TeamNo, member, data.LeaderSerial, areaAbility);

        CardClass currentCard = CardCache.Find(member.Serial);

        //HPAtkRecover計算
        BattleActor.ActorParam param = new BattleActor.ActorParam();
        // Describes the slot as a non-enemy actor so that BuffDebuff can decide which buffs apply
        // to it. Empty and helper slots get all-zero card data.
        param.No = memberIndex;
        param.Order = memberIndex;
        param.Idx = memberIndex;
        if (member.Serial > 0)
        {
          CardDetail card = Master.Instance.FindEntity<CardEntity>().Find(currentCard.ItemNo);

          param.CardNo = currentCard.ItemNo;
          param.CharaNo = card.CharaNo;
          param.ForceNo = card.ForceNo;
          param.GroupNo = card.GroupNo;
        }
        else
        {
          param.CardNo = 0;
          param.CharaNo = 0;
          param.ForceNo = 0;
          param.GroupNo = 0;
        }
        param.IsEnemy = false;
        
        List<string> buffTextList = new List<string>();

        BuffDebuff.BuffResult[] buffResultArray = BuffDebuff.AnalyzeForUI(buffList.ToArray(), param);
        float up = 0;
        float attackUp = 0;
        float recoverUp = 0;

        foreach(BuffDebuff.BuffResult buffResult in buffResultArray)
        {
          BuffTypeDetail buff = Master.Instance.FindEntity<BuffTypeEntity>().Find((int)buffResult.BuffId);

          string text = string.Empty;

          // 文字列に数値が反映されている場合は、ここで文字列に変換しなければならない。
          text += PRIROVEL.Utility.Text.ReplaceBuffMyParam(buffResult.BuffId, buff.Info, buffResult.Power);

          text += " ";

          // Only AttackPower and RecoveryPower powers are summed into numeric rates. Every
          // analysed buff, these two included, is also listed as text.
          if(buffResult.BuffId == BuffDebuff.BuffId.AttackPower)
          {
            attackUp += buffResult.Power;
            buffTextList.Add(text);
          }
          else if(buffResult.BuffId == BuffDebuff.BuffId.RecoveryPower)
          {
            recoverUp += buffResult.Power;
            buffTextList.Add(text);
          }
          else
          {
            buffTextList.Add(text);
          }
        }

        m_MemberObjectList[memberIndex].SetAddParam(up, attackUp, recoverUp, buffTextList);

        // Page totals add each slot's stat and its buff delta. Empty and helper slots contribute 0
        // because SetParam zeroed them.
        allHP += m_MemberObjectList[memberIndex].HP + m_MemberObjectList[memberIndex].AddHP;
        allAtk += m_MemberObjectList[memberIndex].Atk + m_MemberObjectList[memberIndex].AddAtk;
        allRecover += m_MemberObjectList[memberIndex].Recover + m_MemberObjectList[memberIndex].AddRecover;

        //フレーム ステータスのフレームフラグ
        m_MemberObjectList[memberIndex].IsStyleMatch = false;

        //リーダースキルは包容できない
        if (memberIndex != 5 && currentCard != null)
        {
          // A member matches when either of its styles equals either leader style; a style of 0
          // never matches. Slot 5 itself is excluded here and is framed below when at least one
          // other slot matches.
          bool isMatch = false;
          if(style1No == currentCard.Style1No && currentCard.Style1No > 0)
          {
            m_MemberObjectList[memberIndex].IsStyleMatch = true;
            isMatch = true;
          }
          if(style1No == currentCard.Style2No && currentCard.Style2No > 0)
          {
            m_MemberObjectList[memberIndex].IsStyleMatch = true;
            isMatch = true;
          }
          if(style2No == currentCard.Style2No && currentCard.Style2No > 0)
          {
            m_MemberObjectList[memberIndex].IsStyleMatch = true;
            isMatch = true;
          }
          if(style2No == currentCard.Style1No && currentCard.Style1No > 0)
          {
            m_MemberObjectList[memberIndex].IsStyleMatch = true;
            isMatch = true;
          }

          if(isMatch)
          {
            ++styleMatchMemberCount;
          }
        }

        ++memberIndex;
      }

      if(styleMatchMemberCount > 0)
      {
        m_MemberObjectList[5].IsStyleMatch = true;
      }

      GameObject hpNum = m_teamBase.transform.FindChild("TeamStatusBase/TeamStatusImage/HPImage/NumText").gameObject;
      hpNum.GetComponent<UnityEngine.UI.Text>().text = allHP.ToString();

      GameObject atkNum = m_teamBase.transform.FindChild("TeamStatusBase/TeamStatusImage/AtkImage/NumText").gameObject;
      atkNum.GetComponent<UnityEngine.UI.Text>().text = allAtk.ToString();

      GameObject recoverNum = m_teamBase.transform.FindChild("TeamStatusBase/TeamStatusImage/RecoverImage/NumText").gameObject;
      recoverNum.GetComponent<UnityEngine.UI.Text>().text = allRecover.ToString();
    }

    public void Update(SetTeam.SETDECK_MODE mode)
    {
      foreach(MemberObject memberObject in m_MemberObjectList)
      {
        memberObject.Update(mode);
      }
    }

    /// <summary>
    /// Returns the serial of the first slot that received a long press and clears that flag, or
    /// returns -1 when none did. Update opens chara detail for positive results.
    /// </summary>
    public long GetGoDetail()
    {
      long serial = -1;
      foreach(MemberObject memeberObj in m_MemberObjectList)
      {
        if(memeberObj.IsGoDetail)
        {
          memeberObj.IsGoDetail = false;
          serial = memeberObj.Serial;
          return serial;
        }
      }

      return serial;
    }

    public float GetPosX()
    {
      return m_teamObject.GetComponent<RectTransform>().anchoredPosition.x;
    }

    public void SetPosX(float x)
    {
      Vector2 pos = m_teamObject.GetComponent<RectTransform>().anchoredPosition;
      pos.x = x;
      m_teamObject.GetComponent<RectTransform>().anchoredPosition = pos;
    }

    /// <summary>
    /// Returns the first clicked slot and clears only that flag. A click on the helper slot
    /// (negative serial) gives -1 and its flag is cleared as well.
    /// </summary>
    public int GetFrameClick()
    {
      int index = 0;
      foreach(MemberObject memeberObj in m_MemberObjectList)
      {
        if(memeberObj.IsFrameClick)
        {
          if(memeberObj.Serial < 0)
          {
            memeberObj.IsFrameClick = false;
            return -1;
          }

          memeberObj.IsFrameClick = false;
          return index;
        }

        ++index;
      }

      return -1;
    }

    /// <summary>
    /// Clears every pending slot click, so taps on other slots are dropped once one tap is
    /// accepted.
    /// </summary>
    public void ResetFrameClick()
    {
      foreach(MemberObject memeberObj in m_MemberObjectList)
      {
        memeberObj.IsFrameClick = false;
      }
    }

    public long GetSerial(int index)
    {
      return m_MemberObjectList[index].Serial;
    }

    public void UpdateFlink(Color preColor, Color preColor2)
    {
      foreach(MemberObject memberObject in m_MemberObjectList)
      {
        memberObject.UpdateFlink(preColor, preColor2);
      }
    }

    /// <summary>
    /// Bobs the style effect image with y = base + 2·cos(3t): an amplitude of 2 units and a period
    /// of about 2.1 s. Update passes m_flickTime as t.
    /// </summary>
    public void Update(float time)
    {
      Vector2 pos = m_styleEffectImage.GetComponent<RectTransform>().anchoredPosition;
      double sin = (double)time * 3;
      float cos = (float)(Math.Cos(sin) * 2);
      pos.y = m_styleEffectY + cos;
      m_styleEffectImage.GetComponent<RectTransform>().anchoredPosition = pos;
    }

    /// <summary>
    /// Enters or leaves formation mode for every slot, and disables renaming while slots can be
    /// dragged.
    /// </summary>
    public void SetMoveFlag(bool value)
    {
      IsMoveFlag = value;

      foreach(MemberObject memberObject in m_MemberObjectList)
      {
        memberObject.SetFlink(value);
      }

      GameObject nameButtonObject = m_teamBase.transform.FindChild("TeamStatusBase/NameButtonBase/Button").gameObject;
      nameButtonObject.GetComponent<UnityEngine.UI.Button>().interactable = !value;
    }

    public void SetFirstPosition(int index)
    {
      m_MemberObjectList[index].SetFirstPosition(m_teamBase);
    }

    /// <summary>
    /// Returns the index of the first slot in move mode under the touch, skipping ignoreIndex when
    /// it is non-negative, or -1. It is used to pick up a slot and to find a drop target other than
    /// the dragged one.
    /// </summary>
    public int GetIconAllClick(TouchInfo _info, TouchEventType type, int ignoreIndex = -1)
    {
      int index = 0;
      foreach(MemberObject memeberObj in m_MemberObjectList)
      {
        if(ignoreIndex < 0 || index != ignoreIndex)
        {
          if(memeberObj.IsTouchAll(_info, type))
          {
            return index;
          }
        }
        ++index;
      }

      return -1;
    }

    public GameObject GetCharaObject(int index)
    {
      return m_MemberObjectList[index].GetCharaObject();
    }

    /// <summary>
    /// Indices past the slot count are ignored.
    /// </summary>
    public void SetCharaPosition(int index, Vector2 pos)
    {
      if(index >= m_MemberObjectList.Count)
      {
        return;
      }
      m_MemberObjectList[index].GetCharaObject().GetComponent<RectTransform>().anchoredPosition = pos;
    }

    /// <summary>
    /// After a rotation, offsets every slot toward the place its new card came from, so that Update
    /// eases the cards into their new slots. With isRight, slot 2 now holds the card from slot 5 at
    /// x 115, and adding 260 to its home x of -150 starts it at 110, next to where that card was.
    /// </summary>
    public void SetTeamObjPos(bool isRight)
    {
      int index = 0;
      foreach(MemberObject memberObj in m_MemberObjectList)
      {
        Vector2 movePos = Vector2.zero;

        if(isRight)
        {
          if(index == 0 || index == 1)
          {
            movePos.y = -150;
          }
          else if(index == 2)
          {
            movePos.x = 260;
          }
          else if(index == 3)
          {
            movePos.x = -260;
          }
          else if(index == 4 || index == 5)
          {
            movePos.y = 150;
          }
        }
        else
        {
          if(index == 0)
          {
            movePos.x = 260;
          }
          else if(index == 1 || index == 2)
          {
            movePos.y = 150;
          }
          else if(index == 3 || index == 4)
          {
            movePos.y = -150;
          }
          else if(index == 5)
          {
            movePos.x = -260;
          }
        }

        movePos += memberObj.FirstPosition;

        SetCharaPosition(index, movePos);

        ++index;
      }
    }
  }

  /// <summary>
  /// Static entry used from outside to request closing; Update picks up the flag.
  /// </summary>
  public static void OnClose()
  {
    m_CloseFlg = true;
  }

  /// <summary>
  /// Called before the scene starts. It makes onClose return to EpisodeList, and lets DataInit
  /// preselect selectTeam when it is nonzero.
  /// </summary>
  public static void OpenFromQuest(int locationNo, int questNo, string helperFriendCode, EpisodeList.EPISODE_MODE mode, int selectTeam)
  {
    m_isFromQuest = true;
    m_LocationNo = locationNo;
    m_QuestNo = questNo;
    m_HelperFriendCode = helperFriendCode;
    m_EpisodeMode = mode;
    m_QuestSelectTeam = selectTeam;
  }

  /// <summary>
  /// Resets per-instance state, finds the UI objects, starts the window animations and the async
  /// style-changer load, and blocks map touches. It also starts the tutorial demo when that step is
  /// due. Data setup waits for Update's INIT step.
  /// </summary>
  private void Start()
  {
    m_step = SETDECK_STEP.INIT;
    m_oldStep = m_step;
    m_isInit  = false;
    m_isBack  = false;
    m_preColor = Color.white;

    m_flickTime = 0;
    m_flickTime2 = 0;

    m_isScrollMove = false;
    m_isPosChangeMode = false;

    m_isTouchBegin = false;
    
    m_oldPosX = 0;
    m_oldTouchPosX = 0;

    m_setMemberSelectSerial = 0;
    m_setMemberSelectIndex = 0;

    m_dragIndex = 0;

    // Area bonuses are built once here and feed every SetParam call while the screen is open.
    m_areaAbility = AreaAbility.Create(AreaAbilityCache.AreaAbilitySetList().ToArray());

    m_teamObjectList = new List<TeamObject>();
    m_teamDataList = new List<TeamData>();
    m_oldTeamDataList = new List<TeamData>();
    m_iconTeamSelectList = new List<GameObject>();

    m_flinkObjectList = new List<GameObject>();

    // ステップ１：ウインドウを始めに開く
    m_window            = gameObject.transform.FindChild("Window").gameObject;

    m_bgBase1           = gameObject.transform.FindChild("Window/ImageBgMask/BgBase2/BgBase1").gameObject;
    m_bgBase2           = gameObject.transform.FindChild("Window/ImageBgMask/BgBase2").gameObject;
    m_setTeamBase       = gameObject.transform.FindChild("Window/SetTeamBase").gameObject;

    m_slideImage        = m_window.transform.FindChild("SlideImage").gameObject;
    m_moveImage         = m_window.transform.FindChild("MoveImage").gameObject;

    GameObject flink1Object  = m_window.transform.FindChild("ArrowRightImage").gameObject;
    m_flinkObjectList.Add(flink1Object);
    GameObject flink2Object  = m_window.transform.FindChild("ArrowLeftImage").gameObject;
    m_flinkObjectList.Add(flink2Object);

    m_buttonClose  = gameObject.transform.FindChild("ButtonClose").gameObject;
    // Close is ignored while CharaDetail is open; otherwise Update turns m_isBack into an onEnd
    // call.
    m_buttonClose.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() => 
      {
        if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
        {
          m_isBack = false;
          return;
        }
        m_isBack = true;
      });

    // Animation chain: when BgBase1 finishes it calls subCallBack, which sets m_isInit and
    // animates BgBase2, and the end of that animation calls startCallBack.
    m_window.GetComponent<WindowAnimation>().PosStartAnimation();
    m_bgBase1.GetComponent<WindowAnimation>().PosStartAnimation(subCallBack);

    // タッチをブロック
    MapTouchAgent mapTouchAgent = SingletonBehaviour<MapTouchAgent>.Instance;
    if (mapTouchAgent)
    {
      mapTouchAgent.Invalid(this.GetType().ToString());
    }

    // GUITouch初期化
    m_touch = new TouchHandler();
    m_touch.Init();

    // タッチパネルサイズ
    Rect rectTouch = new Rect(0,0,Screen.width,Screen.height);
    // A full-screen rect routes every touch to TouchFunc.
    m_touch.AddRect(ref rectTouch,TouchFunc);

    // タイトル
    GameObject textObject = m_window.transform.FindChild("HeaderBase/HeaderBase/TextHeader").gameObject;
    textObject.GetComponent<UnityEngine.UI.Text>().text = LocalizedString.Get("titleSetTeam");
    GameObject marqueeBase = m_window.transform.FindChild("HeaderBase/SetTeamMarqueeBase/SetTeamMarquee").gameObject;
    marqueeBase.GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.SetTeam_SetTeam));
    GameObject infoText = m_bgBase1.transform.FindChild("PlateBase2/InfoImage/InfoText").gameObject;
    infoText.GetComponent<UnityEngine.UI.Text>().text = LocalizedString.Get("teamInfo1");

    Menu.SetBackVisilbe(true);

    // 表示スタイルに使うオブジェクトをロード
    SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.LoadAsync("TeamStyleChangerSetTeam", typeof(GameObject), "SetTeam", LoadEndDelegate);

    // チュートリアル設定
    m_tutorialStep = TUTORIAL_STEP.NO_TUTORIAL;
    // During the team tutorial, the first demo navigation starts and the step enters DEMO_START.
    // Update advances it when the demo ends.
    if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.SET_TEAM))
    {
      SingletonBehaviour<Tutorial>.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.SET_TEAM, Tutorial.DEMO_NAVI_NAME_NO.SET_TEAM_01);
      SingletonBehaviour<Tutorial>.Instance.DeleteFingerAnime();

      m_tutorialStep = TUTORIAL_STEP.DEMO_START;
    }
    
    // スタートステップ
    Menu.SetMenuIcon(Menu.SET_MENU_ICON.ICON_SET_TEAM);
  }

  private void LoadEndDelegate(
    LoadParameter _parameter)
  {
    m_isLoadEnd = true;
  }

  /// <summary>
  /// Marks the window as opened, so that INIT can run and TouchFunc accepts touches.
  /// </summary>
  private void subCallBack()
  {
    m_isInit  = true;
    m_bgBase2.GetComponent<WindowAnimation>().PosStartAnimation(startCallBack);
  }
  private void startCallBack()
  {
    Menu.LoadEndCallback();
  }

  /// <summary>
  /// Opens the card detail dialog for a long-pressed slot. It does nothing while the tutorial runs,
  /// a swipe is in progress or formation mode is on. The card is marked as no longer new before the
  /// dialog opens.
  /// </summary>
  private void openCharaDetail(long serial)
  {
    if(m_tutorialStep != TUTORIAL_STEP.NO_TUTORIAL)
    {
      return;
    }
    if(m_isScrollMove)
    {
      return;
    }

    if(m_isPosChangeMode)
    {
      return;
    }

    CardCache.SetIsNew(CardCache.GetNum(serial), (int)DataMng.NEWOLD_INFO.OLD);

    PRIROVEL.CharaDetail.CharaDetail.OpenDialog(serial,false,false,true);
  }

  /// <summary>
  /// Rebuilds the data lists after the add-team popup. Entries before the last existing index are
  /// left untouched, so edits to them survive; from the last index on, teams are reloaded from
  /// TeamCache. Example: with 3 teams plus a placeholder (count 4) and TeamCache now holding 4
  /// teams, only index 3 qualifies, and it replaces the placeholder with the new team.
  /// </summary>
  private void Reset()
  {
    int dataCount = m_teamDataList.Count;
    int oldDataCount = m_oldTeamDataList.Count;

    List<TeamClass> teamClassList = TeamCache.GetAll();
    int dataIndex = 0;
    bool isNewAdd = false;

    foreach(TeamClass teamClassParam in teamClassList)
    {
      // dataIndex == dataCount - 1 overwrites the last entry, normally the placeholder; a larger
      // index appends a new entry.
      if(dataIndex >= dataCount - 1)
      {
        TeamData data = new TeamData();
        data.TeamNo = teamClassParam.TeamNo;
        data.TeamName = teamClassParam.TeamName;
        data.LeaderSerial = teamClassParam.LeaderSerial;

        TeamData oldData = new TeamData();
        oldData.TeamNo = teamClassParam.TeamNo;
        oldData.TeamName = teamClassParam.TeamName;
        oldData.LeaderSerial = teamClassParam.LeaderSerial;

        List<TeamMemberClass> memberList = teamClassParam.MemberList;
        foreach(TeamMemberClass memberClassParam in memberList)
        {
          TeamMemberData memberData = new TeamMemberData();
          memberData.Serial = memberClassParam.Serial;
          memberData.SlotNo = memberClassParam.SlotNo;
          data.MemberList.Add(memberData);

          TeamMemberData memberData2 = new TeamMemberData();
          memberData2.Serial = memberClassParam.Serial;
          memberData2.SlotNo = memberClassParam.SlotNo;
          oldData.MemberList.Add(memberData2);
        }

        if(dataIndex == dataCount - 1)
        {
          m_teamDataList[dataIndex] = data;
        }
        else if(dataIndex > dataCount - 1)
        {
          m_teamDataList.Add(data);
        }

        if(dataIndex == oldDataCount - 1)
        {
          m_oldTeamDataList[dataIndex] = oldData;
        }
        else if(dataIndex > oldDataCount - 1)
        {
          m_oldTeamDataList.Add(oldData);
        }
        isNewAdd = true;
      }

      ++dataIndex;
    }

    // A fresh placeholder is appended only when a team was added and the limit is still not
    // reached. Without a new team, the lists stay as they were.
    if(isNewAdd)
    {
      int teamCount = TeamCache.GetCount();
      int teamLimit = PlayerParameterCache.GetTeamSysLimit();

      if(teamCount < teamLimit)
      {
        TeamData plusData = new TeamData();
        m_teamDataList.Add(plusData);

        TeamData plusData2 = new TeamData();
        m_oldTeamDataList.Add(plusData2);
      }
    }
    
    // Icons are destroyed here because ObjectInit recreates one per data entry.
    foreach(GameObject iconObj in m_iconTeamSelectList)
    {
      iconObj.SetActive(false);
      UnityEngine.Object.Destroy(iconObj);
    }
    m_iconTeamSelectList.Clear();
  }

  /// <summary>
  /// Copies every cached team into the working and baseline lists as separate objects, so edits to
  /// one never show in the other. It then appends the placeholder when the player is below the team
  /// limit, and creates the two page objects.
  /// </summary>
  private void DataInit()
  {
    // A nonzero team from the quest context takes precedence over the team stored in TeamCache.
    if(m_QuestSelectTeam == 0)
    {
      m_selectTeamNo = TeamCache.SelectTeamNo;
    }
    else
    {
      m_selectTeamNo = m_QuestSelectTeam;
    }

    List<TeamClass> teamClassList = TeamCache.GetAll();
    foreach(TeamClass teamClassParam in teamClassList)
    {
      TeamData data = new TeamData();
      data.TeamNo = teamClassParam.TeamNo;
      data.TeamName = teamClassParam.TeamName;
      data.LeaderSerial = teamClassParam.LeaderSerial;

      TeamData oldData = new TeamData();
      oldData.TeamNo = teamClassParam.TeamNo;
      oldData.TeamName = teamClassParam.TeamName;
      oldData.LeaderSerial = teamClassParam.LeaderSerial;

      List<TeamMemberClass> memberList = teamClassParam.MemberList;
      foreach(TeamMemberClass memberClassParam in memberList)
      {
        TeamMemberData memberData = new TeamMemberData();
        memberData.Serial = memberClassParam.Serial;
        memberData.SlotNo = memberClassParam.SlotNo;
        data.MemberList.Add(memberData);

        TeamMemberData memberData2 = new TeamMemberData();
        memberData2.Serial = memberClassParam.Serial;
        memberData2.SlotNo = memberClassParam.SlotNo;
        oldData.MemberList.Add(memberData2);
      }

      m_teamDataList.Add(data);
      m_oldTeamDataList.Add(oldData);
    }

    int teamCount = TeamCache.GetCount();
    int teamLimit = PlayerParameterCache.GetTeamSysLimit();

    if(teamCount < teamLimit)
    {
      TeamData plusData = new TeamData();
      m_teamDataList.Add(plusData);

      TeamData plusData2 = new TeamData();
      m_oldTeamDataList.Add(plusData2);
    }

    m_selectTeamObjIndex = 0;
    
    // The swipe code uses exactly two page objects: the current one and the neighbour sliding in
    // beside it.
    int teamLength = 2;
    if(teamLength >= 2)
    {
      teamLength = 2;
    }

    for(int ii = 0; ii < teamLength; ii++)
    {
      TeamObject obj = new TeamObject();
      obj.Create(m_setTeamBase);
      m_teamObjectList.Add(obj);
    }
  }

  /// <summary>
  /// Finds the data index of m_selectTeamNo; when no team matches, the previous index (initially 0)
  /// is kept. It fills the current page, builds one page-indicator icon per data entry and
  /// highlights the current one. It is called again after Reset.
  /// </summary>
  private void ObjectInit()
  {
    int index = 0;
    foreach(TeamData data in m_teamDataList)
    {
      if(data.TeamNo == m_selectTeamNo)
      {
        m_selectTeamDataIndex = index;
        break;
      }
      ++index;
    }
    TeamData targetData = m_teamDataList[m_selectTeamDataIndex];

    m_teamObjectList[m_selectTeamObjIndex].SetParam(targetData, m_areaAbility);

    GameObject teamNumBase = m_setTeamBase.transform.FindChild("TeamNumBase").gameObject;

    int count = m_teamDataList.Count;
    // Icons are 20 units apart and centred: 3 entries give x -20, 0, 20, and 4 entries give -30,
    // -10, 10, 30. With a single entry no icons are built.
    for(int ii = 1 ; ii <= count ; ii ++)
    {
      if(count > 1)
      {
        UnityEngine.Object iconObj = SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Load("TeamNumImage", typeof(GameObject), "SetTeam");
        int length = 20;
        GameObject icon = UnityEngine.Object.Instantiate(iconObj) as GameObject;
        icon.transform.SetParent(teamNumBase.transform);
        icon.transform.localScale = Vector3.one;
        icon.name = "TeamNumImage" + ii.ToString();
        Vector3 pos = icon.transform.localPosition;
        pos.y = 0;

        if(count % 2 > 0)
        {
          int wide = (count - 1) / 2 * length;
          pos.x = -wide + (ii - 1) * length;
        }
        else
        {
          int half = (length * (count - 1)) / 2;
          pos.x = -half + (ii - 1) * length;
        }
        icon.transform.localPosition = pos;
        m_iconTeamSelectList.Add(icon);
      }
    }

    int teamCount = TeamCache.GetCount();
    int teamLimit = PlayerParameterCache.GetTeamSysLimit();
    // Below the team limit, the last icon stands for the placeholder. It stays hidden until
    // LoadSprite swaps in the plus sprite.
    if(teamCount < teamLimit)
    {
      GameObject plusObj = m_iconTeamSelectList[m_iconTeamSelectList.Count - 1];
      plusObj.SetActive(false);
      SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.LoadAllAsync("common", "ui_icon_team_list_plus", typeof(Sprite), "SetTeam", LoadSprite, plusObj);
    }

    setIconTeamSelect();
  }

  /// <summary>
  /// Wires the Go, info, all-set and formation buttons, places and configures the style changer,
  /// and shows the leader slot's styles. It needs m_selectTeamDataIndex from ObjectInit and the
  /// style-changer prefab loaded before INIT ran.
  /// </summary>
  private void Init()
  {
    GameObject goButtonObject = m_bgBase1.transform.FindChild("PlateBase/ButtonBase/ImageBg/ButtonGo").gameObject;
    // In the tutorial, Go moves the step to POPUP before the CharaDetail check. The OK sound plays
    // only when the flag was not yet raised, and Update consumes m_isDecide.
    goButtonObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
    {
      if ( m_tutorialStep != TUTORIAL_STEP.NO_TUTORIAL)
      {
        SingletonBehaviour<Tutorial>.Instance.DeleteFingerAnime();

        m_tutorialStep = TUTORIAL_STEP.POPUP;
      }

      if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
      {
        m_isDecide = false;
        return;
      }

      if(m_isDecide == false)
      {
        SoundManager.Play((int)SoundEnums.GlobalMenuSe.OK, -1);
      }

      m_isDecide = true;
    });

    GameObject infoButtonObject = m_bgBase1.transform.FindChild("PlateBase2/InfoButtonBase/Button").gameObject;
    // The info button advances the display mode immediately, without going through a flag.
    infoButtonObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
      {
        if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
        {
          return;
        }

        SoundManager.Play((int)SoundEnums.GlobalMenuSe.OK, -1);

        // 情報表示モード次
        this.setNextMode();
      });

    GameObject allSetButtonObject = m_bgBase1.transform.FindChild("PlateBase2/AllSetButtonBase/Button").gameObject;
    // All-set jumps straight to ALL_MEMBER_INIT on the next Update.
    allSetButtonObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
      {
        if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
        {
          return;
        }

        SoundManager.Play((int)SoundEnums.GlobalMenuSe.OK, -1);

        m_step = SETDECK_STEP.ALL_MEMBER_INIT;
      });

    GameObject formationButtonObject = m_bgBase1.transform.FindChild("PlateBase2/FormationButtonBase/Button").gameObject;
    formationButtonObject.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
      {
        pushFormationButton();
      });
    m_formationButton = formationButtonObject;

    //ボタン配置の微調整
    UnityEngine.Object teamStyleChangerSetteamObject = SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Load("TeamStyleChangerSetTeam", typeof(GameObject), "SetTeam");
    // When no changer object with this name is found in the scene, one is instantiated under the
    // team base and its drag area is moved to y -70. The effect pool positions and scales below
    // are set on every call.
    GameObject teamStyleChangerSetteamObjectInScene = GameObject.Find("TeamStyleChangerSetTeam(Clone)");
    Transform teamStyleChangerSetteamTransform = null;
    if (teamStyleChangerSetteamObjectInScene == null)
    {
      teamStyleChangerSetteamTransform = (UnityEngine.Object.Instantiate(teamStyleChangerSetteamObject) as GameObject).transform;
      teamStyleChangerSetteamTransform.gameObject.name = "TeamStyleChangerSetTeam";
      teamStyleChangerSetteamTransform.SetParent(m_setTeamBase.transform, false);
      teamStyleChangerSetteamTransform.FindChild("DragArea").GetComponent<RectTransform>().anchoredPosition = new Vector2(teamStyleChangerSetteamTransform.FindChild("DragArea").GetComponent<RectTransform>().anchoredPosition.x, -70);
    }
    GameObject.Find("TeamStyleEffectPool").transform.position = new Vector3(-70f, -95f, -1f);
    GameObject.Find("TeamStyleEffectPool").transform.localScale = new Vector3(0.8f, 0.8f, 1f);
    GameObject.Find("TeamStyleEffectPool").transform.FindChild("style_change").localScale = new Vector3(1.2f, 1.2f, 0f);
    GameObject.Find("TeamStyleEffectPool").transform.FindChild("style_change").localPosition = new Vector3(28f, 0f, 0f);

    //初回のみ実行
    if (teamStyleChangerSetteamObjectInScene == null)
    {
      m_styleChanger = teamStyleChangerSetteamTransform.GetComponent<TeamStyleChanger>();
      m_styleChanger.Wheel.transform.parent.GetComponent<RectTransform>().anchoredPosition += new Vector2(-60f, -225f);
      m_styleChanger.Wheel.transform.parent.localScale = new Vector3(0.8f, 0.8f, 1f);
      m_styleChanger.gameObject.GetComponent<ButtonLongPress>().enabled = false;
      m_styleChanger.AddStyle(0, "battle_style_setteam.dss", "style_name");
    }
    GameObject.Find("TeamStyleEffectPool").transform.FindChild("style_name0 (battle_style_setteam.dss)").localPosition = new Vector3(75f, 0f, 0f);
    GameObject.Find("TeamStyleEffectPool").transform.FindChild("up (battle_style_setteam.dss)").localPosition = new Vector3(95f, 0f, 0f);
    GameObject.Find("TeamStyleEffectPool").transform.FindChild("down (battle_style_setteam.dss)").localPosition = new Vector3(95f, 0f, 0f);
    // TouchFunc reads the queued rotations. The style shown is taken before the rotation runs,
    // from the slot whose card will move into slot 5: a left turn moves slot 2's card there and a
    // right turn moves slot 4's, which is why 2 and 4 are passed.
    m_styleChanger.EventOnChangeNextStyle.AddListener(() =>
    {
      m_teamObjectList[m_selectTeamObjIndex].OnLeftTurnFlag();
      setStyleName(2);
    });
    m_styleChanger.EventOnChangePrevStyle.AddListener(() =>
    {
      m_teamObjectList[m_selectTeamObjIndex].OnRightTurnFlag();
      setStyleName(4);
    });

    // The style changer starts on the leader-skill slot's styles, or on no style when slot 5 has
    // no card.
    long serial = m_teamDataList[m_selectTeamDataIndex].MemberList[5].Serial;
    if (serial > 0)
    {
      CardClass card = CardCache.Find(serial);
      m_styleChanger.SetStyle((int)CharaStyleEnums.CharaStyleType.Body, card.Style1No, card.Style2No);
    }
    else
    {
      m_styleChanger.SetStyle((int)CharaStyleEnums.CharaStyleType.Body, 0, 0);
    }

    // チュートリアル時にボタンのインタラクトを切る
    if (m_tutorialStep != TUTORIAL_STEP.NO_TUTORIAL )
    {
      // In the tutorial, the close, info, all-set, formation and Go buttons and the style changer
      // are disabled. Update re-enables Go at SELECTED_DEMO_END.
      m_buttonClose.GetComponent<UnityEngine.UI.Button>().interactable = false;
      GameObject infoButtonObject2 = m_bgBase1.transform.FindChild("PlateBase2/InfoButtonBase/Button").gameObject;
      infoButtonObject2.GetComponent<UnityEngine.UI.Button>().interactable = false;

      allSetButtonObject.GetComponent<UnityEngine.UI.Button>().interactable = false;
      formationButtonObject.GetComponent<UnityEngine.UI.Button>().interactable = false;
      goButtonObject.GetComponent<UnityEngine.UI.Button>().interactable = false;
      m_styleChanger.SetInputDisable();

    }

  }

  /// <summary>
  /// Callback for the plus sprite: the icon passed as Data gets the sprite and is shown. A failed
  /// load leaves the icon hidden.
  /// </summary>
  private void LoadSprite(LoadParameter p)
  {
    if (!p.IsFailed)
    {
      Sprite iconSprite = p.ResultObject as Sprite;

      GameObject iconObj = p.Data as GameObject;
      if (iconObj == null)
      {
        return;
      }
      iconObj.GetComponent<UnityEngine.UI.Image>().sprite = iconSprite;
      iconObj.SetActive(true);
    }
  }
  /// <summary>
  /// Toggles formation mode, in which slots are dragged to swap positions. It puts every page into
  /// move mode, keeps the formation button drawn pressed, dims the plate when a team is selected,
  /// locks close and all-set, and switches the button label. It is ignored while CharaDetail is
  /// open or a swipe is in progress.
  /// </summary>
  private void pushFormationButton()
  {
    if(PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
    {
      return;
    }

    if(this.m_isScrollMove)
    {
      return;
    }

    SoundManager.Play((int)SoundEnums.GlobalMenuSe.OK, -1);

    m_isPosChangeMode = !m_isPosChangeMode;
    
    foreach(TeamObject teamObject in m_teamObjectList)
    {
      teamObject.SetMoveFlag(m_isPosChangeMode);
    }

    m_formationButton.GetComponent<PrirovelButton>().SetAlwaysPressFlg(m_isPosChangeMode);

    // デッキが無い場合は背景を黒くしない
    if(m_selectTeamNo > 0)
    {
      GameObject cloudRight = m_bgBase1.transform.FindChild("PlateBase/PlateBase2Black").gameObject;
      cloudRight.SetActive(m_isPosChangeMode);
    }

    GameObject allSetButtonObject = m_bgBase1.transform.FindChild("PlateBase2/AllSetButtonBase/Button").gameObject;
    m_buttonClose.GetComponent<UnityEngine.UI.Button>().interactable = !m_isPosChangeMode;
    allSetButtonObject.GetComponent<UnityEngine.UI.Button>().interactable = !m_isPosChangeMode;

    GameObject ButtonObject = m_bgBase1.transform.FindChild("PlateBase2/FormationButtonBase/Button").gameObject;
    GameObject TextObject = ButtonObject.transform.FindChild("Text").gameObject;

    if(m_isPosChangeMode == false)
    {
      TextObject.GetComponent<UnityEngine.UI.Text>().text = LocalizedString.Get("formationText1");
    }
    else
    {
      TextObject.GetComponent<UnityEngine.UI.Text>().text = LocalizedString.Get("formationText2");
    }
  }

  /// <summary>
  /// Per-frame driver. It waits for the style-changer load, advances the tutorial, updates touch
  /// handling and runs the current step. It then handles window visibility, arrow visibility, the
  /// blink timers and the device back button.
  /// </summary>
  private void Update()
  {
    if (!m_isLoadEnd)
    {
      return;
    }

    // チュートリアル時の指示ボタンの押下は、Update内で制御
    if (m_tutorialStep == TUTORIAL_STEP.DEMO_START && SingletonBehaviour<Tutorial>.Instance.IsEndDemo())
    {
      // DEMO_START → DEMO_END and SELECTED → SELECTED_DEMO_END wait for the demo to end. In
      // SELECTED_DEMO_END, the Go button is enabled and the finger animation restarted whenever
      // none is playing.
      m_tutorialStep = TUTORIAL_STEP.DEMO_END;
    }
    else if(m_tutorialStep == TUTORIAL_STEP.SELECTED && SingletonBehaviour<Tutorial>.Instance.IsEndDemo())
    {
      m_tutorialStep = TUTORIAL_STEP.SELECTED_DEMO_END;
    }
    else if ( m_tutorialStep == TUTORIAL_STEP.SELECTED_DEMO_END && !SingletonBehaviour<Tutorial>.Instance.IsFingerAnime() )
    {
      GameObject goButtonObject = m_bgBase1.transform.FindChild("PlateBase/ButtonBase/ImageBg/ButtonGo").gameObject;
      goButtonObject.GetComponent<UnityEngine.UI.Button>().interactable = true;
      SingletonBehaviour<Tutorial>.Instance.SetTapFingerAnime(goButtonObject, new Vector3(0, 0, -1), "SetTeam");
    }

    m_touch.Update();

    switch(m_step)
    {
      // Runs once after the open animation has set m_isInit, and the order matters. DataInit fills
      // the lists and creates the pages, ObjectInit needs those to choose and fill the current
      // page, and Init needs the selected index for the style changer.
      case SETDECK_STEP.INIT:
        if(m_isInit)
        {
          m_CloseFlg = false;
          m_isBack  = false;

          DataInit();

          ObjectInit();
          Init();

          m_oldStep = SETDECK_STEP.UPDATE;
          m_step = SETDECK_STEP.UPDATE;
        }
      break;

      case SETDECK_STEP.UPDATE:
        // Closing goes through onEnd, which asks for confirmation only when something has changed.
        if(m_isBack || m_CloseFlg)
        {
          m_isBack = false;
          onEnd();
          return;
        }

        // Before the save confirmation, every team must have at least one member with a
        // damage-dealing attack. The first team that fails is named in an alert, and the step
        // waits in NAME_OVER until the alert is dismissed.
        if(m_isDecide)
        {
          m_isDecide = false;
          int noBattleTeamNo = getNoPermitDecide();
          if(noBattleTeamNo > 0)
          {
            string noBattle = LocalizedString.Get("teamNoBattle");
            noBattle = String.Format(noBattle , noBattleTeamNo);

            CommonAlert.Show(noBattle, CommonAlert.CA_YES, onDecideNameOverYes);
            m_step = SETDECK_STEP.NAME_OVER;
            return;
          }

          onDecidePopup();
          m_step = SETDECK_STEP.DECIDE_POPUP;
        }

        foreach(TeamObject teamObject in m_teamObjectList)
        {
          teamObject.Update(m_mode);

          // Opens the rename popup on the alert canvas with the current name, replacing any popup
          // left over, and waits in NAME_WAIT.
          if(teamObject.IsNameChangeFlg)
          {
            teamObject.IsNameChangeFlg = false;

            TeamData chara = getCharaData(m_selectTeamNo);
            m_inputtedName = chara.TeamName;
            
            UnityEngine.Object nameObj = SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Load("TeamNamePopup", typeof(GameObject), "SetTeam");
            if (m_teamNamePopup != null)
            {
              UnityEngine.Object.Destroy(m_teamNamePopup);
              m_teamNamePopup = null;
            }
            m_teamNamePopup = UnityEngine.Object.Instantiate(nameObj) as GameObject;

            GameObject canvas = GameObject.Find("AlertCanvas");
            m_teamNamePopup.transform.SetParent(canvas.transform, false);
            m_teamNamePopup.GetComponent<TeamNamePopup>().Create(m_inputtedName);

            m_step = SETDECK_STEP.NAME_WAIT;
            return;
          }

          // The add-team request is dropped while that popup scene is already loaded.
          if(teamObject.IsGoBrank)
          {
            teamObject.IsGoBrank = false;

            if(SingletonBehaviour<PFSceneManager>.Instance.GetScene("UmehoshiPopup"))
            {
              return;
            }
            m_step = SETDECK_STEP.ADD_WAKU_INIT;
            return;
          }

          // A long-pressed slot opens chara detail; openCharaDetail applies its own guards.
          long charaSerial = teamObject.GetGoDetail();
          if(charaSerial > 0)
          {
            openCharaDetail(charaSerial);
          }

          teamObject.UpdateFlink(getBlinkColor(), getBlinkColor2());
          teamObject.Update(m_flickTime);
        }


        // Outside the tutorial, the style changer accepts input only when formation mode is off
        // and the current page shows a real team.
        if (m_tutorialStep == TUTORIAL_STEP.NO_TUTORIAL)
        {
          //スタイルの向きを押せるか
          if (m_isPosChangeMode)
          {
            m_styleChanger.SetInputDisable();
          }
          else if (m_teamObjectList[m_selectTeamObjIndex].TeamNo <= 0)
          {
            m_styleChanger.SetInputDisable();
          }
          else
          {
            m_styleChanger.SetInputEnable();
          }
        }

        //スタイルを表示できるか
        if (m_teamObjectList[m_selectTeamObjIndex].TeamNo <= 0)
        {
          // The changer is hidden for the placeholder page and while CharaDetail is open.
          m_styleChanger.SetVisible(false);
        }
        else if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
        {
          m_styleChanger.SetVisible(false);
        }
        else
        {
          m_styleChanger.SetVisible(true);
        }

        // 移動のフリック矢印のフラグ表示
        int index = 0;
        // The arrows collapse to scale 0 while CharaDetail is open, and the second arrow is
        // mirrored with an x scale of -1.
        foreach (GameObject i in m_flinkObjectList)
        {
          if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
          {
            i.transform.localScale = new Vector3(0.0f,0.0f,1.0f);
          }
          else if (index == 1)
          {
            i.transform.localScale = new Vector3(-1.0f,1.0f,1.0f);
          }
          else
          {
            i.transform.localScale = new Vector3(1.0f,1.0f,1.0f);
          }
          index++;
        }
        break;

      case SETDECK_STEP.ADD_WAKU_INIT:
        // Loads the purchase popup scene and shows its team-limit offer, then waits in
        // ADD_WAKU_UPDATE.
        SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("UmehoshiPopup");
        UmehoshiPopup.ShowPopupDeckMax();
        m_step = SETDECK_STEP.ADD_WAKU_UPDATE;
      break;

      case SETDECK_STEP.ADD_WAKU_UPDATE:
        // After a purchase, the lists and icons are rebuilt at once and the step waits for the
        // popup to close. A popup closed without a purchase still triggers the rebuild before
        // returning to UPDATE.
        if(UmehoshiPopup.IsPlayerStatusChange)
        {
          m_step = SETDECK_STEP.ADD_WAKU_DO_WAIT;
          Reset();
          ObjectInit();
          return;
        }
        if(!SingletonBehaviour<PFSceneManager>.Instance.GetScene("UmehoshiPopup"))
        {
          Reset();
          ObjectInit();
          m_step = SETDECK_STEP.UPDATE;
          return;
        }
      break;

      case SETDECK_STEP.ADD_WAKU_DO_WAIT:
        if(!SingletonBehaviour<PFSceneManager>.Instance.GetScene("UmehoshiPopup"))
        {
          m_step = SETDECK_STEP.UPDATE;
          return;
        }
      break;

      case SETDECK_STEP.NAME_WAIT:
        // Cancel discards the popup and returns to UPDATE. Decide with non-empty text strips
        // rich-text tags, passes the text through UIFont.ValidateString, stores it on the selected
        // team and refreshes the page. Empty text keeps the old name.
        if(m_teamNamePopup.GetComponent<TeamNamePopup>().IsClose())
        {
          Menu.SetInvalidTouch(false);
          if (m_teamNamePopup != null)
          {
            UnityEngine.Object.Destroy(m_teamNamePopup);
            m_teamNamePopup = null;
          }
          m_step = SETDECK_STEP.UPDATE;
        }
        else if(m_teamNamePopup.GetComponent<TeamNamePopup>().IsDecide())
        {
          Menu.SetInvalidTouch(false);
          bool isNgName = false;

          string name = m_teamNamePopup.GetComponent<TeamNamePopup>().GetText();

          // キー入力あり
          if(name != string.Empty)
          {
            m_inputtedName = name;
            m_inputtedName = PRIROVEL.Utility.Text.RemoveRichTextTags(m_inputtedName);
            
            m_inputtedName = UIFont.ValidateString(m_inputtedName);
           
            TeamData data = getCharaData(m_selectTeamNo);
            data.TeamName = m_inputtedName;

            setTeamParamater(data, m_selectTeamObjIndex);
          }

          if (m_teamNamePopup != null)
          {
            UnityEngine.Object.Destroy(m_teamNamePopup);
            m_teamNamePopup = null;
          }

          if(isNgName)
          {
            CommonAlert.Show(LocalizedString.Get("teamNameOver"), CommonAlert.CA_YES, onDecideNameOverYes);
            m_step = SETDECK_STEP.NAME_OVER;
          }
          else
          {
            m_step = SETDECK_STEP.UPDATE;
          }
        }
      break;
      
      // Opens the single-slot picker, reusing an existing picker through SetStart. The picker gets
      // the team's members, the tapped slot's serial and the leader serial. For the helper slot
      // (negative serial) the step goes straight back to UPDATE.
      case SETDECK_STEP.MEMBER_INIT:
        if(m_setTeamMember == null)
        {
          if(m_setMemberSelectSerial < 0)
          {
            m_step = SETDECK_STEP.UPDATE;
            return;
          }
          UnityEngine.Object memBerObj = SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Load("SetTeamMember", typeof(GameObject), "SetTeam");
          m_setTeamMember = UnityEngine.Object.Instantiate(memBerObj) as GameObject;
          m_setTeamMember.transform.SetParent(gameObject.transform);

          RectTransform memberRect = m_setTeamMember.GetComponent<RectTransform>();
          memberRect.offsetMax = Vector2.zero;
          memberRect.offsetMin = Vector2.zero;
        }
        else
        {
          m_setTeamMember.GetComponent<SetTeamMember>().SetStart();
        }

        m_setTeamMember.GetComponent<SetTeamMember>().SetAllSet(false);

        long leaderSerial = m_teamDataList[m_selectTeamDataIndex].LeaderSerial;
        m_setTeamMember.GetComponent<SetTeamMember>().SetParam(m_teamDataList[m_selectTeamDataIndex].MemberList, m_setMemberSelectSerial, leaderSerial);

        m_styleChanger.SetVisible(false);
        m_step = SETDECK_STEP.MEMBER_UPDATE;

        break;
      
      case SETDECK_STEP.MEMBER_UPDATE:
        if(m_isBack)
        {
          m_isBack = false;
          m_step = SETDECK_STEP.UPDATE;
          m_setTeamMember.GetComponent<SetTeamMember>().OnClose();
          return;
        }
        if (m_CloseFlg)
        {
          m_isBack = false;
          onEnd();
          return;
        }

        // A negative value means no choice has been made yet. After a choice is applied, the
        // picker's value is set back to -1.
        long selectSerial = m_setTeamMember.GetComponent<SetTeamMember>().GetSelectSerial();

        if(selectSerial >= 0)
        {
          int fromIndex = -1;
          int allSetIndex = 0;

          // fromIndex ends as the last slot that already holds the chosen card, or -1 when no slot
          // does.
          foreach(TeamMemberData currentMember in m_teamDataList[m_selectTeamDataIndex].MemberList)
          {
            if(currentMember.Serial == selectSerial)
            {
              fromIndex = allSetIndex;
            }
            ++allSetIndex;
          }

          TeamData currentData = m_teamDataList[m_selectTeamDataIndex];

          if(currentData.MemberList[m_setMemberSelectIndex].Serial < 0)
          {
            return;
          }

          m_setTeamMember.GetComponent<SetTeamMember>().SetSelectSerial(-1);

          // A chosen serial of 0 would match empty slots. Clearing fromIndex turns it into a plain
          // write of 0 into the tapped slot.
          if(fromIndex >= 0 && currentData.MemberList[fromIndex].Serial <= 0)
          {
            fromIndex = -1;
          }
          // The chosen card is already in the team, so the two slots swap and leadership stays
          // with the slot position. Example: leader A is in slot 0; tap slot 0 and choose B from
          // slot 1, and slot 0 becomes B, slot 1 becomes A, and the leader becomes B.
          if(fromIndex >= 0)
          {
            long oldSerial = currentData.MemberList[fromIndex].Serial;

            allSetIndex = 0;

            int selectIndex = -1;
            selectIndex = m_setMemberSelectIndex;
            long selectFrameSerial = m_setMemberSelectSerial;

            if(selectIndex < 0)
            {
              return;
            }

            currentData.MemberList[fromIndex].Serial = selectFrameSerial;
            currentData.MemberList[selectIndex].Serial = oldSerial;

            if(currentData.LeaderSerial == selectFrameSerial)
            {
              currentData.LeaderSerial = oldSerial;
            }
            else if(currentData.LeaderSerial == oldSerial)
            {
              currentData.LeaderSerial = selectFrameSerial;
            }
          }

          else
          {
            // A card from outside the team replaces the tapped slot's card. If the replaced card
            // was the leader, the new card takes over as leader.
            currentData.MemberList[m_setMemberSelectIndex].Serial = selectSerial;

            if(currentData.LeaderSerial == m_setMemberSelectSerial)
            {
              currentData.LeaderSerial = selectSerial;
            }
          }

          m_step = SETDECK_STEP.UPDATE;
          m_setTeamMember.GetComponent<SetTeamMember>().OnClose();
          
          setTeamParamater(currentData, m_selectTeamObjIndex);
          m_setMemberSelectSerial = 0;
          m_setMemberSelectIndex = 0;

          // Slot 5 may have changed, so the style changer is refreshed. In the tutorial, this
          // member pick moves on to the next demo.
          setStyleName(5);
          if (m_tutorialStep == TUTORIAL_STEP.DEMO_END)
          {
            SingletonBehaviour<Tutorial>.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.SET_TEAM, Tutorial.DEMO_NAVI_NAME_NO.SET_TEAM_03);
            SingletonBehaviour<Tutorial>.Instance.DeleteFingerAnime();
            m_tutorialStep = TUTORIAL_STEP.SELECTED;
          }
          return;
        }
        break;

      // Same setup as MEMBER_INIT, but in all-set mode, where the picker fills the whole team at
      // once.
      case SETDECK_STEP.ALL_MEMBER_INIT:
        if(m_setTeamMember == null)
        {
          UnityEngine.Object memBerObj = SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Load("SetTeamMember", typeof(GameObject), "SetTeam");
          m_setTeamMember = UnityEngine.Object.Instantiate(memBerObj) as GameObject;
          m_setTeamMember.transform.SetParent(gameObject.transform);

          RectTransform memberRect = m_setTeamMember.GetComponent<RectTransform>();
          memberRect.offsetMax = Vector2.zero;
          memberRect.offsetMin = Vector2.zero;
        }
        else
        {
          m_setTeamMember.GetComponent<SetTeamMember>().SetStart();
        }
        
        m_setTeamMember.GetComponent<SetTeamMember>().SetAllSet(true);

        long leaderSerialAll = m_teamDataList[m_selectTeamDataIndex].LeaderSerial;
        m_setTeamMember.GetComponent<SetTeamMember>().SetParam(m_teamDataList[m_selectTeamDataIndex].MemberList, m_setMemberSelectSerial, leaderSerialAll);

        m_styleChanger.SetVisible(false);
        m_step = SETDECK_STEP.ALL_MEMBER_UPDATE;

        break;
      
      case SETDECK_STEP.ALL_MEMBER_UPDATE:
        if(m_isBack)
        {
          m_isBack = false;
          m_step = SETDECK_STEP.UPDATE;
          m_setTeamMember.GetComponent<SetTeamMember>().OnClose();
          return;
        }
        if (m_CloseFlg)
        {
          m_isBack = false;
          onEnd();
          return;
        }

        if(m_setTeamMember.GetComponent<SetTeamMember>().IsDecideAllSet)
        {
          m_setTeamMember.GetComponent<SetTeamMember>().IsDecideAllSet = false;

          //リーダーチェック
          TeamData currentData = m_teamDataList[m_selectTeamDataIndex];
          // leaderIndex is the slot of the current leader. If the leader is no longer in the team,
          // the first slot with a card is used, and its card becomes the leader.
          int leaderIndex = 0;
          foreach(TeamMemberData member in currentData.MemberList)
          {
            if(currentData.LeaderSerial == member.Serial)
            {
              break;
            }
            ++leaderIndex;
          }

          //リーダー外してるので一番若い番号のにリーダー付ける
          if(leaderIndex >= currentData.MemberList.Count)
          {
            leaderIndex = 0;
            foreach(TeamMemberData CheckMemberData in currentData.MemberList)
            {
              if(CheckMemberData.Serial > 0)
              {
                currentData.LeaderSerial = CheckMemberData.Serial;
                break;
              }
              ++leaderIndex;
            }
          }

          // Negative entries are dropped, the rest keep picker order, and the list is padded with
          // 0 back to its original count. Then the first non-positive entry becomes -1, the helper
          // slot. The list needs at least six entries for the reorder below.
          List<long> serialResult2 = m_setTeamMember.GetComponent<SetTeamMember>().GetAllSet();

          List<long> serialResult = new List<long>();
          int allLength = serialResult2.Count;


          foreach(long serial in serialResult2)
          {
            if(serial >= 0)
            {
              serialResult.Add(serial);
            }
          }

          int editLength = serialResult.Count;

          if(editLength < allLength)
          {
            for(int ii = 0 ; ii < allLength - editLength; ii++)
            {
              serialResult.Add(0);
            }
          }

          int jj = 0;

          //-1を作る
          foreach(long serial in serialResult)
          {
            if(serial <= 0)
            {
              serialResult[jj] = -1;
              break;
            }
            ++jj;
          }

          serialResult2 = serialResult;

          List<long> edittedSerial = new List<long>();
          foreach(long serial in serialResult2)
          {
            edittedSerial.Add(serial);
          }

          // Picker order is mapped onto slots 5, 4, 3, 0, 1, 2. Example: picks [A, B, C] padded to
          // [A, B, C, -1, 0, 0] end up as slot 5 = A, 4 = B, 3 = C, slot 0 = helper, and slots 1
          // and 2 empty.
          edittedSerial[0] = serialResult2[3];
          edittedSerial[1] = serialResult2[4];
          edittedSerial[2] = serialResult2[5];

          edittedSerial[3] = serialResult2[2];
          edittedSerial[4] = serialResult2[1];
          edittedSerial[5] = serialResult2[0];

          jj = 0;
          foreach(long serial in edittedSerial)
          {
            currentData.MemberList[jj].Serial = serial;
            jj++;
          }

          // Leadership stays with the slot position: whatever card now sits in the leader's slot
          // becomes leader, or else the first slot with a card.
          if(currentData.MemberList[leaderIndex].Serial > 0)
          {
            currentData.LeaderSerial = currentData.MemberList[leaderIndex].Serial;
          }
          else
          {
            //一番若い番号にリーダー付ける
            foreach(TeamMemberData CheckMemberData in currentData.MemberList)
            {
              if(CheckMemberData.Serial > 0)
              {
                currentData.LeaderSerial = CheckMemberData.Serial;
                break;
              }
            }
          }

          m_step = SETDECK_STEP.UPDATE;
          m_setTeamMember.GetComponent<SetTeamMember>().OnClose();

          setTeamParamater(currentData, m_selectTeamObjIndex);

          m_setMemberSelectSerial = 0;
          m_setMemberSelectIndex = 0;

          setStyleName(5);
          return;
        }

        break;
    }

    // The main window is hidden while either picker is open.
    if(m_step == SETDECK_STEP.ALL_MEMBER_UPDATE || m_step == SETDECK_STEP.MEMBER_UPDATE)
    {
      m_window.SetActive(false);
    }
    else
    {
      m_window.SetActive(true);
    }

    // The swipe arrows are hidden in formation mode.
    if(m_isPosChangeMode)
    {
      foreach(GameObject flinkObject in m_flinkObjectList)
      {
        flinkObject.SetActive(false);
      }
    }
    else
    {
      foreach(GameObject flinkObject in m_flinkObjectList)
      {
        flinkObject.SetActive(true);
      }
    }

    m_flickTime += Time.deltaTime * FLICK_SPEED;

    m_flickTime2 += Time.deltaTime * FLICK_SPEED2;
    // The device back button sets m_isBack only when the close button is usable and no overlay
    // scene, dialog, formation mode or rename popup is active. The step machine handles it on the
    // next frame.
    if(m_isBack == false && m_buttonClose.activeSelf && m_buttonClose.GetComponent<UnityEngine.UI.Button>().interactable)
    {
      // チップス表示中は戻れない
      if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("Tips"))
      {
        return;
      }
      // Indicator表示中は戻れない
      if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("DummyIndicator"))
      {
        return;
      }
      // LimitBreakPopup表示中は戻れない
      if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("CharaMaxPopup"))
      {
        return;
      }
      // Popup表示中は戻れない
      if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("UmehoshiPopup"))
      {
        return;
      }
      // Demo再生中は戻れない
      if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo"))
      {
        return;
      }
      // CharaDetail表示中は戻れない
      if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
      {
        return;
      }
      // CommonAlert表示中は戻れない
      if(CommonAlert.CheckEnable())
      {
        return;
      }
      // ポジション変更中は戻れない
      if(m_isPosChangeMode == true)
      {
        return;
      }
      // 名前入力中は戻れない
      if (m_teamNamePopup != null)
      {
        return;
      }

      bool isBack = SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(gameObject);

      if(isBack)
      {
        SoundManager.Play((int)SoundEnums.GlobalMenuSe.BACK, -1);
        m_isBack = true;
      }
    }
  }

  /// <summary>
  /// Returns the number of the first team with no member whose front, back or special attack has
  /// DamageFlg &gt; 0, or 0 when every team has such a member. Slots without a card and cards
  /// without a master entry are skipped.
  /// </summary>
  private int getNoPermitDecide()
  {
    foreach(TeamData data in m_teamDataList)
    {
      bool isExistDamage = false;
      foreach(TeamMemberData member in data.MemberList)
      {
        long serial = member.Serial;
        if (serial <= 0) continue;

        CardClass cardData = CardCache.Find(serial);

        CardDetail cardDetail = Master.Instance.FindEntity<CardEntity>().Find(cardData.ItemNo);
        
        if (cardDetail == null) continue;

        int attackNo1 = cardDetail.AttackNo1;
        AttackDetail attackDetail = Master.Instance.FindEntity<AttackEntity>().Find(attackNo1);
        if (attackDetail != null && attackDetail.DamageFlg > 0)
        {
          isExistDamage = true;
          break;
        }

        int attackNo2 = cardDetail.AttackNo2;
        AttackDetail attackDetail2 = Master.Instance.FindEntity<AttackEntity>().Find(attackNo2);
        if (attackDetail2 != null && attackDetail2.DamageFlg > 0)
        {
          isExistDamage = true;
          break;
        }

        int specialNo = cardDetail.SpecialAttackNo;
        SpecialAttackDetail specialDetail = Master.Instance.FindEntity<SpecialAttackEntity>().Find(specialNo);
        if (specialDetail != null && specialDetail.DamageFlg > 0)
        {
          isExistDamage = true;
          break;
        }
      }

      // The placeholder has TeamNo 0 and no members, so reaching it returns 0, the same value as
      // success. It is last in the list, so every real team has already passed by then.
      if(!isExistDamage)
      {
        return data.TeamNo;
      }

    }

    return 0;
  }

  /// <summary>
  /// Shows the save confirmation: Yes saves through onDecidePopupYes, and No returns to UPDATE.
  /// During the tutorial, the alert gets the tutorial finger.
  /// </summary>
  private void onDecidePopup()
  {
    string yesText = LocalizedString.Get("teamDecideYes");
    string noText = LocalizedString.Get("no");
    CommonAlert.Show(LocalizedString.Get("decideTeam"), CommonAlert.CA_YESNO, onDecidePopupYes, onDecidePopupNo, null, yesText, noText);

    // チュートリアル時のみ指アニメーションを表示
    if (m_tutorialStep == TUTORIAL_STEP.POPUP)
    {
      CommonAlert.SetTutorialAlert("SetTeam");
    }
  }

  /// <summary>
  /// API_WAIT has no case in Update, so the screen idles until setTeamDelegate runs.
  /// </summary>
  private void onDecidePopupYes()
  {
    m_step = SETDECK_STEP.API_WAIT;
    onDecide();
  }

  private void onDecidePopupNo()
  {

    if (m_tutorialStep == TUTORIAL_STEP.POPUP)
    {
      // 指アニメーションを削除
      SingletonBehaviour<Tutorial>.Instance.DeleteFingerAnime();
      // チュートリアルの状態を戻す
      m_tutorialStep = TUTORIAL_STEP.SELECTED_DEMO_END;
    }
    m_step = SETDECK_STEP.UPDATE;
  }

  private void onDecideNameOverYes()
  {
    m_step = SETDECK_STEP.UPDATE;
  }

  /// <summary>
  /// Sends every real team, skipping the placeholder. Each team carries its name, leader serial,
  /// and the card serial and slot number of each slot; the selected team number is sent too. It
  /// then shows the loading indicator and blocks menu touches until setTeamDelegate.
  /// </summary>
  private void onDecide()
  {
    Hashtable h = new Hashtable();
    List<Hashtable> teamList = new List<Hashtable>();

    foreach(TeamData data in m_teamDataList)
    {
      if(data.TeamNo > 0)
      {
        List<Hashtable> cards = new List<Hashtable>();

        List<TeamMemberData> memberDataList = data.MemberList;
        foreach(TeamMemberData memberParam in memberDataList)
        {
          Hashtable memberHash = new Hashtable();
          memberHash["cardSerial"] = memberParam.Serial;
          memberHash["slotNo"] = memberParam.SlotNo;
          cards.Add(memberHash);
        }

        Hashtable tempo = new Hashtable();
        tempo["teamNo"] = data.TeamNo;
        tempo["name"] = data.TeamName;
        tempo["leaderSerial"] = data.LeaderSerial;
        tempo["cards"] = cards;
        teamList.Add(tempo);
      }
    }

    h["teams"] = teamList;
    h["selectTeamNo"] = m_selectTeamNo;

    GameRequest.Card.SetTeam(h, setTeamDelegate, null, false);
    LoadIndicator.Instance.Show(false);
    Menu.SetInvalidTouch(true);
  }

  private void yesCall2()
  {
    onClose();
  }

  /// <summary>
  /// Handles the save response. A failure offers a retry or returns to m_oldStep. A response
  /// listing ngTeams applies the names it gives, shows an alert and keeps the screen open.
  /// Otherwise, the selected team's leader is copied to the player parameters, the field map and
  /// team view are told to refresh, and the screen closes.
  /// </summary>
  private void setTeamDelegate(PRIROVEL.Engine.RequestParameter _parameter)
  {
    Menu.SetInvalidTouch(false);

    LoadIndicator.Instance.Hide();
    
    if (GameRequest.AppRequestHandling.IsForceMoving(_parameter, yesCall2))
    {
      return;
    }
    else if(_parameter != null)
    {
      if(_parameter.IsFailed)
      {
        // Retryable errors ask Yes (send again) or No (return to m_oldStep); other errors offer
        // only the No action.
        if(_parameter.EnableRetry)
        {
          string message = String.Format(LocalizedString.Get("errorMessageRetry"), _parameter.UserError);
          CommonAlert.Show(message , CommonAlert.CA_YESNO, yesCall, noCall);
          UnityEngine.Debug.LogWarning(_parameter.Error);
        }
        else
        {
          CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES, noCall);
        }
        return;
      }
      else
      {
        Hashtable res = _parameter.Response;

        if (res["result"] is IDictionary)
        {
          IDictionary resultDic = res["result"] as IDictionary;
          // Each ngTeams entry carries a teamNo and the name to use. Both the data list and any
          // page showing that team are updated, and the step waits in NG_WARD_WAIT for the alert.
          if (resultDic.Contains("ngTeams"))
          {
            // パーティ名が不正な場合
            IList ngTeams = (IList)resultDic["ngTeams"];
            foreach(Dictionary<string, object> data in ngTeams)
            {
              int teamNo = JsonUtil.getIntValue(data, "teamNo");
              string name = JsonUtil.getStringValue(data, "name");

              foreach(TeamData targetData in m_teamDataList)
              {
                if(targetData.TeamNo == teamNo)
                {
                  targetData.TeamName = name;
                }
              }
            }

            foreach(TeamObject teamObj in m_teamObjectList)
            {
              int teamNo = teamObj.TeamNo;
              foreach(TeamData targetData in m_teamDataList)
              {
                if(targetData.TeamNo == teamNo)
                {
                  teamObj.SetName(targetData.TeamName);
                }
              }
            }

            string ngWardText = LocalizedString.Get("ngWardSetTeam");
            CommonAlert.Show(ngWardText, CommonAlert.CA_YES, NGyesCall);
            m_step = SETDECK_STEP.NG_WARD_WAIT;
            return;
          }
        }

        //HomePageに反映
        int teamNo2 = TeamCache.SelectTeamNo;

        // The leader is read from the team that TeamCache reports as selected, and copied to the
        // player parameters.
        TeamClass setTeamCache = TeamCache.Find(teamNo2);
        long leader = setTeamCache.LeaderSerial;

        PlayerParameterClass playerParam = PlayerParameterCache.GetAll();
        playerParam.LeaderSerial = leader;

        GameObject obj = SingletonBehaviour<PFSceneManager>.Instance.GetScene("FieldMap");

        if(obj != null)
        {
          FieldMap script = obj.GetComponent<FieldMap>();
          script.ChangePlayerRequet();
        }

        // メニューの情報を更新
        GameObject menu = GameObject.Find("FieldMapArea(Clone)/TeamViewBase");
        if (menu != null)
        {
          TeamViewBase menuScript = menu.GetComponent<TeamViewBase>();
          menuScript.ChangeTeamFlg(true);
        }
      }
    }
    onClose();
  }

  /// <summary>
  /// Retry sends the same data again.
  /// </summary>
  private void yesCall()
  {
    onDecide();
    m_step = SETDECK_STEP.API_WAIT;
  }

  /// <summary>
  /// A declined retry returns to the step saved in m_oldStep.
  /// </summary>
  private void noCall()
  {
    m_step = m_oldStep;
  }
  private void NGyesCall()
  {
    m_step = SETDECK_STEP.UPDATE;
  }

  /// <summary>
  /// Pulses between preColor / 1.5 and preColor × 1.5 as PingPong(m_flickTime, 1) goes 0 → 1 → 0
  /// every 2 s. With white, each channel swings from about 0.67 to 1.5.
  /// </summary>
  private Color getBlinkColor()
  {
    return Color.Lerp(m_preColor / 1.5f, m_preColor * 1.5f, Mathf.PingPong(m_flickTime, 1));
  }

  private Color getBlinkColor2()
  {
    return Color.Lerp(m_preColor / 1.5f, m_preColor * 1.5f, Mathf.PingPong(m_flickTime2, 1));
  }

  /// <summary>
  /// Advances the display mode one step around the cycle and shows the matching info text.
  /// MemberObject.Update animates the panels.
  /// </summary>
  private void setNextMode()
  {
    GameObject infoText = m_bgBase1.transform.FindChild("PlateBase2/InfoImage/InfoText").gameObject;

    switch(m_mode)
    {
      case SETDECK_MODE.STATUS:
        m_mode = SETDECK_MODE.STYLE;
        infoText.GetComponent<UnityEngine.UI.Text>().text = LocalizedString.Get("teamInfo2");
      break;

      case SETDECK_MODE.STYLE:
        m_mode = SETDECK_MODE.BUFF;
        infoText.GetComponent<UnityEngine.UI.Text>().text = LocalizedString.Get("teamInfo3");
      break;

      case SETDECK_MODE.BUFF:
        m_mode = SETDECK_MODE.ACTION;
        infoText.GetComponent<UnityEngine.UI.Text>().text = LocalizedString.Get("teamInfo4");
      break;

      case SETDECK_MODE.ACTION:
        m_mode = SETDECK_MODE.STATUS;
        infoText.GetComponent<UnityEngine.UI.Text>().text = LocalizedString.Get("teamInfo1");
      break;
    }
  }

  /// <summary>
  /// Lights the icon at m_selectTeamDataIndex. Outside formation mode and the tutorial, a
  /// placeholder page dims both plates and hides the info, and a real team also becomes
  /// m_selectTeamNo.
  /// </summary>
  private void setIconTeamSelect()
  {
    if(m_iconTeamSelectList.Count > 0)
    {
      int selectIndex = m_selectTeamDataIndex;

      int index = 0;
      foreach(GameObject iconObject in m_iconTeamSelectList)
      {
        GameObject onImage = iconObject.transform.FindChild("OnImage").gameObject;

        if(selectIndex == index)
        {
          onImage.SetActive(true);
        }
        else
        {
          onImage.SetActive(false);
        }
        ++index;
      }

      if(!m_isPosChangeMode && m_tutorialStep == TUTORIAL_STEP.NO_TUTORIAL)
      {
        GameObject cloudLeft = m_bgBase1.transform.FindChild("PlateBase/PlateBase2Black").gameObject;
        GameObject cloudRight = m_bgBase1.transform.FindChild("PlateBase2/PlateBase2Black").gameObject;
        GameObject infoObj = m_bgBase1.transform.FindChild("PlateBase2/InfoImage").gameObject;
        
        if(m_teamDataList[selectIndex].TeamNo == 0)
        {
          cloudLeft.SetActive(true);
          cloudRight.SetActive(true);
          infoObj.SetActive(false);
        }
        else
        {
          m_selectTeamNo = m_teamDataList[selectIndex].TeamNo;
          cloudLeft.SetActive(false);
          cloudRight.SetActive(false);
          infoObj.SetActive(true);
        }
      }
    }
  }

  /// <summary>
  /// Returns null when no team has that number.
  /// </summary>
  private TeamData getCharaData(int teamNo)
  {
    TeamData chara = m_teamDataList.Find(x => x.TeamNo == teamNo);

    return chara;
  }

  /// <summary>
  /// Touch callback. It resets drag and scroll state on Began. In formation mode it drags and swaps
  /// slots; otherwise it applies queued rotations. Finally it handles slot taps or, when there is
  /// no tap, swiping between teams. It is ignored before the window opens and while CharaDetail or
  /// an alert is shown.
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

    if(_info.TouchType == TouchEventType.Began)
    {
      m_isTouchBegin = false;
      m_isScrollMove = false;
      if(m_teamNamePopup == null){
        Menu.SetInvalidTouch(false);
      }
      // A drag left unfinished returns its slot home at the next Began.
      if(m_dragIndex >= 0)
      {
        TeamObject teamObject = m_teamObjectList[m_selectTeamObjIndex];
        teamObject.SetFirstPosition(m_dragIndex);
        m_dragIndex = -1;
      }
    }

    if(PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
    {
      return;
    }
    if(CommonAlert.CheckEnable())
    {
      return;
    }

    if(m_isPosChangeMode && m_step == SETDECK_STEP.UPDATE)
    {
      TeamObject teamObject = m_teamObjectList[m_selectTeamObjIndex];

      GameObject canvas = GameObject.Find("AlertCanvas");
      GameObject touchIconObj = m_moveImage;
      bool isObjectTouch = false;
      // During a drag, moving outside the move area counts as a drop.
      if(m_dragIndex >= 0 && _info.TouchType == TouchEventType.Moved)
      {
        if(touchIconObj.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Moved) == false)
        {
          isObjectTouch = true;
        }
      }

      // With no drag yet, the slot under the finger is picked up and moved under AlertCanvas,
      // which the position conversion below is relative to.
      if(m_dragIndex < 0)
      {
        m_dragIndex = teamObject.GetIconAllClick(_info, TouchEventType.Moved);
        if(m_dragIndex >= 0)
        {
          SoundManager.Play((int)SoundEnums.GlobalMenuSe.CHANGE_POSITION_TOUCH, -1);

          GameObject iconObj = teamObject.GetCharaObject(m_dragIndex);
          iconObj.transform.SetParent(canvas.transform);
        }
      }
      else
      {
        Menu.SetInvalidTouch(true);

        // Converts the device position to canvas units around the centre. Example: a 1080-wide
        // screen with a 720-wide canvas gives a rate of 0.667, and a touch at x 810 maps to (810 −
        // 540) × 0.667 = 180.
        Vector2 currentPos = Vector2.zero;

        RectTransform canvasRect = canvas.GetComponent<RectTransform>();

        float harfScreenWidth = -Screen.width * 0.5f;
        float harfScreenHeight = -Screen.height * 0.5f;

        float rangeRateX = canvasRect.rect.width / Screen.width;
        float rangeRateY = canvasRect.rect.height / Screen.height;

        currentPos = new Vector2(rangeRateX * (harfScreenWidth + _info.DevicePos.x), rangeRateY * (harfScreenHeight + _info.DevicePos.y));

        teamObject.SetCharaPosition(m_dragIndex, currentPos);

        // On release, the slot under the finger other than the dragged one is the target. With no
        // target, the dragged slot goes home.
        if(_info.TouchType == TouchEventType.Ended || isObjectTouch)
        {
          SoundManager.Play((int)SoundEnums.GlobalMenuSe.CHANGE_POSITION_DETERMINATION, -1);

          int touchIndex = teamObject.GetIconAllClick(_info, TouchEventType.Ended, m_dragIndex);
          int oldTouchIndex = m_dragIndex;

          if(oldTouchIndex < 0 || touchIndex < 0)
          {
            teamObject.SetFirstPosition(m_dragIndex);
            m_dragIndex = -1;
            return;
          }

          if(touchIndex >= 0)
          {
            // A drag-swap exchanges only serials and leaves LeaderSerial untouched, so the leader
            // mark follows its card to the new slot.
            TeamData currentData = m_teamDataList[m_selectTeamDataIndex];
            List<TeamMemberData> memberList = currentData.MemberList;

            TeamMemberData fromData = memberList[touchIndex];
            long fromValue = fromData.Serial;
            TeamMemberData toData = memberList[oldTouchIndex];
            long toValue = toData.Serial;

            fromData.Serial = toValue;
            toData.Serial = fromValue;

            teamObject.SetFirstPosition(m_dragIndex);
            setTeamParamater(currentData, m_selectTeamObjIndex);

            setStyleName(5);

            m_dragIndex = -1;
          }
        }
      }

      // In formation mode, the back button leaves formation mode instead of closing the screen,
      // unless an overlay is active.
      bool isBack = SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(gameObject);

      if(isBack)
      {
        // チップス表示中は戻れない
        if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("Tips"))
        {
          return;
        }
        // Indicator表示中は戻れない
        if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("DummyIndicator"))
        {
          return;
        }
        // LimitBreakPopup表示中は戻れない
        if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("CharaMaxPopup"))
        {
          return;
        }
        // Popup表示中は戻れない
        if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("UmehoshiPopup"))
        {
          return;
        }
        // Demo再生中は戻れない
        if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo"))
        {
          return;
        }
        // CharaDetail表示中は戻れない
        if (PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
        {
          return;
        }
        // CommonAlert表示中は戻れない
        if(CommonAlert.CheckEnable())
        {
          return;
        }

        pushFormationButton();

      }
    }
    else if(!m_isPosChangeMode && m_step == SETDECK_STEP.UPDATE)
    {
      // Applies a rotation queued by the style changer. A right turn moves each card one place
      // clockwise around the two columns: old 0 → 3, 3 → 4, 4 → 5, 5 → 2, 2 → 1, 1 → 0. The leader
      // serial is unchanged, so leadership moves with the card.
      TeamObject teamObject = m_teamObjectList[m_selectTeamObjIndex];

      if(teamObject.IsRightTurnFlag)
      {
        teamObject.IsRightTurnFlag = false;

        TeamData currentData = m_teamDataList[m_selectTeamDataIndex];
        List<long> serialResult = new List<long>();
        foreach(TeamMemberData member in currentData.MemberList)
        {
          serialResult.Add(member.Serial);
        }

        int index = 0;

        foreach(TeamMemberData member in currentData.MemberList)
        {
          long from = 0;
          if(index == 0)
          {
            from = serialResult[1];
          }
          else if(index == 1)
          {
            from = serialResult[2];
          }
          else if(index == 2)
          {
            from = serialResult[5];
          }
          else if(index == 3)
          {
            from = serialResult[0];
          }
          else if(index == 4)
          {
            from = serialResult[3];
          }
          else if(index == 5)
          {
            from = serialResult[4];
          }

          member.Serial = from;
          index++;
        }
        setTeamParamater(currentData, m_selectTeamObjIndex);
        teamObject.SetTeamObjPos(true);
      }
      else if(teamObject.IsLeftTurnFlag)
      {
        teamObject.IsLeftTurnFlag = false;
        TeamData currentData = m_teamDataList[m_selectTeamDataIndex];
        List<long> serialResult = new List<long>();
        foreach(TeamMemberData member in currentData.MemberList)
        {
          serialResult.Add(member.Serial);
        }

        int index = 0;
        // A left turn is the reverse: old 0 → 1, 1 → 2, 2 → 5, 5 → 4, 4 → 3, 3 → 0.
        foreach(TeamMemberData member in currentData.MemberList)
        {
          long from = 0;
          if(index == 0)
          {
            from = serialResult[3];
          }
          else if(index == 1)
          {
            from = serialResult[0];
          }
          else if(index == 2)
          {
            from = serialResult[1];
          }
          else if(index == 3)
          {
            from = serialResult[4];
          }
          else if(index == 4)
          {
            from = serialResult[5];
          }
          else if(index == 5)
          {
            from = serialResult[2];
          }
          member.Serial = from;
          index++;
        }
        setTeamParamater(currentData, m_selectTeamObjIndex);
        teamObject.SetTeamObjPos(false);
      }
    }

    // ポジション変更の選択
    if(m_teamObjectList.Count > 0 && m_step == SETDECK_STEP.UPDATE)
    {
      // A tap on a slot, other than the helper slot, opens the single-slot picker on the next
      // frame, unless a swipe is in progress.
      int index = m_teamObjectList[m_selectTeamObjIndex].GetFrameClick();

      if(index >= 0)
      {
        if(m_isScrollMove)
        {
          return;
        }

        // チュートリアル時の有効制御
        if (m_tutorialStep != TUTORIAL_STEP.NO_TUTORIAL)
        {
          // During the tutorial, only slot 1 is accepted and only in DEMO_END; accepting it ends
          // the first demo.
          if (m_tutorialStep != TUTORIAL_STEP.DEMO_END)
          {
            return;
          }
          // 2人目のSerialじゃ無ければ開いた時の動作
          else if (index != 1)
          {
            return;
          }
          else
          {
            // 指アニメーションを削除
            SingletonBehaviour<Tutorial>.Instance.DeleteFingerAnime();
            // チュートリアル：最初のデモを終了する
            SingletonBehaviour<Tutorial>.Instance.OnCloseDemo();
          }
        }

        m_teamObjectList[m_selectTeamObjIndex].ResetFrameClick();
        SoundManager.Play((int)SoundEnums.CommonSe.SELECT, -1);

        m_setMemberSelectIndex = index;
        m_setMemberSelectSerial = m_teamObjectList[m_selectTeamObjIndex].GetSerial(index);

        m_step = SETDECK_STEP.MEMBER_INIT;
        return;
      }

      else if(m_step == SETDECK_STEP.UPDATE)
      {
        if (m_tutorialStep != TUTORIAL_STEP.NO_TUTORIAL )
        {
          return;
        }

        // Swiping needs both page objects.
        if (m_teamObjectList.Count <= 1)
        {
          return;
        }

        GameObject slideTouchObj = m_slideImage;

        // A swipe whose touch leaves the slide area ends as if released.
        if(m_isTouchBegin && _info.TouchType == TouchEventType.Moved)
        {
          if(slideTouchObj.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Moved) == false)
          {
            m_isTouchBegin = false;
          }
        }

        int objIndex1 = m_selectTeamObjIndex;
        int objIndex2 = 1;
        if(objIndex1 == 0)
        {
          objIndex2 = 1;
        }
        else
        {
          objIndex2 = 0;
        }

        TeamObject teamObject1 = m_teamObjectList[objIndex1];
        // More than 10 units off centre counts as scrolling.
        if(teamObject1.GetPosX() > 10 || teamObject1.GetPosX() < -10)
        {
          m_isScrollMove = true;
        }
        TeamObject teamObject2 = m_teamObjectList[objIndex2];

        if(m_isPosChangeMode == false)
        {
          // A swipe starts on a Began inside the slide area. Moved and Stationary events then move
          // the page by the finger's X travel in device pixels.
          if(!m_isTouchBegin && slideTouchObj.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Began))
          {
            m_oldPosX = teamObject1.GetPosX();
            m_oldTouchPosX = _info.DevicePos.x;
            m_isTouchBegin = true;
          }
          else if(m_isTouchBegin)
          {
            if(_info.TouchType == TouchEventType.Moved || _info.TouchType == TouchEventType.Stationary)
            {
              float subPosX = _info.DevicePos.x - m_oldTouchPosX;
              teamObject1.SetPosX(m_oldPosX + subPosX);
            }
          }
        }
        // Distance between the two pages; a quarter of it (135) is the release threshold below.
        float width = 540;

        // Team移動方向確認
        if(teamObject1.GetPosX() > 0)
        {
          // Dragging right reveals the previous team, wrapping from index 0 to the last entry. The
          // other page is refilled only when it shows a different team.
          int teamIndex = m_selectTeamDataIndex - 1;
          if(teamIndex < 0)
          {
            teamIndex = m_teamDataList.Count - 1;
          }

          // オブジェクトの設定を変更
          TeamData toData = m_teamDataList[teamIndex];
          if(teamObject2.TeamNo != toData.TeamNo)
          {
            setTeamParamater(toData, objIndex2);
          }
        }
        else if(teamObject1.GetPosX() < 0)
        {
          // Dragging left reveals the next team, wrapping past the last entry to index 0.
          int teamIndex = m_selectTeamDataIndex + 1;
          if(teamIndex > m_teamDataList.Count - 1)
          {
            teamIndex = 0;
          }

          // オブジェクトの設定を変更
          TeamData toData = m_teamDataList[teamIndex];
          if(teamObject2.TeamNo != toData.TeamNo)
          {
            setTeamParamater(toData, objIndex2);
          }
        }

        // After release, a page within 135 units springs back to 0 at 2000 units per second.
        // Beyond that, it keeps going out to ±540 (about 10 frames at 60 fps from 200), and then
        // the pages trade roles.
        if(!m_isTouchBegin)
        {
          float lengthBorder = width / 4;
          float pos = teamObject1.GetPosX();
          float time = 0;
          if(pos != 0)
          {
            if(pos > 0 && pos <= lengthBorder)
            {
              time = Time.deltaTime * 2000;
              pos -= time;
              if(pos < 0)
              {
                pos = 0;
              }
              teamObject1.SetPosX(pos);
            }
            else if(pos < 0 && pos >= -lengthBorder)
            {
              time = Time.deltaTime * 2000;
              pos += time;

              if(pos > 0)
              {
                pos = 0;
              }
              teamObject1.SetPosX(pos);
            }
            else if(pos > lengthBorder)
            {
              time = Time.deltaTime * 2000;
              pos += time;

              if(pos >= width)
              {
                pos = width;

                // The incoming page, now at 0, becomes the current one, and the selection indices
                // are looked up from its team number.
                if(m_selectTeamObjIndex == 0)
                {
                  m_selectTeamObjIndex = 1;
                  objIndex2 = 0;
                }
                else
                {
                  m_selectTeamObjIndex = 0;
                  objIndex2 = 1;
                }

                m_selectTeamNo = m_teamObjectList[m_selectTeamObjIndex].TeamNo;

                int dataIndex = 0;
                foreach(TeamData data in m_teamDataList)
                {
                  if(data.TeamNo == m_selectTeamNo)
                  {
                    m_selectTeamDataIndex = dataIndex;
                    break;
                  }
                  ++dataIndex;
                }

                teamObject1.SetPosX(pos);
                setIconTeamSelect();
                setStyleName(5);
              }
              else
              {
                teamObject1.SetPosX(pos);
              }
            }
            else if(pos < -lengthBorder)
            {
              time = Time.deltaTime * 2000;
              pos -= time;

              if(pos <= -width)
              {
                pos = width;

                if(m_selectTeamObjIndex == 0)
                {
                  m_selectTeamObjIndex = 1;
                  objIndex2 = 0;
                }
                else
                {
                  m_selectTeamObjIndex = 0;
                  objIndex2 = 1;
                }

                m_selectTeamNo = m_teamObjectList[m_selectTeamObjIndex].TeamNo;

                int dataIndex = 0;
                foreach(TeamData data in m_teamDataList)
                {
                  if(data.TeamNo == m_selectTeamNo)
                  {
                    m_selectTeamDataIndex = dataIndex;
                    break;
                  }
                  ++dataIndex;
                }

                teamObject1.SetPosX(pos);
                setIconTeamSelect();
                setStyleName(5);
              }
              else
              {
                teamObject1.SetPosX(pos);
              }
            }
          }
        }

        // When the current page is right of centre, the other page sits 540 to its left; otherwise
        // it sits 540 to its right.
        if(teamObject1.GetPosX() > 0)
        {
          teamObject2.SetPosX(teamObject1.GetPosX() - width);
        }
        else
        {
          teamObject2.SetPosX(teamObject1.GetPosX() + width);
        }
      }

    }
  }

  /// <summary>
  /// Refreshes one page from a team, updates the icons, and tells Menu whether unsaved edits exist
  /// (1) or not (0). Indices past the page count are ignored.
  /// </summary>
  private void setTeamParamater(TeamData teamData, int selectTeamObjIndex)
  {
    if(selectTeamObjIndex >= m_teamObjectList.Count)
    {
      return;
    }

    TeamObject teamObject = m_teamObjectList[selectTeamObjIndex];
    teamObject.SetParam(teamData, m_areaAbility);

    // フレームの変更
    setIconTeamSelect();

    // 保存用
    if(isChanged())
    {
      Menu.SetNoChangePlate(1);
    }
    else
    {
      Menu.SetNoChangePlate(0);
    }
  }

  /// <summary>
  /// Saves the current step for onPopupNo. It closes at once when nothing changed; otherwise it
  /// asks for confirmation first, and since CLOSE_POPUP has no case in Update, the screen idles
  /// until a button is chosen.
  /// </summary>
  private void onEnd()
  {
    m_oldStep = m_step;
    bool isChanged = this.isChanged();
    
    if(isChanged)
    {
      SoundManager.Play((int)SoundEnums.GlobalMenuSe.BACK, -1);

      string yesText = LocalizedString.Get("teamEndYes");
      string noText = LocalizedString.Get("no");
      CommonAlert.Show(LocalizedString.Get("closeSetTeam"), CommonAlert.CA_YESNO, onClose, onPopupNo, null, yesText, noText);

      m_step = SETDECK_STEP.CLOSE_POPUP;
    }
    else
    {
      onClose ();
    }
  }

  /// <summary>
  /// Returns true as soon as any team differs from its baseline in name, leader, or any slot's
  /// serial or slot number. Both lists are built together, so they line up index by index.
  /// </summary>
  private bool isChanged()
  {
    int index = 0;
    foreach(TeamData data in m_teamDataList)
    {
      TeamData oldData = m_oldTeamDataList[index];

      if(data.TeamName != oldData.TeamName)
      {
        return true;
      }

      if(data.LeaderSerial != oldData.LeaderSerial)
      {
        return true;
      }

      int memberIndex = 0;
      foreach(TeamMemberData member in data.MemberList)
      {
        TeamMemberData oldMemberData = oldData.MemberList[memberIndex];

        if(member.Serial != oldMemberData.Serial)
        {
          return true;
        }

        if(member.SlotNo != oldMemberData.SlotNo)
        {
          return true;
        }
        ++memberIndex;
      }

      ++index;
    }
    return false;
  }

  /// <summary>
  /// Declining the close keeps editing: it clears the close request and Menu's end flag and returns
  /// to the saved step.
  /// </summary>
  private void onPopupNo()
  {
    Menu.SetInvalidTouch(false);

    Menu.SetEndFlg(false);
    m_CloseFlg = false;
    m_step = m_oldStep;
  }

  /// <summary>
  /// Shows the styles of the card in slot num on the style changer, or no style for an empty or
  /// helper slot. It is skipped when the current page is the placeholder.
  /// </summary>
  private void setStyleName(int num)
  {
    if (m_teamObjectList[m_selectTeamObjIndex].TeamNo <= 0)
    {
      return;
    }

    long serial = m_teamDataList[m_selectTeamDataIndex].MemberList[num].Serial;

    if (serial > 0)
    {
      CardClass card = CardCache.Find(serial);
      m_styleChanger.SetStyle((int)CharaStyleEnums.CharaStyleType.Body, card.Style1No, card.Style2No);
    }
    else
    {
      m_styleChanger.SetStyle((int)CharaStyleEnums.CharaStyleType.Body, 0, 0);
    }
  }

  /// <summary>
  /// Tears the screen down. It restores menu state and picks the plate value: 2 on an external
  /// close unless Menu already reports 3, otherwise 0. It hides the style changer, reopens the
  /// quest list when entered from a quest, and closes helper dialogs and popups. Finally it
  /// re-enables map touches, destroys the pages, unloads resources and unloads this scene.
  /// </summary>
  private void onClose()
  {
    Menu.SetInvalidTouch(false);
    
    // １つ前のArea情報に戻ったらローディング画面インジケータを非表示
    Menu.PopupCallback();

    Menu.GoEnd();

    Menu.SetEndFlg(false);
    
    if(m_teamNamePopup != null)
    {
      Menu.SetInvalidTouch(false);

      UnityEngine.Object.Destroy(m_teamNamePopup);
      m_teamNamePopup = null;
    }
    if(m_CloseFlg)
    {
      if(Menu.GetNoChangePlate() != 3)
      {
        Menu.SetNoChangePlate(2);
      }
    }
    else
    {
      Menu.SetNoChangePlate(0);
    }

    SoundManager.Play((int)SoundEnums.GlobalMenuSe.BACK, -1);
    m_CloseFlg = false;

    if (m_styleChanger != null)
    {
      m_styleChanger.SetVisible(false);
    }

    if(m_isFromQuest)
    {
      m_isFromQuest = false;
      SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("EpisodeList");
      // The team selected here is passed on to the quest list, then cleared so that the next
      // opening starts from TeamCache's selection.
      m_QuestSelectTeam = m_selectTeamNo;
      Menu.SetMenuIcon(Menu.SET_MENU_ICON.ICON_SET_CLOSE);
      EpisodeList.StartQuestSelect(m_LocationNo,m_QuestNo,m_HelperFriendCode, m_EpisodeMode, m_QuestSelectTeam);
      m_QuestSelectTeam = 0;
    }

    if(CommonSort.CheckEnable())
    {
      CommonSort.OnClose();
    }

    GameObject detailObject = GameObject.Find("CharaDetailFrame(Clone)");
    if(detailObject != null)
    {
      detailObject.GetComponent<CharaDetailFrame>().OnClose();
    }

    if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("UmehoshiPopup"))
    {
      UmehoshiPopup.OnClose();
    }

    if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("Store"))
    {
      Store.OnClose();
    }

    MapTouchAgent mapTouchAgent = SingletonBehaviour<MapTouchAgent>.Instance;
    if (mapTouchAgent)
    {
      mapTouchAgent.Valid(this.GetType().ToString());
    }

    foreach(TeamObject member in m_teamObjectList)
    {
      member.Destroy();
    }

    TextureCache.UnloadAll();
    SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Unload("SetTeam");
    SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Unload("CharaFrame");
    
    // 破棄処理
    SingletonBehaviour<Tutorial>.Instance.OnEnd();

    // 戻るボタンで戻れない制御
    Menu.SetBackVisilbe(false);
    SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("SetTeam");
  }
}
