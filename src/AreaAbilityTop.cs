/*
 * Runs a two-panel screen: area selection first, then ability selection for the chosen area. Start
 * creates a back button under the Canvas and begins loading number sprites in the background. The
 * back button, the hardware back key and the static OnClose only set flags, and Update acts on
 * those flags each frame. If the ability panel has unsaved changes, Update shows a yes/no alert
 * before closing. Closing waits until ApiCall is false, then onEnd destroys the button, unloads
 * the scene and releases every resource loaded under resourceTag. The static flickTime keeps
 * counting and drives GetBlinkColor for other classes.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PRIROVEL.Engine;

public class AreaAbilityTop : PFScene
{
	public enum AreaCategory
	{
		NONE,
		ATK_UP,
		HP_UP,
		HEAL_UP,
		KIME_UP,
		EXP_UP,
		ZENI_UP
	}

	/// <summary>
	/// The same tag is passed to every load in this class and to Unload when the screen closes, so
	/// all of them are released together.
	/// </summary>
	private const string				resourceTag	= "AreaAbility";
	private	const string				atlasName	= "areaability";

	/// <summary>
	/// Scales how fast flickTime grows; at 1.0 it gains one unit per second.
	/// </summary>
	private const float					FLICK_SPEED	= 1.0f;

	public	GameObject					SceneAreaSelect;
	public	GameObject					SceneAreaAbilitySelect;

	/// <summary>
	/// Static so that the static OnClose can set it without an instance; Update clears it on the
	/// next frame it reaches.
	/// </summary>
	private static bool					isPressedMenuBtn;
	private static GameObject			backBtnObj = null;
	private static float				flickTime;

	private AreaSelect					areaSelect;
	private AreaAbilitySelect			areaAbilitySelect;
	private Sprite[]					numSprites;
	
	// ---------------------------------------------------

	private bool						apiCall;
	
	// ---------------------------------------------------
	
	public static string AtlasName
	{
		get { return atlasName; }
	}
	public static Button BackBtnObj
	{
		// Only usable between Start, which creates the button, and the close path, which destroys
		// it.
		get { return backBtnObj.GetComponent<Button>(); }
	}

	public static float FlickTime
	{
		get { return flickTime; }
	}
	
	public Sprite[] NumSprites
	{
		get { return numSprites; }
	}

	public bool ApiCall
	{
		get { return apiCall; }
		set { apiCall = value; }
	}
	
	// ---------------------------------------------------

	private	bool						isSaveChkWindowForMenuPressed;
	private bool						isEndReserve;

	// ---------------------------------------------------
	
	public void Awake()
	{
		if (SceneAreaSelect)
		{
			areaSelect = SceneAreaSelect.GetComponent<AreaSelect>();
		}
		
		if (SceneAreaAbilitySelect)
		{
			areaAbilitySelect = SceneAreaAbilitySelect.GetComponent<AreaAbilitySelect>();
		}
		
		// Both panels start hidden; Start then shows only area selection.
		SceneAreaSelect.SetActive(false);
		SceneAreaAbilitySelect.SetActive(false);
		isPressedMenuBtn			= false;
		isSaveChkWindowForMenuPressed = false;
		isEndReserve				= false;
	}
	
	public void Start()
	{	
		GameObject	canvasObj = GameObject.Find("Canvas");
		
		backBtnObj = MonoBehaviour.Instantiate(ResourceManager.Instance.Load("ButtonBack", typeof(GameObject), resourceTag)) as GameObject;
		backBtnObj.transform.SetParent(canvasObj.transform);
		Vector3			pos = backBtnObj.GetComponent<RectTransform>().anchoredPosition;
		// Cancels the prefab's anchored offset and then moves the button 40 units right and up.
		// For example, with anchoredPosition (100, 50) the localPosition shifts by (-60, -10).
		backBtnObj.transform.localPosition -= pos;
		backBtnObj.transform.localPosition += new Vector3(40f, 40f, 0f);
		backBtnObj.name = "ButtonBack";
		backBtnObj.GetComponent<Button>().interactable = true;
		// Only reserves the close, so Update can hold it back while ApiCall is true.
		backBtnObj.GetComponentInParent<Button>().onClick.AddListener(() =>
		{
			Menu.SetNoChangePlate(0);

			isEndReserve = true;
		});
		
		// NumSprites stays null until loadMeterNumberCallback runs.
		ResourceManager.Instance.LoadAllAsync("ui_meter_num", typeof(Sprite), "ui_meter_num", loadMeterNumberCallback, resourceTag);

		SceneAreaSelect.SetActive(true);

		Menu.SetMenuIcon(Menu.SET_MENU_ICON.ICON_AREA_ABILITY);

		Tutorial.Instance.StartFirstExplain(Tutorial.DEMO_NAVI_FILE_NO.FIRST_EXPLAIN, Tutorial.DEMO_NAVI_NAME_NO.AREA_ABILITY, Tutorial.FIRST_EXPLAIN.AREA_ABILITY);
	}

	private void loadMeterNumberCallback(LoadParameter param)
	{	
		UnityEngine.Object[]	loadObjects = param.ResultObjects;
		numSprites = new Sprite[loadObjects.Length];
		int	num = 0;
		foreach (UnityEngine.Object obj in loadObjects)
		{
			// Keeps load order; any loaded object that is not a Sprite becomes a null entry.
			numSprites[num++] = obj as Sprite;
		}
	}

	public static void OnClose()
	{
		isPressedMenuBtn = true;
	}

	/// <summary>
	/// Closes at once, without the unsaved-change alert and without waiting for ApiCall.
	/// </summary>
	public static void OnClose_ForceMoving() //バトルに来る為の時だけの強制移動用
	{
		SoundManager.Play(278, -1, 100, false, false);
		CameraUtil.Init();

		if( backBtnObj != null )
		{
			Destroy(backBtnObj);
		}

		Menu.PopupCallback();

		PFSceneManager.Instance.UnloadScene("AreaAbilityTop");
		ResourceManager.Instance.Unload(resourceTag);
	}

	private void onEnd()
	{
		SoundManager.Play(278, -1, 100, false, false);
		CameraUtil.Init();

		if( backBtnObj != null )
		{
			Destroy(backBtnObj);
		}

		Menu.PopupCallback();

		PFSceneManager.Instance.UnloadScene("AreaAbilityTop");
		ResourceManager.Instance.Unload(resourceTag);
	}

	public void Update()
	{
		// A reserved close overrides all other input; while ApiCall is true this returns every
		// frame and tries again on the next one.
		if (isEndReserve == true)
		{
			if (apiCall == false)	// サーバ処理中はモーダルするので遷移を保留する
			{
				// This is reached when Yes on the alert called pressedRollBack, which leaves the
				// check flag set.
				if (isSaveChkWindowForMenuPressed)
				{
					isSaveChkWindowForMenuPressed = false;
					Menu.SetNoChangePlate(2);
				}
				onEnd();
			}

			return;
		}
		else if (isSaveChkWindowForMenuPressed)	// 共通メニュー操作の確認中
		{
			return;
		}

		// The back key fires the on-screen button only while no object named "Demo(Clone)" exists.
		if( PFSceneManager.Instance.IsBackPressed(gameObject) == true )
		{
			GameObject myChild = GameObject.Find("Demo(Clone)");
			if (backBtnObj != null && myChild == null)
			{
				Button tempButton = backBtnObj.GetComponentInParent<Button>();
				if( tempButton != null )
				{
					// Runs whatever listeners are attached now, which ChangeAreaSelect and
					// setButtonListener can replace.
					tempButton.onClick.Invoke();
				}
			}
		}
		
		if (isPressedMenuBtn)
		{
			isPressedMenuBtn = false;
			isSaveChkWindowForMenuPressed = false;

			// Asks only when the ability panel is showing and ChkChange reports a change;
			// otherwise the close is reserved straight away.
			if (SceneAreaAbilitySelect && SceneAreaAbilitySelect.activeSelf && areaAbilitySelect && areaAbilitySelect.ChkChange())
			{
				// 変更を反映する場合しない場合
				CommonAlert.Show(LocalizedString.Get("areaBonusChangeCancel"), CommonAlert.CA_YESNOALERT, new UnityAction(pressedRollBack), new UnityAction(pressedNoBtn), null, string.Empty, string.Empty);
				isSaveChkWindowForMenuPressed = true;
			}

			if (!isSaveChkWindowForMenuPressed)
			{
				Menu.SetNoChangePlate(0);

				isEndReserve = true;
			}
		}

		// Skipped by the early returns above, so the blink pauses while a close is pending or the
		// alert is open.
		flickTime += Time.deltaTime * FLICK_SPEED;
	}

	private void pressedRollBack()
	{
		isEndReserve = true;
	}

	private void pressedNoBtn()
	{
		isSaveChkWindowForMenuPressed = false;
	}

	public void ChangeAreaSelect()
	{
		SceneAreaAbilitySelect.SetActive(false);

		Menu.SetNoChangePlate(0);

		SceneAreaSelect.SetActive(true);

		// Clears earlier listeners so that one back press reserves the close only once.
		BackBtnObj.onClick.RemoveAllListeners();
		BackBtnObj.onClick.AddListener(() =>
		{
			Menu.SetNoChangePlate(0);

			isEndReserve = true;
		});
	}
	
	public void ChangeAreaAbilitySelect()
	{		
		if (areaSelect == null)
		{
			return;
		}
		
		int	areaNo = areaSelect.GetAreaNo();
		// A zero area number leaves the current panel unchanged.
		if (areaNo == 0)
		{
			return;
		}

		SoundManager.Play(275, -1, 100, false, false);

		SceneAreaSelect.SetActive(false);
		
		if (areaAbilitySelect)
		{
			areaAbilitySelect.AreaNo = (uint)areaNo;
		}

		SceneAreaAbilitySelect.SetActive(true);
	}
	
	public void setButtonListener()
	{
		// Afterwards the back button does nothing until new listeners are added, for example by
		// ChangeAreaSelect.
		backBtnObj.GetComponentInParent<Button>().onClick.RemoveAllListeners();
	}


	public static Color GetBlinkColor()
	{
		// PingPong swings between 0 and 1 and back every two seconds at FLICK_SPEED 1.0, blending
		// white/1.5 (about 0.67 in every channel, alpha included) into white*1.5. For example,
		// flickTime 1.5 gives 0.5, so each channel is about 1.08.
		return Color.Lerp(Color.white / 1.5f, Color.white * 1.5f, Mathf.PingPong(flickTime, 1.0f));	
	}
}
