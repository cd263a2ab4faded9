// The engine stand-in (not Unity): UnityEngine.SceneManagement (NameWindow.cs imports it). There are no Unity scene files here:
// the game builds its screens from prefabs through its own PFSceneManager, so the running scene is the only one.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get { return "Main"; } }
		public GameObject[] GetRootGameObjects() { return EngineHost.Roots(); }
	}

	public static class SceneManager
	{
		public static Scene GetActiveScene() { return new Scene(); }
	}
}
