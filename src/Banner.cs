/*
 * Runs a sliding carousel of time-limited banners on a Unity UI. Start keeps the master entries
 * whose begin and end times contain the server time, sorts them by order and binds the first two
 * to two reusable image objects. Update then slides the visible object by drag or by an idle
 * timer, keeps the other object one banner width beside it and loads it with the neighbouring
 * entry. Dot icons mark the current entry. A tap on a nearly centred banner opens its URL or loads
 * its scene. TouchFunc only records drag state and the offset, and Update does all snapping and
 * swapping.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using PRIROVEL;
using PRIROVEL.Engine;
using PRIROVEL.Utility;
public class Banner : MonoBehaviour {
	/// <summary>
	/// One active master entry, copied in Start; Order is the sort key and the dates drive the
	/// limit and new labels.
	/// </summary>
	private class bannerData
	{
		// 並びの位置.
		int m_order = 0;

		// Banner名.
		string m_texName;

		// 遷移するScene名.
		string m_moveScene;

		// 遷移するURL.
		string m_moveUrl;

		// 情報.
		string m_info;

		System.DateTime m_beginDate;
		System.DateTime m_endDate;


		public int Order { get { return m_order; } set { m_order = value; } }

		public string TexName
		{
			get { return m_texName; }
			set { m_texName = value; }
		}

		public string MoveScene
		{
			get { return m_moveScene; }
			set { m_moveScene = value; }
		}

		public string MoveUrl
		{
			get { return m_moveUrl; }
			set { m_moveUrl = value; }
		}

		public string Info
		{
			get { return m_info; }
			set { m_info = value; }
		}

		public System.DateTime BeginDate{ get { return m_beginDate; } set{ m_beginDate = value; } }
		public System.DateTime EndDate{ get { return m_endDate; } set{ m_endDate = value; } }
	}

	/// <summary>
	/// Wraps one of the two on-screen images. m_position is the local position captured in Create
	/// and m_addX the horizontal offset from it; every move method ends in SetAddX, so the
	/// transform stays at base plus offset.
	/// </summary>
	private class bannerObject
	{
		// Banner.
		GameObject m_obj;

		// Touch用フラグ.
		bool m_isTouch = false;

		// 遷移するScene名.
		string m_moveSceneText;

		// 遷移するURL.
		string m_moveUrlText;

		// bannerDataのindex.
		int m_dataIndex = 0;

		Vector3 m_position;

		float m_addX;

		/// <summary>
		/// Set by Update while a slide is committed, so UndoX does not pull the banner back
		/// mid-slide.
		/// </summary>
		bool m_isMoveFlg = false;

		/// <summary>
		/// Set while a drag is active or has left an offset; it makes UndoX faster and enables the
		/// 75% commit thresholds in Update.
		/// </summary>
		bool m_isTouchFlg = false;

		public bool IsTouch { get { return m_isTouch; } set { m_isTouch = value; } }

		public string MoveSceneText
		{
			get { return m_moveSceneText; }
			set { m_moveSceneText = value; }
		}

		public string MoveUrlText
		{
			get { return m_moveUrlText; }
			set { m_moveUrlText = value; }
		}

		public int DataIndex { get { return m_dataIndex; } set { m_dataIndex = value; } }

		public bool IsMoveFlg { get { return m_isMoveFlg; } set { m_isMoveFlg = value; } }

		public bool IsTouchFlg { get { return m_isTouchFlg; } set { m_isTouchFlg = value; } }

		public float GetAddX() { return m_addX; }

		public void Create(int index, GameObject obj)
		{
			m_dataIndex = index;
			m_obj = obj;
			m_position = obj.transform.localPosition;
		}

		/// <summary>
		/// The object stays hidden until the sprite callback shows it. The click listener only
		/// raises IsTouch, which Update reads and clears.
		/// </summary>
		public void TexSet(string texName, string moveSceneText, string moveUrlText)
		{
			MoveSceneText = moveSceneText;
			MoveUrlText = moveUrlText;
			m_obj.SetActive(false);
			ResourceManager.Instance.LoadAsync(texName, typeof(Sprite), FieldMap.ResourcesTagName, LoadEndDelegateSprite, m_obj);
			m_obj.GetComponent<UnityEngine.UI.Button>().onClick.AddListener(() =>
			{
				IsTouch = true;
			});
		}

		// Sprite取得完了通知.
		private void LoadEndDelegateSprite(LoadParameter p)
		{
			// If the load fails, or the result is not a Sprite, or Data is not a GameObject, the
			// object stays hidden.
			if (!p.IsFailed)
			{
				Sprite sprite = p.ResultObject as Sprite;
				if (sprite == null)
				{
					return;
				}
				GameObject obj = p.Data as GameObject;
				if (obj == null)
				{
					return;
				}
				obj.GetComponent<UnityEngine.UI.Image>().sprite = sprite;

				obj.SetActive(true);
			}
		}

		public void SetAddX(float x)
		{
			Vector3 temp = m_obj.transform.localPosition;
			m_addX = x;
			temp.x = m_position.x + GetAddX();
			m_obj.transform.localPosition = temp;
		}

		/// <summary>
		/// Eases the offset toward zero at 100 units/s, or 1000 while IsTouchFlg is set, and clamps
		/// so it never crosses zero. For example, 30 with touch at deltaTime 0.016 gives 14, then
		/// -2, which is clamped to 0.
		/// </summary>
		public void UndoX()
		{
			if(IsMoveFlg)
			{
				return;
			}
			float speed = 100.0f;
			if(IsTouchFlg)
			{
				speed = 1000f;
			}
			if(m_addX > 0f)
			{
				m_addX = m_addX - (speed * Time.deltaTime);
				if(m_addX < 0)
				{
					m_addX = 0f;
				}
			}
			else if(m_addX < 0f )
			{
				m_addX = m_addX + (speed * Time.deltaTime);
				if(m_addX > 0)
				{
					m_addX = 0f;
				}
			}
			SetAddX(m_addX);
		}

		/// <summary>
		/// Pushes the offset away from zero toward lastX at 1000 units/s and clamps there. The
		/// direction comes from the offset's sign, and zero counts as leftward. For example, -250
		/// toward -256 at 0.016 gives -266, clamped to -256.
		/// </summary>
		public void NextX(float lastX)
		{
			float speed = 1000f;
			if(m_addX > 0f)
			{
				m_addX = m_addX + (speed * Time.deltaTime);
				if(m_addX > lastX)
				{
					m_addX = lastX;
				}
			}
			else
			{
				m_addX = m_addX - (speed * Time.deltaTime);
				if(m_addX < lastX)
				{
					m_addX = lastX;
				}
			}
			SetAddX(m_addX);
		}

		/// <summary>
		/// Like NextX, but an offset of exactly zero is left unmoved.
		/// </summary>
		public void AutoX(float lastX)
		{
			float speed = 1000f;
			if(m_addX > 0f)
			{
				m_addX = m_addX + (speed * Time.deltaTime);
				if(m_addX > lastX)
				{
					m_addX = lastX;
				}
			}
			else if(m_addX < 0f)
			{
				m_addX = m_addX - (speed * Time.deltaTime);
				if(m_addX < lastX)
				{
					m_addX = lastX;
				}
			}
			SetAddX(m_addX);
		}
	}

	/// <summary>
	/// One slide distance; the neighbour object is kept at plus or minus this from the selected
	/// one.
	/// </summary>
	private const float BannerWidth = 256.0f;

	/// <summary>
	/// Seconds without a drag before an automatic leftward slide starts.
	/// </summary>
	const float changeTime = 5.0f;

	// Banner情報リスト.
	List<bannerObject> m_bannerObjList;

	// Banner起動情報リスト.
	List<bannerData> m_bannerDataList;

	TouchHandler m_touch;

	bool m_isTouchBegan;

	/// <summary>
	/// Index (0 or 1) of the visible object in m_bannerObjList; the other object is nextIndex in
	/// Update.
	/// </summary>
	int m_selectObjIndex;

	Vector3 m_touchBeganPos;

	GameObject m_touchImage;
	GameObject m_limitText;
	GameObject m_newText;


	// Timer
	float m_timer;

	bool m_isAutoFlg;

	/// <summary>
	/// Icon j stands for data index Count-1-j and sits 15 units further left per step, so the icons
	/// read left to right in data order.
	/// </summary>
	List<GameObject> m_iconObjList; 

	// 初期化.
	void Start()
	{
		m_bannerDataList = new List<bannerData>();
		m_bannerObjList = new List<bannerObject>();
		m_iconObjList = new List<GameObject> ();
		m_selectObjIndex = 0;
		m_touchImage = gameObject.transform.FindChild("TouchImage").gameObject;
		m_limitText = gameObject.transform.FindChild ("LimitText").gameObject;
		m_newText = gameObject.transform.FindChild ("NewText").gameObject;
		m_timer = 0f;
		m_isAutoFlg = false;

		m_touch = new TouchHandler();
		m_touch.Init();
		// The touch area is the whole screen; TouchImage.CheackTouch in TouchFunc narrows it to
		// the banner.
		UnityEngine.Rect touchRect = new UnityEngine.Rect(0.0f, 0.0f, Screen.width, Screen.height);
		m_touch.AddRect(ref touchRect, TouchFunc);

		{
			System.DateTime now = ServerTime.GetDateTime;
			List<BannerDetail> detailList = SingletonBehaviour<Master>.Instance.FindEntity<BannerEntity>().FindCollection("bannerNo > 0");
			foreach(BannerDetail detail in detailList)
			{
				System.TimeSpan span = now - detail.BeginDate;
				System.TimeSpan span2 = detail.EndDate - now;
				// Both bounds are inclusive: an entry is kept only when BeginDate <= now <=
				// EndDate.
				if (span.TotalSeconds >= 0 && 0 <= span2.TotalSeconds)
				{
					bannerData data = new bannerData();
					data.Order = detail.OrderNo;
					data.TexName = detail.ImageName;
					data.BeginDate = detail.BeginDate;
					data.EndDate = detail.EndDate;
					data.MoveScene = detail.MoveScene;
					data.MoveUrl =detail.MoveUrl;
					data.Info =detail.Info;
					m_bannerDataList.Add(data);
				}
			}
		}
		// Ascending by OrderNo, which fixes data indices for both the sliding and the icons.
		m_bannerDataList.Sort((bannerData a, bannerData b) =>
			{
				return a.Order - b.Order;
			}
		);

		// Object i first shows entry i when it exists, so the second object starts loaded with the
		// next entry.
		for (int i = 0; i < 2; ++i)
		{
			bannerObject bannerObj = new bannerObject();
			GameObject ImageObj = gameObject.transform.FindChild("MaskImage/BannerImage" + (i + 1).ToString()).gameObject;

			bannerObj.Create(i, ImageObj);
			if(i <= m_bannerDataList.Count - 1)
			{
				bannerObj.TexSet(m_bannerDataList[i].TexName, m_bannerDataList[i].MoveScene, m_bannerDataList[i].MoveUrl);
			}
			m_bannerObjList.Add(bannerObj);
		}
		// With fewer than two entries the second image is hidden and Update never slides.
		if(m_bannerDataList.Count <= 1)
		{
			GameObject img = gameObject.transform.FindChild("MaskImage/BannerImage2").gameObject;
			img.SetActive(false);
		}

		int xOffset = 0;
		if(m_bannerDataList.Count > 1)
		{
			for(var i=0;i<m_bannerDataList.Count;i++)
			{
				GameObject iconObj = (GameObject)Instantiate (ResourceManager.Instance.Load("BannerIconImage", typeof(GameObject), "BannerIconImage"));
				GameObject imageBase = gameObject.transform.FindChild ("IconImageBase").gameObject;
				iconObj.transform.SetParent(imageBase.transform);
				iconObj.GetComponent<RectTransform>().anchoredPosition = new Vector2(-xOffset * 15 , 0.0f);

				m_iconObjList.Add (iconObj);
				xOffset++;
			}
			if(m_iconObjList.Count > 0)
			{
				// The last icon maps to data index 0, the entry shown first, so it starts
				// highlighted.
				GameObject iconObj = m_iconObjList[m_bannerDataList.Count - 1]; 
				ResourceManager.Instance.LoadAllAsync("FieldMapUIAtlas", "ui_home_banner_list_on", typeof(Sprite), FieldMap.ResourcesTagName, LoadIconSprite,iconObj);
			}
		}

		// With no active entries the whole banner is disabled.
		if(m_bannerDataList.Count <= 0)
		{
			gameObject.SetActive (false);
		}
	}

	// Sprite取得完了通知.
	public void LoadIconSprite(LoadParameter p)
	{
		// The icon is resized to the sprite's own rect, so the on and off sprites may differ in
		// size.
		if (!p.IsFailed)
		{
			Sprite sprite = p.ResultObject as Sprite;
			if (sprite == null)
			{
				return;
			}
			GameObject obj = p.Data as GameObject;
			if (obj == null)
			{
				return;
			}
			obj.GetComponent<UnityEngine.UI.Image>().sprite = sprite;
			float width = (float)sprite.rect.width;
            float height = (float)sprite.rect.height;
			obj.GetComponent<RectTransform>().sizeDelta = new Vector2(width, height);
            obj.SetActive(true);
		}
	}

	private void setLimitTime()
	{
		// NewText shows when BeginDate minus now has zero whole days. Days truncates toward zero,
		// so this holds for the first 24 hours after the start: 10 hours ago gives Days 0 (shown),
		// and 30 hours ago gives -1 (hidden).
		int index = m_bannerObjList[m_selectObjIndex].DataIndex;
		if(index >= m_bannerDataList.Count)
		{
			return;
		}
		bannerData data = m_bannerDataList [index];
		System.DateTime open = data.BeginDate;


		m_limitText.GetComponent<UnityEngine.UI.Text>().text = Text.GetTimeText(data.EndDate);

		System.DateTime now = ServerTime.GetDateTime;
		System.TimeSpan span = open - now;
		int day = span.Days;
		if(day == 0)
		{
			m_newText.SetActive (true);
		}
		else
		{
			m_newText.SetActive (false);
		}
	}

	//アイコンインスタンスの参照している先のデータを更新.
	private void ChangeDataIndex()
	{
		// lastIndex counts down while the icons are walked, so icon j matches data index
		// Count-1-j. With 3 entries and index 0, icon 2 gets the on sprite and icons 0 and 1 the
		// off sprite.
		int index = m_bannerObjList[m_selectObjIndex].DataIndex;
		if(index >= m_bannerDataList.Count)
		{
			return;
		}
		int lastIndex = m_bannerDataList.Count - 1;
		foreach(var obj in m_iconObjList)
		{
			if(lastIndex == index)
			{
				ResourceManager.Instance.LoadAllAsync("FieldMapUIAtlas", "ui_home_banner_list_on", typeof(Sprite), FieldMap.ResourcesTagName, LoadIconSprite, obj);
			}
			else
			{
				ResourceManager.Instance.LoadAllAsync("FieldMapUIAtlas", "ui_home_banner_list_off", typeof(Sprite), FieldMap.ResourcesTagName, LoadIconSprite, obj);
			}
			lastIndex--;
		}
	}

	void Update()
	{
		setLimitTime();

		if(m_bannerDataList.Count <= 0)
		{
			return;
		}

		// While map touch is stopped, input, the timer and slide progress all pause.
		if (MapTouchAgent.Instance.IsStop())
		{
			return;
		}

		m_touch.Update();

		m_timer = m_timer + Time.deltaTime;

		// 自動スクロール.
		if(m_isAutoFlg == false && m_timer >= changeTime)
		{
			m_isAutoFlg = true;
			m_timer = 0.0f;
		}
		// The timer resets every frame while a drag is held, so an automatic slide starts only
		// after 5 idle seconds.
		if(m_isTouchBegan)
		{
			m_isAutoFlg = false;
			m_timer = 0.0f;
		}
			
		int dataCount = m_bannerDataList.Count;
		if(dataCount > 1)
		{
			// With two objects the neighbour index alternates between 0 and 1.
			int nextIndex = m_selectObjIndex + 1;
			if(nextIndex > 1)
			{
				nextIndex = 0;
			}

			// On reaching -BannerWidth, the neighbour becomes the selected object at offset 0, the
			// icons update and the timer restarts. Until then the neighbour trails at BannerWidth
			// plus the offset, on the right.
			if(m_isAutoFlg)
			{
				m_bannerObjList[m_selectObjIndex].IsMoveFlg = true;
				m_bannerObjList[m_selectObjIndex].NextX(-BannerWidth);

				if(m_bannerObjList[m_selectObjIndex].GetAddX() <= -BannerWidth)
				{
					m_bannerObjList[m_selectObjIndex].IsMoveFlg = false;
					m_bannerObjList[m_selectObjIndex].IsTouchFlg = false;
					m_selectObjIndex = nextIndex;
					ChangeDataIndex();
					m_bannerObjList[m_selectObjIndex].SetAddX(0);
					m_isAutoFlg = false;
					m_timer = 0.0f;
				}
				else
				{
					float x = BannerWidth + m_bannerObjList[m_selectObjIndex].GetAddX();
					m_bannerObjList[nextIndex].SetAddX(x);
				}
			}
			else
			{
				// A drag past 75% of the width (192) commits even with the finger still down,
				// because m_isTouchBegan is cleared here. After release, 25% (64) is enough: a
				// release at -100 slides on, while one at -50 springs back.
				if(m_bannerObjList[m_selectObjIndex].IsTouchFlg && m_bannerObjList[m_selectObjIndex].GetAddX() < -BannerWidth * 0.75f)
				{
					m_isTouchBegan = false;
					m_bannerObjList[m_selectObjIndex].IsMoveFlg = true;
					m_bannerObjList[m_selectObjIndex].NextX(-BannerWidth);
					if(m_bannerObjList[m_selectObjIndex].GetAddX() <= -BannerWidth)
					{
						m_bannerObjList[m_selectObjIndex].IsMoveFlg = false;
						m_bannerObjList[m_selectObjIndex].IsTouchFlg = false;
						m_selectObjIndex = nextIndex;
						ChangeDataIndex();
						m_bannerObjList[m_selectObjIndex].SetAddX(0);
					}
					else
					{
						float x = BannerWidth + m_bannerObjList[m_selectObjIndex].GetAddX();
						m_bannerObjList[nextIndex].SetAddX(x);
					}
				}
				else if(m_bannerObjList[m_selectObjIndex].IsTouchFlg && m_bannerObjList[m_selectObjIndex].GetAddX() > BannerWidth * 0.75f)
				{
					m_isTouchBegan = false;
					m_bannerObjList[m_selectObjIndex].IsMoveFlg = true;
					m_bannerObjList[m_selectObjIndex].NextX(BannerWidth);
					if(m_bannerObjList[m_selectObjIndex].GetAddX() >= BannerWidth)
					{
						m_bannerObjList[m_selectObjIndex].IsMoveFlg = false;
						m_bannerObjList[m_selectObjIndex].IsTouchFlg = false;
						m_selectObjIndex = nextIndex;
						ChangeDataIndex();
						m_bannerObjList[m_selectObjIndex].SetAddX(0);
					}
					else
					{
						float x = -BannerWidth + m_bannerObjList[m_selectObjIndex].GetAddX();
						m_bannerObjList[nextIndex].SetAddX(x);
					}
				}
				else if(m_isTouchBegan == false && m_bannerObjList[m_selectObjIndex].GetAddX() < -BannerWidth * 0.25f)
				{
					m_bannerObjList[m_selectObjIndex].IsMoveFlg = true;
					m_bannerObjList[m_selectObjIndex].NextX(-BannerWidth);
					if(m_bannerObjList[m_selectObjIndex].GetAddX() <= -BannerWidth)
					{
						m_bannerObjList[m_selectObjIndex].IsMoveFlg = false;
						m_bannerObjList[m_selectObjIndex].IsTouchFlg = false;
						m_selectObjIndex = nextIndex;
						ChangeDataIndex();
						m_bannerObjList[m_selectObjIndex].SetAddX(0);
					}
					else
					{
						float x = BannerWidth + m_bannerObjList[m_selectObjIndex].GetAddX();
						m_bannerObjList[nextIndex].SetAddX(x);
					}
				}
				else if(m_isTouchBegan == false && m_bannerObjList[m_selectObjIndex].GetAddX() > BannerWidth * 0.25f)
				{
					m_bannerObjList[m_selectObjIndex].IsMoveFlg = true;
					m_bannerObjList[m_selectObjIndex].NextX(BannerWidth);
					if(m_bannerObjList[m_selectObjIndex].GetAddX() >= BannerWidth)
					{
						m_bannerObjList[m_selectObjIndex].IsMoveFlg = false;
						m_bannerObjList[m_selectObjIndex].IsTouchFlg = false;
						m_selectObjIndex = nextIndex;
						ChangeDataIndex();
						m_bannerObjList[m_selectObjIndex].SetAddX(0);
					}
					else
					{
						float x = -BannerWidth + m_bannerObjList[m_selectObjIndex].GetAddX();
						m_bannerObjList[nextIndex].SetAddX(x);
					}
				}
				else if(m_bannerObjList[m_selectObjIndex].GetAddX() < 0)
				{
					if(m_isTouchBegan == false && m_bannerObjList[m_selectObjIndex].IsTouchFlg)
					{
						m_bannerObjList[m_selectObjIndex].UndoX();
						if(m_bannerObjList[m_selectObjIndex].GetAddX() == 0)
						{
							m_bannerObjList[m_selectObjIndex].IsTouchFlg = false;
						}
					}
					float x = BannerWidth + m_bannerObjList[m_selectObjIndex].GetAddX();
					m_bannerObjList[nextIndex].SetAddX(x);
				}
				else
				{
					if(m_isTouchBegan == false && m_bannerObjList[m_selectObjIndex].IsTouchFlg)
					{
						m_bannerObjList[m_selectObjIndex].UndoX();
						if(m_bannerObjList[m_selectObjIndex].GetAddX() == 0)
						{
							m_bannerObjList[m_selectObjIndex].IsTouchFlg = false;
						}
					}
					float x = -BannerWidth + m_bannerObjList[m_selectObjIndex].GetAddX();
					m_bannerObjList[nextIndex].SetAddX(x);
				}
			}
			// A leftward offset reveals the next entry, wrapping to 0; a rightward one reveals the
			// previous entry, wrapping to the last. With 3 entries, selected 2 and a left drag,
			// the neighbour gets 0. TexSet runs only when the index changes, so the sprite is not
			// reloaded every frame.
			if(m_bannerObjList[m_selectObjIndex].GetAddX() < 0)
			{
				int dataIndex = m_bannerObjList[m_selectObjIndex].DataIndex + 1;
				if(dataIndex >= dataCount)
				{
					dataIndex = 0;
				}
				if(m_bannerObjList[nextIndex].DataIndex != dataIndex)
				{
					m_bannerObjList[nextIndex].DataIndex = dataIndex;
					m_bannerObjList[nextIndex].TexSet(m_bannerDataList[dataIndex].TexName, m_bannerDataList[dataIndex].MoveScene, m_bannerDataList[dataIndex].MoveUrl);
				}
			}
			else if(m_bannerObjList[m_selectObjIndex].GetAddX() > 0)
			{
				int dataIndex = m_bannerObjList[m_selectObjIndex].DataIndex - 1;
				if(dataIndex < 0)
				{
					dataIndex = dataCount - 1;
				}
				if(m_bannerObjList[nextIndex].DataIndex != dataIndex)
				{
					m_bannerObjList[nextIndex].DataIndex = dataIndex;
					m_bannerObjList[nextIndex].TexSet(m_bannerDataList[dataIndex].TexName, m_bannerDataList[dataIndex].MoveScene, m_bannerDataList[dataIndex].MoveUrl);
				}
			}
		}

		// The tap sound always plays, but action needs the offset within ±20, so the release of a
		// drag does nothing. A URL wins over a scene, and a scene loads only if it is not already
		// open.
		if(m_bannerObjList[m_selectObjIndex].IsTouch)
		{
            SoundManager.Play("prod_se_touch_04");
			m_bannerObjList[m_selectObjIndex].IsTouch = false;
			string moveUrl = m_bannerObjList[m_selectObjIndex].MoveUrlText;
			if(moveUrl != string.Empty && m_bannerObjList[m_selectObjIndex].GetAddX() < 20 && m_bannerObjList[m_selectObjIndex].GetAddX() > -20)
			{
				// URL
				WebViewController.OpenWebView(moveUrl, false, null, null);
			}
			else
			{
				string MoveSceneText = m_bannerObjList[m_selectObjIndex].MoveSceneText;
				if(MoveSceneText != string.Empty && m_bannerObjList[m_selectObjIndex].GetAddX() < 20 && m_bannerObjList[m_selectObjIndex].GetAddX() > -20 && SingletonBehaviour<PFSceneManager>.Instance.GetScene(MoveSceneText) == null)
				{
					// Scene.
					SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive(MoveSceneText);

					// Only this scene name also sets the News mode before the frame runs.
					if(MoveSceneText == "NewsFrame")
					{
						News.CurrentMode = News.Mode.News;
					}
				}
			}
		}
	}

	// touch用処理.
	void TouchFunc(TouchInfo _info)
	{
		// Registered on the full-screen touch area; it changes only m_isTouchBegan,
		// m_touchBeganPos, the drag offset and IsTouchFlg.
		if(m_bannerDataList.Count <= 0)
		{
			return;
		}

		if (MapTouchAgent.Instance.IsStop())
		{
			m_isTouchBegan = false;
			return;
		}
			
		// A cancel or an auto slide drops the drag; a Began in the same event can still start a
		// new one below.
		if(_info.TouchType == TouchEventType.Cancel || m_isAutoFlg)
		{
			m_isTouchBegan = false;
		}
			
		if(m_isTouchBegan == false && m_touchImage.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Began))
		{
			m_isTouchBegan = true;
			m_touchBeganPos = _info.DevicePos;
			m_bannerObjList[m_selectObjIndex].IsTouchFlg = true;
		}
		else if(m_isTouchBegan && m_touchImage.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Moved))
		{
			// The offset is the total x distance from the touch start, so the banner follows the
			// finger directly.
			float disX = _info.DevicePos.x - m_touchBeganPos.x;
			m_bannerObjList[m_selectObjIndex].SetAddX(disX);
			m_bannerObjList[m_selectObjIndex].IsTouchFlg = true;
		}
		else if(m_isTouchBegan && m_touchImage.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Moved) == false && m_touchImage.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Stationary) == false)
		{
			m_isTouchBegan = false;
		}
	}
}
