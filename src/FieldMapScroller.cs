/*
 * Scrolls its own transform toward a requested local position, easing a little each LateUpdate.
 * Request clamps X and Z to the limits, keeps the current Y, and records whether clamping
 * happened. LateUpdate moves a fixed fraction of the remaining distance each frame and snaps to
 * the target once it is within 0.5.
 */
using UnityEngine;

/// <summary>
/// マップモデルのルートを動かしてスクロールするクラス.
/// Request で目的の位置と1フレームに近づく割合を受け、範囲(Xmin～Xmax, Zmin～Zmax)内で動かす.
/// </summary>
public class FieldMapScroller : MonoBehaviour
{
	/// <summary>
	/// 止まったとみなす距離.
	/// </summary>
	private const float EndDistance = 0.5f;

	public int Xmin = 0;
	public int Xmax = 0;
	public int Zmin = 0;
	public int Zmax = 0;

	private Vector3 targetPosition = Vector3.zero;
	private float rate = 1f;
	private bool isRequest = false;
	private bool hitLimit = false;

	/// <summary>
	/// 最後のリクエストが範囲の端で止められたか.
	/// </summary>
	public bool HitLimit
	{
		get { return this.hitLimit; }
	}

	/// <summary>
	/// スクロールリクエスト. _rate は1フレームに残りの距離のどれだけ進むか(1 ですぐに着く).
	/// </summary>
	public void Request(Vector3 _position, float _rate)
	{
		Vector3 position = _position;
		position.y = this.transform.localPosition.y;

		this.hitLimit = false;
		// The checks run in order, so if Xmin is above Xmax the result is Xmax. The same applies
		// to Z.
		if (position.x < this.Xmin) { position.x = this.Xmin; this.hitLimit = true; }
		if (position.x > this.Xmax) { position.x = this.Xmax; this.hitLimit = true; }
		if (position.z < this.Zmin) { position.z = this.Zmin; this.hitLimit = true; }
		if (position.z > this.Zmax) { position.z = this.Zmax; this.hitLimit = true; }

		this.targetPosition = position;
		// Clamped to 0 to 1. Because the rate is applied per frame, scroll speed depends on frame
		// rate.
		this.rate = Mathf.Clamp01(_rate);
		this.isRequest = true;
	}

	/// <summary>
	/// スクロールが終わったか.
	/// </summary>
	public bool IsEnd()
	{
		return !this.isRequest;
	}

	private void LateUpdate()
	{
		if (!this.isRequest)
		{
			return;
		}

		Vector3 now = this.transform.localPosition;
		// For example, rate 0.5 and 8 units away leaves 4, then 2, then 1, then 0.5, which is at
		// EndDistance and snaps on the fourth frame.
		Vector3 next = now + this.rate * (this.targetPosition - now);
		if ((this.targetPosition - next).magnitude <= EndDistance)
		{
			next = this.targetPosition;
			this.isRequest = false;
		}
		this.transform.localPosition = next;
	}
}
