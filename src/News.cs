using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using PRIROVEL.Engine;
using PRIROVEL.Utility;
using Text = UnityEngine.UI.Text;

public class News : MonoBehaviour
{

	public List<Sprite> SpriteList;

	public List<string> fileNameList = new List<string>(); // フォルダに保存されている全ファイルをホールドする

	public List<NewsTitlePanel> NewsList;

	public bool IsHideOutsideMaskRect = true;

	private RectTransform contentRectT;

	private Rect maskRect;

	public Transform NewsScrollView;

	public PrirovelButton NextButton;

	public Text HeaderText;

	public Image ScrollViewCoverImage;

	public Image BackImage;

	public FailedActionDelegate failedFunction;

	public static Mode CurrentMode;

	public bool IsUpdateNow;

	private bool isCorrection;

	private float correctionTime;

	private float[] arrayposY = new float[3];

	private UnityEngine.RectTransform contentRt;

	private UnityEngine.RectTransform goalRt;

	private UnityEngine.UI.ScrollRect scrollRect;

	public bool NeedUpdate = true;

	public delegate void FailedActionDelegate();

	public enum Mode
	{
		News = 0,
		NewsAfterLogin = 1
	}

	public enum NewsCategoryToSpriteIndex
	{
		Event = 0,
		Campaign = 1,
		Gacha = 2,
		Important = 3,
		Other = 4
	}

	private GameObject ButtonBack;

	private bool changeColorToggle;

	public static UnityEvent OnCloseEvent = null;

	public void Awake()
	{
		// BackImage is looked up on the parent and may be missing; later uses check for null.
		Transform val = transform.transform.parent.FindChild("BackImage");
		if (val != null)
		{
			BackImage = val.GetComponent<Image>();
		}
		HeaderText = transform.FindChild("HeaderBase/HeaderBase/TextHeader").GetComponent<Text>();
		NewsScrollView = transform.FindChild("ImageBgMask/BgBase2/BgBase1/NewsScrollView");
		ScrollViewCoverImage = transform.FindChild("ImageBgMask/BgBase2/BgBase1/Cover").GetComponent<Image>();
		NextButton = transform.FindChild("ImageBgMask/BgBase2/BgBase1/ButtonPlate/NextButton").GetComponent<PrirovelButton>();
		transform.FindChild("ImageBgMask/BgBase2/BgBase1/ButtonPlate/NextButton/Text").GetComponent<Text>().text = LocalizedString.Get("close");
		NextButton.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
		NextButton.gameObject.GetComponent<Button>().onClick.AddListener(delegate
		{
			SoundManager.Play("SE_SYS_NO", -1, 100, false, false);
			next();
		});
		// A new event is made on every Awake, so listeners from a board opened earlier do not
		// carry over.
		OnCloseEvent = new UnityEvent();
		GameObject val2 = GameObject.Find("NewsFrame(Clone)/News/ImageBgMask/BgBase2/BgBase1/NewsScrollView/Content");
		if (val2)
		{
			contentRt = val2.GetComponent<RectTransform>();
		}
		GameObject val3 = GameObject.Find("ImageBgMask/BgBase2/BgBase1/NewsScrollView");
		if (val3)
		{
			scrollRect = val3.GetComponent<ScrollRect>();
		}
	}

	public void Start()
	{
		if (CurrentMode == Mode.News)
		{
			setBackButton();
		}
	}

	public void StartUpdate()
	{
		ScrollViewCoverImage.enabled = true;
		OverallCover.Instance.Show(null);
		IsUpdateNow = true;
		LoadIndicator.Instance.Show(false, false);
	}

	/// <summary>
	/// A success stores the open time. After login this also finishes the tips screen.
	/// </summary>
	public void EndUpdate(bool success = true)
	{
		if (success)
		{
			PlayerParameterCache.LastNewsOpenDate = ServerTime.GetDateTime;
		}
		OverallCover.Instance.Hide();
		ScrollViewCoverImage.enabled = false;
		IsUpdateNow = false;
		if (CurrentMode == Mode.NewsAfterLogin)
		{
			GameObject scene = SingletonBehaviour<PFSceneManager>.Instance.GetScene("Tips");
			if (scene != null)
			{
				Tips component = scene.GetComponent<Tips>();
				component.Finish(false);
			}
		}
		LoadIndicator.Instance.Hide(false);
	}

	public void Update()
	{
		// Back key only closes the plain news board once loading has finished; after login leaving
		// goes through next() instead.
		if (CurrentMode == Mode.News && !IsUpdateNow && !NeedUpdate && SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(gameObject))
		{
			Debug.Log("Back key pressed in News");
			if (IsUpdateNow)
			{
				EndUpdate(false);
			}
			OnClose();
		}
		// Layout runs once per request: each pass adds 100 to the heights, so RequestUpdate
		// calling it again keeps growing them.
		if (NeedUpdate)
		{
			switch (CurrentMode)
			{
			case Mode.News:
				InitNewsList();
				NewsScrollView.GetComponent<RectTransform>().sizeDelta += Vector2.up * 100f;
				break;
			// After login the frame, masks and cover are grown by the same 100 so they stay in
			// step with the scroll view.
			case Mode.NewsAfterLogin:
				InitNewsList();
				NewsScrollView.GetComponent<RectTransform>().sizeDelta += Vector2.up * 100f;
				if (BackImage != null)
				{
					BackImage.color = Color.black;
				}
				this.NextButton.transform.parent.gameObject.SetActive(true);
				transform.GetComponent<RectTransform>().sizeDelta += Vector2.up * 100f;
				transform.FindChild("ImageBgMask").GetComponent<RectTransform>().sizeDelta += Vector2.up * 100f;
				transform.FindChild("ImageBgMask/BgBase2").GetComponent<RectTransform>().sizeDelta += Vector2.up * 100f;
				transform.FindChild("ImageBgMask/BgBase2/BgBase1").GetComponent<RectTransform>().sizeDelta += Vector2.up * 100f;
				transform.FindChild("ImageBgMask/BgBase2/BgBase1/Cover").GetComponent<RectTransform>().sizeDelta += Vector2.up * 100f;
				break;
			}
			NeedUpdate = false;
		}
		// Rows outside the mask rect are hidden each frame to cut drawing; rows back inside the
		// rect are shown again.
		if (NewsScrollView != null && IsHideOutsideMaskRect)
		{
			contentRectT = NewsScrollView.GetComponent<ScrollRect>().content;
			maskRect = NewsScrollView.GetComponent<RectTransform>().rect;
			Vector3 localPosition = contentRectT.localPosition;
			float y = localPosition.y;
			Vector3 localPosition2 = NewsScrollView.GetComponent<RectTransform>().localPosition;
			// Offset of the content relative to the scroll view, added to each row's local y to
			// place its rect in the mask's space.
			float num = y - localPosition2.y;
			string name = contentRectT.name;
			string text = string.Empty;
			foreach (Transform item in contentRectT.gameObject.transform)
			{
				// Skips a child carrying the content's own name.
				if (item.name == name)
				{
					continue;
				}
				Rect rect = item.GetComponent<RectTransform>().rect;
				Vector2 position = rect.position;
				Vector2 up = Vector2.up;
				float num2 = num;
				Vector3 localPosition3 = item.GetComponent<RectTransform>().localPosition;
				rect.position = position + up * (num2 + localPosition3.y);
				if (!maskRect.Overlaps(rect, true))
				{
					foreach (Transform item2 in item)
					{
						text = item2.name;
						// Named controls keep their GameObject active and only have their Image
						// and Text turned off, so their objects and listeners stay in place; other
						// children are deactivated whole.
						if (text != "OpenDetail" && text != "CloseDetail" && text != "LinkButton" && text != "Label")
						{
							item2.gameObject.SetActive(false);
						}
						else
						{
							if (item2.GetComponent<Image>() != null)
							{
								item2.gameObject.GetComponent<Image>().enabled = false;
							}
							if (item2.GetComponent<Text>() != null)
							{
								item2.gameObject.GetComponent<Text>().enabled = false;
							}
						}
					}
				}
				else
				{
					foreach (Transform item3 in item)
					{
						text = item3.name;
						if (text != "OpenDetail" && text != "CloseDetail" && text != "LinkButton" && text != "Label")
						{
							item3.gameObject.SetActive(true);
						}
						else
						{
							if (item3.GetComponent<Image>() != null)
							{
								item3.gameObject.GetComponent<Image>().enabled = true;
							}
							if (item3.GetComponent<Text>() != null)
							{
								item3.gameObject.GetComponent<Text>().enabled = true;
							}
						}
					}
				}
			}
		}
		// After a detail panel opens or closes, the content is pinned to the tapped title for up
		// to 1.5 seconds, so the layout can settle before the position is given up.
		if (isCorrection)
		{
			correctionTime += Time.deltaTime;
			if (correctionTime > 1.5f)
			{
				isCorrection = false;
			}
			else if (contentRt)
			{
				// Target scroll puts the tapped title 30 units below the top edge; for example a
				// title at local y -1200 gives 1170.
				float num3 = -1f * goalRt.localPosition.y - 30f;
				// Clamped so the view never scrolls past the end; 700 is taken as the visible
				// height, so content 1500 tall stops at 800.
				if (num3 > contentRt.sizeDelta.y - 700f)
				{
					num3 = contentRt.sizeDelta.y - 700f;
				}
				contentRt.anchoredPosition = new Vector2(contentRt.localPosition.x, num3);
				// Correction ends early once the target has stayed within 1 unit over the last
				// three frames, meaning the layout has stopped moving.
				bool flag = true;
				for (int i = 0; i < arrayposY.Length; i++)
				{
					if (Mathf.Abs(num3 - arrayposY[i]) > 1f)
					{
						flag = false;
						break;
					}
				}
				if (flag)
				{
					isCorrection = false;
					return;
				}
				// Shifts the history so index 0 always holds the newest target and the oldest
				// drops off.
				for (int num4 = arrayposY.Length - 1; num4 > 0; num4--)
				{
					arrayposY[num4] = arrayposY[num4 - 1];
				}
				arrayposY[0] = num3;
			}
		}
	}

	public void ChangeMode(Mode mode)
	{
		if (!IsUpdateNow)
		{
			CurrentMode = mode;
			RequestUpdate();
		}
	}

	public void RequestUpdate()
	{
		NeedUpdate = true;
	}

	/// <summary>
	/// Static so scene code can close the board. Listeners run once and are then dropped, so a
	/// second close does not repeat them.
	/// </summary>
	public static void OnClose()
	{
		OverallCover.DestroyPrefab();
		if (OnCloseEvent != null)
		{
			OnCloseEvent.Invoke();
			OnCloseEvent.RemoveAllListeners();
			OnCloseEvent = null;
		}
		switch (CurrentMode)
		{
		case Mode.NewsAfterLogin:
			SingletonBehaviour<ResourceManager>.Instance.Unload("NewsFrame");
			SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("NewsFrame");
			break;
		case Mode.News:
			SingletonBehaviour<ResourceManager>.Instance.Unload("NewsFrame");
			SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("NewsFrame");
			break;
		}
	}

	public void InitNewsList(bool isRetry = false)
	{
		StartUpdate();
		NewsList.Clear();
		HeaderText.text = LocalizedString.Get("newsTitle");
		GameRequest.Info.GetInfoListCmd(getInfoListCmdDelegate, null, isRetry);
		if (NewsScrollView != null)
		{
			NewsScrollView.gameObject.SetActive(true);
		}
	}

	public NewsTitlePanel AddNews()
	{
		// Each notice adds three children in order: a title, its detail and a spacer. The title's
		// click toggles the detail.
		GameObject val = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("NewsTitle", typeof(GameObject), "NewsFrame")) as GameObject;
		val.transform.SetParent(NewsScrollView.FindChild("Content"), false);
		GameObject val2 = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("NewsDetail", typeof(GameObject), "NewsFrame")) as GameObject;
		val2.transform.SetParent(NewsScrollView.FindChild("Content"), false);
		val.GetComponent<Button>().onClick.AddListener(val2.GetComponent<NewsDetailPanel>().ToggleDetail);
		GameObject val3 = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("Space", typeof(GameObject), "NewsFrame")) as GameObject;
		val3.transform.SetParent(NewsScrollView.FindChild("Content"), false);
		val.GetComponent<NewsTitlePanel>().newsDetail = val2.GetComponent<NewsDetailPanel>();
		NewsList.Add(val.GetComponent<NewsTitlePanel>());
		return val.GetComponent<NewsTitlePanel>();
	}

	private void forceMovingDelegate()
	{
		DebugViewer.LogWarning("!!! News 強制遷移発生 !!!");
		if (CurrentMode == Mode.NewsAfterLogin && failedFunction != null)
		{
			failedFunction();
		}
		EndUpdate(false);
		OnClose();
	}

	/// <summary>
	/// Server reply for the notice list. Order matters: forced moves first, then null, failure, and
	/// finally building the rows.
	/// </summary>
	private void getInfoListCmdDelegate(RequestParameter _parameter)
	{
		if (GameRequest.AppRequestHandling.IsForceMoving(_parameter, forceMovingDelegate))
		{
			return;
		}
		if (_parameter == null)
		{
			CommonAlert.Show(LocalizedString.Get("newsErrorGetNewsListFailed"), CommonAlert.CA_YES, delegate
			{
				EndUpdate(false);
				switch (CurrentMode)
				{
				case Mode.News:
					OnClose();
					break;
				case Mode.NewsAfterLogin:
					next();
					break;
				}
			});
			return;
		}
		// On failure the tips screen is finished too, so it does not stay over the error alert.
		if (_parameter.IsFailed)
		{
			DebugViewer.LogWarning(_parameter.ResponseText);
			EndUpdate(false);
			GameObject scene = SingletonBehaviour<PFSceneManager>.Instance.GetScene("Tips");
			if (scene != null)
			{
				scene.GetComponent<Tips>().Finish(false);
			}
			// Declining a retry, or a failure with no retry, sends the after-login flow back to
			// the title scene.
			if (_parameter.EnableRetry)
			{
				CommonAlert.Show(string.Format(LocalizedString.Get("errorMessageRetry"), _parameter.UserError), CommonAlert.CA_YESNO, delegate
				{
					InitNewsList(true);
				}, delegate
				{
					OnClose();
					if (CurrentMode == Mode.NewsAfterLogin)
					{
						SingletonBehaviour<PFSceneManager>.Instance.LoadScene("Title");
					}
				});
			}
			else
			{
				CommonAlert.Show(_parameter.UserError, CommonAlert.CA_OK, delegate
				{
					OnClose();
					if (CurrentMode == Mode.NewsAfterLogin)
					{
						SingletonBehaviour<PFSceneManager>.Instance.LoadScene("Title");
					}
				});
			}
			return;
		}
		// Old rows are destroyed and detached at once, because Destroy only takes effect at the
		// end of the frame and the new rows would otherwise sit beside them.
		foreach (Transform item in NewsScrollView.FindChild("Content"))
		{
			UnityEngine.Object.Destroy(item.gameObject);
		}
		NewsScrollView.FindChild("Content").DetachChildren();
		GameObject val = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("Space", typeof(GameObject), "NewsFrame")) as GameObject;
		val.transform.SetParent(NewsScrollView.FindChild("Content"), false);
		// The plain board gets a second leading spacer, to keep the first notice clear of the top.
		if (CurrentMode == Mode.News)
		{
			val = (UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("Space", typeof(GameObject), "NewsFrame")) as GameObject);
			val.transform.SetParent(NewsScrollView.FindChild("Content"), false);
		}
		Hashtable response = _parameter.Response;
		if (response == null)
		{
			CommonAlert.Show(LocalizedString.Get("newsErrorGetNewsListFailed"), CommonAlert.CA_YES, delegate
			{
				EndUpdate();
				Debug.Log(CurrentMode);
				switch (CurrentMode)
				{
				case Mode.News:
					OnClose();
					break;
				case Mode.NewsAfterLogin:
					next();
					break;
				}
			});
			return;
		}
		if (response.Contains("result"))
		{
			// Every cached file is listed first; each name used by a notice is removed, and
			// whatever is left over is deleted after the loop so the cache holds only current
			// images.
			string text = Platform.TemporaryPath + "/News";
			if (!Directory.Exists(text))
			{
				Directory.CreateDirectory(text);
			}
			string[] files = Directory.GetFiles(text, "*", SearchOption.AllDirectories);
			foreach (string text2 in files)
			{
				Debug.Log(text2);
				fileNameList.Add(Path.GetFileName(text2));
			}
			IList list = response["result"] as IList;
			if (list != null)
			{
				foreach (Dictionary<string, object> item2 in list)
				{
					int intValue = JsonUtil.getIntValue(item2, "groupNo");
					string stringValue = JsonUtil.getStringValue(item2, "topImage");
					string stringValue2 = JsonUtil.getStringValue(item2, "bodyImage");
					// groupNo picks the header sprite; values above 4 fall to the last entry
					// (Other). Negative values are not clamped.
					if (intValue > 4)
					{
						intValue = 4;
					}
					NewsTitlePanel newsTitlePanel = AddNews();
					newsTitlePanel.NoticeText.text = JsonUtil.getStringValue(item2, "title");
					string stringValue3 = JsonUtil.getStringValue(item2, "limitDate");
					if (stringValue3 != string.Empty)
					{
						// DateTime.Parse uses the current culture, so the server string has to
						// match it.
						DateTime dateTime = DateTime.Parse(stringValue3);
						newsTitlePanel.LimitText.text = PRIROVEL.Utility.Text.GetTimeText(dateTime);
					}
					else
					{
						newsTitlePanel.LimitText.text = string.Empty;
					}
					string stringValue4 = JsonUtil.getStringValue(item2, "lastUpdate");
					if (stringValue4 != string.Empty)
					{
						DateTime dateTime2 = DateTime.Parse(stringValue4);
						newsTitlePanel.UpdateDate.text = dateTime2.ToString("更新日: MM月dd日 HH:mm", DateTimeFormatInfo.InvariantInfo);
						TimeSpan timeSpan = ServerTime.GetDateTime - dateTime2;
						// The New mark stays for under 78 hours since the last update; for example
						// 80 hours ago hides it.
						if (timeSpan.TotalHours >= 78.0)
						{
							newsTitlePanel.NewImage.enabled = false;
						}
					}
					else
					{
						newsTitlePanel.UpdateDate.text = string.Empty;
					}
					newsTitlePanel.newsDetail.BodyText1.text = JsonUtil.getStringValue(item2, "bodyTopTxt");
					newsTitlePanel.newsDetail.BodyText2.text = JsonUtil.getStringValue(item2, "bodyBottomTxt");
					newsTitlePanel.HeadImage.GetComponent<Image>().sprite = SpriteList[intValue];
					if (stringValue != string.Empty)
					{
						RawFileInfo rawFileInfo = new RawFileInfo();
						rawFileInfo.FileType = typeof(UnityEngine.Object).ToString();
						rawFileInfo.DownloadPath = string.Empty;
						rawFileInfo.SavePath = "News";
						rawFileInfo.Name = Path.GetFileNameWithoutExtension(stringValue);
						rawFileInfo.Extension = Path.GetExtension(stringValue);
						// Cache path built the same way as the loader's save path ("News" under
						// the temporary path), so a second open finds the file and skips the
						// download.
						string text3 = Platform.TemporaryPath + "/" + rawFileInfo.SavePath + "/" + rawFileInfo.Name + rawFileInfo.Extension;
						bool flag = File.Exists(text3);
						if (flag)
						{
							// Texture format is ETC_RGB4 and the size is 0 by 0;
							// LoadImage resizes it to the image.
							Texture2D val2 = new Texture2D(0, 0, TextureFormat.ETC_RGB4, false);
							val2.LoadImage(Media.LoadBinary(text3));
							val2.Apply(true, true);
							newsTitlePanel.TopImage.GetComponent<Image>().sprite = Sprite.Create(val2, new Rect(0f, 0f, val2.width, val2.height), new Vector2(0.5f, 0.5f), 1f);
							newsTitlePanel.TopImage.gameObject.SetActive(true);
							newsTitlePanel.TopImage.GetComponent<RectTransform>().sizeDelta = new Vector2(val2.width, val2.height);
							// Row min height grows by the image's pixel height, because the sprite
							// is made at 1 unit per pixel.
							newsTitlePanel.layoutElement.minHeight += val2.height;
						}
						else
						{
							// Folder part of the URL: the name and the slash before it are cut
							// off, so "a/b/c.png" gives "a/b". A value with no slash throws here.
							string path = stringValue.Substring(0, stringValue.Length - Path.GetFileName(stringValue).Length - 1);
							SingletonBehaviour<RawFileLoader>.Instance.LoadAsync(path, Path.GetFileName(stringValue), typeof(UnityEngine.Object), LoadType.DownloadOnly, rawFileInfo, downloadTopImageEndDelegate, newsTitlePanel);
						}
						fileNameList.Remove(rawFileInfo.Name + rawFileInfo.Extension);
					}
					if (stringValue2 != string.Empty)
					{
						RawFileInfo rawFileInfo2 = new RawFileInfo();
						rawFileInfo2.FileType = typeof(UnityEngine.Object).ToString();
						rawFileInfo2.DownloadPath = string.Empty;
						rawFileInfo2.SavePath = "News";
						rawFileInfo2.Name = Path.GetFileNameWithoutExtension(stringValue2);
						rawFileInfo2.Extension = Path.GetExtension(stringValue2);
						string text4 = Platform.TemporaryPath + "/" + rawFileInfo2.SavePath + "/" + rawFileInfo2.Name + rawFileInfo2.Extension;
						Debug.Log(text4);
						bool flag2 = File.Exists(text4);
						if (flag2)
						{
							Texture2D val3 = new Texture2D(0, 0, TextureFormat.ETC_RGB4, false);
							val3.LoadImage(Media.LoadBinary(text4));
							val3.Apply(true, true);
							// Body images use 100 pixels per unit, unlike the top image at 1.
							newsTitlePanel.newsDetail.BodyImage1.sprite = Sprite.Create(val3, new Rect(0f, 0f, val3.width, val3.height), new Vector2(0.5f, 0.5f), 100f);
							newsTitlePanel.newsDetail.BodyImage1.gameObject.SetActive(true);
							newsTitlePanel.newsDetail.BodyImage1.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(val3.width, val3.height);
						}
						else
						{
							string path2 = stringValue2.Substring(0, stringValue2.Length - Path.GetFileName(stringValue2).Length - 1);
							SingletonBehaviour<RawFileLoader>.Instance.LoadAsync(path2, Path.GetFileName(stringValue2), typeof(UnityEngine.Object), LoadType.DownloadOnly, rawFileInfo2, downloadBodyImageEndDelegate, newsTitlePanel);
						}
						fileNameList.Remove(rawFileInfo2.Name + rawFileInfo2.Extension);
					}
					// After login no links are offered; continue skips all link setup for that
					// notice.
					if (CurrentMode == Mode.NewsAfterLogin)
					{
						newsTitlePanel.newsDetail.LinkButton.gameObject.SetActive(false);
						continue;
					}
					newsTitlePanel.newsDetail.LinkButton.gameObject.SetActive(true);
					string link = JsonUtil.getStringValue(item2, "link");
					int episodeNo = JsonUtil.getIntValue(item2, "episodeNo");
					// The link can come as a number or a Japanese label; both forms go to the same
					// case.
					if (link != string.Empty)
					{
						newsTitlePanel.newsDetail.LinkButton.transform.FindChild("Text").GetComponent<Text>().text = link + "へ";
						switch (link)
						{
						case "0":
						case "リンクなし":
							newsTitlePanel.newsDetail.LinkButton.gameObject.SetActive(false);
							break;
						case "1":
						case "クエスト":
						{
							List<QuestDetail> list2 = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().FindCollection("episodeNo == " + episodeNo);
							if (list2 != null && list2.Count > 0)
							{
								int questNo = list2[0].QuestNo;
								if (!QuestCache.IsOpenQuest(questNo))
								{
									newsTitlePanel.newsDetail.LinkButton.gameObject.SetActive(false);
								}
							}
							newsTitlePanel.newsDetail.LinkButton.transform.FindChild("Text").GetComponent<Text>().text = "クエストへ";
							break;
						}
						case "2":
						case "イベント":
						{
							// The button is hidden when a special event starts at this episode.
							List<SpecialDetail> specialList = SingletonBehaviour<Master>.Instance.FindEntity<SpecialEntity>().FindCollection("startEpisodeNo == " + episodeNo);
							if (specialList != null && specialList.Count > 0)
							{
								newsTitlePanel.newsDetail.LinkButton.gameObject.SetActive(false);
							}
							newsTitlePanel.newsDetail.LinkButton.transform.FindChild("Text").GetComponent<Text>().text = "イベントへ";
							break;
						}
						case "3":
						case "メンツ強化":
							newsTitlePanel.newsDetail.LinkButton.transform.FindChild("Text").GetComponent<Text>().text = "メンツ強化へ";
							break;
						case "4":
						case "メンツ進化":
							newsTitlePanel.newsDetail.LinkButton.transform.FindChild("Text").GetComponent<Text>().text = "メンツV進化へ";
							break;
						case "5":
						case "メンツ脱退":
							newsTitlePanel.newsDetail.LinkButton.transform.FindChild("Text").GetComponent<Text>().text = "メンツ脱退へ";
							break;
						case "6":
						case "メンツ集め":
							newsTitlePanel.newsDetail.LinkButton.transform.FindChild("Text").GetComponent<Text>().text = "メンツ探しへ";
							break;
						case "7":
						case "梅星一家":
							newsTitlePanel.newsDetail.LinkButton.transform.FindChild("Text").GetComponent<Text>().text = "梅星一家へ";
							break;
						case "8":
						case "桂木の頼み":
							newsTitlePanel.newsDetail.LinkButton.transform.FindChild("Text").GetComponent<Text>().text = "桂木の頼みへ";
							break;
						case "9":
						case "護國神社決戦":
							if (!QuestCache.IsOpenPvPQuestNo())
							{
								newsTitlePanel.newsDetail.LinkButton.gameObject.SetActive(false);
							}
							else
							{
								newsTitlePanel.newsDetail.LinkButton.transform.FindChild("Text").GetComponent<Text>().text = "護國神社決戦へ";
							}
							break;
						case "10":
						case "地区ボーナス":
							newsTitlePanel.newsDetail.LinkButton.transform.FindChild("Text").GetComponent<Text>().text = "地区ボーナスへ";
							break;
						}
						newsTitlePanel.newsDetail.LinkButton.GetComponent<Button>().onClick.AddListener(delegate
						{
							SoundManager.Play("SE_SYS_TOUCH", -1, 100, false, false);
							// The tap handler matches links again and knows a third PvP label,
							// which the label switch above does not.
							switch (link)
							{
							case "1":
							case "2":
							case "イベント":
							case "クエスト":
							{
								List<SpecialDetail> list3 = SingletonBehaviour<Master>.Instance.FindEntity<SpecialEntity>().FindCollection("startEpisodeNo == " + episodeNo);
								List<QuestDetail> list4 = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().FindCollection("episodeNo == " + episodeNo);
								// Event links go to the event's area and start building, along
								// with its quest when one exists at that episode.
								if (list3 != null && list3.Count > 0)
								{
									OnClose();
									GameObject val5 = SingletonBehaviour<PFSceneManager>.Instance.GetScene("FieldMap");
									if (val5 == null)
									{
										val5 = SingletonBehaviour<PFSceneManager>.Instance.LoadScene("FieldMap");
									}
									if (list4 != null && list4.Count > 0)
									{
										val5.GetComponent<FieldMap>().MoveRequest(list3[0].AppearAreaNo, list3[0].StartLocationBldgNo, list4[0].QuestNo);
									}
									else
									{
										val5.GetComponent<FieldMap>().MoveRequest(list3[0].AppearAreaNo, list3[0].StartLocationBldgNo, 0);
									}
								}
								else
								{
									// Quest links go to the quest's first location, and only when
									// the quest is open; otherwise the tap does nothing after the
									// sound.
									if (list4 == null || list4.Count <= 0)
									{
										break;
									}
									int num = list4[0].QuestNo;
									DebugViewer.Log(num);
									if (!QuestCache.IsOpenQuest(num))
									{
										break;
									}
									List<QuestLocationDetail> list5 = SingletonBehaviour<Master>.Instance.FindEntity<QuestLocationEntity>().FindCollection("questNo == " + num);
									if (list5 != null && list5.Count > 0)
									{
										LocationDetail locationDetail = SingletonBehaviour<Master>.Instance.FindEntity<LocationEntity>().Find(list5[0].LocationNo);
										if (locationDetail != null)
										{
											OnClose();
											GameObject val6 = SingletonBehaviour<PFSceneManager>.Instance.GetScene("FieldMap");
											if (val6 == null)
											{
												val6 = SingletonBehaviour<PFSceneManager>.Instance.LoadScene("FieldMap");
											}
											val6.GetComponent<FieldMap>().MoveRequest(locationDetail.AreaNo, locationDetail.LocationNo, num);
										}
									}
								}
								break;
							}
							case "3":
							case "メンツ強化":
								// The target screen is loaded before OnClose unloads this frame.
								SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Merge");
								OnClose();
								break;
							case "4":
							case "メンツ進化":
								SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Evolution");
								OnClose();
								break;
							case "5":
							case "メンツ脱退":
								SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Sell");
								OnClose();
								break;
							case "6":
							case "メンツ集め":
								SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Gacha");
								OnClose();
								break;
							case "7":
							case "梅星一家":
								SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Umehoshi");
								OnClose();
								break;
							case "8":
							case "桂木の頼み":
								SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Mission");
								OnClose();
								break;
							case "9":
							case "護国神社決戦":
							case "護國神社決戦":
								SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("PvpTop");
								OnClose();
								break;
							case "10":
							case "地区ボーナス":
								SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("AreaAbilityTop");
								OnClose();
								break;
							}
						});
					}
					else
					{
						newsTitlePanel.newsDetail.LinkButton.gameObject.SetActive(false);
					}
				}
				foreach (string fileName in fileNameList)
				{
					Debug.Log(fileName);
					if (File.Exists(Platform.TemporaryPath + "/News/" + fileName))
					{
						File.Delete(Platform.TemporaryPath + "/News/" + fileName);
					}
				}
				NewsScrollView.FindChild("Message").gameObject.SetActive(false);
				NewsScrollView.FindChild("Scrollbar").gameObject.SetActive(true);
			}
			else
			{
				NewsScrollView.FindChild("Message").gameObject.SetActive(true);
				NewsScrollView.FindChild("Scrollbar").gameObject.SetActive(false);
			}
		}
		else
		{
			NewsScrollView.FindChild("Message").gameObject.SetActive(true);
			NewsScrollView.FindChild("Scrollbar").gameObject.SetActive(false);
		}
		EndUpdate();
	}

	/// <summary>
	/// Runs when a top image download ends; the row was passed in as Data. A failure only logs,
	/// leaving the image hidden.
	/// </summary>
	private void downloadTopImageEndDelegate(LoadParameter _parameter)
	{
		if (_parameter.IsFailed)
		{
			DebugViewer.LogWarning("download Failed file:" + _parameter.FileName);
			return;
		}
		string path = Platform.TemporaryPath + "/News/" + _parameter.FileName;
		bool flag = File.Exists(path);
		if (flag)
		{
			Texture2D val = new Texture2D(0, 0, TextureFormat.ETC_RGB4, false);
			val.LoadImage(Media.LoadBinary(path));
			val.Apply(true, true);
			NewsTitlePanel newsTitlePanel = _parameter.Data as NewsTitlePanel;
			newsTitlePanel.TopImage.GetComponent<Image>().sprite = Sprite.Create(val, new Rect(0f, 0f, val.width, val.height), new Vector2(0.5f, 0.5f), 1f);
			newsTitlePanel.TopImage.gameObject.SetActive(true);
			newsTitlePanel.TopImage.GetComponent<RectTransform>().sizeDelta = new Vector2(val.width, val.height);
			newsTitlePanel.layoutElement.minHeight += val.height;
		}
	}

	private void downloadBodyImageEndDelegate(LoadParameter _parameter)
	{
		if (_parameter.IsFailed)
		{
			DebugViewer.LogWarning("download Failed file:" + _parameter.FileName);
			return;
		}
		string path = Platform.TemporaryPath + "/News/" + _parameter.FileName;
		bool flag = File.Exists(path);
		if (flag)
		{
			Texture2D val = new Texture2D(0, 0, TextureFormat.ETC_RGB4, false);
			val.LoadImage(Media.LoadBinary(path));
			val.Apply(true, true);
			NewsTitlePanel newsTitlePanel = _parameter.Data as NewsTitlePanel;
			newsTitlePanel.newsDetail.BodyImage1.sprite = Sprite.Create(val, new Rect(0f, 0f, val.width, val.height), new Vector2(0.5f, 0.5f), 100f);
			newsTitlePanel.newsDetail.BodyImage1.gameObject.SetActive(true);
			newsTitlePanel.newsDetail.BodyImage1.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(val.width, val.height);
			// A body image that arrives late changes the size of the detail, so its layout is
			// marked for rebuild.
			LayoutRebuilder.MarkLayoutForRebuild(newsTitlePanel.newsDetail.Body);
		}
	}

	private void setBackButton()
	{
		GameObject val = GameObject.Find("Canvas");
		ButtonBack = (UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ButtonBack", typeof(GameObject), "NewsFrame")) as GameObject);
		ButtonBack.transform.SetParent(val.transform, false);
		Vector3 vector = ButtonBack.GetComponent<RectTransform>().anchoredPosition;
		ButtonBack.transform.localPosition -= vector;
		ButtonBack.transform.localPosition += new Vector3(40f, 40f, 0f);
		ButtonBack.name = "ButtonBack";
		ButtonBack.transform.SetParent(transform, true);
		if (CurrentMode == Mode.NewsAfterLogin)
		{
			ButtonBack.GetComponent<Button>().onClick.AddListener(delegate
			{
				SoundManager.Play("SE_SYS_NO", -1, 100, false, false);
				next();
			});
		}
		else
		{
			ButtonBack.GetComponentInParent<Button>().onClick.AddListener(delegate
			{
				SoundManager.Play("SE_SYS_MODORU", -1, 100, false, false);
				OnClose();
			});
		}
	}

	/// <summary>
	/// Listeners are removed first so a double tap cannot start the flow twice.
	/// </summary>
	private void next()
	{
		if (NextButton != null)
		{
			NextButton.GetComponent<Button>().onClick.RemoveAllListeners();
		}
		if (ButtonBack != null)
		{
			ButtonBack.GetComponent<Button>().onClick.RemoveAllListeners();
		}
		// An interrupted quest battle offers a resume. A PvP battle past its tally date is
		// dropped; event number 1 skips that date check.
		if (BattleWork.IsSaveDataExists() && QuestCache.IsStartQuest())
		{
			string text = LocalizedString.Get("interruptionReturn");
			CommonAlert.Show(text, CommonAlert.CA_YESNO, onTapReturnYes, onTapReturnNo);
		}
		else if (BattleWork.IsSaveDataExists() && PlayerParameterCache.pvpInfo.EventNo > 0 && PlayerParameterCache.pvpInfo.BattleNo > 0)
		{
			// Both buttons of the expired notice lead to onTapReturnNo, which deletes the saved
			// battle.
			if (PlayerParameterCache.pvpInfo.EventNo > 1)
			{
				PvpAsyncDetail pvpAsyncDetail = SingletonBehaviour<Master>.Instance.FindEntity<PvpAsyncEntity>().Find(PlayerParameterCache.pvpInfo.EventNo);
				if (pvpAsyncDetail != null && pvpAsyncDetail.AggregateDate <= ServerTime.GetDateTime)
				{
					string text2 = string.Format(LocalizedString.Get("interruptionExpiredPvp"), pvpAsyncDetail.Name);
					CommonAlert.Show(text2, CommonAlert.CA_OK, onTapReturnNo, onTapReturnNo);
					return;
				}
			}
			string text3 = LocalizedString.Get("interruptionReturn");
			CommonAlert.Show(text3, CommonAlert.CA_YESNO, onTapReturnYes, onTapReturnNo);
		}
		else if (BattleWork.IsSaveDataExists() && !QuestCache.IsStartQuest())
		{
			string text4 = LocalizedString.Get("interruptionExpired");
			CommonAlert.Show(text4, CommonAlert.CA_YES, onTapExpired);
		}
		else
		{
			SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Tips");
			StartCoroutine("WaitTipsClose");
		}
	}

	private IEnumerator WaitTips(UnityAction complete)
	{
		yield return null;
		GameObject tipsObject = SingletonBehaviour<PFSceneManager>.Instance.GetScene("Tips");
		if (tipsObject == null)
		{
			tipsObject = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Tips");
		}
		Tips tips = tipsObject.GetComponent<Tips>();
		while (!tips.IsClosed())
		{
			yield return null;
		}
		LoadIndicator.Instance.Show(false, false);
		complete();
	}

	/// <summary>
	/// Waits until the "crows" object is gone before opening tips; a null at the start skips the
	/// wait.
	/// </summary>
	private IEnumerator WaitTipsClose()
	{
		GameObject tipsObject = SingletonBehaviour<PFSceneManager>.Instance.GetScene("Tips");
		GameObject crows = GameObject.Find("crows");
		while (crows != null)
		{
			yield return new WaitForEndOfFrame();
		}
		yield return null;
		if (tipsObject == null)
		{
			tipsObject = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Tips");
		}
		yield return null;
		Tips tips = tipsObject.GetComponent<Tips>();
		while (!tips.IsClosed())
		{
			yield return new WaitForEndOfFrame();
		}
		LoadIndicator.Instance.Show(false, false);
		// The start area is loaded only after tips report closed.
		GameObject fieldMap = SingletonBehaviour<PFSceneManager>.Instance.LoadScene("FieldMap");
		fieldMap.GetComponent<FieldMap>().MoveRequestStartArea();
	}

	/// <summary>
	/// If the battle cannot resume, its scene is unloaded and the normal tips path is used.
	/// </summary>
	private void onTapReturnYes()
	{
		bool flag = false;
		GameObject val = null;
		val = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("BattleController");
		BattleController component = val.GetComponent<BattleController>();
		flag = true;
		if (!component.ResumeBattle())
		{
			SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("BattleController");
			flag = false;
		}
		if (!flag)
		{
			SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Tips");
			StartCoroutine("WaitTipsClose");
			return;
		}
		GameObject val3 = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Tips");
		// A quest character is shown on tips only for quest battles, not PvP.
		if (!component.IsPVP())
		{
			val3.GetComponent<Tips>().SetQuestCharacter(component.Work.GetQuestNo());
		}
	}

	private void onTapReturnNo()
	{
		BattleWork.RemoveSaveData();
		SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Tips");
		StartCoroutine("WaitTipsClose");
	}

	private void onTapExpired()
	{
		BattleWork.RemoveSaveData();
		SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Tips");
		StartCoroutine("WaitTipsClose");
	}

	public void ChangeColor()
	{
		changeColorToggle = !changeColorToggle;
		NewsScrollView.GetComponent<Mask>().showMaskGraphic = ((!changeColorToggle) ? false : true);
		Transform[] componentsInChildren = NewsScrollView.FindChild("Content").GetComponentsInChildren<Transform>();
		Transform[] array = componentsInChildren;
		foreach (Transform val in array)
		{
			if (val.name == "Space(Clone)" || val.name == "Space")
			{
				val.GetComponent<Image>().color = ((!changeColorToggle) ? Color.clear : new Color(0f, 1f, 1f));
			}
			else
			{
				if (val.name == "NewsTitle(Clone)")
				{
					continue;
				}
				if (val.name == "NewsDetail(Clone)")
				{
					val.FindChild("BodyMask").GetComponent<Mask>().showMaskGraphic = ((!changeColorToggle) ? false : true);
				}
			}
		}
	}

	public void OpenDetail(NewsDetailPanel callObject)
	{
		isCorrection = true;
		// The history is zeroed so an old run cannot end the new correction at once; a target near
		// 0 can still stop it on the first frame.
		for (int i = 0; i < arrayposY.Length; i++)
		{
			arrayposY[i] = 0f;
		}
		correctionTime = 0f;
		if (scrollRect)
		{
			// Fling velocity is cleared so the ScrollRect's inertia does not fight the position
			// forced in Update.
			scrollRect.velocity = new Vector2(0f, 0f);
		}
		if (NewsList != null)
		{
			// Only one detail stays open: every panel but the caller is closed, and the caller's
			// title becomes the scroll goal.
			foreach (NewsTitlePanel news in NewsList)
			{
				if (news.newsDetail == callObject)
				{
					goalRt = news.GetComponent<RectTransform>();
					continue;
				}
				news.newsDetail.CloseDetailSub();
			}
		}
	}

	/// <summary>
	/// Re-aims the scroll correction at the closed item's title.
	/// </summary>
	public void CloseDetail(NewsDetailPanel callObject)
	{
		isCorrection = true;
		for (int i = 0; i < arrayposY.Length; i++)
		{
			arrayposY[i] = 0f;
		}
		correctionTime = 0f;
		if (scrollRect)
		{
			scrollRect.velocity = new Vector2(0f, 0f);
		}
		if (NewsList == null)
		{
			return;
		}
		// Closing leaves the other panels as they are and only sets the scroll goal.
		foreach (NewsTitlePanel news in NewsList)
		{
			if (news.newsDetail == callObject)
			{
				goalRt = news.GetComponent<RectTransform>();
				break;
			}
		}
	}
}
