/*
 * Builds a two-panel player-name dialog under the scene's Canvas, lets the player type or pick a
 * random name, and sends that name to the server for confirmation. The name the server returns is
 * shown on a result panel, and approving it sends a signup request. Show must run first: it
 * creates the window and wires every button and input listener, while onDestroy tears all of it
 * down and lets Show work again. One tapGard flag is set before each request and cleared in its
 * callback, which blocks duplicate taps. Update copies that flag, the field's focus and its text
 * length onto the buttons' interactable state every frame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using GameObjectExtensions;
using PRIROVEL.Engine;
using GameRequest;

/// <summary>プレイヤ名入力ウインドウ</summary>
public class NameWindow : SingletonBehaviour<NameWindow>
{

	///<summary>入力文字数制限</summary>
	const int CharacterLimit = 10;

	/// <summary>
	/// The instantiated dialog root. Non-null means the dialog is open, and CheckEnable and the
	/// panel helpers test it before touching any children.
	/// </summary>
	GameObject window = null;

	/// <summary>
	/// Callback handed to Show. It runs only after a successful signup and is cleared by onDestroy.
	/// </summary>
	UnityEngine.Events.UnityAction yesCall = null;

	/// <summary>
	/// True while a confirm or signup request is in flight. Both request methods return early while
	/// it is set, and Update disables the buttons.
	/// </summary>
	bool tapGard = false;

	Button inputButtonYesComponent = null;
	Button resultButtonYesComponent = null;
	Button resultButtonNoComponent = null;

	InputField nameInputField = null;
	/// <summary>
	/// Follows the input field's focus and is refreshed in Update each frame. While it is true, the
	/// input Yes button stays disabled.
	/// </summary>
	bool editing = true;


	protected override void OnDestroy()
	{
		// Tears down the dialog before the base singleton cleanup, so the loaded resource is
		// released when this object is destroyed.
		this.onDestroy();
		base.OnDestroy();
	}


	/// <summary>表示</summary>
	public void Show(UnityEngine.Events.UnityAction _yesCall)
	{
		// Show does nothing while a window is open, so a second call neither builds another dialog
		// nor stacks more listeners.
		if (this.CheckEnable())
		{//解答済み
			return;
		}

		// Clears any leftover guard so the new dialog's buttons start out enabled.
		this.tapGard = false;

		this.yesCall = _yesCall;

		string titleMessage = LocalizedString.Get("nameWindowTitle");
		string resultTitleMessage = LocalizedString.Get("nameWindowResultTitle");
		string infoText = LocalizedString.Get("nameInputAttention");
		string randomName = LocalizedString.Get("randomButtonName");

		//多言語対応
		string btnYes = LocalizedString.Get("ok");
		string yes = LocalizedString.Get("gamePlayYes");
		string no = LocalizedString.Get("gamePlayNo");

		GameObject canvas = GameObject.Find("Canvas");

		// Loaded under the "NameWindow" key, which onDestroy later passes to Unload.
		this.window = GameObject.Instantiate(ResourceManager.Instance.LoadDirect("NameWindow", typeof(GameObject), "NameWindow")) as GameObject;
		// Passing false keeps the prefab's local layout relative to the canvas instead of
		// preserving its world position.
		this.window.transform.SetParent(canvas.transform, false);

		Extensions.FindChildRecursively(this.window, "InputTitle").GetComponent<Text>().text = titleMessage;
		Extensions.FindChildRecursively(this.window, "ResultTitle").GetComponent<Text>().text = resultTitleMessage;
		Extensions.FindChildRecursively(Extensions.FindChild(this.window, "Input"), "Message1").GetComponent<Text>().text = infoText;
		Extensions.FindChild(Extensions.FindChildRecursively(this.window, "Random"), "Text").GetComponent<Text>().text = randomName;
		Extensions.FindChild(Extensions.FindChildRecursively(Extensions.FindChild(this.window, "Input"), "ButtonYes"), "Text").GetComponent<Text>().text = btnYes;
		Extensions.FindChild(Extensions.FindChildRecursively(Extensions.FindChild(this.window, "Result"), "ButtonYes"), "Text").GetComponent<Text>().text = yes;
		Extensions.FindChild(Extensions.FindChildRecursively(Extensions.FindChild(this.window, "Result"), "ButtonNo"), "Text").GetComponent<Text>().text = no;

		Vector3 pos = this.window.transform.localPosition;
		// Forces z to zero so the dialog sits on the canvas plane.
		pos.z = 0f;
		this.window.transform.localPosition = pos;

		RectTransform rect = this.window.GetComponent<RectTransform>();

		// Zero offsets make the rect exactly match the area given by its anchors.
		rect.offsetMax = Vector2.zero;
		rect.offsetMin = Vector2.zero;

		GameObject buttonYesInput = Extensions.FindChildRecursively(Extensions.FindChild(this.window, "Input"), "ButtonYes");
		GameObject buttonYesResult = Extensions.FindChildRecursively(Extensions.FindChild(this.window, "Result"), "ButtonYes");
		GameObject buttonNoResult = Extensions.FindChildRecursively(Extensions.FindChild(this.window, "Result"), "ButtonNo");
		GameObject buttonRandom = Extensions.FindChildRecursively(this.window, "Random");

		this.inputButtonYesComponent   = buttonYesInput.GetComponent<Button>();
		// Each button gets a sound listener and then its action listener, and UnityEvent invokes
		// them in the order they were added.
		this.inputButtonYesComponent.onClick.AddListener(() => this.playSeYes());
		this.inputButtonYesComponent.onClick.AddListener(() => this.onTapInputButtonYes());
		
		this.resultButtonYesComponent = buttonYesResult.GetComponent<Button>();
		this.resultButtonYesComponent.onClick.AddListener(() => this.playSeYes());
		this.resultButtonYesComponent.onClick.AddListener(() => this.onTapResultButtonYes());
		
		this.resultButtonNoComponent  = buttonNoResult.GetComponent<Button>();
		this.resultButtonNoComponent .onClick.AddListener(() => this.playSeNo());
		this.resultButtonNoComponent.onClick.AddListener(() => this.onTapResultButtonNo());

		buttonRandom.GetComponent<Button>().onClick.AddListener(() => this.playSeTouch());
		buttonRandom.GetComponent<Button>().onClick.AddListener(() => this.onTapRandom());

		GameObject inputTitleParent = Extensions.FindChildRecursively(Extensions.FindChild(this.window, "Input"), "InputTitleParent");
		this.nameInputField = inputTitleParent.GetComponent<InputField>();

		// Every end of editing goes through OnEndEdit, which cleans and shortens the text.
		this.nameInputField.onEndEdit.AddListener((string _event) => 
		{
			this.OnEndEdit();
		});


		// The dialog opens on the input panel with the result panel hidden.
		this.setActiveInputWindow(true);
		this.setActiveResultWindow(false);
	}


	
	/// <summary>利用規約リンククリック</summary>
	private static void onTapAgreement()
	{
		WebViewController.OpenWebView(WebViewController.Mode.Application, null, null);
	}


	/// <summary>ソウル計画リンククリック</summary>
	private static void onTapSoulAgreement()
	{
		WebViewController.OpenWebView(WebViewController.Mode.Payment, null, null);
	}


	/// <summary>それっぽい名前ボタンタップ</summary>
	void onTapRandom()
	{
		// After onDestroy the field reference is null, so a late tap does nothing.
		if (this.nameInputField == null)
		{
			return;
		}

		// The localized string is a comma-separated list, and each entry is used as a name exactly
		// as written, without trimming.
		string stringNameList = LocalizedString.Get("randomNames");

		string[] arrayNames = stringNameList.Split(',');
		int indexNames = UnityEngine.Random.Range(0, arrayNames.Length-1);

		//一文字ずつIMEに反映されるのを防ぐためにフィールドを無効にする
		this.nameInputField.enabled = false;
		this.nameInputField.text = arrayNames[indexNames];
		this.nameInputField.enabled = true;

		arrayNames = null;
	}

	/// <summary>
	/// Removes rich text tags, passes the text through UIFont.ValidateString, then cuts it to
	/// CharacterLimit. For example, a 14-character result keeps only its first 10 characters.
	/// </summary>
	private void OnEndEdit()
	{
		string inputedString = this.nameInputField.text;

		//インターフェイスで指定した以外の記号は削除
		inputedString = PRIROVEL.Utility.Text.RemoveRichTextTags(inputedString);
		inputedString = UIFont.ValidateString(inputedString);

		if (inputedString.Length > NameWindow.CharacterLimit)
		{
			inputedString = inputedString.Substring(0, NameWindow.CharacterLimit);
		}

		this.nameInputField.text = inputedString;
		// Clears editing at once so the input Yes button can enable before the next Update sets
		// the flag from focus again.
		this.editing = false;
	}

	/// <summary>インプットYesタップ</summary>
	void onTapInputButtonYes()
	{
		confilmRequest(false);
		return;
	}

	void retryConfilmRequest()
	{
		confilmRequest(true);
	}

	/// <summary>
	/// Cleans the text the same way as OnEndEdit but without shortening it, and an empty result
	/// sends nothing. Because the emptiness check comes first, an empty name never sets tapGard.
	/// </summary>
	void confilmRequest(bool _retry)
	{
		string name = this.nameInputField.text;
		name = PRIROVEL.Utility.Text.RemoveRichTextTags(name);
		name = UIFont.ValidateString(name);

		if (name.Length <= 0) 
		{
			return;
		}

		if (this.tapGard)
		{
			return;
		}
		this.tapGard = true;

		// The reply arrives in confilmNameCallBack, and the retry flag is passed through to Login.
		Login.ConfilmName(name, confilmNameCallBack,null, _retry);
	}

	void confilmNameCallBack(RequestParameter _parameter)
	{
		// The guard is cleared first so that every outcome, errors included, re-enables the
		// buttons.
		this.tapGard = false;

		// When request handling forces a screen change, the dialog is torn down through the
		// supplied callback and nothing else runs.
		if (AppRequestHandling.IsForceMoving(_parameter, () => this.onDestroy()))
		{//強制画面遷移
			return;
		}

		if (_parameter.IsFailed)
		{
			// A retryable failure shows a yes/no alert whose yes re-sends through
			// retryConfilmRequest. Any other failure shows a plain alert and leaves the input
			// panel as it was.
			if (_parameter.EnableRetry)
			{
				string message = LocalizedString.Get("errorMessageRetry");
				message = string.Format(message, _parameter.UserError);
				CommonAlert.Show(message, CommonAlert.CA_YESNO, retryConfilmRequest,null,null,string.Empty,string.Empty);	
			}
			else
			{
				CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES,null,null,null,string.Empty,string.Empty);
			}
			return;
		}

		//response_codeが200の時
		string resultName = string.Empty;
		// The nested "result" table carries a numeric status and a playerName. Inside that table,
		// a missing "result" key leaves the status at 0, which counts as a rejection.
		if (_parameter.Response.ContainsKey("result"))
		{
			if (_parameter.Response["result"] is IDictionary)
			{
				Hashtable tableResult = new Hashtable(_parameter.Response["result"] as IDictionary);
				int result = 0;

				if(tableResult.ContainsKey("result"))
				{
					// Prefixing with "" turns any boxed value into a string for int.Parse.
					result = int.Parse("" + tableResult["result"]);
				}

				if(tableResult.ContainsKey("playerName"))
				{
					resultName = "" + tableResult["playerName"];
				}
				
				// A status of zero or below shows the server's errorMessage, and confirming that
				// alert copies the server's playerName into the input field.
				if (result <= 0) 
				{
					string errorMessage = "" + _parameter.Response["errorMessage"];
					CommonAlert.Show(errorMessage, CommonAlert.CA_YES, () => this.onTapNameInputAlertYes(resultName),null,null,string.Empty,string.Empty);
					return;
				}
			}
		}
		
		//決定ボタンタップしてメッセージボックスに表示
		GameObject resultTitleParent = Extensions.FindChildRecursively(Extensions.FindChild(this.window, "Result"), "ResultTitleParent");
		GameObject resultTitle = Extensions.FindChildRecursively(Extensions.FindChild(this.window, "Result"), "Message1");
		string attention = LocalizedString.Get("nameResultAttention");

		// The result panel's field holds the name that signeupRequest later sends, so the server's
		// returned name is signed up rather than the typed text.
		resultTitleParent.GetComponent<InputField>().text = resultName;
		resultTitle.GetComponent<Text>().text = string.Format(attention, resultName);

		this.setActiveInputWindow(false);
		this.setActiveResultWindow(true);
	}

	void onTapNameInputAlertYes(string _name)
	{
		this.nameInputField.text = _name;
		_name = null;
	}

	/// <summary>リザルトYesタップ</summary>
	void onTapResultButtonYes()
	{
		signeupRequest(false);
		return;
	}

	void retrySigneup()
	{
		signeupRequest(true);
	}
	/// <summary>
	/// Reads the name from the result panel field, skips an empty name, and shares the tapGard
	/// guard with the confirm step.
	/// </summary>
	void signeupRequest(bool _retry)
	{
		GameObject resultTitleParent = Extensions.FindChildRecursively(Extensions.FindChild(this.window, "Result"), "ResultTitleParent");
		string name = resultTitleParent.GetComponent<InputField>().text;
		
		if (name.Length <= 0) 
		{
			return;
		}

		if (this.tapGard)
		{
			return;
		}
		this.tapGard = true;
		Login.Signup(name, this.signupCallBack,null,_retry);
	}

	void signupCallBack(RequestParameter _parameter)
	{
		this.tapGard = false;
		
		if (AppRequestHandling.IsForceMoving(_parameter, () => this.onDestroy()))
		{//強制画面遷移
			return;
		}
		
		// Failure handling matches confilmNameCallBack, except that retry goes through
		// retrySigneup.
		if (_parameter.IsFailed)
		{
			if (_parameter.EnableRetry)
			{
				string message = LocalizedString.Get("errorMessageRetry");
				message = string.Format(message, _parameter.UserError);
				CommonAlert.Show(message, CommonAlert.CA_YESNO, retrySigneup,null,null,string.Empty,string.Empty);	
			}
			else
			{
				CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES,null,null,null,string.Empty,string.Empty);
			}
			return;
		}

		//メイン画面に遷移
		if (null != this.yesCall)
		{
			// Runs before the cache writes and the teardown below.
			this.yesCall();
		}

		//プラグイン登録
		AdPluginManager.Register(AppRequest.Instance.UserloginId);
		
		// Right after signup, stores starting values for these cache keys: the first three get 1
		// and the last two get 0.
		LocalCache.Instance.Add(AppSetting.SaveChacheKeySagawa, 1);
		LocalCache.Instance.Add(AppSetting.SaveChacheKeyStamina, 1);
		LocalCache.Instance.Add(AppSetting.SaveChacheKeyVibe, 1);
		LocalCache.Instance.Add(AppSetting.SaveChacheKeyBattlePt, 0);
		LocalCache.Instance.Add(AppSetting.SaveChacheKeyBurstQuest, 0);

		// Closes the dialog, after which CheckEnable returns false and Show can open it again.
		this.onDestroy();
	}
	

	/// <summary>
	/// Returns from the result panel to the input panel, keeping the text that was typed.
	/// </summary>
	void onTapResultButtonNo()
	{
		this.setActiveInputWindow(true);
		this.setActiveResultWindow(false);

		return;
	}



	/// <summary>有効確認</summary>
	public bool CheckEnable()
	{ 
		if (this.window)
		{
			return true;
		}
		return false;
	}

	/// <summary>破棄</summary>
	public void onDestroy()
	{
		if (null == this.window)
		{
			return;
		}

		// Releases the resource that Show loaded under the same key.
		ResourceManager.Instance.Unload("NameWindow");

		Destroy(this.window);
		this.window = null;

		// Nulling these references makes Update's null checks skip all button updates once the
		// dialog is gone.
		this.yesCall = null;

		this.inputButtonYesComponent = null;
		this.resultButtonYesComponent = null;
		this.resultButtonNoComponent = null;

		this.nameInputField = null;
	}


	void setActiveInputWindow(bool _active)
	{
		if (null == this.window)
		{
			return;
		}
		Extensions.FindChild(this.window, "Input").SetActive(_active);
		return;
	}


	/// <summary>
	/// Returns false when no window exists, so IsBackPress does nothing then.
	/// </summary>
	bool getActiveInputWindow()
	{
		if (null == this.window)
		{
			return false;
		}
		return Extensions.FindChild(this.window, "Input").activeSelf;
	}


	void setActiveResultWindow(bool _active)
	{
		if (null == this.window)
		{
			return;
		}
		Extensions.FindChild(this.window, "Result").SetActive(_active);
		return;
	}


	bool getActiveResultWindow()
	{
		if (null == this.window)
		{
			return false;
		}
		return Extensions.FindChild(this.window, "Result").activeSelf;
	}

	void playSeYes()
	{
		SoundManager.Play(282, -1, 100, false, false);
	}

	void playSeNo()
	{
		SoundManager.Play(283, -1, 100, false, false);
	}

	void playSeTouch()
	{
		SoundManager.Play(275, -1, 100, false, false);
	}

	/// <summary>BackButton要否</summary>
	public bool IsBackPress()
	{
		// On the input panel this only plays the No sound, and on the result panel it switches
		// back to the input panel. Every branch returns false.
		bool isNoBack = false;
		if (getActiveInputWindow())
		{
			this.playSeNo();
			isNoBack = false;
		}
		else if (getActiveResultWindow())
		{
			this.setActiveInputWindow(true);
			this.setActiveResultWindow(false);
			isNoBack = false;
		}

		return isNoBack;
	}

	void Update()
	{
		if (null != this.resultButtonYesComponent)
		{
			this.resultButtonYesComponent.interactable = !this.tapGard;
		}

		if (null != this.resultButtonNoComponent)
		{
			this.resultButtonNoComponent.interactable = !this.tapGard;
		}

		if (null != this.nameInputField)
		{
			this.editing = this.nameInputField.isFocused;
		}

		if (null != this.inputButtonYesComponent && null != this.nameInputField)
		{
			// Input Yes is enabled only when there is text, the field is not focused and no
			// request is pending. For example, the button stays disabled while the player types
			// and enables once focus leaves the field.
			this.inputButtonYesComponent.interactable = this.nameInputField.text.Length > 0 && !this.editing && !this.tapGard;
		}
	}
}
