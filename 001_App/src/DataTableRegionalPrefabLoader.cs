/*
 * Loads a regional prefab through the base loader, which starts loading in its constructor, and
 * instantiates it under the given transform once loading completes.
 */
using UnityEngine;

using App;

public sealed class DataTableRegionalPrefabLoader<TComponent> : DataTableRegionalSingleAssetLoader<GameObject>
    where TComponent : Component
{
    private TComponent m_instance = null;
    private Transform m_attachTransform = null;

    public TComponent GetInstance()
    {
        return m_instance;
    }

    protected override void OnAssetLoadComplete()
    {
        base.OnAssetLoadComplete();

        // Local coordinates are kept relative to the parent; GetInstance returns null if the
        // prefab has no TComponent.
        GameObject instanceGameObject = Object.Instantiate(GetAsset(), m_attachTransform, false);
        m_instance = instanceGameObject.GetComponent<TComponent>();
    }

    public DataTableRegionalPrefabLoader(DataTableRegionalAsset.ID _eRegionalAssetID, Transform _attachTransform)
        : base(_eRegionalAssetID)
    {
        m_attachTransform = _attachTransform;
    }

    protected override void DoDispose()
    {
        m_instance = null;
        m_attachTransform = null;

        base.DoDispose();
    }
}
