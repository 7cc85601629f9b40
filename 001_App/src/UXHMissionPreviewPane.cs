/*
 * Drives a Unity preview pane for one mission: its preview image and chapter, title, location and
 * flavor text, and, for one difficulty, whether it was cleared, its overall rank, three sub-rank
 * values with icons, and a treasure pane. Create(ChapterHome) stores the chapter home and starts
 * the base creation, which runs AsyncInit. AsyncInit waits for the data table and save data
 * singletons, then creates the child components and two sprite managers. Callers pick a mission
 * with RefreshForMission, which caches its ID, and then call RefreshForDifficulty, which reads
 * clear flags and records for that cached mission. DoDispose disposes the children and drops every
 * reference.
 */
using System;
using System.Threading;
using App;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren;
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.UI;

public class UXHMissionPreviewPane : UXFormattedComponent
{
    private DataTableMission m_dataTableMission;

    private DataTableRank m_dataTableRank;

    private DataTableSubRank m_dataTableSubRank;

    private MissionClearData m_missionClearData;

    private MissionProgress m_missionProgress;

    [SerializeField]
    private UXDifficultyImageSet m_difficultyImageSet;

    [SerializeField]
    private GameObject m_clearParent;

    [SerializeField]
    private UXAddressableSpriteImage m_missionImage;

    [SerializeField]
    private UXFormattedImage m_rankImage;

    /// <summary>
    /// Built in AsyncInit and null before then; it maps an overall rank ID to its localized icon
    /// sprite.
    /// </summary>
    private DataTableLocalizedAssetManager<Sprite, DataTableRank.ID> m_rankImageSpriteManager;

    /// <summary>
    /// Loops index m_subRankArray from 0 to this count, so the serialized array needs at least
    /// three entries, ordered like SubRankElement: clear time, money, defeat count.
    /// </summary>
    private const int c_nSubRankElementCount = 3;

    [SerializeField]
    private UXMissionSubRankElement[] m_subRankArray;

    private DataTableLocalizedAssetManager<Sprite, DataTableSubRank.ID> m_subRankImageSpriteManager;

    [SerializeField]
    private UXHMissionPreviewTreasurePane m_treasurePane;

    [SerializeField]
    private UXDataTableText m_chapterText;

    [SerializeField]
    private UXDataTableText m_titleText;

    [SerializeField]
    private UXDataTableText m_locationText;

    [SerializeField]
    private UXDataTableText m_flavorText;

    /// <summary>
    /// Stays NONE until RefreshForMission runs, and RefreshForDifficulty does nothing while it is
    /// NONE.
    /// </summary>
    private DataTableMission.ID m_eCachedMissionID = DataTableMission.ID.NONE;

    /// <summary>
    /// Upper bound for the displayed money, e.g. a stored 12,000,000 is shown as 9,999,999.
    /// </summary>
    private const int c_nMoneyMaxValue = 9999999;

    /// <summary>
    /// Standard numeric format with group separators and no decimals, e.g. 1234567 becomes
    /// "1,234,567" under a culture that groups with commas.
    /// </summary>
    private const string c_sMoneyFormat = "{0:n0}";

    /// <summary>
    /// Upper bound for the displayed defeat count; a stored 1500 shows as 999.
    /// </summary>
    private const int c_nDefeatCountMaxValue = 999;

    private ChapterHome m_chapterHome;

    private bool IsClearParentActive
    {
        get
        {
            return this.m_clearParent.activeSelf;
        }
        set
        {
            this.m_clearParent.SetActive(value);
        }
    }

    /// <summary>
    /// Debug missions have no preview address to load, so the sprite is cleared instead of loading
    /// from previewImageAddress.
    /// </summary>
    private void RefreshMissionImage(ref DataTableMission.DataPack _missionDatum)
    {
        if (_missionDatum.debugMission)
        {
            this.m_missionImage.Sprite = null;
            return;
        }
        this.m_missionImage.LoadSpriteAtAddress(_missionDatum.previewImageAddress);
    }

    public bool IsMissionImageLoading
    {
        get
        {
            return this.m_missionImage.IsLoading;
        }
    }

    private bool IsRankImageVisible
    {
        get
        {
            return this.m_rankImage.gameObject.activeSelf;
        }
        set
        {
            this.m_rankImage.gameObject.SetActive(value);
        }
    }

    /// <summary>
    /// Loads only the image and leaves m_eCachedMissionID unchanged, so a later RefreshForMission
    /// with the same ID still runs in full and requests the image again.
    /// </summary>
    public void RefreshMissionImageEarly(DataTableMission.ID _eMissionID)
    {
        if (_eMissionID == this.m_eCachedMissionID)
        {
            return;
        }
        DataTableMission.DataPack dataPack = this.m_dataTableMission.Data(_eMissionID);
        this.RefreshMissionImage(ref dataPack);
    }

    /// <summary>
    /// Does nothing for the mission already cached. For a debug mission the image and texts keep
    /// their previous content, but the ID is still cached so difficulty refreshes read that
    /// mission's progress.
    /// </summary>
    public void RefreshForMission(DataTableMission.ID _eMissionID)
    {
        if (_eMissionID == this.m_eCachedMissionID)
        {
            return;
        }
        DataTableMission.DataPack dataPack = this.m_dataTableMission.Data(_eMissionID);
        if (!dataPack.debugMission)
        {
            this.RefreshMissionImage(ref dataPack);
            // The mission datum stores text references as integers, and IntCast turns them into
            // text table IDs for the text components.
            this.m_chapterText.DataTableTextID = EnumUtils.IntCast<DataTableText.ID>(dataPack.chapterName);
            this.m_titleText.DataTableTextID = EnumUtils.IntCast<DataTableText.ID>(dataPack.missionName);
            this.m_locationText.DataTableTextID = EnumUtils.IntCast<DataTableText.ID>(dataPack.locationName);
            this.m_flavorText.DataTableTextID = EnumUtils.IntCast<DataTableText.ID>(dataPack.flavorText);
        }
        this.m_eCachedMissionID = _eMissionID;
    }

    /// <summary>
    /// Needs RefreshForMission to have cached a mission first. Each difficulty has its own mission
    /// flag, and that flag decides the clear marker, the rank display and the sub-rank values.
    /// </summary>
    public void RefreshForDifficulty(DataTableDifficulty.ID _eDifficultyID)
    {
        if (DataTableMission.ID.NONE == this.m_eCachedMissionID)
        {
            return;
        }
        MissionProgress.MissionFlag missionFlagConformDifficulty = MissionProgress.GetMissionFlagConformDifficulty(_eDifficultyID);
        bool isCleared = this.m_missionProgress.IsEnabledMissionFlag(this.m_eCachedMissionID, missionFlagConformDifficulty);
        this.m_difficultyImageSet.ShowDifficultyIDExclusive = _eDifficultyID;
        this.IsClearParentActive = isCleared;
        this.RefreshResult(this.m_eCachedMissionID, _eDifficultyID, isCleared);
        // Passes the table's mission datum by reference along with the difficulty, so the treasure
        // pane reads the cached mission's data.
        this.m_treasurePane.Refresh(ref this.m_dataTableMission.Data(this.m_eCachedMissionID), _eDifficultyID);
    }

    /// <summary>
    /// Shows the rank image only when cleared. Every sub-rank element gets the cleared state, but
    /// values and icons are written only when cleared, so an uncleared mission leaves their
    /// previous value text in place.
    /// </summary>
    private void RefreshResult(DataTableMission.ID _eMissionID, DataTableDifficulty.ID _eDifficultyID, bool _bIsCleared)
    {
        this.IsRankImageVisible = _bIsCleared;
        if (_bIsCleared)
        {
            DataTableRank.ID overallRank = this.m_missionClearData.GetOverallRank(_eMissionID, _eDifficultyID);
            this.m_rankImage.Sprite = this.m_rankImageSpriteManager.GetAsset(overallRank);
        }
        MissionClearData.Data missionClearData = this.m_missionClearData.GetMissionClearData(_eMissionID, _eDifficultyID);
        for (int i = 0; i < c_nSubRankElementCount; i++)
        {
            UXMissionSubRankElement uxmissionSubRankElement = this.m_subRankArray[i];
            uxmissionSubRankElement.SetIsCleared(_bIsCleared);
            if (_bIsCleared)
            {
                DataTableSubRank.ID id;
                // The loop index is cast to SubRankElement, so array slot 0 is clear time, 1 money
                // and 2 defeat count.
                switch ((UXHMissionPreviewPane.SubRankElement)i)
                {
                    default:
                        Debug.LogError(string.Format("Unsupported SubRankElement: {0}!", (UXHMissionPreviewPane.SubRankElement)i));
                        id = DataTableSubRank.ID.Primary;
                        break;
                    case UXHMissionPreviewPane.SubRankElement.ClearTime:
                    {
                        id = this.m_missionClearData.GetSubRankClearTime(_eMissionID, _eDifficultyID);
                        // The raw remaining-time value is converted to seconds and clamped to
                        // 0..5999, the largest minutes:seconds value with two digits each
                        // (99*60+59 = 5999, shown as 99:59).
                        int nTimeSecs = Mathf.Clamp(UXBRootUIController.ConvertRawRemainingMissionTimeToSecs(missionClearData.clearTime), 0, 5999);
                        uxmissionSubRankElement.ValueText.SetTimeDuration(nTimeSecs, UXTextFormatUtility.eDurationFormat.M2S2, UXTextFormatUtility.eDurationContent.Value);
                        break;
                    }
                    case UXHMissionPreviewPane.SubRankElement.Money:
                    {
                        id = this.m_missionClearData.GetSubRankMoney(_eMissionID, _eDifficultyID);
                        int nMoney = Mathf.Clamp(missionClearData.money, 0, c_nMoneyMaxValue);
                        uxmissionSubRankElement.ValueText.SetTextFormatted<int>(c_sMoneyFormat, nMoney);
                        break;
                    }
                    case UXHMissionPreviewPane.SubRankElement.DefeatCount:
                    {
                        id = this.m_missionClearData.GetSubRankDefeats(_eMissionID, _eDifficultyID);
                        int value = Mathf.Clamp(missionClearData.defeats, 0, c_nDefeatCountMaxValue);
                        uxmissionSubRankElement.ValueText.SetTextUnformattedInt(value);
                        break;
                    }
                }
                // Every case sets id, with the default falling back to Primary, so a sprite is
                // always looked up for a cleared element.
                uxmissionSubRankElement.SetSubRankSprite(this.m_subRankImageSpriteManager.GetAsset(id));
            }
        }
    }

    /// <summary>
    /// Returning false keeps creation from starting on Awake, so it waits for Create(ChapterHome);
    /// AsyncInit reads ChapterHomeMaster and needs m_chapterHome set first.
    /// </summary>
    protected override bool RunCreateOnAwake
    {
        get
        {
            return false;
        }
    }

    private ChapterHome ChapterHomeMaster
    {
        get
        {
            return this.m_chapterHome;
        }
    }

    /// <summary>
    /// m_chapterHome is stored before base.Create so it is in place when AsyncInit reads it.
    /// </summary>
    public void Create(ChapterHome _chapterHome)
    {
        this.m_chapterHome = _chapterHome;
        base.Create();
    }

    protected override Func<CancellationToken, UniTask> AsyncInitFunc
    {
        get
        {
            return new Func<CancellationToken, UniTask>(this.AsyncInit);
        }
    }

    /// <summary>
    /// Order matters: the mission, rank and sub-rank tables and the save data are fetched before
    /// any child that uses them is created, and each sprite manager reports its async init before
    /// the next step.
    /// </summary>
    private async UniTask AsyncInit(CancellationToken _cancellationToken)
    {
        // Waits until the data table singleton exists before reading its Instance.
        await UniTask.WaitUntil(() => CartridgeBase<App.Core.DataTable>.isInstancing, PlayerLoopTiming.Update);
        App.Core.DataTable instance = CartridgeBase<App.Core.DataTable>.Instance;
        this.m_dataTableMission = instance.GetTable<DataTableMission>();
        this.m_dataTableRank = instance.GetTable<DataTableRank>();
        this.m_dataTableSubRank = instance.GetTable<DataTableSubRank>();
        await UniTask.WaitUntil(() => CartridgeBase<SaveDataOrganizer>.isInstancing, PlayerLoopTiming.Update);
        // The organizer can exist before its save data is ready, so readiness is awaited
        // separately before saveData is read.
        await UniTask.WaitUntil(() => CartridgeBase<SaveDataOrganizer>.Instance.IsReady(), PlayerLoopTiming.Update);
        SaveData saveData = CartridgeBase<SaveDataOrganizer>.Instance.saveData;
        this.m_missionClearData = saveData.missionClearData;
        this.m_missionProgress = saveData.missionProgress;
        this.m_difficultyImageSet.Create();
        await UniTask.WaitUntil(() => this.m_difficultyImageSet.IsCreated, PlayerLoopTiming.Update);
        // Waits on the same organizer existence and readiness condition again before the mission
        // image is created.
        await UniTask.WaitUntil(() => CartridgeBase<SaveDataOrganizer>.isInstancing && CartridgeBase<SaveDataOrganizer>.Instance.IsReady(), PlayerLoopTiming.Update);
        this.m_missionImage.Create();
        // When the chapter home already has a focal mission, its image starts loading here, ahead
        // of any RefreshForMission call.
        if (this.ChapterHomeMaster.HasValidFocalMissionID)
        {
            this.RefreshMissionImageEarly(this.ChapterHomeMaster.FocalMissionID);
        }
        this.m_rankImage.Create();
        // NONE counts as having no asset; any other rank ID is mapped through its
        // standardLocalizedIconID to a localized asset ID.
        this.m_rankImageSpriteManager = new DataTableLocalizedAssetManager<Sprite, DataTableRank.ID>((DataTableRank.ID _eID) => DataTableRank.ID.NONE != _eID, (DataTableRank.ID _eID) => (DataTableLocalizedAsset.ID)this.m_dataTableRank.Data(_eID).standardLocalizedIconID);
        await UniTask.WaitUntil(() => this.m_rankImageSpriteManager.IsAsyncInit, PlayerLoopTiming.Update);
        for (int i = 0; i < c_nSubRankElementCount; i++)
        {
            this.m_subRankArray[i].Create();
        }
        // Same pattern as the rank manager, but sub-rank icons come from localizedIconID.
        this.m_subRankImageSpriteManager = new DataTableLocalizedAssetManager<Sprite, DataTableSubRank.ID>((DataTableSubRank.ID _eID) => DataTableSubRank.ID.NONE != _eID, (DataTableSubRank.ID _eID) => (DataTableLocalizedAsset.ID)this.m_dataTableSubRank.Data(_eID).localizedIconID);
        await UniTask.WaitUntil(() => this.m_subRankImageSpriteManager.IsAsyncInit, PlayerLoopTiming.Update);
        this.m_treasurePane.Create();
        this.m_chapterText.Create();
        this.m_titleText.Create();
        this.m_locationText.Create();
        this.m_flavorText.Create();
    }

    /// <summary>
    /// Runs the base disposal first, then disposes each child and sets its reference to null. The
    /// null checks let disposal run after a partial AsyncInit or a second time.
    /// </summary>
    protected override void DoDispose()
    {
        base.DoDispose();
        if (null != this.m_chapterText)
        {
            this.m_chapterText.Dispose();
            this.m_chapterText = null;
        }
        if (null != this.m_titleText)
        {
            this.m_titleText.Dispose();
            this.m_titleText = null;
        }
        if (null != this.m_locationText)
        {
            this.m_locationText.Dispose();
            this.m_locationText = null;
        }
        if (null != this.m_flavorText)
        {
            this.m_flavorText.Dispose();
            this.m_flavorText = null;
        }
        if (null != this.m_treasurePane)
        {
            this.m_treasurePane.Dispose();
            this.m_treasurePane = null;
        }
        if (this.m_subRankArray != null)
        {
            for (int i = 0; i < this.m_subRankArray.Length; i++)
            {
                // Uses Unity's overloaded null comparison, so destroyed components are skipped as
                // well as empty slots.
                if (!(null == this.m_subRankArray[i]))
                {
                    this.m_subRankArray[i].Dispose();
                    this.m_subRankArray[i] = null;
                }
            }
            this.m_subRankArray = null;
        }
        if (this.m_subRankImageSpriteManager != null)
        {
            this.m_subRankImageSpriteManager.Dispose();
            this.m_subRankImageSpriteManager = null;
        }
        if (null != this.m_rankImage)
        {
            this.m_rankImage.Dispose();
            this.m_rankImage = null;
        }
        if (this.m_rankImageSpriteManager != null)
        {
            this.m_rankImageSpriteManager.Dispose();
            this.m_rankImageSpriteManager = null;
        }
        if (null != this.m_missionImage)
        {
            this.m_missionImage.Dispose();
            this.m_missionImage = null;
        }
        this.m_clearParent = null;
        if (null != this.m_difficultyImageSet)
        {
            this.m_difficultyImageSet.Dispose();
            this.m_difficultyImageSet = null;
        }
        this.m_missionProgress = null;
        this.m_missionClearData = null;
        this.m_dataTableMission = null;
        this.m_dataTableRank = null;
        this.m_dataTableSubRank = null;
    }

    /// <summary>
    /// The first three members follow m_subRankArray's order; Count equals three, the value of
    /// c_nSubRankElementCount.
    /// </summary>
    private enum SubRankElement
    {
        ClearTime,
        Money,
        DefeatCount,
        Count
    }
}
