/// <summary>
/// 描画の設定。
/// </summary>
public static class ToolSetting
{
	/// <summary>
	/// 描画レイヤー。
	/// </summary>
	public enum RenderLayer
	{
		GACHA_MODEL
	}
}
