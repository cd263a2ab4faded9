/*
 * Shows a character's detail dialog and fills it from master data. The static OpenDialog overloads
 * either load the dialog scene additively or reuse an instance already under Canvas. They hand the
 * data to SetParam, which takes either a cached card serial or explicit stat values, copy the
 * display flags onto the component, and call Open. Awake runs once per instance: it builds the
 * header, parameter and sub-window panels and wires their press-and-hold pop-ups. The character
 * image loads asynchronously, and its slide-in animation starts only after both the load callback
 * and openCallback have run; init resets the flags that track this. Lock toggles go to the server
 * behind a full-screen cover, and Update follows the scroll page to drive the arrow and footer
 * visibility.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using PRIROVEL.Utility;
using PRIROVEL.Engine;
using Text = UnityEngine.UI.Text;

namespace PRIROVEL.CharaDetail
{
	/// <summary>
	/// The component on the dialog's root object. The static members are shared by every instance,
	/// so only the most recently opened dialog's close action and object are remembered.
	/// </summary>
	public class CharaDetail : PFScene 
	{
		
		#region 変数

		/// <summary>
		/// Filled on first use by CachedTransform so that repeated child lookups avoid the
		/// transform property.
		/// </summary>
		private Transform _cachedTransform;
		/// <summary>
		/// Tag passed to every ResourceManager load in this class, which lets OnDestroy unload
		/// everything the dialog loaded in one call.
		/// </summary>
		private string resourceTag = "CharaDetail";
		/// <summary>
		/// Must point at the horizontal scroll view that holds Containts/Param1, Containts/Param2
		/// and the Prev/Next arrow buttons. Awake, SetParam, OpenDialog and Update all dereference
		/// it.
		/// </summary>
		public Transform HScrollViewTransform;

		/// <summary>
		/// Overwritten by every OpenDialog call, null included, and invoked only by OnClose.
		/// Opening a second dialog therefore replaces the first one's callback.
		/// </summary>
		protected static UnityEngine.Events.UnityAction closeAction = null;
		/// <summary>
		/// Set by OpenDialog to the loaded or found dialog object. CheckEnable reads it to report
		/// whether a dialog is showing.
		/// </summary>
		protected static GameObject CharaDetailObject = null;

		/// <summary>
		/// Holds the cover image colour that SetLockOn or SetLockOff saved before clearing it. The
		/// matching success handler writes it back.
		/// </summary>
		private Color coverColor;

		private string forceIconImg;
		/// <summary>
		/// Display switches that OpenDialog copies in. They take effect only when openCallback
		/// runs, so changing them after Open has no visible result until the next Open.
		/// </summary>
		private bool isHelperChara = false;
		private bool isRewardChara = false;
		private bool isLockEnable = true;
		private bool isAreaAbilityEnable = true;
		/// <summary>
		/// One-shot latches for the Yes/No buttons. Once a button has fired, its flag stays true
		/// and later clicks do nothing until SetBack or SetDecide clears it.
		/// </summary>
		private bool m_isBack;
		private bool m_isDecide;
		/// <summary>
		/// Cycles 1, 2, 3 in the battle-character click handler. It picks which SpriteStudio child
		/// plays, using index minus one.
		/// </summary>
		private int battleCharaIndex = 0;
		private Transform levelParamObjTransform;
		private Transform legendParamObjTransform;
		private Transform charaParamTransform;
		private Transform evolParamTransform;
		private Transform battleBaseParamTransform;
		private Transform actionParamTransform;
		private Transform styleParamTransform;
		private Transform specialAttackParamTransform;
		private Transform favoriteLockButtonTransform;
		private Transform areaAbilityButtonTransform;
		private Transform charaViewTransform;
		/// <summary>
		/// Local positions of the lock and area-ability buttons captured in Awake. SetParam moves
		/// both 60 units down from these bases when the card has no second style.
		/// </summary>
		private Vector3 favoriteLockBasePosition;
		private Vector3 areaAbilityBasePosition;
		/// <summary>
		/// isCharaImageLoadDone and isOpenDone record which of the two events has happened, image
		/// loaded or dialog opened. isCharaImageOpenStart stops the slide-in animation from being
		/// started twice. init clears all four, and callback sets isCharaImageOpenComplete.
		/// </summary>
		private bool isCharaImageLoadDone = false;
		private bool isOpenDone = false;
		[SerializeField]
		private bool isCharaImageOpenStart = false;
		[SerializeField]
		private bool isCharaImageOpenComplete = false;
				
		/// <summary>
		/// Last scroll page Update acted on. It starts at 0, so nothing is refreshed until the page
		/// first changes away from 0.
		/// </summary>
		private int currentElementIndex = 0;
		
		#endregion

		#region プロパティ
		
		/// <summary>
		/// Lazily caches transform. A null cache is refilled on the next access.
		/// </summary>
		public Transform CachedTransform {
			get {
				if (null == _cachedTransform) {
					_cachedTransform = transform;
				}
				return _cachedTransform;
			}
		}
		
		/// <summary>
		/// Becomes true after the No button has fired once.
		/// </summary>
		public bool IsBack(){ return m_isBack; }
		public void SetBack(bool value) { m_isBack = value; }
		
		/// <summary>
		/// Becomes true after the Yes button has fired once.
		/// </summary>
		public bool IsDecide(){ return m_isDecide; }
		public void SetDecide(bool value) { m_isDecide = value; }
		
		/// <summary>
		/// Shows the Yes/No row, moves the footer to y 80 and resizes the character mask to 500x580
		/// to make room. It then labels the two buttons and adds click handlers. Handlers are added
		/// without removing earlier ones, and each runs its action only while its latch is false.
		/// </summary>
		public void SetYesNoButton( string yes_str, UnityEngine.Events.UnityAction yes, string no_str, UnityEngine.Events.UnityAction no )
		{
			CachedTransform.FindChild("MainWindow/ImageBgMask/BgBase2/BgBase1/YesNoBase").gameObject.SetActive(true);
			CachedTransform.FindChild("MainWindow/FooterParamBase").GetComponent<RectTransform>().anchoredPosition = new Vector2( 0, 80 );
			CachedTransform.FindChild("MainWindow/ImageBgMask/BgBase2/CharaMask").GetComponent<RectTransform>().sizeDelta = new Vector2( 500, 580 );
			
			GameObject BtBase02No01 = CachedTransform.FindChild("MainWindow/ImageBgMask/BgBase2/BgBase1/YesNoBase/ButtonBase/NoImageBg/ButtonGo").gameObject;
			BtBase02No01.transform.FindChild("Text").GetComponent<Text>().text = no_str;
			
			BtBase02No01.GetComponent<Button>().onClick.AddListener( 
				delegate()
				{
					// The sound and the callback run only on the first click. The latch is set
					// afterwards in either case, so double taps reach the callback once.
					if( m_isBack == false ) {
						SoundManager.Play( PlaySe.Generic_SE_070, -1, 100, false, false );
						no();
					}
					m_isBack = true;
				}
			);
			
			GameObject BtBase02Yes01 = CachedTransform.FindChild("MainWindow/ImageBgMask/BgBase2/BgBase1/YesNoBase/ButtonBase/YesImageBg/ButtonGo").gameObject;
			BtBase02Yes01.transform.FindChild("Text").GetComponent<Text>().text = yes_str;
			
			BtBase02Yes01.GetComponent<Button>().onClick.AddListener( 
				delegate()
				{	
					// Same latch pattern for Yes: the callback runs only while m_isDecide is
					// false.
					if( m_isDecide == false ) {
						SoundManager.Play( PlaySe.Generic_SE_070, -1, 100, false, false );
						yes();
					}
					m_isDecide = true;
				}
			);
		}

		#endregion
		
		#region クラス
		
		/// <summary>
		/// Plain holder for a gauge's maximum and current values, with no clamping or validation.
		/// </summary>
		public class GaugeParamBase
		{
			private int maxValue;
			
			private int currentValue;
			
			public int MaxValue { 
				get {
					return maxValue;
				}
				set {
					maxValue = value;
				}
			}
			
			public int CurrentValue { 
				get {
					return currentValue;
				}
				set {
					currentValue = value;
				}
			}
		}
		
		/// <summary>
		/// Adds the limit-break bonus that is drawn as a second segment after the current value.
		/// </summary>
		public class GaugeParamWithLimitBreak : GaugeParamBase
		{
			private int limitBreakValue;
			
			public int LimitBreakValue { 
				get {
					return limitBreakValue;
				}
				set {
					limitBreakValue = value;
				}
			}
		}
		
		/// <summary>
		/// Drives one stat gauge: a back bar scaled against GaugeMaxValue, a fill for the current
		/// value and a second fill for the limit-break bonus.
		/// </summary>
		public class GaugeObject
		{
			public GaugeParamWithLimitBreak GaugeParam;
		
			private Transform gaugeBackTransform;
			private Transform gaugeFillTransform;
			private Transform gaugeFillValueTransform;
			private Transform gaugeLimitBreakFillTransform;
			private Transform gaugeLimitBreakFillValueTransform;
			private Transform gaugeLabelTransform;
			
			/// <summary>
			/// Scale for the back bar. A stat maximum equal to this value makes the bar's anchor
			/// width 1.0 on top of the 0.2 base.
			/// </summary>
			public float GaugeMaxValue = 10000.0f;
			
			/// <summary>
			/// Expects under parent a Gauge container holding Back, Fill1 to Fill4, and a Value
			/// container holding Current and BreakDown text. Fill3 and Fill4 are always hidden.
			/// </summary>
			public void Init(string labelName, Transform parent, int max_value, int current_value, int limit_break_value)
			{				
				gaugeBackTransform = parent.FindChild("Gauge/Back");
				gaugeFillTransform = gaugeBackTransform.parent.FindChild("Fill1");
				gaugeLimitBreakFillTransform = gaugeFillTransform.parent.FindChild("Fill2");
				gaugeBackTransform.parent.FindChild("Fill3").gameObject.SetActive(false);
				gaugeBackTransform.parent.FindChild("Fill4").gameObject.SetActive(false);
				
				gaugeFillValueTransform = parent.FindChild("Value/Current");
				// The big number is the sum. For example, current 2000 with limit break 500
				// displays 2500.
				gaugeFillValueTransform.GetComponent<Text>().text = ( current_value + limit_break_value ).ToString();
				
				string limitBreakColor = string.Empty;
				// Only the three label texts in the cases get a colour. Any other label leaves the
				// colour string empty, so the colour tag has no value.
				switch( labelName )
				{
					case "体力":
						limitBreakColor = "#a7ff6c";
						break;
					case "攻撃":
						limitBreakColor = "#ff6a6a";
						break;
					case "回復":
						limitBreakColor = "#ff6ac2";
						break;
				}
				
				GameObject text_bd = parent.FindChild("Value/BreakDown").gameObject;
				
				// Breakdown text in rich-text form, for example "(2000+500)". The base part uses
				// the label colour and the bonus uses the fixed yellow tag.
				text_bd.GetComponent<Text>().text = "(<color=" + limitBreakColor + ">" + current_value.ToString() + "</color>+<color=#ffde00>" + limit_break_value.ToString() + "</color>)";
				
				GaugeParam = new GaugeParamWithLimitBreak();
				GaugeParam.MaxValue = max_value;
				GaugeParam.CurrentValue = current_value;
				GaugeParam.LimitBreakValue = limit_break_value;

				// Back bar width: max 5000 over 10000 gives 0.5, so anchorMax.x becomes 0.7.
				float anchor_max_x = (float)max_value / (float)GaugeMaxValue;
				gaugeBackTransform.GetComponent<RectTransform>().anchorMax = new Vector2( 0.2f + anchor_max_x, 0.5f );

				// The fill's right edge is current divided by max; 2000 of 5000 gives 0.4. The
				// limit-break fill then starts exactly at that edge.
				anchor_max_x = (float)current_value / (float)max_value;
				gaugeFillTransform.GetComponent<RectTransform>().anchorMax = new Vector2( anchor_max_x, 0.5f );

				gaugeLimitBreakFillTransform.GetComponent<RectTransform>().anchorMin = new Vector2( anchor_max_x, 0.5f );

				// The bonus segment's length is the limit-break value divided by the current
				// value, not by max. With 500 and 2000 it adds 0.25, so the segment ends at 0.65.
				anchor_max_x = anchor_max_x + ( (float)limit_break_value / (float)current_value );
				
				gaugeLimitBreakFillTransform.GetComponent<RectTransform>().anchorMax = new Vector2( anchor_max_x, 0.5f );
			}
		}
		
		#endregion

		#region 起動

		/// <summary>
		/// Opens the dialog for an owned card. This overload also calls CardCache.Checked first and
		/// clears the card's new flag after opening.
		/// </summary>
		public static void OpenDialog( long serial, bool is_helper = false, bool is_reward = false, bool is_lock_enable = true, UnityEngine.Events.UnityAction close_action = null, bool is_area_ability = true )
		{
			CardCache.Checked( serial );
			closeAction = close_action;
			// Returns null when the scene is already loaded. The code then reuses the existing
			// clone under Canvas. If none is found, it returns silently with closeAction already
			// replaced.
			CharaDetailObject = PFSceneManager.Instance.LoadSceneAdditive( "CharaDetailFrame", "CharaDetail" );
			if ( CharaDetailObject == null ){
				Transform inst = GameObject.Find("Canvas").transform.FindChild("CharaDetailFrame(Clone)");
				if ( inst == null ) return;
				CharaDetailObject = inst.gameObject;
			}
			
			CharaDetail charaDetailScript = CharaDetailObject.GetComponent<CharaDetail>();
			charaDetailScript.SetParam( serial );
			
			// Centres the horizontal scroll before showing. closeCallback later resets it to 0.
			charaDetailScript.HScrollViewTransform.GetComponent<SnapScrollRect>().horizontalNormalizedPosition = 0.5f;
			charaDetailScript.IsHelperChara = is_helper;
			// Assigns the field directly. The other flags go through their properties, with the
			// same effect.
			charaDetailScript.isRewardChara = is_reward;
			charaDetailScript.IsLockEnable = is_lock_enable;
			charaDetailScript.IsAreaAbilityEnable = is_area_ability;
			
			// Open must follow SetParam and the flag assignments, because openCallback reads those
			// flags to hide buttons.
			charaDetailScript.Open();
			setNewOff(serial);
		}
		
		/// <summary>
		/// Opens the dialog from explicit values for a card the player may not own. No CardCache
		/// entry is touched, and the experience rows are hidden by SetParam.
		/// </summary>
		public static void OpenDialog( int _itemNo, 
			int _level = 1, 
			int _sp_atk_level = 1, 
			int _style_no1 = 1, 
			int _style_level1 = 1, 
			int _style_no2 = 1, 
			int _style_level2 = 1, 
			int _hp = 0, 
			int _attack = 0, 
			int _recover = 0,
			int _limit_break_hp = 0, 
			int _limit_break_attack = 0, 
			int _limit_break_recover = 0, 
			bool is_helper = false, 
			bool is_reward = false, 
			bool is_lock_enable = true, 
			UnityEngine.Events.UnityAction close_action = null, 
			bool is_area_ability = true
		)
		{
			closeAction = close_action;
			CharaDetailObject = PFSceneManager.Instance.LoadSceneAdditive( "CharaDetailFrame", "CharaDetail" );
			if ( CharaDetailObject == null ){
				// Looks for a clone named "CharaDetail(Clone)", while the serial overload looks
				// for "CharaDetailFrame(Clone)".
				Transform inst = GameObject.Find("Canvas").transform.FindChild("CharaDetail(Clone)");
				if ( inst == null ) return;
				CharaDetailObject = inst.gameObject;
			}
			
			CharaDetail charaDetailScript = CharaDetailObject.GetComponent<CharaDetail>();
			charaDetailScript.SetParam( _itemNo, 
				_level, 
				_sp_atk_level, 
				_style_no1, 
				_style_level1, 
				_style_no2, 
				_style_level2, 
				_hp, 
				_attack, 
				_recover, 
				_limit_break_hp, 
				_limit_break_attack, 
				_limit_break_recover );
			
			charaDetailScript.HScrollViewTransform.GetComponent<SnapScrollRect>().horizontalNormalizedPosition = 0.5f;
			charaDetailScript.IsHelperChara = is_helper;
			charaDetailScript.isRewardChara = is_reward;
			charaDetailScript.IsLockEnable = is_lock_enable;
			charaDetailScript.IsAreaAbilityEnable = is_area_ability;
			charaDetailScript.Open();
		}
        /// <summary>
        /// Clears IsNew on the cached card. An unknown serial is ignored.
        /// </summary>
        public static void setNewOff( long serial )
        {
            CardClass card = CardCache.Find( serial );
            if( card != null )
                card.IsNew = 0;
        }

		/// <summary>
		/// Logs whether a dialog is currently showing.
		/// </summary>
		public void CheckEnableTest()
		{
			Debug.Log(CheckEnable());
		}
		
		/// <summary>
		/// True only when the static dialog object exists and is itself active. activeSelf ignores
		/// whether its parents are active.
		/// </summary>
		public static bool CheckEnable()
		{
			if( CharaDetailObject != null && CharaDetailObject.activeSelf ) { return true; }
			return false;
		}
		
		public bool IsCharaImageOpenStart{
			get{ return isCharaImageOpenStart; }
			set{ isCharaImageOpenStart = value; }
		}
		
		public bool IsCharaImageOpenComplete{
			get{ return isCharaImageOpenComplete; }
			set{ isCharaImageOpenComplete = value; }
		}
		
		public bool IsHelperChara{
			get{ return isHelperChara; }
			set{ isHelperChara = value; }
		}
		
		/// <summary>
		/// The Enable/Disable pairs just set the same fields as the properties above.
		/// </summary>
		public void SetHelperCharaEnable(){ isHelperChara = true; }
		
		public void SetHelperCharaDisable(){ isHelperChara = false; }
		
		public bool IsRewardChara{
			get{ return isRewardChara; }
			set{ isRewardChara = value; }
		}
		
		public void SetRewardCharaEnable(){ isRewardChara = true; }
		
		public void SetRewardCharaDisable(){ isRewardChara = false; }
		
		public bool IsLockEnable{
			get{ return isLockEnable; }
			set{ isLockEnable = value; }
		}
		
		public void SetFavoriteLockEnable(){ isLockEnable = true; }
		
		public void SetFavoriteLockDisable(){ isLockEnable = false; }
		
		public bool IsAreaAbilityEnable{
			get{ return isAreaAbilityEnable; }
			set{ isAreaAbilityEnable = value; }
		}
		
		public void SetAreaAbilityEnable(){ isAreaAbilityEnable = true; }
		
		public void SetAreaAbilityDisable(){ isAreaAbilityEnable = false; }

		/// <summary>
		/// Runs once per instance. init first resets the image flags and activates the object, then
		/// every sub-panel is created under its parent and the press-and-hold pop-ups are wired.
		/// </summary>
		public void Awake()
		{
			init();
			
			// フレーム
			charaParamTransform = CharaParam.Create(CachedTransform.FindChild("MainWindow/HeaderParamBase"), false).transform;
			// Eight star clones start hidden under Rarity. SetParam activates the first RareNo of
			// them, so a rarity above 8 still shows eight.
			UnityEngine.Object star_obj = ResourceManager.Instance.Load("Star",typeof(GameObject), resourceTag);
			
			for( int i = 0; i < 8; ++i )
			{
				GameObject clone = Instantiate( star_obj ) as GameObject;
				clone.transform.SetParent( charaParamTransform.FindChild("Rarity") );
				clone.SetActive( false );
                // Each star gets its sprite asynchronously through LoadSprite, which writes into
                // the clone passed as load data.
                LoadAsyncCommonSprite ( "ui_icon_rarity", "common", clone );				
			}

			evolParamTransform = EvolParam.Create(CachedTransform.FindChild("MainWindow/HeaderParamBase"), false).transform;
			
			battleBaseParamTransform = BattleBaseParam.Create( HScrollViewTransform.FindChild("Containts/Param1"), false).transform;
			levelParamObjTransform = battleBaseParamTransform.FindChild("Level");
			
			actionParamTransform = ActionParam.Create( HScrollViewTransform.FindChild("Containts/Param1"), false ).transform;

			// Both action sub-windows are built before their buttons are wired, because the
			// handlers look the frames up by path.
			StyleParam.CreateSubWindow(CachedTransform.FindChild("SubWindow"), false, "Action1Frame");
			StyleParam.CreateSubWindow(CachedTransform.FindChild("SubWindow"), false, "Action2Frame");
			
			// Clears listeners before adding, so a press shows and a release hides exactly these
			// three objects: the frame, its Style1Back child and the SubWindow parent.
			actionParamTransform.FindChild("Action1").GetComponent<ButtonLongPress>().onPress.RemoveAllListeners();
			actionParamTransform.FindChild("Action1").GetComponent<ButtonLongPress>().onPress.AddListener(
				delegate
				{
					CachedTransform.FindChild("SubWindow/Action1Frame").gameObject.SetActive(true);
					CachedTransform.FindChild("SubWindow/Action1Frame/Style1Back").gameObject.SetActive(true);
					CachedTransform.FindChild("SubWindow").gameObject.SetActive(true);
				}
				);

			actionParamTransform.FindChild("Action1").GetComponent<ButtonLongPress>().onButtonUp.RemoveAllListeners();
			actionParamTransform.FindChild("Action1").GetComponent<ButtonLongPress>().onButtonUp.AddListener (delegate {
			
					CachedTransform.FindChild("SubWindow/Action1Frame").gameObject.SetActive(false);
					CachedTransform.FindChild("SubWindow/Action1Frame/Style1Back").gameObject.SetActive(false);
					CachedTransform.FindChild("SubWindow").gameObject.SetActive(false);
				});
			
			// Same press-to-show, release-to-hide wiring for the second action.
			actionParamTransform.FindChild("Action2").GetComponent<ButtonLongPress>().onPress.RemoveAllListeners();
			actionParamTransform.FindChild("Action2").GetComponent<ButtonLongPress>().onPress.AddListener(
				delegate
				{
					CachedTransform.FindChild("SubWindow/Action2Frame").gameObject.SetActive(true);
					CachedTransform.FindChild("SubWindow/Action2Frame/Style1Back").gameObject.SetActive(true);
					CachedTransform.FindChild("SubWindow").gameObject.SetActive(true);
				}
				);

			actionParamTransform.FindChild("Action2").GetComponent<ButtonLongPress>().onButtonUp.RemoveAllListeners();
			actionParamTransform.FindChild("Action2").GetComponent<ButtonLongPress>().onButtonUp.AddListener (delegate {
					CachedTransform.FindChild("SubWindow/Action2Frame").gameObject.SetActive(false);
					CachedTransform.FindChild("SubWindow/Action2Frame/Style1Back").gameObject.SetActive(false);
					CachedTransform.FindChild("SubWindow").gameObject.SetActive(false);
				});
			
			// The style panel and its two sub-windows are set up the same way. Each style frame
			// reuses a child named Style1Back.
			styleParamTransform = StyleParam.Create( HScrollViewTransform.FindChild("Containts/Param1"), false ).transform;

			StyleParam.CreateSubWindow(CachedTransform.FindChild("SubWindow"),false,"Style1Frame");
			StyleParam.CreateSubWindow(CachedTransform.FindChild("SubWindow"),false,"Style2Frame");

			styleParamTransform.FindChild("Style1").GetComponent<ButtonLongPress>().onPress.RemoveAllListeners();
			styleParamTransform.FindChild("Style1").GetComponent<ButtonLongPress>().onPress.AddListener(
				delegate
				{
					CachedTransform.FindChild("SubWindow/Style1Frame").gameObject.SetActive(true);
					CachedTransform.FindChild("SubWindow/Style1Frame/Style1Back").gameObject.SetActive(true);
					CachedTransform.FindChild("SubWindow").gameObject.SetActive(true);
				}
				);

			styleParamTransform.FindChild("Style1").GetComponent<ButtonLongPress>().onButtonUp.RemoveAllListeners();
			styleParamTransform.FindChild("Style1").GetComponent<ButtonLongPress>().onButtonUp.AddListener (delegate {
					CachedTransform.FindChild("SubWindow/Style1Frame").gameObject.SetActive(false);
					CachedTransform.FindChild("SubWindow/Style1Frame/Style1Back").gameObject.SetActive(false);
					CachedTransform.FindChild("SubWindow").gameObject.SetActive(false);
				});

			styleParamTransform.FindChild("Style2").GetComponent<ButtonLongPress>().onPress.RemoveAllListeners();
			styleParamTransform.FindChild("Style2").GetComponent<ButtonLongPress>().onPress.AddListener(
				delegate
				{
					CachedTransform.FindChild("SubWindow/Style2Frame").gameObject.SetActive(true);
					// Style2Frame's content is also found under a child named Style1Back.
					CachedTransform.FindChild("SubWindow/Style2Frame/Style1Back").gameObject.SetActive(true);
					CachedTransform.FindChild("SubWindow").gameObject.SetActive(true);
				}
				);

			styleParamTransform.FindChild("Style2").GetComponent<ButtonLongPress>().onButtonUp.RemoveAllListeners();
			styleParamTransform.FindChild("Style2").GetComponent<ButtonLongPress>().onButtonUp.AddListener (delegate {
					CachedTransform.FindChild("SubWindow/Style2Frame").gameObject.SetActive(false);
					CachedTransform.FindChild("SubWindow/Style2Frame/Style1Back").gameObject.SetActive(false);
					CachedTransform.FindChild("SubWindow").gameObject.SetActive(false);
				});
			
			// The special-attack panel is itself the long-press target, so its ButtonLongPress is
			// read from the panel root rather than a child.
			specialAttackParamTransform = SpecialAttackParam.Create( HScrollViewTransform.FindChild("Containts/Param1"), false ).transform;

			SpecialAttackParam.CreateSubWindow(CachedTransform.FindChild("SubWindow"),false,"SpecialAttackFrame");
			
			specialAttackParamTransform.GetComponent<ButtonLongPress>().onPress.RemoveAllListeners();
			specialAttackParamTransform.GetComponent<ButtonLongPress>().onPress.AddListener(
				delegate
				{
					CachedTransform.FindChild("SubWindow/SpecialAttackFrame").gameObject.SetActive(true);
					CachedTransform.FindChild("SubWindow/SpecialAttackFrame/Style1Back").gameObject.SetActive(true);
					CachedTransform.FindChild("SubWindow").gameObject.SetActive(true);
				}
				);

			specialAttackParamTransform.GetComponent<ButtonLongPress>().onButtonUp.RemoveAllListeners();
			specialAttackParamTransform.GetComponent<ButtonLongPress>().onButtonUp.AddListener (delegate {
					CachedTransform.FindChild("SubWindow/SpecialAttackFrame").gameObject.SetActive(false);
					CachedTransform.FindChild("SubWindow/SpecialAttackFrame/Style1Back").gameObject.SetActive(false);
					CachedTransform.FindChild("SubWindow").gameObject.SetActive(false);
				});
			
			legendParamObjTransform = LegendParam.Create( HScrollViewTransform.FindChild("Containts/Param2"), false ).transform;
			
			// The lock and area-ability buttons are created before their local positions are
			// captured as bases for the 60-unit shift.
			favoriteLockButtonTransform = FavoriteLockButton.Create( HScrollViewTransform.FindChild("Containts/Param1"), false ).transform;
			
			areaAbilityButtonTransform = AreaAbilityButton.Create( HScrollViewTransform.FindChild("Containts/Param1"), false ).transform;
			favoriteLockBasePosition = favoriteLockButtonTransform.localPosition;
			areaAbilityBasePosition = areaAbilityButtonTransform.localPosition;
			
			AreaAbilityButton.CreateSubWindow( CachedTransform.FindChild("SubWindow"), false, "AreaAbilityFrame" );
			
			// The area-ability frame has no Style1Back child, so only the frame and SubWindow are
			// toggled.
			areaAbilityButtonTransform.GetComponent<ButtonLongPress>().onPress.RemoveAllListeners();
			areaAbilityButtonTransform.GetComponent<ButtonLongPress>().onPress.AddListener(
				delegate
				{
					CachedTransform.FindChild("SubWindow/AreaAbilityFrame").gameObject.SetActive(true);
					CachedTransform.FindChild("SubWindow").gameObject.SetActive(true);
				}
				);

			areaAbilityButtonTransform.GetComponent<ButtonLongPress>().onButtonUp.RemoveAllListeners();
			areaAbilityButtonTransform.GetComponent<ButtonLongPress>().onButtonUp.AddListener (delegate {
					CachedTransform.FindChild("SubWindow/AreaAbilityFrame").gameObject.SetActive(false);
					CachedTransform.FindChild("SubWindow").gameObject.SetActive(false);
				});
			
			// The character view's press and long-press listeners are removed, so holding the
			// image triggers nothing here.
			charaViewTransform = CharaView.Create( CachedTransform.FindChild("MainWindow/ImageBgMask/BgBase2/CharaMask"), false ).transform;
			
			charaViewTransform.GetComponent<ButtonLongPress>().onPress.RemoveAllListeners();
			charaViewTransform.GetComponent<ButtonLongPress>().onLongPress.RemoveAllListeners();
			
			// Parks the image at the animation's start position. openCallback or
			// LoadEndDelegateChara later slides it in.
			charaViewTransform.localPosition = charaViewTransform.GetComponent<WindowAnimation>().StartPosition;
			
			// Both scroll arrows start active. Update later switches their images on or off per
			// page.
			GameObject prevParamButton = HScrollViewTransform.FindChild("PrevParamButton").gameObject;
			GameObject nextParamButton = HScrollViewTransform.FindChild("NextParamButton").gameObject;
			nextParamButton.SetActive( true );
			prevParamButton.SetActive( true );
		}
		
		/// <summary>
		/// Logs and returns when the request failed. Otherwise, if the response has a "result"
		/// dictionary containing "player", that table is stored in PlayerParameterCache.
		/// </summary>
		private void getUserDataCallback(RequestParameter param)
		{
			Debug.Log("getUserDataCallback" );
			
			if (param != null && param.IsFailed){
				Debug.LogWarning( param.Error );
				return;//エラーなら処理を抜ける
			}
			
			System.Collections.Hashtable ht = param.Response;
			if (ht.ContainsKey("result") && ht["result"] is IDictionary) {
				IDictionary result = ht["result"] as IDictionary;
				if (result.Contains("player")) {
					PlayerParameterCache.SetTable((Dictionary<string, object>)result["player"]);
				}
			}
		}
		
		/// <summary>
		/// The lock button is reactivated before openCallback, so the flag checks there decide its
		/// final visibility for this opening.
		/// </summary>
		public void Open()
		{
			SoundManager.Play( PlaySe.Generic_SE_042, -1, 100, false, false );
			
			favoriteLockButtonTransform.gameObject.SetActive(true);
			
			openCallback();
		}
		
		/// <summary>
		/// Slides the dialog out and deactivates it in closeCallback. closeAction is not invoked
		/// here; only OnClose calls it.
		/// </summary>
		public void Close()
		{
			GetComponent<WindowAnimation>().PosEndAnimation (new UnityEngine.Events.UnityAction(closeCallback), 0);
		}
		
		/// <summary>
		/// Runs the callback given to the last OpenDialog call, if any.
		/// </summary>
		public static void OnClose()
		{
			if( closeAction != null ){
				closeAction();
			}
		}
		
		/// <summary>
		/// Every hiding rule below applies only when the Style1 entry exists in the style panel.
		/// </summary>
		private void openCallback()
		{
			Transform  styleParam = HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style1");

				// Helper characters get no lock button.
				if( isHelperChara == true && styleParam != null ){
					favoriteLockButtonTransform.gameObject.SetActive( false );
				}
			
				if( isLockEnable == false && styleParam != null ){
					favoriteLockButtonTransform.gameObject.SetActive( false );
				}
			
				if( isAreaAbilityEnable == false && styleParam != null  ){
					areaAbilityButtonTransform.gameObject.SetActive( false );
				}
			
				// Reward characters hide both the lock button and the second style entry.
				if( isRewardChara == true  && styleParam != null ){
					favoriteLockButtonTransform.gameObject.SetActive( false );
					styleParamTransform.FindChild("Style2").gameObject.SetActive( false );
				}

			// Marks the dialog open, then starts the image slide-in only if the image has already
			// loaded. Otherwise LoadEndDelegateChara starts it when the sprite arrives.
			// isCharaImageOpenStart keeps the two paths from both starting it.
			isOpenDone = true;
			
			if( isCharaImageLoadDone == true && isCharaImageOpenStart == false )
			{
				CachedTransform.FindChild("MainWindow/ImageBgMask/BgBase2/CharaMask/CharaView").GetComponent<WindowAnimation>().PosStartAnimation( new UnityEngine.Events.UnityAction(callback), 0);
				isCharaImageOpenStart = true;
			}
			
			HScrollViewTransform.FindChild("NextParamButton").gameObject.SetActive( true );
			HScrollViewTransform.FindChild("PrevParamButton").gameObject.SetActive( true );
		}
		
		/// <summary>
		/// Runs when the slide-in finishes. It snaps the view to ShowPosition so the final position
		/// does not depend on where the animation stopped.
		/// </summary>
		private void callback()
		{
			isCharaImageOpenComplete = true;
			
			CachedTransform.FindChild("MainWindow/ImageBgMask/BgBase2/CharaMask/CharaView").transform.localPosition = CachedTransform.FindChild("MainWindow/ImageBgMask/BgBase2/CharaMask/CharaView").GetComponent<WindowAnimation>().ShowPosition;
		}
		
		/// <summary>
		/// Resets the scroll to page 0 through the Dialog/HScrollView path, then deactivates the
		/// object, which makes CheckEnable return false.
		/// </summary>
		private void closeCallback()
		{
			CachedTransform.FindChild("Dialog/HScrollView").GetComponent<SnapScrollRect>().horizontalNormalizedPosition = 0;
			gameObject.SetActive(false);
		}
		
		/// <summary>
		/// Only the "end" event registered in the battle-character click handler acts here. Other
		/// event strings are ignored.
		/// </summary>
		private void AnimEventCallback(SpriteStudio ss, System.Object str)
		{
			if( str.ToString() == "end" )
			{
				// Hides the motion that just finished and shows the first sibling whose animation
				// is named "idle".
				ss.gameObject.SetActive(false);
				
				foreach( Transform actor in ss.gameObject.transform.parent )
				{
					if( actor.GetComponent<SpriteStudio>().GetAnimname() == "idle" )
					{
						actor.gameObject.SetActive(true);
						break;
					}
				}
				
				// Re-enables the footer button that the click handler disabled, so the next tap
				// can start another motion.
				CachedTransform.FindChild("MainWindow/FooterParamBase/BattleCharaView").GetComponent<Button>().enabled = true;
			}
		}
		
		/// <summary>
		/// Fills the dialog for an owned card. init runs first, so the object is active with reset
		/// image flags even if the method returns early because Master is missing.
		/// </summary>
		public void SetParam( long serial )
		{
			init();
			Debug.Log(serial);
			CardClass card = CardCache.Find(serial);
			Master master = SingletonBehaviour<Master>.Instance;
			if (master == null) return;//ここまでで取得できていなければ何もしない
			
			int itemNo = card.ItemNo;
			CardDetail cardDetail = master.FindEntity<CardEntity>().Find( itemNo );
			
			// The footer battle character is rebuilt only after the tutorial has reached its END
			// step and the card names a sprite set.
			if( SingletonBehaviour<Tutorial>.Instance.IsTutorialStep( TutorialStep.END ) )
			{
				string dssName = cardDetail.DssBaseName;
				
				if( string.IsNullOrEmpty( dssName ) == false ){
					actorSetUp( dssName, itemNo );
				}
			}
			
			battleBaseParamTransform.GetComponent<BattleBaseParam>().SetParam( serial );

			// The Data string is an object name. LoadEndDelegateChara finds the target Image with
			// GameObject.Find using it, so that object must be named exactly this and be active.
			ResourceManager.Instance.LoadAsync( card.Img + "large", typeof(Sprite), resourceTag, LoadEndDelegateChara, "CharaDetailImage" );

			ForceDetail forceDetail = master.FindEntity<ForceEntity>().Find( cardDetail.ForceNo );
			
			GroupDetail groupDetail =  master.FindEntity<GroupEntity>().Find( cardDetail.GroupNo );

			string spriteName;
			// The force icon suffix is two digits of the force attribute: 3 gives "_03". A missing
			// force gives "_00", and anything above 5 falls back to "_05".
			int force_no = 0;
			if( forceDetail != null ){
				force_no = forceDetail.ForceAttributeNo;
			}
			if( force_no <= 5 ){
				spriteName = "ui_charalist_filterbutton_"+force_no.ToString("00");
			}else{
				spriteName = "ui_charalist_filterbutton_05";
			}
			
			LoadAsyncCommonSprite( spriteName, "CharaDetail", CachedTransform.FindChild("MainWindow/HeaderParamBase/CharaParam/ForceInfo/ForceIcon").gameObject );

			setAreaAbilityInfo( cardDetail.ForceNo );

			Debug.Log( card.IsLock );
			Transform lockButtonTransform = HScrollViewTransform.FindChild("Containts/Param1/FavoriteLockButton");
			// Earlier lock listeners are removed so that only the current card's serial is sent.
			lockButtonTransform.FindChild("UnLockImage").GetComponent<Button>().onClick.RemoveAllListeners();
			lockButtonTransform.FindChild("UnLockImage").GetComponent<Button>().onClick.AddListener(
				delegate
				{
					SetLockOn( serial );
				}
				);
			
			lockButtonTransform.FindChild("LockImage").GetComponent<Button>().onClick.RemoveAllListeners();
			lockButtonTransform.FindChild("LockImage").GetComponent<Button>().onClick.AddListener(
				delegate
				{
					SetLockOff( serial );
				}
				);

			// Sibling order decides which of the two lock images is drawn on top. IsLock 0 puts
			// UnLockImage last, and any other value puts LockImage last.
			if( card.IsLock == 0 )
				{ lockButtonTransform.FindChild("UnLockImage").GetComponent<RectTransform>().SetAsLastSibling(); }
			else
				{ lockButtonTransform.FindChild("LockImage").GetComponent<RectTransform>().SetAsLastSibling(); }

			charaParamTransform.GetComponent<CharaParam>().SetParam (
				cardDetail.Name,
				cardDetail.NickName,
				"勢力　" + forceDetail.Name,
				"GRP　" + groupDetail.Name
			);
			
			int count = 0;
			
			// Counts the star children in order. With RareNo 3, stars 1 to 3 are shown and the
			// rest hidden.
			foreach( Transform tran in CachedTransform.FindChild("MainWindow/HeaderParamBase/CharaParam/Rarity") )
			{
				count++;
				
				if( count > cardDetail.RareNo )
				{
					tran.gameObject.SetActive( false );
				}
				else
				{
					tran.gameObject.SetActive( true );
				}
			}
			
			if( charaViewTransform != null ){
				charaViewTransform.GetComponent<Effect>().SetRarity( cardDetail.RareNo );
			}
			
			// レベル
			Hashtable expDetail = CardCache.getExpDetail( serial );

			// Amount shown next to the next-level label. At the card's maximum level it is 0;
			// otherwise it is the "leftExp" entry of the experience table.
			int level_max = 0;
			if ( card.CardLevel == cardDetail.CardLevelMax ){
				level_max = 0;
			}
			else{
				level_max = (int)expDetail["leftExp"];
			}

			levelParamObjTransform.FindChild("Current").GetComponent<Text>().text = card.CardLevel.ToString();
			levelParamObjTransform.FindChild("Max").GetComponent<Text>().text = "/"+cardDetail.CardLevelMax.ToString();

			// Moves the "/max" label by 14 per character of the current level relative to three. A
			// length of 3 puts it at x 68, 2 at 54 and 1 at 40.
			Vector3 pos = levelParamObjTransform.FindChild("Max").localPosition;
			int current_lv_length = PRIROVEL.Utility.Text.Length( card.CardLevel );
			pos.x = 68 + ( 14 * ( current_lv_length - 3 ) );

			levelParamObjTransform.FindChild("Max").localPosition = pos;
			levelParamObjTransform.parent.FindChild("Exp/Value/Current").GetComponent<Text>().text = "" + (int)expDetail["nowLevelExp"];
			levelParamObjTransform.parent.FindChild("Exp/NextLevel/Plus").GetComponent<Text>().text = "" + level_max;

			// Experience gauge ratio clamped to 100; a ratio of 75 sets the fill's anchorMax.x to
			// 0.75.
			int expRatio = (int)expDetail["ratio"];
			if( expRatio > 100 ){ expRatio = 100; }
			levelParamObjTransform.parent.FindChild("Exp/Gauge/Fill1").GetComponent<RectTransform>().anchorMax = new Vector2( expRatio / 100.0f, 0.9f );

			// Any evolution row for this item number shows the evolution label. An empty or null
			// result hides it.
			List<EvolutionDetail> evol_list = master.FindEntity<EvolutionEntity>().FindCollection("itemNo==" + itemNo);
			
			if( evol_list != null && evol_list.Count > 0 )
			{
				evolParamTransform.FindChild("Value").GetComponent<Text>().text = "1段階V進化可能";
				evolParamTransform.gameObject.SetActive(true);
			}
			else
			{
				evolParamTransform.gameObject.SetActive(false);
			}
			
			// The description panel is 485 wide, and its height is the text's preferred height
			// plus 100 so the frame grows with the text.
			legendParamObjTransform.FindChild("Text").GetComponent<Text>().text = cardDetail.Info;
			legendParamObjTransform.GetComponent<RectTransform>().sizeDelta = 
				new Vector2( 485, legendParamObjTransform.FindChild("Text").GetComponent<Text>().preferredHeight + 100 );
			
			// 通常技
			AttackDetail action_detail = master.FindEntity<AttackEntity>().Find( cardDetail.AttackNo1 );
			
			// The first action fills both the list entry and its pop-up. The pop-up's level text
			// is hidden because actions have no level here.
			HScrollViewTransform.FindChild("Containts/Param1/ActionParam/Action1/ActionName").GetComponent<Text>().text = action_detail.Name;
			CachedTransform.FindChild("SubWindow/Action1Frame/Style1Back/TextBack/Name").GetComponent<Text>().text = action_detail.Name;
			CachedTransform.FindChild("SubWindow/Action1Frame/Style1Back/LevelText").gameObject.SetActive(false);
			CachedTransform.FindChild("SubWindow/Action1Frame/Style1Back/TitleBackSub/TitleText").GetComponent<Text>().text = "アクション";
			CachedTransform.FindChild("SubWindow/Action1Frame/Style1Back/TextBack/Info").GetComponent<Text>().text = action_detail.Info;
			
			// Buff icons are cloned into both the pop-up and the list entry only when the buff
			// exists and its icon index is above 0. The plain icon object is then hidden. In both
			// other cases the plain icon's Image is disabled and the pop-up's BuffIcon hidden.
			AttackBuffDetail	attackBuffDetail = master.FindEntity<AttackBuffEntity>().Find( action_detail.AttackBuffGroupNo );
			if ( attackBuffDetail != null ){
				int icon_index = BuffDebuff.GetIconIndex( (BuffDebuff.BuffId)attackBuffDetail.BuffTypeNo );
				if ( icon_index > 0 ){
					GameObject clone = Instantiate( ResourceManager.Instance.Load( "BuffImages",typeof(GameObject), resourceTag ) ) as GameObject;
					clone.transform.SetParent( CachedTransform.FindChild("SubWindow/Action1Frame/Style1Back/BuffIcon"), false );
					clone.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 0.0f );
					clone.GetComponent<BuffImages>().SetBuffIcons( attackBuffDetail, "CharaDetail" );

					clone = Instantiate( ResourceManager.Instance.Load( "BuffImages",typeof(GameObject), resourceTag ) ) as GameObject;
					clone.transform.SetParent( HScrollViewTransform.FindChild("Containts/Param1/ActionParam/Action1/BuffIcon"), false );
					clone.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 0.0f );
					clone.GetComponent<BuffImages>().SetBuffIcons( attackBuffDetail, "CharaDetail" );
					HScrollViewTransform.FindChild("Containts/Param1/ActionParam/Action1/Icon").gameObject.SetActive( false );
				}else{
					HScrollViewTransform.FindChild("Containts/Param1/ActionParam/Action1/Icon").GetComponent<Image>().enabled = false;
					CachedTransform.FindChild("SubWindow/Action1Frame/Style1Back/BuffIcon").gameObject.SetActive( false );
				}
			}else{
				HScrollViewTransform.FindChild("Containts/Param1/ActionParam/Action1/Icon").GetComponent<Image>().enabled = false;
				CachedTransform.FindChild("SubWindow/Action1Frame/Style1Back/BuffIcon").gameObject.SetActive( false );
			}

			// The second action follows the same steps with the Action2 paths.
			action_detail = master.FindEntity<AttackEntity>().Find( cardDetail.AttackNo2 );

			HScrollViewTransform.FindChild("Containts/Param1/ActionParam/Action2/ActionName").GetComponent<Text>().text = action_detail.Name;
			CachedTransform.FindChild("SubWindow/Action2Frame/Style1Back/TextBack/Name").GetComponent<Text>().text = action_detail.Name;
			CachedTransform.FindChild("SubWindow/Action2Frame/Style1Back/LevelText").gameObject.SetActive(false);
			CachedTransform.FindChild("SubWindow/Action2Frame/Style1Back/TitleBackSub/TitleText").GetComponent<Text>().text = "アクション";
			CachedTransform.FindChild("SubWindow/Action2Frame/Style1Back/TextBack/Info").GetComponent<Text>().text = action_detail.Info;
			
			attackBuffDetail = master.FindEntity<AttackBuffEntity>().Find( action_detail.AttackBuffGroupNo );
			if ( attackBuffDetail != null ){
				int icon_index = BuffDebuff.GetIconIndex( (BuffDebuff.BuffId)attackBuffDetail.BuffTypeNo );
				if ( icon_index > 0 ){
					GameObject clone = Instantiate( ResourceManager.Instance.Load( "BuffImages",typeof(GameObject), resourceTag ) ) as GameObject;
					clone.transform.SetParent( CachedTransform.FindChild("SubWindow/Action2Frame/Style1Back/BuffIcon") );
					clone.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 0.0f );
					clone.GetComponent<BuffImages>().SetBuffIcons( attackBuffDetail, "CharaDetail" );

					clone = Instantiate( ResourceManager.Instance.Load( "BuffImages",typeof(GameObject), resourceTag ) ) as GameObject;
					clone.transform.SetParent( HScrollViewTransform.FindChild("Containts/Param1/ActionParam/Action2/BuffIcon"), false );
					clone.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 0.0f );
					clone.GetComponent<BuffImages>().SetBuffIcons( attackBuffDetail, "CharaDetail" );
					HScrollViewTransform.FindChild("Containts/Param1/ActionParam/Action2/Icon").gameObject.SetActive( false );
				}else{
					HScrollViewTransform.FindChild("Containts/Param1/ActionParam/Action2/Icon").GetComponent<Image>().enabled = false;
					CachedTransform.FindChild("SubWindow/Action2Frame/Style1Back/BuffIcon").gameObject.SetActive( false );
				}
			}else{
				HScrollViewTransform.FindChild("Containts/Param1/ActionParam/Action2/Icon").GetComponent<Image>().enabled = false;
				CachedTransform.FindChild("SubWindow/Action2Frame/Style1Back/BuffIcon").gameObject.SetActive( false );
			}
			
			// A missing special attack skips the whole block, so its texts keep whatever an
			// earlier SetParam wrote.
			SpecialAttackDetail specialAttack = master.FindEntity<SpecialAttackEntity>().Find( cardDetail.SpecialAttackNo );
			
			if( specialAttack != null )
			{
				HScrollViewTransform.FindChild("Containts/Param1/SpecialAttackParam/ActionName").GetComponent<Text>().text = specialAttack.Name;
				// The turn count comes from CardCache.GetSpTurn, given the move's minimum and
				// maximum turns, the card's special-attack level and the level cap. The same value
				// appears in the list and the pop-up.
				HScrollViewTransform.FindChild("Containts/Param1/SpecialAttackParam/Turn").GetComponent<Text>().text = "ターン" + CardCache.GetSpTurn (specialAttack.LevelTurnMin, specialAttack.LevelTurnMax, card.SpecialAttackLevel, specialAttack.SpecialAttackLevelMax ).ToString();
				HScrollViewTransform.FindChild("Containts/Param1/SpecialAttackParam/Level").GetComponent<Text>().text = "Lv" + card.SpecialAttackLevel.ToString();
				
				CachedTransform.FindChild("SubWindow/SpecialAttackFrame/Style1Back/TextBack/Name").GetComponent<Text>().text = specialAttack.Name;
				CachedTransform.FindChild("SubWindow/SpecialAttackFrame/Style1Back/TextBack/Info").GetComponent<Text>().text = specialAttack.Info;
				CachedTransform.FindChild("SubWindow/SpecialAttackFrame/Style1Back/TitleBackSub/TitleText").GetComponent<Text>().text = "決め技";
				CachedTransform.FindChild("SubWindow/SpecialAttackFrame/Style1Back/TextBack/TurnText").GetComponent<Text>().text = "ターン" + CardCache.GetSpTurn (specialAttack.LevelTurnMin, specialAttack.LevelTurnMax, card.SpecialAttackLevel, specialAttack.SpecialAttackLevelMax ).ToString();
				CachedTransform.FindChild("SubWindow/SpecialAttackFrame/Style1Back/LevelText").GetComponent<Text>().text = "Lv" + card.SpecialAttackLevel.ToString();
				
				attackBuffDetail = master.FindEntity<AttackBuffEntity>().Find( specialAttack.AttackBuffGroupNo );
				if ( attackBuffDetail != null ){
					int icon_index = BuffDebuff.GetIconIndex( (BuffDebuff.BuffId)attackBuffDetail.BuffTypeNo );
					// With an icon index above 0 the Image is kept enabled; otherwise it is
					// disabled. In both cases the buff clones are added next and the Icon object
					// is hidden.
					if ( icon_index > 0 ){

					}else{
						HScrollViewTransform.FindChild("Containts/Param1/SpecialAttackParam/Icon").GetComponent<Image>().enabled = false;
					}
					
					
					GameObject clone = Instantiate( ResourceManager.Instance.Load( "BuffImages",typeof(GameObject), resourceTag ) ) as GameObject;
					clone.transform.SetParent( CachedTransform.FindChild("SubWindow/SpecialAttackFrame/Style1Back/BuffIcon"), false );
					clone.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 0.0f );
					clone.GetComponent<BuffImages>().SetBuffIcons( attackBuffDetail, "CharaDetail" );

					clone = Instantiate( ResourceManager.Instance.Load( "BuffImages",typeof(GameObject), resourceTag ) ) as GameObject;
					clone.transform.SetParent( HScrollViewTransform.FindChild("Containts/Param1/SpecialAttackParam/BuffIcon"), false );
					clone.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 0.0f );
					clone.GetComponent<BuffImages>().SetBuffIcons( attackBuffDetail, "CharaDetail" );
					HScrollViewTransform.FindChild("Containts/Param1/SpecialAttackParam/Icon").gameObject.SetActive( false );
				}
			}
			
			// The first style uses the card's Style1No. A missing style hides the Style1 entry.
			CharaStyleDetail style_detail = master.FindEntity<CharaStyleEntity>().Find( card.Style1No );
			string styleName = "";
			// Non-greedy tag pattern that strips markup from style names: "<b>Guard</b>" becomes
			// "Guard".
			string tag_Regex = "<.*?>";
			if( style_detail != null ) {
				styleName = style_detail.Name;
				styleName = System.Text.RegularExpressions.Regex.Replace (styleName, tag_Regex, string.Empty);
				HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style1/ActionName").GetComponent<Text>().text = styleName;
				HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style1/Level").GetComponent<Text>().text = "Lv" + card.Style1Lv.ToString();
				CachedTransform.FindChild("SubWindow/Style1Frame/Style1Back/LevelText").GetComponent<Text>().text = "Lv" + card.Style1Lv;
				CachedTransform.FindChild("SubWindow/Style1Frame/Style1Back/TextBack/Name").GetComponent<Text>().text = styleName;
				CachedTransform.FindChild("SubWindow/Style1Frame/Style1Back/TextBack/Info").GetComponent<Text>().text = style_detail.Info;
				
				// A missing style buff only logs a warning and leaves the plain icons visible.
				StyleBuffDetail styleBuffDetail = master.FindEntity<StyleBuffEntity>().Find( style_detail.StyleBuffGroupNo );
				HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style1").gameObject.SetActive(true);
				GameObject clone = null;
				if( styleBuffDetail != null ) {
					clone = Instantiate( ResourceManager.Instance.Load( "BuffImages",typeof(GameObject), resourceTag ) ) as GameObject;
					clone.transform.SetParent( CachedTransform.FindChild("SubWindow/Style1Frame/Style1Back/BuffIcon"), false );
					clone.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 0.0f );
					clone.GetComponent<BuffImages>().SetBuffIcons( styleBuffDetail, "CharaDetail" );

					clone = Instantiate( ResourceManager.Instance.Load( "BuffImages",typeof(GameObject), resourceTag ) ) as GameObject;
					clone.transform.SetParent( HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style1/BuffIcon"), false );
					clone.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 0.0f );
					clone.GetComponent<BuffImages>().SetBuffIcons( styleBuffDetail, "CharaDetail" );
					
					HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style1/Icon1").gameObject.SetActive( false );
					HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style1/Icon2").gameObject.SetActive( false );
				}
				else {
					Debug.LogWarning( "スタイル1のバフ詳細が見つかりません。 StyleBuffGroupNo:"+style_detail.StyleBuffGroupNo );
				}
			}
			else {
				HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style1").gameObject.SetActive(false);
			}
			
			// Same steps for the second style using Style2No.
			style_detail = master.FindEntity<CharaStyleEntity>().Find( card.Style2No );
			if( style_detail != null ) {
				styleName = style_detail.Name;
				styleName = System.Text.RegularExpressions.Regex.Replace (styleName, tag_Regex, string.Empty);
				HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style2/ActionName").GetComponent<Text>().text = styleName;
				HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style2/Level").GetComponent<Text>().text = "Lv" + card.Style2Lv.ToString();
				CachedTransform.FindChild("SubWindow/Style2Frame/Style1Back/LevelText").GetComponent<Text>().text = "Lv" + card.Style2Lv;
				CachedTransform.FindChild("SubWindow/Style2Frame/Style1Back/TextBack/Name").GetComponent<Text>().text = styleName;
				CachedTransform.FindChild("SubWindow/Style2Frame/Style1Back/TextBack/Info").GetComponent<Text>().text = style_detail.Info;
				
				StyleBuffDetail styleBuffDetail = master.FindEntity<StyleBuffEntity>().Find( style_detail.StyleBuffGroupNo );
				HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style2").gameObject.SetActive(true);
				GameObject clone = null;
				if( styleBuffDetail != null ) {
					clone = Instantiate( ResourceManager.Instance.Load( "BuffImages",typeof(GameObject), resourceTag ) ) as GameObject;
					clone.transform.SetParent( CachedTransform.FindChild("SubWindow/Style2Frame/Style1Back/BuffIcon"), false );
					clone.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 0.0f );
					clone.GetComponent<BuffImages>().SetBuffIcons( styleBuffDetail, "CharaDetail" );

					clone = Instantiate( ResourceManager.Instance.Load( "BuffImages",typeof(GameObject), resourceTag ) ) as GameObject;
					clone.transform.SetParent( HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style2/BuffIcon"), false );
					clone.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 0.0f );
					clone.GetComponent<BuffImages>().SetBuffIcons( styleBuffDetail, "CharaDetail" );					
				
					HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style2/Icon1").gameObject.SetActive( false );
					HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style2/Icon2").gameObject.SetActive( false );
				} else {
					Debug.LogWarning( "スタイル2のバフ詳細が見つかりません。 StyleBuffGroupNo:"+style_detail.StyleBuffGroupNo );
				}
			}
			else{
				// With no second style, the entry is hidden, StyleParam.SwapStylePosition(true) is
				// called, and the lock and area-ability buttons move 60 units below their Awake
				// positions.
				HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style2").gameObject.SetActive(false);
				
				styleParamTransform.GetComponent<StyleParam>().SwapStylePosition(true);
				favoriteLockButtonTransform.localPosition = favoriteLockBasePosition - Vector3.up * 60;
				areaAbilityButtonTransform.localPosition = areaAbilityBasePosition - Vector3.up * 60;
			}

			
			// スタイルここから
			int num = CardCache.GetNum( serial );
			
			Transform style1Transform = HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style1/Exp").transform;
			Transform style2Transform = HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style2/Exp").transform;
			StyleParam.SetStyle( style1Transform, CardCache.GetStyleLevel1( num ),
					CardCache.GetStyleExp1( num ),
					style2Transform, CardCache.GetStyleLevel2( num ),
					CardCache.GetStyleExp2( num ));
			
			// スタイルここまで
			GetComponent<RectTransform>().SetAsLastSibling();
		}
		
		/// <summary>
		/// Fills the dialog from explicit values instead of a cached card. The defaults give level
		/// 1, style numbers 1 and zero stats. Experience, next-level and style experience rows are
		/// hidden, because no progress data exists.
		/// </summary>
		public void SetParam (
			int _itemNo,
		    int _level = 1,
		    int _sp_atk_level = 1,
		    int _style_no1 = 1,
		    int _style_level1 = 1,
		    int _style_no2 = 1,
		    int _style_level2 = 1,
		    int _hp = 0,
		    int _attack = 0,
		    int _recover = 0,
		    int _limit_break_hp = 0,
		    int _limit_break_attack = 0,
		    int _limit_break_recover = 0
		)
		{
			init();

			Master master = SingletonBehaviour<Master>.Instance;
			
			if (master == null) return;//ここまでで取得できていなければ何もしない

			CardDetail cardDetail = master.FindEntity<CardEntity>().Find( _itemNo );
			
			if( SingletonBehaviour<Tutorial>.Instance.IsTutorialStep( TutorialStep.END ) )
			{
				string dssName = cardDetail.DssBaseName;
				
				if( string.IsNullOrEmpty( dssName ) == false ){
					actorSetUp( dssName, _itemNo );
				}
			}
			
			// Each stat is drawn against the card's master maximum with the given current and
			// limit-break values. The last two arguments are passed as 0.
			battleBaseParamTransform.GetComponent<BattleBaseParam>().SetHp( cardDetail.HpMax, _hp, _limit_break_hp, 0, 0 );
			battleBaseParamTransform.GetComponent<BattleBaseParam>().SetAttack( cardDetail.AttackMax, _attack, _limit_break_attack, 0, 0 );
			battleBaseParamTransform.GetComponent<BattleBaseParam>().SetRecover( cardDetail.RecoverMax, _recover, _limit_break_recover, 0, 0 );
			// Turns off the after-level and experience-rise displays, which have no meaning for
			// these values.
			battleBaseParamTransform.GetComponent<BattleBaseParam>().IsShowAfterLevel = false;
			battleBaseParamTransform.GetComponent<BattleBaseParam>().IsShowExpRiseValue = false;

			// The image name here is ImageBaseName plus "_large", while the serial overload uses
			// the card's Img plus "large".
			ResourceManager.Instance.LoadAsync( cardDetail.ImageBaseName + "_large", typeof(Sprite), resourceTag, LoadEndDelegateChara, "CharaDetailImage" );

			ForceDetail forceDetail = master.FindEntity<ForceEntity>().Find( cardDetail.ForceNo );
			
			GroupDetail groupDetail =  master.FindEntity<GroupEntity>().Find( cardDetail.GroupNo );

			string spriteName;
			int force_no = 0;
			if( forceDetail != null ){
				force_no = forceDetail.ForceAttributeNo;
			}
			if( force_no <= 5 ){
				spriteName = "ui_charalist_filterbutton_"+force_no.ToString("00");
			}else{
				spriteName = "ui_charalist_filterbutton_05";
			}
			
			LoadAsyncCommonSprite( spriteName, "CharaDetail", CachedTransform.FindChild("MainWindow/HeaderParamBase/CharaParam/ForceInfo/ForceIcon").gameObject );

			setAreaAbilityInfo( cardDetail.ForceNo );
			
			charaParamTransform.GetComponent<CharaParam>().SetParam (
				cardDetail.Name,
				cardDetail.NickName,
				"勢力　" + forceDetail.Name,
				"GRP　" + groupDetail.Name
			);
			
			int count = 0;
			
			foreach( Transform tran in charaParamTransform.FindChild("Rarity") )
			{
				count++;
				
				if( count > cardDetail.RareNo )
				{
					tran.gameObject.SetActive( false );
				}
				else
				{
					tran.gameObject.SetActive( true );
				}
			}
			
			if( charaViewTransform != null ){
				charaViewTransform.GetComponent<Effect>().SetRarity( cardDetail.RareNo );
			}
			
			// レベル
			levelParamObjTransform.FindChild("Current").GetComponent<Text>().text = _level.ToString();
			levelParamObjTransform.FindChild("Max").GetComponent<Text>().text = "/"+cardDetail.CardLevelMax.ToString();
			// Without card experience data the next-level and experience rows are hidden rather
			// than filled.
			levelParamObjTransform.parent.FindChild("NextLevel").gameObject.SetActive( false );
			levelParamObjTransform.parent.FindChild("Exp").gameObject.SetActive( false );
			
			// 進化
			List<EvolutionDetail> evol_list = master.FindEntity<EvolutionEntity>().FindCollection("itemNo==" + _itemNo);
			
			if( evol_list != null && evol_list.Count > 0 )
			{
				evolParamTransform.FindChild("Value").GetComponent<Text>().text = "1段階V進化可能";
				evolParamTransform.gameObject.SetActive(true);
			}
			else
			{
				evolParamTransform.gameObject.SetActive(false);
			}
			
			legendParamObjTransform.FindChild("Text").GetComponent<Text>().text = cardDetail.Info;
			legendParamObjTransform.GetComponent<RectTransform>().sizeDelta = 
				new Vector2( 485, legendParamObjTransform.FindChild("Text").GetComponent<Text>().preferredHeight + 100 );
			
			AttackDetail action_detail = master.FindEntity<AttackEntity>().Find( cardDetail.AttackNo1 );
			
			HScrollViewTransform.FindChild("Containts/Param1/ActionParam/Action1/ActionName").GetComponent<Text>().text = action_detail.Name;
			CachedTransform.FindChild("SubWindow/Action1Frame/Style1Back/TextBack/Name").GetComponent<Text>().text = action_detail.Name;
			CachedTransform.FindChild("SubWindow/Action1Frame/Style1Back/LevelText").gameObject.SetActive(false);
			CachedTransform.FindChild("SubWindow/Action1Frame/Style1Back/TitleBackSub/TitleText").GetComponent<Text>().text = "アクション";
			CachedTransform.FindChild("SubWindow/Action1Frame/Style1Back/TextBack/Info").GetComponent<Text>().text = action_detail.Info;
			
			// The explicit overload leaves the pop-up's BuffIcon visible when the icon index is 0
			// or less. It hides it only when the buff row is missing.
			AttackBuffDetail	attackBuffDetail = master.FindEntity<AttackBuffEntity>().Find( action_detail.AttackBuffGroupNo );
			if ( attackBuffDetail != null ){
				int icon_index = BuffDebuff.GetIconIndex( (BuffDebuff.BuffId)attackBuffDetail.BuffTypeNo );
				if ( icon_index > 0 ){
					GameObject clone = Instantiate( ResourceManager.Instance.Load( "BuffImages",typeof(GameObject), resourceTag ) ) as GameObject;
					clone.transform.SetParent( CachedTransform.FindChild("SubWindow/Action1Frame/Style1Back/BuffIcon"), false );
					clone.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 0.0f );
					clone.GetComponent<BuffImages>().SetBuffIcons( attackBuffDetail, "CharaDetail" );

					clone = Instantiate( ResourceManager.Instance.Load( "BuffImages",typeof(GameObject), resourceTag ) ) as GameObject;
					clone.transform.SetParent( HScrollViewTransform.FindChild("Containts/Param1/ActionParam/Action1/BuffIcon"), false );
					clone.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 0.0f );
					clone.GetComponent<BuffImages>().SetBuffIcons( attackBuffDetail, "CharaDetail" );
					HScrollViewTransform.FindChild("Containts/Param1/ActionParam/Action1/Icon").gameObject.SetActive( false );
				}else{
					HScrollViewTransform.FindChild("Containts/Param1/ActionParam/Action1/Icon").GetComponent<Image>().enabled = false;
				}
			}else{
				HScrollViewTransform.FindChild("Containts/Param1/ActionParam/Action1/Icon").GetComponent<Image>().enabled = false;
				CachedTransform.FindChild("SubWindow/Action1Frame/Style1Back/BuffIcon").gameObject.SetActive( false );
			}

			action_detail = master.FindEntity<AttackEntity>().Find( cardDetail.AttackNo2 );

			HScrollViewTransform.FindChild("Containts/Param1/ActionParam/Action2/ActionName").GetComponent<Text>().text = action_detail.Name;
			CachedTransform.FindChild("SubWindow/Action2Frame/Style1Back/TextBack/Name").GetComponent<Text>().text = action_detail.Name;
			CachedTransform.FindChild("SubWindow/Action2Frame/Style1Back/LevelText").gameObject.SetActive(false);
			CachedTransform.FindChild("SubWindow/Action2Frame/Style1Back/TitleBackSub/TitleText").GetComponent<Text>().text = "アクション";
			CachedTransform.FindChild("SubWindow/Action2Frame/Style1Back/TextBack/Info").GetComponent<Text>().text = action_detail.Info;
			
			attackBuffDetail = master.FindEntity<AttackBuffEntity>().Find( action_detail.AttackBuffGroupNo );
			if ( attackBuffDetail != null ){
				int icon_index = BuffDebuff.GetIconIndex( (BuffDebuff.BuffId)attackBuffDetail.BuffTypeNo );
				if ( icon_index > 0 ){
					GameObject clone = Instantiate( ResourceManager.Instance.Load( "BuffImages",typeof(GameObject), resourceTag ) ) as GameObject;
					clone.transform.SetParent( CachedTransform.FindChild("SubWindow/Action2Frame/Style1Back/BuffIcon"), false );
					clone.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 0.0f );
					clone.GetComponent<BuffImages>().SetBuffIcons( attackBuffDetail, "CharaDetail" );

					clone = Instantiate( ResourceManager.Instance.Load( "BuffImages",typeof(GameObject), resourceTag ) ) as GameObject;
					clone.transform.SetParent( HScrollViewTransform.FindChild("Containts/Param1/ActionParam/Action2/BuffIcon"), false );
					clone.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 0.0f );
					clone.GetComponent<BuffImages>().SetBuffIcons( attackBuffDetail, "CharaDetail" );
					HScrollViewTransform.FindChild("Containts/Param1/ActionParam/Action2/Icon").gameObject.SetActive( false );
				}else{
					HScrollViewTransform.FindChild("Containts/Param1/ActionParam/Action2/Icon").GetComponent<Image>().enabled = false;
				}
			}else{
				HScrollViewTransform.FindChild("Containts/Param1/ActionParam/Action2/Icon").GetComponent<Image>().enabled = false;
				CachedTransform.FindChild("SubWindow/Action2Frame/Style1Back/BuffIcon").gameObject.SetActive( false );
			}

			SpecialAttackDetail specialAttack = master.FindEntity<SpecialAttackEntity>().Find( cardDetail.SpecialAttackNo );

			// The special move section is filled only when the move and its buff record exist.
			attackBuffDetail = specialAttack != null ? master.FindEntity<AttackBuffEntity>().Find( specialAttack.AttackBuffGroupNo ) : null;
			if( attackBuffDetail != null )
			{
				HScrollViewTransform.FindChild("Containts/Param1/SpecialAttackParam/ActionName").GetComponent<Text>().text = specialAttack.Name;
				HScrollViewTransform.FindChild("Containts/Param1/SpecialAttackParam/Turn").GetComponent<Text>().text = "ターン" + CardCache.GetSpTurn (specialAttack.LevelTurnMin, specialAttack.LevelTurnMax, _sp_atk_level, specialAttack.SpecialAttackLevelMax ).ToString();
				HScrollViewTransform.FindChild("Containts/Param1/SpecialAttackParam/Level").GetComponent<Text>().text = "Lv" + _sp_atk_level.ToString();
				
				CachedTransform.FindChild("SubWindow/SpecialAttackFrame/Style1Back/TextBack/Name").GetComponent<Text>().text = specialAttack.Name;
				CachedTransform.FindChild("SubWindow/SpecialAttackFrame/Style1Back/TextBack/Info").GetComponent<Text>().text = specialAttack.Info;
				CachedTransform.FindChild("SubWindow/SpecialAttackFrame/Style1Back/TitleBackSub/TitleText").GetComponent<Text>().text = "決め技";
				CachedTransform.FindChild("SubWindow/SpecialAttackFrame/Style1Back/TextBack/TurnText").GetComponent<Text>().text = "ターン" + CardCache.GetSpTurn (specialAttack.LevelTurnMin, specialAttack.LevelTurnMax, _sp_atk_level, specialAttack.SpecialAttackLevelMax ).ToString();
				CachedTransform.FindChild("SubWindow/SpecialAttackFrame/Style1Back/LevelText").GetComponent<Text>().text = "Lv" + _sp_atk_level;
				
				// As in the serial overload, the icon index only decides whether the Image stays
				// enabled. The clones are added either way.
				int icon_index = BuffDebuff.GetIconIndex( (BuffDebuff.BuffId)attackBuffDetail.BuffTypeNo );
				if ( icon_index > 0 ){

				}else{
					HScrollViewTransform.FindChild("Containts/Param1/SpecialAttackParam/Icon").GetComponent<Image>().enabled = false;
				}
				
				
				GameObject clone = Instantiate( ResourceManager.Instance.Load( "BuffImages",typeof(GameObject), resourceTag ) ) as GameObject;
				clone.transform.SetParent( CachedTransform.FindChild("SubWindow/SpecialAttackFrame/Style1Back/BuffIcon"), false );
				clone.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 0.0f );
				clone.GetComponent<BuffImages>().SetBuffIcons( attackBuffDetail, "CharaDetail" );

				clone = Instantiate( ResourceManager.Instance.Load( "BuffImages",typeof(GameObject), resourceTag ) ) as GameObject;
				clone.transform.SetParent( HScrollViewTransform.FindChild("Containts/Param1/SpecialAttackParam/BuffIcon"), false );
				clone.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 0.0f );
				clone.GetComponent<BuffImages>().SetBuffIcons( attackBuffDetail, "CharaDetail" );
				HScrollViewTransform.FindChild("Containts/Param1/SpecialAttackParam/Icon").gameObject.SetActive( false );
			}
			
			
			// Styles come from the given numbers. With the default 1, style 1 is shown if the
			// master data has a row for it.
			CharaStyleDetail style_detail = master.FindEntity<CharaStyleEntity>().Find( _style_no1 );
			string tag_Regex = "<.*?>";
			if( style_detail != null ) {
				string styleName = style_detail.Name;
				styleName = Regex.Replace (styleName, tag_Regex, string.Empty); 
				HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style1/ActionName").GetComponent<Text>().text = styleName;
				HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style1/Level").GetComponent<Text>().text = "Lv" + _style_level1.ToString();
				
				CachedTransform.FindChild("SubWindow/Style1Frame/Style1Back/LevelText").GetComponent<Text>().text = "Lv" + _style_level1;
				CachedTransform.FindChild("SubWindow/Style1Frame/Style1Back/TextBack/Name").GetComponent<Text>().text = styleName;
				CachedTransform.FindChild("SubWindow/Style1Frame/Style1Back/TextBack/Info").GetComponent<Text>().text = style_detail.Info;
				
				// Unlike the serial overload, the buff row is passed to the clones without a null
				// check.
				StyleBuffDetail styleBuffDetail = master.FindEntity<StyleBuffEntity>().Find( style_detail.StyleBuffGroupNo );
				GameObject clone = Instantiate( ResourceManager.Instance.Load( "BuffImages",typeof(GameObject), resourceTag ) ) as GameObject;
				clone.transform.SetParent( CachedTransform.FindChild("SubWindow/Style1Frame/Style1Back/BuffIcon"), false );
				clone.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 0.0f );
				clone.GetComponent<BuffImages>().SetBuffIcons( styleBuffDetail, "CharaDetail" );

				clone = Instantiate( ResourceManager.Instance.Load( "BuffImages",typeof(GameObject), resourceTag ) ) as GameObject;
				clone.transform.SetParent( HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style1/BuffIcon"), false );
				clone.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 0.0f );
				clone.GetComponent<BuffImages>().SetBuffIcons( styleBuffDetail, "CharaDetail" );
				
				HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style1/Icon1").gameObject.SetActive( false );
				HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style1/Icon2").gameObject.SetActive( false );
			}
			else {
				HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style1").gameObject.SetActive(false);
			}
			
			style_detail = master.FindEntity<CharaStyleEntity>().Find( _style_no2 );
			if( style_detail != null ) {
				string styleName = style_detail.Name;
				styleName = Regex.Replace (styleName, tag_Regex, string.Empty); 
				
				HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style2/ActionName").GetComponent<Text>().text = styleName;
				HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style2/Level").GetComponent<Text>().text = "Lv" + _style_level2.ToString();
				
				CachedTransform.FindChild("SubWindow/Style2Frame/Style1Back/LevelText").GetComponent<Text>().text = "Lv" + _style_level2;
				CachedTransform.FindChild("SubWindow/Style2Frame/Style1Back/TextBack/Name").GetComponent<Text>().text = styleName;
				CachedTransform.FindChild("SubWindow/Style2Frame/Style1Back/TextBack/Info").GetComponent<Text>().text = style_detail.Info;
				
				StyleBuffDetail styleBuffDetail = master.FindEntity<StyleBuffEntity>().Find( style_detail.StyleBuffGroupNo );
				
				GameObject clone = Instantiate( ResourceManager.Instance.Load( "BuffImages",typeof(GameObject), resourceTag ) ) as GameObject;
				clone.transform.SetParent( CachedTransform.FindChild("SubWindow/Style2Frame/Style1Back/BuffIcon"), false );
				clone.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 0.0f );
				clone.GetComponent<BuffImages>().SetBuffIcons( styleBuffDetail, "CharaDetail" );

				clone = Instantiate( ResourceManager.Instance.Load( "BuffImages",typeof(GameObject), resourceTag ) ) as GameObject;
				clone.transform.SetParent( HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style2/BuffIcon"), false );
				clone.GetComponent<RectTransform>().anchoredPosition = new Vector2( 0.0f, 0.0f );
				clone.GetComponent<BuffImages>().SetBuffIcons( styleBuffDetail, "CharaDetail" );
				
				HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style2/Icon1").gameObject.SetActive( false );
				HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style2/Icon2").gameObject.SetActive( false );
			}
			else{
				// Same collapse as the serial overload when the second style number has no master
				// row.
				HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style2").gameObject.SetActive(false);
				
				styleParamTransform.GetComponent<StyleParam>().SwapStylePosition(true);
				favoriteLockButtonTransform.localPosition = favoriteLockBasePosition - Vector3.up * 60;
				areaAbilityButtonTransform.localPosition = areaAbilityBasePosition - Vector3.up * 60;
			}
				
			// Both style experience bars are hidden because no style experience is known.
			HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style1/Exp").gameObject.SetActive(false);
			HScrollViewTransform.FindChild("Containts/Param1/StyleParam/Style2/Exp").gameObject.SetActive(false);
			
			// Moves the dialog to the end of its parent's children, so it draws above its
			// siblings.
			GetComponent<RectTransform>().SetAsLastSibling();
		}
		
		/// <summary>
		/// Builds the animated battle character in the footer. It removes the old children, creates
		/// one SpriteStudio child per animation of the sprite set, places them, and wires a tap
		/// that plays the next motion in turn.
		/// </summary>
		private void actorSetUp( string dssName, int _itemNo )
		{
			// The container is created before the old children are destroyed. It is not yet
			// parented, so the loop below leaves it alone.
			GameObject actor = new GameObject("actor");
			
			GameObject parent = null;
			parent = CachedTransform.FindChild("MainWindow/FooterParamBase/BattleCharaView").gameObject;
			
			if( parent != null )
			{
				foreach( Transform tran in parent.transform )
				{
					// Destroy is deferred to the end of the frame, so the old actors vanish after
					// the new ones are attached.
					Destroy( tran.gameObject );
				}
				
				actor.transform.SetParent( parent.transform, false );
				
				// Layer 5 is set on the container and copied to every child, so all parts render
				// on the same layer.
				actor.layer = 5;

				// Fallback name built from the item number as five digits: item 12 gives
				// "act_ch00012_a01". Both SetParam overloads call this only with a non-empty name.
				if( string.IsNullOrEmpty( dssName ) )
				{
					dssName = string.Format( "act_ch{0:00000}_a01", _itemNo );

					Debug.LogWarning( "CardDetail.dssName not set" );
				}

				dssName += "_p.dss";

				SpriteStudio[] actor_list = SpriteStudio.CreateAll( dssName, false, true, resourceTag );
				foreach (SpriteStudio element in actor_list )
				{
					element.transform.SetParent( actor.transform, false );
					element.gameObject.layer = actor.layer;

					// Each child is renamed after its animation, which is how AnimEventCallback
					// finds the "idle" sibling.
					element.gameObject.name = element.GetAnimname();
				}
				
				// Puts the actor at x 150 and z -130 at 70% scale, and zeroes each part's x and y
				// offsets so all parts share that origin.
				actor.transform.localPosition = new Vector3( 150.0f, 0.0f, -130.0f );
				actor.transform.localScale = new Vector3( 0.7f, 0.7f, 1.0f );
	
				foreach( Transform tran in actor.transform )
				{
					tran.GetComponent<SpriteStudio>().xofs = 0.0f;
					tran.GetComponent<SpriteStudio>().yofs = 0.0f;
				}
				
				// On each tap, the button is disabled until the motion ends. The index advances 0
				// or 3 to 1, 1 to 2 and 2 to 3. All children are hidden, and the child at index
				// minus one is rewound and shown.
				parent.GetComponent<Button>().onClick.RemoveAllListeners();
				parent.GetComponent<Button>().onClick.AddListener(
					delegate
					{
						parent.GetComponent<Button>().enabled = false;
						
						switch( battleCharaIndex )
						{						
							default:
								battleCharaIndex = 1;
								break;
							case 1:
								battleCharaIndex = 2;
								break;
							case 2:
								battleCharaIndex = 3;
								break;
						}
						
						foreach( Transform child in actor.transform )
						{
							child.gameObject.SetActive(false);
						}
					
						SpriteStudio ss;
						// GetComponentsInChildren with true includes the inactive children, which
						// are all of them at this point.
						if( actor.GetComponentsInChildren<SpriteStudio>(true)[ battleCharaIndex - 1 ] != null ){
							ss = actor.GetComponentsInChildren<SpriteStudio>(true)[ battleCharaIndex - 1 ];
						}else{
							ss = actor.GetComponentsInChildren<SpriteStudio>(true)[ 0 ];
						}
						ss.SetTime(0.0f);
						ss.UpdateWithDelta(0.0f);
						ss.CommandDelegate = new SpriteStudio.SSAXCommandDelegate( AnimEventCallback );
						// Registers the "end" event at the animation's out time. AnimEventCallback
						// then restores idle and re-enables the button.
						ss.AddEvent( ss.GetOutAnimationTime(), new SpriteStudio.DSSEventHandler(AnimEventCallback), "end", false );

						ss.gameObject.SetActive( true );
					}
				);

				List<SpriteStudio> list = new List<SpriteStudio>();
				
				// Collects one animation per motion from Idle to Walk by name prefix, and adds
				// null where a motion has none so that positions keep the motion order.
				for( BattleActor.Motion i = BattleActor.Motion.Idle; i <= BattleActor.Motion.Walk; ++i )
				{
					// The motion enum name in lower case is the prefix to match; a motion named
					// Idle matches animations starting with "idle".
					string search = i.ToString("G").ToLower();
					
					bool found = false;
					
					for( int n = 0; n < actor_list.Length; ++n ) 
					{
						if( actor_list[n].GetAnimname().StartsWith( search ) )
						{
							list.Add( actor_list[n] );
							found = true;
							break;
						}
					}
					
					if( !found )
					{
						list.Add( null );
					}
				}
				
				// Only the rebuilt array's first entry, the Idle match, is activated here. The tap
				// handler picks children by hierarchy order, not from this array.
				actor_list = list.ToArray();
				
				actor_list[0].gameObject.SetActive( true );
			}
		}
		
		/// <summary>
		/// Resets the view for a new fill. The image returns to its start position, all four image
		/// and open flags clear, and the object is activated. Each SetParam calls it before
		/// touching any panel.
		/// </summary>
		private void init()
		{
			if( CachedTransform.FindChild("MainWindow/ImageBgMask/BgBase2/CharaMask/CharaView") != null )
			{
				CachedTransform.FindChild("MainWindow/ImageBgMask/BgBase2/CharaMask/CharaView").localPosition = CachedTransform.FindChild("MainWindow/ImageBgMask/BgBase2/CharaMask/CharaView").GetComponent<WindowAnimation>().StartPosition;
			}
			
			isCharaImageLoadDone = false;
			isCharaImageOpenStart = false;
			isCharaImageOpenComplete = false;
			isOpenDone = false;
			
			gameObject.SetActive(true);
		}
		
		/// <summary>
		/// Called when the character sprite finishes loading. A failed load returns without setting
		/// the load flag, so the slide-in never starts for that opening.
		/// </summary>
		public void LoadEndDelegateChara( LoadParameter _parameter )
		{
			if ( _parameter.IsFailed )
			{
				return;
			}
			
			// Looks the Image up by the name passed as load data. If no active object has that
			// name, the sprite is dropped and the flag stays false.
			if( GameObject.Find( _parameter.Data.ToString() ) != null )
			{
				GameObject.Find( _parameter.Data.ToString() ).GetComponent<Image>().sprite = _parameter.ResultObject as Sprite;
				
				isCharaImageLoadDone = true;
				// Starts the slide-in only if Open has already run. Otherwise openCallback starts
				// it, since the load flag is now set.
				if( isOpenDone == true && isCharaImageOpenStart == false )
				{
					CachedTransform.FindChild("MainWindow/ImageBgMask/BgBase2/CharaMask/CharaView").GetComponent<WindowAnimation>().PosStartAnimation(new UnityEngine.Events.UnityAction(callback), 0);
					isCharaImageOpenStart = true;
				}
			}
		}
		
		/// <summary>
		/// Assigns a loaded sprite to the object named in the load data. It does not check whether
		/// that object was found.
		/// </summary>
		public void LoadCharaForceIcon( LoadParameter _parameter )
		{
			if ( _parameter.IsFailed )
			{
				return;
			}
			
			GameObject.Find( _parameter.Data.ToString() ).GetComponent<Image>().sprite = _parameter.ResultObject as Sprite;
		}

		/// <summary>
		/// Before the request, the cover's colour is saved and made clear, it is pushed 10 units
		/// forward, and it is shown with the load indicator. The request sets the lock value to 1
		/// and carries the serial as user data for the handler.
		/// </summary>
		public void SetLockOn( long serial )
		{
			coverColor = OverallCover.Instance.gameObject.GetComponent<Image>().color;
			OverallCover.Instance.gameObject.GetComponent<Image>().color = Color.clear;
			OverallCover.Instance.gameObject.transform.localPosition += Vector3.forward * 10;	
			OverallCover.Instance.Show( null );
		    LoadIndicator.Instance.Show( false, false );
			GameRequest.Card.LockCard( serial, 1, endSetLockOnDelegate, serial, false );

		}
		/// <summary>
		/// Called when the request handling reports a forced scene move. It runs the dialog's close
		/// action.
		/// </summary>
		void forceMovingDelegate()
		{
			DebugViewer.LogWarning( "!!! CharaDetail 強制遷移発生 !!!" );
			OnClose();
		}

		/// <summary>
		/// A forced move ends handling at once. A failure shows a retry dialog: retry calls
		/// SetLockOn again with the serial, while cancel hides the indicator and cover. Success
		/// marks the cached card locked and undoes the cover's position and colour changes.
		/// </summary>
		private void endSetLockOnDelegate( RequestParameter _parameter ){
			Debug.Log( _parameter.ResponseText );
			// 強制遷移対策
			if( GameRequest.AppRequestHandling.IsForceMoving( _parameter , forceMovingDelegate ) ){
				return;
			}
			if( _parameter != null && _parameter.IsFailed ){
				CommonAlert.Show( string.Format( LocalizedString.Get( "errorMessageRetry" ), _parameter.UserError ),
					CommonAlert.CA_YESNO,
					delegate {
						Debug.Log( "Retry." );
						LoadIndicator.Instance.Hide( false );
		                SetLockOn( (long)_parameter.UserData );
				}, 
					delegate {
						LoadIndicator.Instance.Hide( false );
		                OverallCover.Instance.Hide();
		            }
	            );

				return;
			}
			CardCache.Find( (long)_parameter.UserData ).IsLock = 1;
		    LoadIndicator.Instance.Hide( false );
			OverallCover.Instance.Hide();
		    OverallCover.Instance.gameObject.transform.localPosition -= Vector3.forward * 10;	
			OverallCover.Instance.gameObject.GetComponent<Image>().color = coverColor;
		}
		
		/// <summary>
		/// Mirror of SetLockOn that sends the lock value 0 and routes the reply to
		/// endSetLockOffDelegate.
		/// </summary>
		public void SetLockOff( long serial )
		{
			coverColor = OverallCover.Instance.gameObject.GetComponent<Image>().color;
			OverallCover.Instance.gameObject.GetComponent<Image>().color = Color.clear;
			OverallCover.Instance.gameObject.transform.localPosition += Vector3.forward * 10;
			OverallCover.Instance.Show( null );
		    LoadIndicator.Instance.Show( false, false );
		    GameRequest.Card.LockCard( serial, 0, endSetLockOffDelegate, serial, false );
		}
		
		/// <summary>
		/// Same sequence as the lock-on handler, except that success sets the cached card's IsLock
		/// to 0.
		/// </summary>
		private void endSetLockOffDelegate( RequestParameter _parameter ){
			Debug.Log( _parameter.ResponseText );
			// 強制遷移対策
			if( GameRequest.AppRequestHandling.IsForceMoving( _parameter , forceMovingDelegate ) ){
				return;
			}
			if( _parameter != null && _parameter.IsFailed ){
				CommonAlert.Show( string.Format( LocalizedString.Get( "errorMessageRetry" ), _parameter.UserError ), CommonAlert.CA_YESNO, delegate{
						Debug.Log("Retry.");
						LoadIndicator.Instance.Hide( false );
			            SetLockOff( (long)_parameter.UserData );
					},delegate{
					    LoadIndicator.Instance.Hide( false );
			            OverallCover.Instance.Hide();
			            });

				return;
			}
			CardCache.Find( (long)_parameter.UserData ).IsLock = 0;
		    LoadIndicator.Instance.Hide( false );
			OverallCover.Instance.Hide();
		    OverallCover.Instance.gameObject.transform.localPosition -= Vector3.forward * 10;
			OverallCover.Instance.gameObject.GetComponent<Image>().color = coverColor;
		}
		
		/// <summary>
		/// Loads the named sprite from the "common" set under this dialog's resource tag. The
		/// target object travels as load data, and LoadSprite receives the result. The tag argument
		/// is not passed on.
		/// </summary>
		public void LoadAsyncCommonSprite( string partsName, string tag, GameObject imageObj  )
		{
			ResourceManager.Instance.LoadAllAsync( "common", partsName, typeof(Sprite), resourceTag, LoadSprite, imageObj );
		}
		
		/// <summary>
		/// Puts the loaded sprite on the Image of the object given as load data. Failed loads are
		/// ignored.
		/// </summary>
		public void LoadSprite ( LoadParameter p )
		{
			if ( ! p.IsFailed )
			{
				Sprite sprite = p.ResultObject as Sprite;
				GameObject obj = p.Data as GameObject;
				
				obj.GetComponent<Image>().sprite = sprite;
			}
		}
		
		/// <summary>
		/// Replaces the header title text.
		/// </summary>
		public void SetHeaderTitle (string title)
		{
			CachedTransform.FindChild("MainWindow/HeaderBase/HeaderBase/TextHeader").GetComponent<Text>().text = title;
		}

		/// <summary>
		/// Builds the area-ability pop-up for one force. The first four values come from
		/// AreaAbility. The last two are totals of category 5 and category 6 abilities across
		/// active areas, each scaled by the area's per-force percentage.
		/// </summary>
		private void setAreaAbilityInfo( int forceNo )
		{
			Master master = SingletonBehaviour<Master>.Instance;
			
			int[] areaAbilitySetList = AreaAbilityCache.AreaAbilitySetList().ToArray();
			
			AreaAbility areaAbility = AreaAbility.Create( areaAbilitySetList );
			
			List<ForceDetail> forceDetailList = master.FindEntity<ForceEntity>().FindCollection("forceNo>0");
			int forceCount = forceDetailList.Count;
			// Arrays are indexed by force number minus one, which assumes numbers run 1 to count
			// without gaps. A mismatch is only logged.
			if ( forceDetailList[forceCount-1].ForceNo != forceCount ) {
				Debug.LogError( "ForceMaster mismatch. maybe skip number?" );
			}
			
			int[] gxValues = new int[forceCount];
			int[] gyValues = new int[forceCount];
			
			AreaAbilityEntity areaAbilityEntity = master.FindEntity<AreaAbilityEntity>();
			AreaEntity areaEntity = master.FindEntity<AreaEntity>();
			
			
			List<int> areaNoList = new List<int>();
			
			// Each set ability adds its Value to every non-zero force of its area, into gxValues
			// for category 5 or gyValues for category 6. Missing ability or area rows are logged
			// and skipped, and each area number is recorded once.
			foreach( int areaAbilityNo in areaAbilitySetList ){
				AreaAbilityDetail areaAbilityDetail = areaAbilityEntity.Find( areaAbilityNo );
				
				if ( areaAbilityDetail == null ) {
					Debug.LogError( "areaAbilityNo:"+areaAbilityNo+" not found" );
					continue;
				}
				
				AreaDetail areaDetail = areaEntity.Find( areaAbilityDetail.AreaNo );
				
				if ( areaDetail == null ) {
					Debug.LogError( "areaNo:"+areaAbilityDetail.AreaNo+" not found" );
					continue;
				}
				
				if ( !areaNoList.Contains( areaAbilityDetail.AreaNo ) ) areaNoList.Add( areaAbilityDetail.AreaNo );
				
				if( areaAbilityDetail.Category == 5 ) {
					if ( areaDetail.ForceNo1 != 0 ) gxValues[areaDetail.ForceNo1 - 1] += areaAbilityDetail.Value;
					if ( areaDetail.ForceNo2 != 0 ) gxValues[areaDetail.ForceNo2 - 1] += areaAbilityDetail.Value;
					if ( areaDetail.ForceNo3 != 0 ) gxValues[areaDetail.ForceNo3 - 1] += areaAbilityDetail.Value;
					if ( areaDetail.ForceNo4 != 0 ) gxValues[areaDetail.ForceNo4 - 1] += areaAbilityDetail.Value;
				}
				
				if( areaAbilityDetail.Category == 6 ) {
					if ( areaDetail.ForceNo1 != 0 ) gyValues[areaDetail.ForceNo1 - 1] += areaAbilityDetail.Value;
					if ( areaDetail.ForceNo2 != 0 ) gyValues[areaDetail.ForceNo2 - 1] += areaAbilityDetail.Value;
					if ( areaDetail.ForceNo3 != 0 ) gyValues[areaDetail.ForceNo3 - 1] += areaAbilityDetail.Value;
					if ( areaDetail.ForceNo4 != 0 ) gyValues[areaDetail.ForceNo4 - 1] += areaAbilityDetail.Value;
				}
			}
			
			//Multi勢力のscope別に計算
			foreach( int areaNo in areaNoList ){
				AreaDetail areaDetail = areaEntity.Find( areaNo );
				
				if ( areaDetail == null ) {
					Debug.LogError( "areaNo:"+areaNo+" not found" );
					continue;
				}
				
				if( areaDetail.ForceNo1 != 0 ) {
					gxValues[areaDetail.ForceNo1 - 1] = Mathf.CeilToInt(gxValues[areaDetail.ForceNo1 - 1] * areaDetail.ForcePer1 / 100.0f);
					gyValues[areaDetail.ForceNo1 - 1] = Mathf.CeilToInt(gyValues[areaDetail.ForceNo1 - 1] * areaDetail.ForcePer1 / 100.0f);
				}
				if( areaDetail.ForceNo2 != 0 ) {
					gxValues[areaDetail.ForceNo2 - 1] = Mathf.CeilToInt(gxValues[areaDetail.ForceNo2 - 1] * areaDetail.ForcePer2 / 100.0f);
					gyValues[areaDetail.ForceNo2 - 1] = Mathf.CeilToInt(gyValues[areaDetail.ForceNo2 - 1] * areaDetail.ForcePer2 / 100.0f);
				}
				if( areaDetail.ForceNo3 != 0 ) {
					gxValues[areaDetail.ForceNo3 - 1] = Mathf.CeilToInt(gxValues[areaDetail.ForceNo3 - 1] * areaDetail.ForcePer3 / 100.0f);
					gyValues[areaDetail.ForceNo3 - 1] = Mathf.CeilToInt(gyValues[areaDetail.ForceNo3 - 1] * areaDetail.ForcePer3 / 100.0f);
				}
				if( areaDetail.ForceNo4 != 0 ) {
					gxValues[areaDetail.ForceNo4 - 1] = Mathf.CeilToInt(gxValues[areaDetail.ForceNo4 - 1] * areaDetail.ForcePer4 / 100.0f);
					gyValues[areaDetail.ForceNo4 - 1] = Mathf.CeilToInt(gyValues[areaDetail.ForceNo4 - 1] * areaDetail.ForcePer4 / 100.0f);
				}
			}
			// Six rows in each column. The strings hold a literal backslash-n sequence, and both
			// columns go through PRIROVEL.Utility.Text.ReplaceBreak before display.
			string leftLabels = string.Empty;
			leftLabels += "体力\\n";
			leftLabels += "攻撃力\\n";
			leftLabels += "回復力\\n";
			leftLabels += "決め技効果\\n";
			leftLabels += "メンツ経験値\\n";
			leftLabels += "ゼニ";
			string rightLabels = string.Empty;
			rightLabels += "+"+areaAbility.GetHpUp( forceNo ) + "\\n";
			rightLabels += "+"+areaAbility.GetAttackUp( forceNo ) + "\\n";
			rightLabels += "+"+areaAbility.GetRecoverUp( forceNo ) + "\\n";
			rightLabels += "+"+areaAbility.GetSpAttackUp( forceNo ) + "\\n";
			// The last two rows read the arrays at forceNo minus one, so forceNo must lie between
			// 1 and the force count.
			rightLabels += "+"+gxValues[ forceNo-1 ] + "\\n";
			rightLabels += "+"+gyValues[ forceNo-1 ];
			CachedTransform.FindChild("SubWindow/AreaAbilityFrame/Info/BonusList/Label").GetComponent<Text>().text = PRIROVEL.Utility.Text.ReplaceBreak(leftLabels);
			CachedTransform.FindChild("SubWindow/AreaAbilityFrame/Info/BonusList/Value").GetComponent<Text>().text = PRIROVEL.Utility.Text.ReplaceBreak(rightLabels);
		}
		
		/// <summary>
		/// Unloads everything loaded under this dialog's tag and calls TextureCache.UnloadAll, but
		/// only while the ResourceManager singleton still exists.
		/// </summary>
		private void OnDestroy()
		{
			if( SingletonBehaviour<ResourceManager>.Instance != null ){
				TextureCache.UnloadAll();
				SingletonBehaviour<ResourceManager>.Instance.Unload(resourceTag);
			}
		}
		
		/// <summary>
		/// Acts only when the snapped page changes. Page 0 hides the footer battle character and
		/// the previous-arrow images, while any other page shows them. Page 2 hides the next-arrow
		/// images, and every other page shows them.
		/// </summary>
		public void Update() {
			int currentParamIndex = HScrollViewTransform.GetComponent<SnapScrollRect>().CurrentHorizontalElementIndex;
			if( currentElementIndex != currentParamIndex ) {
				currentElementIndex = currentParamIndex;
				if( 0 == currentParamIndex ){
					CachedTransform.FindChild("MainWindow/FooterParamBase/BattleCharaView").gameObject.SetActive(false);
					SetArrowButtonActive( HScrollViewTransform.FindChild("PrevParamButton/PrirovelArrow").GetComponent<PrirovelArrowMerker>(), false );
				}else{
					CachedTransform.FindChild("MainWindow/FooterParamBase/BattleCharaView").gameObject.SetActive(true);
					SetArrowButtonActive( HScrollViewTransform.FindChild("PrevParamButton/PrirovelArrow").GetComponent<PrirovelArrowMerker>(), true );
				}

				if( 2 == currentParamIndex ){
					SetArrowButtonActive( HScrollViewTransform.FindChild("NextParamButton/PrirovelArrow").GetComponent<PrirovelArrowMerker>(), false );
				}else{
					SetArrowButtonActive( HScrollViewTransform.FindChild("NextParamButton/PrirovelArrow").GetComponent<PrirovelArrowMerker>(), true );
				}
			}
		}
		/// <summary>
		/// Enables or disables both arrow images together. The button objects stay active, so only
		/// their visibility changes.
		/// </summary>
		private void SetArrowButtonActive( PrirovelArrowMerker merker, bool f ){
			merker.transform.FindChild("ArrowBase").GetComponent<Image>().enabled = f;
			merker.transform.FindChild("ArrowOverlay").GetComponent<Image>().enabled = f;
		}
		#endregion
	}
}
