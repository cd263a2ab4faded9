/*
 * Builds and runs a helper-selection window. Once the HelperIcon prefab finishes loading, reset
 * creates one helperObject for each eligible entry in HelperCache, filtered by four force toggles,
 * and each helperObject builds its icon, style rows, three stat gauges and input listeners. The
 * buttons and long presses only set flags (IsSelect, IsGoDetail) on a helperObject, and Update
 * polls those flags every frame to open the character detail dialog or to copy the chosen friend
 * code into m_selectFriendCode. The owning code reads the outcome through IsBack and
 * GetSelectFriendCode, and SetStart replays the slide-in animation. onSubSort rewrites the status
 * text on every frame icon according to a cycling index.
 */
using PRIROVEL.CharaDetail;
using PRIROVEL.Engine;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// Start looks up its children by fixed paths such as Window, ButtonClose and
/// Window/ImageBgMask/BgBase2/BgBase1, so the prefab hierarchy must contain exactly these names.
/// </summary>
public class HelperList : MonoBehaviour
{
	/// <summary>
	/// Plain class, not a component, that holds one helper's instantiated icon, its CharaFrame and
	/// the flags that its listeners set and HelperList.Update reads and clears.
	/// </summary>
	public class helperObject
	{
		/// <summary>
		/// Root of the instantiated HelperIcon prefab, parented under the list's content panel.
		/// </summary>
		private GameObject m_obj;

		/// <summary>
		/// CharaFrame instance placed inside FrameImage; onSubSort calls GetComponent on it for
		/// every entry to write the status text.
		/// </summary>
		private GameObject m_cFrame;

		/// <summary>
		/// Set to true by a tap on the icon or the frame and cleared by Update after it copies
		/// FriendCode into the window's selection.
		/// </summary>
		private bool m_isSelect;

		/// <summary>
		/// Key passed to HelperCache.Find when the detail dialog opens, and the value handed back
		/// as the selected helper.
		/// </summary>
		private string m_friendCode;

		/// <summary>
		/// Raised by a long press and consumed by Update; while it is set, the frame's tap listener
		/// returns without selecting.
		/// </summary>
		private bool m_isGoDetail;

		/// <summary>
		/// When true, the long-press listener returns without asking for the detail dialog.
		/// </summary>
		private bool m_isGoSelect;

		/// <summary>
		/// BuffImages instance for style 1; it stays null when the style lookup fails, and Create
		/// checks for that before tinting.
		/// </summary>
		private GameObject m_buffImage1;

		private GameObject m_buffImage2;

		/// <summary>
		/// Leader card taken from the HelperClass; onSubSort reads its level and base Attack and Hp
		/// from here.
		/// </summary>
		private LeaderCardClass m_leaderCardClass;

		/// <summary>
		/// Hp, Attack and Recover hold the displayed totals (base plus limit break plus buff
		/// bonus); onSubSort shows them in modes 1 to 3.
		/// </summary>
		private int m_hp;

		private int m_attack;

		private int m_recover;

		public GameObject Obj
		{
			get
			{
				return this.m_obj;
			}
			set
			{
				this.m_obj = value;
			}
		}

		public GameObject CFrame
		{
			get
			{
				return this.m_cFrame;
			}
			set
			{
				this.m_cFrame = value;
			}
		}

		public bool IsSelect
		{
			get
			{
				return this.m_isSelect;
			}
			set
			{
				this.m_isSelect = value;
			}
		}

		public string FriendCode
		{
			get
			{
				return this.m_friendCode;
			}
			set
			{
				this.m_friendCode = value;
			}
		}

		public bool IsGoDetail
		{
			get
			{
				return this.m_isGoDetail;
			}
			set
			{
				this.m_isGoDetail = value;
			}
		}

		public bool IsGoSelect
		{
			get
			{
				return this.m_isGoSelect;
			}
			set
			{
				this.m_isGoSelect = value;
			}
		}

		public GameObject BuffImage1
		{
			get
			{
				return this.m_buffImage1;
			}
			set
			{
				this.m_buffImage1 = value;
			}
		}

		public GameObject BuffImage2
		{
			get
			{
				return this.m_buffImage2;
			}
			set
			{
				this.m_buffImage2 = value;
			}
		}

		public LeaderCardClass LeaderCardClass
		{
			get
			{
				return this.m_leaderCardClass;
			}
			set
			{
				this.m_leaderCardClass = value;
			}
		}

		public int Hp
		{
			get
			{
				return this.m_hp;
			}
			set
			{
				this.m_hp = value;
			}
		}

		public int Attack
		{
			get
			{
				return this.m_attack;
			}
			set
			{
				this.m_attack = value;
			}
		}

		public int Recover
		{
			get
			{
				return this.m_recover;
			}
			set
			{
				this.m_recover = value;
			}
		}

		/// <summary>
		/// Builds the icon for one helper under parent and wires its input; index only reaches
		/// CharaFrame.SetParam. The steps run in order: header texts, the two style rows, alpha by
		/// friend status, team buff analysis, then the three gauges and the frame. If the selected
		/// team has fewer than six member slots, the method returns before the gauges, stat texts
		/// and CharaFrame are set up.
		/// </summary>
		public void Create(int index, GameObject parent, HelperClass helperClass, int questNo)
		{
			bool isFriend = false;
			// A FriendStatus of 3 or more counts as a friend. For example, 2 gives false, which
			// hides FriendImage and draws the style rows at half alpha.
			if (helperClass.FriendStatus >= 3)
			{
				isFriend = true;
			}
			this.LeaderCardClass = helperClass.LeaderCard;
			// Loaded synchronously here; HelperList only calls Create after its asynchronous load
			// of the same asset has finished.
			this.m_obj = (UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("HelperIcon", typeof(GameObject), "Quest")) as GameObject);
			this.m_obj.transform.SetParent(parent.transform);
			(this.m_obj.GetComponent<RectTransform>()).anchoredPosition = Vector2.zero;
			// Tapping the icon's Button marks it selected. The sound plays only on the first tap,
			// because IsSelect stays true until Update clears it.
			GameObject obj = this.m_obj.transform.FindChild("Button").gameObject;
			(obj.GetComponent<Button>()).onClick.AddListener(delegate()
			{
				if (!this.IsSelect)
				{
					SoundManager.Play(275, -1, 100, false, false);
				}
				this.IsSelect = true;
			});
			this.FriendCode = helperClass.FriendCode;
			// Child paths from here on are fixed names in the HelperIcon prefab; if a path is
			// absent, reading .gameObject from the null result throws.
			GameObject nameText = this.m_obj.transform.FindChild("HeaderImage/NameText").gameObject;
			nameText.GetComponent<Text>().text = helperClass.Player_Name;
			GameObject lvText = this.m_obj.transform.FindChild("HeaderImage/LVText").gameObject;
			// The rank label is a fixed literal followed by the helper's player level.
			lvText.GetComponent<Text>().text = "ランク " + helperClass.Level;
			GameObject charaNameText = this.m_obj.transform.FindChild("CharaStatus/CharaNameText").gameObject;
			// cardDetail is looked up once by item number and reused for the name, the chara,
			// force and group numbers, the stat maxima and the frame image.
			CardDetail cardDetail = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find(helperClass.LeaderCard.ItemNo);
			charaNameText.GetComponent<Text>().text = cardDetail.Name;
			GameObject charaLevelText = this.m_obj.transform.FindChild("CharaStatus/CharaLevelText").gameObject;
			charaLevelText.GetComponent<Text>().text = "Lv " + helperClass.LeaderCard.CardLevel;
			GameObject friendImage = this.m_obj.transform.FindChild("HeaderImage/FriendImage").gameObject;
			if (isFriend)
			{
				friendImage.SetActive(true);
			}else
            {
                friendImage.SetActive(false);
            }
            GameObject charaStyle = this.m_obj.transform.FindChild("CharaStyle").gameObject;
			GameObject styleTitle1 = charaStyle.transform.FindChild("StyleTitle1").gameObject;
			// color keeps StyleTitle1's colour from the prefab; only its alpha changes later, and
			// the result is then applied to all six style texts.
			Color color = styleTitle1.GetComponent<Text>().color;
			GameObject styleIcon1 = styleTitle1.transform.FindChild("StyleIconImage").gameObject;
			// White tint that receives the same alpha and is applied to the buff icon images.
			Color white = new Color(1f, 1f, 1f, 1f);
			GameObject styleLv1 = charaStyle.transform.FindChild("StyleLv1").gameObject;
			GameObject styleName1 = charaStyle.transform.FindChild("StyleName1").gameObject;
			GameObject styleTitle2 = charaStyle.transform.FindChild("StyleTitle2").gameObject;
			GameObject styleIcon2 = styleTitle2.transform.FindChild("StyleIconImage").gameObject;
			GameObject styleLv2 = charaStyle.transform.FindChild("StyleLv2").gameObject;
			GameObject styleName2 = charaStyle.transform.FindChild("StyleName2").gameObject;
			// If the master table doesn't resolve the style number (Find returns null), this style
			// row's title, level and name are hidden and no buff images are created.
			CharaStyleDetail charaStyleDetail = SingletonBehaviour<Master>.Instance.FindEntity<CharaStyleEntity>().Find(helperClass.LeaderCard.Style1No);
			if (charaStyleDetail != null)
			{
				int styleBuffGroupNo = charaStyleDetail.StyleBuffGroupNo;
				StyleBuffDetail styleBuff = SingletonBehaviour<Master>.Instance.FindEntity<StyleBuffEntity>().Find(styleBuffGroupNo);
				// The BuffImages instance is nested under the style icon, offset 10 units to the
				// right, and receives the buff group linked to the style.
				this.BuffImage1 = (UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("BuffImages", typeof(GameObject), "Quest")) as GameObject);
				this.BuffImage1.transform.SetParent(styleIcon1.transform);
				this.BuffImage1.GetComponent<BuffImages>().SetBuffIcons(styleBuff, "Quest");
				(this.BuffImage1.GetComponent<RectTransform>()).anchoredPosition = new Vector2(10f, 0f);
				styleLv1.GetComponent<Text>().text = "Lv" + helperClass.LeaderCard.Style1Lv;
				styleName1.GetComponent<Text>().text = charaStyleDetail.Name;
			}
			else
			{
				styleTitle1.SetActive(false);
				styleLv1.SetActive(false);
				styleName1.SetActive(false);
			}
			// Style 2 follows the same steps as style 1, using Style2No and Style2Lv and the
			// second row's objects.
			CharaStyleDetail charaStyleDetail2 = SingletonBehaviour<Master>.Instance.FindEntity<CharaStyleEntity>().Find(helperClass.LeaderCard.Style2No);
			if (charaStyleDetail2 != null)
			{
				int styleBuffGroupNo2 = charaStyleDetail2.StyleBuffGroupNo;
				StyleBuffDetail styleBuff2 = SingletonBehaviour<Master>.Instance.FindEntity<StyleBuffEntity>().Find(styleBuffGroupNo2);
				this.BuffImage2 = (UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("BuffImages", typeof(GameObject), "Quest")) as GameObject);
				this.BuffImage2.transform.SetParent(styleIcon2.transform);
				this.BuffImage2.GetComponent<BuffImages>().SetBuffIcons(styleBuff2, "Quest");
				(this.BuffImage2.GetComponent<RectTransform>()).anchoredPosition = new Vector2(10f, 0f);
				styleLv2.GetComponent<Text>().text = "Lv" + helperClass.LeaderCard.Style2Lv;
				styleName2.GetComponent<Text>().text = charaStyleDetail2.Name;
			}
			else
			{
				styleTitle2.SetActive(false);
				styleLv2.SetActive(false);
				styleName2.SetActive(false);
			}
			// Non-friends get alpha 0.5 on all style texts and buff icons, while friends stay
			// fully opaque. Rows hidden above still receive the colour.
			if (isFriend)
			{
				color.a = 1f;
				white.a = 1f;
			}
			else
			{
				color.a = 0.5f;
				white.a = 0.5f;
			}
			styleTitle1.GetComponent<Text>().color = color;
			styleLv1.GetComponent<Text>().color = color;
			styleName1.GetComponent<Text>().color = color;
			styleTitle2.GetComponent<Text>().color = color;
			styleLv2.GetComponent<Text>().color = color;
			styleName2.GetComponent<Text>().color = color;
			if (this.BuffImage1 != null)
			{
				// Only direct children of the BuffImages object are tinted, and children without
				// an Image are skipped.
				foreach (Transform transform in this.BuffImage1.transform)
				{
					Image component = transform.GetComponent<Image>();
					if (!(component == null))
					{
						component.color = white;
					}
				}
			}
			if (this.BuffImage2 != null)
			{
				foreach (Transform transform2 in this.BuffImage2.transform)
				{
					Image component2 = transform2.GetComponent<Image>();
					if (!(component2 == null))
					{
						component2.color = white;
					}
				}
			}
			// Each stat is split into a base value, a limit-break value and a buff bonus, and the
			// total is base plus limit break. No buff below adds to hpBonus, so the HP style bar
			// gets scale 0 and Hp equals totalHp.
			int charaParamMaxValue = GaugeUtil.GetCharaParamMaxValue();
			int attack = helperClass.LeaderCard.Attack;
			int limitbreakAttack = helperClass.LeaderCard.LimitbreakAttack;
			int totalAttack = attack + limitbreakAttack;
			int attackBonus = 0;
			int hp = helperClass.LeaderCard.Hp;
			int limitbreakHp = helperClass.LeaderCard.LimitbreakHp;
			int totalHp = hp + limitbreakHp;
			int hpBonus = 0;
			int recover = helperClass.LeaderCard.Recover;
			int limitbreakRecover = helperClass.LeaderCard.LimitbreakRecover;
			int totalRecover = recover + limitbreakRecover;
			int recoverBonus = 0;
			// Buff bonuses come from the team currently selected in TeamCache.
			int selectTeamNo = TeamCache.SelectTeamNo;
			TeamClass teamClass = TeamCache.Find(selectTeamNo);
			int memberCount = 0;
			// Counts the leading members up to the first one with a negative Serial. For example,
			// serials 5, 8, -1 give 2, and that count becomes the helper's slot in actorParam.
			foreach (TeamMemberClass current in teamClass.MemberList)
			{
				if (current.Serial < 0L)
				{
					break;
				}
				memberCount++;
			}
			// With fewer than six member slots the method stops here: Hp, Attack and Recover stay
			// 0, the gauges keep their prefab state and no CharaFrame is created.
			if (teamClass.MemberList.Count < 6)
			{
				return;
			}
			List<BuffDebuff.Buff> buffList = TeamCache.GetBuffList();
			// The helper is modelled as an extra ally actor placed after the counted members, so
			// AnalyzeForUI can decide which team buffs apply to its chara, force and group.
			BattleActor.ActorParam actorParam = new BattleActor.ActorParam();
			actorParam.No = memberCount;
			actorParam.Order = memberCount;
			actorParam.Idx = memberCount;
			actorParam.CardNo = 0;
			actorParam.CharaNo = cardDetail.CharaNo;
			actorParam.ForceNo = cardDetail.ForceNo;
			actorParam.GroupNo = cardDetail.GroupNo;
			actorParam.IsEnemy = false;
			BuffDebuff.BuffResult[] array = BuffDebuff.AnalyzeForUI(buffList.ToArray(), actorParam);
			for (int i = 0; i < array.Length; i++)
			{
				BuffDebuff.BuffResult buffResult = array[i];
				BuffTypeDetail buffTypeDetail = SingletonBehaviour<Master>.Instance.FindEntity<BuffTypeEntity>().Find((int)buffResult.BuffId);
				Debug.Log(string.Concat(new object[]
				{
					"target buff:",
					buffResult.BuffId,
					" ",
					buffResult.Power
				}));
				string text = string.Empty;
				text = text + PRIROVEL.Utility.Text.ReplaceBuffMyParam(buffResult.BuffId, buffTypeDetail.Info, buffResult.Power) + " ";
				// Only AttackPower and RecoveryPower results add a bonus. Power multiplies the
				// total and the result is truncated to int: totalAttack 1200 with Power 0.25 adds
				// 300. Several matching results add up.
				if (buffResult.BuffId == BuffDebuff.BuffId.AttackPower)
				{
					attackBonus += (int)(totalAttack * buffResult.Power);
				}
				else if (buffResult.BuffId == BuffDebuff.BuffId.RecoveryPower)
				{
					recoverBonus += (int)(totalRecover * buffResult.Power);
				}
			}
			// The gauge maximum is the card's max plus its limit-break max. It is replaced by the
			// global cap when it exceeds the cap or is not positive, so the divisions below use a
			// positive divisor whenever the cap is positive.
			int hpMax = cardDetail.HpMax + cardDetail.LimitbreakHpMax;
			if (hpMax > charaParamMaxValue || hpMax <= 0)
			{
				hpMax = charaParamMaxValue;
			}
			GameObject hpGauge = this.m_obj.transform.FindChild("CharaStatus/HPTitleText/GaugeImage").gameObject;
			Vector3 localScale = hpGauge.transform.localScale;
			// The outer gauge width is the card maximum relative to the global cap. For example,
			// hpMax 800 with a cap of 1000 gives 0.8; the clamp keeps it at 1 or below.
			float hpGaugeScale = (float)hpMax / (float)charaParamMaxValue;
			if (hpGaugeScale > 1f)
			{
				hpGaugeScale = 1f;
			}
			localScale.x = hpGaugeScale;
			hpGauge.transform.localScale = localScale;
			GameObject hpBar = this.m_obj.transform.FindChild("CharaStatus/HPTitleText/GaugeImage/BarImage").gameObject;
			// Bar scales are fractions of hpMax. With hp 600 and limitbreakHp 100 over hpMax 800,
			// the base bar is 0.75 and the limit-break bar is 0.125.
			float hpBarScale = (float)hp / (float)hpMax;
			Vector3 localScale2 = hpBar.transform.localScale;
			localScale2.x = hpBarScale;
			hpBar.transform.localScale = localScale2;
			GameObject hpLimitBreakBar = this.m_obj.transform.FindChild("CharaStatus/HPTitleText/GaugeImage/LimitBreakBarImage").gameObject;
			float hpLimitBreakScale = (float)limitbreakHp / (float)hpMax;
			Vector2 anchoredPosition = hpLimitBreakBar.GetComponent<RectTransform>().anchoredPosition;
			// The limit-break bar moves right by the drawn width of the base bar (sizeDelta.x
			// times its scale), so it starts where the base bar ends.
			anchoredPosition.x += hpBar.GetComponent<RectTransform>().sizeDelta.x * hpBarScale;
			hpLimitBreakBar.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
			Vector3 localScale3 = hpLimitBreakBar.transform.localScale;
			localScale3.x = hpLimitBreakScale;
			hpLimitBreakBar.transform.localScale = localScale3;
			GameObject hpStyleBar = this.m_obj.transform.FindChild("CharaStatus/HPTitleText/GaugeImage/StyleBarImage").gameObject;
			float hpStyleScale = (float)hpBonus / (float)hpMax;
			Vector2 anchoredPosition2 = hpStyleBar.GetComponent<RectTransform>().anchoredPosition;
			// The style bar moves past both earlier bars. For example, widths of 200 at scales
			// 0.75 and 0.125 shift it 150 + 25 = 175 units.
			anchoredPosition2.x += hpBar.GetComponent<RectTransform>().sizeDelta.x * hpBarScale + hpLimitBreakBar.GetComponent<RectTransform>().sizeDelta.x * hpLimitBreakScale;
			hpStyleBar.GetComponent<RectTransform>().anchoredPosition = anchoredPosition2;
			Vector3 localScale4 = hpStyleBar.transform.localScale;
			localScale4.x = hpStyleScale;
			hpStyleBar.transform.localScale = localScale4;
			GameObject hpNumText = this.m_obj.transform.FindChild("CharaStatus/HPTitleText/NumText").gameObject;
			// Stored on the object as well as shown, so onSubSort can show it again in mode 2.
			this.Hp = totalHp + hpBonus;
			hpNumText.GetComponent<Text>().text = this.Hp.ToString();
			// Attack repeats the HP gauge layout, with attackBonus feeding its style bar and the
			// Attack total shown in mode 1.
			int attackMax = cardDetail.AttackMax + cardDetail.LimitbreakAttackMax;
			if (attackMax > charaParamMaxValue || attackMax <= 0)
			{
				attackMax = charaParamMaxValue;
			}
			GameObject attackGauge = this.m_obj.transform.FindChild("CharaStatus/AtkTitleText/GaugeImage").gameObject;
			Vector3 localScale5 = attackGauge.transform.localScale;
			float attackGaugeScale = (float)attackMax / (float)charaParamMaxValue;
			if (attackGaugeScale > 1f)
			{
				attackGaugeScale = 1f;
			}
			localScale5.x = attackGaugeScale;
			attackGauge.transform.localScale = localScale5;
			GameObject attackBar = this.m_obj.transform.FindChild("CharaStatus/AtkTitleText/GaugeImage/BarImage").gameObject;
			float attackBarScale = (float)attack / (float)attackMax;
			Vector3 localScale6 = attackBar.transform.localScale;
			localScale6.x = attackBarScale;
			attackBar.transform.localScale = localScale6;
			GameObject attackLimitBreakBar = this.m_obj.transform.FindChild("CharaStatus/AtkTitleText/GaugeImage/LimitBreakBarImage").gameObject;
			float attackLimitBreakScale = (float)limitbreakAttack / (float)attackMax;
			Vector2 anchoredPosition3 = attackLimitBreakBar.GetComponent<RectTransform>().anchoredPosition;
			anchoredPosition3.x += attackBar.GetComponent<RectTransform>().sizeDelta.x * attackBarScale;
			attackLimitBreakBar.GetComponent<RectTransform>().anchoredPosition = anchoredPosition3;
			Vector3 localScale7 = attackLimitBreakBar.transform.localScale;
			localScale7.x = attackLimitBreakScale;
			attackLimitBreakBar.transform.localScale = localScale7;
			GameObject attackStyleBar = this.m_obj.transform.FindChild("CharaStatus/AtkTitleText/GaugeImage/StyleBarImage").gameObject;
			float attackStyleScale = (float)attackBonus / (float)attackMax;
			Vector2 anchoredPosition4 = attackStyleBar.GetComponent<RectTransform>().anchoredPosition;
			anchoredPosition4.x += attackBar.GetComponent<RectTransform>().sizeDelta.x * attackBarScale + attackLimitBreakBar.GetComponent<RectTransform>().sizeDelta.x * attackLimitBreakScale;
			attackStyleBar.GetComponent<RectTransform>().anchoredPosition = anchoredPosition4;
			Vector3 localScale8 = attackStyleBar.transform.localScale;
			localScale8.x = attackStyleScale;
			attackStyleBar.transform.localScale = localScale8;
			GameObject attackNumText = this.m_obj.transform.FindChild("CharaStatus/AtkTitleText/NumText").gameObject;
			this.Attack = totalAttack + attackBonus;
			attackNumText.GetComponent<Text>().text = this.Attack.ToString();
			// Recover repeats the same layout, with recoverBonus feeding its style bar.
			int recoverMax = cardDetail.RecoverMax + cardDetail.LimitbreakRecoverMax;
			if (recoverMax > charaParamMaxValue || recoverMax <= 0)
			{
				recoverMax = charaParamMaxValue;
			}
			GameObject recoverGauge = this.m_obj.transform.FindChild("CharaStatus/RecoverTitleText/GaugeImage").gameObject;
			Vector3 localScale9 = recoverGauge.transform.localScale;
			float recoverGaugeScale = (float)recoverMax / (float)charaParamMaxValue;
			if (recoverGaugeScale > 1f)
			{
				recoverGaugeScale = 1f;
			}
			localScale9.x = recoverGaugeScale;
			recoverGauge.transform.localScale = localScale9;
			GameObject recoverBar = this.m_obj.transform.FindChild("CharaStatus/RecoverTitleText/GaugeImage/BarImage").gameObject;
			float recoverBarScale = (float)recover / (float)recoverMax;
			Vector3 localScale10 = recoverBar.transform.localScale;
			localScale10.x = recoverBarScale;
			recoverBar.transform.localScale = localScale10;
			GameObject recoverLimitBreakBar = this.m_obj.transform.FindChild("CharaStatus/RecoverTitleText/GaugeImage/LimitBreakBarImage").gameObject;
			float recoverLimitBreakScale = (float)limitbreakRecover / (float)recoverMax;
			Vector2 anchoredPosition5 = recoverLimitBreakBar.GetComponent<RectTransform>().anchoredPosition;
			anchoredPosition5.x += recoverBar.GetComponent<RectTransform>().sizeDelta.x * recoverBarScale;
			recoverLimitBreakBar.GetComponent<RectTransform>().anchoredPosition = anchoredPosition5;
			Vector3 localScale11 = recoverLimitBreakBar.transform.localScale;
			localScale11.x = recoverLimitBreakScale;
			recoverLimitBreakBar.transform.localScale = localScale11;
			GameObject recoverStyleBar = this.m_obj.transform.FindChild("CharaStatus/RecoverTitleText/GaugeImage/StyleBarImage").gameObject;
			float recoverStyleScale = (float)recoverBonus / (float)recoverMax;
			Vector2 anchoredPosition6 = recoverStyleBar.GetComponent<RectTransform>().anchoredPosition;
			anchoredPosition6.x += recoverBar.GetComponent<RectTransform>().sizeDelta.x * recoverBarScale + recoverLimitBreakBar.GetComponent<RectTransform>().sizeDelta.x * recoverLimitBreakScale;
			recoverStyleBar.GetComponent<RectTransform>().anchoredPosition = anchoredPosition6;
			Vector3 localScale12 = recoverStyleBar.transform.localScale;
			localScale12.x = recoverStyleScale;
			recoverStyleBar.transform.localScale = localScale12;
			GameObject recoverNumText = this.m_obj.transform.FindChild("CharaStatus/RecoverTitleText/NumText").gameObject;
			this.Recover = totalRecover + recoverBonus;
			recoverNumText.GetComponent<Text>().text = this.Recover.ToString();
			GameObject frameImage = this.m_obj.transform.FindChild("FrameImage").gameObject;
			// The CharaFrame thumbnail uses the card's image base name with an _th suffix, along
			// with its force and rarity numbers.
			this.m_cFrame = (UnityEngine.Object.Instantiate(SingletonBehaviour<ResourceManager>.Instance.Load("CharaFrame", typeof(GameObject), "CharaFrame")) as GameObject);
			this.m_cFrame.GetComponent<CharaFrame>().SetParam(index, cardDetail.ImageBaseName + "_th", cardDetail.ForceNo, cardDetail.RareNo, "imageData.", 0, "CharaFrame", 0);
			// A long press asks for the detail dialog through openCharaDetail unless IsGoSelect is
			// set.
			this.m_cFrame.GetComponent<CharaFrame>().onLongPress.AddListener(delegate()
			{
				if (this.IsGoSelect)
				{
					return;
				}
				this.openCharaDetail();
			});
			this.m_cFrame.GetComponent<CharaFrame>().EnableLongPress(true);
			this.m_cFrame.SetActive(true);
			// Parented under FrameImage and centred there by the zero anchored position.
			this.m_cFrame.transform.SetParent(frameImage.transform);
			(this.m_cFrame.GetComponent<RectTransform>()).anchoredPosition = Vector2.zero;
			(this.m_cFrame.GetComponent<Button>()).onClick.AddListener(delegate()
			{
				// Taps on the frame are ignored while a detail request is pending; otherwise they
				// select the entry just like the icon Button does.
				if (this.IsGoDetail)
				{
					return;
				}
				if (!this.IsSelect)
				{
					SoundManager.Play(275, -1, 100, false, false);
				}
				this.IsSelect = true;
			});
			// Looks up the same Button child as the listener registered near the start of Create
			// and adds another click handler to it.
			GameObject button = this.m_obj.transform.FindChild("Button").gameObject;
			button.GetComponent<Button>().onClick.AddListener(delegate()
			{
				if (this.IsGoDetail)
				{
					return;
				}
				if (!this.IsSelect)
				{
					SoundManager.Play(275, -1, 100, false, false);
				}
				this.IsSelect = true;
			});
		}

		/// <summary>
		/// Callback for an asynchronous sprite load. On success it puts the loaded Sprite into the
		/// Image of the GameObject passed as Data and shows that object. A failed load or a Data
		/// value that isn't a GameObject leaves everything unchanged.
		/// </summary>
		public void LoadSprite(LoadParameter p)
		{
			if (!p.IsFailed)
			{
				Sprite sprite = p.ResultObject as Sprite;
				GameObject gameObject = p.Data as GameObject;
				if (gameObject == null)
				{
					return;
				}
				(gameObject.GetComponent<Image>()).sprite = sprite;
				gameObject.SetActive(true);
			}
		}

		/// <summary>
		/// Long presses are blocked during the SECOND_BATTLE and THIRD_BATTLE tutorial steps;
		/// otherwise this only raises IsGoDetail, and Update opens the dialog.
		/// </summary>
		private void openCharaDetail()
		{
			if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE) || SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.THIRD_BATTLE))
			{
				return;
			}
			this.IsGoDetail = true;
		}
	}

	private const int maxMemberNum = 5;

	/// <summary>
	/// Set by the close button or the back key and read by the owner through IsBack. Once it is
	/// true, later close presses play no sound.
	/// </summary>
	private bool m_isBack;

	/// <summary>
	/// Stored through SetQuestNo and passed to every helperObject.Create.
	/// </summary>
	private int m_questNo;

	private GameObject m_window;

	private GameObject m_helperListBase;

	private GameObject m_bgBase1;

	/// <summary>
	/// Scroll content panel that parents every helper icon; reset destroys its children, and Update
	/// and controllScroll move it vertically.
	/// </summary>
	private GameObject m_panelBase;

	private ScrollRect m_scrollObject;

	/// <summary>
	/// Entries in creation order, which is HelperCache.GetAll order after filtering; Update
	/// processes their flags in this order.
	/// </summary>
	private List<HelperList.helperObject> m_helperList;

	/// <summary>
	/// Index from 0 to 5 that selects the status text; the info button increments it, and onSubSort
	/// wraps values above 5 back to 0.
	/// </summary>
	private int m_subNum;

	/// <summary>
	/// Becomes true when the BgBase1 animation callback fires; SetStart replays the animations only
	/// after that.
	/// </summary>
	private bool m_isInit;

	/// <summary>
	/// One-shot request set by SetStart and consumed by the next Update.
	/// </summary>
	private bool m_isStart;

	/// <summary>
	/// Keeps Update from handling flags until the HelperIcon asynchronous load has finished and the
	/// list has been built once.
	/// </summary>
	private bool m_isLoadEnd;

	/// <summary>
	/// Time spent pinning the panel at the top after it first gets a height; see Update.
	/// </summary>
	private float m_scrollInitTimer;

	private GameObject m_buttonClose;

	/// <summary>
	/// Empty until a helper is tapped and Update copies that helper's friend code here.
	/// </summary>
	private string m_selectFriendCode = string.Empty;

	/// <summary>
	/// Reactivates the window, moves Window to y = 900 as the start position of the slide, and asks
	/// Update to replay the opening animations on its next frame.
	/// </summary>
	public void SetStart()
	{
		base.gameObject.SetActive(true);
		if (this.m_window != null)
		{
			Vector2 anchoredPosition = this.m_window.GetComponent<RectTransform>().anchoredPosition;
			anchoredPosition.y = 900f;
			(this.m_window.GetComponent<RectTransform>()).anchoredPosition = anchoredPosition;
		}
		this.m_isStart = true;
	}

	public bool IsBack()
	{
		return this.m_isBack;
	}

	public void SetBack(bool value)
	{
		this.m_isBack = value;
	}

	public string GetSelectFriendCode()
	{
		return this.m_selectFriendCode;
	}

	public void SetSelectFriendCode(string value)
	{
		this.m_selectFriendCode = value;
	}

	public void SetQuestNo(int value)
	{
		this.m_questNo = value;
	}

	/// <summary>
	/// Resets the flags, stretches this RectTransform over its parent with zero offsets, wires
	/// every control, starts the opening animations and requests the HelperIcon prefab
	/// asynchronously. The list is first built in LoadEndDelegate, not here.
	/// </summary>
	private void Start()
	{
		this.m_scrollInitTimer = 0f;
		RectTransform rectTransform = base.gameObject.GetComponent<RectTransform>();
		rectTransform.offsetMax = Vector2.zero;
		rectTransform.offsetMin = Vector2.zero;
		this.m_isLoadEnd = false;
		this.m_isInit = false;
		this.m_isStart = false;
		this.m_buttonClose = base.gameObject.transform.FindChild("ButtonClose").gameObject;
		(this.m_buttonClose.GetComponent<Button>()).onClick.AddListener(delegate()
		{
			// The close sound plays only on the first press; later presses leave m_isBack true.
			if (!this.m_isBack)
			{
				SoundManager.Play(278, -1, 100, false, false);
			}
			this.m_isBack = true;
		});
		this.m_subNum = 0;
		this.m_window = base.gameObject.transform.FindChild("Window").gameObject;
		this.m_bgBase1 = base.gameObject.transform.FindChild("Window/ImageBgMask/BgBase2/BgBase1").gameObject;
		this.m_helperListBase = this.m_bgBase1.transform.FindChild("HelperListBase").gameObject;
		// During the two tutorial battle steps, the close button and all four force toggles are
		// disabled, so the player can neither leave nor filter the list.
		if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE) || SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.THIRD_BATTLE))
		{
			(this.m_buttonClose.GetComponent<Button>()).interactable = false;
			GameObject lockedToggle0 = this.m_bgBase1.transform.FindChild("PlateBase/Toggle0").gameObject;
			lockedToggle0.GetComponentInParent<Toggle>().interactable = false;
			GameObject lockedToggle1 = this.m_bgBase1.transform.FindChild("PlateBase/Toggle1").gameObject;
			lockedToggle1.GetComponentInParent<Toggle>().interactable = false;
			GameObject lockedToggle2 = this.m_bgBase1.transform.FindChild("PlateBase/Toggle2").gameObject;
			lockedToggle2.GetComponentInParent<Toggle>().interactable = false;
			GameObject lockedToggle3 = this.m_bgBase1.transform.FindChild("PlateBase/Toggle3").gameObject;
			lockedToggle3.GetComponentInParent<Toggle>().interactable = false;
		}
		this.m_window.GetComponent<WindowAnimation>().PosStartAnimation(null, 0);
		// The completion callback of the BgBase1 animation sets m_isInit, which lets SetStart
		// replay the animations later.
		this.m_bgBase1.GetComponent<WindowAnimation>().PosStartAnimation(new UnityAction(this.subCallBack), 0);
		this.m_panelBase = this.m_helperListBase.transform.FindChild("ImageScrollView/ScrollRect/PanelBase").gameObject;
		// Created before the load callback runs, because reset reads its Count.
		this.m_helperList = new List<HelperList.helperObject>();
		GameObject infoButton = this.m_bgBase1.transform.FindChild("PlateBase/InfoButtonBase/Button").gameObject;
		// Each press of the info button plays a sound and moves to the next status mode; onSubSort
		// wraps the index.
		infoButton.GetComponent<Button>().onClick.AddListener(delegate()
		{
			SoundManager.Play(275, -1, 100, false, false);
			this.m_subNum++;
			this.onSubSort();
		});
		GameObject infoButtonText = infoButton.transform.FindChild("Text").gameObject;
		infoButtonText.GetComponent<Text>().text = LocalizedString.Get("mensInfo");
		GameObject toggle0 = this.m_bgBase1.transform.FindChild("PlateBase/Toggle0").gameObject;
		// Any change, on or off, rebuilds the whole list; reset reads every toggle's isOn itself
		// and does not use next.
		toggle0.GetComponentInParent<Toggle>().onValueChanged.AddListener(delegate(bool next)
		{
			SoundManager.Play(275, -1, 100, false, false);
			this.reset();
		});
		GameObject toggle1 = this.m_bgBase1.transform.FindChild("PlateBase/Toggle1").gameObject;
		toggle1.GetComponentInParent<Toggle>().onValueChanged.AddListener(delegate(bool next)
		{
			SoundManager.Play(275, -1, 100, false, false);
			this.reset();
		});
		GameObject toggle2 = this.m_bgBase1.transform.FindChild("PlateBase/Toggle2").gameObject;
		toggle2.GetComponentInParent<Toggle>().onValueChanged.AddListener(delegate(bool next)
		{
			SoundManager.Play(275, -1, 100, false, false);
			this.reset();
		});
		GameObject toggle3 = this.m_bgBase1.transform.FindChild("PlateBase/Toggle3").gameObject;
		toggle3.GetComponentInParent<Toggle>().onValueChanged.AddListener(delegate(bool next)
		{
			SoundManager.Play(275, -1, 100, false, false);
			this.reset();
		});
		GameObject scrollRect = this.m_helperListBase.transform.FindChild("ImageScrollView/ScrollRect").gameObject;
		this.m_scrollObject = scrollRect.GetComponent<ScrollRect>();
		// Every scroll event clamps the content panel's position through controllScroll.
		this.m_scrollObject.onValueChanged.AddListener(delegate(Vector2 vector2)
		{
			this.controllScroll(vector2);
		});
		GameObject headerText = this.m_window.transform.FindChild("HeaderBase/HeaderBase/TextHeader").gameObject;
		headerText.GetComponent<Text>().text = LocalizedString.Get("titleHelperList");
		GameObject marquee = this.m_window.transform.FindChild("HeaderBase/HelperListMarqueeBase/HelperListMarquee").gameObject;
		marquee.GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.Quest_HelperSelect));
		// When the load finishes, LoadEndDelegate marks the window ready and builds the list.
		SingletonBehaviour<ResourceManager>.Instance.LoadAsync("HelperIcon", typeof(GameObject), "Quest", new LoadEndDelegate(this.LoadEndDelegate), null);
	}

	/// <summary>
	/// The load result goes unused here, because Create loads the prefab again through
	/// ResourceManager.
	/// </summary>
	private void LoadEndDelegate(LoadParameter _parameter)
	{
		this.m_isLoadEnd = true;
		this.reset();
	}

	/// <summary>
	/// Rebuilds the list from HelperCache. It destroys the old icons, then creates an icon for each
	/// helper that has a leader card, a valid campaign status or unset end date, a nonzero
	/// IsHelper, and a force that no toggle hides. It finishes by refreshing the status texts.
	/// </summary>
	private void reset()
	{
		if (this.m_helperList.Count > 0)
		{
			GameObject panelBase = this.m_panelBase;
			if (panelBase != null)
			{
				foreach (Transform item in panelBase.transform)
				{
					// Each child is deactivated before Destroy because Destroy takes effect at the
					// end of the frame, and the old icons would otherwise stay visible next to the
					// new ones for that frame.
					item.gameObject.SetActive(false);
					UnityEngine.Object.Destroy(item.gameObject);
				}
			}
			this.m_helperList.Clear();
		}
		GameObject toggle0 = this.m_bgBase1.transform.FindChild("PlateBase/Toggle0").gameObject;
		GameObject toggle1 = this.m_bgBase1.transform.FindChild("PlateBase/Toggle1").gameObject;
		GameObject toggle2 = this.m_bgBase1.transform.FindChild("PlateBase/Toggle2").gameObject;
		GameObject toggle3 = this.m_bgBase1.transform.FindChild("PlateBase/Toggle3").gameObject;
		bool isToggle0On = toggle0.GetComponentInParent<Toggle>().isOn;
		bool isToggle1On = toggle1.GetComponentInParent<Toggle>().isOn;
		bool isToggle2On = toggle2.GetComponentInParent<Toggle>().isOn;
		bool isToggle3On = toggle3.GetComponentInParent<Toggle>().isOn;
		List<HelperClass> all = HelperCache.GetAll();
		int num = 0;
		foreach (HelperClass current in all)
		{
			bool flag2 = current.IsValidCampaignFriend();
			// An EndDate at DateTime.MinValue, meaning unset, makes the entry eligible whatever
			// IsValidCampaignFriend returned.
			if (current.EndDate <= DateTime.MinValue)
			{
				flag2 = true;
			}
			if (current.LeaderCard != null && flag2)
			{
				if (current.IsHelper == 0)
				{
					continue;
				}
				HelperList.helperObject helperObject = new HelperList.helperObject();
				LeaderCardClass leaderCard = current.LeaderCard;
				CardDetail cardDetail = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find(leaderCard.ItemNo);
				int forceNo = cardDetail.ForceNo;
				// A toggle that is on hides that force: Toggle0 to Toggle2 hide forces 1 to 3, and
				// Toggle3 hides force 4 and above. With Toggle1 on, a force-2 helper is skipped
				// and num doesn't advance. Forces of 0 or below are never hidden.
				if (forceNo == 1 && isToggle0On)
				{
					continue;
				}
				if (forceNo == 2 && isToggle1On)
				{
					continue;
				}
				if (forceNo == 3 && isToggle2On)
				{
					continue;
				}
				if (forceNo >= 4 && isToggle3On)
				{
					continue;
				}
				// num gives consecutive indexes to the icons actually created, so filtered-out
				// helpers leave no gaps.
				helperObject.Create(num, this.m_panelBase, current, this.m_questNo);
				this.m_helperList.Add(helperObject);
				num++;
			}
		}
		this.onSubSort();
	}

	/// <summary>
	/// Picks each frame's status text by m_subNum: 0 is the card level; 1, 2 and 3 are the Attack,
	/// Hp and Recover totals from Create; 4 is the leader card's base Attack plus Hp; 5 is the
	/// master HpMax plus AttackMax. The info text uses the key mergeInfo followed by the index.
	/// </summary>
	public void onSubSort()
	{
		// For example, a seventh press brings m_subNum to 6, which resets here to 0 (card level).
		if (this.m_subNum > 5)
		{
			this.m_subNum = 0;
		}
		GameObject infoText = this.m_bgBase1.transform.FindChild("PlateBase/InfoImage/InfoText").gameObject;
		infoText.GetComponent<Text>().text = LocalizedString.Get("mergeInfo" + this.m_subNum);
		string text = string.Empty;
		foreach (HelperList.helperObject current in this.m_helperList)
		{
			switch (this.m_subNum)
			{
			case 0:
				text = "Lv " + current.LeaderCardClass.CardLevel;
				break;
			case 1:
				text = string.Empty + current.Attack;
				break;
			case 2:
				text = string.Empty + current.Hp;
				break;
			case 3:
				text = string.Empty + current.Recover;
				break;
			case 4:
			{
				int num = current.LeaderCardClass.Attack + current.LeaderCardClass.Hp;
				text = string.Empty + num;
				break;
			}
			case 5:
			{
				CardDetail cardDetail = SingletonBehaviour<Master>.Instance.FindEntity<CardEntity>().Find(current.LeaderCardClass.ItemNo);
				// A card missing from the master table ends the whole method, so the remaining
				// icons keep their previous text.
				if (cardDetail == null)
				{
					return;
				}
				int num2 = cardDetail.HpMax + cardDetail.AttackMax;
				text = string.Empty + num2;
				break;
			}
			}
			(current.CFrame.GetComponent<CharaFrame>()).SetStatus(text);
		}
	}

	/// <summary>
	/// Animation completion callback registered in Start and when SetStart replays the animations.
	/// </summary>
	private void subCallBack()
	{
		this.m_isInit = true;
	}

	/// <summary>
	/// Clamps the content panel's y between -140 and -250 + 160 × the number of entries. With 3
	/// helpers the upper limit is 230. With no helpers it is -250, and the first check pulls any
	/// higher value down to it.
	/// </summary>
	private void controllScroll(Vector2 vector2)
	{
		Vector2 anchoredPosition = this.m_panelBase.GetComponent<RectTransform>().anchoredPosition;
		int count = this.m_helperList.Count;
		float num = -250f + 160f * ((float)count);
		float num2 = -140f;
		if (anchoredPosition.y > num)
		{
			anchoredPosition.y = num;
		}
		else if (anchoredPosition.y < num2)
		{
			anchoredPosition.y = num2;
		}
		this.m_panelBase.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
	}

	private void Update()
	{
		// Pins the panel at y = 90 every frame. Time accumulates only once the panel has a
		// positive height, so the pinning lasts half a second after the content is laid out.
		if (this.m_scrollInitTimer < 0.5f)
		{
			Vector2 anchoredPosition = this.m_panelBase.GetComponent<RectTransform>().anchoredPosition;
			anchoredPosition.y = 90f;
			this.m_panelBase.GetComponent<RectTransform>().anchoredPosition = anchoredPosition;
			if (this.m_panelBase.GetComponent<RectTransform>().sizeDelta.y > 0f)
			{
				this.m_scrollInitTimer += Time.deltaTime;
			}
		}
		bool flag = false;
		if (SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.SECOND_BATTLE) || SingletonBehaviour<Tutorial>.Instance.IsTutorialStep(TutorialStep.THIRD_BATTLE))
		{
			flag = true;
		}
		// During the two tutorial battle steps, once the demo has ended and no finger animation is
		// showing, a tap hint is placed on the first helper's icon.
		if (flag && SingletonBehaviour<Tutorial>.Instance.IsEndDemo() && !SingletonBehaviour<Tutorial>.Instance.IsFingerAnime() && this.m_helperList.Count > 0)
		{
			GameObject obj = this.m_helperList[0].Obj;
			SingletonBehaviour<Tutorial>.Instance.SetTapFingerAnime(obj, new Vector3(350f, -100f, -1f), "Quest", 0f, 0, "Default");
		}
		// The SetStart request is consumed every time, but the animations replay only after the
		// opening animation has finished.
		if (this.m_isStart)
		{
			if (this.m_isInit)
			{
				this.m_window.GetComponent<WindowAnimation>().PosStartAnimation(null, 0);
				this.m_bgBase1.GetComponent<WindowAnimation>().PosStartAnimation(new UnityAction(this.subCallBack), 0);
			}
			this.m_isStart = false;
		}
		if (!this.m_isLoadEnd)
		{
			return;
		}
		// Flags are handled only while no character detail dialog is open.
		if (!PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
		{
			foreach (HelperList.helperObject current in this.m_helperList)
			{
				// A pending detail request opens the dialog with the leader card cached under this
				// helper's friend code, then returns. The remaining entries and the back-key check
				// wait for a later frame.
				if (current.IsGoDetail)
				{
					current.IsGoDetail = false;
					string friendCode = current.FriendCode;
					HelperClass helperClass = HelperCache.Find(friendCode);
					LeaderCardClass leaderCard = helperClass.LeaderCard;
					int itemNo = leaderCard.ItemNo;
					int cardLevel = leaderCard.CardLevel;
					int specialAttackLevel = leaderCard.SpecialAttackLevel;
					int style1No = leaderCard.Style1No;
					int style1Lv = leaderCard.Style1Lv;
					int style2No = leaderCard.Style2No;
					int style2Lv = leaderCard.Style2Lv;
					int hp = leaderCard.Hp;
					int attack = leaderCard.Attack;
					int recover = leaderCard.Recover;
					int limitbreakHp = leaderCard.LimitbreakHp;
					int limitbreakAttack = leaderCard.LimitbreakAttack;
					int limitbreakRecover = leaderCard.LimitbreakRecover;
					PRIROVEL.CharaDetail.CharaDetail.OpenDialog(itemNo, cardLevel, specialAttackLevel, style1No, style1Lv, style2No, style2Lv, hp, attack, recover, limitbreakHp, limitbreakAttack, limitbreakRecover, true, false, true, null, true);
					return;
				}
				// Selections are copied in list order, so if several are set in one frame, the
				// later entry's code is the one kept.
				if (current.IsSelect)
				{
					current.IsSelect = false;
					this.m_selectFriendCode = current.FriendCode;
				}
			}
		}
		// The back key acts like the close button only when the close button is visible,
		// interactable and not already pressed, and no Tips, DummyIndicator, CharaMaxPopup,
		// UmehoshiPopup or Demo scene, detail dialog or common alert is present.
		if (!this.m_isBack && this.m_buttonClose.activeSelf && (this.m_buttonClose.GetComponent<Button>()).interactable && !(SingletonBehaviour<PFSceneManager>.Instance.GetScene("Tips")))
		{
			if (!(SingletonBehaviour<PFSceneManager>.Instance.GetScene("DummyIndicator")))
			{
				if (!(SingletonBehaviour<PFSceneManager>.Instance.GetScene("CharaMaxPopup")))
				{
					if (!(SingletonBehaviour<PFSceneManager>.Instance.GetScene("UmehoshiPopup")))
					{
						if (!(SingletonBehaviour<PFSceneManager>.Instance.GetScene("Demo")))
						{
							if (!PRIROVEL.CharaDetail.CharaDetail.CheckEnable())
							{
								if (!CommonAlert.CheckEnable())
								{
									bool flag2 = SingletonBehaviour<PFSceneManager>.Instance.IsBackPressed(base.gameObject);
									if (flag2)
									{
										SoundManager.Play(278, -1, 100, false, false);
										this.m_isBack = true;
									}
								}
							}
						}
					}
				}
			}
		}
	}
}
