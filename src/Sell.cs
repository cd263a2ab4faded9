/*
 * Runs a card-selling screen: it lists the player's cards, lets the player pick up to SELL_MAX of
 * them as material, shows the running sale price, and sends the sale to the server. Start sets up
 * the sort keys, back button and selection-overlay template. After the opening animation,
 * startCallBack calls OnSellMaterial, which rebuilds either the scrolling list (SeitonCard,
 * addAllData, addData) or the style rows held by SellSort. Every selection change ends in
 * resetNum, which numbers selected frames, locks or frees the other frames at the limit, and
 * recomputes the price. A sale runs PressedSellExecuteCheck, onSellExecuteReCheck, OnSellConnect
 * and then sellDelegate, which updates the caches and calls OnSellMaterial again.
 */
using PRIROVEL.CharaDetail;
using PRIROVEL.Engine;
using PRIROVEL.Utility;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Text = UnityEngine.UI.Text;

public class Sell : PFScene
{
	private const string resourceTag = "Sell";
	public GameObject ScrollViewObj;
	public GameObject ScrollRect;
	public GameObject ScrollBar;
	public GameObject ScrollChild;
	public SellSort SellSort;
	public ComScroll CommonScroll;
	public SellSelect SellSelectScript;
	public Button SellExecuteBtn;
	public Text Title;
	public Text CardNumTxt;
	public Text InfoTxt;
	public Text SortTxt;
	public Text ZeniTxt;
	public Text SellTxt;
	private ScrollRect ScrollObject;
	/// <summary>
	/// Index into keyList and into the "mergeSort" label keys; Start sets it to 11 unless
	/// LocalCache holds a saved choice.
	/// </summary>
	private int mainSortSelectNo;
	/// <summary>
	/// Starts at -1, so the first SeitonCard call always sorts CardCache.
	/// </summary>
	private int oldMainSortSelectNo = -1;
	/// <summary>
	/// Sub-sort mode, cycled 0 to 6 by PressedSubSort; it picks the "mergeInfo" text and is passed
	/// to frames as the cover status mode.
	/// </summary>
	private int subSortSelectNo = 6;
	private List<string> keyList = new List<string>();
	/// <summary>
	/// Serials of the selected cards in the order they were picked; that order decides the circled
	/// number each frame shows.
	/// </summary>
	private List<long> materialList = new List<long>();
	/// <summary>
	/// Filled by checkRarity with the selected serials of rarity 3 or more, and handed to the
	/// rarity warning alert.
	/// </summary>
	private List<long> materialList3 = new List<long>();
	/// <summary>
	/// Serial of the card whose detail dialog is open, read back by onCloseAction.
	/// </summary>
	private long detailSerial;
	/// <summary>
	/// Static so the static OnClose can destroy these two objects.
	/// </summary>
	private static GameObject SelectPrefab;
	private static GameObject ButtonBackPrefab;
	private ComWindowAnimation startAnm;
	/// <summary>
	/// resetNum counts selections from 1, so entry 0 is never shown; with SELL_MAX at 10, the
	/// highest entry reached is the tenth.
	/// </summary>
	private static string[] selectNum = new string[21]
	{
		"0",
		"①",
		"②",
		"③",
		"④",
		"⑤",
		"⑥",
		"⑦",
		"⑧",
		"⑨",
		"⑩",
		"⑪",
		"⑫",
		"⑬",
		"⑭",
		"⑮",
		"⑯",
		"⑰",
		"⑱",
		"⑲",
		"⑳"
	};
	private static int SELL_MAX = 10;
	/// <summary>
	/// Selection count from the previous resetNum call; it lets frames be re-enabled once, just
	/// after the count drops below SELL_MAX. It is static, so it keeps its value across instances
	/// of this screen.
	/// </summary>
	private static int oldMaterialCount = 0;

	public void Awake()
	{
		startAnm = GetComponent<ComWindowAnimation>();
		if (Title != null)
		{
			Title.text = LocalizedString.Get("sellTitle");
		}
		if ((bool)SellExecuteBtn)
		{
			// The sell button stays disabled until at least one card is selected.
			SellExecuteBtn.interactable = false;
		}
	}

	public void Start()
	{
		if (!string.IsNullOrEmpty(SceneName))
		{
			// A key's position in this list is the sort number that SeitonCard passes to
			// CardCache.Sort; for example, sort number 11 selects "price".
			keyList.Clear();
			keyList.Add("force");
			keyList.Add("rarenow");
			keyList.Add("level");
			keyList.Add("group");
			keyList.Add("createdate");
			keyList.Add("limitbreak");
			keyList.Add("atk");
			keyList.Add("hp");
			keyList.Add("recover");
			keyList.Add("potential");
			keyList.Add("maxpotential");
			keyList.Add("price");
			keyList.Add("style");
			keyList.Add("special");
			keyList.Add("favorite");
			// Instantiated once; resetNum clones this object as the numbered overlay on each
			// selected frame.
			SelectPrefab = (Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("SelectPrefab", typeof(GameObject), "Sell")) as GameObject);
			SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync("frame", typeof(Sprite), "Sell", null, null);
			if (SellSort != null)
			{
				SellSort.Init(ScrollViewObj);
			}
			if (InfoTxt != null)
			{
				InfoTxt.text = LocalizedString.Get("mergeInfo" + subSortSelectNo);
			}
			GameObject gameObject = GameObject.Find("Canvas");
			ButtonBackPrefab = (Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ButtonBack", typeof(GameObject), "Sell")) as GameObject);
			ButtonBackPrefab.transform.SetParent(gameObject.transform);
			// Subtracting the anchored position and adding (40, 40) puts the button 40 units right
			// of and above the spot it would take with a zero anchored position.
			Vector3 vector = (Vector3)ButtonBackPrefab.GetComponent<RectTransform>().anchoredPosition;
			ButtonBackPrefab.transform.localPosition -= vector;
			ButtonBackPrefab.transform.localPosition += new Vector3(40f, 40f, 0f);
			ButtonBackPrefab.name = "ButtonBack";
			ButtonBackPrefab.GetComponentInParent<Button>().onClick.AddListener(delegate
			{
				OnClose();
			});
			mainSortSelectNo = 11;
			object obj = LocalCache.Instance.Get(CommonSort.SellSortKey);
			if (obj != null)
			{
				// int.Parse throws if the cached value is not a plain integer string.
				mainSortSelectNo = int.Parse(obj + string.Empty);
			}
			CommonSort.init();
			if (SortTxt != null)
			{
				SortTxt.text = LocalizedString.Get("mergeSort" + mainSortSelectNo);
			}
			if (SellTxt != null)
			{
				// materialList is still empty here, so this shows the price of no cards.
				int sellPrice = Calc.CalcSellCards(materialList);
				string text = PRIROVEL.Utility.Text.CommaText(sellPrice);
				SellTxt.text = text;
			}
			if (ZeniTxt != null)
			{
				long zeni = PlayerParameterCache.GetZeni();
				string zeniText = PRIROVEL.Utility.Text.CommaText(zeni);
				ZeniTxt.text = zeniText;
			}
			base.gameObject.transform.FindChild("HeaderBase/MarqueeBase/Marquee").GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.Sell_Top));
			// startCallBack runs when the in-animation finishes, or at once if there is no
			// ComWindowAnimation component.
			if ((bool)startAnm)
			{
				startAnm.StartInAnimation(startCallBack);
			}
			else
			{
				startCallBack();
			}
			Menu.SetMenuIcon(Menu.SET_MENU_ICON.ICON_SELL);
			SingletonBehaviour<Tutorial>.Instance.StartFirstExplain(Tutorial.DEMO_NAVI_FILE_NO.FIRST_EXPLAIN, Tutorial.DEMO_NAVI_NAME_NO.SELL, Tutorial.FIRST_EXPLAIN.SELL);
		}
	}

	private void startCallBack()
	{
		OnSellMaterial();
		Menu.LoadEndCallback();
		string sortString = CommonSort.getSortString(mainSortSelectNo);
		// In Style mode the SellSort rows replace the scroll list, so the scroll view and its bar
		// are hidden.
		if (sortString == "Style")
		{
			SellSort.Alive(SellSelectScript, subSortSelectNo);
			if ((bool)ScrollRect)
			{
				ScrollRect.SetActive(false);
			}
			if ((bool)ScrollBar)
			{
				ScrollBar.SetActive(false);
			}
			resetNum();
		}
	}

	/// <summary>
	/// Static, so it can serve as the back-button handler. It destroys both static objects and
	/// closes an open sort dialog. It then restores the menu: through PopupCallback when no Mission
	/// object exists, or by setting the close icon otherwise. Finally it unloads the scene and the
	/// "Sell" resources.
	/// </summary>
	public static void OnClose()
	{
		SoundManager.Play(278, -1, 100, false, false);
		Object.Destroy(SelectPrefab);
		Object.Destroy(ButtonBackPrefab);
		if (CommonSort.CheckEnable())
		{
			CommonSort.OnClose();
		}
		GameObject gameObject = GameObject.Find("Mission(Clone)");
		if (gameObject == null)
		{
			Menu.PopupCallback();
		}
		else
		{
			Menu.SetMenuIcon(Menu.SET_MENU_ICON.ICON_SET_CLOSE);
		}
		SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("Sell");
		SingletonBehaviour<ResourceManager>.Instance.Unload("Sell");
	}

	public void Update()
	{
		// The back key acts like the back button, except while a Demo object exists. The return
		// skips the rest of this frame once the click has been sent.
		if (SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(base.gameObject))
		{
			GameObject gameObject = GameObject.Find("Demo(Clone)");
			if ((bool)ButtonBackPrefab && gameObject == null)
			{
				Button backButton = ButtonBackPrefab.GetComponentInParent<Button>();
				if ((bool)backButton)
				{
					backButton.onClick.Invoke();
					return;
				}
			}
		}
		// The rest of the frame only tracks changes and touches in the style rows.
		if (!SellSort.IsStyleSort)
		{
			return;
		}
		bool kindChanged = SellSort.IsChangedKind();
		if (kindChanged)
		{
			SellSort.UpdateCardRow(SellSelectScript, subSortSelectNo);
			resetNum();
		}
		// A positive serial means a card in the style rows was touched; locked and team cards are
		// ignored.
		long touchedSerial = SellSort.UpdateChkTouchCard();
		if (touchedSerial > 0L)
		{
			int cardNum = CardCache.GetNum(touchedSerial);
			if (CardCache.GetIsLock(cardNum) != 1 && CardCache.GetIsTeam(cardNum) != 1)
			{
				selectCardBySerial(touchedSerial);
			}
		}
	}

	public void PressedSubSort()
	{
		SoundManager.Play(275, -1, 100, false, false);
		// Cycles through 0 to 6: for example, 6 becomes 0. Frames are rebuilt because their cover
		// status depends on this value.
		subSortSelectNo++;
		if (subSortSelectNo > 6)
		{
			subSortSelectNo = 0;
		}
		if (InfoTxt != null)
		{
			InfoTxt.text = LocalizedString.Get("mergeInfo" + subSortSelectNo);
		}
		string sortString = CommonSort.getSortString(mainSortSelectNo);
		if (sortString == "Style")
		{
			SellSort.UpdateCardRow(SellSelectScript, subSortSelectNo);
		}
		else
		{
			SeitonCard();
		}
	}

	public void PressedSortDialogOpen()
	{
		SoundManager.Play(275, -1, 100, false, false);
		CommonSort.Show(CommonSort.CS_POS, 0, -800, 0, -106, mainSortSelectNo, SortCallback, null);
	}

	public void PressedToggleBtn()
	{
		SoundManager.Play(275, -1, 100, false, false);
		if (SellSort.IsStyleSort)
		{
			SellSort.UpdateCardRow(SellSelectScript, subSortSelectNo);
			resetNum();
		}
		else
		{
			SeitonCard();
			resetNum();
		}
	}

	public void PressedReleaseMaterial()
	{
		SoundManager.Play(283, -1, 100, false, false);
		string text = "imageData.";
		// Style frames are named "CharaListData." plus a row position; list frames use
		// "imageData." plus the CardCache index.
		if (SellSort.IsStyleSort)
		{
			text = "CharaListData.";
		}
		foreach (long material in materialList)
		{
			int cardNum = CardCache.GetNum(material);
			if (SellSort.IsStyleSort)
			{
				// In style mode a card may appear in two frames; mode 1 gives the first and mode
				// 2, used in the loop below, gives the second; -1 means none.
				cardNum = SellSort.GetStyleSortNum(material, 1);
			}
			if (cardNum == -1)
			{
				continue;
			}
			GameObject gameObject = GameObject.Find(text + cardNum);
			if (gameObject == null)
			{
				continue;
			}
			gameObject.GetComponent<CharaFrame>().setChildColor(gameObject, Color.white);
			foreach (Transform item in gameObject.transform)
			{
				// Destroying the overlay removes the circled number from the frame.
				if (item.name.Contains("SelectPrefab"))
				{
					item.gameObject.SetActive(false);
					Object.Destroy(item.gameObject);
				}
			}
		}
		if (SellSort.IsStyleSort)
		{
			foreach (long material in materialList)
			{
				int styleNum = CardCache.GetNum(material);
				styleNum = SellSort.GetStyleSortNum(material, 2);
				if (styleNum == -1)
				{
					continue;
				}
				GameObject frameObj = GameObject.Find(text + styleNum);
				frameObj.GetComponent<CharaFrame>().setChildColor(frameObj, Color.white);
				foreach (Transform item in frameObj.transform)
				{
					if (item.name.Contains("SelectPrefab"))
					{
						item.gameObject.SetActive(false);
						Object.Destroy(item.gameObject);
					}
				}
			}
		}
		// Clearing after the frames are reset matters, because both loops above find the frames
		// through materialList.
		materialList.Clear();
		if ((bool)SellExecuteBtn)
		{
			SellExecuteBtn.interactable = false;
		}
		resetNum();
	}

	public void PressedSellExecuteCheck()
	{
		// With nothing selected, the press does nothing. Confirming leads to onSellExecuteReCheck.
		if (materialList.Count != 0)
		{
			SoundManager.Play(275, -1, 100, false, false);
			int amount = Calc.CalcSellCards(materialList);
			string text = PRIROVEL.Utility.Text.CommaText(amount);
			string message = string.Format(LocalizedString.Get("sellConfirmation"), text);
			string yesLabel = string.Format(LocalizedString.Get("sellYes"), text);
			string noLabel = string.Format(LocalizedString.Get("sellNo"), text);
			CommonAlert.Show(message, CommonAlert.CA_YESNO, onSellExecuteReCheck, null, materialList, yesLabel, noLabel);
		}
	}

	private void closeSortDialog()
	{
		if (CommonSort.CheckEnable())
		{
			CommonSort.OnClose();
		}
	}

	public void SortCallback(int num)
	{
		// Nothing happens when the same sort is chosen again. The new choice is stored in
		// LocalCache so that Start restores it next time.
		if (mainSortSelectNo != num)
		{
			mainSortSelectNo = num;
			if (SortTxt != null)
			{
				SortTxt.text = LocalizedString.Get("mergeSort" + mainSortSelectNo);
			}
			string sortString = CommonSort.getSortString(num);
			if (sortString == "Style")
			{
				SellSort.Alive(SellSelectScript, subSortSelectNo);
				if ((bool)ScrollRect)
				{
					ScrollRect.SetActive(false);
				}
				if ((bool)ScrollBar)
				{
					ScrollBar.SetActive(false);
				}
				resetNum();
			}
			else
			{
				SellSort.Sleep();
				if ((bool)ScrollRect)
				{
					ScrollRect.SetActive(true);
				}
				if ((bool)ScrollBar)
				{
					ScrollBar.SetActive(true);
				}
				SeitonCard();
				resetNum();
			}
			LocalCache.Instance.Add(CommonSort.SellSortKey, num);
		}
	}

	/// <summary>
	/// Toggles the card at CardCache index num. A selected card is removed and its overlay
	/// destroyed. An unselected card is added only while fewer than SELL_MAX are selected, so at
	/// the limit the click does nothing. When seCall is false, no sound plays. The overlay for a
	/// newly added card is created by resetNum.
	/// </summary>
	private void selectCard(int num, bool seCall)
	{
		string text = "imageData.";
		if (SellSort.IsStyleSort)
		{
			text = "CharaListData.";
		}
		int count = materialList.Count;
		string objName = text + num;
		GameObject gameObject = GameObject.Find(objName);
		long serial = CardCache.GetSerial(num);
		if (materialList.Contains(serial))
		{
			if (seCall)
			{
				SoundManager.Play(279, -1, 100, false, false);
			}
			materialList.Remove(serial);
			if ((bool)SellExecuteBtn && materialList.Count == 0)
			{
				SellExecuteBtn.interactable = false;
			}
			foreach (Transform item in gameObject.transform)
			{
				if (item.name.Contains("SelectPrefab"))
				{
					item.gameObject.SetActive(false);
					Object.Destroy(item.gameObject);
				}
			}
		}
		else if (!materialList.Contains(serial) && count < SELL_MAX)
		{
			if (seCall)
			{
				SoundManager.Play(280, -1, 100, false, false);
			}
			materialList.Add(serial);
			if ((bool)SellExecuteBtn)
			{
				SellExecuteBtn.interactable = true;
			}
		}
		resetNum();
	}

	private void selectCardBySerial(long sortSerial)
	{
		// frameCount becomes 2 when the touched card also appears in a second style row, so both
		// frames lose their overlay on removal.
		int frameCount = 1;
		int cardNum = CardCache.GetNum(sortSerial);
		int secondNum = -1;
		string text = "imageData.";
		if (SellSort.IsStyleSort)
		{
			text = "CharaListData.";
			cardNum = SellSort.GetStyleSortNum(sortSerial, 1);
			secondNum = SellSort.GetStyleSortNum(sortSerial, 2);
			if (secondNum != -1)
			{
				frameCount = 2;
			}
		}
		int count = materialList.Count;
		long serial = CardCache.GetSerial(cardNum);
		// A nonzero sortSerial overrides the serial looked up through cardNum, so the selection is
		// keyed by the touched card itself.
		if (sortSerial != 0L)
		{
			serial = sortSerial;
		}
		if (materialList.Contains(serial))
		{
			SoundManager.Play(279, -1, 100, false, false);
			materialList.Remove(serial);
			if ((bool)SellExecuteBtn && materialList.Count == 0)
			{
				SellExecuteBtn.interactable = false;
			}
			for (int i = 0; i < frameCount; i++)
			{
				if (i == 1)
				{
					cardNum = secondNum;
				}
				string objName = text + cardNum;
				GameObject gameObject = GameObject.Find(objName);
				foreach (Transform item in gameObject.transform)
				{
					if (item.name.Contains("SelectPrefab"))
					{
						item.gameObject.SetActive(false);
						Object.Destroy(item.gameObject);
					}
				}
			}
		}
		else if (!materialList.Contains(serial) && count < SELL_MAX)
		{
			SoundManager.Play(280, -1, 100, false, false);
			materialList.Add(serial);
			if ((bool)SellExecuteBtn)
			{
				SellExecuteBtn.interactable = true;
			}
		}
		resetNum();
	}

	private void openCharaDetail(long serial)
	{
		// Stored so that onCloseAction knows which card's frame to refresh.
		detailSerial = serial;
		PRIROVEL.CharaDetail.CharaDetail.OpenDialog(serial, false, false, true, onCloseAction, true);
	}

	private void onCloseAction()
	{
		int num = CardCache.GetNum(detailSerial);
		string text = "imageData." + num;
		GameObject gameObject = GameObject.Find(text);
		// The cover is redrawn because its lock state may have changed in the dialog. A card that
		// is selected and now locked is deselected without sound.
		AddCoverInfo(text, num, gameObject, detailSerial, subSortSelectNo);
		if (materialList.Contains(detailSerial) && CardCache.GetIsLock(num) == 1)
		{
			selectCard(num, false);
		}
		if (!(gameObject == null))
		{
			// A frame stays touchable only if its card is unselected, not in a team, not locked,
			// and fewer than SELL_MAX cards are selected.
			if (materialList.Contains(detailSerial) || CardCache.GetIsTeam(num) == 1 || CardCache.GetIsLock(num) == 1 || materialList.Count >= SELL_MAX)
			{
				gameObject.GetComponent<CharaFrame>().SetFrameTouchEnable(false);
			}
			else
			{
				gameObject.GetComponent<CharaFrame>().SetFrameTouchEnable(true);
			}
		}
	}

	private void onSellExecuteReCheck()
	{
		// checkRarity returns the highest rarity among the selected cards, and at least 1. For
		// example, rarities 2 and 4 give 4, which opens a second warning that lists materialList3
		// before OnSellConnect. Rarities 1 and 2 go straight to the sale.
		int rarityAlertCount = checkRarity();
		if (rarityAlertCount >= 3)
		{
			string message = LocalizedString.Get("sellAlertRarity");
			CommonAlert.Show(message, CommonAlert.CA_YESNOALERT, OnSellConnect, null, materialList3, string.Empty, string.Empty);
		}
		else
		{
			OnSellConnect();
		}
	}

	public void OnSellMaterial()
	{
		CameraUtil.Init();
		// Restores the back button that sellDelegate disables after a sale. Listeners are removed
		// first, so OnClose is attached only once.
		ButtonBackPrefab.GetComponent<Button>().interactable = true;
		ButtonBackPrefab.GetComponentInParent<Button>().onClick.RemoveAllListeners();
		ButtonBackPrefab.GetComponentInParent<Button>().onClick.AddListener(delegate
		{
			OnClose();
		});
		if (ZeniTxt != null)
		{
			long zeni = PlayerParameterCache.GetZeni();
			string text = PRIROVEL.Utility.Text.CommaText(zeni);
			ZeniTxt.text = text;
		}
		string sortString = CommonSort.getSortString(mainSortSelectNo);
		if (sortString == "Style")
		{
			SellSort.UpdateCardRow(SellSelectScript, subSortSelectNo);
			if ((bool)CardNumTxt)
			{
				string cardNumText = "所持数 " + CardCache.Count() + "/" + PlayerParameterCache.GetCharaMax() + " ";
				CardNumTxt.text = cardNumText;
			}
		}
		else
		{
			SeitonCard();
		}
		resetNum();
		// The scroll is reset to the current card count, which is lower after a sale.
		CommonScroll.ResetScroll(CardCache.Count());
	}

	public void OnSellConnect()
	{
		GameRequest.Card.SellCard(materialList, sellDelegate, null, false);
	}

	private void sellDelegate(RequestParameter _parameter)
	{
		// A forced move closes the screen. A failed request shows either a retry prompt that calls
		// retrySell or a plain error. Otherwise the result payload is read.
		if (GameRequest.AppRequestHandling.IsForceMoving(_parameter, null))
		{
			OnClose();
		}
		else if (_parameter != null && _parameter.IsFailed)
		{
			Debug.Log(_parameter.Error);
			if (_parameter.EnableRetry)
			{
				string text = LocalizedString.Get("errorMessageRetry");
				text = string.Format(text, _parameter.UserError);
				CommonAlert.Show(text, CommonAlert.CA_YESNO, retrySell, null, null, string.Empty, string.Empty);
			}
			else
			{
				CommonAlert.Show(_parameter.UserError, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);
			}
		}
		else
		{
			Hashtable response = _parameter.Response;
			if (!response.ContainsKey("result"))
			{
				return;
			}
			if (!(response["result"] is IDictionary))
			{
				return;
			}
			Hashtable result = new Hashtable((IDictionary)response["result"]);
			Dictionary<string, object> dictionary = (Dictionary<string, object>)result["cardDel"];
			// With no "cardDel" entry, the server's message is shown and nothing changes locally.
			if (dictionary == null)
			{
				string message = result["message"].ToString();
				CommonAlert.Show(message, CommonAlert.CA_YES, null, null, null, string.Empty, string.Empty);
			}
			else
			{
				// The back button is disabled until the result alert closes and its OnSellMaterial
				// callback enables it again.
				ButtonBackPrefab.GetComponent<Button>().interactable = true;
				ButtonBackPrefab.GetComponentInParent<Button>().onClick.RemoveAllListeners();
				ButtonBackPrefab.GetComponent<Button>().interactable = false;
				materialList.Clear();
				if ((bool)SellExecuteBtn)
				{
					SellExecuteBtn.interactable = false;
				}
				Dictionary<string, object> cardDel = (Dictionary<string, object>)result["cardDel"];
				IList list = (IList)cardDel["cardSerial"];
				if (list != null)
				{
					foreach (object item in list)
					{
						// Each sold serial is removed from CardCache, which shifts the indices
						// used in frame names; OnSellMaterial rebuilds the frames afterwards.
						CardCache.Remove(long.Parse(item.ToString()));
					}
				}
				// The sale price is added to the cached zeni. For example, 5000 zeni plus a
				// totalPrice of 1200 stores 6200.
				int totalPrice = int.Parse(result["totalPrice"].ToString());
				long zeni = PlayerParameterCache.GetZeni() + totalPrice;
				Hashtable zeniParam = new Hashtable();
				zeniParam.Add("zeni", zeni);
				PlayerParameterCache.Set(zeniParam);
				CameraUtil.Init();
				string priceText = PRIROVEL.Utility.Text.CommaText(totalPrice);
				string resultMessage = string.Format(LocalizedString.Get("sellResult"), priceText);
				CommonAlert.Show(resultMessage, CommonAlert.CA_YES, OnSellMaterial, null, null, string.Empty, string.Empty);
				SoundManager.Play(286, -1, 100, false, false);
			}
		}
	}

	private void retrySell()
	{
		// Resends the same selection, with true in place of the first call's false.
		GameRequest.Card.SellCard(materialList, sellDelegate, null, true);
	}

	public void SeitonCard()
	{
		if (SortTxt != null)
		{
			SortTxt.text = LocalizedString.Get("mergeSort" + mainSortSelectNo);
		}
		// The cache is sorted only when the sort number has changed and has a key. For example, 11
		// sorts by "price", while numbers of 15 or more leave the order as it is.
		if (oldMainSortSelectNo != mainSortSelectNo && mainSortSelectNo <= keyList.Count - 1)
		{
			CardCache.Sort(keyList[mainSortSelectNo], 1);
		}
		oldMainSortSelectNo = mainSortSelectNo;
		// Frames are rebuilt after sorting because their names carry CardCache indices.
		addAllData();
		resetNum();
		if ((bool)CardNumTxt)
		{
			string text = "所持数 " + CardCache.Count() + "/" + PlayerParameterCache.GetCharaMax() + " ";
			CardNumTxt.text = text;
		}
	}

	private void addAllData()
	{
		// All old frames are destroyed first, so the new frames, named by index, do not clash with
		// stale ones.
		if (ScrollChild != null)
		{
			foreach (Transform item in ScrollChild.transform)
			{
				item.gameObject.SetActive(false);
				Object.Destroy(item.gameObject);
			}
		}
		long serial = 0L;
		int count = CardCache.Count();
		// Without SellSelect, the four filter toggles all count as off, so no card is hidden.
		bool[] toggleState = new bool[4];
		if ((bool)SellSelectScript)
		{
			toggleState = SellSelectScript.GetToggleState();
		}
		for (int i = 0; i < count; i++)
		{
			serial = CardCache.GetSerial(i);
			addData(i, serial, toggleState);
		}
	}

	private void addData(int num, long serial, bool[] toggleState)
	{
		// Toggles 0, 1 and 2 hide force 1, 2 and 3 cards, and toggle 3 hides force 4 or more.
		// Force 24 is matched by its own case, so it is hidden only when all four toggles are on.
		// Force 0 or less is never hidden. For example, a force 5 card is skipped while toggle 3
		// is on.
		int force = CardCache.GetForce(num);
		switch (force)
		{
		case 24:
			if (toggleState[0] && toggleState[1] && toggleState[2] && toggleState[3])
			{
				return;
			}
			break;
		default:
			if (force >= 4 && toggleState[3])
			{
				return;
			}
			break;
		case 3:
			if (toggleState[2])
			{
				return;
			}
			break;
		case 2:
			if (toggleState[1])
			{
				return;
			}
			break;
		case 1:
			if (toggleState[0])
			{
				return;
			}
			break;
		}
		string prefix = "imageData.";
		GameObject gameObject = Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ImageFrame", typeof(GameObject), "Sell")) as GameObject;
		if (gameObject != null)
		{
			int tagState = 0;
			if (CardCache.GetIsLock(num) == 1 || CardCache.GetIsTeam(num) == 1)
			{
				tagState = 1;
			}
			gameObject.GetComponent<CharaFrame>().SetParamItemNo(num, CardCache.GetItemNo(num), prefix, tagState, "Sell");
			gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
			// Team cards get no click handler, so they cannot be selected. Every card keeps the
			// long press that opens its detail view.
			if (CardCache.GetIsTeam(num) != 1)
			{
				gameObject.GetComponent<Button>().onClick.AddListener(delegate
				{
					selectCard(num, true);
				});
			}
			gameObject.GetComponent<CharaFrame>().onLongPress.AddListener(delegate
			{
				openCharaDetail(serial);
			});
			gameObject.GetComponent<CharaFrame>().EnableLongPress(true);
		}
		if (ScrollChild != null)
		{
			gameObject.transform.SetParent(ScrollChild.transform);
		}
		string text = prefix + num;
		// The name lets selectCard, resetNum and onCloseAction find this frame by its CardCache
		// index.
		gameObject.name = text;
		GameObject foundObj = GameObject.Find(text);
		if (foundObj != null)
		{
			RectTransform component = foundObj.GetComponent<RectTransform>();
			if (component != null)
			{
				component.transform.localScale = new Vector3(1f, 1f, 1f);
			}
		}
		AddCoverInfo(text, num, gameObject, serial, subSortSelectNo);
		// Locked and team cards are shown but cannot be touched.
		if (CardCache.GetIsLock(num) == 1 || CardCache.GetIsTeam(num) == 1)
		{
			gameObject.GetComponent<CharaFrame>().SetFrameTouchEnable(false);
		}
	}

	/// <summary>
	/// Refreshes selection visuals. When the count reaches SELL_MAX, unselected frames that are
	/// free to use are disabled. When the count has just dropped from SELL_MAX, they are enabled
	/// again. Then each selected frame gets its overlay and number, followed by the price. For
	/// example, selecting A and then B shows 1 on A and 2 on B. Deselecting A renumbers B to 1.
	/// </summary>
	private void resetNum()
	{
		if (!(SelectPrefab == null))
		{
			string text = "imageData.";
			if (SellSort.IsStyleSort)
			{
				text = "CharaListData.";
			}
			int index = 0;
			int count = materialList.Count;
			int cardCount = CardCache.Count();
			if (SellSort.IsStyleSort)
			{
				// Style frames are named by row position, so the index counts rows while each
				// row's serial gives the card's state.
				StyleSort styleSort = SellSort.StyleSortObj.GetComponent<StyleSort>();
				List<StyleSort.charaStatus> charaStatus = styleSort.GetCharaStatus();
				if (count == SELL_MAX)
				{
					foreach (StyleSort.charaStatus item in charaStatus)
					{
						long serial = item.Serial;
						int cardNum = CardCache.GetNum(serial);
						string name = text + index;
						GameObject frameObj = GameObject.Find(name);
						if (frameObj != null && !materialList.Contains(serial) && CardCache.GetIsTeam(cardNum) != 1 && CardCache.GetIsLock(cardNum) != 1)
						{
							frameObj.GetComponent<CharaFrame>().SetFrameTouchEnable(false);
						}
						index++;
					}
				}
				else if (oldMaterialCount == SELL_MAX)
				{
					foreach (StyleSort.charaStatus item in charaStatus)
					{
						long serial = item.Serial;
						int cardNum = CardCache.GetNum(serial);
						string name = text + index;
						GameObject frameObj = GameObject.Find(name);
						if (frameObj != null && CardCache.GetIsTeam(cardNum) != 1 && CardCache.GetIsLock(cardNum) != 1)
						{
							frameObj.GetComponent<CharaFrame>().SetFrameTouchEnable(true);
						}
						index++;
					}
				}
			}
			else if (count == SELL_MAX)
			{
				for (int j = 0; j < cardCount; j++)
				{
					string name = text + j;
					long serial = CardCache.GetSerial(j);
					GameObject frameObj = GameObject.Find(name);
					if (frameObj != null && !materialList.Contains(serial) && CardCache.GetIsTeam(j) != 1 && CardCache.GetIsLock(j) != 1)
					{
						frameObj.GetComponent<CharaFrame>().SetFrameTouchEnable(false);
					}
				}
			}
			else if (oldMaterialCount == SELL_MAX)
			{
				for (int k = 0; k < cardCount; k++)
				{
					string name = text + k;
					GameObject frameObj = GameObject.Find(name);
					if (frameObj != null && CardCache.GetIsTeam(k) != 1 && CardCache.GetIsLock(k) != 1)
					{
						frameObj.GetComponent<CharaFrame>().SetFrameTouchEnable(true);
					}
				}
			}
			oldMaterialCount = count;
			index = 0;
			foreach (long material in materialList)
			{
				index++;
				int cardNum = CardCache.GetNum(material);
				if (SellSort.IsStyleSort)
				{
					cardNum = SellSort.GetStyleSortNum(material, 1);
				}
				string numPath = text + cardNum + "/SelectPrefab/TextNum";
				GameObject numObj = GameObject.Find(numPath);
				// With no overlay yet, a copy of SelectPrefab is attached at the frame's origin
				// and then numbered.
				if (numObj == null)
				{
					string framePath = text + cardNum;
					GameObject frameObj = GameObject.Find(framePath);
					if (frameObj != null)
					{
						GameObject selectObj = (GameObject)Object.Instantiate(SelectPrefab);
						selectObj.name = "SelectPrefab";
						selectObj.transform.SetParent(frameObj.transform);
						selectObj.transform.localPosition = Vector3.zero;
						Text numText = GameObject.Find(framePath + "/SelectPrefab/TextNum").GetComponent<Text>();
						if ((bool)numText)
						{
							numText.text = selectNum[index];
						}
					}
				}
				else
				{
					Text numText = GameObject.Find(numPath).GetComponent<Text>();
					if ((bool)numText)
					{
						numText.text = selectNum[index];
					}
				}
			}
			index = 0;
			// In style mode, a card's second frame gets the same number as its first.
			if (SellSort.IsStyleSort)
			{
				foreach (long material in materialList)
				{
					index++;
					int styleSortNum = SellSort.GetStyleSortNum(material, 2);
					string numPath = text + styleSortNum + "/SelectPrefab/TextNum";
					GameObject numObj = GameObject.Find(numPath);
					if (numObj == null)
					{
						string framePath = text + styleSortNum;
						GameObject frameObj = GameObject.Find(framePath);
						if (frameObj != null)
						{
							GameObject selectObj = (GameObject)Object.Instantiate(SelectPrefab);
							selectObj.name = "SelectPrefab";
							selectObj.transform.SetParent(frameObj.transform);
							selectObj.transform.localPosition = Vector3.zero;
							Text numText = GameObject.Find(framePath + "/SelectPrefab/TextNum").GetComponent<Text>();
							if ((bool)numText)
							{
								numText.text = selectNum[index];
							}
						}
					}
					else
					{
						Text numText = GameObject.Find(numPath).GetComponent<Text>();
						if ((bool)numText)
						{
							numText.text = selectNum[index];
						}
					}
				}
			}
			if ((bool)SellTxt)
			{
				int amount = Calc.CalcSellCards(materialList);
				string amountText = PRIROVEL.Utility.Text.CommaText(amount);
				SellTxt.text = amountText;
			}
		}
	}

	private int checkRarity()
	{
		// Starts at 1, so an empty selection returns 1, which is below the warning threshold of 3.
		int result = 1;
		materialList3.Clear();
		foreach (long material in materialList)
		{
			int num = CardCache.GetNum(material);
			int rareNow = CardCache.GetRareNow(num);
			if (result < rareNow)
			{
				result = rareNow;
			}
			if (rareNow >= 3)
			{
				materialList3.Add(material);
			}
		}
		return result;
	}

	/// <summary>
	/// Static, and does nothing if parent is null or has no CharaFrame. Team cards get a fixed text
	/// label in place of the new marker.
	/// </summary>
	public static void AddCoverInfo(string objectName, int num, GameObject parent, long serial, int subNum)
	{
		if (!(parent == null))
		{
			CharaFrame component = parent.GetComponent<CharaFrame>();
			if (!(component == null))
			{
				component.SetStatus(num, subNum);
				component.SetLock(num);
				if (CardCache.GetIsTeam(num) != 1)
				{
					component.SetNew(num);
				}
				if (CardCache.GetIsTeam(num) == 1)
				{
					component.SetText(num, "\u7de8\u6210\u4e2d");
				}
			}
		}
	}
}
