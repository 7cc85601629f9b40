/*
 * Builds and runs the camp menu hub scene. DoAdditionalAsyncInit waits for the data tables and
 * save data, then creates one character controller per battle character and sorts them by table
 * index. It then picks a layout mode and a starting panel from the static EntryState, which
 * SetInitialPanelActive consumes and resets to Default. At runtime the layout mode (None, Single
 * or Camp) drives character visibility, input, camera placement and the choice between the 2D
 * background and the 3D sub-scene, and characters can slide in and out. Panel changes can be
 * deferred so the screen title panel animates out before the switch, and voiced statements are
 * routed to the matching visible character. Before leaving the scene, the LockLoad methods queue a
 * scene-progress sequence on GameManager, and the character controllers are released before the
 * next scene loads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Rensaren.GameFrame;
using UnityEngine.AddressableAssets;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;
using App.Core;
using App;

public sealed class ChapterHome : MenuSceneController
{
    #region Types

    /// <summary>
    /// Serializable UnityEvent carrying the new battle character ID; the ActiveCharacterID setter
    /// invokes it on every assignment.
    /// </summary>
    [System.Serializable]
    public class BattleCharacterIDChangedEvent : UnityEvent<App.DataTableBattleCharacter.ID> {};

    /// <summary>
    /// Pairs a character controller with the camp-presence flag computed once during init, and owns
    /// that controller: disposing the metadata disposes the controller.
    /// </summary>
    private class CharacterMetadata : IDisposable
    {
        private ChapterHomeCharacterController m_characterController;
        public ChapterHomeCharacterController CharacterController { get { return m_characterController; } }

        /// <summary>
        /// Fixed at construction; Camp layout uses it to decide which characters stand in their
        /// showing positions, and CreateActiveCampCharactersStatementList uses it to filter
        /// speakers.
        /// </summary>
        private bool m_bIsPresentInCamp;
        public bool IsPresentInCamp { get { return m_bIsPresentInCamp; } }

        public CharacterMetadata( ChapterHomeCharacterController _characterController, bool _bIsPresentInCamp )
        {
            m_characterController = _characterController;
            m_bIsPresentInCamp = _bIsPresentInCamp;
        }
        /// <summary>
        /// Nulls the controller after disposing it, so a repeated Dispose finds null and does
        /// nothing.
        /// </summary>
        public void Dispose()
        {
            if( null != m_characterController )
            {
                m_characterController.Dispose();
                m_characterController = null;
            }
        }
    }

    #endregion

    // Components

    [SerializeField]
    private UnityEngine.Transform[] m_campModeCharacterHolderArray = new UnityEngine.Transform[EnumUtils.GetValues<App.DataTableBattleCharacter.ID>().Length - 1];

    /// <summary>
    /// Fetched from this GameObject during async init; CanvasReferenceResolution reads through it,
    /// so that property is only usable after init.
    /// </summary>
    private CanvasScaler m_canvasScaler;

    [SerializeField]
    private ChapterHomeCharacterHolderController m_characterHolderController;

    [SerializeField]
    private ChapterHomeCameraController m_cameraController;

    [SerializeField]
    private ChapterHomeLightingController m_lightingController;

    [SerializeField]
    private ChapterHomeVolumeController m_volumeController;

    // Data tables.

    private App.DataTableBattleCharacter m_battleCharacterTable = null;
    /// <summary>
    /// Maps a statement's displaySpeakerID to a menu character ID in
    /// GetStatementSpeakerCharacterController.
    /// </summary>
    private App.DataTableDisplayedSpeaker m_displayedSpeakerTable = null;

    // Character things.

    private const App.DataTableBGM.ID c_eDefaultCampBGMID = App.DataTableBGM.ID.BGMMENU;
    /// <summary>
    /// Re-evaluated on every read, so a change to CampBGMOverrideIndex in the options takes effect
    /// the next time the BGM is queried. When GetBGMIDIfOverridden yields no value, BGMMENU is
    /// used.
    /// </summary>
    private static App.DataTableBGM.ID ActiveCampBGMID
    {
        get { return DataTableExtensions.GetBGMIDIfOverridden( CartridgeBase< App.Core.SaveDataOrganizer >.Instance.saveData.optionsData.CampBGMOverrideIndex ).GetValueOrDefault( c_eDefaultCampBGMID ); }
    }
    protected override App.DataTableBGM.ID FixedBGMID
    {
        get { return ActiveCampBGMID; }
    }
    /// <summary>
    /// Restarts the camp BGM only when the currently selected track is not already playing;
    /// StopAllBGM runs first so the previous track does not keep playing alongside the new one.
    /// </summary>
    public static void ReapplyCampBGMIfNotPlaying()
    {
        var soundPlayerGF = CartridgeBase< App.Core.SoundPlayerGF >.Instance;
        var eActiveCampBGMID = ActiveCampBGMID;
        if( ! soundPlayerGF.GetPlayingBGMFromTableID( eActiveCampBGMID ) )
        {
            soundPlayerGF.StopAllBGM();
            soundPlayerGF.PlayBGMFromTableID( eActiveCampBGMID );
        }
    }

    /// <summary>
    /// Inverse lookups between buddy type and buddy table ID, both built in DoAdditionalAsyncInit.
    /// They stay null until then and are nulled again in DoDispose, so the conversion methods below
    /// only work between those points.
    /// </summary>
    private Dictionary< App.BuddyType, App.DataTableBuddy.ID > m_buddyTypeIDDictionary = null;
    private Dictionary< App.DataTableBuddy.ID, App.BuddyType > m_buddyIDTypeDictionary = null;
    /// <summary>
    /// An unknown type is logged and mapped to Iyo instead of throwing, so callers always get a
    /// usable ID.
    /// </summary>
    public App.DataTableBuddy.ID BuddyTypeToID( App.BuddyType _eBuddyType )
    {
        if( ! m_buddyTypeIDDictionary.ContainsKey( _eBuddyType ) )
        {
            Debug.LogError( string.Format( "Unsupported _eBuddyType: {0}!", _eBuddyType ) ); return App.DataTableBuddy.ID.Iyo;
        }
        return m_buddyTypeIDDictionary[ _eBuddyType ];
    }
    /// <summary>
    /// NONE and unknown IDs are logged and mapped to BuddyType.A, mirroring the fallback in
    /// BuddyTypeToID.
    /// </summary>
    public App.BuddyType BuddyIDToType( App.DataTableBuddy.ID _eBuddyID )
    {
        if( App.DataTableBuddy.ID.NONE == _eBuddyID )
        {
            Debug.LogError( "_eBuddyID NONE!" ); return App.BuddyType.A;
        }
        if( ! m_buddyIDTypeDictionary.ContainsKey( _eBuddyID ) )
        {
            Debug.LogError( string.Format( "Unsupported _eBuddyID: {0}!", _eBuddyID ) ); return App.BuddyType.A;
        }
        return m_buddyIDTypeDictionary[ _eBuddyID ];
    }

    #region Overrides for child classes.

    /// <summary>
    /// Tells async init which panel and layout to open on entry. The LockLoad methods pass these
    /// values into ChapterHomeSceneProgressDatum for the return trip.
    /// </summary>
    public enum EntryStateId
    {
        Default,
        ReturnFromMissionClear,
        ReturnFromMissionFailure,
        ReturnFromAlbumTalkEvent,
        ReturnFromSkillBoardTalkEvent,
        ReturnFromOptionsStaffRoll,
        StartFromActivityGameIntent
    }
    /// <summary>
    /// Static so it survives the scene change; SetInitialPanelActive resets it to Default after
    /// each entry, so a later entry that nobody configures falls back to the camp top.
    /// </summary>
    public static EntryStateId EntryState { get; set; }
    public static void EntryStateToDefault()        { ChapterHome.EntryState   = ChapterHome.EntryStateId.Default; }

    /// <summary>
    /// These flags keep their value only when entering with ReturnFromMissionClear; init clears
    /// both for every other entry state.
    /// </summary>
    public static bool ShowNormalGameClearDialogs { get; set; }
    public static bool ShowHardGameClearDialogs   { get; set; }
    
    public Vector2 CanvasReferenceResolution        { get { return m_canvasScaler.referenceResolution; } }
    public ChapterHomeCharacterHolderController CharacterHolderController { get { return m_characterHolderController; } }
    public ChapterHomeVolumeController VolumeController { get { return m_volumeController; } }

    /// <summary>
    /// Starts false, and the setter skips unchanged values, so init calls ApplyIs3DBGMode directly
    /// to push the initial state to every controller.
    /// </summary>
    private bool m_bIs3DBGMode = false;
    private bool Is3DBGMode
    {
        get { return m_bIs3DBGMode; }
        set
        {
            // Skipping equal values avoids re-toggling every background controller each time the
            // layout is applied.
            if( value == m_bIs3DBGMode ) return;

            m_bIs3DBGMode = value;

            ApplyIs3DBGMode();
        }
    }
    /// <summary>
    /// Splits the controllers into two groups that are never on together: 3D mode enables the
    /// sub-scene and the skybox, while 2D mode enables lighting, the post-process volume and the 2D
    /// background.
    /// </summary>
    private void ApplyIs3DBGMode()
    {
        m_lightingController.IsActive   = ! m_bIs3DBGMode;
        m_volumeController.IsVolumeActive = ! m_bIs3DBGMode;
        m_2DBGController.IsActive       = ! m_bIs3DBGMode;
        m_subSceneManager.IsSceneActive =   m_bIs3DBGMode;
        m_cameraController.IsSkyboxActive =   m_bIs3DBGMode;
    }

    /// <summary>
    /// Built in DoAdditionalAsyncInit and nulled by ReleaseCharacterControllers.
    /// </summary>
    private Dictionary< App.BattleCharacterType, App.DataTableBattleCharacter.ID > m_battleCharacterTypeIDDictionary = null;

    /// <summary>
    /// NONE is logged and returns NONE. A type missing from the dictionary makes the indexer throw
    /// KeyNotFoundException, and a call before init or after release throws on the null dictionary.
    /// </summary>
    public App.DataTableBattleCharacter.ID BattleCharacterTypeToID( App.BattleCharacterType _eBattleCharacterType )
    {
        if( App.BattleCharacterType.NONE == _eBattleCharacterType )
        {
            Debug.LogError( "BattleCharacterType.NONE!" ); return App.DataTableBattleCharacter.ID.NONE;
        }
        return m_battleCharacterTypeIDDictionary[ _eBattleCharacterType ];
    }
    /// <summary>
    /// Casts the table row's index field to the enum, so a BattleCharacterType value equals that
    /// character's row index. NONE is logged and mapped to Tsumugi.
    /// </summary>
    public App.BattleCharacterType BattleCharacterIDToType( App.DataTableBattleCharacter.ID _eBattleCharacterID )
    {
        if( App.DataTableBattleCharacter.ID.NONE == _eBattleCharacterID )
        {
            Debug.LogError( "DataTableBattleCharacter.ID.NONE!" ); return App.BattleCharacterType.Tsumugi;
        }
        return EnumUtils.IntCast< App.BattleCharacterType >( m_battleCharacterTable.Data( _eBattleCharacterID ).index );
    }

    /// <summary>
    /// Parent used for the Single layout; every controller is created under it and also receives
    /// its camp holder, chosen from the camp holder array by the row's index field.
    /// </summary>
    [SerializeField]
    private Transform m_singleModeCharacterHolder = null;

    /// <summary>
    /// Starts as None. Init assigns the entry mode straight to this field and then calls
    /// ApplyCharacterLayoutMode, because RequestChangeCharacterLayoutMode would return early on an
    /// equal value.
    /// </summary>
    private ChapterHomeCharacterController.CharacterLayoutMode m_eCharacterLayoutMode = ChapterHomeCharacterController.CharacterLayoutMode.None; 

    /// <summary>
    /// Filled during init and sorted ascending by table index; element 0 becomes the first active
    /// character.
    /// </summary>
    private List< App.DataTableBattleCharacter.ID >                                         m_battleCharacterIDList;
    private Dictionary< App.DataTableBattleCharacter.ID, CharacterMetadata >                m_characterMetadataDictionary;

    /// <summary>
    /// Ignores requests for the mode already in effect, so the camera is not reset and background
    /// controllers are not re-toggled needlessly.
    /// </summary>
    public void RequestChangeCharacterLayoutMode( ChapterHomeCharacterController.CharacterLayoutMode _eNewCharacterLayoutMode )
    {
        if( m_eCharacterLayoutMode == _eNewCharacterLayoutMode ) return;

        ApplyCharacterLayoutMode( _eNewCharacterLayoutMode );
    }
    /// <summary>
    /// Applies a layout to every character, the camera and the background. The switch reads the old
    /// mode: leaving None or Single completes any running slide and clears the sliding flag, so
    /// SlideCharacters' final block, which runs only while the flag is set, is skipped if it
    /// resumes afterwards.
    /// </summary>
    private void ApplyCharacterLayoutMode( ChapterHomeCharacterController.CharacterLayoutMode _eNewCharacterLayoutMode )
    {
        switch( m_eCharacterLayoutMode )
        {
        case ChapterHomeCharacterController.CharacterLayoutMode.None:
        case ChapterHomeCharacterController.CharacterLayoutMode.Single:
            CancelSlideCharacters();
            break;
        default: break;
        }

        m_eCharacterLayoutMode = _eNewCharacterLayoutMode;

        // Characters and the camera accept user input only in the Single layout.
        var bCanUseCharacterInput = ChapterHomeCharacterController.CharacterLayoutMode.Single == _eNewCharacterLayoutMode;

        // Entries with a null controller are skipped so a disposed character does not stop the
        // others from updating.
        foreach( var kv in m_characterMetadataDictionary )
        {
            var characterController = kv.Value.CharacterController;
            if( null == characterController ) continue;

            characterController.RequestChangeCharacterLayoutMode( _eNewCharacterLayoutMode );

            // None hides every character, Single shows only the active one, and Camp shows those
            // present in camp.
            switch( m_eCharacterLayoutMode )
            {
            case ChapterHomeCharacterController.CharacterLayoutMode.None:
                characterController.IsInShowingPosition = false;
                break;
            case ChapterHomeCharacterController.CharacterLayoutMode.Single:
                characterController.IsInShowingPosition = ( ActiveCharacterID == kv.Key ); 
                break;
            case ChapterHomeCharacterController.CharacterLayoutMode.Camp:
                characterController.IsInShowingPosition = kv.Value.IsPresentInCamp;
                break;
            default: Debug.LogError( string.Format( "Unsupported m_eCharacterLayoutMode: {0}!", m_eCharacterLayoutMode ) ); break;
            }
            characterController.CanUseInput = bCanUseCharacterInput;
        }

        // Camp is the only fixed-placement mode, and it is also what turns on the 3D background,
        // so every other mode uses the 2D background.
        var bIsFixedPlacementMode = ChapterHomeCharacterController.CharacterLayoutMode.Camp == m_eCharacterLayoutMode;

        m_cameraController.CanUseInput        = bCanUseCharacterInput;
        m_cameraController.IsFixedPlacementMode = bIsFixedPlacementMode;
        // Reset after the input and placement flags change so the camera starts from the pose that
        // matches the new mode.
        m_cameraController.RequestReset();

        Is3DBGMode = bIsFixedPlacementMode;
    }

    /// <summary>
    /// True while any persistent dialog is open or the weapon strengthen popup is open; a popup
    /// that was never assigned counts as closed.
    /// </summary>
    public bool BlockCharacterCameraInput
    {
        get
        {
            if( PersistentUIControllerGF.ObjectInstance.IsAnyDialogOpen ) return true;
            if( null != WeaponStrengthenPopUpPanel && WeaponStrengthenPopUpPanel.IsOpen ) return true;

            return false;
        }
    }

    public List< App.DataTableBattleCharacter.ID > BattleCharacterIDList { get { return m_battleCharacterIDList; } }
    public BattleCharacterIDChangedEvent OnActiveCharacterChanged { get { return m_onActiveCharacterChanged; } }

    private App.DataTableBattleCharacter.ID m_eActiveCharacterID = App.DataTableBattleCharacter.ID.NONE;
    private BattleCharacterIDChangedEvent m_onActiveCharacterChanged = new BattleCharacterIDChangedEvent();
    /// <summary>
    /// The setter fires OnActiveCharacterChanged on every assignment, including one that repeats
    /// the current ID.
    /// </summary>
    public App.DataTableBattleCharacter.ID ActiveCharacterID
    {
        get { return m_eActiveCharacterID; }
        private set
        {
            m_eActiveCharacterID = value;
            m_onActiveCharacterChanged.Invoke( value );
        }
    }
    /// <summary>
    /// Plain storage for a character ID to restore focus to later; NONE means nothing is stored, as
    /// HasBackupFocalCharacterID checks.
    /// </summary>
    private App.DataTableBattleCharacter.ID m_eBackupFocalCharacterID = App.DataTableBattleCharacter.ID.NONE;
    public App.DataTableBattleCharacter.ID BackupFocalCharacterID
    {
        get { return m_eBackupFocalCharacterID; }
        set { m_eBackupFocalCharacterID = value; }
    }
    public void ClearBackupFocalCharacterID() { m_eBackupFocalCharacterID = App.DataTableBattleCharacter.ID.NONE; }
    public bool HasBackupFocalCharacterID { get { return App.DataTableBattleCharacter.ID.NONE != m_eBackupFocalCharacterID; } }

    /// <summary>
    /// Slide distance in local X units. With 2.5 and a left slide, the incoming character starts at
    /// x = 2.5 and the outgoing one moves to -2.5; a right slide negates both.
    /// </summary>
    [SerializeField]
    private float m_slideCharactersHorizontalOffset = 2.5f;

    [SerializeField]
    private float m_slideCharactersDuration = 0.5f;

    [SerializeField]
    private Ease m_slideCharactersEase = Ease.Flash;
    /// <summary>
    /// The indexer throws for an ID that is not in the dictionary, such as NONE or a character
    /// skipped during init for having no menu character, and the call throws on null after
    /// ReleaseCharacterControllers.
    /// </summary>
    private ChapterHomeCharacterController GetCharacterController( App.DataTableBattleCharacter.ID _eBattleCharacterID )
    {
        return m_characterMetadataDictionary[ _eBattleCharacterID ].CharacterController;
    }
    public ChapterHomeCharacterController ActiveCharacterController
    {
        get { return GetCharacterController( ActiveCharacterID ); }
    }

    /// <summary>
    /// Switches the active character without animation. The outgoing character's rotation is read
    /// first and copied to the incoming one so the view angle is kept. The outgoing controller's
    /// showing flag is set from the Camp layout and the camp presence of the passed ID, the
    /// incoming one is shown, and DoSingleLayoutModeReset then resets the camera and character when
    /// in the Single layout.
    /// </summary>
    public void RequestSetActiveCharacterInstant( App.DataTableBattleCharacter.ID _eBattleCharacterID )
    {
        var eulerAngles = ActiveCharacterController.EulerAngles;
        ActiveCharacterController.IsInShowingPosition = ( ChapterHomeCharacterController.CharacterLayoutMode.Camp == m_eCharacterLayoutMode && m_characterMetadataDictionary[ _eBattleCharacterID ].IsPresentInCamp );
        ActiveCharacterID = _eBattleCharacterID;
        ActiveCharacterController.EulerAngles = eulerAngles;
        ActiveCharacterController.IsInShowingPosition = true;

        DoSingleLayoutModeReset();
    }

    private bool m_bIsSlidingCharacters = false;

    /// <summary>
    /// Rejects a request for the already active character with a log. The slide task is not
    /// awaited, so this returns immediately and the end of the slide is reported only through
    /// _onCompleteAction.
    /// </summary>
    public void StartCharacterSlideChange( App.DataTableBattleCharacter.ID _eShowCharacterID, bool _bSlideLeft, Action _onCompleteAction = null )
    {
        if( _eShowCharacterID == ActiveCharacterID )
        {
            Debug.LogError( string.Format( "_eShowCharacterID: {0} is the same as ActiveCharacterID!", _eShowCharacterID ) );
            return;
        }
        var slideCharactersUniTask = SlideCharacters( _eShowCharacterID, _bSlideLeft, _onCompleteAction );
    }
    /// <summary>
    /// Complete jumps the sequence to its end, so both characters snap to their target X positions.
    /// Clearing the flag marks the slide as interrupted.
    /// </summary>
    private void CancelSlideCharacters()
    {
        if( null != m_slideCharactersSequence )
        {
            m_slideCharactersSequence.Complete();
        }
        m_bIsSlidingCharacters = false;
    }

    private Sequence m_slideCharactersSequence = null;
    /// <summary>
    /// Places the incoming character beside the outgoing one, moves ActiveCharacterID to it before
    /// the animation starts, then tweens both along X in parallel. After the sequence finishes, the
    /// outgoing character is hidden and the callback runs only if the slide was not cancelled in
    /// the meantime.
    /// </summary>
    private async UniTask SlideCharacters( App.DataTableBattleCharacter.ID _eShowCharacterID, bool _bSlideLeft, Action _onCompleteAction )
    {
        var newCharacterController = GetCharacterController( _eShowCharacterID );
        if( null == newCharacterController ) return;

        m_bIsSlidingCharacters = true;

        var offset = m_slideCharactersHorizontalOffset;
        if( ! _bSlideLeft ) offset *= -1f;

        var currentCharacterController = ActiveCharacterController;

        var activeCharacterEulerAngles = currentCharacterController.EulerAngles;
        // The incoming character inherits the current rotation so both characters face the same
        // way during the slide.
        newCharacterController.EulerAngles = activeCharacterEulerAngles;
        newCharacterController.IsInShowingPosition = true;
        newCharacterController.RequestReset();
        // Offsets the incoming character to one side before it tweens to x = 0. For example, with
        // an offset of 2.5 and a left slide, it enters from x = 2.5 while the outgoing character
        // leaves toward x = -2.5.
        newCharacterController.transform.SetLocalPositionX( offset );

        // Set before the tween, so OnActiveCharacterChanged listeners and OnUpdate see the new
        // character for the whole slide.
        ActiveCharacterID = _eShowCharacterID;

        m_slideCharactersSequence = DOTween.Sequence();
        // Joined tweens run at the same time over m_slideCharactersDuration with one shared ease.
        await m_slideCharactersSequence
            .Join( currentCharacterController.transform.DOLocalMoveX(   -offset, m_slideCharactersDuration ) )
            .Join( newCharacterController.transform.DOLocalMoveX( 0f,           m_slideCharactersDuration ) )
            .SetEase( m_slideCharactersEase );

        if( m_bIsSlidingCharacters )
        {
            currentCharacterController.IsInShowingPosition = false;
            if( null != _onCompleteAction ) _onCompleteAction();
            m_bIsSlidingCharacters = false;
        }
    }

    /// <summary>
    /// Null before init finishes its allocation and again after ReleaseCharacterControllers;
    /// OnUpdate checks this before updating the active character.
    /// </summary>
    private bool AreCharactersControllersCreated { get { return null != m_characterMetadataDictionary; } }

    /// <summary>
    /// Frees everything tied to the characters. It can run from DoAdvanceChapter's callback,
    /// OnBeforeRegressChapterSceneChange and DoDispose, so each block null-checks and then nulls
    /// its field, and a later call does nothing. Clearing the event's listeners and the slide
    /// sequence stops them from referencing disposed controllers.
    /// </summary>
    private void ReleaseCharacterControllers()
    {
        m_singleModeCharacterHolder = null;

        // Empties and drops the serialized camp holder references along with the single holder.
        if ( null != m_campModeCharacterHolderArray )
        {
            for( var nIdx = 0; nIdx < m_campModeCharacterHolderArray.Length; ++nIdx ) m_campModeCharacterHolderArray[ nIdx ] = null;
            m_campModeCharacterHolderArray = null;
        }

        if( null != m_battleCharacterIDList )
        {
            m_battleCharacterIDList.Clear();
            m_battleCharacterIDList = null;
        }

        if( null != m_characterMetadataDictionary )
        {
            foreach( var kv in m_characterMetadataDictionary )
            {
                if( null != kv.Value ) kv.Value.Dispose();
            }
            m_characterMetadataDictionary.Clear();
            m_characterMetadataDictionary = null;
        }

        if( null != m_onActiveCharacterChanged )
        {
            m_onActiveCharacterChanged.RemoveAllListeners();
            m_onActiveCharacterChanged = null;
        }

        // Kill stops the slide sequence without completing it, so its completion does not move
        // disposed characters.
        if( null != m_slideCharactersSequence )
        {
            m_slideCharactersSequence.Kill();
            m_slideCharactersSequence = null;
        }

        if( null != m_battleCharacterTypeIDDictionary )
        {
            m_battleCharacterTypeIDDictionary.Clear();
            m_battleCharacterTypeIDDictionary = null;
        }
    }

    /// <summary>
    /// Loads the 3D camp map; ApplyIs3DBGMode toggles its scene on only in the Camp layout.
    /// </summary>
    [SerializeField]
    private ChapterHomeSubSceneManager m_subSceneManager = null;

    public bool IsLoadingMap        { get { return m_subSceneManager.IsLoadingMap; } }
    public bool IsMapReadyToActivate{ get { return m_subSceneManager.IsMapReadyToActivate; } }

    public void RequestLoadSelectedCampMapIDIfNotActive()
    {
        m_subSceneManager.RequestLoadSelectedCampMapIDIfNotActive();
    }

    [SerializeField]
    UXH2DBGController       m_2DBGController        = null;
    public UXH2DBGController UXH2DBGController      { get { return m_2DBGController; } }

    [SerializeField]
    private AssetReference m_talkEventChapter = null;

    /// <summary>
    /// GameManager builds the mission scene-progress sequence; DoAdvanceChapter later requires a
    /// sequence to exist before advancing.
    /// </summary>
    public void LockLoadMissionSequence( App.DataTableMission.ID _eMissionID, App.DataTableDifficulty.ID _eDifficultyID )
    {
        CartridgeBase< GameManager >.Instance.CreateMissionSceneProgressSequence( _eMissionID, _eDifficultyID );
    }
    /// <summary>
    /// Queues every talk event in the given order, followed by a return to this scene with the
    /// given entry state. For example, two IDs produce [talk A, talk B,
    /// ChapterHome(_eReentryState)].
    /// </summary>
    public void LockLoadIndependentTalkEventSequence( ChapterHome.EntryStateId _eReentryState, params App.DataTableTalkEvent.ID[] _eTalkEventIDs )
    {
        var progressDataList = new List< SceneProgressDatum >( _eTalkEventIDs.Length );

        foreach( var talkEventID in _eTalkEventIDs ) progressDataList.Add( new TalkEventSceneProgressDatum( talkEventID ) );
        progressDataList.Add( new ChapterHomeSceneProgressDatum( _eReentryState ) );

        // ToArray copies the entries, so clearing the list afterwards does not affect the queued
        // sequence.
        CartridgeBase< GameManager >.Instance.CreateSceneProgressSequence( progressDataList.ToArray() );

        progressDataList.Clear();
    }
    /// <summary>
    /// Queues the staff roll and then a return with ReturnFromOptionsStaffRoll, which init uses to
    /// reopen the options panel with the staff roll item selected.
    /// </summary>
    public void LockLoadOptionsStaffRollSequence()
    {
        var progressDataList = new List< SceneProgressDatum >( 2 );

        progressDataList.Add( new StaffRollSceneProgressDatum( CartridgeBase< PlatformSpecificGF >.Instance.GenericManager.BuildStaffRollID ) );
        progressDataList.Add( new ChapterHomeSceneProgressDatum( EntryStateId.ReturnFromOptionsStaffRoll ) );

        CartridgeBase< GameManager >.Instance.CreateSceneProgressSequence( progressDataList.ToArray() );

        progressDataList.Clear();
    }

    /// <summary>
    /// A next chapter exists only while GameManager holds a scene-progress sequence, such as one
    /// created by the LockLoad methods.
    /// </summary>
    protected override bool HasNextChapter { get{ return CartridgeBase< GameManager >.Instance.IsInSceneProgressSequence; } }
    /// <summary>
    /// Needs one of the LockLoad methods to have run first; otherwise it logs and stays in this
    /// scene.
    /// </summary>
    protected override void DoAdvanceChapter()
    {
        var gameManager = CartridgeBase< App.Core.GameManager >.Instance;

        if( ! gameManager.IsInSceneProgressSequence )
        {
            Debug.LogError( "SceneProgressSequence not created prior to DoAdvanceChapter!" );
            return;
        }

        gameManager.AdvanceSceneProgress( delegate()
        {
            DoOnSceneChangeGeneric();

            // Free the character controllers here so their memory is released before the next scene loads.
            ReleaseCharacterControllers();
        });
    }

    /// <summary>
    /// Releases the characters and clears the game intent before the scene-change base logic
    /// proceeds backward.
    /// </summary>
    protected override void OnBeforeRegressChapterSceneChange()
    {
        base.OnBeforeRegressChapterSceneChange();

        ReleaseCharacterControllers();

        CartridgeBase< PlatformSpecificGF >.Instance.GenericManager.ClearGameIntent();
    }

    #endregion

    #region SubPanelAccess

    /// <summary>
    /// Setting a mission also asks the preview panel to start loading its image early, but only
    /// once that panel exists and has been created.
    /// </summary>
    private App.DataTableMission.ID m_eFocalMissionID = App.DataTableMission.ID.NONE;
    public App.DataTableMission.ID FocalMissionID
    {
        get { return m_eFocalMissionID; }
        set
        {
            m_eFocalMissionID = value;

            if( null != MissionPreviewPanel && MissionPreviewPanel.IsCreated ) MissionPreviewPanel.RequestRefreshForMissionImageEarly( value );
        }
    }
    public void ClearFocalMissionID() { m_eFocalMissionID = App.DataTableMission.ID.NONE; }
    public bool HasValidFocalMissionID { get { return App.DataTableMission.ID.NONE != m_eFocalMissionID; } }

    /// <summary>
    /// Each sub-panel accessor indexes the base panel list with a SubPanel constant.
    /// </summary>
    public UXHMissionSelectPanel MissionSelectPanel                 { get { return GetTypedSubPanel<UXHMissionSelectPanel>        ( (int)ChapterHome.SubPanel.MissionSelect   ); } }
    public void RequestRebuildMissionSelectPanelContentTypeRowData()
    {
        var missionSelectPanel = MissionSelectPanel;

        if( null == missionSelectPanel ) return;
        if( ! missionSelectPanel.IsCreated ) return;

        missionSelectPanel.RequestRebuildContentTypeRowData();
    }

    public UXHWorldMapBackgroundPanel WorldMapBackgroundPanel       { get { return GetTypedSubPanel<UXHWorldMapBackgroundPanel>   ( (int)ChapterHome.SubPanel.MapBackground   ); } }
    /// <summary>
    /// Hiding the map background also resets its selection, so the next time it is shown it starts
    /// with nothing selected.
    /// </summary>
    public void RequestShowMapBackgroundPanel( bool _bShow )
    {
        BackgroundShowPanel( (int)ChapterHome.SubPanel.MapBackground, _bShow, false );
        if( ! _bShow ) WorldMapBackgroundPanel.ResetSelectionState();
    }

    public async UniTask LoadWorldMapBackgroundPanelTask() { await LoadPanelTask( (int)ChapterHome.SubPanel.MapBackground ); }

    public UXHEquipmentTopPanel EquipmentTopPanel                   { get { return GetTypedSubPanel<UXHEquipmentTopPanel>         ( (int)ChapterHome.SubPanel.EquipmentTop    ); } }

    public UXHMissionPreviewPanel MissionPreviewPanel               { get { return GetTypedSubPanel<UXHMissionPreviewPanel>       ( (int)ChapterHome.SubPanel.MissionPreview  ); } }

    public UXHSkillBoardListPanel SkillBoardListPanel               { get { return GetTypedSubPanel<UXHSkillBoardListPanel>       ( (int)ChapterHome.SubPanel.SkillBoard      ); } }

    public UXHOptionsTopPanel OptionsTopPanel                       { get { return GetTypedSubPanel<UXHOptionsTopPanel>           ( (int)ChapterHome.SubPanel.OptionsTop      ); } }

    private UXScreenTitlePanel ScreenTitlePanel                     { get { return GetTypedSubPanel<UXScreenTitlePanel>           ( (int)ChapterHome.SubPanel.ScreenTitle     ); } }
    public async UniTask LoadScreenTitlePanelTask()                 { await LoadPanelTask( (int)ChapterHome.SubPanel.ScreenTitle ); }

    private App.DataTableScreenTitle.ID GetSubPanelScreenTitleID( int _nPanelIdx )
    {
        // Cannot use SubPanels directly in ChangeActivePanel, because the change is deferred via a callback, and because m_subPanels is an array, we must track the index to preserve the reference value.
        if( -1 == _nPanelIdx ) return App.DataTableScreenTitle.ID.NONE;

        return m_subPanels[ _nPanelIdx ].ExternalScreenTitleID;
    }

    /// <summary>
    /// First half of a two-step panel change: the new index is stored and only acted on by
    /// RequestExecuteDeferredChangePanel. If the current and next panels have different screen
    /// titles and the title is showing, the title is hidden now so it can animate out. For example,
    /// going from a titled panel to one with NONE hides the title, while two panels with the same
    /// title keep it on screen.
    /// </summary>
    public void RequestChangeActivePanelDeferred( int _nNextPanelIdx )
    {
        // -1 is the "no panel" sentinel and cannot be a change target.
        if( -1 == _nNextPanelIdx )
        {
            Debug.LogError( string.Format( "Unsupported _nNextPanelIdx: {0}!", _nNextPanelIdx ) );
            return;
        }

        {
            var eCurrentPanelScreenTitleID  = GetSubPanelScreenTitleID( ActivePanel );
            var eNextPanelScreenTitleID     = GetSubPanelScreenTitleID( _nNextPanelIdx );
            if( eCurrentPanelScreenTitleID != eNextPanelScreenTitleID && ScreenTitlePanel.IsActive )
            {
                BackgroundShowPanel( (int)ChapterHome.SubPanel.ScreenTitle, false );
            }
        }

        m_nDeferredChangePanelIndex = _nNextPanelIdx;
    }
    /// <summary>
    /// Requires RequestChangeActivePanelDeferred to have stored an index. The change runs
    /// asynchronously through the cancellable task created in init.
    /// </summary>
    public void RequestExecuteDeferredChangePanel()
    {
        if( -1 == m_nDeferredChangePanelIndex )
        {
            Debug.LogError( string.Format( "Improper m_nDeferredChangePanelIndex: {0}!", m_nDeferredChangePanelIndex ) );
            return;
        }
        m_changeActivePanelDeferredCancellableTask.RestartExec();
    }

    /// <summary>
    /// -1 means no deferred change is pending; DoExecuteDeferredChangePanel resets it after
    /// switching.
    /// </summary>
    int m_nDeferredChangePanelIndex = -1;
    CancellableTask m_changeActivePanelDeferredCancellableTask = null;
    /// <summary>
    /// Waits for the title panel to stop animating, for example while the hide started by
    /// RequestChangeActivePanelDeferred plays out. It then shows the next panel's title if the
    /// panel has one and the title is hidden, switches panels and clears the pending index. If the
    /// token is cancelled during the wait, WaitUntil throws and the index stays pending.
    /// </summary>
    async UniTask DoExecuteDeferredChangePanel( CancellationToken _cancellationToken )
    {
        var screenTitlePanel = ScreenTitlePanel;
        await UniTask.WaitUntil( () => ! screenTitlePanel.IsAnimating, PlayerLoopTiming.Update, _cancellationToken );
        {
            var eNextPanelScreenTItleID = GetSubPanelScreenTitleID( m_nDeferredChangePanelIndex );
            if( App.DataTableScreenTitle.ID.NONE != eNextPanelScreenTItleID && ! screenTitlePanel.IsActive )
            {
                screenTitlePanel.SetScreenTitleID( eNextPanelScreenTItleID );
                BackgroundShowPanel( (int)ChapterHome.SubPanel.ScreenTitle, true );
            }
        }
        RequestChangeActivePanel( m_nDeferredChangePanelIndex );
        m_nDeferredChangePanelIndex = -1;
    }

    /// <summary>
    /// Applies the font override to the pane before reparenting it under CommonPanelHanger.
    /// SetParent with true keeps its world position, and the pane is then hidden instantly until a
    /// panel shows it.
    /// </summary>
    private void AttachLockRectPane( UXLockRectPane _lockPaneRect )
    {
        if( null == _lockPaneRect ) { Debug.LogError( "_lockPaneRect is required!" ); return; }

        var paneTransform = _lockPaneRect.transform;
        CartridgeBase< App.Core.PersistentUIControllerGF >.Instance.FontLanguageController.RequestApplyFontOverrideToHierarchySection( paneTransform, false, false );

        paneTransform.SetParent( CommonPanelHanger, true );

        _lockPaneRect.IsShowingInstant = false;
    }

    private UXHEquipmentWeaponDetailPane        m_weaponDetailPane;
    public UXHEquipmentWeaponDetailPane WeaponDetailPane        { get { return m_weaponDetailPane; } }
    public bool IsWeaponDetailPaneAttached                      { get { return null != m_weaponDetailPane; } }
    /// <summary>
    /// Accepts only one pane: a null argument or a second attach is logged and ignored, so the
    /// first pane stays until DoDispose clears it.
    /// </summary>
    public void RequestAttachWeaponDetailPane( UXHEquipmentWeaponDetailPane _weaponDetailPane )
    {
        if( null == _weaponDetailPane ) { Debug.LogError( "_weaponDetailPane is required!" ); return; }
        if( null != m_weaponDetailPane ) { Debug.LogError( "Already has m_weaponDetailPane!" ); return; }

        m_weaponDetailPane = _weaponDetailPane;
        AttachLockRectPane( m_weaponDetailPane );
    }

    private UXHGoldPane                         m_goldPane;
    public UXHGoldPane GoldPane                                 { get { return m_goldPane; } }
    public bool IsGoldPaneAttached                              { get { return null != m_goldPane; } }
    /// <summary>
    /// Same single-attach rule as the weapon detail pane.
    /// </summary>
    public void RequestAttachGoldPane( UXHGoldPane _goldPane )
    {
        if( null == _goldPane ) { Debug.LogError( "_goldPane is required!" ); return; }
        if( null != m_goldPane ) { Debug.LogError( "Already has m_goldPane!" ); return; }

        m_goldPane = _goldPane;
        AttachLockRectPane( m_goldPane );
    }

    private UXHWeaponStrengthenPopUpPanel m_weaponStrengthenPopUpPanel = null;
    public UXHWeaponStrengthenPopUpPanel WeaponStrengthenPopUpPanel
    {
        get { return m_weaponStrengthenPopUpPanel; }
        // Rejects null, so once assigned the popup reference stays until DoDispose clears the
        // field directly.
        set
        {
            if( null == value ) { Debug.LogError( "WeaponStrengthenPopUpPanel should not be set null externally!" ); return; }
            m_weaponStrengthenPopUpPanel = value;
        }
    }

    /// <summary>
    /// Refreshes buddy item widgets only when the mission preview panel exists and is created;
    /// otherwise it does nothing.
    /// </summary>
    public void RequestRefreshBuddyItemLoadoutScenewide()
    {
        var missionPreviewPanel = GetTypedSubPanel<UXHMissionPreviewPanel>( (int)ChapterHome.SubPanel.MissionPreview );
        if( null == missionPreviewPanel ) return;
        if( ! missionPreviewPanel.IsCreated ) return;

        missionPreviewPanel.RefreshBuddyItemWidgetContent();
    }

    #endregion

    #region SpeechSystem

    protected override bool UseSpeechSystem { get { return true; } }

        // This dictionary is "paper" storage - no AssetReference loads/holds occur, and no state is mutated as a result of this call.
    private static Dictionary< App.DataTableBattleCharacter.ID, List< App.DataTableVoicedStatement.ID > > CreateBattleCharacterStatementDict( List<App.DataTableBattleCharacter.ID> _battleCharacterIDList, Func< App.DataTableVoicedStatement.DataPack, bool > _isMatchFunc )
    {
        // Builds one statement list per character, filtering the group statements by speaker equal
        // to that character and by _isMatchFunc. Null inputs are logged and return null. A
        // duplicate ID in the input list would make Dictionary.Add throw.
        if( null == _battleCharacterIDList ) { Debug.LogError( "_battleCharacterIDList is required!" ); return null; }
        if( null == _isMatchFunc          ) { Debug.LogError( "_isMatchFunc is required!"          ); return null; }

        var statementDict = new Dictionary< App.DataTableBattleCharacter.ID, List< App.DataTableVoicedStatement.ID > >( _battleCharacterIDList.Count );

        foreach( var eLoopBattleCharacterID in _battleCharacterIDList )
        {
            var statementList = DataTableExtensions.GenerateBattleCharacterGroupVoicedStatementList
            (
                eSpeakerBattleCharacterID => eLoopBattleCharacterID == eSpeakerBattleCharacterID,
                statementDatum => _isMatchFunc( statementDatum )
            );
            statementDict.Add( eLoopBattleCharacterID, statementList );
        }

        return statementDict;
    }
    /// <summary>
    /// Uses the sorted character list from init; before init that list is null, so the static
    /// overload logs and returns null.
    /// </summary>
    public Dictionary< App.DataTableBattleCharacter.ID, List< App.DataTableVoicedStatement.ID > > CreateBattleCharacterStatementDict( Func< App.DataTableVoicedStatement.DataPack, bool > _isMatchFunc )
    {
        return CreateBattleCharacterStatementDict( m_battleCharacterIDList, _isMatchFunc );
    }

    /// <summary>
    /// Only characters flagged as present in camp are accepted as speakers.
    /// </summary>
    public List< App.DataTableVoicedStatement.ID > CreateActiveCampCharactersStatementList( Func< App.DataTableVoicedStatement.DataPack, bool > _statementPassFunc )
    {
        return DataTableExtensions.GenerateBattleCharacterGroupVoicedStatementList(
            eSpeakerBattleCharacterID => m_characterMetadataDictionary[ eSpeakerBattleCharacterID ].IsPresentInCamp,
            _statementPassFunc
        );
    }

    /// <summary>
    /// Clears each inner list as well as the dictionary, so anyone still holding one of those lists
    /// sees it empty. Null is ignored.
    /// </summary>
    public static void ClearBattleCharacterStatementDict( Dictionary< App.DataTableBattleCharacter.ID, List< App.DataTableVoicedStatement.ID > > _dict )
    {
        if( null != _dict )
        {
            foreach( var kv in _dict )
            {
                if( null != kv.Value ) kv.Value.Clear();
            }
            _dict.Clear();
        }
    }

    /// <summary>
    /// Resolves the speaker in two table steps: displaySpeakerID gives a displayed-speaker row, and
    /// that row's menuCharacterID is matched against each controller's loaded menu character. The
    /// loop does not break, so if several controllers match, the last one in sorted order wins. No
    /// match is logged and returns null; a match that is not in its showing position returns null
    /// silently, so hidden characters do not speak.
    /// </summary>
    protected override MenuSceneCharacterController GetStatementSpeakerCharacterController( ref App.DataTableVoicedStatement.DataPack _statementDatum )
    {
        var eDisplayedSpeakerID = EnumUtils.IntCast< App.DataTableDisplayedSpeaker.ID >( _statementDatum.displaySpeakerID );
        var eMenuCharacterID    = EnumUtils.IntCast< App.DataTableMenuCharacter.ID >( m_displayedSpeakerTable.Data( eDisplayedSpeakerID ).menuCharacterID );

        ChapterHomeCharacterController foundCharacterController = null;

        foreach( var eBattleCharacterID in m_battleCharacterIDList )
        {
            if( eMenuCharacterID == m_characterMetadataDictionary[ eBattleCharacterID ].CharacterController.LoadedMenuCharacterID )
            {
                foundCharacterController = m_characterMetadataDictionary[ eBattleCharacterID ].CharacterController;
            }
        }

        if( null == foundCharacterController )
        {
            Debug.LogError( string.Format( "No usable CharacterController for _statementDatum: {0} (eMenuCharacterID: {1})!", _statementDatum.ToString(), eMenuCharacterID ) );
            return null;
        }

        if( ! foundCharacterController.IsInShowingPosition ) return null;

        return foundCharacterController;
    }

    /// <summary>
    /// A NONE active character returns null without a log, and an ID missing from the dictionary is
    /// logged and returns null; both callers treat null as "nothing to play".
    /// </summary>
    private List< App.DataTableVoicedStatement.ID > FindActiveCharacterStatementList( Dictionary< App.DataTableBattleCharacter.ID, List< App.DataTableVoicedStatement.ID > > _sourceDict )
    {
        var eActiveCharacterID = ActiveCharacterID;
        if( App.DataTableBattleCharacter.ID.NONE == eActiveCharacterID ) return null;

        if( ! _sourceDict.ContainsKey( ActiveCharacterID ) )
        {
            Debug.LogError( string.Format( "Unsupported eActiveCharacterID: {0}!", eActiveCharacterID ) );
            return null;
        }
        return _sourceDict[ ActiveCharacterID ];
    }

    public App.DataTableVoicedStatement.ID SelectRandomVoicedStatementForActiveCharacter( Dictionary< App.DataTableBattleCharacter.ID, List< App.DataTableVoicedStatement.ID > > _sourceDict )
    {
        var statementList = FindActiveCharacterStatementList( _sourceDict );
        if( null == statementList ) return App.DataTableVoicedStatement.ID.NONE;
 
        return SelectRandomVoicedStatement( statementList );
    }
    public void RequestRandomVoicedStatementForActiveCharacter( Dictionary< App.DataTableBattleCharacter.ID, List< App.DataTableVoicedStatement.ID > > _sourceDict, bool _bIgnoreTemporaryMute = false, bool _bPlayAnimation = true )
    {
        var statementList = FindActiveCharacterStatementList( _sourceDict );
        if( null == statementList ) return;
 
        RequestRandomVoicedStatement( statementList, _bIgnoreTemporaryMute, _bPlayAnimation );
    }

    public bool IsInCampTop { get { return ChapterHome.SubPanel.CampTop == ActivePanel; } }
    public UXHCampTopPanel CampTopPanel { get { return GetTypedSubPanel< UXHCampTopPanel >( (int)ChapterHome.SubPanel.CampTop ); } }

    /// <summary>
    /// On the camp top, every speaker's act and expression are reset after a statement; elsewhere
    /// only characters that are not in their showing position are reset.
    /// </summary>
    protected override bool ShouldResetActAndExpressionOnCompleteStatement( MenuSceneCharacterController _characterController )
    {
        if( IsInCampTop ) return true;

        return ! ( ( _characterController as ChapterHomeCharacterController ).IsInShowingPosition );
    }

    #endregion

    protected override bool ShouldLocalizeSlavePanelFonts { get { return true; } }

    #region Monobehaviour messages

    /// <summary>
    /// Button that resets the Single-layout view in OnUpdate.
    /// </summary>
    private const Rensaren.GameFrame.Cartridge.GFCInput.ButtonType c_eResetViewButtonType = (Rensaren.GameFrame.Cartridge.GFCInput.ButtonType)33554441;

    /// <summary>
    /// Does nothing outside the Single layout. The camera is always reset; the character reset is
    /// skipped during a slide, because SlideCharacters has already reset the incoming controller
    /// and the active ID points at it.
    /// </summary>
    private void DoSingleLayoutModeReset()
    {
        if( ChapterHomeCharacterController.CharacterLayoutMode.Single != m_eCharacterLayoutMode ) return;

        m_cameraController.RequestReset();

        if( m_bIsSlidingCharacters ) return;
        ActiveCharacterController.RequestReset();        
    }

    /// <summary>
    /// Only the active character receives DeltaUpdate; the other characters are not ticked here.
    /// The AreCharactersControllersCreated check stops a call before init or after release.
    /// </summary>
    protected override void OnUpdate( float _fDeltaTime )
    {
        base.OnUpdate( _fDeltaTime );

        if( ChapterHomeCharacterController.CharacterLayoutMode.Single == m_eCharacterLayoutMode )
        {
            if( Input.ButtonDown( c_eResetViewButtonType ) ) DoSingleLayoutModeReset();
        }

        m_cameraController.DeltaUpdate( _fDeltaTime );
        if( AreCharactersControllersCreated ) ActiveCharacterController.DeltaUpdate( _fDeltaTime );
    }
    #endregion

    #region SubPanel overrides
    /// <summary>
    /// Integer constants rather than an enum so they can index the sub-panel array and compare
    /// directly with ActivePanel. Count is 17, matching indices 0 to 16, and Undefined equals the
    /// -1 sentinel used by the deferred panel change.
    /// </summary>
    public static class SubPanel
    {
        public const int CampTop                    = 0;
        public const int MapBackground              = 1;
        public const int MissionSelect              = 2;
        public const int EquipmentTop               = 3;
        public const int Album                      = 4;
        public const int MissionPreview             = 5;
        public const int BuddyItemSelect            = 6;
        public const int ScreenTitle                = 7;
        public const int SkillBoard                 = 8;
        public const int CharacterViewer            = 9;
        public const int WeaponEquip                = 10;
        public const int ClothesEquip               = 11;
        public const int WeaponStrengthen           = 12;
        public const int OptionsTop                 = 13;
        public const int OptionsLicense             = 14;
        public const int OptionsMonotype            = 15;
        public const int Tutorial                   = 16;
        
        public const int Count                      = 17;
        public const int Undefined                  = -1;
    }
    /// <summary>
    /// Tells the base class how many sub-panels to manage.
    /// </summary>
    public override int SubPanelCount               { get { return (int)SubPanel.Count; } }

    public void RequestChangeActivePanel( int _nSubPanel )
    {
        ChangeActivePanel( _nSubPanel, null, true, false );
    }

    /// <summary>
    /// The order matters: the data tables must be ready before any conversion dictionary is built,
    /// and save data must be loaded before camp presence is computed. Characters must exist before
    /// the layout is applied, and the panels must be set up before the entry state opens one of
    /// them.
    /// </summary>
    protected override async UniTask DoAdditionalAsyncInit( CancellationToken _cancellationToken )
    {
        await base.DoAdditionalAsyncInit( _cancellationToken );

        // Clear dialogs survive only a return from a cleared mission; any other entry discards
        // leftover flags.
        if( EntryStateId.ReturnFromMissionClear != ChapterHome.EntryState )
        {
            ChapterHome.ShowNormalGameClearDialogs = false;
            ChapterHome.ShowHardGameClearDialogs   = false;
        }

        m_subSceneManager.Create();

        m_canvasScaler = GetComponent< CanvasScaler >();

        m_characterHolderController.Create();

        m_cameraController.Create( this );
        // The original clip planes are saved and both planes collapsed to the same tiny distance,
        // so the camera draws effectively nothing while characters load. The planes are restored
        // just before the layout is applied.
        Vector2 originalClipPlane = new Vector2( m_cameraController.Camera.nearClipPlane, m_cameraController.Camera.farClipPlane );
        m_cameraController.Camera.nearClipPlane = m_cameraController.Camera.farClipPlane = 0.0000001f;

        m_lightingController.Create();

        m_volumeController.Create();

        // Waits for the DataTable singleton to exist and then for it to report ready; the same
        // two-step wait is used for SaveDataOrganizer below.
        await UniTask.WaitUntil( () => App.Core.DataTable.isInstancing );

        var dataTable = CartridgeBase< App.Core.DataTable >.Instance;

        await UniTask.WaitUntil( () => dataTable.IsReady() );

        m_battleCharacterTable      = dataTable.GetTable< App.DataTableBattleCharacter >();
        m_displayedSpeakerTable     = dataTable.GetTable< App.DataTableDisplayedSpeaker >();

        m_buddyTypeIDDictionary     = DataTableExtensions.CreateBuddyTypeIDDictionary();
        // Inverts the type-to-ID dictionary. If two types mapped to one ID, the later entry would
        // overwrite the earlier one here.
        m_buddyIDTypeDictionary     = new Dictionary< App.DataTableBuddy.ID, App.BuddyType >( m_buddyTypeIDDictionary.Count );
        foreach( var kv in m_buddyTypeIDDictionary )
        {
            m_buddyIDTypeDictionary[ kv.Value ] = kv.Key;
        }

        m_battleCharacterTypeIDDictionary = DataTableExtensions.CreateBattleCharacterTypeIDDictionary();

        await UniTask.WaitUntil( () => App.Core.SaveDataOrganizer.isInstancing );
        await UniTask.WaitUntil( () => App.Core.SaveDataOrganizer.Instance.IsReady() );
        // Slot data must be loaded because missionProgress decides each buddy character's camp
        // presence below.
        await UniTask.WaitUntil( () => App.Core.SaveDataOrganizer.Instance.IsSlotDataLoaded );

        var missionProgress = CartridgeBase< App.Core.SaveDataOrganizer >.Instance.saveData.missionProgress;

        var menuCharacterTable = dataTable.GetTable< App.DataTableMenuCharacter >();

        #region Size m_battleCharacterIDListOrdered lists.
        var nCharacterCount = App.Constants.BattleCharacterCount;

        m_battleCharacterIDList     = new List< App.DataTableBattleCharacter.ID >( nCharacterCount );
        m_characterMetadataDictionary = new Dictionary< App.DataTableBattleCharacter.ID, CharacterMetadata >( nCharacterCount );
        #endregion

        var cameraTransform = m_cameraController.Camera.transform;

        // Enumerates every enum value except NONE. A row whose menuCharacterID is NONE is logged
        // and left out of both the list and the dictionary, so that character never gets a
        // controller.
        foreach( var eLoopBattleCharacterID in EnumUtils.GetValues< App.DataTableBattleCharacter.ID >() )
        {
            if( App.DataTableBattleCharacter.ID.NONE == eLoopBattleCharacterID ) continue;

            var battleCharacterDatum    = m_battleCharacterTable.Data( eLoopBattleCharacterID );
            var eMenuCharacterID        = (App.DataTableMenuCharacter.ID)battleCharacterDatum.menuCharacterID;
            if( App.DataTableMenuCharacter.ID.NONE == eMenuCharacterID )
            {
                Debug.LogError( string.Format( "eBattleCharacterID: {0} has NONE menuCharacterID!", eLoopBattleCharacterID ) ); continue;
            }
            m_battleCharacterIDList.Add( eLoopBattleCharacterID );

            var characterController = MenuSceneCharacterController.FactoryCreate< ChapterHomeCharacterController >( m_singleModeCharacterHolder );
                // Each controller starts under the Single-mode holder and receives the camp holder
                // whose array slot equals the row's index field.
                characterController.ChapterHomeInit( this, m_singleModeCharacterHolder, m_campModeCharacterHolderArray[ battleCharacterDatum.index ] );

            var eBuddyID = DataTableExtensions.CalcBattleCharacterBuddyID( eLoopBattleCharacterID );
            bool bIsPresentInCamp;

            // A character with no buddy ID is always in camp; a buddy character is in camp only
            // when CalcBuddyReadyPreMission reports it ready.
            if( App.DataTableBuddy.ID.NONE == eBuddyID ) bIsPresentInCamp = true;
            else                                           bIsPresentInCamp = missionProgress.CalcBuddyReadyPreMission( eBuddyID );

            m_characterMetadataDictionary[ eLoopBattleCharacterID ] = new CharacterMetadata( characterController, bIsPresentInCamp );

            // Characters are loaded one at a time: each waits for creation and its model load
            // before the next is created.
            await UniTask.WaitUntil( () => characterController.IsCreated );
            await characterController.RequestLoadCharacter( eMenuCharacterID, _cancellationToken );
            characterController.SetAimTarget( cameraTransform );
        }

        // Sorts ascending by table index by subtracting indices; for example, indices 3 and 1 give
        // 2, so the second character sorts first.
        m_battleCharacterIDList.Sort( delegate( App.DataTableBattleCharacter.ID eX, App.DataTableBattleCharacter.ID eY )
        {
            return m_battleCharacterTable.Data( eX ).index - m_battleCharacterTable.Data( eY ).index;
        });

        // The lowest-index character becomes active, and every other character is moved out of its
        // showing position.
        ActiveCharacterID = m_battleCharacterIDList[ 0 ];
        for( int nIdx = 1; nIdx < m_battleCharacterIDList.Count; ++nIdx ) GetCharacterController( m_battleCharacterIDList[ nIdx ] ).IsInShowingPosition = false;

        m_2DBGController.Create();

        await UniTask.WaitUntil( () => m_cameraController.IsCreated );

        await PersistentUIControllerGF.AwaitPreLoadAll( _cancellationToken );
        await LoadScreenTitlePanelTask();

        // Created before the panels are set up, so deferred panel changes can run once panels
        // exist.
        m_changeActivePanelDeferredCancellableTask = new CancellableTask( DoExecuteDeferredChangePanel );

        await SetupPanelProperties();

        await UniTask.WaitUntil( () => m_subSceneManager.IsCreated );

        // Chooses the layout for each entry state. The return states open their panel immediately
        // and adopt that panel's layout. Default, mission failure and mission clear use Camp and
        // leave the camp top to SetInitialPanelActive; mission clear also flushes the loaded slot
        // data.
        switch( ChapterHome.EntryState )
        {
        case EntryStateId.Default:
        case EntryStateId.ReturnFromMissionFailure:
            m_eCharacterLayoutMode = ChapterHomeCharacterController.CharacterLayoutMode.Camp;
            break;
        case EntryStateId.ReturnFromMissionClear:
            CartridgeBase< SaveDataOrganizer >.Instance.RequestFlushLoadedSlotData();
            m_eCharacterLayoutMode = ChapterHomeCharacterController.CharacterLayoutMode.Camp;
            break;
        case EntryStateId.ReturnFromAlbumTalkEvent:
            // Preselects the talk event that just played so the album opens on it.
            UXHAlbumPanel uxhAlbumPanel = (UXHAlbumPanel)base.m_subPanels[ (int)ChapterHome.SubPanel.Album ];
            App.DataTableTalkEvent.ID eTalkEventID = CartridgeBase< GameManager >.Instance.TalkEvent.PlayID;
            uxhAlbumPanel.RequestSelectTalkEventOnNextActive( eTalkEventID );
            this.ChangeActivePanelInstantOnEnter( (int)ChapterHome.SubPanel.Album );
            m_eCharacterLayoutMode = UXHAlbumPanel.CharacterLayoutMode;
            break;
        case EntryStateId.ReturnFromSkillBoardTalkEvent:
            this.ChangeActivePanelInstantOnEnter( (int)ChapterHome.SubPanel.SkillBoard );
            m_eCharacterLayoutMode = UXHSkillBoardListPanel.CharacterLayoutMode;
            break;
        case EntryStateId.ReturnFromOptionsStaffRoll:
            OptionsTopPanel.RequestSelectListItemOnNextActive( UXHOptionsTopPanel.ListItem.StaffRoll );
            this.ChangeActivePanelInstantOnEnter( (int)ChapterHome.SubPanel.OptionsTop );
            m_eCharacterLayoutMode = UXHOptionsTopPanel.CharacterLayoutMode;
            break;
        case EntryStateId.StartFromActivityGameIntent:
            // A game intent from the platform opens mission select focused on the last played main
            // mission.
            var eActivityNextMissionID = missionProgress.LastPlayedMainMissionID;
            FocalMissionID = eActivityNextMissionID;
            this.ChangeActivePanelInstantOnEnter( (int)ChapterHome.SubPanel.MissionSelect );
            m_eCharacterLayoutMode = UXHMissionSelectPanel.CharacterLayoutMode;
            break;
        default: break;
        }

        m_cameraController.Camera.nearClipPlane = originalClipPlane.x;
        m_cameraController.Camera.farClipPlane  = originalClipPlane.y;

        // Applied directly because the field already holds the mode, and
        // RequestChangeCharacterLayoutMode would skip it. ApplyIs3DBGMode is also called directly
        // because the Is3DBGMode setter ignores unchanged values; for example, a non-Camp layout
        // leaves the flag false, so the setter would push nothing.
        ApplyCharacterLayoutMode( m_eCharacterLayoutMode );
        ApplyIs3DBGMode();

        CartridgeBase< PlatformSpecificGF >.Instance.GenericManager.RequestStartPlayGoSecondaryChunkInstallCheck();
        // Any sequence still pending on arrival is logged and broken, so HasNextChapter does not
        // report a stale chapter.
        if( CartridgeBase< GameManager >.Instance.IsInSceneProgressSequence )
        {
            Debug.LogWarning( "Entered ChapterHome while IsInSceneProgressSequence!" );
            CartridgeBase< GameManager >.Instance.BreakSceneProgressSequence();
        }
    }
    #endregion
 
    #region SubPanel overrides
    /// <summary>
    /// Same title handling as the deferred path, but the title is shown instantly because panel
    /// animations are being skipped.
    /// </summary>
    protected override void OnChangeActivePanelForceSkipAnims( int _nNextPanelIdx )
    {
        base.OnChangeActivePanelForceSkipAnims( _nNextPanelIdx );

        var eNextPanelScreenTItleID = GetSubPanelScreenTitleID( _nNextPanelIdx );
        if( App.DataTableScreenTitle.ID.NONE != eNextPanelScreenTItleID )
        {
            var screenTitlePanel = ScreenTitlePanel;
            if( ! screenTitlePanel.IsActive )
            {
                screenTitlePanel.SetScreenTitleID( eNextPanelScreenTItleID );
                BackgroundShowPanel( (int)ChapterHome.SubPanel.ScreenTitle, true, true );
            }
        }
    }
    #endregion

    #region Monobehaviour messages

    protected override void OnAsyncInitComplete()
    {
        base.OnAsyncInitComplete();
        SetInitialPanelActive();
    }

    /// <summary>
    /// Only the default, mission clear and mission failure states still need a panel, so they open
    /// the camp top; the other states opened their panel during init. EntryState is then reset for
    /// the next entry.
    /// </summary>
    private void SetInitialPanelActive()
    {
        switch( ChapterHome.EntryState )
        {
        case EntryStateId.Default:
        case EntryStateId.ReturnFromMissionClear:
        case EntryStateId.ReturnFromMissionFailure:
            ChangeActivePanel( (int)SubPanel.CampTop, null, true, false );
            break;
        default: break;
        }
        ChapterHome.EntryStateToDefault();
    }

    /// <summary>
    /// Ends the install check started in init only if PlatformSpecificGF still exists. It then
    /// disposes and nulls each controller, releases the characters through the same repeat-tolerant
    /// path used for scene changes, and drops the tables and lookup dictionaries.
    /// </summary>
    protected override void DoDispose()
    {
        base.DoDispose();

        if ( CartridgeBase< PlatformSpecificGF >.isInstancing ) CartridgeBase< PlatformSpecificGF >.Instance.GenericManager.RequestEndPlayGoSecondaryChunkInstallCheck();

        m_canvasScaler = null;

        if( null != m_cameraController )
        {
            m_cameraController.Dispose();
            m_cameraController = null;
        }

        if( null != m_characterHolderController )
        {
            m_characterHolderController.Dispose();
            m_characterHolderController = null;
        }

        if( null != m_lightingController )
        {
            m_lightingController.Dispose();
            m_lightingController = null;
        }

        if( null != m_volumeController )
        {
            m_volumeController.Dispose();
            m_volumeController = null;
        }

        ReleaseCharacterControllers();

        if( null != m_subSceneManager )
        {
            m_subSceneManager.Dispose();
            m_subSceneManager = null;
        }

        if( null != m_2DBGController )
        {
            m_2DBGController.Dispose();
            m_2DBGController = null;
        }
         
        m_talkEventChapter = null;

        if( null != m_changeActivePanelDeferredCancellableTask )
        {
            m_changeActivePanelDeferredCancellableTask.Dispose();
            m_changeActivePanelDeferredCancellableTask = null;
        }

        m_weaponStrengthenPopUpPanel    = null;

        m_goldPane                      = null;
        m_weaponDetailPane              = null;

        if( null != m_buddyIDTypeDictionary )
        {
            m_buddyIDTypeDictionary.Clear();
            m_buddyIDTypeDictionary = null;
        }
        if( null != m_buddyTypeIDDictionary )
        {
            m_buddyTypeIDDictionary.Clear();
            m_buddyTypeIDDictionary = null;
        }

        m_displayedSpeakerTable     = null;
        m_battleCharacterTable      = null;
    }
        #endregion
}
