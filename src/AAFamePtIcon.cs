using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// エリアボーナス画面の名声ポイント表示 (points left now / the area's maximum)
/// </summary>
public class AAFamePtIcon : MonoBehaviour
{
	public enum FamePtType
	{
		NOW,	// 現在(残り)
		MYMAX,	// 最大
	}

	public Text NowText;
	public Text MyMaxText;

	public void SetFamePt(uint _famePt, FamePtType _type)
	{
		Text target = (_type == FamePtType.NOW) ? this.NowText : this.MyMaxText;
		if (target == null) {
			return;
		}
		target.text = _famePt.ToString();
	}
}
