/*
 * Drives the screens after a battle. A send method posts the outcome once. The quest response then
 * builds an ordered list of viewer panels, and next() walks through it, hiding the current panel
 * and showing the following one. Each viewer's EventEnd event is wired to next, so when one viewer
 * ends, the sequence advances. When the index runs past the list, finish loads the field map and
 * unloads the battle and result scenes. isSend and isFinish make sending and finishing happen at
 * most once per instance. The PvP path shows no panels and finishes directly.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;
using GameRequest;

/// <summary>
/// 戦闘結果画面("ResultCanvas4")の進行.
/// QuestEndCall/PVPEndCall で戦闘の結果をサーバーに送り(endQuest/endPvp)、返ってきたら
/// 経験値・報酬・初回クリア・ミッションの画面を順に出し、最後にフィールドマップへ戻る.
/// 結果を送ったら中断用の保存は消す.
/// </summary>
public class ResultUIController : MonoBehaviour
{
	/// <summary>
	/// 対人戦の相手の情報(PvpTop が戦闘の前に入れる).
	/// </summary>
	public static class PvpEnemyPlayerInfo
	{
		/// <summary>
		/// Static fields, so the values stay until they are overwritten, across battles and screen
		/// instances.
		/// </summary>
		public static int TitleNo = 0;
		public static int Rank = 0;
		public static string Comment = string.Empty;
		public static int LeaderCardLevel = 0;
	}

	public ExpViewer expViewer;									// 経験値
	public ClearRewardViewer clearRewardViewer;					// 報酬
	public FirstClearRewardViewer firstClearRewardViewer;		// 初回クリア
	public BattleMissionResultViewer missionResultViewer;		// ミッション

	/// <summary>
	/// Must be set through Work before either send method is called; while it is null, both return
	/// without sending.
	/// </summary>
	private BattleWork work = null;
	private List<GameObject> viewerList = new List<GameObject>();
	private List<Button> nextButtonList = new List<Button>();
	/// <summary>
	/// -1 means no panel has been shown yet; the first call to next() moves it to 0.
	/// </summary>
	private int viewerIndex = -1;
	private bool isSend = false;
	private bool isFinish = false;

	/// <summary>
	/// 戦闘の状態.
	/// </summary>
	public BattleWork Work
	{
		get { return work; }
		set { work = value; }
	}

	/// <summary>
	/// 各画面は結果が返ってから順に出す(初回クリアは自分の連続表示ごと隠す).
	/// </summary>
	void Awake()
	{
		// Null viewers are skipped here and in questEndResponse, so any panel can be left
		// unassigned.
		foreach (MonoBehaviour viewer in new MonoBehaviour[] { expViewer, clearRewardViewer, firstClearRewardViewer, missionResultViewer })
		{
			if (viewer != null)
			{
				viewer.gameObject.SetActive(false);
			}
		}
		if (firstClearRewardViewer != null)
		{
			// The parent is hidden as well. next() reactivates the parent of each panel it shows,
			// which brings this container back.
			firstClearRewardViewer.transform.parent.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// 戦闘の成績(PlayStats.GetParametersHashtable).
	/// </summary>
	private Hashtable getStats()
	{
		// Falls back to an empty table, which isSuccess reads as a loss.
		return (work != null && work.Stats != null) ? work.Stats.GetParametersHashtable() : new Hashtable();
	}

	private static bool isSuccess(Hashtable _stats)
	{
		// Needs a boxed bool under "success"; a missing key counts as a failure.
		return _stats.ContainsKey("success") && (bool)_stats["success"];
	}

	/// <summary>
	/// クエストの結果を送る.
	/// </summary>
	public void QuestEndCall()
	{
		if (isSend || work == null)
		{
			return;
		}
		isSend = true;

		Hashtable stats = getStats();
		Hashtable param = new Hashtable();
		param["questNo"] = work.GetQuestNo();
		param["battleNo"] = work.GetBattleNo();
		param["result"] = isSuccess(stats) ? 1 : 0;
		param["zeni"] = work.Zeni;
		param["stats"] = stats;

		// Captured before the request so the experience panel can compare them with the cache
		// values read after the response.
		int beforeLevel = PlayerParameterCache.GetLevel();
		int beforeExp = PlayerParameterCache.GetExpTotal();
		AppRequest.Send("endQuest", param, User.ApplyResult, new RequestDelegate((RequestParameter _parameter) =>
		{
			// The stats table captured at send time is checked again, so the panel choice matches
			// the result value that was sent.
			questEndResponse(_parameter, beforeLevel, beforeExp, isSuccess(stats));
		}), null, false);
	}

	/// <summary>
	/// 対人戦の結果を送る.
	/// </summary>
	public void PVPEndCall()
	{
		if (isSend || work == null)
		{
			return;
		}
		isSend = true;

		Hashtable stats = getStats();
		Hashtable param = new Hashtable();
		param["eventNo"] = work.GetQuestNo();
		param["battleNo"] = work.GetBattleNo();
		param["result"] = isSuccess(stats) ? 1 : 0;
		param["stats"] = stats;

		AppRequest.Send("endPvp", param, User.ApplyResult, new RequestDelegate((RequestParameter _parameter) =>
		{
			// When a forced move is in progress, nothing below runs, not even the removal of the
			// save data.
			if (AppRequestHandling.IsForceMoving(_parameter))
			{
				return;
			}
			// The suspend save is removed whether or not the request failed, and then the screen
			// goes straight to the field map.
			BattleWork.RemoveSaveData();
			finish();
		}), null, false);
	}

	private void questEndResponse(RequestParameter _parameter, int _beforeLevel, int _beforeExp, bool _isSuccess)
	{
		if (AppRequestHandling.IsForceMoving(_parameter))
		{
			return;
		}
		// Removal happens before the IsFailed check, so a failed request still clears the save and
		// then finishes without showing any panel.
		BattleWork.RemoveSaveData();

		if (_parameter.IsFailed)
		{
			finish();
			return;
		}

		Dictionary<string, object> result = AppRequest.GetResult(_parameter);
		// Counts as a first clear only when the key is present and nonzero.
		bool isFirstClear = (result != null && result.ContainsKey("firstClear") && JsonUtil.getIntValue(result, "firstClear") != 0);

		// 勝てなかった戦闘は経験値の画面だけ(得たものはない)
		viewerList.Clear();
		nextButtonList.Clear();
		if (expViewer != null)
		{
			expViewer.SetPlayerGrowInfo(_beforeLevel, _beforeExp, PlayerParameterCache.GetLevel(), PlayerParameterCache.GetExpTotal());
			addViewer(expViewer.gameObject, expViewer.EventEnd, expViewer.NextButton);
		}
		// A loss stops after the experience panel, or finishes at once if that panel is
		// unassigned.
		if (!_isSuccess)
		{
			next();
			return;
		}
		if (clearRewardViewer != null)
		{
			// Shows the Zeni value from the battle state that was sent, not a value from the
			// response.
			clearRewardViewer.ZeniCnt = work.Zeni;
			if (result != null && result.ContainsKey("drops"))
			{
				addDrops(result["drops"] as IList);
			}
			addViewer(clearRewardViewer.gameObject, clearRewardViewer.EventEnd, clearRewardViewer.NextButton);
		}
		if (firstClearRewardViewer != null && isFirstClear)
		{
			addViewer(firstClearRewardViewer.gameObject, firstClearRewardViewer.EventEnd, firstClearRewardViewer.NextButton);
		}
		if (missionResultViewer != null)
		{
			setChallenges(result);
			addViewer(missionResultViewer.gameObject, missionResultViewer.EventEnd, missionResultViewer.NextButton);
		}
		next();
	}

	/// <summary>
	/// 敵が落としたキャラとアイテムを報酬の一覧に並べる(ゼニーは数えて出す).
	/// </summary>
	private void addDrops(IList _drops)
	{
		Master master = SingletonBehaviour<Master>.Instance;
		foreach (Dictionary<string, object> drop in _drops)
		{
			int itemNo = JsonUtil.getIntValue(drop, "itemNo");
			int itemCnt = JsonUtil.getIntValue(drop, "itemCnt");
			string name;
			string list;
			string image;
			// Numbers below 2000000 are looked up as cards, 2000001 is skipped, and all others are
			// looked up as items. For example, 1500 makes a card row and 2000005 an item row.
			if (itemNo < 2000000)
			{
				CardDetail card = master.FindEntity<CardEntity>().Find(itemNo);
				// A missing master record shows the number itself as the name.
				name = card != null ? card.Name : itemNo.ToString();
				list = "CharaList";
				image = "CharaImage";
			}
			else if (itemNo == 2000001)
			{
				continue;
			}
			else
			{
				ItemDetail item = master.FindEntity<ItemEntity>().Find(itemNo);
				name = item != null ? item.Name : itemNo.ToString();
				list = "ItemList";
				image = "ItemImage";
			}
			// Each drop creates a new row under the viewer's CharaList or ItemList child, holding
			// an Image icon and a Text label such as "Name x3".
			GameObject row = new GameObject(name);
			row.transform.SetParent(clearRewardViewer.transform.FindChild(list), false);
			GameObject icon = new GameObject(image);
			icon.AddComponent<Image>();
			icon.transform.SetParent(row.transform, false);
			Text text = new GameObject("Text").AddComponent<Text>();
			text.text = name + " x" + itemCnt;
			text.transform.SetParent(icon.transform, false);
		}
	}

	/// <summary>
	/// ミッションの画面にクエストの4つのチャレンジの文と状態を入れる(endQuest の challenges: 0 未達成, 1 達成済み, 2 今回達成).
	/// </summary>
	private void setChallenges(Dictionary<string, object> _result)
	{
		IList states = (_result != null && _result.ContainsKey("challenges")) ? _result["challenges"] as IList : null;
		QuestDetail quest = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().Find(work.GetQuestNo());
		// Without the quest record, all four challenge numbers are 0.
		int[] challengeNo = (quest != null) ? new int[] { quest.Challenge1No, quest.Challenge2No, quest.Challenge3No, quest.Challenge4No } : new int[4];
		int[] state = new int[4];
		for (int i = 0; i < 4; i++)
		{
			// A missing or short challenges array leaves the remaining states at 0.
			// Convert.ToInt32 accepts any boxed numeric type.
			state[i] = (states != null && i < states.Count) ? System.Convert.ToInt32(states[i]) : 0;
			QuestChallengeDetail challenge = SingletonBehaviour<Master>.Instance.FindEntity<QuestChallengeEntity>().Find(challengeNo[i]);
			// Child names are zero-based, BattleMission0 to BattleMission3, and each must exist or
			// the lookup throws.
			missionResultViewer.transform.FindChild("BattleMission" + i + "/BattleMissionText").GetComponent<Text>().text = (challenge != null) ? challenge.Info : string.Empty;
		}
		missionResultViewer.Challenge1ClearState = state[0];
		missionResultViewer.Challenge2ClearState = state[1];
		missionResultViewer.Challenge3ClearState = state[2];
		missionResultViewer.Challenge4ClearState = state[3];
	}

	private void addViewer(GameObject _viewer, UnityEngine.Events.UnityEvent _eventEnd, Button _nextButton)
	{
		// The button is added even when null, so nextButtonList stays aligned index by index with
		// viewerList.
		nextButtonList.Add(_nextButton);
		_viewer.SetActive(false);
		if (_eventEnd != null)
		{
			// Listeners are added, not replaced, so each time this viewer's EventEnd fires it
			// calls next again.
			_eventEnd.AddListener(next);
		}
		viewerList.Add(_viewer);
	}

	/// <summary>
	/// 次の画面へ. 最後ならフィールドマップへ戻る.
	/// </summary>
	private void next()
	{
		// This guard skips the hide step on the first call, when viewerIndex is still -1.
		if (viewerIndex >= 0 && viewerIndex < viewerList.Count)
		{
			viewerList[viewerIndex].SetActive(false);
		}
		viewerIndex++;
		// An empty list, with every viewer unassigned, finishes at once.
		if (viewerIndex >= viewerList.Count)
		{
			finish();
			return;
		}
		// 次へのボタンは画面で共通: 前の画面の分を外してから開く
		if (nextButtonList[viewerIndex] != null)
		{
			nextButtonList[viewerIndex].onClick.RemoveAllListeners();
		}
		viewerList[viewerIndex].SetActive(true);
		// The parent is activated too, which reveals the first-clear container that Awake hid.
		viewerList[viewerIndex].transform.parent.gameObject.SetActive(true);
	}

	/// <summary>
	/// フィールドマップへ戻る.
	/// </summary>
	private void finish()
	{
		if (isFinish)
		{
			return;
		}
		// Set before loading, so later calls from the response handlers or from next() do nothing.
		isFinish = true;

		PFSceneManager sceneManager = SingletonBehaviour<PFSceneManager>.Instance;
		// MoveRequestStartArea runs only when loading returns a root that has a FieldMap
		// component. The load is requested before the other two scenes are unloaded.
		GameObject root = sceneManager.LoadScene("FieldMap");
		if (root != null)
		{
			FieldMap fieldMap = root.GetComponent<FieldMap>();
			if (fieldMap != null)
			{
				fieldMap.MoveRequestStartArea();
			}
		}
		// Each unload is guarded by GetScene, so a scene that is already gone is not unloaded
		// again.
		if (sceneManager.GetScene("BattleController") != null)
		{
			sceneManager.UnloadScene("BattleController");
		}
		if (sceneManager.GetScene("ResultCanvas4") != null)
		{
			sceneManager.UnloadScene("ResultCanvas4");
		}
	}
}
