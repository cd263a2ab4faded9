// The engine stand-in (not Unity): UnityEngine.Object, the base of every engine object.
// `obj == null` is true once the object is destroyed (Destroy takes effect at the end of the frame, DestroyImmediate at once);
// Instantiate deep-clones a GameObject hierarchy with its components (see Cloner in GameObject.cs).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		private static int s_nextInstanceId = 0;

		[NonSerialized] internal int m_instanceId;
		[NonSerialized] internal bool m_destroyed;
		[NonSerialized] private string m_name = "";

		public Object()
		{
			m_instanceId = ++s_nextInstanceId;
		}

		public virtual string name
		{
			get { return m_name; }
			set { m_name = value; }
		}

		public int GetInstanceID() { return m_instanceId; }

		public override string ToString() { return name + " (" + GetType().FullName + ")"; }

		public override bool Equals(object _other)
		{
			if (!ReferenceEquals(_other, null) && !(_other is Object)) return false;
			return compare(this, (Object)_other);
		}

		public override int GetHashCode() { return m_instanceId; }

		private static bool isAlive(Object _o) { return !ReferenceEquals(_o, null) && !_o.m_destroyed; }

		private static bool compare(Object _a, Object _b)
		{
			bool aNull = !isAlive(_a), bNull = !isAlive(_b);
			if (aNull && bNull) return true;
			if (aNull || bNull) return false;
			return ReferenceEquals(_a, _b);
		}

		public static bool operator ==(Object _a, Object _b) { return compare(_a, _b); }
		public static bool operator !=(Object _a, Object _b) { return !compare(_a, _b); }
		public static implicit operator bool(Object _o) { return isAlive(_o); }

		// ---- creation and destruction ----

		public static Object Instantiate(Object _original)
		{
			return Cloner.Instantiate(_original, null, false, null);
		}

		public static Object Instantiate(Object _original, Vector3 _position, Quaternion _rotation)
		{
			Object clone = Cloner.Instantiate(_original, null, false, (Transform t) => { t.position = _position; t.rotation = _rotation; });
			return clone;
		}

		public static Object Instantiate(Object _original, Transform _parent)
		{
			return Cloner.Instantiate(_original, _parent, false, null);
		}

		public static T Instantiate<T>(T _original) where T : Object
		{
			return (T)Cloner.Instantiate(_original, null, false, null);
		}

		public static void Destroy(Object _obj) { Destroy(_obj, 0f); }

		public static void Destroy(Object _obj, float _t)
		{
			if (!isAlive(_obj)) return;
			EngineHost.ScheduleDestroy(_obj, _t);
		}

		public static void DestroyObject(Object _obj) { Destroy(_obj, 0f); }

		public static void DestroyImmediate(Object _obj)
		{
			if (!isAlive(_obj)) return;
			EngineHost.DestroyNow(_obj);
		}

		public static void DontDestroyOnLoad(Object _target)
		{
			GameObject go = _target as GameObject;
			if (go == null && _target is Component) go = ((Component)_target).gameObject;
			// Marks the root of a child object here; Unity only keeps root objects and, given a
			// child, warns and does nothing.
			if (go != null) go.transform.root.gameObject.m_dontDestroyOnLoad = true;
		}

		// ---- search ----

		public static Object FindObjectOfType(Type _type)
		{
			Object[] all = FindObjectsOfType(_type);
			return all.Length > 0 ? all[0] : null;
		}

		public static T FindObjectOfType<T>() where T : Object
		{
			return (T)FindObjectOfType(typeof(T));
		}

		// active objects only, as in Unity
		public static Object[] FindObjectsOfType(Type _type)
		{
			List<Object> result = new List<Object>();
			foreach (GameObject go in EngineHost.AllObjects())
			{
				if (!go.activeInHierarchy) continue;
				if (_type.IsAssignableFrom(typeof(GameObject)))
				{
					result.Add(go);
					continue;
				}
				foreach (Component c in go.m_components)
				{
					if (!_type.IsInstanceOfType(c)) continue;
					if (c is Behaviour && !((Behaviour)c).enabled) continue;
					result.Add(c);
				}
			}
			// as in Unity, the array is of the type asked for (callers cast it: `as Camera[]`)
			if (!typeof(Object).IsAssignableFrom(_type)) return result.ToArray();
			Object[] typed = (Object[])Array.CreateInstance(_type, result.Count);
			result.CopyTo(typed);
			return typed;
		}

		public static T[] FindObjectsOfType<T>() where T : Object
		{
			Object[] all = FindObjectsOfType(typeof(T));
			T[] result = new T[all.Length];
			for (int i = 0; i < all.Length; i++) result[i] = (T)all[i];
			return result;
		}
	}
}
