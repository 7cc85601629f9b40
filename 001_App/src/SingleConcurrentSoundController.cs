/*
 * Lets only one sound be tracked at a time and runs a completion callback when it ends. A sound is
 * started from a table ID or taken from an existing CriAtomSourceController. The controller then
 * subscribes to that source's usage-ended event. When the event fires, CancelCurrent drops the
 * reference and invokes the callback, after which IsSoundOver is true again.
 */
using System;
using App;
using App.Core;
using Rensaren.GameFrame;
using UnityEngine;
using UnityEngine.Assertions;


public class SingleConcurrentSoundController : IDisposable
{
    private CriAtomSourceController m_playingSoundRef;
    private Action m_completeSoundAction;

    public bool IsSoundOver
    {
        get
        {
            // With no tracked sound, or one whose object is inactive, a new sound may start.
            if(null == m_playingSoundRef) { return true; }
            return !m_playingSoundRef.IsActive;
        }
    }

    private void StartPlayingSoundCommon()
    {
        if(null != m_playingSoundRef)
        {
            m_playingSoundRef.OnUsageEndedEvent.AddListener(OnSoundUsageEndedEvent);
        }
    }
    public bool StartPlayingSound(DataTableSE.ID _eSEID, LipSyncController _lipSyncController = null)
    {
        if(!IsSoundOver)
        {
            Debug.LogError($"Tried to call while already in use! (_eSEID: {_eSEID})");
            return false;
        }

        if(DataTableSE.ID.NONE == _eSEID)
        {
            Debug.LogError($"Tried to call with NONE _eSEID!");
            return false;
        }

        m_playingSoundRef = CartridgeBase<SoundPlayerGF>.Instance.PlaySEFromTableID(_eSEID, null, null, _lipSyncController: _lipSyncController);
        StartPlayingSoundCommon();

        // Fails when the sound player returns no controller; no listener is added in that case.
        return null != m_playingSoundRef;
    }
    public bool StartPlayingSound(CriAtomSourceController _externalAsc)
    {
        if(!IsSoundOver)
        {
            Debug.LogError($"Tried to call while already in use!");
            return false;
        }

        if(null == _externalAsc)
        {
            Debug.LogError($"null _externalAsc!");
            return false;
        }

        m_playingSoundRef = _externalAsc;
        StartPlayingSoundCommon();
        return null != m_playingSoundRef;
    }
    private void OnSoundUsageEndedEvent(CriAtomSourceController _asc)
    {
        CancelCurrent();
    }
    public void CancelCurrent()
    {
        // The listener is removed so an ended pooled controller does not call back into this
        // object on a later use.
        if(null != m_playingSoundRef)
        {
            m_playingSoundRef.OnUsageEndedEvent.RemoveListener(OnSoundUsageEndedEvent);
        }
        m_playingSoundRef = null;

        // The callback runs even when nothing was being tracked.
        CompleteSound();
    }
    public void StopCurrentFromEndedEvent()
    {
        if(null == m_playingSoundRef) { return; }
        if(!m_playingSoundRef.IsInUse) { return; }
        // The listener is removed before Stop, so ending the sound this way does not invoke the
        // completion callback, and the reference stays set.
        m_playingSoundRef.OnUsageEndedEvent.RemoveListener(OnSoundUsageEndedEvent);
        m_playingSoundRef.Stop();
    }
    private void CompleteSound() { m_completeSoundAction?.Invoke(); }


    public SingleConcurrentSoundController(Action _completeSoundAction)
    {
        m_completeSoundAction = _completeSoundAction;
    }
    public void Dispose()
    {
        // The callback is cleared first, so the usage-ended event raised by Stop reaches
        // CancelCurrent without invoking it.
        m_completeSoundAction = null;
        if(null!=m_playingSoundRef)
        {
            m_playingSoundRef.Stop();
            m_playingSoundRef = null;
        }
    }
}
