// Stand-in for UnityEngine.SceneManagement: one scene, the one the host builds. Loading a scene
// asks the host to rebuild it (SceneReloadRequested). Unity is not on this machine.
using System;

namespace UnityEngine
{
    public struct Scene
    {
        public string name => SceneManagement.SceneManager.SceneName;
        public int buildIndex => 0;
        public bool isLoaded => true;
        public bool IsValid() => true;
        public GameObject[] GetRootGameObjects()
        {
            lock (GameObject.s_All) return GameObject.s_All.FindAll(g => g.transform.parent == null).ToArray();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        public static string SceneName = "Main";
        /// <summary>Raised when the program loads a scene; the host rebuilds its scene.</summary>
        public static event Action<string> SceneReloadRequested;
        public static int sceneCount => 1;
        public static int sceneCountInBuildSettings => 1;
        public static Scene GetActiveScene() => new Scene();
        public static void LoadScene(int sceneBuildIndex) => LoadScene(SceneName);
        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            EngineLoop.RunOnMainThread(() => SceneReloadRequested?.Invoke(sceneName));
        }
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => LoadSceneAsync(SceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            var op = new AsyncOperation();
            EngineLoop.RunOnMainThread(() => { SceneReloadRequested?.Invoke(sceneName); op.Complete(); });
            return op;
        }
    }
}
