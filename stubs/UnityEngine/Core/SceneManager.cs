// Stand-in for the Unity engine (headless): SceneManager and Scene. No scene files exist: it records which scenes are
// loaded and which is active, destroys the objects of scenes that go away, and raises the scene events.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;

        internal Scene(int handle) { m_Handle = handle; }

        public int handle { get { return m_Handle; } }
        public string name { get { return SceneManager.Data(m_Handle)?.Name; } }
        public int buildIndex { get { return SceneManager.Data(m_Handle)?.BuildIndex ?? -1; } }
        public bool isLoaded { get { return SceneManager.Data(m_Handle)?.Loaded ?? false; } }
        public bool IsValid() { return SceneManager.Data(m_Handle) != null; }

        public GameObject[] GetRootGameObjects()
        {
            var list = new List<GameObject>();
            foreach (GameObject go in UnityHost.LiveObjects())
                if (go.transform.parent == null && go.m_SceneHandle == m_Handle) list.Add(go);
            return list.ToArray();
        }

        public static bool operator ==(Scene a, Scene b) { return a.m_Handle == b.m_Handle; }
        public static bool operator !=(Scene a, Scene b) { return a.m_Handle != b.m_Handle; }
        public bool Equals(Scene other) { return m_Handle == other.m_Handle; }
        public override bool Equals(object other) { return other is Scene s && s.m_Handle == m_Handle; }
        public override int GetHashCode() { return m_Handle; }
    }

    public static class SceneManager
    {
        internal sealed class SceneData
        {
            public int Handle, BuildIndex;
            public string Name;
            public bool Loaded;
        }

        sealed class Pending
        {
            public SceneData Scene;
            public LoadSceneMode Mode;
            public bool Unload;
            public AsyncOperation Operation;
        }

        // The scenes in the build, name to build index; a host fills it. A name not in it gets the next free index when loaded.
        public static readonly Dictionary<string, int> BuildIndexes = new Dictionary<string, int>(StringComparer.OrdinalIgnoreCase);

        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        public static event Action<Scene> sceneUnloaded;
        public static event Action<Scene, Scene> activeSceneChanged;

        static readonly List<SceneData> s_Scenes = new List<SceneData>();
        static readonly List<Pending> s_Pending = new List<Pending>();
        static readonly SceneData s_DontDestroyOnLoad = new SceneData { Handle = 1, BuildIndex = -1, Name = "DontDestroyOnLoad", Loaded = true };
        static int s_NextHandle = 2, s_Active;

        internal static int DontDestroyOnLoadHandle { get { return s_DontDestroyOnLoad.Handle; } }

        // The scene new objects go to; the first scene is the one with build index 0 (an unnamed one when the table has none).
        internal static int ActiveHandle
        {
            get
            {
                if (s_Active != 0) return s_Active;
                string first = "";
                foreach (var pair in BuildIndexes) if (pair.Value == 0) first = pair.Key;
                SceneData data = NewScene(first, first.Length > 0 ? 0 : -1);
                data.Loaded = true;
                s_Active = data.Handle;
                return s_Active;
            }
        }

        internal static SceneData Data(int handle)
        {
            if (handle == s_DontDestroyOnLoad.Handle) return s_DontDestroyOnLoad;
            return s_Scenes.Find(s => s.Handle == handle);
        }

        static SceneData NewScene(string name, int buildIndex)
        {
            var data = new SceneData { Handle = s_NextHandle++, Name = name, BuildIndex = buildIndex };
            s_Scenes.Add(data);
            return data;
        }

        internal static bool IsInBuild(string name) { return BuildIndexes.ContainsKey(name); }

        static int IndexOf(string name)
        {
            if (BuildIndexes.TryGetValue(name, out int index)) return index;
            // Unity refuses to load a scene that is not in the build settings and logs an error;
            // here the name is added to BuildIndexes with the next free index and then loaded.
            index = 0;
            foreach (int i in BuildIndexes.Values) index = Math.Max(index, i + 1);
            BuildIndexes[name] = index;
            return index;
        }

        static string NameOf(int buildIndex)
        {
            foreach (var pair in BuildIndexes) if (pair.Value == buildIndex) return pair.Key;
            // An index missing from the table throws here, while Unity logs an error and loads
            // nothing.
            throw new ArgumentException("Scene with build index " + buildIndex + " is not in the build");
        }

        public static int sceneCount { get { int unused = ActiveHandle; return s_Scenes.Count; } }

        public static Scene GetActiveScene() { return new Scene(ActiveHandle); }

        public static bool SetActiveScene(Scene scene)
        {
            SceneData data = Data(scene.handle);
            if (data == null || !data.Loaded || data == s_DontDestroyOnLoad) return false;
            SetActive(data);
            return true;
        }

        static void SetActive(SceneData data)
        {
            var old = new Scene(s_Active);
            s_Active = data.Handle;
            if (old.handle != data.Handle) Raise(() => activeSceneChanged?.Invoke(old, new Scene(data.Handle)));
        }

        public static Scene GetSceneAt(int index)
        {
            int unused = ActiveHandle;
            if (index < 0 || index >= s_Scenes.Count) throw new ArgumentException("Invalid scene index");
            return new Scene(s_Scenes[index].Handle);
        }

        public static Scene GetSceneByName(string name)
        {
            int unused = ActiveHandle;
            SceneData data = s_Scenes.Find(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
            return new Scene(data?.Handle ?? 0);
        }

        public static Scene GetSceneByBuildIndex(int buildIndex)
        {
            int unused = ActiveHandle;
            return new Scene(s_Scenes.Find(s => s.BuildIndex == buildIndex)?.Handle ?? 0);
        }

        // Loads happen at the start of the next frame, as in Unity.
        public static void LoadScene(string sceneName) { LoadScene(sceneName, LoadSceneMode.Single); }
        public static void LoadScene(string sceneName, LoadSceneMode mode) { Queue(sceneName, mode, new AsyncOperation()); }
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { LoadScene(NameOf(sceneBuildIndex), mode); }
        public static AsyncOperation LoadSceneAsync(string sceneName) { return LoadSceneAsync(sceneName, LoadSceneMode.Single); }
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Queue(sceneName, mode, new AsyncOperation()); }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { return LoadSceneAsync(NameOf(sceneBuildIndex), mode); }

        // The first load, before any scene exists, is the scene the player starts in: new objects go to it at once.
        static AsyncOperation Queue(string name, LoadSceneMode mode, AsyncOperation op)
        {
            bool first = s_Active == 0 && s_Scenes.Count == 0;
            if (!first) { int unused = ActiveHandle; }
            SceneData data = NewScene(name, IndexOf(name));
            if (first) s_Active = data.Handle;
            s_Pending.Add(new Pending { Scene = data, Mode = mode, Operation = op });
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName) { return UnloadSceneAsync(GetSceneByName(sceneName)); }
        public static AsyncOperation UnloadSceneAsync(int sceneBuildIndex) { return UnloadSceneAsync(GetSceneByBuildIndex(sceneBuildIndex)); }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            SceneData data = Data(scene.handle);
            if (!CanUnload(data)) return null;
            var op = new AsyncOperation();
            s_Pending.Add(new Pending { Scene = data, Unload = true, Operation = op });
            return op;
        }

        // The old synchronous unload: the scene's objects go at once.
        public static bool UnloadScene(string sceneName)
        {
            SceneData data = Data(GetSceneByName(sceneName).handle);
            if (!CanUnload(data)) return false;
            Unload(data);
            return true;
        }

        static bool CanUnload(SceneData data)
        {
            if (data == null || !data.Loaded || data == s_DontDestroyOnLoad) return false;
            if (s_Scenes.FindAll(s => s.Loaded).Count <= 1) { Debug.LogWarning("Unloading the last loaded scene " + data.Name + " is not supported"); return false; }
            return true;
        }

        static void Unload(SceneData data)
        {
            if (!s_Scenes.Contains(data)) return;
            foreach (GameObject go in new Scene(data.Handle).GetRootGameObjects()) go.DestroyNow();
            data.Loaded = false;
            if (s_Active == data.Handle)
            {
                SceneData next = s_Scenes.Find(s => s.Loaded);
                if (next != null) SetActive(next); else s_Active = 0;
            }
            // As in Unity, the unloaded scene still tells its name to the sceneUnloaded handlers.
            Raise(() => sceneUnloaded?.Invoke(new Scene(data.Handle)));
            s_Scenes.Remove(data);
        }

        // A failing handler is logged and the frame goes on, as Unity does with its callbacks.
        static void Raise(Action raise)
        {
            try { raise(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // Called by the frame loop: finishes the loads and unloads asked for since the last frame.
        internal static void ProcessPending()
        {
            foreach (Pending p in s_Pending.ToArray())
            {
                s_Pending.Remove(p);
                if (p.Unload) { Unload(p.Scene); Raise(p.Operation.Complete); continue; }
                if (p.Mode == LoadSceneMode.Single)
                {
                    foreach (SceneData other in s_Scenes.ToArray())
                        if (other != p.Scene && other.Loaded) Unload(other);
                }
                p.Scene.Loaded = true;
                if (p.Mode == LoadSceneMode.Single || s_Active == 0) SetActive(p.Scene);
                Raise(() => sceneLoaded?.Invoke(new Scene(p.Scene.Handle), p.Mode));
                Raise(p.Operation.Complete);
            }
        }
    }
}
