/*
 * Shows one team slot. A CharaFrame instance created once under this object displays the character
 * with the given serial, and a long press on it opens that character's detail dialog; a serial of
 * 0 or less shows a placeholder image instead. SetParam may run before Awake because both go
 * through the guarded awake, and OnDestroy removes the created frame.
 */
using UnityEngine;

using PRIROVEL.CharaDetail;
using PRIROVEL.Engine;


public class PvpSetFrame : MonoBehaviour {

	public GameObject BatsuObj;						// 灰色時の❌表示
    
    private GameObject	charaFrameObj;			// キャラクターフレーム

	private bool isAwake = false;

    
    //// ----------------------------------------------
    //// 初期化
    //// ----------------------------------------------
    public void Awake() {

		awake();
	}

	/// <summary>
	/// isAwake makes sure the frame prefab is instantiated only once, whichever of Awake or
	/// SetParam comes first.
	/// </summary>
	private void awake() {
		if( isAwake ) {
			return;
		}
		
        charaFrameObj = (GameObject)Instantiate(ResourceManager.Instance.Load("CharaFrame", typeof(GameObject), "PvpTop") as GameObject);
        charaFrameObj.transform.SetParent(gameObject.transform);
        charaFrameObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero ;
		isAwake = true;

		if( BatsuObj ) {
			BatsuObj.SetActive( false );
		}
    }

	public void OnDestroy() {
		if( charaFrameObj ) {
			Destroy( charaFrameObj );
		}
	}

    //// ----------------------------------------------
    //// パラメータ設定
    //// ----------------------------------------------
    public void SetParam( int teamNo, int index, long serial, int gray = 0 ) {
		
		awake();

		if( charaFrameObj == null ) {
			return;
		}
		
		if( serial > 0 ) {
	        // Identifier passed to the frame, e.g. team 2 and serial 345 give "M.2.345".
	        string nr = "M." + teamNo.ToString() + "." + serial.ToString();
	        
			charaFrameObj.SetActive(true);
	        CharaFrame cFrame = charaFrameObj.GetComponent<CharaFrame>();
	        cFrame.SetParam( index, serial, nr, 0, "CharaFrame" );
            
			// 長押し設定
			cFrame.onLongPress.RemoveAllListeners();
			cFrame.onLongPress.AddListener( () => { openCharaDetail( serial ); });
	        cFrame.EnableLongPress(true);
            
			var noneEmpty_Image = gameObject.transform.FindChild( "Image").gameObject;
			noneEmpty_Image.SetActive( false );

			if( BatsuObj ) {
				if( gray == 1 ) {
					BatsuObj.SetActive( true );
		            // Moving the mark to the last sibling draws it over the character frame.
		            BatsuObj.transform.SetAsLastSibling();
				} else {
					BatsuObj.SetActive( false );
				}
			}

		} else {
			charaFrameObj.SetActive(false);
			var noneEmpty_Image = gameObject.transform.FindChild( "Image").gameObject;
			noneEmpty_Image.SetActive( true );

			if( BatsuObj ) {
				BatsuObj.SetActive( false );
			}
		}
		
	}

    //// ----------------------------------------------
    //// キャラ詳細を開く
    //// ----------------------------------------------
    private void openCharaDetail( long serial ) {

		PRIROVEL.CharaDetail.CharaDetail.OpenDialog( serial, false, false, true, null, true );
        
	}
    //// ----------------------------------------------
    //// 長押し有効/無効
    //// ----------------------------------------------
	public void EnableLongPress( bool state ) {
        
		// Does nothing until the frame exists, or when the frame has no CharaFrame component.
		if( charaFrameObj == null ) {
			return;
		}
        
		CharaFrame cFrame = charaFrameObj.GetComponent<CharaFrame>();

		if( cFrame == null ) {
			return;
		}
        
		cFrame.EnableLongPress(state);
	}
}
