/*
 * Shows a single modal window under AlertCanvas with the localized accountBanTitle text as title,
 * a caller-supplied message and one close button. The open window is held in the static
 * menuObject, so Show does nothing while one exists. Pressing the button plays a sound and calls
 * onDestroy, which unloads the asset, destroys the object and clears the field so a later Show can
 * build a fresh window.
 */
using UnityEngine;
using UnityEngine.UI;
using GameObjectExtensions;
using PRIROVEL.Engine;

public class AccountBanWindow {

	private static GameObject menuObject = null;

	public static void Show(string _message){

		if( CheckEnable() ) {
			return;
		}

		string title = LocalizedString.Get( "accountBanTitle" );
		string buttonText = LocalizedString.Get( "close" );

		GameObject canvas = GameObject.Find("AlertCanvas");
		menuObject = Object.Instantiate (ResourceManager.Instance.LoadDirect ("AccountBanWindow", typeof(GameObject), "AccountBanWindow")) as GameObject;
		menuObject.transform.SetParent( canvas.transform, false );

		menuObject.FindChildRecursively ("Title")
				  .GetComponent<Text> ()
				  .text =title;

		menuObject.FindChildRecursively ("Message")
				  .GetComponent<Text> ()
				  .text =_message;

		// ボタンテキスト上書き
		menuObject.FindChildRecursively ("ButtonYes")
				  .FindChild("Text")
				  .GetComponent<Text> ()
		          .text = buttonText;

		Vector3 pos = menuObject.transform.localPosition;
		pos.z = 0;
		menuObject.transform.localPosition = pos;
		RectTransform rt = menuObject.GetComponent<RectTransform>();
		// Zero offsets put the rect's edges exactly on its anchors, after z was reset so the
		// window sits in the canvas plane.
		rt.offsetMax = Vector2.zero;
		rt.offsetMin = Vector2.zero;

		//OKボタンを押したら下層のメニューに戻る
		GameObject YesButton = menuObject.FindChildRecursively("ButtonYes");
		YesButton.GetComponent<Button>().onClick.AddListener(() => {
			playSeYes();
			onDestroy();
		});

		//ウィンドウにスタートアニメーションをつける
		GameObject Window = menuObject.FindChildRecursively("ImageBg");
		WindowAnimation windowAnimation = Window.GetComponent<WindowAnimation>();
		windowAnimation.ScaleStartAnimation();

	}

	public static bool CheckEnable() {
		// Unity's bool conversion is false both for null and for an object that has already been
		// destroyed, so this is true only while the window really exists.
		if( (bool)menuObject ) {
			return true;
		}

		return false;
	}

	public static void onDestroy() {
		if( menuObject == null ) {
			return;
		}
		
		ResourceManager.Instance.Unload( "AccountBanWindow" );

		GameObject.Destroy( menuObject );
		menuObject = null;
	}

	// 再生
	private static void playSeYes() {
		SoundManager.Play(282, -1, 100, false, false);
	}
	

}
