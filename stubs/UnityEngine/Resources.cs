// Stand-in for UnityEngine.Resources: Load reads <base>/Resources/<path>.json (see StandIn.Assets).
using System;
using StandIn;

namespace UnityEngine
{
    public class ResourceRequest : AsyncOperation { public Object asset { get; internal set; } }

    public static class Resources
    {
        public static Object Load(string path) => Assets.Load("Resources/" + path);
        public static Object Load(string path, Type systemTypeInstance) => Assets.Fit(Load(path), systemTypeInstance);
        public static T Load<T>(string path) where T : Object => Assets.Fit(Load(path), typeof(T)) as T;
        public static ResourceRequest LoadAsync(string path) => LoadAsync(path, typeof(Object));
        public static ResourceRequest LoadAsync<T>(string path) where T : Object => LoadAsync(path, typeof(T));
        public static ResourceRequest LoadAsync(string path, Type type) { var r = new ResourceRequest { asset = Load(path, type) }; r.Complete(); return r; }
        public static AsyncOperation UnloadUnusedAssets() { var op = new AsyncOperation(); op.Complete(); return op; }
        public static void UnloadAsset(Object assetToUnload) { }
        public static T[] FindObjectsOfTypeAll<T>() where T : Object => Object.FindObjectsOfType<T>(true);
    }
}
