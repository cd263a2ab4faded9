using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;

/// <summary>
/// ゲーム内プッシュ通知
/// Shows a notification text at the top of the screen for a given time; a new one replaces the
/// one shown.
/// </summary>
public static class CommonPush
{
	private static GameObject window = null;

	public static void Show(string _message, float _time)
	{
		close();

		GameObject canvas = GameObject.Find("AlertCanvas");
		GameObject obj = Object.Instantiate(ResourceManager.Instance.LoadDirect("CommonPush", typeof(GameObject), "CommonPush")) as GameObject;
		obj.transform.SetParent(canvas.transform, false);
		obj.transform.SetAsLastSibling();
		obj.transform.FindChild("Message").GetComponent<Text>().text = _message;
		window = obj;

		CommonCoroutine.CallWaitForSeconds(_time, () => {
			// Only the notification this call opened is closed.
			if (window == obj) {
				close();
			}
		});
	}

	public static bool CheckEnable()
	{
		return (bool)window;
	}

	private static void close()
	{
		if (window == null) {
			return;
		}
		ResourceManager.Instance.Unload("CommonPush");
		GameObject.Destroy(window);
		window = null;
	}
}
