/*
 * Fills one rival entry on the PvP screen from a dictionary of server fields. A CharaFrame built
 * once under the FrameImage child shows the rival's card, and setCharaStatus writes the text
 * labels. When the entry can be picked, its Button stores the rival's friend code on the PvpTop
 * screen and asks that screen to change scene. The PvpTop reference is found by object name on
 * first use and shared by all instances through a static field. ResetFace reapplies the card
 * picture from the item number, index and level that SetParam saved.
 */
using UnityEngine;
using UnityEngine.UI;

using System.Collections.Generic;

using PRIROVEL.Engine;
 
public class PvpSetRivalIcon : MonoBehaviour {
    public Text TitleTxt;
    public Text RankTxt;
    public Text CharaNameTxt;
    public Text CommentTxt;
    public Text GradeText;
    public Text GradeNumTxt;
    public Text GetStarTxt;

	/// <summary>
	/// Static, so one lookup serves every icon; it stays null if no object named "PvpTop(Clone)"
	/// exists, which also leaves the button without a listener.
	/// </summary>
	private static PvpTop PvpTopScript = null;
    
    private GameObject	charaFrameObj;			// キャラクターフレーム
	private bool isAwake = false;

	/// <summary>
	/// Saved by SetParam so ResetFace can rebuild the card picture without the data dictionary.
	/// </summary>
	private int itemNo = 0;
	private int index = 0;
	private int cardLevel = 1;

    //// ----------------------------------------------
    //// 初期化
    //// ----------------------------------------------
    public void Awake() {
		awake();

    }
	/// <summary>
	/// isAwake makes sure the CharaFrame is instantiated only once, whether Awake or SetParam runs
	/// first.
	/// </summary>
	private void awake() {
		if( isAwake ) {
			return;
		}
        
        if( GradeText ) {
            GradeText.text = LocalizedString.Get( "pvpGrade" );
        }
	
        var frame = gameObject.transform.Find("FrameImage").gameObject;
        
        charaFrameObj = (GameObject)Instantiate (ResourceManager.Instance.Load ("CharaFrame", typeof(GameObject), "CharaFrame") as GameObject);
		charaFrameObj.transform.SetParent(frame.transform);
        charaFrameObj.GetComponent<RectTransform>().anchoredPosition = Vector2.zero ;
		isAwake = true;

	}

    //// ----------------------------------------------
    //// パラメータ設定
    //// ----------------------------------------------
    public void SetParam(Dictionary<string, object> data, int index, bool isDecide = true) {
		if( !PvpTopScript ) {
			var topScriptObj = GameObject.Find( "PvpTop(Clone)");
			if( topScriptObj ) {
				PvpTopScript = topScriptObj.GetComponent<PvpTop>();
			}
		}
		awake();
		int gradeNo = JsonUtil.getIntValue(data, "gradeNo");
        int starPt = JsonUtil.getIntValue(data, "starPt");
        int getBonus = JsonUtil.getIntValue(data, "getBonus");
        int getPoint = JsonUtil.getIntValue(data, "getPoint");
        string playerName = JsonUtil.getStringValue(data, "playerName");
        string comment = JsonUtil.getStringValue(data, "comment");
        int level = JsonUtil.getIntValue(data, "level");
        int titleNo = JsonUtil.getIntValue(data, "titleNo");
        string friendCode = JsonUtil.getStringValue(data, "friendCode");
        itemNo = JsonUtil.getIntValue(data, "itemNo");
        cardLevel = JsonUtil.getIntValue(data, "cardLevel");
        
		this.index = index;

		// The frame shows the card's thumbnail (image base name plus "_th") at the rival's card
		// level; an unknown item number hides the frame.
		if( charaFrameObj ) {
			CardDetail cardDetail = Master.Instance.FindEntity<CardEntity>().Find(itemNo);
			CharaFrame chara = charaFrameObj.GetComponent<CharaFrame>();
			if( chara && cardDetail != null ) {
	            chara.SetParam( index, cardDetail.ImageBaseName+"_th", cardDetail.ForceNo, cardDetail.RareNo, "imageData.",0,"CharaFrame",0);
				chara.SetPvpRivalStatus( cardLevel );
				charaFrameObj.SetActive(true);
			} else {
				charaFrameObj.SetActive(false);
			}
		}

		// getPoint is passed as the star count and getBonus as the bonus shown in the medal text.
		setCharaStatus( titleNo, level, playerName, comment, gradeNo, getPoint, getBonus );

        // 対戦場へ送るパラメータ設定
        if( isDecide && itemNo != 0 ) {
			var button = gameObject.transform.Find("Button").gameObject;
			if( button && PvpTopScript ) {
				button.GetComponent<Button>().onClick.AddListener(() => {

					PvpTopScript.RivalCode = friendCode;
					SoundManager.Play(275, -1, 100, false, false);
					PvpTopScript.ChangeSceneRivalDecide();
				});
			}
		}
	}
    //// ----------------------------------------------
    //// 表情リセット
    //// ----------------------------------------------
	public void ResetFace() {
		// Same card setup as in SetParam, but the frame's active state is left unchanged.
		if( charaFrameObj ) {
			CardDetail cardDetail = Master.Instance.FindEntity<CardEntity>().Find(itemNo);
			CharaFrame chara = charaFrameObj.GetComponent<CharaFrame>();
			if( chara && cardDetail != null ) {
	            chara.SetParam( index, cardDetail.ImageBaseName+"_th", cardDetail.ForceNo, cardDetail.RareNo, "imageData.",0,"CharaFrame",0);
				chara.SetPvpRivalStatus( cardLevel );
			}
		}
	}
    //// ----------------------------------------------
    //// キャラクターの情報を表示する
    //// ----------------------------------------------
    private void setCharaStatus(int titleNo, int level, string name, string comment, int grade, int starPt, int bonusNum) {
        var frame = gameObject.transform.Find("CharaStatus").gameObject;
        
        if( !frame ) {
            return;
        }
        
        if (TitleTxt) {
			Master _master = Master.Instance;
			if(_master) {
				TitleDetail _titleDetail = _master.FindEntity<TitleEntity>().Find(titleNo);
				if( _titleDetail != null ) {
					string _texto = string.Format(LocalizedString.Get("pvpStreetName"), _titleDetail.Name);
					TitleTxt.text = _texto;
				}
			}
		}
        if (RankTxt) {
            // The level is appended directly to the localized rank label.
            RankTxt.text = LocalizedString.Get( "pvpRank" ) + level;
        }
        if (CharaNameTxt) {
            CharaNameTxt.text = name;
        }
        if (CommentTxt) {
            CommentTxt.text = comment;
        }
        if (GradeNumTxt) {
            GradeNumTxt.text = grade.ToString();
        }
        if (GetStarTxt) {
			string texto = string.Empty;
			// With a bonus, the template takes both stars and bonus, e.g. starPt 12 and bonus 3
			// fill both placeholders; otherwise only the stars are filled.
			if( bonusNum > 0 ) {
				texto = string.Format( LocalizedString.Get( "pvpGetDecisiveBattleMedal" ), starPt, bonusNum );
			} else {
				texto = string.Format( LocalizedString.Get( "pvpGetDecisiveBattleMedalNoBonus" ), starPt );
			}
            GetStarTxt.text = texto;
        }
    }
}
