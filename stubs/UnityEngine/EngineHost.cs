// The engine stand-in (not Unity): EngineHost is the engine's own loop, which host/ and the tests drive.
// It keeps the scene (every GameObject, in creation order), runs the MonoBehaviour life cycle, the coroutines, Invoke timers and
// delayed destruction, and acts as the input system and the device (Tap, Hold, Drag, Press, Type, Restart). Time advances by a fixed
// 1/30 s per frame, so runs repeat exactly.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
	public static class EngineHost
	{
		public const float FrameTime = 1f / 30f;

		public static string DataPath = Path.Combine(Path.GetTempPath(), "engine_data");
		public static string ResourcesPath = "Resources";

		public static event Action<string> Log;

		/// <summary>Set by Application.Quit.</summary>
		public static bool QuitRequested;

		// user layers by name (8..31), in the order first asked for
		private static List<string> s_userLayers = new List<string>();

		internal static int UserLayer(string _name)
		{
			int i = s_userLayers.IndexOf(_name);
			if (i < 0)
			{
				if (s_userLayers.Count >= 24) return -1;
				s_userLayers.Add(_name);
				i = s_userLayers.Count - 1;
			}
			return 8 + i;
		}

		private static List<GameObject> s_objects = new List<GameObject>();
		private static List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
		private static List<Coroutine> s_coroutines = new List<Coroutine>();
		private static List<InvokeEntry> s_invokes = new List<InvokeEntry>();
		private static List<Object> s_pendingDestroy = new List<Object>();
		private static List<KeyValuePair<float, Object>> s_timedDestroy = new List<KeyValuePair<float, Object>>();
		private static bool s_inEndOfFrame = false;

		private const int WaitNextFrame = 0;
		private const int WaitSeconds = 1;
		private const int WaitEndOfFrame = 2;
		private const int WaitChild = 3;
		private const int WaitCustom = 4;

		private class InvokeEntry
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Time;
		}

		internal static void WriteLog(string _line)
		{
			Console.WriteLine(_line);
			Action<string> log = Log;
			if (log != null) log(_line);
		}

		// ---- the scene ----

		internal static void Register(GameObject _go)
		{
			s_objects.Add(_go);
		}

		internal static List<GameObject> AllObjects()
		{
			List<GameObject> result = new List<GameObject>(s_objects.Count);
			foreach (GameObject go in s_objects)
			{
				if (!go.m_destroyed) result.Add(go);
			}
			return result;
		}

		public static GameObject[] Roots()
		{
			List<GameObject> result = new List<GameObject>();
			foreach (GameObject go in s_objects)
			{
				if (!go.m_destroyed && go.m_transform.m_parent == null) result.Add(go);
			}
			return result.ToArray();
		}

		/// <summary>"Root/child/grandchild" from the roots (active roots first); a part "Name[2]" is the second sibling of that name,
		/// a part without a number the first of that name that has the rest. Nothing is made on demand: a missing path is null.</summary>
		public static GameObject FindPath(string _path)
		{
			if (string.IsNullOrEmpty(_path)) return null;
			List<GameObject> roots = new List<GameObject>();
			foreach (GameObject root in Roots()) if (root.activeSelf) roots.Add(root);
			foreach (GameObject root in Roots()) if (!root.activeSelf) roots.Add(root);
			return findIn(roots, _path.Trim().Trim('/').Split('/'), 0);
		}

		private static GameObject findIn(List<GameObject> _candidates, string[] _parts, int _at)
		{
			string name = _parts[_at];
			int nth = 0;
			int open = name.LastIndexOf('[');
			if (open > 0 && name.EndsWith("]") && int.TryParse(name.Substring(open + 1, name.Length - open - 2), out nth)) name = name.Substring(0, open);
			int seen = 0;
			foreach (GameObject go in _candidates)
			{
				if (go.m_destroyed || go.name != name || (nth > 0 && ++seen != nth)) continue;
				if (_at == _parts.Length - 1) return go;
				List<GameObject> children = new List<GameObject>();
				foreach (Transform c in go.m_transform.m_children) children.Add(c.m_gameObject);
				GameObject found = findIn(children, _parts, _at + 1);
				if (found != null || nth > 0) return found;
			}
			return null;
		}

		/// <summary>The object's path as FindPath takes it, with "[N]" where siblings share its name.</summary>
		public static string PathOf(GameObject _go)
		{
			Transform t = _go.transform;
			IEnumerable<Transform> siblings = t.m_parent != null ? (IEnumerable<Transform>)t.m_parent.m_children : Array.ConvertAll(Roots(), (GameObject g) => g.transform);
			int nth = 0, count = 0;
			foreach (Transform s in siblings)
			{
				if (s.m_gameObject.m_destroyed || s.m_gameObject.name != _go.name) continue;
				count++;
				if (s == t) nth = count;
			}
			string part = count > 1 ? _go.name + "[" + nth + "]" : _go.name;
			return t.m_parent == null ? part : PathOf(t.m_parent.m_gameObject) + "/" + part;
		}

		/// <summary>The app closed and started again: every object gone (as Reset), what PlayerPrefs held saved as the engine does on
		/// quit, and the saved data kept; clean: a new device, the saved data gone. The host then sets up the first scene again.</summary>
		public static void Restart(bool _clean)
		{
			if (!_clean) PlayerPrefs.Save();
			Reset();
			if (_clean && Directory.Exists(DataPath)) Directory.Delete(DataPath, true);
		}

		/// <summary>A fresh start: every object destroyed, no coroutines or timers, time and frame count 0, PlayerPrefs in memory cleared.</summary>
		public static void Reset()
		{
			// newest first, so that what the others' OnDestroy use goes last; objects made by OnDestroy handlers go too. Each root goes
			// down in a frame of its own before any frame of a run (a negative one), as scenes unload one by one.
			for (int pass = 0; pass < 8 && Roots().Length > 0; pass++)
			{
				GameObject[] roots = Roots();
				Array.Reverse(roots);
				foreach (GameObject go in roots)
				{
					Time.outsideFrames();
					try { DestroyNow(go); }
					catch (Exception e) { LogException(e); }
				}
			}
			s_objects.Clear();
			s_behaviours.Clear();
			s_coroutines.Clear();
			s_invokes.Clear();
			s_pendingDestroy.Clear();
			s_timedDestroy.Clear();
			s_inEndOfFrame = false;
			QuitRequested = false;
			Time.reset();
			Input.reset();
			PlayerPrefs.reset();
			Resources.reset();
			Random.InitState(0);
		}

		// ---- life cycle ----

		private class Messages
		{
			public MethodInfo Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy;
		}

		private static Dictionary<Type, Messages> s_messages = new Dictionary<Type, Messages>();
		private static Dictionary<KeyValuePair<Type, string>, MethodInfo> s_methods = new Dictionary<KeyValuePair<Type, string>, MethodInfo>();

		// a method of the script by name (any visibility, declared on the type or a base of it below MonoBehaviour)
		internal static MethodInfo FindMethod(Type _type, string _name, int _argCount)
		{
			KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(_type, _name + "/" + _argCount);
			MethodInfo found;
			if (s_methods.TryGetValue(key, out found)) return found;
			for (Type t = _type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != _name || m.IsGenericMethodDefinition) continue;
					int n = m.GetParameters().Length;
					if (n == _argCount)
					{
						found = m;
						break;
					}
				}
				if (found != null) break;
			}
			s_methods[key] = found;
			return found;
		}

		private static Messages messagesOf(Type _type)
		{
			Messages m;
			if (s_messages.TryGetValue(_type, out m)) return m;
			m = new Messages();
			m.Awake = FindMethod(_type, "Awake", 0);
			m.OnEnable = FindMethod(_type, "OnEnable", 0);
			m.Start = FindMethod(_type, "Start", 0);
			m.Update = FindMethod(_type, "Update", 0);
			m.LateUpdate = FindMethod(_type, "LateUpdate", 0);
			m.OnDisable = FindMethod(_type, "OnDisable", 0);
			m.OnDestroy = FindMethod(_type, "OnDestroy", 0);
			s_messages[_type] = m;
			return m;
		}

		internal static void LogException(Exception _e)
		{
			while (_e is TargetInvocationException && _e.InnerException != null) _e = _e.InnerException;
			// the first three frames of the game's own code (the engine's reflection calls left out)
			string where = "";
			int shown = 0;
			foreach (string raw in (_e.StackTrace ?? "").Split('\n'))
			{
				string frame = raw.Trim();
				if (frame.Length == 0 || frame.StartsWith("at System.Reflection.") || frame.StartsWith("at UnityEngine.EngineHost.")) continue;
				where += " | " + frame;
				if (++shown == 3) break;
			}
			WriteLog("[Exception] " + _e.GetType().Name + ": " + _e.Message + where);
		}

		private static object call(MonoBehaviour _mb, MethodInfo _m, object[] _args)
		{
			if (_m == null) return null;
			try
			{
				return _m.Invoke(_mb, _args);
			}
			catch (Exception e)
			{
				LogException(e);
				return null;
			}
		}

		// Invoke: the method by name, without arguments
		private static bool callByName(MonoBehaviour _mb, string _name)
		{
			MethodInfo m = FindMethod(_mb.GetType(), _name, 0);
			if (m == null) return false;
			call(_mb, m, null);
			return true;
		}

		internal static IEnumerator CallForEnumerator(MonoBehaviour _mb, string _name, object _arg)
		{
			MethodInfo m = _arg != null ? FindMethod(_mb.GetType(), _name, 1) : null;
			object[] args = null;
			if (m != null) args = new object[] { _arg };
			else
			{
				m = FindMethod(_mb.GetType(), _name, 0);
				if (m == null)
				{
					m = FindMethod(_mb.GetType(), _name, 1);
					if (m != null) args = new object[] { _arg };
				}
			}
			if (m == null)
			{
				Debug.LogError("Coroutine '" + _name + "' couldn't be started!");
				return null;
			}
			return call(_mb, m, args) as IEnumerator;
		}

		internal static void OnComponentAdded(Component _c)
		{
			MonoBehaviour mb = _c as MonoBehaviour;
			if (mb == null || _c.m_gameObject.m_asset) return;
			registerBehaviour(mb);
			refreshBehaviour(mb);
		}

		// a component of a new clone: it joins the scene; RefreshActive on the clone runs Awake/OnEnable afterwards
		internal static void OnComponentCloned(Component _c)
		{
			MonoBehaviour mb = _c as MonoBehaviour;
			if (mb != null) registerBehaviour(mb);
		}

		private static void registerBehaviour(MonoBehaviour _mb)
		{
			if (_mb.m_registered) return;
			_mb.m_registered = true;
			s_behaviours.Add(_mb);
		}

		internal static void RefreshBehaviour(Behaviour _b)
		{
			MonoBehaviour mb = _b as MonoBehaviour;
			if (mb != null && mb.m_registered) refreshBehaviour(mb);
		}

		// Awake when the object is first active, OnEnable/OnDisable when (enabled and active) changes
		private static void refreshBehaviour(MonoBehaviour _mb)
		{
			if (_mb.m_destroyed || _mb.m_gameObject == null) return;
			bool active = _mb.m_gameObject.activeInHierarchy;
			Messages msg = messagesOf(_mb.GetType());
			if (active && !_mb.m_awoken)
			{
				_mb.m_awoken = true;
				call(_mb, msg.Awake, null);
				if (_mb.m_destroyed) return;
				active = _mb.m_gameObject.activeInHierarchy;
			}
			bool should = active && _mb.m_enabled && _mb.m_awoken;
			if (should != _mb.m_enabledNotified)
			{
				_mb.m_enabledNotified = should;
				call(_mb, should ? msg.OnEnable : msg.OnDisable, null);
			}
			if (!active) StopCoroutines(_mb, (Coroutine c) => true);
		}

		internal static void RefreshActive(GameObject _go)
		{
			if (_go == null || _go.m_destroyed || _go.m_asset) return;
			foreach (Component c in _go.m_components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.m_registered) refreshBehaviour(mb);
			}
			foreach (Transform child in _go.m_transform.m_children.ToArray())
			{
				RefreshActive(child.m_gameObject);
			}
		}

		// ---- destruction ----

		internal static void ScheduleDestroy(Object _obj, float _t)
		{
			if (_t > 0f) s_timedDestroy.Add(new KeyValuePair<float, Object>(Time.time + _t, _obj));
			else if (!s_pendingDestroy.Contains(_obj)) s_pendingDestroy.Add(_obj);
		}

		private static void processDestroy()
		{
			for (int i = 0; i < s_timedDestroy.Count; i++)
			{
				if (s_timedDestroy[i].Key <= Time.time)
				{
					if (!s_pendingDestroy.Contains(s_timedDestroy[i].Value)) s_pendingDestroy.Add(s_timedDestroy[i].Value);
					s_timedDestroy.RemoveAt(i);
					i--;
				}
			}
			while (s_pendingDestroy.Count > 0)
			{
				Object o = s_pendingDestroy[0];
				s_pendingDestroy.RemoveAt(0);
				DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object _obj)
		{
			if (ReferenceEquals(_obj, null) || _obj.m_destroyed) return;
			GameObject go = _obj as GameObject;
			if (go != null)
			{
				List<GameObject> tree = new List<GameObject>();
				collect(go, tree);
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && mb.m_enabledNotified && !mb.m_destroyed)
						{
							mb.m_enabledNotified = false;
							call(mb, messagesOf(mb.GetType()).OnDisable, null);
						}
					}
				}
				foreach (GameObject g in tree)
				{
					foreach (Component c in g.m_components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && mb.m_awoken && !mb.m_destroyed)
						{
							call(mb, messagesOf(mb.GetType()).OnDestroy, null);
						}
					}
				}
				if (go.m_transform.m_parent != null) go.m_transform.m_parent.m_children.Remove(go.m_transform);
				go.m_transform.m_parent = null;
				foreach (GameObject g in tree)
				{
					g.m_destroyed = true;
					foreach (Component c in g.m_components) forget(c);
					s_objects.Remove(g);
				}
				return;
			}
			Component comp = _obj as Component;
			if (comp != null)
			{
				if (comp is Transform)
				{
					Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
					return;
				}
				MonoBehaviour mb = comp as MonoBehaviour;
				if (mb != null)
				{
					if (mb.m_enabledNotified)
					{
						mb.m_enabledNotified = false;
						call(mb, messagesOf(mb.GetType()).OnDisable, null);
					}
					if (mb.m_awoken) call(mb, messagesOf(mb.GetType()).OnDestroy, null);
				}
				if (comp.m_gameObject != null) comp.m_gameObject.m_components.Remove(comp);
				forget(comp);
				return;
			}
			_obj.m_destroyed = true;
		}

		private static void collect(GameObject _go, List<GameObject> _list)
		{
			_list.Add(_go);
			foreach (Transform c in _go.m_transform.m_children) collect(c.m_gameObject, _list);
		}

		private static void forget(Component _c)
		{
			_c.m_destroyed = true;
			MonoBehaviour mb = _c as MonoBehaviour;
			if (ReferenceEquals(mb, null)) return;   // not ==: the component is already marked destroyed
			if (mb.m_registered) s_behaviours.Remove(mb);
			mb.m_registered = false;
			StopCoroutines(mb, (Coroutine c) => true);
			s_invokes.RemoveAll((InvokeEntry e) => e.Owner == mb);
		}

		// ---- coroutines ----

		internal static Coroutine StartCoroutine(MonoBehaviour _owner, IEnumerator _routine, string _name)
		{
			if (_routine == null)
			{
				Debug.LogError("StartCoroutine: routine is null");
				return null;
			}
			if (_owner.m_destroyed || _owner.m_gameObject == null || !_owner.m_gameObject.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + _owner.name + "' is inactive!");
				return null;
			}
			Coroutine c = new Coroutine();
			c.m_owner = _owner;
			c.m_routine = _routine;
			c.m_methodName = _name;
			s_coroutines.Add(c);
			advance(c);
			return c;
		}

		internal static void StopCoroutines(MonoBehaviour _owner, Predicate<Coroutine> _match)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_owner == (object)_owner && _match(c))
				{
					c.m_done = true;
					s_coroutines.Remove(c);
				}
			}
		}

		private static void advance(Coroutine _c)
		{
			while (!_c.m_done)
			{
				bool moved;
				try
				{
					moved = _c.m_routine.MoveNext();
				}
				catch (Exception e)
				{
					LogException(e);
					_c.m_done = true;
					s_coroutines.Remove(_c);
					return;
				}
				if (_c.m_done) return;   // stopped from inside
				if (!moved)
				{
					finish(_c);
					return;
				}
				object y = _c.m_routine.Current;
				_c.m_child = null;
				_c.m_ready = null;
				if (y == null)
				{
					_c.m_kind = WaitNextFrame;
					_c.m_resumeFrame = Time.frameCount + 1;
				}
				else if (y is WaitForSeconds)
				{
					_c.m_kind = WaitSeconds;
					_c.m_until = Time.time + ((WaitForSeconds)y).m_seconds;
					_c.m_resumeFrame = Time.frameCount + 1;
				}
				else if (y is WaitForEndOfFrame)
				{
					_c.m_kind = WaitEndOfFrame;
					_c.m_resumeFrame = s_inEndOfFrame ? Time.frameCount + 1 : Time.frameCount;
				}
				else if (y is Coroutine || y is IEnumerator && !(y is CustomYieldInstruction))
				{
					Coroutine child = y as Coroutine;
					if (child == null)
					{
						child = new Coroutine();
						child.m_owner = _c.m_owner;
						child.m_routine = (IEnumerator)y;
						s_coroutines.Add(child);
						advance(child);
					}
					if (child.m_done) continue;
					_c.m_kind = WaitChild;
					_c.m_child = child;
					if (child.m_waiters == null) child.m_waiters = new List<Coroutine>();
					child.m_waiters.Add(_c);
				}
				else if (y is CustomYieldInstruction)
				{
					CustomYieldInstruction cy = (CustomYieldInstruction)y;
					if (!cy.keepWaiting) { _c.m_kind = WaitNextFrame; _c.m_resumeFrame = Time.frameCount + 1; }
					else { _c.m_kind = WaitCustom; _c.m_ready = () => !cy.keepWaiting; }
				}
				else if (y is AsyncOperation)
				{
					AsyncOperation op = (AsyncOperation)y;
					_c.m_kind = WaitCustom;
					_c.m_ready = () => op.isDone;
					_c.m_resumeFrame = Time.frameCount + 1;
				}
				else
				{
					_c.m_kind = WaitNextFrame;
					_c.m_resumeFrame = Time.frameCount + 1;
				}
				return;
			}
		}

		private static void finish(Coroutine _c)
		{
			_c.m_done = true;
			s_coroutines.Remove(_c);
			if (_c.m_waiters == null) return;
			foreach (Coroutine w in _c.m_waiters.ToArray())
			{
				if (!w.m_done && w.m_kind == WaitChild && w.m_child == _c) advance(w);
			}
		}

		private static void runCoroutines(bool _endOfFrame)
		{
			foreach (Coroutine c in s_coroutines.ToArray())
			{
				if (c.m_done) continue;
				bool ready;
				switch (c.m_kind)
				{
					case WaitNextFrame: ready = !_endOfFrame && Time.frameCount >= c.m_resumeFrame; break;
					case WaitSeconds: ready = !_endOfFrame && Time.frameCount >= c.m_resumeFrame && Time.time >= c.m_until; break;
					case WaitEndOfFrame: ready = _endOfFrame && Time.frameCount >= c.m_resumeFrame; break;
					case WaitCustom:
						ready = false;
						if (!_endOfFrame && Time.frameCount >= c.m_resumeFrame)
						{
							try { ready = c.m_ready(); }
							catch (Exception e) { LogException(e); c.m_done = true; s_coroutines.Remove(c); }
						}
						break;
					default: ready = false; break;
				}
				if (ready) advance(c);
			}
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour _owner, string _method, float _time)
		{
			InvokeEntry e = new InvokeEntry();
			e.Owner = _owner;
			e.Method = _method;
			e.Time = Time.time + Math.Max(0f, _time);
			s_invokes.Add(e);
		}

		internal static void CancelInvoke(MonoBehaviour _owner, string _method)
		{
			s_invokes.RemoveAll((InvokeEntry e) => e.Owner == _owner && (_method == null || e.Method == _method));
		}

		internal static bool IsInvoking(MonoBehaviour _owner, string _method)
		{
			return s_invokes.Exists((InvokeEntry e) => e.Owner == _owner && (_method == null || e.Method == _method));
		}

		private static void runInvokes()
		{
			foreach (InvokeEntry e in s_invokes.ToArray())
			{
				if (!s_invokes.Contains(e) || e.Time > Time.time) continue;
				s_invokes.Remove(e);
				if (e.Owner.m_destroyed) continue;
				if (!callByName(e.Owner, e.Method)) Debug.LogError("Trying to Invoke method: " + e.Owner.GetType().Name + "." + e.Method + " couldn't be called.");
			}
		}

		// ---- the frame ----

		/// <summary>Runs frames: Start for new scripts, Update, Invoke timers, coroutines, LateUpdate, end-of-frame coroutines, destruction.</summary>
		public static void Step(int _frames = 1)
		{
			for (int i = 0; i < _frames; i++) frame();
		}

		private static void frame()
		{
			Time.advance(FrameTime);
			for (int pass = 0; pass < 8; pass++)
			{
				bool any = false;
				foreach (MonoBehaviour mb in s_behaviours.ToArray())
				{
					if (mb.m_started || mb.m_destroyed || !mb.m_awoken || !mb.isActiveAndEnabled) continue;
					mb.m_started = true;
					any = true;
					object r = call(mb, messagesOf(mb.GetType()).Start, null);
					if (r is IEnumerator && !mb.m_destroyed) StartCoroutine(mb, (IEnumerator)r, "Start");
				}
				if (!any) break;
			}
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!mb.m_started || mb.m_destroyed || !mb.isActiveAndEnabled) continue;
				MethodInfo m = messagesOf(mb.GetType()).Update;
				if (m != null) call(mb, m, null);
			}
			runInvokes();
			runCoroutines(false);
			foreach (MonoBehaviour mb in s_behaviours.ToArray())
			{
				if (!mb.m_started || mb.m_destroyed || !mb.isActiveAndEnabled) continue;
				MethodInfo m = messagesOf(mb.GetType()).LateUpdate;
				if (m != null) call(mb, m, null);
			}
			processDestroy();
			s_inEndOfFrame = true;
			runCoroutines(true);
			s_inEndOfFrame = false;
			processDestroy();
		}

		// ---- input ----

		/// <summary>The object's point on the screen as its camera shows it: under a canvas, its root canvas's camera (a canvas without
		/// one draws in screen pixels); elsewhere (a 3D object) the camera that has it in view, of several the one drawn last (highest
		/// depth, then newest), aiming at the middle of a sprite standing on it.</summary>
		public static Vector3 ScreenPoint(GameObject _go)
		{
			Vector3 p = _go.transform.position;
			List<Camera> canvasCameras = new List<Camera>();
			Camera best = null;
			foreach (GameObject go in AllObjects())
			{
				foreach (Component c in go.m_components)
				{
					if (c is Canvas && ((Canvas)c).worldCamera != null) canvasCameras.Add(((Canvas)c).worldCamera);
				}
			}
			Canvas canvas = null;	// the root canvas: a nested one draws as its root does
			for (Transform t = _go.transform; t != null; t = t.m_parent)
			{
				foreach (Component c in t.m_gameObject.m_components) if (c is Canvas) canvas = (Canvas)c;
			}
			if (canvas != null) return canvas.worldCamera != null ? canvas.worldCamera.WorldToScreenPoint(p) : p;
			// a sprite standing on the object (a board of the map): its middle, as far above the point as the touch code measures it
			foreach (SpriteRenderer sr in _go.GetComponentsInChildren<SpriteRenderer>())
			{
				if (sr.sprite == null) continue;
				p += Vector3.up * sr.sprite.rect.height * sr.transform.lossyScale.y / 2f;
				break;
			}
			foreach (GameObject go in AllObjects())
			{
				foreach (Component c in go.m_components)
				{
					Camera cam = c as Camera;
					if (cam == null || !cam.isActiveAndEnabled || canvasCameras.Contains(cam) || (best != null && best.depth > cam.depth)) continue;
					Vector3 s = cam.WorldToScreenPoint(p);
					if (s.z > 0f && s.x >= 0f && s.x <= Screen.width && s.y >= 0f && s.y <= Screen.height) best = cam;
				}
			}
			return best != null ? best.WorldToScreenPoint(p) : p;
		}

		private static GameObject target(string _path)
		{
			GameObject go = FindPath(_path);
			return go != null && go.activeInHierarchy ? go : null;
		}

		// Who takes the pointer events of a press: a canvas object or one with its own handler, itself; elsewhere (a 3D object) the UI
		// laid over the view to catch its touches, which the stand-in cannot hit-test (no layout): the newest active object under a
		// canvas with a drag handler that is no button (a touch mask, a scroll view; asked without making one on a placeholder). _go
		// when there is none.
		private static GameObject receiver(GameObject _go)
		{
			if (_go != null && (_go.GetComponentInParent<Canvas>() != null || ExecuteEvents.GetEventHandler<IPointerDownHandler>(_go) != null || ExecuteEvents.GetEventHandler<IPointerClickHandler>(_go) != null)) return _go;
			List<GameObject> all = AllObjects();
			for (int i = all.Count - 1; i >= 0; i--)
			{
				if (all[i].activeInHierarchy && ExecuteEvents.GetEventHandler<IDragHandler>(all[i]) == all[i] && !all[i].m_components.Exists((Component c) => c is UI.Button) && all[i].GetComponentInParent<Canvas>() != null) return all[i];
			}
			return _go;
		}

		private static PointerEventData pointer(Vector3 _screen)
		{
			PointerEventData data = new PointerEventData(EventSystem.current);
			data.position = new Vector2(_screen.x, _screen.y);
			return data;
		}

		// Pressed at the object's screen point (Input sees it); _go becomes the object that takes the pointer events.
		private static PointerEventData pressAt(ref GameObject _go, out Vector3 _screen)
		{
			_screen = ScreenPoint(_go);
			_go = receiver(_go);
			Input.press(_screen);
			return pointer(_screen);
		}

		// The pointer events of the input module run in a frame's Update; what they destroy is gone before the next frame's Update.
		private static void pointerDown(GameObject _go, PointerEventData _data)
		{
			ExecuteEvents.ExecuteHierarchy<IPointerDownHandler>(_go, (IPointerDownHandler h) => h.OnPointerDown(_data));
			processDestroy();
		}

		private static void pointerUp(GameObject _go, PointerEventData _data, bool _click)
		{
			ExecuteEvents.ExecuteHierarchy<IPointerUpHandler>(_go, (IPointerUpHandler h) => h.OnPointerUp(_data));
			if (_click && _go.activeInHierarchy) ExecuteEvents.ExecuteHierarchy<IPointerClickHandler>(_go, (IPointerClickHandler h) => h.OnPointerClick(_data));
			processDestroy();
		}

		/// <summary>A tap on the object: pressed at its screen point (Input sees it on the next frame), pointer down, up and click, each
		/// to the nearest handler up the hierarchy (Button.onClick and the Toggle flip come from their click handlers). False when
		/// the object is missing or inactive.</summary>
		public static bool Tap(string _path)
		{
			GameObject go = target(_path);
			if (go == null) return false;
			PointerEventData data = pressAt(ref go, out Vector3 s);
			Input.release();
			pointerDown(go, data);
			pointerUp(go, data, true);
			return true;
		}

		/// <summary>The object pressed for _frames frames (stepped here), then released: a long press. The release is no click: the
		/// engine clicks only what is under the finger then, and what a long press opens lies over the object.</summary>
		public static bool Hold(string _path, int _frames)
		{
			GameObject go = target(_path);
			if (go == null) return false;
			PointerEventData data = pressAt(ref go, out Vector3 s);
			pointerDown(go, data);
			Step(_frames);
			Input.release();
			pointerUp(go, data, false);
			return true;
		}

		/// <summary>Pressed at the object's screen point, moved by (_dx, _dy) pixels over _frames frames (stepped here) and released:
		/// Input held and moving, and the drag events to the nearest drag handler up from the object. No click.</summary>
		public static bool Drag(string _path, float _dx, float _dy, int _frames)
		{
			GameObject go = target(_path);
			if (go == null) return false;
			PointerEventData data = pressAt(ref go, out Vector3 s);
			pointerDown(go, data);
			Step(1);
			int n = Math.Max(1, _frames);
			for (int i = 1; i <= n; i++)
			{
				Vector3 now = s + new Vector3(_dx * i / n, _dy * i / n, 0f);
				data.delta = new Vector2(now.x - data.position.x, now.y - data.position.y);
				data.position = new Vector2(now.x, now.y);
				data.dragging = true;
				Input.move(now);
				if (i == 1) ExecuteEvents.ExecuteHierarchy<IBeginDragHandler>(go, (IBeginDragHandler h) => h.OnBeginDrag(data));
				ExecuteEvents.ExecuteHierarchy<IDragHandler>(go, (IDragHandler h) => h.OnDrag(data));
				processDestroy();
				Step(1);
			}
			Input.release();
			data.dragging = false;
			pointerUp(go, data, false);
			ExecuteEvents.ExecuteHierarchy<IEndDragHandler>(go, (IEndDragHandler h) => h.OnEndDrag(data));
			processDestroy();
			return true;
		}

		/// <summary>A touch at a screen point, as Input sees it (the game's own touch code reads it); its pointer events go to the UI
		/// that catches touches on a 3D view, if any.</summary>
		public static void Press(float _x, float _y)
		{
			PointerEventData data = pointer(new Vector3(_x, _y, 0f));
			GameObject go = receiver(null);
			Input.press(new Vector3(_x, _y, 0f));
			Input.release();
			if (go == null) return;
			pointerDown(go, data);
			pointerUp(go, data, true);
		}

		/// <summary>InputField.text = text, then its onEndEdit; on a Slider, its value. False when there is neither at the path.</summary>
		public static bool Type(string _path, string _text)
		{
			GameObject go = target(_path);
			if (go == null) return false;
			UI.InputField field = null;
			UI.Slider slider = null;
			foreach (Component c in go.m_components)
			{
				if (field == null) field = c as UI.InputField;
				if (slider == null) slider = c as UI.Slider;
			}
			float value = 0f;
			if (field == null && (slider == null || !float.TryParse(_text, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))) return false;
			try
			{
				if (field == null) slider.value = value;
				else
				{
					field.text = _text;
					field.onEndEdit.Invoke(field.text);
				}
			}
			catch (Exception e)
			{
				LogException(e);
			}
			return true;
		}
	}
}
