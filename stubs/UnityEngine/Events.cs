// The engine stand-in (not Unity): UnityAction and UnityEvent. Listeners added at run time are called in the order added;
// there are no persistent (inspector) listeners, since no scene or prefab is loaded.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
	public delegate void UnityAction();
	public delegate void UnityAction<T0>(T0 _arg0);
	public delegate void UnityAction<T0, T1>(T0 _arg0, T1 _arg1);
	public delegate void UnityAction<T0, T1, T2>(T0 _arg0, T1 _arg1, T2 _arg2);
	public delegate void UnityAction<T0, T1, T2, T3>(T0 _arg0, T1 _arg1, T2 _arg2, T3 _arg3);

	public enum UnityEventCallState
	{
		Off = 0,
		EditorAndRuntime = 1,
		RuntimeOnly = 2,
	}

	[Serializable]
	public abstract class UnityEventBase
	{
		[NonSerialized] internal List<Delegate> m_listeners = new List<Delegate>();

		protected void addListener(Delegate _call) { if (_call != null) m_listeners.Add(_call); }

		protected void removeListener(Delegate _call)
		{
			int i = m_listeners.LastIndexOf(_call);
			if (i >= 0) m_listeners.RemoveAt(i);
		}

		protected Delegate[] listeners() { return m_listeners.ToArray(); }

		public int GetPersistentEventCount() { return 0; }
		public string GetPersistentMethodName(int _index) { throw new ArgumentOutOfRangeException("_index"); }
		public Object GetPersistentTarget(int _index) { throw new ArgumentOutOfRangeException("_index"); }
		public void SetPersistentListenerState(int _index, UnityEventCallState _state) { }

		public void RemoveAllListeners() { m_listeners.Clear(); }

		public override string ToString() { return base.ToString() + " " + GetType().FullName; }
	}

	[Serializable]
	public class UnityEvent : UnityEventBase
	{
		public void AddListener(UnityAction _call) { addListener(_call); }
		public void RemoveListener(UnityAction _call) { removeListener(_call); }

		public void Invoke()
		{
			foreach (Delegate d in listeners()) ((UnityAction)d)();
		}
	}

	[Serializable]
	public class UnityEvent<T0> : UnityEventBase
	{
		public void AddListener(UnityAction<T0> _call) { addListener(_call); }
		public void RemoveListener(UnityAction<T0> _call) { removeListener(_call); }

		public void Invoke(T0 _arg0)
		{
			foreach (Delegate d in listeners()) ((UnityAction<T0>)d)(_arg0);
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1> _call) { addListener(_call); }
		public void RemoveListener(UnityAction<T0, T1> _call) { removeListener(_call); }

		public void Invoke(T0 _arg0, T1 _arg1)
		{
			foreach (Delegate d in listeners()) ((UnityAction<T0, T1>)d)(_arg0, _arg1);
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2> _call) { addListener(_call); }
		public void RemoveListener(UnityAction<T0, T1, T2> _call) { removeListener(_call); }

		public void Invoke(T0 _arg0, T1 _arg1, T2 _arg2)
		{
			foreach (Delegate d in listeners()) ((UnityAction<T0, T1, T2>)d)(_arg0, _arg1, _arg2);
		}
	}

	[Serializable]
	public class UnityEvent<T0, T1, T2, T3> : UnityEventBase
	{
		public void AddListener(UnityAction<T0, T1, T2, T3> _call) { addListener(_call); }
		public void RemoveListener(UnityAction<T0, T1, T2, T3> _call) { removeListener(_call); }

		public void Invoke(T0 _arg0, T1 _arg1, T2 _arg2, T3 _arg3)
		{
			foreach (Delegate d in listeners()) ((UnityAction<T0, T1, T2, T3>)d)(_arg0, _arg1, _arg2, _arg3);
		}
	}
}
