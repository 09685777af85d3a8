// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are loaded at the end of the
// frame; every root object not kept by DontDestroyOnLoad is destroyed and sceneLoaded is raised.
// Scenes hold no data here: whoever drives the engine answers sceneLoaded by creating the scene's
// root objects.
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal Scene(string name) { this.name = name; }
        public string name { get; }
    }

    public static class SceneManager
    {
        static Scene active = new Scene("");

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName, null); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Engine.LoadScene(sceneName, null); }
        /// <summary>No build list is kept: a scene asked for by its build index goes by the index as its name.</summary>
        public static void LoadScene(int sceneBuildIndex) { Engine.LoadScene(sceneBuildIndex.ToString(), null); }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var op = new AsyncOperation();
            Engine.LoadScene(sceneName, op);
            return op;
        }

        internal static void Loaded(string sceneName)
        {
            active = new Scene(sceneName);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Clear() { active = new Scene(""); sceneLoaded = null; }
    }
}
