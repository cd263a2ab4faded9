/*
 * Runs the confirmation window for unlocking one area ability. SetParam rebuilds tiles for up to
 * three required items, shows the UnlockZeni cost and a message for the check result it is given,
 * and routes the shared back button to cancel. PressedOk either closes on a failed check or sends
 * the unlock request, marking the top screen busy until the callback clears it. IsUnlock turns
 * true only after a successful response, so callers read the outcome from that flag once the
 * window hides.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

public class AAUnlockWindow : MonoBehaviour {

	/* Objects */
	public GameObject parentTransform1;
	public GameObject parentTransform2;
	public GameObject parentTransform3;
	public GameObject parentTransform4;
	public GameObject parentTransform5;
	public WindowAnimation  windowAnimation;
	public Text ZeniText;
	public Text LockMsg;
	/* Scripts */
	public AreaAbilityTop AreaAbilityTopScript;

	/* local parameter */
	private AreaAbilityDetail areaAbilityDetail;
	private bool isUnlock;
	/// <summary>
	/// Decided by the caller before the window opens; PressedOk sends a request only when it is OK.
	/// </summary>
	private AreaAbilitySelect.ChkRet chkState;

	/// <summary>
	/// Tiles from the last SetParam, in creation order, so index 0 is the first item that
	/// succeeded.
	/// </summary>
	private List<GameObject> itemDetails = new List<GameObject>();

	/// <summary>
	/// Reads through the stored detail, so it is only valid after SetParam.
	/// </summary>
	public int AreaAbilityNo {
		get { return this.areaAbilityDetail.AreaAbilityNo; }
	}

	public bool IsUnlock {
		get { return this.isUnlock; }
	}

	private void OnEnable() {
		if (this.windowAnimation) {
			this.windowAnimation.ScaleStartAnimation();
		}
	}

	public void SetParam(AreaAbilityDetail _areaAbilityDetail, AreaAbilitySelect.ChkRet _chkState) {
		this.areaAbilityDetail = _areaAbilityDetail;
		this.isUnlock = false;
		this.chkState = _chkState;
		// 一旦クリア
		foreach(var itemDetail in this.itemDetails) {
			Destroy (itemDetail);
		}
		this.itemDetails.Clear ();
		// Counts only tiles actually created, which equals itemDetails' length, so a missing item
		// shifts the layout instead of leaving a gap.
		int cnt = 0;
		if (this.areaAbilityDetail.UnlockItem1No > 0 && this.areaAbilityDetail.UnlockItem1Cnt > 0) {
			if (createItemDetail (this.areaAbilityDetail.UnlockItem1No, this.areaAbilityDetail.UnlockItem1Cnt)) {
				cnt++;
			}
		}
		if (this.areaAbilityDetail.UnlockItem2No > 0 && this.areaAbilityDetail.UnlockItem2Cnt > 0) {
			if (createItemDetail (this.areaAbilityDetail.UnlockItem2No, this.areaAbilityDetail.UnlockItem2Cnt)) {
				cnt++;
			}
		}
		if (this.areaAbilityDetail.UnlockItem3No > 0 && this.areaAbilityDetail.UnlockItem3Cnt > 0) {
			if (createItemDetail (this.areaAbilityDetail.UnlockItem3No, this.areaAbilityDetail.UnlockItem3Cnt)) {
				cnt++;
			}
		}
		if (this.ZeniText) {
			this.ZeniText.text = this.areaAbilityDetail.UnlockZeni.ToString ();
		}
		// Tiles are spread symmetrically: one uses slot 3, two use slots 2 and 4, three use 1, 3
		// and 5; passing false keeps each tile's local position and scale.
		if (cnt == 1) {
			this.itemDetails [0].transform.SetParent (this.parentTransform3.transform, false);
		} else if (cnt == 2) {
			this.itemDetails [0].transform.SetParent (this.parentTransform2.transform, false);
			this.itemDetails [1].transform.SetParent (this.parentTransform4.transform, false);
		} else if (cnt == 3) {
			this.itemDetails [0].transform.SetParent (this.parentTransform1.transform, false);
			this.itemDetails [1].transform.SetParent (this.parentTransform3.transform, false);
			this.itemDetails [2].transform.SetParent (this.parentTransform5.transform, false);
		}
		if (LockMsg) {
			// OK and any unlisted result share white text; each failure reason uses the same red
			// tint.
			switch (this.chkState) {
			case AreaAbilitySelect.ChkRet.OK:
			default:
				LockMsg.text = LocalizedString.Get ("areaBonusUnlockOk");
				LockMsg.color = new Color (1.0f, 1.0f, 1.0f);
				break;
			case AreaAbilitySelect.ChkRet.NOT_ITEM:
				LockMsg.text = LocalizedString.Get ("areaBonusUnlockNotItem");
				LockMsg.color = new Color (1.0f, 75.0f / 255.0f, 75.0f / 255.0f);
				break;
			case AreaAbilitySelect.ChkRet.NOT_ZENI:
				LockMsg.text = LocalizedString.Get ("areaBonusUnlockNotZeni");
				LockMsg.color = new Color (1.0f, 75.0f / 255.0f, 75.0f / 255.0f);
				break;
			case AreaAbilitySelect.ChkRet.BEFORE_LOCK:
				LockMsg.text = LocalizedString.Get ("areaBonusUnlockBefore");
				LockMsg.color = new Color (1.0f, 75.0f / 255.0f, 75.0f / 255.0f);
				break;
			}
		}
		if (AreaAbilityTop.BackBtnObj) {
			// Clearing first leaves this window's cancel as the only handler added at runtime.
			AreaAbilityTop.BackBtnObj.onClick.RemoveAllListeners();
			AreaAbilityTop.BackBtnObj.onClick.AddListener(() => { PressedCancel(); });
		}
	}

	public void PressedOk() {
		if (this.AreaAbilityTopScript) {
			// While a request is in flight, further presses are ignored so no second unlock is
			// sent.
			if (this.AreaAbilityTopScript.ApiCall) {
				return;
			}
        }
		// LockMsg has already explained a failed check, so OK simply closes the window.
		if (this.chkState != AreaAbilitySelect.ChkRet.OK) {
			SoundManager.Play (SoundManager.SEID.SE_OK);
			this.gameObject.SetActive (false);
			return;
		}
		SoundManager.Play (SoundManager.SEID.SE_AREA_ABILITY_UNLOCKING_DECISION);
		GameRequest.AreaAbility.UnlockAreaAbility(this.areaAbilityDetail.AreaAbilityNo, this.unlockAreaAbilityDelegate);
		if ( this.AreaAbilityTopScript ) {
			this.AreaAbilityTopScript.ApiCall = true;
		}
	}

	public void PressedCancel() {
		SoundManager.Play (SoundManager.SEID.SE_CANCEL);
		this.isUnlock = false;
		this.gameObject.SetActive (false);
	}

    public void CommonAlertYesPressed() {
        this.isUnlock = false;
        this.gameObject.SetActive(false);
    }

	/// <summary>
	/// The busy flag is cleared before any branch, so the screen takes input again whatever the
	/// outcome.
	/// </summary>
	private void unlockAreaAbilityDelegate(PRIROVEL.Engine.RequestParameter _parameter) {
		if (this.AreaAbilityTopScript) {
			this.AreaAbilityTopScript.ApiCall = false;
		}
		if (GameRequest.AppRequestHandling.IsForceMoving(_parameter)) {
            AreaAbilityTop.OnClose_ForceMoving();
			return;
		}
		if (_parameter != null &&
		    _parameter.IsFailed) {
            Debug.Log(_parameter.Error);
            // On a retryable error, Yes resends through retryUnlockAreaAbility and No passes no
            // handler, so the window stays open; otherwise the single button closes it without
            // unlocking.
            if (_parameter.EnableRetry) {
                var errMes = LocalizedString.Get("errorMessageRetry");
                errMes = string.Format(errMes, _parameter.UserError);
                CommonAlert.Show(errMes, CommonAlert.CA_YESNO, retryUnlockAreaAbility, null);
            } else {
                CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES, CommonAlertYesPressed, null);
            }
            return;
		}
        // The only path that marks the unlock as done.
        this.isUnlock = true;
        this.gameObject.SetActive(false);
    }

    private void retryUnlockAreaAbility() {
        // The same request as in PressedOk with two extra arguments; the busy flag is set again
        // until the callback runs.
        GameRequest.AreaAbility.UnlockAreaAbility(this.areaAbilityDetail.AreaAbilityNo, this.unlockAreaAbilityDelegate, null, true);
        if (this.AreaAbilityTopScript) {
            this.AreaAbilityTopScript.ApiCall = true;
        }
    }

	private bool createItemDetail(int unlockItemNo, int unlockItemCnt) {
		var master = Master.Instance;
		if(master == null) {
			Debug.LogError("Master is not found.");
			return false;
		}
		var itemDetail = master.FindEntity<ItemEntity>().Find(unlockItemNo);
		if (itemDetail == null) {
			Debug.LogError ("Detail error. Please check id : " + unlockItemNo);
			return false;
		}

		// アイテム数所持状況取得
		var itemDetailObj = Instantiate(PRIROVEL.Engine.ResourceManager.Instance.Load("AAItemDetail", typeof(GameObject), "null")) as GameObject;
		if (!itemDetailObj) {
			return false;
		}
		var itemDetailScript = itemDetailObj.GetComponent<AAItemDetail> ();
		if (itemDetailScript == null) {
			return false;
		}
		int cnt = 0;
		// An item absent from the cache counts as zero owned.
		var itemClass = ItemCache.Find(unlockItemNo);
		if (itemClass != null) {
			cnt = itemClass.ItemCnt;
		}
		// アイテム表示
		this.itemDetails.Add (itemDetailObj);
		itemDetailScript.setItemDetail (cnt, unlockItemCnt, itemDetail.ItemNo, itemDetail.Name);
		return true;
	}
}
