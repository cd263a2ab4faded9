// The engine stand-in (not Unity): the event system's data and handler interfaces, and ExecuteEvents, which EngineHost.Tap uses
// to deliver pointer events the way the input module does (to the nearest handler up the hierarchy).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerEnterHandler : IEventSystemHandler { void OnPointerEnter(PointerEventData _eventData); }
	public interface IPointerExitHandler : IEventSystemHandler { void OnPointerExit(PointerEventData _eventData); }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData _eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData _eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData _eventData); }
	public interface IInitializePotentialDragHandler : IEventSystemHandler { void OnInitializePotentialDrag(PointerEventData _eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData _eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData _eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData _eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData _eventData); }
	public interface IScrollHandler : IEventSystemHandler { void OnScroll(PointerEventData _eventData); }
	public interface ISelectHandler : IEventSystemHandler { void OnSelect(BaseEventData _eventData); }
	public interface IDeselectHandler : IEventSystemHandler { void OnDeselect(BaseEventData _eventData); }
	public interface ISubmitHandler : IEventSystemHandler { void OnSubmit(BaseEventData _eventData); }
	public interface ICancelHandler : IEventSystemHandler { void OnCancel(BaseEventData _eventData); }

	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
		public bool IsDestroyed() { return this == null; }
	}

	public class EventSystem : UIBehaviour
	{
		private static EventSystem s_current;
		private GameObject m_selected;

		public static EventSystem current
		{
			get { return s_current; }
			set { s_current = value; }
		}

		protected virtual void OnEnable() { if (s_current == null) s_current = this; }
		protected virtual void OnDisable() { if (s_current == this) s_current = null; }

		public GameObject currentSelectedGameObject { get { return m_selected; } }
		public bool alreadySelecting { get { return false; } }
		public int pixelDragThreshold = 5;

		public void SetSelectedGameObject(GameObject _selected) { m_selected = _selected; }
		public void SetSelectedGameObject(GameObject _selected, BaseEventData _data) { m_selected = _selected; }
		public bool IsPointerOverGameObject() { return false; }
		public bool IsPointerOverGameObject(int _pointerId) { return false; }
		public void RaycastAll(PointerEventData _eventData, List<RaycastResult> _raycastResults) { _raycastResults.Clear(); }
	}

	public abstract class AbstractEventData
	{
		protected bool m_Used;
		public virtual void Reset() { m_Used = false; }
		public virtual void Use() { m_Used = true; }
		public virtual bool used { get { return m_Used; } }
	}

	public class BaseEventData : AbstractEventData
	{
		private readonly EventSystem m_eventSystem;
		public BaseEventData(EventSystem _eventSystem) { m_eventSystem = _eventSystem; }
		public GameObject selectedObject { get; set; }
		public EventSystem eventSystem { get { return m_eventSystem; } }
	}

	public struct RaycastResult
	{
		public GameObject gameObject;
		public float distance;
		public int depth;
		public int sortingLayer;
		public int sortingOrder;
		public Vector3 worldPosition;
		public Vector3 worldNormal;
		public Vector2 screenPosition;
		public bool isValid { get { return gameObject != null; } }
		public void Clear() { gameObject = null; }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2,
		}

		public enum FramePressState
		{
			Pressed = 0,
			Released = 1,
			PressedAndReleased = 2,
			NotChanged = 3,
		}

		public PointerEventData(EventSystem _eventSystem) : base(_eventSystem) { }

		public GameObject pointerEnter { get; set; }
		public GameObject lastPress { get; set; }
		public GameObject rawPointerPress { get; set; }
		public GameObject pointerDrag { get; set; }
		public RaycastResult pointerCurrentRaycast { get; set; }
		public RaycastResult pointerPressRaycast { get; set; }
		public List<GameObject> hovered = new List<GameObject>();
		public bool eligibleForClick { get; set; }
		public int pointerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public Vector2 pressPosition { get; set; }
		public float clickTime { get; set; }
		public int clickCount { get; set; }
		public Vector2 scrollDelta { get; set; }
		public bool useDragThreshold { get; set; }
		public bool dragging { get; set; }
		public InputButton button { get; set; }
		public Camera enterEventCamera { get { return null; } }
		public Camera pressEventCamera { get { return null; } }

		private GameObject m_pointerPress;
		public GameObject pointerPress
		{
			get { return m_pointerPress; }
			set { if (m_pointerPress != value) { lastPress = m_pointerPress; m_pointerPress = value; } }
		}

		public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }
		public bool IsScrolling() { return scrollDelta.sqrMagnitude > 0f; }
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 _handler, BaseEventData _eventData);

		public static EventFunction<IPointerEnterHandler> pointerEnterHandler { get { return (h, d) => h.OnPointerEnter((PointerEventData)d); } }
		public static EventFunction<IPointerExitHandler> pointerExitHandler { get { return (h, d) => h.OnPointerExit((PointerEventData)d); } }
		public static EventFunction<IPointerDownHandler> pointerDownHandler { get { return (h, d) => h.OnPointerDown((PointerEventData)d); } }
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get { return (h, d) => h.OnPointerUp((PointerEventData)d); } }
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get { return (h, d) => h.OnPointerClick((PointerEventData)d); } }
		public static EventFunction<IBeginDragHandler> beginDragHandler { get { return (h, d) => h.OnBeginDrag((PointerEventData)d); } }
		public static EventFunction<IDragHandler> dragHandler { get { return (h, d) => h.OnDrag((PointerEventData)d); } }
		public static EventFunction<IEndDragHandler> endDragHandler { get { return (h, d) => h.OnEndDrag((PointerEventData)d); } }
		public static EventFunction<ISubmitHandler> submitHandler { get { return (h, d) => h.OnSubmit(d); } }

		private static bool handles<T>(Component _c) where T : IEventSystemHandler
		{
			if (!(_c is T) || _c.m_destroyed) return false;
			Behaviour b = _c as Behaviour;
			return b == null || b.isActiveAndEnabled;
		}

		public static bool CanHandleEvent<T>(GameObject _go) where T : IEventSystemHandler
		{
			if (_go == null) return false;
			foreach (Component c in _go.m_components)
			{
				if (handles<T>(c)) return true;
			}
			return false;
		}

		public static GameObject GetEventHandler<T>(GameObject _root) where T : IEventSystemHandler
		{
			if (_root == null) return null;
			for (Transform t = _root.transform; t != null; t = t.parent)
			{
				if (CanHandleEvent<T>(t.gameObject)) return t.gameObject;
			}
			return null;
		}

		public static bool Execute<T>(GameObject _target, BaseEventData _eventData, EventFunction<T> _functor) where T : IEventSystemHandler
		{
			if (_target == null) return false;
			bool any = false;
			foreach (Component c in _target.m_components.ToArray())
			{
				if (!handles<T>(c)) continue;
				any = true;
				try
				{
					_functor((T)(object)c, _eventData);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			return any;
		}

		public static GameObject ExecuteHierarchy<T>(GameObject _root, BaseEventData _eventData, EventFunction<T> _callbackFunction) where T : IEventSystemHandler
		{
			GameObject target = GetEventHandler<T>(_root);
			if (target == null) return null;
			Execute<T>(target, _eventData, _callbackFunction);
			return target;
		}
	}
}
