/// <summary>
/// フィールドマップのキャラのアニメーション.
/// </summary>
public enum CharaAnimationType
{
	Wait,	// 待機
	Left,	// 左へ歩く
	Right,	// 右へ歩く
}
