using System;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// 재생 완료 시 중지될 재생 이벤트를 1개만 등록할 수 있는 Animator 제어 클래스.
/// </summary>
public class UXPlayOnOffAnimatorAutoDisableSingleAction : UXPlayOnOffAnimatorAutoDisable
{
    /// <summary>
    /// 근거 : 비슷한 컨셉의 PlayOnceAction과 그 시그니처를 맞춤.
    /// </summary>
    private Action m_onCompleteAction;

    /// <summary>
    /// 재생 완료 시 끝났음을 알리는 onComplete 액션을 가지고 있는지.
    /// </summary>
    private bool HasOnCompleteAction
    {
        get { return null != m_onCompleteAction; }
    }

    /// <summary>
    /// 재생하고, 완료 시 콜백을 띄웁니다.
    /// </summary>
    /// <remarks>
    /// 재생 완료 시 호출되는 action은 1개입니다.
    /// </remarks>
    public void PlayWithOnCompleteAction(Action _onCompleteAction)
    {
        // A second request while one is pending is logged and rejected, and the first callback
        // stays queued.
        if (HasOnCompleteAction)
        {
            Debug.LogError("Already has m_onCompleteAction queued!");
            return;
        }

        m_onCompleteAction = _onCompleteAction;
        IsPlaying = true;
    }

    private void OnCompleteEventAction()
    {
        if (!HasOnCompleteAction)
            return;

        // The callback runs before the field is cleared, so a PlayWithOnCompleteAction call made
        // from inside it is rejected.
        m_onCompleteAction();
        m_onCompleteAction = null;
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        // The listener is added after base.OnCreate, so the switch-off during creation does not
        // reach it.
        OnCompleteEvent.AddListener(OnCompleteEventAction);
    }

    protected override void DoDispose()
    {
        m_onCompleteAction = null;

        base.DoDispose();
    }
}
