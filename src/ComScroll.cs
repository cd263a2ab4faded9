/*
 * Places a ScrollRect's content panel for a given item count and keeps it within bounds while the
 * user scrolls. ResetScroll hides the panel and sets isReset to 0. Update then runs the
 * positioning while isReset is at most 1, which means the two frames after a reset and also one
 * frame at start-up, because isReset begins at 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class ComScroll : MonoBehaviour {
	public GameObject ScrollPanel;
	public int FirstPos = 0;
	public int ColumnNum = 0;
	public int ChildHeight = 0;

	ScrollRect scrollRect;
	RectTransform scrollPanelRt;
	float defaultX;
	float viewHeight;
	int objectNum = 0;
	int isReset = 1;
	
	void Awake () {
		scrollRect = GetComponent<ScrollRect>();
		if (scrollRect)
		{
			scrollRect.onValueChanged.AddListener(delegate (Vector2 vector2) {
				                                      controllScroll();
			                                      });
			viewHeight = scrollRect.GetComponent<RectTransform>().sizeDelta.y;
		}

		if (ScrollPanel)
		{
			scrollPanelRt = ScrollPanel.GetComponent<RectTransform>();
			if (scrollPanelRt)
			{
				defaultX = scrollPanelRt.anchoredPosition.x;
			}
		}
	}

	public void ResetScroll(int _objectNum)
	{
		isReset = 0;
		objectNum = _objectNum;

		// 表示ズレ防止
		if(ScrollPanel)
		{
			ScrollPanel.SetActive(false);
		}
		
	}

	// Update is called once per frame
	void Update () {
		if (isReset++ > 1)
		{
			return;
		}
		
		if (scrollRect)
		{
			scrollRect.velocity = new Vector2(0, 0);
		}
		
		if (ScrollPanel)
		{
			ScrollPanel.SetActive(true);
			float scrollPos;
			// Counts of three rows or fewer are laid out from their row count; larger counts start
			// at FirstPos.
			int maxObjectNum = ColumnNum * 3;		// 3行より小さいやつは固定で上端を表示させる
			
			if (objectNum > maxObjectNum)
			{
				scrollPos = FirstPos;
			}
			else
			{
				// For example, 7 items in 3 columns give (6/3)+1 = 3 rows, so the position is
				// 3*ChildHeight minus viewHeight.
				int iLineNum = ((objectNum-1) / ColumnNum) + 1;
				if(iLineNum < 0)iLineNum = 0;
				scrollPos = (ChildHeight * iLineNum) - viewHeight;
			}
			if (scrollPanelRt)
			{
				scrollPanelRt.anchoredPosition = new Vector2(defaultX, scrollPos);
			}
		}
	}

	void controllScroll()
	{
		// スクロールのクラスの制御が複雑で不快な動作になりやすいのでそれを防ぐ
		float min = ChildHeight;
		float max = scrollPanelRt.sizeDelta.y;
		// Keeps y between ChildHeight-viewHeight and contentHeight-viewHeight. For example, with
		// heights 100, 400 and 1000 the range is -300 to 600.
		if (scrollPanelRt.anchoredPosition.y > max - viewHeight)
		{	// スクロールの下限を超えに行くと超えた分だけ上に戻す
			scrollPanelRt.anchoredPosition = new Vector2(defaultX, max - viewHeight);
		}
		if (scrollPanelRt.anchoredPosition.y < min - viewHeight)
		{	// スクロール上限
			scrollPanelRt.anchoredPosition = new Vector2(defaultX, min - viewHeight);
		}
	}
}
