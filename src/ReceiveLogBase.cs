using UnityEngine;
using UnityEngine.UI;

public class ReceiveLogBase : MonoBehaviour{
  ///////////////////////
  //受取履歴

  //タイトル
  public Text TitleText;

  //情報
  public Text InfoText;

  //受取日時
  public Text LimitText;

  //アイテムNo
  public Text ItemNoText;

  //アイテム数
  public Text ItemCntText;

  //管理No
  public int GiftNo;

	/// <summary>
	/// Same layout as GiftBase, without the receive button.
	/// </summary>
	public void Awake(){
    TitleText = transform.FindChild ("Title/Text").GetComponent<Text> ();
    InfoText = transform.FindChild ("Info/Text").GetComponent<Text> ();
    LimitText = transform.FindChild ("Limit").GetComponent<Text> ();

    ItemCntText = transform.FindChild ("Item/Cnt").GetComponent<Text> ();
    ItemNoText = transform.FindChild ("Item/ItemNo").GetComponent<Text> ();
  }
}
