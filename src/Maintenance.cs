/*
 * Shows a single maintenance popup with the given message under AlertCanvas. The popup is built
 * from the "Maintenance" prefab. Its close button plays a sound and calls onDestroy, which unloads
 * the resource, destroys the window and clears the static reference, so a later Show builds it
 * again.
 */
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;

/// <summary>
/// メンテナンス中ポップアップ
/// Single instance; the close button (and the back key through Title) only closes it.
/// </summary>
public static class Maintenance
{
	private static GameObject window = null;

	public static void Show(string _message)
	{
		// 表示中は無視
		if (CheckEnable()) {
			return;
		}

		GameObject canvas = GameObject.Find("AlertCanvas");
		// The tag "Maintenance" given here must match the one unloaded in onDestroy.
		window = Object.Instantiate(ResourceManager.Instance.LoadDirect("Maintenance", typeof(GameObject), "Maintenance")) as GameObject;
		window.transform.SetParent(canvas.transform, false);

		window.transform.FindChild("ImageBg/Title").GetComponent<Text>().text = LocalizedString.Get("maintenanceTitle");
		window.transform.FindChild("ImageBg/Message").GetComponent<Text>().text = _message;
		window.transform.FindChild("ImageBg/ButtonYes/Text").GetComponent<Text>().text = LocalizedString.Get("close");

		RectTransform rt = window.GetComponent<RectTransform>();
		rt.offsetMax = Vector2.zero;
		rt.offsetMin = Vector2.zero;

		window.transform.FindChild("ImageBg/ButtonYes").GetComponent<Button>().onClick.AddListener(() => {
			SoundManager.Play(282, -1, 100, false, false);
			onDestroy();
		});

		//ウィンドウにスタートアニメーションをつける
		window.transform.FindChild("ImageBg").GetComponent<WindowAnimation>().ScaleStartAnimation(null);
	}

	public static bool CheckEnable()
	{
		// A destroyed window that is not yet nulled also counts as absent.
		if ((bool)window) {
			return true;
		}
		return false;
	}

	public static void onDestroy()
	{
		// Returns at once when nothing is shown, so calling this more than once is harmless.
		if (window == null) {
			return;
		}
		ResourceManager.Instance.Unload("Maintenance");
		GameObject.Destroy(window);
		window = null;
	}
}
