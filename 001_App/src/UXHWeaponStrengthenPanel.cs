/*
 * Runs the weapon strengthening flow for the equipment list. When an item is confirmed, a weapon
 * that is at max level or that the player cannot afford gets an alert. Otherwise the level-picker
 * popup opens, then a price confirmation, and then the levels are applied and the money deducted.
 * The popup is loaded asynchronously in DoAdditionalAsyncInit and has to exist before any item is
 * confirmed. Inside the nested callbacks its LevelDelta and price are read back. Every dialog
 * outcome ends in ReturnFromDialog, which restores input and the list position.
 */
using System;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.AddressableAssets;
using Cysharp.Threading.Tasks;
using App;
using Rensaren.GameFrame;

/// <summary>"Equip" subpanel for "strengthening" a weapon.</summary>
public sealed class UXHWeaponStrengthenPanel : UXHBaseWeaponEquipPanel
{
    /// <summary>
    /// Prefab reference for the level-picker popup. It is loaded in DoAdditionalAsyncInit and
    /// cleared in DoDispose.
    /// </summary>
    [SerializeField]
    AssetReference m_strengthenPopUpPanelAssetReference = null;
    /// <summary>
    /// The loader owns the popup instance, so DoDispose disposes it after the popup itself.
    /// </summary>
    ComponentInstanceSingleAssetLoader<UXHWeaponStrengthenPopUpPanel> m_strengthenPopUpPanelLoader = null;

    /// <summary>
    /// Stays null until DoAdditionalAsyncInit has finished waiting on the loader, so confirming an
    /// item before then would fail.
    /// </summary>
    UXHWeaponStrengthenPopUpPanel m_strengthenPopUpPanel = null;

    /// <summary>
    /// Every DataTableWeapon.ID value, NONE included. TryToStrengthenWeapon scans it to find
    /// related weapons.
    /// </summary>
    App.DataTableWeapon.ID[] m_allWeaponIDsArray = null;

#region Public/protected

    /// <summary>
    /// Limits voiced statements to those flagged as selectable on the strengthen screen.
    /// </summary>
    protected override bool IsVoicedStatementMatch(ref DataTableVoicedStatement.DataPack _statementDatum) =>
        _statementDatum.isEquipStrengthenSelectable;
    protected override bool IsStrengthen => true;
    
    /// <summary>Attempt to "strengthen" the referenced weapon.</summary>
    bool TryToStrengthenWeapon(
        DataTableWeapon.ID _eTargetWeaponID,
        int _nAdvanceLevelCount,
        int _nPrice)
    {
        // Both checks run before anything is changed, so a false result leaves the weapon level
        // and the money untouched.
        App.Weapon weapon = GameManager.GetWeapon(_eTargetWeaponID);
        if (null == weapon)
            return false;

        if (GameManager.Money < _nPrice)
            return false;

        // AddLevel is called once per level. With a count of zero no level is added but the price
        // is still subtracted, and the trophy block below is skipped.
        for (int nAdvanceIdx = 0; nAdvanceIdx < _nAdvanceLevelCount; nAdvanceIdx++)
            weapon.AddLevel();
        GameManager.Money -= _nPrice;

        // The gold display and list refresh after the money and level change, so each item's
        // affordability and max-level flags reflect the new state.
        ChapterHomeMaster.GoldPane.UpdateGoldValue();
        ForceRefreshListContentNoSelectionChange();

        if (_nAdvanceLevelCount > 0)
        {
            // This trophy advances by one per strengthening action, whatever the number of levels
            // added.
            CartridgeBase<App.Core.PlatformSpecificGF>.Instance.GenericManager.AdvanceTrophy(
                DataTableTrophy.ID.StrengthenAnyWeapon,
                1L,
                true);

            // Check whether current weapon is at upgrade cap and the related DLC weapons are owned and at cap as well.
            if (ChapterHomeMaster.EquipmentTopPanel.IsWeaponAtLevelCap(_eTargetWeaponID))
            {
                // equipCharacter is stored as an int. It is cast to the character ID used to match
                // related weapons and to grant the trophy.
                var eCharacterID = (DataTableBattleCharacter.ID)WeaponTable.Data(_eTargetWeaponID).equipCharacter;
                bool bRelatedWeaponsAtLevelCap = true;
                foreach (var eCheckWeaponID in m_allWeaponIDsArray)
                {
                    if (DataTableWeapon.ID.NONE == eCheckWeaponID)
                        continue;

                    var weaponDatum = WeaponTable.Data(eCheckWeaponID);
                    // Only weapons carrying this exact entitlement constant and belonging to the
                    // same character are checked. For example, if that character has two such
                    // weapons, both must be unlocked and at cap. If there are none, the flag stays
                    // true and the trophy is granted as soon as the target weapon reaches cap.
                    if (1225125243 != weaponDatum.unlockDLCEntitlementID ||
                        weaponDatum.equipCharacter != (int)eCharacterID)
                        continue;

                    // A locked related weapon stops the scan at once, because the trophy can no
                    // longer be earned.
                    if (!UnlockedWeaponIDCollection.Contains(eCheckWeaponID))
                    {
                        bRelatedWeaponsAtLevelCap = false;
                        break;
                    }

                    if (!ChapterHomeMaster.EquipmentTopPanel.IsWeaponAtLevelCap(eCheckWeaponID))
                    {
                        bRelatedWeaponsAtLevelCap = false;
                        break;
                    }
                }

                if (bRelatedWeaponsAtLevelCap)
                    CartridgeBase<App.Core.PlatformSpecificGF>.Instance.GenericManager.UnlockAllWeaponsMaxLevelTrophy(eCharacterID);
            }
        }

        return true;
    }

    /// <summary>
    /// Re-enables input and scrolls back to the index captured before the dialogs, without the
    /// selection sound. It also reverts the detail pane's previewed target level, which the popup
    /// had overwritten.
    /// </summary>
    void ReturnFromDialog(int _nReselectDatumIdx)
    {
        AllowInput = true;
        SetScrollIndexWithoutSelectionSE(_nReselectDatumIdx);
        ChapterHomeMaster.WeaponDetailPane.RequestRevertTargetLevelToDefault();
    }

    protected override void DoOnItemConfirmed(UXListDatum _listDatum)
    {
        // Items that are not ListDatum are ignored.
        if (!(_listDatum is ListDatum baseListDatum))
            return;
        // Captured before any dialog opens, so every callback can restore the same selection.
        var nReselectDatumIdx = SelectedIndex;

        // Max level is checked before affordability, so a capped weapon always shows the max-level
        // alert even when money is short.
        if (baseListDatum.IsAtCurrentMaxLevel) // "Weapon is at current max level."
        {
            CartridgeBase<App.Core.PersistentUIControllerGF>.Instance.PersistentUIController.ShowAlert(
                DataTableText.ID.Equipment_StrengthenMaxLevelDialog.GetLocalizedText(),
                DataTableText.ID.General_Check.GetLocalizedText(),
                eConfirmSelection => ReturnFromDialog(nReselectDatumIdx));
            return;
        }
        if (!baseListDatum.IsPriceAffordable) // "Not enough money"
        {
            CartridgeBase<App.Core.PersistentUIControllerGF>.Instance.PersistentUIController.ShowAlert(
                DataTableText.ID.Equipment_StrengthenInsufficientGoldDialog.GetLocalizedText(),
                DataTableText.ID.General_Check.GetLocalizedText(),
                eConfirmSelection => ReturnFromDialog(nReselectDatumIdx));
            return;
        }

        // Weapon isn't at max level and player can afford to strengthen. Pop up strengthen panel.
        var eTargetWeaponID = baseListDatum.WeaponID;
        // The popup reports its result as an object, which is cast to
        // UXSubmitCancelDialog.eSelection.
        m_strengthenPopUpPanel.PopUpForWeapon(
            eTargetWeaponID,
            eConfirmSelection =>
            {
                switch ((UXSubmitCancelDialog.eSelection)eConfirmSelection)
                {
                    case UXSubmitCancelDialog.eSelection.Positive: // "Yes" chosen. Proceed with strengthening.
                        break;
                    case UXSubmitCancelDialog.eSelection.Negative: // "No" chosen.
                        ReturnFromDialog(nReselectDatumIdx);
                        return;
                    default:
                        Debug.LogError($"Unsupported eConfirmSelection: {eConfirmSelection}!");
                        ReturnFromDialog(nReselectDatumIdx);
                        return;
                }

                // The price is computed once from the popup's final LevelDelta and used both in
                // the confirmation text and as the charge, so the amount shown matches the amount
                // deducted.
                int nStrengthenPrice = m_strengthenPopUpPanel.CalcPriceForCurrentLevelDelta();

                CartridgeBase<App.Core.PersistentUIControllerGF>.Instance.PersistentUIController.ShowConfirm(
                    DataTableText.ID.Equipment_StrengthenWeaponCheckDialog.GetLocalizedText(),
                    nStrengthenPrice,
                    DataTableText.ID.General_Yes.GetLocalizedText(),
                    DataTableText.ID.General_No.GetLocalizedText(),
                    true,
                    eConfirmSelection =>
                    {
                        switch ((UXSubmitCancelDialog.eSelection)eConfirmSelection)
                        {
                            case UXSubmitCancelDialog.eSelection.Negative:
                                ReturnFromDialog(nReselectDatumIdx);
                                break;
                            // Any selection other than Negative proceeds with strengthening.
                            case UXSubmitCancelDialog.eSelection.Positive:
                            default:
                                // LevelDelta is read from the popup at this moment, after it has
                                // closed, so it matches the price computed above.
                                if (!TryToStrengthenWeapon(
                                        eTargetWeaponID,
                                        m_strengthenPopUpPanel.LevelDelta,
                                        nStrengthenPrice))
                                {
                                    Debug.LogWarning($"TryToStrengthenWeapon failed for {nameof(eTargetWeaponID)}: {eTargetWeaponID}, {nameof(m_strengthenPopUpPanel.LevelDelta)}: {m_strengthenPopUpPanel.LevelDelta}");
                                    ReturnFromDialog(nReselectDatumIdx);
                                    return;
                                }

                                // Success plays a voice line and the power-up sound, then shows a
                                // result alert whose close returns to the list.
                                PlayRandomActionCompleteStatement(true);
                                CartridgeBase<App.Core.SoundPlayerGF>.Instance.PlaySEFromTableID(
                                    DataTableSE.ID.SE_UI_POWERUP);
                                CartridgeBase<App.Core.PersistentUIControllerGF>.Instance.PersistentUIController.ShowAlert(
                                    DataTableText.ID.Equipment_StrengthenWeaponResultDialog.GetLocalizedText(),
                                    DataTableText.ID.General_Check.GetLocalizedText(),
                                    eConfirmSelection => ReturnFromDialog(nReselectDatumIdx));
                                break;
                        }
                    });
            });
    }
    
    protected override async UniTask DoAdditionalAsyncInit(CancellationToken _cancellationToken)
    {
        // Base initialisation runs first.
        await base.DoAdditionalAsyncInit(_cancellationToken);

        // Load "strengthen" popup panel.
        m_strengthenPopUpPanelLoader = new ComponentInstanceSingleAssetLoader<UXHWeaponStrengthenPopUpPanel>();
        // The popup is parented under the master panel's popup hanger.
        m_strengthenPopUpPanelLoader.LoadAssetFromReference(
            m_strengthenPopUpPanelAssetReference,
            MasterPanel.PopUpPanelHanger,
            false,
            true,
            true);
        // Polls every Update until loading ends. The default token means _cancellationToken does
        // not cancel this wait.
        await UniTask.WaitUntil(() => !m_strengthenPopUpPanelLoader.IsLoading, PlayerLoopTiming.Update, default(CancellationToken));
        m_strengthenPopUpPanel = m_strengthenPopUpPanelLoader.Instance;
        // Passes ChapterHome so the popup can register itself and reach the equipment panels.
        m_strengthenPopUpPanel.Create(ChapterHomeMaster);

        // Cache all weapon IDs.
        m_allWeaponIDsArray = EnumUtils.GetValues<DataTableWeapon.ID>();
    }

    protected override void DoDispose()
    {
        m_allWeaponIDsArray = null;

        // The cast makes the comparison use UnityEngine.Object's overloaded equality, which also
        // treats a destroyed object as null.
        if (null != (UnityEngine.Object)m_strengthenPopUpPanel)
        {
            m_strengthenPopUpPanel.Dispose();
            m_strengthenPopUpPanel = null;
        }
        if (null != m_strengthenPopUpPanelLoader)
        {
            m_strengthenPopUpPanelLoader.Dispose();
            m_strengthenPopUpPanelLoader = null;
        }
        m_strengthenPopUpPanelAssetReference = null;

        // Base disposal runs last, after this panel's own resources are released.
        base.DoDispose();
    }
#endregion

}
