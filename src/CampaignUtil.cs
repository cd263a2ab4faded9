/*
 * Decides whether campaigns of a type are active now by filtering master campaign rows against
 * server time, once the tutorial is finished. Callers may pass a dictionary that caches the master
 * query per campaign type across calls, and a list that receives every active row. The quest
 * variant repeats this over the fixed quest campaign types and merges the results.
 */
using System;
using System.Collections.Generic;
using PRIROVEL.Engine;
using UnityEngine;


public class CampaignUtil
{
    public static List<CampaignType> questCampains = new List<CampaignType>()
    {
        CampaignType.QuestDropUP,
        CampaignType.QuestExpUP,
        CampaignType.QuestStaminaDOWN,
        CampaignType.QuestCharaExpUP,
        CampaignType.QuestAttackUp,
        CampaignType.QuestRecoverUP,
        CampaignType.QuestHpUP,
        CampaignType.QuestAllParamUP
    };

    public static Color TextColor = new Color(0.08627451f, 0.84313726f, 0.15686275f);

    public static bool IsRunning(
        CampaignType campaignType,
        Dictionary<CampaignType, List<CampaignDetail>> cachedDictionary = null
    )
    {
        List<CampaignDetail> result = null;
        return IsRunning(campaignType, ref result, cachedDictionary);
    }

    public static bool IsRunning(
        CampaignType campaignType,
        ref List<CampaignDetail> resultList, 
        Dictionary<CampaignType, List<CampaignDetail>> cachedDictionary = null)
    {
        // A reused result list is emptied first so it only holds rows from this call.
        if (resultList != null)
        {
            resultList.Clear();
        }
        Tutorial tutorial = SingletonBehaviour<Tutorial>.Instance;
        // Before the tutorial reaches its end step no campaign counts as running, and the result
        // list stays empty.
        if (!tutorial.IsTutorialStep(TutorialStep.END))
            return false;
        // 該当キャンペーンリストを取得する
        List<CampaignDetail> campaigns = null;
        if (cachedDictionary != null && cachedDictionary.ContainsKey(campaignType))
        {
            campaigns = cachedDictionary[campaignType];
        }
        else
        {
            campaigns = Master.Instance.FindEntity<CampaignEntity>().FindCollection("campaignType==" + (int)campaignType);
            // The query result is cached even when no row is active, so later calls with the same
            // dictionary skip the master lookup.
            if (cachedDictionary != null)
            {
                cachedDictionary[campaignType] = campaigns;
            }
        }

        bool result = false;
        // The loop does not stop at the first hit, so every active row reaches the result list.
        foreach (CampaignDetail campaign in campaigns)
        {
            // 時間チェック
            if (IsDuring(campaign.BeginDate, campaign.EndDate))
            {
                if (resultList != null)
                    resultList.Add(campaign);
                result = true;
            }
        }

        return result;
    }

    public static bool IsQuestCampaignRunning(ref List<CampaignDetail> resultList, 
                                              Dictionary<CampaignType, List<CampaignDetail>> cachedDictionary = null)
    {
        // The caller's list is replaced rather than appended to, and each type gets a fresh list
        // that IsRunning clears and fills.
        resultList = new List<CampaignDetail>();
        foreach (CampaignType campaignType in questCampains)
        {
            List<CampaignDetail> detailList = new List<CampaignDetail>();
            IsRunning(campaignType, ref detailList, cachedDictionary);
            resultList.AddRange(detailList);
        }

        if (resultList.Count > 0)
            return true;
        return false;
    }

    // 時間内かどうかを調べる
    // 現在時間がbeginDate以上かつendDate以下かどうか
    public static bool IsDuring(DateTime beginDate, DateTime endDate)
    {
        DateTime now = ServerTime.GetDateTime;
        // Both bounds are inclusive: with begin 10:00 and end 12:00, a server time of exactly
        // 12:00 still counts as during.
        if (beginDate <= now && now <= endDate)
            return true;
        return false;
    }
}
