/*
 * Shows a dialog with a message, up to two buttons and, optionally, one or two rows of card
 * frames. It removes itself when a button is pressed or the back action fires. Show fills the
 * labels, places or hides the buttons by type, wires the button listeners and stores cancelCall,
 * which the back path in Update and OnClose later runs. While a scene named MOUI is loaded, the
 * dialog keeps the header touch block on, and both close paths lift it before destroying the
 * object. SetGachaResult is a static helper that fills a frame under another object with cards
 * taken from master data.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using PRIROVEL.Engine;
using UnityEngine.Events;

public class Alert : PFScene
{
	// アラートメッセージ用
	static string sceneName = "Alert";

	/// <summary>
	/// Dialog type codes passed to Show; they select which buttons appear and where they sit.
	/// </summary>
	public static int CA_YES = 1;
	public static int CA_NO = 2;
	/// <summary>
	/// CA_YESNO has no initializer, so it holds 0; Show treats a type of 0 as leaving both buttons
	/// where the prefab placed them.
	/// </summary>
	public static int CA_YESNO;
	public static int CA_YESNOALERT = 3;
	public static int CA_NOYES = 4;
	public static int CA_OK = 5;

	/// <summary>
	/// Run by OnClose on the back action; button presses go through onDestroy and do not run it.
	/// </summary>
	UnityEngine.Events.UnityAction cancelCall;

	/// <summary>
	/// An empty or null yesText or noText keeps the localized label. A non-null list of card
	/// numbers adds card frames, at most ten, under the message. Each button listener plays its
	/// sound, runs its callback if not null, then calls onDestroy.
	/// </summary>
	public void Show(string message, int type, UnityEngine.Events.UnityAction yesCall, UnityEngine.Events.UnityAction noCall, List<long> list=null, string yesText="", string noText="")
	{
		cancelCall = noCall;
		// With a CA_YES dialog and no noCall, the back action runs yesCall, so backing out acts
		// like pressing the single button.
		if(type == CA_YES && noCall == null) {
			cancelCall = yesCall;
		}
		GameObject imageBg = transform.FindChild("ImageBg").gameObject;
		GameObject textAlert = imageBg.transform.FindChild("TextParent/TextAlert").gameObject;
		
		string alertYes = LocalizedString.Get("alertYes");
		string alertNo = LocalizedString.Get("alertNo");
		string alertOk = LocalizedString.Get("alertOk");
		
		GameObject yesButtonText = imageBg.transform.FindChild("ButtonParent/ImageYesBack/ButtonYes/Text").gameObject;
		GameObject noButtonText = imageBg.transform.FindChild("ButtonParent/ImageNoBack/ButtonNo/Text").gameObject;
		yesButtonText.GetComponent<Text>().text = alertYes;
		noButtonText.GetComponent<Text>().text = alertNo;

		if(yesText != null && !yesText.Equals(string.Empty)) {
			yesButtonText.GetComponent<Text>().text = yesText;
		}
		if(noText != null && !noText.Equals(string.Empty)) {
			noButtonText.GetComponent<Text>().text = noText;
		}

		imageBg.GetComponent<WindowAnimation>().ScaleStartAnimation(null);

		Vector3 position = this.transform.localPosition;
		position.z = 0.0f;
		this.transform.localPosition = position;

		// 画面サイズに依存しないようにストレッチ設定
		var trans = GetComponent<RectTransform>();
		// Zero offsets make the rect's edges coincide with its anchors.
		trans.offsetMax = Vector2.zero;
		trans.offsetMin = Vector2.zero;

		textAlert.GetComponent<Text>().text = message;		

		// Only when a card list is given, the message text moves to y = -16 and the cards are
		// added; an empty list still moves the text but activates no frame.
		if(list != null) {
			position = textAlert.transform.localPosition;
			position.y = -16.0f;
			textAlert.transform.localPosition = position;
			
			addAllAlert(list);
		}
		
		GameObject yesback = imageBg.transform.FindChild("ButtonParent/ImageYesBack").gameObject;
		GameObject noback = imageBg.transform.FindChild("ButtonParent/ImageNoBack").gameObject;

		GameObject yesbtn = imageBg.transform.FindChild("ButtonParent/ImageYesBack/ButtonYes").gameObject;
		GameObject nobtn = imageBg.transform.FindChild("ButtonParent/ImageNoBack/ButtonNo").gameObject;

		yesbtn.GetComponent<Button>().onClick.AddListener(() => {
			playSeYes();						
			if(yesCall != null) {
				yesCall();
			}
			onDestroy();
		});

		nobtn.GetComponent<Button>().onClick.AddListener(() => {
			playSeNo();
			if(noCall != null) {
				noCall();
			}
			onDestroy();
		});
		
		// CA_YESNOALERT and CA_NOYES both place the yes button at x = -120 and the no button at x
		// = 120.
		if(type == CA_YESNOALERT || type == CA_NOYES) {
			position = yesback.transform.localPosition;
			position.x = -120.0f;
			yesback.transform.localPosition = position;
			position = noback.transform.localPosition;
			position.x = 120.0f;
			noback.transform.localPosition = position;
		} else if(type == CA_YESNO) {
			// nop
		} else if(type == CA_NO) {
			yesback.gameObject.SetActive(false);
			position = noback.transform.localPosition;
			position.x = 0.0f;
			noback.transform.localPosition = position;
		} else if(type == CA_YES || type == CA_OK){
			noback.gameObject.SetActive(false);
			position = yesback.transform.localPosition;
			position.x = 0.0f;
			yesback.transform.localPosition = position;
			if(yesButtonText != null) {
				string retText = alertOk;
				if(yesText != null && !yesText.Equals(string.Empty)) {
					retText = yesText;
				}
				yesButtonText.GetComponent<Text>().text = retText;
			}
		}

		// Menu.csのヘッダー内UI無効化用
		if(SingletonBehaviour<PFSceneManager>.Instance.GetScene("MOUI") != null) {
			// Update repeats this every frame and both close paths undo it, so the header stays
			// blocked while this dialog exists.
			Menu.SetInvalidTouchPopup(true);
		}
	}
	
	/// <summary>
	/// Places at most ten cards. Up to five cards keep col = 10, so every card lands in
	/// ImageFrame0. Above five, col = Count - Count/2 splits them: 7 cards give col = 4, so cards 1
	/// to 4 go to ImageFrame0 and 5 to 7 to ImageFrame1. 12 cards give col = 6, and cards 11 and 12
	/// are dropped by the cnt &gt; 10 return.
	/// </summary>
	private void addAllAlert(List<long> materialList)
	{
		GameObject imageBg = transform.FindChild("ImageBg").gameObject;
		GameObject imageFrame0 = null;
		GameObject imageFrame1 = null;

		if(materialList.Count > 0) {
			imageFrame0 = imageBg.transform.FindChild("ImageFrame0").gameObject;
			imageFrame0.SetActive(true);
		}
		int col = 10;
		if(materialList.Count > 5) {
			col = materialList.Count - (materialList.Count / 2);

			imageFrame1 = imageBg.transform.FindChild("ImageFrame1").gameObject;
			imageFrame1.SetActive(true);
		}
		
		int cnt = 1;
		foreach (long param in materialList) {
			if(cnt > 10) {
				return;
			}

			addAlertMaterial(CardCache.GetNum(param), (cnt > col) ? imageFrame1 : imageFrame0);
			cnt++;
		}

	}

	/// <summary>
	/// Instantiates a CharaFrame prefab loaded under the Alert resource group, fills it from
	/// CardCache for card num, parents it to the given frame and names it alertData. followed by
	/// the number. The local sceneName shadows the static field: the static one is the resource
	/// group, the local one is the name prefix.
	/// </summary>
	private void addAlertMaterial(int num, GameObject imageFrame)
	{
		string sceneName = "alertData.";

		// キャラクターフレーム生成
		GameObject obj = null;
		obj = GameObject.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("CharaFrame", typeof(GameObject), Alert.sceneName)) as GameObject;
		if(obj != null) {
			obj.GetComponent<CharaFrame>().SetParam(num, CardCache.GetImage(num) + "th", CardCache.GetForce(num), CardCache.GetRareNow(num), sceneName, 0, "CharaFrame", 0);
		}

		// 親を設定
		if( imageFrame == null ) {
			Debug.LogError("parent Object is NULL. : " + imageFrame);
			return ;
		}
		obj.transform.SetParent(imageFrame.transform);
		string name = sceneName + num.ToString();
		obj.name = name;
		GameObject.Find(name).transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
	}

	/// <summary>
	/// Static: fills ImageBg/ImageFrame1 under the given object with one CharaFrame per card id,
	/// looked up in the CardEntity master, then activates that frame. The first SetParam argument
	/// is the running index col, 0 for the first card, not the card id.
	/// </summary>
	public static void SetGachaResult(List<int> resultList, GameObject imageFrame)
	{
		if( imageFrame == null ) {
			Debug.LogError("parent Object is NULL. : " + imageFrame);
			return ;
		}
		
		string sceneName = "alertData.";
		
		GameObject imageBg = imageFrame.transform.FindChild("ImageBg/ImageFrame1").gameObject;
		
		int col = 0;
		foreach (int param in resultList) {
			GameObject obj = null;
			obj = GameObject.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("CharaFrame", typeof(GameObject), "Alert")) as GameObject;
			if(obj != null) {
				CardDetail detail = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find(param);
				obj.GetComponent<CharaFrame>().SetParam(col, detail.ImageBaseName + "_th", detail.ForceNo, detail.RareNo, sceneName, 0, "CharaFrame", 0);
				obj.transform.SetParent(imageBg.transform);
				obj.transform.localScale = new Vector3(1.0f, 1.0f, 1.0f);
			}
			col++;
		}
		
		imageBg.SetActive(true);
	}

	// Use this for initialization
	public virtual void Start ()
	{
		if(string.IsNullOrEmpty(SceneName)) {
			return ;
		}
	}
	
	void Update ()
	{
		// Menu.csのヘッダー内UI無効化用
		if(SingletonBehaviour<PFSceneManager>.Instance.GetScene("MOUI") != null) {
			Menu.SetInvalidTouchPopup(true);
		}
		// A back press for this object closes the dialog through OnClose, which also runs
		// cancelCall.
		if(SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(this.gameObject)) {
			OnClose();
		}
	}

	/// <summary>
	/// Back path: unloads resources grouped under this object's name, lifts the header block, plays
	/// the close sound, runs cancelCall, then destroys the object.
	/// </summary>
	public void OnClose()
	{
		if(SingletonBehaviour<ResourceManager>.Instance != null) {
			SingletonBehaviour<ResourceManager>.Instance.Unload(this.gameObject.name);
		}

		// Menu.csのヘッダー内UI無効化用
		if(SingletonBehaviour<PFSceneManager>.Instance.GetScene("MOUI") != null) {
			Menu.SetInvalidTouchPopup(false);
		}
		
		playSeClose();
		if(cancelCall != null) {
			cancelCall();
		}
		Destroy(this.gameObject);
	}

	/// <summary>
	/// Button path: unloads the Alert resource group and lifts the header block, with no sound or
	/// callback of its own, since the listeners already did both. Unity does not call it as
	/// OnDestroy because message names are case-sensitive.
	/// </summary>
	public void onDestroy()
	{
		if(SingletonBehaviour<ResourceManager>.Instance != null) {
			SingletonBehaviour<ResourceManager>.Instance.Unload(Alert.sceneName);
		}

		// Menu.csのヘッダー内UI無効化用
		if(SingletonBehaviour<PFSceneManager>.Instance.GetScene("MOUI") != null) {
			Menu.SetInvalidTouchPopup(false);
		}
		
		Destroy(this.gameObject);
	}

	private void playSe()
	{
		SoundManager.Play(275, -1, 100, false/* loop */, false/* multi */);
	}

	private void playSeClose()
	{
		SoundManager.Play(278, -1, 100, false/* loop */, false/* multi */);
	}

	private void playSeYes()
	{
		SoundManager.Play(282, -1, 100, false/* loop */, false/* multi */);
	}

	private void playSeNo()
	{
		SoundManager.Play(283, -1, 100, false/* loop */, false/* multi */);
	}
}
