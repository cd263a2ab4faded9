/*
 * Drives a tutorial popup. Start adds a back button under the scene's Canvas and wires both it and
 * the Go button to onClose. During the download tutorial step, Start also begins a demo
 * navigation, disables both buttons, blocks touch through Menu and puts an attention effect on the
 * text. Update then re-enables Go and starts a tap-finger animation once the demo has ended and no
 * finger animation is playing. Closing restores touch, ends the tutorial, unloads the Tutorial
 * resources and destroys the back button and this object.
 */
using UnityEngine;

using PRIROVEL.Engine;

public class DebugTutorialBase : MonoBehaviour 
{
	/// <summary>
	/// Static, so every instance shares it; onClose destroys it and sets it to null.
	/// </summary>
	private static GameObject m_buttonBackPrefab;

	void Start() 
	{
		setBackButton ();

		GameObject objGo = base.gameObject.transform.FindChild ("ImageBgMask/BgBase2/BgBase1/PlateBase/ButtonBase/ImageBg/ButtonGo").gameObject;
		objGo.GetComponentInParent< UnityEngine.UI.Button > ().onClick.AddListener (() =>
		{
			onClose();
		});


		//デモ
		if (SingletonBehaviour< Tutorial >.Instance.IsTutorialStep(TutorialStep.TUTORIAL_DOWNLOAD))
		{
			SingletonBehaviour< Tutorial >.Instance.StartDemoNavi(Tutorial.DEMO_NAVI_FILE_NO.QUEST_02 , Tutorial.DEMO_NAVI_NAME_NO.QUEST_02_01);
			objGo.GetComponent< UnityEngine.UI.Button >().interactable = false;
			Menu.SetInvalidTouch(true);

			// Works only because setBackButton, called at the start of Start, has already created
			// this button.
			m_buttonBackPrefab.GetComponent< UnityEngine.UI.Button >().interactable = false;

			GameObject objText = base.gameObject.transform.FindChild ("ImageBgMask/BgBase2/BgBase1/Text").gameObject;
			SingletonBehaviour<Tutorial>.Instance.SetEffAttention(objText , new Vector3(0,0,-1) ,"Tutorial" , 1.0f , "Default"  );
		}
	}

	/*
	 * 閉じる.
	 */
	private void onClose()
	{
		if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.TUTORIAL_DOWNLOAD))
		{
			Menu.SetInvalidTouch(false);
		}

		SingletonBehaviour<Tutorial>.Instance.OnEnd ();

		ResourceManager.Instance.Unload ("Tutorial");

		Object.Destroy (m_buttonBackPrefab);
		m_buttonBackPrefab = null;

		Object.Destroy (base.gameObject);
	}

	public void setBackButton()
	{
		GameObject objCanvas = GameObject.Find ("Canvas");//prefabをアタッチするゲームオブジェクトを探す

		m_buttonBackPrefab = GameObject.Instantiate(ResourceManager.Instance.Load("ButtonBack",typeof( GameObject ),"Tutorial")) as GameObject;
		m_buttonBackPrefab.transform.SetParent (objCanvas.transform);

		Vector3 pos = m_buttonBackPrefab.GetComponent< RectTransform > ().anchoredPosition;
		// Subtracting the anchored position and then adding (40, 40) leaves the button's
		// anchoredPosition at (40, 40), whatever position the prefab stored.
		m_buttonBackPrefab.transform.localPosition -= pos;
		m_buttonBackPrefab.transform.localPosition += new Vector3 (40 , 40 , 0);
		m_buttonBackPrefab.name = "ButtonBack";

		m_buttonBackPrefab.GetComponentInParent< UnityEngine.UI.Button > ().onClick.AddListener (() =>
		{
			onClose();
		});
	}

	/*
	 * 毎フレーム処理.
	 */
	void Update () 
	{
		//デモ
		if (SingletonBehaviour< Tutorial >.Instance.IsTutorialStep(TutorialStep.TUTORIAL_DOWNLOAD) && SingletonBehaviour<Tutorial>.Instance.IsEndDemo() && !SingletonBehaviour<Tutorial>.Instance.IsFingerAnime())
		{
			// While all three conditions hold, this runs every frame and looks up ButtonGo by its
			// path each time.
			GameObject objGo = base.gameObject.transform.FindChild ("ImageBgMask/BgBase2/BgBase1/PlateBase/ButtonBase/ImageBg/ButtonGo").gameObject;
			objGo.GetComponent< UnityEngine.UI.Button >().interactable = true;
			SingletonBehaviour<Tutorial>.Instance.SetTapFingerAnime(objGo , new Vector3(0,0,-1) ,"Tutorial" , 0.0f , 0 , "Default" );
		}
	}
}
