// Stand-in for the Unity engine (UnityEngine.SceneManagement, Resources): scenes are builder functions registered by name,
// resources are assets registered by path (both stand-in hooks the example fills).
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        readonly string sceneName;
        internal Scene(string name) { sceneName = name ?? ""; }
        public string name => sceneName;
        public int buildIndex => SceneManager.BuildIndexOf(sceneName);
        public bool isLoaded => sceneName == SceneManager.activeSceneName;
        public bool IsValid() => !string.IsNullOrEmpty(sceneName);
        public GameObject[] GetRootGameObjects() { string n = sceneName; return Engine.Roots().Where(r => r.sceneName == n).ToArray(); }
        public int rootCount => GetRootGameObjects().Length;
        public static bool operator ==(Scene a, Scene b) => a.sceneName == b.sceneName;
        public static bool operator !=(Scene a, Scene b) => a.sceneName != b.sceneName;
        public override bool Equals(object o) => o is Scene s && s == this;
        public override int GetHashCode() => sceneName.GetHashCode();
    }

    public static class SceneManager
    {
        static readonly List<(string name, Action build)> scenes = new List<(string, Action)>();
        static string pendingLoad;
        internal static string activeSceneName = "";

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityAction<Scene> sceneUnloaded;
        public static event UnityAction<Scene, Scene> activeSceneChanged;

        /// <summary>Stand-in hook: registers the builder that lays out a scene's objects.</summary>
        public static void RegisterScene(string name, Action build)
        {
            scenes.RemoveAll(s => s.name == name);
            scenes.Add((name, build));
        }

        public static int sceneCount => 1;
        public static int sceneCountInBuildSettings => scenes.Count;
        internal static int BuildIndexOf(string name) => scenes.FindIndex(s => s.name == name);

        public static Scene GetActiveScene() => new Scene(activeSceneName);
        /// <summary>
        /// This stub returns a valid Scene for any non-empty name, loaded or not; Unity returns an
        /// invalid Scene when no loaded scene has that name.
        /// </summary>
        public static Scene GetSceneByName(string name) => new Scene(name);
        /// <summary>
        /// The index is ignored here and the active scene comes back; Unity returns the loaded
        /// scene at that index.
        /// </summary>
        public static Scene GetSceneAt(int index) => new Scene(activeSceneName);

        public static void LoadScene(int index) => LoadScene(scenes[index].name);
        /// <summary>
        /// The mode is ignored in this stub, so Additive still clears the current scene as Single
        /// does; Unity's Additive mode keeps loaded scenes and adds the new one.
        /// </summary>
        public static void LoadScene(int index, LoadSceneMode mode) => LoadScene(scenes[index].name);
        public static void LoadScene(string name, LoadSceneMode mode) => LoadScene(name);
        public static void LoadScene(string name)
        {
            if (BuildIndexOf(name) < 0)
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingLoad = name;
            // Outside a frame this stub loads the scene at once, before LoadScene returns; Unity
            // finishes a LoadScene call on the next frame.
            if (!Engine.InFrame) ProcessPendingLoad();
        }

        internal static void ProcessPendingLoad()
        {
            while (pendingLoad != null)
            {
                string name = pendingLoad;
                pendingLoad = null;
                Load(name);
            }
        }

        static void Load(string name)
        {
            Scene old = GetActiveScene();
            foreach (GameObject root in Engine.Roots().ToList())
                if (root.sceneName != Engine.DontDestroyScene) Engine.Safe(() => Engine.DestroyNow(root));
            if (old.IsValid()) sceneUnloaded?.Invoke(old);
            activeSceneName = name;
            Engine.BeginLoading();
            try { scenes[BuildIndexOf(name)].build(); }
            catch (Exception e) { Engine.LogException(e); }
            finally { Engine.EndLoading(); }
            Scene scene = GetActiveScene();
            activeSceneChanged?.Invoke(old, scene);
            if (sceneLoaded != null)
                foreach (UnityAction<Scene, LoadSceneMode> h in sceneLoaded.GetInvocationList())
                    Engine.Safe(() => h(scene, LoadSceneMode.Single));
        }

        internal static void ResetState()
        {
            pendingLoad = null;
            activeSceneName = "";
            sceneLoaded = null; sceneUnloaded = null; activeSceneChanged = null;
        }
    }
}

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>(StringComparer.Ordinal);
        static readonly List<string> order = new List<string>();

        static string Normalize(string path) => path.Replace('\\', '/').Trim('/');

        /// <summary>Stand-in hook: makes an asset loadable at a path (as if it sat in a Resources folder).</summary>
        public static void Register(string path, Object asset)
        {
            path = Normalize(path);
            if (!assets.ContainsKey(path)) order.Add(path);
            assets[path] = asset;
            if (string.IsNullOrEmpty(asset.name)) asset.name = path.Substring(path.LastIndexOf('/') + 1);
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => (T)Load(path, typeof(T));
        public static Object Load(string path, Type type)
        {
            if (!assets.TryGetValue(Normalize(path), out Object o)) return null;
            return Fit(o, type);
        }

        static Object Fit(Object o, Type type)
        {
            if (type.IsInstanceOfType(o)) return o;
            if (o is GameObject go && typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return null;
        }

        public static Object[] LoadAll(string path) => LoadAll(path, typeof(Object));
        public static T[] LoadAll<T>(string path) where T : Object => LoadAll(path, typeof(T)).Cast<T>().ToArray();
        public static Object[] LoadAll(string path, Type type)
        {
            string p = Normalize(path);
            return order.Where(k => p == "" || k == p || k.StartsWith(p + "/"))
                .Select(k => Fit(assets[k], type)).Where(o => o != null).ToArray();
        }

        /// <summary>
        /// Empty body: nothing is released in this stub, unlike Unity, which unloads the asset from
        /// memory.
        /// </summary>
        public static void UnloadAsset(Object asset) { }
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public class AsyncOperation : YieldInstruction
    {
        /// <summary>
        /// Always done, with progress 1, in this stub; Unity reports real progress for operations
        /// that are still running.
        /// </summary>
        public bool isDone => true;
        public float progress => 1f;
        /// <summary>
        /// Stored but never read here, so it has no effect on scene loading, unlike Unity.
        /// </summary>
        public bool allowSceneActivation { get; set; } = true;
    }
}
