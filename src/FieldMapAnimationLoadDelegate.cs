/// <summary>
/// AnimationCreater の読み込み終了通知.
/// </summary>
public delegate void FieldMapAnimationLoadDelegate(FieldMapAnimationRequestInfo _info);
