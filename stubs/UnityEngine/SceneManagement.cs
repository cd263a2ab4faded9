// The engine stand-in (not Unity): UnityEngine.SceneManagement. There are no Unity scene files here; the game builds its screens
// from prefabs through its own PFSceneManager, so the one scene is the running one and loading another is only logged.
using System;

namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get { return "Main"; } }
		public string path { get { return "Main"; } }
		public int buildIndex { get { return 0; } }
		public bool isLoaded { get { return true; } }
		public bool IsValid() { return true; }
		public GameObject[] GetRootGameObjects() { return EngineHost.Roots(); }
	}

	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1,
	}

	public static class SceneManager
	{
		public static int sceneCount { get { return 1; } }
		public static Scene GetActiveScene() { return new Scene(); }
		public static void LoadScene(string _sceneName) { EngineHost.WriteLog("[SceneManager] LoadScene " + _sceneName); }
		public static void LoadScene(string _sceneName, LoadSceneMode _mode) { LoadScene(_sceneName); }
		public static void LoadScene(int _buildIndex) { EngineHost.WriteLog("[SceneManager] LoadScene " + _buildIndex); }
	}
}
