/*
 * Runs one battle scene from setup to result: StartBattle, StartAsyncPVP or ResumeBattle builds a
 * fresh BattleWork and queues an init step behind WaitClose. Update then drives a step machine. It
 * waits for the Tips shutter to close, then initializes from master data: rounds, summed team HP,
 * the Battle and status UI scenes, background and weather. It may play a quest demo, runs the
 * battle, and moves to the result screen once nextRound finds no more rounds. Close leads back to
 * the field map. The class also owns the buff list kept in Work, the looping environment sound
 * handles and the pseudo-perspective math, and most other public methods forward to the Battle
 * component that init creates.
 */
using UnityEngine;
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

public class BattleController : PFScene {
	/// <summary>
	/// States of the Update step machine; WaitClose is a shared gate that jumps to nextStep once
	/// the shutter has closed.
	/// </summary>
	private enum Step {
		WaitClose,
		InitQuest,
		InitPVP,
		ResumeBattle,

		QuestStartDemo,
		Battle,
		QuestEndDemo,

		Result,
		WaitResult,

		Close,
		ToMap,
	}

	/// <summary>
	/// step is the state Update acts on each frame; nextStep is only read by WaitClose, which
	/// copies it into step when the shutter has closed.
	/// </summary>
	private Step step, nextStep;

	/// <summary>
	/// Taken from the "Battle" scene inside init, so every method that forwards to it needs init to
	/// have run first.
	/// </summary>
	private Battle battle;
	private int bgNo;
	private int effectNo;
	private string floorType;

	/// <summary>
	/// Created by SetBg and destroyed in OnDestroy.
	/// </summary>
	private SpriteStudio bg;
	/// <summary>
	/// Set by Finish(1); Update advances the round when this wipe reaches its FadeOut step.
	/// </summary>
	private CrowsWipe roundChangeWipe;
	/// <summary>
	/// Master row for the current quest round, used by the demo, dead type, entry and exit lookups;
	/// initAsyncPVP never sets it, and those lookups return early in PVP.
	/// </summary>
	private RoundDetail round;

	/// <summary>
	/// Handles returned by SoundManager.Play; 0 means nothing is held, which StopEnvironmentSe
	/// relies on.
	/// </summary>
	private int envSe;
	private int pvpSe;
	private int rainSe;

	/// <summary>
	/// Set true only by ResumeBattle, which makes GetEntryType return 4 for the resumed fight.
	/// </summary>
	private bool stayOnResume;

	public bool showGrid;

	public int numRound;
	public BattleStatusController statusUI;
	/// <summary>
	/// Both queues are recreated by initBattle, initAsyncPVP and resume, and Finish drains
	/// CooperationQueue between rounds.
	/// </summary>
	public Queue<int> ActionQueue;
	public Queue<Cooperation.Result> CooperationQueue;

	public BattleWork Work { get; private set; }

	/// <summary>
	/// Pending leader image loads; LoadPVPImage nulls each when it completes, and the InitPVP and
	/// ResumeBattle steps wait until both are null.
	/// </summary>
	private LoadParameter pLoading, eLoading;
	public Sprite pSprite { get; private set; }
	public Sprite eSprite { get; private set; }

	private Weather weather;
	private WeatherBlossom sakura;

	public AreaAbility areaAbility { get; private set; }

	public int overrideBg = 0;

	// special

	private int enemyNum = 0;

	// formation

	public static float top = 250f;
	/// <summary>
	/// Formation band: actors placed between screen y btm and y top get scale, horizontal scale and
	/// depth interpolated between the OnBtm and OnTop values by PseudoPerspective.
	/// </summary>
	public static float btm = -120f;
	/// <summary>
	/// These two statics are rewritten by SetBg for each background, so the change is seen by every
	/// caller of PseudoPerspective.
	/// </summary>
	public static float scaleOnTop = 0.48749998f;
	public static float scaleOnBtm = 0.8466f;
	public static float xScaleOnTop = 0.666666666666667f;
	public static float xScaleOnBtm = 0.9f;
	public static float zOnTop = 200f;
	public static float zOnBtm = 0;

	/// <summary>
	/// Instance copies take the static values when the component is constructed and do not follow
	/// later changes to the statics.
	/// </summary>
	public float top_ = top;
	public float btm_ = btm;
	public float scaleOnTop_ = scaleOnTop;
	public float scaleOnBtm_ = scaleOnBtm;
	public float xScaleOnTop_ = xScaleOnTop;
	public float xScaleOnBtm_ = xScaleOnBtm;
	public float zOnTop_ = zOnTop;
	public float zOnBtm_ = zOnBtm;

	// debug
	public bool enemyMuteki = false;
	public bool playerMuteki = false;
	public bool endlessRound = false;
	public bool superAttack = false;
	public float debugTimeScale = 1.0f;

	/// <summary>
	/// Prepares a quest battle; the real work happens in Update once the shutter has closed and the
	/// InitQuest step runs.
	/// </summary>
	public void StartBattle(BattleParam param, EnemyParam eparam = null) {
		Work = new BattleWork();
		Work.param = param;
		if (eparam != null) {
			Work.eParam = eparam;
		}
		else {
			// The dummy is built from numRound as it stands now, before initBattle has recounted
			// the rounds.
			Work.eParam = EnemyParam.MakeDummy(numRound);
		}

		Application.targetFrameRate = 60;

		step = Step.WaitClose;
		nextStep = Step.InitQuest;
		// A negative value never passes init's overrideBg > 0 test, so the background comes from
		// master data.
		overrideBg = -1;

		// If the Tips shutter is already loaded, it is given the quest number; closeShutter does
		// the same when it has to load Tips itself.
		GameObject scene = PFSceneManager.Instance.GetScene("Tips");
		if (scene != null) {
			Tips t = scene.GetComponent<Tips>();
			t.SetQuestCharacter(Work.GetQuestNo());
		}
		stayOnResume = false;
	}

	/// <summary>
	/// Starts async loads of both leaders' "_large" sprites, tagged 0 for the player and 1 for the
	/// enemy so LoadPVPImage can tell them apart; if a card lookup fails, that side's loading field
	/// is left as it was.
	/// </summary>
	private void preloadPVPImage() {
		Master m = SingletonBehaviour<Master>.Instance;
		CardDetail m_card = m.FindEntity<CardEntity>().Find(Work.pvpParam.MyTeam.LeaderCardNo);
		if (m_card != null) {
			pLoading = SingletonBehaviour<ResourceManager>.Instance.LoadAsync(m_card.ImageBaseName + "_large", typeof(Sprite), "SS", LoadPVPImage, 0);
		}

		CardDetail e_card = m.FindEntity<CardEntity>().Find(Work.pvpParam.EnemyTeam.LeaderCardNo);
		if (e_card != null) {
			eLoading = SingletonBehaviour<ResourceManager>.Instance.LoadAsync(e_card.ImageBaseName + "_large", typeof(Sprite), "SS", LoadPVPImage, 1);
		}
	}

	public void StartAsyncPVP(BattleParam param, AsyncPVPParam pvpParam, int bg = 0) {
		Work = new BattleWork();
		Work.param = param;
		Work.pvpParam = pvpParam;

		Application.targetFrameRate = 60;

		step = Step.WaitClose;
		nextStep = Step.InitPVP;
		// The default bg of 0 fails the overrideBg > 0 test in init, so the PVP master background
		// is used.
		overrideBg = bg;
		preloadPVPImage();
		stayOnResume = false;
	}

	/// <summary>
	/// Load callback: a successful load stores the sprite by tag, and a failed one leaves the
	/// sprite unchanged. The loading handle is cleared either way, so a failed load never stalls
	/// the InitPVP or ResumeBattle step.
	/// </summary>
	public void LoadPVPImage(LoadParameter p) {
		if (!p.IsFailed) {
			if ((int)p.Data == 0) {
				pSprite = p.ResultObject as Sprite;
			}
			else {
				eSprite = p.ResultObject as Sprite;
			}
		}

		if ((int)p.Data == 0) {
			pLoading = null;
		}
		else {
			eLoading = null;
		}
	}

	/// <summary>
	/// Restores a saved battle; returns false when LoadRound reports a negative result. Work has
	/// already been replaced in that case, but step is left unchanged.
	/// </summary>
	public bool ResumeBattle() {
		Work = new BattleWork();
		int result = Work.LoadRound();
		if (result < 0) {
			return false;
		}

		Work.LoadTurn();

		Application.targetFrameRate = 60;

		step = Step.WaitClose;
		nextStep = Step.ResumeBattle;

		// Indicator shows at once because the resume path reloads saved state before the shutter
		// opens.
		LoadIndicator.Instance.Show(true, false);

		if (IsPVP()) {
			preloadPVPImage();
		}
		stayOnResume = true;

		return true;
	}

	/// <summary>
	/// Ends the current round: buffs matched by RemoveBuffByTarget(true) are removed and queued
	/// cooperation results are dropped. wipe 1 plays a black wipe and defers nextRound to Update's
	/// FadeOut check; any other value advances at once.
	/// </summary>
	public void Finish(int wipe) {
		RemoveBuffByTarget(true);

		while (CooperationQueue.Count > 0) {
			CooperationQueue.Dequeue();
		}

		if (wipe == 1) {
			roundChangeWipe = CrowsWipe.Create(true);
			SoundManager.Play("SE_BA_UI_BLACK");
		}
		else {
			roundChangeWipe  = null;
			nextRound();
		}
	}

	/// <summary>
	/// Records a lost result, stops the looping sounds and opens the result canvas directly,
	/// without changing step.
	/// </summary>
	public void Retire() {
		Work.Stats.SetResult(this, false);
		StopEnvironmentSe();
		if (IsPVP()) {
			GameObject root_ = PFSceneManager.Instance.LoadSceneAdditive("ResultCanvas4");
			if (root_ != null) {
				root_.GetComponent<ResultUIController>().Work = Work;
				root_.GetComponent<ResultUIController>().PVPEndCall();
			}
		}
		else {
			GameObject root_ = PFSceneManager.Instance.LoadSceneAdditive("ResultCanvas4");
			if (root_ != null) {
				root_.GetComponent<ResultUIController>().Work = Work;
				root_.GetComponent<ResultUIController>().QuestEndCall();
			}
		}
	}

	public void SetPvpSe(int val) {
		pvpSe = val;
	}

	/// <summary>
	/// Starts looping sounds chosen by bgNo and effectNo, e.g. effectNo 1 plays "ENV_RAIN_MINI" and
	/// 2 plays "ENV_RAIN". For bg 24 or 25 it also snapshots the live enemy count that
	/// stageSpecific compares against.
	/// </summary>
	public void PlayEnvironmentSe() {
		if (bgNo == 1)
			envSe = SoundManager.Play("ENV_DENSHA");
		else if (bgNo == 24 || bgNo ==25) {
			envSe = SoundManager.Play("ENV_YANYA");
			enemyNum = GetLiveActorNum(true);
		}

		if (effectNo == 1 || effectNo == 2)
			rainSe = SoundManager.Play(effectNo==1 ? "ENV_RAIN_MINI" : "ENV_RAIN");
	}

	/// <summary>
	/// Stops each held handle and zeroes it, so a second call finds all zeros and does nothing.
	/// </summary>
	public void StopEnvironmentSe() {
		if (envSe != 0) {
			SoundManager.Stop(envSe);
			envSe = 0;
		}
		if (pvpSe != 0) {
			SoundManager.Stop(pvpSe);
			pvpSe = 0;
		}
		if (rainSe != 0) {
			SoundManager.Stop(rainSe);
			rainSe = 0;
		}
	}

	/// <summary>
	/// Restores the 30 fps rate and releases the background, sounds, effects, cached textures and
	/// the "SS" resource group that the background and PVP images were loaded into.
	/// </summary>
	private void OnDestroy() {
		Application.targetFrameRate = 30;
		GameObject.Destroy(bg);
		StopEnvironmentSe();
		EffectFactory.Instance.Dispose();
		TextureCache.UnloadAll();
		if (SingletonBehaviour<ResourceManager>.Instance != null) {
			SingletonBehaviour<ResourceManager>.Instance.Unload("SS");
		}
	}

	/// <summary>
	/// Returns an array copy, so callers can't change Work.buffs through it.
	/// </summary>
	public BuffDebuff.Buff[] GetBuffs() {
		return Work.buffs.ToArray();
	}
	public void AddBuff(BuffDebuff.Buff buff) {
		Work.buffs.Add(buff);
	}
	public void AddBuffs(BuffDebuff.Buff[] buffs) {
		Work.buffs.AddRange(buffs);
	}
	/// <summary>
	/// Called once per tick: a Remain of 9999 or more is treated as permanent, and any other Remain
	/// is decremented, removing the buff when it reaches zero. Walking backwards keeps removals
	/// from skipping the next entry.
	/// </summary>
	public void UpdateBuffs() {
		for (int i=Work.buffs.Count-1; i>=0; i--) {
			BuffDebuff.Buff buff = Work.buffs[i];
			if (buff.Remain >= 9999)
				continue;
			if (--buff.Remain <= 0) {
				Work.buffs.Remove(buff);
			}
		}
	}
	/// <summary>
	/// Removes every buff that matches both source and caster, walking backwards for the same
	/// reason as UpdateBuffs.
	/// </summary>
	public void RemoveBuffBySource(BuffDebuff.BuffSource source, int caster) {
		for (int i=Work.buffs.Count-1; i>=0; i--) {
			if (Work.buffs[i].Source == source && Work.buffs[i].Caster == caster) {
				Work.buffs.Remove(Work.buffs[i]);
			}
		}
	}
	/// <summary>
	/// match is (Caster != 0) XOR (Target == 1). Caster 0 with Target 1 gives true, Caster 2 with
	/// Target 1 gives false, and Caster 3 with Target 0 gives true. Buffs whose match equals
	/// enemySide are removed.
	/// </summary>
	public void RemoveBuffByTarget(bool enemySide) {
		for (int i=Work.buffs.Count-1; i>=0; i--) {
			BuffDebuff.Buff buff = Work.buffs[i];
			bool match = (buff.Caster != 0) ^ (buff.Target == 1);
			if (match == enemySide) {
				Work.buffs.Remove(Work.buffs[i]);
			}
		}
	}

	/// <summary>
	/// Quest setup: the round count and current row come from RoundEntity rows for the quest,
	/// indexed by Work.RoundNo.
	/// </summary>
	private void initBattle() {
		ActionQueue = new Queue<int>();
		CooperationQueue = new Queue<Cooperation.Result>();
		Master m = SingletonBehaviour<Master>.Instance;
		RoundEntity roundEntity = m.FindEntity<RoundEntity>();
		string cond = "questNo==" + Work.param.QuestNo;
		List<RoundDetail> list = roundEntity.FindCollection(cond);
		numRound = list.Count;
		Work.NumRound = numRound;
		round = list[Work.RoundNo];  

		// Stats and the buff list must exist before init, because Battle.Init runs inside it.
		Work.Stats = new PlayStats(numRound);
		Work.buffs = new List<BuffDebuff.Buff>();
		// Team HP pools every filled slot. For example, cards with Hp 1000 and 800 and area HP
		// bonuses of 50 and 0 give MaxHp 1850. Null or CardNo 0 slots add nothing.
		int maxHp = 0;
		areaAbility = AreaAbility.Create(AreaAbilityCache.AreaAbilitySetList().ToArray());
		for (int i=0; i<6; i++) {
			Work.pWork[i].Tension = 0;
			Work.pWork[i].SpTurn = Work.pWork[i].SpCount = Work.param.players[i].AttackSpTurn;

			BattleParam.PlayerTeam team = Work.param.players[i];
			if (team == null || team.CardNo == 0)
				continue;
			CardDetail card = m.FindEntity<CardEntity>().Find(team.CardNo);
			maxHp += Work.param.players[i].Hp + areaAbility.GetHpUp(card.ForceNo);
		}
		Work.Hp = maxHp;
		Work.MaxHp = maxHp;

		// init loads the status UI scene and assigns statusUI, so the HP gauge can only be set
		// after it.
		init();
		statusUI.InitHpGauge(Work.MaxHp, Work.Hp);

		Work.dump();

		// use for debugging enemy data
		dumpBattle();
	}

	/// <summary>
	/// PVP setup mirrors initBattle but always uses a single round and reads no round row.
	/// </summary>
	private void initAsyncPVP() {
		ActionQueue = new Queue<int>();
		CooperationQueue = new Queue<Cooperation.Result>();
		numRound = 1;
		Work.NumRound = numRound;

		Work.Stats = new PlayStats(numRound);
		Work.buffs = new List<BuffDebuff.Buff>();
		int maxHp = 0;
		areaAbility = AreaAbility.Create(AreaAbilityCache.AreaAbilitySetList().ToArray());
		Master m = SingletonBehaviour<Master>.Instance;
		for (int i=0; i<6; i++) {
			Work.pWork[i].Tension = 0;
			Work.pWork[i].SpTurn = Work.pWork[i].SpCount = Work.param.players[i].AttackSpTurn;

			BattleParam.PlayerTeam team = Work.param.players[i];
			if (team == null || team.CardNo == 0)
				continue;
			CardDetail card = m.FindEntity<CardEntity>().Find(team.CardNo);
			maxHp += Work.param.players[i].Hp + areaAbility.GetHpUp(card.ForceNo);
		}
		Work.Hp = maxHp;
		Work.MaxHp = maxHp;

		init();
		statusUI.InitHpGauge(Work.MaxHp, Work.Hp);

		Work.dump();

		// use for debugging enemy data
		dumpBattle();
	}

	private void dumpBattle() {
		Master m = SingletonBehaviour<Master>.Instance;
		for (int i=0; i<6; i++) {
			if (Work.param.players[i].CardNo == 0) {
				continue;
			}

			BattleParam.PlayerTeam team = Work.param.players[i];
			CardDetail card = m.FindEntity<CardEntity>().Find(team.CardNo);

			int force = card.ForceNo;
			int group = card.GroupNo;
		}
	}

	/// <summary>
	/// Rebuilds the runtime state for a saved battle. The saved round count wins over master data
	/// when they differ. init(true) tells Battle it is resuming, and the drop counters are then
	/// rebuilt from saved enemy HP.
	/// </summary>
	private bool resume() {
		ActionQueue = new Queue<int>();
		CooperationQueue = new Queue<Cooperation.Result>();
		Work.dump();
		if (!IsPVP()) {
			Master m = SingletonBehaviour<Master>.Instance;
			RoundEntity roundEntity = m.FindEntity<RoundEntity>();
			string cond = "questNo==" + Work.param.QuestNo;
			List<RoundDetail> list = roundEntity.FindCollection(cond);
			numRound = list.Count;
			if (numRound != Work.NumRound) {
				Debug.LogError("NumRound mismatch");
				numRound = Work.NumRound;
			}
			round = list[Work.RoundNo];  
		}

		init(true);
		statusUI.InitHpGauge(Work.MaxHp, Work.Hp);

		// recalc droplist

		// chara zeni gem other star
		int[] total = {0,0,0,0,0};
		// Counter slots: 0 chara, 1 zeni, 2 gem, 3 other, 4 star. In PVP only stars count, one
		// DropPoint per filled enemy slot whose saved HP is 0 or below.
		if (IsPVP()) {
			for (int i=0; i<6; i++) {
				if (Work.pvpParam.Enemies[i].CardNo != 0 && Work.eWork[i].Hp <= 0) {
					total[4] += Work.pvpParam.Enemies[i].DropPoint;
				}
			}
		}
		else {
			// Every earlier round was cleared, so all of its drops count; for RoundNo 2 that is
			// rounds 0 and 1 in full, then only the defeated enemies of round 2 below.
			for (int No=0; No < Work.RoundNo; No++) {
				for (int i=0; i<6; i++) {
					if (Work.eParam.Rounds[No].Enemies[i].EnemyNo == 0)
						continue;
					for (int d=0; d < Work.eParam.Rounds[No].Enemies[i].DropList.Length; d++) {
						countDrop(Work.eParam.Rounds[No].Enemies[i].DropList[d], ref total[0], ref total[1], ref total[2], ref total[3]);
					}
				}
			}

			int No2 = Work.RoundNo;
			for (int i=0; i<6; i++) {
				if (Work.eParam.Rounds[No2].Enemies[i].EnemyNo == 0)
					continue;
				if (Work.eWork[i].Hp <= 0) {
					for (int d=0; d < Work.eParam.Rounds[No2].Enemies[i].DropList.Length; d++) {
						countDrop(Work.eParam.Rounds[No2].Enemies[i].DropList[d], ref total[0], ref total[1], ref total[2], ref total[3]);
					}
				}
			}
		}

		// The zeni recount only checks the saved value; Work.Zeni is what gets displayed either
		// way.
		if (Work.Zeni != total[1]) {
			Debug.LogError("zeni mismatch work:"+Work.Zeni+" calc:"+total[1]);
		}

		statusUI.SetDropZeniCnt(Work.Zeni);
		statusUI.SetDropCharaCnt(total[0]);
		statusUI.SetDropGemCnt(total[2]);
		statusUI.SetDropOtherItemCnt(total[3]);
		statusUI.SetDropStarCnt(total[4]);

		return true;
	}

	/// <summary>
	/// Sorts one drop by itemNo: below 2000000 counts as chara, 2000001 as zeni, 2000003 as gem,
	/// and anything else, such as 2000000 or 2000002, as other.
	/// </summary>
	private void countDrop(EnemyParam.DropItem item, ref int chara, ref int zeni, ref int gem, ref int other) {
		if (item.itemNo < 2000000) {
			chara += item.itemCnt;
		}
		else if (item.itemNo == 2000001) {
			zeni  += item.itemCnt;
		}
		else if (item.itemNo == 2000003) {
			gem   += item.itemCnt;
		}
		else {
			other += item.itemCnt;
		}
	}

	/// <summary>
	/// Loads the background file with two-digit padding, so bgNo 5 opens "battle_bg05.dss". It
	/// places the background at depth 900 under this object on layer 8, then derives the floor
	/// type, scales and weather from the numbers.
	/// </summary>
	private void SetBg(int bgNo_, int effectNo_) {
		envSe = 0;
		pvpSe = 0;
		if (bgNo_ <= 0 || bgNo_ > 25)
			Debug.LogWarning("unknown bg no:"+bgNo_);
		bgNo = bgNo_;
		effectNo = effectNo_;

		string file = string.Format("battle_bg{0:00}.dss", bgNo);
		bg = SpriteStudio.Create(file, 0, true, "SS");
		bg.transform.Translate(0, 0, 900f);
		bg.transform.SetParent(this.transform, false);
		bg.gameObject.layer = 8;

		// Floor letter returned by GetFloorType; unlisted numbers fall to "B".
		switch (bgNo) {
			case 2:
			case 11:
			case 16:
			case 17:
			case 18:
			case 24:
			case 25:
			case 33:
				floorType = "A";
				break;
			case 6:
			case 7:
			case 8:
			case 21:
				floorType = "C";
				break;
			default:
				floorType = "B";
				break;
		}

		// Background 1 uses its own scale band and all others reset to the defaults; init calls
		// this before Battle.Init, so actors are placed with the new values.
		if (bgNo == 1) {
			scaleOnTop = 0.66f;
			scaleOnBtm = 0.76f;
		}
		else {
			scaleOnTop = 0.48749998f;
			scaleOnBtm = 0.8466f;
		}

		// effectNo 1 or 2 gives rain, with rain texture variants for backgrounds 2, 12 and 16; 3
		// or 4 gives snow; 5 gives blossoms; other values add no weather.
		if (effectNo == 1 || effectNo == 2) {
			weather = Weather.Create(this, effectNo==1 ? Weather.Type.RainLight : Weather.Type.Rain);
			switch (bgNo) {
				case 2:
					bg.ReplaceAllTexture("battle_bg02_backyard", "battle_bg02_backyard_r");
					bg.SetVisible("brash05", false);
					bg.SetVisible("brash06", false);
					bg.SetVisible("brash07", false);
					bg.SetVisible("brash08", false);
					break;
				case 12:
					bg.ReplaceAllTexture("battle_bg12_shrine", "battle_bg12_shrine_r");
					break;
				case 16:
					bg.ReplaceAllTexture("battle_bg16_scrap", "battle_bg16_scrap_r");
					break;
			}
		}
		else if (effectNo == 3 || effectNo == 4) {
			weather = Weather.Create(this, Weather.Type.Snow);
		}
		else if (effectNo == 5) {
			sakura = WeatherBlossom.Create(300, 600);
		}
	}

	/// <summary>
	/// Runs every Battle frame; each time the live enemy count falls below the snapshot, one sound
	/// plays and the snapshot is lowered, so two deaths in the same frame give one sound.
	/// </summary>
	private void stageSpecific() {
		if (bgNo == 24 || bgNo == 25) {
			if (GetLiveActorNum(true) < enemyNum) {
				enemyNum = GetLiveActorNum(true);
				SoundManager.Play("SE_BA_VS_WIN_KANSEI");
			}
		}
	}

	public string GetFloorType() {
		return floorType;
	}

	/// <summary>
	/// Builds the battle scene: background from PVP or quest master data, preset positions for
	/// backgrounds 1 and 17, the Battle scene (loaded non-additively), then the status UI
	/// additively with six team styles and round labels, and finally cooperation setup.
	/// </summary>
	private void init(bool isResume = false) {
		if (areaAbility == null) {
			areaAbility = AreaAbility.Create(AreaAbilityCache.AreaAbilitySetList().ToArray());
		}

		Master m = SingletonBehaviour<Master>.Instance;
		if (IsPVP()) {
			PvpAsyncDetail quest = m.FindEntity<PvpAsyncEntity>().Find(Work.param.QuestNo);
			// An override background is shown without any weather effect, since effectNo 0 matches
			// no branch in SetBg.
			if (overrideBg > 0) {
				SetBg(overrideBg, 0);
			}
			else {
				SetBg(quest.BackgroundImageNo, quest.StageEffectType);
			}
		}
		else {
			QuestDetail quest = m.FindEntity<QuestEntity>().Find(Work.param.QuestNo);
			SetBg(quest.BackgroundImageNo, quest.StageEffectType);
		}

		BattleActor.SetPresetPos(bgNo==1 || bgNo==17);

		GameObject root = PFSceneManager.Instance.LoadScene("Battle");
		battle = root.GetComponent<Battle>();
		battle.Init(this, isResume);
		root = PFSceneManager.Instance.LoadSceneAdditive("BattleStatusUICanvas");
		statusUI = root.GetComponent<BattleStatusController>();
		for (int i=0; i<6; i++) {
			statusUI.AddTeamStyle(i);
		}
		// The display is 1-based: RoundNo 0 shows as round 1.
		statusUI.SetCurrentRound(Work.RoundNo + 1);
		statusUI.SetMaxRound(numRound);

		Cooperation.InitBoot();
		Cooperation.InitBattle(this);
	}

	/// <summary>
	/// A missing Tips scene counts as closed. While closed, the frame rate drops to 1 until
	/// openShutter or closeShutter restores 60.
	/// </summary>
	private bool isShutterClosed() {
		GameObject scene = PFSceneManager.Instance.GetScene("Tips");
		if (scene == null || scene.GetComponent<Tips>().IsClosed()) {
			Application.targetFrameRate = 1;
			return true;
		}
		return false;
	}

	private void openShutter(bool immediately = false) {
		LoadIndicator.Instance.Hide();
		Application.targetFrameRate = 60;
		GameObject scene = PFSceneManager.Instance.GetScene("Tips");
		if (scene != null) {
			scene.GetComponent<Tips>().Finish(immediately);
		}
	}

	private void closeShutter() {
		Application.targetFrameRate = 60;
		GameObject scene = PFSceneManager.Instance.GetScene("Tips");
		if (scene == null) {
			scene = PFSceneManager.Instance.LoadSceneAdditive("Tips");
			if (!IsPVP()) {
				scene.GetComponent<Tips>().SetQuestCharacter(Work.GetQuestNo());
			}
		}
	}

	/// <summary>
	/// Returns 999 when Tips is absent, so WaitClose's three-second minimum is already met.
	/// </summary>
	private float shutterElapsedTime() {
		GameObject scene = PFSceneManager.Instance.GetScene("Tips");
		if (scene != null) {
			return scene.GetComponent<Tips>().ElapsedTime();
		}
		return 999f;
	}

	/// <summary>
	/// Only one case runs per frame; WaitClose needs at least 3 s of shutter time and then a closed
	/// shutter before it takes nextStep.
	/// </summary>
	private void Update() {
		Master m = SingletonBehaviour<Master>.Instance;
		switch (step) {
			case Step.WaitClose:
				if (shutterElapsedTime() < 3f) {
					break;
				}

				if (isShutterClosed()) {
					LoadIndicator.Instance.Show();
					step = nextStep;
				}
				break;
			// With a before-demo, the demo scene runs first and BGM, sounds and QuestDemoEnd wait
			// for QuestStartDemo; without one, the battle starts at once and the shutter opens.
			case Step.InitQuest:
				initBattle();

				QuestDetail quest = m.FindEntity<QuestEntity>().Find(Work.param.QuestNo);
				if (quest.BeforeDemoNo != 0) {
					PFSceneManager.Instance.LoadSceneAdditive("Demo");

					DemoDetail demo = m.FindEntity<DemoEntity>().Find(quest.BeforeDemoNo);
					Demo.Demo.SetParam(demo.DemoFileName, demo.DemoKey, Demo.Demo.DEMO_KIND.DEMO_KIND_QUEST);
					Demo.Demo.SetFadeOutBGM();
					Application.targetFrameRate = 60;

					step = Step.QuestStartDemo;
				}
				else {
					battle.playBgm();
					PlayEnvironmentSe();
					battle.QuestDemoEnd();
					openShutter();
					step = Step.Battle;
				}         
				break;
			// Waits until both leader images have finished or failed before setting up PVP.
			case Step.InitPVP:
				if (pLoading != null) {
					break;
				}
				if (eLoading != null) {
					break;
				}
				initAsyncPVP();
				battle.QuestDemoEnd();
				openShutter();
				step = Step.Battle;
				break;
			// Also waits for PVP images, which ResumeBattle only requests in PVP; BGM is started
			// here only for quests.
			case Step.ResumeBattle:
				if(pLoading != null) {
					break;
				}
				if(eLoading != null) {
					break;
				}
				resume();
				Work.GetActorBuff(this);

				if (!IsPVP()) {
					battle.playBgm();
				}
				PlayEnvironmentSe();
				battle.QuestDemoEnd();
				openShutter();
				step = Step.Battle;
				break;

			case Step.QuestStartDemo:
				if (Demo.Demo.IsEndDemo()) {
					Demo.Demo.OnClose();
					battle.QuestDemoEnd();
					battle.playBgm();
					PlayEnvironmentSe();
					step = Step.Battle;
				}
				break;
			// Stays here until nextRound moves step to Result or QuestEndDemo.
			case Step.Battle:
				stageSpecific();
				break;
			case Step.QuestEndDemo:
				if (Demo.Demo.IsEndDemo()) {
					Demo.Demo.OnClose();
					step = Step.Result;
				}
				break;
			// Retries every frame until the result canvas loads, then parks in WaitResult.
			case Step.Result:
				GameObject root_ = PFSceneManager.Instance.LoadSceneAdditive("ResultCanvas4");
				if (root_ != null) {
					root_.GetComponent<ResultUIController>().Work = Work;
					if(IsPVP()) {
						root_.GetComponent<ResultUIController>().PVPEndCall();
					}
					else {
						root_.GetComponent<ResultUIController>().QuestEndCall();
					}
					statusUI.HideDropCounter();

					step = Step.WaitResult;
				}
				break;
			// Update itself never leaves WaitResult; the machine only moves on when step is set to
			// Close.
			case Step.WaitResult:
				break;

			// Closing reuses the WaitClose gate, with ToMap as its target.
			case Step.Close:
				closeShutter();
				step = Step.WaitClose;
				nextStep = Step.ToMap;
				break;
			// Returns straight away so the Battle-only block below doesn't run after this scene is
			// unloaded.
			case Step.ToMap:
				GameObject root = PFSceneManager.Instance.LoadScene("FieldMap");
				FieldMap fieldMap = root.GetComponent<FieldMap>();
				fieldMap.MoveRequestStartArea();
				openShutter();
				PFSceneManager.Instance.UnloadScene("BattleController");
				return;
		}

		if (step == Step.Battle) {
			EffectFactory.Instance.DoUpdate();
			if (roundChangeWipe != null) {
				// FadeOut means the wipe now covers the screen, so the round is swapped behind it
				// before the wipe opens and destroys itself.
				if (roundChangeWipe.GetStep() == CrowsWipe.Step.FadeOut) {
					nextRound();
					roundChangeWipe.Open();
					roundChangeWipe.SetAutoDestroy(true);
				}
			}
			// Debug outline of the formation band at x = 383 times the horizontal scale at each
			// edge, drawn once and again mirrored to negative x.
			if (showGrid) {
				Vector3 TL = new Vector3(383f*xScaleOnTop, BattleController.top, BattleController.zOnTop);
				Vector3 TR = new Vector3(383f*xScaleOnBtm, BattleController.btm, BattleController.zOnBtm);
				Vector3 BL = new Vector3(383f*xScaleOnTop, BattleController.top + 200f*BattleController.scaleOnTop, BattleController.zOnTop);
				Vector3 BR = new Vector3(383f*xScaleOnBtm, BattleController.btm + 200f*BattleController.scaleOnBtm, BattleController.zOnBtm);
				UIUtil.DebugLine(TL, TR, Color.red); 
				UIUtil.DebugLine(TL, BL, Color.red); 
				UIUtil.DebugLine(TR, BR, Color.red); 
				UIUtil.DebugLine(BL, BR, Color.red); 
				TL.x *= -1;
				TR.x *= -1;
				BL.x *= -1;
				BR.x *= -1;
				UIUtil.DebugLine(TL, TR, Color.red); 
				UIUtil.DebugLine(TL, BL, Color.red); 
				UIUtil.DebugLine(TR, BR, Color.red); 
				UIUtil.DebugLine(BL, BR, Color.red); 
			}
		}
	}

	/// <summary>
	/// Advances Work.RoundNo and picks what follows. With numRound 3, going from 1 to 2 makes round
	/// 2 the last, so BGM stops if that round has no before-demo. Going from 2 to 3 ends the quest.
	/// The &amp;&amp; skips list[3] because the first test fails.
	/// </summary>
	private void nextRound() {
		Master m = SingletonBehaviour<Master>.Instance;
		RoundEntity roundEntity = m.FindEntity<RoundEntity>();
		string cond = "questNo==" + Work.param.QuestNo;
		List<RoundDetail> list = roundEntity.FindCollection(cond);
		Work.RoundNo += 1;
		if (Work.RoundNo + 1 == numRound && list[Work.RoundNo].BeforeDemoNo <= 0) {
			battle.StopBgm();
		}
		// PVP always has one round, so any advance ends the match.
		if (IsPVP()) {
			StopEnvironmentSe();
			Work.Stats.SetResult(this, true);
			step = Step.Result;
		}
		else if (Work.RoundNo >= numRound) {
			Work.TurnNo = 0;
			Work.Stats.SetResult(this, true);
			Debug.Log("quest no ; " + Work.param.QuestNo);
			QuestDetail quest = m.FindEntity<QuestEntity>().Find(Work.param.QuestNo);
			StopEnvironmentSe();
			if (quest.AfterDemoNo != 0) {
				DemoDetail demo = m.FindEntity<DemoEntity>().Find(quest.AfterDemoNo);
				PFSceneManager.Instance.LoadSceneAdditive("Demo");
				Demo.Demo.SetParam(demo.DemoFileName, demo.DemoKey, Demo.Demo.DEMO_KIND.DEMO_KIND_QUEST);
				step = Step.QuestEndDemo;
			}
			else {
				step = Step.Result;
			}
		}
		else {
			Work.TurnNo = 0;
			round = list[Work.RoundNo];
			battle.Restart();
		}
	}

	/// <summary>
	/// Outputs stay empty and the result is false for PVP, a round without a before-demo, demo 10
	/// while auto-battle demo skipping is on, or a demo missing from master data.
	/// </summary>
	public bool GetBeforeDemo(out string file, out string name) {
		file = string.Empty;
		name = string.Empty;

		if (IsPVP()) {
			return false;
		}
		if (round.BeforeDemoNo <= 0) {
			return false;
		}
		if (round.BeforeDemoNo == 10 && QuestCache.IsAutoBattleDemoSkip()) {
			return false;
		}

		Master m = SingletonBehaviour<Master>.Instance;
		DemoDetail demo = m.FindEntity<DemoEntity>().Find(round.BeforeDemoNo);
		if (demo == null) {
			Debug.LogError("demo "+round.BeforeDemoNo+" not found in master");
			return false;
		}

		file = demo.DemoFileName;
		name = demo.DemoKey;
		return true;
	}

	/// <summary>
	/// Same rules as GetBeforeDemo, applied to the round's after-demo.
	/// </summary>
	public bool GetAfterDemo(out string file, out string name) {
		file = string.Empty;
		name = string.Empty;

		if (IsPVP()) {
			return false;
		}
		if (round.AfterDemoNo <= 0) {
			return false;
		}
		if (round.AfterDemoNo == 10 && QuestCache.IsAutoBattleDemoSkip()) {
			return false;
		}

		Master m = SingletonBehaviour<Master>.Instance;
		DemoDetail demo = m.FindEntity<DemoEntity>().Find(round.AfterDemoNo);
		if (demo == null) {
			Debug.LogError("demo "+round.AfterDemoNo+" not found in master");
			return false;
		}

		file = demo.DemoFileName;
		name = demo.DemoKey;
		return true;
	}

	public BattlePlayer GetPlayer(int no) {
		// no : 0-5 
		return battle.playerList[no];
	}
	public BattleEnemy GetEnemy(int no) {
		// no : 0-5 
		return battle.enemyList[no];
	}
	public List<BattlePlayer> GetPlayerList() {
		return battle.playerList;
	}
	public List<BattleEnemy> GetEnemyList() {
		return battle.enemyList;
	}
	/// <summary>
	/// Builds a new list each call, so callers can modify it without touching Battle's lists.
	/// </summary>
	public List<BattleActor> GetActorList(bool enemy) {
		List<BattleActor> list = new List<BattleActor>();
		if (enemy) {
			foreach (BattleActor actor in battle.enemyList) {
				list.Add(actor);
			}
		}
		else {
			foreach (BattleActor actor in battle.playerList) {
				list.Add(actor);
			}
		}
		return list;
	}
	public List<BattleActor> GetLiveActorList(bool enemy) {
		List<BattleActor> list = new List<BattleActor>();
		if (enemy) {
			foreach (BattleEnemy actor in battle.enemyList) {
				if (actor.IsLive()) {
					list.Add(actor);
				}
			}
		}
		else {
			foreach (BattlePlayer actor in battle.playerList) {
				if (actor.IsLive()) {
					list.Add(actor);
				}
			}
		}
		return list;
	}
	public int GetLiveActorNum(bool enemy) {
		int num = 0;
		if (enemy) {
			foreach (BattleEnemy actor in battle.enemyList) {
				if (actor.IsLive()) {
					num ++;
				}
			}
		}
		else {
			foreach (BattlePlayer actor in battle.playerList) {
				if (actor.IsLive()) {
					num ++;
				}
			}
		}
		return num;
	}
	/// <summary>
	/// Returns the first player whose Param.Order matches, or null when none does; GetEnemyAtOrder
	/// works the same way.
	/// </summary>
	public BattlePlayer GetPlayerAtOrder(int order) {
		foreach (BattlePlayer player in battle.playerList) {
			if (player.Param.Order == order) {
				return player;
			}
		}
		return null;
	}
	public BattleEnemy GetEnemyAtOrder(int order) {
		foreach (BattleEnemy enemy in battle.enemyList) {
			if (enemy.Param.Order == order) {
				return enemy;
			}
		}
		return null;
	}
	public BattleActor GetActorAtOrder(bool enemy, int order) {
		if (enemy) {
			return GetEnemyAtOrder(order);
		}
		else {
			return GetPlayerAtOrder(order);
		}
	}
	public int GetLockonEnemy() {
		return battle.lockon.targetEnemy;
	}
	public int GetTensionBonus() {
		return battle.getTensionBonus();
	}
	public Cooperation.Result GetCooperationResult() {
		return battle.CoopResult;
	}
	/// <summary>
	/// Each call decrements NumAttacker on the shared cooperation result, so every call counts as
	/// one attacker finishing. From 3 the calls return false, false, true.
	/// </summary>
	public bool IsCooperationFinalAttack() {
		Cooperation.Result res = battle.CoopResult;
		res.NumAttacker--;
		return res.NumAttacker <= 0;
	}
	public void AddCooperationDamage(int dam) {
		battle.CoopResult.TotalDamage += dam;
	}
	/// <summary>
	/// The product is truncated: 333 total damage at a rate of 1.5 gives 499.
	/// </summary>
	public int GetCooperationDamage() {
		return (int)(battle.CoopResult.TotalDamage * battle.CoopResult.DamageRate);
	}
	/// <summary>
	/// A negative target is returned unchanged and a live target is kept. A dead target is replaced
	/// by the first player's SelectTargetForce pick, which is stored back into res; if that pick is
	/// negative, the old target is returned.
	/// </summary>
	public int GetCooperationTarget(Cooperation.Result res = null) {
		if (res == null) {
			res = battle.CoopResult;
		}
		int target = res.AttackTarget;
		if (target < 0) {
			return target;
		}
		
		List<BattleEnemy> enemy = GetEnemyList();
		if (enemy[target].IsLive()) {
			return target;
		}
		int newTarget = GetPlayerList()[0].SelectTargetForce();
		Debug.Log("CooperationTarget not live. reselect:"+newTarget);
		if (newTarget >= 0) {
			res.AttackTarget = newTarget;
			return newTarget;
		}
		Debug.Log("CooperationTarget all die. :"+target);
		return target;
	}
	public void SetCooperationTarget(int tgt) {
		battle.CoopResult.AttackTarget = tgt;
	}

	/// <summary>
	/// Clamps y into the band and interpolates from btm (rate 0) to top (rate 1). The result packs
	/// (scale, xScale, z), not a position. With the default values, y 65 gives rate 0.5, scale
	/// about 0.667, xScale about 0.783 and z 100.
	/// </summary>
	public static Vector3 PseudoPerspective(float x, float y) {
		if (y > top) {
			y = top;
		}
		if (y < btm) {
			y = btm;
		}
		float rate = (y-btm) / (top-btm);
		float scale  = scaleOnBtm + (scaleOnTop - scaleOnBtm) * rate;
		float xScale = xScaleOnBtm + (xScaleOnTop - xScaleOnBtm) * rate;
		float z      = zOnBtm + (zOnTop - zOnBtm) * rate;
		return new Vector3(scale, xScale, z);
	}

	/// <summary>
	/// x - x * (1 - xScale) equals x * xScale, so (100, 65) maps to about (78.3, 65, 100); y itself
	/// is not clamped here.
	/// </summary>
	public static Vector3 GetPseudoPerspectivePos(Vector2 pos) {
		Vector3 p = PseudoPerspective(pos.x, pos.y);
		float x = pos.x - pos.x * (1f - p.y);
		return new Vector3(x, pos.y, p.z);
	}

	public Vector2 GetButtonPosByNo(int no) {
		return battle.GetButtonPosByNo(no);
	}
	public Vector2 GetButtonPosByIdx(int idx) {
		return battle.GetButtonPosByIdx(idx);
	}
	public void SetCoopLine(int idx) {
		battle.SetCoopLine(idx);
	}
	public void GlowCoopLine(bool f) {
		battle.GlowCoopLine(f);
	}
	public void EraseLockon(int no) {
		battle.lockon.EraseLockon(this, no);
	}

	// Values of getDeadType; 2 is the SP finish, the slow motion kill in BattleEnemy.Damage.
	public static class DeadType {
		public const int SP = 2;
	}

	/// <summary>
	/// Per-slot dead type from the round row; PVP returns 1 and slots outside 0 to 5 return 4.
	/// </summary>
	public int getDeadType(int no) {
		if (IsPVP()) {
			return 1;
		}
		switch (no) {
			case 0: return round.EnemyNo1DeadType;
			case 1: return round.EnemyNo2DeadType;
			case 2: return round.EnemyNo3DeadType;
			case 3: return round.EnemyNo4DeadType;
			case 4: return round.EnemyNo5DeadType;
			case 5: return round.EnemyNo6DeadType;
		}
		return 4;
	}
	/// <summary>
	/// A resumed battle and PVP both return 4 instead of the round's own entry type.
	/// </summary>
	public int GetEntryType() {
		if (stayOnResume) {
			return 4;
		}
		if (IsPVP()) {
			return 4;
		}
		return round.EntryType;
	}
	public int GetExitType() {
		if (IsPVP()) {
			return 2;
		}
		return round.ExitType;
	}

	public void TurnAction() {
		battle.TurnAction();
	}
	public void DisableUI() {
		battle.DisableUI();
	}
	public void EnableUI() {
		battle.EnableUI();
	}
	public bool IsEnableUI() {
		return battle.IsEnableUI();
	}
	public bool IsTurnStart() {
		return battle.IsTurnStart();
	}
	public void SetTurnStart() {
		battle.SetTurnStart();
	}
	public bool DoFever() {
		return battle.DoFever();
	}

	private GameCamera gameCamera = null;
	/// <summary>
	/// Looks up the camera by tag once and caches it; new hides the base class's method of the same
	/// name.
	/// </summary>
	public new GameCamera GetGameCamera() {
		if (gameCamera == null) {
			Camera cam = GameObject.FindWithTag("GameCamera").GetComponent<Camera>();
			gameCamera = cam.GetComponent<GameCamera>();
		}
		return gameCamera;
	}

	/// <summary>
	/// Created on first use and reused afterwards.
	/// </summary>
	private DumbParticle dumbParticle;
	public DumbParticle GetDumbParticle() {
		if (dumbParticle == null) {
			dumbParticle = DumbParticle.Create();
		}
		return dumbParticle;
	}

	public int KillCount { get; set; }
	public bool IsTutorial() { 
		return battle.IsTutorial(); 
	}
	/// <summary>
	/// Reads Work, so it only works after StartBattle, StartAsyncPVP or ResumeBattle has set it.
	/// </summary>
	public bool IsPVP() {
		return Work.param.battleMode == BattleParam.BattleMode.AsyncPVP;
	}
	public int GetBgNo() { 
		return bgNo; 
	}
	public int GetWaether() { 
		return effectNo; 
	}
	public bool CanCoop() { 
		return battle.CanCoop(); 
	}
	/// <summary>
	/// Auto battle is open when the quest cache allows it, and always for quest 901 outside PVP.
	/// </summary>
	public bool IsOpenAutoBattle() {
		if (QuestCache.IsOpenAutoBattle()) {
			return true;
		}
		if (!IsPVP() && Work.GetQuestNo() == 901) {
			return true;
		}
		return false;
	}
	public void StopBgm() {
		battle.StopBgm();
	}
	public void SetChainFx(int idx, bool f) {
		battle.SetChainFx(idx, f);
	}

	// tutorial
	public bool TutorialCanFire() {
		return battle.CanFire();
	}
	public bool TutorialIsWaitCoop() {
		return battle.IsWaitCoop();       
	}
	public bool IsRampage() {
		return battle.IsRampage();       
	}
}
