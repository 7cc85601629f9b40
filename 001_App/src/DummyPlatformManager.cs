/*
 * Answers platform queries with fixed values or with values set in the component's serialized
 * fields, without calling any platform service. The controller type is fixed to XInput, and that
 * type decides both the asset address taken from a data pack and the stick layout answer. DLC
 * ownership is a lookup in a serialized ID list, and trophy calls report results without
 * contacting anything. OnDestroy empties that list before handing over to the base class.
 */
using System.Collections.Generic;

using UnityEngine;

using Rensaren.GameFrame.Cartridge;

using App;

using static AppConsts.Publishing;
using static AppConsts.Platform;

public sealed class DummyPlatformManager : PlatformSpecificManager
{
    /// <summary>The UI Controller type: UIControllerType.?.</summary>
    private UIControllerType UIControllerType { get { return AppConsts.Platform.UIControllerType.XInput; } }

    /// <summary> Returns a per-platform asset address based on controllers. </summary>
    public override string GetPerPlatformAssetAddress(ref DataTablePerPlatformAsset.DataPack _assetDatum)
    {
        // Because the controller type is always XInput, only the assetAddressSteam branch runs.
        // The default branch logs an error and falls back to the same field for any other enum
        // value.
        switch (UIControllerType)
        {
            case UIControllerType.PS4:
                return _assetDatum.assetAddressPS4;

            case UIControllerType.PS5:
                return _assetDatum.assetAddressPS5;

            case UIControllerType.XInput:
                return _assetDatum.assetAddressSteam;

            case UIControllerType.Switch:
                return _assetDatum.assetAddressSwitch;

            default:
                Debug.LogError($"Unsupported UIControllerType: {UIControllerType}!");
                return _assetDatum.assetAddressSteam;
        }
    }

    public override bool IsLeftAnalogAboveDPad
    {
        // This is true for both Switch and XInput, so with the fixed type it always returns true.
        get { return AppConsts.Platform.UIControllerType.Switch == UIControllerType || AppConsts.Platform.UIControllerType.XInput == UIControllerType; }
    }

    [SerializeField] private bool m_supportsMouseAndKeyboard = true;
    public override bool SupportsMouseAndKeyboard { get { return m_supportsMouseAndKeyboard; } }

    public override bool IsLowEndHardware { get { return false; } }

    [SerializeField] private bool m_shouldLimitTransparencies;
    public override bool ShouldLimitTransparencies { get { return m_shouldLimitTransparencies; } }

    private const bool c_bDefaultEnhancedTextLegibility = false;
    [SerializeField] private bool m_enhanceTextLegibility;
    public override bool EnhanceTextLegibility { get { return m_enhanceTextLegibility; } }

    public override DataTableText.ID ActiveDateFormatTemplate { get { return DataTableText.ID.DateFormat_YYYYMMDD; } }

    [SerializeField] private List<App.DataTableDLCEntitlement.ID> m_DLCUnlockIDList = new List<App.DataTableDLCEntitlement.ID>();
    /// <summary>
    /// Entitlement is membership in the list filled in on the component, so any ID missing from the
    /// list is reported as not owned.
    /// </summary>
    protected override bool HasNonNONEDLCEntitlement(App.DataTableDLCEntitlement.ID _eDLCEntitlementID) { return m_DLCUnlockIDList.Contains(_eDLCEntitlementID); }

    protected override bool SupportsTrophySystem { get { return true; } }
    /// <summary>
    /// A binary trophy unlock always reports success.
    /// </summary>
    protected override bool UnlockBinaryTrophy(ref DataTableTrophy.DataPack _trophyDatum) { return true; }
    /// <summary>
    /// Example: with a target of 10, progress 9 returns false and progress 10 or more returns true.
    /// </summary>
    protected override bool RefreshProgressTrophy(ref DataTableTrophy.DataPack _trophyDatum, long _lProgressValue) { return _lProgressValue >= _trophyDatum.progressiveToBinaryTargetValue; }

    protected override bool SupportsPlayGo { get { return false; } }

    public override GFCInput.ButtonType OKButton { get { return GFCInput.DefaultOKButton; } }
    public override GFCInput.ButtonType CancelButton { get { return GFCInput.DefaultCancelButton; } }

    [SerializeField] private Region m_region;
    public override Region Region { get { return m_region; } }

    protected override void OnDestroy()
    {
        // The list is emptied and released before the base teardown runs.
        if (m_DLCUnlockIDList != null)
        {
            m_DLCUnlockIDList.Clear();
            m_DLCUnlockIDList = null;
        }

        base.OnDestroy();
    }
}
