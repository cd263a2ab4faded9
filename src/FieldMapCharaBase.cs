/*
 * Walks a field-map character through queued destinations. MoveRequest enqueues Requests, and each
 * Update advances any scale tween, then lets updateMove step rootObject toward the current target
 * at moveSpeed units per second, flipping the sprite by horizontal heading. On arrival it snaps to
 * the target, records the location number and calls the request's callback. Create builds an
 * AnimationRoot under rootObject and asks AnimationCreater for the sprite; animationLoadEnd
 * attaches it later and applies the facing chosen in the meantime. Scaling touches only
 * animationRoot, while movement moves rootObject.
 */
using UnityEngine;
using System.Collections;
using PRIROVEL.Engine;

/// <summary>
/// フィールドマップを歩くキャラの基底クラス.
/// MoveRequest で積んだ地点を順に歩き、着くたびにその地点の終了コールバックを呼ぶ.
/// 見た目(SpriteStudio)は AnimationCreater で読み込み、animationRoot の下に置く.
/// </summary>
public class FieldMapCharaBase : FieldMapObjectBase
{
	/// <summary>
	/// 移動終了コールバック.
	/// </summary>
	public delegate void MoveEndDelegate(FieldMapCharaBase _charaBase, Request _request);

	/// <summary>
	/// 移動リクエスト.
	/// </summary>
	public class Request
	{
		public int NowLocationNo = 0;					// 着いた時にいる拠点
		public Vector3 Position = Vector3.zero;			// 目的地(親からの位置)
		public bool IsNow = false;						// 歩かずにその場へ置く
		public MoveEndDelegate Func = null;				// 到着時に呼ぶ
		public object Val = null;						// 呼び出し側のデータ
	}

	/// <summary>
	/// 歩く速さの初期値(1秒あたり).
	/// </summary>
	private const float DefaultSpeed = 100f;

	protected GameObject animationRoot = null;			// アニメーションの親
	protected SpriteStudio spriteStudio = null;			// 読み込んだアニメーション
	protected Queue requestQueue = new Queue();			// まだ歩いていないリクエスト
	protected Request prevRequest = null;				// 最後に着いたリクエスト
	protected float moveSpeed = DefaultSpeed;			// 歩く速さ
	/// <summary>
	/// Kept even before the sprite loads, so animationLoadEnd can apply the latest facing.
	/// </summary>
	protected CharaAnimationType currentAnimeType = CharaAnimationType.Wait;

	private Request currentRequest = null;				// 歩いている途中のリクエスト
	private int lastLocationNo = 0;						// 最後に着いた拠点
	private bool movePause = false;						// 移動を止めているか

	// 拡大縮小
	private bool isScaling = false;
	/// <summary>
	/// Uniform scale of animationRoot, held within 0..1 by updateScale.
	/// </summary>
	private float scaleRate = 1f;
	/// <summary>
	/// Change per second; a positive value grows the character and a negative one shrinks it.
	/// </summary>
	private float scaleSpeed = 0f;
	private GameObject scaleParent = null;
	/// <summary>
	/// Local position given to rootObject when a scale finishes; null leaves it where it is.
	/// </summary>
	private Vector3? scalePosition = null;

	public GameObject AnimationRoot
	{
		get { return this.animationRoot; }
	}

	public float MoveSpeedValue
	{
		get { return this.moveSpeed; }
		set { this.moveSpeed = value; }
	}

	/// <summary>
	/// true の間は歩かない(拡大縮小は続く).
	/// </summary>
	public bool MovePause
	{
		get { return this.movePause; }
		set { this.movePause = value; }
	}

	/// <summary>
	/// 初期化処理.
	/// </summary>
	public override void Init(string _rootName, GameObject _parent)
	{
		base.Init(_rootName, _parent);
		initChara();
	}

	/// <summary>
	/// 既にあるルートを使って初期化する(イベントキャラが自分のルートを歩かせる時).
	/// </summary>
	public void Init(GameObject _rootObject)
	{
		// This overload does not call base.Init; it adopts the given object as rootObject and
		// clears isFinal so that later animation loads are not dropped.
		this.isFinal = false;
		this.rootObject = _rootObject;
		initChara();
	}

	private void initChara()
	{
		// Movement and scale state are reset, but moveSpeed is not, so a speed set earlier
		// survives.
		this.requestQueue.Clear();
		this.prevRequest = null;
		this.currentRequest = null;
		this.lastLocationNo = 0;
		this.movePause = false;
		this.isScaling = false;
		this.scaleRate = 1f;
		this.currentAnimeType = CharaAnimationType.Wait;
	}

	/// <summary>
	/// 終了処理.
	/// </summary>
	public override void Final()
	{
		// The queue and the current request are dropped so no further arrival callbacks fire;
		// nulling animationRoot also makes a pending animationLoadEnd return early.
		this.requestQueue.Clear();
		this.currentRequest = null;
		this.spriteStudio = null;
		this.animationRoot = null;

		base.Final();
	}

	/// <summary>
	/// 生成.
	/// </summary>
	/// <param name="_fileName">アニメーションのファイル名.</param>
	/// <param name="_position">表示座標(親からの位置).</param>
	/// <param name="_showEdge">エッジを表示するか.</param>
	public virtual void Create(string _fileName, Vector3 _position, bool _showEdge)
	{
		if (this.rootObject == null)
		{
			return;
		}

		// Position is local to the root's parent, the same space that request positions use in
		// updateMove.
		this.rootObject.transform.localPosition = _position;

		this.animationRoot = new GameObject("AnimationRoot");
		this.animationRoot.layer = this.rootObject.layer;
		this.animationRoot.transform.SetParent(this.rootObject.transform, false);
		this.animationRoot.transform.localPosition = Vector3.zero;
		this.animationRoot.transform.localScale = Vector3.one;
		this.scaleRate = 1f;

		if (SingletonBehaviour<AnimationCreater>.Instance != null)
		{
			// Loading is asynchronous: until animationLoadEnd runs, spriteStudio stays null and
			// changeAnimation only records the facing. Without an AnimationCreater the character
			// still moves but never gets a sprite.
			SingletonBehaviour<AnimationCreater>.Instance.Load(_fileName, new FieldMapAnimationLoadDelegate(this.animationLoadEnd), null);
		}
	}

	/// <summary>
	/// アニメーション読み込み終了.
	/// </summary>
	private void animationLoadEnd(FieldMapAnimationRequestInfo _info)
	{
		// Final 後に届いた読み込みは捨てる.
		if (this.isFinal || this.animationRoot == null)
		{
			return;
		}
		if (_info.IsFailed)
		{
			return;
		}

		// Animation 0 of the loaded file is used, and the sprite takes animationRoot's layer so it
		// renders with the rest of the character.
		SpriteStudio ss = SpriteStudio.Create(_info.Name, 0, true, FieldMap.ResourcesTagName);
		if (ss == null)
		{
			return;
		}
		ss.gameObject.layer = this.animationRoot.layer;
		ss.transform.SetParent(this.animationRoot.transform, false);
		ss.transform.localPosition = Vector3.zero;
		this.spriteStudio = ss;
		changeAnimation(this.currentAnimeType);
	}

	/// <summary>
	/// 向きを変える(左右は絵の反転で表す).
	/// </summary>
	private void changeAnimation(CharaAnimationType _type)
	{
		this.currentAnimeType = _type;
		if (this.spriteStudio == null)
		{
			return;
		}
		// Facing is the sign of localScale.x: Left makes it negative and Right positive, while
		// Wait leaves the flip alone. A character that stops therefore keeps facing the way it
		// walked; for example, scale.x -1 with Right becomes 1.
		Vector3 scale = this.spriteStudio.transform.localScale;
		float x = Mathf.Abs(scale.x);
		if (_type == CharaAnimationType.Left)
		{
			x = -x;
		}
		if (_type != CharaAnimationType.Wait)
		{
			this.spriteStudio.transform.localScale = new Vector3(x, scale.y, scale.z);
		}
	}

	/// <summary>
	/// 移動リクエスト. 積んだ順に歩く. _isNow は歩かずにその場へ置き、それまでのリクエストを捨てる.
	/// 終了コールバックは着いた後の Update で呼ばれる.
	/// </summary>
	public virtual void MoveRequest(int _nowLocationNo, Vector3 _targetPosition, bool _isNow, MoveEndDelegate _func = null, object _data = null)
	{
		// With _isNow, queued and in-progress requests are dropped and their callbacks never fire;
		// the placement itself happens on the next Update.
		if (_isNow)
		{
			this.requestQueue.Clear();
			this.currentRequest = null;
		}

		Request request = new Request();
		request.NowLocationNo = _nowLocationNo;
		request.Position = _targetPosition;
		request.IsNow = _isNow;
		request.Func = _func;
		request.Val = _data;
		this.requestQueue.Enqueue(request);
	}

	/// <summary>
	/// 移動中か(まだ歩いていないリクエストも含む).
	/// </summary>
	public bool IsMoving()
	{
		// This stays true from MoveRequest until the last queued arrival, and a paused character
		// still counts as moving.
		return (this.currentRequest != null || this.requestQueue.Count > 0);
	}

	/// <summary>
	/// 最後に着いた拠点.
	/// </summary>
	public int GetLastLocationNo()
	{
		return this.lastLocationNo;
	}

	/// <summary>
	/// 拡大縮小リクエスト. timeScale が正なら大きく(0→1)、負なら小さく(1→0)なる. 大きさは1秒に |timeScale| 変わる.
	/// isAppearance は今の大きさではなく端(0 か 1)から始める. 終わった時に Parent があれば付け替え、appleyPosition があれば置く.
	/// </summary>
	public void ScaleRequest(bool isAppearance, float timeScale, GameObject Parent, Vector3? appleyPosition)
	{
		if (isAppearance)
		{
			// With isAppearance, a zero or positive timeScale starts from 0 (grow in) and a
			// negative one starts from 1 (shrink out).
			this.scaleRate = (timeScale >= 0f) ? 0f : 1f;
		}
		else if (this.animationRoot != null)
		{
			// Otherwise the tween continues from the current y scale; without animationRoot the
			// previous scaleRate is kept.
			this.scaleRate = this.animationRoot.transform.localScale.y;
		}
		this.scaleSpeed = timeScale;
		this.scaleParent = Parent;
		this.scalePosition = appleyPosition;
		this.isScaling = true;
		// The scale is applied at once, so the starting size shows before the next Update.
		applyScale();
	}

	/// <summary>
	/// 拡大縮小中か.
	/// </summary>
	public bool IsScaling()
	{
		return this.isScaling;
	}

	private void applyScale()
	{
		if (this.animationRoot == null)
		{
			return;
		}
		this.animationRoot.transform.localScale = this.scaleRate * Vector3.one;
	}

	private void updateScale(float _deltaTime)
	{
		if (!this.isScaling)
		{
			return;
		}

		// Example: at timeScale 2 with 0.1 s frames, a grow goes 0.2, 0.4 and so on, and reaches 1
		// on the fifth frame.
		this.scaleRate += this.scaleSpeed * _deltaTime;
		bool end = false;
		// A bound ends the tween only when the speed heads into it, so a grow ends at 1 and a
		// shrink at 0.
		if (this.scaleRate >= 1f)
		{
			this.scaleRate = 1f;
			end = (this.scaleSpeed >= 0f);
		}
		if (this.scaleRate <= 0f)
		{
			this.scaleRate = 0f;
			end = (this.scaleSpeed <= 0f);
		}
		applyScale();

		if (!end)
		{
			return;
		}
		this.isScaling = false;
		if (this.rootObject == null)
		{
			return;
		}
		if (this.scaleParent != null)
		{
			// worldPositionStays is true, so the character keeps its on-screen place while
			// reparenting; scalePosition, applied afterwards, is local to the new parent.
			this.rootObject.transform.SetParent(this.scaleParent.transform, true);
		}
		if (this.scalePosition.HasValue)
		{
			this.rootObject.transform.localPosition = this.scalePosition.Value;
		}
		this.scaleParent = null;
		this.scalePosition = null;
	}

	private void updateMove(float _deltaTime)
	{
		// A pause freezes the current request where it stands; scaling runs separately and keeps
		// going.
		if (this.rootObject == null || this.movePause)
		{
			return;
		}

		if (this.currentRequest == null)
		{
			if (this.requestQueue.Count <= 0)
			{
				// When idle with nothing queued, the character switches to Wait once, which keeps
				// the existing flip.
				if (this.currentAnimeType != CharaAnimationType.Wait)
				{
					changeAnimation(CharaAnimationType.Wait);
				}
				return;
			}
			this.currentRequest = (Request)this.requestQueue.Dequeue();
		}

		Request request = this.currentRequest;
		Vector3 position = request.Position;
		// IsNow requests skip stepping and go straight to arrival on the Update that dequeues
		// them.
		if (!request.IsNow)
		{
			Vector3 now = this.rootObject.transform.localPosition;
			Vector3 diff = request.Position - now;
			float step = this.moveSpeed * _deltaTime;
			// The step is this frame's travel, and a target no farther than that is landed on
			// exactly rather than overshot. For example, speed 100 and 0.016 s give a step of 1.6,
			// so a target 1.2 away arrives this frame.
			if (diff.magnitude > step)
			{
				// Horizontal direction picks the flip. A move with diff.x of 0 keeps the last
				// facing, except from Wait, where Right is chosen.
				if (diff.x < 0f)
				{
					changeAnimation(CharaAnimationType.Left);
				}
				else if (diff.x > 0f || this.currentAnimeType == CharaAnimationType.Wait)
				{
					changeAnimation(CharaAnimationType.Right);
				}
				this.rootObject.transform.localPosition = now + step * diff.normalized;
				return;
			}
		}

		// 到着.
		this.rootObject.transform.localPosition = position;
		this.currentRequest = null;
		this.lastLocationNo = request.NowLocationNo;
		this.prevRequest = request;
		if (this.requestQueue.Count <= 0)
		{
			changeAnimation(CharaAnimationType.Wait);
		}
		if (request.Func != null)
		{
			// The callback is called last, after the state is updated, so it may read
			// GetLastLocationNo or queue another MoveRequest, which starts on the next Update.
			request.Func(this, request);
		}
	}

	/// <summary>
	/// 更新.
	/// </summary>
	public override void Update(Camera _camera, Camera _uiCamera, float _deltaTime)
	{
		base.Update(_camera, _uiCamera, _deltaTime);

		// Scale is updated before move; only movement honours MovePause.
		updateScale(_deltaTime);
		updateMove(_deltaTime);
	}

	/// <summary>
	/// 更新後.
	/// </summary>
	public override void LateUpdate(Camera _camera, Camera _uiCamera, float _deltaTime)
	{
		base.LateUpdate(_camera, _uiCamera, _deltaTime);
	}
}
