/*
 * Base for field map objects that take touches. It tests a ground-plane touch point against the
 * root position, either as a circle of radius 60 or as a billboard rectangle extending from the
 * root toward +Z. Init resets the touch flags and type. Tap and TouchEvent are empty hooks for
 * subclasses.
 */
using UnityEngine;
using PRIROVEL.Engine;

/// <summary>
/// MapTouchAgent に登録してタッチを受けるフィールドマップオブジェクト.
/// タッチ位置は地面(平面)の座標で渡される.
/// </summary>
public class FieldMapTouchObject : FieldMapObjectBase
{
	/// <summary>
	/// Sphere 判定の半径.
	/// </summary>
	private const float TouchRadius = 60f;

	/// <summary>
	/// タッチを受け付けるか(MapTouchAgent が表示範囲で毎フレーム切り替える).
	/// </summary>
	protected bool touchEnable = true;
	/// <summary>
	/// スクリプト側からのタッチ要求(MapTouchAgent が TouchEvent を呼ぶ).
	/// </summary>
	protected bool externalTouchFlg = false;
	/// <summary>
	/// Billboard 判定の幅と高さ.
	/// </summary>
	protected float rootObjectWidth = 0f;
	/// <summary>
	/// Subclasses set the width and height; only the Billboard test reads them.
	/// </summary>
	protected float rootObjectHeight = 0f;

	/// <summary>
	/// Sphere by default, and Init resets it to Sphere.
	/// </summary>
	private MapTouchType touchType = MapTouchType.Sphere;

	public bool TouchEnable
	{
		get { return this.touchEnable; }
		set { this.touchEnable = value; }
	}

	public bool ExternalTouchFlg
	{
		get { return this.externalTouchFlg; }
		set { this.externalTouchFlg = value; }
	}

	public MapTouchType TouchType
	{
		get { return this.touchType; }
		set { this.touchType = value; }
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	public override void Init(string _rootName, GameObject _parent)
	{
		base.Init(_rootName, _parent);

		this.touchEnable = true;
		this.externalTouchFlg = false;
		this.touchType = MapTouchType.Sphere;
	}

	/// <summary>
	/// 地面上のタッチ位置が当たっているか. 当たった時は根元からの距離を返す.
	/// </summary>
	public virtual bool CheckTouch(Camera _camera, Vector3 _touchPosition, ref float _distance)
	{
		// Inactive or finalised objects are never hit.
		if (this.rootObject == null || !this.rootObject.activeInHierarchy)
		{
			return false;
		}

		Vector3 rootPosition = this.rootObject.transform.position;
		// Height is ignored, so only X and Z are compared.
		float dx = _touchPosition.x - rootPosition.x;
		float dz = _touchPosition.z - rootPosition.z;

		if (this.touchType == MapTouchType.Billboard)
		{
			// 立てた板は奥(z+)へ倒れて地面に映るので、根元から高さ分までを板とする.
			if (Mathf.Abs(dx) > this.rootObjectWidth * 0.5f)
			{
				return false;
			}
			if (dz < 0f || dz > this.rootObjectHeight)
			{
				return false;
			}
			// Distance is measured to the middle of the rectangle. For example, height 100, dz 80
			// and dx 0 give centerZ 30 and distance 30.
			float centerZ = dz - this.rootObjectHeight * 0.5f;
			_distance = Mathf.Sqrt(dx * dx + centerZ * centerZ);
			return true;
		}

		// For example, dx 30 and dz 40 give 50, which is within 60 and counts as a hit.
		float distance = Mathf.Sqrt(dx * dx + dz * dz);
		if (distance > TouchRadius)
		{
			return false;
		}
		// On a miss, _distance is left unchanged.
		_distance = distance;
		return true;
	}

	/// <summary>
	/// 押されている間毎フレーム呼ばれる.
	/// </summary>
	public virtual void Tap()
	{
	}

	/// <summary>
	/// タッチされた時.
	/// </summary>
	public virtual void TouchEvent(TouchInfo _info)
	{
	}
}
