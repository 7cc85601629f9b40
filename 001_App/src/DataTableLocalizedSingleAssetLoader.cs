using UnityEngine;

using App;

/// <summary>
/// Handles loading the correct asset address,
/// and relocalization.
/// This is a "not deriving Monobehavior" way to load an asset
/// (all RT loading of prefab that you see in many places are, in the end, deriving Monobehavior).
/// If there is anything that may interfere the events,
/// then don't use it.
/// E.g. Actually the failsafe involving RequestRelocalize in this class would not even happen,
/// if someone reused the same lambda expression and interfere the OnLoadCompleteEvent.
/// </summary>
public class DataTableLocalizedSingleAssetLoader<TAsset> : System.IDisposable
    where TAsset : Object
{
    private SingleAssetLoader<TAsset> m_singleAssetLoader = null;
    /// <summary>
    /// Also true when construction was rejected because the ID was NONE, so callers waiting for
    /// this to become false will wait forever.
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

    private DataTableLocalizedAsset.ID m_eLocalizedAssetID = DataTableLocalizedAsset.ID.NONE;
    public DataTableLocalizedSingleAssetLoader(DataTableLocalizedAsset.ID _eLocalizedAssetID)
    {
        // With NONE, no loader is created. RequestRelocalize would then fail on the null loader,
        // so it is never reached.
        if (DataTableLocalizedAsset.ID.NONE == _eLocalizedAssetID)
        {
            UnityEngine.Debug.LogError("NONE _eLocalizedAssetID!");
            return;
        }

        m_eLocalizedAssetID = _eLocalizedAssetID;

        m_singleAssetLoader = new SingleAssetLoader<TAsset>();
        m_singleAssetLoader.OnLoadCompleteEvent.AddListener(() =>
            {
                OnAssetLoadComplete();
            });

        RequestRelocalize();
    }

    /// <summary>
    /// Only use when the incoming content must be applied for the change to be suitable.
    /// For example, some stored string (on the loader side) is expected to change immeidately.
    /// Will have to reload the entire content if triggered.
    /// Note: If the content can be simply substituted while on the interface,
    /// you can always use CallbackOnLanguageChange or CallbackOnLanguageChangeWithTypeBoundDataCallback for a chance.
    /// </summary>
    public void RequestRelocalize()
    {
        // The inner loader caches its address, so if the localized address is unchanged, no reload
        // and no complete event happen. OnBeforeRelocalize still runs before that.
        if (m_singleAssetLoader.IsLoading)
        {
            Debug.LogError("Cannot relocalize during loading!");
            return;
        }

        OnBeforeRelocalize();

        m_singleAssetLoader.LoadAssetAtAddress(
            DataTableExtensions.GetLocalizedAssetAddress(m_eLocalizedAssetID));
    }

    protected virtual void OnBeforeRelocalize()
    { }

    public void Dispose()
    {
        DoDispose();
    }

    /// <summary>
    /// Subclasses clear their own state and then call the base, which disposes the loader.
    /// </summary>
    protected virtual void DoDispose()
    {
        if (null != m_singleAssetLoader)
        {
            m_singleAssetLoader.Dispose();
            m_singleAssetLoader = null;
        }
    }
}
