/*
 * Runs the result-screen experience display: a player rank gauge and one gauge per team character,
 * animated from before to after values. SetPlayerGrowInfo and AddCharaGrowInfo must supply those
 * values before the object is enabled, since OnEnable starts the player coroutine at once. The
 * coroutines only advance the current exp and level values. Update redraws gauges and texts from
 * those values every frame and calls DisplayAll once the player and every character have reached
 * their targets. DisplayAll, also reachable by tapping the full-screen button, stops the
 * coroutines, jumps to the final values and enables Next, whose tap raises EventEnd.
 */
using PRIROVEL.Engine;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class ExpViewer : MonoBehaviour
{
	public UnityEvent EventStart;
	public UnityEvent EventEnd;
	
	public Button NextButton;
	public Button FullScreenButton;
	
	/// <summary>
	/// Set only at the end of PlayerGrowAnim; Update waits for it before it may call DisplayAll.
	/// </summary>
	private bool isPlayerUpdateEnd = false; //プレイヤーの更新が終わったかどうか
	/// <summary>
	/// Guards Update so it calls DisplayAll only once, and lets Update re-enable Next during the
	/// tutorial.
	/// </summary>
	private bool isDisplayAll = false;
	/// <summary>
	/// Decides both the 100-unit height growth in OnEnable and its undoing in OnDisable, so it must
	/// not change while the object is enabled.
	/// </summary>
	private bool isRankUp = false; //ランクアップしたかどうか

	private bool isFinger = false; //指だしたかどうか

	/// <summary>
	/// Running total exp drawn by Update. SetPlayerGrowInfo, the coroutine and DisplayAll overwrite
	/// it, so the initial value only matters if Update runs before any of them.
	/// </summary>
	public int current_player_exp = 40;
	private PlayerGrowInfo playerGrowInfo;
	private int current_player_level = 0;
	private float curretPlayerExpRate = 0f;

	/// <summary>
	/// Filled by AddCharaGrowInfo; each entry carries its own gauge and level text.
	/// </summary>
	private List<CharaGrowInfo> charaGrowInfoList = new List<CharaGrowInfo>();

	/// <summary>
	/// Computed by the coroutine and DisplayAll, displayed by Update; zero or less shows "-".
	/// </summary>
	private int needPlayerExp = 0;

	private PlayerLevelEntity playerLevelEntity;

	/// <summary>
	/// The table rows around the current level. At the top level nextLevelDetail is set to the same
	/// row, which makes their LevelExp difference zero and the gauge full.
	/// </summary>
	private PlayerLevelDetail currentLevelDetail;
	private PlayerLevelDetail nextLevelDetail;

	public Text PlayerRankText;
	public Text PlayerGetExpText;
	public Text PlayerNeedExpText;
	public Text AreaNameText;

	private RectTransform playerExpGaugeFill;

	/// <summary>
	/// 前回から成長したキャラの経験値情報
	/// </summary>
	public class CharaGrowInfo
	{
		public int Index;										//番号
		public long CardSerial;					//シリアル
		public int BeforeExp;									//前経験値
		public int GrowExp;										//成長経験値
		public int AfterExp;									//後経験値
		public int BeforeLevel;									//前レベル
		public int GrowLevel;									//成長レベル
		public int AfterLevel;									//後レベル
		public bool IsLevelUp;									//成長したかどうか

		/// <summary>
		/// The values the coroutine animates and Update draws, while the Before and After fields
		/// stay fixed as the start and target.
		/// </summary>
		public int CurrentExp;									//現在の経験値
		public int CurrentLevel;								//現在のレベル

		/// <summary>
		/// The fill object; Update and DisplayAll set its anchorMax x to the progress ratio within
		/// the current level.
		/// </summary>
		public GameObject TargetGauge;							//対象ゲージ
		public Text CurrentLevelText;							//現在のレベルテキスト
	}

	/// <summary>
	/// プレイヤー成長情報
	/// </summary>
	public struct PlayerGrowInfo
	{
		/// <summary>
		/// Exp values are lifetime totals, compared directly with the LevelExp thresholds of the
		/// level table.
		/// </summary>
		public int BeforeExp;									//前経験値
		public int GrowExp;										//成長経験値
		public int AfterExp;									//後経験値
		public int BeforeLevel;									//前レベル
		public int GrowLevel;									//成長レベル
		public int AfterLevel;									//後レベル
		public bool IsLevelUp;									//成長したかどうか
	}
	
	public void Awake()
	{ 
		// Children are looked up by fixed path, so renaming one in the prefab breaks this Awake.
		PlayerRankText = transform.FindChild("RankIcon/RankText").GetComponent<Text>();
		PlayerGetExpText = transform.FindChild("GetExpText").GetComponent<Text>();
		PlayerNeedExpText = transform.FindChild("UserExpText").GetComponent<Text>();
		AreaNameText = transform.FindChild("MemberBack/FamePointValue/AreaName").GetComponent<Text>(); 
		playerExpGaugeFill = transform.FindChild("UserExpGauge/Fill").GetComponent<RectTransform>();
		
		Master master = SingletonBehaviour<Master>.Instance;
		// The level table every later Find call uses, giving LevelExp, Vit and FriendCnt per
		// level.
		playerLevelEntity = master.FindEntity<PlayerLevelEntity>();
	}
	
	public void OnEnable()
	{
		if(isRankUp)
		{
			// Sizeを変える
			transform.GetComponent<RectTransform>().sizeDelta += new Vector2(0f, 100f);
			// The parent grows with this panel so the window has room for the RankUp block.
			transform.parent.GetComponent<RectTransform>().sizeDelta += new Vector2(0f, 100f);
		}

		// DisabledでStopAllCoroutineした場合を考慮
		FullScreenButton.onClick.AddListener(DisplayAll);
		// Added on every enable; DisplayAll removes it again, so a tap on the full-screen button
		// skips the animation.
		FullScreenButton.gameObject.SetActive(true);

		// チュートリアル用
		NextButton.gameObject.GetComponent<Button>().interactable = false;					// 演出中は下部のNEXTボタンのinteractableをfalseにしておく 
		if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.SET_TEAM))	// チーム編成チュートリアル中なら...
		{
			SingletonBehaviour<Tutorial>.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.QUEST_02, Tutorial.DEMO_NAVI_NAME_NO.BATTLE2_10_2);
		}
		if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.GACHA))		// ガチャチュートリアル中なら...
		{
			SingletonBehaviour<Tutorial>.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.QUEST_03, Tutorial.DEMO_NAVI_NAME_NO.BATTLE3_08);		
		}

		// The callback runs only after the player gauge finishes. It shows the rank-up panel with
		// the stamina and friend-slot gains, then starts every character coroutine, so character
		// gauges animate after the player's.
		PlayPlayerGrowAnim(()=>{
				//プレイヤーレベルアップ
				if (playerGrowInfo.IsLevelUp)
				{
					//スタミナ回復数と友達スロット増加
					int currentVit = currentLevelDetail.Vit - playerLevelEntity.Find(playerGrowInfo.BeforeLevel).Vit;				//スタミナ回復数
					// Gain is the current level's value minus the before level's, e.g. Vit 50 at
					// level 5 and 44 at level 3 gives "+6"; a gain of zero or less hides that row.
					int currentSlot = currentLevelDetail.FriendCnt - playerLevelEntity.Find(playerGrowInfo.BeforeLevel).FriendCnt;	//友達スロット回数

					if (currentVit > 0)
					{
						this.transform.FindChild("RankUp/MaxStamina/Cnt").GetComponent<Text>().text = "+" + currentVit;
					}
					else
					{
						this.transform.FindChild("RankUp/MaxStamina").gameObject.SetActive(false);
					}

					if (currentSlot > 0)
					{
						this.transform.FindChild("RankUp/MaxFriend/Cnt").GetComponent<Text>().text = "+" + currentSlot;
					}
					else
					{
						this.transform.FindChild("RankUp/MaxFriend").gameObject.SetActive(false);
					}

					this.transform.FindChild("RankUp").gameObject.SetActive(true);
				}
				// 各キャラの成長演出
				foreach(CharaGrowInfo charaInfo in charaGrowInfoList)
				{
					PlayCharaGrowAnim(charaInfo);
				}
			}
		);
	}


	public void OnDisable()
	{
		// Rank UPの時、増えたサイズを戻す
		if(isRankUp)
		{
			transform.GetComponent<RectTransform>().sizeDelta -= new Vector2(0f, 100f);
			transform.parent.GetComponent<RectTransform>().sizeDelta -= new Vector2(0f, 100f);
		}

	}
	
	/// <summary>
	/// ゲージアニメーションをスキップして最終アニメーションを表示
	/// </summary>
	public void DisplayAll()
	{
		StopAllCoroutines();
		// Jumping straight to the after values means Update, which keeps running, draws the final
		// state from here on.
		current_player_exp = playerGrowInfo.AfterExp;
		current_player_level = playerGrowInfo.AfterLevel;
		FullScreenButton.onClick.RemoveListener(DisplayAll);
		FullScreenButton.gameObject.SetActive(false);

		currentLevelDetail = playerLevelEntity.Find(playerGrowInfo.AfterLevel);		//現在のワールドランクレベル設定
		nextLevelDetail = playerLevelEntity.Find(playerGrowInfo.AfterLevel + 1);	//次のワールドランクレベル設定

		//現在のレベルの中での経験値割合計算
		if(nextLevelDetail == null)
		{
			// At the top level there is no next row, so the diff below becomes zero and the rate
			// falls back to 1, a full gauge.
			nextLevelDetail = currentLevelDetail;
		}

		float diff = (float)nextLevelDetail.LevelExp - (float)currentLevelDetail.LevelExp;

		if(diff > 0f)
		{
			// Progress within the level, e.g. LevelExp 100 here and 250 next with 175 total exp
			// gives (175 - 100) / 150 = 0.5.
			curretPlayerExpRate = ((float)current_player_exp - (float)currentLevelDetail.LevelExp) / diff;
		}
		else
		{
			curretPlayerExpRate = 1f;
		}
		
		playerExpGaugeFill.anchorMax = new Vector2(curretPlayerExpRate, 0.5f);

		//プレイヤーランクアップアニメーション
		PlayerRankText.text = playerGrowInfo.AfterLevel.ToString();

		//必要な経験値計算
		needPlayerExp = nextLevelDetail.LevelExp - playerGrowInfo.AfterExp;
		if (needPlayerExp > 0)
		{
			PlayerNeedExpText.text = "次のランクまであと " + needPlayerExp.ToString();
		}
		else
		{
			PlayerNeedExpText.text = "次のランクまであと -";
		}
		
		PlayerGetExpText.text = "獲得EXP " + playerGrowInfo.GrowExp;

		//キャラの経験値ゲージ割合計算
		foreach(CharaGrowInfo charaInfo in charaGrowInfoList)
		{
			charaInfo.CurrentExp = charaInfo.AfterExp;
			charaInfo.CurrentLevel = charaInfo.AfterLevel;
			charaInfo.CurrentLevelText.text = "Lv." + charaInfo.CurrentLevel;
			int current_level = charaInfo.CurrentLevel;							//現在のレベルを代入
			// Max level comes from the card's number, looked up through CardCache by serial.
			int max_level = CardCache.GetMaxLevel(CardCache.GetNum(charaInfo.CardSerial));			//レアリティに対するマックスレベルを取る

			//現在のレベルが最大レベルならば100％にする
			if(current_level >= max_level)
			{
				charaInfo.TargetGauge.GetComponent<RectTransform>().anchorMax = new Vector2(1f, 1f);
			}
			else
			{
				//経験値ゲージのアニメーション表示のために割合計算
				float current_exp = charaInfo.CurrentExp - Calc.CalcLvupExp(charaInfo.CardSerial, charaInfo.CurrentLevel);
				// Exp span of the current level, e.g. thresholds 1000 and 1500 with 1200 exp gives
				// 200 / 500 = 0.4.
				float nec_exp = Calc.CalcLvupExp(charaInfo.CardSerial, charaInfo.CurrentLevel + 1) - Calc.CalcLvupExp(charaInfo.CardSerial, charaInfo.CurrentLevel);
				float charaExpRate = current_exp / nec_exp;
				charaInfo.TargetGauge.GetComponent<RectTransform>().anchorMax = new Vector2(charaExpRate, 1f);
			}
		}
		
		// Repeats the rank-up panel work of the OnEnable callback, because a skip can stop the
		// coroutine before that callback runs.
		if(playerGrowInfo.IsLevelUp)
		{
			SoundManager.Play("SE_RE_UI_UP");
			
			//スタミナ回復
			int currentVit = currentLevelDetail.Vit - playerLevelEntity.Find(playerGrowInfo.BeforeLevel).Vit;
			int currentSlot = currentLevelDetail.FriendCnt - playerLevelEntity.Find(playerGrowInfo.BeforeLevel).FriendCnt;
			
			if (currentVit > 0)
			{
				this.transform.FindChild("RankUp/MaxStamina/Cnt").GetComponent<Text>().text = "+" + currentVit;
			}
			else
			{
				this.transform.FindChild("RankUp/MaxStamina").gameObject.SetActive(false);
			}
			
			if (currentSlot > 0)
			{
				this.transform.FindChild("RankUp/MaxFriend/Cnt").GetComponent<Text>().text = "+" + currentSlot;
			}
			else
			{
				this.transform.FindChild("RankUp/MaxFriend").gameObject.SetActive(false);
			}
			
			this.transform.FindChild("RankUp").gameObject.SetActive(true);
		}

		// Ending the step is deferred to this listener, so EventEnd fires only after the final
		// state is shown and Next is tapped.
		NextButton.onClick.AddListener(
			()=>
			{
				SoundManager.Play("SE_SYS_TOUCH", -1, 100, false, false);
				if(EventEnd != null)
				{ 
					EventEnd.Invoke();
				}
			}
		);

		NextButton.gameObject.GetComponent<Button>().interactable = true;
		// Both the Unity Button and the PrirovelButton component are enabled, since OnEnable
		// disabled Next for the duration of the animation.
		NextButton.gameObject.GetComponent<PrirovelButton>().SetEnable(true);
		isDisplayAll = true;
	}
	
	/// <summary>
	/// プレイヤー成長情報設定
	/// </summary>
	public void SetPlayerGrowInfo(int before_level, int before_total_exp, int after_level, int after_total_exp)
	{
		// Example: level 3 with 500 total exp before and level 5 with 900 after gives GrowExp 400,
		// GrowLevel 2 and IsLevelUp true.
		int level_diff = after_level - before_level;
		bool isLevelUp = level_diff > 0 ? true : false;

		//ランクアップかどうかの判定
		isRankUp = isLevelUp;
		
		playerGrowInfo.BeforeExp = before_total_exp;						//獲得前の合計経験値入れる
		playerGrowInfo.GrowExp = after_total_exp - before_total_exp;		//獲得経験値の計算
		playerGrowInfo.AfterExp = after_total_exp;							//獲得後の合計経験値を入れる
		playerGrowInfo.BeforeLevel = before_level;							//獲得前ワールドランクレベル
		playerGrowInfo.GrowLevel = level_diff;								//増加ワールドランクレベルの計算
		playerGrowInfo.AfterLevel = after_level;							//獲得後ワールドランクレベル
		playerGrowInfo.IsLevelUp = isLevelUp;								//ランクアップしたかどうか
		
		// Starts the display at the before state, which PlayPlayerGrowAnim reads to pick the
		// starting level rows.
		current_player_exp = before_total_exp;
		current_player_level = before_level;
	}
	
	/// <summary>
	/// プレイヤーの成長アニメ演出
	/// </summary>
	public void PlayPlayerGrowAnim(UnityAction callback = null)
	{
		// The rows are resolved before the coroutine starts, because its first frame already
		// divides by their LevelExp difference.
		currentLevelDetail = playerLevelEntity.Find(current_player_level);
		nextLevelDetail = playerLevelEntity.Find(current_player_level + 1);
		
		if(nextLevelDetail == null)
		{
			nextLevelDetail = currentLevelDetail;
		}
		
		PlayerRankText.text = current_player_level.ToString();
		
		// Started by name, so StopAllCoroutines in DisplayAll can end it along with the character
		// coroutines.
		StartCoroutine("PlayerGrowAnim", callback);
	}
	
	/// <summary>
	/// プレイヤーの成長アニメ
	/// </summary>
	private IEnumerator PlayerGrowAnim(UnityAction callback = null)
	{
		//変数の初期化
		current_player_exp = playerGrowInfo.BeforeExp;
		current_player_level = playerGrowInfo.BeforeLevel;
		
		float timer = 0f;

		// カウンター
		int frame = 0;

		// Also keeps looping while the level lags, so the level-ups still happen once exp has
		// reached the target.
		while(current_player_exp < playerGrowInfo.AfterExp || current_player_level < playerGrowInfo.AfterLevel)
		{
			//獲得経験値分を計算して合計から現在の持つ経験値を引く
			current_player_exp = (int)Mathf.Lerp(playerGrowInfo.BeforeExp, playerGrowInfo.AfterExp, timer);

			//現在のレベルの中での経験値割合計算
			float diff = (float)nextLevelDetail.LevelExp - (float)currentLevelDetail.LevelExp;

			if(diff > 0f)
			{
				curretPlayerExpRate = ((float)current_player_exp - (float)currentLevelDetail.LevelExp) / diff;
			}
			else
			{
				curretPlayerExpRate = 1f;
			}

			needPlayerExp = nextLevelDetail.LevelExp - current_player_exp;

			timer += Time.deltaTime;
			
			// The inequality test stops level-ups at the top of the table, where next and current
			// are the same row.
			if(current_player_exp >= nextLevelDetail.LevelExp && nextLevelDetail != currentLevelDetail)
			{
				current_player_level++;			//プレイヤーランクを上げる
				
				currentLevelDetail = nextLevelDetail;
				nextLevelDetail = playerLevelEntity.Find(current_player_level + 1);
				
				if(nextLevelDetail == null)
				{
					nextLevelDetail = currentLevelDetail;
				}

				//レベルが上がったら必要経験値を再計算
				needPlayerExp = nextLevelDetail.LevelExp - current_player_exp;

				PlayerRankText.text = current_player_level.ToString();

				SoundManager.Play("SE_RE_UI_UP");

				// PlayerLevelUP用のSS実行
				SpriteStudio flashEffectSs = SpriteStudio.Create("rank_up.dss", "rank_up_", true, "SS");
				// Only the final level-up effect is kept alive and frozen halfway by
				// AnimEventCallback; the intermediate ones destroy themselves.
				if(current_player_level == playerGrowInfo.AfterLevel)
				{
					//最後のエフェクトのみイベントを入れる。半分まで来たら止まる
					flashEffectSs.SetAutoDestroy(false);
					flashEffectSs.AddEvent((flashEffectSs.GetTotalTime() / 2), AnimEventCallback, "stop");
				}
				else
				{
					flashEffectSs.SetAutoDestroy(true);

				}
				// Layer 5 is Unity's built-in UI layer.
				flashEffectSs.gameObject.layer = 5;
				flashEffectSs.renderer.sortingOrder = 1;
				flashEffectSs.transform.SetParent(transform.FindChild("UserExpGauge"), false);
				flashEffectSs.transform.localPosition = new Vector3(0.0f, 0.0f, -100.0f);
			}

			// フレームが多いとダメかなーと思って 4フレームに一回の音にしてみる
			if( frame % 4 == 0 )
			{
				SoundManager.Play("SE_RE_UI_RIRIRI");
			}
			
			frame++;
			yield return new WaitForEndOfFrame();
		}
		if(callback != null)
		{
			callback.Invoke();
		}
		

		// Set after the callback has started the character coroutines, so Update cannot finish
		// before those have begun.
		isPlayerUpdateEnd = true;
	}

	/// <summary>
	/// レベルアップエフェクトのイベントで呼び出し
	/// </summary>
	void AnimEventCallback(SpriteStudio ss, object str)
	{
		if (str.ToString() == "stop")
		{
			// Speed zero freezes the effect on its current frame instead of letting it play out.
			ss.SetSpeed(0f);
		}
	}
	
	/// <summary>
	/// キャラの成長情報追加
	/// </summary>
	public CharaGrowInfo AddCharaGrowInfo(int index, long serial, int before_level, int before_exp, int grow_exp)
	{
		//成長したレベルの計算、ビフォーレベル代入
		int grow_level = Calc.CalcLvupLevel(serial, before_level, before_exp, grow_exp) - before_level;
		int after_level = grow_level + before_level;
		bool is_level_up = grow_level > 0 ? true : false;
		
		//グロー情報作成
		CharaGrowInfo charaGrowInfo = new CharaGrowInfo();
		charaGrowInfo.Index = index;
		charaGrowInfo.CardSerial = serial;
		charaGrowInfo.BeforeExp = before_exp;
		charaGrowInfo.GrowExp = grow_exp;
		charaGrowInfo.AfterExp = before_exp + grow_exp;
		charaGrowInfo.BeforeLevel = before_level;
		charaGrowInfo.GrowLevel = grow_level;
		charaGrowInfo.AfterLevel = after_level;
		charaGrowInfo.IsLevelUp = is_level_up;
		
		//現在のレベルを代入
		charaGrowInfo.CurrentExp = before_exp;
		charaGrowInfo.CurrentLevel = before_level;
		
		//ゲージ入れ物取る
		Transform gaugeHolder = transform.FindChild("MemberBack/TeamMemberExp/CharaFrameExpHolder" + index);
		//ゲージプレハブロード
		GameObject gaugeRes = PRIROVEL.Engine.SingletonBehaviour<PRIROVEL.Engine.ResourceManager>.Instance.Load("CharaExpItem", typeof(GameObject), "CharaExpItem") as GameObject;
		//ゲージオブジェクト生成
		GameObject gaugeObj = GameObject.Instantiate(gaugeRes, gaugeRes.transform.position, Quaternion.identity) as GameObject;
		//ゲージを入れ物に入れる
		gaugeObj.transform.SetParent(gaugeHolder, false);
		//ゲージ取る
		gaugeObj.transform.FindChild("cnt").GetComponent<Text>().text = "+" + charaGrowInfo.GrowExp;
		
		// 成長経験値に応じてゲージを伸ばしておく
		RectTransform fill = gaugeObj.transform.FindChild("gauge/back/fill").GetComponent<RectTransform>();
		//最大レベルなら...長さを100％にする
		if(charaGrowInfo.CurrentLevel == CardCache.GetMaxLevel(CardCache.GetNum(serial)))
		{
			fill.anchorMax = new Vector2(1f, 1f);
		}
		else
		{
			//最大レベルでないならゲージの長さを調整		
			float current_exp = charaGrowInfo.CurrentExp - Calc.CalcLvupExp(charaGrowInfo.CardSerial, charaGrowInfo.CurrentLevel);					//現在の持つ経験値からスタートの経験値を差し引く
			float nec_exp = Calc.CalcLvupExp(charaGrowInfo.CardSerial, charaGrowInfo.CurrentLevel + 1) - Calc.CalcLvupExp(charaGrowInfo.CardSerial, charaGrowInfo.CurrentLevel);        //次のレベルのスタート経験値からスタートの経験値を差し引く
			float charaExpRate = current_exp / nec_exp;				//ここで割合を出してFillの長さを変える
			
			fill.anchorMax = new Vector2(charaExpRate, 1f);
		}
		
		charaGrowInfo.TargetGauge = fill.gameObject;

		// The level text is looked up by the same index suffix and starts at the before level.
		charaGrowInfo.CurrentLevelText = transform.FindChild("MemberBack/TeamMemberExp/CharaLevelText" + index).GetComponent<Text>();
		charaGrowInfo.CurrentLevelText.text = "Lv." + charaGrowInfo.BeforeLevel;

		charaGrowInfoList.Add(charaGrowInfo);
		
		return charaGrowInfo;
	}
	
	/// <summary>
	/// キャラの成長アニメ演出
	/// </summary>
	public void PlayCharaGrowAnim(CharaGrowInfo info)
	{
		// Started by name with one info each, so several characters animate at the same time.
		StartCoroutine("CharaGrowAnim", info);
	}

	/// <summary>
	/// キャラの成長アニメ
	/// </summary>
	/// <param name="info">キャラの成長情報</param>
	private IEnumerator CharaGrowAnim(CharaGrowInfo info)
	{

		//変数初期化
		info.CurrentExp = info.BeforeExp;
		info.CurrentLevel = info.BeforeLevel;

		float timer = 0f;
		int lvupExp = 0;
		int maxLevel = CardCache.GetMaxLevel(CardCache.GetNum(info.CardSerial));	//レアリティごとにマックスレベルを取得

		//レベルアップに必要な経験値代入
		if(info.CurrentLevel < maxLevel)
		{
			// lvupExp is the total exp at which the next level begins, compared below with the
			// running total.
			lvupExp = Calc.CalcLvupExp(info.CardSerial, info.CurrentLevel + 1);
		}

		// カウンター
		int frame = 0;

		while(info.CurrentExp < info.AfterExp || info.CurrentLevel < info.AfterLevel)
		{
			//獲得経験値分を計算して合計から現在の持つ経験値を引く
			info.CurrentExp = (int)Mathf.Lerp(info.BeforeExp, info.AfterExp, timer);

			//獲得経験値がレベルアップ経験値より上回ればレベルアップ
			if(info.CurrentExp >= lvupExp)
			{
				info.CurrentLevel++;															//レベルアップ実行
				info.CurrentLevelText.text = "Lv." + info.CurrentLevel;							//レベル数値を変える

				// CharaLevelUP用のSSロードして、指定座標に移動
				if (info.CurrentLevel <= maxLevel) {
					SpriteStudio flashEffectSs = SpriteStudio.Create("level_up_result.dss", "lv_up_result_", true, "ResultUIController");
					if (flashEffectSs != null) {
						if (info.CurrentLevel == info.AfterLevel)
						{
							//最後のエフェクトのみAutoDestroyを切り、イベントを入れる。半分まで来たら止める
							flashEffectSs.SetAutoDestroy(false);
							flashEffectSs.AddEvent((flashEffectSs.GetTotalTime() / 2), AnimEventCallback, "stop");
						}
						else
						{
							flashEffectSs.SetAutoDestroy(false);
						}
						flashEffectSs.gameObject.layer = 5;
						flashEffectSs.renderer.sortingOrder = 1;
						flashEffectSs.transform.SetParent(transform.FindChild("MemberBack/TeamMemberExp/CharaFrameExpHolder" + info.Index + "/TeamMember" + info.Index), false);
						flashEffectSs.transform.localPosition = new Vector3(0.0f, -25.0f, -100.0f);
						flashEffectSs.transform.localScale = new Vector3(0.7f, 0.7f, 1.0f);
					}
				}

				// At max level the loop stops early; the assignments after it snap to the after
				// values.
				if(info.CurrentLevel < maxLevel)
				{
					lvupExp = Calc.CalcLvupExp(info.CardSerial, info.CurrentLevel + 1);				//次のレベルアップに必要な経験値を獲得
				}
				else
				{
					break;
				}
			}

			timer += Time.deltaTime;

			// フレームが多いとダメかなーと思って 4フレームに一回の音にしてみる
			if( frame % 4 == 0 )
			{
				SoundManager.Play("SE_RE_UI_TERI");
			}
			frame++;

			yield return new WaitForEndOfFrame();
		}

		// The snap makes CurrentExp equal AfterExp, which Update requires before it counts this
		// character as done.
		info.CurrentExp = info.AfterExp;			//値の修正
		info.CurrentLevel = info.AfterLevel;		//値の修正

		//レベルテキスト値を代入
		info.CurrentLevelText.text = "Lv." + info.CurrentLevel;
	}

	private void Update()
	{
		//チュートリアル最後までしていなかったら...
		if (!SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.END))
		{
			if(SingletonBehaviour<Tutorial>.Instance.IsDemo() && !SingletonBehaviour<Tutorial>.Instance.IsEndDemo())
			{
				NextButton.gameObject.GetComponent<Button>().interactable = false;				//デモ中はボタンをinteractable falseにする
				if (SingletonBehaviour<Tutorial>.Instance.IsFingerAnime())
				{
					SingletonBehaviour<Tutorial>.Instance.DeleteFingerAnime();
				}
			}
			else
			{
				// DisplayAll が呼ばれたら
				if(isDisplayAll)
				{
					NextButton.gameObject.GetComponent<Button>().interactable = true;			// 下部ボタンinteractable true
				}

				// 指を出していなかったら...
				if (!isFinger)
				{
					// 結果画面中だけ指アニメーションを表示させてリストナーで消す
					SingletonBehaviour<Tutorial>.Instance.SetTapFingerAnime(NextButton.gameObject, Vector3.zero, "ResultUIController", 0f, 0, "Default");
					isFinger = true;
					// リスナー登録。タップしたら消しておく
					NextButton.onClick.AddListener(()=>{
						// 終了/ナビを非表示にする
						SingletonBehaviour<Tutorial>.Instance.DeleteFingerAnime();
						SingletonBehaviour<Tutorial>.Instance.OnCloseDemo();
					});
				}
			}
		}

		//現在のレベルの中での経験値割合計算
		float diff = (float)nextLevelDetail.LevelExp - (float)currentLevelDetail.LevelExp;

		if (diff > 0f)
		{
			curretPlayerExpRate = ((float)current_player_exp - (float)currentLevelDetail.LevelExp) / diff;
		}
		else
		{
			curretPlayerExpRate = 1f;
		}
		
		playerExpGaugeFill.anchorMax = new Vector2(curretPlayerExpRate, 0.5f);

		//必要な経験値
		if(needPlayerExp > 0)
		{
			PlayerNeedExpText.text = "次のランクまであと " + needPlayerExp.ToString();
		}
		else 
		{
			PlayerNeedExpText.text = "次のランクまであと -";
		}
		
		PlayerGetExpText.text = "獲得EXP " + playerGrowInfo.GrowExp;

		bool isAllUpdateDone = true;

		//キャラの計算
		foreach(CharaGrowInfo charaInfo in charaGrowInfoList)
		{
			//レベルがマックスならば
			if(charaInfo.CurrentLevel >= CardCache.GetMaxLevel(CardCache.GetNum(charaInfo.CardSerial)))
			{
				// キャラテキストにレベル表示
				charaInfo.CurrentLevelText.text = "Lv." + charaInfo.CurrentLevel;
				//ゲージ幅100%
				charaInfo.TargetGauge.GetComponent<RectTransform>().anchorMax = new Vector2(1f, 1f);
			}
			else
			{
				//次へのレベルアップの経験値の取得
				float target_exp = Calc.CalcLvupExp(charaInfo.CardSerial, charaInfo.CurrentLevel + 1) - Calc.CalcLvupExp(charaInfo.CardSerial, charaInfo.CurrentLevel);
				//現在の経験値の取得
				float current_exp = charaInfo.CurrentExp - Calc.CalcLvupExp(charaInfo.CardSerial, charaInfo.CurrentLevel);

				float rate = 1f;
				// A zero span falls back to a full gauge.
				if (target_exp > 0) {
					rate = current_exp / target_exp;
				}

				charaInfo.TargetGauge.GetComponent<RectTransform>().anchorMax = new Vector2(rate, 1f);
			}

			// charaInfo.CurrentExp が AfterExp に追いついているか
			if ( charaInfo.CurrentExp != charaInfo.AfterExp )
			{
				isAllUpdateDone = false;
			}
		}

		//全ての更新が終わっていて、まだ最終表示していなければ
		if(isPlayerUpdateEnd && isAllUpdateDone && (!isDisplayAll) )
		{
			Debug.Log("ExpViewer DisplayAll");
			DisplayAll();
		}
	}
}
