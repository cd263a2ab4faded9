// The engine stand-in (not Unity): GameObject, the cloning done by Object.Instantiate, and the placeholder rules
// (a placeholder stands for a prefab or child that the missing art would hold; see Resources.cs).
#pragma warning disable SYSLIB0050
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		[NonSerialized] internal List<Component> m_components = new List<Component>();
		[NonSerialized] internal Transform m_transform;
		[NonSerialized] internal bool m_activeSelf = true;
		[NonSerialized] internal bool m_asset;              // a prefab asset (from Resources/AssetBundle): outside the scene, its scripts do not run
		[NonSerialized] internal bool m_placeholder;        // stands for missing art: see Placeholders
		[NonSerialized] internal int m_placeholderDepth;
		[NonSerialized] internal Dictionary<string, int> m_viewArrays;  // array sizes from a .view file
		[NonSerialized] internal Dictionary<string, KeyValuePair<int, string>> m_viewRefs;  // fields a .view points at another object: levels up to the prefab root, path from there (or gives a value)
		[NonSerialized] internal List<ViewBind> m_viewBinds;  // its controls' events bound to scripts of the prefab by a .view
		[NonSerialized] internal bool m_dontDestroyOnLoad;
		[NonSerialized] private int m_layer;
		[NonSerialized] private string m_tag = "Untagged";

		public GameObject() : this("New Game Object") { }

		public GameObject(string _name) : this(_name, false) { }

		internal GameObject(string _name, bool _asset)
		{
			name = _name;
			m_asset = _asset;
			m_transform = new RectTransform();
			m_transform.m_gameObject = this;
			m_components.Add(m_transform);
			if (!_asset) EngineHost.Register(this);
		}

		/// <summary>Not in Unity: true for a blank placeholder that stands for a missing prefab (or a child of one).</summary>
		public bool IsPlaceholder { get { return m_placeholder; } }

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }

		public int layer
		{
			get { return m_layer; }
			set { m_layer = value; }
		}

		public string tag
		{
			get { return m_tag; }
			set { m_tag = value; }
		}

		public bool activeSelf { get { return m_activeSelf; } }

		public bool activeInHierarchy
		{
			get
			{
				if (m_destroyed) return false;
				Transform t = m_transform;
				while (t != null)
				{
					GameObject go = t.m_gameObject;
					if (!go.m_activeSelf || go.m_asset) return false;
					t = t.m_parent;
				}
				return true;
			}
		}

		public void SetActive(bool _value)
		{
			if (m_activeSelf == _value) return;
			m_activeSelf = _value;
			EngineHost.RefreshActive(this);
		}

		public Renderer renderer { get { return GetComponent<Renderer>(); } }

		// ---- components ----

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		public Component AddComponent(Type _type)
		{
			if (_type == null) return null;
			if (typeof(Transform).IsAssignableFrom(_type)) return m_transform;
			if (_type.IsAbstract || _type.IsInterface || !typeof(Component).IsAssignableFrom(_type))
			{
				Debug.LogError("AddComponent: cannot add " + _type.FullName);
				return null;
			}
			Component c = (Component)Activator.CreateInstance(_type, true);
			attach(c);
			Placeholders.Fill(c);
			EngineHost.OnComponentAdded(c);
			return c;
		}

		internal void attach(Component _c)
		{
			_c.m_gameObject = this;
			m_components.Add(_c);
		}

		public T GetComponent<T>()
		{
			Component c = GetComponent(typeof(T));
			return c == null ? default(T) : (T)(object)c;
		}

		public Component GetComponent(Type _type)
		{
			Component c = findComponent(_type);
			if (c == null && m_placeholder && !m_destroyed)
			{
				Type concrete = Placeholders.ConcreteType(_type);
				if (concrete != null) c = AddComponent(concrete);
			}
			return c;
		}

		public Component GetComponent(string _type)
		{
			foreach (Component c in m_components)
			{
				if (c.m_destroyed) continue;
				if (c.GetType().Name == _type || c.GetType().FullName == _type) return c;
			}
			if (m_placeholder && !m_destroyed)
			{
				Type t = Resources.findType(_type);
				if (t != null) return GetComponent(t);
			}
			return null;
		}

		internal Component findComponent(Type _type)
		{
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && _type.IsInstanceOfType(c)) return c;
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			foreach (Component c in m_components)
			{
				if (!c.m_destroyed && c is T) result.Add((T)(object)c);
			}
			return result.ToArray();
		}

		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }

		public T GetComponentInChildren<T>(bool _includeInactive)
		{
			Component c = GetComponentInChildren(typeof(T), _includeInactive);
			return c == null ? default(T) : (T)(object)c;
		}

		internal Component GetComponentInChildren(Type _type, bool _includeInactive)
		{
			Component found = searchChildren(this, _type, _includeInactive);
			if (found == null && m_placeholder && (_includeInactive || activeInHierarchy || m_asset)) found = GetComponent(_type);
			return found;
		}

		private static Component searchChildren(GameObject _go, Type _type, bool _includeInactive)
		{
			if (!_includeInactive && !_go.activeInHierarchy && !_go.m_asset) return null;
			if (!_includeInactive && !_go.m_activeSelf) return null;
			Component c = _go.findComponent(_type);
			if (c != null) return c;
			foreach (Transform child in _go.m_transform.m_children.ToArray())
			{
				c = searchChildren(child.m_gameObject, _type, _includeInactive);
				if (c != null) return c;
			}
			return null;
		}

		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }

		public T[] GetComponentsInChildren<T>(bool _includeInactive)
		{
			List<T> result = new List<T>();
			GetComponentsInChildren<T>(_includeInactive, result);
			return result.ToArray();
		}

		public void GetComponentsInChildren<T>(bool _includeInactive, List<T> _result)
		{
			_result.Clear();
			List<Component> found = new List<Component>();
			collectChildren(this, typeof(T), _includeInactive, found);
			foreach (Component c in found) _result.Add((T)(object)c);
		}

		private static void collectChildren(GameObject _go, Type _type, bool _includeInactive, List<Component> _result)
		{
			if (!_includeInactive && !_go.m_activeSelf) return;
			foreach (Component c in _go.m_components)
			{
				if (!c.m_destroyed && _type.IsInstanceOfType(c)) _result.Add(c);
			}
			foreach (Transform child in _go.m_transform.m_children.ToArray())
			{
				collectChildren(child.m_gameObject, _type, _includeInactive, _result);
			}
		}

		public T GetComponentInParent<T>()
		{
			Component c = GetComponentInParent(typeof(T));
			return c == null ? default(T) : (T)(object)c;
		}

		internal Component GetComponentInParent(Type _type)
		{
			Transform t = m_transform;
			while (t != null)
			{
				GameObject go = t.m_gameObject;
				if (go.activeInHierarchy || go.m_asset)
				{
					Component c = go.findComponent(_type);
					if (c != null) return c;
				}
				t = t.m_parent;
			}
			// a placeholder stands for whatever the missing prefab held: the answer is made on this object
			if (m_placeholder && !m_destroyed) return GetComponent(_type);
			return null;
		}



		// ---- search ----

		/// <summary>By name among the active objects (any depth), or by path "A/B/C" from an active object named A; null when missing.</summary>
		public static GameObject Find(string _name)
		{
			if (string.IsNullOrEmpty(_name)) return null;
			if (_name.IndexOf('/') < 0)
			{
				foreach (GameObject go in EngineHost.AllObjects())
				{
					if (go.name == _name && go.activeInHierarchy) return go;
				}
				return null;
			}
			bool fromRoot = _name.StartsWith("/");
			string path = _name.TrimStart('/');
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			string rest = slash < 0 ? null : path.Substring(slash + 1);
			foreach (GameObject go in EngineHost.AllObjects())
			{
				if (go.name != first || !go.activeInHierarchy) continue;
				if (fromRoot && go.m_transform.m_parent != null) continue;
				if (rest == null) return go;
				Transform t = go.m_transform.Find(rest);
				if (t != null && t.m_gameObject.activeInHierarchy) return t.m_gameObject;
			}
			return null;
		}

		public static GameObject FindWithTag(string _tag)
		{
			foreach (GameObject go in EngineHost.AllObjects())
			{
				if (go.m_tag == _tag && go.activeInHierarchy) return go;
			}
			return null;
		}
	}

	// The rules for placeholders (design: "A placeholder prefab stands for the missing asset in full").
	internal static class Placeholders
	{
		private const int MaxDepth = 4;

		// the type that GetComponent(_type) on a placeholder adds, or null
		internal static Type ConcreteType(Type _type)
		{
			if (_type == null || !typeof(Component).IsAssignableFrom(_type)) return null;
			if (_type == typeof(UI.MaskableGraphic) || _type == typeof(UI.Graphic)) return typeof(UI.Image);
			if (_type == typeof(UI.Selectable)) return typeof(UI.Button);
			if (_type == typeof(Renderer)) return typeof(MeshRenderer);
			if (_type.IsAbstract || _type.IsInterface || _type.ContainsGenericParameters) return null;
			if (_type == typeof(Component) || _type == typeof(Behaviour) || _type == typeof(MonoBehaviour)) return null;
			return _type;
		}

		internal static GameObject CreateChild(GameObject _parent, string _name)
		{
			GameObject go = new GameObject(_name, _parent.m_asset);
			go.m_placeholder = true;
			go.m_placeholderDepth = _parent.m_placeholderDepth;
			go.m_transform.setParentRaw(_parent.m_transform, false);
			if (!_parent.m_asset) EngineHost.RefreshActive(go);
			return go;
		}

		internal static bool IsSerialized(FieldInfo _f)
		{
			if (_f.IsStatic || _f.IsInitOnly || _f.IsLiteral || (_f.Attributes & FieldAttributes.NotSerialized) != 0) return false;
			return _f.IsPublic || _f.IsDefined(typeof(SerializeField), true);
		}

		// serialized reference fields of a component added to a placeholder get blank placeholders;
		// arrays/lists stay empty unless a .view gave their size
		internal static void Fill(Component _c)
		{
			GameObject go = _c.m_gameObject;
			if (go == null || !go.m_placeholder || _c is Transform) return;
			Bind(_c);
			for (Type t = _c.GetType(); t != null && t != typeof(Component) && t != typeof(Object); t = t.BaseType)
			{
				bool engine = t.Assembly == typeof(Object).Assembly;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (!IsSerialized(f)) continue;
					if (go.m_viewRefs != null && go.m_viewRefs.ContainsKey(f.Name) && !typeof(Object).IsAssignableFrom(f.FieldType))
					{
						f.SetValue(_c, Resources.ParseValue(go.m_viewRefs[f.Name].Value, f.FieldType));	// a serialized value the .view gives
						continue;
					}
					// of the engine's own components, only the references a prefab always sets (marked [SerializeField] here)
					if (engine && !f.IsDefined(typeof(SerializeField), true)) continue;
					Type ft = f.FieldType;
					try
					{
						if (typeof(Object).IsAssignableFrom(ft))
						{
							if ((f.GetValue(_c) as Object) != null) continue;
							KeyValuePair<int, string> none;
							if (go.m_viewRefs != null && go.m_viewRefs.TryGetValue(f.Name, out none) && none.Value == "-") continue;	// left empty: the code sets it
							Object v = viewRef(go, f.Name, ft);
							if (v != null) { f.SetValue(_c, v); continue; }
							if (go.m_placeholderDepth >= MaxDepth) continue;
							v = make(ft, fieldChildName(f.Name), go);
							if (v != null) f.SetValue(_c, v);
						}
						else if (go.m_viewArrays != null && go.m_viewArrays.ContainsKey(f.Name))
						{
							fillArray(_c, f, go, go.m_viewArrays[f.Name]);
						}
						else if (ft == typeof(AnimationCurve) && f.GetValue(_c) == null)
						{
							// a serialized curve, array or list is never null in Unity: an empty one
							f.SetValue(_c, new AnimationCurve());
						}
						else if (typeof(Events.UnityEventBase).IsAssignableFrom(ft) && !ft.IsAbstract && f.GetValue(_c) == null)
						{
							// nor is a serialized event: one with no listeners
							f.SetValue(_c, Activator.CreateInstance(ft));
						}
						else if (ft.IsClass && !ft.IsAbstract && !ft.IsGenericType && !ft.IsArray && ft.IsDefined(typeof(SerializableAttribute), false) && ft.GetConstructor(Type.EmptyTypes) != null && f.GetValue(_c) == null)
						{
							// nor is a field of a [Serializable] class: one with its default values
							f.SetValue(_c, Activator.CreateInstance(ft));
						}
						else if ((ft.IsArray || (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>))) && f.GetValue(_c) == null)
						{
							fillArray(_c, f, go, 0);
						}
					}
					catch (Exception e)
					{
						Debug.LogWarning("placeholder: field " + t.Name + "." + f.Name + ": " + e.Message);
					}
				}
			}
		}

		// the event member (field or property) of the component by that name, or null
		internal static Events.UnityEventBase EventOf(Component _c, string _name)
		{
			FieldInfo f = _c.GetType().GetField(_name, BindingFlags.Instance | BindingFlags.Public);
			if (f != null) return f.GetValue(_c) as Events.UnityEventBase;
			PropertyInfo p = _c.GetType().GetProperty(_name, BindingFlags.Instance | BindingFlags.Public);
			return p != null && p.GetIndexParameters().Length == 0 ? p.GetValue(_c) as Events.UnityEventBase : null;
		}

		// the .view bindings of the component's object whose event the component has get a listener that calls the bound method,
		// as a prefab's persistent call (added to each clone, since a clone's events start without listeners)
		internal static void Bind(Component _c)
		{
			GameObject go = _c.m_gameObject;
			if (go == null || go.m_viewBinds == null || _c is Transform) return;
			foreach (ViewBind b in go.m_viewBinds)
			{
				Events.UnityEventBase ev = EventOf(_c, b.Event);
				if (ev == null) continue;
				Type arg = null;
				for (Type t = ev.GetType(); t != null && arg == null; t = t.BaseType)
				{
					if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Events.UnityEvent<>)) arg = t.GetGenericArguments()[0];
				}
				ViewBind bind = b;
				Transform root = b.Root(go);	// taken now, as the prefab holds its objects: the code may move them later
				Transform from = b.From(root);
				if (arg == null) ev.addListener(new Events.UnityAction(delegate { bind.Call(go, root, from, null); }));
				else ev.addListener((Delegate)typeof(Placeholders).GetMethod("action", BindingFlags.Static | BindingFlags.NonPublic).MakeGenericMethod(arg).Invoke(null, new object[] { go, root, from, bind }));
			}
		}

		private static Events.UnityAction<T> action<T>(GameObject _go, Transform _root, Transform _from, ViewBind _bind)
		{
			return delegate (T _value) { _bind.Call(_go, _root, _from, _value); };
		}

		// the object a .view line `Path.field = OtherPath` points the field at (the GameObject, or its component of the field's type), or null
		private static Object viewRef(GameObject _go, string _field, Type _type)
		{
			KeyValuePair<int, string> target;
			if (_go.m_viewRefs == null || !_go.m_viewRefs.TryGetValue(_field, out target)) return null;
			Transform t = _go.m_transform;
			for (int i = 0; i < target.Key && t != null; i++) t = t.m_parent;
			if (t != null && target.Value != ".") t = t.Find(target.Value);
			if (t == null) return null;
			if (_type == typeof(GameObject)) return t.m_gameObject;
			Type concrete = ConcreteType(_type);
			return concrete == null ? null : t.m_gameObject.GetComponent(concrete);
		}

		private static string fieldChildName(string _field)
		{
			return _field.StartsWith("m_") && _field.Length > 2 ? _field.Substring(2) : _field;
		}

		private static void fillArray(Component _c, FieldInfo _f, GameObject _go, int _count)
		{
			Type ft = _f.FieldType;
			Type elem = null;
			if (ft.IsArray) elem = ft.GetElementType();
			else if (ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(List<>)) elem = ft.GetGenericArguments()[0];
			if (elem == null) return;
			Array values = Array.CreateInstance(elem, _count);
			for (int i = 0; i < _count; i++)
			{
				object v;
				if (typeof(Object).IsAssignableFrom(elem)) v = make(elem, _f.Name + i, _go);
				else if (elem == typeof(string)) v = "";
				else if (elem.IsValueType) v = Activator.CreateInstance(elem);
				else
				{
					ConstructorInfo ctor = elem.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
					v = ctor != null ? ctor.Invoke(null) : null;
				}
				values.SetValue(v, i);
			}
			if (ft.IsArray)
			{
				_f.SetValue(_c, values);
			}
			else
			{
				System.Collections.IList list = (System.Collections.IList)Activator.CreateInstance(ft);
				foreach (object v in values) list.Add(v);
				_f.SetValue(_c, list);
			}
		}

		private static Object make(Type _type, string _name, GameObject _go)
		{
			if (_type == typeof(GameObject) || _type == typeof(Transform) || _type == typeof(RectTransform) || typeof(Component).IsAssignableFrom(_type))
			{
				Type concrete = _type == typeof(GameObject) ? typeof(GameObject) : ConcreteType(_type);
				if (concrete == null) return null;
				Transform existing = _go.m_transform.findChildRaw(_name);
				GameObject child;
				if (existing != null)
				{
					child = existing.m_gameObject;
				}
				else
				{
					child = CreateChild(_go, _name);
					child.m_placeholderDepth = _go.m_placeholderDepth + 1;
				}
				if (_type == typeof(GameObject)) return child;
				return child.GetComponent(concrete);
			}
			return Resources.BlankAsset(_type, _name);
		}
	}

	// a .view line `Path.event -> [Target:]Class.Method[(arg)]` (see Resources.cs)
	internal sealed class ViewBind
	{
		internal readonly string Event;
		private readonly int m_levels;	// up from the control to the prefab root
		private readonly string m_target, m_class, m_method, m_arg;

		internal ViewBind(string _event, int _levels, string _target, string _class, string _method, string _arg)
		{
			Event = _event;
			m_levels = _levels;
			m_target = _target;
			m_class = _class;
			m_method = _method;
			m_arg = _arg;
		}

		// the prefab root, from the control
		internal Transform Root(GameObject _control)
		{
			Transform root = _control.m_transform;
			for (int i = 0; i < m_levels && root.m_parent != null; i++) root = root.m_parent;
			return root;
		}

		// where the script is looked for, from the prefab root
		internal Transform From(Transform _root)
		{
			return m_target == null ? _root : _root.Find(m_target);
		}

		internal void Call(GameObject _control, Transform _root, Transform _from, object _value)
		{
			Type type = Resources.findType(m_class);
			Component script = _from == null || type == null ? null : find(_from, type);
			MethodInfo method = null;
			if (script != null)
			{
				foreach (MethodInfo m in script.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public))
				{
					if (m.Name == m_method && m.GetParameters().Length <= 1 && (method == null || m.GetParameters().Length == (m_arg != null || _value != null ? 1 : 0))) method = m;
				}
			}
			if (method == null)
			{
				Debug.LogWarning("view binding of " + _control.name + ": no " + m_class + "." + m_method + " on the prefab");
				return;
			}
			object[] args = new object[method.GetParameters().Length];
			if (args.Length == 1)
			{
				Type pt = method.GetParameters()[0].ParameterType;
				if (m_arg == null) args[0] = _value != null && pt.IsInstanceOfType(_value) ? _value : (pt.IsValueType ? Activator.CreateInstance(pt) : null);
				else if (typeof(Object).IsAssignableFrom(pt))
				{
					Transform t = m_arg == "." ? _root : _root.Find(m_arg);
					args[0] = t == null ? null : pt == typeof(GameObject) ? (object)t.m_gameObject : t.m_gameObject.GetComponent(pt);
				}
				else args[0] = Resources.ParseValue(m_arg, pt);
			}
			try
			{
				method.Invoke(script, args);
			}
			catch (TargetInvocationException e)
			{
				System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw();
			}
		}

		// the first component of the type from the object down (inactive ones too)
		private static Component find(Transform _t, Type _type)
		{
			Component c = _t.m_gameObject.findComponent(_type);
			if (c != null) return c;
			foreach (Transform child in _t.m_children)
			{
				c = find(child, _type);
				if (c != null) return c;
			}
			return null;
		}
	}

	// the pointer down/up of a .view binding, as an EventTrigger on the prefab would send them
	internal sealed class ViewTrigger : Behaviour, EventSystems.IPointerDownHandler, EventSystems.IPointerUpHandler
	{
		public Events.UnityEvent<EventSystems.PointerEventData> pointerDown = new Events.UnityEvent<EventSystems.PointerEventData>();
		public Events.UnityEvent<EventSystems.PointerEventData> pointerUp = new Events.UnityEvent<EventSystems.PointerEventData>();

		public void OnPointerDown(EventSystems.PointerEventData _eventData) { pointerDown.Invoke(_eventData); }
		public void OnPointerUp(EventSystems.PointerEventData _eventData) { pointerUp.Invoke(_eventData); }
	}

	// Object.Instantiate: a deep clone of the GameObject hierarchy. Fields are copied the way Unity's serializer does:
	// public or [SerializeField] fields of serializable types; references to objects inside the cloned hierarchy point to the clones.
	internal static class Cloner
	{
		private class RefComparer : IEqualityComparer<object>
		{
			public new bool Equals(object _a, object _b) { return ReferenceEquals(_a, _b); }
			public int GetHashCode(object _o) { return RuntimeHelpers.GetHashCode(_o); }
		}

		internal static Object Instantiate(Object _original, Transform _parent, bool _worldPositionStays, Action<Transform> _place)
		{
			if (ReferenceEquals(_original, null) || _original.m_destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject srcGo = _original as GameObject;
			if (srcGo == null && _original is Component) srcGo = ((Component)_original).m_gameObject;
			if (srcGo == null)
			{
				// an asset (Sprite, Material, ...) or a plain Object: a copy of its fields
				Object copy = (Object)createInstance(_original.GetType());
				Dictionary<object, object> none = new Dictionary<object, object>(new RefComparer());
				copyFields(_original, copy, none, 0);
				copy.name = _original.name + "(Clone)";
				return copy;
			}

			Dictionary<object, object> map = new Dictionary<object, object>(new RefComparer());
			List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
			GameObject clone = cloneTree(srcGo, null, map, pairs);
			foreach (object o in map.Values)
			{
			}
			foreach (KeyValuePair<Component, Component> p in pairs)
			{
				if (p.Key is Transform) continue;
				copyFields(p.Key, p.Value, map, 0);
				Placeholders.Bind(p.Value);
			}
			clone.name = srcGo.name + "(Clone)";
			if (_parent != null) clone.m_transform.setParentRaw(_parent, _worldPositionStays);
			if (_place != null) _place(clone.m_transform);
			foreach (KeyValuePair<Component, Component> p in pairs)
			{
				if (!(p.Value is Transform)) EngineHost.OnComponentCloned(p.Value);
			}
			EngineHost.RefreshActive(clone);
			object result;
			map.TryGetValue(_original, out result);
			return (Object)result;
		}

		private static GameObject cloneTree(GameObject _src, Transform _parent, Dictionary<object, object> _map, List<KeyValuePair<Component, Component>> _pairs)
		{
			GameObject go = new GameObject(_src.name, false);
			go.m_activeSelf = _src.m_activeSelf;
			go.layer = _src.layer;
			go.tag = _src.tag;
			go.m_placeholder = _src.m_placeholder;
			go.m_placeholderDepth = _src.m_placeholderDepth;
			go.m_viewArrays = _src.m_viewArrays;
			go.m_viewRefs = _src.m_viewRefs;
			go.m_viewBinds = _src.m_viewBinds;
			_map[_src] = go;
			if (_parent != null) go.m_transform.setParentRaw(_parent, false);
			go.m_transform.copyLocal(_src.m_transform);
			_map[_src.m_transform] = go.m_transform;
			_pairs.Add(new KeyValuePair<Component, Component>(_src.m_transform, go.m_transform));
			foreach (Component c in _src.m_components)
			{
				if (c is Transform || c.m_destroyed) continue;
				Component cc = (Component)createInstance(c.GetType());
				go.attach(cc);
				_map[c] = cc;
				_pairs.Add(new KeyValuePair<Component, Component>(c, cc));
			}
			foreach (Transform child in _src.m_transform.m_children)
			{
				if (child.m_gameObject.m_destroyed) continue;
				cloneTree(child.m_gameObject, go.m_transform, _map, _pairs);
			}
			return go;
		}

		private static object createInstance(Type _type)
		{
			ConstructorInfo ctor = _type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
			if (ctor != null) return ctor.Invoke(null);
			return RuntimeHelpers.GetUninitializedObject(_type);
		}

		private static bool isEngineType(Type _t) { return _t.Assembly == typeof(Object).Assembly; }

		private static void copyFields(object _src, object _dst, Dictionary<object, object> _map, int _depth)
		{
			for (Type t = _src.GetType(); t != null && t != typeof(object) && t != typeof(Object); t = t.BaseType)
			{
				bool engine = isEngineType(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsInitOnly || f.IsLiteral) continue;
					Type ft = f.FieldType;
					if (typeof(Events.UnityEventBase).IsAssignableFrom(ft) && !ft.IsAbstract && f.GetValue(_src) != null && f.GetValue(_dst) == null)
					{
						f.SetValue(_dst, Activator.CreateInstance(ft));	// the clone's serialized event, without the listeners added at run time
					}
					if (typeof(Events.UnityEventBase).IsAssignableFrom(ft) || typeof(Delegate).IsAssignableFrom(ft)) continue;
					if (!engine)
					{
						if (!(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
						if (!isSerializable(ft, 0)) continue;
					}
					f.SetValue(_dst, copyValue(f.GetValue(_src), _map, _depth));
				}
			}
		}

		private static bool isSerializable(Type _t, int _depth)
		{
			if (_t.IsPrimitive || _t.IsEnum || _t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(_t)) return true;
			if (isEngineType(_t) && _t.IsValueType) return true;
			if (_depth > 1) return false;
			if (_t.IsArray) return _t.GetArrayRank() == 1 && isSerializable(_t.GetElementType(), _depth + 1);
			if (_t.IsGenericType && _t.GetGenericTypeDefinition() == typeof(List<>)) return isSerializable(_t.GetGenericArguments()[0], _depth + 1);
			if (_t.IsGenericType || _t.IsAbstract || _t.IsInterface) return false;
			return _t.IsDefined(typeof(SerializableAttribute), false) || isEngineType(_t);
		}

		private static object copyValue(object _v, Dictionary<object, object> _map, int _depth)
		{
			if (_v == null) return null;
			if (_v is Object)
			{
				object mapped;
				return _map.TryGetValue(_v, out mapped) ? mapped : _v;
			}
			Type t = _v.GetType();
			if (t.IsPrimitive || t.IsEnum || t.IsValueType || _v is string) return _v;
			if (_depth > 7) return null;
			if (t.IsArray)
			{
				Array src = (Array)_v;
				if (src.Rank != 1) return src.Clone();
				Array dst = Array.CreateInstance(t.GetElementType(), src.Length);
				for (int i = 0; i < src.Length; i++) dst.SetValue(copyValue(src.GetValue(i), _map, _depth + 1), i);
				return dst;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
			{
				System.Collections.IList src = (System.Collections.IList)_v;
				System.Collections.IList dst = (System.Collections.IList)Activator.CreateInstance(t);
				foreach (object e in src) dst.Add(copyValue(e, _map, _depth + 1));
				return dst;
			}
			if (t.IsDefined(typeof(SerializableAttribute), false) || isEngineType(t))
			{
				if (typeof(Delegate).IsAssignableFrom(t)) return _v;
				object copy = createInstance(t);
				copyFields(_v, copy, _map, _depth + 1);
				return copy;
			}
			return _v;
		}
	}
}
