using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// スタイルソートの種別フィルター
/// One button per sort kind (Kind0, Kind1, ...). A tap selects a kind and leaves it pending:
/// GetKind returns it (-1 when none) until ResetKind. SetKind only shows a kind as selected.
/// </summary>
public class StyleFilter : MonoBehaviour
{
	private int pendingKind = -1;
	private int selectedKind = 0;

	void Start()
	{
		for (int i = 0; i < (int)StyleSort.STYLESORT_KIND.SORT_NOTHING; ++i) {
			int kind = i;
			this.transform.FindChild("Kind" + i).GetComponent<Button>().onClick.AddListener(() => {
				SoundManager.Play(275, -1, 100, false, false);
				this.select(kind);
			});
		}
		this.updateView();
	}

	public void SetKind(StyleSort.STYLESORT_KIND _kind)
	{
		this.selectedKind = (int)_kind;
		this.updateView();
	}

	/// <summary>
	/// The kind chosen since the last ResetKind, or -1.
	/// </summary>
	public int GetKind()
	{
		return this.pendingKind;
	}

	public void ResetKind()
	{
		this.pendingKind = -1;
	}

	public void SetPosition(Vector2 _position)
	{
		this.GetComponent<RectTransform>().anchoredPosition = _position;
	}

	private void select(int _kind)
	{
		this.pendingKind = _kind;
		this.selectedKind = _kind;
		this.updateView();
	}

	/// <summary>
	/// 選択中の種別のみ選択表示
	/// </summary>
	private void updateView()
	{
		for (int i = 0; i < (int)StyleSort.STYLESORT_KIND.SORT_NOTHING; ++i) {
			this.transform.FindChild("Kind" + i + "/Select").gameObject.SetActive(i == this.selectedKind);
		}
	}
}
