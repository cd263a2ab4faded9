/*
 * Fills one row of the PvP ranking from a rank_list entry: rank, player name, up to five team
 * characters and the score for the chosen ranking type. SetParam parses the team slots, adds the
 * own-row marker when isOwn is 1, and creates a character frame under each FrameImage child. It
 * then picks the score field by rank type and writes the texts through setCharaStatus. The marker
 * object belongs to the row and is destroyed with it.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// PVPランキング：1チーム分の表示
/// </summary>
public class PvpRankingTeam : MonoBehaviour
{
	public Text TypeName;

	/// <summary>
	/// Created only for the player's own row and destroyed in OnDestroy together with this row.
	/// </summary>
	GameObject MyIconObj;

	public void OnDestroy()
	{
		if (MyIconObj) Destroy(MyIconObj);
	}

	// データ設定
	public void SetParam(PvpRankingChangeViewList.RankType rankType, Dictionary<string, object> data ,int index ,bool isEvent)
	{
		int rank = JsonUtil.getIntValue(data, "rank");
		string name = JsonUtil.getStringValue(data, "playerName");
		int titleNo = JsonUtil.getIntValue(data, "titleNo");

		// Five slots, where 0 means empty. They are filled from up to six item_no keys.
		int[] charaNos = new int[5];

		// パーティ
		if (data["team"] is IDictionary)
		{
			IDictionary team = data["team"] as IDictionary;
			Hashtable teamHashtable = new Hashtable(team);

			int n = 0;
			// An empty item_no keeps its slot as 0, while -1 is dropped without using a slot, and
			// the loop stops once five slots are filled. Example: "12", "-1", "", "7" gives 12, 0,
			// 7 in slots 1 to 3. Each item_no key read here must be present, since ToString is
			// called on its value.
			for (int i = 1; i <= 6; i++)
			{
				string item_no = teamHashtable["item_no" + i].ToString();

				if (item_no == string.Empty)
				{
					charaNos[n++] = 0;
					if (n == 5) break;
					continue;
				}

				int no = int.Parse(item_no);

				if (no == -1) continue;

				charaNos[n++] = no;

				if (n == 5) break;
			}
		}

		// 自分の場合
		int isOwn = JsonUtil.getIntValue(data, "isOwn");
		if (isOwn == 1)
		{
			createMyIcon();
		}

		// flagNo is the 1-based slot and matches the child names FrameImage1 to FrameImage5. It
		// also advances for empty slots, so their frames stay blank.
		int flagNo = 0;

		foreach (var chara in charaNos)
		{
			flagNo++;
			if (chara == 0) continue;

			CardDetail card = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find(chara);

			GameObject parentObj = transform.Find("FrameImage" + flagNo).gameObject;

			GameObject charaFrameObj = Instantiate(ResourceManager.Instance.Load("CharaFrame", typeof(GameObject), "PvpTop")) as GameObject;
			if (charaFrameObj)
			{
				if (parentObj)
				{
					charaFrameObj.transform.SetParent(parentObj.transform);
				}

				RectTransform charaFrameRectTransform = charaFrameObj.GetComponent<RectTransform>();
				charaFrameRectTransform.anchoredPosition = new Vector2(0, 0);

				// A character number that is not in the master data still gets a frame, but the
				// frame is left unfilled.
				if (card != null)
				{
					// The first argument is unique across the list. Example: index 2 and slot 3
					// give 2 * 5 + 3 = 13.
					charaFrameObj.GetComponent<CharaFrame>().SetParam(index * 5 + flagNo, card.ImageBaseName + "_th", card.ForceNo, card.RareNo, "imageData.", 0, "PvpTop");
					charaFrameObj.GetComponent<CharaFrame>().SetNoTouchColor(true);
				}
			}
		}
        // Each rank type reads a different field of the entry, and point stays 0 if no case
        // matches.
        int point = 0;
		// ランク情報設定
		switch (rankType)
		{

			case PvpRankingChangeViewList.RankType.POINT:
				if (TypeName)
				{
					TypeName.text = string.Empty;

					// isEvent selects the event-point label instead of the medal label. PvpRanking
					// passes false.
					if (isEvent)
					{
						TypeName.text = LocalizedString.Get("pvpRankingEventPoint");
					}
					else
					{
						TypeName.text = LocalizedString.Get("pvpRankingMedal");
					}
				}
                point = JsonUtil.getIntValue(data, "point");

                break;
			case PvpRankingChangeViewList.RankType.WIN:
				if (TypeName)
				{
					TypeName.text = LocalizedString.Get("pvpRankingWin");
				}
                point = JsonUtil.getIntValue(data, "winCnt");
                break;

			case PvpRankingChangeViewList.RankType.WINNING:
				if (TypeName)
				{
					TypeName.text = LocalizedString.Get("pvpRankingWinningStreak");
				}
                point = JsonUtil.getIntValue(data, "maxWinSerial");
                break;

			case PvpRankingChangeViewList.RankType.DAMAGE:
				if (TypeName)
				{
					TypeName.text = LocalizedString.Get("pvpRankingDamage");
				}
                point = JsonUtil.getIntValue(data, "maxDamage");
                break;
		}

        // 情報設定
        setCharaStatus(rank, titleNo, name, point);
	}

    private void createMyIcon()
    {
        MyIconObj = Instantiate(ResourceManager.Instance.Load("PvpRankingMyIcon", typeof(GameObject), "PvpTop")) as GameObject;
        if (!MyIconObj) return;

        MyIconObj.transform.SetParent(transform);
        RectTransform rectTransform = MyIconObj.GetComponent<RectTransform>();

        if (!rectTransform) return;

        // The marker is placed at a fixed offset from the row's pivot.
        rectTransform.localPosition = new Vector2(-234f, 26f);
    }

    /// <summary>
    /// 状態値を設定する.
    /// </summary>
    /// <param name="rank"></param>
    /// <param name="titleNo"></param>
    /// <param name="name"></param>
    /// <param name="point"></param>
    void setCharaStatus(int rank, int titleNo, string name,int point)
    {
        // パネルを探す
        GameObject panel;
        // The row prefab is expected to hold TitleImage with Rank, Title and Point children. Rank,
        // name and score are written there as text.
        panel = transform.Find("TitleImage").gameObject;
        if (panel == null) return;

        GameObject rankObj;
        rankObj = panel.transform.Find("Rank").gameObject;
        if (rankObj)
        {
            // ランク
            Text rankText = rankObj.GetComponent<Text>();
            rankText.text = rank.ToString();
        }

        GameObject nameObj;
        nameObj = panel.transform.Find("Title").gameObject;
        if (nameObj)
        {
            // 名前
            Text rankText = nameObj.GetComponent<Text>();
            rankText.text = name;
        }

        GameObject pointObj;
        pointObj = panel.transform.Find("Point").gameObject;
        if (pointObj)
        {
            // 点数
            Text rankText = pointObj.GetComponent<Text>();
            rankText.text = point.ToString();
        }
    }
}
