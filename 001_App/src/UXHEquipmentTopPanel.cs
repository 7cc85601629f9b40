/*
 * Equipment top menu under ChapterHome, with one tab per battle character and three rows on each:
 * equip weapon, equip clothes and strengthen weapon. Switching tabs makes that character active on
 * stage and remembers it as the backup focal character. Confirming a row, cancel or square stores
 * an endpoint action, queues a deferred panel change on the master and closes. OnCloseCompleted
 * then executes that change. OnCreate caches tables, the hard-cap unlock flag and each unlocked
 * weapon's hard cap. These feed the level-cap and affordability checks behind the tab marks and
 * the strengthen badge. AsyncInit builds the sprite manager, detail and gold panes before setting
 * the default content type.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using UnityEngine;

using App;
using App.Core;

public sealed class UXHEquipmentTopPanel :
    UXJKSMultiContentListPanel<BattleCharacterType, UXHEquipmentTopPanel.ListDatum>
{
    //-------------------------------- Const -----------------------------
    private const ChapterHomeCharacterController.CharacterLayoutMode c_eCharacterLayoutMode = ChapterHomeCharacterController.CharacterLayoutMode.Single;
    /// <summary>
    /// Used both as ContentTypeCount and as the tab cache size. Loops cast each index i straight to
    /// BattleCharacterType, so tab i and character type i must line up.
    /// </summary>
    private const int c_nBattleCharacterTypeCount = Constants.BattleCharacterCount;

    //------------------------------ Non-Serialized ----------------------
    private App.Core.GameManager m_gameManager = null;
    private DataTableWeapon m_dataTableWeapon = null;
    private DataTableWeaponLevel m_dataTableWeaponLevel = null;

    /// <summary>
    /// Caches cap for each weapon.
    /// </summary>
    private Dictionary<DataTableWeapon.ID, int> m_weaponHardLevelCapDict;
    /// <summary>
    /// Copied from save data in OnCreate. It picks whether WillWeaponBeAtLevelCapAtLevel compares
    /// against the cached hard cap or the table's soft cap.
    /// </summary>
    private bool m_bHasUnlockedWeaponStrengthenHardLevelCap = false;
    /// <summary>
    /// Set by ListDatum.OnSelected and read by SelectSetContentTypeScrollIndex, so the same row
    /// type stays selected when the player switches character tabs.
    /// </summary>
    private ListItemType m_ePreviousSelectedListItemType = ListItemType.EquipWeapon;

    /// <summary>
    /// Row label text per row type, read by ListDatum.Apply.
    /// </summary>
    private readonly Dictionary<ListItemType, ListItemTypeDatum> m_listItemTypeData = new Dictionary<ListItemType, ListItemTypeDatum>()
    {
        { ListItemType.EquipWeapon, new ListItemTypeDatum(DataTableText.ID.Equipment_EquipWeapon) },
        { ListItemType.EquipClothes, new ListItemTypeDatum(DataTableText.ID.Equipment_EquipClothes) },
        { ListItemType.StrengthenWeapon, new ListItemTypeDatum(DataTableText.ID.Equipment_StrengthenWeapon) }
    };

    /// <summary>
    /// Filled in OnCreate from InternalTabField; entry i is the tab for BattleCharacterType i.
    /// </summary>
    private UXHEquipmentCharacterTab[] m_characterTabArray;

    //-------------------------------- Serialized ------------------------
    [SerializeField]
    private UXHEquipmentOverviewDetailPane m_overviewDetailPane;
    [SerializeField]
    private UXHEquipmentWeaponDetailPane m_weaponDetailPane;
    [SerializeField]
    private UXHGoldPane m_goldPane;

    //-------------------------------- Non-serialized --------------------
    private DataTableAssetManager<Sprite, DataTableEquipableItemCategory.ID> m_equippableItemCategorySpriteManager;
    private Dictionary<DataTableBattleCharacter.ID, List<DataTableVoicedStatement.ID>> m_voicedStatementDictionary;
    /// <summary>
    /// Runs the strengthen-weapon tutorial pop-up sequence; it is checked once the show animation
    /// ends in OnEndAnim.
    /// </summary>
    private UXMenuPanelPopUpSequenceManager m_popUpSequenceManager;

    //-------------------------------- Properties --------------------
    /// <summary>
    /// Shortcut to the master with the master's data type.
    /// </summary>
    private ChapterHome ChapterHomeMaster
    {
        get { return (ChapterHome)MasterPanel; }
    }
    public static ChapterHomeCharacterController.CharacterLayoutMode CharacterLayoutMode
    {
        get { return c_eCharacterLayoutMode; }
    }
    
    /// <summary>
    /// Returns true only if the save data indicates that the weapon can exceed the
    /// soft cap.
    /// </summary>
    public bool HasUnlockedWeaponStrengthenHardLevelCap
    {
        get { return m_bHasUnlockedWeaponStrengthenHardLevelCap; }
    }

    /// <summary>
    /// Finds the level-cap for the specified weapon, taking into account that the player
    /// might be able to strengthen weapons beyond the soft level-cap.
    /// </summary>
    public bool IsWeaponAtLevelCap(DataTableWeapon.ID _eWeaponID)
    {
        // Resolves the weapon's current level, then applies the same check used for a hypothetical
        // level.
        var eCurrentLevelID = _eWeaponID.GetCurrentLevelID();
        return WillWeaponBeAtLevelCapAtLevel(_eWeaponID, eCurrentLevelID);
    }

    /// <summary>
    /// Finds the level-cap for the specified weapon, taking into account that the player
    /// might be able to strengthen weapons beyond the soft level-cap.
    /// 
    /// This function specifies the level at which the player would be at in the hypothetical
    /// situation in which the player finishes the current level-up transition.
    /// This hypothetical level-up is useful when accounting for the possibility of multi-stepping
    /// the weapon on level-up.
    /// </summary>
    public bool WillWeaponBeAtLevelCapAtLevel(DataTableWeapon.ID _eWeaponID, DataTableWeaponLevel.ID _eWeaponLevelID)
    {
        int intSoftLevelCap;
        // The hard-cap branch indexes m_weaponHardLevelCapDict, which holds only weapons unlocked
        // when OnCreate ran. Any other ID makes the indexer throw KeyNotFoundException.
        if (m_bHasUnlockedWeaponStrengthenHardLevelCap)
        {
            intSoftLevelCap = m_weaponHardLevelCapDict[_eWeaponID];
        }
        else
        {
            intSoftLevelCap = m_dataTableWeapon.Data(_eWeaponID).softLevelCap;
        }
        int intTrialLevel = m_dataTableWeaponLevel.Data(_eWeaponLevelID).intLevel;

        // Example: with a cap of 10, levels 10 and 11 both count as capped, while 9 does not.
        return intTrialLevel >= intSoftLevelCap;
    }

    /// <summary>
    /// Returns true if there exists an affordable strengthen (attack or range) for the specfied
    /// battle character's active weapon and when applying the strengthen would not result in
    /// the character's weapons exceeding the level cap.
    /// </summary>
    public bool DoesBattleCharacterHaveAffordableStrengthenForEquippedWeapon(BattleCharacterType _eBattleCharacter)
    {
        // Before OnCreate or after DoDispose the game manager is null, so no strengthen is
        // reported.
        if (null == m_gameManager)
        {
            return false;
        }

        DataTableWeapon.ID eWeaponID = m_gameManager.GetBattleCharacterActiveWeapon(_eBattleCharacter);
        if (DataTableWeapon.ID.NONE == eWeaponID)
        {
            return false;
        }
        if (IsWeaponAtLevelCap(eWeaponID))
        {
            return false;
        }
        var eCurrentLevelID = eWeaponID.GetCurrentLevelID();

        // Cost is the current level's levelUpMoney. For example, 500 money against a cost of 500
        // is affordable, and 499 is not.
        return m_gameManager.Money >= m_dataTableWeaponLevel.Data(eCurrentLevelID).levelUpMoney;
    }

    public ListItemType PreviousSelectedListItemType
    {
        get { return m_ePreviousSelectedListItemType; }
        set { m_ePreviousSelectedListItemType = value; }
    }
    
    private Dictionary<ListItemType, ListItemTypeDatum> ListItemTypeData
    {
        get { return m_listItemTypeData; }
    }

    // Override from UXJKSMultiContentListPanel
    protected override int ContentTypeCount
    {
        get { return c_nBattleCharacterTypeCount; }
    }

    // Override from UXMultiContentListPanel
    protected override BattleCharacterType DefaultContentType
    {
        get { return BattleCharacterType.Tsumugi; }
    }

    // Override from UXJKSMultiContentListPanel
    protected override void DoOnSetContentTypeBeforeReplaceRowData(BattleCharacterType _eBattleCharacterType)
    {
        base.DoOnSetContentTypeBeforeReplaceRowData(_eBattleCharacterType);

        // The chosen tab becomes the active stage character at once. It is stored as the backup
        // focal character so DoOnShowStart can restore this tab later. The overview pane is
        // retargeted to it.
        var stage = ChapterHomeMaster;
        DataTableBattleCharacter.ID eNextFocalCharacterID = stage.BattleCharacterTypeToID(_eBattleCharacterType);

        stage.RequestSetActiveCharacterInstant(eNextFocalCharacterID);
        stage.BackupFocalCharacterID = eNextFocalCharacterID;
        m_overviewDetailPane.TargetCharacterID = eNextFocalCharacterID;

        PlayCharacterAppearanceStatement();
    }

    // Override from UXMultiContentListPanel
    protected override void BuildRowDataForContentType(BattleCharacterType _eBattleCharacterType,
        List<ListDatum> _contentTypeRowData)
    {
        int nIndex = 0;
        // Row indices 0, 1 and 2 equal the ListItemType values. DoOnShowStart relies on this when
        // it casts a ListItemType to SelectIndexOnShowStart.
        _contentTypeRowData.Add(new ListDatum(nIndex++, this, _eBattleCharacterType, ListItemType.EquipWeapon, eEndpointAction.ToWeaponEquip));
        _contentTypeRowData.Add(new ListDatum(nIndex++, this, _eBattleCharacterType, ListItemType.EquipClothes, eEndpointAction.ToClothesEquip));
        _contentTypeRowData.Add(new ListDatum(nIndex++, this, _eBattleCharacterType, ListItemType.StrengthenWeapon, eEndpointAction.ToWeaponStrengthen));
    }

    // Override from UXMultiContentListPanel
    protected override int SelectSetContentTypeScrollIndex(BattleCharacterType _eBattleCharacterType)
    {
        // Finds the row whose type matches the last selected one, keeping the cursor on the same
        // kind of row across tabs.
        return SearchListDynamicIndex(_eBattleCharacterType, (listDatum) => listDatum.ListItemType == PreviousSelectedListItemType);
    }

    private void RefreshCharacterTabIsChangedMarks()
    {
        for (var i = 0; i < c_nBattleCharacterTypeCount; ++i)
        {
            // A tab shows its changed mark when that character's equipped weapon has an affordable
            // strengthen below the cap.
            m_characterTabArray[i].IsChangedMarkActive = DoesBattleCharacterHaveAffordableStrengthenForEquippedWeapon((BattleCharacterType)i);
        }
    }

    public DataTableAssetManager<Sprite, DataTableEquipableItemCategory.ID> EquippableItemCategorySpriteManager
    {
        get { return m_equippableItemCategorySpriteManager; }
    }

    private void PlayCharacterAppearanceStatement()
    {
        // The voice line is skipped unless this panel is the master's current panel.
        if (MasterPanel.CurrentPanel != this)
        {
            return;
        }
        ChapterHomeMaster.RequestRandomVoicedStatementForActiveCharacter(m_voicedStatementDictionary, true, true);
    }

    private eEndpointAction QueuedAction { get; set; }

    // Override from UXJKSMultiContentListPanel
    protected override Action OnCancelInputAction
    {
        get
        {
            return this.OnCancelInput;
        }
    }

    /// <summary>
    /// Action to take in response to player cancel input.
    /// </summary>
    private void OnCancelInput()
    {
        CloseAndQueueEndpointAction(eEndpointAction.Back);
    }

    // Override from UXJKSMultiContentListPanel
    protected override Action OnSquareInputAction
    {
        get
        {
            return this.OnSquareInput;
        }
    }

    /// <summary>
    /// Action to take in response to player square input.
    /// </summary>
    private void OnSquareInput()
    {
        CloseAndQueueEndpointAction(eEndpointAction.ToCharacterViewer);
    }

    // Override from UXSlavePanel
    protected override void DoOnShowStart()
    {
        // Returning from clothes equip or weapon strengthen reselects that row; any other previous
        // panel starts on EquipWeapon. This is set before the base show logic runs.
        switch (ChapterHomeMaster.PreviousPanel)
        {
        default:
            SelectIndexOnShowStart = (int)ListItemType.EquipWeapon;
            break;
        case ChapterHome.SubPanel.ClothesEquip:
            SelectIndexOnShowStart = (int)ListItemType.EquipClothes;
            break;
        case ChapterHome.SubPanel.WeaponStrengthen:
            SelectIndexOnShowStart = (int)ListItemType.StrengthenWeapon;
            break;
        }

        base.DoOnShowStart();

        var stage = ChapterHomeMaster;
        m_overviewDetailPane.ClearCacheAndForceRefresh();
        RefreshCharacterTabIsChangedMarks();

        // Show character layout
        stage.RequestChangeCharacterLayoutMode(ChapterHomeCharacterController.CharacterLayoutMode.Single);
        // Restores the last focused character's tab if one was backed up, otherwise the default
        // Tsumugi tab.
        if (stage.HasBackupFocalCharacterID)
        {
            InternalTabField.SelectedTab = (int)stage.BattleCharacterIDToType(stage.BackupFocalCharacterID);
        }
        else
        {
            InternalTabField.SelectedTab = (int)DefaultContentType;
        }

        // Show detail panes
        stage.WeaponDetailPane.IsShowingInstant = false;
        m_overviewDetailPane.IsShowingInstant = false;
        m_overviewDetailPane.IsShowing = true;

        // The gold pane may still be visible from a sub-panel, because DoOnHide keeps it up for
        // the equip and strengthen destinations, so it is only re-shown if hidden.
        if (false == m_goldPane.IsShowing)
        {
            m_goldPane.IsShowingInstant = false;
            m_goldPane.IsShowing = true;
        }

        // The appearance voice line on show plays only when arriving from CampTop, not when
        // returning from a sub-panel.
        if (ChapterHome.SubPanel.CampTop == ChapterHomeMaster.PreviousPanel)
        {
            PlayCharacterAppearanceStatement();
        }
    }

    // Override from UXSlavePanel
    protected override void OnEndAnim()
    {
        base.OnEndAnim();

        m_popUpSequenceManager.CheckStartPopUpSequence();
    }

    private void CloseAndQueueEndpointAction(eEndpointAction _eQueuedAction)
    {
        QueuedAction = _eQueuedAction;

        switch (QueuedAction)
        {
        case eEndpointAction.Back:
            // Only the Back route flushes the loaded slot data before returning to CampTop.
            CartridgeBase<SaveDataOrganizer>.Instance.RequestFlushLoadedSlotData();
            ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.CampTop);
            break;
        case eEndpointAction.ToCharacterViewer:
            ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.CharacterViewer);
            break;
        case eEndpointAction.ToWeaponEquip:
            ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.WeaponEquip);
            break;
        case eEndpointAction.ToClothesEquip:
            ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.ClothesEquip);
            break;
        case eEndpointAction.ToWeaponStrengthen:
            ChapterHomeMaster.RequestChangeActivePanelDeferred(ChapterHome.SubPanel.WeaponStrengthen);
            break;
        }

        // Close must follow setting QueuedAction, since DoOnHide and OnCloseCompleted both read
        // it.
        Close();
    }

    protected override Func<bool> CustomOutTweenCompleteCondition
    {
        get
        {
            return ShouldEndOutTween;
        }
    }

    /// <summary>
    /// Holds the out tween open while the master is loading a map.
    /// </summary>
    private bool ShouldEndOutTween()
    {
        // Delay until map is no longer loading
        return !ChapterHomeMaster.IsLoadingMap;
    }

    // Override from UXSlavePanel
    protected override void DoOnHide()
    {
        base.DoOnHide();

        // Hide detail panes that are modal relative to equipment lists (e.g. weapon
        // detail pane should remain visible while transitioning to the weapon strengthen
        // pane).
        m_overviewDetailPane.IsShowing = false;

        // The gold pane is hidden only when leaving for CampTop or the character viewer. For equip
        // and strengthen destinations it stays up.
        switch (QueuedAction)
        {
        case eEndpointAction.Back:
        case eEndpointAction.ToCharacterViewer:
            m_goldPane.IsShowing = false;
            break;
        }
    }

    // Override from UXSlavePanel
    protected override void OnCloseCompleted()
    {
        base.OnCloseCompleted();

        // Every action other than Nothing had a deferred change queued in
        // CloseAndQueueEndpointAction, which is executed here.
        switch (QueuedAction)
        {
        case eEndpointAction.Back:
        case eEndpointAction.ToCharacterViewer:
        case eEndpointAction.ToWeaponEquip:
        case eEndpointAction.ToClothesEquip:
        case eEndpointAction.ToWeaponStrengthen:
            ChapterHomeMaster.RequestExecuteDeferredChangePanel();
            break;
        default:
            Debug.LogErrorFormat("Close completed with unsupported QueuedAction: {0}!", QueuedAction);
            break;
        }
    }

    // Override from UXJKSMultiContentListPanel
    protected override void OnItemConfirmedImmediate(int _nIdx)
    {
        UXSEPlayer.Play(UXSEPlayer.eSE.OK);
        // Input is turned off right after the confirm sound, so no further presses are handled
        // before OnItemConfirmed closes the panel.
        AllowInput = false;
    }

    // Override from UXJKSMultiContentListPanel
    protected override void OnItemConfirmed(int _nIdx)
    {
        ListDatum datum = GetRowDatum(_nIdx);
        // The row's stored endpoint action decides the destination panel.
        CloseAndQueueEndpointAction(datum.EndpointAction);
    }
    
    // Override from UXListPanel
    protected override void OnCreate()
    {
        base.OnCreate();

        var instanceGameFrame = CartridgeBase<App.Core.GameManager>.Instance;
        m_gameManager = instanceGameFrame;
        var dataTable = CartridgeBase<DataTable>.Instance;
        m_dataTableWeapon = dataTable.GetTable<DataTableWeapon>();
        m_dataTableWeaponLevel = dataTable.GetTable<DataTableWeaponLevel>();

        var saveDataOrganizer = CartridgeBase<SaveDataOrganizer>.Instance;
        m_bHasUnlockedWeaponStrengthenHardLevelCap = saveDataOrganizer.saveData.HasUnlockedWeaponStrengthenHardLevelCap;

        var unlockedWeaponIDs = m_gameManager.GetUnlockedWeaponIDs();
        // Hard caps are computed once per unlocked weapon, sized to that count. Weapons unlocked
        // later have no entry.
        m_weaponHardLevelCapDict = new Dictionary<DataTableWeapon.ID, int>(unlockedWeaponIDs.Count);
        foreach (DataTableWeapon.ID eWeaponID in unlockedWeaponIDs)
        {
            DataTableWeapon.DataPack dataPack = m_dataTableWeapon.Data(eWeaponID);
            m_weaponHardLevelCapDict.Add(eWeaponID, dataPack.CalcHardLevelCap());
        }

        // Row data is built only after the tables and cap cache above exist, because the
        // affordability checks in ListDatum.Apply read them.
        BuildContentTypeRowData();

        // Cache characters tabs
        m_characterTabArray = new UXHEquipmentCharacterTab[c_nBattleCharacterTypeCount];
        for (var i = 0; i < c_nBattleCharacterTypeCount; ++i)
        {
            // If a tab is not a UXHEquipmentCharacterTab, the as cast stores null.
            m_characterTabArray[i] = InternalTabField.GetTab(i) as UXHEquipmentCharacterTab;
        }

        m_overviewDetailPane.Create(this);
        // Only statements flagged isEquipmentTopSelectable are eligible for this panel's voice
        // lines.
        m_voicedStatementDictionary = ChapterHomeMaster.CreateBattleCharacterStatementDict((statementDatum) => statementDatum.isEquipmentTopSelectable);

        m_popUpSequenceManager = UXMenuPanelPopUpSequenceManager.FactoryCreate(
            this,
            new List<DataTableTutorialPage.ID>(1)
            {
                DataTableTutorialPage.ID.StrengthenWeapon
            },
            0f);
    }

    // Override from UXListPanel
    protected override Func<CancellationToken, UniTask> AsyncInitFunc
    { 
        get
        {
            return AsyncInit;
        }
    }

    private async UniTask AsyncInit(CancellationToken _cancellationToken)
    {
        await ChapterHomeMaster.LoadScreenTitlePanelTask();

        // The manager accepts any category ID except NONE, and it maps each one to that category's
        // previewImageAddress.
        this.m_equippableItemCategorySpriteManager = new DataTableAssetManager<Sprite, DataTableEquipableItemCategory.ID>(
            (_eID) => DataTableEquipableItemCategory.ID.NONE != _eID,
            (_eID) => CartridgeBase<DataTable>.Instance.GetTable<DataTableEquipableItemCategory>().Data(_eID).previewImageAddress);
        // Waits for the sprite manager before the detail panes are created.
        await UniTask.WaitUntil(() => this.m_equippableItemCategorySpriteManager.IsAsyncInit);

        m_weaponDetailPane.Create(this);
        // The weapon pane must finish creating before it is attached to the master.
        await UniTask.WaitUntil(() => m_weaponDetailPane.IsCreated);
        ChapterHomeMaster.RequestAttachWeaponDetailPane(m_weaponDetailPane);

        m_goldPane.Create(this);
        ChapterHomeMaster.RequestAttachGoldPane(m_goldPane);

        // The default content type is set last, after every pane it may touch has been created and
        // attached.
        SetContentType(DefaultContentType, true);
    }

    // Override from UXListPanel
    protected override void DoDispose()
    {
        if (null != m_popUpSequenceManager)
        {
            m_popUpSequenceManager.Dispose();
            m_popUpSequenceManager = null;
        }

        if (null != m_voicedStatementDictionary)
        {
            ChapterHome.ClearBattleCharacterStatementDict(m_voicedStatementDictionary);
            m_voicedStatementDictionary = null;
        }

        if (null != m_equippableItemCategorySpriteManager)
        {
            m_equippableItemCategorySpriteManager.Dispose();
            m_equippableItemCategorySpriteManager = null;
        }

        if (null != m_goldPane)
        {
            m_goldPane.Dispose();
            m_goldPane = null;
        }

        if (null != m_weaponDetailPane)
        {
            m_weaponDetailPane.Dispose();
            m_weaponDetailPane = null;
        }

        if (null != m_overviewDetailPane)
        {
            m_overviewDetailPane.Dispose();
            m_overviewDetailPane = null;
        }

        if (null != m_characterTabArray)
        {
            for (var i = 0; i < m_characterTabArray.Length; ++i)
            {
                m_characterTabArray[i] = null;
            }
            m_characterTabArray = null;
        }

        // The dictionary is readonly, so it is only emptied here rather than set to null.
        if (null != m_listItemTypeData)
        {
            m_listItemTypeData.Clear();
        }

        // The cap cache is emptied and dropped, so level-cap queries after this point cannot be
        // served.
        if (null != m_weaponHardLevelCapDict)
        {
            m_weaponHardLevelCapDict.Clear();
            m_weaponHardLevelCapDict = null;
        }

        m_dataTableWeaponLevel = null;
        m_dataTableWeapon = null;

        m_gameManager = null;

        base.DoDispose();
    }

    //-------------------------------- Nested Types --------------------------
    private sealed class ListItemTypeDatum : UXTextDatum
    {
        public ListItemTypeDatum(DataTableText.ID _eTextID) : base(_eTextID)
        {
        }
    }

    //------------------------------ Nested Classes --------------------------
    public sealed class ListDatum : UXListDatum
    {
        //-------------------------------- Non-serialized --------------------
        private UXHEquipmentTopPanel m_master;
        private BattleCharacterType m_eBattleCharacterType = BattleCharacterType.NONE;
        private ListItemType m_eListItemType;
        private eEndpointAction m_eEndpointAction;

        //-------------------------------- Properties --------------------
        private UXHEquipmentTopPanel Master
        {
            get { return m_master; }
        }
        private BattleCharacterType BattleCharacterType
        {
            get { return m_eBattleCharacterType; }
        }
        public ListItemType ListItemType
        {
            get { return m_eListItemType; }
        }
        public eEndpointAction EndpointAction
        {
            get { return m_eEndpointAction; }
        }

        public ListDatum(int _nIndex, UXHEquipmentTopPanel _master,
            BattleCharacterType _eBattleCharacterType, ListItemType _eListItemType, eEndpointAction _eEndpointAction) : base(_nIndex)
        {
            m_master = _master;
            this.m_eBattleCharacterType = _eBattleCharacterType;
            m_eListItemType = _eListItemType;
            m_eEndpointAction = _eEndpointAction;
        }

        // Override from UXListDatum
        // In case the derived class is further subclassed, prevent by seal.
        public sealed override void Apply(UXListItem _target)
        {
            // Targets of any other list item type are ignored.
            var uiTarget = _target as UXJKSCommonListItem;
            if (null == uiTarget)
            {
                return;
            }

            uiTarget.Index = DynamicIndex;
            uiTarget.SetNameText(Master.ListItemTypeData[m_eListItemType].TextID.GetLocalizedText());

            // The badge appears only on the strengthen row, and only when that character's
            // equipped weapon has an affordable strengthen below the cap.
            uiTarget.IsBadgeActive = ListItemType.StrengthenWeapon == ListItemType &&
                Master.DoesBattleCharacterHaveAffordableStrengthenForEquippedWeapon(this.BattleCharacterType);
        }

        // Override from UXListDatum
        public override void OnSelected()
        {
            base.OnSelected();

            // Records this row's type so the next tab switch can reselect it.
            Master.PreviousSelectedListItemType = ListItemType;
        }

        // Override from UXListDatum
        protected override void DoDispose()
        {
            m_master = null;
        }
    }

    /// <summary>
    /// The values double as row indices in BuildRowDataForContentType and as SelectIndexOnShowStart
    /// values.
    /// </summary>
    public enum ListItemType
    {
        EquipWeapon = 0,
        EquipClothes = 1,
        StrengthenWeapon = 2,
    }

    public enum eEndpointAction
    {
        Nothing = 0,
        Back,
        ToCharacterViewer,
        ToWeaponEquip,
        ToClothesEquip,
        ToWeaponStrengthen,
    }
}
