/*
 * Keeps one static list of the player's unlocked quests and answers progress questions by
 * combining it with the quest, episode and special master tables. SetTable replaces the list and
 * Update merges rows into it. Each row is matched by questNo and created when absent; only the
 * keys listed in keys are copied, each read as an int and stored through QuestClass.Set as text. A
 * quest counts as open when it is in the list, and as cleared when its Complete_Flag is 1. Episode
 * queries fetch the episode's quests from the master with a filter string and test each one
 * against the list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// 解放済みクエストのキャッシュ(GetUserData の result.quests : [{questNo, completeFlag, ...}])
/// </summary>
public static class QuestCache
{
	/// <summary>
	/// クエスト種別(QuestDetail.QuestKind)
	/// </summary>
	public enum QuestKind
	{
		NORMAL = 1,
		EX = 2,
		UEX = 3,
		INFINITE = 4,
		INFINITE_EX = 5,
		INFINITE_UEX = 6,
	}

	private static List<QuestClass> questClass = new List<QuestClass>();

	// 対人戦が開くクエストNo(GetUserData の result.pvpOpenQuestNo)
	public static int PvpOpenQuestNo = 0;
	// オートバトルが開くクエストNo(GetUserData の result.autoBattleOpenQuestNo)
	public static int AutoBattleOpenQuestNo = 0;

	/// <summary>
	/// Update copies only these keys. A key absent from a row leaves the stored value unchanged, so
	/// a partial row updates just the fields it carries.
	/// </summary>
	private static readonly string[] keys = {
		"completeFlag", "playCnt", "clearCnt",
		"challenge1ClearFlag", "challenge2ClearFlag", "challenge3ClearFlag", "challenge4ClearFlag",
		"unlockFlag", "startFlag",
		"condition1Flag", "condition2Flag", "condition3Flag", "condition4Flag", "condition5Flag",
	};

	/// <summary>
	/// 一覧を置き換える
	/// </summary>
	public static void SetTable(IList list)
	{
		// Clearing first means quests missing from the new list stop counting as open.
		questClass.Clear();
		Update(list);
	}

	/// <summary>
	/// クエスト情報を更新する(無いクエストは追加)
	/// </summary>
	public static void Update(IList list)
	{
		if (list == null)
		{
			return;
		}
		// Each element must be a Dictionary<string, object>; the foreach casts it and throws
		// InvalidCastException on anything else.
		foreach (Dictionary<string, object> json in list)
		{
			int questNo = JsonUtil.getIntValue(json, "questNo");
			// Find is a linear search, so merging n rows into m cached quests takes about n×m
			// comparisons.
			QuestClass quest = Find(questNo);
			if (quest == null)
			{
				quest = new QuestClass(questNo);
				questClass.Add(quest);
			}
			foreach (string key in keys)
			{
				if (json.ContainsKey(key))
				{
					quest.Set(key, JsonUtil.getIntValue(json, key).ToString());
				}
			}
		}
	}

	public static QuestClass Find(int questNo)
	{
		// Returns the first match or null. Update looks up a quest before adding it, so the list
		// holds at most one entry per questNo.
		return questClass.Find(quest => quest.Quest_No == questNo);
	}

	public static void Clear()
	{
		questClass.Clear();
	}

	/// <summary>
	/// 解放済みか
	/// </summary>
	public static bool IsOpenQuest(int questNo)
	{
		return Find(questNo) != null;
	}

	/// <summary>
	/// 挑戦中のクエストがあるか
	/// </summary>
	public static bool IsStartQuest()
	{
		return questClass.Exists(quest => quest.Start_Flag == 1);
	}

	private static bool isClear(int questNo)
	{
		QuestClass quest = Find(questNo);
		return quest != null && quest.Complete_Flag == 1;
	}

	private static List<QuestDetail> episodeQuests(int episodeNo)
	{
		return SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().FindCollection("episodeNo == " + episodeNo);
	}

	/// <summary>
	/// エピソードのクエストが一つでも解放されているか
	/// </summary>
	public static bool IsAvailableEpisode(int episodeNo)
	{
		return episodeQuests(episodeNo).Exists(detail => IsOpenQuest(detail.QuestNo));
	}

	/// <summary>
	/// エピソードのクエストを全てクリアしたか
	/// </summary>
	public static bool IsClearEpisode(int episodeNo)
	{
		List<QuestDetail> list = episodeQuests(episodeNo);
		// An episode with no quests in the master returns false, instead of the true that
		// TrueForAll gives for an empty list.
		return list.Count > 0 && list.TrueForAll(detail => isClear(detail.QuestNo));
	}

	/// <summary>
	/// エピソードで解放済みの一番新しいクエストNo(無ければ0)
	/// </summary>
	public static int GetNewestQuestNo(int episodeNo)
	{
		int ret = 0;
		foreach (QuestDetail detail in episodeQuests(episodeNo))
		{
			// Picks the largest open QuestNo, not the last one in master order. For example, if
			// 103 and 101 are open, the result is 103.
			if (IsOpenQuest(detail.QuestNo) && detail.QuestNo > ret)
			{
				ret = detail.QuestNo;
			}
		}
		return ret;
	}

	/// <summary>
	/// エピソードで開催中の特殊クエスト(無ければnull)
	/// </summary>
	public static SpecialDetail GetSpecialDetail(int episodeNo)
	{
		DateTime now = ServerTime.GetDateTime;
		List<SpecialDetail> list = SingletonBehaviour<Master>.Instance.FindEntity<SpecialEntity>().FindCollection("startEpisodeNo == " + episodeNo);
		foreach (SpecialDetail detail in list)
		{
			// Both bounds are inclusive. When periods overlap, the first matching record in master
			// order wins.
			if (detail.StartDate <= now && now <= detail.EndDate)
			{
				return detail;
			}
		}
		return null;
	}

	/// <summary>
	/// メインクエスト(メインのエピソードの通常クエスト)を全てクリアしたか。
	/// _newestQuestNo には解放済みの一番新しいメインクエストNo
	/// </summary>
	public static bool IsMainAllClear(ref int _newestQuestNo)
	{
		bool allClear = true;
		int count = 0;
		EpisodeEntity episodeEntity = SingletonBehaviour<Master>.Instance.FindEntity<EpisodeEntity>();
		List<QuestDetail> list = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().FindCollection("questNo > 0");
		foreach (QuestDetail detail in list)
		{
			// Keeps only quests whose QuestKind is NORMAL (1) or lower.
			if (detail.QuestKind > (int)QuestKind.NORMAL)
			{
				continue;
			}
			EpisodeDetail episode = episodeEntity.Find(detail.EpisodeNo);
			// Skips quests that have no episode record or whose EpisodeKind is above 1.
			if (episode == null || episode.EpisodeKind > 1)
			{
				continue;
			}
			count++;
			// _newestQuestNo is only ever raised, never reset, so the caller's starting value acts
			// as a floor; pass 0 to get a plain maximum.
			if (IsOpenQuest(detail.QuestNo) && detail.QuestNo > _newestQuestNo)
			{
				_newestQuestNo = detail.QuestNo;
			}
			if (!isClear(detail.QuestNo))
			{
				allClear = false;
			}
		}
		// Returns false when no quest passes both filters, even though allClear is still true.
		return count > 0 && allClear;
	}

	/// <summary>
	/// 対人戦が開いているか
	/// </summary>
	public static bool IsOpenPvPQuestNo()
	{
		// A quest number of 0 or below means there is no unlock condition, so PvP counts as open.
		return PvpOpenQuestNo <= 0 || isClear(PvpOpenQuestNo);
	}

	/// <summary>
	/// オートバトルが開いているか
	/// </summary>
	public static bool IsOpenAutoBattle()
	{
		return AutoBattleOpenQuestNo <= 0 || isClear(AutoBattleOpenQuestNo);
	}

	/// <summary>
	/// オートバトル説明デモを飛ばすか(オートバトルが開いていれば説明は済んでいる)
	/// </summary>
	public static bool IsAutoBattleDemoSkip()
	{
		return IsOpenAutoBattle();
	}
}
