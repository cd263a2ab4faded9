/*
 * Builds and maintains one icon in the quest strip. Create instantiates the icon prefab under the
 * list container and hands off to SetQuest. SetQuest fills in the cost label, the story number or
 * level, the four challenge marks, a status badge and the plate sprite, using master data and
 * QuestCache. CheckTouch turns touch events into the IsTouch flag, which EpisodeList's Update
 * polls and clears. The caller places the icon with SetPosition, and LoadSprite applies the plate
 * once the async load finishes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using PRIROVEL.Engine;

public partial class EpisodeList : PFScene
{
	/// <summary>
	/// クエストのオブジェクト設定
	/// </summary>
	public class questObject{
		private GameObject m_questIcon;							//クエストアイコン
		/// <summary>
		/// Set by CheckTouch when a tap is released on the icon, and cleared by EpisodeList after
		/// it handles the tap.
		/// </summary>
		private bool m_isTouch;									//タッチされたかどうか？
		private QuestDetail m_questDetail;						//クエスト詳細情報
		private Vector2 m_position;								//クエストの座標位置

		/// <summary>
		/// True from a Began event on this icon until the matching Ended or None event.
		/// </summary>
		private bool m_isTouchBegan;

		public questObject(){
		}

		/// <summary>
		/// プロパティ
		/// </summary>
		/// <value>The quest icon.</value>
		public GameObject QuestIcon{
			set{m_questIcon=value;}
			get{return m_questIcon;}
		}
		
		public bool IsTouch{
			set{m_isTouch = value;}
			get{return m_isTouch;}
		}
		
		public QuestDetail QuestDetail{
			set{m_questDetail = value;}
			get{return m_questDetail;}
		}
		
		public Vector2 Position{
			set{m_position = value;}
			get{return m_position;}
		}

		public bool IsTouchBegan{
			set{m_isTouchBegan = value;}
			get{return m_isTouchBegan;}
		}

		/// <summary>
		/// アイコン作成
		/// </summary>
		/// <param name="detail">クエスト詳細情報.</param>
		/// <param name="parent">オブジェクトの親</param>
		/// <param name="index">Index.</param>
		public void Create(QuestDetail detail, GameObject parent, int index)
		{
			// Loaded through the Quest resource group, which EpisodeList.onClose unloads as a
			// whole.
			m_questIcon = Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("QuestIconImage", typeof(GameObject), "Quest")) as GameObject;
			m_questIcon.transform.SetParent(parent.transform);
			m_questIcon.transform.localScale = Vector3.one;
			m_questIcon.transform.localRotation = Quaternion.Euler(0.0f, 0.0f, 0.0f);
			
			// The icon starts at the container origin. questReset then moves it with SetPosition
			// to its slot in the strip.
			Position = Vector2.zero;
			m_questIcon.GetComponent<RectTransform>().anchoredPosition = Position;
			
			SetQuest(detail, index);
		}

		//クエスト登録
		public void SetQuest(QuestDetail detail, int index)
		{
			QuestDetail = detail;

			// These child names must exist in the QuestIconImage prefab. FindChild returns null
			// for a missing child, and reading .gameObject on null throws.
			GameObject staminaNumText = m_questIcon.transform.FindChild("StaminaNum").gameObject;
			GameObject staminaText = m_questIcon.transform.FindChild("StaminaText").gameObject;
			GameObject waText = m_questIcon.transform.FindChild("WaText").gameObject;
			GameObject levelText = m_questIcon.transform.FindChild("LevelText").gameObject;
			
			//スタミナ
			int consumeItemNo = QuestDetail.ConsumeItemNo;
			// A positive ConsumeItemNo means the quest costs an item instead of stamina. The item
			// is found through the emission entry, the label x is chosen by item number, and the
			// count goes through CommaText.
			Vector2 staminaTextpos = staminaText.GetComponent<RectTransform>().anchoredPosition;
			if(consumeItemNo > 0){
				EmissionItemDetail emissionItemDetail = 
					SingletonBehaviour<Master>.Instance.FindEntity<EmissionItemEntity>().Find(consumeItemNo);
				
				// If the emission entry is missing, the cost labels keep their prefab text.
				if(emissionItemDetail != null) {
					int itemNo = emissionItemDetail.ItemNo;

					if(itemNo == 2000001){
						staminaTextpos.x = -65f;
					}else{
						staminaTextpos.x = -45f;
					}
					staminaText.GetComponent<RectTransform>().anchoredPosition = staminaTextpos;

					ItemDetail itemDetail = SingletonBehaviour<Master>.Instance.FindEntity<ItemEntity>().Find(itemNo);
					staminaText.GetComponent<Text>().text = itemDetail.Name;
					staminaNumText.GetComponent<Text>().text = PRIROVEL.Utility.Text.CommaText(QuestDetail.ConsumeItemCnt.ToString());
				}
			}else{
				// Stamina cost. The number turns yellow, and if a running QuestStaminaDOWN
				// campaign matches this quest's episode, the cost is multiplied and rounded up,
				// and both labels take the campaign colour. Example: Vit 15 with CampaignValue 0.5
				// gives ceil(7.5) = 8.
				staminaTextpos.x = -45f;
				staminaText.GetComponent<RectTransform>().anchoredPosition = staminaTextpos;
				staminaText.GetComponent<Text>().text = "スタミナ";
				staminaNumText.GetComponent<Text>().color = new Color(251 / 255f , 255 / 255f , 0 / 255f , 1f);

				int vit = QuestDetail.Vit;
				List<CampaignDetail> campaignList = new List<CampaignDetail>();
				if (CampaignUtil.IsRunning(CampaignType.QuestStaminaDOWN, ref campaignList)) {
					foreach (CampaignDetail d in campaignList) {
						if (d.EpisodeNo == detail.EpisodeNo) {
							vit= (int)Math.Ceiling(vit * d.CampaignValue);
							// キャンペーン色に
							staminaNumText.GetComponent<Text>().color = CampaignUtil.TextColor;
							staminaText.GetComponent<Text>().color = CampaignUtil.TextColor;
							// Only the first campaign that matches the episode is applied.
							break;
						}
					}
				}

				staminaNumText.GetComponent<Text>().text = vit.ToString();
			}
			
			GameObject questNumText = m_questIcon.transform.FindChild("QuestNumText").gameObject;
			
			// A level of 0 or below shows the story number with its suffix text. A positive level
			// hides both and shows a localized label looked up as "QuestLevel" plus the number.
			if(QuestDetail.QuestLevel <= 0){
				questNumText.GetComponent<Text>().text = QuestDetail.StoryNo.ToString();
				
				levelText.SetActive(false);

				waText.SetActive(true);
				questNumText.SetActive(true);
			}else{
				string questLevelText = LocalizedString.Get("QuestLevel" + QuestDetail.QuestLevel.ToString());
				levelText.GetComponent<Text>().text = questLevelText;
				
				levelText.SetActive(true);
				questNumText.SetActive(false);
				waText.SetActive(false);
			}

			//一旦フラグをそのままTrue
			bool isAllChallengeClear = true;

			// Without a cache record SetQuest stops here. The labels above are filled, but no
			// challenge marks, badge or plate sprite are set.
			QuestClass data = QuestCache.Find(detail.QuestNo);
			//クエストが見つからなかったら終了
			if(data == null){
				return ;
			}

			// isAllChallengeClear starts true and each challenge flag of 0 or below clears it. It
			// stays true only when all four flags are positive, and the badge below relies on
			// that.
			GameObject challengeClear01 = m_questIcon.transform.FindChild("CharengeBaseImage1/ClearImage").gameObject;
			if(data.Challenge1_Clear_Flag > 0){
				challengeClear01.SetActive(true);
			}else{
				isAllChallengeClear = false;
				challengeClear01.SetActive(false);
			}
			
			GameObject challengeClear02 = m_questIcon.transform.FindChild("CharengeBaseImage2/ClearImage").gameObject;
			if(data.Challenge2_Clear_Flag > 0){
				challengeClear02.SetActive(true);
			}else{
				isAllChallengeClear = false;
				challengeClear02.SetActive(false);
			}
			
			GameObject challengeClear03 = m_questIcon.transform.FindChild("CharengeBaseImage3/ClearImage").gameObject;
			if(data.Challenge3_Clear_Flag > 0){
				challengeClear03.SetActive(true);
			}else{
				isAllChallengeClear = false;
				challengeClear03.SetActive(false);	
			}
			
			GameObject challengeClear04 = m_questIcon.transform.FindChild("CharengeBaseImage4/ClearImage").gameObject;
			if(data.Challenge4_Clear_Flag > 0){
				challengeClear04.SetActive(true);
			}else{
				isAllChallengeClear = false;
				challengeClear04.SetActive(false);
			}

			GameObject newObj = m_questIcon.transform.FindChild("NewImage").gameObject;
			GameObject clearObj = m_questIcon.transform.FindChild("ClearImage").gameObject;
			GameObject completeObj = m_questIcon.transform.FindChild("CompleteImage").gameObject;

			newObj.SetActive(false);
			clearObj.SetActive(false);
			completeObj.SetActive(false);

			// Badge choice: never played shows New. Cleared with an unfinished challenge shows
			// Clear. Cleared with all four challenges shows Complete. Played but never cleared
			// shows no badge.
			if(data.Play_Cnt <= 0){
				newObj.SetActive(true);
			}else if(data.Clear_Cnt > 0 && isAllChallengeClear == false){
				clearObj.SetActive(true);
			}else if(data.Clear_Cnt > 0 && isAllChallengeClear == true){
				completeObj.SetActive(true);
			}

			// The plate sprite depends on the quest kind and loads asynchronously; LoadSprite
			// applies it when it arrives. Kinds at or below NORMAL, and INFINITE, get the normal
			// plate. EX and INFINITE_EX get the EX plate. UEX and kinds at or above INFINITE_UEX
			// get the UEX plate.
			if(detail.QuestKind <= (int)QuestCache.QuestKind.NORMAL
			|| detail.QuestKind == (int)QuestCache.QuestKind.INFINITE){
				SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync("QuestAtlas", "ui_episode_plate", typeof(Sprite), "Quest", LoadSprite, m_questIcon);
			}else if(detail.QuestKind == (int)QuestCache.QuestKind.EX
			|| detail.QuestKind == (int)QuestCache.QuestKind.INFINITE_EX){
				SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync("QuestAtlas", "ui_episode_plateex", typeof(Sprite), "Quest", LoadSprite, m_questIcon);
			}else if(detail.QuestKind == (int)QuestCache.QuestKind.UEX
			|| detail.QuestKind >= (int)QuestCache.QuestKind.INFINITE_UEX){
				SingletonBehaviour<ResourceManager>.Instance.LoadAllAsync("QuestAtlas", "ui_episode_plateuex", typeof(Sprite), "Quest", LoadSprite, m_questIcon);
			}
			
		}
		
		//ポジション登録
		public void SetPosition(Vector2 pos)
		{
			Position = pos;
			m_questIcon.GetComponent<RectTransform>().anchoredPosition = Position;
		}

		/// <summary>
		/// 判定処理
		/// </summary>
		/// <param name="_info">タッチ情報.</param>
		/// <param name="addX">移動幅.</param>
		public void CheckTouch( TouchInfo _info, float addX = 0)
		{
			//触ってる中で指を離した場合
			if (IsTouchBegan && QuestIcon.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.None)) {
				// If the icon reports a None event while pressed, the press is cancelled first, so
				// the Ended test below cannot count it.
				IsTouchBegan = false;
			}
			if (!IsTouchBegan && QuestIcon.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Began)) {
				IsTouchBegan = true;
			} else if (IsTouchBegan && QuestIcon.GetComponent<TouchImage>().CheackTouch(_info, TouchEventType.Ended)) {
				// Ended counts as a tap only when the strip drag stayed within -10 to speed (10)
				// units. A larger drag means the user was scrolling. Example: addX 25 returns
				// without setting IsTouch.
				if (addX > speed || addX < -10) {
					return ;
				}
				// The tap sound plays only while IsTouch is still clear, so repeated taps before
				// the caller handles the first are silent.
				if (IsTouch == false) {
					SoundManager.Play(275, -1, 100, false, false);
				}
				IsTouch=true;
			}
		}

		/// <summary>
		/// Async callback registered in SetQuest, with p.Data carrying the icon to update. A failed
		/// load, a result that is not a Sprite, or missing data leaves the icon as it was.
		/// </summary>
		public void LoadSprite(LoadParameter p) {
			if(!(p.IsFailed)) {
				Sprite spr=p.ResultObject as Sprite;
				if (spr == null) {
					return ;
				}

				GameObject go = p.Data as GameObject;
				if (go == null) {
					return ;
				}

				go.GetComponent<Image>().sprite = spr;
				go.SetActive(true);
			}
		}
	}
}
