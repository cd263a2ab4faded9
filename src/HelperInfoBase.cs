/*
 * Shows a detail panel for one selected helper and records whether the player pressed the back or
 * confirm button. Start wires the two buttons, makes eight hidden rarity stars and fills the
 * marquee; Update then fills the panel once for each helper handed in through SetSelectHelperData,
 * using master-data lookups for card, force, group, style, attack and special attack. The
 * m_isChangeImage flag links them: SetSelectHelperData clears it, Update fills the panel and sets
 * it. Other code polls IsBack and IsDecide and clears them with SetBack and SetDecide.
 */
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;

public class HelperInfoBase : MonoBehaviour
{
	/// <summary>
	/// Set to true by the NoButton listener and left true until a caller clears it with
	/// SetBack(false).
	/// </summary>
	private bool m_isBack = false;

	/// <summary>
	/// Set to true by the YesButton listener and left true until a caller clears it with
	/// SetDecide(false).
	/// </summary>
	private bool m_isDecide = false;

	/// <summary>
	/// Read on every Update pass while m_isChangeImage is false, so a helper must be set before the
	/// panel can fill.
	/// </summary>
	private HelperClass m_selectHelperData;

	/// <summary>
	/// False means the panel still shows old or no data; Update fills it and then sets this to true
	/// so the work runs once per selection.
	/// </summary>
	private bool m_isChangeImage;

	public bool IsBack()
	{
		return m_isBack;
	}
	public void SetBack(bool value)
	{
		m_isBack = value;
	}

	public bool IsDecide()
	{
		return m_isDecide;
	}
	public void SetDecide(bool value)
	{
		m_isDecide = value;
	}

	/// <summary>
	/// Clearing the flag here makes the next Update rebuild every label, gauge and image for the
	/// new helper.
	/// </summary>
	public void SetSelectHelperData(HelperClass value)
	{
		m_isChangeImage = false;
		m_selectHelperData = value;
	}

	/// <summary>
	/// Looks up a direct child named BlackImage on each call and switches it on or off.
	/// </summary>
	public void SetBlackImageActive(bool value)
	{	
		var TargetObject = gameObject.transform.FindChild("BlackImage").gameObject;
		TargetObject.SetActive(value);
	}

	private void Start()
	{
		m_isChangeImage = false;

		var StatusBaseImageTargetObject = gameObject.transform.FindChild("StatusBaseImage").gameObject;
		var NoButtonTargetObject = StatusBaseImageTargetObject.transform.FindChild("NoButton").gameObject;
		// The sound plays only on the first press while m_isBack is false, so repeated taps before
		// a caller resets the flag make no sound.
		NoButtonTargetObject.GetComponent<Button>().onClick.AddListener(()=>
			{
				if(!m_isBack)
				{
					SoundManager.Play(275, -1);
				}

				m_isBack = true;
			});

		var YesButtonTargetObject = StatusBaseImageTargetObject.transform.FindChild("YesButton").gameObject;
		// Same pattern as the back button: one sound per press until m_isDecide is cleared.
		YesButtonTargetObject.GetComponent<Button>().onClick.AddListener(()=>
			{
				if(!m_isDecide)
				{
					SoundManager.Play(275, -1);
				}

				m_isDecide = true;
			});

		{
			var CharaParamTragetObject = gameObject.transform.FindChild("CharaParam").gameObject;

			var RarityTragetObject = CharaParamTragetObject.transform.FindChild("Rarity").gameObject;
			
			var loadResource = ResourceManager.Instance.Load("Star", typeof(GameObject), "CharaRarityStar");
			// Makes eight inactive stars under Rarity; Update later shows the first RareNo of
			// them. Unity runs Start before the first Update, so the stars exist when Update
			// counts them.
			for (int i = 0; i < 8; i++)
			{
				GameObject CharaRarityStar = Instantiate(loadResource) as GameObject;
				CharaRarityStar.transform.SetParent(RarityTragetObject.transform);
				CharaRarityStar.transform.localScale = Vector3.one;
				CharaRarityStar.SetActive(false);
			}
		}
		
        var HelperInfoMarqueeTarget = gameObject.transform.FindChild("HelperImageMarquee/HelperInfoMarquee").gameObject;
		// Fills the marquee with the text list for the helper detail page.
		HelperInfoMarqueeTarget.GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.Quest_HelperDetail));
	}

	/// <summary>
	/// Callback for the async force-icon load. On failure it returns and the icon keeps its old
	/// sprite. GameObject.Find searches the whole scene by name, not just this panel's children.
	/// </summary>
	public void LoadCharaForceIcon(LoadParameter _parameter)
	{
		if (_parameter.IsFailed)
		{
			return;
		}
		GameObject.Find(_parameter.Data.ToString()).GetComponent<Image>().sprite = _parameter.ResultObject as Sprite;
	}

	// Update is called once per frame
	void Update ()
	{
		// If the card lookup returns null, the method returns before setting m_isChangeImage, so
		// the same lookup is tried again on the next frame.
		if(!m_isChangeImage)
		{
			LeaderCardClass leaderCardData = m_selectHelperData.LeaderCard;

			CardDetail CardDetailData = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find(leaderCardData.ItemNo);
			if(CardDetailData == null){
				return;
			}

			var HelperCharaViewTargetObject = gameObject.transform.FindChild("HelperCharaView").gameObject;
			
			var HelperCharaDetailImageTargetObject = HelperCharaViewTargetObject.transform.FindChild("HelperCharaDetailImage").gameObject;

			var CharaImageSprite = ResourceManager.Instance.Load(CardDetailData.ImageBaseName + "_large", typeof(Sprite), "CharaImage") as Sprite;
			HelperCharaDetailImageTargetObject.GetComponent<Image>().sprite = CharaImageSprite;
			
			var UserNameImageTargetObject = this.gameObject.transform.FindChild("UserNameImage").gameObject;

			var UserNameTextTargetObject = UserNameImageTargetObject.transform.FindChild("Text").gameObject;
			UserNameTextTargetObject.GetComponent<Text>().text = m_selectHelperData.Player_Name;
			
			var CharaParamTragetObject = gameObject.transform.FindChild("CharaParam").gameObject;
			
			var CharaNameTextTargetObject = CharaParamTragetObject.transform.FindChild("Name").gameObject;
			CharaNameTextTargetObject.GetComponent<Text>().text = CardDetailData.Name;
			
			var ForceInfoTargetObject = CharaParamTragetObject.transform.FindChild("ForceInfo").gameObject;
			
			var ForceNameTextTargetObject = ForceInfoTargetObject.transform.FindChild("ForceName").gameObject;
			var ForceDetailData = SingletonBehaviour<Master>.Instance.FindEntity<ForceEntity>().Find(CardDetailData.ForceNo);
			ForceNameTextTargetObject.GetComponent<Text>().text = "勢力　" + ForceDetailData.Name;
			
			var GroupNameTextTargetObject = ForceInfoTargetObject.transform.FindChild("GroupName").gameObject;
			var GroupDetailData = SingletonBehaviour<Master>.Instance.FindEntity<GroupEntity>().Find(CardDetailData.GroupNo);
			GroupNameTextTargetObject.GetComponent<Text>().text = "GRP　" + GroupDetailData.Name;

			{
				// Force numbers below 4 map to their own two-digit bundle, for example ForceNo 2
				// gives "ui_charalist_filterbutton_02". Any value of 4 or more shares the "_04"
				// bundle, so ForceNo 7 also loads "_04".
				string loadAssetBundleName = "";
				if(CardDetailData.ForceNo < 4)
				{
					loadAssetBundleName = "ui_charalist_filterbutton_"+CardDetailData.ForceNo.ToString("00");
				}
				else
				{
					loadAssetBundleName = "ui_charalist_filterbutton_04";
				}
				// The sprite is set later by LoadCharaForceIcon, so the icon may appear a few
				// frames after the rest of the panel.
				ResourceManager.Instance.LoadAsync(loadAssetBundleName, typeof(UnityEngine.Sprite), string.Empty, LoadCharaForceIcon, "ForceIcon");
			}
			
			var RarityTragetObject = CharaParamTragetObject.transform.FindChild("Rarity").gameObject;

			// The counter starts at 1 for the first child. With RareNo 5, children 1 to 5 are
			// shown and 6 to 8 are hidden.
			int cnt = 0;
			foreach (Transform gm in RarityTragetObject.transform)
			{
				cnt ++;
				if(cnt > CardDetailData.RareNo){
					gm.gameObject.SetActive(false);
				}else{
					gm.gameObject.SetActive(true);
				}
			}
			HelperCharaViewTargetObject.GetComponent<Effect>().SetRarity(CardDetailData.RareNo);
			
			var StatusBaseImageTargetObject = gameObject.transform.FindChild("StatusBaseImage").gameObject;
			
			var Param1AreaTargetObject = StatusBaseImageTargetObject.transform.FindChild("Param1Area").gameObject;
			
			var CharaLevelTextTargetObject = Param1AreaTargetObject.transform.FindChild("CharaLevelText").gameObject;
			// Shown as current level over the card's max level, for example 30/50.
			CharaLevelTextTargetObject.GetComponent<Text>().text = m_selectHelperData.LeaderCard.CardLevel.ToString() + "/" + CardDetailData.CardLevelMax.ToString();
			
			var GaugeImageTargetObject = Param1AreaTargetObject.transform.FindChild("GaugeImage").gameObject;
			// The gauge here is always hidden and the evolution text is a fixed string, whatever
			// the card.
			GaugeImageTargetObject.SetActive(false);

			var EvoInfoImageTargetObject = Param1AreaTargetObject.transform.FindChild("EvoInfoImage").gameObject;
			
			var EvoInfoTextTargetObject = EvoInfoImageTargetObject.transform.FindChild("Text").gameObject;
			EvoInfoTextTargetObject.GetComponent<Text>().text = "1段進化可能";

			var Param2AreaTargetTargetObject = StatusBaseImageTargetObject.transform.FindChild("Param2Area").gameObject;
			
			var HpTitleTextTargetObject = Param2AreaTargetTargetObject.transform.FindChild("HPTitleText").gameObject;
			// The second argument picks the stat in setGauge: 0 is HP, 1 is attack, and any other
			// value is recovery.
			setGauge(HpTitleTextTargetObject, 0, leaderCardData);
			
			var AtkTitleTextTargetObject = Param2AreaTargetTargetObject.transform.FindChild("ATKTitleText").gameObject;
			setGauge(AtkTitleTextTargetObject, 1, leaderCardData);
			
			var RcTitleTextTargetObject = Param2AreaTargetTargetObject.transform.FindChild("RCTitleText").gameObject;
			setGauge(RcTitleTextTargetObject, 2, leaderCardData);
			
			var Style1ImageTargetObject = StatusBaseImageTargetObject.transform.FindChild("Style1Image").gameObject;
			// A style number of 0 or less means no style, and the slot is hidden.
			if(m_selectHelperData.LeaderCard.Style1No > 0)
			{
				var CharaStyleData = SingletonBehaviour<Master>.Instance.FindEntity<CharaStyleEntity>().Find(leaderCardData.Style1No);
				
				Style1ImageTargetObject.SetActive(true);
				
				var nameText = Style1ImageTargetObject.transform.FindChild("NameText").gameObject;
				nameText.GetComponent<Text>().text = CharaStyleData.Name;
				
				var levelText = Style1ImageTargetObject.transform.FindChild("LevelText").gameObject;
				levelText.GetComponent<Text>().text = "Lv" + leaderCardData.Style1Lv.ToString();
			}
			else
			{
				Style1ImageTargetObject.SetActive(false);
			}
			
			var Style2ImageTargetObject = StatusBaseImageTargetObject.transform.FindChild("Style2Image").gameObject;
			if(m_selectHelperData.LeaderCard.Style2No > 0)
			{
				var CharaStyleData = SingletonBehaviour<Master>.Instance.FindEntity<CharaStyleEntity>().Find(leaderCardData.Style2No);

				Style2ImageTargetObject.SetActive(true);
				
				var nameText = Style2ImageTargetObject.transform.FindChild("NameText").gameObject;
				nameText.GetComponent<Text>().text = CharaStyleData.Name;
				
				var levelText = Style2ImageTargetObject.transform.FindChild("LevelText").gameObject;
				levelText.GetComponent<Text>().text = "Lv" + leaderCardData.Style2Lv.ToString();
			}
			else
			{
				Style2ImageTargetObject.SetActive(false);
			}
			
			var Action1ImageTargetObject = StatusBaseImageTargetObject.transform.FindChild("Action1Image").gameObject;
			// Attack slots follow the same rule: a number of 0 or less hides the slot.
			if(CardDetailData.AttackNo1 > 0)
			{
				var AttackDetailData = SingletonBehaviour<Master>.Instance.FindEntity<AttackEntity>().Find(CardDetailData.AttackNo1);
				
				Action1ImageTargetObject.SetActive(true);
				
				var nameText = Action1ImageTargetObject.transform.FindChild("NameText").gameObject;
				nameText.GetComponent<Text>().text = AttackDetailData.Name;
			}
			else
			{
				Action1ImageTargetObject.SetActive(false);
			}
			
			var Action2ImageTargetObject = StatusBaseImageTargetObject.transform.FindChild("Action2Image").gameObject;
			if(CardDetailData.AttackNo2 > 0)
			{
				var AttackDetailData = SingletonBehaviour<Master>.Instance.FindEntity<AttackEntity>().Find(CardDetailData.AttackNo2);
				
				Action2ImageTargetObject.SetActive(true);
				
				var nameText = Action2ImageTargetObject.transform.FindChild("NameText").gameObject;
				nameText.GetComponent<Text>().text = AttackDetailData.Name;
			}
			else
			{
				Action2ImageTargetObject.SetActive(false);
			}

			//　とくぎ情報
			var SpImageTargetObject = StatusBaseImageTargetObject.transform.FindChild("SpImage").gameObject;
			if(CardDetailData.SpecialAttackNo > 0)
			{
				var SpecialAttackDetailData = SingletonBehaviour<Master>.Instance.FindEntity<SpecialAttackEntity>().Find(CardDetailData.SpecialAttackNo);
				
				SpImageTargetObject.SetActive(true);
				
				var nameText = SpImageTargetObject.transform.FindChild("NameText").gameObject;
				nameText.GetComponent<Text>().text = SpecialAttackDetailData.Name;

				var levelText = SpImageTargetObject.transform.FindChild("LevelText").gameObject;
				levelText.GetComponent<Text>().text = "Lv" + leaderCardData.SpecialAttackLevel.ToString();

				var turnText = SpImageTargetObject.transform.FindChild("TurnText").gameObject;
				// The turn count comes from CardCache.GetSpTurn, using the skill's turn range, the
				// card's current skill level and the skill's max level.
				int SpTurnValue = CardCache.GetSpTurn(
					SpecialAttackDetailData.LevelTurnMin, SpecialAttackDetailData.LevelTurnMax,
					leaderCardData.SpecialAttackLevel, SpecialAttackDetailData.SpecialAttackLevelMax);
				turnText.GetComponent<Text>().text = "ターン" + SpTurnValue.ToString();
			}
			else
			{
				SpImageTargetObject.SetActive(false);
			}

			// Set only after every field is filled. An exception earlier in this block leaves the
			// flag false, so the block runs again next frame.
			m_isChangeImage = true;
		}
	}

	/// <summary>
	/// 余剰経験値を求める
	/// </summary>
	/// <returns>The extra exp.</returns>
	/// <param name="nowExp">Now exp.</param>
	/// <param name="rareNo">Rare no.</param>
	/// <param name="growthNo">Growth no.</param>
	/// <param name="nowLevel">Now level.</param>
	private int CalcExtraExp(int nowExp, int rareNo, int growthNo, int nowLevel){
		
		//レベルupに必要なexp
		int needExp = Calc.CalcLvupExp(rareNo, growthNo, nowLevel);
		//余剰経験値
		int extraExp = nowExp - needExp;

		// The result is the current exp minus the exp needed for the next level, so it can be
		// negative. For example, nowExp 1200 with needExp 1000 gives 200.
		return extraExp;
	}

	/// <summary>
	/// Draws one stat row. The whole bar's width shows the card's total cap (base max plus
	/// limit-break max) against a fixed scale of 10000. Inside it, the main bar shows the current
	/// base value and a yellow bar shows the limit-break bonus, both as fractions of that cap.
	/// </summary>
	private void setGauge(GameObject TitleText, int no, LeaderCardClass leaderCardClass)
	{
		float gaugeWidth = 150.0F;
		
		float limit_gauge = 10000.0F;
		
		CardDetail cardData = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find(leaderCardClass.ItemNo);
		
		int now = 0;
		int add = 0;
		
		int now_limit = 0;
		int add_limit = 0;
		
		Color gaugeColor = Color.grey;
		
		var AddText = TitleText.transform.FindChild("AddText").gameObject;
		
		// Each branch sets the bonus label, the base and bonus values, the two caps and the bar
		// color for one stat. The label is hidden when the bonus is zero or less.
		if(no == 0){
			add = leaderCardClass.LimitbreakHp;
			if(add > 0)
			{
				AddText.SetActive(true);
				AddText.GetComponent<Text>().text = "+" + add.ToString();
			} else {
				AddText.SetActive(false);
			}
			
			now = leaderCardClass.Hp;
			
			now_limit = cardData.HpMax;
			add_limit = cardData.LimitbreakHpMax;
			
			gaugeColor = Color.green;
		}
		else if (no == 1)
		{
			add = leaderCardClass.LimitbreakAttack;
			if(add > 0)
			{
				AddText.SetActive(true);
				AddText.GetComponent<Text>().text = "+" + add.ToString();
			} else {
				AddText.SetActive(false);
			}
			
			now = leaderCardClass.Attack;
			
			now_limit = cardData.AttackMax;
			add_limit = cardData.LimitbreakAttackMax;
			
			gaugeColor = Color.red;
		}
		else
		{
			add = leaderCardClass.LimitbreakRecover;
			if(add > 0) 
			{
				AddText.SetActive(true);
				AddText.GetComponent<Text>().text = "+" + add.ToString();
			} else {
				AddText.SetActive(false);
			}
			
			now = leaderCardClass.Recover;
			
			now_limit = cardData.RecoverMax;
			add_limit = cardData.LimitbreakRecoverMax;
			
			gaugeColor = Color.magenta;
		}
		
		var nowText = TitleText.transform.FindChild("NumText").gameObject;
		// The number shows base plus bonus, for example 2000 + 500 shows 2500.
		nowText.GetComponent<Text>().text = (now + add).ToString();
		
		var GaugeImage = TitleText.transform.FindChild("GaugeImage").gameObject;
		
		float all = (float)(now_limit + add_limit);
		float enable = (float)now;
		float add_enable = (float)add;
		
		// The cap is clamped to 1 so large caps never draw wider than the full gauge. For example,
		// caps of 3000 + 1000 give 4000 / 10000 = 0.4, so the gauge x-scale is 0.4.
		float all_size = all / limit_gauge;
		
		if(all_size > 1.0F) 
		{
			all_size = 1.0F;
		}
		
		Vector3 gauge = GaugeImage.transform.localScale;
		gauge.x = all_size;
		GaugeImage.transform.localScale = gauge;
		
		float all_width = all_size * gaugeWidth;
		
		Vector3 pos = nowText.transform.localPosition;
		// Puts the number just past the end of the gauge. In the example, 0.4 × 150 = 60, so x is
		// 57 + 60 = 117.
		pos.x = 57.0F + all_width;
		nowText.transform.localPosition = pos;
		
		// A cap total of zero skips the bars, which also avoids dividing by zero below. In that
		// case the bar keeps whatever scale and color it had before.
		if(all > 0.0F)
		{
			var BarImage = GaugeImage.transform.FindChild("BarImage").gameObject;
			BarImage.GetComponent<Image>().color = gaugeColor;
			
			// In the example, a base value of 2000 out of 4000 gives a bar scale of 0.5.
			float enable_size = enable / all;
			
			Vector3 bar = BarImage.transform.localScale;
			bar.x = enable_size; 
			BarImage.transform.localScale = bar;
			
			var AddBarImage = GaugeImage.transform.FindChild("AddBarImage").gameObject;
			
			if(add_enable > 0.0F)
			{
				AddBarImage.SetActive(true);
				AddBarImage.GetComponent<Image>().color = Color.yellow;
				
				// In the example, a bonus of 500 gives 500 / 4000 = 0.125. The yellow bar starts
				// where the main bar ends: 0.5 × 150 = 75 in the gauge's local space.
				float add_enable_size = add_enable / all;
				
				Vector3 add_bar = AddBarImage.transform.localScale;
				add_bar.x = add_enable_size;
				AddBarImage.transform.localScale = add_bar;
				
				float add_pos = enable_size * gaugeWidth;
				
				Vector3 add_bar_pos = AddBarImage.transform.localPosition;
				add_bar_pos.x = add_pos;
				AddBarImage.transform.localPosition = add_bar_pos;
				
				// The bonus label takes the number's old spot at the end of the gauge, and the
				// number is then moved 50 units to the right of it.
				AddText.transform.localPosition = pos;
				
				Vector3 text_pos = AddText.transform.localPosition;
				text_pos.x += 50.0F;
				nowText.transform.localPosition = text_pos;
			} else {
				AddBarImage.SetActive(false);
			}
		}
	}
}
