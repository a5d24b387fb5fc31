// Stand-in for Unity's SceneManager: loading a scene by name ends the objects of the scene before it
// (all but those kept by DontDestroyOnLoad) and builds what the host registered under that name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
        public bool isLoaded { get { return name != null; } }
    }

    public enum LoadSceneMode { Single, Additive }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly List<string> order = new List<string>();
        static Scene active;
        public static event Action<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>The host registers what each scene holds: the builder creates the scene's objects.</summary>
        public static void Register(string name, Action build)
        {
            if (!scenes.ContainsKey(name)) order.Add(name);
            scenes[name] = build;
        }
        internal static void Reset() { active = default(Scene); sceneLoaded = null; }

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string name) { LoadScene(name, LoadSceneMode.Single); }
        public static void LoadScene(int index) { LoadScene(order[index]); }
        public static void LoadScene(string name, LoadSceneMode mode)
        {
            if (!scenes.TryGetValue(name, out Action build))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return;
            }
            if (mode == LoadSceneMode.Single)
                foreach (GameObject go in PlayerLoop.AllLive().Where(g => g.transform.parentValue == null && !g.dontDestroy))
                    PlayerLoop.DestroyNow(go, true);
            active = new Scene { name = name, buildIndex = order.IndexOf(name) };
            Debug.Log("Scene loaded: " + name);
            build();
            sceneLoaded?.Invoke(active, mode);
        }

        /// <summary>Loads the scene at the end of the next frame, as Unity's asynchronous load completes.</summary>
        public static AsyncOperation LoadSceneAsync(string name) { return LoadSceneAsync(name, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string name, LoadSceneMode mode)
        {
            bool loaded = false;
            var op = new AsyncOperation();
            op.doneCheck = () => loaded;
            PlayerLoop.Delay(0f, () => { if (op.allowSceneActivation) { LoadScene(name, mode); loaded = true; } });
            return op;
        }
    }
}
