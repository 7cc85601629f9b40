// Stand-in for UnityEngine.SceneManagement: scenes are empty; loading one makes a new scene, Single mode clears the others.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
    public enum UnloadSceneOptions { None, UnloadAllEmbeddedSceneObjects }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        public int handle => m_Handle;
        World.SceneData Data => m_Handle == 0 ? null : World.GetScene(m_Handle);
        public string name => Data?.name;
        public string path => Data?.path;
        public int buildIndex => Data?.buildIndex ?? -1;
        public bool isLoaded => Data?.loaded ?? false;
        public bool IsValid() => Data != null;
        public int rootCount => World.Roots(m_Handle).Count;
        public GameObject[] GetRootGameObjects() => World.Roots(m_Handle).ToArray();
        public void GetRootGameObjects(List<GameObject> roots) { roots.Clear(); roots.AddRange(World.Roots(m_Handle)); }
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene o) => m_Handle == o.m_Handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        public static event UnityEngine.Events.UnityAction<Scene, LoadSceneMode> sceneLoaded;
        public static event UnityEngine.Events.UnityAction<Scene> sceneUnloaded;
        public static event UnityEngine.Events.UnityAction<Scene, Scene> activeSceneChanged;
        public static int sceneCount => World.s_scenes.Count;
        public static Scene GetActiveScene() => new Scene(World.s_activeScene);
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.IsValid()) return false;
            var old = GetActiveScene(); World.s_activeScene = scene.handle;
            if (old != scene) activeSceneChanged?.Invoke(old, scene);
            return true;
        }
        public static Scene GetSceneAt(int index) => new Scene(World.s_scenes[index].handle);
        public static Scene GetSceneByName(string name) { var s = World.s_scenes.Find(d => d.name == name); return new Scene(s?.handle ?? 0); }
        public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) => Load(sceneName, mode);
        public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) => Load("Scene" + sceneBuildIndex, mode, sceneBuildIndex);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { Load(sceneName, mode); return Done(); }
        public static AsyncOperation UnloadSceneAsync(Scene scene) { Unload(scene); return Done(); }
        public static AsyncOperation UnloadSceneAsync(string sceneName) { Unload(GetSceneByName(sceneName)); return Done(); }
        public static Scene CreateScene(string sceneName) => new Scene(World.NewScene(sceneName, -1).handle);
        public static void MoveGameObjectToScene(GameObject go, Scene scene) { if (go.transform.parent == null) go.m_scene = scene.handle; }
        static AsyncOperation Done() { var op = new AsyncOperation(); op.Complete(); return op; }

        internal static Scene Load(string name, LoadSceneMode mode, int buildIndex = -1)
        {
            if (mode == LoadSceneMode.Single)
                foreach (var s in World.s_scenes.ToArray()) Unload(new Scene(s.handle));
            var scene = new Scene(World.NewScene(name, buildIndex).handle);
            if (mode == LoadSceneMode.Single || World.s_scenes.Count == 1) SetActiveScene(scene);
            if (mode == LoadSceneMode.Single) Time.s_levelLoadTime = Time.s_time;
            sceneLoaded?.Invoke(scene, mode);
            return scene;
        }
        internal static void Unload(Scene scene)
        {
            if (!scene.IsValid()) return;
            World.UnloadScene(scene.handle);
            sceneUnloaded?.Invoke(scene);
        }
    }
}
