/*
 * Builds a centred row of circle icons, one per page, and lights the one that matches a 1-based
 * page number. SetMaxCnt destroys and rebuilds the row; SetIconPos switches the "OnImage" child of
 * each icon.
 */
using UnityEngine;
using System.Collections.Generic;

public class ComViewBannerPos : MonoBehaviour
{
	public GameObject CircleIcon;

	private List<GameObject> iconTeamSelectList = null;
	private int		nowTeamNo = 0;

	public void SetMaxCnt(int maxCnt)
	{
		if (iconTeamSelectList == null)
		{
			iconTeamSelectList = new List<GameObject>();
		}
		else
		{
			foreach (GameObject obj in iconTeamSelectList)
			{
				Destroy (obj);
			}
			iconTeamSelectList.Clear ();
			nowTeamNo = 0;
		}

		for (int cnt = 1; cnt <= maxCnt; cnt++)
		{
			// With one page or fewer no icons are made, so SetIconPos then has nothing to change.
			if (maxCnt > 1)		// 丸表示は何もしなくて良い
			{
				int iconWid = 20;
				GameObject createIcon = Instantiate(CircleIcon) as GameObject;
				createIcon.SetActive(true);
				createIcon.transform.SetParent(gameObject.transform);
				createIcon.transform.localScale = Vector3.one;
				createIcon.name = "TeamNumImage" + cnt.ToString();
				Vector3 imagePos = createIcon.transform.localPosition;
				imagePos.y = 0.0f;
				// Both branches give the same centring at 20 units per icon. For example, 3 icons
				// sit at -20, 0 and 20, and 4 icons sit at -30, -10, 10 and 30.
				if (maxCnt % 2 > 0)
				{
					int halfWid = (((maxCnt - 1) / 2) * iconWid);
					imagePos.x = -halfWid + (cnt - 1) * iconWid;
				}
				else
				{
					int halfWid = (iconWid * (maxCnt - 1)) / 2;
					imagePos.x = -halfWid + (cnt - 1) * iconWid;
				}
				createIcon.transform.localPosition = imagePos;

				// リストに登録
				iconTeamSelectList.Add(createIcon);
			}
		}
	}
	
	public void SetIconPos(int no)
	{
		// nowTeamNo starts at 0, and SetMaxCnt resets it to 0, so the first real page number
		// always applies.
		if (nowTeamNo == no)
		{
			return;
		}
		if (iconTeamSelectList == null)
		{
			return;
		}

		nowTeamNo = no;

		if (iconTeamSelectList.Count > 0)
		{
			// Converts the 1-based page number to a list index; a number outside the range turns
			// every icon off.
			int plateNo = no - 1;

			// リストから検索
			int cnt = 0;
			foreach (GameObject obj in iconTeamSelectList)
			{
				// Each icon prefab must have a child named "OnImage".
				GameObject onImage = obj.transform.Find("OnImage").gameObject;
				if (plateNo == cnt)
				{	// 選択中
					onImage.SetActive(true);
				}
				else
				{
					onImage.SetActive(false);
				}
				++cnt;
			}
		}
	}
}
