/*
 * Runs field-map overlay moves one at a time: Move queues requests, and Update advances a
 * three-step state machine. When idle, Update starts at most one request per frame. A request for
 * the scene and area already open becomes a player walk inside that FieldMapArea and ends at once.
 * Otherwise the open overlay is closed (Close, polled with IsClose, then Closed), and the target
 * scene is found or loaded additively, then opened (Open, polled with IsOpen, then Opened). A
 * scene that disappears during a step is treated as closed.
 */
using UnityEngine;
using System.Collections.Generic;
using PRIROVEL.Engine;

/// <summary>
/// フィールドマップのオーバーレイ(エリア)を切り替えるクラス.
/// 開いているエリアへの移動はプレイヤーを歩かせ、別のエリアへの移動は今のオーバーレイを閉じてから開き直す.
/// </summary>
public class MapOverlayController : SingletonBehaviour<MapOverlayController>
{
	/// <summary>
	/// エリアのオーバーレイのシーン名.
	/// </summary>
	public static string OverlayName = "FieldMapArea";

	/// <summary>
	/// カーソル音.
	/// </summary>
	public static int SoundCursor = 275;

	private enum Step
	{
		None,
		WaitClose,		// 閉じ終わり待ち
		WaitOpen,		// 開き終わり待ち
	}

	private Step step = Step.None;
	/// <summary>
	/// Created in initialize; until then Move drops requests and Update does nothing.
	/// </summary>
	private Queue<FieldMapOverlayRequest> requestQueue;
	private FieldMapOverlayRequest openRequest = null;		// 開いているリクエスト
	/// <summary>
	/// Set when a request starts and cleared once Opened has run or opening fails.
	/// </summary>
	private FieldMapOverlayRequest nextRequest = null;		// 処理中のリクエスト
	private FieldMapBase openScene = null;					// 開いているオーバーレイ

	protected override void initialize()
	{
		base.initialize();

		requestQueue = new Queue<FieldMapOverlayRequest>();
		step = Step.None;
		openRequest = null;
		nextRequest = null;
		openScene = null;
	}

	/// <summary>
	/// 移動リクエスト.
	/// </summary>
	public void Move(FieldMapOverlayRequest _request)
	{
		if (_request == null || requestQueue == null)
		{
			return;
		}
		requestQueue.Enqueue(_request);
	}

	/// <summary>
	/// 開いているエリア番号(開いていなければ0).
	/// </summary>
	public int GetOpenAreaNo()
	{
		if (openRequest == null || openScene == null)
		{
			return 0;
		}
		// Also returns 0 once the overlay scene object has been destroyed.
		return openRequest.areaNo;
	}

	/// <summary>
	/// 切り替え中か.
	/// </summary>
	public bool IsMoving()
	{
		// Queued requests that have not started also count as moving.
		return (step != Step.None || requestQueue.Count > 0);
	}

	private FieldMapBase getScene(string _sceneName, bool _load)
	{
		// An existing scene is reused; it is loaded additively only when _load is true.
		GameObject sceneObject = SingletonBehaviour<PFSceneManager>.Instance.GetScene(_sceneName);
		if (sceneObject == null && _load)
		{
			sceneObject = SingletonBehaviour<PFSceneManager>.Instance.LoadSceneAdditive(_sceneName);
		}
		if (sceneObject == null)
		{
			return null;
		}
		return sceneObject.GetComponent<FieldMapBase>();
	}

	/// <summary>
	/// リクエストを1つ始める.
	/// </summary>
	private void startRequest(FieldMapOverlayRequest _request)
	{
		// The default name is written back into the request, so later comparisons with
		// openRequest.sceneName see the actual name.
		string sceneName = string.IsNullOrEmpty(_request.sceneName) ? OverlayName : _request.sceneName;

		// 閉じられた(シーンが無くなった)オーバーレイは忘れる.
		if (openScene == null)
		{
			openRequest = null;
		}

		// 開いているエリア内の移動はプレイヤーを歩かせるだけ.
		if (openRequest != null && openRequest.sceneName == sceneName && openRequest.areaNo == _request.areaNo)
		{
			// If the open overlay is not a FieldMapArea, the request falls through and the overlay
			// is closed and reopened.
			FieldMapArea area = openScene as FieldMapArea;
			if (area != null)
			{
				area.ActivePlayerMoveRequest(_request.locationNo, _request.questNo, _request.arriveFunc);
				return;
			}
		}

		nextRequest = _request;
		nextRequest.sceneName = sceneName;
		if (openScene != null)
		{
			// The open request is passed so the scene knows which overlay it is closing.
			openScene.Close(openRequest);
			step = Step.WaitClose;
			return;
		}
		open();
	}

	private void open()
	{
		FieldMapBase scene = getScene(nextRequest.sceneName, true);
		// If no scene can be loaded, the request is dropped and the state returns to None, so the
		// next queued request can start.
		if (scene == null)
		{
			DebugViewer.LogWarning("overlay not found:" + nextRequest.sceneName);
			nextRequest = null;
			step = Step.None;
			return;
		}
		openScene = scene;
		// openRequest is set before the opening finishes, so GetOpenAreaNo already reports the new
		// area during the open animation.
		openRequest = nextRequest;
		scene.AssignData = nextRequest.assignData;
		scene.Open(nextRequest);
		step = Step.WaitOpen;
	}

	private void Update()
	{
		if (requestQueue == null)
		{
			return;
		}

		switch (step)
		{
			case Step.None:
				if (requestQueue.Count > 0)
				{
					startRequest(requestQueue.Dequeue());
				}
				break;

			case Step.WaitClose:
				// If the scene vanished while closing, Closed is skipped and the next overlay is
				// opened directly.
				if (openScene == null)
				{
					openRequest = null;
					open();
					break;
				}
				if (!openScene.IsClose(openRequest))
				{
					break;
				}
				openScene.Closed(openRequest);
				openScene = null;
				openRequest = null;
				open();
				break;

			case Step.WaitOpen:
				// If the scene vanished while opening, the step ends without calling Opened.
				if (openScene == null)
				{
					step = Step.None;
					break;
				}
				if (!openScene.IsOpen(openRequest))
				{
					break;
				}
				openScene.Opened(openRequest);
				nextRequest = null;
				step = Step.None;
				break;
		}
	}
}
