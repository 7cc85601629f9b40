// Stand-in for UnityEngine.Resources: Load reads <base>/Resources/<path>.json (see StandIn.Assets).
using StandIn;

namespace UnityEngine
{
    public static class Resources
    {
        public static Object Load(string path) => Assets.Load("Resources/" + path);
        public static T Load<T>(string path) where T : Object => Assets.Fit(Load(path), typeof(T)) as T;
        /// <summary>
        /// Unloads nothing here; Unity frees unreferenced assets.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }
}
