/*
 * Runs the area ability screen for one area. It builds an icon map from master data and lets the
 * player pick abilities within the area's fame point budget, unlock locked ones through a separate
 * window, auto-pick by category, and send the pick to the server. OnEnable reads the cached
 * setting and unlock lists for areaNo, and createMap builds icons and lines, each ability's
 * prerequisite chain (SosenList) and its dependents (SisonList). Every change to an icon is
 * followed by setUseFamePt and then refreshAreaAbilityState, which derive the points used and
 * every icon's status. ChkChange compares the icons in SETTING with the cached list, and a
 * successful commit replaces that cache entry with the server's lists.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
public class AreaAbilitySelect : MonoBehaviour
{
	/// <summary>
	/// Tag passed to every ResourceManager load in this class.
	/// </summary>
	private const string resourceTag = "AreaAbility";

	public GameObject AAMapObj;
	/// <summary>
	/// Parent of the line objects created by drawLine; the icons and the base icon go under
	/// AAMapObj instead.
	/// </summary>
	public GameObject LinePriority;
	public GameObject AAUnlockWindowObj;
	public GameObject AAAutoSetWindowObj;

	/// <summary>
	/// The four arrows are switched by createMap on build and by Update every frame, from the map
	/// size and position.
	/// </summary>
	public GameObject LeftArrow;
	public GameObject UpArrow;
	public GameObject RightArrow;
	public GameObject DownArrow;

	public AreaAbilityTop AreaAbilityTopScript;
	public AAFamePtIcon FamePtScript;
	public AAUnlockWindow AAUnlockWindowScript;

	public Image BackImage;

	public Text ForceText;

	/// <summary>
	/// Base icon placed at the origin of the ability coordinates; createMap moves the map so that
	/// it sits at world origin.
	/// </summary>
	private GameObject kyotenIcon;

	/// <summary>
	/// Category lists used by autoSet. createMap fills and sorts them after every rebuild, and
	/// FullList holds every icon whatever its category.
	/// </summary>
	private List<AADetailIconInfo> AttackList;
	private List<AADetailIconInfo> HpList;
	private List<AADetailIconInfo> HealList;
	private List<AADetailIconInfo> KimeList;
	private List<AADetailIconInfo> FullList;

	/// <summary>
	/// Central store keyed by AreaAbilityNo. Every status pass, point sum and ChkChange walks its
	/// values.
	/// </summary>
	private Dictionary<uint, AADetailIconInfo> aaIcons = new Dictionary<uint, AADetailIconInfo>();

	/// <summary>
	/// Kept only so that clearMap can destroy the icon objects.
	/// </summary>
	private List<GameObject> icons = new List<GameObject>();

	/// <summary>
	/// Line objects keyed by the AreaAbilityNo of the ability the line leads into, drawn from its
	/// prerequisite. The icon handlers index it directly.
	/// </summary>
	private Dictionary<uint, GameObject> aaLines = new Dictionary<uint, GameObject>();

	/// <summary>
	/// Null until createMap runs, so Update skips the arrow logic before the first build.
	/// </summary>
	private RectTransform mapRt;

	private uint areaNo = 1;

	private ComWindowAnimation startAnm;

	/// <summary>
	/// Sum of Point over icons in SETTING. It is written only by setUseFamePt and read by
	/// chkFamePt, so it must be recomputed before any status refresh.
	/// </summary>
	private uint useFamePt;

	/// <summary>
	/// Write-only; the value takes effect on the next OnEnable, when the map is rebuilt.
	/// </summary>
	public uint AreaNo {
		set {
			areaNo = value;
		}
	}

	/// <summary>
	/// Drives Update: WAIT_UNLOCK makes it poll for the unlock window closing.
	/// </summary>
	private State state;

	#region MonoBehaviourMethods.
	/// <summary>
	/// Runs before the first OnEnable, so the category lists exist before createMap clears them.
	/// </summary>
	void Awake()
	{
		//ウィンドウ初期化
		AAUnlockWindowObj.SetActive(false);
		AAAutoSetWindowObj.SetActive(false);

		startAnm = gameObject.GetComponent<ComWindowAnimation>();

		AttackList = new List<AADetailIconInfo>();
		HpList = new List<AADetailIconInfo>();
		HealList = new List<AADetailIconInfo>();
		KimeList = new List<AADetailIconInfo>();
		FullList = new List<AADetailIconInfo>();
	}

	// Use this for initialization
	void OnEnable()
	{
		// Without the top script the whole setup is skipped, including the map build.
		if (AreaAbilityTopScript==null) {
			return;
		}

		//AreaAbilityCache確認
		AreaAbilityClass aaClass = AreaAbilityCache.Find((int)areaNo);

		// With no cache entry both lists stay null. Only abilities with no unlock cost then start
		// open, and none start selected.
		IList settingList = null;
		IList unlockList = null;
		if (aaClass!=null) {
			settingList = aaClass.SettingList;
			unlockList = aaClass.UnlockList;
		}

		//アビリティマップ構築
		createMap(areaNo,settingList,unlockList);

		AreaInfo myAreaInfo = PlayerParameterCache.FindAreaInfo((int)areaNo);

		// MYMAX shows the area's total; setUseFamePt then shows the remaining points as NOW.
		if (FamePtScript) {
			//ポイントを最大表示
			FamePtScript.SetFamePt((uint)myAreaInfo.FamePnt, AAFamePtIcon.FamePtType.MYMAX);
		}
		//ポイントを現在表示
		setUseFamePt();

		//背景画像差し替え
		if (BackImage) {
			Master myMaser = Master.Instance;
			if (myMaser) {
				AreaDetail myAreaDetail = myMaser.FindEntity<AreaEntity>().Find((int)areaNo);
				if (myAreaDetail!=null) {
					// The background sprite comes from the AreaAbilityTop atlas by the area's
					// MapBgName; when nothing loads, the image keeps its sprite.
					UnityEngine.Object spriteO = ResourceManager.Instance.LoadAll(AreaAbilityTop.AtlasName, myAreaDetail.MapBgName, typeof(Sprite), resourceTag);
					if (spriteO) {
						Sprite bgSprite = spriteO as Sprite;
						BackImage.sprite = bgSprite;
					}
				}
			}
		}

		setForce();

		// RemoveAllListeners before AddListener leaves exactly one back handler; other screens of
		// this flow swap in their own.
		if (AreaAbilityTop.BackBtnObj) {
			AreaAbilityTop.BackBtnObj.onClick.RemoveAllListeners ();
			AreaAbilityTop.BackBtnObj.onClick.AddListener (() => PressedBackBtn ());
		}

		if (startAnm) {
			startAnm.StartInAnimation();
		}
	}

	/// <summary>
	/// Use this for initialization
	/// </summary>
	void Start()
	{
		//マーキー文流す
		transform.FindChild("HeaderBase/MarqueeBase/Marquee").GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.AreaAbility_AbilitySelect));
	}
	#endregion MonoBehaviourMethods.

	/// <summary>
	/// Builds up to four lines of the form "Name (Per%)" from the area's force slots. A slot is
	/// skipped when its number or percent is zero or no ForceDetail is found, and slots 2 to 4 each
	/// begin with a newline. Example: slot 1 at 60 and slot 2 at 40 give "A (60%)\nB (40%)".
	/// </summary>
	void setForce()
	{
		if (ForceText == null) {
			return;
		}

		Master myMaster = Master.Instance;
		if (myMaster==null) {
			Debug.LogError("Master is not found.");
			return;
		}

		AreaDetail myAreaDetail = myMaster.FindEntity<AreaEntity>().Find((int)areaNo);
		if (myAreaDetail==null) {
			return;
		}

		string forceStr = string.Empty;
		if (myAreaDetail.ForceNo1!=0 && myAreaDetail.ForcePer1!=0) {
			ForceDetail myForceDetail = myMaster.FindEntity<ForceEntity>().Find(myAreaDetail.ForceNo1);
			if (myForceDetail!=null) {
				forceStr += myForceDetail.Name;
				forceStr += " ("+myAreaDetail.ForcePer1.ToString()+"%)";
			}
		}
		if (myAreaDetail.ForceNo2!=0 && myAreaDetail.ForcePer2!=0) {
			ForceDetail myForceDetail = myMaster.FindEntity<ForceEntity>().Find(myAreaDetail.ForceNo2);
			if (myForceDetail!=null) {
				forceStr += "\n"+myForceDetail.Name;
				forceStr += " ("+myAreaDetail.ForcePer2.ToString()+"%)";
			}
		}
		if (myAreaDetail.ForceNo3!=0 && myAreaDetail.ForcePer3!=0) {
			ForceDetail myForceDetail = myMaster.FindEntity<ForceEntity>().Find(myAreaDetail.ForceNo3);
			if (myForceDetail!=null) {
				forceStr += "\n"+myForceDetail.Name;
				forceStr += " ("+myAreaDetail.ForcePer3.ToString()+"%)";
			}
		}
		if (myAreaDetail.ForceNo4!=0 && myAreaDetail.ForcePer4!=0) {
			ForceDetail myForceDetail = myMaster.FindEntity<ForceEntity>().Find(myAreaDetail.ForceNo4);
			if (myForceDetail!=null) {
				forceStr += "\n"+myForceDetail.Name;
				forceStr += " ("+myAreaDetail.ForcePer4.ToString()+"%)";
			}
		}

		ForceText.text = forceStr;
	}

	#region frameUpdate.
	void Update()
	{
		//矢印チェック
		if (mapRt) {
			// Horizontal arrows are handled only when the map is wider than 550. moveLimitX is
			// half the excess: a width of 750 gives 100, so position.x above 100 hides the left
			// arrow, below -100 hides the right, and anything between shows both.
			if (mapRt.sizeDelta.x > 550.0f) {
				//左右移動可
				float moveLimitX = (mapRt.sizeDelta.x-550.0f)/2.0f;
				if (mapRt.transform.position.x > moveLimitX) {
					//左矢印を消す
					if (LeftArrow.activeSelf) {
						LeftArrow.SetActive(false);
					}
				}
				else if (mapRt.transform.position.x < -moveLimitX) {
					//右矢印を消す
					if (RightArrow.activeSelf) {
						RightArrow.SetActive(false);
					}
				}
				else {
					//両方出す
					if (!LeftArrow.activeSelf) {
						LeftArrow.SetActive(true);
					}
					if (!RightArrow.activeSelf) {
						RightArrow.SetActive(true);
					}
				}
			}

			// Same scheme on y with 630: above the limit hides the down arrow, below the negative
			// limit hides the up arrow.
			if (mapRt.sizeDelta.y > 630.0f) {
				//上下移動可
				float moveLimitY = (mapRt.sizeDelta.y-630.0f)/2.0f;
				if (mapRt.transform.position.y > moveLimitY) {
					//下矢印を消す
					if (DownArrow.activeSelf) {
						DownArrow.SetActive(false);
					}
				}
				else if (mapRt.transform.position.y < -moveLimitY) {
					//上矢印を消す
					if (UpArrow.activeSelf) {
						UpArrow.SetActive(false);
					}
				}
				else {
					//両方出す
					if (!UpArrow.activeSelf) {
						UpArrow.SetActive(true);
					}
					if (!DownArrow.activeSelf) {
						DownArrow.SetActive(true);
					}
				}
			}
		}

		//毎フレームの処理
		switch(state) {
		case State.NON:
		default: {
				break;
			}

		// Polls until the unlock window deactivates itself, then restores the normal back handler.
		// On a successful unlock it marks the icon NOT_SET, records it in the cached UnlockList
		// and refreshes all statuses, and in every case it lifts the touch block set by
		// PressedLockIcon.
		case State.WAIT_UNLOCK: {
				if (!AAUnlockWindowObj.activeSelf) {
					//解放の結果返す
					if (AreaAbilityTop.BackBtnObj) {
						AreaAbilityTop.BackBtnObj.onClick.RemoveAllListeners ();
						AreaAbilityTop.BackBtnObj.onClick.AddListener (() => PressedBackBtn ());
					}
					if (AAUnlockWindowScript.IsUnlock) {
						if (aaIcons.ContainsKey ((uint)AAUnlockWindowScript.AreaAbilityNo)) {
							AADetailIconInfo iconInfo = aaIcons [(uint)AAUnlockWindowScript.AreaAbilityNo];
							iconInfo.aaIconScript.SetState (AAIcon.LockStatus.NOT_SET, true);
						}

						//AreaAbilityCacheに追加
						AreaAbilityClass aaClass = AreaAbilityCache.Find((int)areaNo);
						if (aaClass!=null) {
							// A null cached list gets a new List<long>, matching the long values
							// that createMap reads back from UnlockList.
							if (aaClass.UnlockList==null) {
								aaClass.UnlockList = new System.Collections.Generic.List<long>();
								aaClass.UnlockList.Add((long)AAUnlockWindowScript.AreaAbilityNo);
							}
							else {
								aaClass.UnlockList.Add((long)AAUnlockWindowScript.AreaAbilityNo);
							}
							// Replaces this area's cache entry with the updated object.
							AreaAbilityCache.Remove((int)areaNo);
							AreaAbilityCache.Add(aaClass);
						}

						refreshAreaAbilityState();
					}
					Menu.SetInvalidTouchBlack(false);

					state = State.NON;
				}
				break;
			}
		}
	}
	#endregion frameUpdate.

	#region ButtonEvents.
	/// <summary>
	/// Blocks touches behind the window, passes the window the chkItem result for this ability, and
	/// switches to WAIT_UNLOCK so that Update handles the window's close.
	/// </summary>
	public void PressedLockIcon(AreaAbilityDetail areaAbilityDetail)
	{
		if (AAUnlockWindowScript == null)
		{
			return;
		}
		SoundManager.Play(279);

		Menu.SetInvalidTouchBlack(true);

		AAUnlockWindowScript.SetParam(areaAbilityDetail, chkItem(areaAbilityDetail.AreaAbilityNo));
		AAUnlockWindowObj.SetActive(true);

		state = State.WAIT_UNLOCK;
	}

	public void PressedOffIcon(AAIcon aaIconScript)
	{
		SoundManager.Play(279);
		pressedOffIcon (aaIconScript);
	}

	/// <summary>
	/// Selects an ability together with its whole prerequisite chain. chkFamePt first checks that
	/// the remaining points cover this ability plus every ancestor not yet selected. This icon and
	/// each ancestor then go to SETTING and their incoming lines turn yellow, after which points,
	/// statuses and the change plate are recomputed. autoSet calls this directly to skip the sound.
	/// </summary>
	private void pressedOffIcon(AAIcon aaIconScript)
	{
		if (!chkFamePt (aaIconScript)) {
			return;
		}

		aaIconScript.SetState(AAIcon.LockStatus.SETTING, false);

		//先行条件回線を黄色く
		Image imgComp = aaLines[(uint)aaIconScript.AreaAbilityDetail.AreaAbilityNo].GetComponent<Image>();
		if (imgComp) {
			imgComp.color = Color.yellow;
		}

		//先行条件をチェックして
		foreach (uint sisonNo in aaIconScript.SosenList) {
			if (aaIcons.ContainsKey(sisonNo)) {
				AADetailIconInfo testObj = aaIcons[sisonNo];
				//設定中にする
				testObj.aaIconScript.SetState(AAIcon.LockStatus.SETTING, false);

				//回線を黄色く
				Image imgCompSison = aaLines[(uint)testObj.aaIconScript.AreaAbilityDetail.AreaAbilityNo].GetComponent<Image>();
				if (imgCompSison) {
					imgCompSison.color = Color.yellow;
				}
			}
		}

		//ポイント計算
		setUseFamePt();

		//全体を状態一新
		refreshAreaAbilityState ();

		//currenciesを再設定する
		if (ChkChange()) {
			Menu.SetNoChangePlate(1);
		} else {
			Menu.SetNoChangePlate(0);
		}
	}

	/// <summary>
	/// Deselects an ability and every dependent in SisonList, since dependents need it. Each one
	/// goes to NOT_SET with a gray line, and the refresh that follows may turn those into
	/// OFF_NOTPOINT or OFF_BEFORELOCK.
	/// </summary>
	public void PressedOnIcon(AAIcon aaIconScript)
	{
		SoundManager.Play(280);
		aaIconScript.SetState(AAIcon.LockStatus.NOT_SET, false);

		//先行条件回線を灰色く
		Image imgComp = aaLines[(uint)aaIconScript.AreaAbilityDetail.AreaAbilityNo].GetComponent<Image>();
		if (imgComp) {
			imgComp.color = Color.gray;
		}

		//後続条件をチェックして
		foreach (uint sisonNo in aaIconScript.SisonList) {
			if (aaIcons.ContainsKey(sisonNo)) {
				AADetailIconInfo testObj = aaIcons[sisonNo];
				// Locked dependents keep their lock status; setting NOT_SET would show them as
				// unlocked.
				if ((testObj.aaIconScript.NowLockStatus == AAIcon.LockStatus.LOCK) ||
					(testObj.aaIconScript.NowLockStatus == AAIcon.LockStatus.LOCK_NOTITEM)) {
					//触らない
					continue;
				}
				//非設定中にする(灰色のアイコンになるだけ)
				testObj.aaIconScript.SetState(AAIcon.LockStatus.NOT_SET, false);

				//回線を灰色く
				Image imgCompSison = aaLines[(uint)testObj.aaIconScript.AreaAbilityDetail.AreaAbilityNo].GetComponent<Image>();
				if (imgCompSison) {
					imgCompSison.color = Color.gray;
				}
			}
		}

		//ポイント計算
		setUseFamePt();

		//全体を状態一新
		refreshAreaAbilityState ();

		//currenciesを再設定する
		if (ChkChange()) {
			Menu.SetNoChangePlate(1);
		} else {
			Menu.SetNoChangePlate(0);
		}
	}

	/// <summary>
	/// While the auto-set window is open, the back button closes that window instead of leaving the
	/// screen.
	/// </summary>
	public void PressedAutoSetBtn()
	{
		if (AAAutoSetWindowObj == null)
		{
			return;
		}
		SoundManager.Play(275);

		AAAutoSetWindowObj.SetActive(true);

		//戻るボタン差し替え
		if (AreaAbilityTop.BackBtnObj) {
			AreaAbilityTop.BackBtnObj.onClick.RemoveAllListeners ();
			AreaAbilityTop.BackBtnObj.onClick.AddListener (() => PressedBackBtnPlayAutoSet ());
		}
	}
		
	/// <summary>
	/// With a change pending, asks for confirmation and commits on yes; with none, it goes straight
	/// back to area select.
	/// </summary>
	public void PressedOnOk()
	{
		SoundManager.Play(275);
		if (ChkChange()) {
			//変更に関する処理
			CommonAlert.Show(
				LocalizedString.Get("areaBonusChanged"), 
				CommonAlert.CA_YESNO, 
				() => PressedChangeCommit(),
				null
			);
		}
		else {
			if (AreaAbilityTopScript) {
				AreaAbilityTopScript.ChangeAreaSelect ();
			}
		}
	}

	/// <summary>
	/// Rolling back only leaves the screen. Unsent edits are lost because OnEnable rebuilds the map
	/// from the cache on the next visit.
	/// </summary>
	public void PressedBackBtn()
	{
		SoundManager.Play(278);
		if (ChkChange()) {
			//変更に関する処理
			CommonAlert.Show(
				LocalizedString.Get("areaBonusChangeCancel"), 
				CommonAlert.CA_YESNOALERT, 
				() => PressedChangeRollBack(),
				null
			);
		}
		else {
			if (AreaAbilityTopScript) {
				AreaAbilityTopScript.ChangeAreaSelect();
			}
		}
	}

	/// <summary>
	/// Leaves for area select without the change check done by PressedBackBtn.
	/// </summary>
	public void PressedBackBtnOpenUnlockWindow()
	{
		SoundManager.Play(278);
		AreaAbilityTopScript.ChangeAreaSelect();
	}

	/// <summary>
	/// Values match the btnNo passed to PressedDecideAutoSetBtn; BALANCE has no category list and
	/// so draws from FullList alone.
	/// </summary>
	public enum AutoSetType
	{
		BALANCE = 1,
			ATTACK =2,
			HP = 3,
			HEAL = 4,
			KIME = 5,
	}

	/// <summary>
	/// btnNo is cast unchecked; any value outside 2 to 5 picks from FullList only.
	/// </summary>
	public void PressedDecideAutoSetBtn(int btnNo)
	{
		SoundManager.Play(275);
		autoSet ((AutoSetType)btnNo);

		AAAutoSetWindowObj.SetActive (false);

		//戻るボタン差し替え
		if (AreaAbilityTop.BackBtnObj)	{
			AreaAbilityTop.BackBtnObj.onClick.RemoveAllListeners();
			AreaAbilityTop.BackBtnObj.onClick.AddListener(() => PressedBackBtn());
		}

		//currenciesを再設定する
		if (ChkChange()) {
			Menu.SetNoChangePlate(1);
		} else {
			Menu.SetNoChangePlate(0);
		}
	}

	/// <summary>
	/// Greedy auto-pick. Every SETTING icon goes back to NOT_SET and every line to gray. The chosen
	/// category list, sorted best first, is then offered to pressedOffIcon, followed by FullList.
	/// Each call rechecks points against the growing pick, so entries stop fitting once the budget
	/// runs out.
	/// </summary>
	private void autoSet(AutoSetType _autoSetType)
	{
		//ここで全体をリフレッシュ
		foreach (KeyValuePair<uint, GameObject> linePair in aaLines) {
			Image imgComp = linePair.Value.GetComponent<Image>();
			if (imgComp) {
				imgComp.color = Color.gray;
			}
		}
		foreach (AADetailIconInfo detailInfo in aaIcons.Values) {
			if (detailInfo.aaIconScript.NowLockStatus == AAIcon.LockStatus.SETTING) {
				detailInfo.aaIconScript.SetState (AAIcon.LockStatus.NOT_SET, false);
			}
		}

		// Stays empty for BALANCE or any unlisted type.
		List<AADetailIconInfo> setList = new List<AADetailIconInfo>();

		if (_autoSetType == AutoSetType.ATTACK)
		{
			setList = AttackList;
		}
		else if (_autoSetType == AutoSetType.HP)
		{
			setList = HpList;
		}
		else if (_autoSetType == AutoSetType.HEAL)
		{
			setList = HealList;
		}
		else if (_autoSetType == AutoSetType.KIME)
		{
			setList = KimeList;
		}

		// Recomputing here zeroes useFamePt and re-derives statuses from a clean slate; otherwise
		// chkFamePt would still count the cleared pick.
		setUseFamePt();
		refreshAreaAbilityState ();

		//まずジャンルから
		foreach (AADetailIconInfo detailInfo in setList) {
			// Only NOT_SET icons are offered. Locked and OFF_* icons are skipped, and so are icons
			// already pulled into SETTING as an earlier entry's ancestor.
			if (detailInfo.aaIconScript.NowLockStatus != AAIcon.LockStatus.NOT_SET) {
				continue;
			}
			//仮にオフにしている関数を利用
			pressedOffIcon(detailInfo.aaIconScript);
		}

		//次に全体から
		foreach (AADetailIconInfo detailInfo in FullList) {
			if (detailInfo.aaIconScript.NowLockStatus != AAIcon.LockStatus.NOT_SET) {
				continue;
			}
			//仮にオフにしている関数を利用
			pressedOffIcon(detailInfo.aaIconScript);
		}
	}

	/// <summary>
	/// Closes the auto-set window without changes and restores the normal back handler.
	/// </summary>
	public void PressedBackBtnPlayAutoSet()
	{
		SoundManager.Play(278);
		//戻るボタン差し替え
		AAAutoSetWindowObj.SetActive(false);
		if (AreaAbilityTop.BackBtnObj)	{
			AreaAbilityTop.BackBtnObj.onClick.RemoveAllListeners();
			AreaAbilityTop.BackBtnObj.onClick.AddListener(() => PressedBackBtn());
		}
	}

	/// <summary>
	/// The ApiCall flag on the top script blocks a second commit while a request is in flight;
	/// setAreaAbilityDelegate clears it. The request carries the AreaAbilityNo of every icon in
	/// SETTING.
	/// </summary>
	private void PressedChangeCommit()
	{
		if (AreaAbilityTopScript) {
			if (AreaAbilityTopScript.ApiCall) {
				return;
			}
		}

		List<int> setList = new List<int> ();
		foreach (AADetailIconInfo detailInfo in aaIcons.Values) {
			if (detailInfo.aaIconScript.NowLockStatus == AAIcon.LockStatus.SETTING) {
				setList.Add (detailInfo.aaIconScript.AreaAbilityDetail.AreaAbilityNo);
			}
		}

		GameRequest.AreaAbility.SetAreaAbility((int)areaNo, setList, setAreaAbilityDelegate);
		if (AreaAbilityTopScript) {
			AreaAbilityTopScript.ApiCall = true;
		}
	}

	/// <summary>
	/// Leaves without touching the cache, so the edits are dropped.
	/// </summary>
	private void PressedChangeRollBack()
	{
		SoundManager.Play(278);
		AreaAbilityTopScript.ChangeAreaSelect();
	}
	#endregion ButtonEvents.

	/// <summary>
	/// Clears ApiCall before anything else so that every outcome releases the guard. A forced move
	/// closes the screen. A failure offers a retry when allowed, or else shows the error and
	/// returns to area select. On success the server's "setting" and "unlock" lists replace this
	/// area's cache entry, and the screen returns to area select.
	/// </summary>
	private void setAreaAbilityDelegate(RequestParameter _parameter)
	{
		if (AreaAbilityTopScript) {
			AreaAbilityTopScript.ApiCall = false;
		}
		if (GameRequest.AppRequestHandling.IsForceMoving(_parameter, null))
		{
			// 強制遷移したので閉じて戻る
			AreaAbilityTop.OnClose_ForceMoving();
			return;
		}
		if (_parameter!=null && _parameter.IsFailed) {
			Debug.Log(_parameter.Error);
			if (_parameter.EnableRetry) {
				string retryMessage = LocalizedString.Get("errorMessageRetry");
				retryMessage = string.Format(retryMessage,_parameter.UserError);
				CommonAlert.Show(
					retryMessage,
					CommonAlert.CA_YESNO,
					() => retryChangeCommit(),
					null
				);
			}
			else {
				CommonAlert.Show(
					_parameter.UserError,
					CommonAlert.CA_YES,
					null,
					null
				);
				AreaAbilityTopScript.ChangeAreaSelect();
			}
			return;
		}

		//失敗していなければ、内容をキャッシュに入れて、一覧に戻る
		Hashtable ht = _parameter.Response;
		if (ht.ContainsKey("result")) {
			// When "result" is missing or not a dictionary, the cache is left as it was but the
			// screen still returns to area select.
			if(ht["result"] is IDictionary) {
				IDictionary resultDic = ht["result"] as IDictionary;
				
				AreaAbilityClass aaClass = new AreaAbilityClass((int)areaNo);
				aaClass.SettingList = resultDic["setting"] as IList;
				aaClass.UnlockList = resultDic["unlock"] as IList;
				AreaAbilityCache.Remove((int)areaNo);
				AreaAbilityCache.Add(aaClass);
			}
		}

		AreaAbilityTopScript.ChangeAreaSelect();
	}

	/// <summary>
	/// Rebuilds the pick from the current icons, since the first attempt's list is not kept, and
	/// resends it with two extra arguments.
	/// </summary>
	private void retryChangeCommit()
	{
		List<int> setList = new List<int> ();
		foreach (AADetailIconInfo detailInfo in aaIcons.Values) {
			if (detailInfo.aaIconScript.NowLockStatus == AAIcon.LockStatus.SETTING) {
				setList.Add (detailInfo.aaIconScript.AreaAbilityDetail.AreaAbilityNo);
			}
		}

		GameRequest.AreaAbility.SetAreaAbility((int)areaNo, setList, setAreaAbilityDelegate, null, true);
		if (AreaAbilityTopScript) {
			AreaAbilityTopScript.ApiCall = true;
		}
	}

	/// <summary>
	/// Returned by chkItem to name the first unmet unlock condition.
	/// </summary>
	public enum ChkRet 
	{
		OK = 0,
		NOT_ITEM = 1,
		NOT_ZENI = 2,
		BEFORE_LOCK = 3,
	}
	/// <summary>
	/// Checks in a fixed order and returns the first failure. An unknown ability gives NOT_ITEM,
	/// any locked ancestor gives BEFORE_LOCK, and then each item slot is checked, but only when
	/// both its number and count are positive. Zeni comes last. Example: UnlockItem1Cnt 3 with 2
	/// owned gives NOT_ITEM even if zeni is short too.
	/// </summary>
	private ChkRet chkItem(int _areaAbilityNo)
	{
		if (!aaIcons.ContainsKey ((uint)_areaAbilityNo)) {
			return ChkRet.NOT_ITEM;
		}
		AADetailIconInfo myAaInfo = aaIcons [(uint)_areaAbilityNo];
		AreaAbilityDetail myDetail = myAaInfo.aaIconScript.AreaAbilityDetail;

		//先行条件をチェックして
		foreach (uint sensingNo in myAaInfo.aaIconScript.SosenList) {
			if (aaIcons.ContainsKey(sensingNo)) {
				AADetailIconInfo testObj = aaIcons[sensingNo];
				if ((testObj.aaIconScript.NowLockStatus == AAIcon.LockStatus.LOCK) ||
					(testObj.aaIconScript.NowLockStatus == AAIcon.LockStatus.LOCK_NOTITEM)) {
					return ChkRet.BEFORE_LOCK;
				}
			}
		}

		if (myDetail.UnlockItem1No>0 && myDetail.UnlockItem1Cnt>0) {
			ItemClass testClass = ItemCache.Find(myDetail.UnlockItem1No);
			if (testClass==null) {
				return ChkRet.NOT_ITEM;
			}
			if (testClass.ItemCnt < myDetail.UnlockItem1Cnt) {
				return ChkRet.NOT_ITEM;
			}
		}

		if (myDetail.UnlockItem2No>0 && myDetail.UnlockItem2Cnt>0) {
			ItemClass testClass = ItemCache.Find(myDetail.UnlockItem2No);
			if (testClass==null) {
				return ChkRet.NOT_ITEM;
			}
			if (testClass.ItemCnt < myDetail.UnlockItem2Cnt) {
				return ChkRet.NOT_ITEM;
			}
		}

		if (myDetail.UnlockItem3No>0 && myDetail.UnlockItem3Cnt>0) {
			ItemClass testClass = ItemCache.Find(myDetail.UnlockItem3No);
			if (testClass==null) {
				return ChkRet.NOT_ITEM;
			}
			if (testClass.ItemCnt < myDetail.UnlockItem3Cnt) {
				return ChkRet.NOT_ITEM;
			}
		}

		if (myDetail.UnlockZeni > 0) {
			// Both sides are compared as long.
			if ((long)PlayerParameterCache.GetZeni() < myDetail.UnlockZeni) {
				return ChkRet.NOT_ZENI;
			}
		}
		return ChkRet.OK;
	}

	/// <summary>
	/// Sums Point over all SETTING icons and shows FamePnt minus that sum, e.g. 10 - 7 = 3. When
	/// the sum exceeds FamePnt it logs and shows 0, since the uint subtraction would wrap.
	/// </summary>
	private void setUseFamePt()
	{
		useFamePt = 0;

		foreach (AADetailIconInfo detailInfo in aaIcons.Values) {
			//設定中のポイントを足す
			if (detailInfo.aaIconScript.NowLockStatus == AAIcon.LockStatus.SETTING) {
				useFamePt += (uint)detailInfo.aaIconScript.AreaAbilityDetail.Point;
			}
		}

		//AreaInfoから足し算引き算する

		AreaInfo myAreaInfo = PlayerParameterCache.FindAreaInfo((int)areaNo);

		uint maxFamePt = (uint)myAreaInfo.FamePnt;
		if (FamePtScript) {
			if (useFamePt > maxFamePt) {
				//使用済みはエラー
				Debug.Log ("error useFame" + useFamePt + "myFame" + maxFamePt);
				FamePtScript.SetFamePt (0, AAFamePtIcon.FamePtType.NOW);
			} else {
				FamePtScript.SetFamePt (maxFamePt - useFamePt, AAFamePtIcon.FamePtType.NOW);
			}
		}
	}

	/// <summary>
	/// Re-derives every icon's status from the others. A locked icon becomes LOCK if chkItem passes
	/// and LOCK_NOTITEM otherwise. An open icon not in SETTING becomes OFF_BEFORELOCK if an
	/// ancestor is locked, NOT_SET if chkFamePt passes, or OFF_NOTPOINT. SETTING is left alone.
	/// Locked icons stay locked, open ones stay open and SETTING is untouched, so the dictionary's
	/// iteration order does not affect the result.
	/// </summary>
	private void refreshAreaAbilityState()
	{
		foreach (AADetailIconInfo detailInfo in aaIcons.Values) {
			//アイテムチェックする
			switch(detailInfo.aaIconScript.NowLockStatus) {
			case AAIcon.LockStatus.LOCK:
			case AAIcon.LockStatus.LOCK_NOTITEM:
				if (chkItem (detailInfo.aaIconScript.AreaAbilityDetail.AreaAbilityNo) == ChkRet.OK) {
					detailInfo.aaIconScript.SetState (AAIcon.LockStatus.LOCK, false);
				} else {
					detailInfo.aaIconScript.SetState (AAIcon.LockStatus.LOCK_NOTITEM, false);
				}
				break;

			case AAIcon.LockStatus.OFF_NOTPOINT:
			case AAIcon.LockStatus.OFF_BEFORELOCK:
			case AAIcon.LockStatus.NOT_SET: {
					//先行条件をチェックする
					bool beforeLockFlg = false;
					foreach (uint sensingNo in detailInfo.aaIconScript.SosenList) {
						if (aaIcons.ContainsKey (sensingNo)) {
							AADetailIconInfo testObj = aaIcons [sensingNo];
							if ((testObj.aaIconScript.NowLockStatus == AAIcon.LockStatus.LOCK) ||
								(testObj.aaIconScript.NowLockStatus == AAIcon.LockStatus.LOCK_NOTITEM)) {
								beforeLockFlg = true;
								break;
							}
						}
					}

					if (beforeLockFlg) {
						detailInfo.aaIconScript.SetState (AAIcon.LockStatus.OFF_BEFORELOCK, false);
					} else if (chkFamePt (detailInfo.aaIconScript)) {
						detailInfo.aaIconScript.SetState (AAIcon.LockStatus.NOT_SET, false);
					} else {
						detailInfo.aaIconScript.SetState (AAIcon.LockStatus.OFF_NOTPOINT, false);
					}
				}
				break;
			case AAIcon.LockStatus.SETTING:
				break;
			}
		}
	}

	/// <summary>
	/// Starts from FamePnt - useFamePt and subtracts this ability's Point, then the Point of each
	/// ancestor not yet in SETTING. It returns false as soon as the total goes negative. Example:
	/// 10 - 4 used - 3 own - 2 for one open ancestor = 1 passes, but a second open ancestor worth 2
	/// gives -1 and fails.
	/// </summary>
	private bool chkFamePt(AAIcon aaIconScript)
	{
		AreaInfo myAreaInfo = PlayerParameterCache.FindAreaInfo((int)areaNo);
		int maxFamePt = myAreaInfo.FamePnt - (int)useFamePt;

		maxFamePt = maxFamePt - aaIconScript.AreaAbilityDetail.Point;
		if (maxFamePt < 0) {
			return false;
		}

		foreach (uint sensingNo in aaIconScript.SosenList) {
			if (aaIcons.ContainsKey(sensingNo)) {
				AADetailIconInfo testObj = aaIcons[sensingNo];
				if (testObj.aaIconScript.NowLockStatus != AAIcon.LockStatus.SETTING) {
					maxFamePt -= testObj.aaIconScript.AreaAbilityDetail.Point;
				}
				else {
					//使用済みなので足しこまない
				}
			}
			if (maxFamePt < 0) {
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// Compares the current pick with the cached SettingList as sets, treating a null cache as
	/// empty. Example: cached [3,5] against current {5,3} gives false, and against {3,6} gives
	/// true.
	/// </summary>
	public bool ChkChange()
	{
		//キャッシュと照らし合わせ、何も変更無いならboolを返す

		//キャッシュ出す
		AreaAbilityClass aaClass = AreaAbilityCache.Find((int)areaNo);

		IList settingList = null;
		if (aaClass!=null) {
			settingList = aaClass.SettingList;
		}

		//送る予定のリスト作る
		List<int> setList = new List<int> ();
		foreach (AADetailIconInfo detailInfo in aaIcons.Values) {
			if (detailInfo.aaIconScript.NowLockStatus == AAIcon.LockStatus.SETTING) {
				setList.Add (detailInfo.aaIconScript.AreaAbilityDetail.AreaAbilityNo);
			}
		}

		//双方を比較
		if (settingList == null) {
			if (setList.Count == 0) {
				//変更無し
				return false;
			}
			else {
				//変更あり
				return true;
			}
		}
		else {
			if (settingList.Count != setList.Count) {
				//変更あり
				return true;
			}
			else {
				//個数あっていても違うかもしれない
				foreach (long settingValue in settingList) {
					if (!setList.Contains((int)settingValue)) {
						//変更あり
						return true;
					}
				}

				//変更無し
				return false;
			}
		}
	}

	#region Map.
	/// <summary>
	/// AreaAbilityDetail.PrerequisiteAaNoは先行条件。先行条件回線などは後続条件の物に入れる。
	/// </summary>
	private void createMap(uint areaNo, IList settingList, IList unlockList)
	{
		// Destroys the previous icons, lines and base icon and empties aaIcons, so re-enabling
		// does not stack a second map.
		clearMap ();

		Master myMaster = Master.Instance;
		if (myMaster==null) {
			Debug.LogError("Master is not found.");
			return;
		}

		// All ability rows for this area, fetched with a query string.
		List<AreaAbilityDetail> aaList = myMaster.FindEntity<AreaAbilityEntity>().FindCollection("areaNo == "+areaNo);

		//マップ要素の一番左・右・上・下を見ていく
		float plusLength = 0;
		float minusLength = 0;
		int	middleX = 0;	//マップサイズから割り出した中心を原点から見たときの位置。
		int middleY = 0;

		// Bounding box of all positions. The extremes start at 0, so the origin, where the base
		// icon sits, is always inside it.
		int minusMaxX = 0;
		int plusMaxX = 0;
		int minusMaxY = 0;
		int plusMaxY = 0;
		for (int i = 0;i < aaList.Count;i++) {
			if (aaList[i].PosX < minusMaxX) {
				minusMaxX = aaList[i].PosX;
			}
			else if (aaList[i].PosX > plusMaxX) {
				plusMaxX = aaList[i].PosX;
			}

			if (aaList[i].PosY < minusMaxY) {
				minusMaxY = aaList[i].PosY;
			}
			else if (aaList[i].PosY > plusMaxY) {
				plusMaxY = aaList[i].PosY;
			}
		}

		// Spans of the box: plusLength is the width and minusLength the height. Example: X from
		// -200 to 400 gives a span of 600 and middleX 100, and the map becomes 600 + 450 = 1050
		// wide.
		plusLength = plusMaxX - minusMaxX;
		minusLength = plusMaxY - minusMaxY;

		middleX = (plusMaxX+minusMaxX) /2;
		middleY = (plusMaxY+minusMaxY) /2;

		mapRt = AAMapObj.transform.GetComponent(typeof(RectTransform)) as RectTransform;
		mapRt.sizeDelta = new Vector2 (plusLength+300+150, minusLength+300+150);

		// Child positions are computed from AAMapObj's position, so the map is reset to the origin
		// first.
		AAMapObj.transform.position = new Vector3 (0, 0, 0);


		//拠点
		kyotenIcon = Instantiate(ResourceManager.Instance.Load("KyotenIcon", typeof(GameObject), resourceTag)) as GameObject;
		if (kyotenIcon) {
			kyotenIcon.transform.SetParent (AAMapObj.transform);
			//各ポジションする
			Transform myTrans = kyotenIcon.transform;
			Vector3 setVec = myTrans.position;
			setVec.x = AAMapObj.transform.position.x - middleX;
			setVec.y = AAMapObj.transform.position.y - middleY;
			myTrans.position = setVec;
			kyotenIcon.transform.SetParent (myTrans);

			AAKyoten kyotenSc = kyotenIcon.GetComponent<AAKyoten>();
			if (kyotenSc) {
				kyotenSc.SetName((int)areaNo);
			}


			// Shifts the map so that the base icon lands at world origin. Icons placed afterwards
			// use this new map position, so every offset stays consistent.
			AAMapObj.transform.position = new Vector3 (
				kyotenIcon.transform.position.x * -1,
				kyotenIcon.transform.position.y * -1, 0);
		}


		for (int i = 0; i < aaList.Count; i++) {
			GameObject iconObj = Instantiate(ResourceManager.Instance.Load ("AAIcon", typeof(GameObject), resourceTag)) as GameObject;
			if (iconObj) {
				icons.Add (iconObj);

				iconObj.transform.SetParent (AAMapObj.transform);
				//各ポジションする
				Transform myTrans = iconObj.transform;
				Vector3 setVec = myTrans.position;
				// Each icon sits at its PosX/PosY from the master data, shifted by the box middle,
				// in the same frame as the base icon.
				setVec.x = aaList [i].PosX + AAMapObj.transform.position.x - middleX;
				setVec.y = aaList [i].PosY + AAMapObj.transform.position.y - middleY;
				myTrans.position = setVec;
				iconObj.transform.SetParent (myTrans);


				//PrerequisiteAaNoから遡って足し算する

				//まずはデータ処理する
				int setPoint = aaList [i].Point;
				List<int> sosenList = new List<int>();
				int testAaNo = aaList [i].PrerequisiteAaNo;
				while (testAaNo>0) {
					AreaAbilityDetail testAaDetail = myMaster.FindEntity<AreaAbilityEntity>().Find(testAaNo);
					if (testAaDetail == null) {
						break;
					}
					//あった場合処理
					setPoint += testAaDetail.Point;
					sosenList.Add(testAaNo);
					testAaNo = testAaDetail.PrerequisiteAaNo;
				}

				AADetailIconInfo detailInfo = new AADetailIconInfo (iconObj);
				// A duplicate AreaAbilityNo in the rows would make Dictionary.Add throw.
				aaIcons.Add((uint)aaList [i].AreaAbilityNo, detailInfo);

				detailInfo.aaIconScript.SetInitParam (aaList [i],setPoint,sosenList);
				// Abilities with no item or zeni cost start open; the rest start LOCK until the
				// cached unlock list below opens them.
				if (detailInfo.aaIconScript.AreaAbilityDetail.UnlockItem1No==0
					&& detailInfo.aaIconScript.AreaAbilityDetail.UnlockItem2No==0
					&& detailInfo.aaIconScript.AreaAbilityDetail.UnlockItem3No==0
					&& detailInfo.aaIconScript.AreaAbilityDetail.UnlockZeni==0) {
					//開放条件ゼロなので非設定扱い
					detailInfo.aaIconScript.SetState (AAIcon.LockStatus.NOT_SET, false);
				} else {
					detailInfo.aaIconScript.SetState (AAIcon.LockStatus.LOCK, false);
				}

				//次は線引処理する


				Vector2 beforePos	= new Vector2 (0, 0);
				Vector2 afterPos	= new Vector2 (0, 0);

				// Lines start at the prerequisite's position, or at (0,0), the base icon, when
				// there is no prerequisite or its row is missing.
				int preNo = aaList [i].PrerequisiteAaNo;
				if (preNo > 0) {
					AreaAbilityDetail preDetail = myMaster.FindEntity<AreaAbilityEntity> ().Find (aaList [i].PrerequisiteAaNo);
					if (preDetail != null) {
						//あった場合処理

						beforePos.x = preDetail.PosX;
						beforePos.y = preDetail.PosY;
					}
				}

				afterPos.x = aaList [i].PosX;
				afterPos.y = aaList [i].PosY;

				drawLine (aaList [i].AreaAbilityNo, beforePos, afterPos, middleX, middleY);

			}
		}



		//後続条件
		foreach (AADetailIconInfo myDetail in aaIcons.Values) {
			// Dependents are every other icon whose ancestor list contains this one; this needs
			// every SosenList filled first, hence a separate pass.
			List<int> sisonList = new List<int>();
			foreach (AADetailIconInfo testDetail in aaIcons.Values) {
				if (myDetail.aaIconScript.AreaAbilityDetail.AreaAbilityNo == testDetail.aaIconScript.AreaAbilityDetail.AreaAbilityNo) {
					continue;
				}
				if (testDetail.aaIconScript.SosenList.Contains(myDetail.aaIconScript.AreaAbilityDetail.AreaAbilityNo)) {
					sisonList.Add(testDetail.aaIconScript.AreaAbilityDetail.AreaAbilityNo);
				}
			}
			myDetail.aaIconScript.SisonList = sisonList;
		}


		//過去データと照らし合わせクリアしてるやつは開く
		if (unlockList!=null) {
			// Unlocks are applied before settings so that a selected ability ends in SETTING
			// rather than NOT_SET.
			foreach (long unlockVal in unlockList) {
				//開放済みにしたい
				if (aaIcons.ContainsKey ((uint)unlockVal)) {
					AADetailIconInfo detailInfo = aaIcons [(uint)unlockVal];
					detailInfo.aaIconScript.SetState (AAIcon.LockStatus.NOT_SET, false);
				}
			}
		}


		//過去データと照らし合わせ設定してたやつは出してあげる
		if (settingList!=null) {
			foreach (long settingValue in settingList) {
				//情報あるかどうか
				if (aaIcons.ContainsKey ((uint)settingValue)) {
					AADetailIconInfo detailInfo = aaIcons [(uint)settingValue];
					detailInfo.aaIconScript.SetState (AAIcon.LockStatus.SETTING, false);

					//先行条件回線を黄色く
					Image imgComp = aaLines[(uint)detailInfo.aaIconScript.AreaAbilityDetail.AreaAbilityNo].GetComponent<Image>();
					if (imgComp) {
						imgComp.color = Color.yellow;
					}
				}
			}
		}

		//ポイント表記しておく予定
		setUseFamePt();

		//全体を状態一新
		refreshAreaAbilityState ();


		//矢印チェック
		if (mapRt) {
			// Unlike Update, this also hides the arrows outright when the map fits, and starts
			// them shown before the edge checks.
			if (mapRt.sizeDelta.x > 550.0f) {
				LeftArrow.SetActive(true);
				RightArrow.SetActive(true);

				//左右移動可
				float moveLimitX = (mapRt.sizeDelta.x-550.0f)/2.0f;
				if (mapRt.transform.position.x > moveLimitX) {
					//左矢印を消す
					if (LeftArrow.activeSelf) {
						LeftArrow.SetActive(false);
					}
				}
				else if (mapRt.transform.position.x < -moveLimitX) {
					//右矢印を消す
					if (RightArrow.activeSelf) {
						RightArrow.SetActive(false);
					}
				}
			}
			else {
				LeftArrow.SetActive(false);
				RightArrow.SetActive(false);
			}


			if (mapRt.sizeDelta.y > 630.0f) {
				UpArrow.SetActive(true);
				DownArrow.SetActive(true);

				//上下移動可
				float moveLimitY = (mapRt.sizeDelta.y-630.0f)/2.0f;
				if (mapRt.transform.position.y > moveLimitY) {
					//下矢印を消す
					if (DownArrow.activeSelf) {
						DownArrow.SetActive(false);
					}
				}
				else if (mapRt.transform.position.y < -moveLimitY) {
					//上矢印を消す
					if (UpArrow.activeSelf) {
						UpArrow.SetActive(false);
					}
				}
			}
			else {
				UpArrow.SetActive(false);
				DownArrow.SetActive(false);
			}
		}


		//一括設定リストを作成する

		AttackList.Clear();
		HpList.Clear();
		HealList.Clear();
		KimeList.Clear();
		FullList.Clear();

		foreach (AADetailIconInfo tempInfo in aaIcons.Values) {
			// NONE, EXP and ZENI abilities go only into FullList.
			switch (tempInfo.aaIconScript.AreaAbilityDetail.Category) {
			case (int)AreaAbilityCategory.ATTACK: {
					AttackList.Add(tempInfo);
					break;
				}
			case (int)AreaAbilityCategory.HP: {
					HpList.Add(tempInfo);
					break;
				}
			case (int)AreaAbilityCategory.HEAL: {
					HealList.Add(tempInfo);
					break;
				}
			case (int)AreaAbilityCategory.KIME: {
					KimeList.Add(tempInfo);
					break;
				}
			}
			FullList.Add(tempInfo);
		}

		AttackList.Sort(
			delegate(AADetailIconInfo a, AADetailIconInfo b){
				return sortChkSameList(a,b);
			}
		);
		HpList.Sort(
			delegate(AADetailIconInfo a, AADetailIconInfo b){
				return sortChkSameList(a,b);
			}
		);
		HealList.Sort(
			delegate(AADetailIconInfo a, AADetailIconInfo b){
				return sortChkSameList(a,b);
			}
		);
		KimeList.Sort(
			delegate(AADetailIconInfo a, AADetailIconInfo b){
				return sortChkSameList(a,b);
			}
		);

		FullList.Sort(
			delegate(AADetailIconInfo a, AADetailIconInfo b){
				return sortChkFullList(a,b);
			}
		);
	}

	/// <summary>
	/// Sorts best first by Value per FullPoint, with Value 0 ranked as 0 without dividing; ties go
	/// by Category ascending. Example: Value 9 over 3 (3.0) comes before Value 12 over 6 (2.0).
	/// </summary>
	private int sortChkSameList(AADetailIconInfo a, AADetailIconInfo b)
	{
		int aValue = a.aaIconScript.AreaAbilityDetail.Value;
		int aFullPoint = a.aaIconScript.FullPoint;
		float aPer = 0;
		if (aValue!=0) {
			aPer = (float)aValue / aFullPoint;
		}

		int bValue = b.aaIconScript.AreaAbilityDetail.Value;
		int bFullPoint = b.aaIconScript.FullPoint;
		float bPer = 0;
		if (bValue!=0) {
			bPer = (float)bValue / bFullPoint;
		}

		if ((bPer - aPer) > 0) {
			return 1;
		} else {
			if ((bPer - aPer) == 0) {
				return a.aaIconScript.AreaAbilityDetail.Category - b.aaIconScript.AreaAbilityDetail.Category;
			} else {
				return -1;
			}
		}
	}

	/// <summary>
	/// Fewest ancestors first, so that roots are offered before deep abilities; ties go by Category
	/// ascending.
	/// </summary>
	private int sortChkFullList(AADetailIconInfo a, AADetailIconInfo b)
	{
		int chkRet = a.aaIconScript.SosenList.Count - b.aaIconScript.SosenList.Count;

		if (chkRet == 0) {
			return a.aaIconScript.AreaAbilityDetail.Category - b.aaIconScript.AreaAbilityDetail.Category;
		} else {
			return chkRet;
		}
	}

	/// <summary>
	/// Values are matched against AreaAbilityDetail.Category when createMap sorts the icons into
	/// lists.
	/// </summary>
	private enum AreaAbilityCategory
	{
		NONE = 0,
		ATTACK = 1,
		HP = 2,
		HEAL = 3,
		KIME = 4,
		EXP = 5,
		ZENI = 6,
	}

	/// <summary>
	/// マップのリセットをかける
	/// </summary>
	private void clearMap()
	{
		if (kyotenIcon) {
			Destroy (kyotenIcon);
		}
		aaIcons.Clear();

		foreach (GameObject iconObj in icons) {
			Destroy (iconObj);
		}
		icons.Clear();

		foreach (KeyValuePair<uint,GameObject> aaLine in aaLines) {
			Destroy (aaLine.Value);
		}
		aaLines.Clear ();
	}

	/// <summary>
	/// A struct, but it holds references, so a copy taken from aaIcons still changes the real icon
	/// through aaIconScript.
	/// </summary>
	private struct AADetailIconInfo
	{
		public GameObject obj;
		public AAIcon aaIconScript;

		public AADetailIconInfo(GameObject _obj)
		{
			obj = _obj;
			aaIconScript = obj.GetComponent<AAIcon>();
		}
	}

	/// <summary>
	/// 線引画像。根元を起点に勝手に引き伸ばされるのでただ回転させればOK
	/// </summary>
	private void drawLine(int areaAbilityNo, Vector2 before, Vector2 after, float zureX, float zureY)
	{
		// Atan2 of the before-minus-after difference, in degrees minus 90, gives the rotation for
		// the line prefab. Example: before (0,0) and after (0,100) give Atan2(-100, 0) = -90
		// degrees, which is rotated by -180, with a length of 100.
		float XRatio = before.y-after.y;
		float YRatio = before.x-after.x;

		//アタンジェント(逆正接)を使って、説明しよう。
		//正接(タンジェント或いはタンジュント、tangent)とは、
		//与えられた角度に対する、直角三角形の直角を挟む２辺の比率。
		//正接を利用するには、三角比のタンジェント関数を使うのだが、
		//問題は、与えられた比率に対する角度を知りたいのだ。
		//それどころか、具体的な長さを入力して角度を知ることができれば、
		//こんなうれしいことはない。

		float rtnAt = Mathf.Atan2 (XRatio, YRatio);
		float rtnAtt = rtnAt*180/Mathf.PI-90;

		float after_X1 = (after.x - before.x);
		float after_Y1 = (after.y - before.y);
		float after_Length = Mathf.Sqrt (after_Y1*after_Y1 + after_X1*after_X1);

		GameObject lineObj = Instantiate(ResourceManager.Instance.Load("AALine", typeof(GameObject), resourceTag)) as GameObject;
		if (lineObj==null) {
			return;
		}
		// Keyed by the ability the line leads into; a second line for the same ability would make
		// Add throw.
		aaLines.Add((uint)areaAbilityNo, lineObj);

		lineObj.transform.SetParent (LinePriority.transform);
		//各ポジションする
		Transform myTrans = lineObj.transform;
		Vector3 setVec = myTrans.position;
		// The line's root sits at the start point, shifted the same way as the icons.
		setVec.x = before.x + AAMapObj.transform.position.x - zureX;
		setVec.y = before.y + AAMapObj.transform.position.y - zureY;
		myTrans.position = setVec;
		lineObj.transform.SetParent (myTrans);

		RectTransform lineRt = lineObj.transform.GetComponent(typeof(RectTransform)) as RectTransform;
		// Only the height is set, to the distance between the endpoints; the width stays as the
		// prefab has it.
		lineRt.sizeDelta = new Vector2 (lineRt.sizeDelta.x, after_Length);
		lineRt.transform.Rotate (0, 0, rtnAtt);
	}
	#endregion Map.

	private enum State
	{
		NON = 0,
		WAIT_UNLOCK = 1,
	}
}
