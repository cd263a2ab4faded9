/*
 * Runs a pooled UI light effect made of line and circle image pairs. setup instantiates the pool
 * once under the object found by parentObject's name, with every pair hidden. SetRarity or
 * SetManual then chooses how many pairs show, their color and whether circles appear. Reset hides
 * every pair, and AddImage and AddCircle show and randomize the first showMax of them. Update
 * animates those pairs every frame: lines pulse in alpha, lengthen and spin slowly, while circles
 * drift outward and fade before restarting at the center.
 */
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;

/// <summary>
/// Per-slot state for one pair: A holds the line instance, B the circle instance, and the floats
/// are what Update advances; AlphaVector true means the line's alpha is rising.
/// </summary>
public class EffectObj {
	private GameObject effectA;
	private GameObject effectB;
	private bool alphaVector;
	private float alpha;
	private float circleAlpha;
	private float circleAngle;
	private float circleSize;

	public GameObject EffectObjectA {
		get { return effectA; }
		set { effectA = value; }
	}
	public GameObject EffectObjectB {
		get { return effectB; }
		set { effectB = value; }
	}
	public bool AlphaVector {
		get { return alphaVector; }
		set { alphaVector = value; }
	}
	public float Alpha {
		get { return alpha; }
		set { alpha = value; }
	}
	public float CircleAlpha {
		get { return circleAlpha; }
		set { circleAlpha = value; }
	}
	public float CircleAngle {
		get { return circleAngle; }
		set { circleAngle = value; }
	}
	public float CircleSize {
		get { return circleSize; }
		set { circleSize = value; }
	}
}

public class Effect : MonoBehaviour {
	public GameObject parentObject;
	/// <summary>
	/// Null until setup runs; slots setup could not fill stay null, and Reset and Update stop at
	/// the first null slot.
	/// </summary>
	private EffectObj [] effectObj = null;
	public static int prefabMax = 50;
	bool showCircle;
	Color showColor;
	int lineWidthMin = 50;
	int lineWidthMax = 400;
	int lineLengthMin = 300;
	int lineLengthMax = 500;
	int circleSizeMin = 5;
	int circleSizeMax = 30;
	int circleLifeTime = 4;
	/// <summary>
	/// Number of slots Update animates, capped at prefabMax by SetRarity and SetManual.
	/// </summary>
	int showMax = prefabMax;
	float lineScale = 1.0f;

	// Use this for initialization
	void Start () {
		if(effectObj == null) {
			setup();
		}
	}

	/// <summary>
	/// Builds the pool once: 50 slots, of which the first prefabMax get fresh line and circle
	/// prefab instances under the found parent, placed at its local origin and left inactive. If no
	/// object with parentObject's name is found, it warns and returns with every slot null.
	/// </summary>
	void setup() {
		//初期化
		effectObj = new EffectObj[50];
		string parentName = parentObject ? parentObject.name : string.Empty;
		GameObject parent = GameObject.Find(parentName);
		if(parent == null) {
			Debug.LogWarning("Prefab object is null.");
			return;
		}
		for(int i = 0; i < prefabMax; ++i) {
			//各クラス初期化
			effectObj[i] = new EffectObj();
			Vector3 basePos = Vector3.zero;
			effectObj[i].EffectObjectA = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("EffectPrefab", typeof(GameObject), "Effect")) as GameObject;
			effectObj[i].EffectObjectA.transform.SetParent(parent.transform);
			effectObj[i].EffectObjectA.transform.localPosition = basePos;
			effectObj[i].EffectObjectA.name = "effectA." + i;
			effectObj[i].EffectObjectA.gameObject.SetActive(false);
			effectObj[i].EffectObjectB = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("CirclePrefab", typeof(GameObject), "Effect")) as GameObject;
			effectObj[i].EffectObjectB.transform.SetParent(parent.transform);
			effectObj[i].EffectObjectB.transform.localPosition = basePos;
			effectObj[i].EffectObjectB.name = "effectB." + i;
			effectObj[i].EffectObjectB.gameObject.SetActive(false);
		}
	}

	//rarityによる設定
	public void SetRarity(int rarity) {
		if(parentObject == null) {
			return;
		}
		if(effectObj == null) {
			setup();
		}

		bool setCircle = false;
		int setShowMax = 20;
		Color setColor = Color.gray;
		switch(rarity) {
		case 1:
			setCircle = false;
			setShowMax = 0;
			setColor = Color.black;
			lineScale = 0.5f;
			circleSizeMin = 5;
			circleSizeMax = 30;
			break;
		case 2:
			setCircle = false;
			setShowMax = 15;
			setColor = Color.gray;
			lineScale = 0.5f;
			circleSizeMin = 5;
			circleSizeMax = 30;
			break;
		case 3:
			setCircle = true;
			setShowMax = 20;
			setColor = Color.gray;
			lineScale = 0.6f;
			circleSizeMin = 10;
			circleSizeMax = 30;
			break;
		case 4:
			setCircle = true;
			setShowMax = 25;
			setColor = Color.red;
			lineScale = 0.6f;
			circleSizeMin = 15;
			circleSizeMax = 35;
			break;
		case 5:
			setCircle = true;
			setShowMax = 30;
			setColor = Color.green;
			lineScale = 0.7f;
			circleSizeMin = 20;
			circleSizeMax = 40;
			break;
		case 6:
			setCircle = true;
			setShowMax = 35;
			setColor = Color.green;
			lineScale = 0.7f;
			circleSizeMin = 30;
			circleSizeMax = 45;
			break;
		case 7:
			setCircle = true;
			setShowMax = 40;
			setColor = Color.yellow;
			lineScale = 0.8f;
			circleSizeMin = 35;
			circleSizeMax = 50;
			break;
		case 8:
			setCircle = true;
			setShowMax = 45;
			setColor = Color.magenta;
			lineScale = 0.8f;
			circleSizeMin = 40;
			circleSizeMax = 55;
			break;
		case 9:
			setCircle = true;
			setShowMax = 50;
			setColor = Color.blue;
			lineScale = 0.9f;
			circleSizeMin = 45;
			circleSizeMax = 60;
			break;
		default:
			setCircle = false;
			setShowMax = 0;
			setColor = Color.black;
			lineScale = 1.0f;
			circleSizeMin = 5;
			circleSizeMax = 30;
			break;
		}
		showCircle = setCircle;
		showMax = setShowMax;
		if(showMax > prefabMax) {
			showMax = prefabMax;
		}
		showColor = setColor;

		// Hiding everything first means a smaller count leaves no pairs from the previous setting
		// showing.
		Reset();
		for(int i = 0; i < showMax; ++i) {
			AddImage(i);
			if(showCircle) {
				AddCircle(i);
			}
		}
	}

	//手動ステータス設定
	public void SetManual(bool effect, int showCount, Color color) {
		if(parentObject == null) {
			return;
		}
		if(effectObj == null) {
			setup();
		}

		showCircle = effect;
		showMax = showCount;
		if(showMax > prefabMax) {
			showMax = prefabMax;
		}
		showColor = color;

		Reset();
		for(int i = 0; i < showMax; ++i) {
			AddImage(i);
			if(showCircle) {
				AddCircle(i);
			}
		}
	}

	//リセット処理
	public void Reset(){
		if(parentObject == null) {
			return;
		}
		for(int i = 0; i < prefabMax; ++i) {
			if(effectObj[i] == null) {
				break;
			}
			effectObj[i].EffectObjectA.gameObject.SetActive (false);
			effectObj[i].EffectObjectB.gameObject.SetActive (false);
		}
	}

	/// <summary>
	/// Rotate is relative, so each call adds a random turn to the current one. Width is an int from
	/// 50 to 399, length runs from lineLengthMin to lineLengthMax times lineScale, and alpha starts
	/// between 0.01 and 0.9 and rises.
	/// </summary>
	void AddImage(int num) {
		if(effectObj[num] == null) {
			return;
		}
		effectObj[num].EffectObjectA.gameObject.SetActive(true);
		var angle = new Vector3(0, 0, UnityEngine.Random.Range (0.0f, 360.0f));
		effectObj[num].EffectObjectA.transform.Rotate(angle);
		var scale = new Vector3 (1, 1, 0);
		effectObj[num].EffectObjectA.transform.localScale      = scale;
		effectObj[num].Alpha = UnityEngine.Random.Range (0.01f, 0.9f);
		effectObj[num].AlphaVector = true;
		var color = showColor;
		color.a = effectObj[num].Alpha;
		effectObj[num].EffectObjectA.GetComponent<Image>().color = color;
		var size = new Vector2(UnityEngine.Random.Range (lineWidthMin, lineWidthMax), UnityEngine.Random.Range (lineLengthMin * lineScale, lineLengthMax * lineScale));
		effectObj[num].EffectObjectA.GetComponent<RectTransform> ().sizeDelta = size;
	}

	/// <summary>
	/// Starts the circle one step out from the center, the same step Update adds each frame:
	/// CircleSize divided by circleLifeTime, so a size of 20 moves 5 units per step.
	/// </summary>
	void AddCircle(int num) {
		effectObj[num].EffectObjectB.gameObject.SetActive(true);
		effectObj[num].CircleAngle = UnityEngine.Random.Range (0.0f, 360.0f);
		effectObj[num].EffectObjectB.GetComponent<Image>().color = Color.white;
		effectObj[num].CircleAlpha = UnityEngine.Random.Range (0.01f, 1.0f);
		effectObj[num].CircleSize = UnityEngine.Random.Range (circleSizeMin, circleSizeMax);
		var size = new Vector2(effectObj[num].CircleSize, effectObj[num].CircleSize);
		effectObj[num].EffectObjectB.GetComponent<RectTransform> ().sizeDelta = size;
		var cpos = Vector3.zero;
		cpos.x += Mathf.Cos(effectObj[num].CircleAngle) * effectObj[num].CircleSize / circleLifeTime;
		cpos.y += Mathf.Sin(effectObj[num].CircleAngle) * effectObj[num].CircleSize / circleLifeTime;
		effectObj[num].EffectObjectB.transform.localPosition = cpos;
	}

	// Update is called once per frame
	void Update () {
		for(int i = 0; i < showMax; ++i) {
			if(effectObj[i] == null) {
				break;
			}
			var size = effectObj[i].EffectObjectA.GetComponent<RectTransform> ().sizeDelta;
			//光演出
			if(effectObj[i].AlphaVector) {
				// Step size cycles with the index, 0.01, 0.02 and 0.03 for slots 0, 1 and 2 and
				// again from slot 3, so neighbouring lines pulse out of phase; at 0.01 a line
				// climbs from 0.01 past 1 in about 100 frames.
				effectObj[i].Alpha += 0.010f * (i % 3 + 1);
				if(effectObj[i].Alpha > 1.0f) {
					effectObj[i].AlphaVector = false;
				}
			} else {
				effectObj[i].Alpha -= 0.010f * (i % 3 + 1);
				if(effectObj[i].Alpha < 0.0f) {
					// A faded line restarts as a new one with a new random turn and size, which
					// the one-unit growth below then keeps lengthening.
					effectObj[i].Alpha = 0.01f;
					var angle = new Vector3(0, 0, UnityEngine.Random.Range (0.0f, 360.0f));
					effectObj[i].EffectObjectA.transform.Rotate(angle);
					effectObj[i].AlphaVector = true;
					size = new Vector2(UnityEngine.Random.Range (lineWidthMin, lineWidthMax), UnityEngine.Random.Range (lineLengthMin * lineScale, lineLengthMax * lineScale));
					effectObj[i].EffectObjectA.GetComponent<RectTransform> ().sizeDelta = size;
				}
			}
			size.y += 1;
			effectObj[i].EffectObjectA.GetComponent<RectTransform> ().sizeDelta = size;
			//回転演出
			int plusVector = 1;
			// Even slots turn by -0.1 and odd ones by +0.1 degrees each frame.
			if(i % 2 == 0) {
				plusVector = -1;
	        }
			float plusAngle = 0.1f * plusVector;
			effectObj[i].EffectObjectA.transform.Rotate(new Vector3(0, 0, plusAngle));
			//カラー更新
			var color = showColor;
			color.a = effectObj[i].Alpha;
			effectObj[i].EffectObjectA.GetComponent<Image>().color = color;
			//丸演出
			if(showCircle) {
				var cpos = effectObj[i].EffectObjectB.transform.localPosition;
				//向きと位置設定
				cpos.x += Mathf.Cos(effectObj[i].CircleAngle) * effectObj[i].CircleSize / circleLifeTime;
				cpos.y += Mathf.Sin(effectObj[i].CircleAngle) * effectObj[i].CircleSize / circleLifeTime;
				effectObj[i].EffectObjectB.transform.localPosition = cpos;
				//新設定
				effectObj[i].CircleAlpha -= 0.02f;
				if(effectObj[i].CircleAlpha < 0.0f) {
					effectObj[i].EffectObjectB.transform.localPosition = new Vector3(0, 0, 0);
					effectObj[i].CircleAlpha = 1.0f;
					effectObj[i].CircleAngle = UnityEngine.Random.Range (0.0f, 360.0f);
				}
				effectObj[i].EffectObjectB.GetComponent<Image>().color = new Color(1.0f, 1.0f, 1.0f, effectObj[i].CircleAlpha);
			}
		}
	}

    /// <summary>
    /// Releases what was loaded under the "Effect" key, skipped when the manager no longer exists.
    /// </summary>
    private void OnDestroy () {
        if (SingletonBehaviour<ResourceManager>.Instance != null) {
    		SingletonBehaviour<ResourceManager>.Instance.Unload("Effect");
        }
    }
}
