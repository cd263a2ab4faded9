// Stand-in for the native callback plugin (CallbackPlugin): keeps the object and the function the native side
// would send its messages to. No native side exists, so nothing is sent on its own.
using UnityEngine;
using UnityEngine.Events;
using PRIROVEL.Engine;

public class CallbackPlugin : SingletonBehaviour<CallbackPlugin>
{
	GameObject target;
	UnityAction<string> callback;

	public void Init(GameObject _target, UnityAction<string> _callback)
	{
		this.target = _target;
		this.callback = _callback;
	}
}
