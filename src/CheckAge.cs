/*
 * Shows an age-check popup with three choices on the alert canvas and keeps it in a static field,
 * so only one is open at a time. Show builds the window and wires each button through setButton. A
 * tap plays a sound, closes the window through OnClose, then runs that button's callback.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PRIROVEL.Engine;

/// <summary>
/// 年齢確認ポップアップ(課金前)
/// Three age buttons (under 15, under 18, 18 and over); a tap closes the window and calls the
/// button's callback. The store's back button closes it through OnClose.
/// </summary>
public static class CheckAge
{
	private static GameObject window = null;

	public static void Show(string _title, string _message, string _info, string _text1, string _text2, string _text3, UnityAction _call1, UnityAction _call2, UnityAction _call3)
	{
		// Unity's bool conversion is false for a destroyed window, so a second Show does nothing
		// only while a popup is really open.
		if ((bool)window) {
			return;
		}

		GameObject canvas = GameObject.Find("AlertCanvas");
		window = Object.Instantiate(ResourceManager.Instance.LoadDirect("CheckAge", typeof(GameObject), "CheckAge")) as GameObject;
		window.transform.SetParent(canvas.transform, false);

		window.transform.FindChild("ImageBg/Title").GetComponent<Text>().text = _title;
		window.transform.FindChild("ImageBg/Message").GetComponent<Text>().text = _message;
		window.transform.FindChild("ImageBg/Info").GetComponent<Text>().text = _info;

		RectTransform rt = window.GetComponent<RectTransform>();
		rt.offsetMax = Vector2.zero;
		rt.offsetMin = Vector2.zero;

		// setButton reads the static window, so these calls must come after it is assigned above.
		setButton("ImageBg/Button1", _text1, _call1);
		setButton("ImageBg/Button2", _text2, _call2);
		setButton("ImageBg/Button3", _text3, _call3);

		window.transform.FindChild("ImageBg").GetComponent<WindowAnimation>().ScaleStartAnimation(null);
	}

	private static void setButton(string _path, string _text, UnityAction _call)
	{
		Transform button = window.transform.FindChild(_path);
		button.FindChild("Text").GetComponent<Text>().text = _text;
		button.GetComponent<Button>().onClick.AddListener(() => {
			SoundManager.Play(282, -1, 100, false, false);
			// Closing before the callback leaves the field null, so a callback that calls Show
			// again opens a fresh popup instead of returning early.
			OnClose();
			if (_call != null) {
				_call();
			}
		});
	}

	public static void OnClose()
	{
		// A second call finds the field null and does nothing, so the resource is unloaded once
		// per popup.
		if (window == null) {
			return;
		}
		ResourceManager.Instance.Unload("CheckAge");
		GameObject.Destroy(window);
		window = null;
	}
}
