// Stands in for the Unity engine: the active scene, its objects and scene loading.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        internal Scene(string name) => this.name = name;
        public string name { get; }
    }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        /// <summary>Raised after each scene load, once its new scene is active.</summary>
        public static event System.Action<Scene, LoadSceneMode> sceneLoaded;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        static Scene active;
        static string pending;

        public static Scene GetActiveScene() => active;

        /// <summary>A new launch starts with none of an earlier launch's listeners.</summary>
        internal static void ForgetListeners() => sceneLoaded = null;

        /// <summary>Takes effect once the current event has been handled.</summary>
        public static void LoadScene(string sceneName) => pending = sceneName;

        /// <summary>Destroys every object of the scene and makes the named scene active and empty.</summary>
        internal static void ApplyPendingLoad()
        {
            if (pending == null)
                return;
            foreach (var obj in objects.ToArray())
                Object.Destroy(obj);
            active = new Scene(pending);
            pending = null;
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }
    }
}
