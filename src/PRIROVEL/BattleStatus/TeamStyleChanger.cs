/*
 * Runs a circular style selector: dragging across the wheel steps through a list of team style
 * entries, each carrying buff info, an optional name sprite and a name text, and public methods
 * open detail panels for the current member's styles and special attack. Awake builds the helper
 * sprites, the detail panel and an overlay canvas; AddStyle then fills tsList and the panels one
 * entry at a time, and Start picks the starting entry, so entries must be added before Start runs.
 * OnDrag turns pointer motion into ChangeNextStyle or ChangePrevStyle, which move
 * currentTeamStyleIndex around the list and call Rot, and Update then eases the wheel's spin back
 * to rest. Whether that index is used directly or first mapped from a wheel slot by convertPos2Idx
 * depends on which scene objects exist (a SetTeam object or a battle status canvas), checked
 * afresh at each use. The isInputEnable flag, set by SetInputEnable, SetInputDisable or the
 * IsInputEnable property, gates drag handling.
 */
using UnityEngine;
using UnityEngine.UI;

using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.EventSystems;
using UnityEngine.Events;
using System.Text.RegularExpressions;
using PRIROVEL.Engine;
namespace PRIROVEL.BattleStatus 
{
	/// <summary>
	/// Implements the pointer and drag handler interfaces so the EventSystem delivers presses and
	/// drags on this object's UI to it.
	/// </summary>
	public class TeamStyleChanger : MonoBehaviour , IPointerDownHandler , IPointerUpHandler , IEndDragHandler , IBeginDragHandler , IDragHandler 
	{
		/// <summary>
		/// Each member's numeric value is a wheel slot: 0 to 2 run up the right side from bottom to
		/// top, then 3 to 5 run down the left side from top to bottom. convertPos2Idx casts an int
		/// to this enum to turn a slot into a list index.
		/// </summary>
		private enum CharaButtonPosition
		{
			LeftTop = 3,
			LeftMiddle = 4,
			LeftBottom = 5,
			RightTop = 2,
			RightMiddle = 1,
			RightBottom = 0
		}

		[Serializable]
		public class TeamStyle
		{
			public int StyleNo;
			public SpriteStudio Ss;
			public List<BuffInfo> BuffInfoList;
		}

		/// <summary>
		/// BuffVector is set to 0 everywhere this class creates one.
		/// </summary>
		public struct BuffInfo
		{
			public int BuffNo;
			public short BuffVector;
		}

		/// <summary>
		/// Passed with every SpriteStudio.Create and ResourceManager.Load call in this class;
		/// OnDestroy passes the same string to ResourceManager.Unload.
		/// </summary>
		private const string resourceTag = "TeamStyleDetailPrefab";
		public GameObject Wheel;
		/// <summary>
		/// Easing factor for Update's spin-down; Start overwrites any Inspector value with 0.3.
		/// </summary>
		public float WheelRotateRate;
		/// <summary>
		/// Invoked by OnDrag just before the matching ChangeNextStyle or ChangePrevStyle call, so
		/// listeners run while the old entry is still current.
		/// </summary>
		public UnityEvent EventOnChangeNextStyle;
		public UnityEvent EventOnChangePrevStyle;
		
		/// <summary>
		/// Remaining spin in degrees: Rot sets it to 360 and Update eases it down until it reaches
		/// 0.
		/// </summary>
		private float wheelRotate;
		/// <summary>
		/// A drag step counts as a style change once the angle around the wheel exceeds this many
		/// degrees, or once the pointer has moved more than wheelRotateDoDistanceThreshold pixels
		/// on either screen axis since lastPos.
		/// </summary>
		private float wheelRotateDoDegreeThreshold = 10.0f;
		private float wheelRotateDoDistanceThreshold = 10.0f;


		/// <summary>
		/// Signed drag angle from the last qualifying drag (1 from Start until then); its sign
		/// picks next or previous, and Update multiplies the spin by its full value.
		/// </summary>
		private float wheelDirection;
		/// <summary>
		/// Set once the spin passes below 180 degrees; Update only checks for the stop at 0 after
		/// that, and Rot clears it.
		/// </summary>
		private bool isChanged;
		public bool IsRightHander = true;
		/// <summary>
		/// True from Rot until Update's spin reaches 0; OnBeginDrag and OnDrag ignore input while
		/// it is set.
		/// </summary>
		private bool isStillRotate;

		/// <summary>
		/// Set by OnDrag while a drag is in progress and cleared by OnEndDrag and the style change
		/// methods; OnDrag only measures angles while it is set.
		/// </summary>
		private bool isStillInput;
		private bool isInputEnable;

		/// <summary>
		/// Sets the flag alone, without the colour and animation changes that SetInputEnable and
		/// SetInputDisable make.
		/// </summary>
		public bool IsInputEnable
		{
			get { return isInputEnable; }
			set { isInputEnable = value; }
		}

		/// <summary>
		/// isNextRotate and isPrevRotate are set by the change methods and cleared in the new
		/// text's slide-in callback; while either is set, OnPointerUp returns early outside the
		/// SetTeam layout. isSetStyle marks that a change happened during the current press.
		/// </summary>
		private bool isPrevRotate;
		private bool isNextRotate;
		private bool isSetStyle = false;

		/// <summary>
		/// upSS is created only in the SetTeam layout, so every use checks it for null.
		/// </summary>
		private SpriteStudio upSS;
		private SpriteStudio downSS;
		private SpriteStudio styleChangeTextSS;
		private Transform parent_transform;
		/// <summary>
		/// Detail panel instance holding the Member0 to Member5 panels and the SpecialAttackFrame
		/// windows AddStyle creates.
		/// </summary>
		private GameObject teamStyleDetail;
		/// <summary>
		/// Parent searched for the StyleText objects; AddStyle points it at the overlay canvas
		/// whenever it gets a sprite file, and it must be set before SetStyle, the change methods,
		/// SetInputDisable or the balloon methods run.
		/// </summary>
		private Transform teamStyleTextParent;

		[SerializeField]
		private List<TeamStyle> tsList;
		[SerializeField]
		private TeamStyle currentTeamStyle;
		[SerializeField]
		private int currentTeamStyleIndex;

		/// <summary>
		/// Prohibition effect for a locked changer; created inactive in Awake and activated by
		/// StartLockEffect.
		/// </summary>
		private SpriteStudio style_changer_abnormal_effect;
		private Transform overUICanvasTransform;

		/// <summary>
		/// Pointer positions relative to screen centre; lastPos is the reference a drag is measured
		/// from and is moved to nowPos when a spin ends.
		/// </summary>
		private Vector2 nowPos = Vector2.zero;
		private Vector2 lastPos = Vector2.zero;

		/// <summary>
		/// Searches the scene by name on every read, so the layout follows whatever objects exist
		/// at the time of each call, not at Awake.
		/// </summary>
		public bool IsSetTeam
		{
			get
			{
				GameObject obj = GameObject.Find ("SetTeam(Clone)");
				if (obj != null)
					return true;
				else
					return false;
			}
		}

		public UnityEngine.Transform TeamStyleTextParent
		{
			get { return teamStyleTextParent; }
			set { teamStyleTextParent = value; }
		}

		// Use this for initialization
		private void Awake ()
		{
			// The list is recreated here, so any entries serialized from the Inspector are
			// discarded before AddStyle fills it.
			tsList = new List<TeamStyle> ();

			// Scene-root holder for the sprites this component creates; OnDestroy destroys it and
			// SetVisible toggles it as a group.
			parent_transform = new GameObject( "TeamStyleEffectPool" ).transform;

			// SetTeam layout: up and down arrows plus a caption under the effect pool; the arrows
			// start with their out animation playing and SetInputEnable later plays them in.
			if (this.IsSetTeam) {
				upSS = SpriteStudio.Create ("battle_style_setteam.dss", "up", true, resourceTag);
				upSS.gameObject.name = upSS.GetAnimname () + " (battle_style_setteam.dss)";
				upSS.SetAutoHide (true);
				upSS.gameObject.SetActive (true);
				// Passing true keeps the world position when reparenting; the caption below passes
				// false and keeps its local position instead.
				upSS.transform.SetParent (parent_transform, true);
				// Layer 5 is Unity's built-in UI layer.
				upSS.gameObject.layer = 5;
				upSS.StartOutAnimation ();
				upSS.xofs += 60.0f;
				upSS.yofs += 10.0f;

				downSS = SpriteStudio.Create ("battle_style_setteam.dss", "down", true, resourceTag);
				downSS.gameObject.name = downSS.GetAnimname () + " (battle_style_setteam.dss)";
				downSS.SetAutoHide (true);
				downSS.gameObject.SetActive (true);
				downSS.transform.SetParent (parent_transform, true);
				downSS.gameObject.layer = 5;
				downSS.StartOutAnimation ();
				downSS.xofs += -20.0f;
				downSS.yofs += 120.0f;

				styleChangeTextSS = SpriteStudio.Create ("battle_style_setteam.dss", "style_change", true, resourceTag);
				styleChangeTextSS.gameObject.name = styleChangeTextSS.GetAnimname ();
				styleChangeTextSS.transform.SetParent (parent_transform, false);
				styleChangeTextSS.gameObject.layer = 5;
				styleChangeTextSS.xofs += 220.0f;
				styleChangeTextSS.yofs += 60.0f;
			} else {
				// Battle layout: a single arrow and the caption go under the Wheel's parent rather
				// than the effect pool, so they follow the wheel's UI hierarchy.
				downSS = SpriteStudio.Create ("battle_style.dss", "arrow", true, resourceTag);
				downSS.gameObject.name = "arrow (battle_style.dss)";
				downSS.SetAutoHide (true);
				downSS.gameObject.SetActive (true);
				downSS.gameObject.layer = 5;
				downSS.transform.SetParent (Wheel.transform.parent, false);
				downSS.xofs += -15.0f;
				downSS.yofs += -80.0f;

				styleChangeTextSS = SpriteStudio.Create ("battle_style.dss", "style_change", true, resourceTag);
				styleChangeTextSS.gameObject.name = styleChangeTextSS.GetAnimname ();
				styleChangeTextSS.transform.SetParent (Wheel.transform.parent, false);
				styleChangeTextSS.gameObject.layer = 5;
				styleChangeTextSS.xofs += -5.0f;
				styleChangeTextSS.yofs += -60.0f;

			}


			//詳細用
			{
				// The detail prefab differs per layout; GameObject.Find needs an object named
				// Canvas in the scene for the SetParent call.
				if (this.IsSetTeam) {
					teamStyleDetail = Instantiate (ResourceManager.Instance.Load ("TeamStyleDetailPrefabSetTeam", typeof(GameObject), resourceTag) as GameObject) as GameObject;
					// Canvasの子にする
					teamStyleDetail.transform.SetParent (GameObject.Find  ("Canvas").transform, false);
				} else {
					teamStyleDetail = Instantiate (ResourceManager.Instance.Load ("TeamStyleDetailPrefab", typeof(GameObject), resourceTag) as GameObject) as GameObject;
					// Canvasの子にする
					teamStyleDetail.transform.SetParent (GameObject.Find ("Canvas").transform, false);
				}

			}

			//style_changerの不可エフェクト
			style_changer_abnormal_effect = SpriteStudio.Create ("eff_abnormal_01.dss", "prohibition_style", true, resourceTag);
			// Kept inactive until StartLockEffect; OnPointerDown only replays it when already
			// active.
			style_changer_abnormal_effect.gameObject.SetActive (false);
			style_changer_abnormal_effect.gameObject.name = "prohibition_style (eff_abnormal_01.dss)";
			style_changer_abnormal_effect.transform.SetParent (parent_transform, true);
			style_changer_abnormal_effect.SetAutoHide (true);
			style_changer_abnormal_effect.xofs = 20;
			style_changer_abnormal_effect.yofs = 90;
			style_changer_abnormal_effect.gameObject.layer = 5;

			//Over3DUI(Canvas)の生成
			GameObject overUICanvasObject = Instantiate( ResourceManager.Instance.Load ("OverUICanvas", typeof(GameObject), resourceTag ) as GameObject) as GameObject;
			if( overUICanvasObject != null )
			{
				// Named without the (Clone) suffix Instantiate adds, so AddStyle can find it with
				// GameObject.Find on this exact name.
				overUICanvasObject.name = "OverUICanvas";
				// Requires an object named UICamera with a Camera component.
				overUICanvasObject.GetComponent<Canvas>().worldCamera = GameObject.Find("UICamera").GetComponent<Camera>();
				overUICanvasTransform = overUICanvasObject.transform;
				
				// Order 0 in the battle scene and 1 elsewhere; within a sorting layer, a canvas
				// with a higher sortingOrder draws over lower ones.
				if( GameObject.Find( "BattleStatusUICanvas(Clone)" ) != null ){
					overUICanvasObject.GetComponent<Canvas> ().sortingOrder = 0;
				} else {
					overUICanvasObject.GetComponent<Canvas> ().sortingOrder = 1;
				}
				
			}

		}

		void OnDestroy(){
			// Destroys the objects Awake created outside this GameObject's hierarchy, since they
			// are not removed along with it.
			if( overUICanvasTransform != null )
				Destroy ( overUICanvasTransform.gameObject );

			if( parent_transform != null )
				Destroy ( parent_transform.gameObject );

			Destroy ( teamStyleDetail );
			if( teamStyleTextParent != null )
				Destroy ( teamStyleTextParent.FindChild ("StyleText0").gameObject );

			ResourceManager.Instance.Unload ("TeamStyleDetailPrefab");
		}
	
		/// <summary>
		/// Runs after Awake and after any AddStyle calls made before the first frame. In the battle
		/// layout startIndex becomes convertPos2Idx(0) = 5, so a non-empty list must hold at least
		/// six entries; in the SetTeam layout it is 0 and the first entry's sprite plays its in
		/// animation.
		/// </summary>
		private void Start () {
			this.isStillRotate = false;
			this.isInputEnable = false;
			this.isChanged = false;
			wheelRotate = 0;
			wheelDirection = 1;
			// With 0.3, each Update keeps 70% of the remaining spin and moves 30% toward -5.
			WheelRotateRate = 0.3f;
			currentTeamStyleIndex = 0;
			int startIndex = 0;
			if( this.IsSetTeam) {
				startIndex = currentTeamStyleIndex;
			} else {
				startIndex = convertPos2Idx( currentTeamStyleIndex );
			}

			if (this.tsList.Count != 0 ) {
				if (this.IsSetTeam && this.tsList [startIndex].Ss != null) {
					Debug.Log (this.tsList [startIndex].Ss.gameObject);
					this.tsList [startIndex].Ss.gameObject.SetActive (true);
					this.tsList [startIndex].Ss.StartInAnimation ();
				}
				this.currentTeamStyle = this.tsList [startIndex];
			}


			bool isBattle = GameObject.Find( "BattleStatusUICanvas(Clone)" ) != null;

			// In battle the effect pool sits at the world origin.
			if( isBattle ){
				this.parent_transform.position = new Vector3( 0, 0, 0 );
			}
			
		}

		//staylechangerで使用するスタイルを追加する
		public void AddStyle( int styleChangerItemIndex, string style_name_dss = null, string animation_name = "style_name")
		{
			// Builds one TeamStyle for item styleChangerItemIndex and appends it to tsList. Buffs
			// come from the battle player whose Param.Idx matches the index, or from TeamCache for
			// the selected team outside battle. When style_name_dss is given, it also creates the
			// name sprite and a StyleText object, and in battle fills the member's detail and
			// special attack panels; without it Ss stays null and no text is made.
			Master master = SingletonBehaviour<Master>.Instance;
			CharaStyleEntity csEntity = master.FindEntity<CharaStyleEntity> ();
			StyleBuffEntity sbEntity = master.FindEntity<StyleBuffEntity> ();
			TeamStyle ts = new TeamStyle();
			ts.StyleNo = styleChangerItemIndex;
			ts.BuffInfoList = new List< BuffInfo >();

			bool isBattle = GameObject.Find( "BattleStatusUICanvas(Clone)" ) != null;

			if( isBattle ){
				// Battle lookups require objects named BattleController(Clone) and Battle(Clone).
				BattleWork mBattleWork = GameObject.Find( "BattleController(Clone)" ).GetComponent< BattleController >().Work;

				List< BattlePlayer > mBPList = GameObject.Find( "Battle(Clone)" ).GetComponent< Battle >().playerList;
				foreach( BattlePlayer mBattlePlayer in mBPList ){

					int idx = mBattlePlayer.Param.Idx;

					//検索部分
					if( styleChangerItemIndex == idx ){
						BuffInfo tempBuffInfo = new BuffInfo ();

						// Only the first style's buff group feeds BuffInfoList; the second style
						// is read later for display only.
						int styleNo = (int)mBattleWork.param.players [idx].Style1No;

						CharaStyleDetail csDetail = csEntity.Find (styleNo);

						if (csDetail != null) {
							int styleBuffGroupNo = csDetail.StyleBuffGroupNo;

							tempBuffInfo.BuffNo = sbEntity.Find (styleBuffGroupNo).BuffTypeNo;
							tempBuffInfo.BuffVector =  0;

							ts.BuffInfoList.Add (tempBuffInfo);
						}
					}

				}

			} else {
				// Outside battle the buff numbers come straight from TeamCache for the selected
				// team and this item index.
				List<int> buffList =  TeamCache.GetTeamStyle (TeamCache.SelectTeamNo, styleChangerItemIndex);

				foreach (int buff in buffList) {
					BuffInfo tempBuffInfo = new BuffInfo ();
					tempBuffInfo.BuffNo = buff;
					tempBuffInfo.BuffVector = 0;
					ts.BuffInfoList.Add (tempBuffInfo);
				}
			}

			if( style_name_dss != null )
			{
				
				SpriteStudio ss = SpriteStudio.Create( style_name_dss, animation_name, true , resourceTag );
				// The name includes the item index so objects stay distinguishable in the
				// hierarchy.
				ss.gameObject.name = animation_name + styleChangerItemIndex.ToString() + " (" + style_name_dss + ")";
				ss.SetAutoHide ( true );
				// Created hidden; Start, the change methods and the item-5 branch below activate
				// an entry's sprite when it becomes current.
				ss.gameObject.SetActive (false);
				ss.transform.SetParent( this.parent_transform, false );
				// The horizon part stays hidden unless both styles are found further down.
				ss.SetVisible ( "horizon" , false );

				ss.gameObject.layer = 5;
				ss.xofs +=  30;
				if( this.IsSetTeam) {
					ss.yofs += 60;
				} else {
					ss.yofs +=  30;
				}

				UnityEngine.Object styleTextResource = null;
			
				if( this.IsSetTeam) {
					styleTextResource = ResourceManager.Instance.Load ("StyleTextPrefabSetTeam", typeof(GameObject), resourceTag);
				} else {
					styleTextResource = ResourceManager.Instance.Load ("StyleTextPrefab", typeof(GameObject), resourceTag);
				}
				// Named StyleText plus the item index; SetStyle, the change methods and the
				// balloon methods look it up by this name through convertPos2Idx, and OnDestroy
				// removes StyleText0.
				Transform styleTextTransform = (Instantiate( styleTextResource ) as GameObject).transform;
				styleTextTransform.gameObject.name = "StyleText" + styleChangerItemIndex.ToString();

				if( isBattle ){
					styleTextTransform.SetParent( this.gameObject.transform.FindChild("TeamStyleName"), true );
					teamStyleTextParent = this.gameObject.transform.FindChild("TeamStyleName");
					ss.gameObject.layer = 5;
					ss.gameObject.transform.localPosition = new Vector3(0, 0, 100);
				
					// The final parent in battle is the overlay canvas named in Awake, and both
					// name lines move 110 units down.
					styleTextTransform.SetParent( GameObject.Find( "OverUICanvas" ).transform , false );
					teamStyleTextParent = GameObject.Find( "OverUICanvas" ).transform;
					styleTextTransform.FindChild ("Style1").GetComponent<RectTransform> ().anchoredPosition -= new Vector2 (0, 110);
					styleTextTransform.FindChild ("Style2").GetComponent<RectTransform> ().anchoredPosition -= new Vector2 (0, 110);
				
				} else {
					styleTextTransform.SetParent( GameObject.Find( "OverUICanvas" ).transform, false );
					styleTextTransform.gameObject.SetActive (true);
					// Outside battle the text is shown at once at 80% scale, moved 5 left and 190
					// down.
					styleTextTransform.GetComponent< RectTransform > ().localScale = new Vector3 (0.8f, 0.8f, 1);
					styleTextTransform.GetComponent<RectTransform> ().anchoredPosition -= new Vector2 (5, 190);

					teamStyleTextParent = GameObject.Find( "OverUICanvas" ).transform;
				}

				if( isBattle ){
					int style_no = 0;
					int style_no2 = 0;
					int style_Lv1 = 1;
					int style_Lv2 = 1;

					BattleWork mBattleWork = GameObject.Find( "BattleController(Clone)" ).GetComponent< BattleController >().Work;
					List< BattlePlayer > mBPList = GameObject.Find( "Battle(Clone)" ).GetComponent< Battle >().playerList;
					foreach( BattlePlayer mBattlePlayer in mBPList ){

						int idx = mBattlePlayer.Param.Idx;

						//検索部分
						if( styleChangerItemIndex == idx ){
							string name = string.Empty;
							string info = string.Empty;
							// タグ除去パターン
							string pattern = @"<.*?>";


							BattleParam.PlayerTeam mBPT = mBattleWork.param.players [idx];
							//cacheから取る処理

							if( CardCache.Find ((long)mBPT.CardSerial) != null && csEntity.Find ( CardCache.Find ((long)mBPT.CardSerial).Style1No ) != null  ) {
								style_no = CardCache.Find ((long)mBPT.CardSerial).Style1No;
								style_Lv1 = CardCache.Find ((long)mBPT.CardSerial).Style1Lv;
							} else if( csEntity.Find ((int)mBPT.Style1No) != null  ) {
								if (mBattlePlayer.helper != 1 && mBattlePlayer.helper != 2) {
									style_no = (int)mBPT.Style1No;
									style_Lv1 = (int)mBPT.Style1Lv;
								} else if (mBattlePlayer.helper == 1) {
									style_no = (int)mBPT.Style1No;
									style_Lv1 = (int)mBPT.Style1Lv;
								}
							} 

							CharaStyleDetail csDetail = csEntity.Find (style_no);
							// style_no > 0 also rules out the default 0 left when neither source
							// applied.
							if (style_no > 0 && csDetail != null ) {
								name = csDetail.Name;
								// The lazy pattern removes each tag separately, so "<b>Fire</b>
								// Style" becomes "Fire Style" instead of losing everything between
								// the first < and the last >.
								name = Regex.Replace(name, pattern, string.Empty);
								info = csDetail.Info;

								styleTextTransform.FindChild( "Style1" ).GetComponent<Text> ().text = name;

								StyleBuffDetail sbDetail = sbEntity.Find( csDetail.StyleBuffGroupNo );
								GameObject buffImages = Instantiate( ResourceManager.Instance.Load( "BuffImages" , typeof( GameObject ) , resourceTag ) as GameObject ) as GameObject;
								// A fresh BuffImages instance goes under this member's
								// Style1Back/BuffIcon, the Member path using the raw item index.
								buffImages.transform.SetParent( teamStyleDetail.transform.FindChild( "Member" + idx + "/Style1Back/BuffIcon" ) , false );
								buffImages.transform.localPosition = Vector3.zero;
								buffImages.GetComponent<BuffImages>().SetBuffIcons( sbDetail , "bufficon");

								teamStyleDetail.transform.FindChild( "Member" + idx + "/Style1Back/TextBack/Name" ).GetComponent< Text >().text = name;
								teamStyleDetail.transform.FindChild( "Member" + idx + "/Style1Back/TextBack/Info" ).GetComponent< Text >().text = info;
								teamStyleDetail.transform.FindChild( "Member" + idx + "/Style1Back/LevelText" ).GetComponent< Text >().text = "Lv." + style_Lv1;

								// ShowStyleDetail checks this Style1Back's active state to decide
								// whether the member has anything to show.
								teamStyleDetail.transform.FindChild( "Member" + idx + "/Style1Back" ).gameObject.SetActive( true );
							} else {
								style_no = 0;
								styleTextTransform.FindChild( "Style1" ).GetComponent<Text> ().text = string.Empty;
								teamStyleDetail.transform.FindChild( "Member" + idx + "/Style1Back" ).gameObject.SetActive( false );
							}


							// Style 2 follows the same source rules as style 1.
							if( CardCache.Find ((long)mBPT.CardSerial)!= null && csEntity.Find(  CardCache.Find ((long)mBPT.CardSerial).Style2No )  != null ) {
								style_no2 = CardCache.Find ((long)mBPT.CardSerial).Style2No;
								style_Lv2 = CardCache.Find ((long)mBPT.CardSerial).Style2Lv;
							} else if( csEntity.Find ((int)mBPT.Style2No)  != null ) {
								if (mBattlePlayer.helper != 1 && mBattlePlayer.helper != 2) {
									style_no2 = (int)mBPT.Style2No;
									style_Lv2 = (int)mBPT.Style2Lv;
								} else if (mBattlePlayer.helper == 1) {
									style_no2 = (int)mBPT.Style2No;
									style_Lv2 = (int)mBPT.Style2Lv;
								}
							}

							csDetail = csEntity.Find (style_no2);
							if (style_no2 > 0 && csDetail != null ) {
								name = csDetail.Name;
								name = Regex.Replace( name , pattern , string.Empty );
								info = csDetail.Info;
								
								styleTextTransform.FindChild( "Style2" ).GetComponent<Text> ().text = name;

								StyleBuffDetail sbDetail = sbEntity.Find( csDetail.StyleBuffGroupNo );
								GameObject buffImages = Instantiate( ResourceManager.Instance.Load( "BuffImages" , typeof( GameObject ) , resourceTag ) as GameObject ) as GameObject;
								buffImages.transform.SetParent( teamStyleDetail.transform.FindChild( "Member" + idx + "/Style2Back/BuffIcon" ) , false );
								buffImages.transform.localPosition = Vector3.zero;
								buffImages.GetComponent<BuffImages>().SetBuffIcons( sbDetail , "bufficon");

								teamStyleDetail.transform.FindChild( "Member" + idx + "/Style2Back/TextBack/Name" ).GetComponent< Text >().text = name;
								teamStyleDetail.transform.FindChild( "Member" + idx + "/Style2Back/TextBack/Info" ).GetComponent< Text >().text = info;
								teamStyleDetail.transform.FindChild( "Member" + idx + "/Style2Back/LevelText" ).GetComponent< Text >().text = "Lv." + style_Lv2;

								teamStyleDetail.transform.FindChild( "Member" + idx + "/Style2Back" ).gameObject.SetActive( true );
							} else {
								style_no2 = 0;
								teamStyleDetail.transform.FindChild( "Member" + idx + "/Style2Back" ).gameObject.SetActive( false );
								styleTextTransform.FindChild( "Style2" ).GetComponent<Text> ().text = string.Empty;
								// className２つがからだった場合にclassText位置戻す
								if( style_no > 0 ) {
									// With style 1 but no style 2, Style1 drops 19 units to stand
									// alone; with neither, the text, sprite and whole member panel
									// are hidden in battle.
									styleTextTransform.FindChild( "Style1" ).GetComponent<RectTransform> ().anchoredPosition += new Vector2( 0, -19 );
								} else {
									if( isBattle ){
										styleTextTransform.gameObject.SetActive (false);
										ss.gameObject.SetActive (false);
										teamStyleDetail.transform.FindChild ("Member" + idx).gameObject.SetActive (false);
										teamStyleDetail.transform.FindChild ("Member" + idx + "/Style1Back").gameObject.SetActive (false);
									}
								}
							}
							
							// The horizon part shows only when both styles exist.
							if( style_no > 0 && style_no2 > 0 )
								ss.SetVisible ( "horizon" , true );
							else
								ss.SetVisible ( "horizon" , false );
	
							// Filled panels start hidden; ShowStyleDetail opens one at a time.
							teamStyleDetail.transform.FindChild( "Member" + idx ).gameObject.SetActive(false);

							// 生成
							SpecialAttackParam.CreateSubWindow (teamStyleDetail.transform, false, "SpecialAttackFrame"+idx );

							// Looked up by the same name passed to CreateSubWindow, which
							// ShowSpAttackDetail and HideSpAttackDetail also use.
							Transform mainFrameTransform =  teamStyleDetail.transform.FindChild( "SpecialAttackFrame"+idx);

							// Zero size with anchors and pivot at the centre makes
							// anchoredPosition an offset from the parent's centre, so (0, 144)
							// places the window 144 units above it.
							mainFrameTransform.GetComponent< RectTransform >().sizeDelta = new Vector2 (0,0);
							mainFrameTransform.GetComponent< RectTransform >().anchorMax = new Vector2(0.5f, 0.5f);
							mainFrameTransform.GetComponent< RectTransform >().anchorMin = new Vector2(0.5f, 0.5f);
							mainFrameTransform.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
							mainFrameTransform.FindChild("Style1Back").GetComponent<RectTransform>().anchorMax = new Vector2(1, 0.5f);
							mainFrameTransform.FindChild("Style1Back").GetComponent<RectTransform>().anchorMin = new Vector2(1, 0.5f);
							mainFrameTransform.FindChild("Style1Back").GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
							mainFrameTransform.localPosition = Vector3.zero;
							mainFrameTransform.GetComponent<RectTransform>().anchoredPosition = new Vector2(0 ,144);

							CardDetail csCardDetail = null;
							// cardCacheに探しに行く
							if( CardCache.Find ( (long)mBPT.CardSerial ) != null ){
								csCardDetail = master.FindEntity< CardEntity >().Find( CardCache.Find ( (long)mBPT.CardSerial ).ItemNo );

							// なければマスターから引っ張る処理
							} else {
								csCardDetail = master.FindEntity< CardEntity >().Find( (int)mBPT.CardNo );
							}

							SpecialAttackDetail SadDetail = null;
							if( csCardDetail != null ){
								SadDetail = master.FindEntity < SpecialAttackEntity> ().Find (csCardDetail.SpecialAttackNo);
							}
								
							if (SadDetail != null) {
								
								mainFrameTransform.FindChild("Style1Back/TextBack/Name").GetComponent<Text>().text = SadDetail.Name;
								mainFrameTransform.FindChild("Style1Back/TextBack/Info").GetComponent<Text>().text = SadDetail.Info;
								mainFrameTransform.FindChild("Style1Back/TitleBackSub/TitleText").GetComponent<Text>().text = "決め技";

								CardClass cache = CardCache.Find( ( long )mBPT.CardSerial );
								// Turn count and level come from CardCache.GetSpTurn and the
								// cached special attack level when the card is cached, otherwise
								// from the battle parameters for this item index.
								if( cache != null ){
									mainFrameTransform.FindChild("Style1Back/TextBack/TurnText").GetComponent<Text>().text = "ターン" + CardCache.GetSpTurn( SadDetail.LevelTurnMin ,SadDetail.LevelTurnMax ,cache.SpecialAttackLevel, SadDetail.SpecialAttackLevelMax);
									mainFrameTransform.FindChild("Style1Back/LevelText").GetComponent<Text>().text = "Lv" + cache.SpecialAttackLevel;
								} else {
									mainFrameTransform.FindChild("Style1Back/TextBack/TurnText").GetComponent<Text>().text = "ターン" + mBattleWork.param.players[ styleChangerItemIndex ].AttackSpTurn;
									mainFrameTransform.FindChild("Style1Back/LevelText").GetComponent<Text>().text = "Lv" + mBattleWork.param.players[ styleChangerItemIndex ].AttackSpLevel;
								}

								AttackBuffDetail AbDetail = master.FindEntity< AttackBuffEntity >().Find( SadDetail.AttackBuffGroupNo );

								if (AbDetail != null) {
									int icon = BuffDebuff.GetIconIndex((BuffDebuff.BuffId)AbDetail.BuffTypeNo);
									GameObject buffImages = Instantiate( ResourceManager.Instance.Load( "BuffImages" , typeof( GameObject ) , resourceTag ) as GameObject ) as GameObject;
									buffImages.transform.SetParent( mainFrameTransform.FindChild("Style1Back/BuffIcon" )  , false );
									buffImages.GetComponent<RectTransform>().anchoredPosition = new Vector2(0,0);
									buffImages.GetComponent<BuffImages>().SetBuffIcons( AbDetail , "CharaDetail" );
								}
							
							}
							// Item 5 is the one convertPos2Idx gives for starting slot 0, so if it
							// sits at list position 5 it is the entry Start selects in battle; its
							// text and sprite animate in now instead of waiting for a wheel
							// change.
							if (styleChangerItemIndex == 5) {
								if( style_no > 0 || style_no2 > 0 ){
									if (styleTextTransform != null) {
										styleTextTransform.gameObject.SetActive (true);
										styleTextTransform.gameObject.GetComponent<UIPartsAnimation> ().PosStartAnimation (delegate {
											styleTextTransform.localPosition = new Vector3 (0, 0, 10);
										});
										styleTextTransform.gameObject.GetComponent<UIPartsAnimation> ().ScaleStartAnimation (null);
										styleTextTransform.gameObject.GetComponent<UIPartsAnimation> ().FadeStartAnimation (null);
									}

									if( ss != null ){
										ss.gameObject.SetActive (true);
										ss.StartInAnimation ();
									}
								}
							}
							// Only the first player with a matching Idx is handled.
							break;
						}
					}



				}
				// Ss is set only when a sprite file was given.
				ts.Ss =  ss;
			}

			// Appended whether or not any buff or player matched.
			this.tsList.Add( ts );
		}

		// シーンごとでスタイルが決まっているやつ
		public void SetStyle( int index , int style_no1 , int style_no2)
		{
			// Rewrites the name text of an existing StyleText object for wheel position index,
			// found through convertPos2Idx; nothing happens if it does not exist. A positive
			// style_no1 resets Style1 to (15, 76), and a missing style_no2 then moves it 19 down,
			// giving (15, 57).
			CharaStyleEntity csEntity = SingletonBehaviour<Master>.Instance.FindEntity< CharaStyleEntity >();
			string pattern = @"<.*?>";
			string name = string.Empty;

			// スタイル用のText

			Transform prefabTransform = teamStyleTextParent.FindChild( "StyleText" + convertPos2Idx( index ).ToString() );

			if( prefabTransform != null )
			{

				if (style_no1 > 0) {
					// A positive style number must be present in CharaStyleEntity, since Name is
					// read from the Find result directly.
					name = csEntity.Find (style_no1).Name;
					name = Regex.Replace (name, pattern, string.Empty);
					prefabTransform.FindChild ("Style1").GetComponent<RectTransform> ().anchoredPosition = new Vector2 (15, 76);
				} else {
					name = string.Empty;
				}
				prefabTransform.FindChild ("Style1").GetComponent<Text> ().text = name;

				if (style_no2 > 0) {
					name = csEntity.Find (style_no2).Name;
					name = Regex.Replace (name, pattern, string.Empty);
				} else {
					name = string.Empty;
					prefabTransform.FindChild ("Style1").GetComponent<RectTransform> ().anchoredPosition += new Vector2 (0, -19);
				}
				prefabTransform.FindChild ("Style2").GetComponent<Text> ().text = name;

			}
		}

		/// <summary>
		/// Guards ShowStyleDetail and HideStyleDetail against repeated calls, and blocks OnDrag and
		/// OnPointerUp while the panel is up.
		/// </summary>
		private bool isShowStyleDetail = false;
		public void ShowStyleDetail()
		{
			// Does nothing while a Demo(Clone) object exists.
			if (GameObject.Find ("Demo(Clone)") != null ) {
				return;
			}

			if (this.isShowStyleDetail)
				return;

			isShowStyleDetail = true;

			// All six member panels hide first so only the current member can show.
			teamStyleDetail.transform.FindChild( "Member0" ).gameObject.SetActive(false);
			teamStyleDetail.transform.FindChild( "Member1" ).gameObject.SetActive(false);
			teamStyleDetail.transform.FindChild( "Member2" ).gameObject.SetActive(false);
			teamStyleDetail.transform.FindChild( "Member3" ).gameObject.SetActive(false);
			teamStyleDetail.transform.FindChild( "Member4" ).gameObject.SetActive(false);
			teamStyleDetail.transform.FindChild( "Member5" ).gameObject.SetActive(false);

			// Mapped through convertPos2Idx in either layout; for example slot 1 opens Member4.
			int idx = convertPos2Idx( currentTeamStyleIndex );

			// If Style1Back is inactive (no first style found in AddStyle), the flag is still set
			// but nothing appears, and HideStyleDetail must run before another show works.
			if( teamStyleDetail.transform.FindChild( "Member" + idx + "/Style1Back" ).gameObject.activeSelf ){

				teamStyleDetail.transform.FindChild( "Member" + idx.ToString() ).gameObject.SetActive(true);
				teamStyleDetail.SetActive(true);
			}


			
		}

		public void HideStyleDetail()
		{
			if (!this.isShowStyleDetail)
				return;				
			isShowStyleDetail = false;
			teamStyleDetail.SetActive(false);

			teamStyleDetail.transform.FindChild( "Member0" ).gameObject.SetActive(false);
			teamStyleDetail.transform.FindChild( "Member1" ).gameObject.SetActive(false);
			teamStyleDetail.transform.FindChild( "Member2" ).gameObject.SetActive(false);
			teamStyleDetail.transform.FindChild( "Member3" ).gameObject.SetActive(false);
			teamStyleDetail.transform.FindChild( "Member4" ).gameObject.SetActive(false);
			teamStyleDetail.transform.FindChild( "Member5" ).gameObject.SetActive(false);
		}

		public void ChangeNextStyle()
		{
			
			// Steps down one position (wrapping from 0 to Count - 1): plays the old sprite out,
			// makes the new entry current, starts the spin with Rot, slides the old name text out
			// and the new one in, and plays the change sound. In battle positions map through
			// convertPos2Idx; elsewhere the index is used directly. Example in battle with six
			// entries: slot 0 (list 5) moves to slot 5 (list 2).
			bool isBattle = GameObject.Find( "BattleStatusUICanvas(Clone)" ) != null;

			isNextRotate = true;
			isSetStyle = true;
			int idx = 0;

			if( isBattle ){
				idx =  convertPos2Idx( currentTeamStyleIndex );
			} else {
				idx = currentTeamStyleIndex;
			}

			if( tsList[ idx ].Ss != null )
			{
				tsList[ idx ].Ss.StartOutAnimation();
			}

			int beforeIndex = currentTeamStyleIndex;
			currentTeamStyleIndex--;

			if( 0 > currentTeamStyleIndex ){

				currentTeamStyleIndex = tsList.Count - 1;
			}

			if( isBattle ){
				idx =  convertPos2Idx( currentTeamStyleIndex );
			} else {
				idx = currentTeamStyleIndex;
			}

			this.currentTeamStyle = tsList[ idx ];
			this.Rot();


			if( downSS != null )
			{
				downSS.StartInAnimation();
			}
			// Text objects are found through convertPos2Idx in every layout; the old text's end
			// callback deactivates it and resets its position.
			Transform beforeTeamStyleText = teamStyleTextParent.FindChild( "StyleText" + convertPos2Idx( beforeIndex ).ToString() );
			if( beforeTeamStyleText != null ) {
				beforeTeamStyleText.gameObject.SetActive (true);
				beforeTeamStyleText.gameObject.GetComponent<UIPartsAnimation> ().PosEndAnimation (delegate {
					beforeTeamStyleText.localPosition = Vector3.zero;
					beforeTeamStyleText.gameObject.SetActive (false);
				});
				beforeTeamStyleText.gameObject.GetComponent<UIPartsAnimation> ().ScaleEndAnimation (null);
				beforeTeamStyleText.gameObject.GetComponent<UIPartsAnimation> ().FadeEndAnimation (null);
			}

			Transform currentTeamStyleText = teamStyleTextParent.FindChild( "StyleText" + convertPos2Idx( currentTeamStyleIndex ).ToString() );

			// The new text and sprite show only if its Style1 line has text, and isNextRotate is
			// cleared in the slide-in callback. In battle an entry without style text keeps its
			// sprite hidden, while elsewhere the sprite still plays in.
			if( currentTeamStyleText != null && currentTeamStyleText.FindChild( "Style1" ).GetComponent<Text>().text != string.Empty ) {
				currentTeamStyleText.gameObject.SetActive (true);
				currentTeamStyleText.gameObject.GetComponent<UIPartsAnimation> ().PosStartAnimation (delegate {
					currentTeamStyleText.localPosition = new Vector3 (0, 0, 10);
					isNextRotate = false;
				});
				currentTeamStyleText.gameObject.GetComponent<UIPartsAnimation> ().ScaleStartAnimation (null);
				currentTeamStyleText.gameObject.GetComponent<UIPartsAnimation> ().FadeStartAnimation (null);
				if( tsList[ idx ].Ss != null ){
					tsList[ idx ].Ss.gameObject.SetActive (true);
					tsList[ idx ].Ss.StartInAnimation ();
				}
			} else if( isBattle ){
				if( tsList[ idx ].Ss != null ){
					tsList[ idx ].Ss.gameObject.SetActive (false);
				}
			} else {
				if( tsList[ idx ].Ss != null ){
					tsList[ idx ].Ss.gameObject.SetActive (true);
					tsList[ idx ].Ss.StartInAnimation ();
				}
			}

			isStillInput = false;

			SoundManager.Play( "SE_BA_UI_CHANGE_STYLE" , -1 , 100 , false , false );
		}

		public void ChangePrevStyle()
		{
			// Mirror of ChangeNextStyle that steps up one position, wrapping from Count - 1 to 0;
			// it plays upSS instead of downSS and clears isPrevRotate in the slide-in callback.
			// Example in battle with six entries: slot 5 (list 2) moves to slot 0 (list 5).
			bool isBattle = GameObject.Find( "BattleStatusUICanvas(Clone)" ) != null;

			isPrevRotate = true;
			isSetStyle = true;

			int idx = 0;
			if( isBattle ){
				idx =  convertPos2Idx( currentTeamStyleIndex );
			} else {
				idx = currentTeamStyleIndex;
			}

			if( tsList[ idx ].Ss != null )
			{
				tsList[ idx ].Ss.StartOutAnimation();
			}

			int beforeIndex = currentTeamStyleIndex;
			currentTeamStyleIndex++;

			if( tsList.Count <= currentTeamStyleIndex )
				currentTeamStyleIndex = 0;

			if( isBattle ){
				idx =  convertPos2Idx( currentTeamStyleIndex );
			} else {
				idx = currentTeamStyleIndex;
			}


			this.currentTeamStyle = tsList[ idx ];
			this.Rot();

			if( upSS != null )
			{
				upSS.StartInAnimation();
			}

			Transform beforeTeamStyleText = teamStyleTextParent.FindChild( "StyleText" + convertPos2Idx( beforeIndex ).ToString() );
			if( beforeTeamStyleText != null ){
				beforeTeamStyleText.gameObject.SetActive (true);
				beforeTeamStyleText.gameObject.GetComponent<UIPartsAnimation> ().PosEndAnimation (delegate {
					beforeTeamStyleText.localPosition = Vector3.zero;
					beforeTeamStyleText.gameObject.SetActive (false);
				});
				beforeTeamStyleText.gameObject.GetComponent<UIPartsAnimation> ().ScaleEndAnimation (null);
				beforeTeamStyleText.gameObject.GetComponent<UIPartsAnimation> ().FadeEndAnimation (null);
			}

			Transform currentTeamStyleText = teamStyleTextParent.FindChild( "StyleText" + convertPos2Idx( currentTeamStyleIndex ).ToString() );

			if( currentTeamStyleText != null && currentTeamStyleText.FindChild( "Style1" ).GetComponent<Text>().text != string.Empty) {
				currentTeamStyleText.gameObject.SetActive (true);
				currentTeamStyleText.gameObject.GetComponent<UIPartsAnimation> ().PosStartAnimation (delegate {
					currentTeamStyleText.localPosition = new Vector3 (0, 0, 10);
					isPrevRotate = false;
				});
				currentTeamStyleText.gameObject.GetComponent<UIPartsAnimation> ().ScaleStartAnimation (null);
				currentTeamStyleText.gameObject.GetComponent<UIPartsAnimation> ().FadeStartAnimation (null);
				if( tsList[ idx ].Ss != null ){
					tsList[idx].Ss.gameObject.SetActive (true);
					tsList[ idx ].Ss.StartInAnimation ();
				}
			} else if( isBattle ){
				if( tsList[ idx ].Ss != null ){
					tsList[ idx ].Ss.gameObject.SetActive (false);
				}
			} else {
				if( tsList[ idx ].Ss != null ){
					tsList[idx].Ss.gameObject.SetActive (true);
					tsList[ idx ].Ss.StartInAnimation ();
				}
			}

			isStillInput = false;
			SoundManager.Play( "SE_BA_UI_CHANGE_STYLE" , -1 , 100 , false , false );
		
		}

		/// <summary>
		/// Jumps straight to the entry with this StyleNo and starts a spin, without the animations,
		/// sound or events of the step methods. Outside the SetTeam layout the stored index is a
		/// wheel slot, so it searches for the slot convertPos2Idx maps to the list position:
		/// position 0 gives slot 3. If no slot below Count maps there, the raw position is kept.
		/// </summary>
		public void ChangeStyle( int style_no )
		{
			foreach (TeamStyle ts in this.tsList) {
				if (ts.StyleNo == style_no) {
					// Finds the entry whose StyleNo matches and stores the slot that maps to its
					// list position. If nothing matches, nothing changes.
					int pos = this.tsList.IndexOf (ts);
					this.currentTeamStyleIndex = pos;
					if (!this.IsSetTeam) {
						for (int slot = 0; slot < this.tsList.Count; slot++) {
							if (convertPos2Idx (slot) == pos) {
								this.currentTeamStyleIndex = slot;
								break;
							}
						}
					}
					this.currentTeamStyle = ts;
					this.Rot ();
					break;
				}
			}
		}

		public TeamStyle GetCurrentStyle ()
		{
			return this.currentTeamStyle;

		}
		/// <summary>
		/// Returns the wheel slot, which in the battle layout differs from the list index.
		/// </summary>
		public int GetCurrentStyleIndex()
		{
			return this.currentTeamStyleIndex;
		}

		/// <summary>
		/// Starts the spin that Update animates; isStillRotate then blocks drag handling until the
		/// spin ends.
		/// </summary>
		public void Rot()
		{
			this.isStillRotate = true;
			this.wheelRotate = 360;
			this.isChanged = false;
		}

		/// <summary>
		/// Records the drag start relative to screen centre, the same frame of reference OnDrag
		/// uses for nowPos.
		/// </summary>
		public void OnBeginDrag( PointerEventData eventData )
		{
			if (this.isStillRotate || !isInputEnable )
				return;
			
			lastPos = eventData.position;
			lastPos -= new Vector2(Screen.width / 2f, Screen.height / 2f);
		}

		public void OnEndDrag( PointerEventData eventData ){
			// lastPos ends up at the screen's bottom-left corner in centre-relative coordinates.
			this.lastPos = Vector2.zero;
			this.lastPos -= new Vector2(Screen.width / 2f, Screen.height / 2f);
			this.isStillInput = false;

			if (IsSetTeam == false) {
				// Started by name, so the string must match the coroutine method's name.
				this.StartCoroutine ("WaitEndPress");
			}
		}

		/// <summary>
		/// Re-enables interaction in the Battle scene that OnPointerDown disabled, after a 0.1
		/// second delay; PFSceneManager must return a Battle scene object with a Battle component.
		/// </summary>
		private IEnumerator WaitEndPress()
		{
			yield return new WaitForSeconds (0.1f);
			GameObject obj = SingletonBehaviour<PFSceneManager>.Instance.GetScene("Battle");
			obj.GetComponent<Battle>().EnableInteraction( true);
		}

		/// <summary>
		/// While input is disabled, a press replays the prohibition effect from frame 10 if it is
		/// showing. While enabled outside the SetTeam layout, battle interaction is switched off
		/// for the press; OnPointerUp and OnEndDrag turn it back on through WaitEndPress.
		/// </summary>
		public void OnPointerDown( PointerEventData eventData )
		{
			if (!isInputEnable && style_changer_abnormal_effect != null && style_changer_abnormal_effect.gameObject.activeSelf) {
				style_changer_abnormal_effect.StartInAnimation ();
				style_changer_abnormal_effect.SetFrame ( 10 );
			}

			if (IsSetTeam == false && this.isInputEnable) {
				GameObject obj = SingletonBehaviour<PFSceneManager>.Instance.GetScene ("Battle");
				obj.GetComponent<Battle> ().EnableInteraction (false);
			}

		}

		/// <summary>
		/// Clears isSetStyle at release. In the SetTeam layout it is cleared on every path;
		/// otherwise it stays set while a rotation flag is set, input is disabled or the detail
		/// panel is open, and WaitEndPress is always started.
		/// </summary>
		public void OnPointerUp( PointerEventData eventData )
		{
			if (IsSetTeam == true) {
				if (this.isSetStyle || !isInputEnable || isShowStyleDetail) {
					isSetStyle = false;
					return;
				}
			} else {
				StartCoroutine ("WaitEndPress");

				if (isNextRotate || isPrevRotate || !isInputEnable || this.isShowStyleDetail)
					return;
			}

			isSetStyle = false;

		}



		public bool GetInputEnable()
		{
			return this.isInputEnable;
		}

		/// <summary>
		/// Turns input on and restores full colour. The SetTeam layout indexes tsList with
		/// currentTeamStyleIndex directly and the other layout maps it with convertPos2Idx, so the
		/// list must hold that index. Every Text under teamStyleTextParent, including inactive
		/// ones, turns white at once because the fade duration is 0.
		/// </summary>
		public void SetInputEnable()
		{
			this.isInputEnable = true;

			if (IsSetTeam) {
				if (upSS != null) {
					upSS.gameObject.SetActive (true);
					upSS.SetAutoHide (false);
					upSS.StartInAnimation ();
				}
				if (downSS != null) {
					downSS.gameObject.SetActive (true);
					downSS.SetAutoHide (false);
					downSS.StartInAnimation ();
				}
				if (tsList[ currentTeamStyleIndex ].Ss != null) {
					tsList [currentTeamStyleIndex].Ss.OverrideColor( new Color32( 255, 255, 255, 255 ) , PRIROVEL.DSS.BLEND_TYPE.ADD );
				}
			} else {
				if (downSS != null) {
					downSS.gameObject.SetActive (true);
					downSS.SetAutoHide (false);
					// The battle arrow restarts from frame 0 and loops.
					downSS.SetFrame (0);
					downSS.StartLoopAnimation ();
				}
				if (tsList[ convertPos2Idx( currentTeamStyleIndex ) ].Ss != null) {
					tsList[ convertPos2Idx( currentTeamStyleIndex ) ].Ss.OverrideColor( new Color32( 255, 255, 255, 255 ) , PRIROVEL.DSS.BLEND_TYPE.ADD );
				}
                    
				// スタイルチェンジャの色を元に戻す
				Wheel.GetComponent<Image>().color = new Color( 1f, 1f, 1f );
				Wheel.transform.parent.FindChild( "WheelCoverImage" ).GetComponent<Image>().color = new Color( 1f, 1f, 1f );
			}

			if( styleChangeTextSS != null )
			{
				styleChangeTextSS.StartLoopAnimation();
			}

			if( teamStyleTextParent != null )
			{
				Text[] t = teamStyleTextParent.GetComponentsInChildren< Text >( true );
				foreach( Text tx in t )
				{
					tx.CrossFadeColor( new Color( 1 , 1 , 1 , 1 ) , 0 ,  true , false );
				}

				// Unity objects convert to bool, so this is a null check before activating the
				// current StyleText.
				if(  teamStyleTextParent.FindChild( "StyleText" + convertPos2Idx( currentTeamStyleIndex ).ToString() ) )
					teamStyleTextParent.FindChild( "StyleText" + convertPos2Idx( currentTeamStyleIndex ).ToString() ).gameObject.SetActive( true );
			}
		}

		/// <summary>
		/// Reverses SetInputEnable: greys the current sprite with 100,100,100, halves the wheel's
		/// brightness, plays the arrows and caption out, and dims only the Style1 and Style2 texts.
		/// </summary>
		public void SetInputDisable()
		{
			this.isInputEnable = false;
			
			if (IsSetTeam) {
				if (upSS != null) {
					upSS.SetAutoHide (true);
					upSS.StartOutAnimation ();
				}
				if (downSS != null) {
					downSS.SetAutoHide (true);
					downSS.StartOutAnimation ();
				}
				if (tsList[ currentTeamStyleIndex ].Ss != null) {
					tsList[ currentTeamStyleIndex ].Ss.OverrideColor( new Color32( 100, 100, 100, 255 ) , PRIROVEL.DSS.BLEND_TYPE.ADD );
				}
			} else {
				if (downSS != null) {
					downSS.StartOutAnimation ();
				}
				if (tsList[ convertPos2Idx( currentTeamStyleIndex ) ].Ss != null) {
					tsList[ convertPos2Idx( currentTeamStyleIndex ) ].Ss.OverrideColor( new Color32( 100, 100, 100, 255 ) , PRIROVEL.DSS.BLEND_TYPE.ADD );
				}

				// スタイルチェンジャの色を暗くする
				Wheel.GetComponent<Image>().color = new Color( 0.5f, 0.5f, 0.5f );
				Wheel.transform.parent.FindChild( "WheelCoverImage" ).GetComponent<Image>().color = new Color( 0.5f, 0.5f, 0.5f );
			}

			if( styleChangeTextSS != null )
			{
				styleChangeTextSS.StartOutAnimation();
			}

			Text[] ts = teamStyleTextParent.GetComponentsInChildren< Text >( true );
			foreach( Text tx in ts )
			{
				if (tx.name == "Style1" || tx.name == "Style2") {
					tx.CrossFadeColor (new Color (0.5f, 0.5f, 0.5f, 1.0f), 0, true, false);
				}
			}

		}
		
		/// <summary>
		/// Toggles the effect pool, the StyleText0 text and the wheel images together; StyleText0
		/// must exist under teamStyleTextParent.
		/// </summary>
		public void SetVisible( bool flag )
		{
			this.parent_transform.gameObject.SetActive( flag ); 
			teamStyleTextParent.FindChild( "StyleText0" ).gameObject.SetActive( flag );

			this.Wheel.GetComponent< Image >().enabled = flag;
			Wheel.transform.parent.FindChild( "WheelCoverImage" ).GetComponent<Image>().enabled = flag;
		}

		/// <summary>
		/// The first call activates the prohibition effect and plays it in; later calls while it is
		/// active replay it from frame 10, as OnPointerDown does.
		/// </summary>
		public void StartLockEffect()
		{
			if( style_changer_abnormal_effect != null && !style_changer_abnormal_effect.gameObject.activeSelf ){
				style_changer_abnormal_effect.gameObject.SetActive (true);
				style_changer_abnormal_effect.StartInAnimation ();
			} else if ( style_changer_abnormal_effect != null && style_changer_abnormal_effect.gameObject.activeSelf ) {
				style_changer_abnormal_effect.StartInAnimation ();
				style_changer_abnormal_effect.SetFrame ( 10 );
			}
		}

		/// <summary>
		/// Plays the effect out only if it is active.
		/// </summary>
		public void StartUnlockEffect()
		{
			if (style_changer_abnormal_effect != null && style_changer_abnormal_effect.gameObject.activeSelf ) {
				style_changer_abnormal_effect.StartOutAnimation();
			}	
		}


		/// <summary>
		/// Compares the pointer's direction from the wheel at lastPos and now. The angle comes from
		/// acos of the normalised dot product, so it lies between 0 and 180 degrees with no sign;
		/// the z part of the cross product supplies the turn direction. A positive result steps
		/// next, anything else previous.
		/// </summary>
		public void OnDrag( PointerEventData eventData )
		{
		
			// スタイルチェンジャーが回転中か無効かスタイル詳細が出ているときは操作できない
			if (this.isStillRotate || !isInputEnable || this.isShowStyleDetail) {
				return;
			}
			if (eventData.dragging) {
				this.isStillInput = true;
			}

			nowPos = eventData.position;
			nowPos -= new Vector2 (Screen.width / 2f, Screen.height / 2f);

			if (this.isStillInput ) {
				// If either vector has zero length the angle is NaN, which fails the angle test,
				// so only the distance tests can trigger a change.
				Vector2 axisVecNormal = (lastPos) - new Vector2 (this.Wheel.transform.position.x, this.Wheel.transform.position.y);
				Vector2 rotVecNormal = (nowPos) - new Vector2 (this.Wheel.transform.position.x, this.Wheel.transform.position.y);
				float angle_deg = Mathf.Acos ((Vector2.Dot (axisVecNormal, rotVecNormal)) / (rotVecNormal.magnitude * axisVecNormal.magnitude)) * Mathf.Rad2Deg;
				float VecY = Mathf.Abs(nowPos.y - lastPos.y);
				float VecX = Mathf.Abs(nowPos.x - lastPos.x);

				if (angle_deg > wheelRotateDoDegreeThreshold
				    || VecY > wheelRotateDoDistanceThreshold
				    || VecX > wheelRotateDoDistanceThreshold) {

					// The cross product of two vectors with z = 0 has only a z part, rot.x*axis.y
					// - rot.y*axis.x, so normalized.z is +1 or -1, or 0 when they are parallel.
					// Example: angle 15 with z -1 gives wheelDirection -15, so ChangePrevStyle
					// runs.
					wheelDirection = angle_deg * Vector3.Cross ( rotVecNormal , axisVecNormal ).normalized.z;

					if (wheelDirection > 0) {
						this.EventOnChangeNextStyle.Invoke ();
						ChangeNextStyle ();
					} else {

						this.EventOnChangePrevStyle.Invoke ();
						ChangePrevStyle ();
					}
				}
				else{

					// Below the thresholds the wheel just follows the pointer, rotated by the
					// signed angle about Vector3.back.
					Quaternion rot = Quaternion.AngleAxis (angle_deg * Vector3.Cross ( rotVecNormal , axisVecNormal ).normalized.z, Vector3.back);
					if (rot != Quaternion.identity) {
						this.Wheel.transform.localRotation = Quaternion.AngleAxis (angle_deg * Vector3.Cross ( rotVecNormal , axisVecNormal ).normalized.z, Vector3.back);
					}
				}

			}
		}

		// Update is called once per frame
		private void Update () {


			// With rate 0.3 each frame computes wheelRotate * 0.7 - 1.5: 360 becomes 250.5, then
			// 173.85 (below 180, so isChanged is set), 120.2, 82.6 and on down to 0.05, and the
			// thirteenth frame drops below 0 and ends the spin at 0. Easing toward -5 rather than
			// 0 is what lets the value cross 0 instead of only approaching it.
			if (isStillRotate) {
				wheelRotate = wheelRotate * (1.0f - WheelRotateRate) + (-5) * WheelRotateRate;

				//180度超えたらスタイルを変更する
				if( !isChanged ) {
					if (wheelRotate <= 180)
						isChanged = true;
				} else {
					// Reaching 0 ends the spin and moves lastPos to the latest pointer position,
					// so the next drag measures from there.
					if (wheelRotate <= 0) {
						wheelRotate = 0;
						isStillRotate = false;
						isChanged = false;
						lastPos = nowPos;
					}
				}
				// wheelDirection holds the signed drag angle, not just ±1, so the applied rotation
				// is wheelRotate times that angle; before any qualifying drag it is 1 from Start.
				this.Wheel.transform.localRotation = Quaternion.Euler (0, 0, wheelRotate * wheelDirection);
			
			}

			// When IsRightHander is false the whole changer is mirrored by a -1 x scale, reapplied
			// every frame so changing the field takes effect at once.
			if (!IsRightHander) {
				this.gameObject.transform.localScale = new Vector3 (-1, 1, 1);
			} else {
				this.gameObject.transform.localScale = Vector3.one;
			}


		}

		/// <summary>
		/// Maps a wheel slot to a list index: 0→5, 1→4, 2→3, 3→0, 4→1, 5→2; any other value is
		/// returned unchanged. Right-side slots count down the list from 5 and left-side slots
		/// count up from 0.
		/// </summary>
		private int convertPos2Idx( int pos )
		{
			int result = pos;

			switch( (CharaButtonPosition)pos ){
			case CharaButtonPosition.RightBottom:
				result = 5;
				break;
			case CharaButtonPosition.RightMiddle:
				result = 4;
				break;
			case CharaButtonPosition.RightTop:
				result = 3;
				break;
			case CharaButtonPosition.LeftTop:
				result = 0;
				break;
			case CharaButtonPosition.LeftMiddle:
				result = 1;
				break;
			case CharaButtonPosition.LeftBottom:
				result = 2;
				break;
			default:
				break;
			}
			return result;
		}

		/// <summary>
		/// Each case returns the enum member whose value equals its input, and the default keeps
		/// the cast of the input, so for every idx the result equals idx.
		/// </summary>
		private int convertIdx2Pos( int idx )
		{
			CharaButtonPosition result = (CharaButtonPosition)idx;

			switch( idx){
			case 0:
				result = CharaButtonPosition.RightBottom;
				break;
			case 1:
				result = CharaButtonPosition.RightMiddle;
				break;
			case 2:
				result = CharaButtonPosition.RightTop;
				break;
			case 3:
				result = CharaButtonPosition.LeftTop;
				break;
			case 4:
				result = CharaButtonPosition.LeftMiddle;
				break;
			case 5:
				result = CharaButtonPosition.LeftBottom;
				break;
			default:
				break;
			}

			return (int)result;
		}



		/// <summary>
		/// Shows the current entry's sprite and name text only when the entry has a sprite and its
		/// Style1 line is non-empty; the list index always comes through convertPos2Idx.
		/// </summary>
		public void ShowStyleNameBalloon(){
			if (tsList [convertPos2Idx (currentTeamStyleIndex)].Ss != null) {


				Transform stylebal = teamStyleTextParent.FindChild ("StyleText" + convertPos2Idx (currentTeamStyleIndex).ToString ());

				if (stylebal != null && stylebal.FindChild ("Style1").GetComponent<Text> ().text != string.Empty) {
					tsList [convertPos2Idx (currentTeamStyleIndex)].Ss.gameObject.SetActive (true);
					stylebal.gameObject.SetActive (true);
				}
			}
		}

		/// <summary>
		/// Hides the same pair under the same conditions as ShowStyleNameBalloon.
		/// </summary>
		public void HideStyleNameBalloon(){

			if (tsList [convertPos2Idx (currentTeamStyleIndex)].Ss != null) {


				Transform stylebal = teamStyleTextParent.FindChild ("StyleText" + convertPos2Idx (currentTeamStyleIndex).ToString ());

				if (stylebal != null && stylebal.FindChild ("Style1").GetComponent<Text> ().text != string.Empty) {
					tsList [convertPos2Idx (currentTeamStyleIndex)].Ss.gameObject.SetActive (false);
					stylebal.gameObject.SetActive (false);
				}
			}
		}

		/// <summary>
		/// _idx is the item index used to name SpecialAttackFrame in AddStyle; the whole detail
		/// panel is activated so the frame can appear.
		/// </summary>
		public void ShowSpAttackDetail(int _idx)
		{
			teamStyleDetail.SetActive(true);
			teamStyleDetail.transform.FindChild ("SpecialAttackFrame"+_idx).gameObject.SetActive (true);
			teamStyleDetail.transform.FindChild ("SpecialAttackFrame"+_idx).FindChild("Style1Back").gameObject.SetActive (true);
		}

		/// <summary>
		/// Also deactivates the whole detail panel, hiding any member panel ShowStyleDetail opened,
		/// without clearing isShowStyleDetail.
		/// </summary>
		public void HideSpAttackDetail(int _idx)
		{
			teamStyleDetail.transform.FindChild ("SpecialAttackFrame"+_idx).gameObject.SetActive (false);
			teamStyleDetail.transform.FindChild ("SpecialAttackFrame"+_idx).FindChild("Style1Back").gameObject.SetActive (false);
			teamStyleDetail.SetActive(false);
		}
	} // class TeamStyleChanger
}// namespace
