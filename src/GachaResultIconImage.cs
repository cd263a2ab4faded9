/*
 * Drives the reveal of one gacha result icon as a per-frame state machine. SetParam fills the icon
 * from the card cache and master data, builds the rarity stars and shows the frame for the
 * starting rarity. SetStart then lets Update step through INIT, FLASH, APPEAR and END, stopping in
 * TAP_WAIT each time the shown rarity must climb toward the card's real one. The owner polls
 * IsFlashEnd, IsTapWait, IsEnd and the rare-up queries, and answers with SetSkip or
 * SetIsTapWait(false). m_alpha is shared by every step as the flash image's opacity.
 */
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;

public class GachaResultIconImage : MonoBehaviour
{
	private long m_serial;
	private int m_isNew;
	private int m_rareNo;
	/// <summary>
	/// m_rareNo is the rarity currently shown and m_lastRareNo the card's real one. While they
	/// differ the icon is in rare-up mode, and m_rareNo climbs by one per TAP_WAIT pass.
	/// </summary>
	private int m_lastRareNo;

	private GameObject m_newImage;
	private GameObject m_gachaResultStarBase;

	private SpriteStudio m_gachaResult;

	private GameObject m_3StarImage;
	private GameObject m_4StarImage;
	private GameObject m_5StarImage;
	private GameObject m_flashImage;

	private GameObject m_touchImage;

	private float m_alpha;

	private bool m_Start;
	private bool m_end;
	private bool m_isSkip;
	private bool m_isFlashEnd;
	private bool m_isRareUpMode;
	private bool m_isTapWait;

	private GACHA_STEP m_step;

	/// <summary>
	/// Must run before SetStart, because Update reads the flash and frame images found here. rareNo
	/// may be lower than lastRareNo to stage a rarity climb.
	/// </summary>
	public void SetParam( Gacha.gachaChara gachaChara, int rareNo, int lastRareNo )
	{
		this.m_serial = gachaChara._Serial;
		this.m_isNew = gachaChara.IsNew;
		this.m_lastRareNo = lastRareNo;
		this.m_rareNo = rareNo;
		if ( this.m_rareNo != this.m_lastRareNo ) {
			this.m_isRareUpMode = true;
		}
		// The character image stays hidden until LoadSprite assigns the loaded sprite and
		// reactivates it.
		GameObject charaImage = base.gameObject.transform.FindChild( "CharaImage" ).gameObject;
		charaImage.SetActive( false );

		CardClass card = CardCache.Find( this.m_serial );

		int itemNo  = card.ItemNo;
		CardDetail detail = Master.Instance.FindEntity<CardEntity>().Find( itemNo );

		// キャラ画像の差し替え
		ResourceManager.Instance.LoadAsync( detail.ImageBaseName + "_middle", typeof( Sprite ), "Gacha", LoadSprite, charaImage );

		this.m_newImage = base.gameObject.transform.FindChild( "NewImage" ).gameObject;
		this.m_newImage.SetActive( false );

		this.m_gachaResultStarBase = base.gameObject.transform.FindChild( "GachaResultStarBase" ).gameObject;
		int starNum = detail.RareNo;
		// Stars are spaced 30 units apart and centred on the base, and a single star builds
		// nothing. For 3 stars half is 30, giving x of -30, 0 and 30. For 4 stars whole is 30*3/2
		// = 45, giving -45, -15, 15 and 45.
		for ( int i = 1; i <= starNum; i++ ) {
			if ( starNum > 1 ) {
				int starBasePos = 30;

				GameObject setStar = GameObject.Instantiate( ResourceManager.Instance.Load( "GachaResultStarImage" , typeof( GameObject ), "Gacha") ) as GameObject;
				setStar.transform.SetParent( this.m_gachaResultStarBase.transform );
				setStar.transform.localScale = Vector3.one;
				Vector3 pos = setStar.transform.localPosition;
				pos.y = 0;
				if ( starNum % 2 > 0 ) {
					int half = ( starNum - 1 ) / 2 * starBasePos;
					pos.x = -half + ((i-1) * starBasePos);
				}
				else {
					int whole = starBasePos * ( starNum - 1 ) / 2;
					pos.x = -whole + ((i-1) * starBasePos);
				}
				setStar.transform.localPosition = pos;
			}
		}
		// The stars stay hidden until the END step or a skip shows them.
		this.m_gachaResultStarBase.SetActive( false );

		this.m_3StarImage = charaImage.transform.FindChild( "3StarImage" ).gameObject;
		this.m_3StarImage.SetActive( false );
		this.m_4StarImage = charaImage.transform.FindChild( "4StarImage" ).gameObject;
		this.m_4StarImage.SetActive( false );
		this.m_5StarImage = charaImage.transform.FindChild( "5StarImage" ).gameObject;
		this.m_5StarImage.SetActive( false );
		this.m_flashImage = charaImage.transform.FindChild( "FlashImage" ).gameObject;
		this.m_flashImage.SetActive( false );

		// The frame follows the starting rarity, not the card's, so a staged climb begins on the
		// lower frame.
		if ( this.m_rareNo >= 5 ) {
			this.m_5StarImage.SetActive( true );
		}
		else if ( this.m_rareNo == 4 ) {
			this.m_4StarImage.SetActive( true );
		}
		else {
			this.m_3StarImage.SetActive( true );
		}
	}

	public void SetStart()
	{
		this.m_Start = true;
	}

	public bool IsEnd()
	{
		return this.m_end;
	}

	public void SetSkip()
	{
		this.m_isSkip = true;
	}

	public bool IsFlashEnd()
	{
		return this.m_isFlashEnd;
	}

	public bool IsRareUpMode()
	{
		return this.m_isRareUpMode;
	}

	public bool IsTapWait()
	{
		return this.m_isTapWait;
	}

	// タップ待ちセット
	public void SetIsTapWait( bool value )
	{
		this.m_isTapWait = value;
	}

	/// <summary>
	/// True once the shown rarity has reached the real one, so no climbs are left.
	/// </summary>
	public bool IsEndRareUp()
	{
		bool ret = false;
		if ( this.m_rareNo == this.m_lastRareNo ) {
			ret = true;
		}
		return ret;
	}
	/// <summary>
	/// True when the next climb will reach the real rarity. For shown 3 and real 5 this is false;
	/// for shown 4 and real 5 it is true.
	/// </summary>
	public bool IsNextEndRareUp()
	{
		bool ret = false;
		if ( ( this.m_rareNo + 1 ) >= this.m_lastRareNo ) {
			ret = true;
		}
		return ret;
	}

	/// <summary>
	/// Needs Start to have found TouchImage first. Each call adds another listener, and the dialog
	/// opens only while CharaDetail.CheckEnable() returns false.
	/// </summary>
	public void SetDetailButton()
	{
		this.m_touchImage.GetComponent<Button>().onClick.AddListener( delegate() {
			if ( !PRIROVEL.CharaDetail.CharaDetail.CheckEnable() ) {
				PRIROVEL.CharaDetail.CharaDetail.OpenDialog( m_serial, false, false, true, null, true );
			}
		} );
	}

	private void Start()
	{
		this.m_touchImage = base.gameObject.transform.FindChild( "TouchImage" ).gameObject;
		this.m_end = false;
	}

	/// <summary>
	/// Does nothing on a failed load, or when the result is not a Sprite or the passed data is not
	/// a GameObject.
	/// </summary>
	private void LoadSprite( LoadParameter p )
	{
		if ( !p.IsFailed ) {
			Sprite loadSprite = p.ResultObject as Sprite;
			if ( loadSprite == null ) return;
			GameObject obj = p.Data as GameObject;
			if ( obj == null ) return;
			obj.GetComponent<Image>().sprite = loadSprite;
			obj.SetActive( true );
		}
	}

	private void Update()
	{
		// Runs once per start, since the step leaves INIT straight away. The effect uses animation
		// 0 for a new card or a pending climb and 1 otherwise, and sits 100 units above the icon
		// at z -1.
		if ( this.m_Start && this.m_step == GACHA_STEP.INIT ) {
			this.m_alpha = 0;
			Color flashColor = this.m_flashImage.GetComponent<Image>().color;
			flashColor.a = this.m_alpha;
			this.m_flashImage.GetComponent<Image>().color = flashColor;
			this.m_flashImage.SetActive( true );
			Vector3 pos = base.gameObject.transform.position;
			if ( this.m_isNew > 0 || this.m_rareNo != this.m_lastRareNo ) {
				//アニメーション読み込み
				SpriteStudio test = SpriteStudio.Create( "gacharesult.dss", 0 ,true, "SS");										// ガチャ結果エフェクト
				this.m_gachaResult = test;
			}
			else {
				//アニメーション読み込み
				SpriteStudio test = SpriteStudio.Create( "gacharesult.dss", 1 ,true, "SS");										// ガチャ結果エフェクト
				this.m_gachaResult = test;
			}
			this.m_gachaResult.gameObject.transform.SetParent( base.gameObject.transform );
			this.m_gachaResult.gameObject.layer = LayerMask.NameToLayer("UI");

			this.m_gachaResult.transform.position = new Vector3( pos.x, pos.y + 100f, -1f );
			SoundManager.Play( "SE_GA_MINI_KIRA", -1, 100 , false , false );
			this.m_step = GACHA_STEP.FLASH;
		}

		// A skip is dropped while a rarity climb is pending, so a tap cannot jump past the rare-up
		// sequence.
		if ( this.m_isSkip && this.m_isRareUpMode ) {
			this.m_isSkip = false;
		}

		// Skipping hides every frame and the flash and jumps to END, which shows the stars.
		if ( this.m_isSkip ) {
			this.m_alpha = 0;
			this.m_3StarImage.SetActive( false );
			this.m_4StarImage.SetActive( false );
			this.m_5StarImage.SetActive( false );
			this.m_flashImage.SetActive( false );
			this.m_gachaResultStarBase.SetActive( true );
			this.m_step = GACHA_STEP.END;
		}

		switch ( this.m_step ) {
		case GACHA_STEP.FLASH:
			this.m_isFlashEnd = false;
			// At 3 per second the flash reaches full opacity in about a third of a second.
			this.m_alpha += Time.deltaTime * 3;
			if ( this.m_alpha >= 1 ) {
				this.m_alpha = 1;
				this.m_3StarImage.SetActive( false );
				this.m_4StarImage.SetActive( false );
				this.m_5StarImage.SetActive( false );
				// Under full flash the frame switches to the next rarity, e.g. shown 3 shows the 4
				// frame. m_rareNo itself is raised later, in TAP_WAIT.
				if ( this.m_isRareUpMode ) {
					if ( this.m_rareNo + 1 == 4 ) {
						this.m_4StarImage.SetActive( true );
					}
					else if ( this.m_rareNo + 1 >= 5 ) {
						this.m_5StarImage.SetActive( true );
					}
				}
				this.m_isFlashEnd = true;
				this.m_step = GACHA_STEP.APPEAR;
			}
			Color flashColor = this.m_flashImage.GetComponent<Image>().color;
			flashColor.a = this.m_alpha;
			this.m_flashImage.GetComponent<Image>().color = flashColor;
			break;
		case GACHA_STEP.APPEAR:
			this.m_alpha -= Time.deltaTime * 3;
			// A new card that is not climbing drops the flash at once instead of fading it.
			if ( this.m_isNew > 0 && !this.m_isRareUpMode ) {
				this.m_alpha = 0;
			}
			if ( this.m_alpha <= 0 ) {
				this.m_alpha = 0;
				this.m_flashImage.SetActive( false );
				if ( this.m_gachaResult != null ) {
					GameObject.Destroy( this.m_gachaResult.gameObject );
					this.m_gachaResult = null;
				}
				// With a climb pending the icon stops in TAP_WAIT until the owner clears
				// m_isTapWait.
				if ( this.m_isRareUpMode ) {
					this.m_isTapWait = true;
					this.m_step = GACHA_STEP.TAP_WAIT;
				}
				else {
					this.m_step = GACHA_STEP.END;
				}
			}
			Color flashColor02 = this.m_flashImage.GetComponent<Image>().color;
			flashColor02.a = this.m_alpha;
			this.m_flashImage.GetComponent<Image>().color = flashColor02;
			break;
		case GACHA_STEP.TAP_WAIT:
			// Clearing the tap wait raises the shown rarity by one and replays the flash with a
			// fresh effect. Reaching the real rarity leaves rare-up mode, so the following APPEAR
			// goes to END.
			if ( this.m_isTapWait == false ) {
				this.m_alpha = 0;
				Color flashColor03 = this.m_flashImage.GetComponent<Image>().color;
				flashColor03.a = 0;
				this.m_flashImage.GetComponent<Image>().color = flashColor03;
				this.m_flashImage.SetActive( true );

				this.m_rareNo++;
				if ( this.m_rareNo == this.m_lastRareNo ) {
					this.m_isRareUpMode = false;
				}
				Vector3 pos = base.gameObject.transform.position;

				if ( this.m_isNew > 0 || this.m_rareNo != this.m_lastRareNo ) {
					//アニメーション読み込み
					SpriteStudio test = SpriteStudio.Create( "gacharesult.dss", 0 ,true, "SS");										// ガチャ結果エフェクト
					this.m_gachaResult = test;
				}
				else {
					//アニメーション読み込み
					SpriteStudio test = SpriteStudio.Create( "gacharesult.dss", 1 ,true, "SS");										// ガチャ結果エフェクト
					this.m_gachaResult = test;
				}
				SoundManager.Play( "SE_GA_MINI_KIRA", -1, 100 , false , false);
				this.m_gachaResult.gameObject.transform.SetParent( base.gameObject.transform );
				this.m_gachaResult.gameObject.layer = LayerMask.NameToLayer("UI");

				this.m_gachaResult.transform.position = new Vector3( pos.x, pos.y + 100f, -1f );
				this.m_isFlashEnd = false;
				this.m_step = GACHA_STEP.FLASH;
			}
			break;
		case GACHA_STEP.END:
			// END repeats every frame; the effect is destroyed once and m_end stays true.
			if ( this.m_gachaResult != null ) {
				GameObject.Destroy( this.m_gachaResult.gameObject );
				this.m_gachaResult = null;
			}
			if ( this.m_isNew > 0 ) {
				this.m_newImage.SetActive( true );
			}
			this.m_gachaResultStarBase.SetActive( true );
			this.m_end = true;
			break;
		}
	}

	private enum GACHA_STEP
	{
		INIT,
		FLASH,
		APPEAR,
		TAP_WAIT,
		END,
	}
}
