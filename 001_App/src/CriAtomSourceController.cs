/*
 * Wraps one pooled CriAtomSource so that a single cue can be played, tracked and handed back to
 * its pool. PlayCue2D or PlayCue3D marks the instance in use, pushes sheet, volume, loop and pitch
 * to the source and starts the cue. From then on the fixed-update callback, fade-out completion or
 * Stop all lead to EndUsage. EndUsage resets state, notifies and clears the usage-ended listeners,
 * returns the instance to the master pool and only then clears the in-use flag. Lip-sync
 * attachment and auto-follow reparenting are optional extras that EndUsage also undoes.
 */
using System;
using App;
using App.Core;
using CriWare;
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Events;


[RequireComponent(typeof(CriAtomSource))]
public sealed class CriAtomSourceController : LauncherCartridgeBase<CriAtomSourceController>, IPoolSlave<CriAtomSourceController>
{
    [SerializeField] private CriAtomSource m_criAtomSource;
    private Transform m_transform;
    private bool m_bIsInUse = false;
    private CachedObjectList<CriAtomSourceController> m_masterPool;
    private bool m_bIsPausedCached = false;
    private bool m_bLoopCached = false;
    private int m_nCueId = -1;
    /// <summary>
    /// Holds the ID passed to SetSelectorLabel so callers can read it back; ClearSelectorLabels
    /// resets it to NONE.
    /// </summary>
    private DataTableSESelectorLabel.ID m_eCachedSelectorLabelID = DataTableSESelectorLabel.ID.NONE;
    /// <summary>
    /// The source's real volume is the product of this and m_dynamicVolume; only the dynamic part
    /// changes during a fade.
    /// </summary>
    private float m_staticVolume = s_fDefaultVolume;
    private float m_dynamicVolume = s_fDefaultVolume;
    private TimedTask m_fadeOutTimedTask = new TimedTask(s_fDefaultFadeOutDuration);
    [Serializable] public class ChangedEvent : UnityEvent<CriAtomSourceController> { }
    private ChangedEvent m_onUsageEndedEvent = new();
    /// <summary>
    /// Dynamic volume captured when a fade starts; each fade step scales from this value, not from
    /// the volume already lowered by the fade.
    /// </summary>
    private float m_fDynamicVolumeOnStartFade;
    private bool m_bIsVoice;
    private CriLipsDeformerForAtomSource m_deformerForAtomSource;
    /// <summary>
    /// Parent captured at init; auto-follow is detected by comparing the current parent against it.
    /// </summary>
    private Transform m_homeParent;
    //
    private static readonly float s_fDefaultPitch = 0F;
    private static readonly float s_fMinPitch = -2400F;
    private static readonly float s_fMaxPitch = 2400F;
    private static readonly float s_fDefaultVolume = 1F;
    private static readonly float s_fDefaultFadeOutDuration = 1F;

    /// <summary>
    /// _update is registered as the fixed-update callback, so completion is polled at the
    /// fixed-update rate.
    /// </summary>
    public override void Register() => Entry(null, _initialize, fixedUpdate: _update);
    private void _initialize(bool fromPool)
    {
        m_transform = gameObject.transform;
        m_fadeOutTimedTask.OnRefreshTimerProgressEvent.AddListener(FadeOutRefreshOnTimerProgress);
        m_fadeOutTimedTask.OnCompleteEvent.AddListener(FadeOutOnComplete);
        // Must run before any RequestStartAutoFollow, or the home parent would be the follow
        // target.
        m_homeParent = m_transform.parent;
    }
    protected override void OnDestroy()
    {
        base.OnDestroy();

        if(null != m_onUsageEndedEvent)
        {
            m_onUsageEndedEvent.RemoveAllListeners();
            m_onUsageEndedEvent = null;
        }

        m_homeParent = null;

        if(m_fadeOutTimedTask != null)
        {
            m_fadeOutTimedTask.Dispose();
            m_fadeOutTimedTask = null;
        }

        m_criAtomSource = null;  // unity managed so let unity manage it.
    }
    /// <summary>
    /// Polls every fixed step and ends usage once the source has stopped and is not paused.
    /// </summary>
    private void _update(float _fDeltaTime)
    {
        if(IsComplete)
        {
            // On Complete
            EndUsage();
        }
    }


    public CriAtomSource CriAtomSource => m_criAtomSource;
    private bool IsComplete
    {
        get
        {
            if(!IsAtomSourceComplete) { return false; }
            // A paused source can report a non-playing status; the cached pause flag stops that
            // from being read as finished.
            if(m_bIsPausedCached) { return false; }
            return true;
        }
    }
    private bool IsAtomSourceComplete
    {
        get
        {
            // Any status other than Playing or Prep counts as complete.
            if(CriAtomSourceBase.Status.Playing == m_criAtomSource.status
            || CriAtomSourceBase.Status.Prep == m_criAtomSource.status)
            {
                return false;
            }

            return true;
        }
    }
    public string CueSheet => m_criAtomSource.cueSheet;
    private string CueName => m_criAtomSource.cueName;
    public int CueId => m_nCueId;
    public DataTableSESelectorLabel.ID CachedSelectorLabelID => m_eCachedSelectorLabelID;
    public void SetSelectorLabel(string _sSelectorName, string _sLabelName, DataTableSESelectorLabel.ID _eSelectorLabelID)
    {
        m_eCachedSelectorLabelID = _eSelectorLabelID;
        m_criAtomSource.player.SetSelectorLabel(_sSelectorName, _sLabelName);
    }
    public void ClearSelectorLabels()
    {
        m_eCachedSelectorLabelID = DataTableSESelectorLabel.ID.NONE;
        m_criAtomSource.player.ClearSelectorLabels();
    }
    public bool IsActive => gameObject.activeInHierarchy;
    public bool IsInUse => m_bIsInUse;
    /// <summary>
    /// The cast means a pool of any other BaseCachedObject type throws here.
    /// </summary>
    public BaseCachedObject<CriAtomSourceController> MasterPool { set => m_masterPool = (CachedObjectList<CriAtomSourceController>)value;  }

    public bool IsPaused
    {
        get => m_criAtomSource.IsPaused();
        set
        {
            m_criAtomSource.Pause(value);
            // Cached so IsComplete can tell a pause from a real stop without querying the source.
            m_bIsPausedCached = value;
        }
    }
    public bool Loop
    {
        get => m_bLoopCached;
        set
        {
            m_criAtomSource.player.Loop(value);
            m_bLoopCached = value;
        }
    }

    public static float DefaultPitch => s_fDefaultPitch;
    public static float MinPitch => s_fMinPitch;
    public static float MaxPitch => s_fMaxPitch;
    public float Pitch
    {
        get => m_criAtomSource.pitch;
        // Out-of-range values are clamped, e.g. 3000 becomes 2400 and -5000 becomes -2400.
        set => m_criAtomSource.pitch = Mathf.Clamp(value, s_fMinPitch, s_fMaxPitch);
    }
    public static float DefaultVolume => s_fDefaultVolume;
    public float DynamicVolume
    {
        get => m_dynamicVolume;
        set
        {
            // Skips pushing volume when the value is unchanged, which matters because fade steps
            // write it on every tick.
            if(m_dynamicVolume == value) { return; }
            m_dynamicVolume = value;
            ReflectVolume();
        }
    }
    /// <summary>
    /// Example: static 0.5 and dynamic 0.8 give a source volume of 0.4.
    /// </summary>
    private float EffectiveVolume => m_staticVolume * m_dynamicVolume;
    private void ReflectVolume()
    {
        m_criAtomSource.volume = EffectiveVolume;
    }
    private void FadeOutRefreshOnTimerProgress(float _f)
    {
        // Each progress tick rescales the volume captured by StartFadeOut; completion then ends
        // usage through FadeOutOnComplete.
        DynamicVolume = MathUtils.InvertInTSpace(_f) * m_fDynamicVolumeOnStartFade;
    }
    private void FadeOutOnComplete()
    {
        EndUsage();
    }
    public void StartFadeOut(float _fDuration)
    {
        // The start volume must be captured before the timer restarts, so the first progress tick
        // already has a base to scale from.
        m_fDynamicVolumeOnStartFade = DynamicVolume;
        m_fadeOutTimedTask.RestartExec(_fDuration);
    }
    public bool IsFadingOut => m_fadeOutTimedTask.IsRunning;

    public void CancelFadeOut()
    {
        m_fadeOutTimedTask.StopExec();
    }
    public bool IsVoice => m_bIsVoice;
    public bool RequestAttachToLipsDeformer(CriLipsDeformerForAtomSource _deformerForAtomSource)
    {
        if(null == _deformerForAtomSource)
        {
            Debug.LogError($"_deformerForAtomSource is required!");
            return false;
        }

        // Any earlier deformer is released first, even when this request then fails.
        DetachFromLipsDeformer();

        CriAtomExPlayer player = CriAtomSource.player;
        // Attachment only goes ahead while the player is in Stop status, so a lip-sync request
        // must come before the cue is played.
        if(null == player
        || CriAtomExPlayer.Status.Stop != player.GetStatus())
        {
            return false;
        }

        bool b = _deformerForAtomSource.AttachToAtomSource(CriAtomSource);
        // The deformer is stored even when the attach reports false, so EndUsage will still detach
        // it.
        m_deformerForAtomSource = _deformerForAtomSource;
        return b;
    }
    private void DetachFromLipsDeformer()
    {
        if(null == m_deformerForAtomSource) { return; }
        m_deformerForAtomSource.atomAnalyzer.DetachFromAtomExPlayer(true);
        m_deformerForAtomSource = null;
    }
    public void Stop()
    {
        // An inactive instance is taken to be idle already, so nothing is ended or recalled twice.
        if(!IsActive) { return; }
        EndUsage();
    }
    private bool IsUsingAutoFollow => m_homeParent != m_transform.parent;
    public void RequestStartAutoFollow(Transform _targetTransform)
    {
        if(!m_bIsInUse)
        {
            Debug.LogError($"StartAutoFollow called when not in use!");
            return;
        }

        if(null == _targetTransform)
        {
            Debug.LogError($"null _targetTransform!");
            return;
        }

        // Reparenting makes the sound move with the target until RequestEndAutoFollow or EndUsage
        // puts it back under the home parent.
        m_transform.SetParent(_targetTransform);
    }
    public void RequestEndAutoFollow()
    {
        if(!IsUsingAutoFollow) { return; }
        m_transform.parent = m_homeParent;
    }
    private void EndUsage()
    {
        CancelFadeOut();
        // Unpausing before Stop clears the cached pause flag, so the next use does not start out
        // looking paused.
        IsPaused = false;
        m_criAtomSource.Stop();

        // Volumes are set on the fields directly; the next PlayCue pushes fresh values to the
        // source anyway.
        m_staticVolume = DefaultVolume;
        m_dynamicVolume = DefaultVolume;

        m_nCueId = -1;

        m_bIsVoice = false;

        DetachFromLipsDeformer();
        RequestEndAutoFollow();

        // Listeners run while IsInUse is still true; clearing them afterwards keeps them from
        // firing on the next use.
        m_onUsageEndedEvent.Invoke(this);
        m_onUsageEndedEvent.RemoveAllListeners();
        if(null == m_masterPool)
        {
            Debug.LogError($"m_masterPool still null at EndUsage!");
        }
        else
        {
            m_masterPool.RequestRecallTarget(this);
        }

        // Cleared last, after the instance has already gone back to the pool.
        m_bIsInUse = false;
    }
    public ChangedEvent OnUsageEndedEvent => m_onUsageEndedEvent;
    public void PlayCue2D(string _sCueSheet, int _nCueId, bool _bLoop, float _fPitch, float _fStaticVolume, float _fDynamicVolume, bool _bIsVoice)
    {
        // The object is activated before playing because IsActive and Stop depend on it.
        gameObject.SetActive(true);
        m_criAtomSource.use3dPositioning = false;
        PlayCue(_sCueSheet, _nCueId, _bLoop, _fPitch, _fStaticVolume, _fDynamicVolume, _bIsVoice);
    }
    public void PlayCue3D(string _sCueSheet, int _nCueId, Vector3 _vPos, bool _bLoop, float _fPitch, float _fStaticVolume, float _fDynamicVolume, bool _bIsVoice)
    {
        // The position is set before activation and before 3D positioning is switched on.
        m_transform.position = _vPos;
        gameObject.SetActive(true);
        m_criAtomSource.use3dPositioning = true;
        PlayCue(_sCueSheet, _nCueId, _bLoop, _fPitch, _fStaticVolume, _fDynamicVolume, _bIsVoice);
    }
    private void PlayCue(string _sCueSheet, int _nCueId, bool _bLoop, float _fPitch, float _fStaticVolume, float _fDynamicVolume, bool _bIsVoice)
    {
        m_bIsInUse = true;

        m_criAtomSource.cueSheet = _sCueSheet;
        
        // Both fields are written directly, bypassing the DynamicVolume equality check, so
        // ReflectVolume is called explicitly.
        m_dynamicVolume = _fDynamicVolume;
        m_staticVolume = _fStaticVolume;
        ReflectVolume();

        // Loop goes through the property so both the player and the cached flag are updated before
        // Play.
        Loop = _bLoop;
        m_criAtomSource.Play(_nCueId);

        m_nCueId = _nCueId;
        m_bIsVoice = _bIsVoice;
        Pitch = _fPitch;
    }
}
