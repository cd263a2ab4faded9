/*
 * Shows a scrolling list of server notices. When an update is requested, the next Update call
 * fetches the list, rebuilds the scroll content as a title, detail and spacer row per notice, and
 * fills in text, category icons, cached or downloaded images and link buttons that open other
 * scenes. StartUpdate and EndUpdate bracket each fetch with covers and a load indicator, and
 * IsUpdateNow blocks mode changes in between. Each frame, rows outside the scroll view's rect have
 * their children hidden, and after a detail opens or closes the content is pinned to that row for
 * up to 1.5 seconds. The static OnClose fires OnCloseEvent once and unloads the frame; in
 * NewsAfterLogin mode leaving goes through next(), which offers to resume a saved battle or shows
 * tips before the field map.
 */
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

	/// <summary>
	/// Indexed by groupNo after it is clamped to at most 4, so it needs at least five sprites; only
	/// the upper bound is clamped.
	/// </summary>
	public List<Sprite> SpriteList;

	/// <summary>
	/// Filled with the name of every file in the News cache folder; names still used by a notice
	/// are removed, and whatever remains is deleted once the list is built.
	/// </summary>
	public List<string> fileNameList = new List<string>(); // フォルダに保存されている全ファイルをホールドする

	/// <summary>
	/// One title panel per notice, in response order; OpenDetail and CloseDetail search it for the
	/// row to scroll to.
	/// </summary>
	public List<NewsTitlePanel> NewsList;

	/// <summary>
	/// When true, Update hides the children of rows that fall outside the scroll view's rect.
	/// </summary>
	public bool IsHideOutsideMaskRect = true;

	private RectTransform contentRectT;

	private Rect maskRect;

	public Transform NewsScrollView;

	public PrirovelButton NextButton;

	public Text HeaderText;

	public Image ScrollViewCoverImage;

	public Image BackImage;

	/// <summary>
	/// Called only on a forced transition while in NewsAfterLogin mode.
	/// </summary>
	public FailedActionDelegate failedFunction;

	/// <summary>
	/// Static so the static OnClose can branch on it; it is shared by every instance.
	/// </summary>
	public static Mode CurrentMode;

	/// <summary>
	/// True from StartUpdate until EndUpdate; ChangeMode is ignored and the back key is not handled
	/// while it is set.
	/// </summary>
	public bool IsUpdateNow;

	/// <summary>
	/// Set by OpenDetail or CloseDetail; while true, Update keeps moving the content toward goalRt.
	/// </summary>
	private bool isCorrection;

	/// <summary>
	/// Seconds since correction began; correction stops once this passes 1.5.
	/// </summary>
	private float correctionTime;

	/// <summary>
	/// The last three target Y values, newest first; correction ends when all three lie within 1
	/// unit of the current target.
	/// </summary>
	private float[] arrayposY = new float[3];

	private UnityEngine.RectTransform contentRt;

	/// <summary>
	/// Row whose position the correction follows, set by OpenDetail or CloseDetail.
	/// </summary>
	private UnityEngine.RectTransform goalRt;

	private UnityEngine.UI.ScrollRect scrollRect;

	/// <summary>
	/// Starts true, so the first Update loads the list without any explicit request.
	/// </summary>
	public bool NeedUpdate = true;

	public delegate void FailedActionDelegate();

	public enum Mode
	{
		News = 0,
		NewsAfterLogin = 1
	}

	/// <summary>
	/// Values run from 0 to 4, the same range groupNo is clamped to before it indexes SpriteList.
	/// </summary>
	public enum NewsCategoryToSpriteIndex
	{
		Event = 0,
		Campaign = 1,
		Gacha = 2,
		Important = 3,
		Other = 4
	}

	private GameObject ButtonBack;

	/// <summary>
	/// Flipped by ChangeColor, which shows masks and tints spacers while it is true.
	/// </summary>
	private bool changeColorToggle;

	/// <summary>
	/// Recreated in Awake and cleared by OnClose, so its listeners fire at most once for each
	/// Awake.
	/// </summary>
	public static UnityEvent OnCloseEvent = null;

	public void Awake()
	{
		// The back image is optional and is looked up on the parent, not under this object.
		Transform backImageTransform = transform.transform.parent.FindChild("BackImage");
		if (backImageTransform != null)
		{
			BackImage = backImageTransform.GetComponent<Image>();
		}
		// These child paths must exist under this object, since the result is used without a null
		// check.
		HeaderText = transform.FindChild("HeaderBase/HeaderBase/TextHeader").GetComponent<Text>();
		NewsScrollView = transform.FindChild("ImageBgMask/BgBase2/BgBase1/NewsScrollView");
		ScrollViewCoverImage = transform.FindChild("ImageBgMask/BgBase2/BgBase1/Cover").GetComponent<Image>();
		NextButton = transform.FindChild("ImageBgMask/BgBase2/BgBase1/ButtonPlate/NextButton").GetComponent<PrirovelButton>();
		transform.FindChild("ImageBgMask/BgBase2/BgBase1/ButtonPlate/NextButton/Text").GetComponent<Text>().text = LocalizedString.Get("close");
		// Listeners are cleared before one is added, so running Awake again leaves a single close
		// handler.
		NextButton.gameObject.GetComponent<Button>().onClick.RemoveAllListeners();
		NextButton.gameObject.GetComponent<Button>().onClick.AddListener(delegate
		{
			SoundManager.Play("SE_SYS_NO", -1, 100, false, false);
			next();
		});
		// A fresh event replaces any listeners registered for an earlier panel.
		OnCloseEvent = new UnityEvent();
		// Found by a scene-wide path through the cloned frame; if it is missing, contentRt stays
		// null and Update skips the position correction.
		GameObject contentObject = GameObject.Find("NewsFrame(Clone)/News/ImageBgMask/BgBase2/BgBase1/NewsScrollView/Content");
		if (contentObject)
		{
			contentRt = contentObject.GetComponent<RectTransform>();
		}
		GameObject scrollViewObject = GameObject.Find("ImageBgMask/BgBase2/BgBase1/NewsScrollView");
		if (scrollViewObject)
		{
			scrollRect = scrollViewObject.GetComponent<ScrollRect>();
		}
	}

	public void Start()
	{
		// Only the plain News mode gets the floating back button.
		if (CurrentMode == Mode.News)
		{
			setBackButton();
		}
	}

	public void StartUpdate()
	{
		// The covers and indicator block input until EndUpdate removes them.
		ScrollViewCoverImage.enabled = true;
		OverallCover.Instance.Show(null);
		IsUpdateNow = true;
		LoadIndicator.Instance.Show(false, false);
	}

	public void EndUpdate(bool success = true)
	{
		// The last open date is recorded only when the fetch succeeded.
		if (success)
		{
			PlayerParameterCache.LastNewsOpenDate = ServerTime.GetDateTime;
		}
		OverallCover.Instance.Hide();
		ScrollViewCoverImage.enabled = false;
		IsUpdateNow = false;
		// After login, any Tips scene that is still open is finished here.
		if (CurrentMode == Mode.NewsAfterLogin)
		{
			GameObject scene = SingletonBehaviour<PFSceneManager>.Instance.GetScene("Tips");
			if (scene != null)
			{
				Tips tips = scene.GetComponent<Tips>();
				tips.Finish(false);
			}
		}
		LoadIndicator.Instance.Hide(false);
	}

	public void Update()
	{
		// The back key closes the panel only in News mode, and only when no fetch is running and
		// no refresh is pending.
		if (CurrentMode == Mode.News && !IsUpdateNow && !NeedUpdate && SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(gameObject))
		{
			Debug.Log("Back key pressed in News");
			if (IsUpdateNow)
			{
				EndUpdate(false);
			}
			OnClose();
		}
		// sizeDelta is added to rather than set, so each pass makes the listed rects another 100
		// units taller.
		if (NeedUpdate)
		{
			switch (CurrentMode)
			{
			case Mode.News:
				InitNewsList();
				NewsScrollView.GetComponent<RectTransform>().sizeDelta += Vector2.up * 100f;
				break;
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
			// Cleared here so the fetch runs once per RequestUpdate or ChangeMode call.
			NeedUpdate = false;
		}
		if (NewsScrollView != null && IsHideOutsideMaskRect)
		{
			contentRectT = NewsScrollView.GetComponent<ScrollRect>().content;
			maskRect = NewsScrollView.GetComponent<RectTransform>().rect;
			Vector3 contentLocalPosition = contentRectT.localPosition;
			float contentY = contentLocalPosition.y;
			Vector3 scrollViewLocalPosition = NewsScrollView.GetComponent<RectTransform>().localPosition;
			// Content's Y measured relative to the scroll view; it is used to move each row's rect
			// into the view's own space.
			float contentOffsetY = contentY - scrollViewLocalPosition.y;
			string contentName = contentRectT.name;
			string childName = string.Empty;
			foreach (Transform row in contentRectT.gameObject.transform)
			{
				// Iterating a Transform visits direct children only; a child that shares the
				// content's name is skipped.
				if (row.name == contentName)
				{
					continue;
				}
				Rect rect = row.GetComponent<RectTransform>().rect;
				Vector2 position = rect.position;
				Vector2 up = Vector2.up;
				Vector3 rowLocalPosition = row.GetComponent<RectTransform>().localPosition;
				// Example: content y 250, view y 0 and row y -300 shift the row rect by -50 before
				// it is tested against the view.
				rect.position = position + up * (contentOffsetY + rowLocalPosition.y);
				// allowInverse lets rects with negative width or height still be tested for
				// overlap.
				if (!maskRect.Overlaps(rect, true))
				{
					foreach (Transform child in row)
					{
						childName = child.name;
						// The named controls keep their GameObject active and only have Image and
						// Text disabled, so their state survives scrolling; every other child is
						// deactivated outright.
						if (childName != "OpenDetail" && childName != "CloseDetail" && childName != "LinkButton" && childName != "Label")
						{
							child.gameObject.SetActive(false);
						}
						else
						{
							if (child.GetComponent<Image>() != null)
							{
								child.gameObject.GetComponent<Image>().enabled = false;
							}
							if (child.GetComponent<Text>() != null)
							{
								child.gameObject.GetComponent<Text>().enabled = false;
							}
						}
					}
				}
				else
				{
					foreach (Transform child in row)
					{
						childName = child.name;
						if (childName != "OpenDetail" && childName != "CloseDetail" && childName != "LinkButton" && childName != "Label")
						{
							child.gameObject.SetActive(true);
						}
						else
						{
							if (child.GetComponent<Image>() != null)
							{
								child.gameObject.GetComponent<Image>().enabled = true;
							}
							if (child.GetComponent<Text>() != null)
							{
								child.gameObject.GetComponent<Text>().enabled = true;
							}
						}
					}
				}
			}
		}
		if (isCorrection)
		{
			correctionTime += Time.deltaTime;
			if (correctionTime > 1.5f)
			{
				isCorrection = false;
			}
			else if (contentRt)
			{
				// Target is the row's local Y negated, less 30, and capped at content height minus
				// 700. Example: row at -1200 gives 1170; content height 1500 caps it at 800.
				float targetY = -1f * goalRt.localPosition.y - 30f;
				if (targetY > contentRt.sizeDelta.y - 700f)
				{
					targetY = contentRt.sizeDelta.y - 700f;
				}
				// Set on every frame of the correction so the scroll and the detail's layout
				// change cannot drift the content away from the row.
				contentRt.anchoredPosition = new Vector2(contentRt.localPosition.x, targetY);
				bool settled = true;
				// The history starts at zeros, so settling normally takes three frames with the
				// same target, unless the target is within 1 of zero.
				for (int i = 0; i < arrayposY.Length; i++)
				{
					if (Mathf.Abs(targetY - arrayposY[i]) > 1f)
					{
						settled = false;
						break;
					}
				}
				if (settled)
				{
					isCorrection = false;
					return;
				}
				// Shifts the history down one slot, dropping the oldest value, before the newest
				// target is stored.
				for (int i = arrayposY.Length - 1; i > 0; i--)
				{
					arrayposY[i] = arrayposY[i - 1];
				}
				arrayposY[0] = targetY;
			}
		}
	}

	public void ChangeMode(Mode mode)
	{
		// Mode changes are dropped while a fetch runs; otherwise the reload happens on the next
		// Update.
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
	/// Static so scene code can close the panel without an instance; listeners are invoked and then
	/// removed, so a second call fires nothing.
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

	/// <summary>
	/// StartUpdate comes first; getInfoListCmdDelegate receives the response and closes the update
	/// with EndUpdate. NewsList is cleared now, but the old rows are destroyed only once a
	/// non-failed response arrives.
	/// </summary>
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

	/// <summary>
	/// Adds three objects under Content in the order title, detail, spacer, which sets the vertical
	/// layout; clicking the title toggles its detail.
	/// </summary>
	public NewsTitlePanel AddNews()
	{
		GameObject titleObject = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("NewsTitle", typeof(GameObject), "NewsFrame")) as GameObject;
		titleObject.transform.SetParent(NewsScrollView.FindChild("Content"), false);
		GameObject detailObject = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("NewsDetail", typeof(GameObject), "NewsFrame")) as GameObject;
		detailObject.transform.SetParent(NewsScrollView.FindChild("Content"), false);
		titleObject.GetComponent<Button>().onClick.AddListener(detailObject.GetComponent<NewsDetailPanel>().ToggleDetail);
		GameObject spaceObject = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("Space", typeof(GameObject), "NewsFrame")) as GameObject;
		spaceObject.transform.SetParent(NewsScrollView.FindChild("Content"), false);
		titleObject.GetComponent<NewsTitlePanel>().newsDetail = detailObject.GetComponent<NewsDetailPanel>();
		NewsList.Add(titleObject.GetComponent<NewsTitlePanel>());
		return titleObject.GetComponent<NewsTitlePanel>();
	}

	private void forceMovingDelegate()
	{
		// Forced transition: the failure callback runs in after-login mode, then the update is
		// ended and the panel closed.
		DebugViewer.LogWarning("!!! News 強制遷移発生 !!!");
		if (CurrentMode == Mode.NewsAfterLogin && failedFunction != null)
		{
			failedFunction();
		}
		EndUpdate(false);
		OnClose();
	}

	private void getInfoListCmdDelegate(RequestParameter _parameter)
	{
		// The forced-move check runs before anything else reads the response.
		if (GameRequest.AppRequestHandling.IsForceMoving(_parameter, forceMovingDelegate))
		{
			return;
		}
		// No response at all: an alert is shown, then the panel closes in News mode or continues
		// through next() after login.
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
		// On a failed request, the update is ended and Tips finished before the retry or error
		// alert; declining or dismissing it after login goes back to the Title scene.
		if (_parameter.IsFailed)
		{
			DebugViewer.LogWarning(_parameter.ResponseText);
			EndUpdate(false);
			GameObject scene = SingletonBehaviour<PFSceneManager>.Instance.GetScene("Tips");
			if (scene != null)
			{
				scene.GetComponent<Tips>().Finish(false);
			}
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
		// Destroy is deferred to the end of the frame, so DetachChildren is what takes the old
		// rows off Content right away, before new ones are added.
		foreach (Transform row in NewsScrollView.FindChild("Content"))
		{
			UnityEngine.Object.Destroy(row.gameObject);
		}
		NewsScrollView.FindChild("Content").DetachChildren();
		// A leading spacer is added; News mode gets two.
		GameObject spaceObject = UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("Space", typeof(GameObject), "NewsFrame")) as GameObject;
		spaceObject.transform.SetParent(NewsScrollView.FindChild("Content"), false);
		if (CurrentMode == Mode.News)
		{
			spaceObject = (UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("Space", typeof(GameObject), "NewsFrame")) as GameObject);
			spaceObject.transform.SetParent(NewsScrollView.FindChild("Content"), false);
		}
		Hashtable response = _parameter.Response;
		// A missing body shows the same alert as a missing response, but calls EndUpdate with
		// success, so the open date is still recorded.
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
			// The cache folder is created if needed, and every file already in it becomes a
			// candidate for deletion.
			string newsFolder = Platform.TemporaryPath + "/News";
			if (!Directory.Exists(newsFolder))
			{
				Directory.CreateDirectory(newsFolder);
			}
			string[] files = Directory.GetFiles(newsFolder, "*", SearchOption.AllDirectories);
			foreach (string filePath in files)
			{
				Debug.Log(filePath);
				fileNameList.Add(Path.GetFileName(filePath));
			}
			IList results = response["result"] as IList;
			if (results != null)
			{
				// Each element must be a Dictionary<string, object>; the foreach casts it.
				foreach (Dictionary<string, object> notice in results)
				{
					int groupNo = JsonUtil.getIntValue(notice, "groupNo");
					string topImageUrl = JsonUtil.getStringValue(notice, "topImage");
					string bodyImageUrl = JsonUtil.getStringValue(notice, "bodyImage");
					if (groupNo > 4)
					{
						groupNo = 4;
					}
					NewsTitlePanel newsTitlePanel = AddNews();
					newsTitlePanel.NoticeText.text = JsonUtil.getStringValue(notice, "title");
					string limitDateText = JsonUtil.getStringValue(notice, "limitDate");
					// An empty limit date leaves the limit text blank.
					if (limitDateText != string.Empty)
					{
						DateTime limitDate = DateTime.Parse(limitDateText);
						newsTitlePanel.LimitText.text = PRIROVEL.Utility.Text.GetTimeText(limitDate);
					}
					else
					{
						newsTitlePanel.LimitText.text = string.Empty;
					}
					string lastUpdateText = JsonUtil.getStringValue(notice, "lastUpdate");
					if (lastUpdateText != string.Empty)
					{
						DateTime lastUpdate = DateTime.Parse(lastUpdateText);
						// The format pattern's literal characters are kept and the date parts are
						// filled in with invariant culture.
						newsTitlePanel.UpdateDate.text = lastUpdate.ToString("更新日: MM月dd日 HH:mm", DateTimeFormatInfo.InvariantInfo);
						TimeSpan sinceUpdate = ServerTime.GetDateTime - lastUpdate;
						// The new marker is hidden once 78 hours have passed since the update,
						// measured by server time. Example: updated 80 hours ago, hidden; updated
						// 10 hours ago, shown.
						if (sinceUpdate.TotalHours >= 78.0)
						{
							newsTitlePanel.NewImage.enabled = false;
						}
					}
					else
					{
						newsTitlePanel.UpdateDate.text = string.Empty;
					}
					newsTitlePanel.newsDetail.BodyText1.text = JsonUtil.getStringValue(notice, "bodyTopTxt");
					newsTitlePanel.newsDetail.BodyText2.text = JsonUtil.getStringValue(notice, "bodyBottomTxt");
					newsTitlePanel.HeadImage.GetComponent<Image>().sprite = SpriteList[groupNo];
					// A top image already in the cache is loaded at once; otherwise it is
					// downloaded and downloadTopImageEndDelegate applies it later.
					if (topImageUrl != string.Empty)
					{
						RawFileInfo topImageInfo = new RawFileInfo();
						topImageInfo.FileType = typeof(UnityEngine.Object).ToString();
						topImageInfo.DownloadPath = string.Empty;
						topImageInfo.SavePath = "News";
						topImageInfo.Name = Path.GetFileNameWithoutExtension(topImageUrl);
						topImageInfo.Extension = Path.GetExtension(topImageUrl);
						string topImageCachePath = Platform.TemporaryPath + "/" + topImageInfo.SavePath + "/" + topImageInfo.Name + topImageInfo.Extension;
						if (File.Exists(topImageCachePath))
						{
							// Texture format is ETC_RGB4 and the size is 0 by 0;
							// LoadImage resizes it to the image.
							Texture2D topTexture = new Texture2D(0, 0, TextureFormat.ETC_RGB4, false);
							topTexture.LoadImage(Media.LoadBinary(topImageCachePath));
							topTexture.Apply(true, true);
							// Pixels per unit is 1 for the top image and 100 for the body image.
							newsTitlePanel.TopImage.GetComponent<Image>().sprite = Sprite.Create(topTexture, new Rect(0f, 0f, topTexture.width, topTexture.height), new Vector2(0.5f, 0.5f), 1f);
							newsTitlePanel.TopImage.gameObject.SetActive(true);
							newsTitlePanel.TopImage.GetComponent<RectTransform>().sizeDelta = new Vector2(topTexture.width, topTexture.height);
							// minHeight grows by the image height so the layout gives the title
							// row room for it.
							newsTitlePanel.layoutElement.minHeight += topTexture.height;
						}
						else
						{
							// The folder is the URL minus the last separator and file name; for
							// example, "a/b/c.png" gives "a/b".
							string topImageFolder = topImageUrl.Substring(0, topImageUrl.Length - Path.GetFileName(topImageUrl).Length - 1);
							SingletonBehaviour<RawFileLoader>.Instance.LoadAsync(topImageFolder, Path.GetFileName(topImageUrl), typeof(UnityEngine.Object), LoadType.DownloadOnly, topImageInfo, downloadTopImageEndDelegate, newsTitlePanel);
						}
						// Removed whether the file was cached or is being downloaded, so the
						// cleanup below keeps it.
						fileNameList.Remove(topImageInfo.Name + topImageInfo.Extension);
					}
					if (bodyImageUrl != string.Empty)
					{
						RawFileInfo bodyImageInfo = new RawFileInfo();
						bodyImageInfo.FileType = typeof(UnityEngine.Object).ToString();
						bodyImageInfo.DownloadPath = string.Empty;
						bodyImageInfo.SavePath = "News";
						bodyImageInfo.Name = Path.GetFileNameWithoutExtension(bodyImageUrl);
						bodyImageInfo.Extension = Path.GetExtension(bodyImageUrl);
						string bodyImageCachePath = Platform.TemporaryPath + "/" + bodyImageInfo.SavePath + "/" + bodyImageInfo.Name + bodyImageInfo.Extension;
						Debug.Log(bodyImageCachePath);
						if (File.Exists(bodyImageCachePath))
						{
							Texture2D bodyTexture = new Texture2D(0, 0, TextureFormat.ETC_RGB4, false);
							bodyTexture.LoadImage(Media.LoadBinary(bodyImageCachePath));
							bodyTexture.Apply(true, true);
							newsTitlePanel.newsDetail.BodyImage1.sprite = Sprite.Create(bodyTexture, new Rect(0f, 0f, bodyTexture.width, bodyTexture.height), new Vector2(0.5f, 0.5f), 100f);
							newsTitlePanel.newsDetail.BodyImage1.gameObject.SetActive(true);
							newsTitlePanel.newsDetail.BodyImage1.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(bodyTexture.width, bodyTexture.height);
						}
						else
						{
							string bodyImageFolder = bodyImageUrl.Substring(0, bodyImageUrl.Length - Path.GetFileName(bodyImageUrl).Length - 1);
							SingletonBehaviour<RawFileLoader>.Instance.LoadAsync(bodyImageFolder, Path.GetFileName(bodyImageUrl), typeof(UnityEngine.Object), LoadType.DownloadOnly, bodyImageInfo, downloadBodyImageEndDelegate, newsTitlePanel);
						}
						fileNameList.Remove(bodyImageInfo.Name + bodyImageInfo.Extension);
					}
					// After login, link buttons are hidden and the link setup is skipped.
					if (CurrentMode == Mode.NewsAfterLogin)
					{
						newsTitlePanel.newsDetail.LinkButton.gameObject.SetActive(false);
						continue;
					}
					newsTitlePanel.newsDetail.LinkButton.gameObject.SetActive(true);
					string link = JsonUtil.getStringValue(notice, "link");
					int episodeNo = JsonUtil.getIntValue(notice, "episodeNo");
					// Each link is matched by its numeric code or by its label; the button text
					// starts as the link value plus a suffix and most cases overwrite it.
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
							// A quest link stays visible unless the first quest for the episode is
							// not yet open.
							List<QuestDetail> quests = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().FindCollection("episodeNo == " + episodeNo);
							if (quests != null && quests.Count > 0)
							{
								int questNo = quests[0].QuestNo;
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
							// The event link is hidden when a special entry starts at this
							// episode.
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
							// This link is shown only while the PvP quest is open.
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
						// link and episodeNo are declared inside the loop, so each button's
						// closure keeps its own notice's values.
						newsTitlePanel.newsDetail.LinkButton.GetComponent<Button>().onClick.AddListener(delegate
						{
							SoundManager.Play("SE_SYS_TOUCH", -1, 100, false, false);
							switch (link)
							{
							case "1":
							case "2":
							case "イベント":
							case "クエスト":
							{
								List<SpecialDetail> specials = SingletonBehaviour<Master>.Instance.FindEntity<SpecialEntity>().FindCollection("startEpisodeNo == " + episodeNo);
								List<QuestDetail> quests = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().FindCollection("episodeNo == " + episodeNo);
								// A special entry takes priority: the field map moves to its area
								// and start building, with the first quest number or 0.
								if (specials != null && specials.Count > 0)
								{
									OnClose();
									GameObject fieldMap = SingletonBehaviour<PFSceneManager>.Instance.GetScene("FieldMap");
									if (fieldMap == null)
									{
										fieldMap = SingletonBehaviour<PFSceneManager>.Instance.LoadScene("FieldMap");
									}
									if (quests != null && quests.Count > 0)
									{
										fieldMap.GetComponent<FieldMap>().MoveRequest(specials[0].AppearAreaNo, specials[0].StartLocationBldgNo, quests[0].QuestNo);
									}
									else
									{
										fieldMap.GetComponent<FieldMap>().MoveRequest(specials[0].AppearAreaNo, specials[0].StartLocationBldgNo, 0);
									}
								}
								else
								{
									// Without a special, the quest must exist, be open and have a
									// location with a detail entry; otherwise the tap does
									// nothing.
									if (quests == null || quests.Count <= 0)
									{
										break;
									}
									int questNo = quests[0].QuestNo;
									DebugViewer.Log(questNo);
									if (!QuestCache.IsOpenQuest(questNo))
									{
										break;
									}
									List<QuestLocationDetail> questLocations = SingletonBehaviour<Master>.Instance.FindEntity<QuestLocationEntity>().FindCollection("questNo == " + questNo);
									if (questLocations != null && questLocations.Count > 0)
									{
										LocationDetail locationDetail = SingletonBehaviour<Master>.Instance.FindEntity<LocationEntity>().Find(questLocations[0].LocationNo);
										if (locationDetail != null)
										{
											OnClose();
											GameObject fieldMap = SingletonBehaviour<PFSceneManager>.Instance.GetScene("FieldMap");
											if (fieldMap == null)
											{
												fieldMap = SingletonBehaviour<PFSceneManager>.Instance.LoadScene("FieldMap");
											}
											fieldMap.GetComponent<FieldMap>().MoveRequest(locationDetail.AreaNo, locationDetail.LocationNo, questNo);
										}
									}
								}
								break;
							}
							case "3":
							case "メンツ強化":
								// The target scene loads additively before the news frame is
								// unloaded.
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
				// Any cached file no notice referenced is deleted.
				foreach (string fileName in fileNameList)
				{
					Debug.Log(fileName);
					if (File.Exists(Platform.TemporaryPath + "/News/" + fileName))
					{
						File.Delete(Platform.TemporaryPath + "/News/" + fileName);
					}
				}
				// The empty-list message and the scrollbar are shown in turn, depending on whether
				// a result list came back.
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
		// The update ends here even while image downloads are still pending; their callbacks fill
		// the panels afterwards.
		EndUpdate();
	}

	/// <summary>
	/// Reads the downloaded file from the News cache; Data is the panel that was passed to
	/// LoadAsync.
	/// </summary>
	private void downloadTopImageEndDelegate(LoadParameter _parameter)
	{
		if (_parameter.IsFailed)
		{
			DebugViewer.LogWarning("download Failed file:" + _parameter.FileName);
			return;
		}
		string path = Platform.TemporaryPath + "/News/" + _parameter.FileName;
		if (File.Exists(path))
		{
			Texture2D texture = new Texture2D(0, 0, TextureFormat.ETC_RGB4, false);
			texture.LoadImage(Media.LoadBinary(path));
			texture.Apply(true, true);
			NewsTitlePanel newsTitlePanel = _parameter.Data as NewsTitlePanel;
			newsTitlePanel.TopImage.GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 1f);
			newsTitlePanel.TopImage.gameObject.SetActive(true);
			newsTitlePanel.TopImage.GetComponent<RectTransform>().sizeDelta = new Vector2(texture.width, texture.height);
			// As for a cached image, the title row's minimum height grows by the image height.
			newsTitlePanel.layoutElement.minHeight += texture.height;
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
		if (File.Exists(path))
		{
			Texture2D texture = new Texture2D(0, 0, TextureFormat.ETC_RGB4, false);
			texture.LoadImage(Media.LoadBinary(path));
			texture.Apply(true, true);
			NewsTitlePanel newsTitlePanel = _parameter.Data as NewsTitlePanel;
			newsTitlePanel.newsDetail.BodyImage1.sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f, 0.5f), 100f);
			newsTitlePanel.newsDetail.BodyImage1.gameObject.SetActive(true);
			newsTitlePanel.newsDetail.BodyImage1.gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(texture.width, texture.height);
			// The body image only sets a size, so the detail body's layout is marked for rebuild
			// to pick it up.
			LayoutRebuilder.MarkLayoutForRebuild(newsTitlePanel.newsDetail.Body);
		}
	}

	private void setBackButton()
	{
		GameObject canvas = GameObject.Find("Canvas");
		ButtonBack = (UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("ButtonBack", typeof(GameObject), "NewsFrame")) as GameObject);
		ButtonBack.transform.SetParent(canvas.transform, false);
		// The button is placed on the canvas first, then its anchored offset is undone and (40,
		// 40) added. Example: anchored (100, 50) moves the local position by (-60, -10).
		Vector3 anchoredPosition = ButtonBack.GetComponent<RectTransform>().anchoredPosition;
		ButtonBack.transform.localPosition -= anchoredPosition;
		ButtonBack.transform.localPosition += new Vector3(40f, 40f, 0f);
		ButtonBack.name = "ButtonBack";
		// Reparenting with world position kept holds the button where it was placed on the canvas.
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

	private void next()
	{
		if (NextButton != null)
		{
			// Listeners are removed first, so repeated taps cannot start the flow twice.
			NextButton.GetComponent<Button>().onClick.RemoveAllListeners();
		}
		if (ButtonBack != null)
		{
			ButtonBack.GetComponent<Button>().onClick.RemoveAllListeners();
		}
		// A saved battle with a started quest asks about resuming; a PvP save does the same unless
		// its event has already been aggregated; a save without a started quest is treated as
		// expired; with no save, Tips is shown and then the field map.
		if (BattleWork.IsSaveDataExists() && QuestCache.IsStartQuest())
		{
			string message = LocalizedString.Get("interruptionReturn");
			CommonAlert.Show(message, CommonAlert.CA_YESNO, onTapReturnYes, onTapReturnNo);
		}
		else if (BattleWork.IsSaveDataExists() && PlayerParameterCache.pvpInfo.EventNo > 0 && PlayerParameterCache.pvpInfo.BattleNo > 0)
		{
			if (PlayerParameterCache.pvpInfo.EventNo > 1)
			{
				PvpAsyncDetail pvpAsyncDetail = SingletonBehaviour<Master>.Instance.FindEntity<PvpAsyncEntity>().Find(PlayerParameterCache.pvpInfo.EventNo);
				if (pvpAsyncDetail != null && pvpAsyncDetail.AggregateDate <= ServerTime.GetDateTime)
				{
					string expiredMessage = string.Format(LocalizedString.Get("interruptionExpiredPvp"), pvpAsyncDetail.Name);
					// Both callbacks discard the save, so the expired PvP battle cannot be
					// resumed.
					CommonAlert.Show(expiredMessage, CommonAlert.CA_OK, onTapReturnNo, onTapReturnNo);
					return;
				}
			}
			string message = LocalizedString.Get("interruptionReturn");
			CommonAlert.Show(message, CommonAlert.CA_YESNO, onTapReturnYes, onTapReturnNo);
		}
		else if (BattleWork.IsSaveDataExists() && !QuestCache.IsStartQuest())
		{
			string message = LocalizedString.Get("interruptionExpired");
			CommonAlert.Show(message, CommonAlert.CA_YES, onTapExpired);
		}
		else
		{
			SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Tips");
			StartCoroutine("WaitTipsClose");
		}
	}

	/// <summary>
	/// Waits one frame, loads Tips if it is missing, polls until it closes, then shows the
	/// indicator and runs the callback.
	/// </summary>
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

	private IEnumerator WaitTipsClose()
	{
		GameObject tipsObject = SingletonBehaviour<PFSceneManager>.Instance.GetScene("Tips");
		// The reference is taken once; Unity's null check turns true when that object is
		// destroyed, which ends the wait.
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
		// After Tips closes, the field map loads and moves to the start area.
		GameObject fieldMap = SingletonBehaviour<PFSceneManager>.Instance.LoadScene("FieldMap");
		fieldMap.GetComponent<FieldMap>().MoveRequestStartArea();
	}

	private void onTapReturnYes()
	{
		bool resumed = false;
		GameObject battleControllerObject = null;
		// The battle scene is loaded first, then resumed; if resuming fails it is unloaded and the
		// usual Tips path runs instead.
		battleControllerObject = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("BattleController");
		BattleController battleController = battleControllerObject.GetComponent<BattleController>();
		resumed = true;
		if (!battleController.ResumeBattle())
		{
			SingletonBehaviour<PFSceneManager>.Instance.UnloadScene("BattleController");
			resumed = false;
		}
		if (!resumed)
		{
			SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Tips");
			StartCoroutine("WaitTipsClose");
			return;
		}
		// When the battle resumes, Tips is shown over it, with the quest's character for non-PvP
		// battles.
		GameObject tipsObject = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive("Tips");
		if (!battleController.IsPVP())
		{
			tipsObject.GetComponent<Tips>().SetQuestCharacter(battleController.Work.GetQuestNo());
		}
	}

	private void onTapReturnNo()
	{
		// The save data is discarded before Tips and the field map.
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
		// Turning the toggle on shows the mask graphics and tints spacers cyan; turning it off
		// clears them.
		NewsScrollView.GetComponent<Mask>().showMaskGraphic = ((!changeColorToggle) ? false : true);
		// GetComponentsInChildren includes Content itself and every descendant, not just the
		// direct rows.
		Transform[] componentsInChildren = NewsScrollView.FindChild("Content").GetComponentsInChildren<Transform>();
		foreach (Transform child in componentsInChildren)
		{
			if (child.name == "Space(Clone)" || child.name == "Space")
			{
				child.GetComponent<Image>().color = ((!changeColorToggle) ? Color.clear : new Color(0f, 1f, 1f));
			}
			else
			{
				if (child.name == "NewsTitle(Clone)")
				{
					continue;
				}
				if (child.name == "NewsDetail(Clone)")
				{
					child.FindChild("BodyMask").GetComponent<Mask>().showMaskGraphic = ((!changeColorToggle) ? false : true);
				}
			}
		}
	}

	public void OpenDetail(NewsDetailPanel callObject)
	{
		// The target history is zeroed and scroll velocity stopped, so the correction starts
		// without inertia from the drag.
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
		if (NewsList != null)
		{
			foreach (NewsTitlePanel news in NewsList)
			{
				if (news.newsDetail == callObject)
				{
					goalRt = news.GetComponent<RectTransform>();
					continue;
				}
				// Every other detail is closed, so only one stays open.
				news.newsDetail.CloseDetailSub();
			}
		}
	}

	public void CloseDetail(NewsDetailPanel callObject)
	{
		// Same setup as OpenDetail, but the other details are left alone and the search stops at
		// the first match.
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
