/*
 * Moves a camera's local position and orthographic size between its starting pose and a target
 * pose, and lays a decaying horizontal shake on top. ZoomIn and Reset record the start and end
 * poses through startMove. Update advances the move timer and the shake, and apply interpolates
 * between the two poses. init captures the starting pose once, and every public method calls it,
 * so these methods work even before Awake.
 */
using UnityEngine;

/// <summary>
/// 戦闘などで使うゲームカメラ("GameCamera" に付く).
/// ZoomIn で指定の位置へ寄り、Reset で元に戻る. 動いている間 state が StateNone 以外になる.
/// AcceptForce(true) の間は、force 指定のない ZoomIn と揺れを受け付けない.
/// </summary>
public class GameCamera : MonoBehaviour
{
	/// <summary>
	/// カメラの状態.
	/// </summary>
	public enum State
	{
		StateNone,		// 止まっている
		StateZoomIn,	// 寄っている途中
		StateZoom,		// 寄った状態
		StateReset,		// 戻っている途中
	}

	/// <summary>
	/// 画面の基準の大きさ(768x1024).
	/// </summary>
	private const float BaseWidth = 768f;
	private const float BaseHeight = 1024f;

	public State state = State.StateNone;

	private Camera targetCamera = null;
	private bool isInit = false;
	private Vector3 basePosition = Vector3.zero;	// 元の位置
	private float baseSize = 1f;					// 元の大きさ(orthographicSize)
	private bool acceptForce = false;

	// 移動
	private Vector3 fromPosition;
	private Vector3 toPosition;
	private float fromSize;
	private float toSize;
	private float moveTime;
	private float moveTimer;

	// 揺れ
	private float shakeTime = 0f;
	private float shakeTimer = 0f;
	private float shakePower = 0f;
	private int shakeCount = 0;
	private Vector3 shakeOffset = Vector3.zero;

	private void init()
	{
		if (isInit)
		{
			return;
		}
		targetCamera = GetComponent<Camera>();
		basePosition = transform.localPosition;
		// With no Camera, or a size that is not positive, the base size falls back to half of
		// BaseHeight, which is 512.
		baseSize = (targetCamera != null && targetCamera.orthographicSize > 0f) ? targetCamera.orthographicSize : BaseHeight / 2f;
		fromPosition = toPosition = basePosition;
		fromSize = toSize = baseSize;
		isInit = true;
	}

	private void Awake()
	{
		init();
	}

	/// <summary>
	/// force 指定の動きだけを受け付けるか.
	/// </summary>
	public void AcceptForce(bool _flag)
	{
		acceptForce = _flag;
	}

	/// <summary>
	/// _center(画面中心からの位置)へ _scale 倍に寄る. _time 秒かける.
	/// </summary>
	public void ZoomIn(Vector2 _center, float _scale, float _time, bool _force)
	{
		init();
		if (acceptForce && !_force)
		{
			return;
		}
		if (_scale <= 0f)
		{
			_scale = 1f;
		}
		// The target size is the base size divided by the scale. With a base of 512 and _scale 2
		// the size becomes 256, so half as much is shown and the view is twice as close.
		startMove(basePosition + new Vector3(_center.x, _center.y, 0f), baseSize / _scale, _time);
		state = (moveTime > 0f) ? State.StateZoomIn : State.StateZoom;
	}

	/// <summary>
	/// 元の位置と大きさへ _time 秒かけて戻る.
	/// </summary>
	public void Reset(float _time)
	{
		init();
		shakeTimer = 0f;
		shakeOffset = Vector3.zero;
		startMove(basePosition, baseSize, _time);
		// A zero-time reset finishes at once, and apply is called here so the camera snaps back in
		// this call instead of waiting for Update.
		state = (moveTime > 0f) ? State.StateReset : State.StateNone;
		apply();
	}

	/// <summary>
	/// _time 秒の間、_power の幅で _count 回揺らす.
	/// </summary>
	public void SetShake(float _time, float _power, int _count)
	{
		init();
		if (acceptForce)
		{
			return;
		}
		shakeTime = _time;
		shakeTimer = _time;
		shakePower = _power;
		shakeCount = Mathf.Max(1, _count);
	}

	/// <summary>
	/// 基準画面(768x1024)の (x1,y1)-(x2,y2) の範囲に描く.
	/// </summary>
	public void SetViewport(int _x1, int _y1, int _x2, int _y2)
	{
		init();
		if (targetCamera == null)
		{
			return;
		}
		// Example: (0, 0, 768, 512) gives the rect (0, 0, 1, 0.5), which is the lower half of the
		// screen.
		targetCamera.rect = new Rect(_x1 / BaseWidth, _y1 / BaseHeight, (_x2 - _x1) / BaseWidth, (_y2 - _y1) / BaseHeight);
	}

	private void startMove(Vector3 _position, float _size, float _time)
	{
		// Subtracting the current shake offset starts the move from the unshaken pose, so the
		// shake is not baked into the path.
		fromPosition = transform.localPosition - shakeOffset;
		fromSize = (targetCamera != null) ? targetCamera.orthographicSize : toSize;
		toPosition = _position;
		toSize = _size;
		moveTime = Mathf.Max(0f, _time);
		moveTimer = 0f;
		if (moveTime <= 0f)
		{
			// With no time, the start equals the target, so apply lands on the target whatever the
			// rate is.
			fromPosition = toPosition;
			fromSize = toSize;
		}
	}

	private void apply()
	{
		float rate = (moveTime > 0f) ? Mathf.Clamp01(moveTimer / moveTime) : 1f;
		transform.localPosition = Vector3.Lerp(fromPosition, toPosition, rate) + shakeOffset;
		if (targetCamera != null)
		{
			targetCamera.orthographicSize = Mathf.Lerp(fromSize, toSize, rate);
		}
	}

	private void Update()
	{
		float deltaTime = Time.deltaTime;

		if (shakeTimer > 0f)
		{
			shakeTimer -= deltaTime;
			if (shakeTimer <= 0f)
			{
				shakeOffset = Vector3.zero;
			}
			else
			{
				// 決まった回数だけ左右に振れ、終わりに向けて小さくなる.
				float rate = 1f - shakeTimer / shakeTime;
				// Example: with count 3 and power 10, at rate 1/12 the sine is sin(π/2) = 1 and
				// the offset is 10 × 11/12 ≈ 9.2, along x only.
				float wave = Mathf.Sin(rate * shakeCount * 2f * Mathf.PI);
				shakeOffset = new Vector3(wave * shakePower * (1f - rate), 0f, 0f);
			}
		}

		if (state == State.StateZoomIn || state == State.StateReset)
		{
			moveTimer += deltaTime;
			if (moveTimer >= moveTime)
			{
				moveTimer = moveTime;
				state = (state == State.StateZoomIn) ? State.StateZoom : State.StateNone;
			}
		}
		apply();
	}
}
