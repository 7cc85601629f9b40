/*
 * Drives a character's five lip-sync weights from the audio analysed by a
 * CriLipsDeformerForAtomSource. AsyncInit waits for the game frame and the sound player to finish
 * loading, then instantiates the deformer prefab under this transform, waits for its analyzer and
 * leaves the controller inactive. StartSyncToAtomSource activates it and attaches the deformer to
 * a CriAtomSourceController. That attach succeeds only while the source's player is stopped, so it
 * must be called before the cue plays. Each update copies the analyser's vowel weights into the
 * character until the source stops being in use.
 */
using System;
using System.Resources;
using System.Threading;
using App.Core;
using CriWare;
using Cysharp.Threading.Tasks;
using UnityEngine;
using UniRx;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using Rensaren.GameFrame;


public class LipSyncController : UXFormattedComponent
{
    private const string c_sCriLipsDeformerForAtomSourceAddress = "SOUNDSYSTEM_CRILIPDEFORMERFORATOMSOURCE";

    private AsyncOperationHandle<GameObject> m_lipsDeformerGOHandle;

    private CriLipsDeformerForAtomSource m_deformerForAtomSource;
    private SecondaryAnimation_char      m_characterSecondaryAnimation;
    private CriAtomSourceController      m_syncedAtomSourceController;

    /// <summary>
    /// Enabling and disabling is tied to the deformer object's active state, and deactivation
    /// zeroes the lip-sync weights, so the face does not keep its last mouth shape.
    /// </summary>
    private bool IsActive
    {
        get => enabled;
        set
        {
            enabled = value;
            if(!value) { ClearFacialLipSync(); }
            if(null != m_deformerForAtomSource) { m_deformerForAtomSource.gameObject.SetActive(value); }
        }
    }

    public void RequestCancelUsage() 
    {
        if(!IsActive) { return; }
        IsActive = false;
    }

    protected bool IsCriLipsDeformerInit
    {
        get
        {
            // Both the deformer and its analyzer must exist before any sync is possible.
            if(null == m_deformerForAtomSource) { return false; }
            if(null == m_deformerForAtomSource.atomAnalyzer) { return false; }
            return true;
        }
    }

    public SecondaryAnimation_char CharacterSecondaryAnimation { get => m_characterSecondaryAnimation; set => m_characterSecondaryAnimation = value; }

    private void ClearFacialLipSync()
    {
        if(null == m_characterSecondaryAnimation) { return; }

        // Zeroes every entry, not just the five written by _update.
        int nLength = m_characterSecondaryAnimation.facial_lipSync.Length;
        for(int i = 0; i < nLength; ++i)
        {
            m_characterSecondaryAnimation.facial_lipSync[i] = 0f;
        }
    }

    public bool StartSyncToAtomSource(CriAtomSourceController _targetAtomSourceController)
    {
        m_syncedAtomSourceController = _targetAtomSourceController;
        IsActive = true;
        bool b = m_syncedAtomSourceController.RequestAttachToLipsDeformer(m_deformerForAtomSource);
        // A failed attach rolls the activation back so no update runs against an unsynced
        // deformer.
        if(!b) { IsActive = false; }
        return b;
    }


    protected override bool RunCreateOnAwake => false;
    protected override void OnCreate()
    {
        base.OnCreate();
    }
    protected override Func<CancellationToken, UniTask> AsyncInitFunc => AsyncInit;
    async private UniTask AsyncInit(CancellationToken _cancellationToken)
    {
        await GameFrame.AllReadyWaitTask().WithCancellation(GameFrame.appCancelToken);
        await UniTask.DelayFrame(0);
        // The deformer is loaded only after the sound player has finished loading.
        await UniTask.WaitUntil(()=> false == CartridgeBase<SoundPlayerGF>.Instance.IsLoading);

        (CriLipsDeformerForAtomSource deformerForAtomSource, AsyncOperationHandle<GameObject> lipsDeformerGOHandle) = 
            await AddressableUtils.LoadAndInstantiatePrefabWithComponent<CriLipsDeformerForAtomSource>(
                c_sCriLipsDeformerForAtomSourceAddress, transform);
        m_lipsDeformerGOHandle = lipsDeformerGOHandle;
        m_deformerForAtomSource = deformerForAtomSource;

        // The analyzer may appear after instantiation, so waiting on it keeps the first update
        // from touching a null analyzer.
        await UniTask.WaitUntil(()=> IsCriLipsDeformerInit);
        IsActive = false;
    }

    protected override Action<float> UpdateAction => _update;
    private void _update(float _fDeltaTime)
    {
        // Updates before creation completes are ignored, since the deformer may not exist yet.
        if(!IsCreated) { return; }

        if(null == m_syncedAtomSourceController)
        {
            ClearFacialLipSync();
            IsActive = false;
            return;
        }

        // Indices 0 to 4 take the a, i, u, e and o weights, so facial_lipSync must hold at least
        // five entries.
        m_deformerForAtomSource.atomAnalyzer.GetMorphTargetBlendAmountAsJapanese(out CriLipsMouth.MorphTargetBlendAmountAsJapanese morphBlendAmount);
        m_characterSecondaryAnimation.facial_lipSync[0] = morphBlendAmount.a;
        m_characterSecondaryAnimation.facial_lipSync[1] = morphBlendAmount.i;
        m_characterSecondaryAnimation.facial_lipSync[2] = morphBlendAmount.u;
        m_characterSecondaryAnimation.facial_lipSync[3] = morphBlendAmount.e;
        m_characterSecondaryAnimation.facial_lipSync[4] = morphBlendAmount.o;

        // Checked after copying, so the final frame of analysis is still applied before the sync
        // is released.
        if(!m_syncedAtomSourceController.IsInUse)
        {
            m_syncedAtomSourceController = null;
            IsActive = false;
        }
    }

    protected override void DoDispose()
    {
        base.DoDispose();
        // The analyzer is disposed before the instance is released and destroyed.
        if(null != m_deformerForAtomSource)
        {
            m_deformerForAtomSource.atomAnalyzer?.Dispose();
            Addressables.ReleaseInstance(m_deformerForAtomSource.gameObject);
            Destroy(m_deformerForAtomSource.gameObject);
            m_deformerForAtomSource = null;
        }
        // The load handle is released separately from the instance and only if the load produced a
        // valid handle.
        if(m_lipsDeformerGOHandle.IsValid())
        {
            Addressables.Release(m_lipsDeformerGOHandle);
        }
        m_characterSecondaryAnimation = null;
        m_syncedAtomSourceController = null;
    }
}
