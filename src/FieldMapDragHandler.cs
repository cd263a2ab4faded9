/*
 * Turns every pointer down, up and drag event on this object into one call of touchHandler,
 * without reading the event data, so that any touch on the mask reaches the map.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;

/// <summary>
/// マップのタッチマスクに付けるハンドラ. 押したりドラッグしたりした時に touchHandler を呼び、マップのタッチを有効にする.
/// </summary>
public class FieldMapDragHandler : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	/// <summary>
	/// null の間は何もしない.
	/// </summary>
	public UnityAction touchHandler;

	/// <summary>
	/// All five handlers go through here, and an unset touchHandler makes every one of them a
	/// no-op.
	/// </summary>
	private void notify()
	{
		if (touchHandler != null)
		{
			touchHandler();
		}
	}

	public void OnPointerDown(PointerEventData eventData)
	{
		notify();
	}

	public void OnPointerUp(PointerEventData eventData)
	{
		notify();
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		notify();
	}

	public void OnDrag(PointerEventData eventData)
	{
		notify();
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		notify();
	}
}
