using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using PRIROVEL.Engine;
using GameRequest;
using Xunit;

/// <summary>
/// What host/ does before the first frame, for tests: a fresh engine, the server stand-in, the game's server
/// setting pointed at it and the root objects of the first scene.
/// </summary>
public sealed class GameSession : IDisposable
{
	static readonly string[] SceneRoots = { "Canvas", "AlertCanvas", "MapCanvas", "DemoCanvas", "UICamera", "GameCamera", "AnimCamera" };

	public readonly GameServer.Server Server;

	public GameSession(bool _withRoots = true)
	{
		EngineHost.Reset();
		DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!Directory.Exists(Path.Combine(dir.FullName, "src", "Resources"))) dir = dir.Parent;
		EngineHost.ResourcesPath = Path.Combine(dir.FullName, "src", "Resources");
		EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "prirovel_tests_" + Environment.ProcessId);	// one a process: test runs of others may go on at the same time
		if (Directory.Exists(EngineHost.DataPath)) Directory.Delete(EngineHost.DataPath, true);
		Server = GameServer.Server.Start(MasterPath);
		SingletonBehaviour<ApplicationInfomation>.Instance.Environment.RequestUrl = Server.BaseUrl;
		// the web view's pages (terms, help, support...) on the stand-in too
		foreach (System.Reflection.FieldInfo url in typeof(GameEnvironment.WebViewUrlList).GetFields())
		{
			url.SetValue(SingletonBehaviour<ApplicationInfomation>.Instance.Environment.WebViewUrls, Server.BaseUrl + "page/" + url.Name);
		}
		if (!_withRoots) return;
		foreach (string name in SceneRoots)
		{
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>(name)).name = name;
		}
		GameObject.Find("GameCamera").tag = "GameCamera";	// the battle finds its camera by tag
		// the first scene's sound object (its Awake sets the sound system up)
		new GameObject("SoundManager").AddComponent<SoundManager>();
	}

	public static string MasterPath
	{
		get { return Path.Combine(EngineHost.ResourcesPath, "MasterData", "master.json"); }
	}

	public void Dispose()
	{
		Server.Stop();
	}

	/// <summary>Steps frames until the condition holds (at most _frames); fails the test when it never does.</summary>
	public static void Until(Func<bool> _done, int _frames = 600)
	{
		for (int i = 0; i < _frames && !_done(); i++)
		{
			EngineHost.Step(1);
			System.Threading.Thread.Sleep(1);	// real time for the stand-in's answers (HTTP) between frames
		}
		Assert.True(_done(), "condition not reached");
	}

	/// <summary>Sends through the game's request classes and steps frames until the callback ran.</summary>
	public static RequestParameter Run(Action<UnityAction<RequestParameter>> _send)
	{
		RequestParameter answer = null;
		_send(p => answer = p);
		Until(() => answer != null);
		return answer;
	}

	/// <summary>The start-up's requests without its screens: master data, sign-up, authorize, user data.</summary>
	public void SignIn(string _name = "Tester")
	{
		SingletonBehaviour<Master>.Instance.Add(File.ReadAllText(MasterPath));
		Assert.False(Run(cb => Login.Start(cb)).IsFailed);
		Assert.False(Run(cb => Login.Signup(_name, cb)).IsFailed);
		Assert.False(Run(cb => Login.Authorize(cb, false)).IsFailed);
		Assert.False(Run(cb => User.GetUserData(cb)).IsFailed);
	}

	/// <summary>Taps the object as the input system would (pointer events and click; a disabled button does not take it).</summary>
	public static bool Tap(GameObject _object)
	{
		string path = _object.name;
		for (Transform t = _object.transform.parent; t != null; t = t.parent) path = t.name + "/" + path;
		return EngineHost.Tap(path);
	}

	/// <summary>The newest active child of the root object whose name starts with _name (nothing made on demand), or null.</summary>
	public static GameObject Child(string _root, string _name)
	{
		Transform root = GameObject.Find(_root).transform;
		for (int i = root.childCount - 1; i >= 0; i--)
		{
			GameObject child = root.GetChild(i).gameObject;
			if (child.activeInHierarchy && child.name.StartsWith(_name)) return child;
		}
		return null;
	}

	/// <summary>The newest open alert window (CommonAlert) under AlertCanvas, or null.</summary>
	public static GameObject LastAlert()
	{
		GameObject canvas = GameObject.Find("AlertCanvas");
		for (int i = canvas.transform.childCount - 1; i >= 0; i--)
		{
			GameObject child = canvas.transform.GetChild(i).gameObject;
			if (child.activeInHierarchy && child.GetComponents<Alert>().Length > 0) return child;
		}
		return null;
	}

	/// <summary>The message of the newest open alert, or null.</summary>
	public static string AlertText()
	{
		GameObject alert = LastAlert();
		return alert == null ? null : alert.transform.Find("ImageBg/TextParent/TextAlert").GetComponent<UnityEngine.UI.Text>().text;
	}

	/// <summary>Taps YES (or NO) on the newest open alert.</summary>
	public static void TapAlert(bool _yes = true)
	{
		GameObject alert = LastAlert();
		Assert.NotNull(alert);
		alert.transform.Find(_yes ? "ImageBg/ButtonParent/ImageYesBack/ButtonYes" : "ImageBg/ButtonParent/ImageNoBack/ButtonNo").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
	}

	/// <summary>The field map as the start-up leaves it (FieldMap and its start area): the screens opened from the map run over it.</summary>
	public static FieldMapArea OpenMap()
	{
		SingletonBehaviour<PFSceneManager>.Instance.LoadScene("FieldMap").GetComponent<FieldMap>().MoveRequestStartArea();
		Until(() => SingletonBehaviour<PFSceneManager>.Instance.GetScene("FieldMapArea") != null);
		EngineHost.Step(30);
		return SingletonBehaviour<PFSceneManager>.Instance.GetScene("FieldMapArea").GetComponent<FieldMapArea>();
	}

	/// <summary>Taps the object at _path under _root as the input system does (EngineHost.Tap); an ancestor that shares its name
	/// with a sibling (a list row) is told apart by a name of its own for the tap. An empty _path taps _root. Fails when the object is not there.</summary>
	public static void Tap(GameObject _root, string _path)
	{
		Transform target = _path.Length == 0 ? _root.transform : _root.transform.Find(_path);
		Assert.True(target != null, "no " + _path);
		Dictionary<Transform, string> renamed = new Dictionary<Transform, string>();
		string path = string.Empty;
		for (Transform t = target; t != null; t = t.parent)
		{
			if (t.parent != null && t.parent.Cast<Transform>().Count(c => c.name == t.name) > 1)
			{
				renamed[t] = t.name;
				t.name = t.name + "#" + renamed.Count;
			}
			path = t.name + (path.Length > 0 ? "/" + path : string.Empty);
		}
		bool tapped = EngineHost.Tap(path);
		foreach (KeyValuePair<Transform, string> r in renamed) r.Key.name = r.Value;
		Assert.True(tapped, "no " + path);
	}

	/// <summary>The loaded scene of that name, or null.</summary>
	public static GameObject Scene(string _name)
	{
		return SingletonBehaviour<PFSceneManager>.Instance.GetScene(_name);
	}

	/// <summary>Loads a screen the way the game does and lets it start.</summary>
	public static GameObject Open(string _scene, int _frames = 5)
	{
		GameObject scene = SingletonBehaviour<PFSceneManager>.Instance.LoadScene(_scene);
		for (int i = 0; i < _frames; i++) EngineHost.Step(1);
		return scene;
	}
}
