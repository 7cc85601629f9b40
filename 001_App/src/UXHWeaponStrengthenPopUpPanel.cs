/*
 * Lets the player choose how many levels to add to one weapon, showing the resulting level and
 * total price and previewing that level in the weapon detail pane. PopUpForWeapon sets the target,
 * which computes the largest affordable delta below the level cap and resets the delta to one. The
 * LevelDelta setter clamps the value, walks the level chain to the resulting level and refreshes
 * the display. Pad up and down shift the delta, and OK closes with a positive result that the
 * owner reads along with LevelDelta and CalcPriceForCurrentLevelDelta. Create(ChapterHome) must be
 * called first, because OnCreate uses the chapter home and caches the tables.
 */
using System;
using UnityEngine;
using Rensaren.GameFrame;
using App;

/// <summary>Subpanel used by equipment panel to adjust levels/view stats of a weapon for "strengthening".</summary>
public sealed class UXHWeaponStrengthenPopUpPanel : UXFullscreenWindowBase
{
#region Backing fields

    App.Core.GameManager m_gameManager = null;
    DataTableWeapon m_weaponTable = null;
    DataTableWeaponLevel m_weaponLevelTable = null;
    DataTableWeapon.ID m_eTargetWeaponID = DataTableWeapon.ID.NONE;
    DataTableWeapon.DataPack m_targetWeaponDatum;

    /// <summary>
    /// Sentinel value that no clamped delta can equal, so the setter's equality check never
    /// short-circuits after ClearLevelDeltaCache.
    /// </summary>
    const int c_nUndefinedLevelDelta = -1;
    const int c_nMinLevelDelta = 1;
    const int c_nDefaultLevelDelta = 1;
    /// <summary>
    /// Number of levels to add beyond the weapon's current level.
    /// </summary>
    int m_nLevelDelta = c_nUndefinedLevelDelta;
    DataTableWeaponLevel.ID m_eLevelDeltaLevelID = DataTableWeaponLevel.ID.NONE;
    DataTableWeaponLevel.DataPack m_levelDeltaLevelDatum;
    /// <summary>
    /// Recomputed for each target weapon and can end up zero when nothing is affordable or the
    /// weapon is capped.
    /// </summary>
    int m_nMaxLevelDelta = c_nMinLevelDelta;

    [SerializeField]
    UXDataTableText m_titleText = null;
    [SerializeField]
    UXFormattedText m_levelText = null;
    [SerializeField]
    UXSingleKeySpriteController m_reduceLevelKeySpriteController = null;
    [SerializeField]
    UXSingleKeySpriteController m_increaseLevelKeySpriteController = null;
    [SerializeField]
    UXFormattedText m_priceText = null;
    [SerializeField]
    UXHelpBarCellGroup m_cellGroup = null;
    [SerializeField]
    int m_enhancedLegibilityCellGroupXOffset = -30;

    ChapterHome m_chapterHome = null;

#endregion


#region Public/protected interface


    public DataTableWeapon WeaponTable => m_weaponTable;
    public DataTableWeaponLevel WeaponLevelTable => m_weaponLevelTable;

    DataTableWeapon.ID TargetWeaponID => m_eTargetWeaponID;
    void SetTargetWeaponID(DataTableWeapon.ID _eTargetWeaponID)
    {
        m_eTargetWeaponID = _eTargetWeaponID;
        m_targetWeaponDatum = m_weaponTable.Data(_eTargetWeaponID);
        RecalcMaxLevelDeltaForTargetWeapon();
    }

    DataTableWeaponLevel.ID LevelDeltaLevelID => m_eLevelDeltaLevelID;
    DataTableWeaponLevel.DataPack LevelDeltaLevelDatum => m_levelDeltaLevelDatum;
    public int LevelDelta
    {
        get => m_nLevelDelta;
        private set
        {
            // Example: with MaxLevelDelta 3, setting 5 stores 3 and setting 0 stores 1.
            int nNewLevelDelta = Mathf.Clamp(value, c_nMinLevelDelta, MaxLevelDelta);
            // An unchanged value skips the refresh, which is why
            // RecalcMaxLevelDeltaForTargetWeapon clears the cache first.
            if (nNewLevelDelta == m_nLevelDelta)
                return;

            m_nLevelDelta = nNewLevelDelta;

            // Recalc target level ID/datum.
            var eTargetLevelID = TargetWeaponID.GetCurrentLevelID();
            // Follows nextLevelID LevelDelta times from the current level. For example, a delta of
            // 2 lands on the current level's next-of-next.
            for (int nLevelIdx = 0; nLevelIdx < m_nLevelDelta; nLevelIdx++)
                eTargetLevelID = (DataTableWeaponLevel.ID)m_weaponLevelTable.Data(eTargetLevelID).nextLevelID;
            m_eLevelDeltaLevelID = eTargetLevelID;
            m_levelDeltaLevelDatum = m_weaponLevelTable.Data(eTargetLevelID);

            RefreshForCurrentLevelDelta();
        }
    }
    void ClearLevelDeltaCache() => m_nLevelDelta = c_nUndefinedLevelDelta;
    void TryIncrementLevelDelta() => TryShiftDeltaLevel(true);
    void TryDecrementLevelDelta() => TryShiftDeltaLevel(false);
    /// <summary>
    /// The sound plays only if the value actually moved, since clamping can leave it unchanged at
    /// either end.
    /// </summary>
    void TryShiftDeltaLevel(bool _bPositive)
    {
        int nOldLevelDelta = LevelDelta;

        if (_bPositive)
            ++LevelDelta;
        else
            --LevelDelta;

        if (nOldLevelDelta != LevelDelta)
            UXSEPlayer.Play(UXSEPlayer.eSE.ChangeValue);
    }

    int MaxLevelDelta => m_nMaxLevelDelta;

    bool CanReduceLevelDelta => LevelDelta > c_nMinLevelDelta;
    bool CanIncreaseLevelDelta => LevelDelta < MaxLevelDelta;
    /// <summary>
    /// Counts the levels that can be added while the level reached is not at cap and the running
    /// cost stays within the player's money. Each step charges the levelUpMoney of the level being
    /// left. Example: with 500 money and costs of 200, 200 and 200, two steps spend 400, and the
    /// third would reach 600, so the maximum is 2. The walk also ends when the chain reaches NONE.
    /// </summary>
    void RecalcMaxLevelDeltaForTargetWeapon()
    {
        UXHEquipmentTopPanel equipmentTopPanelMaster = ChapterHomeMaster.EquipmentTopPanel;
        int nAvailableMoney = m_gameManager.Money;

        m_nMaxLevelDelta = 0;
        int nSpendingEstimate = 0;
        var eNextLevelID = TargetWeaponID.GetCurrentLevelID();
        while (DataTableWeaponLevel.ID.NONE != eNextLevelID)
        {
            DataTableWeaponLevel.DataPack nextLevelDatum = m_weaponLevelTable.Data(eNextLevelID);
            if (equipmentTopPanelMaster.WillWeaponBeAtLevelCapAtLevel(TargetWeaponID, eNextLevelID) ||
                nSpendingEstimate + nextLevelDatum.levelUpMoney > nAvailableMoney)
                break;

            m_nMaxLevelDelta++;
            nSpendingEstimate += nextLevelDatum.levelUpMoney;
            eNextLevelID = (DataTableWeaponLevel.ID)nextLevelDatum.nextLevelID;
        }
        // Clearing first forces the setter below to recompute and refresh even if the delta was
        // already 1.
        ClearLevelDeltaCache();
        LevelDelta = c_nDefaultLevelDelta;
    }

    /// <summary>
    /// Sums levelUpMoney over the same levels that RecalcMaxLevelDeltaForTargetWeapon walks,
    /// starting from the current level. Any delta within the maximum is therefore priced within the
    /// money it was checked against.
    /// </summary>
    public int CalcPriceForCurrentLevelDelta()
    {
        int nTotalPriceCoefficient = 0;
        var eCurLevelID = TargetWeaponID.GetCurrentLevelID();
        for (int nLevelIdx = 0; nLevelIdx < LevelDelta; nLevelIdx++)
        {
            var curLevelDatum = m_weaponLevelTable.Data(eCurLevelID);
            nTotalPriceCoefficient += curLevelDatum.levelUpMoney;
            eCurLevelID = (DataTableWeaponLevel.ID)curLevelDatum.nextLevelID;
        }

        return nTotalPriceCoefficient;
    }

    /// <summary>
    /// Updates the level and price texts, enables each arrow key sprite only if that direction can
    /// still move, and pushes the preview level to the detail pane.
    /// </summary>
    void RefreshForCurrentLevelDelta()
    {
        m_levelText.SetTextFormatted(DataTableText.ID.Equipment_LevelTemplate.GetLocalizedText(), LevelDeltaLevelDatum.intLevel);
        IsReduceLevelKeySpriteControllerEnabled = CanReduceLevelDelta;
        IsIncreaseLevelKeySpriteControllerEnabled = CanIncreaseLevelDelta;
        m_priceText.SetTextFormatted(DataTableText.ID.Equipment_StrengthenPriceCheckTemplate.GetLocalizedText(), CalcPriceForCurrentLevelDelta());

        ChapterHomeMaster.WeaponDetailPane.RequestOverwriteTargetLevel(LevelDeltaLevelID);
    }

    bool IsReduceLevelKeySpriteControllerEnabled
    {
        get => m_reduceLevelKeySpriteController.IsEnabled;
        set => m_reduceLevelKeySpriteController.IsEnabled = value;
    }
    bool IsIncreaseLevelKeySpriteControllerEnabled
    {
        get => m_increaseLevelKeySpriteController.IsEnabled;
        set => m_increaseLevelKeySpriteController.IsEnabled = value;
    }

    /// <summary>
    /// The target is set before PopUp, so the delta and texts are computed before the window shows.
    /// The callback receives the result set on close.
    /// </summary>
    public void PopUpForWeapon(DataTableWeapon.ID _eWeaponID, Action<object> _callback = null)
    {
        SetTargetWeaponID(_eWeaponID);
        PopUp(_callback);

        m_reduceLevelKeySpriteController.RequestKeySpriteRefresh();
        m_increaseLevelKeySpriteController.RequestKeySpriteRefresh();

        m_cellGroup.RequestRebuildHelpBarProfileID();

        // Re-enable SE playback.
        App.Core.SoundPlayerGF.EnableSERequests = true;
    }

    /// <summary>
    /// Pad up reduces the delta and pad down increases it. OK sets a positive result and closes.
    /// </summary>
    protected override void UpdateAdditional()
    {
        var inputCartridge = CartridgeBase<Rensaren.GameFrame.Cartridge.GFCInput>.Instance;
        if (null == inputCartridge)
            return;
        if (inputCartridge.ButtonDown(Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.PadUp) && CanReduceLevelDelta)
            TryDecrementLevelDelta();
        else if (inputCartridge.ButtonDown(Rensaren.GameFrame.Cartridge.GFCInput.ButtonType.PadDown) && CanIncreaseLevelDelta)
            TryIncrementLevelDelta();
        else if (inputCartridge.ButtonDown(CartridgeBase<App.Core.PlatformSpecificGF>.Instance.GenericManager.OKButton))
        {
            UXSEPlayer.Play(UXSEPlayer.eSE.OK);
            Result = UXSubmitCancelDialog.eSelection.Positive;
            Close();
        }
    }

#endregion


#region ChapterHomeMaster access

    ChapterHome ChapterHomeMaster => m_chapterHome;

#endregion


#region Lifecycle

    /// <summary>
    /// The chapter home is stored before Create because OnCreate reads it.
    /// </summary>
    public void Create(ChapterHome _chapterHome)
    {
        m_chapterHome = _chapterHome;
        Create();
    }

    protected override void OnCreate()
    {
        base.OnCreate();
        // Registers this instance on the chapter home.
        m_chapterHome.WeaponStrengthenPopUpPanel = this;

        m_stealSelectionFocus = true; // Easier to check dialog result.

        m_gameManager = GameFrame.GetCartridge<App.Core.GameManager>();

        var dataTable = CartridgeBase<App.Core.DataTable>.Instance;
        m_weaponTable = dataTable.GetTable<DataTableWeapon>();
        m_weaponLevelTable = dataTable.GetTable<DataTableWeaponLevel>();

        // Cache object references.
        m_titleText.Create();
        m_levelText.Create();
        m_reduceLevelKeySpriteController.Create();
        m_increaseLevelKeySpriteController.Create();
        m_priceText.Create();
        m_cellGroup.Create();

        if (CartridgeBase<App.Core.PlatformSpecificGF>.Instance.GenericManager.EnhanceTextLegibility)
            m_cellGroup.transform.DeltaLocalPositionX(m_enhancedLegibilityCellGroupXOffset);
    }

    /// <summary>
    /// Child UI components are released in reverse order of their creation in OnCreate. The null
    /// checks let a repeated dispose pass through.
    /// </summary>
    protected override void DoDispose()
    {
        if (null != m_cellGroup)
        {
            m_cellGroup.Dispose();
            m_cellGroup = null;
        }

        if (null != m_priceText)
        {
            m_priceText.Dispose();
            m_priceText = null;
        }

        if (null != m_increaseLevelKeySpriteController)
        {
            m_increaseLevelKeySpriteController.Dispose();
            m_increaseLevelKeySpriteController = null;
        }

        if (null != m_reduceLevelKeySpriteController)
        {
            m_reduceLevelKeySpriteController.Dispose();
            m_reduceLevelKeySpriteController = null;
        }

        if (null != m_levelText)
        {
            m_levelText.Dispose();
            m_levelText = null;
        }

        if (null != m_titleText)
        {
            m_titleText.Dispose();
            m_titleText = null;
        }

        m_weaponLevelTable = null;
        m_weaponTable = null;
        m_gameManager = null;

        m_chapterHome = null;
        base.DoDispose();
    }

#endregion
}
