// The engine stand-in (not Unity): Debug, Time, Application, Screen, PlayerPrefs, Input, LayerMask, attributes, enums,
// and the Android JNI classes (inert here: there is no Java VM; calls do nothing and answer default values).
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class UnityException : Exception
	{
		public UnityException() { }
		public UnityException(string _message) : base(_message) { }
	}

	// Each message is one line on standard output (and EngineHost.Log).
	public static class Debug
	{
		/// <summary>
		/// Always true in this stub; Unity gives true only in the editor and in development builds.
		/// </summary>
		public static bool isDebugBuild { get { return true; } }

		private static string line(object _message)
		{
			string s = _message == null ? "Null" : _message.ToString();
			return s.Replace("\r\n", "\\n").Replace("\n", "\\n").Replace("\r", "\\n");
		}

		public static void Log(object _message) { EngineHost.WriteLog("[Log] " + line(_message)); }
		public static void LogWarning(object _message) { EngineHost.WriteLog("[Warning] " + line(_message)); }
		public static void LogError(object _message) { EngineHost.WriteLog("[Error] " + line(_message)); }
		public static void LogException(Exception _exception) { EngineHost.LogException(_exception); }
		/// <summary>
		/// Only logs a line here, where Unity pauses the editor.
		/// </summary>
		public static void Break() { EngineHost.WriteLog("[Log] Debug.Break"); }
		/// <summary>
		/// Draws nothing in this stub; Unity shows the line in the editor's Scene view.
		/// </summary>
		public static void DrawLine(Vector3 _start, Vector3 _end, Color _color) { }
	}

	// Fixed step time: every EngineHost.Step frame advances by 1/30 s (scaled by timeScale for time/deltaTime).
	public static class Time
	{
		private static float s_time;
		private static float s_deltaTime = EngineHost.FrameTime;
		private static float s_realtime;
		private static int s_frameCount;
		private static float s_timeScale = 1f;

		public static float time { get { return s_time; } }
		public static float deltaTime { get { return s_deltaTime; } }
		public static float realtimeSinceStartup { get { return s_realtime; } }
		public static int frameCount { get { return s_frameCount; } }

		public static float timeScale
		{
			get { return s_timeScale; }
			set { s_timeScale = value < 0f ? 0f : value; }
		}

		internal static void advance(float _dt)
		{
			s_frameCount++;
			s_deltaTime = _dt * s_timeScale;
			s_time += s_deltaTime;
			s_realtime += _dt;
		}

		internal static void reset()
		{
			s_time = 0f;
			s_realtime = 0f;
			s_frameCount = 0;
			s_timeScale = 1f;
			s_deltaTime = EngineHost.FrameTime;
		}

		internal static void outsideFrames() { s_frameCount = Math.Min(s_frameCount, -1) - 1; }	// -2, -3, ...
	}

	public enum RuntimePlatform
	{
		OSXEditor = 0,
		OSXPlayer = 1,
		WindowsPlayer = 2,
		OSXWebPlayer = 3,
		WindowsWebPlayer = 5,
		WindowsEditor = 7,
		IPhonePlayer = 8,
		Android = 11,
	}

	public enum NetworkReachability
	{
		NotReachable = 0,
		ReachableViaCarrierDataNetwork = 1,
		ReachableViaLocalAreaNetwork = 2,
	}

	// The game is a mobile client; the run takes the Android device path (platform = Android).
	public static class Application
	{
		public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
		public static bool isPlaying { get { return true; } }
		/// <summary>
		/// Fixed at a local network in this stub, where Unity reports the device's actual
		/// connection.
		/// </summary>
		public static NetworkReachability internetReachability { get { return NetworkReachability.ReachableViaLocalAreaNetwork; } }
		public static int targetFrameRate { get; set; }

		private static string folder(string _name)
		{
			string path = Path.Combine(EngineHost.DataPath, _name);
			Directory.CreateDirectory(path);
			return path;
		}

		public static string persistentDataPath { get { return folder("persistent"); } }
		public static string temporaryCachePath { get { return folder("cache"); } }
		public static string dataPath { get { return folder("data"); } }
		public static string streamingAssetsPath { get { return folder("streaming"); } }

		/// <summary>
		/// Only logs the URL here; Unity opens it.
		/// </summary>
		public static void OpenURL(string _url) { EngineHost.WriteLog("[Application] OpenURL " + _url); }

		/// <summary>
		/// Logs and sets EngineHost.QuitRequested instead of closing the application as Unity does
		/// on a device.
		/// </summary>
		public static void Quit() { EngineHost.WriteLog("[Application] Quit"); EngineHost.QuitRequested = true; }
	}

	public struct Resolution
	{
		public int width;
		public int height;
		public int refreshRate;
	}

	public static class SleepTimeout
	{
		public const int NeverSleep = -1;
		public const int SystemSetting = -2;
	}

	// A fixed landscape phone screen.
	public static class Screen
	{
		public static int width { get { return 1136; } }
		public static int height { get { return 640; } }
		public static float dpi { get { return 326f; } }
		public static int sleepTimeout { get; set; }

		public static Resolution currentResolution
		{
			get
			{
				Resolution r = new Resolution();
				r.width = width;
				r.height = height;
				r.refreshRate = 60;
				return r;
			}
		}
	}

	// In memory; Save writes DataPath/prefs.json (a flat JSON object of strings, ints and floats), read back on first use.
	public static class PlayerPrefs
	{
		private static Dictionary<string, object> s_values;

		private static string file { get { return Path.Combine(EngineHost.DataPath, "prefs.json"); } }

		private static Dictionary<string, object> values
		{
			get
			{
				if (s_values == null)
				{
					s_values = new Dictionary<string, object>();
					try
					{
						if (File.Exists(file))
						{
							using (System.Text.Json.JsonDocument doc = System.Text.Json.JsonDocument.Parse(File.ReadAllText(file)))
							{
								foreach (System.Text.Json.JsonProperty p in doc.RootElement.EnumerateObject())
								{
									if (p.Value.ValueKind == System.Text.Json.JsonValueKind.String) s_values[p.Name] = p.Value.GetString();
									else if (p.Value.TryGetInt32(out int i)) s_values[p.Name] = i;
									else s_values[p.Name] = (float)p.Value.GetDouble();
								}
							}
						}
					}
					catch (Exception e)
					{
						Debug.LogWarning("PlayerPrefs: " + e.Message);
					}
				}
				return s_values;
			}
		}

		internal static void reset() { s_values = null; }	// read again from the saved file on next use

		public static void SetInt(string _key, int _value) { values[_key] = _value; }
		public static void SetFloat(string _key, float _value) { values[_key] = _value; }
		public static void SetString(string _key, string _value) { values[_key] = _value; }
		public static int GetInt(string _key) { return GetInt(_key, 0); }
		public static int GetInt(string _key, int _default) { object v; return values.TryGetValue(_key, out v) && v is int ? (int)v : _default; }
		public static float GetFloat(string _key) { return GetFloat(_key, 0f); }
		public static float GetFloat(string _key, float _default) { object v; return values.TryGetValue(_key, out v) && v is float ? (float)v : _default; }
		public static string GetString(string _key) { return GetString(_key, ""); }
		public static string GetString(string _key, string _default) { object v; return values.TryGetValue(_key, out v) && v is string ? (string)v : _default; }
		public static bool HasKey(string _key) { return values.ContainsKey(_key); }
		public static void DeleteKey(string _key) { values.Remove(_key); }
		public static void DeleteAll() { values.Clear(); }

		public static void Save()
		{
			Directory.CreateDirectory(EngineHost.DataPath);
			File.WriteAllText(file, System.Text.Json.JsonSerializer.Serialize(values));
		}
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Escape = 27,
	}

	// No keyboard, mouse or touch screen here: EngineHost's Tap/Hold/Drag/Press stand for the player's finger. Unity's Input sees
	// a press from the frame after it begins (down on that frame), held and moved while it lasts, and up on the frame after it ends.
	public static class Input
	{
		private static int s_downFrame = -10;
		private static int s_upFrame = -10;
		private static Vector3 s_position;

		internal static void press(Vector3 _position) { s_downFrame = Time.frameCount + 1; s_upFrame = int.MaxValue; s_position = _position; }
		internal static void move(Vector3 _position) { s_position = _position; }
		internal static void release() { s_upFrame = Math.Max(Time.frameCount + 1, s_downFrame + 1); }
		internal static void reset() { s_downFrame = s_upFrame = -10; s_position = Vector3.zero; }

		/// <summary>
		/// Always false in this stub, since there is no keyboard; Unity reports whether the key
		/// went down this frame.
		/// </summary>
		public static bool GetKeyDown(KeyCode _key) { return false; }
		public static bool GetMouseButtonDown(int _button) { return _button == 0 && Time.frameCount == s_downFrame; }
		public static bool GetMouseButton(int _button) { return _button == 0 && Time.frameCount >= s_downFrame && Time.frameCount < s_upFrame; }
		public static bool GetMouseButtonUp(int _button) { return _button == 0 && Time.frameCount == s_upFrame; }
		public static Vector3 mousePosition { get { return s_position; } }
	}

	public struct LayerMask
	{
		private static readonly string[] s_names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

		// the built-in layers, then each new name gets the next free user layer (the project's layer settings are missing)
		public static int NameToLayer(string _name)
		{
			int i = Array.IndexOf(s_names, _name);
			if (i >= 0) return i;
			if (string.IsNullOrEmpty(_name)) return -1;
			// Unity returns -1 for a name that no layer has; this stub hands out a new layer
			// instead, so GetMask counts such names too.
			return EngineHost.UserLayer(_name);
		}

		public static int GetMask(params string[] _names)
		{
			int mask = 0;
			foreach (string n in _names)
			{
				int l = NameToLayer(n);
				if (l >= 0) mask |= 1 << l;
			}
			return mask;
		}
	}

	// ---- attributes ----

	[AttributeUsage(AttributeTargets.Field)]
	public sealed class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public class PropertyAttribute : Attribute { }

	public sealed class TooltipAttribute : PropertyAttribute
	{
		public readonly string tooltip;
		public TooltipAttribute(string _tooltip) { tooltip = _tooltip; }
	}

	// ---- Android (no Java VM here: inert) ----

	public delegate void AndroidJavaRunnable();

	public static class AndroidJNI
	{
		public static int AttachCurrentThread() { return 0; }
		public static int PushLocalFrame(int _capacity) { return 0; }
		public static IntPtr PopLocalFrame(IntPtr _result) { return IntPtr.Zero; }
	}

	public class AndroidJavaObject : IDisposable
	{
		public AndroidJavaObject(string _className, params object[] _args) { }

		public void Call(string _methodName, params object[] _args) { }
		public T Call<T>(string _methodName, params object[] _args) { return default(T); }
		public T GetStatic<T>(string _fieldName) { return default(T); }
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string _className) : base(_className) { }
	}
}
