/*
 * Builds a two-choice agreement dialog under Canvas with two localized messages, two link buttons
 * that each open an in-app web view, and Yes/No buttons. Yes or No closes the dialog and then
 * calls the matching action passed to Show. The open dialog lives in the static window field. Show
 * returns early while it exists, and onDestroy unloads the asset, destroys the object and clears
 * the field.
 */
using UnityEngine;
using UnityEngine.UI;
using GameObjectExtensions;
using PRIROVEL.Engine;

public class AgreementWindow {

	private static GameObject window = null;

	public static void Show( UnityEngine.Events.UnityAction _yesCall, UnityEngine.Events.UnityAction _noCall ){

		if( CheckEnable() ) {
			return;
		}

		string up = LocalizedString.Get( "agreementMessageUp" );
		string down = LocalizedString.Get( "agreementMessageDown" );
		// agreement and buttonCallback are parallel arrays: entry i labels and wires the button
		// named Button(i+1), so both must keep the same length.
		string[] agreement = { LocalizedString.Get( "agreementButton" ), LocalizedString.Get( "agreementSoulButton" ) };
		UnityEngine.Events.UnityAction[] buttonCallback = { onTapAgreement, onTapSoulAgreement };
		string yes = LocalizedString.Get( "agreementYes" );
		string no = LocalizedString.Get( "agreementNo" );

		GameObject canvas = GameObject.Find("Canvas");
		window = Object.Instantiate (ResourceManager.Instance.LoadDirect ("AgreementWindow", typeof(GameObject), "AgreementWindow")) as GameObject;
		window.transform.SetParent( canvas.transform, false );

		window.FindChildRecursively( "Message1" )
			.GetComponent<Text>().text = up;

		window.FindChildRecursively( "Message2" )
			.GetComponent<Text>().text = down;

		// With the two entries this touches Button1 and Button2; the != test relies on i starting
		// at 0 and stepping by one.
		for( int i=0;i != agreement.Length; ++i ){
			string button = "Button" + (i+1);

			window.FindChildRecursively ( button )
				.FindChild("Text")
				.GetComponent<Text>()
				.text = agreement[i];

			window.FindChildRecursively ( button )
				.GetComponent<Button>()
				.onClick
				.AddListener(buttonCallback[i]);
		}

		window.FindChildRecursively( "ButtonYes" )
			.FindChild( "Text" )
			.GetComponent<Text>().text = yes;

		window.FindChildRecursively ( "ButtonNo" )
			.FindChild( "Text" )
			.GetComponent<Text>().text = no;

		Vector3 pos = window.transform.localPosition;
		pos.z = 0;
		window.transform.localPosition = pos;
		RectTransform rt = window.GetComponent<RectTransform>();
		rt.offsetMax = Vector2.zero;
		rt.offsetMin = Vector2.zero;

		//OKボタンを押したら下層のメニューに戻る
		GameObject YesButton = window.FindChildRecursively("ButtonYes");
		GameObject NoButton  = window.FindChildRecursively("ButtonNo");
		YesButton.GetComponent<Button>().onClick.AddListener(() => {
			playSeYes();
			// onDestroy runs before the caller's action and clears window, so that action may call
			// Show again; a null action is simply skipped.
			onDestroy();
			if( _yesCall != null ) _yesCall();
		});

		NoButton.GetComponent<Button>().onClick.AddListener(() => {
			playSeNo();
			onDestroy();
			if( _noCall != null ) _noCall();
		});

		//ウィンドウにスタートアニメーションをつける
		GameObject Window = window.FindChildRecursively("ImageBg");
		WindowAnimation windowAnimation = Window.GetComponent<WindowAnimation>();
		windowAnimation.ScaleStartAnimation();
	
	}

	// 利用規約webview
	private static void onTapAgreement()
	{
		playSeTouch();
		// Both link buttons leave the dialog open; they differ only in the WebViewController mode
		// they pass.
		WebViewController.OpenWebView( WebViewController.Mode.Application );
	}

	// 特商法webview
	private static void onTapSoulAgreement()
	{
		playSeTouch();
		WebViewController.OpenWebView( WebViewController.Mode.Payment );
	}

	public static bool CheckEnable() {
		if( (bool)window ) {
			return true;
		}

		return false;
	}

	public static void onDestroy() {
		if( window == null ) {
			return;
		}
		
		ResourceManager.Instance.Unload( "AgreementWindow" );

		GameObject.Destroy( window );
		window = null;
	}

	// 再生
	private static void playSeYes() {
		SoundManager.Play(282, -1, 100, false, false);
	}
	
	// 再生
	private static void playSeNo() {
		SoundManager.Play(283, -1, 100, false, false);
	}

	private static void playSeTouch() {
		SoundManager.Play(275, -1, 100, false, false);
	}
}
