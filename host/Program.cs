// The start: does the engine's part and nothing more. Starts the server stand-in on 127.0.0.1, points the game's server
// setting at it, creates the root objects the first Unity scene would hold, loads "Title" through the game's own
// PFSceneManager and steps frames. Prints each change of the loaded scenes, and takes commands from standard input
// (or the file given as argument), one a line: tap PATH | hold PATH N | drag PATH DX DY N | press X Y | type PATH TEXT |
// frames N | scenes [PATH] | restart [clean] | quit
// A tap, hold or drag prints the screen point it presses ("  at X Y"). Only frames, hold and drag advance time. A PATH may
// start with a scene name ("Title/...") in place of the scene root's own path; a part "Name[2]" is the second sibling of that name.
// "--scene NAME" plays that scene instead of Title, as the editor plays a scene of its own (the debug screens): the same roots
// and server stand-in, and the master data (the file the stand-in serves) parsed first. The working folder is the project's
// folder (the one holding src/), as in the editor.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using PRIROVEL.Engine;

static class Program
{
	static string shown = string.Empty;

	static GameServer.Server server;

	static string first = "Title";

	static int Main(string[] _args)
	{
		List<string> args = new List<string>(_args);
		int sceneArg = args.IndexOf("--scene");
		if (sceneArg >= 0 && sceneArg + 1 < args.Count) first = args[sceneArg + 1];
		if (sceneArg >= 0) args.RemoveRange(sceneArg, Math.Min(2, args.Count - sceneArg));
		TextReader input = args.Count > 0 ? new StreamReader(args[0]) : Console.In;

		string resources = findResources();
		Directory.SetCurrentDirectory(Path.GetDirectoryName(Path.GetDirectoryName(resources)));
		EngineHost.ResourcesPath = resources;
		EngineHost.DataPath = Path.Combine(Path.GetTempPath(), "prirovel_host_" + Environment.ProcessId);	// one a run: runs side by side keep apart
		if (Directory.Exists(EngineHost.DataPath)) Directory.Delete(EngineHost.DataPath, true);
		server = GameServer.Server.Start(Path.Combine(resources, "MasterData", "master.json"));
		start();

		string line;
		while ((line = input.ReadLine()) != null && !EngineHost.QuitRequested)
		{
			string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			int n;
			float x, y;
			if (words.Length == 0) continue;
			Console.WriteLine("> " + line.Trim());
			if (words[0] == "quit") break;
			else if (words[0] == "frames" && words.Length > 1 && int.TryParse(words[1], out n)) step(n);
			else if (words[0] == "tap" && words.Length > 1) report(EngineHost.Tap(pressing(words[1])), words[1]);
			else if (words[0] == "hold" && words.Length > 2 && int.TryParse(words[2], out n)) report(EngineHost.Hold(pressing(words[1]), n), words[1]);
			else if (words[0] == "drag" && words.Length > 4 && float.TryParse(words[2], out x) && float.TryParse(words[3], out y) && int.TryParse(words[4], out n))
				report(EngineHost.Drag(pressing(words[1]), x, y, n), words[1]);
			else if (words[0] == "press" && words.Length > 2 && float.TryParse(words[1], out x) && float.TryParse(words[2], out y)) EngineHost.Press(x, y);
			else if (words[0] == "type" && words.Length > 2) report(EngineHost.Type(fullPath(words[1]), line.Trim().Split(new char[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries)[2]), words[1]);
			else if (words[0] == "scenes") listScenes(words.Length > 1 ? words[1] : null);
			else if (words[0] == "restart" && (words.Length == 1 || words[1] == "clean"))
			{
				EngineHost.Restart(words.Length > 1);
				start();
			}
			else Console.WriteLine("unknown command: " + line.Trim());
		}
		server.Stop();
		return 0;
	}

	// what the app's first scene does (FirstScene) on the device build, then Title (or the --scene one)
	static void start()
	{
		// the device build: resources from the manifests the authorize answer names, through the Download screen
		SingletonBehaviour<ApplicationInfomation>.Instance.Environment.UseAssetBundle = true;
		FirstScene.Start(server.BaseUrl);
		if (first != "Title") SingletonBehaviour<Master>.Instance.Add(File.ReadAllText(Path.Combine(EngineHost.ResourcesPath, "MasterData", "master.json")));
		SingletonBehaviour<PFSceneManager>.Instance.LoadScene(first);
		step(1);
	}

	// src/Resources, looked for upwards from the working folder and from the program's folder
	static string findResources()
	{
		foreach (string start in new string[] { Directory.GetCurrentDirectory(), AppContext.BaseDirectory })
		{
			for (DirectoryInfo dir = new DirectoryInfo(start); dir != null; dir = dir.Parent)
			{
				string path = Path.Combine(dir.FullName, "src", "Resources");
				if (Directory.Exists(path)) return path;
			}
		}
		return Path.Combine(Directory.GetCurrentDirectory(), "src", "Resources");
	}

	static void step(int _frames)
	{
		for (int i = 0; i <= _frames; i++)
		{
			if (i > 0) EngineHost.Step(1);
			string now = string.Join(", ", loadedScenes());
			if (now != shown) Console.WriteLine("[scenes] " + now);
			shown = now;
		}
	}

	// the root objects, and the scene roots under the canvases
	static List<string> loadedScenes()
	{
		List<string> names = new List<string>();
		foreach (GameObject root in EngineHost.Roots())
		{
			if (!root.activeSelf) continue;
			names.Add(root.name);
			if (!root.name.EndsWith("Canvas")) continue;
			foreach (Transform child in root.transform) if (child.gameObject.activeSelf) names.Add(root.name + "/" + child.name);
		}
		return names;
	}

	// "Title/a/b" -> "Canvas/Title(Clone)/a/b" when Title is a loaded scene
	static string fullPath(string _path)
	{
		int slash = _path.IndexOf('/');
		string first = slash < 0 ? _path : _path.Substring(0, slash);
		GameObject scene = SingletonBehaviour<PFSceneManager>.Instance.GetScene(first);
		if (scene == null) return _path;
		return EngineHost.PathOf(scene) + (slash < 0 ? string.Empty : _path.Substring(slash));
	}

	// the full path, after printing the screen point a tap, hold or drag of the object there presses (as its camera shows it)
	static string pressing(string _path)
	{
		string path = fullPath(_path);
		GameObject target = EngineHost.FindPath(path);
		if (target == null || !target.activeInHierarchy) return path;
		Vector3 point = EngineHost.ScreenPoint(target);
		Console.WriteLine("  at " + point.x.ToString("0.#") + " " + point.y.ToString("0.#"));
		return path;
	}

	static void report(bool _done, string _path)
	{
		if (!_done) Console.WriteLine("not found or inactive: " + _path);
		else step(0);	// the scenes a tap changed
	}

	static void listScenes(string _path)
	{
		if (_path == null)
		{
			Console.WriteLine("[scenes] " + string.Join(", ", loadedScenes()));
			return;
		}
		GameObject target = EngineHost.FindPath(fullPath(_path));
		if (target == null)
		{
			Console.WriteLine("not found: " + _path);
			return;
		}
		string basePath = EngineHost.PathOf(target);
		foreach (Text text in target.GetComponentsInChildren<Text>(true))
		{
			Console.WriteLine("  " + EngineHost.PathOf(text.gameObject).Substring(basePath.Length).TrimStart('/') + ": " + text.text);
		}
	}
}
