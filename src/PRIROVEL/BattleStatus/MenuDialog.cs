/*
 * Drives the in-battle menu dialog, which shows a header (quest title, episode and round, or a PvP
 * header), a summary of rewards from enemies defeated so far, and a horizontally snapping list of
 * bonus panels for unlocked areas. Awake builds the area panels and wires the buttons, and SetWork
 * fills the header and reward summary from a BattleWork. OpenDialog blocks battle input.
 * CloseDialog only sets flags: Update then starts WaitClose, which restores input and hides the
 * object after 0.1 seconds. While active, Update polls the SnapScrollRect page index to swap the
 * area title and icon sprites, and refreshes the zeni and round texts.
 */
using PRIROVEL.Engine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace PRIROVEL.BattleStatus
{
	public class MenuDialog : MonoBehaviour
	{
		//Dialogの開閉アニメスピード
		public float DialogAnimSpeed = 10.0f;
		public int QuestClearRewardColumnCntMax = 4;
		public int DropItemRewardColumnCntMax = 4;

		//Dialogサイズ
		float scale;
		//ダイアログの開閉状態フラグ
		private bool is_enable = false;
		// 実際に中身が入ってるとこ
		ScrollRect	body;

		//　ラウンド情報テキスト
		private Text roundText;
		//　クリア条件情報テキスト
		private Text clearConditionText;
		// 地区アビリティ情報テキスト
		private Text areaAbilityText;
		/// <summary>
		/// Icon sprites for the area page indicator: the on sprite marks the page currently shown
		/// and every other icon gets the off sprite; SetAreaAbility and Update swap them.
		/// </summary>
		[SerializeField] private Sprite listOnSprite;
		[SerializeField] private Sprite listOffSprite;
		/// <summary>
		/// Names of unlocked areas in the order their panels were created, so index i matches
		/// SnapScrollRect element i and the child named Icon i.
		/// </summary>
		private List<string> areaNameList = new List<string>();

		/// <summary>
		/// Header button sprites, chosen in setHeaderInfo from QuestKind.
		/// </summary>
		[SerializeField] private Sprite normalQuestButton;
		[SerializeField] private Sprite exQuestButton;
		[SerializeField] private Sprite uexQuestButton;

		/// <summary>
		/// Battle state given by SetWork; while null, OpenDialog skips the reward refresh and
		/// Update skips the zeni and round texts.
		/// </summary>
		private BattleWork work = null;

		/// <summary>
		/// Page whose title and on-icon are shown; Update compares it with the scroll rect's index
		/// to detect a page change.
		/// </summary>
		private int currentDisplayAreaAbilityIndex = 0;

//-----------

		[Tooltip("クエスト情報")]
		[SerializeField]
		private QuestInfo questInfo;

		/// <summary>
		/// Round the reward summary was last built for; OpenDialog rebuilds rewards when this
		/// differs from work.RoundNo.
		/// </summary>
		[Tooltip("現在のラウンド")]
		[SerializeField]
		private int currentRound = 1;

		public delegate void BackButtonDelegate();
		private BackButtonDelegate backButtonCallback;

		
		// 閉じたフラグ
		private bool closeFlag = false;

		// 戻るボタン
		private GameObject ButtonBack;

		//----------------------------
		// [ ダイアログON / OFF ] ゲッタ,セッタ
		public bool IsEnable
		{
			get { return is_enable; }
			set { is_enable = value; }
		}

		public int CurrentRound
		{
			get { return currentRound; }
			private set { currentRound = value; }
		}

		/// <summary>
		/// Only stores the value; it refreshes no text, but it changes whether the next OpenDialog
		/// rebuilds rewards.
		/// </summary>
		public void SetCurrentRound(int round)
		{
			CurrentRound = round;
		}

		/// <summary>
		/// Stores the max round in questInfo; the round text is built from work.NumRound instead.
		/// </summary>
		public void SetMaxRound(int round)
		{
			this.questInfo.MaxRound = round;
		}

		public QuestInfo GetQuestInfo()
		{
			return this.questInfo;
		}

		// ----------------------------
		// [ 破棄時 ]
		public void OnDestroy()
		{
			// Routes destruction through CloseDialog so an open web view is closed and the flags
			// are reset.
			CloseDialog();
		}

		/// <summary>
		/// Area panels are built first so the Next/Prev listeners have pages to step through; those
		/// listeners only move the SnapScrollRect, and Update reacts to the resulting index change.
		/// </summary>
		void Awake()
		{
			// ダイアログ本体初期化
			this.roundText = transform.FindChild("Back/Head/RoundText").GetComponent<Text>();
			IsEnable = false;

			SetAreaAbility();

			transform.FindChild("Back/NextButton").GetComponent<Button>().onClick.AddListener(() =>
			{
				transform.FindChild("Back/AreaList").GetComponent<SnapScrollRect>().NextHorizontalIndex(1);
			});

			transform.FindChild("Back/PrevButton").GetComponent<Button>().onClick.AddListener(() =>
			{
				transform.FindChild("Back/AreaList").GetComponent<SnapScrollRect>().PrevHorizontalIndex(1);
			});

			setBackButton();
		}

		/// <summary>
		/// Stores the work, then picks a layout. Quest mode shows Head and fills it from master
		/// data. Any other mode shows PvpHead, hides the reward and area sections, shrinks the
		/// panel to 576x300 and relabels the retire button. In both cases the reward summary is
		/// then rebuilt from scratch.
		/// </summary>
		public void SetWork(BattleWork w)
		{
			work = w;

			Master master = SingletonBehaviour<Master>.Instance;
			// クエスト情報
			if (work.param.battleMode == BattleDefine.Mode.Quest)
			{
				transform.FindChild("Back/Head").gameObject.SetActive(true);
				transform.FindChild("Back/PvpHead").gameObject.SetActive(false);

				// クエスト(エピソード関係なし)
				QuestDetail detail = master.FindEntity<QuestEntity>().Find(w.GetQuestNo());
				if (detail != null)
				{
					// エピソード情報あるか
					EpisodeDetail ed = master.FindEntity<EpisodeEntity>().Find(detail.EpisodeNo);

					this.setHeaderInfo(transform.FindChild("Back"), detail, ed);
				}
			}
			else
			{
				transform.FindChild("Back/Head").gameObject.SetActive(false);
				transform.FindChild("Back/PvpHead").gameObject.SetActive(true);

				transform.FindChild("Back/RewardTitle").gameObject.SetActive(false);
				transform.FindChild("Back/RewardBack").gameObject.SetActive(false);
				transform.FindChild("Back/AreaAbilityTitle").gameObject.SetActive(false);
				transform.FindChild("Back/AreaList").gameObject.SetActive(false);
				transform.FindChild("Back/NextButton").gameObject.SetActive(false);
				transform.FindChild("Back/PrevButton").gameObject.SetActive(false);
				transform.FindChild("Back").GetComponent<RectTransform>().sizeDelta = new Vector2(528 + 48, 300);

				transform.FindChild("Back/RetireButton/Text").GetComponent<Text>().text = "あきらめる";
			}

			// 報酬情報
			var objCache = ResourceManager.Instance.Load("ItemInMenu", typeof(GameObject), "MenuDialog") as GameObject;
			Dictionary<int, int> itemDict = new Dictionary<int, int>();
			int charaCnt1 = 0;
			int charaCnt2 = 0;
			int charaCnt3 = 0;
			// Old item rows are removed so a rebuild on reopen does not add duplicates; Destroy
			// takes effect at the end of the frame.
			foreach ( Transform child in transform.FindChild("Back/RewardBack/ItemList") )
			{
				Destroy(child.gameObject);
			}
			//ゼニー表示
			transform.FindChild("Back/RewardBack/ZeniCntText").GetComponent<Text>().text = work.Zeni + "";
			// Without enemy parameters nothing is tallied, so no item rows appear and all three
			// character rows are hidden.
			if (work.eParam != null)
			{
				for (int i = 0; i < work.eParam.Rounds.Length; i++)
				{
					for (int j = 0; j < work.eParam.Rounds[i].Enemies.Length; j++)
					{
						// Empty enemy slots (EnemyNo 0) and enemies without a drop list give
						// nothing.
						if (work.eParam.Rounds[i].Enemies[j].EnemyNo == 0 || work.eParam.Rounds[i].Enemies[j].DropList == null)
						{
							continue;
						}
						// Only drops already earned are counted: rounds before RoundNo, plus
						// enemies of the current round whose Hp is 0. For example, with RoundNo 1,
						// every enemy of round 0 counts, round 1 counts only its defeated enemies,
						// and round 2 is skipped. eWork is indexed by slot j, so it holds the
						// current round's enemies.
						if (work.RoundNo < i || (work.RoundNo == i && work.eWork[j].Hp != 0) )
						{
							continue;
						}
						for (int k = 0; k < work.eParam.Rounds[i].Enemies[j].DropList.Length; k++)
						{
							if (work.eParam.Rounds[i].Enemies[j].DropList[k].itemNo != 0)
							{
								int itemNo = work.eParam.Rounds[i].Enemies[j].DropList[k].itemNo;
								int itemCnt = work.eParam.Rounds[i].Enemies[j].DropList[k].itemCnt;

								Debug.Log("Round: " + ( i + 1 )+ ", itemNo: " + itemNo + ", itemCnt: " + itemCnt);
								// Drops with this item number are left out of both tallies.
								if (itemNo == 2000001)
								{
									continue;
								}
								// カードドロップ
								if ( itemNo < 2000000)
								{
									CardDetail cd = master.FindEntity<CardEntity>().Find(itemNo);
									switch (cd.RareNo)
									{
										case 1:
										case 2:
										default:
											charaCnt1++;
											break;
										case 3:
										case 4:
											charaCnt2++;
											break;
										case 5:
											charaCnt3++;
											break;
									}
								}
								// アイテムドロップ
								else
								{
									// Other items are summed per item number, so two drops of the
									// same item with counts 3 and 2 show as one row reading ×5.
									if (itemDict.ContainsKey(itemNo))
									{
										itemDict[itemNo] += itemCnt;
									}
									else
									{
										itemDict.Add(itemNo, itemCnt);
									}
								}
							}
						}
					}
				}
			}
			// リストの生成
			foreach (KeyValuePair<int, int> items in itemDict)
			{
				// One row per distinct item: an ItemInMenu row holding an ItemFrame, scaled with
				// its image and frame to 40x40, plus the count text.
				GameObject objInstance = Instantiate(objCache) as GameObject;
				objInstance.transform.SetParent(transform.FindChild("Back/RewardBack/ItemList"), false);

				GameObject obj = Instantiate(ResourceManager.Instance.Load("ItemFrame", typeof(GameObject), "MenuDialog")) as GameObject;
				obj.transform.SetParent(objInstance.transform.FindChild("ItemImage"), false);
				obj.GetComponent<ItemFrame>().SetItemFrame(items.Key, "MenuDialog", null);
				obj.GetComponent<RectTransform>().sizeDelta = new Vector2(40, 40);
				obj.transform.FindChild("ItemImg").GetComponent<RectTransform>().sizeDelta = new Vector2(40, 40);
				obj.transform.FindChild("FrameImg").GetComponent<RectTransform>().sizeDelta = new Vector2(40, 40);

				objInstance.transform.FindChild("ItemImage/ItemCntText").GetComponent<Text>().text = "×" + items.Value;
			}
			// Each rarity row is shown only when its bucket is non-zero; otherwise it is hidden so
			// stale counts from an earlier build disappear.
			if (charaCnt1 > 0)
			{
				transform.FindChild("Back/RewardBack/CharaList/CharaInMenu1").gameObject.SetActive(true);
				transform.FindChild("Back/RewardBack/CharaList/CharaInMenu1/CntText").GetComponent<Text>().text = "×" + charaCnt1;
			}
			else
			{
				transform.FindChild("Back/RewardBack/CharaList/CharaInMenu1").gameObject.SetActive(false);
			}
			if (charaCnt2 > 0)
			{
				transform.FindChild("Back/RewardBack/CharaList/CharaInMenu2").gameObject.SetActive(true);
				transform.FindChild("Back/RewardBack/CharaList/CharaInMenu2/CntText").GetComponent<Text>().text = "×" + charaCnt2;
			}
			else
			{
				transform.FindChild("Back/RewardBack/CharaList/CharaInMenu2").gameObject.SetActive(false);
			}
			if (charaCnt3 > 0)
			{
				transform.FindChild("Back/RewardBack/CharaList/CharaInMenu3").gameObject.SetActive(true);
				transform.FindChild("Back/RewardBack/CharaList/CharaInMenu3/CntText").GetComponent<Text>().text = "×" + charaCnt3;
			}
			else
			{
				transform.FindChild("Back/RewardBack/CharaList/CharaInMenu3").gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// Plays the touch sound and asks for confirmation. Confirming runs RetireDoCallback;
		/// cancelling just closes the popup.
		/// </summary>
		public void RetireButtonCallback()
		{
			Debug.Log("retire button");
			SoundManager.Play("SE_SYS_TOUCH", -1, 100, false, false);

			ContinueReconfirmationPopup.Show(
				work,
				() =>
				{
					RetireDoCallback();
				},
				() =>
				{
					ContinueReconfirmationPopup.OnClose();
				}
				);
			}

		/// <summary>
		/// Finds the BattleController scene, disables every player's card button so no action is
		/// queued, then retires. If that scene is not found, nothing happens.
		/// </summary>
		public void RetireDoCallback()
		{
			Debug.Log("retire do");

			GameObject obj = SingletonBehaviour<PFSceneManager>.Instance.GetScene("BattleController");
			if(obj != null)
			{
				BattleController BC = obj.GetComponent<BattleController>();
				foreach(BattlePlayer bp in BC.GetPlayerList())
				{
					// カードの操作して
					bp.button.SetEnable(false);
				}
				// 終了する
				BattleController bc = obj.GetComponent<BattleController>();
				bc.Retire();
			}
		}

		/// <summary>
		/// Opens the help page in a web view; CloseDialog closes it through
		/// WebViewController.OnClose.
		/// </summary>
		public void HelpButtonCallback()
		{
			Debug.Log("help button");
			SoundManager.Play("SE_SYS_TOUCH", -1, 100, false, false);

			// Webview
			WebViewController.OpenWebView(WebViewController.Mode.Help, null, null);
		}

		public void SetBackButtonCallback(BackButtonDelegate callback)
		{
			this.backButtonCallback = callback;
		}

		/// <summary>
		/// Invokes the delegate registered with SetBackButtonCallback, if any. This is separate
		/// from the instantiated ButtonBack, which closes the dialog.
		/// </summary>
		public void BackButtonCallback()
		{
			Debug.Log("back button delegate");

			if (this.backButtonCallback != null)
			{
				this.backButtonCallback();
			}
		}

		/// <summary>
		/// Stores the name, max round and current round, then refreshes the round text. That text
		/// reads from work, so SetWork must have run first.
		/// </summary>
		public void InitQuestInfo(string quest_name, int max_round, int current_round, string clear_condition, string area_ability_name)
		{
			//詳細メニューに記載する情報クエスト名、ラウンド数
			this.questInfo.QuestName = quest_name;
			this.questInfo.MaxRound = max_round;

			// ラウンド情報
			this.currentRound = current_round;

			// 情報の更新
			this.UpdateQuestInfo();
		}

		/// <summary>
		/// Replaces the whole QuestInfo reference rather than copying its fields.
		/// </summary>
		public void InitQuestInfo(QuestInfo info)
		{
			questInfo = info;
			// 情報の更新
			UpdateQuestInfo();
		}

		/// <summary>
		/// Leaves the name unchanged when the quest number is not in master data.
		/// </summary>
		public void SetQuestInfo(int questNo)
		{
			QuestDetail quest = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().Find(questNo);
			if (quest != null)
			{
				this.questInfo.QuestName = quest.Name;
			}
			
		}

		/// <summary>
		/// RoundNo is zero-based, so RoundNo 1 with NumRound 5 shows "ROUND 2/5".
		/// </summary>
		public void UpdateQuestInfo()
		{
			this.roundText.text = "ROUND " + ((int)work.RoundNo+1) + "/" + work.NumRound;
		}

		/// <summary>
		/// [ ダイアログON/OFF ]
		/// IsEnableフラグに従って切り替える
		/// </summary>
		public void ToggleDialog()
		{
			// Chooses the action from IsEnable, which is true only between OpenDialog and
			// CloseDialog.
			if (IsEnable)
			{
				CloseDialog();
			}
			else
			{
				OpenDialog();
			}
		}

		/// <summary>
		/// [ ダイアログを開く ]
		/// </summary>
		public void OpenDialog()
		{
			// Moving to the last sibling draws the dialog above its siblings. Stopping coroutines
			// cancels a pending WaitClose from an earlier close, which would otherwise hide the
			// dialog again and re-enable battle input.
			IsEnable = false;
			gameObject.transform.SetAsLastSibling();
			gameObject.SetActive(true);
			StopAllCoroutines();

			IsEnable = true;

			// 更新
			if( work != null )
			{
				// 新しい情報に更新
				if( currentRound != work.RoundNo )
				{
					SetWork(work);
					currentRound = work.RoundNo;
				}
			}

			// Battle input stays disabled until WaitClose re-enables it.
			GameObject obj = SingletonBehaviour<PFSceneManager>.Instance.GetScene("Battle");
			obj.GetComponent<Battle>().EnableInteraction(false);
		}

		/// <summary>
		/// [ ダイアログを閉じる ]
		/// </summary>
		public void CloseDialog()
		{
			// The dialog is not hidden here: with IsEnable false and closeFlag set, Update starts
			// WaitClose, which hides it.
			IsEnable = false;
			StopAllCoroutines();

			WebViewController.OnClose();

			closeFlag = true;
		}

		/// <summary>
		/// Builds one panel per unlocked area with six summed ability totals, then sets the
		/// SnapScrollRect page count, its swipe threshold and the page icons, starting on the first
		/// page.
		/// </summary>
		public void SetAreaAbility()
		{
			// マスターの取得
			Master master = SingletonBehaviour<Master>.Instance;
			if (master == null)
			{
				Debug.LogError("Master is not found.");
				return;
			}
			List<ForceDetail> ForceList = master.FindEntity<ForceEntity>().FindCollection("forceNo>0");
			Transform parent = transform.FindChild("Back/AreaList/Content");

			int Number = ForceList.Count;
			// Checks that force numbers run from 1 to N by comparing the last entry with the
			// count; for example, five entries ending in ForceNo 5 pass. A mismatch is only
			// logged, and the list is used for nothing else.
			if (ForceList[Number - 1].ForceNo != Number)
			{
				Debug.LogError("ForceMaster mismatch. maybe skip number?");
			}

			GameObject ObjCache = ResourceManager.Instance.Load("AreaAbilityInfo", typeof(GameObject), "MenuDialog") as GameObject;

			// 該当する地区の検出
			List<AreaDetail> AreaList = master.FindEntity<AreaEntity>().FindCollection("isUnlock == 1"); // アンロック状態のみ
			// A null result returns early, leaving the panels, names and buttons as they were.
			if (AreaList == null)
			{
				return;
			}
			areaNameList.Clear();

			// Restarts on the first page, where no previous page exists, so Prev is hidden.
			currentDisplayAreaAbilityIndex = 0;

			transform.FindChild("Back/PrevButton").gameObject.SetActive(false);

			foreach (AreaDetail Area in AreaList)
			{
				// Sums the value of every setting by category. For example, two category 1
				// settings worth 10 and 5 give Attack 15. Settings missing from master data and
				// unknown categories are ignored.
				AreaAbilityClass areaAbility = AreaAbilityCache.Find(Area.AreaNo);
				int Attack = 0;
				int HP = 0;
				int Recover = 0;
				int FinishAttackRate = 0;
				int Exp = 0;
				int Zeni = 0;
				areaNameList.Add(Area.Name);

				if (areaAbility != null && areaAbility.SettingList != null)
				{
					foreach (long SettingNo in areaAbility.SettingList)
					{
						AreaAbilityDetail detail = master.FindEntity<AreaAbilityEntity>().Find((int)SettingNo);
						if (detail == null)
						{
							continue;
						}
						switch (detail.Category)
						{
							case 1:
								Attack += detail.Value;
								break;
							case 2:
								HP += detail.Value;
								break;
							case 3:
								Recover += detail.Value;
								break;
							case 4:
								FinishAttackRate += detail.Value;
								break;
							case 5:
								Exp += detail.Value;
								break;
							case 6:
								Zeni += detail.Value;
								break;
							default:
								break;
						}
					}
				}
				

				// リストの生成
				int fIndex = AreaList.IndexOf(Area);
				var info = Instantiate(ObjCache) as GameObject;
				info.name = "Area" + fIndex;
				info.transform.SetParent(parent, false);

				// Texts on the panel's children, excluding the panel itself, in hierarchy order;
				// the first six receive the six totals, so the prefab needs at least six child
				// Texts whenever it has any.
				Text[] txts = info.GetComponentsInChildren<Text>().Where(c => c.transform != info.transform).ToArray();
				// アビリティ情報
				if (txts.Length > 0)
				{
					if (txts[0] != null)
					{
						txts[0].text = "攻撃力+" + Attack;
					}
					if (txts[1] != null)
					{
						txts[1].text = "体力+" + HP;
					}
					if (txts[2] != null)
					{
						txts[2].text = "回復力+" + Recover;
					}
					if (txts[3] != null)
					{
						txts[3].text = "決め技効果+" + FinishAttackRate;
					}
					if (txts[4] != null)
					{
						txts[4].text = "経験値+" + Exp;
					}
					if (txts[5] != null)
					{
						txts[5].text = "ゼニ+" + Zeni;
					}
				}
			}
			transform.FindChild("Back/AreaList").GetComponent<SnapScrollRect>().HorizontalElementCount = AreaList.Count;
			// The swipe threshold is two fifths of one page in normalized scroll units; for
			// example, 4 areas give 1/4 × 1/5 × 2 = 0.1.
			transform.FindChild("Back/AreaList").GetComponent<SnapScrollRect>().MoveRateHorizontalThreshold = (1.0f / AreaList.Count) * (1.0f / 5.0f) * 2.0f;

			// Activates Icon0 to IconN-1 for N areas, so the prefab needs at least that many icon
			// children.
			for (int i = 0; i < areaNameList.Count; i++)
			{
				transform.FindChild("Back/AreaList/IconList/Icon" + i).gameObject.SetActive(true);
				transform.FindChild("Back/AreaList/IconList/Icon" + i).GetComponent<Image>().sprite = listOffSprite;
			}

			transform.FindChild("Back/AreaAbilityTitle/Text").GetComponent<Text>().text = areaNameList[currentDisplayAreaAbilityIndex] + "　地区ボーナス";
			transform.FindChild("Back/AreaList/IconList/Icon" + currentDisplayAreaAbilityIndex).GetComponent<Image>().sprite = listOnSprite;
		}

		// Update is called once per frame
		public void Update()
		{
			// アビリティ表示切替チェック
			int newIndex = transform.FindChild("Back/AreaList").GetComponent<SnapScrollRect>().CurrentHorizontalElementIndex;
			// The bounds check keeps a scroll index beyond the loaded areas from reading
			// areaNameList.
			if (areaNameList.Count > newIndex && currentDisplayAreaAbilityIndex != newIndex)
			{
				transform.FindChild("Back/AreaAbilityTitle/Text").GetComponent<Text>().text = areaNameList[newIndex] + "　地区ボーナス";
				transform.FindChild("Back/AreaList/IconList/Icon" + currentDisplayAreaAbilityIndex).GetComponent<Image>().sprite = listOffSprite;
				transform.FindChild("Back/AreaList/IconList/Icon" + newIndex).GetComponent<Image>().sprite = listOnSprite;

				currentDisplayAreaAbilityIndex = newIndex;

				// Prev is hidden on the first page and Next on the last, so the buttons never step
				// past either end.
				if (newIndex == 0)
				{
					transform.FindChild("Back/PrevButton").gameObject.SetActive(false);
				}
				else
				{
					transform.FindChild("Back/PrevButton").gameObject.SetActive(true);
				}
				if (newIndex == areaNameList.Count - 1)
				{
					transform.FindChild("Back/NextButton").gameObject.SetActive(false);
				}
				else
				{
					transform.FindChild("Back/NextButton").gameObject.SetActive(true);
				}
			}

			// Zeni and round texts are refreshed every frame so they follow the battle while the
			// dialog is open.
			if (work != null)
			{
				transform.FindChild("Back/RewardBack/ZeniCntText").GetComponent<Text>().text = work.Zeni + "";
				transform.FindChild("Back/Head/RoundText").GetComponent<Text>().text = "ROUND " + ((int)work.RoundNo+1) + "/" + work.NumRound;
			}

			// Starts the delayed hide after CloseDialog; WaitClose clears closeFlag when it
			// finishes.
			if (!IsEnable && closeFlag)
			{
				StartCoroutine("WaitClose");
			}

			// スタックが空だったら戻るする
			if (SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(gameObject))
			{
				// A back press is handled like the back button: play the return sound and close.
				SoundManager.Play("SE_SYS_MODORU", -1, 100, false, false);
				CloseDialog();
			}
		}

		/// <summary>
		/// Waits 0.1 seconds, re-enables battle input, clears closeFlag and deactivates the dialog,
		/// which also stops Update.
		/// </summary>
		private IEnumerator WaitClose()
		{
			yield return new WaitForSeconds(0.1f);
			GameObject obj = SingletonBehaviour<PFSceneManager>.Instance.GetScene("Battle");
			obj.GetComponent<Battle>().EnableInteraction(true);

			closeFlag = false;
			gameObject.SetActive(false);
		}

		/// <summary>
		/// Creates the back button. Subtracting its anchoredPosition cancels the prefab's own
		/// offset, then (40, 40) is added before it is parented without keeping world position.
		/// Clicking it plays the return sound and closes the dialog.
		/// </summary>
		private void setBackButton()
		{
			// 戻るボタンを生成する
			ButtonBack = Instantiate(ResourceManager.Instance.Load("ButtonBack", typeof(GameObject), "ButtonBack")) as GameObject;
			Vector3 tmpDiff = ButtonBack.GetComponent<RectTransform>().anchoredPosition;
			ButtonBack.transform.localPosition -= tmpDiff;
			ButtonBack.transform.localPosition += new Vector3(40, 40, 0);
			ButtonBack.name = "ButtonBack";
			ButtonBack.transform.SetParent(transform, false);

			ButtonBack.GetComponentInParent<Button>().onClick.AddListener(() =>
			{
				SoundManager.Play("SE_SYS_MODORU", -1, 100, false, false);
				CloseDialog();
			});
		}

		/// <summary>
		/// The episode line is "エピソード" plus the number when EpisodeKind is 1. Otherwise it is a
		/// label looked up from the special event starting at that episode, or the sub-quest label
		/// when there is none. QuestLevel above 0 uses the localized key, for example QuestLevel3;
		/// otherwise the line shows the story number. QuestKind 2 or 5 gets the ex sprite, 3 or 6
		/// the uex sprite, and any other kind the normal sprite.
		/// </summary>
		private void setHeaderInfo(Transform parent, QuestDetail qd, EpisodeDetail ed)
		{
			//詳細メニューに記載する情報クエスト名、ラウンド数
			parent.FindChild("Head/TitleText").GetComponent<Text>().text = qd.Name;
			//エピソードno
			if( ed != null && ed.EpisodeKind == 1 )
			{
				parent.FindChild("Head/EpisodeNoText").GetComponent<Text>().text = "エピソード" + qd.EpisodeNo;
			}
			else
			{
				var tmpF = string.Format("startEpisodeNo == {0}", qd.EpisodeNo);
				var special = SingletonBehaviour<Master>.Instance.FindEntity<SpecialEntity>().FindCollection(tmpF);
				string typeName = string.Empty;
				if( special.Count == 0 )
				{
					typeName = "サブクエスト";
				}
				else
				{
					var detail = special[0];
					switch ((SpecialDefine.EventType)detail.EventType)
					{
						case SpecialDefine.EventType.Week:
							typeName = "曜日クエスト";
							break;
						case SpecialDefine.EventType.Guerrilla:
							typeName = "突発クエスト";
							break;
						case SpecialDefine.EventType.Advent:
							typeName = "強襲クエスト";
							break;
						default:
						typeName = "スペシャル";
							break;
					}
				}
				
				parent.FindChild("Head/EpisodeNoText").GetComponent<Text>().text = typeName;
			}

			//クエストno
			if ( qd.QuestLevel > 0 )
			{
				var text = LocalizedString.Get("QuestLevel"+qd.QuestLevel );
				parent.FindChild("Head/QuestNoText").GetComponent<Text>().text = text;
			}
			else
			{
				parent.FindChild("Head/QuestNoText").GetComponent<Text>().text = qd.StoryNo + "話";
			}

			// クエスト種別
			if (qd.QuestKind == 2 || qd.QuestKind == 5)
			{
				parent.FindChild("Head/Button").GetComponent<Image>().sprite = exQuestButton;
			}
			else if (qd.QuestKind == 3 || qd.QuestKind == 6)
			{
				parent.FindChild("Head/Button").GetComponent<Image>().sprite = uexQuestButton;
			}
			else
			{
				parent.FindChild("Head/Button").GetComponent<Image>().sprite = normalQuestButton;
			}
		}


		#region - [ クエスト情報 ] クラスの定義

		/// <summary>
		/// Serializable so the inspector can set the quest name and max round on the dialog.
		/// </summary>
		[Serializable]
		public class QuestInfo
		{
			public string QuestName;
			public int MaxRound;
		}
		#endregion
	}
}
