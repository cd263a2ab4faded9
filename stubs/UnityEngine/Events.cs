// The engine stand-in (not Unity): UnityAction and UnityEvent. Listeners added at run time are called in the order added;
// there are no persistent (inspector) listeners, since no scene or prefab is loaded.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 _arg0);

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] internal List<Delegate> m_listeners = new List<Delegate>();

		internal void addListener(Delegate _call) { if (_call != null) m_listeners.Add(_call); }

		internal void removeListener(Delegate _call)
		{
			int i = m_listeners.LastIndexOf(_call);
			if (i >= 0) m_listeners.RemoveAt(i);
		}

		public int GetPersistentEventCount() { return 0; }

		public void RemoveAllListeners() { m_listeners.Clear(); }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction _call) { addListener(_call); }
		public void RemoveListener(UnityAction _call) { removeListener(_call); }

		public void Invoke()
		{
			foreach (Delegate d in m_listeners.ToArray()) ((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> _call) { addListener(_call); }
		public void RemoveListener(UnityAction<T0> _call) { removeListener(_call); }

		public void Invoke(T0 _arg0)
		{
			foreach (Delegate d in m_listeners.ToArray()) ((UnityAction<T0>)d)(_arg0);
		}
	}
}
