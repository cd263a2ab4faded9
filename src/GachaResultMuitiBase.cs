/*
 * Runs the multi-pull result screen. SetParam copies the pulled entries and arms the start, and
 * the next Update builds up to ten GachaResultIconImage icons, each given a randomly lowered
 * starting rarity so some reveal as rarity climbs. updateSub then walks the icons one at a time
 * through INIT, APPEAR, TAP_WAIT and the character detail steps, polling each icon's flags and
 * forwarding taps from a full-screen TouchHandler as skips. When the last icon is done the yes/no
 * plate appears, and its buttons set m_isNextGacha or m_isEnd for the owner to read.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using PRIROVEL.Engine;

public class GachaResultMuitiBase : MonoBehaviour
{
	/// <summary>
	/// Holds copies of the pulled entries. Its first ten line up index for index with
	/// m_gachaResultIconList, which updateSub relies on.
	/// </summary>
	private List<Gacha.gachaChara> m_getCharaList;
	private List<GameObject> m_gachaResultIconList;

	private GameObject m_plateBase;
	private GameObject m_flashImage;

	private GameObject m_charaDetail;
	private GameObject m_imageBgMask;
	private GameObject m_headerBase;

	/// <summary>
	/// Index of the icon currently being revealed.
	/// </summary>
	private int m_updateIconNo;
	private bool m_isStart;
	/// <summary>
	/// Set by a touch release and cleared at several points per icon, so a tap skips only the stage
	/// it lands in.
	/// </summary>
	private bool m_isSkip;
	private bool m_isEnd;
	private bool m_isNextGacha;

	/// <summary>
	/// Counts up during the reveal; each reset to zero adds a one-second pause before updateSub
	/// runs again.
	/// </summary>
	private float m_timer;

	private TouchHandler m_touch;

	private GACHA_STEP m_step;
	private GACHA_SUB_STEP m_subStep;

	/// <summary>
	/// Only _Serial and IsNew are copied into fresh entries, and a second call replaces the earlier
	/// list.
	/// </summary>
	public void SetParam( List<Gacha.gachaChara> list )
	{
		if ( this.m_getCharaList == null ) {
			this.m_getCharaList = new List<Gacha.gachaChara>();
		}
		if ( this.m_getCharaList.Count > 0 ) {
			this.m_getCharaList.Clear();
		}
		foreach ( Gacha.gachaChara param in list ) {
			Gacha.gachaChara _param = new Gacha.gachaChara();
			_param._Serial = param._Serial;
			_param.IsNew = param.IsNew;
			this.m_getCharaList.Add( _param );
		}

		this.m_isStart = true;
	}

	public bool IsEnd()
	{
		return this.m_isEnd;
	}

	public bool IsNextGacha()
	{
		return this.m_isNextGacha;
	}

	public void SetIsNextGacha( bool value )
	{
		this.m_isNextGacha = value;
	}

	public void SetFlashImage( GameObject value )
	{
		this.m_flashImage = value;
	}

	/// <summary>
	/// Forwards closing to the detail frame found during a new card's reveal, if there is one.
	/// </summary>
	public void OnClose()
	{
		if ( this.m_charaDetail != null ) {
			this.m_charaDetail.GetComponent<CharaDetailFrame>().OnClose();
		}
	}

	private void Start()
	{
		this.m_gachaResultIconList = new List<GameObject>();

		if ( this.m_getCharaList == null ) {
			this.m_getCharaList = new List<Gacha.gachaChara>();
		}

		this.m_imageBgMask = base.gameObject.transform.FindChild( "ImageBgMask" ).gameObject;
		this.m_headerBase = base.gameObject.transform.FindChild( "HeaderBase" ).gameObject;

		this.m_touch = new TouchHandler();
		this.m_touch.Init();
		Rect drawRect = new Rect(0, 0, Screen.width, Screen.height);
		// The touch area covers the whole screen, so a tap anywhere counts as a skip.
		this.m_touch.AddRect( ref drawRect, delegate(TouchInfo _info) {
			TouchFunc( _info );
		} );

	}

	private void Update()
	{
		if ( this.m_isStart && this.m_step == GACHA_STEP.GACHA_INIT ) {
			// An empty list clears the start flag and builds nothing, leaving the screen in
			// GACHA_INIT.
			if ( this.m_getCharaList.Count <= 0 ) {
				this.m_isStart = false;
				return;
			}
			GameObject skipBase = base.gameObject.transform.FindChild( "ImageBgMask/BgBase2/BgBase1" ).gameObject;
			this.m_plateBase = skipBase.transform.FindChild( "PlateBase" ).gameObject;
			this.m_plateBase.SetActive( false );
			GameObject buttonNo = this.m_plateBase.transform.FindChild( "ButtonBase/NoImageBg/ButtonGo" ).gameObject;
			buttonNo.GetComponent<Button>().onClick.AddListener( delegate() {
				// The no button is ignored once either choice is made; the yes button checks only
				// m_isEnd.
				if ( this.m_isEnd || this.m_isNextGacha ) return;
				SoundManager.Play( SoundDefine.SE_SLCT_YES, -1, 100 , false , false);
				this.m_isEnd = true;
			} );
			GameObject buttonYes = this.m_plateBase.transform.FindChild( "ButtonBase/YesImageBg/ButtonGo" ).gameObject;
			buttonYes.GetComponent<Button>().onClick.AddListener( delegate() {
				if ( this.m_isEnd ) return;
				SoundManager.Play( SoundDefine.SE_BTTN_OTHER, -1, 100 , false , false);
				SetIsNextGacha( true );
			} );

			int iconNo = 1;
			foreach ( Gacha.gachaChara chara in this.m_getCharaList ) {
				// Entries past the tenth get no icon, matching the ten GachaResultIconBase slots,
				// but iconNo still counts them.
				if ( iconNo <= 10 ) {
					GameObject setObj = GameObject.Instantiate( ResourceManager.Instance.Load( "GachaResultIconImage" , typeof( GameObject ), "Gacha") ) as GameObject;
					GameObject prefabBase = skipBase.transform.FindChild( "GachaResultIconBase" + iconNo ).gameObject;
					setObj.transform.SetParent( prefabBase.transform );
					RectTransform rt = setObj.GetComponent<RectTransform>();
					rt.anchoredPosition = Vector2.zero;

					int itemNo  = chara.ItemNo;
					CardDetail detail = Master.Instance.FindEntity<CardEntity>().Find( itemNo );
					int rareNo = detail.RareNo;
					int tmpRareNo = rareNo;
					// Random.Range with int bounds excludes the maximum. A 4-star therefore starts
					// as 3 with one chance in two, and a 5 or higher starts unchanged, one lower
					// or two lower with one chance in three each. The real rarity goes in as
					// lastRareNo, so a 5 shown as 3 climbs twice.
					if ( rareNo == 4 ) {			// 4
						int num = UnityEngine.Random.Range( 0, 2 );
						if ( num > 1 ) {
							num = 1;
						}
						if ( num >= 1 ) {
							tmpRareNo--;
						}
					}
					else if ( rareNo >= 5 ) {		// 5
						int num = UnityEngine.Random.Range( 0, 3 );
						if ( num > 2 ) {
							num = 2;
						}
						if ( num >= 2 ) {
							tmpRareNo -= 2;
						}
						else if ( num >= 1 ) {
							tmpRareNo--;
						}
					}
				
					setObj.GetComponent<GachaResultIconImage>().SetParam( chara, tmpRareNo, rareNo );		// ガチャ結果画像もしくはガチャ結果（星）表示
					this.m_gachaResultIconList.Add( setObj );
				}
				iconNo++;
			}
			this.m_subStep = GACHA_SUB_STEP.INIT;
			this.m_updateIconNo = 0;
			this.m_step = GACHA_STEP.GACHA_APPEAR;
		}

		switch( this.m_step ) {
		case GACHA_STEP.GACHA_APPEAR:
			// m_timer starts at zero, so the first icon begins after one second; after that
			// updateSub runs every frame until the timer is reset.
			this.m_timer += Time.deltaTime;
			if ( this.m_timer < 1f ) {
				return;
			}
			updateSub();
			break;
		}
	}

	private void updateSub()
	{
		// Touches are polled only while icons are being revealed.
		this.m_touch.Update();
			
		int iconNo = this.m_updateIconNo;

		GachaResultIconImage iconImage = this.m_gachaResultIconList[iconNo].GetComponent<GachaResultIconImage>();		// ガチャ結果画像もしくはガチャ結果（星）操作

		switch ( this.m_subStep ) {
		case GACHA_SUB_STEP.INIT:
			this.m_imageBgMask.SetActive( true );
			this.m_headerBase.SetActive( true );

			// ガチャ結果EFエフェクト表示しない条件
			if ( this.m_getCharaList[iconNo].IsNew > 0 || !iconImage.IsEndRareUp() ) {
				this.m_isSkip = false;
			}
			// ガチャ結果EFエフェクト再生・非表示
			if ( this.m_flashImage != null && this.m_getCharaList[iconNo].IsNew > 0 && iconImage.IsEndRareUp() ) {
				this.m_flashImage.SetActive( true );
				Color flashColor = this.m_flashImage.GetComponent<Image>().color;
				flashColor.a = 0;
				this.m_flashImage.GetComponent<Image>().color = flashColor;
			}

			iconImage.SetStart();
			if ( this.m_isSkip ) {
				iconImage.SetSkip();
			}

			this.m_subStep = GACHA_SUB_STEP.APPEAR;
			break;
		
		case GACHA_SUB_STEP.APPEAR:
			// ガチャ結果EFエフェクト動作
			if ( this.m_flashImage != null && this.m_getCharaList[iconNo].IsNew > 0 && iconImage.IsEndRareUp() ) {
				Color flashColor = this.m_flashImage.GetComponent<Image>().color;
				// At 4 per second the overlay becomes fully opaque in about a quarter second.
				flashColor.a += Time.deltaTime * 4;
				this.m_flashImage.GetComponent<Image>().color = flashColor;
			}
			
			if ( this.m_isSkip && !iconImage.IsRareUpMode() && this.m_getCharaList[iconNo].IsNew == 0 ) {
				iconImage.SetSkip();
			}
			
			// フラッシュ後はキャラ詳細に遷移
			if ( this.m_getCharaList[iconNo].IsNew > 0 && iconImage.IsFlashEnd() && iconImage.IsEndRareUp() ) {
				Color flashColor = this.m_flashImage.GetComponent<Image>().color;
				flashColor.a = 1;
				this.m_flashImage.GetComponent<Image>().color = flashColor;
				// キャラ詳細表示
				this.m_charaDetail = GameObject.Find( "CharaDetailFrame(Clone)" );
				this.m_charaDetail.GetComponent<CharaDetailFrame>().EnableOutsideFrameTap = false;
				this.m_subStep = GACHA_SUB_STEP.DETAIL_INIT;
			}
			// ガチャ結果画像、もしくはガチャ結果（星）表示の描画が終わったら待機
			else if ( iconImage.IsEnd() ) {
				this.m_updateIconNo++;
				if ( this.m_updateIconNo >= this.m_gachaResultIconList.Count ) {
					this.m_plateBase.SetActive( true );
					foreach ( GameObject obj in this.m_gachaResultIconList ) {
						obj.GetComponent<GachaResultIconImage>().SetDetailButton();
					}
					this.m_step = GACHA_STEP.GACHA_END;
				}
				else {
					this.m_subStep = GACHA_SUB_STEP.INIT;
				}
			}
			// レア度上昇シーン
			else if ( iconImage.IsTapWait() ) {
				this.m_isSkip = false;
				this.m_subStep = GACHA_SUB_STEP.TAP_WAIT;
			}
			break;
		
		case GACHA_SUB_STEP.TAP_WAIT:
			// A tap releases the icon's wait. The flash is reset only when the card is new and the
			// next climb is the last one, matching the check in APPEAR.
			if ( this.m_isSkip ) {
				iconImage.SetIsTapWait( false );
				int isNew = this.m_getCharaList[iconNo].IsNew;
				if ( this.m_flashImage != null && isNew > 0 && iconImage.IsNextEndRareUp() ) {
					this.m_flashImage.SetActive( true );
					Color flashColor = this.m_flashImage.GetComponent<Image>().color;
					flashColor.a = 0;
					this.m_flashImage.GetComponent<Image>().color = flashColor;
				}
				this.m_isSkip = false;
				this.m_subStep = GACHA_SUB_STEP.APPEAR;
			}
			break;
		
		case GACHA_SUB_STEP.DETAIL_INIT:
			this.m_timer = 0f;

			// Waits until the detail frame reports its image open, then fills it and hides this
			// screen's background, header and flash.
			if ( this.m_charaDetail != null ) {
				if ( this.m_charaDetail.GetComponent<PRIROVEL.CharaDetail.CharaDetail>().IsCharaImageOpenComplete ) {
					this.m_charaDetail.GetComponent<CharaDetailGacha>().SetIsGacha( true );
					this.m_charaDetail.GetComponent<CharaDetailGacha>().SetIsMultiGacha( true );
					this.m_charaDetail.GetComponent<CharaDetailGacha>().SetParam( this.m_getCharaList[iconNo], false, false );
					this.m_imageBgMask.SetActive( false );
					this.m_headerBase.SetActive( false );
					this.m_flashImage.SetActive( false );
					this.m_subStep = GACHA_SUB_STEP.DETAIL_UPDATE;
				}
			}
			else {
				// With no detail frame found, only the flash is hidden before moving on.
				this.m_flashImage.SetActive( false );
				this.m_subStep = GACHA_SUB_STEP.DETAIL_UPDATE;
			}
			break;
		
		case GACHA_SUB_STEP.DETAIL_UPDATE:

			bool isEnd = false;
			if ( this.m_charaDetail != null ) {
				// 1体あたりの描画終わり判定
				if ( this.m_charaDetail.GetComponent<CharaDetailGacha>().IsNextGacha() ||
				     this.m_charaDetail.GetComponent<CharaDetailGacha>().IsEnd() ) {
					this.m_charaDetail.GetComponent<CharaDetailFrame>().OnCloseNow();
					isEnd = true;
					return;
				}
				// 記録画面の表示中（アニメーション中）は終わり扱いに変更
				else if ( !PRIROVEL.CharaDetail.CharaDetail.CheckEnable() ) {
					isEnd = true;
					return;
				}
			}
			else {
				isEnd = true;
			}

			// Moves to the next icon after a one-second pause, or shows the choice plate after the
			// last one; the background and header come back in both cases.
			if ( isEnd ) {
				this.m_isSkip = false;
				this.m_updateIconNo++;
				this.m_timer = 0f;
				
				if ( this.m_updateIconNo >= this.m_gachaResultIconList.Count ) {
					this.m_plateBase.SetActive( true );
					foreach ( GameObject obj in this.m_gachaResultIconList ) {
						obj.GetComponent<GachaResultIconImage>().SetDetailButton();
					}
					this.m_step = GACHA_STEP.GACHA_END;
				}
				// 2体目以降キャラ詳細を挟む
				else {
					this.m_subStep = GACHA_SUB_STEP.INIT;
				}
				this.m_imageBgMask.SetActive( true );
				this.m_headerBase.SetActive( true );
			}
			break;
		}
	}

	/// <summary>
	/// Only a touch release sets the skip flag, which updateSub consumes.
	/// </summary>
	private void TouchFunc( TouchInfo _info )
	{
		if ( _info.TouchType == TouchEventType.Ended ) {
			this.m_isSkip = true;
		}
	}
		
	private enum GACHA_STEP
	{
		GACHA_INIT,
		GACHA_APPEAR,
		GACHA_END,
	}

	private enum GACHA_SUB_STEP
	{
		INIT,
		APPEAR,
		TAP_WAIT,
		DETAIL_INIT,
		DETAIL_UPDATE,
	}
}
