using UnityEngine;

using App;

/// <summary>
/// Handles loading the correct asset address,
/// and reload when using different language.
/// This is a "not deriving Monobehavior" way to load an asset.
/// This "RegionalSingleAssetLoader" is original for "dubbed sound" (by adx2), hence no relocalize feature.
/// </summary>
public abstract class DataTableRegionalSingleAssetLoader<TAsset> : System.IDisposable
    where TAsset : Object
{
    private SingleAssetLoader<TAsset> m_singleAssetLoader = null;
    /// <summary>
    /// True when there is no loader, which is the case after a NONE ID or after Dispose.
    /// </summary>
    public bool IsLoading
    {
        get
        {
            if (null == m_singleAssetLoader)
            {
                return true;
            }

            return m_singleAssetLoader.IsLoading;
        }
    }
    public TAsset GetAsset()
    {
        if (null == m_singleAssetLoader)
        {
            return null;
        }

        return m_singleAssetLoader.GetAsset();
    }

    protected virtual void OnAssetLoadComplete()
    { }

    private DataTableRegionalAsset.ID m_eRegionalAssetID = DataTableRegionalAsset.ID.NONE;
    public DataTableRegionalSingleAssetLoader(DataTableRegionalAsset.ID _eRegionalAssetID)
    {
        if (DataTableRegionalAsset.ID.NONE == _eRegionalAssetID)
        {
            UnityEngine.Debug.LogError("NONE _eRegionalAssetID!");
            return;
        }

        m_eRegionalAssetID = _eRegionalAssetID;

        m_singleAssetLoader = new SingleAssetLoader<TAsset>();
        // The listener is added before the load starts, so the completion event is not missed.
        m_singleAssetLoader.OnLoadCompleteEvent.AddListener(() =>
            {
                OnAssetLoadComplete();
            });

        m_singleAssetLoader.LoadAssetAtAddress(
            DataTableExtensions.GetRegionalAssetAddress(m_eRegionalAssetID));
    }

    public void Dispose()
    {
        DoDispose();
    }

    protected virtual void DoDispose()
    {
        if (null != m_singleAssetLoader)
        {
            m_singleAssetLoader.Dispose();
            m_singleAssetLoader = null;
        }
    }
}
