/*
 * Holds the UI references for one gift entry. Awake fetches the title, info, deadline, item number
 * and item count texts and the receive button from fixed child paths, while GiftNo, ItemNo and
 * ItemCnt are left for other code to fill.
 */
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;
using UnityEngine.EventSystems;

public class GiftBase : MonoBehaviour{
  ///////////////////////
  //ギフト

  //タイトル
  public Text TitleText;

  //情報
  public Text InfoText;

  //受取期限
  public Text LimitText;

  //アイテムNo
  public Text ItemNoText;

  //アイテム数
  public Text ItemCntText;
  
  //ボタン
  public Button ReceiveButton;

  //管理No
  public int GiftNo;
  public int ItemNo;
  public int ItemCnt;

	public void Awake(){
    // If a child path is missing, FindChild returns null and the GetComponent call on it throws.
    TitleText = transform.FindChild ("Title/Text").GetComponent<Text> ();
    InfoText = transform.FindChild ("Info/Text").GetComponent<Text> ();
    LimitText = transform.FindChild ("Limit").GetComponent<Text> ();

    ItemCntText = transform.FindChild ("Item/Cnt").GetComponent<Text> ();
    ItemNoText = transform.FindChild ("Item/ItemNo").GetComponent<Text> ();

    ReceiveButton = transform.FindChild ("Receive").GetComponent<Button> ();
  }
}
