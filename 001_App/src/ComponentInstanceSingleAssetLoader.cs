using System;
using UnityEngine;

using Rensaren.GameFrame;
using App;
using App.Core;

/// <summary>
/// A single asset loader that also has a single instance of the asset.
/// </summary>
public sealed class ComponentInstanceSingleAssetLoader<TAsset> : SingleAssetLoader<GameObject>
    where TAsset : Component, IDisposable
{
    private TAsset m_instance = null;
    public TAsset Instance
    {
        get
        {
            return m_instance;
        }
    }

    private Transform m_parent = null;
    private bool m_bInstantiateInWorldSpace = false;
    private bool m_bForceInactive = false;

    /// <summary>
    /// May obsolete in the future when font works better.
    /// Currently decouples font language from language controller.
    /// </summary>
    private const bool c_bDefaultApplyFontOverride = false;
    private bool m_bApplyFontOverride = c_bDefaultApplyFontOverride;

    private void ReleaseInstance()
    {
        if (null != m_instance)
        {
            m_instance.Dispose();
            m_instance = null;
        }
    }

    /// <summary>
    /// Using asset resource ID here.
    /// </summary>
    /// <param name="_eResourceID"></param>
    /// <param name="_parent">Set parent. Will not change parent if null.</param>
    /// <param name="_bInstantiateInWorldSpace">true = Don't set parent as "SetParent(parent, false)", but as "SetParent(parent)". worldPositionStays = true; local transform will be the same between parent and child.</param>
    /// <param name="_bForceInactive">Force instantiation state to inactive, in case having the instance inactive can contribute to better performance.</param>
    /// <param name="_bApplyFontOverride">May obsolete in the future when font works better. Currently decouples font language from language controller.</param>
    /// <returns></returns>
    public bool LoadAssetWithResourceID(
        DataTableResource.ID _eResourceID,
        Transform _parent = null,
        bool _bInstantiateInWorldSpace = false,
        bool _bForceInactive = false,
        bool _bApplyFontOverride = c_bDefaultApplyFontOverride)
    {
        // NONE has no table row, so it is rejected before the table lookup.
        if (DataTableResource.ID.NONE == _eResourceID)
        {
            Debug.LogError("_eResourceID was NONE!");
            return false;
        }

        DataTableResource resourceTable = CartridgeBase<DataTable>.Instance.GetTable<DataTableResource>();
        return LoadAssetAtAddress(
            resourceTable.Data(_eResourceID).prefabAddress,
            _parent,
            _bInstantiateInWorldSpace,
            _bForceInactive,
            _bApplyFontOverride);
    }

    /// <summary>
    /// The placement options are stored here and only used later in OnLoaded, which runs when the
    /// asynchronous load finishes. If the address matches the cached one, no reload happens and
    /// these new options are stored but never applied.
    /// </summary>
    public bool LoadAssetAtAddress(
        string _sAssetAddress,
        Transform _parent = null,
        bool _bInstantiateInWorldSpace = false,
        bool _bForceInactive = false,
        bool _bApplyFontOverride = c_bDefaultApplyFontOverride)
    {
        m_parent = _parent;
        m_bInstantiateInWorldSpace = _bInstantiateInWorldSpace;
        m_bForceInactive = _bForceInactive;
        m_bApplyFontOverride = _bApplyFontOverride;

        return base.LoadAssetAtAddress(_sAssetAddress);
    }

    /// <summary>
    /// As of June 21, 2023.
    /// For Addressable Assets with sub-assets,
    /// such as a texture imported as sprite,
    /// using a reference (AssetGuid, etc.) will always fail at the moment.
    /// Only the overall asset's address can be obtained with the help of Addressable Asset System Editor,
    /// hence the sub-asset can only be loaded with address,
    /// currently (as of June 21, 2023) without operating with SubObjectPath dynamically.
    /// at https://forum.unity.com/threads/what-is-addressablesprite-load.904573/.
    /// </summary>
    /// <param name="_assetReference"></param>
    /// <param name="_bInstantiateInWorldSpace"></param>
    /// <param name="_parent"></param>
    /// <param name="_bForceInactive"></param>
    /// <param name="_bApplyFontOverride">May obsolete in the future when font works better. Currently decouples font language from language controller.</param>
    /// <returns></returns>
    public bool LoadAssetFromReference(
        UnityEngine.AddressableAssets.AssetReference _assetReference,
        Transform _parent = null,
        bool _bInstantiateInWorldSpace = false,
        bool _bForceInactive = false,
        bool _bApplyFontOverride = c_bDefaultApplyFontOverride)
    {
        // Same as the address path: the options take effect only when OnLoaded runs.
        m_parent = _parent;
        m_bInstantiateInWorldSpace = _bInstantiateInWorldSpace;
        m_bForceInactive = _bForceInactive;
        m_bApplyFontOverride = _bApplyFontOverride;

        return base.LoadAssetFromReference(_assetReference);
    }

    /// <summary>
    /// The old instance is disposed as soon as a new load starts, so Instance is null for the whole
    /// time the load is in flight.
    /// </summary>
    protected override void OnStartLoad()
    {
        base.OnStartLoad();

        ReleaseInstance();
    }

    protected override void OnLoaded(GameObject _asset)
    {
        base.OnLoaded(_asset);

        // When the load fails the asset is null, and m_instance may then be null too, which is why
        // the font step below uses a null-conditional check.
        m_instance = AddressableUtils.InstantiatePrefabWithComponent<TAsset>(
            _asset,
            m_parent,
            m_bInstantiateInWorldSpace,
            m_bForceInactive);

        if (m_bApplyFontOverride && null != m_instance?.transform)
        {
            CartridgeBase<PersistentUIControllerGF>.Instance.FontLanguageController.RequestApplyFontOverrideToHierarchySection(
                m_instance.transform,
                false,
                false);
        }
    }

    /// <summary>
    /// The parent is cleared and the instance disposed before the base releases the asset handle
    /// the instance was created from.
    /// </summary>
    protected override void OnDispose()
    {
        m_parent = null;
        ReleaseInstance();

        base.OnDispose();
    }
}
