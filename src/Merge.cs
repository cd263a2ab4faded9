using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// Many fields are static, so the material selection, the sort page, the prefab templates and the
/// scene state outlive a single opening of the screen. OnMergeInit empties materialList through
/// releaseMaterial, and OnMergeList resets the target to -1 and 0, so every opening starts from a
/// clean selection.
/// </summary>
public class Merge : PFScene
{
    /// <summary>
    /// Values of sceneNum. Some code compares sceneNum with the literals 1, 2 and 3, which are
    /// MERGE_LIST (choose target), MERGE_TARGET (target confirmation with material strip) and
    /// MERGE_MATERIAL (choose materials), so renumbering these values would break those checks.
    /// </summary>
    private enum MergeScene
    {
        MERGE_INIT = 0,
        MERGE_LIST,
        MERGE_TARGET,
        MERGE_MATERIAL,
        MERGE_EXECUTE,
        MERGE_COMPLETE,
        MERGE_FINISH,
    }

    /// <summary>
    /// Indexes into listPreColor and listNowColor; the order has to match the seven assignments in
    /// init and the seven-iteration loops in flickAnim.
    /// </summary>
    private enum COL
    {
        AQUA	=	0,
        GREEN,
        RED,
        PINK,
        BLUE,
        YELLOW,
        WHITE,
    }

    /// <summary>
    /// Button captions passed to CommonAlert.Show for every Yes/No warning in OnMergeExecuteCheck.
    /// </summary>
    private static string MERGE_YES = "強化する";
    private static string MERGE_NO = "い い え";
    /// <summary>
    /// Label lookup for the selection marks: resetNum numbers the materials from 1 in selection
    /// order and writes selectNum[count], so entry 0 is not read there, and only entries up to
    /// MATERIAL_MAX appear while the cap is 5.
    /// </summary>
    private static string[] selectNum = new string[21] { "0", "\u2460", "\u2461", "\u2462", "\u2463", "\u2464", "\u2465", "\u2466", "\u2467", "\u2468", "\u2469", "\u246a", "\u246b", "\u246c", "\u246d", "\u246e", "\u246f", "\u2470", "\u2471", "\u2472", "\u2473" };
    /// <summary>
    /// Uniform scale that Update applies to SpecialObject each frame while the bonus banner is
    /// visible.
    /// </summary>
    private static float scale = 1.0f;
    /// <summary>
    /// Bonus index from the server result ("bonusNo"). Update shows the multiplier banner only when
    /// it is above 1, hides SpecialObject2 when it is exactly 2, and resultAnimation uses it as the
    /// animation variant.
    /// </summary>
    private static int bonusNo = 0;
    /// <summary>
    /// BGM volume read in init. makeMergeDss lowers the master volume to 30 percent of it during
    /// the merge animation, and checkMerge and OnClose restore it.
    /// </summary>
    private static float mBGMVolume = 100f;

    // SortDialog
    private static int pageNum = 0;
    /// <summary>
    /// Sub-sort index cycled 0..6 by OnSubSort; it selects the "mergeInfo" title text and is passed
    /// to CharaFrame.SetStatus to choose what each frame shows.
    /// </summary>
    private static int subNum = 0;
    /// <summary>
    /// Sort keys for CardCache.Sort, indexed by pageNum.
    /// </summary>
    private static List<string> keyList = new List<string>();
    /// <summary>
    /// True while the common sort dialog is open. Update watches CommonSort.CheckEnable so that a
    /// dialog closed by other means still gets the normal back-button listener restored.
    /// </summary>
    private bool stateSortDialog = false;
    /// <summary>
    /// Set while a merge runs and the "MOUI" scene is loaded; while true Update ignores the back
    /// key. It is cleared in checkMerge, in the forced-move and failure paths of mergeDelegate.
    /// </summary>
    private bool mouiDisable = false;

    /// <summary>
    /// Current MergeScene as an int. It starts at 1 (list) before init runs, and init's OnMergeInit
    /// sets it to 0.
    /// </summary>
    private int sceneNum = 1;
    /// <summary>
    /// Visibility flag that showStatusWindow toggles for the status panel; each scene method sets
    /// it explicitly.
    /// </summary>
    private bool showStatus = true;

    //背景
    private GameObject BgBase1 = null;
    /// <summary>
    /// The GameObject fields below are found by hierarchy path in init and switched on and off as a
    /// set by each scene method; their names follow the child objects they point at.
    /// </summary>
    private GameObject BgBase2 = null;
    private GameObject GearLeft = null;
    private GameObject GearRight = null;
    private GameObject GearLeftDummy = null;
    private GameObject GearRightDummy = null;
    private GameObject DetailObject = null;
    private GameObject CharaPanel = null;
    private GameObject StatusObject = null;
    private GameObject Header2Object = null;
    private GameObject MarqueeObject = null;
    private GameObject MarqueeBaseObject = null;
    private GameObject ScrollViewObject = null;
    private GameObject MaterialObject = null;
    private GameObject ResultObject = null;
    private GameObject ResultFrameObject = null;
    private GameObject FooterBase = null;
    private GameObject Footer0Object = null;
    private GameObject Footer1Object = null;
    private GameObject Footer2Object = null;
    private GameObject SpecialObject = null;
    private GameObject SpecialObject2 = null;
    private GameObject TapAreaObject = null;
    private GameObject ButtonMaskObject = null;
    private GameObject SortMaskObject = null;

    //メインビュー
    private GameObject ImageChara = null;
    private GameObject MergeAnimView = null;
    private GameObject ImageLvUpChance = null;
    private GameObject ButtonMaterial = null;

    //ボタン
    private GameObject ButtonBase = null;
    private GameObject ButtonYes = null;
    private GameObject ButtonMerge = null;
    private GameObject ButtonInfo = null;
    private GameObject ButtonSort = null;
    private GameObject ButtonRelease = null;
    private GameObject ButtonMaterialOk = null;
    private GameObject ButtonTapArea = null;

    //配置用オブジェクト
    private GameObject TextInfoTitle = null;
    private GameObject TextSortTitle = null;
    private GameObject Toggle0 = null;
    private GameObject Toggle1 = null;
    private GameObject Toggle2 = null;
    private GameObject Toggle3 = null;
    private GameObject ScrollPanel = null;
    private GameObject ScrollStop1 = null;
    private GameObject ScrollStop2 = null;

    //プレファブ
    private static GameObject BlankPrefab = null;
    /// <summary>
    /// Template objects instantiated once in init: BlankPrefab is cloned into empty material slots
    /// by addBlank, SelectPrefab is cloned onto selected frames by resetNum. Both are destroyed in
    /// OnClose.
    /// </summary>
    private static GameObject SelectPrefab = null;
    /// <summary>
    /// Back button created by setBackButton on the canvas; its click listeners are replaced
    /// whenever the scene changes or the sort dialog opens.
    /// </summary>
    private static GameObject ButtonBackPrefab = null;

    //配置用オブジェクト
    private UnityEngine.UI.ScrollRect ScrollObject = null;
    /// <summary>
    /// Text of the bonus banner; Update writes the multiplier with a "倍" suffix into it.
    /// </summary>
    private Text SpecialTextObject = null;

    /// <summary>
    /// Merge animation instance. It is non-null only while the animation plays; checkMerge destroys
    /// it and sets it to null, so the completion path runs once, and Update blocks the back key
    /// while it has not finished.
    /// </summary>
    private SpriteStudio mergeSs = null;

    /// <summary>
    /// CardCache index of the target card, or -1 when none is chosen. Indexes change after every
    /// sort, so ButtonYes, OnSort and other paths recompute it from targetSerial.
    /// </summary>
    private static int targetNum = 0;
    /// <summary>
    /// Serial of the target card; 0 means no target. After a merge that yields a new card it is
    /// replaced by the new serial.
    /// </summary>
    private static long targetSerial = 0;
    /// <summary>
    /// Serial of the card whose detail dialog is open; onCloseAction reads it to refresh that
    /// card's frame.
    /// </summary>
    private static long detailSerial = 0;

    /// <summary>
    /// Player's zeni, refreshed from PlayerParameterCache in init and OnMergeTarget; compared with
    /// mergeZeni to grey out the cost and to block the merge.
    /// </summary>
    private static long playerZeni = 0;
    /// <summary>
    /// Cost of the current selection after any cost-down campaign, written by showZeni.
    /// </summary>
    private static long mergeZeni = 0;

    /// <summary>
    /// Card capacity shown as the denominator of the count label.
    /// </summary>
    private static int charaTotal = 0;
    /// <summary>
    /// Serials chosen as materials, in selection order. The order fixes the number labels and the
    /// animation slots ch1..chN; addition is capped at MATERIAL_MAX and the target serial is
    /// removed by OnMergeTarget.
    /// </summary>
    private static List<long> materialList = new List<long>();
    /// <summary>
    /// Materials with rarity 3 or more, filled by checkRarity and handed to the rarity warning
    /// dialog.
    /// </summary>
    private static List<long> materialList3 = new List<long>();
    /// <summary>
    /// Materials to show in a warning dialog; checkRarity fills it and checkLimitChara clears and
    /// refills it, so its content depends on the last of the two to run.
    /// </summary>
    private static List<long> materialListSub = new List<long>();

    /// <summary>
    /// Level that showExp last produced: the predicted level after the merge when called with
    /// calcLevelUp true, otherwise the current level. checkLimitBraek and setStatus read it.
    /// </summary>
    private static int levelUp = 0;
    /// <summary>
    /// Experience the current selection would give, written by showExp; setStatus uses it for the
    /// second gauge segment and clears it at maximum level.
    /// </summary>
    private static int getExp = 0;
    /// <summary>
    /// When true, OnMergeConnect builds a local result text and applies it to CardCache instead of
    /// sending the merge request.
    /// </summary>
    private static bool debugMode = false;

    private GameObject ScrollRect = null;
    private GameObject Scrollbar = null;

    private UnityEngine.GameObject m_imageBgBaseObj = null;
    private UnityEngine.GameObject m_styleSort = null;
    private UnityEngine.GameObject m_styleFilterImage = null;
    private bool m_isStyeSort = false;
    private StyleSort.STYLESORT_KIND m_stylSortKind;
    /// <summary>
    /// Maps each row position of the style-sort list (the N in "CharaListData.N") to the serial
    /// shown there. It is rebuilt by updateSortStatus, and getStyleSortNum searches it by value
    /// because one serial can appear on two rows.
    /// </summary>
    private static Dictionary<int, long> styleSortHash = new Dictionary<int, long>();

    /// <summary>
    /// Maximum number of materials. resetNum compares the count with the literal 5, which matches
    /// this value.
    /// </summary>
    private static int MATERIAL_MAX = 5;
    /// <summary>
    /// Experience gauge percentage before the merge, stored by setStatus; setStatusCalc uses it as
    /// the start of the first animation segment.
    /// </summary>
    private static float oldPart = 0f;
    /// <summary>
    /// Set by tapping ButtonTapArea on the result screen; animExpBar then jumps to the last segment
    /// and finishes at once. OnMergeExecute and OnMergeFinish clear it.
    /// </summary>
    private static bool effectSkip = false;

    private static UnityEngine.Color colorAqua = new UnityEngine.Color(0.0f, 0.74f, 0.8f);
    private static UnityEngine.Color colorGreen = new UnityEngine.Color(0.42f, 0.75f, 0.43f);
    private static UnityEngine.Color colorRed = new UnityEngine.Color(1.0f, 0.39f, 0.23f);
    private static UnityEngine.Color colorPink = new UnityEngine.Color(1.0f, 0.61f, 0.86f);
    private static UnityEngine.Color colorBlue = new UnityEngine.Color(0.41f, 0.66f, 1.0f);
    private static UnityEngine.Color colorYellow = new UnityEngine.Color(0.94f, 0.81f, 0.0f);
    private static UnityEngine.Color colorWhite = new UnityEngine.Color(1f, 1f, 1f);
    /// <summary>
    /// Background tint of the SelectPrefab mark drawn on a selected frame.
    /// </summary>
    private static UnityEngine.Color colorSelect = new UnityEngine.Color(0.81f, 0.99f, 1.0f);
    /// <summary>
    /// Base colours per COL entry; flickAnim pulses listNowColor around these values.
    /// </summary>
    private UnityEngine.Color[] listPreColor = new UnityEngine.Color[7];
    private UnityEngine.Color[] listNowColor = new UnityEngine.Color[7];

    /// <summary>
    /// Degrees per frame that gearRotate turns each gear, the two in opposite directions, so the
    /// speed follows the frame rate.
    /// </summary>
    private static float rot = 10f;
    private bool bRot = false;
    /// <summary>
    /// Accumulated pulse time; PingPong over it gives a 0..1..0 cycle of two seconds at FLICK_SPEED
    /// 1.
    /// </summary>
    private float flickTime = 0.0f;
    private const float FLICK_SPEED = 1.0f;
    /// <summary>
    /// Enabled by expInit; when false flickAnim paints every pulsed element white.
    /// </summary>
    private bool flickEnable = false;

    /// <summary>
    /// Set by expInit; when baseNowLevel is lower than baseNewLevel, flickAnim pulses the NextLevel
    /// labels in aqua to show a coming level-up.
    /// </summary>
    private int baseNowLevel;
    private int baseNewLevel;
    /// <summary>
    /// Lock flag of the card when its detail dialog opened; onCloseAction compares it with the flag
    /// after closing.
    /// </summary>
    private static int oldLock = 0;
    /// <summary>
    /// Material count seen by the previous resetNum call, used to detect a drop from 5 and
    /// re-enable frames that were disabled while the selection was full.
    /// </summary>
    private static int oldMaterialCount = 0;

    private CharaParam charaParam		 = null;

    private StyleParam styleParam		 = null;
    private SpecialAttackParam specialAttackParam	 = null;
    private BattleBaseParam battleBaseParam	 = null;

    private GameObject expFill1	         = null;
    private GameObject expFill2	         = null;
    /// <summary>
    /// Experience bar animation segments as "start,end" percentage strings, one per level crossed,
    /// built by setStatusCalc and consumed by animExpBar.
    /// </summary>
    private List<string> lvupParam	 = new List<string>();
    /// <summary>
    /// Index of the segment animExpBar is drawing; reset to 0 by OnMergeComplete.
    /// </summary>
    private static int expPage		 = 0;
    /// <summary>
    /// Percentage points added to the current segment so far, 5 per frame; reset to 0 each time a
    /// segment ends.
    /// </summary>
    private static float expStep     = 0;

    /// <summary>
    /// Number of level-ups already shown; setStatusUpdate receives it to display the stats at that
    /// intermediate level.
    /// </summary>
    private static int levelUpCount = 0;

    /// <summary>
    /// Plays a sound effect at volume 100; without an argument it plays the common enter sound.
    /// </summary>
    private static void playSe(int seNum = Constant.SoundID.SE_COMMON_ENTER)
    {
        SoundManager.Play(seNum, -1, 100, false, false);
    }

    /// <summary>
    /// Builds the screen: finds fixed child paths, creates prefab templates and parameter panels,
    /// wires all listeners, then calls OnMergeInit and restores the saved sort page. setBackButton
    /// has to run before OnMergeInit because setButtonListener dereferences ButtonBackPrefab.
    /// </summary>
    private void init()
    {
        CardCache.mainUse();

        // 絞込みソートの設定
        keyList.Clear();
        // keyList is static and cleared just before, so repeated openings do not duplicate keys.
        // pageNum indexes this list, so the order matters: index 12 ("style") switches to the
        // style-sort view in OnSort and OnMergeMaterial, and index 14 ("favorite") is the page
        // onCloseAction resorts after a lock change.
        keyList.Add("force");
        keyList.Add("rarenow");
        keyList.Add("level");
        keyList.Add("group");
        keyList.Add("createdate");
        keyList.Add("limitbreak");
        keyList.Add("atk");
        keyList.Add("hp");
        keyList.Add("recover");
        keyList.Add("potential");
        keyList.Add("maxpotential");
        keyList.Add("price");
        keyList.Add("style");
        keyList.Add("special");
        keyList.Add("favorite");

        //背景
        BgBase1 = transform.FindChild("ImageBgMask/BgBase2/BgBase1").gameObject;
        // Each path has to exist in the prefab hierarchy; if FindChild finds nothing, the
        // following .gameObject throws and init stops at that line.
        BgBase2 = transform.FindChild("ImageBgMask/BgBase2").gameObject;
        GearLeft = transform.FindChild("HeaderBase/StatusBase/ImageGearLeft").gameObject;
        GearRight = transform.FindChild("HeaderBase/StatusBase/ImageGearRight").gameObject;
        GearLeftDummy = BgBase1.transform.FindChild("ImageGearLeftDummy").gameObject;
        GearRightDummy = BgBase1.transform.FindChild("ImageGearRightDummy").gameObject;
        DetailObject = BgBase1.transform.FindChild("ImageBgBase/Detail").gameObject;
        CharaPanel = BgBase1.transform.FindChild("ImageBgBase/Detail/CharaPanel").gameObject;
        StatusObject = BgBase1.transform.FindChild("ImageBgBase/Status").gameObject;
        Header2Object = transform.FindChild("HeaderBase/StatusBase").gameObject;
        MarqueeObject = transform.FindChild("HeaderBase/MarqueeBase").gameObject;
        MarqueeBaseObject = transform.FindChild("HeaderBase/MarqueeBase/Marquee").gameObject;
        ScrollViewObject = BgBase1.transform.FindChild("ImageScrollView").gameObject;
        MaterialObject = BgBase1.transform.FindChild("Material").gameObject;
        ResultObject = BgBase1.transform.FindChild("ImageBgBase/Result").gameObject;
        ResultFrameObject = BgBase1.transform.FindChild("ImageBgBase/Result/ResultFrame").gameObject;
        FooterBase = BgBase1.transform.FindChild("FooterBase").gameObject;
        Footer0Object = BgBase1.transform.FindChild("Footer0").gameObject;
        Footer1Object = BgBase1.transform.FindChild("Footer1").gameObject;
        Footer2Object = BgBase1.transform.FindChild("Footer2").gameObject;
        SpecialObject = BgBase1.transform.FindChild("ImageBgBase/Result/SpecialObject").gameObject;
        SpecialObject2 = BgBase1.transform.FindChild("ImageBgBase/Result/SpecialObject/ImageSpecial2").gameObject;
        TapAreaObject = BgBase1.transform.FindChild("ImageBgBase/ImageTapArea").gameObject;
        ButtonMaskObject = BgBase1.transform.FindChild("ImageButtonMask").gameObject;
        SortMaskObject = BgBase1.transform.FindChild("ImageSortMask").gameObject;
		//メインビュー
        ImageChara = DetailObject.transform.FindChild("CharaPanel/ImageChara").gameObject;
        MergeAnimView = BgBase1.transform.FindChild("MergeAnimView").gameObject;
        ImageLvUpChance = BgBase1.transform.FindChild("ImageBgBase/ImageLvUpChance").gameObject;
        ButtonMaterial = BgBase1.transform.FindChild("Footer0/ButtonMaterialBase/ImageBg/ButtonMaterial").gameObject;
        //ボタン
        ButtonBase = FooterBase.transform.FindChild("ButtonBase").gameObject;
        ButtonYes = FooterBase.transform.FindChild("ButtonBase/ImageBg/ButtonYes").gameObject;
        ButtonMerge = BgBase1.transform.FindChild("Footer0/ButtonBase/ImageBg/ButtonGo").gameObject;
        ButtonInfo = Footer1Object.transform.FindChild("ImageBoard/ButtonInfo0").gameObject;
        ButtonSort = Footer1Object.transform.FindChild("ImageBoard/ButtonSort").gameObject;
        ButtonRelease = Footer2Object.transform.FindChild("ButtonBaseRelease/ImageBg/ButtonRelease").gameObject;
        ButtonMaterialOk = Footer2Object.transform.FindChild("ButtonBaseOk/ImageBg/ButtonOk").gameObject;
        ButtonTapArea = BgBase1.transform.FindChild("ButtonTapArea").gameObject;
        //配置用オブジェクト
        TextInfoTitle = Footer1Object.transform.FindChild("ImageBoard/ImageInfoTextBg/TextInfoTitle").gameObject;
        TextSortTitle = Footer1Object.transform.FindChild("ImageBoard/ImageSortTextBg/TextSortTitle").gameObject;
        Toggle0 = Footer1Object.transform.FindChild("ImageBoard/Toggle0").gameObject;
        Toggle1 = Footer1Object.transform.FindChild("ImageBoard/Toggle1").gameObject;
        Toggle2 = Footer1Object.transform.FindChild("ImageBoard/Toggle2").gameObject;
        Toggle3 = Footer1Object.transform.FindChild("ImageBoard/Toggle3").gameObject;
        ScrollPanel = BgBase1.transform.FindChild("ImageScrollView/ScrollRect/MergePanelBase").gameObject;
        ScrollStop1 = BgBase1.transform.FindChild("ImageScrollView/ImageScrollStop1").gameObject;
        ScrollStop2 = BgBase1.transform.FindChild("ImageScrollView/ImageScrollStop2").gameObject;
        //配置用オブジェクト
        ScrollObject = BgBase1.transform.FindChild("ImageScrollView/ScrollRect").GetComponent<UnityEngine.UI.ScrollRect>();
        SpecialTextObject = SpecialObject.transform.FindChild("Text").GetComponent<Text>();
        //プレファブ
        BlankPrefab = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ImageBlank", typeof(GameObject), "Merge")) as GameObject;
        // Templates are instantiated once here and then cloned; addBlank returns without doing
        // anything and resetNum draws no marks if they fail to load.
        SelectPrefab = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("SelectPrefab", typeof(GameObject), "Merge")) as GameObject;

        // イベント処理分岐

        // メイン画面移動
        TapAreaObject.GetComponentInParent<Button>().onClick.AddListener(() =>
        {
            // The tap area only plays the enter sound; showStatusWindow is not wired to it.
            playSe(Constant.SoundID.SE_COMMON_ENTER);
        });

        // 開発要素画面移動
        MaterialObject.GetComponentInParent<Button>().onClick.AddListener(() =>
        {
            // Tapping the material strip or the material button both open the material selection
            // screen.
            playSe(Constant.SoundID.SE_COMMON_ENTER);
            OnMergeMaterial();
        });

        // 開発要素画面移動
        ButtonMaterial.GetComponentInParent<Button>().onClick.AddListener(() =>
        {
            playSe(Constant.SoundID.SE_COMMON_ENTER);
            OnMergeMaterial();
        });

        // 強化する（ターゲット確認）
        ButtonYes.GetComponentInParent<Button>().onClick.AddListener(() =>
        {
            // The target's index may have moved since a resort, so it is looked up again from
            // targetSerial before the target screen is shown.
            playSe(Constant.SoundID.SE_COMMON_ENTER);
            changeTarget();
        });

        // ターゲット決定～開発要素画面移動
        ButtonMerge.GetComponentInParent<Button>().onClick.AddListener(() =>
        {
            playSe(Constant.SoundID.SE_COMMON_ENTER);
            // Starts the pre-merge checks; the merge itself runs only after OnMergeExecuteCheck
            // passes or the player accepts a warning.
            OnMergeExecuteCheck();
        });

        // サブソート変更
        ButtonInfo.GetComponentInParent<Button>().onClick.AddListener(() =>
        {
            playSe(Constant.SoundID.SE_COMMON_ENTER);
            // Cycles subNum and rebuilds the list so every frame shows the newly selected
            // information.
            OnSubSort();
        });

        // ソートダイアログ
        ButtonSort.GetComponentInParent<Button>().onClick.AddListener(() =>
        {
            playSe(Constant.SoundID.SE_COMMON_ENTER);
            // Opens the common sort dialog and points the back button at closing it.
            showSortDialog();
        });

        // 開発要素を外す
        ButtonRelease.GetComponentInParent<Button>().onClick.AddListener(() =>
        {
            playSe(Constant.SoundID.SE_COMMON_ENTER);
            // Clears the whole material selection and its marks.
            releaseMaterial();
        });

        // 開発要素選択完了
        ButtonMaterialOk.GetComponentInParent<Button>().onClick.AddListener(() =>
        {
            playSe(Constant.SoundID.SE_COMMON_ENTER);
            // Returns to the target screen with the current selection; OnMergeTarget drops the
            // target from the materials and recalculates cost and experience.
            OnMergeTarget(targetNum);
        });

        // 開発結果画面
        ButtonTapArea.GetComponentInParent<Button>().onClick.AddListener(() =>
        {
            playSe(Constant.SoundID.SE_COMMON_ENTER);
            // Read by animExpBar on its next frame to jump straight to the final bar state.
            effectSkip = true;
        });

        SortMaskObject.GetComponentInParent<Button>().onClick.AddListener(() =>
        {
            playSe(Constant.SoundID.SE_COMMON_ENTER);
            // Both masks lie behind the sort dialog, so tapping outside it closes it.
            closeSortDialog();
        });

        ButtonMaskObject.GetComponentInParent<Button>().onClick.AddListener(() =>
        {
            playSe(Constant.SoundID.SE_COMMON_ENTER);
            closeSortDialog();
        });

        // ソートダイアログ
        Toggle0.GetComponentInParent<Toggle>().onValueChanged.AddListener(delegate(bool next)
        {
            playSe(Constant.SoundID.SE_COMMON_ENTER);
            // Each force-filter toggle re-applies the current sort page without advancing it,
            // which rebuilds the list with the new filter.
            OnSort(false);
        });
        Toggle1.GetComponentInParent<Toggle>().onValueChanged.AddListener(delegate(bool next)
        {
            playSe(Constant.SoundID.SE_COMMON_ENTER);
            OnSort(false);
        });
        Toggle2.GetComponentInParent<Toggle>().onValueChanged.AddListener(delegate(bool next)
        {
            playSe(Constant.SoundID.SE_COMMON_ENTER);
            OnSort(false);
        });
        Toggle3.GetComponentInParent<Toggle>().onValueChanged.AddListener(delegate(bool next)
        {
            playSe(Constant.SoundID.SE_COMMON_ENTER);
            OnSort(false);
        });

        ScrollObject.onValueChanged.AddListener(delegate(Vector2 vector2)
        {
            // Keeps the list panel within scroll limits after every scroll change.
            controllScroll(vector2);
        });

        // The level-up chance icon and the animation view start hidden; setStatus and later scene
        // methods decide when to show them.
        ImageLvUpChance.SetActive(false);
        MergeAnimView.SetActive(false);

        // Zeni and capacity are cached here; OnMergeTarget refreshes the zeni before computing
        // affordability.
        playerZeni = PlayerParameterCache.GetZeni();
        charaTotal = PlayerParameterCache.GetCharaMax();

        // Loads the "frame" sprites under the "Merge" tag; the callback ignores the result, and
        // OnClose unloads the tag.
        SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync("frame", typeof(Sprite), "Merge", LoadEndDelegateAtlas);

        // ステータス点滅用カラー設定
        listPreColor[(int)COL.AQUA] = listNowColor[(int)COL.AQUA] = colorAqua;
        // Base and current colours start equal, so the pulse begins from the base colours.
        listPreColor[(int)COL.GREEN] = listNowColor[(int)COL.GREEN] = colorGreen;
        listPreColor[(int)COL.RED] = listNowColor[(int)COL.RED] = colorRed;
        listPreColor[(int)COL.PINK] = listNowColor[(int)COL.PINK] = colorPink;
        listPreColor[(int)COL.BLUE] = listNowColor[(int)COL.BLUE] = colorBlue;
        listPreColor[(int)COL.YELLOW] = listNowColor[(int)COL.YELLOW] = colorYellow;
        listPreColor[(int)COL.WHITE] = listNowColor[(int)COL.WHITE] = colorWhite;

        ScrollRect = BgBase1.transform.FindChild("ImageScrollView/ScrollRect").gameObject;
        Scrollbar = BgBase1.transform.FindChild("ImageScrollView/Scrollbar").gameObject;

        // ソート関連処理追加
        m_imageBgBaseObj = BgBase1.transform.FindChild("ImageBgBase").gameObject;
        // The style-sort list lives under the scroll view and the filter image under ImageBgBase;
        // moveStyleSortWindow finds the filter by its "(Clone)" name, which depends on this
        // Instantiate call and parent.
        m_styleSort = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("StyleSort", typeof(GameObject), "Merge")) as GameObject;
        m_styleSort.GetComponent<StyleSort>().SetTagName("Merge");
        m_styleSort.transform.SetParent(ScrollViewObject.transform);
        m_styleSort.GetComponent<StyleSort>().SetRect(0, 120);

        m_styleFilterImage = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("StyleFilterImage", typeof(GameObject), "Merge")) as GameObject;
        m_styleFilterImage.transform.SetParent(m_imageBgBaseObj.transform);

        // Initial layout for the list screen; with m_isStyeSort false, changeStyleSort hides the
        // style list and shows the normal scroll view.
        moveStyleSortWindow(80);
        changeStyleSort(m_isStyeSort, m_stylSortKind);

        // The title key is "mergeInfo" followed by subNum, so one localized string is needed for
        // each value 0..6.
        TextInfoTitle.GetComponent<Text>().text = LocalizedString.Get("mergeInfo" + subNum);

        // 戻るボタンを生成
        setBackButton();

        // 共通パラメーター生成
        charaParam	             = CharaParam.Create(m_imageBgBaseObj.transform, false);
        // The parameter panels below are created once and filled later by setStatus,
        // setStatusUpdate and setStatusResult; the offsets only nudge their positions.
        charaParam.AddOffset(0, -30);

        // スタイルパラメータ生成
        styleParam	 = StyleParam.Create(StatusObject.transform, false);
        styleParam.AddOffset(10, 0);

        // 必殺技パラメータ生成
        specialAttackParam	 = SpecialAttackParam.Create(StatusObject.transform, false);
        specialAttackParam.AddOffset(10, 0);

        // 体力・攻撃・回復パラメータ生成
        battleBaseParam	 = BattleBaseParam.Create(StatusObject.transform, false);
        battleBaseParam.AddOffset(0, 10);
        // The experience gauge has two fills: Fill1 spans 0 to the experience already held and
        // Fill2 spans from there to the experience after the merge, both given as horizontal
        // anchors in the 0..1 range.
        expFill1 = battleBaseParam.transform.FindChild("Exp/Gauge/Fill1").gameObject;
        expFill2 = battleBaseParam.transform.FindChild("Exp/Gauge/Fill2").gameObject;

        // Puts the screen into the hidden initial state and clears any material selection left in
        // the static list from a previous opening.
        OnMergeInit();

        int sortNum = 0;
        var sortNumMem = SingletonBehaviour<LocalCache>.Instance.Get(CommonSort.MergeBaseSortKey);
        if(sortNumMem != null)
        {
            // The cached value was stored from an int by SortCallback; Int32.Parse throws if the
            // cache ever holds something non-numeric.
            sortNum = Int32.Parse(sortNumMem.ToString());
        }
        pageNum = sortNum;

        CommonSort.init();

        mBGMVolume = AppSetting.GetBGMVolume();

    }

    /// <summary>
    /// Re-resolves the target index from its serial before showing the target screen, because
    /// sorting may have moved the card.
    /// </summary>
    private void changeTarget()
    {
        targetNum = CardCache.GetNum(targetSerial);
        OnMergeTarget(targetNum);
    }

    /// <summary>
    /// Switches between the normal scroll list and the style-sort list. In style mode it loads the
    /// saved filter kind for the current screen (list screen key or material screen key), which
    /// overrides the kind passed in, resets the style list with the four force toggles, labels the
    /// rows, rebuilds styleSortHash and redraws the selection marks. Outside style mode it only
    /// swaps visibility back.
    /// </summary>
    private void changeStyleSort(bool stylesort, StyleSort.STYLESORT_KIND kind)
    {
        m_isStyeSort = stylesort;
        if (m_isStyeSort)
        {
            m_styleSort.SetActive(true);
            m_styleFilterImage.SetActive(true);
            ScrollRect.SetActive(false);
            Scrollbar.SetActive(false);
            GameObject ss = m_styleSort;
            StyleSort ss_component = ss.GetComponent<StyleSort>();

            // The force toggles are passed to StyleSort.Reset so the style list applies the same
            // force filter as addData.
            bool isPanel0 = Toggle0.GetComponentInParent<Toggle>().isOn;
            bool isPanel1 = Toggle1.GetComponentInParent<Toggle>().isOn;
            bool isPanel2 = Toggle2.GetComponentInParent<Toggle>().isOn;
            bool isPanel3 = Toggle3.GetComponentInParent<Toggle>().isOn;

            int kindmem = (int)kind;
            object tmpObj1;
            if (sceneNum == 1)
            {
                tmpObj1 = SingletonBehaviour<LocalCache>.Instance.Get(CommonSort.MergeBaseStyleSortKey);
            }
            else
            {
                tmpObj1 = SingletonBehaviour<LocalCache>.Instance.Get(CommonSort.MergeMatStyleSortKey);
            }

            // A saved kind always wins over the kind argument; callers pass SORT_ATTAK as a
            // default that is used only when nothing is cached.
            if (tmpObj1 != null)
            {
                kindmem = Int32.Parse(tmpObj1.ToString());
            }
            m_stylSortKind = (StyleSort.STYLESORT_KIND)kindmem;

            m_styleFilterImage.GetComponent<StyleFilter>().SetKind((StyleSort.STYLESORT_KIND)kindmem);

            updateStyleSort();

            m_styleFilterImage.GetComponent<StyleFilter>().ResetKind();
            ss_component.Reset(StyleSort.STYLESORT_MODE.MODE_MERGE, m_stylSortKind, isPanel0, isPanel1, isPanel2, isPanel3);
            updateSortStatus();
            resetNum();

            // On the material screen the filter window sits lower, at y 170 instead of the list
            // screen's 80.
            if (sceneNum == 3)
            {
                moveStyleSortWindow(170);
            }
        }
        else
        {
            m_styleSort.SetActive(false);
            m_styleFilterImage.SetActive(false);
            ScrollRect.SetActive(true);
            Scrollbar.SetActive(true);
        }

    }

    /// <summary>
    /// Labels every row of the style list and rebuilds styleSortHash with row position to serial.
    /// Rows are found by the name "CharaListData." plus position, so the position counts over the
    /// whole list returned by GetCharaStatus. On the material screen, team and locked cards are
    /// made untouchable.
    /// </summary>
    private void updateSortStatus()
    {
        if (m_styleSort == null)
        {
            return;
        }

        if (!m_isStyeSort)
        {
            return;
        }

        StyleSort ss_component = m_styleSort.GetComponent<StyleSort>();
        List<StyleSort.charaStatus> listData = ss_component.GetCharaStatus();
        int count = 0;
        // Cleared before refilling so Add does not throw on a position key that already exists.
        styleSortHash.Clear();

        foreach (var status in listData)
        {
            long serial = status.Serial;
            int num = CardCache.GetNum(serial);

            string prefabName = "CharaListData." + count;
            // GameObject.Find returns the first active object with this name; addInformation
            // returns without work when it finds none.
            GameObject child = GameObject.Find(prefabName);

            addInformation(prefabName, num, child, serial);
            if (sceneNum == 3)
            {
                if (CardCache.GetIsTeam(num) == 1 || CardCache.GetIsLock(num) == 1)
                {
                    child.GetComponent<CharaFrame>().SetFrameTouchEnable(false);
                }
            }
            styleSortHash.Add(count, serial);
            count++;
        }
        ss_component.SetCharaStatus(listData);
    }

    /// <summary>
    /// Polled from Update every frame while style mode is on. It first picks up a filter kind
    /// chosen in the filter UI (GetKind of 0 or more means a choice is pending), saves it under the
    /// current screen's key and rebuilds the list. It then picks up a tapped row (a serial above
    /// 0), clears it so each tap is handled once, and either makes that card the target on the list
    /// screen or toggles it as a material on the material screen.
    /// </summary>
    private void updateStyleSort()
    {
        if (m_isStyeSort)
        {
            if (m_styleFilterImage != null)
            {
                int kind = m_styleFilterImage.GetComponent<StyleFilter>().GetKind();
                if (kind >= 0)
                {
                    m_stylSortKind = (StyleSort.STYLESORT_KIND)kind;

                    m_styleFilterImage.GetComponent<StyleFilter>().ResetKind();

                    // キャッシュに保存
                    if (sceneNum == 1)
                    {
                        SingletonBehaviour<LocalCache>.Instance.Add(CommonSort.MergeBaseStyleSortKey, kind);
                    }
                    else
                    {
                        SingletonBehaviour<LocalCache>.Instance.Add(CommonSort.MergeMatStyleSortKey, kind);
                    }

                    // 各ページに反映
                    changeStyleSort(m_isStyeSort, m_stylSortKind);
                }

            }

            if (m_styleSort == null)
            {
                return;
            }

            long serial = m_styleSort.GetComponent<StyleSort>().GetTouchSerial();
            if (serial > 0)
            {
                m_styleSort.GetComponent<StyleSort>().resetTouchSerial();
                int num = CardCache.GetNum(serial);

                if (sceneNum == 1)
                {
                    playSe(Constant.SoundID.SE_COMMON_ENTER);
                    targetNum = num;
                    targetSerial = serial;
                    OnMergeTarget(num);
                }
                else if (sceneNum == 3)
                {
                    // On the material screen the target and any locked or team card are ignored,
                    // matching the checks selectCard makes for the normal list.
                    if (serial != targetSerial)
                    {
                        if (CardCache.GetIsLock(num) != 1 && CardCache.GetIsTeam(num) != 1)
                        {
                            playSe(Constant.SoundID.SE_COMMON_ENTER);
                            selectCardBySerial(serial);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns how many rows the style list currently holds.
    /// </summary>
    private int getStyleSortCount()
    {
        StyleSort ss_component_befor = m_styleSort.GetComponent<StyleSort>();
        List<StyleSort.charaStatus> listData = ss_component_befor.GetCharaStatus();
        return listData.Count;
    }

    /// <summary>
    /// ソートダイアログの表示
    /// </summary>
    private void showSortDialog()
    {
        // Shows the dialog at the given offsets opened on the current page; SortCallback receives
        // the chosen page.
        CommonSort.Show(CommonSort.CS_POS, 0, -800, 0, -106, pageNum, new UnityAction<int>(SortCallback));
        // Both steps let Update notice when the dialog closes and restore the scene's back
        // listener.
        stateSortDialog = true;
        setSortBackListener();
    }

    /// <summary>
    /// ソートダイアログを閉じる
    /// </summary>
    private void closeSortDialog()
    {
        // Does nothing unless the dialog is open, so a stray mask tap cannot reset the back
        // listener twice.
        if (CommonSort.CheckEnable())
        {
            stateSortDialog = false;
            CommonSort.OnClose();
            setButtonListener();
        }
    }

    /// <summary>
    /// ソートのコールバック
    /// </summary>
    /// <param name="num">ページ番号</param>
    public void SortCallback(int num)
    {
        // Acts only when the page actually changes. The page is saved under the list key on screen
        // 1 and the material key on screen 3; on other screens it is used but not saved. A page
        // whose name is "Style" hides the scrollbar and enters style mode; any other page leaves
        // style mode and re-sorts the normal list.
        if (pageNum != num)
        {
            pageNum = num;

            if (sceneNum == 1)
            {
                SingletonBehaviour<LocalCache>.Instance.Add(CommonSort.MergeBaseSortKey, num);
            }
            else if (sceneNum == 3)
            {
                SingletonBehaviour<LocalCache>.Instance.Add(CommonSort.MergeMaterialSortKey, num);
            }

            string sortkeymem = CommonSort.getSortString(num);
            if (sortkeymem != "Style")
            {
                Scrollbar.SetActive(true);
                ScrollStop1.SetActive(true);
                ScrollStop2.SetActive(true);
                changeStyleSort(false, StyleSort.STYLESORT_KIND.SORT_ATTAK);
                OnSort(false);
            }
            else
            {
                Scrollbar.SetActive(false);
                ScrollStop1.SetActive(false);
                ScrollStop2.SetActive(false);
                TextSortTitle.GetComponent<Text>().text = LocalizedString.Get("mergeSort" + pageNum);
                changeStyleSort(true, StyleSort.STYLESORT_KIND.SORT_ATTAK);
            }
        }
        // The masks are hidden whether or not the page changed.
        SortMaskObject.SetActive(false);
        ButtonMaskObject.SetActive(false);
    }

    public void LoadEndDelegateAtlas(LoadParameter _parameter)
    {
        // Both branches return without using the loaded sprites.
        if (_parameter.IsFailed == true) {
            return;
        }
    }

    /// <summary>
    /// Called every frame from Update; it turns the gears only while bRot is set, which is from
    /// Start until subCallBack.
    /// </summary>
    private void gearRotate()
    {
        if (bRot)
        {
            Vector3 left = new Vector3(0, 0, rot);
            Vector3 right = new Vector3(0, 0, -rot);
            GearLeft.transform.Rotate(left);
            GearRight.transform.Rotate(right);
        }
    }
    /// <summary>
    /// Runs when BgBase1's opening animation ends: the gears stop and BgBase2 starts its own
    /// animation, whose end calls startCallBack.
    /// </summary>
    private void subCallBack()
    {
        bRot = false;
        BgBase2.GetComponent<WindowAnimation>().PosStartAnimation(startCallBack, 0);
    }
    /// <summary>
    /// Final step of the opening sequence: shows the target list and tells Menu that loading has
    /// ended.
    /// </summary>
    private void startCallBack()
    {
        OnMergeList();
        Menu.LoadEndCallback();
    }

    /// <summary>
    /// 初期化
    /// </summary>
    public virtual void Start()
    {
        // Without a scene name nothing is initialised and the opening animations do not start.
        if (string.IsNullOrEmpty(SceneName))
        {
            return;
        }

        init();

        bRot = true;
        GearLeft.SetActive(true);
        GearRight.SetActive(true);
        GearLeftDummy.SetActive(false);
        GearRightDummy.SetActive(false);

        // オープンアニメーション
        GetComponent<WindowAnimation>().PosStartAnimation(null);
        // Chains the opening: BgBase1 finishes into subCallBack, which finishes into startCallBack
        // and OnMergeList.
        BgBase1.GetComponent<WindowAnimation>().PosStartAnimation(subCallBack, 0);

        SingletonBehaviour<Tutorial>.Instance.StartFirstExplain(Tutorial.DEMO_NAVI_FILE_NO.FIRST_EXPLAIN, Tutorial.DEMO_NAVI_NAME_NO.MERGE, Tutorial.FIRST_EXPLAIN.MERGE);

        Menu.SetMenuIcon(Menu.SET_MENU_ICON.ICON_MERGE);
    }

    /// <summary>
    /// カード一覧
    /// </summary>
    private void addAllData()
    {
        // In style mode the style list replaces the normal one, so this rebuilds that list instead
        // and returns.
        if (m_isStyeSort)
        {
            changeStyleSort(m_isStyeSort, m_stylSortKind);
            return;
        }

        string objectName = "MergePanelBase";

        GameObject parentObject = GameObject.Find(objectName);
        if (parentObject != null)
        {
            foreach (Transform child in parentObject.transform)
            {
                // Destroy takes effect only at the end of the frame, so the children are
                // deactivated first to vanish at once and not be found by GameObject.Find during
                // the rebuild.
                child.gameObject.SetActive(false);
                Destroy(child.gameObject);
            }
        }

        // カード情報追加
        long serial = 0;
        int count = CardCache.Count();
        // One frame per CardCache index in the current sort order; addData may skip a card because
        // of the force filter, but surviving frames keep their cache index in their name, so names
        // can have gaps.
        for (int i = 0; i < count; i++)
        {
            serial = CardCache.GetSerial(i);
            addData(i, serial);
        }
    }

    /// <summary>
    /// Stores the serial and its lock flag before opening the dialog so onCloseAction can refresh
    /// the frame and detect a lock change.
    /// </summary>
    private void openCharaDetail(long serial)
    {
        detailSerial = serial;
        oldLock = int.Parse(CardCache.Get(serial, "islock"));
        PRIROVEL.CharaDetail.CharaDetail.OpenDialog(serial, false, false, true, onCloseAction, true);
    }

    /// <summary>
    /// カード情報追加
    /// <param name="num">番号</param>
    /// </summary>
    private void addData(int num, long serial)
    {
        // ソート条件
        bool isPanel0 = Toggle0.GetComponentInParent<Toggle>().isOn;
        // A toggle that is on hides that force from the list.
        bool isPanel1 = Toggle1.GetComponentInParent<Toggle>().isOn;
        bool isPanel2 = Toggle2.GetComponentInParent<Toggle>().isOn;
        bool isPanel3 = Toggle3.GetComponentInParent<Toggle>().isOn;

        // ソート条件情報
        int force = CardCache.GetForce(num);
        // Filter rule: force 1, 2 and 3 are hidden by Toggle0, Toggle1 and Toggle2, any force of 4
        // or more by Toggle3, and force 24 only when all four toggles are on. Example: with only
        // Toggle1 on, a force 2 card returns here and gets no frame, while a force 24 card is
        // still listed.
        if (force != 24)
        {
            if (force == 1 && isPanel0)
            {
                return;
            }
            if (force == 2 && isPanel1)
            {
                return;
            }
            if (force == 3 && isPanel2)
            {
                return;
            }
            if (force >= 4 && isPanel3)
            {
                return;
            }
        }
        else
        {
            if (isPanel0 && isPanel1 && isPanel2 && isPanel3)
            {
                return;
            }
        }

        string objectName = "MergePanelBase";
        string name_head = "imageData.";

        GameObject childPrefab = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ImageFrame", typeof(GameObject), "Merge")) as GameObject;
        if (childPrefab != null)
        {
            int lock_flag = 0;
            // On the material screen locked and team cards are drawn as locked.
            if (sceneNum == 3)
            {
                if ((CardCache.GetIsLock(num) == 1) || (CardCache.GetIsTeam(num) == 1))
                {
                    lock_flag = 1;
                }
            }

            int itemNo = int.Parse(CardCache.Get(serial, "itemNo"));

            //カードとそれに付属した情報を取得する
            childPrefab.GetComponent<CharaFrame>().SetParamItemNo(num, itemNo, name_head, lock_flag, "CharaFrame");

            // Listeners are cleared before adding so each frame has exactly the handlers for the
            // current screen.
            childPrefab.GetComponent<Button>().onClick.RemoveAllListeners();
            if (sceneNum == 1)
            {
                //ディニロの時ボタンを押不可能にする 
                int charaNo = CardCache.GetCharaNo(num);
                // On the target list, cards whose chara number is 852 are made untouchable, though
                // their click listener is still added below.
                if (charaNo == 852)
                {
                    childPrefab.GetComponent<CharaFrame>().SetFrameTouchEnable(false);
                }

                // The lambda captures num and serial of this frame, so a tap selects the card as
                // it was indexed when the list was built.
                childPrefab.GetComponent<Button>().onClick.AddListener(() =>
                {
                    playSe(Constant.SoundID.SE_COMMON_ENTER);
                    targetNum = num;
                    targetSerial = serial;
                    OnMergeTarget(num);
                });
            }
            else if (sceneNum == 3)
            {
                // Team cards get no click handler on the material screen. The sound is chosen when
                // the frame is built: 279 if the card was already a material, 280 otherwise.
                if (CardCache.GetIsTeam(num) != 1)
                {
                    if (materialList.Contains(serial))
                    {
                        childPrefab.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            playSe(279);
                            selectCard(num);
                        });
                    }
                    else
                    {
                        childPrefab.GetComponent<Button>().onClick.AddListener(() =>
                        {
                            playSe(280);
                            selectCard(num);
                        });
                    }
                }
            }

            // Long press opens the card detail dialog on either screen.
            childPrefab.GetComponent<CharaFrame>().onLongPress.AddListener(() =>
            {
                //キャラ詳細の表示 
                openCharaDetail(serial);
            });

            childPrefab.GetComponent<CharaFrame>().EnableLongPress(true);
        }

        GameObject parentObject = ScrollRect.transform.FindChild(objectName).gameObject;
        if (parentObject == null)
        {
			Debug.LogError ("parent Object is NULL. : " + objectName);
			return;
		}
        childPrefab.transform.SetParent(parentObject.transform);
        // Frames are named "imageData." plus the cache index; selectCard, resetNum,
        // releaseMaterial and onCloseAction find them by this name.
        string name = name_head + num.ToString();
        childPrefab.name = name;

        GameObject child = GameObject.Find(name);
        // SetParent keeps the world transform by default, so the local scale is reset to 1 to undo
        // any scaling from the parent.
        child.GetComponent<RectTransform>().transform.localScale = new Vector3(1f, 1f, 1f);

        addInformation(name, num, childPrefab, serial);
    }

    /// <summary>
    /// カードの追加情報
    /// <param name="objectName">追加するオブジェクト:名称</param>
    /// <param name="num">番号</param>
    /// <param name="parent">追加対象オブジェクトの親オブジェクト</param>
    /// </summary>
    private void addInformation(string objectName, int num, GameObject parent, long serial)
    {
        // Applies the per-screen decorations to an existing frame; does nothing when no frame was
        // found.
        if (parent == null)
        {
            return;
        }

        // subNum selects which information the frame shows.
        parent.GetComponent<CharaFrame>().SetStatus(num, subNum);

        if (CardCache.GetIsTeam(num) != 1)
        {
            // The new mark is set only for cards not in a team.
            parent.GetComponent<CharaFrame>().SetNew(num); // 初期化時はセット

        }

        if (sceneNum == 1)
        {
            if (CardCache.GetIsTeam(num) == 1)
            {
                parent.GetComponent<CharaFrame>().SetText(num, "編成中");
            }
        }

        // On the material screen lock decides touchability; the target frame is highlighted, and
        // labelled only when its serial matches, while team cards are labelled and disabled.
        if (sceneNum == 3)
        {
            int islock = CardCache.GetIsLock(num);
            parent.GetComponent<CharaFrame>().SetFrameTouchEnable((islock == 0) ? true : false);
            if (num == targetNum)
            {
                parent.GetComponent<CharaFrame>().SetSelect(num, Color.white);
                if (serial == targetSerial)
                {
                    parent.GetComponent<CharaFrame>().SetText(num, "強化");
                }
            }
            else
            {
                if (CardCache.GetIsTeam(num) == 1)
                {
                    parent.GetComponent<CharaFrame>().SetText(num, "編成中");
                    parent.GetComponent<CharaFrame>().SetFrameTouchEnable(false);
                }
            }
        }

        parent.GetComponent<CharaFrame>().SetLock(num);
    }

    /// <summary>
    /// 開発要素一覧
    /// </summary>
    private void addAllMaterial()
    {
        // Rebuilds the five-slot material strip: old children are hidden and destroyed, then one
        // frame per material in selection order, then blanks for the remaining slots.
        string parentObjectName = "ImageMaterialPanel";

        GameObject parentObject = GameObject.Find(parentObjectName);
        if (parentObject != null)
        {
            foreach (Transform child in parentObject.transform)
            {
                child.gameObject.SetActive(false);
                Destroy(child.gameObject);
            }
        }

        int next = 0;
        foreach (long ser in materialList)
        {
            next = CardCache.GetNum(ser);
            addMaterial(next);
        }

        int max = materialList.Count;
        // Fills the slots after the materials. Example: with 2 materials, addBlank runs for
        // indexes 2, 3 and 4.
        for (int i = max; i < MATERIAL_MAX; i++)
        {
            addBlank(i);
        }
    }

    /// <summary>
    /// 開発要素情報追加
    /// <param name="num">番号</param>
    /// </summary>
    private void addMaterial(int num)
    {
        // Creates one strip frame for the card at the given cache index; tapping it opens the
        // material screen and long press opens its details.
        string parentObjectName = "ImageMaterialPanel";

        string name_head = "materialData.";

        GameObject childPrefab = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("CharaFrame", typeof(GameObject), "Merge")) as GameObject;
        if (childPrefab != null)
        {
            // The "th" suffix selects the image variant used in the strip.
            childPrefab.GetComponent<CharaFrame>().SetParam(num, CardCache.GetImage(num) + "th", CardCache.GetForce(num), CardCache.GetRareNow(num), name_head);

            childPrefab.GetComponent<Button>().onClick.AddListener(() =>
            {
                playSe(Constant.SoundID.SE_COMMON_ENTER);
                OnMergeMaterial();
            });

            //長押しした時にキャラ詳細の表示 
            long localserial = CardCache.GetSerial(num);
            childPrefab.GetComponent<CharaFrame>().onLongPress.AddListener(() =>
            {
                openCharaDetail(localserial);
            });
            childPrefab.GetComponent<CharaFrame>().EnableLongPress(true);
        }

        GameObject parentObject = GameObject.Find(parentObjectName);
        if (parentObject == null)
        {
            Debug.Log("*** parent Object is NULL. : " + parentObjectName);
            return;
        }
        childPrefab.transform.SetParent(parentObject.transform);
        // Named "materialData." plus the cache index; onCloseAction uses this name on the target
        // screen.
        string name = name_head + num.ToString();
        childPrefab.name = name;

        GameObject child = GameObject.Find(name);
        child.GetComponent<RectTransform>().transform.localScale = new Vector3(1f, 1f, 1f);

    }

    /// <summary>
    /// 開発要素情報を追加
    /// <param name="index">番号</param>
    /// </summary>
    private void addBlank(int index)
    {
        // Creates one empty strip slot; tapping it opens the material screen.
        string parentObjectName = "ImageMaterialPanel";

        if (BlankPrefab == null)
        {
            return;
        }

        GameObject childPrefab = (GameObject)UnityEngine.Object.Instantiate(BlankPrefab);
        if (childPrefab == null)
        {
            return;
        }

        childPrefab.GetComponent<Button>().onClick.AddListener(() =>
        {
            playSe(Constant.SoundID.SE_COMMON_ENTER);
            OnMergeMaterial();
        });

        GameObject parentObject = GameObject.Find(parentObjectName);
        if (parentObject == null)
        {
            Debug.Log("*** parent Object is NULL. : " + parentObjectName);
            return;
        }
        childPrefab.transform.SetParent(parentObject.transform);
        // Named "blankPrefab." plus slot index; flickAnim colours the ImagePlus child of slots
        // 0..MATERIAL_MAX-1 through this name.
        string name = "blankPrefab." + index;
        childPrefab.name = name;

        GameObject child = GameObject.Find(name);
        child.GetComponent<RectTransform>().transform.localScale = new Vector3(1f, 1f, 1f);

    }

    /// <summary>
    /// カード選択
    /// <param name="num">番号</param>
    /// </summary>
    private void selectCard(int num, long sortSerial = 0)
    {
        // Toggles one card as a material: selected cards are removed and lose their mark;
        // unselected cards are added if fewer than MATERIAL_MAX are chosen and the card is neither
        // locked nor in a team. resetNum then renumbers all marks.
        bool release = false;

        string name_head = "imageData.";
        if (m_isStyeSort)
        {
            name_head = "CharaListData.";
        }

        int max = materialList.Count;

        string name = name_head + num;
        GameObject parent = GameObject.Find(name);

        // sortSerial, when given, overrides the serial looked up from the index.
        long serial = CardCache.GetSerial(num);
        if (sortSerial != 0)
        {
            serial = sortSerial;
        }

        // On the material screen the target itself cannot become a material.
        if (sceneNum == 3)
        {
            if (serial == targetSerial)
            {
                return;
            }
        }

        // Removing shifts later materials down one place, so resetNum relabels them. Example:
        // removing the second of [A, B, C] leaves C numbered 2.
        if (materialList.Contains(serial))
        {
            release = true;
            materialList.Remove(serial);
            if (parent != null)
            {
                foreach (Transform child in parent.transform)
                {
                    if (child.name.Contains("SelectPrefab"))
                    {
                        child.gameObject.SetActive(false);
                        Destroy(child.gameObject);
                    }
                }
            }
        }
        else if (!materialList.Contains(serial) && max < MATERIAL_MAX)
        {
            if (CardCache.GetIsLock(num) != 1 && CardCache.GetIsTeam(num) != 1)
            {
                materialList.Add(serial);
            }
        }

        resetNum();

        // On the target screen a removal rebuilds the strip; this path is reached from
        // onCloseAction when a chosen material becomes locked.
        if (sceneNum == 2)
        {
            if (release)
            {
                addAllMaterial();
            }
        }
    }

    /// <summary>
    /// カード選択
    /// <param name="sortSerial">シリアル</param>
    /// </summary>
    private void selectCardBySerial(long sortSerial)
    {
        // Style-mode version of the toggle. A serial can appear on two rows of the style list, so
        // when getStyleSortNum finds a second position both rows lose their mark. No lock or team
        // check is made here; updateStyleSort checks those before calling.
        int loopCount = 1;
        int num = CardCache.GetNum(sortSerial);
        int num2 = -1;

        string name_head = "imageData.";
        if (m_isStyeSort)
        {
            name_head = "CharaListData.";
            num = getStyleSortNum(sortSerial);
            num2 = getStyleSortNum(sortSerial, 2);
            if (num2 != -1)
            {
                loopCount = 2;
            }
        }

        int max = materialList.Count;
        long serial = CardCache.GetSerial(num);
        if (sortSerial != 0)
        {
            serial = sortSerial;
        }

        if (sceneNum == 3)
        {
            if (serial == targetSerial)
            {
                return;
            }
        }

        if (materialList.Contains(serial))
        {
            materialList.Remove(serial);
            for (int i = 0; i < loopCount; i++)
            {
                if (i == 1)
                {
                    num = num2;
                }

                string name = name_head + num;
                GameObject parent = GameObject.Find(name);

                foreach (Transform child in parent.transform)
                {
                    if (child.name.Contains("SelectPrefab"))
                    {
                        child.gameObject.SetActive(false);
                        Destroy(child.gameObject);
                    }
                }
            }

        }
        else if (!materialList.Contains(serial) && max < MATERIAL_MAX)
        {
            materialList.Add(serial);
        }

        resetNum();
    }

    /// <summary>
    /// Returns the row position of the findCount-th occurrence of serial in styleSortHash, or -1
    /// with a warning when the serial is absent. If fewer occurrences exist, the last one seen is
    /// returned. Example: with {0:A, 1:B, 2:A}, findCount 1 gives 0 and findCount 2 gives 2; with
    /// {0:A}, findCount 2 gives 0.
    /// </summary>
    private int getStyleSortNum(long serial, int findCount = 1)
    {
        int num = -1;
        int count = 0;
        if (styleSortHash.ContainsValue(serial))
        {
            foreach (KeyValuePair<int, long> pair in styleSortHash)
            {
                if (pair.Value == serial)
                {
                    num = pair.Key;
                    count++;
                    if (count == findCount)
                    {
                        break;
                    }
                }
            }
        }
        else
        {
            Debug.LogWarning("Serial Error : " + serial);
        }

        return num;
    }

    /// <summary>
    /// 番号部分の更新
    /// </summary>
    private void resetNum()
    {
        // Redraws all selection state from materialList: frame touchability when the selection
        // becomes full or stops being full, the number mark on each chosen frame, and the footer
        // cost and experience. Without the SelectPrefab template nothing is done.
        if (SelectPrefab == null)
        {
            return;
        }

        string name_head = "imageData.";
        if (m_isStyeSort)
        {
            name_head = "CharaListData.";
        }

        int count = 0;
        int max = materialList.Count;

        if (m_isStyeSort)
        {
            StyleSort ss_component = m_styleSort.GetComponent<StyleSort>();
            List<StyleSort.charaStatus> listData = ss_component.GetCharaStatus();
            // When the fifth material is chosen, every eligible unchosen row is disabled so no
            // sixth can be picked; team and locked rows are left as addInformation set them.
            if (max == 5)
            {
                foreach (var status in listData)
                {
                    long serial = status.Serial;
                    int num = CardCache.GetNum(serial);
                    string name = name_head + count;
                    GameObject parent = GameObject.Find(name);
                    if (parent != null)
                    {
                        if (!materialList.Contains(serial))
                        {
                            if (CardCache.GetIsTeam(num) != 1)
                            {
                                if (CardCache.GetIsLock(num) != 1)
                                {
                                    parent.GetComponent<CharaFrame>().SetFrameTouchEnable(false);
                                }
                            }
                        }
                    }
                    count++;
                }
            }
            else
            {
                // When the count drops below 5 from exactly 5, the rows disabled above are enabled
                // again; other counts leave touchability alone.
                if (oldMaterialCount == 5)
                {
                    foreach (var status in listData)
                    {
                        long serial = status.Serial;
                        int num = CardCache.GetNum(serial);
                        string name = name_head + count;
                        GameObject parent = GameObject.Find(name);
                        if (parent != null)
                        {
                            if (CardCache.GetIsTeam(num) != 1)
                            {
                                if (CardCache.GetIsLock(num) != 1)
                                {
                                    parent.GetComponent<CharaFrame>().SetFrameTouchEnable(true);
                                }
                            }
                        }
                        count++;
                    }
                }
            }
        }
        else
        {
            // Same rule for the normal list, where the frame name carries the cache index i.
            int maxCount = CardCache.Count();//最大所持数
            if (max == 5)
            {
                for (int i = 0; i < maxCount; i++)
                {
                    string name = name_head + i.ToString();
                    long serial = CardCache.GetSerial(i);
                    GameObject parent = GameObject.Find(name);
                    if (parent != null)
                    {
                        if (!materialList.Contains(serial))
                        {
                            if (CardCache.GetIsTeam(i) != 1 && CardCache.GetIsLock(i) != 1)
                            {
                                parent.GetComponent<CharaFrame>().SetFrameTouchEnable(false);
                            }
                        }
                    }
                }
            }
            else
            {
                if (oldMaterialCount == 5)
                {
                    for (int i = 0; i < maxCount; i++)
                    {
                        string name = name_head + i.ToString();
                        GameObject parent = GameObject.Find(name);
                        if (parent != null)
                        {
                            if (CardCache.GetIsTeam(i) != 1 && CardCache.GetIsLock(i) != 1)
                            {
                                parent.GetComponent<CharaFrame>().SetFrameTouchEnable(true);
                            }
                        }
                    }
                }
            }
        }

        // Remembered so the next call can tell that the selection dropped from full.
        oldMaterialCount = max;

        count = 0;
        // Numbers materials from 1 in selection order. An existing mark just gets its label
        // updated; otherwise a SelectPrefab clone is attached to the frame, tinted and labelled.
        // Example: materialList [s7, s3] marks s7's frame with selectNum[1] and s3's frame with
        // selectNum[2].
        foreach(long ser in materialList)
        {
            count++;

            int num = CardCache.GetNum(ser);

            // In style mode the frame name uses the row position, not the cache index.
            if (m_isStyeSort)
            {
                num = getStyleSortNum(ser);
            }
            string bufname = name_head + num + "/SelectPrefab/TextNum";
            GameObject child = GameObject.Find(bufname);
            if (child == null)
            {
                string parentName = name_head + num;
                GameObject parent = GameObject.Find(parentName);
                if (parent != null)
                {
                    GameObject childPrefab = (GameObject)UnityEngine.Object.Instantiate(SelectPrefab);
                    childPrefab.name = "SelectPrefab";
                    childPrefab.transform.SetParent(parent.transform);
                    childPrefab.transform.localPosition = Vector3.zero;
                    image(parentName + "/SelectPrefab/ImageBack").color = colorSelect;
                    text(parentName + "/SelectPrefab/TextNum").text = selectNum[count];
                }
            }
            else
            {
                text(bufname).text = selectNum[count];
            }
        }
        count = 0;
        // The second row of a serial that appears twice in the style list gets the same number.
        if (m_isStyeSort)
        {
            foreach (long serial in materialList)
            {
                count++;
                int num = getStyleSortNum(serial, 2);
                string bufname = name_head + num + "/SelectPrefab/TextNum";
                GameObject child = GameObject.Find(bufname);
                if (child == null)
                {
                    string parentName = name_head + num;
                    GameObject parent = GameObject.Find(parentName);
                    if (parent != null)
                    {
                        GameObject childPrefab = (GameObject)UnityEngine.Object.Instantiate(SelectPrefab);
                        childPrefab.name = "SelectPrefab";
                        childPrefab.transform.SetParent(parent.transform);
                        childPrefab.transform.localPosition = Vector3.zero;
                        image(parentName + "/SelectPrefab/ImageBack").color = colorSelect;
                        text(parentName + "/SelectPrefab/TextNum").text = selectNum[count];
                    }
                }
                else
                {
                    text(bufname).text = selectNum[count];
                }
            }
        }

        // Footer labels are updated on every call, so cost and experience follow each selection
        // change.
        showZeni("TextFooterZeni");
        showExp("TextFooterExp");
    }

    /// <summary>
    /// ゼニー表示
    /// </summary>
    private void showZeni(string targetObjectName)
    {
        // Shows the merge cost of the current selection in the named label. Only with a target is
        // the cost computed, by Calc.CalcMergeZeni then calcZeni, and stored in mergeZeni;
        // otherwise 0 is shown and mergeZeni keeps its previous value.
        long defaultMergeZeni = 0;
        long convertMergeZeni = 0;

        if (targetNum != -1 && targetSerial != 0)
        {
            defaultMergeZeni = Calc.CalcMergeZeni(targetSerial, materialList);

            mergeZeni = defaultMergeZeni;
            // calcZeni truncates the campaign-adjusted cost toward zero. Example: 999 at a
            // campaign value of 0.5 gives 499.
            convertMergeZeni = calcZeni(defaultMergeZeni);
            if (convertMergeZeni != defaultMergeZeni)
            {
                mergeZeni = defaultMergeZeni = convertMergeZeni;
            }
        }

        string text;

        GameObject objectZeni = GameObject.Find(targetObjectName);
        if (objectZeni != null)
        {
            //ゼニー減少のキャンペーン中かチェックする:ここから
            bool is_zeni_kyashu = false;

            List<CampaignDetail> detailList = new List<CampaignDetail>();

            if (CampaignUtil.IsRunning(CampaignType.MergeCostDOWN, ref detailList))
            {
                is_zeni_kyashu = true;
            }
            //ゼニー減少のキャンペーン中かチェックする:ここまで

            text = PRIROVEL.Utility.Text.CommaText(defaultMergeZeni);

			string textColor;

			// Unaffordable cost is greyed even during a campaign; the campaign green is used only
			// when the player can pay.
			if (mergeZeni > playerZeni){
				textColor = "<color=#808080>"+ text +"</color>";
			} else if(is_zeni_kyashu) // キャンペーン中
			{
				textColor = "<color=#16d728>"+ text +"</color>";
			}else{
				textColor = text;
			}
			objectZeni.GetComponent<Text>().text = textColor;
        }
    }

    /// <summary>
    /// 経験値表示
    /// </summary>
    /// <returns>レベルアップ直後の文字表示のためreturnする</returns>
    private int showExp(string targetObjectName, bool calcLevelUp = false)
    {
        // Shows the experience the selection would give and returns a level, also stored in
        // levelUp: the current level, the predicted level when calcLevelUp is set and experience
        // above 0 is gained, or 0 without a target.
        int partResult = 0;
        int level = 0;

        if (targetNum != -1 && targetSerial != 0)
        {
            level = CardCache.GetCardLevel(targetNum);
            partResult = Calc.CalcMergeExp(targetSerial, materialList);
            getExp = partResult;

            if (calcLevelUp)
            {
                if (partResult > 0)
                {
                    int oldLevel = level;
                    int oldExp = int.Parse(CardCache.Get(targetSerial, "exp"));
                    // The prediction starts from the card's stored total experience and adds the
                    // merge experience.
                    level = Calc.CalcLvupLevel(targetSerial, oldLevel, oldExp, partResult);
                }
            }
        }

        GameObject objectExp = GameObject.Find(targetObjectName);
        if (objectExp != null)
        {
            //経験値加算のキャンペーン中かチェックする:ここから
            bool is_exp_kasan = calcProb();

            string text = partResult.ToString();

            // Green text marks a running experience-up campaign found by calcProb.
            if(is_exp_kasan) // キャンペーン中
            {
                text = "<color=#16d728>" + partResult + "</color>";
            }
            objectExp.GetComponent<Text>().text = text;
        }

        levelUp = level;
        return level;
    }

    /// <summary>
    /// カードの所持数
    /// </summary>
    private void charaCount(int charaNow)
    {
        // Card count label, "所持数" followed by current count / capacity.
        string moc = "所持数 " + charaNow + "/" + charaTotal + " ";
        text("StatusBase/Text").text = moc;
    }

    /// <summary>
    /// Finds by object name; if nothing has that name, GetComponent is called on null and throws.
    /// </summary>
    public static Text text(string objectName)
    {
        return GameObject.Find(objectName).GetComponent<Text>();
    }

    public static Image image(string objectName)
    {
        return GameObject.Find(objectName).GetComponent<Image>();
    }

    /// <summary>
    /// Loads from Resources, not from ResourceManager, so "Merge" tag unloading does not cover
    /// these sprites.
    /// </summary>
    public static Sprite loadSprite(string fileName)
    {
        return Resources.Load(fileName, typeof(Sprite)) as Sprite;
    }

    /// <summary>
    /// サブソートのアイテム切り替え
    /// </summary>
    public void OnSubSort()
    {
        // Cycles 0..6: from 6 it wraps to 0.
        subNum++;
        if (subNum > 6)
        {
            subNum = 0;
        }
        TextInfoTitle.GetComponent<Text>().text = LocalizedString.Get("mergeInfo" + subNum);

        // メッシュ情報も更新させる
        OnSort(false);
    }

    /// <summary>
    /// ソートのアイテム切り替え
    /// </summary>
    public void OnSort(bool next = true)
    {
        // With next the page advances and wraps past the last key to 0. Without it the current
        // page is re-applied, and page 12 switches style mode on. The cache is then sorted by the
        // page's key, the target index refreshed on the material screen, the list rebuilt and the
        // count updated.
        if (next)
        {
            pageNum++;
            if (pageNum > keyList.Count - 1)
            {
                //異常な場合は絞込みの先頭にもどす
                pageNum = 0;
            }
        }
        else
        {
            if (pageNum == 12)
            {
                m_isStyeSort = true;
            }
        }
        TextSortTitle.GetComponent<Text>().text = LocalizedString.Get("mergeSort" + pageNum);

        if (pageNum <= keyList.Count - 1)
        {
            // The second argument of CardCache.Sort is the same on every call in this class.
            CardCache.Sort(keyList[pageNum], 1);
        }
        if (sceneNum == 3)
        {
            // Sorting reorders cache indexes, so the target index is re-derived from its serial
            // before frames are built.
            targetNum = CardCache.GetNum(targetSerial);
        }

        addAllData();

        charaCount(CardCache.Count());

        // Marks are redrawn everywhere except the target list, where materials are not shown.
        if (sceneNum != (int)MergeScene.MERGE_LIST)
        {
            resetNum();
        }
    }

    /// <summary>
    /// 破棄
    /// </summary>
    public virtual void OnDestroy()
    {

    }

    /// <summary>
    /// 一覧へ戻る
    /// </summary>
    public static void OnClose()
    {
        // Static so it can be called without an instance: restores BGM volume, destroys the
        // templates and back button, unloads the "Merge" and "CharaFrame" tags and the named
        // textures, closes an open sort dialog, notifies Menu and unloads the scene.
        SoundManager.SetMasterVolume(0, (int)mBGMVolume, 300);

        playSe(Constant.SoundID.SE_COMMON_CANCEL);

        CameraUtil.GameCameraInit();
        Destroy(BlankPrefab);
        Destroy(SelectPrefab);
        Destroy(ButtonBackPrefab);

        if (SingletonBehaviour<ResourceManager>.Instance != null)
        {
            SingletonBehaviour<ResourceManager>.Instance.Unload("Merge");
            SingletonBehaviour<ResourceManager>.Instance.Unload("CharaFrame");
            TextureCache.Unload("ch_00000_a_large");
            TextureCache.Unload("ch_00001_a_middle");
            TextureCache.Unload("ch_00002_a_middle");
            TextureCache.Unload("ch_00003_a_middle");
            TextureCache.Unload("ch_00004_a_middle");
            TextureCache.Unload("ch_00005_a_middle");
            TextureCache.Unload("kyoka_anime01");
            TextureCache.Unload("kyoka_anime02");
            TextureCache.Unload("deniro_anime02");
            TextureCache.Unload("deniro_anime02");
            TextureCache.Unload("lv_up");
            TextureCache.Unload("merge");
            TextureCache.Unload("skill_up");
            TextureCache.Unload("style_up");
            TextureCache.Unload("ui_limitbreak");
            TextureCache.Unload("ui_unique01_icon_success");
        }

        if (CommonSort.CheckEnable())
        {
            CommonSort.OnClose();
        }

        // When the Mission scene is loaded the menu icon is reset; otherwise Menu's popup callback
        // runs.
        GameObject mission = GameObject.Find("Mission(Clone)");
        if (mission == null)
        {
            Menu.PopupCallback();
        }
        else
        {
            Menu.SetMenuIcon(Menu.SET_MENU_ICON.ICON_SET_CLOSE);
        }
        SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("Merge");
    }

    public virtual void Update()
    {
        // Catches a sort dialog that closed without closeSortDialog, so the back button gets the
        // scene's listener again.
        if (stateSortDialog == true && CommonSort.CheckEnable() == false)
        {
            stateSortDialog = false;
            setButtonListener();
        }

        // Order per frame: gears, style-list polling, colour pulse, merge animation end,
        // experience bar animation.
        gearRotate();
        updateStyleSort();
        flickAnim();
        checkMerge();
        animExpBar();

        // The bonus banner appears only on the result screens and only for bonusNo above 1; on the
        // finish screen it is hidden when the merge produced a new card.
        if (sceneNum == (int)MergeScene.MERGE_COMPLETE || sceneNum == (int)MergeScene.MERGE_FINISH)
        {
            if (bonusNo > 1)
            {
                if (sceneNum == (int)MergeScene.MERGE_FINISH)
                {
                    long detailSerial = CardCache.GetNewSerial();
                    if (detailSerial != 0)
                    {
                        SpecialObject.SetActive(false);
                        SpecialObject2.SetActive(false);
                        return;
                    }
                }

                if (bonusNo == 2)
                {
                    SpecialObject2.SetActive(false);
                }
                else
                {
                    SpecialObject2.SetActive(true);
                }

                UnityEngine.Vector3 specialScale = new UnityEngine.Vector3(scale, scale, 1.0f);
                SpecialObject.SetActive(true);
                // Text is the master-data multiplier followed by "倍". Example: bonusNo 3 with
                // MergeBonus 1.5 shows "1.5倍".
                SpecialTextObject.text = (getMergeBonus(bonusNo)).ToString() + "倍";
                SpecialObject.transform.localScale = specialScale;
            }
            else
            {
                SpecialObject.SetActive(false);
            }
        }
        else
        {
            if (SpecialObject != null)
            {
                SpecialObject.SetActive(false);
            }
        }

        // The back key is ignored while the merge animation plays, while a Demo object exists, or
        // while the MOUI lock is set.
        if (SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(gameObject))
        {
            //開発効果のspriteスタジオ起動中は戻るボタンを無効にする
            if (mergeSs != null)
            {
                if (mergeSs.IsFinished() == false)
                {
                    return;
                }
            }

            //展開中は戻るを押せなくする 
            GameObject demo = GameObject.Find("Demo(Clone)");
            if (demo != null)
            {
                return;
            }

            if (mouiDisable == true)
            {
                return;
            }

            //キャラ詳細表示中（キャラ詳細時点で戻るが押せないのであり得ないかもしれない）
            GameObject charaDetailDialog = GameObject.Find("CharaDetailFrame(Clone)");
            // An open detail dialog is closed first, with the same follow-up as closing it by
            // hand.
            if (charaDetailDialog != null)
            {
                PRIROVEL.CharaDetail.CharaDetail.OnClose();
                onCloseAction();
                return;
            }

            // Back goes from the list or initial state to closing, from the target screen to the
            // list, from the material screen to the target screen, and from the finish screen to
            // the list; during execution and the completion animation it does nothing.
            switch (sceneNum)
            {
                case (int)MergeScene.MERGE_INIT:
                case (int)MergeScene.MERGE_LIST:
                    OnClose();
                    break;
                case (int)MergeScene.MERGE_TARGET:
                    playSe(Constant.SoundID.SE_COMMON_CANCEL);
                    OnMergeList();
                    break;
                case (int)MergeScene.MERGE_MATERIAL:
                    playSe(Constant.SoundID.SE_COMMON_CANCEL);
                    OnMergeTarget(targetNum);
                    break;
                case (int)MergeScene.MERGE_FINISH:
                    playSe(Constant.SoundID.SE_COMMON_CANCEL);
                    OnMergeList();
                    break;
                default:
                    break;
            }
        }
    }
    /// <summary>
    /// 初期化
    /// </summary>
    public void OnMergeInit()
    {
        // Hidden starting state: only the marquee is visible. releaseMaterial empties the static
        // selection left from earlier use.
        CameraUtil.GameCameraInit();
        sceneNum = (int)MergeScene.MERGE_INIT;
        showStatus = false;

        setButtonListener();

        DetailObject.SetActive(false);
        StatusObject.SetActive(false);
        Header2Object.SetActive(false);
        MarqueeObject.SetActive(true);
        ScrollViewObject.SetActive(false);
        MaterialObject.SetActive(false);
        ResultObject.SetActive(false);
        FooterBase.SetActive(false);
        Footer0Object.SetActive(false);
        Footer1Object.SetActive(false);
        Footer2Object.SetActive(false);
        ButtonMaskObject.SetActive(false);
        SortMaskObject.SetActive(false);

        ButtonMerge.SetActive(false);
        ButtonBase.SetActive(false);
        ButtonTapArea.SetActive(false);
        charaParam.gameObject.SetActive(false);

        releaseMaterial();
    }

    /// <summary>
    /// 強化するカード一覧
    /// </summary>
    public void OnMergeList()
    {
        //MainSortが変わる可能性があるため設定情報から絞り込みソートを再設定するため４つとも無効にする
        int sortNum = 0;
        // The list screen's saved sort page is restored here because the material screen uses a
        // separate saved page; a missing entry keeps the current page.
        var sortNumMem = SingletonBehaviour<LocalCache>.Instance.Get(CommonSort.MergeBaseSortKey);
        if(sortNumMem != null)
        {
            sortNum = Int32.Parse(sortNumMem.ToString());
            pageNum = sortNum;
        }

        CameraUtil.GameCameraInit();
        sceneNum = (int)MergeScene.MERGE_LIST;
        showStatus = true;

        setButtonListener();

        MergeAnimView.SetActive(false);

        DetailObject.SetActive(false);
        StatusObject.SetActive(false);
        Header2Object.SetActive(true);
        MarqueeObject.SetActive(true);
        ScrollViewObject.SetActive(true);
        MaterialObject.SetActive(false);
        ResultObject.SetActive(false);
        FooterBase.SetActive(false);
        Footer0Object.SetActive(false);
        Footer1Object.SetActive(true);
        Footer2Object.SetActive(false);
        ButtonMaskObject.SetActive(false);
        SortMaskObject.SetActive(false);

        ButtonMerge.SetActive(true);
        ButtonBase.SetActive(false);
        ButtonTapArea.SetActive(false);
        charaParam.gameObject.SetActive(false);

        // Fixed layout for the taller list variant of the scroll view; OnMergeMaterial uses a
        // shorter one.
        ScrollViewObject.GetComponent<RectTransform>().sizeDelta = new Vector2(496, 588);
        ScrollViewObject.transform.localPosition = new Vector3(-10, 0f, 0f);
        ScrollRect.GetComponent<RectTransform>().sizeDelta = new Vector2(496, 598);
        ScrollRect.transform.localPosition = new Vector3(6, 6, 0f);
        Footer1Object.transform.localPosition = new Vector3(-256, -384, 0f);
        StatusObject.transform.localPosition = new Vector3(0f, -90f, 0f);

        // Entering the list drops any target, so showZeni and showExp show 0 until a new one is
        // chosen.
        targetNum = -1;
        targetSerial = 0;

        // Sorting and rebuilding happen before the scrollbar and panel positions are set below.
        OnSort(false);

        Scrollbar.transform.localPosition = new Vector3(258, 242, 0f);
        Scrollbar.GetComponent<RectTransform>().sizeDelta = new Vector2(10, -62);
        ScrollPanel.transform.localPosition = new Vector3(4f, 260, 0f);
        ScrollStop1.transform.localPosition = new Vector3(253f, 248, 0f);
        ScrollStop2.transform.localPosition = new Vector3(253f, -279, 0f);

        moveStyleSortWindow(80);
        setMarqueeText(MarqeePageDefine.Merge_SrcCharaSelect);
        // The panel position is adjusted one short wait later, after the rebuilt frames exist.
        StartCoroutine(scrollCoroutine());
    }

    /// <summary>
    /// Zeroes the panel, waits 0.01 seconds so the new frames are in place, then sets the start
    /// position.
    /// </summary>
    IEnumerator scrollCoroutine()
    {
        ScrollPanel.transform.localPosition = Vector3.zero;
        yield return new WaitForSeconds(0.01f);
        scrollReset();
    }

    /// <summary>
    /// Puts the list at its starting scroll position. With more cards than fit (20 on the list, 15
    /// elsewhere) the panel goes to y -132; otherwise y is 100 per row of five minus the view
    /// height. Example: 7 cards with a 588-high view give 2 rows and y = 200 - 588 = -388; 0 cards
    /// give (0-1)/5 + 1 = 1 row under C# integer division.
    /// </summary>
    void scrollReset()
    {
        float childY = ScrollViewObject.GetComponent<RectTransform>().sizeDelta.y;
        float x = 4;
        float y;
        int yCount = 20; //カードリストのマージベース
        if(sceneNum != (int)MergeScene.MERGE_LIST)
        {
            yCount = 15; //素材のマージベース
        }

        int charaCount = CardCache.Count();
        if (charaCount > yCount)
        {
            y = -132;
        }
        else
        {
            int yMove = (charaCount - 1) / 5 + 1;
            if (yMove < 0)
            {
                yMove = 0;
            }
            y = 100 * yMove - childY;
        }

        ScrollPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
    }

    /// <summary>
    /// 強化素材を選ぶ
    /// </summary>
    public void OnMergeTarget(int num)
    {
        // Removes the target from the materials if it had been selected; the loop breaks right
        // after Remove because changing a List during foreach would throw.
        if (materialList.Count > 0)
        {
            foreach (long ser in materialList)
            {
                if (ser == targetSerial)
                {
                    materialList.Remove(ser);
                    break;
                }
            }
        }

        // The merge button is interactable only when at least one material is chosen.
        if (materialList.Count == 0)
        {
            ButtonMerge.GetComponent<Button>().interactable = false;
        }
        else
        {
            ButtonMerge.GetComponent<Button>().interactable = true;
        }

        changeStyleSort(false, StyleSort.STYLESORT_KIND.SORT_ATTAK);
        // Re-enables the merge button component that OnMergeConnect disabled.
        setEnable(true);
        CameraUtil.GameCameraInit();
        sceneNum = (int)MergeScene.MERGE_TARGET;
        showStatus = true;

        setButtonListener();

        MergeAnimView.SetActive(false);

        DetailObject.SetActive(true);
        StatusObject.SetActive(true);
        Header2Object.SetActive(false);
        MarqueeObject.SetActive(true);
        ScrollViewObject.SetActive(false);
        MaterialObject.SetActive(true);
        ResultObject.SetActive(false);
        FooterBase.SetActive(false);
        Footer0Object.SetActive(true);
        Footer1Object.SetActive(false);
        Footer2Object.SetActive(false);
        ButtonMaskObject.SetActive(false);
        SortMaskObject.SetActive(false);

        ButtonMerge.SetActive(true);
        ButtonBase.SetActive(false);
        ButtonTapArea.SetActive(false);
        charaParam.gameObject.SetActive(true);

        Footer1Object.transform.localPosition = new Vector3(-256, -375, 0);
        StatusObject.transform.localPosition = new Vector3(0f, -90f, 0f);

        // The card art is loaded asynchronously, and the panel stays hidden until
        // LoadEndDelegateLargeChara shows it.
        string imageFile = CardCache.GetImage(num) + "large";
        int rarityNum = CardCache.GetRareNow(num);

        CharaPanel.GetComponent<Effect>().SetRarity(rarityNum);
        CharaPanel.SetActive(false);
        SingletonBehaviour<ResourceManager>.Instance.LoadAsync(imageFile, typeof(Sprite), "Merge", LoadEndDelegateLargeChara);

        addAllMaterial();

        // The zeni is refreshed before showZeni so the grey/affordable colour and
        // OnMergeExecuteCheck use the current balance.
        playerZeni = PlayerParameterCache.GetZeni();
        showZeni("Footer0/Info/Zeni");
        // Must come before setStatus: this call stores the predicted level in levelUp, which
        // setStatus uses for the level display and stat predictions.
        showExp("TextMeterialExp", true);

        battleBaseParam.IsShowRiseValue = true;

        setStatus(num);

        setMarqueeText(MarqeePageDefine.Merge_MergeDecide);

    }

    /// <summary>
    /// Puts the loaded art on the character panel and slides it in from (-800, -100); failed or
    /// empty loads leave the panel hidden.
    /// </summary>
    public void LoadEndDelegateLargeChara(LoadParameter _parameter)
    {
        if (_parameter.IsFailed == true) {
            return;
        }

        if (_parameter.ResultObject == null){
            Debug.LogWarning("Image file not found. " + _parameter.FileName);
            return;
        }

        if (ImageChara != null){
            CharaPanel.SetActive(true);
            ImageChara.GetComponent<Image>().sprite = _parameter.ResultObject as Sprite;
            CharaPanel.GetComponent<WindowAnimation>().StartPosition = new Vector3(-800f, -100f, 0f);
            if (CharaPanel.activeInHierarchy){
                CharaPanel.GetComponent<WindowAnimation>().PosStartAnimation(null);
            }
		}
    }

    /// <summary>
    /// 開発要素を選ぶ
    /// </summary>
    public void OnMergeMaterial()
    {
        //MainSortが変わる可能性があるため設定情報から絞り込みソートを再設定するため４つとも無効にする
        int sortNum = 0;
        // The material screen has its own saved sort page, read here so returning from the list
        // does not reuse the list's page.
        var sortNumMem = SingletonBehaviour<LocalCache>.Instance.Get(CommonSort.MergeMaterialSortKey);
        if(sortNumMem != null)
        {
            sortNum = Int32.Parse(sortNumMem.ToString());
            pageNum = sortNum;
        }

        // Page 12 turns on style mode here; nothing on this screen turns it back off.
        if (pageNum == 12)
        {
            m_isStyeSort = true;
        }

        CameraUtil.GameCameraInit();
        sceneNum = (int)MergeScene.MERGE_MATERIAL;
        showStatus = true;

        setButtonListener();

        MergeAnimView.SetActive(false);

        DetailObject.SetActive(false);
        StatusObject.SetActive(false);
        Header2Object.SetActive(true);
        MarqueeObject.SetActive(true);
        ScrollViewObject.SetActive(true);
        MaterialObject.SetActive(false);
        ResultObject.SetActive(false);
        FooterBase.SetActive(false);
        Footer0Object.SetActive(false);
        Footer1Object.SetActive(true);
        Footer2Object.SetActive(true);
        ButtonMaskObject.SetActive(false);
        SortMaskObject.SetActive(false);

        ButtonMerge.SetActive(false);
        ButtonBase.SetActive(false);
        ButtonTapArea.SetActive(false);
        charaParam.gameObject.SetActive(false);

        // Shorter layout than the list screen, leaving room for the material footer.
        ScrollViewObject.GetComponent<RectTransform>().sizeDelta = new Vector2(496, 496);
        ScrollViewObject.transform.localPosition = new Vector3(-10, 48, 0f);
        ScrollRect.GetComponent<RectTransform>().sizeDelta = new Vector2(496, 512);
        ScrollRect.transform.localPosition = new Vector3(6, 6, 0f);
        Footer1Object.transform.localPosition = new Vector3(-256, -294, 0);
        StatusObject.transform.localPosition = new Vector3(0f, -90f, 0f);

        OnSort(false);

        Scrollbar.transform.localPosition = new Vector3(258, 194, 0f);
        Scrollbar.GetComponent<RectTransform>().sizeDelta = new Vector2(10, -74);
        ScrollPanel.transform.localPosition = new Vector3(4f, 260, 0f);
        ScrollStop1.transform.localPosition = new Vector3(253f, 200, 0f);
        ScrollStop2.transform.localPosition = new Vector3(253f, -233, 0f);

        // resetNum redraws the marks for the current selection after the rebuild by OnSort.
        moveStyleSortWindow(170);
        resetNum();
        setMarqueeText(MarqeePageDefine.Merge_MaterialCharaSelect);
        StartCoroutine(scrollCoroutine());
    }

    /// <summary>
    /// 開発一覧経由で確認する
    /// </summary>
    public void OnMergeExecuteCheck()
    {
        // Checks in order: no materials or too little zeni stop with an alert; then the first
        // matching warning among limit break, maxed parameters, maximum level, a material of
        // rarity 3 or more, a material rarer than the target and a material with limit-break
        // values opens a Yes/No alert whose Yes runs OnMergeConnect. Only one warning is shown;
        // with none the merge starts directly.
        CameraUtil.GameCameraInit();

        //キャラに選択されているが開発要素がなにもない場合
        if (materialList.Count == 0)
        {
            string message = LocalizedString.Get("mergeWarnMat");
            CommonAlert.Show(message, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);
            return;
        }

        //[チェック：開発に必要なゼニー不足
        if (mergeZeni > playerZeni)
        {
            // mergeZeni was set by the last showZeni call for this selection.
            string message = LocalizedString.Get("mergeWarnZeni");
            CommonAlert.Show(message, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);
            return;
        }
        //]

        string alertText = string.Empty;

        // The index is taken from the serial because the target may have moved after a resort.
        int target = CardCache.GetNum(targetSerial);
        int baseRare = CardCache.GetRareNow(target);
        int nowLevel = CardCache.GetCardLevel(target);
        int maxLevel = CardCache.GetMaxLevel(target);
        // 素材内で高いレアリティ
        int materialRare = checkRarity(nowLevel);

        //[チェック： 限界突破が発生する場合
        if (checkLimitBraek(nowLevel, levelUp))
        {
            // levelUp holds the level predicted by showExp in OnMergeTarget.
            alertText += LocalizedString.Get("mergeWarnBreak");
            CommonAlert.Show(alertText, CommonAlert.CA_YESNO, OnMergeConnect, null, null, MERGE_YES, MERGE_NO);
            return;
        }
        //]

        //[チェック：能力が最大の場合
        if (checkMaxParam())
        {
            alertText += LocalizedString.Get("mergeWarnMax");
            CommonAlert.Show(alertText, CommonAlert.CA_YESNO, OnMergeConnect, null, null, MERGE_YES, MERGE_NO);
            return;
        }
        //]

        //レベル最大の場合
        if (nowLevel >= maxLevel)
        {
            alertText += LocalizedString.Get("mergeWarnLv");
            CommonAlert.Show(alertText, CommonAlert.CA_YESNO, OnMergeConnect, null, null, MERGE_YES, MERGE_NO);
            return;
        }
        //素材のレアリティが3以上の場合
        if (materialRare >= 3)
        {
            // The alert receives materialList3, so it can show the high-rarity materials.
            alertText += LocalizedString.Get("mergeWarnRare3");
            CommonAlert.Show(alertText, CommonAlert.CA_YESNO, OnMergeConnect, null, materialList3, MERGE_YES, MERGE_NO);
            return;
        }
        //素材のレアリティが強化対象より高い場合
        if (baseRare < materialRare)
        {
            // Passes materialListSub as checkRarity left it.
            alertText += LocalizedString.Get("mergeWarnRare");
            CommonAlert.Show(alertText, CommonAlert.CA_YESNO, OnMergeConnect, null, materialListSub, MERGE_YES, MERGE_NO);
            return;
        }

        //[ 限界突破を振っているキャラを使用したかどうかをチェック
        bool exely = checkLimitChara();
        if (exely)
        {
            // checkLimitChara has just cleared and refilled materialListSub with the materials
            // that carry limit-break values.
            alertText += LocalizedString.Get("mergeWarnLimit");
            CommonAlert.Show(alertText, CommonAlert.CA_YESNO, OnMergeConnect, null, materialListSub, MERGE_YES, MERGE_NO);
            return;
        }
        //]

        OnMergeConnect();
    }

    /// <summary>
    /// 射撃の強化DSSを表示し強化実行
    /// </summary>
    public void OnMergeConnect()
    {
        // Disables the merge button component so further taps do nothing until OnMergeTarget
        // re-enables it.
        setEnable(false);

        // 応援申し出ON時はメニュー非表示フラグを一時OFFする
        if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("MOUI") != null){
            // While the MOUI scene is loaded, menu touch and the back button are blocked until
            // checkMerge or a failure path in mergeDelegate lifts the block.
            Menu.SetInvalidTouchBlack(true);
            mouiDisable = true;
            setBackbuttonInvalid(true);
        }

        if (debugMode)
        {
            // Debug path: a result text is assembled from the target's current values plus fixed
            // increments, applied to CardCache, and the execution screen starts with bonusNo 3,
            // without any request.
            string limitScript = "		\"cardAdd\":{"
                    + "			\"cardSerial\":\"" + targetSerial + "\","
                    + "			\"userNo\":\"0\",";

            int itemNo = CardCache.GetItemNo(targetNum);
            int level = CardCache.GetCardLevel(targetNum) + 1;
            int exp = CardCache.GetExp(targetNum) + 600;
            int hp = CardCache.GetHp(targetNum) + 80;
            int atk = CardCache.GetAtk(targetNum) + 50;
            int recover = CardCache.GetRecover(targetNum) + 30;
            int spLevel = CardCache.GetSpecialAttackLevel(targetNum);

            int mergeBonus = 3;
            int limitHp = 600;
            int limitAtk = 500;
            int limitRecover = 200;

            int style1 = 2;
            int style2 = 1;
            int styleExp = 100;
            int styleExp2 = 0;

            limitScript += "			\"itemNo\":\"" + itemNo + "\","
                    + "			\"cardLevel\":" + level + ","
                    + "			\"exp\":" + exp + ","
                    + "			\"styleSerial1\":\"166000000000000138\","
                    + "			\"styleSerial2\":\"166000000000000139\","
                    + "			\"isLock\":\"0\","
                    + "			\"limitbreakHp\":\"" + limitHp + "\","
                    + "			\"limitbreakAttack\":\"" + limitAtk + "\","
                    + "			\"limitbreakRecover\":\"" + limitRecover + "\","
                    + "			\"specialAttackLevel\":\"" + spLevel + "\","
                    + "			\"createDate\":\"2015-04-23 19:13:25\","
                    + "			\"price\":1200,"
                    + "			\"isNew\":1,"
                    + "			\"attack\":" + atk + ","
                    + "			\"hp\":" + hp + ","
                    + "			\"recover\":" + recover + ","
                    + "			\"style1\":{"
                    + "				\"charaStyleNo\":\"1\","
                    + "				\"styleLevel\":\"" + style1 + "\","
                    + "				\"exp\":\"" + styleExp + "\""
                    + "			},"
                    + "			\"style2\":{"
                    + "				\"charaStyleNo\":\"139\","
                    + "				\"styleLevel\":\"" + style2 + "\","
                    + "				\"exp\":\"" + styleExp2 + "\""
                    + "			}"
                    + "		},";

            string cardDelScript = "		\"cardDel\":{"
                    + "			\"cardSerial\":["
                    + "				\"121000000000000225\""
                    + "			]"
                    + "		},";

            string zeniScript = "		\"zeni\":{"
                    + "			\"before\":\"44647\","
                    + "			\"after\":\"44507\""
                    + "		},"
                    + "		\"bonusNo\":\"1\", "
                    + "		\"message\":\"強化に成功しました\"		";

            StringBuilder script = new StringBuilder();
            script.Append("{ ");
            script.Append(limitScript);
            script.Append(cardDelScript);
            script.Append(zeniScript);
            script.Append("}");
            string text = script.ToString();

            bonusNo = mergeBonus;

            CardCache.UpdateCard(text);

            OnMergeExecute();
        }
        else
        {
            if (targetSerial > 0)
            {
                // The target serial is registered with CardCache before the request.
                CardCache.SetTargetSerial(targetSerial);

                // Running merge campaigns are sent with the request; for each type the first entry
                // that IsRunning writes into detailList is used.
                List<int> campaignList = new List<int>();
                List<CampaignDetail> detailList = new List<CampaignDetail>();

                if (CampaignUtil.IsRunning(CampaignType.MergeCostDOWN, ref detailList))
                {
                    campaignList.Add(detailList[0].CampaignNo);
                }

                if (CampaignUtil.IsRunning(CampaignType.MergeProbUP, ref detailList))
                {
                    campaignList.Add(detailList[0].CampaignNo);
                }

                if (CampaignUtil.IsRunning(CampaignType.MergeSpecialAttackProbUP, ref detailList))
                {
                    campaignList.Add(detailList[0].CampaignNo);
                }

                if (CampaignUtil.IsRunning(CampaignType.MergeStyleExpUP, ref detailList))
                {
                    campaignList.Add(detailList[0].CampaignNo);
                }

                // mergeDelegate handles success, retryable failure and final failure.
                GameRequest.Card.MergeCard(targetSerial, materialList, campaignList, mergeDelegate);
            }
        }
    }

    private void ToHome()
    {
        OnClose();
    }

    /// <summary>
    /// 強化リクエストコールバック
    /// <param name="_parameter">リクエスト引数</param>
    /// </summary>
    private void mergeDelegate(RequestParameter _parameter)
    {
        // On a forced move to home the screen closes through ToHome and the MOUI lock is lifted.
        if (GameRequest.AppRequestHandling.IsForceMoving(_parameter, ToHome)) {
			if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("MOUI") != null){
				Menu.SetInvalidTouchBlack(false);
				mouiDisable = false;
				setBackbuttonInvalid(false);
			}
			return;
		}

        if(_parameter != null && _parameter.IsFailed)
        {
            // A retryable failure offers a retry that rebuilds the campaign list and resends;
            // declining returns to the target screen. A non-retryable failure shows the server
            // message and returns to the target screen. Both lift the MOUI lock.
            if(_parameter.EnableRetry == true)
            {
                string errorMsg = string.Format(LocalizedString.Get("errorMessageRetry") , _parameter.UserError);
                CommonAlert.Show(errorMsg ,
                    CommonAlert.CA_YESNO ,
                    ()=> {
                        // リトライYESが押された

                        List<int> campaignList = new List<int>();
                        List<CampaignDetail> detailList = new List<CampaignDetail>();

                        if (CampaignUtil.IsRunning(CampaignType.MergeCostDOWN, ref detailList))
                        {
                            campaignList.Add(detailList[0].CampaignNo);
                        }

                        if (CampaignUtil.IsRunning(CampaignType.MergeProbUP, ref detailList))
                        {
                            campaignList.Add(detailList[0].CampaignNo);
                        }

                        if (CampaignUtil.IsRunning(CampaignType.MergeSpecialAttackProbUP, ref detailList))
                        {
                            campaignList.Add(detailList[0].CampaignNo);
                        }

                        if (CampaignUtil.IsRunning(CampaignType.MergeStyleExpUP, ref detailList))
                        {
                            campaignList.Add(detailList[0].CampaignNo);
                        }

                        GameRequest.Card.MergeCard(targetSerial, materialList, campaignList, mergeDelegate, null, true);
                    } ,
                    ()=> {
                        //リトライNoが押された。
                        OnMergeTarget(targetNum);
                        if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("MOUI") != null){
							Menu.SetInvalidTouchBlack(false);
							mouiDisable = false;
							setBackbuttonInvalid(false);
						}

                    } ,
                    null, string.Empty, string.Empty);
                return;
            } else {
                string errorMsg = _parameter.UserError;
                CommonAlert.Show(errorMsg ,CommonAlert.CA_YES ,
                    ()=> {
                        // OKが押された
                        OnMergeTarget(targetNum);
                        if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("MOUI") != null){
							Menu.SetInvalidTouchBlack(false);
							mouiDisable = false;
							setBackbuttonInvalid(false);
						}

                    } , null, null, string.Empty, string.Empty);
                return;
            }

        }

        var sub_headers = _parameter.Response;
        // Success is handled only when the response holds a "result" dictionary.
        if(sub_headers.ContainsKey("result") == true && sub_headers["result"] is IDictionary)
        {
            var result = new Hashtable(sub_headers["result"] as IDictionary);

            // Without "cardAdd" the server message is shown, the selection is dropped and the list
            // screen opens.
            Dictionary<string, object> table = result["cardAdd"] as Dictionary<string, object>;
            if (table == null)
            {
                //テーブルの生成に失敗した(キャラ表示制限機能　制限レベルを超えたキャラクターがテーブルを生成しようとして失敗した)
                string errorMsg = result["message"].ToString();
                CommonAlert.Show(errorMsg, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);
                materialList.Clear();

                OnMergeList();
                return;
            }
            // Parsed from text, so a non-numeric bonusNo throws here.
            bonusNo = int.Parse(result["bonusNo"].ToString());

            // The card cache is updated in two steps around OnMergeExecute: first this call with
            // false, then the one with true after the execution screen has read the new state.
            CardCache.UpdateCard(_parameter.Response["result"] as Dictionary<string, object>, false);

            //編成情報の取得
            if(result.Contains("team") == true)
            {
                // Team data in the result replaces the cached team and refreshes the cards' team
                // flags.
                TeamCache.SetTable(result["team"] as Dictionary<string, object>);
                CardCache.SetTeamInfo();
            }

            OnMergeExecute();

            // フルキャッシュに書き戻す
            CardCache.UpdateCard(_parameter.Response["result"] as Dictionary<string, object>, true);

            // A visible team view is flagged so it refreshes.
            GameObject obj      = GameObject.Find("FieldMapArea(Clone)/TeamViewBase");

           if( obj != null)
           {
                TeamViewBase teamViewBase = obj.GetComponent<TeamViewBase>();
                teamViewBase.ChangeTeamFlg(true);
           }
        }
    }

    /// <summary>
    /// 射撃の強化
    /// </summary>
    public void OnMergeExecute()
    {
        // Starts the execution screen: resets skip and level-up count, switches to a new card if
        // one was created, builds the bar segments and the pre-merge display, then plays the merge
        // animation with the current materials.
        effectSkip = false;
        levelUpCount = 0;

        // A non-zero new serial means the merge produced a new card; the target becomes that card,
        // keeps the old target's new flag, and is not marked new as a fresh card.
        long newSerial = CardCache.GetNewSerial();
        if (newSerial != 0)
        {
            //限界突破でできたキャラの情報を逆に選択していた方に登録することで
            //限界突破で出来たキャラの情報が効かなくなるよっていう当たり判定を回避するための処理
            int num = CardCache.GetNum(targetSerial);
            int newFlag = CardCache.GetIsNew(num);
            bool force = (newFlag == 1) ? true : false;

            //コピーだからnewは付けない
            targetSerial = newSerial;
            CardCache.SetNew(newSerial, force, false);
            int newNum = CardCache.GetNum(newSerial);
            CardCache.SetIsNew(newNum, newFlag);
        }
        int new_num = CardCache.GetNum(targetSerial);

        // setStatusCalc fills lvupParam and setStatusUpdate with 0 level-ups shows the pre-merge
        // numbers the animation starts from.
        setStatusCalc(new_num);
        setStatusUpdate(new_num, 0);

        CameraUtil.GameCameraSetViewport(128, 192, 640, 882);
        sceneNum = (int)MergeScene.MERGE_EXECUTE;
        showStatus = true;

        setButtonListener();

        MergeAnimView.SetActive(false);

        DetailObject.SetActive(false);
        StatusObject.SetActive(false);
        Header2Object.SetActive(false);
        MarqueeObject.SetActive(true);
        ScrollViewObject.SetActive(false);
        MaterialObject.SetActive(false);
        ResultObject.SetActive(false);
        FooterBase.SetActive(false);
        Footer0Object.SetActive(false);
        Footer1Object.SetActive(false);
        Footer2Object.SetActive(false);
        ButtonMaskObject.SetActive(false);
        SortMaskObject.SetActive(false);

        ButtonMerge.SetActive(false);
        ButtonBase.SetActive(false);
        ButtonTapArea.SetActive(false);

        // The animation reads materials from the list passed in, so the list is cleared only after
        // makeMergeDss has started the image loads.
        makeMergeDss(targetSerial, materialList);
        materialList.Clear();
    }

    /// <summary>
    /// 強化完了
    /// </summary>
    public void OnMergeComplete()
    {
        // Result screen reached when the merge animation ends: the success animation plays for
        // bonusNo, the segment index is reset, the tap area allows skipping, and animExpBar runs
        // from the next frame.
        CameraUtil.GameCameraInit();
        sceneNum = (int)MergeScene.MERGE_COMPLETE;
        showStatus = true;

        setButtonListener();

        MergeAnimView.SetActive(false);

        DetailObject.SetActive(true);
        StatusObject.SetActive(true);
        Header2Object.SetActive(false);
        MarqueeObject.SetActive(false);
        ScrollViewObject.SetActive(false);
        MaterialObject.SetActive(false);
        ResultObject.SetActive(true);
        FooterBase.SetActive(false);
        Footer0Object.SetActive(false);
        Footer1Object.SetActive(false);
        Footer2Object.SetActive(false);
        ButtonMaskObject.SetActive(false);
        SortMaskObject.SetActive(false);

        ButtonMerge.SetActive(false);
        ButtonBase.SetActive(false);
        ButtonTapArea.SetActive(true);

        Footer1Object.transform.localPosition = new Vector3(-256, -375, 0);
        StatusObject.transform.localPosition = new Vector3(0f, -220f, 0f);

        resultAnimation(bonusNo);

        expPage = 0;
        Vector2 anchor = CharaPanel.transform.localPosition;
        anchor.y = -312;
        CharaPanel.transform.localPosition = anchor;

        battleBaseParam.IsShowRiseValue = true;
        charaParam.gameObject.SetActive(true);

        // After a merge that produced a new card, the result shows that card.
        long newSerial = CardCache.GetNewSerial();
        if (newSerial != 0)
        {
            targetSerial = newSerial;
        }

        charaParam.SetParam(targetSerial);

        CharaPanel.GetComponent<WindowAnimation>().StartPosition = new Vector3(0f, -800f, 0f);
        CharaPanel.GetComponent<WindowAnimation>().PosAndScaleStartAnimation(null);
    }

    /// <summary>
    /// 強化結果表示
    /// </summary>
    public void OnMergeFinish()
    {
        // Final result screen: setStatusResult shows the totals, and the OK button base appears
        // with its scale animation.
        CameraUtil.GameCameraInit();

        int num = CardCache.GetNum(targetSerial);
        setStatusResult(num);

        effectSkip = false;
        sceneNum = (int)MergeScene.MERGE_FINISH;
        showStatus = true;

        setButtonListener();

        MergeAnimView.SetActive(false);

        DetailObject.SetActive(true);
        StatusObject.SetActive(true);
        Header2Object.SetActive(false);
        MarqueeObject.SetActive(false);
        ScrollViewObject.SetActive(false);
        MaterialObject.SetActive(false);
        ResultObject.SetActive(true);
        FooterBase.SetActive(true);
        Footer0Object.SetActive(false);
        Footer1Object.SetActive(false);
        Footer2Object.SetActive(false);
        ButtonMaskObject.SetActive(false);
        SortMaskObject.SetActive(false);

        ButtonMerge.SetActive(false);
        ButtonBase.SetActive(true);
        ButtonTapArea.SetActive(false);

        Footer1Object.transform.localPosition = new Vector3(-256, -375, 0);
        StatusObject.transform.localPosition = new Vector3(0f, -220f, 0f);

        ButtonBase.gameObject.GetComponent<WindowAnimation>().ScaleStartAnimation(null);
    }

    /// <summary>
    /// 現在のレアリティに応じた追加カードのレアリティチェック
    /// </summary>
    /// <param name="nowLevel"></param>
    /// <returns></returns>
    private int checkRarity(int nowLevel)
    {
        // Returns the highest material rarity, at least 1 even with no materials. It also rebuilds
        // materialList3 (rarity 3 or more) and materialListSub (rarity at least the nowLevel
        // argument). Example: rarities [2, 4, 3] with nowLevel 3 return 4, with materialList3 and
        // materialListSub both holding the 4 and the 3.
        int materialRare = 0;
        materialListSub.Clear();
        materialList3.Clear();

        if (materialRare < 1)
        {
            materialRare = 1;
        }

        foreach (long localSerial in materialList)
        {
            int num = CardCache.GetNum(localSerial);
            int entity_rare_rank = CardCache.GetRareNow(num);

            if (materialRare < entity_rare_rank)
            {
                materialRare = entity_rare_rank;
            }

            if (entity_rare_rank >= 3)
            {
                materialList3.Add(localSerial);
            }
            if (entity_rare_rank >= nowLevel)
            {
                materialListSub.Add(localSerial);
            }
        }

        return materialRare;
    }

    /// <summary>
    /// 限界突破経由かどうか
    /// </summary>
    /// <returns></returns>
    private bool checkLimitChara()
    {
        // True when any material has a non-zero sum of limit-break attack, HP and recovery; those
        // materials are collected in materialListSub after clearing it.
        bool state = false;
        materialListSub.Clear();

        int local_num = 0;
        foreach (long localSerial in materialList)
        {
            local_num = CardCache.GetNum(localSerial);
            int sum_num = 0;
            sum_num += CardCache.GetLimitBreakAtk(local_num);
            sum_num += CardCache.GetLimitBreakHp(local_num);
            sum_num += CardCache.GetLimitBreakRecover(local_num);
            if (sum_num != 0)
            {
                state = true;
                materialListSub.Add(localSerial);
            }
        }
        return state;
    }

    /// <summary>
    /// 限界突破が発動してしまうかどうか
    /// </summary>
    /// <returns></returns>
    private bool checkLimitBraek(int nowLevel, int lvUp)
    {
        // Predicts the stat gains of this merge with Calc.CalcStatus and reports true when the
        // predicted limit-break gains for attack, HP and recovery add up to more than 0.
        bool state = false;
        PlayerStatus calcLimit = new PlayerStatus();

        calcLimit = Calc.CalcStatus(targetSerial, nowLevel, lvUp, materialList);

        int sum_num = 0;
        sum_num += calcLimit.LbAtk;
        sum_num += calcLimit.LbHp;
        sum_num += calcLimit.LbRecover;

        if (sum_num > 0)
        {
            state = true;
        }

        return state;
    }

    /// <summary>
    /// スタイル、必殺技、体力、攻撃、回復に上昇の余地がないかどうか
    /// </summary>
    /// <returns></returns>
    private bool checkMaxParam()
    {
        // True only when the card's parameters are at maximum and both styles and the special
        // attack are at level 10. An empty or missing style name counts as a style already at 10.
        bool state = false;

        int num = CardCache.GetNum(targetSerial);
        int max_num = CardCache.GetMaxParam(num);
        int now_num = CardCache.GetNowParam(num);

        if (now_num >= max_num)
        {
            int maxStyle = 10;
            int maxSpecialAttack = 10;

            int style1 = CardCache.GetStyleLevel1(num);
            int style2 = CardCache.GetStyleLevel2(num);
            int specialAttack = CardCache.GetSpecialAttackLevel(num);

            string buf1 = CardCache.GetStyleName1(num);
            string buf2 = CardCache.GetStyleName2(num);
            if (buf1 == null || buf1.Equals(string.Empty))
            {
                style1 = maxStyle;
            }
            if (buf2 == null || buf2.Equals(string.Empty))
            {
                style2 = maxStyle;
            }

            if (style1 == maxStyle && style2 == maxStyle && specialAttack == maxSpecialAttack)
            {
                state = true;
            }
        }

        return state;
    }

    /// <summary>
    /// 経験値必要量バー（初期化）
    /// </summary>
    /// <param name="labelName">後 tのText名称</param>
    /// <param name="labelNext">後 tのText名称</param>
    /// <param name="nextExp">次 tのLVに必要な経験値</param>
    /// <param name="nowLevel">現在のLV</param>
    /// <param name="maxLevel">最大のLV</param>
    /// <param name="newLevel">未来のLV or 現在LVの時は0、NextLevelを隠す</param>
    private void expInit(string labelName, string labelNext, int nextExp, int nowLevel, int maxLevel, int newLevel)
    {
        // Only the two levels are kept, for flickAnim's NextLevel colouring; the call also
        // restarts the colour pulse.
        flickEnable = true;
        flickTime = 0f;
        baseNowLevel = nowLevel;
        baseNewLevel = newLevel;
    }

    /// <summary>
    /// パラメータ値バー（初期化）
    /// </summary>
    /// <param name="labelName">後 tのText名称</param>
    /// <param name="parentName">後 tのText名称</param>
    /// <param name="maxValue">MAX値</param>
    /// <param name="nowValue">現在の値</param>
    /// <param name="lbValue">限界突破値</param>
    /// <param name="bonus">上昇量1</param>
    /// <param name="lbBonus">上昇量2</param>
    private void barInit(string labelName, string parentName, int maxValue, int nowValue, int lbValue, int bonus = 0, int lbBonus = 0)
    {
        // The two rise amounts change places before reaching BattleBaseParam. Example: setStatus
        // passes (LbHp, Hp + LbHp), so SetHp gets bonus Hp + LbHp and lbBonus LbHp. A parentName
        // other than Hp, Attack or Recover does nothing.
        int swap = bonus;
        bonus = lbBonus;
        lbBonus = swap;

        switch (parentName)
        {
            case "Hp":
                battleBaseParam.SetHp(maxValue, nowValue, lbValue, bonus, lbBonus);
                break;
            case "Attack":
                battleBaseParam.SetAttack(maxValue, nowValue, lbValue, bonus, lbBonus);
                break;
            case "Recover":
                battleBaseParam.SetRecover(maxValue, nowValue, lbValue, bonus, lbBonus);
                break;
        }
    }

    /// <summary>
    /// ステータス
    /// <param name="num">番号</param>
    /// </summary>
    private void setStatus(int num)
    {
        // Preview on the target screen: the experience gauge split into held and gained parts,
        // predicted stats, style and special-attack previews, and campaign colours. Returns at
        // once without a target index or master data.
        if (num == -1)
        {
            return;
        }

        Master entity = SingletonBehaviour<Master>.Instance;
        if (entity == null)
        {
            Debug.LogError("Master error. ");
            return;
        }

        int itemNo = CardCache.GetItemNo(num);
        CardDetail detail = entity.FindEntity<CardEntity>().Find(itemNo);
        if (detail == null)
        {
            Debug.LogError("Detail error. Please check id : " + itemNo);
        }

        // exp is the experience held within the current level and lvupExp the threshold of that
        // level; at maximum level nextLvupExp and rest stay 0.
        int buf = CardCache.GetCardLevel(num);
        int exp = Calc.CalcExtraExp(targetSerial, buf);
        int lvupExp = Calc.CalcLvupExp(targetSerial, buf);
        int nextLvupExp = 0;
        int rest = 0;

        if (buf != CardCache.GetMaxLevel(num))
        {
            nextLvupExp = Calc.CalcLvupExp(targetSerial, (buf + 1));
            rest = nextLvupExp - lvupExp - exp;
        }

        // Gauge percentage of the held experience, clamped to 0..100. Example: thresholds 1000 and
        // 1500 with exp 200 give 200 * 100 / 500 = 40.
        float result = nextLvupExp - lvupExp;
        float part = 0f;
        if (result > 0)
        {
            part = (float)(exp * 100) / (result);
        }

        if (part < 0)
        {
            part = 0;
        }
        else if (part > 100)
        {
            part = 100;
        }

        expFill1.SetActive(true);
        expFill1.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.9f);
        expFill1.GetComponent<RectTransform>().anchorMax = new Vector2(part / 100f, 0.9f);

        // Saved as the start of the first animation segment after the merge.
        oldPart = part;

        // End of the gained part, clamped at 100 when the gain crosses a level. Example continued:
        // getExp 150 gives (200 + 150) * 100 / 500 = 70, so Fill2 spans 0.4 to 0.7. At maximum
        // level the span is negative and both parts clamp to 0.
        float result2 = 0f;
        if (result != 0)
        {
            result2 = (float)((exp + getExp) * 100) / result;
        }

        if (result2 < 0)
        {
            result2 = 0f;
        }
        else if (result2 > 100)
        {
            result2 = 100;
        }

        expFill2.SetActive(true);
        expFill2.GetComponent<RectTransform>().anchorMin = new Vector2(part / 100f, 0.9f);
        expFill2.GetComponent<RectTransform>().anchorMax = new Vector2(result2 / 100f, 0.9f);

        PlayerStatus calcResult = new PlayerStatus();
        SkillStyleLvup styleResult = new SkillStyleLvup();

        // A style-exp campaign multiplier above 1 also colours the style labels below.
        float expMagnify = calcExpMagnify();

        bool spFlag = calcSpAttack();

        if (targetSerial != 0)
        {
            calcResult = Calc.CalcStatus(targetSerial, buf, levelUp, materialList);
            styleResult = Calc.CalcSkillStyleLvup(targetSerial, materialList, expMagnify);
        }

        //体力・攻撃・回復パラメータ生成
        battleBaseParam.IsShowRiseValue = true;
        battleBaseParam.IsShowAfterLevel = true;
        battleBaseParam.IsShowExpRiseValue = true;

        //限界時は
        if (buf == CardCache.GetMaxLevel(num))
        {
            // At maximum level no experience is shown as remaining or gained.
            rest = 0;
            getExp = 0;
        }

        battleBaseParam.SetLevel(CardCache.GetMaxLevel(num), buf, CardCache.GetMaxLevel(num), levelUp);
        expInit("経験値", "次Lvまで",
            rest, CardCache.GetCardLevel(num), CardCache.GetMaxLevel(num), levelUp);

        barInit("体力", "Hp", detail.HpMax + detail.LimitbreakHpMax, CardCache.GetHp(num), CardCache.GetLimitBreakHp(num), calcResult.LbHp, calcResult.Hp + calcResult.LbHp);
        barInit("攻撃", "Attack", detail.AttackMax + detail.LimitbreakAttackMax, CardCache.GetAtk(num), CardCache.GetLimitBreakAtk(num), calcResult.LbAtk, calcResult.Atk + calcResult.LbAtk);
        barInit("回復", "Recover", detail.RecoverMax + detail.LimitbreakRecoverMax, CardCache.GetRecover(num), CardCache.GetLimitBreakRecover(num), calcResult.LbRecover, calcResult.Recover + calcResult.LbRecover);

        //ラベル設定
        charaParam.SetParam(CardCache.GetSerial(num));

        // Unclamped percentage passed to SetExp, computed with the same span as above.
        part = 0f;
        if (result != 0)
        {
            part = (float)(exp) / (result) * 100f;
        }
        battleBaseParam.SetExp(part, lvupExp, rest, getExp);

        styleParam.SetParam(CardCache.GetStyleNo1(num),
            CardCache.GetStyleLevel1(num),
            CardCache.GetStyleNo2(num),
            CardCache.GetStyleLevel2(num), "StyleParam");

        styleParam.SetStyleLevelRiseValue(styleResult.Style1LvUpCount, styleResult.Style2LvUpCount);
        styleParam.SetStyleExpNow(
            CardCache.GetStyleLevel1(num),
            CardCache.GetStyleExp1(num),
            styleResult.Style1Exp,
            CardCache.GetStyleLevel2(num),
            CardCache.GetStyleExp2(num),
            styleResult.Style2Exp);

        specialAttackParam.SetParam(detail.SpecialAttackNo, CardCache.GetSpecialAttackLevel(num), 0);

        // The chance icon appears when checkSkillup finds a material sharing the target's skill,
        // and is attached to the special-attack panel.
        ImageLvUpChance.SetActive(false);
        if (checkSkillup())
        {
            ImageLvUpChance.SetActive(true);
            ImageLvUpChance.transform.SetParent(specialAttackParam.transform);
            ImageLvUpChance.transform.localPosition = new Vector3(93.5f, 20f, 0f);
        }

        if (expMagnify > 1)
        {
            styleParam.transform.FindChild("Style1/Label").GetComponent<Text>().color = CampaignUtil.TextColor;
            styleParam.transform.FindChild("Style2/Label").GetComponent<Text>().color = CampaignUtil.TextColor;
        }

        if (spFlag)
        {
            specialAttackParam.transform.FindChild("Label").GetComponent<Text>().color = CampaignUtil.TextColor;
        }
    }

    /// <summary>
    /// ステータス計算
    /// <param name="num">番号</param>
    /// </summary>
    private void setStatusCalc(int num)
    {
        // Builds lvupParam, the bar segments for the merge just made, from the old-card snapshot
        // and the new level. Same level: one segment from oldPart to the new percentage. Level up
        // by k: oldPart to 100, then k - 1 full segments, then 0 to the new percentage. Example:
        // oldPart 40, level 5 to 7, ending at 30 percent gives ["40,100", "0,100", "0,30"].
        if (num == -1)
        {
            return;
        }

        CardClass oldCard = CardCache.GetOldCard();
        if (oldCard == null)
        {
            return;
        }

        Master entity = SingletonBehaviour<Master>.Instance;
        if (entity == null)
        {
            Debug.LogError("Master error. ");
            return;
        }

        int itemNo = CardCache.GetItemNo(num);
        CardDetail detail = entity.FindEntity<CardEntity>().Find(itemNo);
        if (detail == null)
        {
            Debug.LogError("Detail error. Please check id : " + itemNo);
        }

        // The old level is read from the snapshot taken before the update; the thresholds below
        // are computed at the new level.
        int oldLevel = int.Parse(oldCard.Get("cardLevel"));
        int newLevel = CardCache.GetCardLevel(num);
        int buf = oldLevel;

        buf = newLevel;

        int exp = Calc.CalcExtraExp(targetSerial, buf);
        int lvupExp = Calc.CalcLvupExp(targetSerial, buf);
        int nextLvupExp = Calc.CalcLvupExp(targetSerial, (buf + 1));

        lvupParam.Clear();

        string text;
        if (newLevel == oldLevel)
        {
            // The percentage is clamped to 0..100 like the preview gauge.
            int result = CardCache.GetExp(num) - lvupExp;
            float part = 0;
            if (nextLvupExp - lvupExp != 0)
            {
                part = (float)(result * 100) / (float)(nextLvupExp - lvupExp);
            }

            if (part < 0)
            {
                part = 0;
            }
            else if (part > 100)
            {
                part = 100;
            }

            expFill1.SetActive(true);
            expFill1.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.9f);
            expFill1.GetComponent<RectTransform>().anchorMax = new Vector2(oldPart / 100f, 0.9f);
            text = "" + oldPart + "," + part;
            lvupParam.Add(text);
        }
        else
        {
            text = "" + oldPart + "," + 100;
            lvupParam.Add(text);

            // One full segment per level strictly between old and new. Example: 5 to 8 adds two
            // "0,100" entries.
            for (; newLevel > oldLevel + 1; oldLevel++)
            {
                text = "" + 0 + "," + 100;
                lvupParam.Add(text);
            }

            float part = 0;
            if (nextLvupExp - lvupExp != 0)
            {
                part = (float)(exp * 100) / (float)(nextLvupExp - lvupExp);
            }
            text = "" + 0 + "," + part;
            lvupParam.Add(text);
        }
    }

    /// <summary>
    /// ステータス更新
    /// <param name="num">番号</param>
    /// <param name="levelUpNum">レベルアップ回数</param>
    /// </summary>
    private void setStatusUpdate(int num, int levelUpNum)
    {
        // Shows the stats after levelUpNum level-ups counted from the old level: the old card's
        // values with the gains predicted up to that level, an empty gauge, and the remaining
        // experience to the next level. OnMergeExecute calls it with 0 and animExpBar with each
        // new count.
        if (num == -1)
        {
            return;
        }

        CardClass oldCard = CardCache.GetOldCard();
        if (oldCard == null)
        {
            return;
        }

        Master entity = SingletonBehaviour<Master>.Instance;
        if (entity == null)
        {
            Debug.LogError("Master error. ");
            return;
        }

        int itemNo = CardCache.GetItemNo(num);
        CardDetail detail = entity.FindEntity<CardEntity>().Find(itemNo);
        if (detail == null)
        {
            Debug.LogError("Detail error. Please check id : " + itemNo);
        }

        int oldLevel = int.Parse(oldCard.Get("cardLevel"));

        int level = oldLevel + levelUpNum;
        int buf = level;

        // before 経験値
        int oldLevelExp = Calc.CalcLvupExp(targetSerial, buf);

        // もっし+後 tのLVに必要な経験値
        int nextLevelExp = 0;

        // Next Level計算
        int lv = 0;

        if (buf != CardCache.GetMaxLevel(num))
        {
            nextLevelExp = Calc.CalcLvupExp(targetSerial, (buf + 1));

            lv = nextLevelExp - oldLevelExp;

            // If the old experience was already past this level's threshold, the remainder is
            // taken from the old experience. Example: thresholds 1000 and 1500 with old experience
            // 1200 give lv 300.
            if (oldCard.Exp > oldLevelExp) {

                lv = nextLevelExp - oldCard.Exp;

            }

        }

        PlayerStatus calcResult = new PlayerStatus();
        SkillStyleLvup styleResult = new SkillStyleLvup();

        if (targetSerial != 0)
        {
            calcResult = Calc.CalcStatus(targetSerial, int.Parse(oldCard.Get("cardLevel")), level, materialList);
            styleResult = Calc.CalcStyleResult(int.Parse(oldCard.Get("style1lv")), CardCache.GetStyleExp1(num), int.Parse(oldCard.Get("style2lv")), CardCache.GetStyleExp2(num));
        }

        battleBaseParam.IsShowRiseValue = true;
        battleBaseParam.IsShowAfterLevel = true;

        battleBaseParam.SetLevel(CardCache.GetMaxLevel(num), int.Parse(oldCard.Get("cardLevel")), CardCache.GetMaxLevel(num), level);
        expInit("経験値", "次Lvまで",
            lv, int.Parse(oldCard.Get("cardLevel")), CardCache.GetMaxLevel(num), level);

        barInit("体力", "Hp", detail.HpMax + detail.LimitbreakHpMax, int.Parse(oldCard.Get("hp")), int.Parse(oldCard.Get("limitBreakHp")), calcResult.LbHp, calcResult.Hp + calcResult.LbHp);
        barInit("攻撃", "Attack", detail.AttackMax + detail.LimitbreakAttackMax, int.Parse(oldCard.Get("atk")), int.Parse(oldCard.Get("limitBreakAtk")), calcResult.LbAtk, calcResult.Atk + calcResult.LbAtk);
        barInit("回復", "Recover", detail.RecoverMax + detail.LimitbreakRecoverMax, int.Parse(oldCard.Get("recover")), int.Parse(oldCard.Get("limitBreakRecover")), calcResult.LbRecover, calcResult.Recover + calcResult.LbRecover);

        float diff = nextLevelExp - oldLevelExp;
        float result = 0f;

        // The gauge is drawn empty here; animExpBar fills it.
        battleBaseParam.SetExp(result, oldLevelExp, lv, getExp);

        GameObject up1 = styleParam.transform.FindChild("Style1/Up").gameObject;
        up1.SetActive(false);

        GameObject up2 = styleParam.transform.FindChild("Style2/Up").gameObject;
        up2.SetActive(false);

        GameObject up3 = specialAttackParam.transform.FindChild("Up").gameObject;
        up3.SetActive(false);
        ImageLvUpChance.SetActive(false);

        GameObject plus3 = specialAttackParam.transform.FindChild("Plus").gameObject;
        Vector3 localPos = plus3.transform.localPosition;
        localPos.x = 76;
        plus3.transform.localPosition = localPos;

        styleParam.SetParam(CardCache.GetStyleNo1(num),
            CardCache.GetStyleLevel1(num),
            CardCache.GetStyleNo2(num),
            CardCache.GetStyleLevel2(num), "StyleParam");

        styleParam.SetStyleLevelRiseValue(styleResult.Style1LvUpCount, styleResult.Style2LvUpCount);

        int oldStyleLevel1 = int.Parse(oldCard.Get("style1Lv"));
        int oldStyleLevel2 = int.Parse(oldCard.Get("style2Lv"));
        int oldExp1 = int.Parse(oldCard.Get("style1Exp"));
        int oldExp2 = int.Parse(oldCard.Get("style2Exp"));
        int newExp1 = CardCache.GetStyleExp1(num);
        int newExp2 = CardCache.GetStyleExp2(num);
        styleParam.SetStyleExpFinish(oldStyleLevel1, oldExp1, newExp1, oldStyleLevel2, oldExp2, newExp2);

        int oldSpAttackLevel = int.Parse(oldCard.Get("specialattacklevel"));
        int newSpAttackLevel = CardCache.GetSpecialAttackLevel(num);
        int spLevel = newSpAttackLevel - oldSpAttackLevel;
        specialAttackParam.SetParam(detail.SpecialAttackNo, CardCache.GetSpecialAttackLevel(num), spLevel);
    }

    /// <summary>
    /// True when the target's special attack is below its maximum level and at least one material
    /// has the same skill number. Without master data the maximum level is 1.
    /// </summary>
    private bool checkSkillup()
    {
        int num = CardCache.GetNum(targetSerial);

        int oldSpNo = int.Parse(CardCache.GetSkillNo(num));
        int oldSpLv = int.Parse(CardCache.GetSkillLevel(num));

        int spMaxLevel = 1;
        Master masterCache = SingletonBehaviour<Master>.Instance;
        if (masterCache == null)
        {
            Debug.LogError("Master error. ");
        }
        else
        {
            SpecialAttackDetail spDetail = masterCache.FindEntity<SpecialAttackEntity>().Find(oldSpNo);
            if (spDetail != null)
            {
                spMaxLevel = spDetail.SpecialAttackLevelMax;
            }
        }

        bool state = false;
        // With no materials, or with the special attack at its maximum, no chance is shown.
        if (materialList.Count == 0 || oldSpLv == spMaxLevel)
        {
            return state;
        }

        foreach (long localSerial in materialList)
        {
            int localNum = CardCache.GetNum(localSerial);
            if (localNum == -1)
            {
                continue;
            }

            int newSpNo = int.Parse(CardCache.GetSkillNo(localNum));

            if (oldSpNo == newSpNo)
            {
                state = true;
                break;
            }
        }

        return state;
    }


    /// <summary>
    /// Final numbers on the finish screen: level from old to new, remaining experience, stat gains
    /// computed as current values minus the old snapshot, style experience and special-attack level
    /// change.
    /// </summary>
    private void setStatusResult(int num)
    {
        if (num == -1)
        {
            return;
        }

        CardClass oldCard = CardCache.GetOldCard();
        if (oldCard == null)
        {
            return;
        }

        Master entity = SingletonBehaviour<Master>.Instance;
        if (entity == null)
        {
            Debug.LogError("Master error. ");
            return;
        }

        int itemNo = CardCache.GetItemNo(num);
        CardDetail detail = entity.FindEntity<CardEntity>().Find(itemNo);
        if (detail == null)
        {
            Debug.LogError("Detail error. Please check id : " + itemNo);
        }

        int oldLevel = int.Parse(oldCard.Get("cardLevel"));
        int newLevel = CardCache.GetCardLevel(num);
        int buf = oldLevel;

        buf = newLevel;

        // 経験値上乗せ分
        int exp = Calc.CalcExtraExp(targetSerial, buf);

        // before 経験値
        int lvupExp = Calc.CalcLvupExp(targetSerial, buf);
        // もっし+後 tのLVに必要な経験値
        int nextLvupExp = 0; ;
        int rest = 0;
        if (buf != CardCache.GetMaxLevel(num))
        {
            nextLvupExp = Calc.CalcLvupExp(targetSerial, (buf + 1));
            rest = nextLvupExp - lvupExp - exp;
        }

        SkillStyleLvup styleResult = new SkillStyleLvup();
        if (targetSerial != 0)
        {
            styleResult = Calc.CalcStyleResult(int.Parse(oldCard.Get("style1lv")), CardCache.GetStyleExp1(num), int.Parse(oldCard.Get("style2lv")), CardCache.GetStyleExp2(num));
        }

        // The gains are real differences between the cache and the snapshot, not predictions.
        int sum_hp = CardCache.GetHp(num) - int.Parse(oldCard.Get("hp"));
        int sum_atk = CardCache.GetAtk(num) - int.Parse(oldCard.Get("atk"));
        int sum_recover = CardCache.GetRecover(num) - int.Parse(oldCard.Get("recover"));
        int sum_lb_atk = CardCache.GetLimitBreakHp(num) - int.Parse(oldCard.Get("limitbreakHp"));
        int sum_lb_hp = CardCache.GetLimitBreakAtk(num) - int.Parse(oldCard.Get("limitBreakAtk"));
        int sum_lb_recover = CardCache.GetLimitBreakRecover(num) - int.Parse(oldCard.Get("limitbreakRecover"));

        //体力・攻撃・回復パラメータ生成
        battleBaseParam.IsShowRiseValue = true;
        battleBaseParam.IsShowAfterLevel = true;

        battleBaseParam.SetLevel(CardCache.GetMaxLevel(num), oldLevel, CardCache.GetMaxLevel(num), newLevel);
        expInit("経験値", "次Lvまで",
            rest, int.Parse(oldCard.Get("cardLevel")), CardCache.GetMaxLevel(num), CardCache.GetCardLevel(num));

        barInit("体力", "Hp", detail.HpMax + detail.LimitbreakHpMax, int.Parse(oldCard.Get("hp")), int.Parse(oldCard.Get("limitBreakHp")), sum_lb_atk, sum_hp + sum_lb_atk);
        barInit("攻撃", "Attack", detail.AttackMax + detail.LimitbreakAttackMax, int.Parse(oldCard.Get("atk")), int.Parse(oldCard.Get("limitBreakAtk")), sum_lb_hp, sum_atk + sum_lb_hp);
        barInit("回復", "Recover", detail.RecoverMax + detail.LimitbreakRecoverMax, int.Parse(oldCard.Get("recover")), int.Parse(oldCard.Get("limitBreakRecover")), sum_lb_recover, sum_recover + sum_lb_recover);

        GameObject up1 = styleParam.transform.FindChild("Style1/Up").gameObject;
        up1.SetActive(false);

        GameObject up2 = styleParam.transform.FindChild("Style2/Up").gameObject;
        up2.SetActive(false);

        GameObject up3 = specialAttackParam.transform.FindChild("Up").gameObject;
        up3.SetActive(false);
        ImageLvUpChance.SetActive(false);

        GameObject plus3 = specialAttackParam.transform.FindChild("Plus").gameObject;
        Vector3 localPos = plus3.transform.localPosition;
        localPos.x = 76;
        plus3.transform.localPosition = localPos;

        // Next Level計算
        float diff = nextLvupExp - lvupExp;
        // The experience fraction is exp over the level span, with 0 for a zero span.
        float result = 0f;

        if (diff != 0f)
        {
            result = (float)exp / diff;
        }
        battleBaseParam.SetExp(result, lvupExp, rest, getExp);

        styleParam.SetParam(CardCache.GetStyleNo1(num),
            CardCache.GetStyleLevel1(num),
            CardCache.GetStyleNo2(num),
            CardCache.GetStyleLevel2(num), "StyleParam");

        styleParam.SetStyleLevelRiseValue(styleResult.Style1LvUpCount, styleResult.Style2LvUpCount);

        int oldStyleLevel1 = int.Parse(oldCard.Get("style1Lv"));
        int oldStyleLevel2 = int.Parse(oldCard.Get("style2Lv"));
        int oldExp1 = int.Parse(oldCard.Get("style1Exp"));
        int oldExp2 = int.Parse(oldCard.Get("style2Exp"));
        int newExp1 = CardCache.GetStyleExp1(num);
        int newExp2 = CardCache.GetStyleExp2(num);
        styleParam.SetStyleExpFinish(oldStyleLevel1, oldExp1, newExp1, oldStyleLevel2, oldExp2, newExp2);

        int oldSpAttackLevel = int.Parse(oldCard.Get("specialattacklevel"));
        int newSpAttackLevel = CardCache.GetSpecialAttackLevel(num);
        int spLevel = newSpAttackLevel - oldSpAttackLevel;
        specialAttackParam.SetParam(detail.SpecialAttackNo, CardCache.GetSpecialAttackLevel(num), spLevel);
    }

    /// <summary>
    /// 一括リリース
    /// </summary>
    private void releaseMaterial()
    {
        // Removes the mark from every selected frame, both rows in style mode, then empties the
        // selection and lets resetNum re-enable frames if the selection had been full.
        string name_head = "imageData.";
        if (m_isStyeSort)
        {
            name_head = "CharaListData.";
        }

        // Materials not found in the style list (-1) are skipped.
        foreach (long localSerial in materialList)
        {
            int num = CardCache.GetNum(localSerial);
            if (m_isStyeSort)
            {
                num = getStyleSortNum(localSerial);
            }
            if (num == -1)
            {
                continue;
            }

            GameObject parent = GameObject.Find(name_head + num);
            if (parent != null)
            {
                parent.GetComponent<CharaFrame>().setChildColor(parent, Color.white);
            }

            if (parent != null)
            {
                foreach (Transform child in parent.transform)
                {
                    if (child.name.Contains("SelectPrefab"))
                    {
                        child.gameObject.SetActive(false);
                        Destroy(child.gameObject);
                    }
                }
            }
        }
        if (m_isStyeSort)
        {
            foreach (long serial in materialList)
            {
                int num = CardCache.GetNum(serial);
                num = getStyleSortNum(serial, 2);
                if (num == -1)
                {
                    continue;
                }

                GameObject parent = GameObject.Find(name_head + num);
                parent.GetComponent<CharaFrame>().setChildColor(parent, Color.white);

                if (parent != null)
                {
                    foreach (Transform child in parent.transform)
                    {
                        if (child.name.Contains("SelectPrefab"))
                        {
                            child.gameObject.SetActive(false);
                            Destroy(child.gameObject);
                        }
                    }
                }
            }
        }

        // The selection is cleared only after the marks are removed, because the loops above need
        // the serials.
        materialList.Clear();
        resetNum();
    }

    /// <summary>
    /// 射撃の強化Spriteアニメクリア事確認
    /// </summary>
    private void checkMerge()
    {
        // Polled every frame. When the merge animation finishes or its "bg" part is touched, the
        // BGM volume is restored, the animation removed, the MOUI lock lifted and the completion
        // screen shown. mergeSs is set to null so this runs only once per merge.
        if (mergeSs != null)
        {
            if (mergeSs.IsFinished() == true || mergeSs.CheckTouch("bg") == true)
            {
                SoundManager.SetMasterVolume(0, (int)mBGMVolume, 300);

                mergeSs.SetVisible(false);
                SoundManager.StopMaster(1, 0);
                Destroy(mergeSs.gameObject);
                mergeSs = null;

                if (SingletonBehaviour<PFSceneManager>.Instance.GetScene("MOUI") != null){
					Menu.SetInvalidTouchBlack(false);
					mouiDisable = false;
					setBackbuttonInvalid(false);
				}

                CameraUtil.GameCameraInit();
                OnMergeComplete();
            }
        }
    }

    /// <summary>
    /// Clamps the panel's y between y_min minus the view height and the panel height minus the view
    /// height. Example: view 598, panel 1000 gives a range of -508 to 402. For a panel shorter than
    /// the view the upper clamp is applied first.
    /// </summary>
    private void controllScroll(Vector2 vector2)
    {
        float y_min = 90;
        float scroll_y = ScrollRect.GetComponent<RectTransform>().sizeDelta.y;
        float panel_y = ScrollPanel.GetComponent<RectTransform>().sizeDelta.y;
        Vector2 anchor = ScrollPanel.GetComponent<RectTransform>().anchoredPosition;

        if (anchor.y > panel_y - scroll_y)
        {
            ScrollPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(anchor.x, panel_y - scroll_y);
        }
        if (anchor.y < y_min - scroll_y)
        {
            ScrollPanel.GetComponent<RectTransform>().anchoredPosition = new Vector2(anchor.x, y_min - scroll_y);
        }
    }

    /// <summary>
    /// Toggles the status panel on the target and completion screens, and on completion the result
    /// panel with it.
    /// </summary>
    private void showStatusWindow()
    {
        if (sceneNum == (int)MergeScene.MERGE_TARGET || sceneNum == (int)MergeScene.MERGE_COMPLETE)
        {
            if (showStatus)
            {
                showStatus = false;
            }
            else
            {
                showStatus = true;
            }

            StatusObject.SetActive(showStatus);

            if (sceneNum == (int)MergeScene.MERGE_COMPLETE)
            {
                ResultObject.SetActive(showStatus);
            }
        }
    }

    /// <summary>
    /// Per-frame experience bar animation on the completion screen. Each segment "start,end" grows
    /// by 5 points a frame; reaching 100 plays the level-up animation and shows the stats at the
    /// next level. After the last segment, or on a skip, OnMergeFinish runs; with no segments it
    /// runs at once. Example: "40,100" reaches 100 after 12 frames.
    /// </summary>
    private void animExpBar()
    {
        if (sceneNum != (int)MergeScene.MERGE_COMPLETE)
        {
            return;
        }

        styleup1Animation();
        styleup2Animation();
        skillupAnimation();

        if (lvupParam != null && lvupParam.Count > 0)
        {
            //指の処理がきたとき

            if (effectSkip)
            {
                // A skip jumps to the last segment and draws its final state.
                expPage = lvupParam.Count - 1;
            }

            // float.Parse uses the current culture; the strings are built by setStatusCalc from
            // numbers formatted the same way.
            string[] tmp = lvupParam[expPage].Split(',');
            float smallPart = float.Parse(tmp[0]);
            float largePart = float.Parse(tmp[1]);

            if (largePart >= 100f)
            {
                largePart = 100;
            }
            // expStep carries over between frames; it is reset only when a segment ends.
            expStep += 5;
            float buf = smallPart + expStep;

            if (effectSkip)
            {
                if (smallPart != 0)
                {
                    expFill1.SetActive(true);
                    expFill1.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.9f);
                    expFill1.GetComponent<RectTransform>().anchorMax = new Vector2((smallPart) / 100f, 0.9f);

                    expFill2.SetActive(true);
                    expFill2.GetComponent<RectTransform>().anchorMin = new Vector2((smallPart) / 100f, 0.9f);
                    expFill2.GetComponent<RectTransform>().anchorMax = new Vector2(largePart / 100f, 0.9f);
                }
                else
                {
                    expFill1.SetActive(true);
                    expFill1.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.9f);
                    expFill1.GetComponent<RectTransform>().anchorMax = new Vector2(0 / 100f, 0.9f);

                    expFill2.SetActive(true);
                    expFill2.GetComponent<RectTransform>().anchorMin = new Vector2(0 / 100f, 0.9f);
                    expFill2.GetComponent<RectTransform>().anchorMax = new Vector2(largePart / 100f, 0.9f);
                }

                OnMergeFinish();
            }
            else
            {
                if (buf >= largePart)
                {
                    buf = largePart;
                    expStep = 0;
                    expPage++;

                    // Only a segment that reaches 100 counts as a level-up.
                    if (buf >= 100)
                    {
                        lvupAnimation();

                        levelUpCount++;
                        int num = CardCache.GetNum(targetSerial);
                        setStatusUpdate(num, levelUpCount);
                    }

                    // After the last segment the list is cleared so the next frame, on the finish
                    // screen, does not replay it.
                    if (expPage == lvupParam.Count)
                    {
                        lvupParam.Clear();
                        limitAnimation();
                        OnMergeFinish();
                    }
                }

                if (smallPart != 0)
                {
                    expFill1.SetActive(true);
                    expFill1.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.9f);
                    expFill1.GetComponent<RectTransform>().anchorMax = new Vector2((smallPart) / 100f, 0.9f);

                    expFill2.SetActive(true);
                    expFill2.GetComponent<RectTransform>().anchorMin = new Vector2((smallPart) / 100f, 0.9f);
                    expFill2.GetComponent<RectTransform>().anchorMax = new Vector2(buf / 100f, 0.9f);
                }
                else
                {
                    expFill1.SetActive(true);
                    expFill1.GetComponent<RectTransform>().anchorMin = new Vector2(0, 0.9f);
                    expFill1.GetComponent<RectTransform>().anchorMax = new Vector2(0 / 100f, 0.9f);

                    expFill2.SetActive(true);
                    expFill2.GetComponent<RectTransform>().anchorMin = new Vector2(0 / 100f, 0.9f);
                    expFill2.GetComponent<RectTransform>().anchorMax = new Vector2(buf / 100f, 0.9f);
                }
            }
        }
        else
        {
            // Also reached when a merge gave no segments, because setStatusCalc returned early.
            OnMergeFinish();
        }
    }

    /// <summary>
    /// 開発ボーナスの値を取得（リストに設定されていなければ1倍で返す）
    /// </summary>
    /// <param name="bonusNo"></param>
    private float getMergeBonus(int bonusNo)
    {
        // Looks up the multiplier for bonusNo in the master data; a missing master, a missing
        // entry or a stored 0 give 1.
        MergeBonusDetail bonusDetail = null;
        Master entity = SingletonBehaviour<Master>.Instance;
        float bonus = 1.0f;
        if (entity == null)
        {
            Debug.LogError("Master is not found.");
            return bonus;
        }

        bonusDetail = entity.FindEntity<MergeBonusEntity>().Find(bonusNo);
        if (bonusDetail == null)
        {
            //該当する開発コストが見つからなかった
            Debug.LogError("Detail error. Please check id : " + bonusNo);
            return bonus;
        }

        bonus = bonusDetail.MergeBonus;
        if (bonus == 0)
        {
            bonus = 1;
        }

        return bonus;
    }

    /// <summary>
    /// マルキー設定
    /// </summary>
    private void setMarqueeText(MarqeePageDefine pageDefine)
    {
        // Replaces the marquee texts with the ones defined for the given page.
        MarqueeBaseObject.GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(pageDefine));
    }

    /// <summary>
    /// ステータス点滅用
    /// </summary>
    private void flickAnim()
    {
        // Runs only on the target, completion and finish screens. Each base colour is lerped
        // between base / 1.5 and base * 1.5 by PingPong(flickTime, 1); the gauge fills, style and
        // special-attack plus signs, the chance icon, the empty material slots and the NextLevel
        // labels get these colours, all found by name each frame.
        if (sceneNum != (int)MergeScene.MERGE_TARGET && sceneNum != (int)MergeScene.MERGE_COMPLETE
            && sceneNum != (int)MergeScene.MERGE_FINISH)
        {
            return;
        }

        if (flickEnable == true)
        {
            flickTime += UnityEngine.Time.deltaTime * FLICK_SPEED;
            int i = 0;
            for (i = 0; i < 7; i++)
            {
                listNowColor[i] = UnityEngine.Color.Lerp((listPreColor[i] / 1.5f), (listPreColor[i] * 1.5f),
                    UnityEngine.Mathf.PingPong(flickTime, 1));
            }
        }
        else
        {
            int i = 0;
            for (i = 0; i < 7; i++)
            {
                listNowColor[i] = UnityEngine.Color.white;
            }
        }

        if (sceneNum != (int)MergeScene.MERGE_MATERIAL)
        {
            int i = 0;
            for (; i < MATERIAL_MAX; i++)
            {
                GameObject img = GameObject.Find("blankPrefab." + i + "/ImagePlus");
                if (img != null)
                {
                    img.GetComponent<Image>().color = listNowColor[(int)COL.WHITE];
                }
            }
        }

        //GameObjectのColorで対応
        GameObject.Find("Hp/Gauge/Fill3").GetComponent<Image>().color = listNowColor[(int)COL.WHITE];
        // These objects belong to the parameter panels created in init, so the lookups depend on
        // those panels and their names existing.
        GameObject.Find("Hp/Gauge/Fill4").GetComponent<Image>().color = listNowColor[(int)COL.WHITE];
        GameObject.Find("Attack/Gauge/Fill3").GetComponent<Image>().color = listNowColor[(int)COL.WHITE];
        GameObject.Find("Attack/Gauge/Fill4").GetComponent<Image>().color = listNowColor[(int)COL.WHITE];
        GameObject.Find("Recover/Gauge/Fill3").GetComponent<Image>().color = listNowColor[(int)COL.WHITE];
        GameObject.Find("Recover/Gauge/Fill4").GetComponent<Image>().color = listNowColor[(int)COL.WHITE];
        GameObject.Find("BattleBaseParam").transform.FindChild("Exp/Gauge/Fill2").GetComponent<Image>().color = listNowColor[(int)COL.WHITE];
        GameObject.Find("StyleParam").transform.FindChild("Style1/Exp/Fill2").GetComponent<Image>().color = listNowColor[(int)COL.WHITE];
        GameObject.Find("StyleParam").transform.FindChild("Style2/Exp/Fill2").GetComponent<Image>().color = listNowColor[(int)COL.WHITE];

        GameObject.Find("StyleParam").transform.FindChild("Style1/Plus").GetComponent<Text>().color = listNowColor[(int)COL.AQUA];
        GameObject.Find("StyleParam").transform.FindChild("Style2/Plus").GetComponent<Text>().color = listNowColor[(int)COL.AQUA];
        GameObject.Find("SpecialAttackParam").transform.FindChild("Plus").GetComponent<Text>().color = listNowColor[(int)COL.AQUA];
        ImageLvUpChance.GetComponent<Image>().color = listNowColor[(int)COL.WHITE];

        Color textColor = UnityEngine.Color.white;
        if (baseNowLevel < baseNewLevel)
        {
            textColor = listNowColor[(int)COL.AQUA];
        }
        GameObject.Find("NextLevel/Label").GetComponent<Text>().color = textColor;
        GameObject.Find("NextLevel/Current").GetComponent<Text>().color = textColor;
    }

    /// <summary>
    /// True only for chara number 852.
    /// </summary>
    private bool checkDeniro(int charaId)
    {
        if (charaId == 852)
        {
            return true;
        }
        return false;
    }

    /// <summary>
    /// 強化Spriteアニメ
    /// <param name="baseSerial">強化対象のキャラシリアル</param>
    /// <param name="materials">素材カードリスト</param>
    /// </summary>
    private void makeMergeDss(long baseSerial, List<long> materials)
    {
        // Plays the merge animation: the BGM drops to 30 percent (volume 100 gives 30), the deniro
        // file is used when any material has chara number 852, the variant is the material count
        // minus 1, and the target's large image and each material's middle image are loaded into
        // slots "main" and "ch1".."chN".
        int num = CardCache.GetNum(baseSerial);

        //BGMの音量だけ変える
        SoundManager.SetMasterVolume(0, (int)(mBGMVolume * 0.3f), 0);

        bool effect_flag = false;
        foreach (long localSerial in materials)
        {
            int localNum = CardCache.GetNum(localSerial);
            int localCharaNo = CardCache.GetCharaNo(localNum);
            effect_flag = checkDeniro(localCharaNo);
            if (effect_flag)
            {
                break;
            }
        }

        if (effect_flag)
        {
            // Example: 3 materials select variant 2.
            mergeSs = SpriteStudio.Create("deniro_anime.dss", materials.Count - 1, true, "Merge");
        }
        else
        {
            mergeSs = SpriteStudio.Create("kyoka_anime.dss", materials.Count - 1, true, "Merge");
        }

        mergeSs.gameObject.layer = LayerMask.NameToLayer("Game");

        Vector3 localPos = mergeSs.transform.localPosition;
        localPos.y -= 22f;
        mergeSs.transform.localPosition = localPos;

        // SetParent with false keeps the local offset applied above relative to the canvas.
        GameObject canvas = GameObject.Find("Canvas");
        mergeSs.transform.SetParent(canvas.transform, false);

        //キャラ画像を読み込み
        string imageFile = CardCache.GetImage(num) + "large";
        // The slot name travels as the load's Data, and LoadEndDelegateLoadSprite uses it to pick
        // the texture to replace.
        SingletonBehaviour<ResourceManager>.Instance.LoadAsync(imageFile, typeof(Sprite), "Merge", LoadEndDelegateLoadSprite, "main");

        int count = 0;
        foreach (long localSerial in materials)
        {
            count++;
            num = CardCache.GetNum(localSerial);
            string targetStr = "ch" + count;
            imageFile = CardCache.GetImage(num) + "middle";

            SingletonBehaviour<ResourceManager>.Instance.LoadAsync(imageFile, typeof(Sprite), "Merge", LoadEndDelegateLoadSprite, targetStr);

            int charaNo = CardCache.GetCharaNo(num);
            // Materials with chara number 852 get alternate UV coordinates on their shadow part.
            if (checkDeniro(charaNo))
            {
                mergeSs.SetUV("shadow0" + count, 455, 809);
            }
        }
    }

    /// <summary>
    /// Replaces a texture in the running merge animation: "main" at 512 by 512, material slots at
    /// 256 by 256. Loads that finish after the animation is gone are dropped.
    /// </summary>
    public void LoadEndDelegateLoadSprite(LoadParameter _parameter)
    {
        if (_parameter.IsFailed == true) {
            return;
        }

        if (_parameter.ResultObject == null){
            Debug.LogWarning("Image file not found. " + _parameter.FileName);
            return;
        }

        Texture2D tex = (_parameter.ResultObject as Sprite).texture;
        if (mergeSs != null)
        {
            if (_parameter.Data.ToString().Equals("main"))
            {
                mergeSs.ReplaceTextureNoUV(_parameter.Data.ToString(), tex, null, 512, 512);
            }
            else
            {
                mergeSs.ReplaceTextureNoUV(_parameter.Data.ToString(), tex, null, 256, 256);
            }
        }
    }

    /// <summary>
    /// Enables or disables the Button component itself, not only its interactable state.
    /// </summary>
    private void setEnable(bool state)
    {
        ButtonMerge.GetComponent<Button>().enabled = state;
    }

    /// <summary>
    /// Sizes the style list to the scroll view minus 20 in width and 120 in height, and moves the
    /// filter to the given y.
    /// </summary>
    private void moveStyleSortWindow(float y)
    {
        Vector2 vector = ScrollViewObject.GetComponent<RectTransform>().sizeDelta;
        m_styleSort.GetComponent<StyleSort>().SetHeigh(vector.x - 20f, vector.y - 120f);

        GameObject filter = GameObject.Find("ImageBgBase/StyleFilterImage(Clone)");
        if (filter != null)
        {
            filter.GetComponent<StyleFilter>().SetPosition(new Vector2(0, y));
        }
    }

    /// <summary>
    /// 戻るボタンを作成
    /// </summary>
    public void setBackButton()
    {
        // Places the back button on the canvas 40,40 from the anchor by subtracting its anchored
        // position from its local position, then adds a listener that closes the screen;
        // setButtonListener replaces this listener soon after.
        GameObject canvas = GameObject.Find("Canvas");

        ButtonBackPrefab = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ButtonBack", typeof(GameObject), "Merge")) as GameObject;
        ButtonBackPrefab.transform.SetParent(canvas.transform);
        Vector3 pos = ButtonBackPrefab.GetComponent<RectTransform>().anchoredPosition;
        ButtonBackPrefab.transform.localPosition -= pos;
        ButtonBackPrefab.transform.localPosition += new Vector3(40f, 40f, 0f);
        ButtonBackPrefab.name = "ButtonBack";

        ButtonBackPrefab.GetComponentInParent<Button>().onClick.AddListener(() =>
        {
            OnClose();
        });
    }

    /// <summary>
    /// ソートダイアログ用の戻るリスナー
    /// </summary>
    public void setSortBackListener()
    {
        // While the sort dialog is open the back button only closes the dialog.
        ButtonBackPrefab.GetComponent<Button>().interactable = true;
        ButtonBackPrefab.GetComponentInParent<Button>().onClick.RemoveAllListeners();
        ButtonBackPrefab.GetComponentInParent<Button>().onClick.AddListener(() =>
        {
            playSe(Constant.SoundID.SE_COMMON_ENTER);
            closeSortDialog();
        });
    }

    /// <summary>
    /// Rebinds the back button to the current scene's step back: close, list, target screen or list
    /// again; during execution and completion the button is made non-interactable.
    /// </summary>
    public void setButtonListener()
    {
        ButtonBackPrefab.GetComponent<Button>().interactable = true;
        ButtonBackPrefab.GetComponentInParent<Button>().onClick.RemoveAllListeners();
        switch (sceneNum)
        {
            case (int)MergeScene.MERGE_INIT:
                ButtonBackPrefab.GetComponentInParent<Button>().onClick.AddListener(() =>
                {
                    OnClose();
                });
                break;
            case (int)MergeScene.MERGE_LIST:
                ButtonBackPrefab.GetComponentInParent<Button>().onClick.AddListener(() =>
                {
                    OnClose();
                });
                break;
            case (int)MergeScene.MERGE_TARGET:
                ButtonBackPrefab.GetComponentInParent<Button>().onClick.AddListener(() =>
                {
                    playSe(Constant.SoundID.SE_COMMON_CANCEL);
                    OnMergeList();
                });
                break;
            case (int)MergeScene.MERGE_MATERIAL:
                ButtonBackPrefab.GetComponentInParent<Button>().onClick.AddListener(() =>
                {
                    playSe(Constant.SoundID.SE_COMMON_CANCEL);
                    OnMergeTarget(targetNum);
                });
                break;
            case (int)MergeScene.MERGE_EXECUTE:
                ButtonBackPrefab.GetComponent<Button>().interactable = false;
                break;
            case (int)MergeScene.MERGE_COMPLETE:
                ButtonBackPrefab.GetComponent<Button>().interactable = false;
                break;
            case (int)MergeScene.MERGE_FINISH:
                ButtonBackPrefab.GetComponentInParent<Button>().onClick.AddListener(() =>
                {
                    playSe(Constant.SoundID.SE_COMMON_CANCEL);
                    OnMergeList();
                });
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Used by the MOUI lock to disable and re-enable the back button.
    /// </summary>
    private void setBackbuttonInvalid(bool state){
        ButtonBackPrefab.GetComponent<Button>().interactable = !state;
    }

    /// <summary>
    /// 演出関連
    /// </summary>
    public void resultAnimation(int animNum)
    {
        // Clears the result frame and plays the success animation variant selected by animNum.
        foreach (Transform child in ResultFrameObject.transform)
        {
            Destroy(child.gameObject);
        }

        SpriteStudio ss = SpriteStudio.Create("ui_merge_success.dss", animNum, true, "Merge");
        ss.transform.SetParent(ResultFrameObject.transform, false);
        ss.transform.localPosition = new Vector3(0f, 90f, 0f);

    }
    /// <summary>
    /// Replaces earlier level-up objects with a new frame and level-up animation on each level
    /// crossed.
    /// </summary>
    public void lvupAnimation()
    {
        foreach (Transform child in ResultFrameObject.transform)
        {
            if (child.name.Equals("lv_up.dss"))
            {
                Destroy(child.gameObject);
            }
        }

        SpriteStudio frame = SpriteStudio.Create("ui_merge_success.dss", 0, true, "Merge");
        frame.transform.SetParent(ResultFrameObject.transform, false);

        SpriteStudio ss = SpriteStudio.Create("lv_up.dss", 0, true, "Merge");
        ss.transform.SetParent(ResultFrameObject.transform, false);
        ss.transform.localPosition = new Vector3(180f, -70f, 0f);

    }
    /// <summary>
    /// Called every frame on the completion screen; it creates the style 1 up animation once, if
    /// that style's level rose, and marks it by the name "styleup1" so later frames find it.
    /// </summary>
    public void styleup1Animation()
    {
        bool find = false;
        foreach (Transform child in ResultFrameObject.transform)
        {
            if (child.name.Equals("styleup1"))
            {
                find = true;
            }
        }

        CardClass oldCard = CardCache.GetOldCard();
        if (oldCard == null)
        {
            return;
        }

        int num = CardCache.GetNum(targetSerial);
        int oldStyleLevel1 = int.Parse(oldCard.Get("style1Lv"));
        int newStyleLevel1 = CardCache.GetStyleLevel1(num);
        int result = newStyleLevel1 - oldStyleLevel1;
        if (result > 0 && find == false)
        {
            SpriteStudio ss = SpriteStudio.Create("style_up.dss", 0, true, "Merge");
            ss.transform.SetParent(ResultFrameObject.transform, false);
            ss.transform.localPosition = new Vector3(170f, 135f, 0f);
            ss.name = "styleup1";
        }
    }
    /// <summary>
    /// Same as styleup1Animation for the second style, marked "styleup2".
    /// </summary>
    public void styleup2Animation()
    {
        bool find = false;

        foreach (Transform child in ResultFrameObject.transform)
        {
            if (child.name.Equals("styleup2"))
            {
                find = true;
            }
        }

        CardClass oldCard = CardCache.GetOldCard();
        if (oldCard == null)
        {
            return;
        }

        int num = CardCache.GetNum(targetSerial);
        int oldStyleLevel2 = int.Parse(oldCard.Get("style2Lv"));
        int newStyleLevel2 = CardCache.GetStyleLevel2(num);
        int result = newStyleLevel2 - oldStyleLevel2;
        if (result > 0 && find == false)
        {
            SpriteStudio ss = SpriteStudio.Create("style_up.dss", 0, true, "Merge");
            ss.transform.SetParent(ResultFrameObject.transform, false);
            ss.transform.localPosition = new Vector3(170f, 70f, 0f);
            ss.name = "styleup2";
        }
    }
    /// <summary>
    /// Adds the skill-up animation when the special-attack level rose; the duplicate check looks
    /// for a child named "skill_up.dss".
    /// </summary>
    public void skillupAnimation()
    {
        bool find = false;
        foreach (Transform child in ResultFrameObject.transform)
        {
            if (child.name.Equals("skill_up.dss"))
            {
                find = true;
            }
        }

        CardClass oldCard = CardCache.GetOldCard();
        if (oldCard == null)
        {
            return;
        }

        int num = CardCache.GetNum(targetSerial);
        int oldSpAttackLevel = int.Parse(oldCard.Get("specialattacklevel"));
        int newSpAttackLevel = CardCache.GetSpecialAttackLevel(num);
        int result = newSpAttackLevel - oldSpAttackLevel;
        if (result > 0 && find == false)
        {
            SpriteStudio ss = SpriteStudio.Create("skill_up.dss", 0, true, "Merge");
            ss.transform.SetParent(ResultFrameObject.transform, false);
            ss.transform.localPosition = new Vector3(180f, 5f, 0f);
        }
	}
	/// <summary>
	/// Only a merge that produced a new card shows the limit-break animation, which replaces
	/// everything in the result frame.
	/// </summary>
	public void limitAnimation()
	{
		long detailSerial = CardCache.GetNewSerial();
		if (detailSerial == 0) {
			return;
		}
		foreach (Transform child in ResultFrameObject.transform)
		{
			Destroy(child.gameObject);
		}

		SpriteStudio ss = SpriteStudio.Create("ui_limitbreak.dss", 0, true, "Merge");
		ss.transform.SetParent(ResultFrameObject.transform, false);
		ss.gameObject.SetActive(true);
	}

    /// <summary>
    /// Refreshes a frame after the detail dialog closes: on the target screen the strip frame is
    /// used and its label cleared. If a selected material became locked on the target or material
    /// screen, it is deselected. On the list or material screen a lock change while sorted by page
    /// 14 re-sorts the list.
    /// </summary>
    public void onCloseAction()
    {
        int num = CardCache.GetNum(detailSerial);
        string chara_object_name = "imageData." + num;
        if (sceneNum == (int)MergeScene.MERGE_TARGET)
        {
            chara_object_name = "materialData." + num;
        }

        GameObject img_parent = GameObject.Find(chara_object_name);
        addInformation(chara_object_name, num, img_parent, detailSerial);

        if (sceneNum == (int)MergeScene.MERGE_TARGET)
        {
            GameObject label = img_parent.transform.FindChild("TextLabel").gameObject;
            label.GetComponent<Text>().text = "";
        }

        if (sceneNum == 3 || sceneNum == 2)
        {
            if (materialList.Contains(detailSerial) && CardCache.GetIsLock(num) == 1)
            {
                selectCard(num);
            }
        }

        if (sceneNum == 1 || sceneNum == 3)
        {
            int currentLock = int.Parse(CardCache.Get(detailSerial, "islock"));

            //ロック機能入の場合
            if (pageNum == 14 && currentLock != oldLock)
            {
                OnSort(false);
            }
        }
    }

    /// <summary>
    /// Applies the first running cost-down campaign's value to the price and truncates toward zero;
    /// without a campaign the price is returned unchanged.
    /// </summary>
    private long calcZeni(long defaultPrice)
    {
        //ゼニー減少のキャンペーン中かチェックする
        List<int> campaignList = new List<int>();
        List<CampaignDetail> detailList = new List<CampaignDetail>();

        if (CampaignUtil.IsRunning(CampaignType.MergeCostDOWN, ref detailList))
        {
            campaignList.Add(detailList[0].CampaignNo);
            return (long)(defaultPrice * detailList[0].CampaignValue);
        }

        return defaultPrice;
    }

    /// <summary>
    /// Returns the style-exp campaign's value, or 1 when none runs.
    /// </summary>
    private float calcExpMagnify()
    {
        //経験値加算のキャンペーン中かチェックする
        List<int> campaignList = new List<int>();
        List<CampaignDetail> detailList = new List<CampaignDetail>();

        if (CampaignUtil.IsRunning(CampaignType.MergeStyleExpUP, ref detailList))
        {
            campaignList.Add(detailList[0].CampaignNo);
            return detailList[0].CampaignValue;
        }

        return 1;
    }

    /// <summary>
    /// True while a special-attack campaign runs; setStatus then colours the special-attack label.
    /// </summary>
    private bool calcSpAttack()
    {
        //必殺技上昇率加算のキャンペーン中かチェックする
        List<int> campaignList = new List<int>();
        List<CampaignDetail> detailList = new List<CampaignDetail>();

        if (CampaignUtil.IsRunning(CampaignType.MergeSpecialAttackProbUP, ref detailList))
        {
            campaignList.Add(detailList[0].CampaignNo);
            return true;
        }

        return false;
    }

    /// <summary>
    /// True while the MergeProbUP campaign runs; showExp uses it to colour the experience value
    /// green.
    /// </summary>
    private bool calcProb()
    {
        //経験値加算のキャンペーン中かチェックする
        List<int> campaignList = new List<int>();
        List<CampaignDetail> detailList = new List<CampaignDetail>();

        if (CampaignUtil.IsRunning(CampaignType.MergeProbUP, ref detailList))
        {
            campaignList.Add(detailList[0].CampaignNo);
            return true;
        }

        return false;
    }
}
