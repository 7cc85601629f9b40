/*
 * Loads one menu character through the actor manager, parents it under this controller's
 * transform, and forwards acts, facial expressions, facial effect levels and voice playback to the
 * loaded actor and its SecondaryAnimation_char component. The component is built by FactoryCreate,
 * which calls Create; the async init then keeps it disabled until the game frame is ready and the
 * menu character table is fetched. RequestLoadCharacter releases any earlier actor, creates the
 * new one, waits for it to settle and only then sets the loaded flag. Most public requests are
 * ignored until that flag is set. Subclasses change behaviour through the virtual hooks and
 * properties.
 */
using System;
using System.Threading;
using Rensaren.GameFrame;
using Cysharp.Threading.Tasks;
using App.Core;
using UnityEngine;
using UniRx;


using App.ActorCartridge;

public class MenuSceneCharacterController : UXFormattedComponent
{
    public Transform Transform {
        get { return m_transform; }
    }
    /// <summary>
    /// Reparents the whole controller, not just the model, with worldPositionStays false so the
    /// local offset is kept. It does nothing before a character is loaded.
    /// </summary>
    protected void SetParent(Transform _parent)
    {
        if (!IsCharacterModelLoaded)
        {
            return;
        }
        m_transform.SetParent(_parent, false);
        OnAfterResetPosition();
    }

    protected virtual void OnAfterResetPosition() { }

    private static bool IsMenuCharacterIDValid(App.DataTableMenuCharacter.ID _eMenuCharacterID)
    {
        if (App.DataTableMenuCharacter.ID.NONE == _eMenuCharacterID) { return false; }
        return true;
    }

    /// <summary>
    /// Shows or hides only the model object; the controller object stays active.
    /// </summary>
    public bool IsCharacterVisible {
        get {
            if (null == m_characterModelGO) { return false; }
            return m_characterModelGO.activeSelf;
        }
        set {
            if (null == m_characterModelGO) {
                Debug.LogError("Not loaded!");
                return;
            }
            m_characterModelGO.SetActive(value);
        }
    }

    protected virtual bool IsForDramaActor { get { return false; } }

    protected virtual bool ShouldHideNonIntrinsicWeaponForRealtimeReload { get { return false; } }

    /// <summary>
    /// Shared guard for act and model calls; logs and returns false while no actor exists, for
    /// example before the first load or after ReleaseCharacter.
    /// </summary>
    private bool CheckCharacterActorSafeWithError()
    {
        if (null == m_characterActor) {
            Debug.LogError($"{nameof(m_characterActor)} is null!");
            return false;
        }
        return true;
    }

    protected SecondaryAnimation_char CharacterSecondaryAnimation { get { return m_characterSecondaryAnimation;} }

    protected bool CheckCharacterSecondaryAnimationSafeWithError() {
        if (null == m_characterSecondaryAnimation) {
            Debug.LogError($"{nameof(m_characterSecondaryAnimation)} is null!");
            return false;
        }
        return true;
    }

    protected Transform CharacterModelTransform { get { return m_characterModelTransform; } }

    protected virtual Vector3 CharacterModelInitialLocalPosition { get { return Vector3.zero; } }

    protected virtual Vector3 CharacterModelInitialEulerAngles { get { return m_characterModelInitialEulerAngles; } }

    public App.DataTableMenuCharacter.ID LoadedMenuCharacterID { get { return m_eLoadedMenuCharacterID; } }

    private bool IsLoadedCharacterTsumugi { get { return App.DataTableMenuCharacter.ID.Tsumugi == LoadedMenuCharacterID; } }

    private bool CheckLoadedCharacterIsTsumugiWithError()
    {
        if (!IsLoadedCharacterTsumugi) {
            Debug.LogError($"{nameof(LoadedMenuCharacterID)} is not Tsumugi");
            return false;
        }
        return true;
    }

    public bool IsCharacterModelLoaded { get { return m_bIsCharacterModelLoaded; } }

    protected virtual void DoBeforeReleaseCharacter() {}

    /// <summary>
    /// Returns true only if there was a lip sync controller or an actor to free, which
    /// RequestLoadCharacter treats as a rebuild. The cached facial expressions are not reset here,
    /// so they carry over to the next load.
    /// </summary>
    private bool ReleaseCharacter()
    {
        DoBeforeReleaseCharacter();

        bool bContentWasReleased = false;
        if (null != m_lipSyncController)
        {
            m_lipSyncController.Dispose();
            GameObject.Destroy(m_lipSyncController);
            m_lipSyncController = null;

            bContentWasReleased = true;
        }
        if (null != m_characterActor)
        {
            // When the actor manager has no instance, only the reference is dropped.
            if (ActorManager.isInstancing)
            {
                var setup = m_characterActor.setup;
                setup?.setupClass.ClearEquip(m_characterActor);

                ActorManager.Instance.RemoveActor(m_characterActor, false);
            }
            m_characterActor = null;

            bContentWasReleased = true;
        }

        m_characterModelGO = null;
        m_characterModelTransform = null;
        m_characterSecondaryAnimation = null;
        // Clearing the loaded ID and flag makes CachedActID and every loaded-only request no-ops
        // until the next load completes.
        m_eLoadedMenuCharacterID = App.DataTableMenuCharacter.ID.NONE;
        m_bIsCharacterModelLoaded = false;

        return bContentWasReleased;
    }

    /// <summary>
    /// Requires Create to have run. Steps must keep their order: the act is cached before release,
    /// because release clears the loaded flag and CachedActID would then give NONE. The loaded ID
    /// is stored before the Tsumugi calls, since their check reads it. The loaded flag is set last,
    /// so public requests stay ignored for the whole async load.
    /// </summary>
    public async UniTask RequestLoadCharacter(App.DataTableMenuCharacter.ID _eMenuCharacterID, CancellationToken _cancellationToken, App.DataTableAct.ID _eRebuildOverrideResetActID = App.DataTableAct.ID.NONE)
    {
        if (!IsCreated) {
            Debug.LogError("Not initialized yet!");
            return;
        }

        App.Core.ActorManager actorManager = App.Core.ActorManager.Instance;

        if (!IsMenuCharacterIDValid(_eMenuCharacterID))
        {
            Debug.LogError($"Invalid {nameof(App.DataTableMenuCharacter)}.{nameof(App.DataTableMenuCharacter.ID)}: {_eMenuCharacterID}!");
            return;
        }

        var menuCharacterDatum = m_menuCharacterTable.Data(_eMenuCharacterID);
        App.DataTableActor.ID eActorID = (App.DataTableActor.ID)menuCharacterDatum.actorID;

        // Read before ReleaseCharacter so a reload can restore the pose that was playing or
        // pending.
        App.DataTableAct.ID eCachedActID = CachedActID;

        // On a rebuild, the actor cache entry is deleted and two Update frames pass before the new
        // actor is created.
        bool bRebuiltExistingContent = ReleaseCharacter();
        if (bRebuiltExistingContent) {
            actorManager.DeleteCache(eActorID);
            await UniTask.DelayFrame(2, PlayerLoopTiming.Update);
        }

        // The weapon is visible unless the subclass asks to hide it, in which case it is visible
        // only when the table marks it intrinsic. With the base class, false || anything gives
        // true.
        bool bWeaponVisible = (!ShouldHideNonIntrinsicWeaponForRealtimeReload || menuCharacterDatum.isWeaponIntrinsic);

        Actor actor = await actorManager.CreateActor(eActorID, IsForDramaActor, bWeaponVisible);

        m_characterActor = actor;

        m_characterActor.SetUIMode(true);

        DoAfterCreateCharacter(bRebuiltExistingContent);

        // A reset act is chosen only on a rebuild. A non-NONE override wins; otherwise the cached
        // act goes through CustomActInstantReplacement. A first load always gives NONE and falls
        // back to DefaultActID below.
        App.DataTableAct.ID eResetActID = App.DataTableAct.ID.NONE;
        if (bRebuiltExistingContent) {
            if (App.DataTableAct.ID.NONE != _eRebuildOverrideResetActID) {
                eResetActID = _eRebuildOverrideResetActID;
            }
            else if (App.DataTableAct.ID.NONE != eCachedActID) {
                eResetActID = CustomActInstantReplacement(eCachedActID);
            }
        }

        bool bHasRebuildResetActID = (App.DataTableAct.ID.NONE != eResetActID);
        if (bHasRebuildResetActID)
        {
          // The actor is deactivated with safetyActive set, then the method waits until the setup
          // is no longer busy. It then waits until the actor object is active again; this method
          // does not reactivate it itself.
          m_characterActor.actPlayback.RequestAct(eResetActID, false);
          m_characterActor.gameObject.SetActive(false);
          m_characterActor.safetyActive = true;

          m_characterActor.ResetPhysicsBone();

          if (null != m_characterActor.setup)
          {
              await UniTask.WaitWhile(()=>
              {
                return m_characterActor.setup.setupClass.isBusy;
              }, PlayerLoopTiming.Update);
          }

          await UniTask.WaitUntil(()=>
          {
              return m_characterActor.gameObject.activeSelf;
          }, PlayerLoopTiming.Update);
        }

        m_characterModelGO = m_characterActor.gameObject;

        m_characterModelTransform = m_characterModelGO.transform;
        // worldPositionStays false places the model by its local values under this controller.
        m_characterModelTransform.SetParent(m_transform, false);
        // Records the world angles right after parenting. The base
        // CharacterModelInitialEulerAngles returns this recorded value, so the next line changes
        // nothing unless a subclass overrides it.
        m_characterModelInitialEulerAngles = m_characterModelTransform.eulerAngles;
        m_characterModelTransform.eulerAngles = CharacterModelInitialEulerAngles;

        m_characterSecondaryAnimation = m_characterModelGO.GetComponent<SecondaryAnimation_char>();

        // The lip sync component lives on the controller object, not on the model, so it survives
        // model swaps until ReleaseCharacter destroys it.
        m_lipSyncController = gameObject.AddComponent<LipSyncController>();
        m_lipSyncController.CharacterSecondaryAnimation = m_characterSecondaryAnimation;
        m_lipSyncController.Create();

        // Passes true for reflect-during-loading because the loaded flag is still false here.
        if (!bHasRebuildResetActID) {
          ReflectActID(DefaultActID, true, false);
        }

        // Applies whatever eye and mouth expressions were cached, including ones set before this
        // load.
        ReflectFacialExpressionEyes(true);
        ReflectFacialExpressionMouth(true);
        m_characterModelGO.SetActive(true);

        await UniTask.WaitUntil( ()=> { return m_lipSyncController.IsCreated; }, PlayerLoopTiming.Update );

        await DoAdditionalAsyncCharacterSetup(bRebuiltExistingContent, _cancellationToken);

        m_eLoadedMenuCharacterID = _eMenuCharacterID;

        // Each load turns the Tsumugi sword flag on and applies the subclass's curse default. Both
        // calls only need the secondary animation and the loaded ID, not the loaded flag.
        if (IsLoadedCharacterTsumugi) {
          SetTsumugiHasSword(true);
          SetTsumugiHasInvertedCurse(TsumugiHasInvertedCurseOnLoad);
        }

        if (bRebuiltExistingContent) {
          ResetToInitialSettings();
        }

        m_bIsCharacterModelLoaded = true;

        DoAfterCharacterModelLoaded();
    }

    protected virtual void DoAfterCreateCharacter(bool _bRebuiltExistingContent) {}

    protected virtual void DoAfterCharacterModelLoaded() {}

    /// <summary>
    /// Reloads whatever ID is currently stored. With no character loaded that ID is NONE, and
    /// RequestLoadCharacter logs an error and returns.
    /// </summary>
    public async UniTask RequestReloadCharacter(CancellationToken _cancellationToken, App.DataTableAct.ID _eRebuildOverrideResetActID = App.DataTableAct.ID.NONE)
    {
        await RequestLoadCharacter(m_eLoadedMenuCharacterID, _cancellationToken, _eRebuildOverrideResetActID);
    }

    protected virtual async UniTask DoAdditionalAsyncCharacterSetup(bool _bRebuiltExistingContent, CancellationToken _cancellationToken) {}


    public void RequestModelUpdate()
    {
        if (!CheckCharacterActorSafeWithError()) {
            return;
        }
        m_characterActor.setup.RequestUpdate();
    }

    /// <summary>
    /// Restores the controller's local position to zero and the model's local position and angles
    /// to their initial values, then resets physics bones. OnAfterResetPosition runs before the
    /// rotation is restored.
    /// </summary>
    protected virtual void ResetToInitialSettings()
    {
        m_transform.localPosition = Vector3.zero;
        CharacterModelTransform.localPosition = CharacterModelInitialLocalPosition;
        OnAfterResetPosition();

        CharacterModelTransform.eulerAngles = CharacterModelInitialEulerAngles;

        ResetPhysicsBones();
    }

    private void ResetPhysicsBones()
    {
        if (null != m_characterActor) {
          m_characterActor.ResetPhysicsBone();
        }
    }

    public void RequestResetPhysicsBones()
    {
        if (!IsCharacterModelLoaded)
        {
            return;
        }
        ResetPhysicsBones();
    }

    /// <summary>
    /// Goes through RequestSetAct, so it is ignored until a character is loaded.
    /// </summary>
    protected void ResetActToDefault(bool _bDoCustomActInstantReplacement) {
        RequestSetAct(DefaultActID, false, _bDoCustomActInstantReplacement);
    }

    /// <summary>
    /// Lets a subclass keep its current act when the act and expression state are reset together.
    /// </summary>
    protected virtual bool AllowResetActAlongWithExpressionState { get { return true; } }

    private void ResetActAndExpressionState()
    {
        if (AllowResetActAlongWithExpressionState) {
          ResetActToDefault(false);
        }
        ResetExpressionState();
    }

    /// <summary>
    /// Resets expressions to Relaxed and the blush, paleness and eyes state to their defaults.
    /// Dirt, damage, sweat and tear levels are left as they are.
    /// </summary>
    protected void ResetExpressionState()
    {
        if (!IsCharacterModelLoaded)
        {
            return;
        }
        SetFacialExpressionAll(FacialExpression.Relaxed);
        ResetBlushLevelToDefault();
        ResetPalenessLevelToDefault();
        ResetEyesStateToDefault();
    }

    public void RequestResetActAndExpressionState()
    {
        if (!IsCharacterModelLoaded)
        {
            return;
        }
        ResetActAndExpressionState();
    }

    /// <summary>
    /// Hook mapping a base act to a subclass-specific act; the base returns its input. ReflectActID
    /// also compares against this mapping, so the mapped form of the current act counts as already
    /// playing.
    /// </summary>
    protected virtual App.DataTableAct.ID CustomActInstantReplacement(App.DataTableAct.ID _eBaseActID, bool _bErrorOnUnsupported = false)
    {
        return _eBaseActID;
    }

    /// <summary>
    /// NONE is ignored. The replacement flag both maps the act and is passed on as the force-update
    /// flag of ReflectActID.
    /// </summary>
    public void RequestSetAct(App.DataTableAct.ID _eActID, bool _bForceUpdate = false, bool _bDoCustomActInstantReplacement = false)
    {
        if (App.DataTableAct.ID.NONE == _eActID) { return; }

        if (_bDoCustomActInstantReplacement) {
            _eActID = CustomActInstantReplacement(_eActID, true);
        }
        ReflectActID(_eActID, false, _bDoCustomActInstantReplacement);
    }

    protected virtual App.DataTableAct.ID DefaultActID { get { return App.DataTableAct.ID.ADV_POSE08; } }

    /// <summary>
    /// A pending request wins over the active act, so a just-requested act is reported even before
    /// playback switches. It gives NONE while no character is loaded.
    /// </summary>
    protected App.DataTableAct.ID CachedActID {
        get {
            if (!IsCharacterModelLoaded) {
                return App.DataTableAct.ID.NONE;
            }

            ActorActPlayback actPlayback = m_characterActor.actPlayback;
            if (App.DataTableAct.ID.NONE != actPlayback.requestActID)
            {
                return actPlayback.requestActID;
            }
            if (App.DataTableAct.ID.NONE != actPlayback.activeActID)
            {
                return actPlayback.activeActID;
            }
            return App.DataTableAct.ID.NONE;
        }
    }

    /// <summary>
    /// Skips the request when the current act, or its custom replacement, already equals the
    /// target. For example, if ADV_POSE08 is active and requested again, nothing is sent to
    /// playback.
    /// </summary>
    private void ReflectActID(App.DataTableAct.ID _eActID, bool _bReflectDuringLoading, bool _bForceUpdateAct)
    {
        if (!_bReflectDuringLoading)
        {
            if (!IsCharacterModelLoaded)
            {
                return;
            }
        }

        if (!CheckCharacterActorSafeWithError()) { return; }

        ActorActPlayback actPlayback = m_characterActor.actPlayback;
        if (null == actPlayback) {
            Debug.LogError($"{nameof(actPlayback)} is null!");
            return;
        }

        if (CachedActID == _eActID ||
            CustomActInstantReplacement(CachedActID) == _eActID) {
            return;
        }

        actPlayback.RequestAct(_eActID, true);

        // Updating by 0 seconds applies the new act at once instead of waiting for the next
        // playback update; this is done only when actSCO exists.
        if (_bForceUpdateAct && (null != actPlayback.actSCO)) {
            actPlayback.UpdateAct(0.0f);
        }
    }

    /// <summary>
    /// Count is the enum's last member, so valid indexes are 0 to 9 and Count itself is rejected.
    /// </summary>
    private const int c_nFacialExpressionCount = (int)FacialExpression.Count;

    /// <summary>
    /// Returns -1, with a logged error, for values outside 0..Count-1. For example,
    /// FacialExpression.Count gives 10, which is out of range, so the result is -1.
    /// </summary>
    private int FacialExpressionToIndex(FacialExpression _eFacialExpression) {
        int nExpression = (int)_eFacialExpression;

        if (nExpression < 0 || nExpression >= c_nFacialExpressionCount) {
            Debug.LogError($"{nameof(_eFacialExpression)}: {_eFacialExpression} out of range!");
            return -1;
        }

        return nExpression;
    }

    /// <summary>
    /// Always caches the value, even before loading, so RequestLoadCharacter can apply it. An
    /// unchanged value returns early without touching the model.
    /// </summary>
    public void SetFacialExpressionEyes(FacialExpression _eFacialExpressionEyes) {
        if (m_eCachedFacialExpressionEyes == _eFacialExpressionEyes) { return; }

        m_eCachedFacialExpressionEyes = _eFacialExpressionEyes;
        ReflectFacialExpressionEyes(false);
    }

    /// <summary>
    /// The during-loading flag bypasses the loaded check for the load sequence; other callers are
    /// skipped while nothing is loaded.
    /// </summary>
    private void ReflectFacialExpressionEyes(bool _bReflectDuringLoading)
    {
        if (!_bReflectDuringLoading)
        {
            if (!IsCharacterModelLoaded)
            {
                return;
            }
        }

        if (!CheckCharacterSecondaryAnimationSafeWithError()) { return; }

        int facial_id = FacialExpressionToIndex(m_eCachedFacialExpressionEyes);
        if (-1 == facial_id) { return; }

        m_characterSecondaryAnimation.facial_id_eyes = facial_id;
    }

    public void SetFacialExpressionMouth(FacialExpression _eFacialExpressionMouth) {
        if (m_eCachedFacialExpressionMouth == _eFacialExpressionMouth) { return; }

        m_eCachedFacialExpressionMouth = _eFacialExpressionMouth;
        ReflectFacialExpressionMouth(false);
    }

    private void ReflectFacialExpressionMouth(bool _bReflectDuringLoading)
    {
        if (!_bReflectDuringLoading)
        {
            if (!IsCharacterModelLoaded)
            {
                return;
            }
        }

        if (!CheckCharacterSecondaryAnimationSafeWithError()) { return; }

        int facial_id = FacialExpressionToIndex(m_eCachedFacialExpressionMouth);
        if (-1 == facial_id) { return; }

        m_characterSecondaryAnimation.facial_id_mouth = facial_id;
    }

    public void SetFacialExpressionAll(FacialExpression _eFacialExpression) {
        SetFacialExpressionEyes(_eFacialExpression);
        SetFacialExpressionMouth(_eFacialExpression);
    }

    public void SetAimTarget(Transform _aimTarget) {
        if (!CheckCharacterSecondaryAnimationSafeWithError()) { return; }

        if (null == _aimTarget) {
            Debug.LogError("null _aimTarget!");
            return;
        }

        m_characterSecondaryAnimation.node_Target = _aimTarget;
    }

    /// <summary>
    /// Writes through the secondary animation field directly, with no null check.
    /// </summary>
    public void ClearAimTarget() {
        m_characterSecondaryAnimation.node_Target = null;
    }

    /// <summary>
    /// A plain cast of the enum value: Default 0, Off 1, Small 2, Large 3.
    /// </summary>
    private int FacialConditionLevelToIndex(FacialConditionLevel _eFacialConditionLevel)
    {
        return (int)_eFacialConditionLevel;
    }

    public void SetBlushLevel(FacialConditionLevel _eFacialConditionLevel)
    {
        if (!CheckCharacterSecondaryAnimationSafeWithError()) { return; }

        int effect_blush = FacialConditionLevelToIndex(_eFacialConditionLevel);
        if (-1 == effect_blush) { return; }

        m_characterSecondaryAnimation.facial_effect_blush = effect_blush;
    }

    private void ResetBlushLevelToDefault() {
        SetBlushLevel(FacialConditionLevel.Default);
    }

    public void SetPalenessLevel(FacialConditionLevel _eFacialConditionLevel)
    {
        if (!CheckCharacterSecondaryAnimationSafeWithError()) { return; }

        int effect_dark = FacialConditionLevelToIndex(_eFacialConditionLevel);
        if (-1 == effect_dark) { return; }

        m_characterSecondaryAnimation.facial_effect_dark = effect_dark;
    }

    private void ResetPalenessLevelToDefault()
    {
        SetPalenessLevel(FacialConditionLevel.Default);
    }

    public void SetDirtLevel(FacialConditionLevel _eFacialConditionLevel)
    {
        if (!CheckCharacterSecondaryAnimationSafeWithError()) { return; }

        int effect_dirt = FacialConditionLevelToIndex(_eFacialConditionLevel);
        if (-1 == effect_dirt) { return; }

        m_characterSecondaryAnimation.facial_effect_dirt = effect_dirt;
    }

    private void ResetDirtLevelToDefault()
    {
        SetDirtLevel(FacialConditionLevel.Default);
    }

    public void SetDamageLevel(FacialConditionLevel _eFacialConditionLevel)
    {
        if (!CheckCharacterSecondaryAnimationSafeWithError()) { return; }

        int effect_damage = FacialConditionLevelToIndex(_eFacialConditionLevel);
        if (-1 == effect_damage) { return; }

        m_characterSecondaryAnimation.facial_effect_damage = effect_damage;
    }

    private void ResetDamageLevelToDefault()
    {
        SetDamageLevel(FacialConditionLevel.Default);
    }

    public void SetSweatLevel(FacialConditionLevel _eFacialConditionLevel)
    {
        if (!CheckCharacterSecondaryAnimationSafeWithError()) { return; }

        int effect_sweat = FacialConditionLevelToIndex(_eFacialConditionLevel);
        if (-1 == effect_sweat) { return; }

        m_characterSecondaryAnimation.facial_effect_sweat = effect_sweat;
    }

    private void ResetSweatLevelToDefault()
    {
        SetSweatLevel(FacialConditionLevel.Default);
    }

    public void SetTearsLevel(FacialConditionLevel _eFacialConditionLevel)
    {
        if (!CheckCharacterSecondaryAnimationSafeWithError()) { return; }

        int effect_tear = FacialConditionLevelToIndex(_eFacialConditionLevel);
        if (-1 == effect_tear) { return; }

        m_characterSecondaryAnimation.facial_effect_tear = effect_tear;
    }

    private void ResetTearsLevelToDefault()
    {
        SetTearsLevel(FacialConditionLevel.Default);
    }

    /// <summary>
    /// SetEyesState writes the numeric value straight into facial_effect_excited.
    /// </summary>
    public enum EyesState
    {
        Default = 0,
        Blank   = 1,
        Normal  = 2,
        Sparkle = 3,
    }

    public void SetEyesState(EyesState _eEyesState)
    {
        if (!CheckCharacterSecondaryAnimationSafeWithError()) { return; }

        int facial_effect_excited = (int)_eEyesState;
        if (-1 == facial_effect_excited) { return; }

        m_characterSecondaryAnimation.facial_effect_excited = facial_effect_excited;
    }

    private void ResetEyesStateToDefault()
    {

        SetEyesState(EyesState.Default);
    }

    /// <summary>
    /// Writes the flag into PartsHide1. It logs and does nothing when the loaded ID is not Tsumugi.
    /// </summary>
    public void SetTsumugiHasSword(bool _bHasSword)
    {
        if (!CheckCharacterSecondaryAnimationSafeWithError()) { return; }
        if (!CheckLoadedCharacterIsTsumugiWithError()) { return; }

        m_characterSecondaryAnimation.PartsHide1 = _bHasSword;
    }

    /// <summary>
    /// Read once per load to choose the initial PartsHide2 value.
    /// </summary>
    protected virtual bool TsumugiHasInvertedCurseOnLoad { get { return false; } }

    public void SetTsumugiHasInvertedCurse(bool _bHasInvertedCurse)
    {
        if (!CheckCharacterSecondaryAnimationSafeWithError()) { return; }
        if (!CheckLoadedCharacterIsTsumugiWithError()) { return; }

        m_characterSecondaryAnimation.PartsHide2 = _bHasInvertedCurse;
    }

    /// <summary>
    /// Returns null until loading finishes, even though the component already exists during the
    /// load.
    /// </summary>
    public LipSyncController LipSyncController {
        get {
            if (!IsCharacterModelLoaded) {
                return null;
            }
            return m_lipSyncController;
        }
    }

    /// <summary>
    /// Passes the lip sync controller only when requested. Before any load the field is null, so no
    /// controller is passed even then.
    /// </summary>
    public CriAtomSourceController PlayVoice(App.DataTableSE.ID _eVoiceSEID, bool _bUseLipSync)
    {
        return SoundPlayerGF.Instance.PlaySEFromTableID(_eVoiceSEID, null, null, App.DataTableSESelectorLabel.ID.NONE, (_bUseLipSync)? m_lipSyncController : null);
    }

    /// <summary>
    /// Set true by RequestVoicedStatementActAndExpression; nothing in this class sets it back to
    /// false.
    /// </summary>
    public bool IsSpeaking {
        get { return m_bIsSpeaking; }
        set { m_bIsSpeaking = value; }
    }

    /// <summary>
    /// Converts the statement's table integers into act, expression, level and eyes-state enums and
    /// applies each one. The pose is applied only when animation is requested; the expressions and
    /// levels are always applied.
    /// </summary>
    public void RequestVoicedStatementActAndExpression(ref App.DataTableVoicedStatement.DataPack _statementDatum, bool _bPlayAnimation)
    {
        IsSpeaking = true;

        if (_bPlayAnimation) {
          ApplyStatementPoseActID(EnumUtils.IntCast<App.DataTableAct.ID>(_statementDatum.poseActID));
        }

        SetFacialExpressionEyes(EnumUtils.IntCast<FacialExpression>(_statementDatum.eyesExpression3D));
        SetFacialExpressionMouth(EnumUtils.IntCast<FacialExpression>(_statementDatum.mouthExpression3D));

        SetBlushLevel(EnumUtils.IntCast<FacialConditionLevel>(_statementDatum.blushLevel3D));
        SetPalenessLevel(EnumUtils.IntCast<FacialConditionLevel>(_statementDatum.palenessLevel3D));
        SetEyesState(EnumUtils.IntCast<EyesState>(_statementDatum.eyesState3D));
    }

    protected virtual void ApplyStatementPoseActID(App.DataTableAct.ID _ePoseActID) {
        RequestSetAct(_ePoseActID);
    }

    /// <summary>
    /// The child is parented with worldPositionStays false when a parent is given. Create is called
    /// here because RunCreateOnAwake is false, and that call sets m_transform through OnCreate.
    /// </summary>
    public static T FactoryCreate<T>(Transform _parent) where T : MenuSceneCharacterController
    {
        GameObject goChild = new GameObject();
        if (null != _parent) {
            goChild.transform.SetParent(_parent, false);
        }
        goChild.name = "CharacterController";
        T characterController = goChild.AddComponent<T>();
        characterController.Create();

        return characterController;
    }

    protected override bool RunCreateOnAwake { get { return false; } }

    protected override void OnCreate()
    {
        base.OnCreate();

        m_transform = this.transform;
    }

    protected override Func<CancellationToken, UniTask> AsyncInitFunc { get { return AsyncInit; } }

    /// <summary>
    /// The component stays disabled until the game frame reports ready and the menu character table
    /// is fetched. The frame wait is cancelled by the app token, not by the token passed in.
    /// </summary>
    private async UniTask AsyncInit(CancellationToken _cancellationToken)
    {
        enabled = false;

        await GameFrame.AllReadyWaitTask().WithCancellation(GameFrame.appCancelToken);

        // A zero-frame delay resumes on the next Update step, not in the same call.
        await UniTask.DelayFrame(0, PlayerLoopTiming.Update);

        m_menuCharacterTable = DataTable.Instance.GetTable<App.DataTableMenuCharacter>();

        await DoAdditionalAsyncInit(_cancellationToken);

        enabled = true;

    }

    protected virtual async UniTask DoAdditionalAsyncInit(CancellationToken _cancellationToken)
    {

    }

    /// <summary>
    /// Frees the actor and lip sync controller before dropping the table and transform references.
    /// </summary>
    protected override void DoDispose()
    {
        base.DoDispose();

        ReleaseCharacter();

        m_menuCharacterTable = null;
        m_transform = null;
    }



    /// <summary>
    /// Filled in by AsyncInit; RequestLoadCharacter reads character data from it.
    /// </summary>
    private App.DataTableMenuCharacter m_menuCharacterTable;

    private Transform m_transform;

    private GameObject m_characterModelGO;
    private Actor m_characterActor;
    private SecondaryAnimation_char m_characterSecondaryAnimation;
    private Transform m_characterModelTransform;

    /// <summary>
    /// World euler angles captured on load right after parenting; the base
    /// CharacterModelInitialEulerAngles returns them for resets.
    /// </summary>
    private Vector3 m_characterModelInitialEulerAngles = Vector3.zero;



    private bool m_bIsCharacterModelLoaded;

    protected const App.DataTableAct.ID c_eDefaultActID = App.DataTableAct.ID.ADV_POSE08;

    private App.DataTableMenuCharacter.ID m_eLoadedMenuCharacterID = App.DataTableMenuCharacter.ID.NONE;



    public enum FacialExpression
    {
        Pained = 0,
        Joyful,
        Angered,
        Sorrowful,
        Relaxed,
        Surprised,
        Serious,
        Weary,
        Amazed,
        Fearful,

        Count,
    }

    /// <summary>
    /// Both cached expressions start as Relaxed, so the first load shows Relaxed unless something
    /// was set earlier.
    /// </summary>
    private const FacialExpression c_eDefaultFacialExpression = FacialExpression.Relaxed;
    private FacialExpression m_eCachedFacialExpressionEyes = c_eDefaultFacialExpression;
    private FacialExpression m_eCachedFacialExpressionMouth = c_eDefaultFacialExpression;



    public enum FacialConditionLevel
    {
        Default = 0,
        Off,
        Small,
        Large,
    }



    private const bool c_bDefaultTsumugiHasSword = true;
    private const bool c_bDefaultTsumugiHasInvertedCurse = false;



    private LipSyncController m_lipSyncController;

    private bool m_bIsSpeaking;
};
