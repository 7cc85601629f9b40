/*
 * Compiles the script table into commands when the scene object is created, records the present
 * and the sound sheets those commands name, and hands the list to the base class, which steps it
 * once the movie window has finished its own setup. Commands then call the public Request and Set
 * methods. Loads of models, sprites, light sets and the present run as fire-and-forget tasks on
 * the app's cancel token, and they report back through flags such as IsCharacterControllerLoaded
 * and IsPresentPlaying. Each frame, OnUpdate first advances quake, flash and BGM fade, then reads
 * the log, autoplay and advance buttons, and then recomputes the message window, its completion
 * icon and the help bar from the command flags. DoDispose returns the effects, characters and
 * loaders before the base class disposes.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using App;
using App.Core;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;
using UnityEngine;

/// <summary>
/// Runs a talk event script: compiles its TalkEventTable into TalkEventCommandBase commands, steps
/// them (ScriptExecutionController), and owns what the commands drive: the characters and their
/// holders, the camera, the message window and its log, background and still images, effects, BGM,
/// voice and lip sync, quake, flash, sepia, movie and present. The player's advance input cancels
/// the running command; the autoplay input lets statements move on by themselves. At the end it asks
/// the scene to advance.
/// </summary>
public sealed class TalkEventExecutionController : ScriptExecutionController<TalkEventTable, TalkEventCommandBase>
{
    /// <summary>The speakers, named as the scripts and DataTableTalkEventCharacter name them.</summary>
    public enum CharacterType
    {
        /// <summary>
        /// The member names are the link to the data tables: they are turned into text and parsed
        /// case-sensitively as DataTableMenuCharacter.ID and DataTableTalkEventCharacter.ID, so
        /// renaming a member breaks its model and name lookup. None always yields an empty speaker
        /// name.
        /// </summary>
        None,
        Tsumugi,
        Iyo,
        Hagane,
        Komimi,
        Nobunaga,
        Takeda,
        Uesugi,
        Classmate,
        VoiceOfHeaven,
        MitsuhideSoldier,
        DemonLord,
        /// <summary>
        /// A Multi statement never shows Multi itself; DisplayedSpeaker replaces it with
        /// MultiDisplayCharacterOverride.
        /// </summary>
        Multi,
        Count,
    }

    public enum BoolOrSaveState
    {
        TRUE,
        FALSE,
        SAVESTATE,
    }

    //===========================================================
    #region Scene references

    [SerializeField] private UXEUIController m_uiController;
    /// <summary>
    /// Every reference here is dereferenced without a null check, and each one is created in
    /// OnCreate before the script compiles.
    /// </summary>
    [SerializeField] private TalkEventCameraController m_cameraController;
    [SerializeField] private TalkEventCharacterHolderParent m_characterHolderParent;
    [SerializeField] private TalkEventFixedCameraPositionParent m_fixedCameraPositionParent;
    [SerializeField] private UXFader m_fader;
    [SerializeField] private App.UXFormattedImage m_bgImage;
    [SerializeField] private App.UXFormattedImage m_stillImage;
    [SerializeField] private UXFullscreenManaWindow m_manaWindow;

    /// <summary>
    /// Commands reach the camera, holders and fader through these accessors; the fader is handed
    /// out only as IFader.
    /// </summary>
    public TalkEventCameraController CameraController => m_cameraController;
    public TalkEventCharacterHolderParent CharacterHolderParent => m_characterHolderParent;
    public IFader Fader => m_fader;

    #endregion

    //===========================================================
    #region Speakers

    /// <summary>Speakers with a 3D model: those the menu character table names.</summary>
    public static bool CharacterTypeHasModel(CharacterType _eCharacterType)
    {
        // The parsed ID is discarded. The result is true only when the name parses as a menu
        // character ID other than NONE.
        return TryGetMenuCharacterID(_eCharacterType, out _);
    }

    private static bool TryGetMenuCharacterID(CharacterType _eCharacterType, out DataTableMenuCharacter.ID _eMenuCharacterID)
    {
        // With ignoreCase false, Iyo matches only a menu ID spelt exactly Iyo. A name that parses
        // to NONE still counts as having no model.
        return Enum.TryParse(_eCharacterType.ToString(), false, out _eMenuCharacterID) && DataTableMenuCharacter.ID.NONE != _eMenuCharacterID;
    }

    private const string c_sHiddenSpeakerName = "???";

    /// <summary>The speaker's name in the active language, or "???" while the script hides it.</summary>
    public static string DeriveSpeakerName(CharacterType _eCharacterType, bool _bNameIsHidden)
    {
        // None is checked before the hidden flag, so a hidden None still gives an empty name. The
        // hidden check comes before the table lookup, so a hidden speaker needs no table row.
        if (CharacterType.None == _eCharacterType) { return string.Empty; }
        if (_bNameIsHidden) { return c_sHiddenSpeakerName; }

        // A missing enum name or a missing table row each give an empty name rather than an error.
        if (!Enum.TryParse(_eCharacterType.ToString(), false, out DataTableTalkEventCharacter.ID eTalkCharacterID)) { return string.Empty; }
        var table = CartridgeBase<DataTable>.Instance.GetTable<DataTableTalkEventCharacter>();
        if (!table.TryGetData(eTalkCharacterID, out var datum)) { return string.Empty; }

        // The table stores the name as a plain number, which is cast to a text ID and looked up in
        // the active language.
        return DataTableExtensions.GetLocalizedText((DataTableText.ID)datum.nameTextID);
    }

    private static readonly Color c_colorModelSpeaker = Color.white;
    private static readonly Color c_colorOtherSpeaker = new Color(0.75f, 0.75f, 0.75f, 1.0f);

    /// <summary>The name pane is white for the characters on stage, grey for voices without a model.</summary>
    public static Color DeriveSpeakerColor(CharacterType _eCharacterType)
    {
        // A speaker whose name is absent from the menu character table, or parses to its NONE,
        // gets the grey; every other speaker gets white.
        return CharacterTypeHasModel(_eCharacterType) ? c_colorModelSpeaker : c_colorOtherSpeaker;
    }

    /// <summary>
    /// This is a set, so hiding a speaker twice still needs only one call to show the name again.
    /// </summary>
    private readonly HashSet<CharacterType> m_hiddenNameCharacterSet = new HashSet<CharacterType>();

    public void SetCharacterNameIsHidden(CharacterType _eCharacterType, bool _bIsHidden)
    {
        // Both HashSet Add and Remove ignore repeats, so either call is harmless when the state
        // already matches.
        if (_bIsHidden) { m_hiddenNameCharacterSet.Add(_eCharacterType); }
        else { m_hiddenNameCharacterSet.Remove(_eCharacterType); }
    }

    /// <summary>The targets of a Multi statement, set by CHARA_MULTI.</summary>
    public List<CharacterType> MultiCharacterEventTargetList { get; } = new List<CharacterType>();

    /// <summary>The speaker shown for a Multi statement.</summary>
    public CharacterType MultiDisplayCharacterOverride { get; set; } = CharacterType.None;

    private CharacterType DisplayedSpeaker(CharacterType _eCharacterType)
    {
        // The override defaults to None, so a Multi statement given no override shows an empty
        // name. The hidden-name check in the window and the log also uses the replaced speaker.
        return CharacterType.Multi == _eCharacterType ? MultiDisplayCharacterOverride : _eCharacterType;
    }

    #endregion

    //===========================================================
    #region Characters

    private readonly Dictionary<CharacterType, TalkEventCharacterController> m_characterControllerDictionary = new Dictionary<CharacterType, TalkEventCharacterController>();
    /// <summary>
    /// A controller enters the dictionary as soon as it is requested, but it joins the loaded set
    /// only after its model has loaded. GetCharacterController can therefore return a controller
    /// whose model is still loading.
    /// </summary>
    private readonly HashSet<CharacterType> m_loadedCharacterSet = new HashSet<CharacterType>();

    public TalkEventCharacterController GetCharacterController(CharacterType _eCharacterType)
    {
        // Gives null for a character never requested, or one already released.
        m_characterControllerDictionary.TryGetValue(_eCharacterType, out var characterController);
        return characterController;
    }

    public bool IsCharacterControllerLoaded(CharacterType _eCharacterType)
    {
        return m_loadedCharacterSet.Contains(_eCharacterType);
    }

    /// <summary>Creates the character's controller off screen and loads its model; IsCharacterControllerLoaded turns true when done.</summary>
    public void RequestLoadCharacterController(CharacterType _eCharacterType)
    {
        // A repeated request is ignored, including one made while the first load is still running.
        if (m_characterControllerDictionary.ContainsKey(_eCharacterType)) { return; }
        // A speaker without a model is logged and gets no dictionary entry, so later show, move
        // and focus calls for it do nothing.
        if (!TryGetMenuCharacterID(_eCharacterType, out var eMenuCharacterID))
        {
            Debug.LogError($"RequestLoadCharacterController: {_eCharacterType} has no model!");
            return;
        }

        // The controller starts under the off-screen holder, so nothing appears before a command
        // moves it to a visible holder.
        var characterController = MenuSceneCharacterController.FactoryCreate<TalkEventCharacterController>(
            m_characterHolderParent.GetHolderTransform(TalkEventCharacterHolderParent.Position.OffScreen));
        m_characterControllerDictionary.Add(_eCharacterType, characterController);
        // The dictionary entry is added before the load starts, which is what makes a repeated
        // request return early. If the app token cancels, the entry stays but the character never
        // becomes loaded.
        LoadCharacterController(_eCharacterType, characterController, eMenuCharacterID, GameFrame.appCancelToken).Forget();
    }

    private async UniTaskVoid LoadCharacterController(CharacterType _eCharacterType, TalkEventCharacterController _characterController, DataTableMenuCharacter.ID _eMenuCharacterID, CancellationToken _cancellationToken)
    {
        // The model is loaded only after the controller has finished creating itself.
        await UniTask.WaitUntil(() => _characterController.IsCreated, PlayerLoopTiming.Update, _cancellationToken);
        await _characterController.RequestLoadCharacter(_eMenuCharacterID, _cancellationToken);
        // Each loaded character aims at the main camera.
        _characterController.SetAimTarget(m_cameraController.MainCameraTransform);
        m_loadedCharacterSet.Add(_eCharacterType);
    }

    public void RequestShowCharacter(CharacterType _eCharacterType, bool _bShow)
    {
        var characterController = GetCharacterController(_eCharacterType);
        // A show request made before the model has loaded is dropped, not queued, so commands must
        // wait for IsCharacterControllerLoaded.
        if (null == characterController || !characterController.IsCharacterModelLoaded) { return; }
        characterController.IsCharacterVisible = _bShow;
    }

    public void RequestMoveCharacterToHolder(CharacterType _eCharacterType, TalkEventCharacterHolderParent.Position _ePosition)
    {
        var characterController = GetCharacterController(_eCharacterType);
        if (null == characterController) { return; }
        // Unlike showing, moving to a holder works while the model is still loading, because only
        // the controller is reparented.
        m_characterHolderParent.SetCharacterControllerAsChildOfHolder(characterController, _ePosition);
    }

    /// <summary>Moves the camera onto the character, the third value adjusting how far the move goes sideways (its duration).</summary>
    public void MoveCharacterToTransform(CharacterType _eCharacterType, TalkEventCameraController.FocusDirection _eFocusDirection, float _fAdjustHorizontal)
    {
        var characterController = GetCharacterController(_eCharacterType);
        if (null == characterController) { return; }
        // The third value goes straight to the camera controller as the sideways adjustment.
        m_cameraController.MoveCharacterToTransform(characterController.Transform, _eFocusDirection, _fAdjustHorizontal);
    }

    public void RequestReleaseCharacterControllers()
    {
        foreach (var characterController in m_characterControllerDictionary.Values)
        {
            // Entries whose object Unity has already destroyed compare equal to null and are
            // skipped.
            if (null == characterController) { continue; }
            characterController.Dispose();
            Destroy(characterController.gameObject);
        }
        // Clearing both collections lets a later RequestLoadCharacterController create the
        // character again from scratch.
        m_characterControllerDictionary.Clear();
        m_loadedCharacterSet.Clear();
    }

    #endregion

    //===========================================================
    #region Camera

    public void RequestChangeCameraToFixedPosition(int _nPositionIndex)
    {
        // Each camera change first asks for a faded change and then places the fade camera
        // transform at the target. For a fixed position, the target is chosen by index.
        m_cameraController.RequestFadedCameraChange();
        m_fixedCameraPositionParent.AlignTransformWithPosition(m_cameraController.FadeCameraTransform, _nPositionIndex);
    }

    public void RequestChangeCameraToCharacterHolderPosition(TalkEventCharacterHolderParent.Position _ePosition)
    {
        m_cameraController.RequestFadedCameraChange();
        m_characterHolderParent.AlignOffsetCameraTransformWithPosition(m_cameraController.FadeCameraTransform, _ePosition);
    }

    public void RequestChangeCameraToCharacterFocus(CharacterType _eCharacterType, TalkEventCameraController.FocusDirection _eFocusDirection)
    {
        var characterController = GetCharacterController(_eCharacterType);
        // An unknown character returns before any faded change is requested, so the camera stays
        // put without a fade.
        if (null == characterController) { return; }
        m_cameraController.RequestFadedCameraChange();
        m_cameraController.FocusOnCharacterTransform(characterController.Transform, _eFocusDirection);
    }

    #endregion

    //===========================================================
    #region Images

    private readonly SingleAssetLoader<Sprite> m_bgSpriteLoader = new SingleAssetLoader<Sprite>();
    /// <summary>
    /// The background and the still use separate loaders, so loading one does not replace the
    /// other's asset.
    /// </summary>
    private readonly SingleAssetLoader<Sprite> m_stillSpriteLoader = new SingleAssetLoader<Sprite>();

    public void SetBGImageSprite(DataTableTalkEventBG.ID _eBGID)
    {
        // The asset address comes from the table row for the ID.
        var address = CartridgeBase<DataTable>.Instance.GetTable<DataTableTalkEventBG>().Data(_eBGID).assetAddress;
        LoadSpriteInto(m_bgSpriteLoader, address, m_bgImage, GameFrame.appCancelToken).Forget();
    }

    public void SetStillImageSprite(DataTableTalkEventStill.ID _eStillID)
    {
        var address = CartridgeBase<DataTable>.Instance.GetTable<DataTableTalkEventStill>().Data(_eStillID).assetAddress;
        LoadSpriteInto(m_stillSpriteLoader, address, m_stillImage, GameFrame.appCancelToken).Forget();
    }

    private async UniTaskVoid LoadSpriteInto(SingleAssetLoader<Sprite> _loader, string _sAddress, App.UXFormattedImage _image, CancellationToken _cancellationToken)
    {
        // The counter goes up before the load starts and down only after the sprite has been
        // assigned.
        m_nLoadingImageCount++;
        _loader.LoadAssetAtAddress(_sAddress);
        await UniTask.WaitUntil(() => !_loader.IsLoading, PlayerLoopTiming.Update, _cancellationToken);
        _image.Sprite = _loader.GetAsset();
        m_nLoadingImageCount--;
    }

    private int m_nLoadingImageCount;

    /// <summary>
    /// Backed directly by the GameObject's own active flag; OnCreate starts it off.
    /// </summary>
    public bool IsStillImageActive
    {
        get => m_stillImage.gameObject.activeSelf;
        set => m_stillImage.gameObject.SetActive(value);
    }

    #endregion

    //===========================================================
    #region Render setting, sepia

    private readonly SingleAssetLoader<GameObject> m_lightSetLoader = new SingleAssetLoader<GameObject>();
    /// <summary>
    /// Only one light set instance exists at a time.
    /// </summary>
    private GameObject m_lightSetInstance;

    /// <summary>Replaces the light set under the camera controller's light set parent with the preset's.</summary>
    public void RequestSetRenderSetting(DataTableTalkEventRenderSetting.ID _eRenderSettingID)
    {
        var datum = CartridgeBase<DataTable>.Instance.GetTable<DataTableTalkEventRenderSetting>().Data(_eRenderSettingID);
        SetLightSet(datum.lightSetAssetAddress, GameFrame.appCancelToken).Forget();
    }

    private async UniTaskVoid SetLightSet(string _sAddress, CancellationToken _cancellationToken)
    {
        // The old instance is destroyed before anything else happens, so a preset with an empty
        // address simply removes the light set.
        if (null != m_lightSetInstance) { Destroy(m_lightSetInstance); m_lightSetInstance = null; }
        if (string.IsNullOrEmpty(_sAddress)) { return; }

        m_lightSetLoader.LoadAssetAtAddress(_sAddress);
        await UniTask.WaitUntil(() => !m_lightSetLoader.IsLoading, PlayerLoopTiming.Update, _cancellationToken);
        var prefab = m_lightSetLoader.GetAsset();
        // Passing false keeps the prefab's local placement relative to the light set parent. A
        // null asset leaves no light set.
        if (null != prefab) { m_lightSetInstance = Instantiate(prefab, m_cameraController.LightSetParent, false); }
    }

    public bool IsSepiaOn { get; set; }

    #endregion

    //===========================================================
    #region Effects

    private readonly Dictionary<int, GameObject> m_checkedOutEffectDictionary = new Dictionary<int, GameObject>();

    /// <summary>Plays the table's effect from the pool and keeps it under the script's effect number.</summary>
    public void CheckOutEffect(DataTableEffect.ID _eEffectID, int _nScriptEffectID)
    {
        // Recalling first lets a script reuse an effect number: the old effect goes back to the
        // pool, and Dictionary.Add does not throw on a duplicate key.
        RecallEffect(_nScriptEffectID);
        var effect = CartridgeBase<EffectPlayer>.Instance.Play(_eEffectID);
        // When the player returns no effect, nothing is stored, and GetCheckedOutEffect gives null
        // for that number.
        if (null != effect) { m_checkedOutEffectDictionary.Add(_nScriptEffectID, effect); }
    }

    public GameObject GetCheckedOutEffect(int _nScriptEffectID)
    {
        m_checkedOutEffectDictionary.TryGetValue(_nScriptEffectID, out var effect);
        return effect;
    }

    public void RecallEffect(int _nScriptEffectID)
    {
        // An unknown number is a no-op.
        if (!m_checkedOutEffectDictionary.TryGetValue(_nScriptEffectID, out var effect)) { return; }
        m_checkedOutEffectDictionary.Remove(_nScriptEffectID);
        CartridgeBase<EffectPlayer>.Instance.RemoveAndToPool(effect);
    }

    #endregion

    //===========================================================
    #region Sound, voice and lip sync

    public void RequestPlayBGM(DataTableBGM.ID _eBGMID, float _fVolumeCoefficient, bool _bShouldLoop)
    {
        var soundPlayer = CartridgeBase<SoundPlayerGF>.Instance;
        // The volume coefficient is applied right after play starts.
        soundPlayer.PlayBGMFromTableID(_eBGMID, _bShouldLoop);
        soundPlayer.SetBGMDynamicVolume(_eBGMID, _fVolumeCoefficient);
    }

    public void RequestStopBGM(DataTableBGM.ID _eBGMID, float _fDuration)
    {
        var soundPlayer = CartridgeBase<SoundPlayerGF>.Instance;
        // A duration of zero or less stops the BGM at once; a positive duration fades it out over
        // that time.
        if (_fDuration <= 0.0f) { soundPlayer.StopBGMFromTableID(_eBGMID); }
        else { soundPlayer.RequestFadeOutBGM(_eBGMID, _fDuration); }
    }

    /// <summary>Moves the BGM's volume to the coefficient over the duration.</summary>
    public void RequestFadeBGM(DataTableBGM.ID _eBGMID, float _fVolumeCoefficient, float _fDuration)
    {
        var soundPlayer = CartridgeBase<SoundPlayerGF>.Instance;
        // Only one BGM fade runs at a time; a new request replaces the one in progress, starting
        // from the BGM's current volume fraction.
        m_eFadingBGMID = _eBGMID;
        m_fBGMFadeFrom = soundPlayer.GetBGMDynamicVolumeFraction(_eBGMID);
        m_fBGMFadeTo = _fVolumeCoefficient;
        m_fBGMFadeDuration = _fDuration;
        m_fBGMFadeElapsed = 0.0f;
        // A zero or negative duration sets the volume at once and clears the fading ID, so
        // UpdateBGMFade never divides by that duration.
        if (_fDuration <= 0.0f) { soundPlayer.SetBGMDynamicVolume(_eBGMID, _fVolumeCoefficient); m_eFadingBGMID = DataTableBGM.ID.NONE; }
    }

    private DataTableBGM.ID m_eFadingBGMID = DataTableBGM.ID.NONE;
    private float m_fBGMFadeFrom, m_fBGMFadeTo, m_fBGMFadeDuration, m_fBGMFadeElapsed;

    private void UpdateBGMFade(float _fDeltaTime)
    {
        // NONE means no fade is in progress.
        if (DataTableBGM.ID.NONE == m_eFadingBGMID) { return; }
        m_fBGMFadeElapsed += _fDeltaTime;
        // For example, fading from 1.0 to 0.5 over 2 s: after 1 s, t is 0.5 and the volume is
        // 0.75; from 2 s on, t is clamped to 1.
        float t = Mathf.Clamp01(m_fBGMFadeElapsed / m_fBGMFadeDuration);
        CartridgeBase<SoundPlayerGF>.Instance.SetBGMDynamicVolume(m_eFadingBGMID, Mathf.Lerp(m_fBGMFadeFrom, m_fBGMFadeTo, t));
        // The fade ends on the frame it reaches its target.
        if (t >= 1.0f) { m_eFadingBGMID = DataTableBGM.ID.NONE; }
    }

    /// <summary>Lip sync follows the voices while on; MOUTH_STOP turns it off for the next voice.</summary>
    public bool IsLipSyncEnabled { get; set; } = true;

    /// <summary>
    /// Every lip sync controller handed to PlayVoice is added here, repeats included, until
    /// RequestCancelAllLipSyncUsage cancels and clears them all.
    /// </summary>
    private readonly List<LipSyncController> m_lipSyncControllerInUseList = new List<LipSyncController>();
    /// <summary>
    /// This is the primary voice. While it is not NONE, the completion icon is hidden, and a replay
    /// from the log stops it first.
    /// </summary>
    private DataTableSE.ID m_ePlayingVoiceSEID = DataTableSE.ID.NONE;

    /// <summary>Plays a statement's voice, its mouth following on the lip sync controller; an attachment plays beside the primary voice.</summary>
    public CriAtomSourceController PlayVoice(DataTableSE.ID _eVoiceSEID, LipSyncController _lipSyncController, bool _bIsAttachment = false)
    {
        // NONE plays nothing and changes no state.
        if (DataTableSE.ID.NONE == _eVoiceSEID) { return null; }
        // Attachment voices leave the primary ID alone, so they neither hide nor restore the
        // completion icon.
        if (!_bIsAttachment) { m_ePlayingVoiceSEID = _eVoiceSEID; }
        if (null != _lipSyncController) { m_lipSyncControllerInUseList.Add(_lipSyncController); }
        return CartridgeBase<SoundPlayerGF>.Instance.PlaySEFromTableID(_eVoiceSEID, null, null, DataTableSESelectorLabel.ID.NONE, _lipSyncController);
    }

    /// <summary>
    /// Commands call this when the primary voice is done, which lets OnUpdate show the completion
    /// icon again.
    /// </summary>
    public void ClearPlayingVoiceSEID()
    {
        m_ePlayingVoiceSEID = DataTableSE.ID.NONE;
    }

    public void RequestCancelAllLipSyncUsage()
    {
        // Controllers that Unity has destroyed compare equal to null and are skipped.
        foreach (var lipSyncController in m_lipSyncControllerInUseList)
        {
            if (null != lipSyncController) { lipSyncController.RequestCancelUsage(); }
        }
        m_lipSyncControllerInUseList.Clear();
    }

    /// <summary>Replays a logged statement's voice from the message log.</summary>
    private void PlayVoiceFromLog(DataTableSE.ID _eVoiceSEID)
    {
        var soundPlayer = CartridgeBase<SoundPlayerGF>.Instance;
        // The current primary voice is stopped so the replay does not overlap it. The replay then
        // becomes the primary voice, with no lip sync.
        if (DataTableSE.ID.NONE != m_ePlayingVoiceSEID) { soundPlayer.StopSEFromTableID(m_ePlayingVoiceSEID); }
        PlayVoice(_eVoiceSEID, null);
    }

    #endregion

    //===========================================================
    #region Message window, log, help bar

    public bool ShouldShowMessageWindowFromCommand { get; set; }
    /// <summary>
    /// OnUpdate shows the main window only while the command flag and this flag are both true and
    /// the log is closed.
    /// </summary>
    public bool ShouldShowMessageWindowFromWindowOut { get; set; } = true;
    public bool ShouldShowHelpBarFromCommand { get; set; } = true;

    public void RequestStatementToMainMessageWindow(CharacterType _eCharacterType, string _sStatement, DataTableSE.ID _eVoiceSEID)
    {
        var eSpeaker = DisplayedSpeaker(_eCharacterType);
        var messageWindow = m_uiController.MainMessageWindow;
        // The hidden flag is taken from the displayed speaker, so hiding a Multi statement's name
        // depends on the override character.
        messageWindow.SetSpeaker(eSpeaker, m_hiddenNameCharacterSet.Contains(eSpeaker));
        messageWindow.SetStatementText(_sStatement);
        // OnUpdate recomputes this icon every frame from the command flag and the primary voice
        // ID.
        messageWindow.IsStatementCompleteIconActive = false;
        ShouldShowMessageWindowFromCommand = true;
    }

    public void RequestAddMessageToLog(CharacterType _eCharacterType, string _sStatement, DataTableSE.ID _eVoiceSEID)
    {
        var eSpeaker = DisplayedSpeaker(_eCharacterType);
        // The log keeps the speaker, hidden flag and voice as they are now, and the voice ID is
        // what PlayVoiceFromLog later replays.
        m_uiController.MessageLog.AddLog(eSpeaker, m_hiddenNameCharacterSet.Contains(eSpeaker), _sStatement, _eVoiceSEID);
    }

    /// <summary>The statements move on by themselves once their voice has ended.</summary>
    public bool IsAutoplay { get; private set; }

    /// <summary>
    /// While the log is open, the script is blocked through IsBlockingExecution, the autoplay and
    /// advance buttons are ignored, and the main window is hidden.
    /// </summary>
    private bool m_bIsLogOpen;

    #endregion

    //===========================================================
    #region Quake, flash, movie, present

    private float m_fQuakeFrequency, m_fQuakeAmplitude, m_fQuakeRemaining, m_fQuakeElapsed;
    /// <summary>
    /// The quake runs per frame in UpdateQuake, moving the main camera vertically around the
    /// position saved when the quake began.
    /// </summary>
    private bool m_bIsQuaking;
    private Vector3 m_vQuakeBaseLocalPosition;

    public void RequestStartQuake(float _fFrequency, float _fAmplitude, float _fDuration)
    {
        // The base position is saved only when no quake is running, so a restart mid-quake does
        // not save an already shaken position.
        if (!m_bIsQuaking) { m_vQuakeBaseLocalPosition = m_cameraController.MainCameraTransform.localPosition; }
        m_fQuakeFrequency = _fFrequency;
        m_fQuakeAmplitude = _fAmplitude;
        // A restart replaces frequency, amplitude and duration and restarts the wave from zero.
        m_fQuakeRemaining = _fDuration;
        m_fQuakeElapsed = 0.0f;
        m_bIsQuaking = true;
    }

    public void RequestStopQuake()
    {
        if (!m_bIsQuaking) { return; }
        m_bIsQuaking = false;
        // The camera returns exactly to the saved base position.
        m_cameraController.MainCameraTransform.localPosition = m_vQuakeBaseLocalPosition;
    }

    private void UpdateQuake(float _fDeltaTime)
    {
        if (!m_bIsQuaking) { return; }
        m_fQuakeElapsed += _fDeltaTime;
        m_fQuakeRemaining -= _fDeltaTime;
        // The quake stops and the camera is restored on the frame its remaining time reaches zero.
        if (m_fQuakeRemaining <= 0.0f) { RequestStopQuake(); return; }

        // For example, at frequency 2 and amplitude 0.1, elapsed 0.125 s gives sin(0.5π) = 1, so
        // the camera sits 0.1 above its base.
        float fOffset = Mathf.Sin(m_fQuakeElapsed * m_fQuakeFrequency * 2.0f * Mathf.PI) * m_fQuakeAmplitude;
        m_cameraController.MainCameraTransform.localPosition = m_vQuakeBaseLocalPosition + new Vector3(0.0f, fOffset, 0.0f);
    }

    private int m_nFlashRemainingFrames;

    /// <summary>Flashes the screen white for the given number of frames.</summary>
    public void RequestStartFlash(int _nFlashFrames)
    {
        // At least one frame: a count of 0 or less still flashes for one update.
        m_nFlashRemainingFrames = Mathf.Max(1, _nFlashFrames);
        m_fader.FillerColor = Color.white;
        m_fader.IsFillerActive = true;
    }

    public bool IsFlashing => 0 < m_nFlashRemainingFrames;

    private void UpdateFlash()
    {
        if (!IsFlashing) { return; }
        // Counts down once per OnUpdate. Starting from 3, the third update turns the white filler
        // off.
        if (0 == --m_nFlashRemainingFrames) { m_fader.IsFillerActive = false; }
    }

    private bool m_bIsPlayingMovie;
    public bool IsPlayingMovie => m_bIsPlayingMovie;

    /// <summary>
    /// Plays the movie in the scene's movie window, which closes itself when it ends; the second value places it
    /// at random sideways as a share of the screen (at 1 its centre may fall anywhere across the screen).
    /// </summary>
    public void RequestPlayMovie(DataTableMovie.ID _eMovieID, float _fRandomX)
    {
        m_bIsPlayingMovie = true;
        var windowTransform = (RectTransform)m_manaWindow.transform;
        // For example, with the value 0.5 on a 1920-pixel-wide screen, the x position is drawn
        // from −480 to 480; the y position is kept.
        windowTransform.anchoredPosition = new Vector2(UnityEngine.Random.Range(-0.5f, 0.5f) * _fRandomX * Screen.width, windowTransform.anchoredPosition.y);
        // The window's close callback clears the flag that IsPlayingMovie reports.
        m_manaWindow.PopUpForMana(_eMovieID, _ => m_bIsPlayingMovie = false);
    }

    public bool IsPresentPlaying { get; set; }

    /// <summary>Shows the present of this talk event (each script names one).</summary>
    public void RequestShowPresent()
    {
        var presentPane = m_uiController.PresentPane;
        // The ID was fixed at compile time from the script's PRESENT command.
        presentPane.LoadPresentID(m_ePresentID);
        // The flag turns true before loading starts, so a command waiting on it sees the present
        // as running at once.
        IsPresentPlaying = true;
        ShowPresentWhenLoaded(GameFrame.appCancelToken).Forget();
    }

    private async UniTaskVoid ShowPresentWhenLoaded(CancellationToken _cancellationToken)
    {
        var presentPane = m_uiController.PresentPane;
        // Playback starts only once the pane has finished loading, and the flag drops when the
        // pane stops playing.
        await UniTask.WaitUntil(() => !presentPane.IsLoading, PlayerLoopTiming.Update, _cancellationToken);
        presentPane.IsPlaying = true;
        await UniTask.WaitUntil(() => !presentPane.IsPlaying, PlayerLoopTiming.Update, _cancellationToken);
        IsPresentPlaying = false;
    }

    public void RequestClearPresent()
    {
        // Stopping the pane also ends the wait in ShowPresentWhenLoaded.
        m_uiController.PresentPane.IsPlaying = false;
        IsPresentPlaying = false;
    }

    private DataTableTalkEventPresent.ID m_ePresentID = DataTableTalkEventPresent.ID.NONE;

    private readonly List<DataTableSESheet.ID> m_cueSheetIDList = new List<DataTableSESheet.ID>();

    /// <summary>The sound sheets the script's CUE_SHEET rows name, loaded from START to END; gathered once at compile.</summary>
    public DataTableSESheet.ID[] CueSheetIDArray { get; private set; } = new DataTableSESheet.ID[0];

    #endregion

    //===========================================================
    #region Timers

    /// <summary>The one timer shared by the commands that wait in turn (WAIT_TIME, the talk's post-cancel wait).</summary>
    public TimedTask CommandCommonSequentialTimerTask { get; } = new TimedTask(1.0f);

    #endregion

    //===========================================================
    #region ScriptExecutionController

    protected override void OnCreate()
    {
        // The base class is created first, before the scene parts and the compile.
        base.OnCreate();

        // The UI receives PlayVoiceFromLog so the message log can replay a statement's voice.
        m_uiController.Create(PlayVoiceFromLog);
        m_cameraController.Create();
        m_characterHolderParent.Create();
        m_fixedCameraPositionParent.Create();
        m_fader.Create();
        m_bgImage.Create();
        m_stillImage.Create();
        m_manaWindow.Create();
        IsStillImageActive = false;

        // A null list means the compile failed; returning here skips CreateCommandList, so no
        // commands run.
        var commandList = TalkEventCommandUtils.CompileTalkEventTable(ExecuteScriptTable, this);
        if (null == commandList)
        {
            Debug.LogError("TalkEventExecutionController: the script failed to compile and does not run.");
            return;
        }

        foreach (var command in commandList)
        {
            // With more than one PRESENT command, the last one's ID is kept.
            if (command is TalkEventCommand_PRESENT presentCommand) { m_ePresentID = presentCommand.PresentID; }
            if (command is TalkEventCommand_CUE_SHEET cueSheetCommand) { m_cueSheetIDList.Add(cueSheetCommand.SheetID); }
        }
        // The array is built once, after every command has been scanned.
        CueSheetIDArray = m_cueSheetIDList.ToArray();

        // The commands are initialised before the base class receives them.
        ScriptCommandUtils.InitializeCommandList(commandList);
        CreateCommandList(commandList);
    }

    // The movie window joins the movie player on its own async init; the script starts once it has.
    private protected override async UniTask AsyncInit(CancellationToken _cancellationToken)
    {
        await base.AsyncInit(_cancellationToken);
        // Execution is not allowed to begin until the movie window reports that it has been
        // created.
        await UniTask.WaitUntil(() => m_manaWindow.IsCreated, PlayerLoopTiming.Update, _cancellationToken);
    }

    protected override bool IsBlockingExecution => m_bIsLogOpen;

    protected override Action<float> UpdateAction => OnUpdate;

    private void OnUpdate(float _fDeltaTime)
    {
        // The timed effects advance every frame, whether or not input is being read.
        UpdateQuake(_fDeltaTime);
        UpdateFlash();
        UpdateBGMFade(_fDeltaTime);

        var input = Input;
        // Buttons are read only when an input exists and the base class allows updating.
        if (null != input && CanUpdate)
        {
            // The else-if chain handles at most one button per frame, and the square button
            // toggles the log even while it is open.
            if (input.ButtonDown(GFCInput.ButtonType.Square))
            {
                m_bIsLogOpen = !m_bIsLogOpen;
                m_uiController.MessageLog.ShowLog(m_bIsLogOpen);
            }
            else if (!m_bIsLogOpen)
            {
                if (input.ButtonDown(GFCInput.ButtonType.Triangle))
                {
                    IsAutoplay = !IsAutoplay;
                    m_uiController.IsAutoplayIconActive = IsAutoplay;
                }
                else if (input.ButtonDown(GFCInput.ButtonType.GFC_BTN_OK))
                {
                    // The advance button cancels the command that is running, which is how the
                    // player skips ahead.
                    CancelCurrentCommand();
                }
            }
        }

        // These are recomputed every frame, so a command only sets the flags and this is the one
        // place that applies them.
        m_uiController.IsMainMessageWindowActive = ShouldShowMessageWindowFromCommand && ShouldShowMessageWindowFromWindowOut && !m_bIsLogOpen;
        m_uiController.MainMessageWindow.IsStatementCompleteIconActive = ShouldShowMessageWindowFromCommand && DataTableSE.ID.NONE == m_ePlayingVoiceSEID;
        CartridgeBase<PersistentUIControllerGF>.Instance.PersistentUIController.IsHelpBarVisible = ShouldShowHelpBarFromCommand;
    }

    protected override void DoOnScriptExecutionComplete()
    {
        // When the whole script has run, the scene is asked to advance.
        RequestAdvanceChapter();
    }

    protected override void DoDispose()
    {
        // Stopping the quake first puts the main camera back at its base position.
        RequestStopQuake();
        RequestReleaseCharacterControllers();
        // The keys are copied first because RecallEffect removes entries, and changing a
        // Dictionary while enumerating it throws.
        foreach (var scriptEffectID in new List<int>(m_checkedOutEffectDictionary.Keys)) { RecallEffect(scriptEffectID); }
        CommandCommonSequentialTimerTask.Dispose();
        m_bgSpriteLoader.Dispose();
        m_stillSpriteLoader.Dispose();
        m_lightSetLoader.Dispose();

        // The base class disposes last, after everything this class owns has been returned.
        base.DoDispose();
    }

    #endregion
}
