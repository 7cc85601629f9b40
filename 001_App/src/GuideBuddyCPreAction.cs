/*
 * A guide with no behaviour of its own beyond disabling itself while paused, which the base late
 * update already does before calling it.
 */
using App.Core;
using Rensaren.GameFrame;
using UnityEngine;

[RequireComponent(typeof(Launcher))]
public sealed class GuideBuddyCPreAction : GuideBuddyBase
{

    protected override void OnInitialize()
    {
    }

    protected override void OnLateUpdate()
    {
        if (TimeKeeper.Instance.isPause)
        {
            this.DisableGuide();
            return;
        }

    }

    protected override void OnEnableGuide()
    {
    }

    protected override void OnDisableGuide()
    {
        
    }
}
