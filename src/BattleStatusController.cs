/*
 * Builds and runs the battle HUD. On wake it finds its child widgets, creates sprite-based chance
 * buttons, tension lamps and auto-battle buttons, and moves several panels onto a separately
 * instantiated upper canvas; Start then moves the menu, HP gauge and auto controls onto an over-UI
 * canvas. The battle controller and battle scenes are looked up through the scene manager, and the
 * BattleWork they expose feeds both the PvP labels and the per-frame tension lamp count. Each
 * frame, Update applies any pending quest/PvP switch, lights lamps for players at full tension,
 * refreshes the remaining-turn number and keeps the menu button in step with the players' buttons.
 * The other public methods forward to the HP gauge, team style changer, menu dialog and drop
 * counter, or switch the fever button between its states.
 */
using PRIROVEL.BattleStatus;
using PRIROVEL.Engine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class BattleStatusController : PFScene
{
	/// <summary>
	/// Chosen in Awake from the battle mode; changed later only through ChangeMode, which also
	/// raises NeedModeUpdate.
	/// </summary>
	public BattleStatusController.Mode
		CurrentMode;
	/// <summary>
	/// Starts true so Start applies the full per-mode panel setup once; after that ChangeMode
	/// raises it and Update clears it once the panels are switched.
	/// </summary>
	public bool NeedModeUpdate = true;

	public bool IsModeUpdateNow = false;
	private HpGauge
		hpGauge;
	private TeamStyleChanger
		teamStyleChanger;
	private MenuDialog
		menuDialog;
	private DropItemCounter
		dropItemCounter;
	private GameObject
		buttonBack;
	/// <summary>
	/// Children of buttonBack, in the order SpriteStudio.CreateAll returned them; the fever state
	/// methods toggle entries 0 and 1, so the background file must yield at least two sprites.
	/// </summary>
	private List<GameObject>
		buttonBackObjList;
	private Transform
		automaticButton01;
	private Transform
		automaticButton02;
	public Transform
		roundAndSoulTransform;
	public Transform
		dropItemCounterTransform;
	public Transform
		pvpInfoTransform;
	private Transform
		upperBattleUICanvasTransform;
	/// <summary>
	/// Plane distance given to the upper canvas's Canvas component when Awake instantiates it.
	/// </summary>
	private float
		upperBattleUICanvasPlaneDistance = 510f;
	private AutoBattle
		autoBattle;
	public BattleWork
		work;
	public Battle
		battle;
	/// <summary>
	/// Number of player slots with a nonzero card serial and a positive card number; it bounds the
	/// lamp loop in Update and equals the lamp array length, which InitFeverButton counts by the
	/// same rule.
	/// </summary>
	private int
		playerCnt;
	/// <summary>
	/// Last drive turn read from the battle; Update compares against it so the remaining-turn
	/// sprite is refreshed only when the value changes.
	/// </summary>
	private int
		driveTurn;
	/// <summary>
	/// Count of players at 100 tension or more on the previous frame; a rise above it is what
	/// starts the delayed lamp-on coroutines for the new lamps.
	/// </summary>
	private int
		prevTensionMaxPlayerCnt;
	/// <summary>
	/// Five sprites: indices 0 and 1 use the "non" animation, 2 "active", 3 "now", and 4
	/// "btn_turn", the remaining-turn counter drawn over the others.
	/// </summary>
	private SpriteStudio[]
		fever_btns;
	private SpriteStudio[]
		tension_on_lamps;
	private SpriteStudio[]
		tension_off_lamps;
	private SpriteStudio
		fever_btn_start_effect;
	/// <summary>
	/// Index in fever_btns of the state sprite now shown (0 to 3); each state setter hides this one
	/// before showing its own. InitFeverButton uses it as a fill cursor before resetting it.
	/// </summary>
	private int
		fever_btn_index;
	/// <summary>
	/// Scene-root object named "ChanceButton" that parents the fever buttons, lamps and cut-in
	/// effect; it is not under this HUD, so OnDestroy destroys it explicitly.
	/// </summary>
	private Transform
		parent_transform;
	/// <summary>
	/// Set by SetFeverActive and cleared by SetFeverNormal and SetFeverNon; SetFeverNow plays the
	/// cut-in only while it is true, so the cut-in appears only after passing through the active
	/// state.
	/// </summary>
	private bool
		is_active;
	private SpriteStudio
		auto_off;
	private SpriteStudio
		auto_on;
	public enum Mode
	{
		QuestBattle,
		PvpBattle,
	}
	/// <summary>
	/// Order matters: parent_transform and the Automatic button transforms must exist before
	/// InitFeverButton and InitAutoBattleButton parent sprites under them, and work must be read
	/// before InitFeverButton counts players from it.
	/// </summary>
	private void Awake()
	{
		hpGauge = base.transform.FindChild("HpGauge").GetComponent<HpGauge>();
		teamStyleChanger = base.transform.FindChild("TeamStyle").GetComponent<TeamStyleChanger>();
		menuDialog = base.transform.FindChild("Menu").GetComponent<MenuDialog>();
		dropItemCounter = base.transform.FindChild("DropItemCounter").GetComponent<DropItemCounter>();
		SpriteStudio[] array = SpriteStudio.CreateAll("ui_battle_bg.dss", false, true, "SS");
		this.buttonBack = new GameObject("ButtonBack");
		// ButtonBack is created as a new scene-root object, so OnDestroy destroys it explicitly.
		this.buttonBack.transform.position = new Vector3(0f, -512f, 410f);
		this.buttonBackObjList = new List<GameObject>();
		SpriteStudio[] array2 = array;
		for (int i = 0; i < array2.Length; i++)
		{
			SpriteStudio spriteStudio = array2[i];
			// Layer 5 is Unity's built-in UI layer; every sprite this class creates is put on it.
			spriteStudio.gameObject.layer = 5;
			spriteStudio.yofs = -247f;
			spriteStudio.gameObject.transform.SetParent(this.buttonBack.transform, false);
			// The "normal" sprite sits at local z -99 and every other background sprite at -90,
			// which fixes their depth order among themselves.
			if (spriteStudio.GetAnimname() == "normal")
			{
				spriteStudio.gameObject.transform.localPosition = new Vector3(0f, 0f, -99f);
			}
			else
			{
				spriteStudio.gameObject.transform.localPosition = new Vector3(0f, 0f, -90f);
			}
			spriteStudio.gameObject.name = spriteStudio.GetAnimname();
			this.buttonBackObjList.Add(spriteStudio.gameObject);
		}
		parent_transform = new GameObject("ChanceButton").transform;
		automaticButton01 = base.transform.FindChild("Automatic/Button01");
		automaticButton02 = base.transform.FindChild("Automatic/Button02");
		// Both branches call SetAutomaticDisable while battle is still unassigned and auto_on not
		// yet created, so the call only starts its coroutine, which at once shows Button01 and
		// hides Button02 without waiting for an animation. The open-auto flag decides only whether
		// the whole Automatic group is visible.
		GameObject scene = SingletonBehaviour<PFSceneManager>.Instance.GetScene("BattleController");
		if (scene != null && scene.GetComponent<BattleController>().IsOpenAutoBattle())
		{
			this.SetAutomaticDisable();
			this.ShowAutomaticButton();
		}
		else
		{
			this.SetAutomaticDisable();
			this.HideAutomaticButton();
		}
		pvpInfoTransform = base.transform.FindChild("PvpInfo");
		roundAndSoulTransform = base.transform.FindChild("RoundAndSoul");
		GameObject scene2 = SingletonBehaviour<PFSceneManager>.Instance.GetScene("Battle");
		if (scene2 != null)
		{
			battle = scene2.GetComponent<Battle>();
		}
		this.work = scene.GetComponent<BattleController>().Work;
		this.InitFeverButton();
		this.InitAutoBattleButton();
		// In async PvP the round counter is hidden and the enemy name and style labels are filled
		// from pvpParam; every other battle mode counts as a quest battle.
		if (this.work.param.battleMode == BattleParam.BattleMode.AsyncPVP)
		{
			this.CurrentMode = BattleStatusController.Mode.PvpBattle;
			roundAndSoulTransform.FindChild("Round").gameObject.SetActive(false);
			pvpInfoTransform.FindChild("EnemyNameText").GetComponent<Text>().text = this.work.pvpParam.Name;
			string text = string.Empty;
			// Both style numbers come from the enemy entry at index 5; each is looked up in the
			// CharaStyleEntity master table, and its name stays empty when no entry is found.
			int styleNo = (int)this.work.pvpParam.Enemies[5].Style1No;
			Debug.Log(styleNo);
			string empty = string.Empty;
			CharaStyleDetail charaStyleDetail = SingletonBehaviour<Master>.Instance.FindEntity<CharaStyleEntity>().Find(styleNo);
			if (charaStyleDetail != null)
			{
				empty = charaStyleDetail.Name;
			}
			int styleNo2 = (int)this.work.pvpParam.Enemies[5].Style2No;
			Debug.Log(styleNo2);
			string empty2 = string.Empty;
			charaStyleDetail = SingletonBehaviour<Master>.Instance.FindEntity<CharaStyleEntity>().Find(styleNo2);
			if (charaStyleDetail != null)
			{
				empty2 = charaStyleDetail.Name;
			}
			// Two names found gives "A\nB" on two lines; one found gives that name alone; none
			// found leaves the label empty.
			if (empty != string.Empty && empty2 != string.Empty)
			{
				text = empty + "\n" + empty2;
			}
			else
			{
				if (empty != string.Empty)
				{
					text = empty;
				}
				if (empty2 != string.Empty)
				{
					text = empty2;
				}
			}
			pvpInfoTransform.FindChild("EnemyStyleBack/EnemyStyleNameText").GetComponent<Text>().text = text;
			dropItemCounterTransform = base.transform.FindChild("DropItemCounter");
		}
		else
		{
			this.CurrentMode = BattleStatusController.Mode.QuestBattle;
			dropItemCounterTransform = base.transform.FindChild("DropItemCounter");
		}
		// Both canvases render through the object named "UICamera".
		base.gameObject.GetComponent<Canvas>().worldCamera = GameObject.Find("UICamera").GetComponent<Camera>();
		GameObject gameObject = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("UpperBattleUICanvas", typeof(GameObject), "UpperBattleUICanvas")) as GameObject;
		// The round/soul panel, drop counter, PvP info and menu open button are moved only when
		// the upper canvas prefab loads; MenuButtonOn, MenuButtonOff and Update find the menu
		// button through upperBattleUICanvasTransform.
		if (gameObject != null)
		{
			gameObject.name = "UpperBattleUICanvas";
			gameObject.GetComponent<Canvas>().worldCamera = GameObject.Find("UICamera").GetComponent<Camera>();
			gameObject.GetComponent<Canvas>().planeDistance = this.upperBattleUICanvasPlaneDistance;
			upperBattleUICanvasTransform = gameObject.transform;
			roundAndSoulTransform.SetParent(upperBattleUICanvasTransform, false);
			dropItemCounterTransform.SetParent(upperBattleUICanvasTransform, false);
			pvpInfoTransform.SetParent(upperBattleUICanvasTransform, false);
			base.transform.FindChild("MenuOpenButton").SetParent(upperBattleUICanvasTransform, false);
		}
		this.menuDialog.SetWork(this.work);
		// The menu button stays non-interactable until the tutorial reaches its END step;
		// MenuButtonOn refuses until then as well.
		if (!SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END))
		{
			this.MenuButtonOff();
		}
		// Counts filled player slots; e.g. serials {12, 0, 7} with card numbers {3, 5, 0} give 1,
		// because the second slot has no serial and the third no card number.
		this.playerCnt = 0;
		BattleParam.PlayerTeam[] players = this.work.param.players;
		for (int j = 0; j < players.Length; j++)
		{
			BattleParam.PlayerTeam playerTeam = players[j];
			if (playerTeam.CardSerial != 0L && playerTeam.CardNo > 0)
			{
				this.playerCnt++;
			}
		}
	}
	/// <summary>
	/// Destroys the three scene-root objects created during Awake, which are not children of this
	/// HUD and so would not go with it.
	/// </summary>
	private void OnDestroy()
	{
		if (parent_transform != null)
		{
			UnityEngine.Object.Destroy(parent_transform.gameObject);
		}
		if (upperBattleUICanvasTransform != null && upperBattleUICanvasTransform.gameObject != null)
		{
			UnityEngine.Object.Destroy(upperBattleUICanvasTransform.gameObject);
		}
		if (this.buttonBack != null)
		{
			UnityEngine.Object.Destroy(this.buttonBack);
		}
	}
	/// <summary>
	/// Applies the full panel setup for the initial mode by switching individual Image and Text
	/// components, then moves the menu dialog, HP gauge and Automatic group onto OverUICanvas,
	/// loading one if the scene has none.
	/// </summary>
	private void Start()
	{
		if (NeedModeUpdate)
		{
			switch (this.CurrentMode)
			{
			case BattleStatusController.Mode.QuestBattle:
				// Quest mode shows the drop counter's item, chara and zeny rows and hides the PvP
				// panel with its star row.
				pvpInfoTransform.gameObject.SetActive(false);
				dropItemCounterTransform.gameObject.SetActive(true);
				dropItemCounterTransform.FindChild("QuestBack").GetComponent<Image>().enabled = true;
				dropItemCounterTransform.FindChild("Item/ItemImage").GetComponent<Image>().enabled = true;
				dropItemCounterTransform.FindChild("Item/Text").GetComponent<Text>().enabled = true;
				dropItemCounterTransform.FindChild("Item/ItemText").GetComponent<Text>().enabled = true;
				dropItemCounterTransform.FindChild("Chara/CharaImage").GetComponent<Image>().enabled = true;
				dropItemCounterTransform.FindChild("Chara/Text").GetComponent<Text>().enabled = true;
				dropItemCounterTransform.FindChild("Chara/CharaText").GetComponent<Text>().enabled = true;
				dropItemCounterTransform.FindChild("Zeny/ZenyImage").GetComponent<Image>().enabled = true;
				dropItemCounterTransform.FindChild("Zeny/Text").GetComponent<Text>().enabled = true;
				dropItemCounterTransform.FindChild("Zeny/ZenyText").GetComponent<Text>().enabled = true;
				pvpInfoTransform.FindChild("PvpBack").GetComponent<Image>().enabled = false;
				pvpInfoTransform.FindChild("Star/StarImage").GetComponent<Image>().enabled = false;
				pvpInfoTransform.FindChild("Star/Text").GetComponent<Text>().enabled = false;
				pvpInfoTransform.FindChild("Star/StarText").GetComponent<Text>().enabled = false;
				break;
			case BattleStatusController.Mode.PvpBattle:
				// PvP mode keeps both panels active but disables the drop counter's images and
				// texts, leaving only the PvP back and star row visible; Update's mode switch
				// instead deactivates the drop counter object.
				pvpInfoTransform.gameObject.SetActive(true);
				dropItemCounterTransform.gameObject.SetActive(true);
				dropItemCounterTransform.FindChild("QuestBack").GetComponent<Image>().enabled = false;
				dropItemCounterTransform.FindChild("Item/ItemImage").GetComponent<Image>().enabled = false;
				dropItemCounterTransform.FindChild("Item/Text").GetComponent<Text>().enabled = false;
				dropItemCounterTransform.FindChild("Item/ItemText").GetComponent<Text>().enabled = false;
				dropItemCounterTransform.FindChild("Chara/CharaImage").GetComponent<Image>().enabled = false;
				dropItemCounterTransform.FindChild("Chara/Text").GetComponent<Text>().enabled = false;
				dropItemCounterTransform.FindChild("Chara/CharaText").GetComponent<Text>().enabled = false;
				dropItemCounterTransform.FindChild("Zeny/ZenyImage").GetComponent<Image>().enabled = false;
				dropItemCounterTransform.FindChild("Zeny/Text").GetComponent<Text>().enabled = false;
				dropItemCounterTransform.FindChild("Zeny/ZenyText").GetComponent<Text>().enabled = false;
				pvpInfoTransform.FindChild("PvpBack").GetComponent<Image>().enabled = true;
				pvpInfoTransform.FindChild("Star/StarImage").GetComponent<Image>().enabled = true;
				pvpInfoTransform.FindChild("Star/Text").GetComponent<Text>().enabled = true;
				pvpInfoTransform.FindChild("Star/StarText").GetComponent<Text>().enabled = true;
				break;
			}
			// Clearing the flag here keeps Update from repeating the switch on its first frame.
			NeedModeUpdate = false;
		}
		GameObject gameObject = GameObject.Find("OverUICanvas");
		if (gameObject != null)
		{
			menuDialog.transform.SetParent(gameObject.transform, false);
			// Lowers the dialog's local z by 130; SetParent with false keeps the old local values,
			// so the offset applies relative to the new canvas.
			menuDialog.transform.localPosition -= Vector3.forward * 130f;
			hpGauge.transform.SetParent(gameObject.transform, false);
			base.transform.FindChild("Automatic").SetParent(gameObject.transform, false);
		}
		else
		{
			gameObject = (UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("OverUICanvas", typeof(GameObject), "OverUICanvasInBattle")) as GameObject);
			if (gameObject != null)
			{
				menuDialog.transform.SetParent(gameObject.transform, false);
				menuDialog.transform.localPosition -= Vector3.forward * 130f;
				hpGauge.transform.SetParent(gameObject.transform, false);
				base.transform.FindChild("Automatic").SetParent(gameObject.transform, false);
			}
		}
	}
	private void Update()
	{
		// Raised by ChangeMode; swaps which of the two panels is active.
		if (this.NeedModeUpdate)
		{
			switch (this.CurrentMode)
			{
			case BattleStatusController.Mode.QuestBattle:
				pvpInfoTransform.gameObject.SetActive(false);
				dropItemCounterTransform.gameObject.SetActive(true);
				break;
			case BattleStatusController.Mode.PvpBattle:
				pvpInfoTransform.gameObject.SetActive(true);
				dropItemCounterTransform.gameObject.SetActive(false);
				break;
			}
			this.NeedModeUpdate = false;
		}
		if (work != null)
		{
			// Counts players whose Tension is at least 100.
			int num = 0;
			BattleWork.PlayerWork[] pWork = work.pWork;
			for (int i = 0; i < pWork.Length; i++)
			{
				BattleWork.PlayerWork playerWork = pWork[i];
				if (playerWork.Tension < 100)
				{
					continue;
				}
				num++;
			}
			// While the fever button shows the active (2) or now (3) sprite, all lamps are hidden.
			if (this.fever_btn_index == 3 || this.fever_btn_index == 2)
			{
				for (int j = 0; j < tension_on_lamps.Length; j++)
				{
					tension_on_lamps[j].gameObject.SetActive(false);
					tension_off_lamps[j].gameObject.SetActive(false);
				}
			}
			else if (prevTensionMaxPlayerCnt < num)
			{
				// More players at full tension than last frame: lamps already counted light at
				// once, and each new one lights after 0.5 s with a sound. E.g. prev 1, num 3
				// lights lamp 0 now and starts coroutines for lamps 1 and 2; coroutines start only
				// on the frame the count rises, since prev is then updated to num.
				for (int k = 0; k < num; k++)
				{
					if (k < prevTensionMaxPlayerCnt)
					{
						tension_off_lamps[k].gameObject.SetActive(false);
						tension_on_lamps[k].gameObject.SetActive(true);
					}
					else
					{
						Debug.Log("Lamp On");
						StartCoroutine(LampOnCoroutine(k, 0.5f));
					}
				}
			}
			else if (prevTensionMaxPlayerCnt >= num)
			{
				// Otherwise the first num of playerCnt lamps are lit at once and the rest dimmed,
				// so a drop takes effect immediately; e.g. playerCnt 4, num 2 lights lamps 0 and 1
				// and dims 2 and 3.
				for (int l = 0; l < playerCnt; l++)
				{
					if (l < num)
					{
						tension_off_lamps[l].gameObject.SetActive(false);
						tension_on_lamps[l].gameObject.SetActive(true);
					}
					else
					{
						tension_off_lamps[l].gameObject.SetActive(true);
						tension_on_lamps[l].gameObject.SetActive(false);
					}
				}
			}
			prevTensionMaxPlayerCnt = num;
			// E.g. a drive turn going from 3 to 2 passes 2 to SetFeverRemainTurnCnt; a value below
			// 1 hides the counter.
			if (driveTurn != battle.GetDriveTurn())
			{
				driveTurn = battle.GetDriveTurn();
				SetFeverRemainTurnCnt(driveTurn);
			}
		}
		if (battle != null)
		{
			// The menu button should be interactable only while at least one player's button is
			// enabled. Its state is written only when it differs, and since MenuButtonOn can
			// decline during the tutorial or auto battle, the check repeats every frame.
			bool flag = false;
			foreach (BattlePlayer current in battle.playerList)
			{
				if (current.button.GetEnable())
				{
					flag = true;
					break;
				}
			}
			if (upperBattleUICanvasTransform.FindChild("MenuOpenButton").GetComponent<Button>().interactable != flag)
			{
				if (flag)
				{
					MenuButtonOn();
				}
				else
				{
					MenuButtonOff();
				}
			}
		}
	}
	private IEnumerator LampOnCoroutine(int index, float wait)
	{
		// Waits the delay, swaps the lamp's off sprite for the on sprite restarted at frame 0, and
		// plays the tension-max sound.
		yield return new WaitForSeconds(wait);
		tension_off_lamps[index].gameObject.SetActive(false);
		tension_on_lamps[index].SetFrame(0);
		SoundManager.Play("SE_BA_UI_TENSION_MAX", -1, 100, false, false);
		tension_on_lamps[index].gameObject.SetActive(true);
	}
	public void Reset()
	{
		// Only clears the drop counter.
		this.DropCntReset();
	}
	public HpGauge GetHpGauge()
	{
		return hpGauge;
	}
	/// <summary>
	/// A negative current_hp means full; e.g. InitHpGauge(500) sets max 500 and jumps to 500
	/// without animation, while InitHpGauge(500, 120) jumps to 120.
	/// </summary>
	public void InitHpGauge(int max_hp, int current_hp = -1)
	{
		if (current_hp < 0)
		{
			current_hp = max_hp;
		}
		hpGauge.MaxHp = max_hp;
		this.SetCurrentHp(current_hp, true);
	}
	public void SetCurrentHp(int current_hp, bool immediately = false)
	{
		hpGauge.SetHp(current_hp, immediately);
	}
	public void AddCurrentHp(int cnt)
	{
		Debug.Log("AddCurrentHp:" + cnt.ToString());
		hpGauge.Add(cnt);
	}
	public bool IsHpGaugeAnimating
	{
		get
		{
			return hpGauge.IsAnimating;
		}
	}
	public void AddTeamStyle(int style_index)
	{
		teamStyleChanger.AddStyle(style_index, "battle_style.dss", "style_name");
	}
	public TeamStyleChanger.TeamStyle GetCurrentTeamStyle()
	{
		TeamStyleChanger.TeamStyle currentStyle = teamStyleChanger.GetCurrentStyle();
		return currentStyle;
	}
	public int GetCurrentTeamStyleID()
	{
		// Same value as GetCurrentTeamStyleNo: the StyleNo of the changer's current style.
		return this.GetCurrentTeamStyleNo();
	}
	public int GetCurrentTeamStyleNo()
	{
		return this.GetCurrentTeamStyle().StyleNo;
	}
	public int GetCurrentTeamStyleIndex()
	{
		return teamStyleChanger.GetCurrentStyleIndex();
	}
	public void SetTeamStyle(int style_no)
	{
		this.ChangeTeamStyle(style_no);
	}
	public void ChangeTeamStyle(int style_no)
	{
		teamStyleChanger.ChangeStyle(style_no);
	}
	public void SetTeamStyleInputEnable()
	{
		teamStyleChanger.SetInputEnable();
	}
	public void SetTeamStyleInputDisable()
	{
		teamStyleChanger.SetInputDisable();
	}
	public void EnableTeamStyleInteraction(bool f)
	{
		// Sets the changer's flag directly, unlike SetTeamStyleInputEnable/Disable, which go
		// through the changer's own methods.
		teamStyleChanger.IsInputEnable = f;
	}
	public void SetTeamStyleLock()
	{
		teamStyleChanger.StartLockEffect();
	}
	public void SetTeamStyleUnlock()
	{
		teamStyleChanger.StartUnlockEffect();
	}
	public bool GetTeamStyleInputEnable()
	{
		return teamStyleChanger.IsInputEnable;
	}
	public void SetTeamStyleNameBalloonVisible(bool flag)
	{
		if (flag)
		{
			teamStyleChanger.ShowStyleNameBalloon();
		}
		else
		{
			teamStyleChanger.HideStyleNameBalloon();
		}
	}
	public void ShowSpAttackDetail(int idx)
	{
		if (teamStyleChanger != null)
		{
			teamStyleChanger.ShowSpAttackDetail(idx);
		}
	}
	public void HideSpAttackDetail(int idx)
	{
		if (teamStyleChanger != null)
		{
			teamStyleChanger.HideSpAttackDetail(idx);
		}
	}
	public void ShowTest(string str)
	{
		// Parses str as a decimal index; non-numeric input makes int.Parse throw a
		// FormatException.
		this.ShowSpAttackDetail(int.Parse(str));
	}
	public int GetCurrentRound()
	{
		return menuDialog.CurrentRound;
	}
	public void SetCurrentRound(int round)
	{
		// Updates both the menu dialog's round and the HUD label; SetMaxRound does the same for
		// the max label, while GetMaxRound reads back from the dialog's quest info.
		menuDialog.SetCurrentRound(round);
		roundAndSoulTransform.FindChild("Round/value/current").gameObject.GetComponent<Text>().text = round.ToString();
	}
	public int GetMaxRound()
	{
		return this.menuDialog.GetQuestInfo().MaxRound;
	}
	public void SetMaxRound(int round)
	{
		menuDialog.SetMaxRound(round);
		roundAndSoulTransform.FindChild("Round/value/max").gameObject.GetComponent<Text>().text = round.ToString();
	}
	public void InitFeverButton()
	{
		// Offsets (-239, 128) added to every fever sprite; lamps sit 40 further left and 30
		// higher, spaced 25 apart, so lamp 0 gets x -279 and lamp 2 gets -229.
		float num = -239f;
		float num2 = 128f;
		fever_btns = new SpriteStudio[5];
		// Post-increment fills slots 0 to 4 in order; the index is then reset to 0 so it can track
		// the shown state.
		fever_btns[this.fever_btn_index++] = SpriteStudio.Create("battle_chance_btn.dss", "non", true, "SS");
		fever_btns[this.fever_btn_index++] = SpriteStudio.Create("battle_chance_btn.dss", "non", true, "SS");
		fever_btns[this.fever_btn_index++] = SpriteStudio.Create("battle_chance_btn.dss", "active", true, "SS");
		fever_btns[this.fever_btn_index++] = SpriteStudio.Create("battle_chance_btn.dss", "now", true, "SS");
		fever_btns[this.fever_btn_index++] = SpriteStudio.Create("battle_chance_btn.dss", "btn_turn", true, "SS");
		fever_btn_index = 0;
		for (int i = 0; i < fever_btns.GetLength(0); i++)
		{
			fever_btns[i].gameObject.SetActive(false);
			fever_btns[i].transform.SetParent(parent_transform, true);
			fever_btns[i].gameObject.layer = 5;
			fever_btns[i].xofs += num;
			fever_btns[i].yofs += num2;
			fever_btns[i].gameObject.transform.localPosition -= Vector3.forward * 50f;
			fever_btns[i].gameObject.name = fever_btns[i].GetAnimname() + " (" + fever_btns[i].gameObject.name + ")";
		}
		// Shows slot 0, then SetFeverNon hides it and shows slot 1, leaving the button in the
		// "non" state with the turn counter hidden.
		fever_btns[this.fever_btn_index].gameObject.SetActive(true);
		this.SetFeverNon();
		fever_btns[3].SetLoop(true);
		// The turn counter sits 10 lower in local z than the other fever sprites and is shifted 30
		// right and 35 in y.
		fever_btns[4].gameObject.transform.localPosition -= Vector3.forward * 10f;
		fever_btns[4].yofs += 35f;
		fever_btns[4].xofs += 30f;
		// Same filled-slot rule as playerCnt, giving one on/off lamp pair per filled slot, each
		// starting in the off state.
		int lampCnt = 0;
		BattleParam.PlayerTeam[] players = this.work.param.players;
		for (int j = 0; j < players.Length; j++)
		{
			BattleParam.PlayerTeam playerTeam = players[j];
			if (playerTeam.CardSerial != 0L && playerTeam.CardNo > 0)
			{
				lampCnt++;
			}
		}
		tension_on_lamps = new SpriteStudio[lampCnt];
		tension_off_lamps = new SpriteStudio[lampCnt];
		for (int k = 0; k < tension_on_lamps.Length; k++)
		{
			tension_on_lamps[k] = SpriteStudio.Create("battle_chance_btn.dss", "tension_on", true, "SS");
			tension_on_lamps[k].gameObject.name = tension_on_lamps[k].GetAnimname() + k;
			tension_on_lamps[k].gameObject.SetActive(false);
			tension_on_lamps[k].transform.SetParent(parent_transform, true);
			tension_on_lamps[k].xofs += num - 40f + (float)(k * 25);
			tension_on_lamps[k].yofs += num2 + 30f;
			tension_on_lamps[k].gameObject.layer = 5;
			tension_on_lamps[k].transform.localPosition -= Vector3.forward * 60f;
			tension_off_lamps[k] = SpriteStudio.Create("battle_chance_btn.dss", "tension_off", true, "SS");
			tension_off_lamps[k].gameObject.name = tension_off_lamps[k].GetAnimname() + k;
			tension_off_lamps[k].gameObject.SetActive(true);
			tension_off_lamps[k].transform.SetParent(parent_transform, true);
			tension_off_lamps[k].xofs += num - 40f + (float)(k * 25);
			tension_off_lamps[k].yofs += num2 + 30f;
			tension_off_lamps[k].gameObject.layer = 5;
			tension_off_lamps[k].transform.localPosition -= Vector3.forward * 60f;
		}
		// The chain-drive cut-in starts hidden with auto-hide set; SetFeverNow shows it from frame
		// 0 and SetFeverNormal plays its out animation.
		fever_btn_start_effect = SpriteStudio.Create("cutin_chain_drive.dss", "cutin_chain_drive", true, "SS");
		fever_btn_start_effect.gameObject.SetActive(false);
		fever_btn_start_effect.gameObject.name = "cutin_chain_drive(cutin_chain_drive.dss)";
		fever_btn_start_effect.transform.SetParent(parent_transform, true);
		fever_btn_start_effect.SetAutoHide(true);
		fever_btn_start_effect.xofs = 0f;
		fever_btn_start_effect.yofs = -200f;
		fever_btn_start_effect.gameObject.layer = 5;
		fever_btn_start_effect.gameObject.transform.localPosition -= Vector3.forward * 60f;
		is_active = false;
	}
	public void SetFeverRemainTurnCnt(int cnt)
	{
		// The number's UV offset moves 31 per turn: cnt 1 gives 0 and cnt 3 gives 62; below 1 the
		// counter is hidden instead.
		if (cnt < 1)
		{
			fever_btns[4].gameObject.SetActive(false);
			return;
		}
		fever_btns[4].SetUVOffset("number", 31 * (cnt - 1), 0);
		fever_btns[4].SetFrame(0);
	}
	public SpriteStudio GetFeverRemainCntSpriteStudio()
	{
		return fever_btns[4];
	}
	/// <summary>
	/// Shows slot 0 and closes a visible cut-in with its out animation; like SetFeverNon it clears
	/// is_active, hides the turn counter and shows background entry 0.
	/// </summary>
	public void SetFeverNormal()
	{
		Debug.Log("SetFeverNormal");
		is_active = false;
		fever_btns[fever_btn_index].gameObject.SetActive(false);
		fever_btns[0].gameObject.SetActive(true);
		this.fever_btn_index = 0;
		this.buttonBackObjList[0].SetActive(true);
		this.buttonBackObjList[1].SetActive(false);
		fever_btns[4].gameObject.SetActive(false);
		if (this.fever_btn_start_effect != null && fever_btn_start_effect.gameObject.activeSelf)
		{
			fever_btn_start_effect.StartOutAnimation();
		}
	}
	/// <summary>
	/// Switches to slot 3 and background entry 1 and restarts the turn counter; the cut-in plays
	/// only when coming from the active state and not already visible, and is_active is left as it
	/// is.
	/// </summary>
	public void SetFeverNow()
	{
		Debug.Log("SetFeverNow");
		fever_btns[fever_btn_index].gameObject.SetActive(false);
		fever_btns[3].gameObject.SetActive(true);
		this.fever_btn_index = 3;
		this.buttonBackObjList[0].SetActive(false);
		this.buttonBackObjList[1].SetActive(true);
		if (is_active && this.fever_btn_start_effect != null && !fever_btn_start_effect.gameObject.activeSelf)
		{
			fever_btn_start_effect.SetFrame(0);
			fever_btn_start_effect.gameObject.SetActive(true);
		}
		fever_btns[4].SetFrame(0);
		fever_btns[4].gameObject.SetActive(true);
	}
	public void SetFeverActive()
	{
		Debug.Log("SetFeverActive");
		// Touches neither the turn counter nor the cut-in; it only marks is_active so that a later
		// SetFeverNow plays the cut-in.
		is_active = true;
		fever_btns[fever_btn_index].gameObject.SetActive(false);
		fever_btns[2].gameObject.SetActive(true);
		this.fever_btn_index = 2;
		this.buttonBackObjList[0].SetActive(true);
		this.buttonBackObjList[1].SetActive(false);
	}
	public SpriteStudio GetFeverActiveSpriteStudio()
	{
		return fever_btns[2];
	}
	public void SetFeverNon()
	{
		Debug.Log("SetFeverNon");
		is_active = false;
		fever_btns[fever_btn_index].gameObject.SetActive(false);
		fever_btns[1].gameObject.SetActive(true);
		this.fever_btn_index = 1;
		this.buttonBackObjList[0].SetActive(true);
		this.buttonBackObjList[1].SetActive(false);
		fever_btns[4].gameObject.SetActive(false);
	}
	public void InitAutoBattleButton()
	{
		// auto_off lives under Button01 and auto_on under Button02; both sprites stay active and
		// visibility is decided by toggling the buttons. Each is raised 300 in local z.
		auto_off = SpriteStudio.Create("battle_chance_btn.dss", "auto_off", true, "SS");
		auto_on = SpriteStudio.Create("battle_chance_btn.dss", "auto_on", true, "SS");
		auto_off.gameObject.name = auto_off.GetAnimname();
		auto_off.gameObject.SetActive(true);
		auto_off.transform.SetParent(automaticButton01, false);
		auto_off.gameObject.layer = 5;
		auto_off.transform.localPosition += Vector3.forward * 300f;
		auto_on.gameObject.name = auto_on.GetAnimname();
		auto_on.gameObject.SetActive(true);
		auto_on.transform.SetParent(automaticButton02, false);
		auto_on.gameObject.layer = 5;
		auto_on.transform.localPosition += Vector3.forward * 300f;
	}
	public void ShowAutomaticButton()
	{
		base.transform.FindChild("Automatic").gameObject.SetActive(true);
	}
	public void HideAutomaticButton()
	{
		base.transform.FindChild("Automatic").gameObject.SetActive(false);
	}
	/// <summary>
	/// Shows Button02 and replays auto_on's in animation; the battle-side switch happens only when
	/// the battle has an AutoBattle, which is cached here for OpenMenuDialog and MenuButtonOn to
	/// check.
	/// </summary>
	public void SetAutomaticEnable()
	{
		automaticButton01.gameObject.SetActive(false);
		automaticButton02.gameObject.SetActive(true);
		if (auto_on != null)
		{
			auto_on.SetFrame(0);
			auto_on.StartInAnimation();
		}
		if (battle != null)
		{
			autoBattle = battle.autoBattle;
			if (autoBattle != null)
			{
				autoBattle.SetAuto(true);
				battle.EnableInteraction(false);
				EnableTeamStyleInteraction(false);
				MenuButtonOff();
			}
		}
	}
	public void SetAutomaticDisable()
	{
		// Turns auto off, re-enables battle interaction and requests the menu button, which the
		// tutorial check can still refuse; the button swap waits for the coroutine.
		if (battle != null)
		{
			autoBattle = battle.autoBattle;
			if (autoBattle != null)
			{
				autoBattle.SetAuto(false);
				battle.EnableInteraction(true);
				MenuButtonOn();
			}
		}
		StartCoroutine("AutomaticBattleOffCoroutine");
	}
	private IEnumerator AutomaticBattleOffCoroutine()
	{
		// Waits frame by frame until auto_on's out animation time reaches its total, then shows
		// Button01 again and hides Button02.
		if (auto_on != null)
		{
			auto_on.StartOutAnimation();
			while (auto_on.GetTime() < auto_on.GetTotalTime())
			{
				yield return new WaitForEndOfFrame();
			}
		}
		automaticButton01.gameObject.SetActive(true);
		automaticButton02.gameObject.SetActive(false);
	}
	public MenuDialog GetMenuDialog()
	{
		return this.menuDialog;
	}
	public void InitMenuDialogQuestInfo(string quest_name, int max_round, int current_round, string clear_condition, string area_ability_name)
	{
		menuDialog.InitQuestInfo(quest_name, max_round, current_round, clear_condition, area_ability_name);
	}
	public MenuDialog.QuestInfo GetQuestInfo()
	{
		return menuDialog.GetQuestInfo();
	}
	public void OpenMenuDialog()
	{
		// Refused while auto battle is on.
		if (this.autoBattle != null && this.autoBattle.IsAuto())
		{
			return;
		}
		menuDialog.OpenDialog();
	}
	public void CloseMenuDialog()
	{
		menuDialog.CloseDialog();
	}
	public void ToggleMenuDialog()
	{
		// The touch sound plays even when opening is refused during auto battle.
		SoundManager.Play("SE_SYS_TOUCH", -1, 100, false, false);
		if (menuDialog.IsEnable)
		{
			this.CloseMenuDialog();
		}
		else
		{
			this.OpenMenuDialog();
		}
	}
	public bool IsOpenMenuDialog
	{
		get
		{
			return menuDialog.IsEnable;
		}
	}
	public void MenuButtonOn()
	{
		// Refuses before the tutorial's END step or during auto battle; MenuButtonOff has no such
		// conditions.
		if (!SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END))
		{
			return;
		}
		if (this.autoBattle != null && this.autoBattle.IsAuto())
		{
			return;
		}
		upperBattleUICanvasTransform.FindChild("MenuOpenButton").GetComponent<Button>().interactable = true;
	}
	public void MenuButtonOff()
	{
		upperBattleUICanvasTransform.FindChild("MenuOpenButton").GetComponent<Button>().interactable = false;
	}
	public void ShowDropCounter()
	{
		// In PvP mode the PvP panel stands in for the drop counter; null transforms are skipped.
		if (this.CurrentMode == BattleStatusController.Mode.QuestBattle)
		{
			if (dropItemCounterTransform != null)
			{
				dropItemCounterTransform.gameObject.SetActive(true);
			}
		}
		else if (this.CurrentMode == BattleStatusController.Mode.PvpBattle && pvpInfoTransform != null)
		{
			pvpInfoTransform.gameObject.SetActive(true);
		}
	}
	public void HideDropCounter()
	{
		if (this.CurrentMode == BattleStatusController.Mode.QuestBattle)
		{
			if (dropItemCounterTransform != null)
			{
				dropItemCounterTransform.gameObject.SetActive(false);
			}
		}
		else if (this.CurrentMode == BattleStatusController.Mode.PvpBattle && pvpInfoTransform != null)
		{
			pvpInfoTransform.gameObject.SetActive(false);
		}
	}
	public void DropCntReset()
	{
		dropItemCounter.Reset();
	}
	public void DropZeni(Vector3 pos, int cnt)
	{
		Debug.Log("Drop Zeni:" + cnt.ToString());
		dropItemCounter.DropZeni(pos, cnt, 1);
	}
	public void SetDropZeniCnt(int cnt)
	{
		// Each SetDrop...Cnt forwards to SetCnt with its DropItemType; other items map to
		// DropItemType.Item.
		dropItemCounter.SetCnt(DropItemCounter.DropItemType.Zeni, cnt);
	}
	public void DropChara(Vector3 pos, int cnt)
	{
		Debug.Log("Drop Chara:" + cnt.ToString());
		dropItemCounter.DropChara(pos, cnt, 0);
	}
	public void SetDropCharaCnt(int cnt)
	{
		dropItemCounter.SetCnt(DropItemCounter.DropItemType.Chara, cnt);
	}
	public void DropGem(Vector3 pos, int cnt)
	{
		Debug.Log("Drop Gem:" + cnt.ToString());
		dropItemCounter.DropGem(pos, cnt);
	}
	public void SetDropGemCnt(int cnt)
	{
		dropItemCounter.SetCnt(DropItemCounter.DropItemType.Gem, cnt);
	}
	public void DropOtherItem(Vector3 pos, int cnt)
	{
		Debug.Log("Drop OtherItem:" + cnt.ToString());
		dropItemCounter.DropOther(pos, cnt);
	}
	public void SetDropOtherItemCnt(int cnt)
	{
		dropItemCounter.SetCnt(DropItemCounter.DropItemType.Item, cnt);
	}
	public void DropStar(Vector3 pos, int cnt)
	{
		Debug.Log("Drop Star:" + cnt.ToString());
		dropItemCounter.DropStar(pos, cnt);
	}
	public void SetDropStarCnt(int cnt)
	{
		dropItemCounter.SetCnt(DropItemCounter.DropItemType.Star, cnt);
	}
	public void ChangeMode(BattleStatusController.Mode mode)
	{
		// Only records the mode; the panels change on the next Update through NeedModeUpdate.
		this.CurrentMode = mode;
		this.NeedModeUpdate = true;
	}
}
