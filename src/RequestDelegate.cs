/// <summary>
/// リクエスト完了通知
/// </summary>
public delegate void RequestDelegate(PRIROVEL.Engine.RequestParameter p);
