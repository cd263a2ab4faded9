/*
 * Runs one battle scene as a per-frame state machine. Init builds the button, player and enemy
 * roots and their lists, and calls Restart to spawn the current round's enemies. Update then moves
 * `step` from waiting on the quest demo, through the round display, player turns, cooperation
 * chains and enemy turns, and on to a round clear or a loss. It hands the outcome back to the
 * BattleController through Finish or Retire. Most battle state lives in the controller's Work
 * object (HP, FeverMode, RoundNo, TurnNo), which this class reads and changes every frame. The
 * turnStart, uiDisabled and feverButtonMode flags gate player input, and a tutorial object, when
 * one exists, can hold or override steps.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

//
// battle.cs(バトル)
//
public class Battle : PFScene {
	// バトルのステップ
	public enum BattleStep {
		/// <summary>
		/// The usual flow is Init → (BeforeDemo) → RoundDisp → TurnStart → PlayerTurnStart →
		/// PlayerTurn ↔ PlayerCoop → EnemyTurnStart → EnemyTurn → TurnStart. ClearWait →
		/// (AfterDemo) → NextRound → Halt ends a round, and Lose or LosePVP → Halt ends a defeat.
		/// Update does nothing in Halt, so something outside Update has to set step again, as
		/// DoContinue does.
		/// </summary>
		WaitQuestDemo = 0,
		Init,
		BeforeDemo,
		AfterDemo,
		RoundDisp,
		TurnStart,
		PlayerTurnStart,
		PlayerTurn,
		PlayerCoop,
		EnemyTurnStart,
		EnemyTurn,
		ClearWait,
		NextRound,
		Lose,
		LosePVP,
		Halt,
	}
	private BattleStep step;
	/// <summary>
	/// Target step used only when a BeforeDemo or AfterDemo finishes.
	/// </summary>
	private BattleStep nextStep;
	/// <summary>
	/// Sub-step counter shared by roundDisp (cases 0–4) and the Lose sequence (0–3). Every path
	/// into those steps resets it to 0 first.
	/// </summary>
	private int sstep;
	/// <summary>
	/// Each PlayerTurn frame compares this with the status UI's team style index. A difference
	/// triggers the reorder of the whole team. It starts at the int default of 0.
	/// </summary>
	private	int							oldStyle;			// 前回チームスタイル
	/// <summary>
	/// 0 means normal, 1 means ready to fire, 2 means drive running. Any other value selects
	/// SetFeverNon in the drawing switch.
	/// </summary>
	private int							feverButtonMode;	// FEVERボタンモード
	/// <summary>
	/// The last mode pushed to the status UI. Init sets it to -99 so that the first PlayerTurn
	/// frame pushes feverButtonMode whatever its value.
	/// </summary>
	private int							feverButtonModeUI;	// FEVERボタンモードUI
	private UIFont fontRound;

	private BattleController bc;
	/// <summary>
	/// Set true at PlayerTurnStart and cleared by the first player action (TurnAction) or when the
	/// turn passes to the enemy. Style changes, SP button input and drive activation depend on it.
	/// </summary>
	private	bool						turnStart;			// ターン開始フラグ（１回目のみtrue）

	// 攻撃対象者ロックオン
	public Lockon lockon;
	
	// 協力ラインクラス
	public CoopLine coopLine;

	// 各ゲームオブジェクトのルートたち
	private GameObject buttons;
	private GameObject players;
	private GameObject enemies;

	// ボタンリスト（味方枠）
	private List<BattleButton> buttonList;

	// プレイヤーリスト
	public List<BattlePlayer> playerList;

	// エネミーリスト
	public List<BattleEnemy> enemyList;

	// バトル前後にロードするデモ
	private string demofile;
	/// <summary>
	/// Both demofile and this field are filled through the out parameters of GetBeforeDemo and
	/// GetAfterDemo just before the Demo scene is loaded.
	/// </summary>
	private string demoname;

	// 戦闘開始時演出に関すること
	private float time;      // 経過時間
	/// <summary>
	/// Counts player actions in the current turn. getTensionBonus uses it as a column index and
	/// increments it. TurnStart resets it, and so does each extra drive turn.
	/// </summary>
	private int actNo;       // 処理番号
	/// <summary>
	/// Seconds elapsed in the Lose step (sub-step 1 waits past 2 s) and in LosePVP (waits past 3
	/// s).
	/// </summary>
	private	float				timer;				// 汎用カウンター（秒）

	// バトル前後に表示される演出系（やられ演出を除く）
	private SpriteStudio fxRound;       // ROUND表示
	private SpriteStudio fxArea;        // エリア効果
	private SpriteStudio fxTurn;        // ターン表示
	private SpriteStudio fxTurn2;       // ターンカウント
	private SpriteStudio fxDriveTurn;	// ドライブターン表示
	private SpriteStudio fxFinish;		// クリア表示（最終ラウンドのみ
	/// <summary>
	/// Created in roundDisp case 0 for PVP only, and destroyed in case 1 once it finishes.
	/// </summary>
	private	PvpVsEffect	fxPvp;				// 対人戦VS表示

	// HPの下に出る味方・敵表示
	private SpriteStudio positionCircle; // 円のほう
	private SpriteStudio positionText;   // 文字

	// SP攻撃のフリックUIたち
	private SpFlick spFlick;

	// オートバトル
	public	AutoBattle					autoBattle;

	// チュートリアルマネージャ
	private	BattleTutorial				tutorial;

	// ドライブ
	private	Rampage						rampage;

	// スタイル表示時間
	private	float styleBuffIconDelay;

	/// <summary>
	/// When true, Update replaces the touch position with (-10000, -10000), so no button, flick or
	/// lock-on hit test can match.
	/// </summary>
	private bool disableInteraction = false;

	// 再生中のBGM名
	private string currentBgm = null;

	// 再生中のBGM再生index
	private int playingBgm = 0;

	// ウォッチドッグ
	float watchDogTimer;

	// 協力発動中のステップ
	private int coopStep;

	// 協力の番号
	private int coopNo;

	// Chain数カウンタ
	private int chainCount;

	// Turn中の最大Chain数
	private int maxChainCountInTurn;

	// 発動した協力技
	public Cooperation.Result CoopResult;

	// 超必混乱フラグ
	private bool uiDisabled = false;

	// 協力発動エフェクト
	private CoopEffect coopEffect;

	/// <summary>
	/// True from DoFever creating the drive effect until PlayerTurn destroys it once it reports
	/// finished.
	/// </summary>
	public bool IsRampage() {
		return rampage != null;
	}

	// インタラクション禁止
	public void EnableInteraction(bool f) {
		// Stored inverted: passing false blocks touches.
		disableInteraction = !f;
	}

	// ドライブターンの判定(柔軟性)
	public int GetDriveTurn() {
		// Clamps FeverMode to at most 3. A FeverMode of 4 reaches here when a drive effect ends
		// with every enemy already down (PlayerTurn increments it). Values of 3 or less, including
		// 0, pass through unchanged.
		if (bc.Work.FeverMode > 3) {
			return 3;
		}
		return bc.Work.FeverMode;
	}

	// BGM
	public void playBgm(string label = null)
    {
		// With no label the track is chosen by context: PVP gives BGM_BATTLE_03; the last round
		// gives BGM_BATTLE_02 (for example, RoundNo 2 with numRound 3, since 2+1 == 3); any other
		// round gives BGM_BATTLE_01.
		if (string.IsNullOrEmpty(label)) {
			if (bc.IsPVP ()) {
				label = "BGM_BATTLE_03";
			} else if( (bc.Work.RoundNo+1) == bc.numRound ) {
				label = "BGM_BATTLE_02";
			} else {
				label = "BGM_BATTLE_01";
			}
		}
        // The track restarts only when the label differs, so calling this again with the playing
        // label leaves it running.
        if (currentBgm != label)
        {
            StopBgm();
            // The handle returned here is what StopBgm uses. A handle of 0 is treated as nothing
            // playing.
            playingBgm = SoundManager.Play(label, -1, 100, false, false);
            currentBgm = label;
        }
    }

    // BGM
	public void StopBgm()
    {
        // Clearing currentBgm as well means the next playBgm restarts even the same label, which
        // DoContinue relies on after a loss stopped the music.
        if (playingBgm != 0)
        {
            SoundManager.Stop(playingBgm, 750);
            playingBgm = 0;
            currentBgm = null;
        }
    }

    // dss演出を生成して画面中央に配置する
    private SpriteStudio makeFx(string dssname, float z) {
        // Translating before SetParent with worldPositionStays false keeps (0, 190, z) as the
        // local offset under the controller. The method returns null if creation fails, and
        // callers such as PlayerTurn null-check fxTurn before use.
        SpriteStudio ss = SpriteStudio.Create(dssname, 0, true, "SS");
        if (ss != null) {
            ss.transform.Translate(0f, 190f, z);
            ss.transform.SetParent(bc.transform, false);
            ss.gameObject.layer = 5;
        }

        return ss;
    }
	
	// 勝敗を遂げる
	private SpriteStudio makeWinLose(bool win) {
		// Hides the target marker before the result effect. In PVP the battle music is stopped and
		// a win or lose jingle is played. Quest results play no sound here; the callers play their
		// own.
		lockon.Hide();

		SpriteStudio ss;
		if (bc.IsPVP()) {
			StopBgm();
			if (win) {
				ss = SpriteStudio.Create("eff_pvp_winlose.dss", "win", true, "SS");
				SoundManager.Play("BGM_JINGLE_03", -1, 100, false, false);
			} else {
				ss = SpriteStudio.Create("eff_pvp_winlose.dss", "lose", true, "SS");
				SoundManager.Play("BGM_JINGLE_04", -1, 100, false, false);
			}
		} else if (win) {
			ss = SpriteStudio.Create("sequence_battle_clear.dss", 0, true, "SS");
		} else {
			ss = SpriteStudio.Create("sequence_battle_lose.dss", 0, true, "SS");
		}
		ss.transform.Translate(0f, 190f, 400f);
		ss.transform.SetParent(bc.transform, false);
		ss.gameObject.layer = 5;
		return ss;
	}

	// ドライブターン(残回数)
	private SpriteStudio makeDriveTurn(int num, float z) {
        // The effect destroys itself, so callers may drop the reference. num 3 keeps the base
        // text; 2 shifts the "text" UV by 75 and 1 by 150, which is 75 per remaining turn less.
        // Any other num plays no sound and applies no shift.
        SpriteStudio ss = SpriteStudio.Create("cutin_chain_drive.dss", "ittare_continue", true, "SS");
		ss.transform.Translate(0f, 190f, z);
		ss.transform.SetParent(bc.transform, false);
		ss.gameObject.layer = 5;
		ss.SetAutoDestroy(true);
		if (num == 3) {
			SoundManager.Play("SE_BA_UI_MADAMADA", -1, 100, false, false);
		} else if (num == 2) {
			SoundManager.Play("SE_BA_UI_ESCAPE", -1, 100, false, false);
			ss.SetUVOffset("text", 0, 75);
		} else if (num == 1) {
			SoundManager.Play("SE_BA_UI_END", -1, 100, false, false);
			ss.SetUVOffset("text", 0, 150);
		}
        return ss;
    }

	// 初期化
	public void Init(BattleController controller, bool isResume)
    {
        // バトル演出準備

        bc = controller;

		// バトルにおける各キャラクターをグルーピングしておく親
		buttons = new GameObject("buttons");
		// Buttons sit at z 200 and the players and enemies roots at z 400. Every actor and effect
		// created later is parented under one of these roots or under the controller.
		buttons.transform.SetParent(bc.transform, false);
		buttons.transform.Translate(0f, 0f, 200f);
		buttons.layer = 5;

		players = new GameObject("players");
		// The PlayerAI component on this root is fetched later by playerCoop to choose a new
		// attack target. The EnemyAI on the enemies root is likewise fetched when the enemy turn
		// begins.
		players.AddComponent<PlayerAI>().Init(bc);
		players.transform.SetParent(bc.transform, false);
		players.transform.Translate(0f, 0f, 400f);
		players.layer = 8;

		enemies = new GameObject("enemies");
		enemies.AddComponent<EnemyAI>().Init(bc);
        enemies.transform.SetParent(bc.transform, false);
        enemies.transform.Translate(0f, 0f, 400f);
        enemies.layer = 8;

		//ボタン生成
		buttonList = new List<BattleButton>();
		// One button is created for each of the six slots, even where CardNo is 0, so buttonList
		// indexes equal slot indexes. playerList skips empty slots, so its indexes can differ;
		// compare GetButtonPosByIdx and GetButtonPosByNo.
		buttonList.Add(BattleButton.Create(buttons, 0, bc.Work.param.players[0].CardNo));
		buttonList.Add(BattleButton.Create(buttons, 1, bc.Work.param.players[1].CardNo));
		buttonList.Add(BattleButton.Create(buttons, 2, bc.Work.param.players[2].CardNo));
        buttonList.Add(BattleButton.Create(buttons, 3, bc.Work.param.players[3].CardNo));
        buttonList.Add(BattleButton.Create(buttons, 4, bc.Work.param.players[4].CardNo));
        buttonList.Add(BattleButton.Create(buttons, 5, bc.Work.param.players[5].CardNo));

		// プレイヤー生成
		playerList = new List<BattlePlayer>();
		enemyList = new List<BattleEnemy>();
		for (int i = 0; i < 6; i++) {
			int no = bc.Work.param.players[i].CardNo;
			if (no == 0) {
				continue;
			}

			// helper is 0 for an owned card (non-negative CardSerial), 1 for a negative serial,
			// and 2 when that entry also has friendStatus 0. A back-row player with helper 2
			// contributes no team style buffs or style badges.
			int helper = 0;
			if (bc.Work.param.players[i].CardSerial < 0) {
				helper = 1;
				if (bc.Work.param.players[i].friendStatus == 0) {
					helper = 2;
				}
			}

			BattlePlayer bp = BattlePlayer.Create(players, i, no, buttonList[i], helper);
			playerList.Add(bp);
		}


		// Fever初期化
		if (bc.Work.FeverMode == 0) {
			feverButtonMode = 0;
		} else {
			feverButtonMode = 2;
		}
		feverButtonModeUI = -99;
		// Restart needs enemyList, the roots and bc to exist, so it must come after them. Restart
		// sets step to Init, and the next line overrides that to WaitQuestDemo, so Update stays
		// idle until QuestDemoEnd is called.
		Restart(isResume);
		step = BattleStep.WaitQuestDemo;

		// ロックオン
		lockon = new Lockon();
		lockon.Init(enemies.transform);

		// 協力ライン
		coopLine = CoopLine.Create(bc);

		// SPフリック
        spFlick = SpFlick.Create(bc);

		// オートバトル
		autoBattle = new AutoBattle();
		autoBattle.BattleStart(bc, spFlick);

		// チュートリアル生成
		tutorial = null;
		// The first matching tutorial step picks tutorial 1, 2 or 3. Otherwise tutorial stays
		// null, and every tutorial check in this class falls back to normal play.
		if (PRIROVEL.Engine.SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.FIRST_BATTLE))
        {
			// 初回バトル
			tutorial = BattleTutorial.Create(bc, 1);
		}
		else if (PRIROVEL.Engine.SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE))
        {
			// SP攻撃
			tutorial = BattleTutorial.Create(bc, 2);
		}
		else if (PRIROVEL.Engine.SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.THIRD_BATTLE))
        {
			// 協力
			tutorial = BattleTutorial.Create(bc, 3);
		}

		// スタイル名表示時間
		styleBuffIconDelay = 0f;
	}

    public void OnDestroy()
    {
        // Destroying the roots also removes their children, including the actors, the buttons and
        // the position markers parented under players.
        Destroy(buttons);
        Destroy(players);
        Destroy(enemies);
        if(fxFinish != null) {
            Destroy(fxFinish.gameObject);
        }
        fxFinish = null;

        // SpEffectオブジェクトが残っていたら消す
		GameObject go = GameObject.Find("/SpEffect");
		if (go != null) {
			Destroy(go);
		}
	}

	new public void Start() {
	}

	// やりなおし
	public void Restart(bool isResume = false) {
		// Players are kept and only reset. Enemies are destroyed and rebuilt from the current
		// round's data, so a restart replays the round against fresh enemies.
		foreach(BattlePlayer bp in playerList) {
            if(bp != null) {
                bp.Reset();
            }
		}

		foreach (BattleEnemy be in enemyList) {
			if (be != null) {
				// Unity defers Destroy to the end of the frame. Detaching first removes the enemy
				// from the enemies root at once, before the new enemies are added under it.
				be.transform.parent = null;
				Destroy(be.gameObject);
			}
		}
		enemyList.Clear();

		// 敵生成
		bool isPvp = bc.IsPVP();
		for (int i = 0; i < 6; i++) {
			// In PVP the slot index itself is passed on. In a quest, EnemyNo serves only to skip
			// empty slots; Create still receives slot i.
			int no = i;
			if (isPvp) {
				// PVPの敵
				if (bc.Work.pvpParam.Enemies[i].CardNo == 0) {
					continue;
				}
			} else {
				// クエスト
				no = bc.Work.eParam.Rounds[bc.Work.RoundNo].Enemies[i].EnemyNo;
				if (no == 0) {
					continue;
				}
			}

			// resumeのときはHPが残っていなければスキップ
			if (isResume && bc.Work.eWork[i].Hp <= 0) {
				continue;
			}

			BattleEnemy action = BattleEnemy.Create(enemies, i, isPvp, isResume);

			if (action != null) {
                enemyList.Add(action);
			}
		}

		// 画面内歩き
		checkWalkIn();

		// Update leaves Init on its first frame: it loads a before-demo if one exists, or else
		// starts the walk-in and the round display.
		step = BattleStep.Init;

		// StatusUIを更新
		if (bc.statusUI != null) {
            bc.statusUI.SetCurrentRound(bc.Work.RoundNo + 1);
			bc.statusUI.SetMaxRound(bc.numRound);
		}
		// キャラ下の味方・敵表示
		Vector2 pos = BattleActor.GetStyleActivatePosPlayer();
		positionCircle = SpriteStudio.Create("ui_hp_01.dss", "position_circle", true, "SS");
		positionCircle.transform.SetParent(players.transform, false);
		positionCircle.gameObject.layer = 8;
		Vector3 tmp = BattleController.PseudoPerspective(pos.x, pos.y);
		positionCircle.SetPseudoPerspective(tmp.x, tmp.y);
		positionCircle.transform.Translate(pos.x, pos.y, tmp.z + 1f);

		positionText = SpriteStudio.Create("ui_hp_01.dss", "position_text", true, "SS");
		positionText.transform.SetParent(players.transform, false);
		positionText.gameObject.layer = 8;
		tmp = BattleController.PseudoPerspective(pos.x, pos.y);
		positionText.SetPseudoPerspective(tmp.x, tmp.y);
		positionText.transform.Translate(pos.x, pos.y, tmp.z - 1f);
		// Style buffs are rebuilt for the new round. The enemy version does nothing outside PVP.
		setStyleBuff();
		setStyleBuffEnemy();
		// On resume the saved buff state and round save are left untouched. Only a fresh round
		// applies actor buffs and writes the round save.
		if (!isResume) {
			bc.Work.SetActorBuff(bc);
		}
		// リスタートはラウンドまるっと再開なので TurnNo に手を出さない

		// 中断用セーブを更新
		if (! isResume) {
			bc.Work.SaveRound();
		}
	}

	// 演出フロー系

	// クエストデモ終了
	public void QuestDemoEnd() {
		// Only acts while waiting for the demo, so a call in any other step has no effect.
		if (step == BattleStep.WaitQuestDemo) {
			step = BattleStep.Init;
		}
	}

	// 毎フレーム更新
	public void Update() {
		// Nothing, not even the loss check, runs until QuestDemoEnd is called.
		if (step == BattleStep.WaitQuestDemo) {
			return;
		}

		// =========チュートリアル位置====

		if (tutorial != null) {
			// The tutorial only sees the five in-turn steps. It is dropped once it reports IsEnd,
			// and every later tutorial check then takes the normal-play branch.
			if (step == BattleStep.PlayerTurnStart
				  || step == BattleStep.PlayerTurn
				  || step == BattleStep.PlayerCoop
				  || step == BattleStep.EnemyTurnStart
				  || step == BattleStep.EnemyTurn
			) {
				tutorial.DoTutorial(step);
				if (tutorial.IsEnd()) {
					tutorial = null;
				}
			}
		}
		
		// =========操作系処理============
		Vector3 tp = Vector3.zero;
		bool isTouch = false;
		PRIROVEL.Engine.TouchInfo ti = PRIROVEL.Engine.SingletonBehaviour<PRIROVEL.Engine.InputManager>.Instance.GetTouchInfo(0);
		if (ti.TouchType != PRIROVEL.Engine.TouchType.NONE) {
			tp = ti.DevicePos;
			isTouch = true;
		}

		float x, y;
		if (isTouch && disableInteraction == false) {
			// Converts device pixels to a virtual 768×1024 frame with its origin at the centre.
			// scale fits the height to 1024, and margin centres the scaled width in 768. For a
			// 1080×1920 screen: scale ≈ 0.533, scaled width 576, margin 96; a touch at (540, 960)
			// gives x = 288+96-384 = 0 and y = 512-512 = 0.
			float scale = 1024f / Screen.height;
			float margin = (768f - Screen.width * scale) / 2f;
			x = tp.x * scale + margin - 384f;
			y = tp.y * scale - 512f;
		} else {
			// 画面外の無限遠の位置にすることで、フリックやタッチを無効にしてしまう
			x = -10000;
			y = -10000;
		}

		// =======敗北判定============
		if (step != BattleStep.Lose && step != BattleStep.LosePVP && step != BattleStep.Halt && bc.Work.Hp <= 0) {
			if (tutorial == null) {
				step = BattleStep.Lose;
				sstep = 0;
			} else {
				bc.Work.Hp = 1;
			}
		}

		// HP下のスタイル名バッジポップ演出
		if (styleBuffIconDelay > 0) {
			styleBuffIconDelay -= Time.deltaTime;
			if (styleBuffIconDelay <= 0 || (tutorial == null && !turnStart)) {
				styleBuffIconDelay = 0;
				BattlePlayer bp = bc.GetPlayerAtOrder(5);
				if (bp != null) {
                    int style1No = -1;
					int style2No = -1;
					if (bp.helper != 2) {
						if (bc.Work.param.players[bp.Param.Idx].Style1No != 0) {
							style1No = bc.Work.param.players[bp.Param.Idx].Style1No;
						}
						if (bc.Work.param.players[bp.Param.Idx].Style2No != 0) {
							style2No = bc.Work.param.players[bp.Param.Idx].Style2No;
						}
					}
                    foreach (BattlePlayer p in playerList) {
						p.SetStyleBuffIcon(true);

						if (p.helper != 2) {
							if (style1No == bc.Work.param.players[p.Param.Idx].Style1No
								|| style2No == bc.Work.param.players[p.Param.Idx].Style2No) {
								// Each non-helper-2 player that shares a back-row style gets a
								// self-destroying flame marker. It sits at the player's height-0
								// point, one unit in front of the player in z, at the player's
								// scale.
								SpriteStudio sp = SpriteStudio.Create("style_enemy.dss", "style_enemy_fire_", true, "SS");
								Vector2 pos = p.GetPosOfHeight(0);
								sp.gameObject.layer = 8;
								sp.transform.SetParent(players.transform, false);
								sp.transform.localPosition = new Vector3(pos.x, pos.y, p.transform.localPosition.z - 1);
								sp.SetScale(p.GetScale());
								sp.SetAutoDestroy(true);
							}
						}
					}

					foreach (BattleEnemy e in enemyList) {
						if (e.IsLive()) {
							e.SetStyleBuffIcon(true);
						}
					}
				}
			}
		}
		switch (step) {
		case BattleStep.Init:
			// クエスト戦闘前デモがあれば出す
			if (bc.GetBeforeDemo(out demofile, out demoname)) {
				PFSceneManager.Instance.LoadSceneAdditive("Demo");
				Demo.Demo.SetParam(demofile, demoname, Demo.Demo.DEMO_KIND.DEMO_KIND_BATTLE);
				step = BattleStep.BeforeDemo;
				nextStep = BattleStep.RoundDisp;
				sstep = 0;
			} else {
				// ステージ開始
				walkIn();
				step = BattleStep.RoundDisp;
				sstep = 0;
			}
			break;

		case BattleStep.BeforeDemo:
			if (Demo.Demo.IsEndDemo()) {
				Demo.Demo.OnClose();
				step = nextStep;
				walkIn();
				// On the last round the field music is stopped after the demo, and roundDisp then
				// starts the boss track.
				if( (bc.Work.RoundNo+1) == bc.numRound ) {
					StopBgm();
				}
			}
			break;

		case BattleStep.AfterDemo:
			if (Demo.Demo.IsEndDemo()) {
				Demo.Demo.OnClose();
				step = nextStep;
			}
			break;
		
		case BattleStep.RoundDisp:
			if (roundDisp()) {
				step = BattleStep.TurnStart;
			}
			break;

		case BattleStep.TurnStart:
			// ターン開始時処理

			bc.Work.SetActorBuff(bc);
			bc.Work.SaveTurn();
			bc.Work.Stats.SetTurnOfRound(bc.Work.RoundNo, bc.Work.TurnNo+1);

			// プレイヤー行動が回ってくるごとに増える番号
			actNo = 0;

			// 行動をリセットする
			foreach (BattlePlayer p in playerList) {
				if (p != null) {
					p.resetTurn();
				}
			}
			foreach (BattleEnemy e in enemyList) {
				if (e != null) {
					e.resetTurn( false );
				}
			}

			// バフをちょんちょんする
			bc.UpdateBuffs();

			// 全員スタンしているもしくは透明なら、強制的に封印状態(操作を禁止し、少し暗くする）をかける
			// 調整でこの条件で封印にするか決めて良い
			bool stunTurn = true;
			// Any player not stunned clears the flag, so style input is locked only when every
			// player is stunned.
			foreach (BattlePlayer p in playerList) {
				if (p.state != BattleActor.State.Stun) {
					stunTurn = false;
				}
			}
			if (stunTurn) {
				//封印ボタン
				bc.statusUI.SetTeamStyleInputDisable();
			} else {
				if (tutorial == null || tutorial.CanStyleChange()) {
					bc.statusUI.SetTeamStyleInputEnable();
				}
			}

			step = BattleStep.PlayerTurnStart;

			// もし、ドライブ一周めなら、ターンカウントは表示しない(専用のやつ出す
			if (bc.Work.FeverMode == 0) {
				fxTurn = makeFx("cutin_player_turn.dss", 0);

				// PVPのターンカウント、残り3ターン以下になったら、追加演出付き
				if (bc.IsPVP()) {
					int num = bc.Work.pvpParam.MaxTurn - bc.Work.TurnNo;
					if (num <= 3) {
						fxTurn2 = SpriteStudio.Create("cutin_player_turn.dss", "cutin_player_turn_count_a", true, "SS");
						fxTurn2.transform.Translate(0f, 190f, 0);
						fxTurn2.transform.SetParent(bc.transform, false);
						fxTurn2.gameObject.layer = 8;
						fxTurn2.SetUVOffset("count_", 150 - (num * 50), 0);
						fxTurn2.SetAutoDestroy(true);
					}
				}
			}
			SoundManager.Play("SE_BA_UI_TURN_PLAY", -1, 100, false, false);
			autoBattle.TurnStart();
			if(tutorial ) {
				tutorial.DoTutorial(step);
			}
			break;

		// プレイヤー行動
		case BattleStep.PlayerTurnStart:
			foreach(BattlePlayer player in playerList) {
				player.button.SetSpEnable(true);
			}
			// Opens the style-change and drive window. The first player action closes it again
			// through TurnAction.
			turnStart = true;

			// ドライブ中は残りドライブターンを減らす
			if (bc.Work.FeverMode > 0) {
				bool f = true;
				foreach (BattleEnemy e in enemyList) {
					if (e.IsLive()) {
						f = false;
					}
				}
				if (!f) {
					
					bc.Work.FeverMode--;

					if (bc.Work.FeverMode == 0) {
						// ドライブ終わっちゃったのでトランザム処理へ
						feverButtonMode = 0;
						bc.statusUI.SetFeverNormal();
						step = BattleStep.EnemyTurnStart;
						break;
					} else {
						fxDriveTurn = makeDriveTurn(bc.Work.FeverMode, 0);
					}
				}
			}

			// Re-enables buttons for players who can still act and clears uiDisabled, which
			// DoFever had set.
			EnableUI();

			// 使用済みの協力技をクリアする
			Cooperation.ClearUsedCoop();

			// 記録されていた行動をクリア
			if (bc.ActionQueue.Count > 0) {
				bc.ActionQueue.Clear();
			}

			// キル数
			bc.KillCount = 0;

			step = BattleStep.PlayerTurn;

			// ロックオン表示
			lockon.Show();
			break;

		case BattleStep.PlayerTurn:
			if (fxTurn != null && fxTurn.IsFinished()) {
				Destroy(fxTurn.gameObject);
				fxTurn = null;
			}

			// roundをまたがって残ると余計な問題を生む可能性あり
			if (rampage != null && rampage.IsFinished()) {
				Destroy(rampage.gameObject);
				rampage = null;
				EnableUI();
				bool f = true;
				foreach (BattleEnemy e in enemyList) {
					if (e.IsLive()) {
						f = false;
					}
				}
				if (f) {
					bc.Work.FeverMode++;
				} else {
					fxDriveTurn = makeDriveTurn(bc.Work.FeverMode, 0);
				}
			}

			// auto battle
			if (autoBattle.IsAuto()) {
				autoBattle.DoAuto();
			}			

			// The loop stops at the first player that is not stunned. A Reorder state is therefore
			// noticed only when that first non-stunned player is the one reordering.
			bool skipPlayerTurn = true;	// プレイヤーターンスキップンフラグ
			bool reordered = false;
			foreach (BattlePlayer p in playerList) {
				if( p.state == BattleActor.State.Reorder ) {
					reordered = true;
				}
				if (p.state != BattleActor.State.Stun) {
					skipPlayerTurn = false;
					break;
				}
			}
			if (reordered) {
				// 入れ替わった時のみ
				positionCircle.StartInAnimation();
			}
			// Team style and drive input are read only while the turn's action window is open and
			// the UI is enabled, or while the tutorial waits on the status UI.
			if ((turnStart && !uiDisabled) || (tutorial != null && tutorial.IsWaitStatusUI())) {
				// チームスタイル入れ替え検出
				int newStyle = bc.statusUI.GetCurrentTeamStyleIndex();
				if (oldStyle != newStyle) {
					// Each table maps a player's current order to its new order, and two is the
					// inverse of one. A one-step forward change, (old+1) % 6 == new (for example 5
					// → 0), uses one, so order 0 moves to 3. Any other change uses two, so order 0
					// moves to 1. Going forward and then back returns every player to where it
					// started.
					int[] one = { 3, 0, 1, 4, 5, 2, }; // 前列移動
					int[] two = { 1, 2, 5, 0, 3, 4, }; // 後列移動
					foreach (BattlePlayer p in playerList) {
						BattleParam.PlayerTeam player = bc.Work.param.players[p.Param.Idx];
						int order = p.Param.Order;
						if ((oldStyle + 1) % 6 == newStyle) {
							p.SetReorder(one[order]);
							p.button.SetReorder(one[order]);
							p.button.ChangeStyle(player, order, one[order]);
						} else {
							p.SetReorder(two[order]);
							p.button.SetReorder(two[order]);
							p.button.ChangeStyle(player, order, two[order]);
						}
					}
					Debug.Log("old:" + oldStyle + " new:" + newStyle);
					oldStyle = newStyle;
					setStyleBuff();
					
					// Starts the badge countdown handled near the top of Update.
					styleBuffIconDelay = 0.7f;
				}

				// ドライブタップ位置
				if (bc.Work.FeverMode == 0) {
									
					bool fv = true;
					foreach (BattlePlayer bp in playerList) {
						if (bp.GetTension() < 100) {
							fv = false;
						}
					}

					// ボタン演出変更
					if (fv) {
						SpriteStudio ss = bc.statusUI.GetFeverActiveSpriteStudio();
						if (ss.CheckTouch("text")) {
							if (DoFever()) {
								feverButtonMode = 2;
							} else {
								feverButtonMode = 1;
							}
						} else {
							feverButtonMode = 1;
						}
					} else {
						feverButtonMode = 0;
					}
				}
			}
			else {
				// Outside the input window a ready button (1) falls back to normal, while a
				// running drive (2) is kept.
				if (feverButtonMode == 1) {
					feverButtonMode = 0;
				}
			}

			// ロックオン
			if (bc.GetGameCamera().state != GameCamera.State.StateNone || rampage != null || uiDisabled) {
				lockon.Hide();
				
			} else {
				lockon.Show();
				if (tutorial == null || tutorial.CanLockon()) {
					if (lockon.CheckLockon(bc, x, y)) {
						bc.statusUI.SetAutomaticDisable();
					}
				}
			}

			// 描画系
			if (feverButtonMode != feverButtonModeUI) {
				feverButtonModeUI = feverButtonMode;
				switch (feverButtonModeUI) {
				case -1:
				default:
					bc.statusUI.SetFeverNon();
					break;
				case 0:
					bc.statusUI.SetFeverNormal();
					break;
				case 1:
					bc.statusUI.SetFeverActive();
					break;
				case 2:
					bc.statusUI.SetFeverNow();
					break;
				}
			}

			// SPフリック(SP攻撃確定)
			if (!autoBattle.IsAuto() && spFlick.IsActive()) {
				BattlePlayer bp = spFlick.GetBp();
				if (bp != null) {
					bp.checkGuide(x, y);
				}
				spFlick.Check(x, y);
			} else {
				if (bc.KillCount > 0) {
					bc.Work.Stats.KillCount(bc.KillCount);
				}
				bc.KillCount = 0;
				bool isEnd = true;
				if (tutorial) {
					if (tutorial.IsWaitNavi()) {
						isEnd = false;
					}
				}
				foreach (BattlePlayer player in playerList) {
					if (player != null) {
						// The third Pressed argument enables the SP press. It is true during the
						// action window, for the player the tutorial is waiting on, or whenever
						// the tutorial forbids focused attacks. It is ignored while a flick is
						// already open.
						bool button = turnStart;
						if (tutorial) {
							if (tutorial.IsWaitSpAttack(player.Param.Idx)) {
								button = true;
							}
						}
						if( ! CanFire() ) {
							button = true;
						}
						if (player.Pressed(x, y, button && !spFlick.IsActive())) {
							spFlick.Show(player);
						}
						if (! player.IsActEnd()) {
							isEnd = false;
						}
						// The first acted player that is neither stunned nor reordering calls
						// TurnAction. That call clears turnStart, so it happens once per turn.
						if (turnStart) {
							if (player.IsActed()) {
								if (player.state != BattleActor.State.Stun && player.state != BattleActor.State.Reorder) {
									if (tutorial == null) {
										TurnAction();
									} else {
										if (! tutorial.IsWaitStatusUI()) {
											TurnAction();
										}
									}
								}
							}
						}
					}
				}

				// 協力技キューが空でない限りStep移行しない、ボタンが押せなくても良いようにここに置く
				if (bc.CooperationQueue.Count > 0) {
					if (! checkRoundClear()) {
						step = BattleStep.PlayerCoop;
						coopStep = 0;
					}
				} else {
					// ラウンドクリア状態でなく、押されたキャラのEffectが残っていなくて、協力技実行中でなければ次へ
					if (!checkRoundClear() && isEnd && RecoverItem.IsEmpty() && fxTurn == null) {
						// トランザム実行中かどうか
						if (bc.Work.FeverMode != 0) {
							actNo = 0;
							foreach (BattlePlayer p in playerList) {
								if (p != null) {
									p.resetTurn();
								}
							}
							autoBattle.TurnStart();
							step = BattleStep.PlayerTurnStart;
						}
						else {
							// 生存中の敵はここで初めて行動決定しないと
							// 攻撃キャラが死んだ時に攻撃対象が未決定状態で行動したりする
							bool flag = true;
							foreach (BattleEnemy e in enemyList) {
								if (e.IsLive()) {
									flag = false;
									break;
								}
							}
							// If no enemy is alive, the step is not changed here, and a later
							// checkRoundClear call is left to end the round.
							if (!flag) {
								if (turnStart) {
									turnStart = false;
									bc.statusUI.SetTeamStyleInputDisable();
									foreach (BattlePlayer player in playerList) {
										player.button.SetSpEnable(false);
									}
								}
								foreach (BattleEnemy e in enemyList) {
									if (e != null && e.IsLive()) {
										e.resetTurn( true );
										EnemyAI.ThinkAction(e);
									}
								}
								Cooperation.ClearUsedCoop();
								
								step = BattleStep.EnemyTurnStart;
							}
						}
					}
				}
			}
			break;

		case BattleStep.PlayerCoop:
			lockon.Hide();

			// ターン系演出制御
			if (fxTurn != null && fxTurn.IsFinished()) {
				Destroy(fxTurn.gameObject);
				fxTurn = null;
			}
			
			// 協力入力は無視してプレイヤーのアニメーションを行わせる
			foreach (BattlePlayer player in playerList) {
				if (player != null) {
					player.Pressed(x, y, false);
				}
			}

			// 協力技をチェック、ONになっているボタンがあったら処理する
			if (playerCoop()) {
				// 発動が完了していたらプレイヤーアクションに戻す
				step = BattleStep.PlayerTurn;
			}
			break;

		case BattleStep.EnemyTurnStart:
			// チュートリアルチェック
			if(tutorial != null) {
				// The tutorial can hold the battle before the enemy turn; this case repeats every
				// frame until it releases.
				if(tutorial.WaitBeforeEnemyTurn() ) {
					break;
				}
			}

			step = BattleStep.EnemyTurn;
			fxTurn = makeFx("cutin_enemy_turn.dss", 0);
			SoundManager.Play("SE_BA_UI_TURN_ENEMY", -1, 100, false, false);
			lockon.Hide();
			break;
		case BattleStep.EnemyTurn:
			// The enemy AI starts its turn only after the enemy cut-in has finished and been
			// destroyed. From then on each enemy's DoAction is called every frame until all report
			// IsActEnd.
			if (fxTurn != null) {
				if (fxTurn.IsFinished()) {
					Destroy(fxTurn.gameObject);
					fxTurn = null;
					enemies.GetComponent<EnemyAI>().TurnStart();
				}
			} else {
				bool isEnd = true;

				// チュートリアルチェック
				if( tutorial != null ) {
					if( tutorial.IsWaitNavi() ) {
						isEnd = false;
					}
				}

				foreach (BattleEnemy action in enemyList) {
					if (action != null) {
						action.DoAction();
						if (! action.IsActEnd()) {
							isEnd = false;
						}
					}
				}
				// The turn number advances after the enemy turn. In PVP, reaching MaxTurn is a
				// loss: with MaxTurn 10, the tenth enemy turn raises TurnNo to 10 and the battle
				// ends in LosePVP.
				if (isEnd && RecoverItem.IsEmpty()) {
					bc.Work.TurnNo++;
					step = BattleStep.TurnStart;
					if (bc.IsPVP() && bc.Work.TurnNo >= bc.Work.pvpParam.MaxTurn) {
						// PVPターン数オーバーで負け
						fxFinish = makeWinLose(false);
						step = BattleStep.LosePVP; // 勝手に負け演出して離脱
						timer = 0;
					}
				}
				
				// どういうわけか、ターンの最後にラウンドクリア判定できないことがあったので
				// ここでもチェックしておく(未計測のバグとして
				checkRoundClear();
			}
			break;

		case BattleStep.ClearWait:
			// Players keep animating through PressedNoAction, but SP input is closed.
			spFlick.Hide();
			foreach (BattlePlayer player in playerList) {
				if(player != null) {
					player.PressedNoAction(x, y);
				}
			}

			if (fxFinish != null && fxFinish.IsFinished()) {
				Destroy(fxFinish.gameObject);
				fxFinish = null;
			}
			// Waits for the camera to settle before checking the players.
			if (bc.GetGameCamera().state != GameCamera.State.StateNone) {
				break;
			}
			
			// キャラクター出力完了待ち
			bool waitChara = fxFinish != null;
			foreach (BattlePlayer player in playerList) {
				if (player != null) {
					if (player.state != BattleActor.State.Idle) {
						waitChara = true;
					}
					// A player in the AttackSP state or above is not waited for. The state enum's
					// order matters for this check.
					if (player.state >= BattleActor.State.AttackSP) {
						waitChara = false;
					}
				}
			}
			if (waitChara) {
				break;
			}
			bc.statusUI.SetAutomaticDisable();

			// 行動してなかったプレイヤーのSP回復と描画
			foreach (BattlePlayer player in playerList) {
				if (!player.IsActed()) {
					int idx = player.Param.Idx;
					if (bc.Work.pWork[idx].SpCount > 0) {
						bc.Work.pWork[idx].SpCount -= 1;
					}
					player.button.SetSpCount(bc.Work.pWork[idx].SpCount, false);
					player.button.SetEnable(false);
				}
			}

			// ラウンド終了演出が終わったら、ラウンド終了不意
			// クエスト戦闘後デモが指定されていたら出す
			if (bc.GetAfterDemo(out demofile, out demoname)) {
				PFSceneManager.Instance.LoadSceneAdditive("Demo");
				Demo.Demo.SetParam(demofile, demoname, Demo.Demo.DEMO_KIND.DEMO_KIND_BATTLE);
				step = BattleStep.AfterDemo;
				nextStep = BattleStep.NextRound;
			} else {
				// 次へ行きます。
				step = BattleStep.NextRound;
			}
			break;

		case BattleStep.NextRound:
			// Halt is set first, so this case runs only once. With exit type 2, the next round's
			// master row is looked up by quest number and index RoundNo+1. An EntryType of 4 there
			// finishes with 1, otherwise with 0. The last round also finishes with 0.
			step = BattleStep.Halt;
			if (bc.GetExitType() == 2) {
				// 次へ
				int exitType = 0;
				if (bc.Work.RoundNo + 1 < bc.numRound)  {
					Master master = PRIROVEL.Engine.SingletonBehaviour<Master>.Instance;
					RoundEntity roundMaster = master.FindEntity<RoundEntity>();
					string condition = "questNo==" + bc.Work.param.QuestNo;
					List<RoundDetail> details = roundMaster.FindCollection(condition);
					
					// 次のラウンドは割り込み戦闘かどうか
					if (details[bc.Work.RoundNo+1].EntryType == 4) {
						exitType = 1;
					}
				}
				bc.Finish(exitType);
			} else {
				// For any other exit type the players walk out and the battle finishes with 1.
				foreach (BattlePlayer player in playerList) {
					if (player != null) {
						player.setWalkOut();
					}
				}
				bc.Finish(1);
			}
			break;

		case BattleStep.Halt:
			break;

		case BattleStep.Lose:
			// The defeat starts only once no enemy is mid-attack. In a quest, HP is pinned to 0
			// and the turn is saved so that a continue can resume from this state.
			if (sstep == 0) {
				List<BattleEnemy> eList = bc.GetEnemyList();
				bool flag = false;
				foreach (BattleEnemy e in eList) {
					if (e.state == BattleActor.State.Attack || e.state == BattleActor.State.AttackSP) {
						flag = true;
					}
				}
				if (!flag) {
					List<BattlePlayer> pList = bc.GetPlayerList();
					foreach (BattlePlayer player in pList) {
						player.ChangePose(BattleActor.Motion.Lose);
						player.state = BattleActor.State.Lose;
					}
					SoundManager.Play("SE_BA_TAORE", -1, 100, false, false);
					StopBgm();
					timer = 0;
					sstep++;
					if (bc.IsPVP() == false) {
						bc.Work.Hp = 0;
						// CanContinue
						bc.Work.SetActorBuff(bc);
						bc.Work.SaveTurn();
					}
				}
			} else if (sstep == 1) {
				timer += Time.deltaTime;
				List<BattleEnemy> eList = bc.GetEnemyList();
				bool flag = false;
				foreach (BattleEnemy e in eList) {
					if (! e.IsActEnd() && e.state != BattleActor.State.Idle) {
						flag = true;
					}
				}
				// At least 2 s must pass and every enemy must be done before the lose effect
				// plays. PVP then goes to LosePVP, and a quest goes on to wait for the effect.
				if (!flag && timer > 2.0f) {
					if (! bc.IsPVP()) {
						SoundManager.Play("BGM_JINGLE_02", -1, 100, false, false);
					}
					SoundManager.Play("SE_UI_YOU_LOSE", -1, 100, false, false);
					fxFinish = makeWinLose(false);

					// PVPは勝利負けだけで終わり
					if (bc.IsPVP()) {
						step = BattleStep.LosePVP;
					} else {
						sstep++;
					}
				}
			} else if (sstep == 2) {
				// ラウンドクリア演出が終わったら、ラウンド終了不意
				if (fxFinish.IsFinished()) {
					sstep++;
				}
			} else {
				// 継続ダイアログ
				ContinueReconfirmationPopup.ShowContinue(bc.Work,
					// enabled
					() => {
						EnableInteraction(true);
					},
					// disabled // やめる
					() => {
						bc.Retire();
					},
					// ok
					() => {
						if (fxFinish != null) {
							Destroy(fxFinish.gameObject);
						}
						fxFinish = null;
						DoContinue();
						EnableInteraction(false);
					}
				);
				step = BattleStep.Halt;
			}
			break;

		case BattleStep.LosePVP:
			// 3秒待って画面遷移
			timer += Time.deltaTime;
			// After more than 3 s the result effect is removed and the controller retires the
			// battle.
			if (timer > 3.0f) {
				if (fxFinish != null) {
					Destroy(fxFinish.gameObject);
				}
				fxFinish = null;
				bc.Retire();

				step = BattleStep.Halt;
			}
			break;
		}
	}

	public void DoContinue() {
		// Restores full HP, clears queued actions, stuns, damage-over-time and SP jamming, and
		// removes turn or round debuffs. It then starts a new turn. In a quest the turn is saved
		// after TurnNo is raised, so a resume starts after the continue.
		Fade fade = Fade.Create(Fade.Type.WhiteIn, 1.5f, 0f, 1f);
		fade.SetAutoDestroy(true);

		// HPを全快
		bc.Work.Hp = bc.Work.MaxHp;
		
		// 行動キューから削除
		bc.ActionQueue.Clear();
		
		// キャラクター絡み全快
		foreach (BattlePlayer p in bc.GetPlayerList()) {
			p.CureStun();
			p.CureDot();
			p.CureJammingSpAttack();
			p.resetTurn();
		}
		
		// TurnまたはRound用デバフを消す
		bc.RemoveBuffByTarget(false);

		// UI更新
		bc.statusUI.SetCurrentHp(bc.Work.Hp);

		// コンティニュー回数カウントアップ
		bc.Work.Stats.Continue();

		// ターンをまたいで終わること（PlayerWork.Stun, PlayerWork.Dotなど
		// を煽る可能性があるパラメータは事前にリセットする必要がある
		bc.Work.TurnNo++;
		bc.statusUI.SetAutomaticDisable();
		if( ! bc.IsPVP() ) {
			bc.Work.SetActorBuff(bc);
			bc.Work.SaveTurn();
		}

		step = BattleStep.TurnStart;

		// バトルのBGM再開
        playBgm();
	}

	// ドライブ発動
	public bool DoFever() {
		// Refused during a drive or while an SP flick is open.
		if (bc.Work.FeverMode != 0) {
			return false;
		}

		if (spFlick.IsActive()) {
			return false;
		}

		if (! turnStart || uiDisabled) {
			if (tutorial) {
				if (! tutorial.IsWaitStatusUI())
					return false;
			}
		}

		// 行動できるメンバーは誰かいる？
		bool f = true;

		// 全メンバーのテンションが100%であること
		bool f2 = true;
		// f2 needs every player's tension at 100 or more. f stays true only if every player is
		// stunned, which refuses the drive. An empty player list also leaves f true.
		foreach (BattlePlayer p in playerList) {
			if (p.GetTension() < 100) {
				f2 = false;
			}
			if (p.state != BattleActor.State.Stun) {
				f = false;
			}
		}
		if (!f2) {
			return false;
		}
		if (f)
			return false;

		// ドライブ演出生成
		rampage = Rampage.Create(bc);
		bc.Work.Stats.Fever();
		bc.Work.FeverMode = 3;
		DisableUI();

		feverButtonMode = 2; // ボタン演出変更
		// テンション減らす
		foreach (BattlePlayer p in playerList) {
			// Activating the drive spends every player's full tension, both in the work data and
			// on the buttons.
			bc.Work.pWork[p.Param.Idx].Tension = 0;
			p.button.SetTension(0);
		}
		return true;
	}

	private void checkWalkIn() {
		// Entry type 1 or 3, or PVP, hides players; entry type 2 or 3 hides enemies. walkIn later
		// reactivates the same sets, and in PVP it also walks the enemies in.
		if (bc.GetEntryType() == 1 || bc.GetEntryType() == 3 || bc.IsPVP()) {
			// 味方、歩き完了まで非表示にする
			foreach (BattlePlayer p in playerList) {
				p.gameObject.SetActive(false);
			}
		}
		if (bc.GetEntryType() == 2 || bc.GetEntryType() == 3) {
			// 敵
			foreach (BattleEnemy e in enemyList) {
				e.gameObject.SetActive(false);
			}
		}
	}

	// 画面内歩き演出
	private void walkIn() {
		if (bc.GetEntryType() == 1 || bc.GetEntryType() == 3 || bc.IsPVP()) {
			// 途中参加、後から出てくるように見せる
			foreach (BattlePlayer p in playerList) {
				p.gameObject.SetActive(true);
				p.setWalkIn();
			}
		} else {
			// レアリティ表示をここに入れる
			Master master = PRIROVEL.Engine.SingletonBehaviour<Master>.Instance;

			// Outside a player walk-in, a rarity icon is made for each actor from its card's
			// master data instead.
			foreach (BattleActor ba in bc.GetActorList(false)) {
				CardDetail detail = master.FindEntity<CardEntity>().Find(ba.Param.CardNo);

				RarityIcon.Create(ba, detail.RareNo);
			}
		}

		if (bc.GetEntryType() == 2 || bc.GetEntryType() == 3 || bc.IsPVP()) {
			// 敵
			foreach (BattleEnemy e in enemyList) {
				e.gameObject.SetActive(true);
				e.setWalkIn();
			}
		}
	}

	private bool roundDisp() {
		// Returns true once the round display has finished. Update calls it every frame and
		// advances sstep across frames: 0 creates the effect, 1 waits for it, 2 waits for the area
		// effect, 3 waits for PVP enemies to go idle, and 4 is done.
		switch (sstep) {
		// 各種表示物は素材名がBattle.csと一緒なのでなく、ベース演出(sequence_battle_round.dss)に統合
		case 0:
			if (bc.IsPVP()) {
				AsyncPVPParam.TeamInfo my = bc.Work.pvpParam.MyTeam;
				AsyncPVPParam.TeamInfo enemy = bc.Work.pvpParam.EnemyTeam;

				fxPvp = PvpVsEffect.Create(bc.pSprite, my.Title, PlayerParameterCache.GetPlayerName(), bc.eSprite, enemy.Title, bc.Work.pvpParam.Name);
				bc.statusUI.SetTeamStyleNameBalloonVisible(false);
				SoundManager.Play("SE_BA_VS_UI_START", -1, 100, false, false);
			} else if ((bc.Work.RoundNo+1) == bc.numRound ){
				fxRound = makeFx("sequence_boss_appear.dss", 400);
				playBgm();
			} else {
				fxRound = makeFx("sequence_battle_round.dss", 400);
				fxRound.transform.localPosition = new Vector3(0, 0, 400);
				// Digits are picked by UV offsets of 70 per number. Round 2 of 3 gives nownum 140
				// and totalnum 210.
				fxRound.SetUVOffset("nownum_x", 70 * (bc.Work.RoundNo+1),0);
				fxRound.SetUVOffset("totalnum_x", 70 * bc.numRound,0);
			}

			bc.statusUI.SetCurrentRound(bc.Work.RoundNo + 1);
			sstep++;
			break;

		case 1:
			if (bc.IsPVP()) {
				// The random waits are reapplied on every frame while the VS effect plays, not
				// once.
				foreach (BattlePlayer p in bc.GetPlayerList()) {
					p.SetRandomWait(0.1f);
				}
				foreach (BattleEnemy e in bc.GetEnemyList()) {
					e.SetRandomWait(2f);
				}

				if (! fxPvp.IsFinished()) {
					break;
				}
				Destroy(fxPvp.gameObject);
				playBgm("BGM_BATTLE_03");
                bc.PlayEnvironmentSe();
				bc.statusUI.SetTeamStyleNameBalloonVisible(true);
			} else {
				if(! fxRound.IsFinished()) {
					break;
				}
				Destroy(fxRound.gameObject);
			}

			// The area ability effect plays only at the start of the first round, and only when
			// the ability is active.
			if (bc.Work.RoundNo == 0 && bc.areaAbility.IsActive(bc)) {
				// 最初のラウンド開始時にエリア効果発動演出
				fxArea = makeFx("area_ability.dss", 400);
				SoundManager.Play("SE_BA_UI_001", -1, 100, false, false);
				sstep = 2;
			} else {
				if (bc.IsPVP()) {
					sstep = 3; // 敵さんの登場完了待ち
				} else {
					sstep = 4;
				}
			}

			break;

		case 2:
			if (fxArea.IsFinished()) {
				Destroy(fxArea.gameObject);
				if (bc.IsPVP()) {
					sstep = 3; // 敵さんの登場完了待ち
				} else {
					sstep = 4;
				}
			}
			break;

		case 3:
			// PVPの敵が自己紹介を終えるのまったり待つ
			foreach (BattleEnemy e in bc.GetEnemyList()) {
				if (e.state != BattleActor.State.Idle) {
					return false;
				}
			}
			return true;

		case 4:
			return true;
		}
		return false;
	}

	// ラウンドクリア判定
	private bool checkRoundClear() {
		// チュートリアルでナビ待ちの時は常にfalse
		if (tutorial != null && tutorial.IsWaitNavi()) {
			return false;
		}
		if( ! RecoverItem.IsEmpty() ) {
			return false;
		}

		bool isDead = true;
		foreach (BattleEnemy e in enemyList) {
			if (e.IsLive()) {
				isDead = false;
			}
		}

		// If no enemy is live but not all are dead for more than 5 s of accumulated frame time,
		// every enemy is sent a zero-damage hit. The timer is then parked at -999, so this cannot
		// fire again until a live enemy resets it to 0.
		if (isDead) {
			// エネミーが消えてんのにバトルが終わっちゃってないならなんかおかしい
			// ウォッチドッグ
			watchDogTimer += Time.deltaTime;
			if (watchDogTimer > 5) {
				foreach (BattleEnemy e in enemyList) {
					e.Damage(0, true, false);
				}
				watchDogTimer = -999;
				Debug.LogWarning("watch dog fire!");
			}
		} else {
			watchDogTimer = 0;
		}

		// IsDead is checked separately from IsLive, so an enemy that is down but not yet finished
		// dying holds off the clear.
		foreach (BattleEnemy e in enemyList) {
			if (! e.IsDead()) {
				return false;
			}
		}
		watchDogTimer = -999;

		// 最終ウェーブのみクリア演出
		if( (bc.Work.RoundNo+1) == bc.numRound ) {
			fxFinish = makeWinLose(true);
			// クリア演出SE
			SoundManager.Play("SE_BA_UI_CLEAR", -1, 100, false, false);
		}

		bc.statusUI.SetTeamStyleInputDisable();
		// A drive on its last turn (FeverMode 1) is ended at a clear, with all tension reset and
		// the button set back to normal.
		if (bc.Work.FeverMode == 1) {
			// ボタン演出変更
			bc.Work.FeverMode = 0;

			// テンション操作
			foreach (BattlePlayer p in playerList) {
				bc.Work.pWork[p.Param.Idx].Tension = 0;
				p.button.SetTension(0);
			}

			feverButtonMode = 0;
			bc.statusUI.SetFeverNormal();
		}

		// Callers in PlayerTurn and EnemyTurn rely on this step change as a side effect.
		step = BattleStep.ClearWait;
		return true;
	}

	// テンション積み上げを行った時の、保留テンションボーナスの取り出し
	public int getTensionBonus() {
		// インクリメントを兼ねる
		int n = bc.GetLiveActorNum(false);
		if (n <= 0 || n > 6) {
			return 0;
		}
		return BattleDefaults.tensionBonus[n - 1][actNo++];
	}

	// プレイヤーの協力発動時の処理
	private bool playerCoop() {
		// Runs one step per frame: case 0 resets the chain counters, case 1 takes the next queued
		// cooperation and starts its effect, and case 2 waits for that effect and returns to case
		// 1. It returns true when the chain ends.
		switch (coopStep) {
		case 0:
			// 協力発動カウント
			coopNo = 0;

			// チェイン数カウントリセット
			chainCount = 0;
			maxChainCountInTurn = 0;
			coopStep++;
			break;

		case 1:
			// キューを更新
			if (bc.CooperationQueue.Count == 0) {
				// 新しい連撃が発生していないか確認
				while (true) {
					List<Cooperation.Result> list = Cooperation.Check(bc);
					if (list != null && list.Count > 0) {
						foreach (Cooperation.Result r in list) {
							bc.CooperationQueue.Enqueue(r);
						}
					} else {
						break;
					}
				}

				// まだ発動していない協力技がなければ終了
				if (bc.CooperationQueue.Count == 0) {
					// With nothing left, the chain ends: players close cooperation, every enemy's
					// reserved damage is released, and the longest chain of this turn goes to the
					// stats.
					foreach (BattlePlayer player in playerList) {
						player.CooperationEnd();
					}

					// 予約ダメージされていた敵を解放する
					foreach (BattleEnemy e in enemyList) {
						if (e != null) {
							e.ReservedDamage = 0;
						}
					}

					bc.Work.Stats.Combo(maxChainCountInTurn);
					return true;
				}

				// 連鎖へ
				foreach (BattlePlayer player in playerList) {
					player.Pause( false );
				}
			}

			// 協力技のデータを受け取りペンディング表示開始
			Cooperation.Result result = bc.CooperationQueue.Dequeue();

			// 前回のチェインでメインエフェクトを再生しているか？
			if (result.CoopNo != coopNo) {
				coopNo = result.CoopNo;
			}

			// 発動する協力技のデータを保存
			CoopResult = result;

			// +チェイン？
			chainCount++;
			CoopResult.ChainCount = chainCount;
			coopLine.KeepAlive(CoopResult.ActorNo);

			if (chainCount > maxChainCountInTurn) {
				maxChainCountInTurn = chainCount;
			}

			// 攻撃系の場合、対象が残っている？ならばターゲットを切り替える
			if (CoopResult.NumAttacker > 0) {
				// An attack whose target is unset (negative) or already at 0 HP is redirected by
				// the player AI. If no target remains, the queue is drained and the chain ends as
				// if it were empty.
				if (CoopResult.AttackTarget < 0 || enemyList[CoopResult.AttackTarget].Hp <= 0) {
					// ターゲット切り替え
					CoopResult.AttackTarget = players.GetComponent<PlayerAI>().SelectTarget();
					if (CoopResult.AttackTarget < 0) {
						// ターン終了処理
						while (bc.CooperationQueue.Count > 0) {
							bc.CooperationQueue.Dequeue();
						}
						foreach (BattlePlayer player in playerList) {
							if (player != null) {
								player.CooperationEnd();
							}
						}
						bc.Work.Stats.Combo(maxChainCountInTurn);
						return true;
					}
				}
			}

			// もらったデータをもとにペンディング演出開始
			coopEffect = CoopEffect.Create(bc);
			bc.Work.Stats.Coop(CoopResult.ActorNo.Count);

			// 次のステップへ
			coopStep++;
			break;

		case 2:
			// 演出終了したらStep1へ戻して協力技のチェックからやり直し
			coopLine.KeepAlive(CoopResult.ActorNo);
			if (coopEffect.IsFinished()) {
				coopStep = 1;
				Destroy(coopEffect.gameObject);
			}
			break;
		}

		// 継続
		return false;
	}

	// 指定インデックスのボタンの座標を返す
	public Vector2 GetButtonPosByIdx(int idx) {
		// Indexes by slot, since buttonList has one entry per slot.
		return new Vector2(buttonList[idx].transform.position.x, buttonList[idx].transform.position.y);
	}

	// 指定プレイヤー番号の座標を返す
	public Vector2 GetButtonPosByNo(int no) {
		// Indexes playerList, which skips empty slots, so no is a list position rather than a
		// slot. Out-of-range values return the zero vector.
		if (no >= playerList.Count) {
			return Vector2.zero;
		}
		return new Vector2(playerList[no].button.transform.position.x, playerList[no].button.transform.position.y);
	}

	// 協力ライン追加とか
	public void SetCoopLine(int idx) {
		coopLine.SetLine(idx);
	}

	// 協力ラインの演出を光らせるか光らせないか
	public void GlowCoopLine(bool f) {
		// Uses the cooperation most recently taken by playerCoop, so it needs CoopResult to be set
		// first.
		coopLine.Glow(CoopResult.ActorNo.ToArray(), f);
	}

	// じょいんちぇいん（小文字ならju)
	public void SetChainFx(int order, bool f) {
		// Only the first button whose current order matches is changed.
		for (int i = 0; i < 6; i++) {
			if (buttonList[i].GetOrder() == order) {
				buttonList[i].SetChain(f);
				break;
			}
		}
	}
	// チームスタイルのデバフ

	// デバフの呼び子
	private void addInvokedBuff(BuffDebuff.Buff buff, bool isEnemy, bool pvp, int lv) {
		// Power holds the style buff group and EffectValue1 the character number. Only the first
		// actor with that character number receives the buffs, and no buffs are added when none
		// matches. For PVP, Caster is set to 1.
		if (isEnemy) {
			foreach (BattleEnemy ba in enemyList) {
				if (ba.Param.CharaNo == buff.EffectValue1) {
					int group = (int)buff.Power;
					BuffDebuff.Buff[] list = BuffDebuff.MakeBuffFromStyle(group, lv);
					foreach (BuffDebuff.Buff b in list) {
						if (pvp) {
							b.Caster = 1;
						}
						bc.AddBuff(b);
					}
					break;
				}
			}
		} else {
			foreach (BattlePlayer ba in playerList) {
				if (ba.Param.CharaNo == buff.EffectValue1) {
					int group = (int)buff.Power;
					BuffDebuff.Buff[] list = BuffDebuff.MakeBuffFromStyle(group, lv);
					foreach (BuffDebuff.Buff b in list) {
						if (pvp) {
							b.Caster = 1;
						}
						bc.AddBuff(b);
					}
					break;
				}
			}
		}
	}

	// スタイルのバフ、デブフ変更
	public void setStyleBuff() {
		// Style buffs from source 0 are removed first, so repeated calls after each style change
		// replace rather than stack.
		bc.RemoveBuffBySource(BuffDebuff.BuffSource.Style, 0);

		// スタイルまわり作成
		BattlePlayer bp = bc.GetPlayerAtOrder(5);
		if (bp == null) {
			return;
		}
		if( bp.helper == 2 ) {
			return;
		}

		// UIは後列のスタイル
		int style1 = bc.Work.param.players[bp.Param.Idx].Style1No;
		int style2 = bc.Work.param.players[bp.Param.Idx].Style2No;

		// シンパ人数
		int num1 = 0;
		int num2 = 0;
		// Each count is the sum of the style levels of every slot sharing that style, the back row
		// included. For example, a back row with Style1 7 at Lv 2 plus two more slots with Style1
		// 7 at Lv 1 gives num1 = 4.
		for (int i = 0; i < 6; i++) {
			if (style1 == bc.Work.param.players[i].Style1No) {
				num1 += bc.Work.param.players[i].Style1Lv;
			}
			if (style2 == bc.Work.param.players[i].Style2No) {
				num2 += bc.Work.param.players[i].Style2Lv;
			}
		}
		
		Master master = PRIROVEL.Engine.SingletonBehaviour<Master>.Instance;

		// バフ・デバフを付与する
		int group;
		if (style1 != 0) {
			group = master.FindEntity<CharaStyleEntity>().Find(style1).StyleBuffGroupNo;
			BuffDebuff.Buff[] buffs = BuffDebuff.MakeBuffFromStyle(group, num1);
			foreach (BuffDebuff.Buff buff in buffs) {
				// Invoke buffs are not added directly: addInvokedBuff turns them into style buffs
				// on a matching actor. Every other buff is added as is.
				if (buff.BuffId == BuffDebuff.BuffId.InvokeBuffEnemy) {
					addInvokedBuff(buff, true, false, num1);
				} else if (buff.BuffId == BuffDebuff.BuffId.InvokeBuffFriend) {
					addInvokedBuff(buff, false, false, num1);
				} else {
					bc.AddBuff(buff);
				}
				Debug.Log("style buff1:" + buff.BuffId + " (" + buff.Power + ")");
			}
		} else {
			Debug.Log("style buff1: none");
		}

		if (style2 != 0) {
			group = master.FindEntity<CharaStyleEntity>().Find(style2).StyleBuffGroupNo;
			BuffDebuff.Buff[] buffs = BuffDebuff.MakeBuffFromStyle(group, num2);
			foreach (BuffDebuff.Buff buff in buffs) {
				if (buff.BuffId == BuffDebuff.BuffId.InvokeBuffEnemy) {
					addInvokedBuff(buff, true, false, num2);
				} else if (buff.BuffId == BuffDebuff.BuffId.InvokeBuffFriend) {
					addInvokedBuff(buff, false, false, num2);
				} else {
					bc.AddBuff(buff);
				}
				Debug.Log("style buff2:" + buff.BuffId + " (" + buff.Power + ")");
			}
		} else {
			Debug.Log("style buff2: none");
		}
	}

	// PVP用
	public void setStyleBuffEnemy() {
		// バフを再構成する
		if (!bc.IsPVP()) {
			return;
		}
		// Only PVP enemies have team styles. This works like setStyleBuff but uses source 1 and
		// the opponent's slot data, and it marks plain buffs with Caster 1.
		bc.RemoveBuffBySource(BuffDebuff.BuffSource.Style, 1);

		// スタイルまわり作成
		BattleEnemy be = bc.GetEnemyAtOrder(5);
		if (be == null) {
			return;
		}

		// UIは後列のスタイル
		int style1 = bc.Work.pvpParam.Enemies[be.Param.Idx].Style1No;
		int style2 = bc.Work.pvpParam.Enemies[be.Param.Idx].Style2No;

		// シンパ人数
		int num1 = 0;
		int num2 = 0;
		for (int i = 0; i < 6; i++) {
			if (style1 == bc.Work.pvpParam.Enemies[i].Style1No) {
				num1 += bc.Work.pvpParam.Enemies[i].Style1Lv;
			}
			if (style2 == bc.Work.pvpParam.Enemies[i].Style2No) {
				num2 += bc.Work.pvpParam.Enemies[i].Style2Lv;
			}
		}
		
		Master master = PRIROVEL.Engine.SingletonBehaviour<Master>.Instance;

		// バフ・デバフを付与する
		int group;
		if (style1 != 0) {
			group = master.FindEntity<CharaStyleEntity>().Find(style1).StyleBuffGroupNo;
			BuffDebuff.Buff[] buffs = BuffDebuff.MakeBuffFromStyle(group, num1);
			foreach (BuffDebuff.Buff buff in buffs) {
				if (buff.BuffId == BuffDebuff.BuffId.InvokeBuffEnemy) {
					addInvokedBuff(buff, true, true, num1);
				} else if (buff.BuffId == BuffDebuff.BuffId.InvokeBuffFriend) {
					addInvokedBuff(buff, false, true, num1);
				} else {
					// 敵のスキル?
					buff.Caster = 1;
					bc.AddBuff(buff);
				}
				Debug.Log("enemy style buff1:" + buff.BuffId + " (" + buff.Power + ")");
			}
		} else {
			Debug.Log("enemy style buff1: none");
		}

		if (style2 != 0) {
			group = master.FindEntity<CharaStyleEntity>().Find(style2).StyleBuffGroupNo;
			BuffDebuff.Buff[] buffs = BuffDebuff.MakeBuffFromStyle(group, num2);
			foreach (BuffDebuff.Buff buff in buffs) {
				if (buff.BuffId == BuffDebuff.BuffId.InvokeBuffEnemy) {
					addInvokedBuff(buff, true, true, num2);
				} else if (buff.BuffId == BuffDebuff.BuffId.InvokeBuffFriend) {
					addInvokedBuff(buff, false, true, num2);
				} else {
					// 敵のスキル?
					buff.Caster = 1;
					bc.AddBuff(buff);
				}
				Debug.Log("enemy style buff2:" + buff.BuffId + " (" + buff.Power + ")");
			}
		} else {
			Debug.Log("enemy style buff2: none");
		}
	}

	// ターン行動開始
	public void TurnAction() {
		// The style index is recorded in the stats only on the first action of a turn, while
		// turnStart is still set.
		if( turnStart ) {
			// 何回目にスタイル入れ替したか記録をとる
			bc.Work.Stats.StyleUse(bc.statusUI.GetCurrentTeamStyleIndex());
		}
		else {
			Debug.Log("huh?");
		}

		turnStart = false;
		bc.statusUI.SetTeamStyleInputDisable();

		// SP buttons are closed for everyone except the player a tutorial is still waiting on.
		foreach (BattlePlayer p in playerList) {
			if (tutorial) {
				if (tutorial.IsWaitSpAttack(p.Param.Idx)) {
					continue;
				}
			}
			p.button.SetSpEnable(false);
		}
	}

	public void DisableUI() {
		foreach (BattlePlayer p in playerList) {
			p.button.SetEnable(false);
		}
		bc.statusUI.SetTeamStyleInputDisable();
		uiDisabled = true;
	}

	public void EnableUI() {
		foreach (BattlePlayer p in playerList) {
			// Only players who have not acted and are not stunned get their buttons back. Style
			// input reopens only inside the turn's action window, and only if the tutorial allows
			// it.
			if (!p.IsActed() && p.state != BattleActor.State.Stun) {
				p.button.SetEnable(true);
			}
		}
		uiDisabled = false;
		if (turnStart) {
			if (tutorial == null || tutorial.CanStyleChange()) {
				bc.statusUI.SetTeamStyleInputEnable();
			}
		}
	}

	public bool IsEnableUI() {
		return !uiDisabled;
	}

	public bool IsTurnStart() {
		return turnStart;
	}

	public void SetTurnStart() {
		turnStart = true;
	}
	
	/**
	 * CanCoop
	 * チュートリアル用に協力技を禁止措置を行うか
	 */
	public bool CanCoop() {
		// Without a tutorial, cooperation is allowed.
		if(tutorial == null)
			return true;
		else
			return tutorial.CanCoop();
	}

	/**
	 * CanFire
	 * チュートリアル用に集中攻撃禁止措置を行うか
	 */
	public bool CanFire() {
		// Without a tutorial, focused attacks are allowed. PlayerTurn enables SP presses when this
		// returns false.
		if(tutorial == null)
			return true;
		else
			return tutorial.CanFire();
	}

	/**
	 * IsWaitCoop
	 * チュートリアルで協力技発生禁止解除のタイミングを探る
	 */
	public bool IsWaitCoop() {
		// Without a tutorial there is never a wait on cooperation.
		if(tutorial == null)
			return false;
		else
			return tutorial.IsWaitCoop();
	}

	/**
	 * IsTutorial
	 * チュートリアル
	 */
	public bool IsTutorial() {
		return (tutorial != null) ? true : false;
	}
}
