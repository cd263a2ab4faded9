// The engine stand-in (not Unity): the event data and handler interfaces, and the delivery that EngineHost.Tap uses:
// each pointer event goes to the nearest object up the hierarchy that handles it, as the input module does.
using System;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData _eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData _eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData _eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData _eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData _eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData _eventData); }

	public class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() { return isActiveAndEnabled; }
	}

	public class EventSystem : UIBehaviour
	{
		public static EventSystem current { get; set; }
	}

	public class BaseEventData
	{
		public BaseEventData(EventSystem _eventSystem) { }
	}

	public class PointerEventData : BaseEventData
	{
		public enum InputButton
		{
			Left = 0,
			Right = 1,
			Middle = 2,
		}

		public PointerEventData(EventSystem _eventSystem) : base(_eventSystem) { }

		public Vector2 position { get; set; }
		public Vector2 delta { get; set; }
		public bool dragging { get; set; }
		public InputButton button { get; set; }
	}

	internal static class ExecuteEvents
	{
		private static bool handles<T>(Component _c)
		{
			if (!(_c is T) || _c.m_destroyed) return false;
			Behaviour b = _c as Behaviour;
			return b == null || b.isActiveAndEnabled;
		}

		// the nearest object from _go up that has an enabled handler of T
		internal static GameObject GetEventHandler<T>(GameObject _go)
		{
			for (Transform t = _go.transform; t != null; t = t.parent)
			{
				foreach (Component c in t.gameObject.m_components)
				{
					if (handles<T>(c)) return t.gameObject;
				}
			}
			return null;
		}

		// every handler of T on that object gets the event; a handler's exception is logged, as the event system does
		internal static bool ExecuteHierarchy<T>(GameObject _go, Action<T> _call)
		{
			GameObject target = GetEventHandler<T>(_go);
			if (target == null) return false;
			foreach (Component c in target.m_components.ToArray())
			{
				if (!handles<T>(c)) continue;
				try
				{
					_call((T)(object)c);
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
			return true;
		}
	}
}
