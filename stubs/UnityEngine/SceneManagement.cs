// Stand-in for the Unity engine: SceneManager.LoadScene (at the end of the frame: the old scene's objects go, the host's sceneLoader builds the new one).
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            UnityHost.LoadScene(sceneName, mode);
        }
    }
}
