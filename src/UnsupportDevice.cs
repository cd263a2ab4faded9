using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PRIROVEL.Engine;

/// <summary>
/// 非対応端末の注意ポップアップ
/// Tells that the device (its number in the message) is not supported; OK closes it and goes on
/// with _okCall, so play stays possible.
/// </summary>
public static class UnsupportDevice
{
	private static GameObject window = null;

	public static void Show(int _deviceId, UnityAction _okCall)
	{
		if (CheckEnable()) {
			return;
		}

		GameObject canvas = GameObject.Find("AlertCanvas");
		window = Object.Instantiate(ResourceManager.Instance.LoadDirect("UnsupportDevice", typeof(GameObject), "UnsupportDevice")) as GameObject;
		window.transform.SetParent(canvas.transform, false);

		window.transform.FindChild("ImageBg/Message").GetComponent<Text>().text = string.Format(LocalizedString.Get("unsupportDevice"), _deviceId);
		window.transform.FindChild("ImageBg/ButtonYes/Text").GetComponent<Text>().text = LocalizedString.Get("ok");

		RectTransform rt = window.GetComponent<RectTransform>();
		rt.offsetMax = Vector2.zero;
		rt.offsetMin = Vector2.zero;

		window.transform.FindChild("ImageBg/ButtonYes").GetComponent<Button>().onClick.AddListener(() => {
			SoundManager.Play(282, -1, 100, false, false);
			// Closed first, so the callback may open the next window.
			onDestroy();
			if (_okCall != null) {
				_okCall();
			}
		});

		window.transform.FindChild("ImageBg").GetComponent<WindowAnimation>().ScaleStartAnimation(null);
	}

	public static bool CheckEnable()
	{
		if ((bool)window) {
			return true;
		}
		return false;
	}

	public static void onDestroy()
	{
		if (window == null) {
			return;
		}
		ResourceManager.Instance.Unload("UnsupportDevice");
		GameObject.Destroy(window);
		window = null;
	}
}
