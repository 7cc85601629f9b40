/*
 * Specialises the menu character controller for talk events. It creates the actor as a drama actor
 * and waits one extra Update frame at the end of async setup, before the loaded flag is set. It
 * also lets callers attach an object to the model's spine node.
 */
using System;
using System.Threading;
using Cysharp.Threading.Tasks;
using Rensaren.GameFrame;
using App.Core;
using UnityEngine;
using UniRx;


public sealed class TalkEventCharacterController : MenuSceneCharacterController
{
    /// <summary>
    /// Passed to CreateActor as its drama-actor argument.
    /// </summary>
    protected override bool IsForDramaActor { get { return true; } }

    /// <summary>
    /// Null, with a logged error, when the model has no secondary animation component, for example
    /// before a load.
    /// </summary>
    private Transform Node_Spine {
        get {
            if (!CheckCharacterSecondaryAnimationSafeWithError()) { return null; }
            return CharacterSecondaryAnimation.Node_Spine;
        }
    }

    public void AttachGameObjectToSpine(GameObject _go)
    {
        if (null == _go) {
            Debug.LogError("null _go!");
            return;
        }

        var transformParent = Node_Spine;
        if (null == transformParent) { return; }

        var transformGO = _go.transform;
        // The local position, angles and scale are reset afterward so the object sits exactly at
        // the spine origin with unit scale.
        transformGO.SetParent(transformParent, false);
        transformGO.localPosition = Vector3.zero;
        transformGO.localEulerAngles = Vector3.zero;
        transformGO.localScale = Vector3.one;
    }

    protected override async UniTask DoAdditionalAsyncCharacterSetup(bool _bRebuiltExistingContent, CancellationToken _cancellationToken)
    {
        await base.DoAdditionalAsyncCharacterSetup(_bRebuiltExistingContent, _cancellationToken);

        // The extra frame passes before the base load stores the loaded ID and sets the loaded
        // flag.
        await UniTask.DelayFrame(1, PlayerLoopTiming.Update);
    }
}
