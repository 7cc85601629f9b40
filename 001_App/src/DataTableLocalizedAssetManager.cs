/*
 * Wraps DataTableAssetManager so that each enum value resolves through a localized-asset ID to a
 * localized address. Reloading for a new language means disposing the inner manager and building a
 * new one. IsAsyncInit is true only while an inner manager exists and has finished loading.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;

using App;

public sealed class DataTableLocalizedAssetManager<TAsset, TID> : IDisposable, IUXRelocalizable
    where TAsset : UnityEngine.Object
    where TID : System.Enum
{
    private DataTableAssetManager<TAsset, TID> m_assetManager = null;

    public TAsset GetAsset(TID _eID)
    {
        if (null == m_assetManager)
        {
            Debug.LogError($"m_assetManager not created!");
            return null;
        }

        return m_assetManager.GetAsset(_eID);
    }

    private void ClearAssetManager()
    {
        if (null != m_assetManager)
        {
            m_assetManager.Dispose();
            m_assetManager = null;
        }
    }

    private void RebuildAssetManager()
    {
        // Disposing first releases every handle of the previous language before the new load
        // starts.
        ClearAssetManager();

        m_assetManager = new DataTableAssetManager<TAsset, TID>(
            m_shouldLoadItemFunc,
            (_eID) =>
            {
                // The mapping field is read on each call, so it must be assigned before the
                // rebuild runs.
                return DataTableExtensions.GetLocalizedAssetAddress(
                    m_idToLocalizedAssetIDMapping.Invoke(_eID));
            });
    }

    /// <summary>
    /// Only use when the incoming content must be applied for the change to be suitable.
    /// For example, some stored string (on the loader side) is expected to change immeidately.
    /// Will have to reload the entire content if triggered.
    /// </summary>
    /// <param name="_cancellationToken"></param>
    public async UniTask RequestRelocalize(CancellationToken _cancellationToken)
    {
        if (!IsAsyncInit)
        {
            Debug.LogError("Cannot relocalize during loading!");
            return;
        }

        RebuildAssetManager();

        // The new manager starts loading in its constructor; this waits, checking once per Update,
        // until that load ends.
        await UniTask.WaitUntil(() => IsAsyncInit, PlayerLoopTiming.Update);
    }

    public DataTableLocalizedAssetManager(Func<TID, bool> _shouldLoadItemFunc, Func<TID, DataTableLocalizedAsset.ID> _idToLocalizedAssetIDMapping)
    {
        if (null == _idToLocalizedAssetIDMapping)
        {
            Debug.LogError("_idToAddressMapping is required!");
            return;
        }

        // Both fields must be set before RebuildAssetManager, which passes them to the inner
        // manager.
        m_shouldLoadItemFunc = _shouldLoadItemFunc;
        m_idToLocalizedAssetIDMapping = _idToLocalizedAssetIDMapping;

        RebuildAssetManager();
    }

    public bool IsAsyncInit
    {
        get
        {
            // A null manager, after Dispose or a rejected constructor, reads as not initialized.
            return null != m_assetManager && m_assetManager.IsAsyncInit;
        }
    }

    private Func<TID, bool> m_shouldLoadItemFunc;
    private Func<TID, DataTableLocalizedAsset.ID> m_idToLocalizedAssetIDMapping;

    public void Dispose()
    {
        ClearAssetManager();
    }
}
