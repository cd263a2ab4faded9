/*
 * Gives a UI Toggle press feedback: pointer down scales it by 1.1 and puts an additive material on
 * its Background child's image, while pointer up restores the scale, clears the material and
 * unloads the "PrirovelToggle" resources. Start fixes the colors and loads the material, and
 * Update greys out descendants when interactable changes elsewhere.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PRIROVEL.Engine;

public class PrirovelToggle : MonoBehaviour , IPointerDownHandler, IPointerUpHandler {
	private Toggle cwToggle;
	private Image cwImage;
	private bool enableFlag = true;

	private float normal;

	private float large;

	private Vector3 normalScale;

	private Vector3 selectedScale;

	private static Color normalColor = Color.white;
	private static Color disabledImageColor = Color.gray;
	private static Color disabledTextColor = new Color(0.6f, 0.6f, 0.6f);
	private static Material addMaterial;

	// Use this for initialization
	void Start () {
		// Start needs a Toggle on this object and a child named Background; the material goes on
		// that child's image, not on the toggle's own.
		cwToggle = this.gameObject.GetComponent<Toggle>();
		Vector3 scale = cwToggle.transform.localScale;
		normal = scale.x;
		large  = normal * 1.1f;
		normalScale   = new Vector3(normal, normal, normal);
		selectedScale = new Vector3(large, large, large);

		// Only the disabled state differs from white, so feedback comes from scale and material.
		ColorBlock color = new ColorBlock();
		color.normalColor = normalColor;
		color.highlightedColor = normalColor;
		color.pressedColor = normalColor;
		color.disabledColor = disabledImageColor;
		color.colorMultiplier = 1.0f;
		color.fadeDuration = 0.1f;
		cwToggle.colors = color;

		addMaterial = SingletonBehaviour<ResourceManager>.Instance.Load("Add", typeof(Material), "PrirovelToggle") as Material;
		GameObject objBackGround = cwToggle.gameObject.transform.FindChild("Background").gameObject;
		cwImage     = objBackGround.GetComponent<Image>();
	}

	// Update is called once per frame
	void Update () {
		// Also fires on the first frame when interactable starts false, since enableFlag starts
		// true.
		if(cwToggle.interactable != enableFlag) {
			SetEnable(cwToggle.interactable);
		}
	}

	public void SetEnable(bool state) {
		enableFlag = state;
		cwToggle.interactable = enableFlag;
		Color imageColor = normalColor;
		Color textColor = normalColor;
		if(!enableFlag) {
			imageColor = disabledImageColor;
			textColor  = disabledTextColor;
		}

        setChildColor (gameObject, imageColor, textColor);
	}

	/// <summary>
	/// Colors every descendant depth first: images get imageColor and texts get textColor, while
	/// parent itself is left alone.
	/// </summary>
	public void setChildColor(GameObject parent, Color imageColor, Color textColor) {
		if(parent == null) {
			return;
		}
		foreach (Transform child in parent.transform) {
			Image imgBack = child.gameObject.GetComponent<Image>();
			if(imgBack != null){
				imgBack.color = imageColor;
			}
			Text objText = child.gameObject.GetComponent<Text>();
			if(objText != null){
				objText.color = textColor;
			}
			GameObject next = child.gameObject;
			if (next.transform.childCount > 0) {
				setChildColor(next, imageColor, textColor);
			}
		}
	}

	public void OnPointerDown(PointerEventData eventData) {
		if(cwToggle.interactable) {
			cwToggle.transform.localScale = selectedScale;
			// Reloaded on each press because each release unloads the key.
			addMaterial = SingletonBehaviour<ResourceManager>.Instance.Load("Add", typeof(Material), "PrirovelToggle") as Material;
			cwImage.material = addMaterial;
		}
	}
	public void OnPointerUp(PointerEventData eventData) {
		if(cwToggle.interactable) {
			cwToggle.transform.localScale = normalScale;
			cwImage.material = null;
			// Every release frees the "PrirovelToggle" resource key; the next Start or Load has to
			// bring the material back.
			OnClose();
		}
	}

	//解放
	public void OnClose() {
        if (SingletonBehaviour<ResourceManager>.Instance != null) {
    		SingletonBehaviour<ResourceManager>.Instance.Unload("PrirovelToggle");
        }
	}


	/// <summary>
	/// Unloads the PrirovelToggle key on destroy, skipped once the manager is gone.
	/// </summary>
	public void OnDestroy() {
        if (SingletonBehaviour<ResourceManager>.Instance != null) {
    		SingletonBehaviour<ResourceManager>.Instance.Unload("PrirovelToggle");
        }
	}
}
