using UnityEngine;

/// <summary>
/// UI を描くカメラ（シーン上の "UICamera"）。
/// </summary>
public static class UICamera
{
	/// <summary>
	/// UI カメラを初期の状態に戻す。
	/// </summary>
	public static void Init()
	{
		GameObject obj = GameObject.Find("UICamera");
		if (obj == null)
		{
			return;
		}
		Camera camera = obj.GetComponent<Camera>();
		if (camera == null)
		{
			return;
		}
		camera.rect = new Rect(0, 0, 1, 1);
		camera.depth = 10;
		camera.clearFlags = CameraClearFlags.SolidColor;
	}

	/// <summary>
	/// 端末のステータスバーの高さ（UI 座標）。画面いっぱいに描くので 0。
	/// </summary>
	public static float GetStatusBarSize()
	{
		return 0f;
	}
}
