using UnityEngine;

/// <summary>
/// フィールドマップに置くオブジェクトの基底クラス.
/// MonoBehaviour ではなく new で作られ、持ち主(FieldMapArea, 各Agent)が Update/LateUpdate を呼ぶ.
/// Init で親の下にルートオブジェクトを作り、Final でルートごと破棄する.
/// </summary>
public class FieldMapObjectBase
{
	/// <summary>
	/// 画面外でも更新する余白(ビューポート座標).
	/// </summary>
	private const float VisibleMargin = 0.2f;

	/// <summary>
	/// ルートオブジェクト(Final 後は null).
	/// </summary>
	protected GameObject rootObject = null;
	/// <summary>
	/// UIを置くキャンバス.
	/// </summary>
	protected GameObject canvasRoot = null;
	/// <summary>
	/// Final 済みか(非同期の読み込みが Final 後に終わった時の判定用).
	/// </summary>
	protected bool isFinal = false;

	/// <summary>
	/// RootObject プロパティ.
	/// </summary>
	public GameObject RootObject
	{
		get { return this.rootObject; }
	}

	/// <summary>
	/// CanvasRoot プロパティ.
	/// </summary>
	public GameObject CanvasRoot
	{
		get { return this.canvasRoot; }
		set { this.canvasRoot = value; }
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	/// <param name="_rootName">Root name.</param>
	/// <param name="_parent">Parent.</param>
	public virtual void Init(string _rootName, GameObject _parent)
	{
		this.isFinal = false;
		this.rootObject = new GameObject(_rootName);
		if (_parent != null)
		{
			this.rootObject.transform.SetParent(_parent.transform, false);
			this.rootObject.layer = _parent.layer;
		}
		this.rootObject.transform.localPosition = Vector3.zero;
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	public virtual void Final()
	{
		this.isFinal = true;
		if (this.rootObject != null)
		{
			Object.Destroy(this.rootObject);
		}
		this.rootObject = null;
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public virtual void Update(Camera _camera, Camera _uiCamera, float _deltaTime)
	{
	}

	/// <summary>
	/// 更新後.
	/// </summary>
	public virtual void LateUpdate(Camera _camera, Camera _uiCamera, float _deltaTime)
	{
	}

	/// <summary>
	/// カメラに映っているか(少しはみ出していても映っているとする).
	/// </summary>
	public bool Visible(Camera _camera)
	{
		if (this.rootObject == null || _camera == null)
		{
			return false;
		}
		Vector3 viewportPos = _camera.WorldToViewportPoint(this.rootObject.transform.position);
		return (viewportPos.x >= -VisibleMargin && viewportPos.x <= 1f + VisibleMargin &&
				viewportPos.y >= -VisibleMargin && viewportPos.y <= 1f + VisibleMargin);
	}
}
