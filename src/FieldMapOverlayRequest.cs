/// <summary>
/// マップオーバーレイ(エリア)の移動リクエスト. MapOverlayController.Move に渡す.
/// </summary>
public class FieldMapOverlayRequest
{
	public string sceneName = string.Empty;								// 開くオーバーレイのシーン名
	public FieldMapLoadType loadType = FieldMapLoadType.Default;		// 読み込み方
	public int areaNo = 0;												// エリア番号
	public int locationNo = 0;											// 到着する拠点
	public int questNo = 0;												// 到着後に開くクエスト
	public FieldMapCharaBase.MoveEndDelegate arriveFunc = null;			// 到着時に呼ぶ
	public object assignData = null;									// 呼び出し側のデータ
}
