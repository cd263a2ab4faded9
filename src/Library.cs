/*
 * Runs the library scene: three page objects (main, card and demo selection), shown one at a time,
 * plus a back button created at runtime. Awake hides all pages, and Start builds the button, wires
 * it to OnClose and shows the main page. The Change methods swap pages and rewire the button, so
 * the sub-pages return to the main page and the main page closes the scene. Update lets the device
 * back key press that button and advances a static timer that GetBlinkColor turns into a pulsing
 * tint.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// ライブラリシーン用の管理クラス
/// </summary>
public class Library : PFScene
{
    public struct AASettingInfo
    {
        public IList settingList;
        public IList unlockList;
    }
    public enum AreaCategory
    {
        NONE,
        ATK_UP,
        HP_UP,
        HEAL_UP,
        KIME_UP,
        EXP_UP,
        ZENI_UP,
    }
    private const string resourceTag = "Library";
    /// <summary>
    /// 点滅速度
    /// </summary>
    private const float FLICK_SPEED = 1.0f;
    /// <summary>
    /// Static so the static OnClose and BackBtnObj can reach it; BackBtnObj needs Start to have run
    /// and OnClose not yet to have destroyed the button.
    /// </summary>
    private static GameObject backBtnObj;
    /// <summary>
    /// Accumulates deltaTime × FLICK_SPEED in Update and is not reset anywhere here.
    /// </summary>
    private static float flickTime = 0f;

/// <summary>
/// ライブラリメイン画面のオブジェクト
/// </summary>
    public GameObject LibSelectObj;
/// <summary>
/// ライブラリカード画面のオブジェクト
/// </summary>
    public GameObject LibCardObj;
/// <summary>
/// ライブラリ演出選択画面のオブジェクト
/// </summary>
    public GameObject LibDemoSelectObj;
/// <summary>
/// 戻るボタンオブジェクトのゲッター
/// </summary>
    public static Button BackBtnObj { get { return backBtnObj.GetComponent<Button>(); } }
/// <summary>
/// 点滅経過時間のゲッター
/// </summary>
    public static float FlickTime { get { return flickTime; } }
    static UnityEngine.Events.UnityAction listenerA;
    static UnityEngine.Events.UnityAction listenerB;

	/// <summary>
	/// Hides every page so that Start can show only the main page.
	/// </summary>
	public void Awake () {
		if(LibSelectObj) LibSelectObj.SetActive(false);
        if (LibCardObj) LibCardObj.SetActive(false);

        if (LibDemoSelectObj) LibDemoSelectObj.SetActive(false);

    }
    public void Start()
    {
		GameObject canvas = GameObject.Find("Canvas");
		backBtnObj = Instantiate (SingletonBehaviour<ResourceManager>.Instance.Load ("ButtonBack", typeof(GameObject), resourceTag)) as GameObject;
		backBtnObj.transform.SetParent (canvas.transform);
		// Removes the prefab's own anchored offset from its local position, then shifts the button
		// 40 units right and up.
		Vector3 centerPos = backBtnObj.GetComponent<RectTransform> ().anchoredPosition;
		backBtnObj.transform.localPosition -= centerPos;
		backBtnObj.transform.localPosition += new Vector3 (40,40,0);

		backBtnObj.name ="ButtonBack";

		backBtnObj.GetComponent<Button> ().interactable = true;
		
        //Add
        backBtnObj.GetComponentInParent<Button>().onClick.AddListener(() =>
        {
            OnClose();
        });

		LibSelectObj.SetActive (true);
		LibSelectObj.transform.FindChild ("HeaderBase/MarqueeBase/Marquee").GetComponent<Marquee> ().SetTexts(MarqueeUtil.GetMarqueeTextList (MarqeePageDefine.Library_Top));

		Menu.SetMenuIcon (Menu.SET_MENU_ICON.ICON_LIBRARY);
    }
    /// <summary>
    /// Tears the scene down in one pass: destroys the back button, returns control to the menu,
    /// then unloads the scene and the resources loaded under the same tag Start used.
    /// </summary>
    public static void OnClose()
    {
        SoundManager.Play("prd_se_window_close", SoundManager.SeVolMod.ACB_VOLUME_DEFAULT, 100, false, false);
        CameraUtil.Init();

        if (backBtnObj) Destroy(backBtnObj);
        // メニューに戻る
        Menu.PopupCallback();
        // シーンの廃棄.
        SingletonBehaviour<PFSceneManager>.Instance.UnloadScene(resourceTag);

        // リソースの廃棄.
        SingletonBehaviour<ResourceManager>.Instance.Unload(resourceTag);
    }

    public void Update()
    {
        // The device back key acts through the button, so it runs whatever listener the current
        // page wired; it is ignored while a Demo(Clone) object exists or the button is not
        // interactable.
        if(SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(this.gameObject))
		{
		    GameObject ownObj = GameObject.Find("Demo(Clone)");
			if ( backBtnObj != null && ownObj == null && BackBtnObj.interactable == true ) {
				var ButtonClick = backBtnObj.GetComponentInParent<Button>();
				if ( ButtonClick  != null ) {
					ButtonClick.onClick.Invoke();
				}
			}
		}
        flickTime += Time.deltaTime * FLICK_SPEED;
    }

	/// <summary>
	/// ライブラリのメイン画面へ切り替え
	/// </summary>
	public void ChangeMainSelect()
	{
		SoundManager.Play ( "prd_se_window_close", SoundManager.SeVolMod.ACB_VOLUME_DEFAULT, 100, false, false );
		
		LibCardObj.SetActive(false);
        LibDemoSelectObj.SetActive(false);
		LibSelectObj.SetActive(true);
		
        // Clearing first keeps runtime listeners from piling up across page changes, so a click
        // runs only the handler added here.
        BackBtnObj.onClick.RemoveAllListeners();
       
        //Add
        BackBtnObj.onClick.AddListener(() =>
        {
            OnClose();
        });

		LibSelectObj.transform.FindChild ("HeaderBase/MarqueeBase/Marquee").GetComponent<Marquee> ().SetTexts(MarqueeUtil.GetMarqueeTextList (MarqeePageDefine.Library_Top));
    }

	/// <summary>
	/// ライブラリのカード画面へ切り替え
	/// </summary>
	public void ChangeCardSelect()
	{
        SoundManager.Play ( "prd_se_window_open", SoundManager.SeVolMod.ACB_VOLUME_DEFAULT, 100, false, false );

        LibSelectObj.SetActive(false);
        LibDemoSelectObj.SetActive(false);

        LibCardObj.SetActive(true);

        //Clear
        BackBtnObj.onClick.RemoveAllListeners();

        //Add
        BackBtnObj.onClick.AddListener(() =>
        {
            ChangeMainSelect();
        });

		LibCardObj.transform.FindChild ("HeaderBase/MarqueeBase/Marquee").GetComponent<Marquee> ().SetTexts(MarqueeUtil.GetMarqueeTextList (MarqeePageDefine.Library_CharaSelect));

	}

	/// <summary>
	/// ライブラリの演出選択画面へ切り替え
	/// </summary>
	public void ChangeDemoSelect()
	{
        SoundManager.Play("prd_se_window_open", SoundManager.SeVolMod.ACB_VOLUME_DEFAULT, 100, false, false);

		LibCardObj.SetActive(false);
        LibSelectObj.SetActive(false);
        LibDemoSelectObj.SetActive(true);

        //Clear
        BackBtnObj.onClick.RemoveAllListeners();

        //Add
        BackBtnObj.onClick.AddListener(() =>
        {
            ChangeMainSelect();
        });

		LibDemoSelectObj.transform.FindChild ("HeaderBase/MarqueeBase/Marquee").GetComponent<Marquee> ().SetTexts(MarqueeUtil.GetMarqueeTextList (MarqeePageDefine.Library_EpisodeSelect));
    }

    /// <summary>
    /// 戻るボタンのリスナー解除
    /// </summary>
    public void setButtonListener()
    {
		// Leaves the back button and the back key with no runtime handler until one of the Change
		// methods adds one again.
		backBtnObj.GetComponentInParent<Button>().onClick.RemoveAllListeners();
    }

	/// <summary>
	/// 点滅色のゲッター
	/// </summary>
	/// <returns></returns>
	public static Color GetBlinkColor()
	{
		Color blinkColor = new Color();
		// PingPong(flickTime, 1) runs 0→1→0 every 2 seconds, blending every channel, alpha
		// included, between white/1.5 ≈ 0.667 and white*1.5 = 1.5; e.g. flickTime 0.5 or 1.5 gives
		// t = 0.5 and about 1.083 per channel.
		blinkColor = Color.Lerp( (Color.white) / 1.5f, (Color.white) * 1.5f, Mathf.PingPong( flickTime, FLICK_SPEED ));
		
		return blinkColor;
	}
}
