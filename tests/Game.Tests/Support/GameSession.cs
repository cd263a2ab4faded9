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
		FirstScene.Start(Server.BaseUrl, _withRoots);	// as host/ starts the app
	}

	/// <summary>As host's restart: the app closed and started again with the same saved data (clean: none) and server, Title loaded.</summary>
	public void Restart(bool _clean = false)
	{
		EngineHost.Restart(_clean);
		FirstScene.Start(Server.BaseUrl);
		Open("Title", 30);
	}

	/// <summary>"Title/a/b" -> "Canvas/Title(Clone)/a/b" when Title is a loaded scene, as host/ reads a path.</summary>
	public static string FullPath(string _path)
	{
		int slash = _path.IndexOf('/');
		GameObject scene = Scene(slash < 0 ? _path : _path.Substring(0, slash));
		return scene == null ? _path : EngineHost.PathOf(scene) + (slash < 0 ? string.Empty : _path.Substring(slash));
	}

	/// <summary>From Title by taps, as a new player: the terms, a name, sign-up, the news, the field map with its opening notices
	/// closed by their OK. The server's player is put past the tutorial first: the tutorial is not the job here.</summary>
	public void ToFieldMap(string _name = "Hero")
	{
		Server.Player.Step = (int)TutorialStep.END;
		Open("Title", 30);
		Tap("Title/ButtonRoot/Next");
		Until(() => AgreementWindow.CheckEnable());
		Tap("Canvas/AgreementWindow(Clone)/ImageBg/ButtonYes");
		Until(() => SingletonBehaviour<NameWindow>.Instance.CheckEnable());
		Assert.True(EngineHost.Type("Canvas/NameWindow(Clone)/Input/InputTitleParent", _name));
		EngineHost.Step(2);
		Tap("Canvas/NameWindow(Clone)/Input/ButtonYes");
		Until(() => EngineHost.FindPath("Canvas/NameWindow(Clone)/Result").activeInHierarchy);
		EngineHost.Step(1);
		Tap("Canvas/NameWindow(Clone)/Result/ButtonYes");
		NewsToMap();
	}

	/// <summary>The news the start-up opens, its next button, the field map with its opening notices closed by their OK.</summary>
	public static void NewsToMap()
	{
		Until(() => Scene("NewsFrame") != null && !Scene("NewsFrame").GetComponentInChildren<News>().IsUpdateNow, 3000);
		EngineHost.Step(1);
		Tap("NewsFrame/News/ImageBgMask/BgBase2/BgBase1/ButtonPlate/NextButton");
		Until(() => Scene("FieldMapArea") != null && Scene("FieldMapArea").activeSelf, 3000);
		for (int i = 0; i < 120; i++)
		{
			if (LastAlert() != null) TapAlert();
			EngineHost.Step(1);
		}
	}

	/// <summary>tap, hold and drag as host/ takes them; each fails the test when the object is missing or inactive.</summary>
	public static void Tap(string _path) { Assert.True(EngineHost.Tap(FullPath(_path)), "no " + _path); }
	public static void Hold(string _path, int _frames) { Assert.True(EngineHost.Hold(FullPath(_path), _frames), "no " + _path); }
	public static void Drag(string _path, float _dx, float _dy, int _frames) { Assert.True(EngineHost.Drag(FullPath(_path), _dx, _dy, _frames), "no " + _path); }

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
		return EngineHost.Tap(EngineHost.PathOf(_object));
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
		Tap(EngineHost.PathOf(alert) + (_yes ? "/ImageBg/ButtonParent/ImageYesBack/ButtonYes" : "/ImageBg/ButtonParent/ImageNoBack/ButtonNo"));
	}

	/// <summary>Taps the object at _path under _root as the input system does (EngineHost.Tap). An empty _path taps _root.
	/// Fails when the object is not there.</summary>
	public static void Tap(GameObject _root, string _path)
	{
		string path = EngineHost.PathOf(_root) + (_path.Length > 0 ? "/" + _path : string.Empty);
		Assert.True(EngineHost.Tap(path), "no " + path);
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
