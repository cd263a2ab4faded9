/// <summary>
/// Sound labels of the common popup buttons (the same labels Alert plays: 282 yes, 283 no).
/// </summary>
public enum SE_LIST
{
	DECIDE = 282,	// 決定
	CANCEL = 283,	// キャンセル
}
