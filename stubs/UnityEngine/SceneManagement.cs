// Stand-in for UnityEngine.SceneManagement: one scene, the one the host builds. Loading a scene
// asks the host to rebuild it (SceneReloadRequested). Unity is not on this machine.
using System;

namespace UnityEngine
{
    public struct Scene
    {
        public string name => SceneManagement.SceneManager.SceneName;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static string SceneName = "Main";
        /// <summary>Raised when the program loads a scene; the host rebuilds its scene.</summary>
        public static event Action<string> SceneReloadRequested;
        public static Scene GetActiveScene() => new Scene();
        public static void LoadScene(int sceneBuildIndex) => LoadScene(SceneName);
        public static void LoadScene(string sceneName)
        {
            EngineLoop.RunOnMainThread(() => SceneReloadRequested?.Invoke(sceneName));
        }
    }
}
