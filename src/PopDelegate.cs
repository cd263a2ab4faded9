/// <summary>
/// ポップアイコンが押されたときの通知.
/// </summary>
public delegate void PopDelegate();
