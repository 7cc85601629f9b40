/*
 * Keeps the behaviour that differs between platforms behind one abstract component. A subclass
 * supplies the input, DLC, trophy, PlayGo, region and screenshot answers, and this base turns them
 * into shared services: cursor visibility, trophy progress with a save-data backup, mission
 * install checks and OK/Cancel remapping. Register hands _initialize to the cartridge framework,
 * which starts AsyncInitialize. That method disables the component, runs the subclass hook, caches
 * data tables and hooks the input cursor callback before it sets IsSetUp. The trophy and PlayGo
 * members read tables cached there, so they need initialization to have finished; OnDestroy stops
 * the PlayGo timer and drops the cached references.
 */
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;
using Cysharp.Text;
using Cysharp.Threading.Tasks;
using System.Threading;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using UnityEngine;

using Rensaren.Tool.DataTable;
using UniRx;
using Unit = UniRx.Unit;

/// <summary>
/// Subclasses fill in the abstract members; HasNonNONEDLCEntitlement is only reached for IDs other
/// than NONE, because HasDLCEntitlement answers NONE itself.
/// </summary>
public abstract class PlatformSpecificManager : LauncherCartridgeBase<PlatformSpecificManager>
{
    public abstract bool            SupportsMouseAndKeyboard            { get; }
    public abstract string          GetPerPlatformAssetAddress(ref App.DataTablePerPlatformAsset.DataPack _assetDatum);
    public abstract bool            IsLeftAnalogAboveDPad               { get; }
    public abstract bool            IsLowEndHardware                    { get; }
    protected abstract bool         HasNonNONEDLCEntitlement(App.DataTableDLCEntitlement.ID _eDLCEntitlementID);
    protected abstract bool         SupportsTrophySystem                { get; }
    protected abstract bool         SupportsPlayGo                      { get; }
    public abstract AppConsts.Publishing.Region Region                  { get; }

    protected static void LogAsErrorOnHardware(string _sLog)            { Debug.LogError(_sLog); }

    /// <summary>
    /// Sealed so every platform registers the same way: _initialize goes to Entry together with
    /// FixedUpdateAction and UpdateAction, and the other callbacks are left null.
    /// </summary>
    public sealed override void Register()
    {
        Entry(
            null,
            _initialize,
            null,
            FixedUpdateAction,
            null,
            null,
            null,
            UpdateAction);
    }

    /// <summary>
    /// Null by default, so the frame gets no per-frame callback unless a subclass returns one; both
    /// getters are read when Register builds the Entry call.
    /// </summary>
    protected virtual Action<float> FixedUpdateAction                   { get { return null; } }
    protected virtual Action<float> UpdateAction                        { get { return null; } }

    /// <summary>
    /// Returned by ActiveDateFormatTemplate when a subclass does not override it.
    /// </summary>
    protected const App.DataTableText.ID c_eFallbackDateFormatTemplate  = App.DataTableText.ID.DateFormat_YYYYMMDD;

    /// <summary>
    /// Becomes true only at the very end of AsyncInitialize, after the tables are cached and the
    /// cursor callback is registered.
    /// </summary>
    public bool                     IsSetUp                             { get { return m_bIsSetUp; } }
    private bool                    m_bIsSetUp;

    /// <summary>
    /// Runs the same way whether or not the object came from a pool; the async setup is started
    /// fire-and-forget and is tied to the app-wide cancellation token.
    /// </summary>
    private void _initialize(bool _bFromPool)
    {
        AsyncInitialize(GameFrame.appCancelToken).Forget();
    }

    /// <summary>
    /// Reused pointer data and hit list for the cursor-visibility raycast, created only once the
    /// input cartridge exists.
    /// </summary>
    private UnityEngine.EventSystems.PointerEventData m_pointer;

    private List<RaycastResult>     m_mouseRaycastResultList;

    private async UniTaskVoid AsyncInitialize(CancellationToken _ctoken)
    {
        // Disabled while setup is pending, so Unity messages such as Update do not reach this
        // component until the end of this method.
        enabled = false;

        // Subclass setup runs first, before the data tables are awaited.
        await DoOnAsyncInitialize(_ctoken);

        await App.DataTableExtensions.AwaitDataTableReady();

        // The DLC table is always cached; the trophy source tables are cached only when the
        // platform has trophies, so elsewhere those fields stay null and the trophy methods return
        // before touching them.
        var dt = CartridgeBase<App.Core.DataTable>.Instance;
        m_dlcEntitlementTable = dt.GetTable<App.DataTableDLCEntitlement>();

        if (SupportsTrophySystem)
        {
            m_battleCharacterTable  = dt.GetTable<App.DataTableBattleCharacter>();
            m_buddyTable            = dt.GetTable<App.DataTableBuddy>();
            m_buddyItemTable        = dt.GetTable<App.DataTableBuddyItem>();
            m_difficultyTable       = dt.GetTable<App.DataTableDifficulty>();
            m_trophyTable           = dt.GetTable<App.DataTableTrophy>();
        }

        if (SupportsPlayGo)
        {
            await App.DataTableExtensions.AwaitDataTableReady();
            m_missionTable          = dt.GetTable<App.DataTableMission>();
        }

        // Both the pointer and the cursor callback need the input cartridge, so this polls on each
        // Update until it is instancing.
        await UniTask.WaitUntil(() => CartridgeBase<GFCInput>.isInstancing, PlayerLoopTiming.Update);

        m_pointer               = new UnityEngine.EventSystems.PointerEventData(EventSystem.current);
        m_mouseRaycastResultList = new List<RaycastResult>(16);
        // From here GFCInput drives IsMouseCursorVisible through SetMouseCursorVisible; m_pointer
        // and the list were created just above, so the setter finds them ready.
        CartridgeBase<GFCInput>.Instance.RegisterMouseCursorVisibilityCallback(SetMouseCursorVisible);

        Debug.Log($"Starting with graphics API type: {UnityEngine.SystemInfo.graphicsDeviceType}");

        enabled = true;
        m_bIsSetUp = true;
    }

    protected virtual async UniTask DoOnAsyncInitialize(CancellationToken _ctoken) { await UniTask.CompletedTask; }

    /// <summary>
    /// Builds a new GameObject named after T, parents it under the frame while keeping its local
    /// transform, and returns the added T component; a null frame logs an error and returns null
    /// without creating anything.
    /// </summary>
    public static T     FactoryCreate<T>(GameFrame _gameFrame) where T : PlatformSpecificManager
    {
        if (null == _gameFrame)
        {
            Debug.LogError("null _gameFrame!");
            return null;
        }

        var platformSpecificManagerGO = new GameObject(typeof(T).ToString());
        platformSpecificManagerGO.transform.SetParent(_gameFrame.transform, false);

        return platformSpecificManagerGO.AddComponent<T>();
    }

    /// <summary>
    /// Without mouse and keyboard support, the getter reports false and the setter does nothing.
    /// Setting it also tells the UI under the mouse that the pointer arrived or left, so hover
    /// states follow the cursor.
    /// </summary>
    public bool     IsMouseCursorVisible
    {
        get
        {
            if (!SupportsMouseAndKeyboard) { return false; }
            return Cursor.visible;
        }
        private set
        {
            if (!SupportsMouseAndKeyboard) { return; }
            Cursor.visible          = value;

            var pointer             = m_pointer;
            pointer.position        = GFCInput.MousePosition();
            var mouseRaycastResultList = m_mouseRaycastResultList;

            // RaycastAll refills the reused list with every UI object under the current mouse
            // position.
            EventSystem.current.RaycastAll(pointer, mouseRaycastResultList);

            if (mouseRaycastResultList.Count > 0)
            {
                foreach (var raycastResult in mouseRaycastResultList)
                {
                    var go = raycastResult.gameObject;
                    if (null == go) { continue; }

                    // Walks from each hit up through all of its parents, so handlers placed higher
                    // in the hierarchy are notified too; an ancestor shared by several hits gets
                    // the event once per hit.
                    for (var t = go.transform; null != t; t = t.parent)
                    {
                        // Showing the cursor sends OnPointerEnter and hiding it sends
                        // OnPointerExit, both with the shared pointer data set to the mouse
                        // position.
                        if (value)
                        {
                            var pointerEnterHandlers = t.GetComponents<UnityEngine.EventSystems.IPointerEnterHandler>();
                            if (pointerEnterHandlers.Length > 0)
                            {
                                foreach (var pointerEnterHandler in pointerEnterHandlers) { pointerEnterHandler?.OnPointerEnter(pointer); }
                            }
                        }
                        else
                        {
                            var pointerExitHandlers = t.GetComponents<UnityEngine.EventSystems.IPointerExitHandler>();
                            if (pointerExitHandlers.Length > 0)
                            {
                                foreach (var pointerExitHandler in pointerExitHandlers) { pointerExitHandler?.OnPointerExit(pointer); }
                            }
                        }
                    }
                }
            }

            // A hidden cursor is also locked; showing it again unlocks it.
            Cursor.lockState        = value ? CursorLockMode.None : CursorLockMode.Locked;
        }
    }

    private void SetMouseCursorVisible(bool _bIsMouseCursorVisible) { IsMouseCursorVisible = _bIsMouseCursorVisible; }

    /// <summary>
    /// Defaults to the low-end flag; subclasses may tie it to other hardware checks.
    /// </summary>
    public virtual bool                         ShouldLimitTransparencies   { get { return IsLowEndHardware; } }
    public virtual bool                         EnhanceTextLegibility       { get { return false; } }

    /// <summary>
    /// Subclasses without their own date format get the YYYYMMDD text entry, plus a warning on
    /// every read.
    /// </summary>
    public virtual App.DataTableText.ID         ActiveDateFormatTemplate    { get { Debug.LogWarning($"ActiveDateFormatTemplate not implemented for {GetType().Name}!"); return c_eFallbackDateFormatTemplate; } }

    public virtual bool     DoesPlatformSupportDirectScreenshot             { get { return true; } }

    /// <summary>
    /// Platforms that report no direct screenshot support return silently; otherwise the base
    /// version only warns.
    /// </summary>
    public virtual void     TakeScreenshot()
    {
        if (!DoesPlatformSupportDirectScreenshot) { return; }

        Debug.LogWarning($"TakeScreenshot not implemented for {GetType().Name}!");
    }

    public virtual bool     IsTakingScreenshot                              { get { return false; } }
    public virtual float    TakeScreenshotCooldown                          { get { return 0.0f; } }

    private App.DataTableDLCEntitlement m_dlcEntitlementTable;
    protected App.DataTableDLCEntitlement DLCEntitlementTable               { get { return m_dlcEntitlementTable; } }
    /// <summary>
    /// True by default; overridden where the entitlement answers depend on a service that may not
    /// be up yet.
    /// </summary>
    public virtual bool IsDLCEntitlementStateKnown                          { get { return true; } }

    /// <summary>
    /// NONE counts as owned, so content with no DLC requirement is always available; every other ID
    /// goes to the platform check.
    /// </summary>
    public bool HasDLCEntitlement(App.DataTableDLCEntitlement.ID _eDLCEntitlementID)
    {
        if (App.DataTableDLCEntitlement.ID.NONE == _eDLCEntitlementID) { return true; }
        return HasNonNONEDLCEntitlement(_eDLCEntitlementID);
    }

    /// <summary>
    /// Serialized so the activity start intent can be switched on from the inspector; the base
    /// HasStartFromActivityGameIntent reports this flag and ClearGameIntent resets it.
    /// </summary>
    [SerializeField]
    private bool                    m_simulateActivityGameIntent;
    public virtual bool             HasStartFromActivityGameIntent          { get { return SimulateActivityGameIntent; } }
    public virtual void             ClearGameIntent()                       { SimulateActivityGameIntent = false; }

    protected bool                  SimulateActivityGameIntent
    {
        get { return m_simulateActivityGameIntent; }
        set { m_simulateActivityGameIntent = value; }
    }

    /// <summary>
    /// Clears the intent first. It then resumes the save slot with the latest last-saved time, or
    /// enters the chapter title when no slot qualifies.
    /// </summary>
    public void     RequestStartFromActivityGameIntent()
    {
        ClearGameIntent();

        var so                      = CartridgeBase<SceneOrganizer>.Instance;
        var sod                     = CartridgeBase<App.Core.SaveDataOrganizer>.Instance;

        var lMaxDateTimeFileTime = 0L;
        var nMaxDateTimeSlot = -1;
        // Scans slots 0 to 2 and skips missing or fileless slots. The strict greater-than keeps
        // the first slot on a tie and ignores file-time values that are not above zero: for values
        // 0, 500 and 500 it picks slot 1.
        for (var nSlotItr = 0; nSlotItr < 3; ++nSlotItr)
        {
            var saveData = sod.CheckSaveDataInSlot(nSlotItr);
            if (null == saveData || !saveData.DoesFileExist) { continue; }
            var checkSlotLastPlayedDateTime = saveData.info.LastSavedDateTimeLocalTime;
            var lCheckSlotLastPlayedFileTime = checkSlotLastPlayedDateTime.ToFileTimeUtc();
            Debug.Log($"nSlotItr: {nSlotItr}, checkSlotLastPlayedDateTime: {checkSlotLastPlayedDateTime}, lCheckSlotLastPlayedFileTimeUtc: {lCheckSlotLastPlayedFileTime}");
            if (lCheckSlotLastPlayedFileTime > lMaxDateTimeFileTime)
            {
                lMaxDateTimeFileTime = lCheckSlotLastPlayedFileTime;
                nMaxDateTimeSlot =  nSlotItr;
            }
        }

        Debug.Log($"nMaxDateTimeSlot: {nMaxDateTimeSlot}");

        var gameManger              = CartridgeBase<App.Core.GameManager>.Instance;
        // -1 means no slot was picked, so the chapter title is entered in its activity-intent
        // state through a one-step progress sequence.
        if (-1 == nMaxDateTimeSlot)
        {
            Debug.Log("GameIntent to ChapterTitle");
            ChapterTitle.EntryState = ChapterTitle.EntryStateId.StartFromActivityGameIntent;
            gameManger.CreateAndInitiateSceneProgressSequence(null, new SceneProgressDatum[] { new ChapterTitleSceneProgressDatum(ChapterTitle.EntryStateId.StartFromActivityGameIntent) });
        }
        else
        {
            var saveData            = sod.CheckSaveDataInSlot(nMaxDateTimeSlot);
            // Loads the chosen slot before building the mission sequence, which is then advanced
            // straight away.
            sod.LoadSlotData(nMaxDateTimeSlot);

            Debug.Log("GameIntent to Mission");
            gameManger.CreateMissionSceneProgressSequenceForFinalOpenMainMission();
            gameManger.AdvanceSceneProgress(null);
        }
    }

    /// <summary>
    /// Cached by AsyncInitialize only when trophies are supported (PlayGo for the mission table);
    /// otherwise null, and null again after OnDestroy.
    /// </summary>
    private App.DataTableBattleCharacter    m_battleCharacterTable;
    private App.DataTableBuddy              m_buddyTable;
    private App.DataTableBuddyItem          m_buddyItemTable;
    private App.DataTableDifficulty         m_difficultyTable;
    private App.DataTableTrophy             m_trophyTable;
    private App.DataTableMission            m_missionTable;
    /// <summary>
    /// Default step for AdvanceTrophy, used for binary unlocks.
    /// </summary>
    protected const long                    c_lTrophyDefaultProgressValue = 1L;

    protected App.DataTableTrophy           TrophyTable                     { get { return m_trophyTable; } }

    /// <summary>
    /// Dispatches on the trophy row's unlock style to the platform hooks. When a hook reports
    /// success, the trophy is also marked received in the common save, once only. With
    /// _bFlushBackupSave false the mark is set but the flush is left to the caller. The NONE style
    /// and unknown styles only log and record nothing.
    /// </summary>
    public void AdvanceTrophy(App.DataTableTrophy.ID _eTrophyID, long _lProgressValue = c_lTrophyDefaultProgressValue, bool _bFlushBackupSave = true)
    {
        if (!SupportsTrophySystem) { return; }

        var trophyDatum             = m_trophyTable.Data(_eTrophyID);
        var bBelieveUnlocked        = false;
        switch ((App.DataTableTrophyUnlockStyle.ID)trophyDatum.unlockStyleID)
        {
            case App.DataTableTrophyUnlockStyle.ID.Binary:
            {
                Debug.Log($"Unlocking Binary Trophy: {_eTrophyID}!");
                bBelieveUnlocked    = UnlockBinaryTrophy(ref trophyDatum);
            }
                break;

            case App.DataTableTrophyUnlockStyle.ID.Progressive:
            {
                Debug.Log($"Advancing Progressive Trophy: {_eTrophyID} with _lProgressValue: {_lProgressValue}!");
                bBelieveUnlocked    = RefreshProgressTrophy(ref trophyDatum, _lProgressValue);
            }
                break;

            case App.DataTableTrophyUnlockStyle.ID.NONE:
            {
                Debug.LogWarning($"Called with _eTrophyID: {_eTrophyID} (NONE unlockStyleID)! NONE is only used for Sony Platinum trophies, etc that are not directly unlocked; request is ignored.");
            }
                break;

            default:
                Debug.LogError($"Unimplemented unlockStyleID: {(App.DataTableTrophyUnlockStyle.ID)trophyDatum.unlockStyleID} for _eTrophyID: {_eTrophyID}!");
                break;
        }
        
        Debug.Log($"{_eTrophyID}: bBelieveUnlocked: {bBelieveUnlocked}");
        if (bBelieveUnlocked)
        {
            var sod                 = CartridgeBase<App.Core.SaveDataOrganizer>.Instance;
            Debug.Log($"{_eTrophyID}: IsBackupTrophyReceived: {sod.CommonSaveData.IsBackupTrophyReceived(_eTrophyID)}");
            if (!sod.CommonSaveData.IsBackupTrophyReceived(_eTrophyID))
            {
                Debug.Log($"{_eTrophyID}: SetBackupTrophyReceived");
                sod.CommonSaveData.SetBackupTrophyReceived(_eTrophyID, true);
                if (_bFlushBackupSave) { sod.RequestFlushCommonData(); }
            }
        }
    }

    /// <summary>
    /// Rows whose trophy column is NONE have no trophy, so nothing is advanced for them.
    /// </summary>
    private void UnlockTrophyIfNotNONE(App.DataTableTrophy.ID _eTrophyID)
    {
        if (App.DataTableTrophy.ID.NONE == _eTrophyID) { return; }
        AdvanceTrophy(_eTrophyID, c_lTrophyDefaultProgressValue);
    }

    /// <summary>
    /// The default hooks report failure, so nothing is backed up; they log an error only on a
    /// platform that claims trophy support but does not override them.
    /// </summary>
    protected virtual bool  UnlockBinaryTrophy(ref App.DataTableTrophy.DataPack _trophyDatum)
    {
        if (SupportsTrophySystem) { Debug.LogError($"UnlockBinaryTrophy is not implemented!"); }
        return false;
    }

    protected virtual bool RefreshProgressTrophy(ref App.DataTableTrophy.DataPack _trophyDatum, long _lProgressValue)
    {
        if (SupportsTrophySystem) { Debug.LogError($"RefreshProgressTrophy is not implemented!"); }
        return false;
    }

    /// <summary>
    /// Treats a progressive trophy as a binary one. Below the row's target nothing is unlocked; at
    /// or above it the binary unlock runs and its result is returned. With a target of 100,
    /// progress 99 returns false without calling UnlockBinaryTrophy, while 100 or 250 unlocks it.
    /// </summary>
    protected bool RefreshProgressTrophyAsBinary(ref App.DataTableTrophy.DataPack _trophyDatum, long _lProgressValue)
    {
        Debug.Log($"Checking progressive to Binary Trophy with _lProgressValue / progressiveToBinaryTargetValue: {_lProgressValue} / {_trophyDatum.progressiveToBinaryTargetValue}!");
        return _lProgressValue >= _trophyDatum.progressiveToBinaryTargetValue && UnlockBinaryTrophy(ref _trophyDatum);
    }

    /// <summary>
    /// Each of these helpers reads the trophy ID column of the given row, casts it to a trophy ID
    /// and unlocks it unless it is NONE. Each returns early on platforms without trophies, where
    /// the tables were never cached.
    /// </summary>
    public void             UnlockMainCampaignCompleteOnDifficultyTrophy(App.DataTableDifficulty.ID _eDifficultyID)
    {
        if (!SupportsTrophySystem) { return; }

        UnlockTrophyIfNotNONE((App.DataTableTrophy.ID)m_difficultyTable.Data(_eDifficultyID).unlockOnClearMainCampaignTrophyID);
    }

    public void             UnlockUseBuddyItemTrophy(App.DataTableBuddyItem.ID _eBuddyItemID)
    {
        if (!SupportsTrophySystem) { return; }

        UnlockTrophyIfNotNONE((App.DataTableTrophy.ID)m_buddyItemTable.Data(_eBuddyItemID).unlockOnUseTrophyID);
    }

    public void             UnlockAllWeaponsMaxLevelTrophy(App.DataTableBattleCharacter.ID _eBattleCharacterID)
    {
        if (!SupportsTrophySystem) { return; }

        UnlockTrophyIfNotNONE((App.DataTableTrophy.ID)m_battleCharacterTable.Data(_eBattleCharacterID).unlockOnAllWeaponsMaxLevelTrophyID);
    }

    public void             UnlockClearAllFoamSpaceMissionsForBuddyTrophy(App.DataTableBuddy.ID _eBuddyID)
    {
        if (!SupportsTrophySystem) { return; }

        UnlockTrophyIfNotNONE((App.DataTableTrophy.ID)m_buddyTable.Data(_eBuddyID).unlockOnAllFoamSpaceMissionsClearedTrophyID);
    }

    public void             UnlockAllSkillBoardSkillsForBuddyTrophy(App.DataTableBuddy.ID _eBuddyID)
    {
        if (!SupportsTrophySystem) { return; }

        UnlockTrophyIfNotNONE((App.DataTableTrophy.ID)m_buddyTable.Data(_eBuddyID).unlockOnUnlockAllSkillBoardSkillsTrophyID);
    }

    public void             UnlockOnUseBuddyAttackATrophy(App.DataTableBuddy.ID _eBuddyID)
    {
        if (!SupportsTrophySystem) { return; }

        UnlockTrophyIfNotNONE((App.DataTableTrophy.ID)m_buddyTable.Data(_eBuddyID).unlockOnUseBuddyAttackATrophyID);
    }

    public void             UnlockOnUseBuddyActionTrophy(App.DataTableBuddy.ID _eBuddyID)
    {
        if (!SupportsTrophySystem) { return; }

        UnlockTrophyIfNotNONE((App.DataTableTrophy.ID)m_buddyTable.Data(_eBuddyID).unlockOnUseBuddyActionTrophyID);
    }

    public void             UnlockOnUseLoyaltySkillForBuddyTrophy(App.DataTableBuddy.ID _eBuddyID)
    {
        if (!SupportsTrophySystem) { return; }

        UnlockTrophyIfNotNONE((App.DataTableTrophy.ID)m_buddyTable.Data(_eBuddyID).unlockOnUseLoyaltySkillTrophyID);
    }

    /// <summary>
    /// Passes the same running total to all three tiers. Where progress goes through
    /// RefreshProgressTrophyAsBinary, each tier's own target decides, so one total can unlock the
    /// low tier while the higher tiers stay locked.
    /// </summary>
    public void AdvanceEnemyDeathCountTrophies(long _lTotalEnemyKillCount)
    {
        AdvanceTrophy(App.DataTableTrophy.ID.DefeatXEnemiesLow,     _lTotalEnemyKillCount);
        AdvanceTrophy(App.DataTableTrophy.ID.DefeatXEnemiesMedium,  _lTotalEnemyKillCount);
        AdvanceTrophy(App.DataTableTrophy.ID.DefeatXEnemiesHigh,    _lTotalEnemyKillCount);
    }

    protected virtual bool      IsPlayGoSecondaryChunkInstalled => false;
    /// <summary>
    /// Without PlayGo every mission counts as installed. Otherwise missions flagged for the initial
    /// chunk are always ready, and the rest depend on the secondary chunk.
    /// </summary>
    public bool                 IsMissionDataInstalled(App.DataTableMission.ID _eMissionID)
    {
        if (!SupportsPlayGo) { return true; }

        if (m_missionTable.Data(_eMissionID).isPlayGoInitialChunk)  { return true; }

        return IsPlayGoSecondaryChunkInstalled;
    }

    protected virtual void      RefreshPlayGoLociState()            {}

    /// <summary>
    /// Seconds between secondary-chunk checks.
    /// </summary>
    private const float         c_fPlayGoSecondaryChunkInstallCheckTimerFrequencySecs   = 30.0f;
    private TimedTask           m_playGoSecondaryChunkInstallCheckTimer;

    /// <summary>
    /// A non-null timer means a check loop is running; clearing disposes the timer and nulls the
    /// field, which also ends the loop.
    /// </summary>
    private bool                IsPlayGoSecondaryChunkInstallCheckTimerRunning          { get { return null != m_playGoSecondaryChunkInstallCheckTimer; } }
    private void                ClearPlayGoSecondaryChunkInstallCheckTimer()
    {
        if (null != m_playGoSecondaryChunkInstallCheckTimer)
        {
            m_playGoSecondaryChunkInstallCheckTimer.Dispose();
            m_playGoSecondaryChunkInstallCheckTimer = null;
        }
    }

    /// <summary>
    /// Starts the polling loop at most once: it is skipped when PlayGo is absent, the chunk is
    /// already in, or a timer already exists. At each 30-second expiry the loop either ends because
    /// the chunk is installed, or refreshes the loci state and restarts the same timer.
    /// </summary>
    public void     RequestStartPlayGoSecondaryChunkInstallCheck()
    {
        if (!SupportsPlayGo) { return; }

        if (IsPlayGoSecondaryChunkInstalled) { return; }
        if (IsPlayGoSecondaryChunkInstallCheckTimerRunning) { return; }

        m_playGoSecondaryChunkInstallCheckTimer = new TimedTask(c_fPlayGoSecondaryChunkInstallCheckTimerFrequencySecs, false);
        m_playGoSecondaryChunkInstallCheckTimer.OnCompleteEvent.AddListener(() =>
                                                                            {
                                                                                 if (IsPlayGoSecondaryChunkInstalled)
                                                                                 {
                                                                                     Debug.Log("PlayGo secondary chunk installed!");
                                                                                     RequestEndPlayGoSecondaryChunkInstallCheck();
                                                                                 }
                                                                                 else
                                                                                 {
                                                                                     Debug.Log("PlayGo secondary chunk still not installed...");
                                                                                     RefreshPlayGoLociState();
                                                                                     m_playGoSecondaryChunkInstallCheckTimer.RestartExec();
                                                                                 }
                                                                            });

        m_playGoSecondaryChunkInstallCheckTimer.RestartExec();
    }

    /// <summary>
    /// Disposes the polling timer; does nothing when no loop is running.
    /// </summary>
    public void     RequestEndPlayGoSecondaryChunkInstallCheck()
    {
        if (!SupportsPlayGo) { return; }

        ClearPlayGoSecondaryChunkInstallCheckTimer();
    }

    /// <summary>
    /// Overridden by platforms that swap the confirm and cancel buttons.
    /// </summary>
    public virtual GFCInput.ButtonType      OKButton      => GFCInput.ButtonType.GFC_BTN_OK;
    public virtual GFCInput.ButtonType      CancelButton  => GFCInput.ButtonType.GFC_BTN_CANCEL;

    /// <summary>
    /// Maps the generic OK and Cancel buttons to this platform's choice; every other button comes
    /// back unchanged.
    /// </summary>
    public GFCInput.ButtonType      CorrectOKCancelButtonBinding(GFCInput.ButtonType _eButtonType)
    {
        switch (_eButtonType)
        {
            case GFCInput.ButtonType.GFC_BTN_OK:        _eButtonType = OKButton;        break;
            case GFCInput.ButtonType.GFC_BTN_CANCEL:    _eButtonType = CancelButton;    break;
        }

        return _eButtonType;
    }

    /// <summary>
    /// Region settings for this build, looked up by the subclass's Region.
    /// </summary>
    protected AppConsts.Publishing.RegionDatum  RegionDatum                         => AppConsts.Publishing.RegionData[Region];
    /// <summary>
    /// Asia-region builds count as CLE-published and get the English Asia staff roll; all other
    /// builds get the Japanese one.
    /// </summary>
    public bool                                 IsCLEPublishedBuild                 => AppConsts.Publishing.Region.Asia == Region;
    public App.DataTableStaffRoll.ID            BuildStaffRollID                    { get
    {
        return IsCLEPublishedBuild ? App.DataTableStaffRoll.ID.ENG_Asia : App.DataTableStaffRoll.ID.JPN;
    } }
    public virtual bool                         ShouldNeverShowWarningLogo          { get { return false; } }
    /// <summary>
    /// Defaults to the region's language; subclasses may ask the platform instead.
    /// </summary>
    public virtual AppConsts.Options.Language   DefaultLanguage                     { get { return RegionDatum.DefaultLanguage; } }
    /// <summary>
    /// When false, ReflectLanguageChange drops language changes without calling
    /// DoOnLanguageChanged.
    /// </summary>
    public bool                                 AllowReflectLanguageChange          { get; set; } = true;
    public void                                 ReflectLanguageChange(AppConsts.Options.Language _eLanguage)
    {
        if (!AllowReflectLanguageChange) { return; }
        DoOnLanguageChanged(_eLanguage);
    }
    protected   virtual void                    DoOnLanguageChanged(AppConsts.Options.Language _eLanguage) { }
    /// <summary>
    /// A language that can be read before save data is settled. If the save organizer is not
    /// instancing, it logs an error and returns the default. If the player has played before, it
    /// returns the saved active language; otherwise the default.
    /// </summary>
    public AppConsts.Options.Language           InitializationTimeSafeLanguage
    {
        get
        {
            if (!CartridgeBase<App.Core.SaveDataOrganizer>.isInstancing)
            {
                Debug.LogError("SaveDataOrganizer not instancing!");
                return DefaultLanguage;
            }

            if (CartridgeBase<App.Core.SaveDataOrganizer>.Instance.HasPlayedBefore) { return CartridgeBase<App.Core.SaveDataOrganizer>.Instance.ActiveLanguage; }

            return DefaultLanguage;
        }
    }

    /// <summary>
    /// Stops any PlayGo polling loop, then drops the cached tables and raycast buffers before the
    /// base teardown.
    /// </summary>
    protected override void OnDestroy()
    {
        ClearPlayGoSecondaryChunkInstallCheckTimer();
        m_missionTable                          = null;
        m_trophyTable                           = null;
        m_difficultyTable                       = null;
        m_buddyItemTable                        = null;
        m_buddyTable                            = null;
        m_battleCharacterTable                  = null;
        if (null != m_mouseRaycastResultList) { m_mouseRaycastResultList.Clear(); m_mouseRaycastResultList = null; }
        m_pointer                               = null;

        base.OnDestroy();
    }
}
