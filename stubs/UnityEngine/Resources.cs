// The engine stand-in (not Unity): Resources, TextAsset, AssetBundle and WWW.
//
// Assets. The art and prefabs of the game do not exist here. Resources.Load(path, type):
//  - a text asset that the project ships is read from EngineHost.ResourcesPath/<path>.<any extension but .view> (TextAsset.text/bytes);
//  - a GameObject (or untyped) request for anything else gives a placeholder prefab: an asset GameObject named after the last part of
//    the path, outside the scene (its scripts do not run until it is instantiated), with GameObject.IsPlaceholder true;
//  - Sprite/Texture2D/Material/Font/AudioClip/... give a blank asset named after the last part of the path; TextAsset that is not shipped
//    gives null. The same path and type give the same asset each time.
// A placeholder and its clones: Find/FindChild of a missing path makes placeholder children, GetComponent<T> adds T on first ask,
// and each component added gets blank placeholders in its serialized reference fields (see Placeholders in GameObject.cs).
//
// The .view file. What a prefab's scripts search recursively or index cannot be made on demand, so the plainest view of such a prefab
// ships as EngineHost.ResourcesPath/<prefab path>.view, a text file read when the placeholder prefab is made. One entry a line:
//     # a comment (blank lines are skipped too)
//     Panel/List/Item                 make this child path (each part a placeholder child, in file order)
//     Panel/List/Item <Button, Text>  ... and add these components to its last part (C# type names, namespace optional)
//     . <CharaFrame>                  components for the prefab root itself
//     icons[3]                        an array or List field named `icons` of the root's scripts gets 3 elements
//     Panel/List.items[5]             the same for the scripts on the child Panel/List
//     Panel/List.owner = .            the field `owner` of the scripts on Panel/List refers to the object at the path after `=` (from the
//                                     prefab root; `.` is the root itself): that GameObject, or its component of the field's type, as a
//                                     prefab that sets two fields to one object (`field = Path` for the root's own scripts)
//     statusUI = -                    the field `statusUI` of the root's scripts stays empty (the prefab leaves it to the code to set)
//     List.ColumnNum = 4              a serialized value the code reads (a number, true/false, a vector `(x, y, z)`) in that field of
//     point/p1.localPosition = (0, 0, 5)  the scripts on the object; a property of its Transform (a position, a size) is set at once
//     Footer/Sell.onClick -> Sell.PressedSellExecuteCheck   a control's event bound to a public method of a script on the prefab (the
//                                     first one found from the root down; `Path:Class.Method` looks from Path): onClick (a Button is
//                                     added if the object has none), onValueChanged (name its Toggle/Slider), or any event member of a
//                                     component there; pointerDown/pointerUp (pointer down/up, as an EventTrigger would pass them).
//                                     `Method(arg)` passes what the prefab would: a number, true/false or text, or for an object
//                                     parameter the object at that path from the root (`.` the root); without it a method that takes
//                                     one argument gets the event's value (a Toggle's bool, a Slider's float). As a prefab's listener
//                                     it holds its objects from the clone on, wherever the code moves them.
// Array elements of UnityEngine.Object types are placeholder children named <field><index> (or blank assets); other element
// types are default values. Only names and counts: no layout, art or values.
// A sheet (a texture sliced into sprites) that code loads whole with Resources.LoadAll(path, type) has a .view too: each entry is
// the name of one of its sprites, in order, and LoadAll gives a blank asset of the type for each.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class TextAsset : Object
	{
		private byte[] m_bytes;
		private string m_text;

		public TextAsset() { m_text = ""; m_bytes = new byte[0]; }

		internal TextAsset(string _name, byte[] _bytes)
		{
			name = _name;
			m_bytes = _bytes;
		}

		public string text
		{
			get
			{
				if (m_text == null)
				{
					int start = (m_bytes.Length >= 3 && m_bytes[0] == 0xEF && m_bytes[1] == 0xBB && m_bytes[2] == 0xBF) ? 3 : 0;
					m_text = Encoding.UTF8.GetString(m_bytes, start, m_bytes.Length - start);
				}
				return m_text;
			}
		}

		public byte[] bytes { get { return m_bytes; } }

		public override string ToString() { return text; }
	}

	public static class Resources
	{
		private static Dictionary<string, Object> s_cache = new Dictionary<string, Object>();

		internal static void reset() { s_cache.Clear(); }

		// the shipped file for a resource path (any extension except .view/.meta), or null
		private static string findFile(string _path)
		{
			if (string.IsNullOrEmpty(_path) || string.IsNullOrEmpty(EngineHost.ResourcesPath)) return null;
			string full = Path.Combine(EngineHost.ResourcesPath, _path.Replace('\\', '/'));
			string dir = Path.GetDirectoryName(full);
			string name = Path.GetFileName(full);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir))
			{
				string ext = Path.GetExtension(f);
				if (ext == ".view" || ext == ".meta") continue;
				if (string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) return f;
			}
			return null;
		}

		private static string lastPart(string _path)
		{
			string p = _path.Replace('\\', '/').TrimEnd('/');
			int i = p.LastIndexOf('/');
			return i < 0 ? p : p.Substring(i + 1);
		}

		public static Object Load(string _path) { return Load(_path, typeof(Object)); }

		public static T Load<T>(string _path) where T : Object { return Load(_path, typeof(T)) as T; }

		public static Object Load(string _path, Type _type)
		{
			if (_path == null) return null;
			if (_type == null) _type = typeof(Object);
			string key = _path + "|" + _type.FullName;
			Object cached;
			if (s_cache.TryGetValue(key, out cached) && cached != null) return cached;
			Object result = null;
			string file = findFile(_path);
			if (file != null && (_type == typeof(Object) || _type == typeof(TextAsset)))
			{
				result = new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
			}
			else if (_type == typeof(Object) || _type == typeof(GameObject) || typeof(Component).IsAssignableFrom(_type))
			{
				GameObject prefab = PlaceholderPrefab(lastPart(_path), _path);
				result = prefab;
				if (typeof(Component).IsAssignableFrom(_type)) result = prefab.GetComponent(_type);
			}
			else
			{
				result = BlankAsset(_type, lastPart(_path));
			}
			if (result != null) s_cache[key] = result;
			return result;
		}

		// the shipped text assets in the folder at the path; art is never there, so other types give the blank sprites a sheet's
		// .view names, or an empty array
		public static Object[] LoadAll(string _path, Type _type)
		{
			List<Object> result = new List<Object>();
			if (_type != typeof(Object) && _type != typeof(TextAsset))
			{
				string sheet = Path.Combine(EngineHost.ResourcesPath ?? "", (_path ?? "") + ".view");
				if (!File.Exists(sheet)) return result.ToArray();
				foreach (string raw in File.ReadAllLines(sheet))
				{
					string line = raw.Trim();
					if (line.Length > 0 && !line.StartsWith("#")) result.Add(Load(_path + "/" + line, _type));
				}
				return result.ToArray();
			}
			string dir = Path.Combine(EngineHost.ResourcesPath ?? "", _path ?? "");
			if (Directory.Exists(dir))
			{
				foreach (string f in Directory.GetFiles(dir))
				{
					string ext = Path.GetExtension(f);
					if (ext == ".view" || ext == ".meta") continue;
					string rel = string.IsNullOrEmpty(_path) ? Path.GetFileNameWithoutExtension(f) : _path.TrimEnd('/') + "/" + Path.GetFileNameWithoutExtension(f);
					Object o = Load(rel, typeof(TextAsset));
					if (o != null) result.Add(o);
				}
			}
			return result.ToArray();
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }

		// ---- placeholders ----

		internal static GameObject PlaceholderPrefab(string _name, string _viewPath)
		{
			GameObject prefab = new GameObject(_name, true);
			prefab.m_placeholder = true;
			if (_viewPath != null && !string.IsNullOrEmpty(EngineHost.ResourcesPath))
			{
				string view = Path.Combine(EngineHost.ResourcesPath, _viewPath.Replace('\\', '/') + ".view");
				if (File.Exists(view)) ApplyView(prefab, File.ReadAllLines(view), view);
			}
			return prefab;
		}

		private static readonly Regex s_bindLine = new Regex(@"^(?:(.*)\.)?([A-Za-z_]\w*)\s*->\s*(?:(.+?):)?([A-Za-z_]\w*)\.([A-Za-z_]\w*)(?:\((.*)\))?$");
		private static readonly Regex s_valueText = new Regex(@"^(-?[0-9.]+|true|false|\(.*\))$");
		private static readonly Regex s_arrayLine = new Regex(@"^(?:(.*)\.)?([A-Za-z_][A-Za-z0-9_]*)\[(\d+)\]$");
		private static readonly Regex s_refLine = new Regex(@"^(?:(.*)\.)?([A-Za-z_][A-Za-z0-9_]*)\s*=\s*(.+)$");
		private static readonly Regex s_pathLine = new Regex(@"^(.*?)\s*(?:<([^>]*)>)?$");

		internal static void ApplyView(GameObject _prefab, string[] _lines, string _file)
		{
			List<KeyValuePair<GameObject, string>> components = new List<KeyValuePair<GameObject, string>>();
			foreach (string raw in _lines)
			{
				string line = raw.Trim();
				if (line.Length == 0 || line.StartsWith("#")) continue;
				Match m = s_bindLine.Match(line);
				if (m.Success)
				{
					string owner = m.Groups[1].Success && m.Groups[1].Value.Length > 0 ? m.Groups[1].Value : ".";
					GameObject control = viewPath(_prefab, owner);
					if (control.m_viewBinds == null) control.m_viewBinds = new List<ViewBind>();
					control.m_viewBinds.Add(new ViewBind(m.Groups[2].Value, owner == "." ? 0 : owner.Split('/').Length, m.Groups[3].Success ? m.Groups[3].Value : null,
						m.Groups[4].Value, m.Groups[5].Value, m.Groups[6].Success ? m.Groups[6].Value.Trim() : null));
					continue;
				}
				m = s_refLine.Match(line);
				if (m.Success)
				{
					string owner = m.Groups[1].Success && m.Groups[1].Value.Length > 0 ? m.Groups[1].Value : ".";
					GameObject target = viewPath(_prefab, owner);
					System.Reflection.PropertyInfo prop = target.m_transform.GetType().GetProperty(m.Groups[2].Value);
					if (prop != null && s_valueText.IsMatch(m.Groups[3].Value.Trim()))
					{
						prop.SetValue(target.m_transform, ParseValue(m.Groups[3].Value.Trim(), prop.PropertyType));
						continue;
					}
					if (target.m_viewRefs == null) target.m_viewRefs = new Dictionary<string, KeyValuePair<int, string>>();
					target.m_viewRefs[m.Groups[2].Value] = new KeyValuePair<int, string>(owner == "." ? 0 : owner.Split('/').Length, m.Groups[3].Value.Trim());
					continue;
				}
				m = s_arrayLine.Match(line);
				if (m.Success)
				{
					GameObject target = viewPath(_prefab, m.Groups[1].Success ? m.Groups[1].Value : ".");
					if (target.m_viewArrays == null) target.m_viewArrays = new Dictionary<string, int>();
					target.m_viewArrays[m.Groups[2].Value] = int.Parse(m.Groups[3].Value);
					continue;
				}
				m = s_pathLine.Match(line);
				GameObject go = viewPath(_prefab, m.Groups[1].Value);
				if (m.Groups[2].Success)
				{
					foreach (string t in m.Groups[2].Value.Split(','))
					{
						if (t.Trim().Length > 0) components.Add(new KeyValuePair<GameObject, string>(go, t.Trim()));
					}
				}
			}
			foreach (KeyValuePair<GameObject, string> c in components)
			{
				Type type = findType(c.Value);
				if (type == null) Debug.LogWarning(_file + ": no component type " + c.Value);
				else if (c.Key.findComponent(type) == null) c.Key.AddComponent(type);
			}
			addControls(_prefab);
		}

		// a bound object without a component that has the event gets the control the event implies (a Button, the pointer trigger)
		private static void addControls(GameObject _go)
		{
			if (_go.m_viewBinds != null)
			{
				foreach (ViewBind b in _go.m_viewBinds)
				{
					bool found = false;
					foreach (Component c in _go.m_components) found |= Placeholders.EventOf(c, b.Event) != null;
					if (found) continue;
					if (b.Event == "onClick") _go.AddComponent(typeof(UI.Button));
					else if (b.Event == "pointerDown" || b.Event == "pointerUp") _go.AddComponent(typeof(ViewTrigger));
				}
			}
			foreach (Transform child in _go.m_transform.m_children.ToArray()) addControls(child.m_gameObject);
		}

		// a .view value for a field or property of the type: a number, true/false, text, a vector (x, y[, z])
		internal static object ParseValue(string _text, Type _type)
		{
			string s = _text.Trim().Trim('"');
			if (_type == typeof(Vector3) || _type == typeof(Vector2))
			{
				string[] parts = s.Trim('(', ')').Split(',');
				float[] v = new float[3];
				for (int i = 0; i < parts.Length && i < 3; i++) v[i] = float.Parse(parts[i].Trim(), System.Globalization.CultureInfo.InvariantCulture);
				if (_type == typeof(Vector2)) return new Vector2(v[0], v[1]);
				return new Vector3(v[0], v[1], v[2]);
			}
			if (_type.IsEnum) return Enum.Parse(_type, s);
			return Convert.ChangeType(s, _type, System.Globalization.CultureInfo.InvariantCulture);
		}

		private static GameObject viewPath(GameObject _root, string _path)
		{
			if (_path == "." || _path.Length == 0) return _root;
			return _root.transform.Find(_path).gameObject;
		}

		private static Dictionary<string, Type> s_types = new Dictionary<string, Type>();

		internal static Type findType(string _name)
		{
			Type found;
			if (s_types.TryGetValue(_name, out found)) return found;
			foreach (System.Reflection.Assembly a in AppDomain.CurrentDomain.GetAssemblies())
			{
				Type t = a.GetType(_name, false);
				if (t != null && typeof(Component).IsAssignableFrom(t)) { found = t; break; }
				if (found != null) break;
				try
				{
					foreach (Type c in a.GetTypes())
					{
						if (c.Name == _name && typeof(Component).IsAssignableFrom(c)) { found = c; break; }
					}
				}
				catch (System.Reflection.ReflectionTypeLoadException) { }
				if (found != null) break;
			}
			s_types[_name] = found;
			return found;
		}

		/// <summary>A blank asset of the type (no art), or null for types that stay missing (TextAsset).</summary>
		internal static Object BlankAsset(Type _type, string _name)
		{
			Object o = null;
			if (_type == typeof(TextAsset)) return null;
			if (_type == typeof(Sprite))
			{
				Texture2D tex = new Texture2D(4, 4);
				tex.name = _name;
				o = Sprite.Create(tex, new Rect(0f, 0f, 4f, 4f), new Vector2(0.5f, 0.5f));
			}
			else if (_type == typeof(Texture2D) || _type == typeof(Texture)) o = new Texture2D(4, 4);
			else if (_type == typeof(Material)) o = new Material(Shader.Find("Default"));
			else if (_type == typeof(GameObject)) o = PlaceholderPrefab(_name, null);
			else if (!_type.IsAbstract && typeof(Object).IsAssignableFrom(_type) && !typeof(Component).IsAssignableFrom(_type))
			{
				System.Reflection.ConstructorInfo ctor = _type.GetConstructor(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic, null, Type.EmptyTypes, null);
				if (ctor != null) o = (Object)ctor.Invoke(null);
			}
			if (o != null) o.name = _name;
			return o;
		}
	}

	public class AssetBundleRequest : AsyncOperation
	{
		internal Object m_asset;
		public Object asset { get { return m_asset; } }
	}

	// Unity's bundle format cannot be read here: a bundle file that exists opens as a bundle of placeholders
	// (every name is there and loads as Resources would load a missing asset of that name); a missing file gives null.
	public sealed class AssetBundle : Object
	{
		private Dictionary<string, Object> m_assets = new Dictionary<string, Object>();

		public static AssetBundle CreateFromFile(string _path)
		{
			if (string.IsNullOrEmpty(_path) || !File.Exists(_path)) return null;
			AssetBundle b = new AssetBundle();
			b.name = Path.GetFileName(_path);
			return b;
		}

		public bool Contains(string _name) { return !m_destroyed && !string.IsNullOrEmpty(_name); }

		public Object Load(string _name, Type _type)
		{
			if (m_destroyed) return null;
			string key = _name + "|" + _type.FullName;
			Object o;
			if (m_assets.TryGetValue(key, out o)) return o;
			if (_type == typeof(Object) || _type == typeof(GameObject) || typeof(Component).IsAssignableFrom(_type))
			{
				GameObject prefab = Resources.PlaceholderPrefab(_name, _name);
				o = typeof(Component).IsAssignableFrom(_type) ? (Object)prefab.GetComponent(_type) : prefab;
			}
			else
			{
				o = Resources.BlankAsset(_type, _name);
			}
			m_assets[key] = o;
			return o;
		}

		public AssetBundleRequest LoadAsync(string _name, Type _type)
		{
			AssetBundleRequest r = new AssetBundleRequest();
			r.m_asset = Load(_name, _type);
			return r;
		}

		public void Unload(bool _unloadAllLoadedObjects)
		{
			m_assets.Clear();
			m_destroyed = true;
		}
	}

	// A GET over HttpClient (file:// URLs and plain paths read the file). isDone turns true when the answer is in;
	// `yield return www` waits for it.
	public sealed class WWW : CustomYieldInstruction, IDisposable
	{
		private static readonly HttpClient s_client = new HttpClient();

		private Task m_task;
		private byte[] m_bytes;
		private string m_error;
		private Texture2D m_texture;

		public WWW(string _url)
		{
			if (_url.StartsWith("file://", StringComparison.OrdinalIgnoreCase) || !_url.Contains("://"))
			{
				string path = _url;
				if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase)) path = path.Substring(7);
				while (path.StartsWith("//")) path = path.Substring(1);
				try { m_bytes = File.ReadAllBytes(path); }
				catch (Exception e) { m_error = "Couldn't open file " + path + ": " + e.Message; m_bytes = new byte[0]; }
				m_task = Task.CompletedTask;
				return;
			}
			m_task = get(_url);
		}

		private async Task get(string _url)
		{
			try
			{
				HttpResponseMessage res = await s_client.GetAsync(_url).ConfigureAwait(false);
				m_bytes = await res.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
				if (!res.IsSuccessStatusCode) m_error = (int)res.StatusCode + " " + res.ReasonPhrase;
			}
			catch (Exception e)
			{
				m_error = e.Message;
				m_bytes = new byte[0];
			}
		}

		public bool isDone { get { return m_task.IsCompleted; } }
		public override bool keepWaiting { get { return !isDone; } }
		public string error { get { return isDone ? m_error : null; } }
		public byte[] bytes { get { return isDone ? m_bytes : new byte[0]; } }
		public string text { get { return isDone ? Encoding.UTF8.GetString(m_bytes) : ""; } }

		// a blank texture of the image's size (PNG)
		public Texture2D texture
		{
			get
			{
				if (m_texture == null)
				{
					m_texture = new Texture2D(4, 4);
					if (isDone) m_texture.LoadImage(m_bytes);
				}
				return m_texture;
			}
		}

		public void Dispose() { }
	}
}
