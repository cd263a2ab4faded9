/*
 * Drives one episode tile in a quest list screen. Create attaches the tile under a parent and
 * finds its child objects by path, then one of three fill methods resets the labels and badges:
 * SetEpisode for a real episode, SetLocationOption for a numbered option entry, or SetNotice for
 * an upcoming-episode placeholder. SetEpisode reads quest play counts and clear state to pick a
 * status badge, sets a deadline for limited-time episodes and links a running campaign for the
 * same episode. Update turns those end times into countdown text every frame. Create must run
 * first, because every other method goes through m_episodeObject.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections.Generic;

using PRIROVEL.Engine;

public class EpisodeIcon : MonoBehaviour {

#region enum
	/// <summary>
	/// Badge states. SetEpisode only ever assigns NEW, NONE or CLEAR. Its badge switch has a mark
	/// for CLEAR, COMPLETE, NEW and NEXT, and NONE shows no mark.
	/// </summary>
	public enum EPISODE_STAUS : int {
		STAUS_NEXT,
		STAUS_NEW,
		STAUS_CLEAR,
		STAUS_COMPLETE,
		STAUS_NONE
	}
#endregion

#region inspecter
#endregion

#region field
	private GameObject m_episodeObject = null;
	public GameObject EpisodeObject {
		get{ return m_episodeObject; }
		set{ m_episodeObject = value; }
	}
	
	/// <summary>
	/// Local position recorded at the end of Create, after reparenting. SetPosition changes
	/// anchoredPosition and leaves this value as it was.
	/// </summary>
	private Vector3 m_firstPosition;
	public Vector3 FirstPosition {
		get{ return m_firstPosition; }
		set{ m_firstPosition = value; }
	}

	private EpisodeDetail m_epsodeDetail = null;
	public EpisodeDetail EpsodeDetail {
		get{ return m_epsodeDetail; }
		set{ m_epsodeDetail = value; }
	}

	/// <summary>
	/// The button listener sets this to true and nothing in this class sets it back, so whoever
	/// reads it must clear it.
	/// </summary>
	private bool m_isTouch = false;
	public bool IsTouch {
		get{ return m_isTouch; }
		set{ m_isTouch = value; }
	}

	private bool m_isNotice = false;
	public bool IsNotice {
		get{ return m_isNotice; }
		set{ m_isNotice = value; }
	}

	private float m_questFirstMoveX = 0.0f;
	public float QuestFirstMoveX {
		get{ return m_questFirstMoveX; }
		set{ m_questFirstMoveX = value; }
	}

	/// <summary>
	/// Option number passed to SetLocationOption. Create, SetEpisode and SetNotice put it back to
	/// 0.
	/// </summary>
	private int m_locationFunction = 0;
	public int LocationFunction {
		get{ return m_locationFunction; }
		set{ m_locationFunction = value; }
	}

	/// <summary>
	/// Set this before calling a fill method. It picks TimeImage2 instead of TimeImage1 for the
	/// countdown, and, like IsTopIcon, it turns the shadows on and makes taps ignored.
	/// </summary>
	private bool m_isBottomIcon = false;
	public bool IsBottomIcon {
		get{ return m_isBottomIcon; }
		set{ m_isBottomIcon = value; }
	}

	private bool m_isTopIcon = false;
	public bool IsTopIcon {
		get{ return m_isTopIcon; }
		set{ m_isTopIcon = value; }
	}

	/// <summary>
	/// DateTime.MinValue means no deadline, and Update then hides both time badges.
	/// </summary>
	private DateTime m_limitTime;
	public DateTime LimitTime {
		get{ return m_limitTime; }
		set{ m_limitTime = value; }
	}

	/// <summary>
	/// Time badge objects and their Text children. The text fields are filled only by SetEpisode
	/// and SetLocationOption, and Update reads them only when LimitTime is set, which happens only
	/// after SetEpisode has cached them.
	/// </summary>
	private GameObject m_timeObject1 = null;

	private GameObject m_timeObject1text = null;

	private GameObject m_timeObject2 = null;

	private GameObject m_timeObject2text = null;

	private GameObject m_eventImage = null;

	private GameObject m_eventTimeText = null;

	/// <summary>
	/// True only while SetEpisode has given the tile a deadline. SetIconColor then also reloads the
	/// time badge sprites.
	/// </summary>
	private bool m_isTime = false;

	/// <summary>
	/// Last colour suffix applied. SetIconColor returns early when it is asked for the same suffix
	/// again, so no sprite is requested twice.
	/// </summary>
	private string m_colorText = "";

	/// <summary>
	/// Running campaign whose EpisodeNo matches this tile. While it is set, Update writes its
	/// countdown into the event image.
	/// </summary>
	private CampaignDetail m_campaignDetail = null;

	private EPISODE_STAUS m_status;
	public EPISODE_STAUS Status {
		get{ return m_status; }
		set{ m_status = value; }
	}
#endregion


#region public method
	/// <summary>
	/// m_eventImage has to be found before SetEpisode runs, because SetEpisode shows or hides it. A
	/// null episodeDetail skips the fill and leaves the prefab's own labels. Scale is reset because
	/// SetParent keeps world scale by default, which can change the local scale under a scaled
	/// parent.
	/// </summary>
	public void Create(EpisodeDetail episodeDetail, GameObject parent) {
		IsNotice = false;
		m_isTime = false;
		LimitTime = DateTime.MinValue;
		LocationFunction = 0;
		m_episodeObject = this.gameObject;
		m_episodeObject.transform.SetParent(parent.transform);
		m_episodeObject.transform.localScale = Vector3.one;

		m_eventImage = m_episodeObject.transform.FindChild("EventImage").gameObject;
		m_eventTimeText = m_eventImage.transform.FindChild("TimeText").gameObject;
		m_eventImage.SetActive(false);
		SetEpisode(episodeDetail);
		// Read after SetParent so that the position is relative to the new parent.
		m_firstPosition = m_episodeObject.transform.localPosition;

		m_timeObject1 = m_episodeObject.transform.FindChild("EpisodeImage/TimeImage1").gameObject;
		m_timeObject2 = m_episodeObject.transform.FindChild("EpisodeImage/TimeImage2").gameObject;
	}


	/// <summary>
	/// Builds atlas sprite names from the suffix: for example, "red" gives ui_episode_frame_red and
	/// ui_episode_time_red. Each request passes its target object as data to LoadSprite, and only a
	/// successful load there assigns the sprite and turns that object on.
	/// </summary>
	public void SetIconColor(string text) {
		if(m_colorText == text) return;

		string resName = "ui_episode_frame_" + text;
		string picName = "ui_episode_time_" + text;

		GameObject frameObject = m_episodeObject.transform.FindChild("EpisodeImage").gameObject;

		SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync("QuestAtlas", resName, typeof(Sprite), "Quest", LoadSprite, frameObject);
		frameObject.SetActive(false);

		// Both time badges get the new sprite, but only the one for this side of the list is
		// turned on, matching the choice in SetEpisode and Update.
		if (m_isTime) {
			GameObject timeObject1 = m_episodeObject.transform.FindChild("EpisodeImage/TimeImage1").gameObject;
			SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync("QuestAtlas", picName, typeof(Sprite), "Quest",  LoadSprite, timeObject1);
			GameObject timeObject2 = m_episodeObject.transform.FindChild("EpisodeImage/TimeImage2").gameObject;
			SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync("QuestAtlas", picName, typeof(Sprite), "Quest",  LoadSprite, timeObject2);

			if(IsBottomIcon) timeObject2.SetActive(true);
			else		timeObject1.SetActive(true);
		}
		m_colorText = text;
	}

	/// <summary>
	/// Turns the tile into an option entry. It clears the deadline, the notice flag and
	/// EpsodeDetail, hides every badge and blanks the number. The name comes from the localized key
	/// "Option" plus the number, so 3 reads key Option3. For 0 or below, the name text keeps
	/// whatever it showed before.
	/// </summary>
	public void SetLocationOption(int locationFunction) {
		m_eventImage.SetActive(false);
		m_isTime = false;

		GameObject timeObject1 = m_episodeObject.transform.FindChild("EpisodeImage/TimeImage1").gameObject;
		timeObject1.SetActive(false);
		m_timeObject1 = timeObject1;
		m_timeObject1text = timeObject1.transform.FindChild("Text").gameObject; 

		GameObject timeObject2 = m_episodeObject.transform.FindChild("EpisodeImage/TimeImage2").gameObject;
		timeObject2.SetActive(false);
		m_timeObject2 = timeObject2;
		m_timeObject2text = timeObject2.transform.FindChild("Text").gameObject;

		GameObject eventObject = m_episodeObject.transform.FindChild("EpisodeImage/EventText").gameObject;
		eventObject.SetActive(false);

		// Top and bottom icons are shown shaded, in the same way SetEpisode ends.
		if(IsTopIcon || IsBottomIcon) SetShadow(true);
		else						  SetShadow(false);

		GameObject timeImageObject = m_episodeObject.transform.FindChild("EventImage").gameObject;
		timeImageObject.SetActive(false);

		LimitTime = DateTime.MinValue;
		IsNotice = false;
		LocationFunction = locationFunction;
		EpsodeDetail = null;

		// エピソード番号のテキスト
		GameObject numObject = m_episodeObject.transform.FindChild("EpisodeImage/EpisodeNumText").gameObject;
		numObject.GetComponent<Text>().text = string.Empty;

		// エピソード名
		GameObject nameObject = m_episodeObject.transform.FindChild("EpisodeImage/EpisodeNameText").gameObject;
		if(locationFunction > 0) {
			string text = LocalizedString.Get("Option" + locationFunction);
			nameObject.GetComponent<Text>().text = text;
		}
	
		// 新着マーク
		GameObject newxtImageObject = m_episodeObject.transform.FindChild("EpisodeImage/NewxtImage").gameObject;
		newxtImageObject.SetActive(false);
	
		// 未プレイマーク
		GameObject newImageObject = m_episodeObject.transform.FindChild("EpisodeImage/NewImage").gameObject;
		newImageObject.SetActive(false);
		
		GameObject clearImageObject = m_episodeObject.transform.FindChild("EpisodeImage/ClearImage").gameObject;
		clearImageObject.SetActive(false);

		GameObject completeImageObject = m_episodeObject.transform.FindChild("EpisodeImage/CompleteImage").gameObject;
		completeImageObject.SetActive(false);

		setButton();
	}

	/// <summary>
	/// Adds a click listener to the EpisodeImage button. The top and bottom flags are read when the
	/// click happens, not when the listener is added, so changing them later still blocks or allows
	/// taps.
	/// </summary>
	private void setButton() {
	
		GameObject imageObject = m_episodeObject.transform.FindChild("EpisodeImage").gameObject;
		
		// 解放表示　キャラクター画像全体が有効
		imageObject.GetComponent<Button>().onClick.AddListener(()=> { 
			if(m_isBottomIcon || m_isTopIcon) return;
			IsTouch = true;
		});
	}

	/// <summary>
	/// Switches the episode shadow, both time badge shadows and the event image shadow together.
	/// </summary>
	public void SetShadow(bool value) {
		GameObject shadowObject = m_episodeObject.transform.FindChild("EpisodeImage/EpisodeShadow").gameObject;
		shadowObject.SetActive(value);

		GameObject shadow1Object = m_episodeObject.transform.FindChild("EpisodeImage/TimeImage1/Shadow").gameObject;
		shadow1Object.SetActive(value);

		GameObject shadow2Object = m_episodeObject.transform.FindChild("EpisodeImage/TimeImage2/Shadow").gameObject;
		shadow2Object.SetActive(value);

		GameObject eventObject = m_episodeObject.transform.FindChild("EventImage/Shadow").gameObject;
		eventObject.SetActive(value);
	}

	/// <summary>
	/// Shows the tile as a placeholder for the next episode, with fixed number and name texts and
	/// all badges hidden. Status is left as it was, and the tap listener is added inline in the
	/// same way setButton does it.
	/// </summary>
	public void SetNotice() {
		
		m_eventImage.SetActive(false);
		
		// エピソードデータ
		IsNotice = true;
		EpsodeDetail = null;
		LimitTime = DateTime.MinValue;
		LocationFunction = 0;
		EpsodeDetail = null;
		m_isTime = false;
		
		// エピソード番号のテキスト
		GameObject numObject = m_episodeObject.transform.FindChild("EpisodeImage/EpisodeNumText").gameObject;
		numObject.GetComponent<Text>().text = "エピソード ？？？";
		
		// エピソード名
		GameObject nameObject = m_episodeObject.transform.FindChild("EpisodeImage/EpisodeNameText").gameObject;
		nameObject.GetComponent<Text>().text = "次回配信予定！";
		
		// 新着マーク
		GameObject newxtImageObject = m_episodeObject.transform.FindChild("EpisodeImage/NewxtImage").gameObject;
		newxtImageObject.SetActive(false);

		// 未プレイマーク
		GameObject newImageObject = m_episodeObject.transform.FindChild("EpisodeImage/NewImage").gameObject;
		newImageObject.SetActive(false);

		GameObject clearImageObject = m_episodeObject.transform.FindChild("EpisodeImage/ClearImage").gameObject;
		clearImageObject.SetActive(false);
		
		GameObject completeImageObject = m_episodeObject.transform.FindChild("EpisodeImage/CompleteImage").gameObject;
		completeImageObject.SetActive(false);
	
		GameObject imageObject = m_episodeObject.transform.FindChild("EpisodeImage").gameObject;
		imageObject.GetComponent<Button>().onClick.AddListener(()=> { 
			if(m_isBottomIcon || m_isTopIcon) return;
			IsTouch = true;
		});
	}
	
	/// <summary>
	/// A null episode returns at once and leaves the tile untouched.
	/// </summary>
	public void SetEpisode(EpisodeDetail episodeDetail) {
		if(episodeDetail == null) return;
		
		LocationFunction = 0;
		IsNotice = false;
		EpsodeDetail = episodeDetail;
		
		// エピソード番号のテキスト
		GameObject numObject = m_episodeObject.transform.FindChild("EpisodeImage/EpisodeNumText").gameObject;
		// A StoryNo of 0 or below blanks the number label. A positive number is appended to the
		// fixed prefix.
		if(EpsodeDetail.StoryNo > 0) {
			numObject.GetComponent<Text>().text = "エピソード " + EpsodeDetail.StoryNo.ToString();
		}
		else {
			numObject.GetComponent<Text>().text = string.Empty;
		}

		// エピソード名
		GameObject nameObject = m_episodeObject.transform.FindChild("EpisodeImage/EpisodeNameText").gameObject;
		nameObject.GetComponent<Text>().text = EpsodeDetail.Name;
		
		// 新着マーク
		GameObject newxtImageObject = m_episodeObject.transform.FindChild("EpisodeImage/NewxtImage").gameObject;
		newxtImageObject.SetActive(false);
		
		// 未プレイマーク
		GameObject newImageObject = m_episodeObject.transform.FindChild("EpisodeImage/NewImage").gameObject;
		newImageObject.SetActive(false);
		
		GameObject clearImageObject = m_episodeObject.transform.FindChild("EpisodeImage/ClearImage").gameObject;
		clearImageObject.SetActive(false);
		
		GameObject completeImageObject = m_episodeObject.transform.FindChild("EpisodeImage/CompleteImage").gameObject;
		completeImageObject.SetActive(false);
		
		GameObject timeObject1 = m_episodeObject.transform.FindChild("EpisodeImage/TimeImage1").gameObject;
		timeObject1.SetActive(false);
		m_timeObject1 = timeObject1;
		m_timeObject1text = timeObject1.transform.FindChild("Text").gameObject;

		GameObject timeObject2 = m_episodeObject.transform.FindChild("EpisodeImage/TimeImage2").gameObject;
		timeObject2.SetActive(false);
		m_timeObject2 = timeObject2;
		m_timeObject2text = timeObject2.transform.FindChild("Text").gameObject;

		GameObject eventObject = m_episodeObject.transform.FindChild("EpisodeImage/EventText").gameObject;
		eventObject.SetActive(false);

		GameObject shadowObject = m_episodeObject.transform.FindChild("EpisodeImage/EpisodeShadow").gameObject;
		shadowObject.SetActive(false);
		
		GameObject timeImageObject = m_episodeObject.transform.FindChild("EventImage").gameObject;
		timeImageObject.SetActive(false);

		LimitTime = DateTime.MinValue;
		// 期限付き
		if(episodeDetail.EpisodeKind == 2) {
			int episodeNo = EpsodeDetail.EpisodeNo;
			SpecialDetail specialDetail = QuestCache.GetSpecialDetail(episodeNo);
			if(specialDetail != null) {
				// Event type 1 ends at 23:59:59 of the current server day, so at server time 14:00
				// the countdown runs about ten hours. Any other type uses the detail's EndDate.
				if(specialDetail.EventType != 1) {
					LimitTime = specialDetail.EndDate;
				}
				// 通常に行われるイベントは終わりは23:59
				else {
					DateTime today = ServerTime.GetDateTime;
					LimitTime = new DateTime(today.Year, today.Month, today.Day, 23, 59, 59);
				}
				// Shadows are turned off first and turned back on below only for top or bottom
				// icons.
				GameObject shadow1Object = timeObject1.transform.FindChild("Shadow").gameObject;
				shadow1Object.SetActive(false);

				GameObject shadow2Object = timeObject2.transform.FindChild("Shadow").gameObject;
				shadow2Object.SetActive(false);

				if(IsBottomIcon) timeObject2.SetActive(true);
				else		timeObject1.SetActive(true);

				m_isTime = true;
				if(IsTopIcon || IsBottomIcon) {
					shadowObject.SetActive(true);

					shadow1Object.SetActive(true);

					shadow2Object.SetActive(true);
				}
			}
		}
		else {
			LimitTime = DateTime.MinValue;
		}

		// Status starts as NEW and drops to NONE as soon as any cached quest of this episode has
		// Play_Cnt above 0. A cleared episode then overrides this to CLEAR. For example, with
		// quests of 0 and 2 plays and no clear, the result is NONE and no badge is shown.
		bool isPlayed = false;
		Status = EPISODE_STAUS.STAUS_NEW;

		// Text filter passed to the master quest table to list every quest that belongs to this
		// episode.
		string whereClause = "episodeNo == " + EpsodeDetail.EpisodeNo.ToString();
		List<QuestDetail> list = SingletonBehaviour<Master>.Instance.FindEntity<QuestEntity>().FindCollection(whereClause);
		foreach(var item in list) {
			QuestClass cache = QuestCache.Find(item.QuestNo);
			if(cache != null) {
				if(Status == EPISODE_STAUS.STAUS_NEW) {
					if(cache.Play_Cnt > 0) {
						Status = EPISODE_STAUS.STAUS_NONE;
					}
				}
			}
		}
		
		
		isPlayed = QuestCache.IsClearEpisode(EpsodeDetail.EpisodeNo);
		
		if (Status != EPISODE_STAUS.STAUS_CLEAR && isPlayed) {
			Status = EPISODE_STAUS.STAUS_CLEAR;
		}
		
		
		// At most one status mark is shown. The marks were all hidden earlier in this method.
		if(Status == EPISODE_STAUS.STAUS_CLEAR) {
			clearImageObject.SetActive(true);	
		}
		else if(Status == EPISODE_STAUS.STAUS_COMPLETE) {
			completeImageObject.SetActive(true);
		}
		else if(Status == EPISODE_STAUS.STAUS_NEW) {
			newImageObject.SetActive(true);	
		}
		else if(Status == EPISODE_STAUS.STAUS_NEXT) {
			newxtImageObject.SetActive(true);	
		}
		
		
		setButton();


		// Takes the first running quest campaign whose EpisodeNo matches and shows its name on the
		// event image. With no match, the image stays hidden and Update writes no campaign time.
		m_eventImage.SetActive(false);
		m_campaignDetail = null;
		if(episodeDetail != null) {
			List<CampaignDetail> list2 = new List<CampaignDetail>(); 
			if(CampaignUtil.IsQuestCampaignRunning(ref list2, null) && list2.Count > 0) {
				foreach(var item in list2) {
					if(item.EpisodeNo == episodeDetail.EpisodeNo) {
						m_campaignDetail = item;
						m_eventImage.SetActive(true);
						GameObject eventTextObject = m_eventImage.transform.FindChild("EventText").gameObject;
						eventTextObject.GetComponent<Text>().text = PRIROVEL.Utility.Text.ReplaceBreak(item.Name);
						break;
					}
				}
			}
		}

		// Final shadow state: on only for top or bottom icons.
		if(IsTopIcon || IsBottomIcon) SetShadow(true);
		else						  SetShadow(false);
	}

	/// <summary>
	/// Sets both axes of anchoredPosition. FirstPosition is a localPosition and is not changed
	/// here.
	/// </summary>
	public void SetPosition(float x, float y) {
		Vector2 anchoredPosition = m_episodeObject.GetComponent<RectTransform>().anchoredPosition;
		anchoredPosition.x = x;
		anchoredPosition.y = y;
		
		m_episodeObject.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
	}
	
	public Vector2 GetPosition() {
		Vector2 anchoredPosition = m_episodeObject.GetComponent<RectTransform>().anchoredPosition;
		return anchoredPosition;
	}

	/// <summary>
	/// Callback for the SetIconColor requests. A failed load, a result that is not a Sprite or a
	/// missing target object leaves the target as it is.
	/// </summary>
	public void LoadSprite(LoadParameter p) {
		if(!p.IsFailed) {
			var image = p.ResultObject as Sprite;
			if(image == null) return;
			var imageObject = p.Data as GameObject;
			if(imageObject == null) return;

			imageObject.GetComponent<Image>().sprite = image;
			imageObject.SetActive(true);
		}
	}

	/// <summary>
	/// Runs every frame. Both time badges are hidden first, and the one for this side is turned
	/// back on only when GetTimeText returns non-empty text. An empty result therefore leaves both
	/// hidden. The campaign countdown is rewritten every frame while a campaign is linked.
	/// </summary>
	public void Update() {
		if(LimitTime != DateTime.MinValue) {
			string strTime = PRIROVEL.Utility.Text.GetTimeText(LimitTime);
			m_timeObject1.SetActive(false);
			m_timeObject2.SetActive(false);
			if(strTime != string.Empty) {
				if(!IsBottomIcon) {
					m_timeObject1.SetActive(true);
					m_timeObject1text.GetComponent<Text>().text = strTime;
				}
				else {
					m_timeObject2.SetActive(true);
					m_timeObject2text.GetComponent<Text>().text = strTime;
				}
			}
		}
		else {
			m_timeObject1.SetActive(false);
			m_timeObject2.SetActive(false);
		}

		if(m_campaignDetail != null) {
			DateTime endTime = m_campaignDetail.EndDate;
			string strTime = PRIROVEL.Utility.Text.GetTimeText(endTime); 

			m_eventTimeText.GetComponent<Text>().text = strTime;
		}
	}

#endregion
}
