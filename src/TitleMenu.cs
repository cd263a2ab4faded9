using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PRIROVEL.Engine;

/// <summary>
/// タイトルメニュー
/// The title screen's menu: each button opens a web page (support, terms, laws, licences); the
/// close button closes it.
/// </summary>
public static class TitleMenu
{
	private static GameObject window = null;

	public static void Show()
	{
		if (CheckEnable()) {
			return;
		}

		GameObject canvas = GameObject.Find("Canvas");
		window = Object.Instantiate(ResourceManager.Instance.LoadDirect("TitleMenu", typeof(GameObject), "TitleMenu")) as GameObject;
		window.transform.SetParent(canvas.transform, false);

		window.transform.FindChild("ImageBg/Title").GetComponent<Text>().text = LocalizedString.Get("titleMenu");

		RectTransform rt = window.GetComponent<RectTransform>();
		rt.offsetMax = Vector2.zero;
		rt.offsetMin = Vector2.zero;

		setButton("Support", WebViewController.Mode.TitleSupport);
		setButton("Application", WebViewController.Mode.Application);
		setButton("Commercial", WebViewController.Mode.Commercial);
		setButton("Settlement", WebViewController.Mode.Settlement);
		setButton("Osl", WebViewController.Mode.Osl);

		window.transform.FindChild("ImageBg/ButtonClose").GetComponent<Button>().onClick.AddListener(() => {
			SoundManager.Play(283, -1, 100, false, false);
			onDestroy();
		});

		window.transform.FindChild("ImageBg").GetComponent<WindowAnimation>().ScaleStartAnimation(null);
	}

	private static void setButton(string _name, WebViewController.Mode _mode)
	{
		Transform button = window.transform.FindChild("ImageBg/Buttons/" + _name);
		button.GetComponent<Button>().onClick.AddListener(() => {
			SoundManager.Play(275, -1, 100, false, false);
			// The menu stays open under the web view.
			WebViewController.OpenWebView(_mode);
		});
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
		ResourceManager.Instance.Unload("TitleMenu");
		GameObject.Destroy(window);
		window = null;
	}
}
