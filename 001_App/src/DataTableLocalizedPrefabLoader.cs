/*
 * Loads a localized prefab through the base loader and keeps one instance of it under a given
 * transform. That instance is destroyed and recreated on each relocalization.
 */
using UnityEngine;

using App;

public sealed class DataTableLocalizedPrefabLoader<TComponent> : DataTableLocalizedSingleAssetLoader<GameObject>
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

        // Placed with its local coordinates kept; GetInstance stays null until this runs, and it
        // is null if the prefab lacks TComponent.
        GameObject instanceGameObject = Object.Instantiate(GetAsset(), m_attachTransform, false);
        m_instance = instanceGameObject.GetComponent<TComponent>();
    }

    protected override void OnBeforeRelocalize()
    {
        base.OnBeforeRelocalize();

        if (null != m_instance)
        {
            // This destroys the whole instance GameObject, not only the component.
            Object.Destroy(m_instance.gameObject);
            m_instance = null;
        }
    }

    public DataTableLocalizedPrefabLoader(DataTableLocalizedAsset.ID _eLocalizedAssetID, Transform _attachTransform)
        : base(_eLocalizedAssetID)
    {
        m_attachTransform = _attachTransform;
    }

    protected override void DoDispose()
    {
        // Drops references only; the instantiated GameObject is left in the scene.
        m_instance = null;
        m_attachTransform = null;

        base.DoDispose();
    }
}
