using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PRIROVEL.Engine;

/// <summary>
/// 全画面カバー
/// A full-screen image that takes every touch while a screen updates. The cover image is the
/// singleton's own object; DestroyPrefab removes it, and the next Instance makes a new one.
/// </summary>
public class OverallCover : SingletonBehaviour<OverallCover>
{
	private static OverallCover current = null;

	private UnityAction tapCallback = null;

	protected override void initialize()
	{
		base.initialize();
		current = this;

		GameObject canvas = GameObject.Find("Canvas");
		if (canvas != null) {
			this.transform.SetParent(canvas.transform, false);
		}

		Image image = this.gameObject.GetComponent<Image>();
		if (image == null) {
			image = this.gameObject.AddComponent<Image>();
		}
		// 半透明の黒
		image.color = new Color(0.0f, 0.0f, 0.0f, 0.5f);

		RectTransform rt = this.gameObject.GetComponent<RectTransform>();
		if (rt != null) {
			// 画面サイズに依存しないようにストレッチ設定
			rt.anchorMin = Vector2.zero;
			rt.anchorMax = Vector2.one;
			rt.offsetMax = Vector2.zero;
			rt.offsetMin = Vector2.zero;
		}

		Button button = this.gameObject.GetComponent<Button>();
		if (button == null) {
			button = this.gameObject.AddComponent<Button>();
		}
		button.onClick.AddListener(this.onTap);

		this.gameObject.SetActive(false);
	}

	public void Show()
	{
		this.Show(null);
	}

	/// <summary>
	/// Shows the cover in front of the screens; _tapCallback (may be null) is called when the cover
	/// is tapped.
	/// </summary>
	public void Show(UnityAction _tapCallback)
	{
		this.tapCallback = _tapCallback;
		this.transform.SetAsLastSibling();
		this.gameObject.SetActive(true);
	}

	public void Hide()
	{
		this.tapCallback = null;
		this.gameObject.SetActive(false);
	}

	private void onTap()
	{
		if (this.tapCallback != null) {
			this.tapCallback();
		}
	}

	public static void DestroyPrefab()
	{
		if (current == null) {
			return;
		}
		Object.Destroy(current.gameObject);
		current = null;
	}
}
