// Stand-in for the Google Cloud Messaging push plugin (GcmPlugin): no push service is rebuilt, so no
// registration id or message ever arrives. It only keeps the callback target.
using UnityEngine;
using UnityEngine.Events;
using PRIROVEL.Engine;

public class GcmPlugin : SingletonBehaviour<GcmPlugin>
{
	GameObject target;
	UnityAction<string> callback;

	public void Init(GameObject _target, UnityAction<string> _callback)
	{
		this.target = _target;
		this.callback = _callback;
	}
}
