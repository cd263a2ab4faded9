// The engine stand-in (not Unity): Component and Behaviour; every call forwards to the GameObject.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Component : Object
	{
		[NonSerialized] internal GameObject m_gameObject;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject == null ? null : m_gameObject.m_transform; } }

		public override string name
		{
			get { return m_gameObject == null ? base.name : m_gameObject.name; }
			set { if (m_gameObject == null) base.name = value; else m_gameObject.name = value; }
		}

		public string tag
		{
			get { return m_gameObject.tag; }
			set { m_gameObject.tag = value; }
		}

		public bool CompareTag(string _tag) { return m_gameObject.CompareTag(_tag); }

		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Animation animation { get { return GetComponent<Animation>(); } }

		public T GetComponent<T>() { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent(Type _type) { return m_gameObject.GetComponent(_type); }
		public Component GetComponent(string _type) { return m_gameObject.GetComponent(_type); }
		public T[] GetComponents<T>() { return m_gameObject.GetComponents<T>(); }
		public void GetComponents<T>(List<T> _result) { m_gameObject.GetComponents<T>(_result); }
		public Component[] GetComponents(Type _type) { return m_gameObject.GetComponents(_type); }
		public T GetComponentInChildren<T>() { return m_gameObject.GetComponentInChildren<T>(); }
		public T GetComponentInChildren<T>(bool _includeInactive) { return m_gameObject.GetComponentInChildren<T>(_includeInactive); }
		public Component GetComponentInChildren(Type _type) { return m_gameObject.GetComponentInChildren(_type); }
		public T[] GetComponentsInChildren<T>() { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T>(bool _includeInactive) { return m_gameObject.GetComponentsInChildren<T>(_includeInactive); }
		public void GetComponentsInChildren<T>(List<T> _result) { m_gameObject.GetComponentsInChildren<T>(_result); }
		public void GetComponentsInChildren<T>(bool _includeInactive, List<T> _result) { m_gameObject.GetComponentsInChildren<T>(_includeInactive, _result); }
		public Component[] GetComponentsInChildren(Type _type, bool _includeInactive = false) { return m_gameObject.GetComponentsInChildren(_type, _includeInactive); }
		public T GetComponentInParent<T>() { return m_gameObject.GetComponentInParent<T>(); }
		public Component GetComponentInParent(Type _type) { return m_gameObject.GetComponentInParent(_type); }
		public T[] GetComponentsInParent<T>(bool _includeInactive = false) { return m_gameObject.GetComponentsInParent<T>(_includeInactive); }

		public void SendMessage(string _methodName) { m_gameObject.SendMessage(_methodName); }
		public void SendMessage(string _methodName, object _value) { m_gameObject.SendMessage(_methodName, _value); }
		public void SendMessage(string _methodName, object _value, SendMessageOptions _options) { m_gameObject.SendMessage(_methodName, _value, _options); }
		public void BroadcastMessage(string _methodName, object _value = null, SendMessageOptions _options = SendMessageOptions.RequireReceiver) { m_gameObject.BroadcastMessage(_methodName, _value, _options); }
	}

	public class Behaviour : Component
	{
		internal bool m_enabled = true;

		public bool enabled
		{
			get { return m_enabled; }
			set
			{
				if (m_enabled == value) return;
				m_enabled = value;
				EngineHost.RefreshBehaviour(this);
			}
		}

		public bool isActiveAndEnabled { get { return m_enabled && m_gameObject != null && m_gameObject.activeInHierarchy; } }
	}
}
