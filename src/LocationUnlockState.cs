/// <summary>
/// 拠点の解放状態.
/// </summary>
public enum LocationUnlockState
{
	Default,	// 解放済み
	Lock,		// 未解放
	New,		// 新しく解放された
	Next,		// 次に向かう拠点
}
