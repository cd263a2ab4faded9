using UnityEngine;
using PRIROVEL.Engine;

/// <summary>
/// 通信中/読み込み中インジケーター
/// Screens show and hide it with isSystem false; RequestManager shows it with isSystem true while
/// any request is in flight. It stays visible while either of the two asks for it.
/// </summary>
public class LoadIndicator : SingletonBehaviour<LoadIndicator>
{
	private const string resourceTag = "LoadIndicator";

	private GameObject indicatorObject = null;
	private GameObject blackObject = null;

	private bool isScreenShow = false;
	private bool isSystemShow = false;

	public void Show()
	{
		this.Show(false, false);
	}

	public void Show(bool _isBlack)
	{
		this.Show(_isBlack, false);
	}

	/// <summary>
	/// Shows the indicator; _isBlack darkens the screen behind it.
	/// </summary>
	public void Show(bool _isBlack, bool _isSystem)
	{
		if (_isSystem) {
			this.isSystemShow = true;
		} else {
			this.isScreenShow = true;
		}

		this.createObject();
		if (this.indicatorObject == null) {
			return;
		}
		// 前面に表示
		this.indicatorObject.transform.SetAsLastSibling();
		this.blackObject.SetActive(_isBlack);
		this.indicatorObject.SetActive(true);
	}

	public void Hide()
	{
		this.Hide(false);
	}

	/// <summary>
	/// Withdraws the request of one side; the indicator disappears when no side asks for it.
	/// </summary>
	public void Hide(bool _isSystem)
	{
		if (_isSystem) {
			this.isSystemShow = false;
		} else {
			this.isScreenShow = false;
		}

		if (this.isScreenShow || this.isSystemShow) {
			return;
		}
		if (this.indicatorObject != null) {
			this.indicatorObject.SetActive(false);
		}
	}

	public bool IsShow()
	{
		return (this.indicatorObject != null && this.indicatorObject.activeSelf);
	}

	/// <summary>
	/// The prefab is loaded on first show and kept under AlertCanvas (or this object when the
	/// canvas is not there).
	/// </summary>
	private void createObject()
	{
		if (this.indicatorObject != null) {
			return;
		}

		GameObject prefab = SingletonBehaviour<ResourceManager>.Instance.LoadDirect("LoadIndicator", typeof(GameObject), resourceTag) as GameObject;
		if (prefab == null) {
			return;
		}
		this.indicatorObject = Object.Instantiate(prefab) as GameObject;
		this.indicatorObject.name = "LoadIndicator";

		GameObject canvas = GameObject.Find("AlertCanvas");
		Transform parent = (canvas != null) ? canvas.transform : this.transform;
		this.indicatorObject.transform.SetParent(parent, false);

		this.blackObject = this.indicatorObject.transform.FindChild("Black").gameObject;
	}
}
