/// <summary>
/// フィールドマップのタッチ判定の形.
/// </summary>
public enum MapTouchType
{
	Sphere,		// 根元からの距離で判定する(キャラ)
	Billboard,	// 立てた板の幅と高さで判定する(建物)
}
