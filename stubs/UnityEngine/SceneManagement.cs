// Stand-in for UnityEngine.SceneManagement: scenes are empty; loading one (through Addressables) makes a new scene, Single mode unloads the others.
using System;
using StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;
        internal Scene(int handle) { m_Handle = handle; }
        public int handle => m_Handle;
        World.SceneData Data => World.GetScene(m_Handle);
        public string name => Data?.name;
        public bool isLoaded => Data != null;
        public bool IsValid() => Data != null;
        public GameObject[] GetRootGameObjects() => World.Roots(m_Handle).ToArray();
        public static bool operator ==(Scene a, Scene b) => a.m_Handle == b.m_Handle;
        public static bool operator !=(Scene a, Scene b) => a.m_Handle != b.m_Handle;
        public bool Equals(Scene o) => m_Handle == o.m_Handle;
        public override bool Equals(object o) => o is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        public static Scene GetActiveScene() => new Scene(World.s_activeScene);
        // New objects go to the active scene.
        public static bool SetActiveScene(Scene scene)
        {
            if (!scene.isLoaded || scene.handle == World.DontDestroyHandle) return false;
            World.s_activeScene = scene.handle;
            return true;
        }

        internal static Scene Load(string name, LoadSceneMode mode)
        {
            // Old scenes are destroyed at once within this call, while Unity completes scene
            // loading and unloading in later frames.
            if (mode == LoadSceneMode.Single)
                foreach (var s in World.s_scenes.ToArray()) World.UnloadScene(s.handle);
            var scene = new Scene(World.NewScene(name).handle);
            if (mode == LoadSceneMode.Single || World.s_scenes.Count == 1) World.s_activeScene = scene.handle;
            return scene;
        }
    }
}
