/*
 * Adds press feedback to a UI Button: on pointer down it grows and its image takes an additive
 * material loaded through ResourceManager, and on pointer up or a drag past limitRange the
 * material is dropped and the "PrirovelButton" resources are released. Start fixes the colors,
 * scales and recenters the pivot, and Update mirrors outside changes of interactable into grey-out
 * colors. addMaterial, oldPos and limitRange are static, so every button shares them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using System;
using PRIROVEL.Engine;

public class PrirovelButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler {
	private Button cwButton;
	private Image cwImage;
	private bool enableFlag = true;
	private float newScale = 1.1f;
	private bool alwaysPressFlg;

	private float normal;

	private float large;

	private Vector3 normalScale;

	private Vector3 selectedScale;

	private static Color normalColor = Color.white;
	private static Color disabledImageColor = Color.gray;
	private static Color disabledTextColor = new Color(0.6f, 0.6f, 0.6f);
	private static Material addMaterial;
	private static Vector3 oldPos = Vector3.zero;
	private static float limitRange = 30;

	// Use this for initialization
	void Start () {
		cwButton = this.gameObject.GetComponent<Button>();
		Vector3 scale = cwButton.transform.localScale;
		Vector3 size = cwButton.GetComponent<RectTransform>().sizeDelta;
		// Wide buttons grow less: a width above 400 uses 1.05, otherwise 1.1, so a button at scale
		// 1 and width 200 pops to 1.1. The x scale alone sets both uniform scales.
		if(size.x > 400) {
			newScale = 1.05f;
		} else {
			newScale = 1.1f;
		}
		normal = scale.x;
		large  = normal * newScale;
		normalScale   = new Vector3(normal, normal, normal);
		selectedScale = new Vector3(large, large, large);

		// Every state except disabled is white, so the Button's own tint never shows a press;
		// scale and material give the feedback instead.
		ColorBlock color = new ColorBlock();
		color.normalColor = normalColor;
		color.highlightedColor = normalColor;
		color.pressedColor = normalColor;
		color.disabledColor = disabledImageColor;
		color.colorMultiplier = 1.0f;
		color.fadeDuration = 0.1f;
		cwButton.colors = color;

	    //ピボット一括変換
	    Vector2 oldPivot = cwButton.GetComponent<RectTransform>().pivot;
	    // Moves a non-centered pivot to the middle and shifts localPosition by the size times how
	    // far the pivot moved; pivot (0, 1) on a 200 by 80 button adds 100 to x and subtracts 40
	    // from y.
	    if(oldPivot != new Vector2(0.5f, 0.5f)) {
	      Vector3 newAdjustPos = cwButton.transform.localPosition;
	      Vector2 sizeDelta = cwButton.GetComponent<RectTransform>().sizeDelta;
	      cwButton.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
	      if(oldPivot.x != 0.5f) {
	        float x = 0.5f - oldPivot.x;
	        //position補正
	        newAdjustPos.x += sizeDelta.x * x;
	      }
	      if(oldPivot.y != 0.5f) {
	        float y = 0.5f - oldPivot.y;
	        //position補正
	        newAdjustPos.y += sizeDelta.y * y;
	      }
	      cwButton.transform.localPosition = newAdjustPos;
	    }

		addMaterial = SingletonBehaviour<ResourceManager>.Instance.Load("Add", typeof(Material), "PrirovelButton") as Material;
		cwImage     = this.gameObject.GetComponent<Image>();
	}

	// Update is called once per frame
	void Update () {
		if(cwButton != null) {
			// Also fires on the first frame when interactable starts false, since enableFlag
			// starts true.
			if(cwButton.interactable != enableFlag) {
				SetEnable(cwButton.interactable);
			}
			if(alwaysPressFlg) {
				cwButton.transform.localScale = selectedScale;
				if(cwImage != null) {
					cwImage.material = addMaterial;
				}
			}
		}
	}

	public void SetEnable(bool state) {
		enableFlag = state;
		cwButton.interactable = enableFlag;
		Color imageColor = normalColor;
		Color textColor = normalColor;
		if(!enableFlag) {
			imageColor = disabledImageColor;
			textColor  = disabledTextColor;
		}

        setChildColor (gameObject, imageColor, textColor);
	}

	/// <summary>
	/// Recolors every descendant but not parent itself, depth first: Image components get
	/// imageColor and Text components get textColor.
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
		if(cwButton.interactable) {
			cwButton.transform.localScale = selectedScale;
			// Reloaded on each press because every release unloads the PrirovelButton key.
			addMaterial = SingletonBehaviour<ResourceManager>.Instance.Load("Add", typeof(Material), "PrirovelButton") as Material;
			cwImage.material = addMaterial;
			// Stored in the shared static, so the drag check measures from the latest press on any
			// button.
			oldPos = eventData.position;
		}
	}
	public void OnPointerUp(PointerEventData eventData) {
		if(cwButton.interactable) {
			cwButton.transform.localScale = normalScale;
			cwImage.material = null;
			OnClose();
		}
	}
	public void OnDrag(PointerEventData eventData) {
		if(cwButton.interactable) {
			if(limitRange == 0) {
				return;
			}
			Vector3 position = eventData.position;
			// checkRange is the Manhattan distance: moving 20 right and 15 down gives 35, past the
			// default 30.
			if(checkRange(oldPos, position) > limitRange) {
				cwButton.transform.localScale = selectedScale;
				cwImage.material = null;
				OnClose();
			}
		}
	}

	private float checkRange(Vector3 oldPos, Vector3 newPos) {
		return (float)(Math.Abs(oldPos.x - newPos.x) + Math.Abs(oldPos.y - newPos.y));
	}

	/// <summary>
	/// limitRange is static, so this changes the threshold for every button; 0 turns the drag check
	/// off.
	/// </summary>
	public void setLimitRange(float limit) {
		limitRange = limit;
	}

	public void SetAlwaysPressFlg(bool value) {
		alwaysPressFlg = value;
	}

    /// <summary>
    /// Releases what was loaded under the "PrirovelButton" key; the null check lets this run during
    /// shutdown, after the manager is gone.
    /// </summary>
    public void OnClose() {
        if (SingletonBehaviour<ResourceManager>.Instance != null) {
    		SingletonBehaviour<ResourceManager>.Instance.Unload("PrirovelButton");
        }
    }

    private void OnDestroy () {
        if (SingletonBehaviour<ResourceManager>.Instance != null) {
    		SingletonBehaviour<ResourceManager>.Instance.Unload("PrirovelButton");
        }
    }
}
