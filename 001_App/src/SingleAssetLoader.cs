/*
 * Loads one addressable asset at a time, by address or by AssetReference, and holds its handle
 * until a new load, a release or Dispose. A load request starts an async load and returns at once.
 * When the load ends, the previous handle is released, the new asset and handle are stored,
 * OnLoaded runs, the loading flag clears and OnLoadCompleteEvent fires. Only one load can run at a
 * time, and a request for the source that is already cached returns true without loading again.
 */
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Events;
using UnityEngine.ResourceManagement.AsyncOperations;

using Object = UnityEngine.Object;

using Rensaren.GameFrame;

public class SingleAssetLoader<TAsset> : System.IDisposable
    where TAsset : Object
{
    /// <summary>
    /// Remembers the last requested address so repeat requests can be skipped; loading by reference
    /// clears it, so switching back to the address causes a reload.
    /// </summary>
    private string m_sCachedAssetAddress = string.Empty;
    /// <summary>
    /// For "readonly" use only.
    /// </summary>
    private AssetReference m_cachedAssetReference = null;
    private AsyncOperationHandle<TAsset> m_handle = default;
    private TAsset m_asset = null;

    private bool m_bIsLoading = false;
    public TAsset GetAsset()
    {
        // Returns null both while a load runs and after a failed load.
        if (IsLoading || null == m_asset)
        {
            Debug.LogError("m_asset not loaded!");
            return null;
        }

        return m_asset;
    }

    private void ReleaseHandle()
    {
        if (null != m_asset)
        {
            m_asset = null;
        }

        if (m_handle.IsValid())
        {
            Addressables.Release(m_handle);
        }
    }

    /// <summary>
    /// Ignored silently during a load; clearing the cached source makes the next request for the
    /// same address load again.
    /// </summary>
    public void RequestRelease()
    {
        if (IsLoading)
        {
            return;
        }

        ReleaseHandle();

        m_sCachedAssetAddress = string.Empty;
        m_cachedAssetReference = null;
    }

    public bool IsLoading
    {
        get
        {
            return m_bIsLoading;
        }
    }

    public bool LoadAssetAtAddress(string _sAssetAddress)
    {
        if (string.IsNullOrEmpty(_sAssetAddress))
        {
            Debug.LogError("Empty _sAssetAddress!");
            return false;
        }

        // Checked before IsLoading: calling with the address "a" twice returns true both times,
        // even while the first load is still running, because AsyncLoad caches the address before
        // its first await.
        if (_sAssetAddress == m_sCachedAssetAddress)
        {
            return true;
        }

        if (IsLoading)
        {
            Debug.LogError("Requested load during loading!");
            return false;
        }

        AsyncLoad(_sAssetAddress, GameFrame.appCancelToken).Forget();
        return true;
    }

    public bool LoadAssetFromReference(AssetReference _assetReference)
    {
        if (null == _assetReference)
        {
            Debug.LogError("null _assetReference!");
            return false;
        }

        if (_assetReference == m_cachedAssetReference)
        {
            return true;
        }

        if (IsLoading)
        {
            Debug.LogError("Requested load during loading!");
            return false;
        }

        AsyncLoad(_assetReference, GameFrame.appCancelToken).Forget();
        return true;
    }

    private void DoStartLoadAsset()
    {
        m_bIsLoading = true;
    }

    private void DoEndLoadAsset((TAsset, AsyncOperationHandle<TAsset>) _assetHandle)
    {
        // The previous asset stays held until the new load completes, and then its handle is
        // released here.
        ReleaseHandle();

        m_asset = _assetHandle.Item1;
        if (null == m_asset)
        {
            if (null == m_cachedAssetReference)
            {
                Debug.LogError($"Load failed at m_sCachedAssetAddress: {m_sCachedAssetAddress}!");
            }
            else
            {
                Debug.LogError($"Load failed at m_cachedAssetReference with AssetGUID: { m_cachedAssetReference.AssetGUID}!");
            }
        }
        // Stored even when the asset is null, so the handle of a failed load is still released on
        // the next load or on Dispose.
        m_handle = _assetHandle.Item2;

        OnLoaded(_assetHandle.Item1);

        // Cleared before the event fires so that listeners can call GetAsset or start another
        // load.
        m_bIsLoading = false;

        m_onLoadCompleteEvent.Invoke();
    }

    private async UniTask AsyncLoad(string _sAssetAddress, CancellationToken _cancellationToken)
    {
        DoStartLoadAsset();

        m_sCachedAssetAddress = _sAssetAddress;
        m_cachedAssetReference = null;

        (TAsset asset, AsyncOperationHandle<TAsset> handle) =
            await AddressableUtils.LoadAsset<TAsset>(_sAssetAddress);

        DoEndLoadAsset((asset, handle));
    }

    private async UniTask AsyncLoad(AssetReference _assetReference, CancellationToken _cancellationToken)
    {
        DoStartLoadAsset();

        m_cachedAssetReference = _assetReference;
        m_sCachedAssetAddress = string.Empty;

        (TAsset asset, AsyncOperationHandle<TAsset> handle) =
            await AddressableUtils.LoadAsset<TAsset>(_assetReference);

        DoEndLoadAsset((asset, handle));
    }

    protected virtual void OnStartLoad()
    { }

    protected virtual void OnLoaded(TAsset _asset)
    { }

    private CommonEvents.BasicEvent m_onLoadCompleteEvent = new CommonEvents.BasicEvent();
    public CommonEvents.BasicEvent OnLoadCompleteEvent
    {
        get
        {
            return m_onLoadCompleteEvent;
        }
    }

    public void Dispose()
    {
        // Dispose does nothing during a load; callers must dispose after loading ends.
        if (IsLoading)
        {
            Debug.LogError("Requested Dispose during loading!");
            return;
        }

        OnDispose();
    }

    protected virtual void OnDispose()
    {
        m_sCachedAssetAddress = null;
        m_cachedAssetReference = null;

        if (null != m_onLoadCompleteEvent)
        {
            m_onLoadCompleteEvent.RemoveAllListeners();
            m_onLoadCompleteEvent = null;
        }

        ReleaseHandle();
        m_asset = null;
    }
}
