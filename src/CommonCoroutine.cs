using UnityEngine;
using UnityEngine.Events;
using System.Collections;

/// <summary>
/// 共通コルーチン
/// Runs coroutines for code that is not a MonoBehaviour, on one hidden object kept across scenes.
/// </summary>
public static class CommonCoroutine
{
	private class Runner : MonoBehaviour
	{
	}

	private static Runner runner = null;

	private static Runner getRunner()
	{
		if (runner == null) {
			GameObject obj = new GameObject("CommonCoroutine");
			Object.DontDestroyOnLoad(obj);
			runner = obj.AddComponent<Runner>();
		}
		return runner;
	}

	public static Coroutine Start(IEnumerator _routine)
	{
		return getRunner().StartCoroutine(_routine);
	}

	/// <summary>
	/// Calls _callback once after _seconds.
	/// </summary>
	public static void CallWaitForSeconds(float _seconds, UnityAction _callback)
	{
		Start(waitForSeconds(_seconds, _callback));
	}

	private static IEnumerator waitForSeconds(float _seconds, UnityAction _callback)
	{
		yield return new WaitForSeconds(_seconds);
		if (_callback != null) {
			_callback();
		}
	}
}
