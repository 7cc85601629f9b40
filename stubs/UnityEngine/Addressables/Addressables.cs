// Stand-in for the Addressables package (UnityEngine.AddressableAssets, UnityEngine.ResourceManagement.*): catalogs list the keys
// under <base>/Addressables; a scene key loads an empty scene; operations are done when returned.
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
        public object result; public Exception error;
        public AsyncOperationStatus status => error == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
    }

    public struct AsyncOperationHandle<TObject>
    {
        internal readonly Op m_op;
        internal AsyncOperationHandle(Op op) { m_op = op; }
        public bool IsDone => m_op != null;
        public AsyncOperationStatus Status => m_op?.status ?? AsyncOperationStatus.None;
        public TObject Result => m_op?.result is TObject t ? t : default;
        public Exception OperationException => m_op?.error;
        public bool IsValid() => m_op != null;
        public event Action<AsyncOperationHandle<TObject>> Completed { add { if (m_op != null) value(this); } remove { } }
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
    }

    [Serializable]
    public class AssetReference
    {
        [SerializeField] string m_AssetGUID = "";
        public AssetReference(string guid) { m_AssetGUID = guid; }
        public virtual string AssetGUID => m_AssetGUID;
        public override string ToString() => "[" + m_AssetGUID + "]";
    }

    [Serializable]
    public class AssetReferenceT<TObject> : AssetReference where TObject : Object
    {
        public AssetReferenceT(string guid) : base(guid) { }
    }
}
