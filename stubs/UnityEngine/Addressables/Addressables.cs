// Stand-in for the Addressables package (UnityEngine.AddressableAssets, UnityEngine.ResourceManagement.*): keys read <base>/Addressables/<key>.json;
// a scene key loads an empty scene; operations are done when returned.
using System;
using System.Collections;
using System.Collections.Generic;
using StandIn;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    internal sealed class Op
    {
        public object result; public Exception error; public bool released;
        public AsyncOperationStatus status => error == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
    }

    public struct AsyncOperationHandle
    {
        internal readonly Op m_op;
        internal AsyncOperationHandle(Op op) { m_op = op; }
        public object Result => m_op?.result;
    }

    public struct AsyncOperationHandle<TObject>
    {
        internal readonly Op m_op;
        internal AsyncOperationHandle(Op op) { m_op = op; }
        public bool IsDone => m_op != null;
        public AsyncOperationStatus Status => m_op?.status ?? AsyncOperationStatus.None;
        public TObject Result => m_op?.result is TObject t ? t : default;
        public Exception OperationException => m_op?.error;
        public bool IsValid() => m_op != null && !m_op.released;
        public event Action<AsyncOperationHandle<TObject>> Completed { add { if (m_op != null) value(this); } remove { } }
        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> h) => new AsyncOperationHandle(h.m_op);
    }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance : IEquatable<SceneInstance>
    {
        internal Scene m_Scene;
        public Scene Scene => m_Scene;
        public bool Equals(SceneInstance o) => m_Scene == o.m_Scene;
        public override bool Equals(object o) => o is SceneInstance s && Equals(s);
        public override int GetHashCode() => m_Scene.GetHashCode();
    }
}

namespace UnityEngine.AddressableAssets.ResourceLocators
{
    public interface IResourceLocator
    {
        string LocatorId { get; }
        IEnumerable<object> Keys { get; }
    }
}

namespace UnityEngine.AddressableAssets
{
    using UnityEngine.AddressableAssets.ResourceLocators;

    public static class Addressables
    {
        // Every catalog reads the same folder of keys.
        sealed class FolderLocator : IResourceLocator
        {
            public string LocatorId { get; set; }
            public IEnumerable<object> Keys
            {
                get
                {
                    var dir = System.IO.Path.Combine(Assets.Root, "Addressables");
                    if (!System.IO.Directory.Exists(dir)) yield break;
                    foreach (var f in System.IO.Directory.GetFiles(dir, "*.json", System.IO.SearchOption.AllDirectories))
                        yield return f.Substring(dir.Length + 1, f.Length - dir.Length - 6).Replace('\\', '/');
                }
            }
            public override string ToString() => LocatorId;
        }
        static readonly List<IResourceLocator> s_locators = new List<IResourceLocator>();
        static Addressables() { Engine.Resetting += Reset; Reset(); }
        static void Reset() { s_locators.Clear(); s_locators.Add(new FolderLocator { LocatorId = "AddressablesMainContentCatalog" }); }

        public static IEnumerable<IResourceLocator> ResourceLocators => s_locators;
        public static void ClearResourceLocators() => s_locators.Clear();
        public static AsyncOperationHandle<IResourceLocator> InitializeAsync() => Done<IResourceLocator>(s_locators.Count > 0 ? s_locators[0] : null);
        public static AsyncOperationHandle<IResourceLocator> LoadContentCatalogAsync(string catalogPath, string providerSuffix = null)
        {
            var l = new FolderLocator { LocatorId = catalogPath };
            s_locators.Add(l);
            return Done<IResourceLocator>(l);
        }
        public static AsyncOperationHandle<long> GetDownloadSizeAsync(IEnumerable keys) => Done<long>(0L);

        static AsyncOperationHandle<T> Done<T>(object result, Exception e = null) => new AsyncOperationHandle<T>(new Op { result = result, error = e });
        static string Key(object key) => key is AssetReference r ? r.AssetGUID : key?.ToString();

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var k = Key(key);
            var o = Assets.Fit(Assets.Addressable(k, typeof(TObject)), typeof(TObject));
            return o == null ? Done<TObject>(null, new Exception("No Addressables asset for key '" + k + "' of type " + typeof(TObject).Name)) : Done<TObject>(o);
        }
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null)
        {
            var h = LoadAssetAsync<GameObject>(key);
            return h.Status == AsyncOperationStatus.Failed ? h : Done<GameObject>(Object.Instantiate(h.Result, parent));
        }
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            var k = Key(key);
            if (string.IsNullOrEmpty(k)) return Done<SceneInstance>(null, new Exception("No Addressables scene key"));
            return Done<SceneInstance>(new SceneInstance { m_Scene = SceneManager.Load(k, loadMode) });
        }
        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(SceneInstance scene, bool autoReleaseHandle = true)
        {
            World.UnloadScene(scene.Scene.handle);
            return Done<SceneInstance>(scene);
        }
        public static void Release(AsyncOperationHandle handle) { if (handle.m_op != null) handle.m_op.released = true; }
        public static bool ReleaseInstance(GameObject instance) { if (instance == null) return false; Object.Destroy(instance); return true; }
    }

    [Serializable]
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID = "";
        AsyncOperationHandle m_Operation;
        public AssetReference(string guid) { m_AssetGUID = guid; }
        public virtual string AssetGUID => m_AssetGUID;
        public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>() { var h = Addressables.LoadAssetAsync<TObject>(this); m_Operation = h; return h; }
        public virtual AsyncOperationHandle<SceneInstance> LoadSceneAsync(LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        { var h = Addressables.LoadSceneAsync(this, loadMode, activateOnLoad, priority); m_Operation = h; return h; }
        public virtual AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null) => Addressables.InstantiateAsync(this, parent);
        public virtual void ReleaseAsset() { Addressables.Release(m_Operation); m_Operation = default; }
        public override string ToString() => "[" + m_AssetGUID + "]";
    }

    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid) { }
        public virtual AsyncOperationHandle<TObject> LoadAssetAsync() => LoadAssetAsync<TObject>();
    }
}
