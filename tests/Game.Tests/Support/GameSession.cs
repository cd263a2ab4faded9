using System;
using System.IO;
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
	static readonly string[] SceneRoots = { "Canvas", "AlertCanvas", "OverUICanvas", "MapCanvas", "DemoCanvas", "UICamera", "GameCamera", "AnimCamera" };

	public readonly GameServer.Server Server;

	public GameSession(bool _withRoots = true)
	{
		EngineHost.Reset();
		DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
		while (!Directory.Exists(Path.Combine(dir.FullName, "src", "Resources"))) dir = dir.Parent;
		EngineHost.ResourcesPath = Path.Combine(dir.FullName, "src", "Resources");
		EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "prirovel_tests");
		if (Directory.Exists(EngineHost.DataPath)) Directory.Delete(EngineHost.DataPath, true);
		Server = GameServer.Server.Start(MasterPath);
		SingletonBehaviour<ApplicationInfomation>.Instance.Environment.RequestUrl = Server.BaseUrl;
		if (!_withRoots) return;
		foreach (string name in SceneRoots)
		{
			UnityEngine.Object.Instantiate(Resources.Load<GameObject>(name)).name = name;
		}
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
		for (int i = 0; i < _frames && !_done(); i++) EngineHost.Step(1);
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

	/// <summary>Loads a screen the way the game does and lets it start.</summary>
	public static GameObject Open(string _scene, int _frames = 5)
	{
		GameObject scene = SingletonBehaviour<PFSceneManager>.Instance.LoadScene(_scene);
		for (int i = 0; i < _frames; i++) EngineHost.Step(1);
		return scene;
	}
}
