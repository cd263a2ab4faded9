/*
 * Keeps the field map's cameras aimed. Setting EarthPosition or LookOffset moves the map camera,
 * and a separate model camera if there is one, to EarthPosition + LookOffset and turns it toward
 * EarthPosition. The MapCamera and ModelCamera getters fall back on each other, so callers get a
 * camera when only one field is assigned.
 */
using UnityEngine;
using PRIROVEL.Engine;

/// <summary>
/// フィールドマップのカメラをまとめるクラス.
/// マップ(モデル)カメラは地面の位置(EarthPosition)から LookOffset 離れた所に置き、地面の位置を向かせる.
/// </summary>
public class FieldMapCameraAgent : SingletonBehaviour<FieldMapCameraAgent>
{
	[SerializeField]
	private Camera mapCamera = null;		// マップのカメラ
	[SerializeField]
	private Camera modelCamera = null;		// マップモデルのカメラ
	[SerializeField]
	private Camera uiCamera = null;			// UIカメラ

	private Vector3 earthPosition = Vector3.zero;
	private Vector3 lookOffset = Vector3.zero;

	public Vector3 EarthPosition
	{
		get { return earthPosition; }
		set { earthPosition = value; updateCamera(); }
	}

	public Vector3 LookOffset
	{
		get { return lookOffset; }
		set { lookOffset = value; updateCamera(); }
	}

	public Camera MapCamera
	{
		get { return (mapCamera != null) ? mapCamera : modelCamera; }
	}

	public Camera ModelCamera
	{
		get { return (modelCamera != null) ? modelCamera : mapCamera; }
	}

	public Camera UiCamera
	{
		get { return uiCamera; }
	}

	protected override void initialize()
	{
		base.initialize();

		// シーンにカメラが置かれていない時は UI カメラを名前で探し、マップのカメラは自分の下に作る.
		if (uiCamera == null)
		{
			GameObject uiCameraObject = GameObject.Find("UICamera");
			if (uiCameraObject != null)
			{
				uiCamera = uiCameraObject.GetComponent<Camera>();
			}
		}
		// If neither camera is serialized, a child MapCamera is created so that the getters and
		// updateCamera have a camera to use.
		if (mapCamera == null && modelCamera == null)
		{
			GameObject cameraObject = new GameObject("MapCamera");
			cameraObject.transform.SetParent(this.transform, false);
			mapCamera = cameraObject.AddComponent<Camera>();
		}
		updateCamera();
	}

	/// <summary>
	/// カメラを地面の位置から LookOffset 離れた所に置いて地面を向かせる.
	/// </summary>
	private void updateCamera()
	{
		// Example: earth (0,0,0) with offset (0,300,-400) puts the camera at (0,300,-400), looking
		// back at the origin.
		Vector3 position = earthPosition + lookOffset;
		if (mapCamera != null)
		{
			mapCamera.transform.position = position;
			mapCamera.transform.LookAt(earthPosition);
		}
		// This is skipped when both fields hold the same camera, so that camera is not moved
		// twice.
		if (modelCamera != null && modelCamera != mapCamera)
		{
			modelCamera.transform.position = position;
			modelCamera.transform.LookAt(earthPosition);
		}
	}
}
