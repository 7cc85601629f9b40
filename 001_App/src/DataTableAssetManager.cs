/*
 * Loads, in the background, one addressable asset for each value of an enum that a filter accepts.
 * Each value is mapped to an address, and the handles are kept so that Dispose can release them.
 * The constructor starts the load, and GetAsset logs and returns null until the whole loop ends
 * and IsAsyncInit turns true. Values that share an address share one loaded asset and one handle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;

using Rensaren.GameFrame;

/// <summary>
/// WIP.
/// actually 2023.2's editor can already perform "sub asset loading" in "Address" mode (with its "highlight type address" feature),
/// so waiting for Unity's solution for a while =)
/// </summary>
/// <typeparam name="TAsset"></typeparam>
/// <typeparam name="TID"></typeparam>
public class DataTableAssetManager<TAsset, TID> : IDisposable
    where TAsset : UnityEngine.Object
    where TID : System.Enum
{
    /// <summary>
    /// Holds one handle per distinct address loaded; Dispose sets it to null, and the load loop
    /// reads that as a signal to stop.
    /// </summary>
    private List<AsyncOperationHandle<TAsset>> m_handleList = null;
    /// <summary>
    /// Created at the start of the load and filled as the load goes on; it stays null if the
    /// constructor rejected its arguments.
    /// </summary>
    private Dictionary<TID, TAsset> m_assetDictionary = null;

    public TAsset GetAsset(TID _eID)
    {
        if (null == m_assetDictionary)
        {
            Debug.LogError($"m_assetDictionary not created!");
            return null;
        }

        // The dictionary already exists during loading but may be only partly filled, so lookups
        // wait for the end flag.
        if (!IsAsyncInit)
        {
            Debug.LogError("Loading not over!");
            return null;
        }

        if (!m_assetDictionary.ContainsKey(_eID))
        {
            Debug.LogError($"_eID: {_eID} missing from m_assetDictionary!");
            return null;
        }

        TAsset cAsset = m_assetDictionary[_eID];
        if (null == cAsset)
        {
            Debug.LogError($"Asset not loaded for _eID: {_eID}!");
            return null;
        }

        return cAsset;
    }

    public DataTableAssetManager(Func<TID, bool> _shouldLoadItemFunc, Func<TID, string> _idToAddressMapping)
    {
        if (null == _shouldLoadItemFunc)
        {
            Debug.LogError("_shouldLoadItemFunc is required!");
            // Returning here leaves both collections null, so every GetAsset call logs and returns
            // null.
            return;
        }

        if (null == _idToAddressMapping)
        {
            Debug.LogError("_idToAddressMapping is required!");
            return;
        }

        AsyncInit(
            _shouldLoadItemFunc,
            _idToAddressMapping,
            GameFrame.appCancelToken).Forget();
    }

    // "Init" or "Load" is figurative, not a strict "using indication"
    public bool IsAsyncInit
    {
        get
        {
            return m_bIsAsyncInit;
        }
    }
    private bool m_bIsAsyncInit = false;
    private async UniTask AsyncInit(Func<TID, bool> _shouldLoadItemFunc, Func<TID, string> _idToAddressMapping, CancellationToken _cancellationToken)
    {
        List<TID> idList = EnumUtils.GetValues<TID>().ToList();
        int nCount = idList.Count;

        m_handleList = new List<AsyncOperationHandle<TAsset>>(nCount);

        // Per-load cache that lets values with the same address reuse one asset: if A and B both
        // map to the same address, A loads it and adds its handle, while B takes the cached asset
        // and adds no handle.
        Dictionary<string, TAsset> cachedAddressToAssetDictionary = new Dictionary<string, TAsset>(nCount);
        m_assetDictionary = new Dictionary<TID, TAsset>(nCount);

        foreach (TID eID in idList)
        {
            if (!_shouldLoadItemFunc.Invoke(eID))
            {
                // Filtered-out values get no dictionary entry, so GetAsset logs them as missing.
                continue;
            }

            string sAddress = _idToAddressMapping.Invoke(eID);
            if (string.Empty == sAddress)
            {
                Debug.LogError($"Empty address for eID: {eID}!");
                continue;
            }

            if (cachedAddressToAssetDictionary.ContainsKey(sAddress))
            {
                m_assetDictionary.Add(eID, cachedAddressToAssetDictionary[sAddress]);
                continue;
            }

            (TAsset asset, AsyncOperationHandle<TAsset> handle) = await AddressableUtils.LoadAsset<TAsset>(sAddress);

            // If Dispose runs during the await, it sets m_handleList to null; the loop then
            // releases the handle it just received and ends without setting the done flag.
            if (null == m_handleList || _cancellationToken.IsCancellationRequested)
            {
                if (handle.IsValid())
                {
                    Addressables.Release(handle);
                }
                return;
            }

            cachedAddressToAssetDictionary.Add(sAddress, asset);
            m_assetDictionary.Add(eID, asset);
            m_handleList.Add(handle);
        }
        // The address cache is only needed while the loop runs.
        cachedAddressToAssetDictionary.Clear();

        m_bIsAsyncInit = true;
    }

    /// <summary>
    /// Releases each handle only once. Calling Dispose while loading is still running stops the loop
    /// once the pending load ends, and that load's handle is released.
    /// </summary>
    public void Dispose()
    {
        if (null != m_handleList)
        {
            foreach (AsyncOperationHandle<TAsset> handle in m_handleList)
            {
                // Skips handles that are no longer valid instead of releasing them.
                if (!handle.IsValid())
                {
                    continue;
                }

                Addressables.Release(handle);
            }
            m_handleList.Clear();
            m_handleList = null;
        }

        if (null != m_assetDictionary)
        {
            m_assetDictionary.Clear();
            m_assetDictionary = null;
        }
    }
}
