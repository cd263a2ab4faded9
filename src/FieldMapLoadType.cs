/// <summary>
/// フィールドマップのオーバーレイを開くときの読み込み方.
/// </summary>
public enum FieldMapLoadType
{
	Default,
}
