using UnityEngine;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// 売却画面のスタイルソート (the sell screen's counterpart of LibCardStyleSort)
/// </summary>
public class SellSort : MonoBehaviour
{
	private const string resourceTag = "Sell";

	private GameObject m_styleSort = null;
	private GameObject m_styleFilterImage = null;

	private bool m_isStyeSort = false;

	private StyleSort.STYLESORT_KIND m_stylSortKind = StyleSort.STYLESORT_KIND.SORT_SELL;

	private Dictionary<int, long> styleSortHash = new Dictionary<int, long>();

	public GameObject StyleSortObj { get { return this.m_styleSort; } }

	public bool IsStyleSort { get { return this.m_isStyeSort; } }

	/// <summary>
	/// Init
	/// </summary>
	public void Init(GameObject obj)
	{
		// スタイルソートをロードし初期化
		m_styleSort = (GameObject)Instantiate(ResourceManager.Instance.Load("StyleSort", typeof(GameObject), resourceTag) as GameObject);
		m_styleSort.transform.SetParent(obj.transform);
		m_styleSort.GetComponent<StyleSort>().SetTagName(resourceTag);
		m_styleSort.GetComponent<StyleSort>().SetRect(0, 120, 0, 0);

		// スタイルフィルター設定(表テキストの切り替え)
		m_styleFilterImage = (GameObject)Instantiate(ResourceManager.Instance.Load("StyleFilterImage", typeof(GameObject), resourceTag) as GameObject);
		m_styleFilterImage.transform.SetParent(obj.transform.parent, false);
		m_styleFilterImage.GetComponent<StyleFilter>().SetPosition(new Vector2(0f, 170f));

		// 大きさ調整
		Vector2 rectSize = obj.GetComponent<RectTransform>().sizeDelta;
		m_styleSort.GetComponent<StyleSort>().SetHeigh(rectSize.x - 20, rectSize.y - 120);

		// スタイルソートの初期化時は非表示にしておく
		Sleep();
	}

	/// <summary>
	/// スタイルソートを表示
	/// </summary>
	public void Alive(SellSelect SellSelectScript, int subSortSelectNo)
	{
		m_isStyeSort = true;
		m_styleSort.SetActive(true);
		m_styleFilterImage.SetActive(true);

		// ソート種別の初期化
		m_stylSortKind = StyleSort.STYLESORT_KIND.SORT_SELL;

		UpdateCardRow(SellSelectScript, subSortSelectNo);
	}

	/// <summary>
	/// スタイルソートを隠す
	/// </summary>
	public void Sleep()
	{
		m_isStyeSort = false;
		m_styleSort.SetActive(false);
		m_styleFilterImage.SetActive(false);
	}

	/// <summary>
	/// ソートの種別が変更されたかチェック
	/// </summary>
	public bool IsChangedKind()
	{
		if (!m_isStyeSort) {
			return false;
		}
		int nowStyleSortKind = m_styleFilterImage.GetComponent<StyleFilter>().GetKind();
		if (nowStyleSortKind < 0) {
			return false;
		}
		m_stylSortKind = (StyleSort.STYLESORT_KIND)nowStyleSortKind;
		m_styleFilterImage.GetComponent<StyleFilter>().ResetKind();
		return true;
	}

	/// <summary>
	/// 表示カードの再取得 (with the force toggles of the sell screen)
	/// </summary>
	public void UpdateCardRow(SellSelect SellSelectScript, int subSortSelectNo)
	{
		if (!m_isStyeSort) {
			return;
		}

		StyleSort _styleSort = m_styleSort.GetComponent<StyleSort>();

		bool[] _toggleState = new bool[4];
		if (SellSelectScript) {
			_toggleState = SellSelectScript.GetToggleState();
		}
		_styleSort.Reset(StyleSort.STYLESORT_MODE.MODE_SELL, m_stylSortKind, _toggleState[0], _toggleState[1], _toggleState[2], _toggleState[3]);

		List<StyleSort.charaStatus> charaStatus = _styleSort.GetCharaStatus();

		// Slot i shows "CharaListData." + i.
		styleSortHash.Clear();
		for (int i = 0; i < charaStatus.Count; ++i) {
			styleSortHash.Add(i, charaStatus[i].Serial);
		}

		_styleSort.SetCharaStatus(charaStatus);
	}

	/// <summary>
	/// タッチされたカードのシリアル (0 when none); a touch is taken once.
	/// </summary>
	public long UpdateChkTouchCard()
	{
		if (!m_isStyeSort) {
			return 0;
		}
		StyleSort _styleSort = m_styleSort.GetComponent<StyleSort>();
		long serial = _styleSort.GetTouchSerial();
		if (serial <= 0) {
			return 0;
		}
		_styleSort.resetTouchSerial();
		return serial;
	}

	/// <summary>
	/// Slot of the findCount-th place a serial is shown at (-1: not shown).
	/// </summary>
	public int GetStyleSortNum(long serial, int findCount = 1)
	{
		int styleSortNum = -1;
		int findNum = 0;
		foreach (var pair in styleSortHash) {
			if (pair.Value == serial) {
				styleSortNum = pair.Key;
				findNum++;
				if (findNum == findCount) {
					break;
				}
			}
		}
		if (styleSortNum == -1) {
			Debug.LogWarning("Serial Error : " + serial);
		}
		return styleSortNum;
	}
}
