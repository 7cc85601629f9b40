// Stand-in for the Addressables package (UnityEngine.AddressableAssets, UnityEngine.ResourceManagement.*): keys read <base>/Addressables/<key>.json;
// a scene key loads an empty scene; operations complete at once.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using StandIn;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceLocations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus { None, Succeeded, Failed }

    internal sealed class Op
    {
        public object result; public AsyncOperationStatus status; public Exception error; public bool released;
        public List<Action<AsyncOperationHandle>> callbacks = new List<Action<AsyncOperationHandle>>();
        public static Op Done(object result, Exception error = null)
            => new Op { result = result, error = error, status = error == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed };
    }

    public struct AsyncOperationHandle
    {
        internal readonly Op m_op;
        internal AsyncOperationHandle(Op op) { m_op = op; }
        public bool IsDone => m_op != null;
        public AsyncOperationStatus Status => m_op?.status ?? AsyncOperationStatus.None;
        public object Result => m_op?.result;
        public Exception OperationException => m_op?.error;
        public float PercentComplete => IsDone ? 1f : 0f;
        public bool IsValid() => m_op != null && !m_op.released;
        public Task<object> Task => System.Threading.Tasks.Task.FromResult(Result);
        public object WaitForCompletion() => Result;
        public event Action<AsyncOperationHandle> Completed { add { if (m_op != null) value(this); } remove { } }
        public AsyncOperationHandle<T> Convert<T>() => new AsyncOperationHandle<T>(m_op);
        public override int GetHashCode() => m_op?.GetHashCode() ?? 0;
    }

    public struct AsyncOperationHandle<TObject>
    {
        internal readonly Op m_op;
        internal AsyncOperationHandle(Op op) { m_op = op; }
        public bool IsDone => m_op != null;
        public AsyncOperationStatus Status => m_op?.status ?? AsyncOperationStatus.None;
        public TObject Result => m_op?.result is TObject t ? t : default;
        public Exception OperationException => m_op?.error;
        public float PercentComplete => IsDone ? 1f : 0f;
        public bool IsValid() => m_op != null && !m_op.released;
        public Task<TObject> Task => System.Threading.Tasks.Task.FromResult(Result);
        public TObject WaitForCompletion() => Result;
        public event Action<AsyncOperationHandle<TObject>> Completed { add { if (m_op != null) value(this); } remove { } }
        public event Action<AsyncOperationHandle> CompletedTypeless { add { if (m_op != null) value(this); } remove { } }
        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> h) => new AsyncOperationHandle(h.m_op);
        public override int GetHashCode() => m_op?.GetHashCode() ?? 0;
    }
}

namespace UnityEngine.ResourceManagement.ResourceLocations
{
    public interface IResourceLocation { string PrimaryKey { get; } string InternalId { get; } Type ResourceType { get; } }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance : IEquatable<SceneInstance>
    {
        internal Scene m_Scene;
        public Scene Scene => m_Scene;
        public AsyncOperation ActivateAsync() { var op = new AsyncOperation(); op.Complete(); return op; }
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
        bool Locate(object key, Type type, out IList<IResourceLocation> locations);
    }
}

namespace UnityEngine.AddressableAssets
{
    using UnityEngine.AddressableAssets.ResourceLocators;

    public static class Addressables
    {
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
            public bool Locate(object key, Type type, out IList<IResourceLocation> locations) { locations = null; return false; }
            public override string ToString() => LocatorId;
        }
        static readonly List<IResourceLocator> s_locators = new List<IResourceLocator>();
        static readonly Dictionary<Object, int> s_refs = new Dictionary<Object, int>();
        static Addressables() { Engine.Resetting += Reset; Reset(); }
        static void Reset() { s_locators.Clear(); s_locators.Add(new FolderLocator { LocatorId = "AddressablesMainContentCatalog" }); s_refs.Clear(); }

        public static IEnumerable<IResourceLocator> ResourceLocators => s_locators;
        public static void ClearResourceLocators() => s_locators.Clear();
        public static void AddResourceLocator(IResourceLocator locator, string localCatalogHash = null, IResourceLocation remoteCatalogLocation = null) => s_locators.Add(locator);
        public static void RemoveResourceLocator(IResourceLocator locator) => s_locators.Remove(locator);
        public static AsyncOperationHandle<IResourceLocator> InitializeAsync() => Handle<IResourceLocator>(s_locators.Count > 0 ? s_locators[0] : null);
        public static AsyncOperationHandle<IResourceLocator> LoadContentCatalogAsync(string catalogPath, string providerSuffix = null)
        {
            var l = new FolderLocator { LocatorId = catalogPath };
            s_locators.Add(l);
            return Handle<IResourceLocator>(l);
        }
        public static AsyncOperationHandle<long> GetDownloadSizeAsync(object key) => Handle<long>(0L);
        public static AsyncOperationHandle<long> GetDownloadSizeAsync(IEnumerable keys) => Handle<long>(0L);
        public static AsyncOperationHandle DownloadDependenciesAsync(object key, bool autoReleaseHandle = false) => new AsyncOperationHandle(Op.Done(null));

        static AsyncOperationHandle<T> Handle<T>(object result, Exception e = null) => new AsyncOperationHandle<T>(Op.Done(result, e));
        static string Key(object key) => key is AssetReference r ? r.AssetGUID : key?.ToString();

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var k = Key(key);
            var o = Assets.Fit(Assets.Addressable(k, typeof(TObject)), typeof(TObject));
            if (o == null) return Handle<TObject>(null, new InvalidKeyException(k, typeof(TObject)));
            s_refs[o] = s_refs.TryGetValue(o, out var n) ? n + 1 : 1;
            return Handle<TObject>(o);
        }
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback)
        {
            var h = LoadAssetAsync<TObject>(key);
            var list = new List<TObject>();
            if (h.Status == AsyncOperationStatus.Succeeded) { list.Add(h.Result); callback?.Invoke(h.Result); }
            return Handle<IList<TObject>>(list, h.OperationException);
        }
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            var k = Key(key);
            var prefab = Assets.Addressable(k, typeof(GameObject)) as GameObject;
            if (prefab == null) return Handle<GameObject>(null, new InvalidKeyException(k, typeof(GameObject)));
            return Handle<GameObject>(Object.Instantiate(prefab, parent, instantiateInWorldSpace));
        }
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Vector3 position, Quaternion rotation, Transform parent = null, bool trackHandle = true)
        {
            var h = InstantiateAsync(key, parent, true, trackHandle);
            if (h.Result != null) h.Result.transform.SetPositionAndRotation(position, rotation);
            return h;
        }
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        {
            var k = Key(key);
            if (string.IsNullOrEmpty(k)) return Handle<SceneInstance>(null, new InvalidKeyException(k, typeof(SceneInstance)));
            return Handle<SceneInstance>(new SceneInstance { m_Scene = SceneManager.Load(k, loadMode) });
        }
        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(SceneInstance scene, bool autoReleaseHandle = true)
        {
            SceneManager.Unload(scene.Scene);
            return Handle<SceneInstance>(scene);
        }
        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(AsyncOperationHandle handle, bool autoReleaseHandle = true)
            => UnloadSceneAsync(handle.Result is SceneInstance s ? s : default, autoReleaseHandle);
        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(AsyncOperationHandle<SceneInstance> handle, bool autoReleaseHandle = true)
            => UnloadSceneAsync(handle.Result, autoReleaseHandle);

        public static void Release<TObject>(TObject obj)
        {
            if (obj is Object o && s_refs.TryGetValue(o, out var n)) { if (n <= 1) s_refs.Remove(o); else s_refs[o] = n - 1; }
        }
        public static void Release(AsyncOperationHandle handle) { if (handle.m_op != null) { Release(handle.m_op.result); handle.m_op.released = true; } }
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => Release((AsyncOperationHandle)handle);
        public static bool ReleaseInstance(GameObject instance) { if (instance == null) return false; Object.Destroy(instance); return true; }
        public static bool ReleaseInstance(AsyncOperationHandle handle) { var go = handle.Result as GameObject; Release(handle); return ReleaseInstance(go); }
    }

    public class InvalidKeyException : Exception
    {
        public object Key { get; }
        public Type Type { get; }
        public InvalidKeyException(object key, Type type) : base("No Addressables asset for key '" + key + "' of type " + type?.Name) { Key = key; Type = type; }
    }

    [Serializable]
    public class AssetReference : IKeyEvaluator
    {
        [SerializeField] protected internal string m_AssetGUID = "";
        [SerializeField] string m_SubObjectName;
        AsyncOperationHandle m_Operation;
        public AssetReference() { }
        public AssetReference(string guid) { m_AssetGUID = guid; }
        public virtual string AssetGUID => m_AssetGUID;
        public string SubObjectName { get => m_SubObjectName; set => m_SubObjectName = value; }
        public virtual object RuntimeKey => m_AssetGUID ?? "";
        public virtual bool RuntimeKeyIsValid() => !string.IsNullOrEmpty(m_AssetGUID);
        public AsyncOperationHandle OperationHandle => m_Operation;
        public virtual Object Asset => m_Operation.Result as Object;
        public bool IsValid() => m_Operation.IsValid();
        public bool IsDone => m_Operation.IsDone;
        public virtual AsyncOperationHandle<TObject> LoadAssetAsync<TObject>() { var h = Addressables.LoadAssetAsync<TObject>(this); m_Operation = h; return h; }
        public virtual AsyncOperationHandle<SceneInstance> LoadSceneAsync(LoadSceneMode loadMode = LoadSceneMode.Single, bool activateOnLoad = true, int priority = 100)
        { var h = Addressables.LoadSceneAsync(this, loadMode, activateOnLoad, priority); m_Operation = h; return h; }
        public virtual AsyncOperationHandle<SceneInstance> UnLoadScene() => Addressables.UnloadSceneAsync(m_Operation);
        public virtual AsyncOperationHandle<GameObject> InstantiateAsync(Transform parent = null, bool instantiateInWorldSpace = false) => Addressables.InstantiateAsync(this, parent, instantiateInWorldSpace);
        public virtual AsyncOperationHandle<GameObject> InstantiateAsync(Vector3 position, Quaternion rotation, Transform parent = null) => Addressables.InstantiateAsync(this, position, rotation, parent);
        public virtual void ReleaseAsset() { Addressables.Release(m_Operation); m_Operation = default; }
        public virtual void ReleaseInstance(GameObject obj) => Addressables.ReleaseInstance(obj);
        public virtual bool ValidateAsset(Object obj) => true;
        public virtual bool ValidateAsset(string path) => true;
        public override string ToString() => "[" + m_AssetGUID + "]";
    }

    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid) { }
        public virtual AsyncOperationHandle<TObject> LoadAssetAsync() => LoadAssetAsync<TObject>();
        public override bool ValidateAsset(Object obj) => obj is TObject;
    }
    [Serializable] public class AssetReferenceGameObject : AssetReferenceT<GameObject> { public AssetReferenceGameObject(string guid) : base(guid) { } }
    [Serializable] public class AssetReferenceSprite : AssetReferenceT<Sprite> { public AssetReferenceSprite(string guid) : base(guid) { } }

    public interface IKeyEvaluator { object RuntimeKey { get; } bool RuntimeKeyIsValid(); }
}
