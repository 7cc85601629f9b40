// Stand-in for the Addressables package (UnityEngine.AddressableAssets, UnityEngine.ResourceManagement.*): catalogs list the keys
// under <base>/Addressables; a key loads <base>/Addressables/<key>.json, a label every asset file whose "labels" list names it;
// a scene key loads an empty scene; operations are done when returned; releasing an instantiation's handle destroys the instance.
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
        public object result; public Exception error; public bool released; public string name;
        public AsyncOperationStatus status => error == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
    }

    public struct AsyncOperationHandle
    {
        internal readonly Op m_op;
        internal AsyncOperationHandle(Op op) { m_op = op; }
        public bool IsValid() => m_op != null && !m_op.released;
    }

    public struct AsyncOperationHandle<TObject>
    {
        internal readonly Op m_op;
        internal AsyncOperationHandle(Op op) { m_op = op; }
        public bool IsDone => m_op != null;
        /// <summary>
        /// A default handle gives None, default and null here, and a released one keeps its values;
        /// the package throws when an invalid handle is read.
        /// </summary>
        public AsyncOperationStatus Status => m_op?.status ?? AsyncOperationStatus.None;
        public TObject Result => m_op?.result is TObject t ? t : default;
        public Exception OperationException => m_op?.error;
        public string DebugName => m_op?.name;
        public bool IsValid() => m_op != null && !m_op.released;
        public System.Threading.Tasks.Task<TObject> Task => System.Threading.Tasks.Task.FromResult(Result);
        /// <summary>
        /// A handler added here runs at once, inside the +=; the package runs a handler added to a
        /// finished operation later, from its update.
        /// </summary>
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
        // Stand-in scenes are active once loaded.
        public AsyncOperation ActivateAsync() => new AsyncOperation();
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
        static readonly HashSet<GameObject> s_instances = new HashSet<GameObject>();
        static Addressables() { Engine.Resetting += Reset; Reset(); }
        static void Reset() { s_locators.Clear(); s_locators.Add(new FolderLocator { LocatorId = "AddressablesMainContentCatalog" }); s_instances.Clear(); }

        public static IEnumerable<IResourceLocator> ResourceLocators => s_locators;
        public static void ClearResourceLocators() => s_locators.Clear();
        public static AsyncOperationHandle<IResourceLocator> InitializeAsync() => Done<IResourceLocator>(s_locators.Count > 0 ? s_locators[0] : null);
        public static AsyncOperationHandle<IResourceLocator> LoadContentCatalogAsync(string catalogPath, string providerSuffix = null)
        {
            var l = new FolderLocator { LocatorId = catalogPath };
            s_locators.Add(l);
            return Done<IResourceLocator>(l);
        }
        /// <summary>
        /// Gives 0 for any keys; the package sums the remote bundles still to be downloaded.
        /// </summary>
        public static AsyncOperationHandle<long> GetDownloadSizeAsync(IEnumerable keys) => Done<long>(0L);

        static AsyncOperationHandle<T> Done<T>(object result, Exception e = null) => new AsyncOperationHandle<T>(new Op { result = result, error = e });
        static string Key(object key) => key is AssetReference r ? r.AssetGUID : key?.ToString();

        public static AsyncOperationHandle<TObject> LoadAssetAsync<TObject>(object key)
        {
            var k = Key(key);
            var o = Assets.Fit(Assets.Addressable(k, typeof(TObject)), typeof(TObject));
            var h = o == null ? Done<TObject>(null, new Exception("No Addressables asset for key '" + k + "' of type " + typeof(TObject).Name)) : Done<TObject>(o);
            h.m_op.name = k;
            return h;
        }
        // Every asset whose file lists the label (or the one asset of that key), each given to the callback.
        public static AsyncOperationHandle<IList<TObject>> LoadAssetsAsync<TObject>(object key, Action<TObject> callback = null)
        {
            var list = new List<TObject>();
            foreach (var k in Assets.Labelled(Key(key)))
                if (Assets.Fit(Assets.Addressable(k, typeof(TObject)), typeof(TObject)) is TObject t) { list.Add(t); callback?.Invoke(t); }
            return list.Count == 0 ? Done<IList<TObject>>(null, new Exception("No Addressables assets for key '" + Key(key) + "'")) : Done<IList<TObject>>(list);
        }

        /// <summary>
        /// trackHandle is ignored: every instance is recorded, so ReleaseInstance and Release
        /// destroy it even when it is false, unlike the package.
        /// </summary>
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Transform parent = null, bool instantiateInWorldSpace = false, bool trackHandle = true)
        {
            var h = LoadAssetAsync<GameObject>(key);
            if (h.Status == AsyncOperationStatus.Failed) return h;
            var go = Object.Instantiate(h.Result, parent, instantiateInWorldSpace);
            s_instances.Add(go);
            var r = Done<GameObject>(go); r.m_op.name = h.m_op.name;
            return r;
        }
        public static AsyncOperationHandle<GameObject> InstantiateAsync(object key, Vector3 position, Quaternion rotation, Transform parent = null, bool trackHandle = true)
        {
            var h = InstantiateAsync(key, parent, false, trackHandle);
            if (h.Status == AsyncOperationStatus.Succeeded) h.Result.transform.SetPositionAndRotation(position, rotation);
            return h;
        }
        // Releasing an instantiation's handle destroys its instance; an asset stays loaded (the stand-in keeps it cached).
        public static void Release(AsyncOperationHandle handle) => ReleaseOp(handle.m_op);
        public static void Release<TObject>(AsyncOperationHandle<TObject> handle) => ReleaseOp(handle.m_op);
        /// <summary>
        /// Does nothing here; the package looks up the handle that loaded or instantiated the
        /// object and releases it.
        /// </summary>
        public static void Release<TObject>(TObject obj) { }
        static void ReleaseOp(Op op)
        {
            if (op == null) return;
            op.released = true;
            if (op.result is GameObject go && s_instances.Remove(go)) Object.Destroy(go);
        }
        public static bool ReleaseInstance(GameObject instance)
        {
            if (instance == null || !s_instances.Remove(instance)) return false;
            Object.Destroy(instance);
            return true;
        }

        /// <summary>
        /// activateOnLoad and priority are ignored: the scene is loaded and active when the handle
        /// returns, where the package would wait for ActivateAsync.
        /// </summary>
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
        public static AsyncOperationHandle<SceneInstance> UnloadSceneAsync(AsyncOperationHandle<SceneInstance> handle, bool autoReleaseHandle = true)
        {
            var h = UnloadSceneAsync(handle.Result, autoReleaseHandle);
            if (autoReleaseHandle && handle.m_op != null) handle.m_op.released = true;
            return h;
        }
        public static AsyncOperationHandle<SceneInstance> UnloadScene(AsyncOperationHandle<SceneInstance> handle, bool autoReleaseHandle = true) => UnloadSceneAsync(handle, autoReleaseHandle);
    }

    [Serializable]
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID = "";
        /// <summary>
        /// No member here loads through the reference, unlike the package's
        /// AssetReference.LoadAssetAsync and InstantiateAsync, so this handle stays default and
        /// IsValid stays false.
        /// </summary>
        [NonSerialized] AsyncOperationHandle m_Operation;
        public AssetReference(string guid) { m_AssetGUID = guid; }
        public virtual string AssetGUID => m_AssetGUID;
        // Whether the reference's own load is held (loads through Addressables with the reference as key do not count).
        public bool IsValid() => m_Operation.IsValid();
        public virtual void ReleaseAsset() { Addressables.Release(m_Operation); m_Operation = default; }
        public override string ToString() => "[" + m_AssetGUID + "]";
    }

    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid) { }
    }
}
