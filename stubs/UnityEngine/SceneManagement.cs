// Stand-in for UnityEngine.SceneManagement (Unity is not here): scenes are named builders registered with
// Engine.RegisterScene; loading happens at the end of the frame.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; }
		internal Scene(string name) { this.name = name; }
	}

	public static class SceneManager
	{
		public static void LoadScene(string sceneName) => Engine.LoadScene(sceneName);

		// Loads at the end of the first frame in which allowSceneActivation is true (it is true unless set false).
		public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.LoadSceneAsync(sceneName);

		public static Scene GetActiveScene() => new Scene(Engine.ActiveSceneName);
	}
}
