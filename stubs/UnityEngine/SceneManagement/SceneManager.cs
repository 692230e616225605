// Stand-in for Unity's SceneManager (own code). Scenes are not written: loading one clears what is
// not DontDestroyOnLoad at the end of the frame and asks the host (StandIn.Player.SceneBuilder) to
// build the named scene.
using System;
using UnityEngine;
using StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        private readonly string m_name;

        internal Scene(string name) { m_name = name; }

        public string name { get { return m_name; } }
        public bool isLoaded { get { return m_name != null; } }
        public bool IsValid() { return m_name != null; }
        public int buildIndex { get { return Array.IndexOf(SceneManager.BuildScenes, m_name); } }
    }

    public static class SceneManager
    {
        internal static Scene s_active = new Scene(string.Empty);

        /// <summary>The scenes in build order (a build index names one of them).</summary>
        public static string[] BuildScenes = { "CheckUpdate", "StartScene", "Battle" };

        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return s_active; }

        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { Player.RequestScene(sceneName, null); }

        public static void LoadScene(int sceneBuildIndex) { LoadScene(BuildScenes[sceneBuildIndex]); }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            Player.RequestScene(sceneName, op);
            return op;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) { return LoadSceneAsync(BuildScenes[sceneBuildIndex]); }

        internal static void RaiseLoaded(Scene s)
        {
            if (sceneLoaded != null) sceneLoaded(s, LoadSceneMode.Single);
        }
    }
}
