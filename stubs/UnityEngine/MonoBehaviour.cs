// The engine stand-in (not Unity): MonoBehaviour (coroutines, Invoke) and the yield instructions.
// The life cycle itself (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy) is driven by EngineHost.
using System;
using System.Collections;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float m_seconds;
		public WaitForSeconds(float _seconds) { m_seconds = _seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class AsyncOperation : YieldInstruction
	{
		// every load here completes at once
		public bool isDone { get { return true; } }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour m_owner;
		internal IEnumerator m_routine;
		internal string m_methodName;
		internal bool m_done;
		internal int m_kind;             // see EngineHost: what the routine waits for
		internal int m_resumeFrame;
		internal float m_until;
		internal Coroutine m_child;
		internal Func<bool> m_ready;
		internal System.Collections.Generic.List<Coroutine> m_waiters;

		internal Coroutine() { }
	}

	public class MonoBehaviour : Behaviour
	{
		[NonSerialized] internal bool m_awoken;
		[NonSerialized] internal bool m_started;
		[NonSerialized] internal bool m_enabledNotified;
		[NonSerialized] internal bool m_registered;

		public Coroutine StartCoroutine(IEnumerator _routine)
		{
			return EngineHost.StartCoroutine(this, _routine, null);
		}

		public Coroutine StartCoroutine(string _methodName) { return StartCoroutine(_methodName, null); }

		public Coroutine StartCoroutine(string _methodName, object _value)
		{
			IEnumerator routine = EngineHost.CallForEnumerator(this, _methodName, _value);
			if (routine == null) return null;
			return EngineHost.StartCoroutine(this, routine, _methodName);
		}

		public void StopCoroutine(string _methodName) { EngineHost.StopCoroutines(this, (Coroutine c) => c.m_methodName == _methodName); }
		public void StopCoroutine(IEnumerator _routine) { EngineHost.StopCoroutines(this, (Coroutine c) => c.m_routine == _routine); }
		public void StopCoroutine(Coroutine _routine) { EngineHost.StopCoroutines(this, (Coroutine c) => c == _routine); }
		public void StopAllCoroutines() { EngineHost.StopCoroutines(this, (Coroutine c) => true); }

		public void Invoke(string _methodName, float _time) { EngineHost.AddInvoke(this, _methodName, _time); }
		public void CancelInvoke() { EngineHost.CancelInvoke(this, null); }
		public void CancelInvoke(string _methodName) { EngineHost.CancelInvoke(this, _methodName); }
		public bool IsInvoking(string _methodName) { return EngineHost.IsInvoking(this, _methodName); }
	}
}
