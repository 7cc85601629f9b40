/*
 * Drives an Animator from the base reactable's pointer states. Normal, highlighted and disabled
 * each reset every trigger and then fire one. The animator is switched off whenever the component
 * is marked non-functional.
 */
using System;
using Cysharp.Threading.Tasks;
using DG.Tweening;
using Rensaren.GameFrame;
using Rensaren.Tool.DataTable;
using Unity.Mathematics;
using UnityEngine;
using App.Core;
using Object = UnityEngine.Object;


public sealed class UXPointerReactableAnimated : UXPointerReactableBase
{
    [SerializeField]
    private Animator m_animator;

    private static class AnimParam
    {
        /// <summary>
        /// Normal and Disabled use the same trigger name, so a disabled control animates the same
        /// as an unhighlighted one. With only two distinct names, the three resets clear one name
        /// twice.
        /// </summary>
        public static string Normal = "Unselected";
        public static string Highlighted = "Selected";
        public static string Disabled = "Unselected";
    }

    protected override void OnReflectIsFunctional(bool _bIsFunctional)
    {
        base.OnReflectIsFunctional(_bIsFunctional);

        if (null != m_animator)
        {
            m_animator.enabled = _bIsFunctional;
        }
    }

    protected override void MakeNormal()
    {
        base.MakeNormal();
        SetAnimParamValue(AnimParam.Normal);
    }

    protected override void MakeHighlighted()
    {
        base.MakeHighlighted();
        SetAnimParamValue(AnimParam.Highlighted);
    }

    protected override void MakeDisabled()
    {
        base.MakeDisabled();
        SetAnimParamValue(AnimParam.Disabled);
    }

    private void SetAnimParamValue(string _sAnimParam)
    {
        // Triggers are skipped while the animator's object is inactive, so state changes made
        // while it is hidden are not queued for later.
        if (!m_animator.gameObject.activeInHierarchy)
        {
            return;
        }

        // Resetting every trigger first leaves only the new one pending. A fast
        // normal-highlight-normal change within one frame therefore leaves no stale trigger
        // behind.
        m_animator.ResetTrigger(AnimParam.Normal);
        m_animator.ResetTrigger(AnimParam.Highlighted);
        m_animator.ResetTrigger(AnimParam.Disabled);
        m_animator.SetTrigger(_sAnimParam);
    }

    protected override void OnCacheReferences()
    {
        base.OnCacheReferences();
    }

    protected override void DoDispose()
    {
        m_animator = null;

        base.DoDispose();
    }
}
