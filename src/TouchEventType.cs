/// <summary>
/// タッチの状態。
/// </summary>
public enum TouchEventType
{
	None,			// 触れていない
	Began,			// 触れた
	Moved,			// 動いた
	Stationary,		// 触れたまま止まっている
	Ended,			// 離れた
	Canceled,		// システムに取り消された
	Cancel,			// 矩形の外へ出た
	Up,				// 離れた（矩形の外で）
	Multiple		// 複数の指で触れている
}
