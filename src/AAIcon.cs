/*
 * Shows one area ability as an icon whose visible group follows a LockStatus, with its name and
 * point texts filled once and button clicks forwarded to a selection screen shared by all icons.
 * Awake hides every group and looks up that screen; SetInitParam must run before any button is
 * pressed, since the handlers pass its stored detail. SetState swaps the shown group and, when
 * leaving LOCK for an unlocked state, starts a countdown that Update plays out as a delayed sound,
 * fade and grow.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AAIcon : MonoBehaviour {

	/// <summary>
	/// The first six values each map to a display group in SetState; ILLEGAL is the starting value,
	/// so the first SetState call hides nothing.
	/// </summary>
	public enum LockStatus {
		LOCK,
		LOCK_NOTITEM,
		OFF_NOTPOINT,
		OFF_BEFORELOCK,
		NOT_SET,
		SETTING,
		MAX,
		ILLEGAL,
	};

	/* Object */
	public GameObject LockObj;
	public GameObject OffNotPointObj;
	public GameObject OffObj;
	public GameObject OnObj;

	public GameObject LockNormalLock;
	public GameObject LockGuardLock;
	/* Text */
	public Button BtnLock;
	public Button BtnOff;
	public Button BtnOn;

	public Text NameLock;
	public Text NameOffNoPoint;
	public Text NameOff;
	public Text NameOn;

	public Text FamePtLock;
	public Text FamePtOffNoPoint;
	public Text FamePtOff;
	public Text FamePtOn;

	public GameObject NewMarkObj;
	public GameObject UnlockAnimation;

	private Image unlockAnimationImage;
	private static float unlockIconAnimationWaitTime = 0.2f;
	private static float unlockIconAnimationTime = 0.2f;
	/// <summary>
	/// 0.2 + 0.2 = 0.4 seconds in all; Update waits out the first 0.2 before anything is visible.
	/// </summary>
	private static float unlockIconAnimationFullTime = unlockIconAnimationWaitTime + unlockIconAnimationTime;

	/* Script */
	private static AreaAbilitySelect aaSelectScript;
	private AreaAbilityDetail areaAbilityDetail;
	private int fullPoint;
	private List<int> sosenList = new List<int> ();
	private List<int> sisonList = new List<int> ();
	private LockStatus nowLockStatus = LockStatus.ILLEGAL;
	/// <summary>
	/// Seconds left in the unlock countdown; zero means no animation is running.
	/// </summary>
	private float animationTime;
	private bool isSECall;

	public AreaAbilityDetail AreaAbilityDetail {
		get { return this.areaAbilityDetail; }
	}

	public int FullPoint {
		get { return this.fullPoint; }
	}

	public List<int> SosenList {
		get { return this.sosenList; }
	}

	public List<int> SisonList {
		get { return this.sisonList; }
		set { this.sisonList = value; }
	}

	public LockStatus NowLockStatus {
		get { return this.nowLockStatus; }
	}

	private void Awake() {
		LockObj.SetActive (false);
		OffNotPointObj.SetActive (false);
		OffObj.SetActive (false);
		OnObj.SetActive (false);
		// The field is static, so only icons that wake while it is still null search the scene;
		// later icons reuse the script found.
		if (!aaSelectScript) {
			GameObject areaAbilitySelect = GameObject.Find ("AreaAbilitySelect");
			if (areaAbilitySelect) {
				aaSelectScript = areaAbilitySelect.GetComponent<AreaAbilitySelect> ();
			}
		}
		if (NewMarkObj) {
			NewMarkObj.SetActive (false);
		}
		if (UnlockAnimation) {
			UnlockAnimation.SetActive (false);
			unlockAnimationImage = UnlockAnimation.GetComponent<Image> ();
		}
		animationTime = 0.0f;
		isSECall = false;
	}

	public void SetInitParam(AreaAbilityDetail _areaAbilityDetail, int _fullPoint, List<int> _sosenList) {
		this.areaAbilityDetail = _areaAbilityDetail;
		this.fullPoint = _fullPoint;
		this.sosenList = _sosenList;
		if (NameLock) {
			NameLock.text = this.areaAbilityDetail.Name;
		}
		if (NameOffNoPoint) {
			NameOffNoPoint.text = this.areaAbilityDetail.Name;
		}
		if (NameOff) {
			NameOff.text = this.areaAbilityDetail.Name;
		}
		if (NameOn) {
			NameOn.text = this.areaAbilityDetail.Name;
		}
		if (FamePtLock) {
			FamePtLock.text = this.areaAbilityDetail.Point.ToString ();
		}
		if (FamePtOffNoPoint) {
			FamePtOffNoPoint.text = this.areaAbilityDetail.Point.ToString ();
		}
		if (FamePtOff) {
			FamePtOff.text = this.areaAbilityDetail.Point.ToString ();
		}
		if (FamePtOn) {
			FamePtOn.text = this.areaAbilityDetail.Point.ToString ();
		}
		// Only the exact value 1 shows the marker; otherwise it stays hidden from Awake.
		if (NewMarkObj && this.areaAbilityDetail.IsNew == 1) {
			NewMarkObj.SetActive (true);
		}
		if (BtnLock) {
			// The lambdas read aaSelectScript when clicked, not when added.
			BtnLock.onClick.AddListener (() => { aaSelectScript.PressedLockIcon(this.areaAbilityDetail); });
		}
		if (BtnOff) {
			BtnOff.onClick.AddListener (() => { aaSelectScript.PressedOffIcon(this); });
		}
		if (BtnOn) {
			BtnOn.onClick.AddListener (() => { aaSelectScript.PressedOnIcon(this); });
		}
	}

	void Update() {
		if (this.animationTime > 0.0f) {
			// 初期値をずらす
			this.animationTime -= Time.deltaTime;
			// Starting from 0.4, frames return here until 0.2 seconds remain, which delays the
			// sound and the fade.
			if (this.animationTime > unlockIconAnimationTime) {
				return;
			}
			if (this.isSECall) {
				SoundManager.Play (SoundManager.SEID.SE_AREA_ABILITY_UNLOCK_NORMAL);
				this.isSECall = false;
			}
			if (this.unlockAnimationImage) {
				var colorMin = new Color (1.0f, 1.0f, 1.0f, 0.0f);
				var colorMax = new Color (1.0f, 1.0f, 1.0f, 1.0f);
				// The ratio falls from 1 to 0 over the visible phase, so the image fades out while
				// growing from 1x to 4x; at 0.1 seconds left the ratio is 0.5, giving alpha 0.5
				// and scale 2.5.
				this.unlockAnimationImage.color = Color.Lerp (colorMin, colorMax, this.animationTime / unlockIconAnimationTime);
				var scale = Mathf.Lerp (4.0f, 1.0f, this.animationTime / unlockIconAnimationTime);
				this.unlockAnimationImage.transform.localScale = new Vector2 (scale, scale);
			}
			// On the last frame the time goes below zero; both Lerp calls clamp the negative ratio
			// to 0, so that frame shows a clear image at 4x before it is hidden.
			if (this.animationTime < 0.0f) {
				// まとめて押している時、アニメーション終了時に呼ばれると複数回連続再生され音が重なるため、ここではSE鳴らさない
				this.animationTime = 0.0f;
				this.UnlockAnimation.SetActive (false);
            }
		}
	}

	public void SetState(LockStatus _lockStatus, bool isUnlockAnimationChk = false) {
		// Repeating the current state returns here, so it neither flickers nor restarts the
		// animation.
		if (this.nowLockStatus == _lockStatus) {
			return;
		}
		// Hides the group being left; the two lock states share LockObj and the two OFF states
		// share OffNotPointObj.
		switch (this.nowLockStatus) {
		case LockStatus.LOCK:
		case LockStatus.LOCK_NOTITEM:
			LockObj.SetActive (false);
			break;
		case LockStatus.OFF_NOTPOINT:
		case LockStatus.OFF_BEFORELOCK:
			OffNotPointObj.SetActive (false);
			break;
		case LockStatus.NOT_SET:
			OffObj.SetActive (false);
			break;
		case LockStatus.SETTING:
			OnObj.SetActive (false);
			break;
		default:
			break;
		}
		// Reads the old state, so it must run before nowLockStatus is overwritten; only LOCK, not
		// LOCK_NOTITEM, moving to OFF_NOTPOINT or NOT_SET with the flag set starts the effect.
		if (isUnlockAnimationChk && this.UnlockAnimation != null && this.nowLockStatus == LockStatus.LOCK) {
			if (_lockStatus == LockStatus.OFF_NOTPOINT || _lockStatus == LockStatus.NOT_SET) {
				this.UnlockAnimation.SetActive (true);
				this.animationTime = unlockIconAnimationFullTime;
				this.isSECall = true;
			}
		}
		this.nowLockStatus = _lockStatus;
		// For the two lock states the same LockObj is shown and only the inner normal or guard
		// marker differs.
		switch (this.nowLockStatus) {
		case LockStatus.LOCK:
			LockObj.SetActive (true);
			LockNormalLock.SetActive (true);
			LockGuardLock.SetActive (false);
			break;
		case LockStatus.LOCK_NOTITEM:
			LockObj.SetActive (true);
			LockNormalLock.SetActive (false);
			LockGuardLock.SetActive (true);
			break;
		case LockStatus.OFF_NOTPOINT:
		case LockStatus.OFF_BEFORELOCK:
			OffNotPointObj.SetActive (true);
			break;
		case LockStatus.NOT_SET:
			OffObj.SetActive (true);
			break;
		case LockStatus.SETTING:
			OnObj.SetActive (true);
			break;
		default:
			break;
		}
	}
}
