/*
 * Shows or hides GameObjects passed in from UI events, and hides the assigned menu on start. Tints
 * the direct children of a pressed object gray, and restores them to white on release. Closes an
 * overlay by unloading its scene, then calls the menu popup callback.
 */
using UnityEngine;
using UnityEngine.UI;

public class PageAction : MonoBehaviour
{
	public GameObject gscMenu;

	// Use this for initialization
	void Start () {
		// 初期情報設定
		if(gscMenu != null){
			HideGsc(gscMenu);
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	public void ShowGsc(GameObject gscObject){
		setActiveGsc(gscObject, true);
	}
	
	
	public void HideGsc(GameObject gscObject){
		setActiveGsc(gscObject, false);
	}
	
	private void setActiveGsc(GameObject target, bool state){
		if(target == null){
			return;
		}
		
		target.SetActive(state);
	}
	
	public void ButtonDown(GameObject charaObject){
		setColor(charaObject, Color.gray);
	}
	
	public void ButtonUp(GameObject charaObject){
		setColor(charaObject, Color.white);
	}
	
	private void setColor(GameObject parent, Color color){
		
		if(parent == null){
			return;
		}
		
		// Only direct children are visited, not deeper descendants. Each child may carry an Image,
		// a Text, both or neither, and each one found is recolored.
		foreach(Transform child in parent.transform){
			
			GameObject obj = child.gameObject;
			
			Image image = obj.GetComponent<Image>();
			
			if(image != null){
				image.color = color;
			}
			
			Text text = obj.GetComponent<Text>();
			
			if(text != null){
				text.color = color;
			}
		}
	}
	
	/// <summary>
	/// 画面全体を覆うオーバーレイを閉じる。
	/// </summary>
	/// <param name="sceneName">シーン名</param>
	public void CloseOverray(string sceneName){
		PFSceneManager.Instance.UnloadScene(sceneName);
		Menu.PopupCallback();
	}
}
