/*
 * Drives a rotary selector for three modes (normal, EX, UEX), where one rotation angle places the
 * circle image and all three icons. SetParam picks the starting angle and starts a slide-in. Start
 * builds the icons, wires their buttons and registers a full-screen touch handler. TouchFunc turns
 * a drag into a pending angle offset. Update adds that offset to the committed angle, clamps the
 * result, decides when to animate to a mode's resting angle and lays out the icons; the selected
 * mode changes only when an animated move reaches its target.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIROVEL.Engine;

public class EXChange : MonoBehaviour
{
	//デフォルトの角度
	private const float DEF_ROT = -180f;

	/// <summary>
	/// Resting angles are -180 for normal, -110 for EX and -250 for UEX. When a drag ends, the
	/// committed angle is clamped to the range -250..-110.
	/// </summary>
	private float maxRot = -110f;		//EXの角度
	private float minRot = -250f;		//UEXの角度

	/// <summary>
	/// In normal mode, a drag held past -170 or -190 starts a move to EX or UEX. In EX or UEX mode,
	/// a release on that mode's side of these angles snaps back to it.
	/// </summary>
	private float EXrot = -170f;		//EX側に傾いたときの角度
	private float UEXrot = -190f;		//UEX側に傾いたときの角度

	/// <summary>
	/// While EX or UEX is selected, moving more than 10 degrees off its resting angle (below -120,
	/// or above -240) sends the selector back to normal.
	/// </summary>
	private float NormalEXrot = -120f;	//ノーマルからEX側に傾いたときの角度
	private float NormalUEXrot = -240f;	//ノーマルからUEX側に傾いたときの角度

	//モード
	public enum MODE
	{
		MODE_NORMAL = 0,	//ノーマル
		MODE_EX,			//EX
		MODE_UEX,			//UEX
		MODE_MAX
	}

	/// <summary>
	/// Committed angle. The displayed angle is this plus m_addRot, and m_nextRot is the target of
	/// an animated move.
	/// </summary>
	private float m_rot = 0;		//回転量
	private float m_nextRot = 0;	//次の回転量
	private GameObject m_imageCircle = null;	//円形の画像
	private GameObject m_touchImage = null;		//タッチ判定を取る為の画像
	private bool m_isTouch = false;				//タッチしているかのフラグ
	private float m_addRot = 0f;				//タッチした際の角度差分
	private bool m_isAuto = false;				//自動遷移するかのフラグ

	private List<GameObject> m_iconObjList = null;	//アイコンオブジェクトリスト

	private bool m_isUEX = false;	//UEXのデータがあるかのフラグ

	private TouchHandler m_touch = null;	//タッチハンドラー
	private Vector3 m_touchPosition;		//最初のタッチ位置

	//現在表示しているアイコンのモード
	private MODE m_selectIcon = MODE.MODE_NORMAL;

	//次に選択されるアイコンのモード
	private MODE m_nextSelectIcon = MODE.MODE_NORMAL;

	/// <summary>
	/// Anchored x of this selector. Update slides it from 100 toward 0 after SetParam.
	/// </summary>
	public float GetPosX()
	{
		return gameObject.GetComponent<RectTransform>().anchoredPosition.x;
	}

	public void SetPosX(float value)
	{
		Vector2 v2Pos = gameObject.GetComponent<RectTransform>().anchoredPosition;
		v2Pos.x = value;
		gameObject.GetComponent<RectTransform>().anchoredPosition = v2Pos;
	}

	//パラメータセット
	public void SetParam(bool isUEX, MODE firstMode)
	{
		// Asking for UEX when there is no UEX data, or passing any other unknown mode, falls back
		// to normal at -180.
		m_isUEX = isUEX;
		if(firstMode == MODE.MODE_NORMAL)
		{
			m_selectIcon = MODE.MODE_NORMAL;
			m_rot = DEF_ROT;
		}
		else if(firstMode == MODE.MODE_EX)
		{
			m_selectIcon = MODE.MODE_EX;
			m_rot = maxRot;
		}
		else if(firstMode == MODE.MODE_UEX)
		{
			if(isUEX)
			{
				m_selectIcon = MODE.MODE_UEX;
				m_rot = minRot;
			}
			else
			{
				m_selectIcon = MODE.MODE_NORMAL;
				m_rot = DEF_ROT;
			}
		}
		else
		{
			m_selectIcon = MODE.MODE_NORMAL;
			m_rot = DEF_ROT;
		}

		// Starts the slide-in. Update moves x toward 0 at 500 units per second, so 100 takes 0.2
		// seconds.
		SetPosX(100f);
	}

	//タッチ中かどうか
	public bool IsTouch()
	{
		if(m_isTouch)
		{
			Debug.Log(m_isTouch);
		}
		return m_isTouch;
	}

	//現在のモードを取得
	public MODE getMode()
	{
		// Reports the mode of the last completed move, so during an animated move it still returns
		// the previous mode.
		return m_selectIcon;
	}

	// Use this for initialization
	void Start ()
	{
		m_imageCircle = gameObject.transform.FindChild("ImageCircle").gameObject;
		m_touchImage = gameObject.transform.FindChild("TouchImage").gameObject;

		GameObject imageBase = gameObject.transform.FindChild("ImageBase").gameObject;
		m_iconObjList = new List<GameObject>();
		// Icons occupy fixed slots: index 0 is normal, 1 is EX and 2 is UEX. The button handlers
		// and Update index the list by these positions.
		for(int i  = 0 ; i < 3 ; ++i)
		{
			GameObject icon = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("EXImage", typeof(GameObject), "Quest")) as GameObject;
			icon.transform.SetParent(imageBase.transform);
			icon.transform.localScale = Vector3.one;
			icon.SetActive(false);
			m_iconObjList.Add(icon);
		}

		//ボタンイベント生成
		GameObject obj = m_iconObjList[0];
		GameObject Shadow = obj.transform.FindChild("Shadow").gameObject;
		// The Shadow button is active only while its icon is not at the front (see the end of
		// Update). Tapping a shadowed icon ends any drag and queues an animated move to that
		// icon's resting angle.
		Shadow.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
			{
				m_isTouch = false;
				m_nextRot = DEF_ROT;
				m_isAuto = true;
				m_nextSelectIcon = MODE.MODE_NORMAL;
			});

		GameObject ebObj = m_iconObjList[1];
		// EX and UEX icons stay hidden until LoadSprite receives their sprite and activates them.
		ebObj.SetActive(false);
		GameObject Shadoweb = ebObj.transform.FindChild("Shadow").gameObject;
		Shadoweb.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
			{
				m_isTouch = false;
				m_nextRot = maxRot;
				m_isAuto = true;
				m_nextSelectIcon = MODE.MODE_EX;
			});
		//EXの画像指定
		SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync("QuestAtlas", "ui_ex_btn", typeof(Sprite), string.Empty, LoadSprite, ebObj);

		GameObject teObj = m_iconObjList[2];
		teObj.SetActive(false);
		GameObject Shadowte = teObj.transform.FindChild("Shadow").gameObject;
		Shadowte.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
			{
				m_isTouch = false;
				// With no UEX data this button only clears the touch flag.
				if(m_isUEX)
				{
					m_nextRot = minRot;
					m_isAuto = true;
					m_nextSelectIcon = MODE.MODE_UEX;
				}
			});
		//UEXの画像指定
		SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync("QuestAtlas", "ui_uex_btn", typeof(Sprite), string.Empty, LoadSprite, teObj);

		// Uses the angle set by SetParam if that ran before Start. Update rewrites this rotation
		// every frame.
		m_imageCircle.transform.transform.eulerAngles = new Vector3(0f,0f,m_rot);

		m_touch = new TouchHandler();
		m_touch.Init();
		// The handler covers the whole screen, and TouchFunc filters touches through the touch
		// image.
		Rect rect = new Rect(0, 0, Screen.width, Screen.height);
		m_touch.AddRect(ref rect, new TouchHandler.TouchDelegate(TouchFunc));
	}

	//画像指定
	void LoadSprite(LoadParameter p)
	{
		// A failed load, a result that is not a Sprite, or a missing target leaves the icon
		// hidden.
		if(p.IsFailed == false)
		{
			Sprite sp = p.ResultObject as Sprite;
			if(sp == null)
			{
				return ;
			}
			GameObject chara = p.Data as GameObject;
			if(chara == null)
			{
				return ;
			}
			chara.GetComponent<UnityEngine.UI.Image>().sprite = sp;
			chara.SetActive(true);
		}
	}

	// Update is called once per frame
	void Update () {
		// LoadSprite activates the UEX icon once its sprite arrives, so it is hidden again here
		// every frame when there is no UEX data. The normal icon has no sprite load and is shown
		// here.
		if(!m_isUEX)
		{
			m_iconObjList[2].SetActive(false);
		}
		m_iconObjList[0].SetActive(true);
		m_touch.Update();
		// Display clamp. At -110 the up arrow hides. At the lower bound (-250 with UEX data, -180
		// without) the down arrow hides. Between the bounds both arrows show.
		float rot = m_rot + m_addRot;
		if(rot >= maxRot)
		{
			rot = maxRot;
			GameObject upImage = gameObject.transform.FindChild("AllowUpImage").gameObject;
			upImage.SetActive(false);
		}
		else if(m_isUEX && rot <= minRot)
		{
			rot = minRot;
			GameObject downImage = gameObject.transform.FindChild("AllowDownImage").gameObject;
			downImage.SetActive(false);
		}
		else if(!m_isUEX && rot <= DEF_ROT)
		{
			rot = DEF_ROT;
			GameObject downImage = gameObject.transform.FindChild("AllowDownImage").gameObject;
			downImage.SetActive(false);
		}
		else
		{
			GameObject upImage = gameObject.transform.FindChild("AllowUpImage").gameObject;
			upImage.SetActive(true);
			GameObject downImage = gameObject.transform.FindChild("AllowDownImage").gameObject;
			downImage.SetActive(true);
		}

		if(m_isAuto)
		{
			// The drag offset is dropped while animating. m_rot moves 200 degrees per second and
			// lands exactly on the target, so the icon equality checks below can match. Example:
			// from -180 to -110 takes 0.35 seconds, and on arrival m_selectIcon takes the queued
			// mode.
			m_addRot = 0f;
			//自動移動
			if(m_rot > m_nextRot)
			{
				m_rot -= Time.deltaTime * 200f;
				if(m_rot <= m_nextRot)
				{
					m_rot = m_nextRot;
					m_selectIcon = m_nextSelectIcon;
					m_isAuto = false;
				}
			}
			else if(m_rot < m_nextRot)
			{
				m_rot += Time.deltaTime * 200f;
				if(m_rot >= m_nextRot)
				{
					m_rot = m_nextRot;
					m_selectIcon = m_nextSelectIcon;
					m_isAuto = false;
				}
			}
			else
			{
				m_isAuto = false;
			}
		}
		else
		{
			// Rules are tried in order and the first match wins. In normal mode, once released,
			// the first two rules together cover the whole clamped range, so any release returns
			// to -180. Leaving normal happens only while the finger is down and the angle passes
			// -170 or -190. Example: dragging -180 by +15 gives -165, which is above -170, so a
			// move to EX starts.
			if(!m_isTouch && rot <= NormalEXrot && rot != DEF_ROT && m_selectIcon == MODE.MODE_NORMAL)
			{
				//ノーマルに自動遷移
				m_nextRot = DEF_ROT;
				m_isAuto = true;
				m_nextSelectIcon = MODE.MODE_NORMAL;
			}
			else if(!m_isTouch && rot >= NormalUEXrot && rot != DEF_ROT && m_selectIcon == MODE.MODE_NORMAL)
			{
				//ノーマルに自動遷移
				m_nextRot = DEF_ROT;
				m_isAuto = true;
				m_nextSelectIcon = MODE.MODE_NORMAL;
			}
			else if(!m_isTouch && rot >= EXrot && rot != maxRot && m_selectIcon == MODE.MODE_EX)
			{
				//EXに自動遷移
				m_nextRot = maxRot;
				m_isAuto = true;
				m_nextSelectIcon = MODE.MODE_EX;
			}
			else if(m_isUEX && !m_isTouch && rot <= UEXrot && rot != minRot && m_selectIcon == MODE.MODE_UEX)
			{
				//UEXに自動遷移
				m_nextRot = minRot;
				m_isAuto = true;
				m_nextSelectIcon = MODE.MODE_UEX;
			}
			else if(rot > EXrot && m_selectIcon == MODE.MODE_NORMAL)
			{
				//EXに自動遷移
				m_nextRot = maxRot;
				m_isAuto = true;
				m_nextSelectIcon = MODE.MODE_EX;
			}
			else if(m_isUEX && rot < UEXrot && m_selectIcon == MODE.MODE_NORMAL)
			{
				//UEXに自動遷移
				m_nextRot = minRot;
				m_isAuto = true;
				m_nextSelectIcon = MODE.MODE_UEX;
			}
			else if(rot < NormalEXrot && m_selectIcon == MODE.MODE_EX)
			{
				//ノーマルに自動遷移
				m_nextRot = DEF_ROT;
				m_isAuto = true;
				m_nextSelectIcon = MODE.MODE_NORMAL;
			}
			else if(rot > NormalUEXrot && m_selectIcon == MODE.MODE_UEX)
			{
				//ノーマルに自動遷移
				m_nextRot = DEF_ROT;
				m_isAuto = true;
				m_nextSelectIcon = MODE.MODE_NORMAL;
			}
		}
		m_imageCircle.transform.transform.eulerAngles = new Vector3(0f,0f,rot);

		// Slide-in: x falls by 500 per second and stops at 0.
		float posX = GetPosX();
		if(posX > 0f)
		{
			posX -= Time.deltaTime * 500f;
			if(posX < 0f)
			{
				posX = 0f;
			}
			SetPosX(posX);
		}

		//アイコンの位置を回転量から計算
		//ノーマルアイコン
		float r = 70f;
		double addRot = rot;
		double rad = addRot / 180.0f * System.Math.PI;
		float x = r * (float)System.Math.Cos(rad);
		float y = r * (float)System.Math.Sin(rad);

		GameObject normalIcon = m_iconObjList[0];
		normalIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(x, y);
		GameObject shadowN = normalIcon.transform.FindChild("Shadow").gameObject;
		// Exact equality holds only when a resting angle was assigned exactly. The front icon is
		// full size with its Shadow hidden; the others shrink to 0.7 and expose their Shadow
		// button.
		if(addRot == DEF_ROT)
		{
			normalIcon.transform.localScale = Vector3.one;
			shadowN.SetActive(false);
		}
		else
		{
			normalIcon.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
			shadowN.SetActive(true);
		}

		//EXアイコン
		double addRot2 = rot - 70f;
		double rad2 = addRot2 / 180.0f * System.Math.PI;
		float x2 = r * (float)System.Math.Cos(rad2);
		float y2 = r * (float)System.Math.Sin(rad2);

		GameObject exIcon = m_iconObjList[1];
		exIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(x2, y2);
		GameObject shadowEX = exIcon.transform.FindChild("Shadow").gameObject;
		if(addRot2 == DEF_ROT)
		{
			exIcon.transform.localScale = Vector3.one;
			shadowEX.SetActive(false);
		}
		else
		{
			exIcon.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
			shadowEX.SetActive(true);
		}

		//UEXアイコン
		double addRot3 = rot + 70f;
		double rad3 = addRot3 / 180.0f * System.Math.PI;
		float x3 = r * (float)System.Math.Cos(rad3);
		float y3 = r * (float)System.Math.Sin(rad3);

		GameObject uexIcon = m_iconObjList[2];
		uexIcon.GetComponent<RectTransform>().anchoredPosition = new Vector2(x3, y3);
		GameObject shadowUEX = uexIcon.transform.FindChild("Shadow").gameObject;
		if(addRot3 == DEF_ROT)
		{
			uexIcon.transform.localScale = Vector3.one;
			shadowUEX.SetActive(false);
		}
		else
		{
			uexIcon.transform.localScale = new Vector3(0.7f, 0.7f, 1f);
			shadowUEX.SetActive(true);
		}
	}

	/// <summary>
	/// タッチイベントコールバック
	/// </summary>
	/// <param name="_info">タッチ情報</param>
	private void TouchFunc(TouchInfo _info)
	{
		// A drag ends on a multi-touch, on a positive touch-image check with TouchEventType.None,
		// or during an animated move. Its offset is folded into m_rot and clamped to -250..-110.
		if(m_isTouch)
		{
			if(_info.TouchType == TouchInfo.Type.Multiple ||
				m_touchImage.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.None) ||
				m_isAuto)
			{
				m_rot += m_addRot;
				if(m_rot > maxRot)
				{
					m_rot = maxRot;
				}
				else if(m_rot < minRot)
				{
					m_rot = minRot;
				}

				m_addRot = 0f;
				m_isTouch = false;
			}
		}

		// A drag starts only on a Began touch over the touch image. Its device position is the
		// reference for the angle that follows.
		if(!m_isTouch && m_touchImage.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Began))
		{
			//タッチ開始
			m_isTouch = true;

			//最初のタッチ位置
			m_touchPosition = _info.DevicePos;


		}
		else if(m_isTouch && m_touchImage.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Moved))
		{
			//タッチ中
			float screen_half_width = Screen.width * 0.5f;
			float screen_half_height = Screen.height * 0.5f;

			// Converts the circle position to screen pixels: it is scaled by the screen-to-canvas
			// size ratio and offset from the screen centre.
			Vector3 position = m_imageCircle.transform.position;
			GameObject canvas = GameObject.Find("Canvas");
			RectTransform canvasRt = canvas.GetComponent<RectTransform>();
			float conv_w = Screen.width / canvasRt.rect.width;
			float conv_h = Screen.height / canvasRt.rect.height;

			float posX = screen_half_width + position.x * conv_w;
			float posY = screen_half_height + position.y * conv_h;

			float tpX = _info.DevicePos.x;
			float tpY = _info.DevicePos.y;

			//原点からのベクトル
			Vector3 vecA = new Vector3(tpX - posX, tpY - posY, 0f);
			Vector3 vecB = new Vector3(m_touchPosition.x - posX, m_touchPosition.y - posY, 0);

			//回転角度
			float rad = Vector3.Angle(vecA, vecB);
			//外積計算
			Vector3 vecC = Vector3.Cross(vecA, vecB);
			if(vecC.z > 0)
			{
				m_addRot = -rad;
			}
			else if(vecC.z < 0)
			{
				m_addRot = rad;
			}
		}
	}
}
