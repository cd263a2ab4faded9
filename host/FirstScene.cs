// The start's part of the app's first Unity scene (not the game's code): the game's server setting pointed at the stand-in,
// and the root objects that scene holds, which the game finds by name. host/ calls it at each start; tests call it as host/ does.
using UnityEngine;
using PRIROVEL.Engine;

public static class FirstScene
{
	// the roots the first scene holds, which the game finds by name
	static readonly string[] SceneRoots = { "Canvas", "AlertCanvas", "MapCanvas", "DemoCanvas", "UICamera", "GameCamera", "AnimCamera" };

	/// <summary>The game's server and web-page settings at _baseUrl; with _withRoots, the first scene's objects too.</summary>
	public static void Start(string _baseUrl, bool _withRoots = true)
	{
		SingletonBehaviour<ApplicationInfomation>.Instance.Environment.RequestUrl = _baseUrl;
		// the in-app web pages, served by the stand-in too
		foreach (System.Reflection.FieldInfo url in typeof(GameEnvironment.WebViewUrlList).GetFields())
		{
			url.SetValue(SingletonBehaviour<ApplicationInfomation>.Instance.Environment.WebViewUrls, _baseUrl + "page/" + url.Name);
		}
		if (!_withRoots) return;
		foreach (string name in SceneRoots)
		{
			GameObject root = Object.Instantiate(Resources.Load<GameObject>(name));
			root.name = name;
		}
		// its cameras show the game's 768x1024 screen (as its touch code converts) fitted to the height; its canvases, by the UI
		// camera, are the screen in those units
		foreach (string name in SceneRoots)
		{
			GameObject root = GameObject.Find(name);
			if (name.EndsWith("Canvas"))
			{
				root.GetComponent<Canvas>().worldCamera = GameObject.Find("UICamera").GetComponent<Camera>();
				((RectTransform)root.transform).sizeDelta = new Vector2(1024f * Screen.width / Screen.height, 1024f);
			}
			else
			{
				root.GetComponent<Camera>().orthographic = true;
				root.GetComponent<Camera>().orthographicSize = 512f;
			}
		}
		GameObject.Find("GameCamera").tag = "GameCamera";	// the battle finds its camera by tag
		// the first scene's sound object (its Awake sets the sound system up)
		new GameObject("SoundManager").AddComponent<SoundManager>();
	}
}
