/*
 * Runs the item menu scene. Start places a back button on the shared canvas and shows the item
 * select view, and a back press replays that button's click. The Pressed methods tear down this
 * scene before loading another one additively. OnClose and itemSceneFinish both destroy the button
 * and unload the scene, and OnClose also unloads the scene's resources.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PRIROVEL.Engine;

public class Item : PFScene
{
	const string resourceTag = "Item";

	/// <summary>
	/// Static, so the button is shared by all instances and reachable from the static OnClose.
	/// </summary>
	private static GameObject ButtonBackPrefab;

	public void Start()
	{
		GameObject canvasObj = GameObject.Find ("Canvas");
		ButtonBackPrefab = GameObject.Instantiate(ResourceManager.Instance.Load("ButtonBack", typeof(GameObject), resourceTag))as GameObject;
		ButtonBackPrefab.transform.SetParent(canvasObj.transform);
		// Subtracting the anchored offset cancels the prefab's own placement before the button is
		// moved to 40, 40.
		Vector3 vec = ButtonBackPrefab.GetComponent<RectTransform> ().anchoredPosition;
		ButtonBackPrefab.transform.localPosition -= vec;
		ButtonBackPrefab.transform.localPosition += new Vector3 (40f,40f,0f);
		ButtonBackPrefab.name = "ButtonBack";

		ButtonBackPrefab.GetComponent<Button>().interactable = true;
		ButtonBackPrefab.GetComponentInParent<Button>().onClick.AddListener(delegate () {
			OnClose();
		});

		GameObject topBackObj = transform.Find ("ItemSelect").gameObject;
		if (topBackObj) {
			topBackObj.SetActive (true);
		}
		
		topBackObj.transform.FindChild("HeaderBase/MarqueeBase/Marquee").GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.Item_Top));
		
		Menu.SetMenuIcon(Menu.SET_MENU_ICON.ICON_ITEM);
	}

	public static void OnClose(){
		SoundManager.Play(SoundDefine.SE_SLCT_YES);
		CameraUtil.Init();

		if(ButtonBackPrefab){
			Destroy(ButtonBackPrefab);
		}

		Menu.PopupCallback();
		SingletonBehaviour<PFSceneManager>.Instance.UnloadScene(resourceTag);
		SingletonBehaviour<ResourceManager>.Instance.Unload(resourceTag);
	}

	public void Update(){

		// A back press reuses the button's onClick, so it acts as a tap on it, and does nothing
		// once the button is destroyed.
		if (SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed (this.gameObject) && ButtonBackPrefab) {
			Button buttonMethod = ButtonBackPrefab.GetComponentInParent<Button>();
			if(buttonMethod){
				buttonMethod.onClick.Invoke();
			}
		}
	}

	public void PressedEvolutionScene()
	{
		SoundManager.Play(SoundDefine.SE_BTTN_OTHER);
		itemSceneFinish ();
		SingletonBehaviour<PFSceneManager> .Instance.LoadSceneAdditive ("Evolution");
	}

	public void PressedAreaScene()
	{
		SoundManager.Play(SoundDefine.SE_BTTN_OTHER);
		itemSceneFinish ();
		SingletonBehaviour<PFSceneManager> .Instance.LoadSceneAdditive ("AreaAbilityTop");
	}

	public void PressedGachaScene()
	{
		SoundManager.Play(SoundDefine.SE_BTTN_OTHER);
		itemSceneFinish ();
		SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Gacha");
	}

	/// <summary>
	/// Unlike OnClose, it resets the menu and keeps the resources under the Item tag loaded.
	/// </summary>
	private void itemSceneFinish()
	{
		Menu.Reset ();

		CameraUtil.Init();
		
		if(ButtonBackPrefab){
			Destroy(ButtonBackPrefab);
		}
		
		Menu.PopupCallback();
		SingletonBehaviour<PFSceneManager>.Instance.UnloadScene(resourceTag);
	}

	private static UnityAction agy;
}
