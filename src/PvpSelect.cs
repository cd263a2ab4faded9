/*
 * Drives a PvP arena selection screen that shows one banner per entry of a supplied list at a
 * time, swiped sideways to pick the arena. SetParam must run after Awake. It stores the list,
 * builds one icon per entry under TouchArea and shows the banner at the static mainDrawIndex. With
 * two or more entries it also registers touchFunc with a full-screen TouchHandler that Update
 * polls. touchFunc moves the current banner and a neighbour held in the two-slot drawList, and on
 * a completed swipe it changes mainDrawIndex and calls setSelectInfo, which fills the main info
 * panel and the position indicator. The OK button is disabled once a selected non-monthly event's
 * end date has passed server time.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using PRIROVEL.CharaDetail;
using PRIROVEL.Engine;
using System;

public class PvpSelect : MonoBehaviour {
    
    public GameObject		rightArrow;				// 右矢印
	public GameObject		leftArrow;				// 左矢印
	public GameObject		TouchArea;				// タッチエリア
	public UnityEngine.UI.Button OkBtn;				// OKボタン枠

	public ComViewBannerPos	ComViewBannerPos;		// ポジション指定バナー
	public TouchImage TouchImageArea;               // タッチ可能範囲

	public UnityEngine.UI.Text Title;               // タイトル
        
    
    private ComWindowAnimation	startAnm;			// ウィンドウ開くアニメ

	private PvpMainInfo mainInfoScript;				// メイン情報

    private List<ScrollInfo>	scrollIcons;		// アイコンリスト

    private static int			mainDrawIndex = -1;	// 表示バナーのIndex（staticにして画面切り替え後に選択した項目が反映されるようにする）
	private int					battleIconMaxNum;	// スクロールに使用するバナーの数
    private int                 selectEventNo;      // 選択中の勝負場のイベント番号

    public int SelectEventNo { get { return selectEventNo; } }
    
	private IList<PvpInfo>		pvpInfo;			// 選択画面表示時の勝負場モード情報

    private TouchHandler	m_touch;				// タッチ処理

	private bool			isTouching = false;
	/// <summary>
	/// Two slots: drawList[drawListIndex] is the banner in view and drawList[1 - drawListIndex] the
	/// neighbour brought in during a drag; a finished swipe flips drawListIndex rather than moving
	/// objects between slots.
	/// </summary>
	private GameObject[]	drawList;				// 表示リスト
	private int				drawListIndex;			// 現在の表示中のアイコン
	/// <summary>
	/// Set only when a touch begins, so in touchFunc the difference to it is the total drag
	/// distance since the press, not a per-frame delta.
	/// </summary>
	private float			m_oldTouchPosX;			// ひとつ前のタッチ座標

	private static bool isFirstOpen = false;		// 戻ってきたときに暗幕演出を行わない
    /// <summary>
    /// Set from outside before the screen is enabled; OnEnable reads and clears it, so it affects
    /// one enable only.
    /// </summary>
    public static bool IsFirstOpen { set { isFirstOpen = value; } }
    
    //PvpRankingから帰還したときの処理のため保存
    public struct PvpInfo {
        public int eventNo ;
        public int type;
        public int rankingEmissionNo ;	// ランキング報酬, イベントNO
        public int grade ;
        public int score ;
        public int next ;
        public int rewardItem ;			// 特別報酬チケット
        public int rewardItemNum ;
    }
    
    // スクロール情報
    struct ScrollInfo {
        public GameObject obj ;
        public PvpEventBattleSelectIcon battleIcon ;
    }
    
    /// <summary>
    /// Cached end date of the selected event banner; Update compares it with server time each frame
    /// so OK turns off if the event ends while the screen is open.
    /// </summary>
    private DateTime chkEndDateTime;    // OK有効・無効の判定時間記憶用
    // ----------------------------------------------
    // 起動
    // ----------------------------------------------
    public void Awake() {

		// ウィンドウを開く
		this.startAnm = GetComponent<ComWindowAnimation>();

        scrollIcons = new List<ScrollInfo>();

		drawList = new GameObject[2];

		// メイン情報・敵情報
		var info = gameObject.transform.Find("ImageBgMask/BgBase2/BgBase1/ImageFrame/MainInfoBase").gameObject;
		if( info ) {
            mainInfoScript = info.GetComponent<PvpMainInfo>();
        }

		// レア度で表示させるためオフに
		if( this.rightArrow ) {
			this.rightArrow.SetActive( false );
		}
		if( this.leftArrow ) {
			this.leftArrow.SetActive( false );
		}
		if( this.Title ) {
			this.Title.text = LocalizedString.Get( "pvpTitleSelect" );
		}
	}

	// ----------------------------------------------
	// 開始
	public void Start() {
		var obj = gameObject.transform.Find("HeaderBase/MarqueeBase/Marquee").gameObject;
		if( obj ) {
			obj.GetComponent<Marquee>().SetTexts(MarqueeUtil.GetMarqueeTextList(MarqeePageDefine.Pvp_Top));
		}
		
    }
    
    // ----------------------------------------------
    // パラメータ設定
	// ----------------------------------------------
	public void SetParam( List<PvpInfo> _pvpInfo ) {	
		pvpInfo = _pvpInfo;

        battleIconMaxNum = pvpInfo.Count;

		// A stored index is reused only while it still fits the new list; otherwise the second
		// entry is preferred when there are at least two, e.g. count 3 gives 1 and count 1 gives
		// 0.
		if( (mainDrawIndex == -1 ) || ( mainDrawIndex >= battleIconMaxNum )) {
			if( battleIconMaxNum > 1 ) {
				mainDrawIndex = 1;
			} else {
				mainDrawIndex = 0;
			}
		}
		if( this.ComViewBannerPos ) {
			this.ComViewBannerPos.SetMaxCnt( battleIconMaxNum );
		}

		// バナーが複数あれば矢印を表示
		if( _pvpInfo.Count > 1 ) {
			if( this.rightArrow ) {
				this.rightArrow.SetActive( true );
			}
			if( this.leftArrow ) {
				this.leftArrow.SetActive( true );
			}
		}

		// Can run before the icons exist because it only reads pvpInfo and mainDrawIndex.
		setSelectInfo();

		// スクロールエリア
        foreach (var _value in _pvpInfo)
        {
            var _scrollInfoItem = (GameObject)Instantiate(ResourceManager.Instance.Load("PvpSpBattleSelectIcon", typeof(GameObject), "PvpTop") as GameObject);

            if (!_scrollInfoItem)
			{
				continue;
			}

            // Each icon starts at the TouchArea origin; only those placed in drawList are active
            // and later moved by touchFunc.
            _scrollInfoItem.transform.SetParent(TouchArea.transform);
			_scrollInfoItem.GetComponent<RectTransform>().localPosition = new Vector3( 0, 0, 0 );

			ScrollInfo _scrollInfo;
			_scrollInfo.obj = _scrollInfoItem;
            _scrollInfo.battleIcon = _scrollInfoItem.GetComponent<PvpEventBattleSelectIcon>();
            
            
            // Event number 1 takes the monthly setup without arguments; any other number passes
            // its event number to the icon.
            if ( _value.eventNo == 1)
            {
                // 月間
                _scrollInfo.battleIcon.SetParam();
            }
            else
            {
                // イベント
                _scrollInfo.battleIcon.SetParamEvent(_value.eventNo);
            }

            // scrollIcons is read by the same index as pvpInfo when touchFunc maps a wrapped index
            // to a banner object.
            scrollIcons.Add(_scrollInfo);

            // 表示しているアイテムのIndexと生成したアイテムのIndexが同じならリストに格納しアクティブにする
            if( pvpInfo[ mainDrawIndex ].eventNo == _value.eventNo ) {
                drawList[drawListIndex] = _scrollInfo.obj;
				drawList[drawListIndex].SetActive(true);
			} else {
                _scrollInfo.obj.SetActive(false);
			}
		}		

		// OKボタン　スクロールが発生するのでOK押下時はwakeで行う
		// ここでは有効化に差し支えるオブジェクトを初期化する
		if( OkBtn ) {
			// OK is enabled first and switched off only for a non-monthly entry whose icon end
			// date is not after server time; the same check repeats after each swipe in touchFunc.
			OkBtn.interactable = true;
			if( selectEventNo == 1 ) {
				// 月間
			} else {
				// イベント
				if( drawList[drawListIndex] ) {
					PvpEventBattleSelectIcon chkScript = drawList[drawListIndex].GetComponent<PvpEventBattleSelectIcon>();
					if( chkScript ) {
						chkEndDateTime = chkScript.EndDate;
						if( chkEndDateTime <= ServerTime.GetDateTime ) {
							OkBtn.interactable = false;
						}
					}
				}
			}
		}
		
		// バナーの数が1個以下ならスクロールはできない
		if( pvpInfo.Count <= 1 ) {
			// With zero or one entry no TouchHandler is created, so m_touch stays null and Update
			// skips touch handling.
			return;
		}

		// タッチ処理設定
		m_touch = new TouchHandler();
		m_touch.Init();
		var rect = new Rect (0, 0, Screen.width, Screen.height);
		// The rect covers the whole screen; whether a press starts a drag is decided in touchFunc
		// through TouchImageArea.
		m_touch.AddRect(ref rect, touchFunc );
	}

    // ----------------------------------------------
    // 有効
    // ----------------------------------------------
    private void OnEnable() {
		
		// When returning from a result screen, the covering wipe is opened instead of playing the
		// window animation, and the flag is cleared so the next enable animates normally.
		if( isFirstOpen ) {
			isFirstOpen = false;
			var goCrowsFromResult = GameObject.Find( "crowsFromResult");
			if( goCrowsFromResult != null ) {
				CrowsWipe crows = goCrowsFromResult.GetComponent<CrowsWipe>();
				if( crows != null ) {
					crows.SetAutoDestroy( true );
					crows.Open();
				}
			}
			var goTipsFromPvpResult = GameObject.Find( "TipsFromPvpResult");
			var goCrows = GameObject.Find( "crows");
			if( ( goTipsFromPvpResult != null ) && ( goCrows != null )) {
				Tips tips = goTipsFromPvpResult.GetComponent<Tips>();
				CrowsWipe crows = goCrows.GetComponent<CrowsWipe>();
				tips.Finish( false );
				LoadIndicator.Instance.Hide( false );
				// The tips object and the wipe are kept until the wipe reports step 3 or later,
				// then WaitTipsCrowsOpen destroys both.
				StartCoroutine( WaitTipsCrowsOpen( tips, crows ));
			}

		} else {

	        
	        // ウィンドウ開くアニメ
	        if( startAnm ) {
	            startAnm.StartInAnimation();
	        }
		}
    }
    
    // Tips処理待ち
	private IEnumerator WaitTipsCrowsOpen( Tips tips, CrowsWipe crows ) {

		// Polls at each frame end until the wipe's step reaches 3, so the check after the loop
		// then holds as well.
		while( crows.GetStep() < 3 ) {
			yield return new WaitForEndOfFrame();
		}
		if( crows.GetStep() >= 3 ) {
			GameObject.Destroy( crows.gameObject );
			GameObject.Destroy( tips.gameObject );
		}
		
	}
    
    public void Update() {
		// Handles expiry while the screen stays open; once disabled here, OK is re-enabled only by
		// SetParam or a completed swipe.
		if( OkBtn ) {
			if( OkBtn.interactable ) {
				if( selectEventNo != 1 ) {
					if( chkEndDateTime <= ServerTime.GetDateTime ) {
						OkBtn.interactable = false;
					}
				}
			}
		}
		// Touch input, and with it banner dragging and settling, is paused while the tutorial's
		// first explanation is active.
		if( !SingletonBehaviour<Tutorial>.Instance.IsFirstExplain() ) {
		    if (m_touch != null)
				m_touch.Update();
		}
	}

    // ----------------------------------------------
    // タッチコールバック
	// ----------------------------------------------
	private void touchFunc( TouchInfo _info ) {	
		
		// pos is a copy of the current banner's position; the code below edits it and writes it
		// back only where needed.
		var pos = drawList[drawListIndex].GetComponent<RectTransform>().anchoredPosition;

		bool subDrawFlag = false;
		// Banner pitch: the neighbour sits this far from the current banner, and a swipe completes
		// when the current one has travelled this far.
		float width = 520.0f;
		
		if(isTouching) {
			// A release, a cancel or an open alert ends the drag, and the settle block below takes
			// over in the same call.
			if( ( _info.TouchType == TouchEventType.None ) ||
			    ( _info.TouchType == TouchEventType.Ended ) ||
			    ( _info.TouchType == TouchEventType.Canceled ) ||
				CommonAlert.CheckEnable()) {
				isTouching = false;
			} else if( _info.TouchType == TouchEventType.Moved ||
					   _info.TouchType == TouchEventType.Stationary ) {
				float touchPosX = _info.DevicePos.x;
				float vec = touchPosX - m_oldTouchPosX;

				// Past a 10-unit dead zone the drag direction picks the neighbour: dragging right
				// shows the previous entry and dragging left the next, with wraparound, e.g. 3
				// entries at index 0 give (0+3-1)%3 = 2 to the right and 1 to the left. The old
				// neighbour is hidden first so only two banners stay active.
				if( vec > 10.0f || vec < -10.0f ) {
					if( vec > 10 ) {
						if( drawList[1 - drawListIndex] ) {
							drawList[1 - drawListIndex].SetActive(false);
						}
						var ind = ( mainDrawIndex + pvpInfo.Count - 1 ) % pvpInfo.Count;
						drawList[1 - drawListIndex] = scrollIcons[ind].obj;
						drawList[1 - drawListIndex].SetActive(true);
	
					} else if( vec < -10 ) {
						if( drawList[1 - drawListIndex] ) {
							drawList[1 - drawListIndex].SetActive(false);
						}
						var ind = ( mainDrawIndex + pvpInfo.Count + 1 ) % pvpInfo.Count;
						drawList[1 - drawListIndex] = scrollIcons[ind].obj;
						drawList[1 - drawListIndex].SetActive(true);
					}
				}
				// The banner follows the finger while the total drag stays under one width; beyond
				// that it keeps its last position.
				if( Mathf.Abs( vec ) < width ) {
					pos.x = vec;
					drawList[drawListIndex].GetComponent<RectTransform>().anchoredPosition = pos;
					subDrawFlag = true;
				}
			}
		} else {
			// A drag starts only on a Began touch inside TouchImageArea.
			if(TouchImageArea && TouchImageArea.CheackTouch( _info, TouchEventType.Began) ) {
				m_oldTouchPosX = _info.DevicePos.x;
				isTouching = true;
			}
		}

		if( !isTouching ) {
			// Settling uses a quarter width (130) as the threshold: released within 130 of the
			// centre, the banner slides back to 0; beyond it, the banner slides on toward one full
			// width and the selection moves on arrival. The speed is 2000 units per second, about
			// 33 per call at 60 fps.
			float middleOverlape = width / 4;
			if( pos.x != 0 ) {
				bool flag = false;
				// 右
				if( pos.x >0 && pos.x <= middleOverlape ) {
					pos.x -= Time.deltaTime * 2000;
					if( pos.x < 0 ) {
						pos.x = 0;
					}
				} else if( pos.x >= -middleOverlape && pos.x < 0 ) {
					pos.x += Time.deltaTime * 2000;
					if( pos.x > 0 ) {
						pos.x = 0;
					}
				} else if( pos.x > middleOverlape ) {
					pos.x += Time.deltaTime * 2000;
					if( pos.x >= width ) {
						pos.x = width;
						flag = true;
						// Sliding right brings in the previous entry, matching the neighbour
						// chosen during the drag.
						mainDrawIndex = ( mainDrawIndex + pvpInfo.Count - 1 ) % pvpInfo.Count;
					}
				} else if( pos.x < -middleOverlape ) {
						pos.x -= Time.deltaTime * 2000;
						if( pos.x <= -width ) {
							pos.x = width;
							flag = true;
							mainDrawIndex = ( mainDrawIndex + pvpInfo.Count + 1 ) % pvpInfo.Count;
						}
				}
				// The neighbour slot already holds the newly selected banner, so flipping
				// drawListIndex makes it current. Selection info, OK state and the indicator are
				// then refreshed, and the early return skips neighbour placement for this call.
				if( flag ) {
					drawListIndex = 1 - drawListIndex;
					
					setSelectInfo();
					if( OkBtn ) {
						OkBtn.interactable = true;
						if( selectEventNo == 1 ) {
							// 月間
						} else {
							// イベント
							if( drawList[drawListIndex] ) {
								PvpEventBattleSelectIcon chkScript = drawList[drawListIndex].GetComponent<PvpEventBattleSelectIcon>();
								if( chkScript ) {
									chkEndDateTime = chkScript.EndDate;
									if( chkEndDateTime <= ServerTime.GetDateTime ) {
										OkBtn.interactable = false;
									}
								}
							}
						}
					}

					if( this.ComViewBannerPos ) {
						this.ComViewBannerPos.SetIconPos( mainDrawIndex + 1 );
					}

					return;
				} else {			
					drawList[drawListIndex].GetComponent<RectTransform>().anchoredPosition = pos;
					subDrawFlag = true;
				}
			}
		}

		// The neighbour stays one width away on the side being revealed, e.g. pos.x = 200 puts it
		// at -320 and pos.x = -200 puts it at 320.
		if( subDrawFlag ) {
			if( drawList[1 - drawListIndex] ) {
				if( pos.x > 0 ) {
					var subPos = drawList[1 - drawListIndex].GetComponent<RectTransform>().anchoredPosition;
					subPos.x = pos.x - width;
					drawList[1 - drawListIndex].GetComponent<RectTransform>().anchoredPosition = subPos;
				} else if( pos.x <= 0 ) {
					var subPos = drawList[1 - drawListIndex].GetComponent<RectTransform>().anchoredPosition;
					subPos.x = pos.x + width;
					drawList[1 - drawListIndex].GetComponent<RectTransform>().anchoredPosition = subPos;
				}
			}
		}
	}

	// 選択箇所を最新に更新
	private void setSelectInfo() {

		// Skips the panel update for an index past the list; the position indicator below is
		// updated either way.
		if( mainDrawIndex < pvpInfo.Count ) {
			selectEventNo = pvpInfo[mainDrawIndex].eventNo;
			int currentRank = 0;
			int nextRank = 0;
			var detail = Master.Instance.FindEntity<PvpAsyncEntity>().Find(selectEventNo);
			if( detail != null ) {
				var emlist = Master.Instance.FindEntity<PvpAsyncEmissionEntity>().FindCollection("emissionGroupNo == " + detail.EmissionGroupNo );
				if( emlist != null ) {
					// Walks the emission thresholds of the event's group: the first Point above
					// the score becomes nextRank and stops the walk, and each Point the score
					// meets before that becomes currentRank. Both stay 0 if the lookups return
					// nothing.
					foreach( var em in emlist ) {
						if( pvpInfo[ mainDrawIndex ].score < em.Point ) {
							nextRank = (int)em.Point;
							break;

						} else {
							currentRank = (int)em.Point;
						}
					}
				}
			}

			int diffPoint = nextRank - currentRank;
			float gaugeRate = 0.0f;
			if(diffPoint != 0 ) {
				// The gauge is the share of the current-to-next span already covered, with next as
				// the points still needed, e.g. current 100, next 200 and next field 30 give
				// (100-30)/100 = 0.7. A zero span leaves it at 0 instead of dividing.
				gaugeRate = (float)( diffPoint - pvpInfo[ mainDrawIndex ].next ) / (float)diffPoint;
			}

			if( mainInfoScript ) {
				// The same values go to the panel either way; only the setter differs, chosen by
				// event number 1.
				if( selectEventNo == 1 ) {
					// 月間
			        mainInfoScript.SetParamMonthly( pvpInfo[ mainDrawIndex ].grade,
			                           pvpInfo[ mainDrawIndex ].score,
			                           pvpInfo[ mainDrawIndex ].next,
			                           gaugeRate,
			                           pvpInfo[ mainDrawIndex ].rewardItem,
			                           pvpInfo[ mainDrawIndex ].rewardItemNum );
				} else {
					// イベント
			        mainInfoScript.SetParamEvent( pvpInfo[ mainDrawIndex ].grade,
			                           pvpInfo[ mainDrawIndex ].score,
			                           pvpInfo[ mainDrawIndex ].next,
			                           gaugeRate,
			                           pvpInfo[ mainDrawIndex ].rewardItem,
			                           pvpInfo[ mainDrawIndex ].rewardItemNum );
				}
			}
		}
        
        if( this.ComViewBannerPos ) {
            // The indicator is 1-based while mainDrawIndex is 0-based.
            this.ComViewBannerPos.SetIconPos( mainDrawIndex + 1 );
        }
    }

}
