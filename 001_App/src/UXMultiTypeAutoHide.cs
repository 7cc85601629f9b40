/*
 * Base for an Animator-driven element with several enum-selected animations, which treats entering
 * one end state as completion. OnCreate turns each enum value's name, plus the configured
 * end-state name, into full-path hashes. Once created, OnEnable registers OnAnimEnter on the
 * Animator's state behaviours. StartAnim restarts the object and sets the AnimType integer;
 * entering the end state marks completion and calls OnAnimationEnd for subclasses. Deactivating
 * through IsActive fires OnCompleteEvent.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Rensaren.GameFrame;
using Rensaren.GameFrame.Cartridge;

/// <summary>
/// 複数タイプを持ち、アニメーション終了時に非表示にするクラス
/// </summary>
public abstract class UXMultiTypeAutoHide<TAnimType> : UXFormattedAnimator where TAnimType : System.Enum
{
    /// <summary>
    /// Animatorのパラメータ名定義
    /// </summary>
    private static class AnimParam
    {
        /// <summary>
        /// nameof yields "AnimType", which must match the Animator's integer parameter.
        /// </summary>
        public static string AnimType = nameof(AnimType);
    }


    /// <summary>
    /// This is the name of the Animator state that marks completion. It takes the slot after the
    /// last enum value.
    /// </summary>
    [SerializeField]
    string m_asmNameForEnd = "End";

    /// <summary>
    /// アニメーションが終了したか
    /// </summary>
    private bool m_bIsAnimationComplete = false;

    /// <summary>
    /// ASM名配列のFullPathHash値の配列
    /// </summary>
    private int[] m_asmStateFullPathHashArray = null;

    /// <summary>
    /// アニメーションタイプの数
    /// </summary>
    protected abstract int AnimTypeCount { get; }

    /// <summary>
    /// 表示か非表示か
    /// </summary>
    protected bool IsActive
    {
        get
        {
            return gameObject.activeSelf;
        }
        set
        {
            // Any set to false fires OnCompleteEvent, even when the object was already inactive;
            // setting true fires nothing.
            gameObject.SetActive(value);

            // 非アクティブはアニメ終了
            if (false == value)
            {
                if (null != OnCompleteEvent)
                {
                    OnCompleteEvent.Invoke();
                }
            }
        }
    }

    /// <summary>
    /// アニメーション中か。
    /// 名前は他システムと合わせる
    /// </summary>
    public bool IsPlaying
    {
        get
        {
            return IsActive;
        }
    }

    /// <summary>
    /// アニメーションのスタート
    /// </summary>
    public void StartAnim(TAnimType _eTAnimType)
    {
        // An active object is first deactivated, which fires OnCompleteEvent, and is then
        // reactivated so the Animator starts over.
        if (IsActive)
        {
            IsActive = false;
        }
        
        IsActive = true;

        // Completion is reset after activation. The (int)(object) unboxing cast that follows works
        // only when the enum's underlying type is int.
        m_bIsAnimationComplete = false;

        // アニメーションタイプを設定
        Animator.SetInteger(AnimParam.AnimType, (int) (object) _eTAnimType);
    }

    /// <summary>
    /// 終了AnimationIDのインデックス値。アニメーションタイプの数と同じ。
    /// </summary>
    private int EndAnimASMState
    {
        // Enum values take indices 0 to AnimTypeCount-1, so the end state sits at AnimTypeCount. A
        // three-value enum puts it at 3, with 4 states in all.
        get { return AnimTypeCount; }
    }

    /// <summary>
    /// ASMStateの数。END用のステートが必要なので、通常数+1
    /// </summary>
    private int ASMStateCount
    {
        get { return EndAnimASMState + 1; }
    }

    /// <summary>
    /// アニメーションが完了しているか
    /// </summary>
    public bool IsAnimationComplete
    {
        get
        {
            return m_bIsAnimationComplete;
        }
    }

    /// <summary>
    /// Animatorステート(ASM)が実行回数関係なく、 入った瞬間に完了とみなす。
    /// </summary>
    private void OnAnimEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // States missing from the array, and any state other than the end one, are ignored. Every
        // entry into the end state counts, including a repeated one.
        int nASMStateIndex = m_asmStateFullPathHashArray.IndexOf(stateInfo.fullPathHash);

        if (EndAnimASMState != nASMStateIndex)
        {
            return;
        }

        m_bIsAnimationComplete = true;

        OnAnimationEnd();
    }

    /// <summary>
    /// アニメーション終了時
    /// </summary>
    protected virtual void OnAnimationEnd()
    {
    }

    /// <summary>
    /// トランジション完了が呼ばれたときのイベント
    /// </summary>
    private UnityEvent m_onCompleteEvent;
    public UnityEvent OnCompleteEvent
    {
        get
        {
            return m_onCompleteEvent;
        }
    }

    void OnEnable()
    {
        // Before Create, the hash array and the event do not exist, so registration waits for a
        // later enable. StartAnim's reactivation also passes through here.
        if (!IsCreated)
        {
            return;
        }

        AnimatorStateMachineBehaviourUtils.RegisterOnEnterEventAll(Animator, OnAnimEnter);
    }

    protected override bool RunCreateOnAwake { get { return false; } }

    protected override void OnCreate()
    {
        base.OnCreate();

        // アニメーションIDの記録
        var aryASMName = new string[ASMStateCount];
        for (var nItr = 0; nItr < AnimTypeCount; ++nItr)
        {
            // Enum.GetName looks values up by integer, so the values must run 0, 1, 2 without gaps
            // for each name to land at its index.
            aryASMName[nItr] = System.Enum.GetName(typeof(TAnimType), nItr);
        }

        aryASMName[EndAnimASMState] = m_asmNameForEnd;

        // 名前配列からパス全体のハッシュ値の配列を作成
        m_asmStateFullPathHashArray = AnimatorStateMachineBehaviourUtils.GenerateAnimStateFullPathHashArray(aryASMName, true);

        // 完了通知初期化
        m_onCompleteEvent = new UnityEvent();
    }

    protected override void DoDispose()
    {
        if (m_onCompleteEvent != null)
        {
            m_onCompleteEvent.RemoveAllListeners();
            m_onCompleteEvent = null;
        }

        m_asmStateFullPathHashArray = null;
        m_asmNameForEnd = null;

        base.DoDispose();
    }
}
