using PRIROVEL.Engine;

/// <summary>
/// MapTouchAgent が毎フレーム呼ぶスクロール状態の通知.
/// </summary>
public delegate void ScrollUpdateFunction(bool _isScroll, TouchInfo _touchInfo);
