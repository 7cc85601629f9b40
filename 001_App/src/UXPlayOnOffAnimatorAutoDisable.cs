using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Animator that switches itself off when the state named by m_asmNameForEnd is entered. "Off"
/// means the GameObject goes inactive when m_setGameObjectInactive is set; otherwise the Animator
/// and this component are disabled.
/// </summary>
public class UXPlayOnOffAnimatorAutoDisable : UXPlayOnOffAnimator
{
    #region 인스펙터

    /// <summary>
    /// 종료 시에 게임 오브젝트를 비활성화할 것인지.
    /// </summary>
    [SerializeField]
    private bool m_setGameObjectInactive;

    #endregion 인스펙터

    /// <summary>
    /// This is null until OnCreate and again after DoDispose, so every read must allow for null.
    /// </summary>
    private UnityEvent m_onCompleteEvent;

    [SerializeField]
    private string m_asmNameForEnd = "End";
    /// <summary>
    /// This stays -1 until OnCreate resolves the end state's full path hash. OnAnimEnter compares
    /// entered states against it.
    /// </summary>
    private int m_nASMStateForEnd = -1;

    /// <summary>
    /// 로직에 꽤나 복잡하게 연관되어 있는 연출이므로 유의.
    /// 함부로 nullable화 하지 말 것.
    /// </summary>
    public UnityEvent OnCompleteEvent
    {
        get { return m_onCompleteEvent; }
    }

    #region 애니메이션 진행 확인

    /// <summary>비활성화 시 바로 해제해 주어야 함.</summary>
    [SerializeField]
    private bool m_autoDisableIfRedisplayedWhenNotPlaying;

    /// <summary>
    /// 애니메이션의 뒷정리가 활성(Enable) 플래그에 종속되어 있다면 true, 게임 오브젝트의 존재에 종속되어 있다면 false.
    /// </summary>
    public bool IsAnimatorEnabled
    {
        get
        {
            // The getter reads the same flag the setter writes, so a disabled Animator on an
            // active object counts as on when m_setGameObjectInactive is set.
            if (m_setGameObjectInactive)
                return gameObject.activeSelf;
            else
                return Animator.enabled;
        }
        protected set
        {
            if (m_setGameObjectInactive)
                gameObject.SetActive(value);
            else
            {
                Animator.enabled = value;
                // The component is disabled together with the Animator, so its Unity callbacks
                // stop as well.
                enabled = value;
            }

            // Every switch-off raises OnCompleteEvent. That includes skips, the end state, the
            // switch-off during creation and the one on redisplay.
            if (!value)
                OnCompleteEvent?.Invoke();
        }
    }

    /// <inheritdoc/>
    public override bool IsPlaying
    {
        get
        {
            // While the Animator is inactive or disabled, this reports not playing whatever the
            // base flag says.
            if (Animator.isActiveAndEnabled)
                return base.IsPlaying;
            else
                return false;
        }
        set
        {
            // Only true switches the Animator on. False leaves switching off to the end state or
            // SkipPlaying.
            if (value)
            {
                SetIsPlayingFlag();
                IsAnimatorEnabled = value;
            }

            base.IsPlaying = value;
        }
    }

    #endregion 애니메이션 진행 확인

    #region 애니메이션 제어 실행

    /// <summary>리셋을 위해 껐다 켜는 방식으로 재생을 시작합니다.</summary>
    /// <remarks>컴포넌트 활성화 타이밍에 사용하면 간헐적으로 재생되지 않는 버그가 있음.</remarks>
    public void PlayHardReset()
    {
        // Toggling the GameObject off and on makes the Animator start again from its default
        // state, unless the Animator is set to keep its state on disable.
        if (IsPlaying)
        {
            gameObject.SetActive(false);
            IsPlaying = false;
            gameObject.SetActive(true);
        }

        IsPlaying = true;
    }

    /// <summary>연출이 재생 중이더라도 스킵합니다.</summary>
    public void SkipPlaying()
    {
        // When nothing is playing this does nothing, so OnCompleteEvent is not raised a second
        // time for an animator that is already off.
        if (!IsPlaying) return;

        base.IsPlaying = false;
        IsAnimatorEnabled = false;
    }

    #endregion 애니메이션 제어 실행

    #region 리스너

    private void OnAnimEnter(Animator _animator, AnimatorStateInfo _stateInfo, int _nLayerIndex)
    {
        // The entry callback is registered for every state, and only the end state gets past this
        // check.
        if (m_nASMStateForEnd != _stateInfo.fullPathHash)
            return;

        // The animator is switched off first, so overrides of OnAnimationEnd run after
        // OnCompleteEvent has fired.
        base.IsPlaying = false;
        IsAnimatorEnabled = false;

        OnAnimationEnd();
    }

    protected virtual void OnAnimationEnd() { }

    #endregion 리스너

    #region EventReceiver

    protected override void OnEnable()
    {
        base.OnEnable();

        // Registration repeats on every enable.
        if (null != Animator)
            AnimatorStateMachineBehaviourUtils.RegisterOnEnterEventAll(Animator, OnAnimEnter);

        if (m_autoDisableIfRedisplayedWhenNotPlaying)
        {
            // When the object is shown again after creation while nothing is playing, it is
            // switched straight back off, so it does not animate on its own.
            if (IsCreated
                && !IsPlaying)
            {
                IsAnimatorEnabled = false;
            }
        }
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        // Only the first hash is used, so the end state must sit in "Base Layer".
        int[] nASMStateForEndArray
            = AnimatorStateMachineBehaviourUtils.GenerateAnimStateFullPathHashArray(new string[] { m_asmNameForEnd }, true, "Base Layer");

        m_nASMStateForEnd = nASMStateForEndArray[0];

        // 이벤트가 null인 NPE를 방지하기 위해 생성.
        m_onCompleteEvent = new UnityEvent();

        // 생성 초기에는 애니메이터를 끕니다.
        IsAnimatorEnabled = false;
    }

    /// <summary>
    /// After this, OnCompleteEvent returns null. The ?. in the IsAnimatorEnabled setter relies on
    /// that.
    /// </summary>
    protected override void DoDispose()
    {
        if (null != m_onCompleteEvent)
        {
            m_onCompleteEvent.RemoveAllListeners();
            m_onCompleteEvent = null;
        }

        m_asmNameForEnd = null;

        base.DoDispose();
    }

    #endregion EventReceiver
}
