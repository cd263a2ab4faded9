using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// 共通アラート
/// Opens the "Alert" prefab on AlertCanvas and hands the message, type and callbacks to its Alert
/// script, which calls the callback of the tapped button and closes itself. The Set* methods
/// change the alert opened last.
/// </summary>
public static class CommonAlert
{
	private const string resourceTag = "Alert";

	public static int CA_YES = Alert.CA_YES;
	public static int CA_NO = Alert.CA_NO;
	public static int CA_YESNO = Alert.CA_YESNO;
	public static int CA_YESNOALERT = Alert.CA_YESNOALERT;
	public static int CA_NOYES = Alert.CA_NOYES;
	public static int CA_OK = Alert.CA_OK;

	// ボタン文言
	public static string SELECT_DEFAULT_POPUP_YES { get { return LocalizedString.Get("alertOk"); } }
	public static string SELECT_POPUP_YES { get { return LocalizedString.Get("alertOk"); } }
	public static string SELECT_RETRY_POPUP_YES { get { return LocalizedString.Get("alertYes"); } }
	public static string SELECT_RETRY_POPUP_NO { get { return LocalizedString.Get("alertNo"); } }

	/// <summary>
	/// Open alerts, oldest first; destroyed ones are dropped on each look.
	/// </summary>
	private static List<GameObject> alertList = new List<GameObject>();

	public static GameObject Show(string _message, int _type)
	{
		return Show(_message, _type, null, null, null, string.Empty, string.Empty);
	}

	public static GameObject Show(string _message, int _type, UnityAction _yesCall)
	{
		return Show(_message, _type, _yesCall, null, null, string.Empty, string.Empty);
	}

	public static GameObject Show(string _message, int _type, UnityAction _yesCall, UnityAction _noCall)
	{
		return Show(_message, _type, _yesCall, _noCall, null, string.Empty, string.Empty);
	}

	/// <summary>
	/// _list: serials of cards shown under the message (at most 10). Empty button texts keep the
	/// default labels.
	/// </summary>
	public static GameObject Show(string _message, int _type, UnityAction _yesCall, UnityAction _noCall, List<long> _list, string _yesText = "", string _noText = "")
	{
		GameObject canvas = GameObject.Find("AlertCanvas");
		GameObject alertObject = Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("Alert", typeof(GameObject), resourceTag)) as GameObject;
		// Alert.OnClose unloads by the object's name, so the name is the resource tag.
		alertObject.name = resourceTag;
		if (canvas != null) {
			alertObject.transform.SetParent(canvas.transform, false);
		}
		alertObject.transform.SetAsLastSibling();

		Alert alert = alertObject.GetComponent<Alert>();
		if (alert == null) {
			alert = alertObject.AddComponent<Alert>();
		}
		alert.Show(_message, _type, _yesCall, _noCall, _list, _yesText, _noText);

		alertList.Add(alertObject);
		return alertObject;
	}

	public static bool CheckEnable()
	{
		return (getCurrent() != null);
	}

	/// <summary>
	/// Closes every open alert without calling its callbacks.
	/// </summary>
	public static void onDestroy()
	{
		foreach (GameObject alertObject in alertList) {
			if (alertObject == null) {
				continue;
			}
			alertObject.GetComponent<Alert>().onDestroy();
		}
		alertList.Clear();
	}

	/// <summary>
	/// Puts an object (e.g. a banner) into the alert window.
	/// </summary>
	public static void addGameObject(GameObject _object)
	{
		GameObject alertObject = getCurrent();
		if (alertObject == null || _object == null) {
			return;
		}
		_object.transform.SetParent(alertObject.transform.FindChild("ImageBg"), false);
		_object.SetActive(true);
	}

	/// <summary>
	/// 注意書きの表示
	/// </summary>
	public static void SetCautionText(string _text)
	{
		GameObject alertObject = getCurrent();
		if (alertObject == null) {
			return;
		}
		GameObject caution = alertObject.transform.FindChild("ImageBg/TextParent/TextCaution").gameObject;
		caution.GetComponent<Text>().text = _text;
		caution.SetActive(true);
	}

	/// <summary>
	/// 通知：次のエピソードへ誘導
	/// </summary>
	public static void SetNextEpisode()
	{
		setMessage(LocalizedString.Get("alertNextEpisode"));
	}

	/// <summary>
	/// 通知：エリア解放(エリア移動ができる)
	/// </summary>
	public static void SetMoveArea()
	{
		GameObject alertObject = getCurrent();
		if (alertObject == null) {
			return;
		}
		alertObject.transform.FindChild("ImageBg/TextParent/TextMoveArea").GetComponent<Text>().text = LocalizedString.Get("alertMoveArea");
	}

	/// <summary>
	/// 通知：称号獲得
	/// </summary>
	public static void SetTitleName(int _titleNo)
	{
		TitleDetail title = SingletonBehaviour<Master>.Instance.FindEntity<TitleEntity>().Find(_titleNo);
		if (title == null) {
			return;
		}
		setMessage(string.Format(LocalizedString.Get("alertTitleName"), title.Name));
	}

	/// <summary>
	/// チュートリアル中：YESボタンに指アニメーション
	/// </summary>
	public static void SetTutorialAlert(string _tag)
	{
		GameObject alertObject = getCurrent();
		if (alertObject == null) {
			return;
		}
		GameObject yesButton = alertObject.transform.FindChild("ImageBg/ButtonParent/ImageYesBack/ButtonYes").gameObject;
		SingletonBehaviour<Tutorial>.Instance.SetTapFingerAnime(yesButton, new Vector3(0.0f, 0.0f, -1.0f), _tag);
	}

	private static void setMessage(string _message)
	{
		GameObject alertObject = getCurrent();
		if (alertObject == null) {
			return;
		}
		alertObject.transform.FindChild("ImageBg/TextParent/TextAlert").GetComponent<Text>().text = _message;
	}

	private static GameObject getCurrent()
	{
		alertList.RemoveAll(obj => obj == null);
		if (alertList.Count <= 0) {
			return null;
		}
		return alertList[alertList.Count - 1];
	}
}
