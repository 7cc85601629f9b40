/*
 * Drives one result row through its animator. Entering the wait state after the intro starts the
 * count-up sound and a TimedTask, whose progress the owner turns into text. When the task
 * completes, the sound stops and the row either plays the rank-badge state or jumps to the end.
 * Entering the final wait state marks the row finished and raises OnCompleteEvent. InitDisplay
 * must run before the animation so the completion listeners exist; SkipAnim finishes the count-up
 * and lands on the final state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Cysharp.Threading.Tasks;
using UnityEngine.Events;
using App;

public class UXBResultScoreElement : UXFormattedAnimator
{
    /// <summary>
    /// Indexes into m_asmStateFullPathHashArray; the values must match the order of the names
    /// passed in OnCreate.
    /// </summary>
    private static class ASMState
    {
        public const int Scrore_In = 0;
        public const int Score_In_Wait = 1;
        public const int Score_Rank_In = 2;
        public const int Score_Rank_In_Wait = 3;

        public const int count = 4;
    }

    [Header("Component Reference")]

    [Tooltip("数え上げるスコア")]
    [SerializeField]
    private UXFormattedText m_scoreNumberText;
    [Tooltip("過去記録を更新しているか")]
    [SerializeField]
    private UXFormattedText m_newRecordText;

    [Tooltip("ランクアイコン")]
    [SerializeField]
    private UXFormattedImage m_rankIcon;
    [Tooltip("ランクアイコン（演出用）")]
    [SerializeField]
    private UXFormattedImage m_rankAdditionalIcon;

    /// <summary>
    /// Full-path hashes of the four states under Base Layer, in ASMState order.
    /// </summary>
    private int[] m_asmStateFullPathHashArray;

    /// <summary>
    /// ASMState index of the last entered state, or -1 for a state that is not in the array.
    /// </summary>
    private int m_currentAnimState;

    private bool m_isPlaying;
    public bool IsPlaying => m_isPlaying;

    private bool m_isFinish;
    public bool IsFinish => m_isFinish;

    /// <summary>
    /// True only before the row's animation has started. UXBResultMainUI.AdvanceScoreElement uses
    /// it to pick the next row.
    /// </summary>
    public bool IsAcceptAnimStart => !m_isPlaying && !m_isFinish;    // アニメーション待ちかどうか

    private bool m_isHighScore;
    private bool m_isHighRank;

    // カウントアップ演出用
    private TimedTask m_timedTask;
    public TimedTask TextRollTimedTask => m_timedTask;

    public UnityEvent OnCompleteEvent => m_onCompleteEvent;
    private UnityEvent m_onCompleteEvent = new UnityEvent();

#region 継承処理

    protected override void OnCreate()
    {
        m_scoreNumberText.Create();
        m_newRecordText.Create();
        m_rankIcon.Create();
        m_rankAdditionalIcon.Create();

        m_asmStateFullPathHashArray = AnimatorStateMachineBehaviourUtils.GenerateAnimStateFullPathHashArray(
            new string[] { "Scrore_In", "Score_In_Wait", "Score_Rank_In", "Score_Rank_In_Wait" }, true, "Base Layer");

        // Count-up timer created with 0.5f; it is restarted whenever Score_In_Wait is entered.
        m_timedTask = new TimedTask(0.5f, false);
    }
    #endregion

    /// <summary>
    /// 初期化
    /// </summary>
    public void InitDisplay(bool isHighScore, bool isHighRank)
    {
        // Resets the play state and registers the TimedTask completion listeners. It only adds
        // listeners; SkipAnim is what removes them.
        m_currentAnimState = 0;
        m_isPlaying = false;
        m_isFinish = false;
        m_isHighScore = isHighScore;
        m_isHighRank = isHighRank;

        m_newRecordText.gameObject.SetActive(m_isHighScore);

        // High-rank rows play the rank-badge state after counting; the others jump to the final
        // state through SkipAnim.
        if (m_isHighRank)
        {
            m_timedTask.OnCompleteEvent.AddListener(PlayScoreRankIn);
        }
        else
        {
            m_timedTask.OnCompleteEvent.AddListener(SkipAnim);
        }
        m_timedTask.OnCompleteEvent.AddListener(StopCountUpSE);
    }


    private void PlayScoreRankIn()
    {
        Rensaren.GameFrame.CartridgeBase<App.Core.SoundPlayerGF>.Instance.PlaySEFromTableID(App.DataTableSE.ID.SE_RESULT_SHOW_RANKBADGE);
        Animator.Play(m_asmStateFullPathHashArray[ASMState.Score_Rank_In]);
    }

    private void StopCountUpSE()
    {
        // 数え上げSEを停止する
        if (Rensaren.GameFrame.CartridgeBase<App.Core.SoundPlayerGF>.Instance.IsPlayingSEFromTableID(App.DataTableSE.ID.SE_RESULT_VALUE_COUNTUP))
        {
            Rensaren.GameFrame.CartridgeBase<App.Core.SoundPlayerGF>.Instance.StopSEFromTableID(App.DataTableSE.ID.SE_RESULT_VALUE_COUNTUP);
        }
    }
#region Anim Event
    private void OnEnable()
    {
        if (Animator == null)
        {
            CacheReferences();
        }

        // Registers OnAnimEnter for state-enter notifications. m_isPlaying is set so that the row
        // no longer counts as waiting.
        AnimatorStateMachineBehaviourUtils.RegisterOnEnterEventAll(Animator, OnAnimEnter);

        m_isPlaying = true;
    }

    private void OnAnimEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        // States not in the array give -1 from IndexOf and fall through to default.
        m_currentAnimState = Array.IndexOf(m_asmStateFullPathHashArray, stateInfo.fullPathHash);

        switch (m_currentAnimState)
        {
            case ASMState.Scrore_In:
                break;
            case ASMState.Score_In_Wait:

                // 数え上げスタート
                StartScoreRoll();

                break;
            case ASMState.Score_Rank_In:
                break;
            // Final state: the row is finished, so IsAcceptAnimStart stays false and the owner's
            // listener moves on to the next row.
            case ASMState.Score_Rank_In_Wait:

                m_isPlaying = false;
                m_isFinish = true;

                m_onCompleteEvent?.Invoke();

                break;
            default:
                break;
        }
    }
#endregion
    private void StartScoreRoll()
    {
        Rensaren.GameFrame.CartridgeBase<App.Core.SoundPlayerGF>.Instance.PlaySEFromTableID(App.DataTableSE.ID.SE_RESULT_VALUE_COUNTUP, true);
        m_timedTask.RestartExec();
    }

    /// <summary>
    /// Removes the branch listener first, so completing the task here neither re-enters SkipAnim
    /// nor plays the rank-badge state. The remaining listeners, such as the owner's final-text
    /// handlers and StopCountUpSE, still run.
    /// </summary>
    public void SkipAnim()
    {
        if (Animator == null)
        {
            CacheReferences();
        }

        if (m_isHighRank)
        {
            m_timedTask.OnCompleteEvent.RemoveListener(PlayScoreRankIn);
        }
        else
        {
            m_timedTask.OnCompleteEvent.RemoveListener(SkipAnim);
        }

        // タイムアウトするまで待たず強制的にやる
        if (m_timedTask.IsRunning)
        {
            // A running task is forced to finish. An idle task has its completion listeners
            // invoked directly, so the final values still appear.
            m_timedTask.ForceCompleteExec();
        }
        else
        {
            m_timedTask.OnCompleteEvent.Invoke();
        }
        m_timedTask.OnCompleteEvent.RemoveListener(StopCountUpSE);

        // アニメーションも最後の状態にする
        Animator.Play(m_asmStateFullPathHashArray[ASMState.Score_Rank_In_Wait]);
        // m_currentAnimState is set directly as well, without waiting for the enter callback.
        m_currentAnimState = ASMState.Score_Rank_In_Wait;
    }

    public void SetRankIcon(Sprite sprite)
    {
        // The static icon and the effect icon show the same sprite.
        m_rankIcon.Sprite = sprite;
        m_rankAdditionalIcon.Sprite = sprite;
    }

    public void SetScoreText(string text)
    {
        m_scoreNumberText.SetTextBasic(text);
    }

    protected override void DoDispose()
    {
        base.DoDispose();
        m_scoreNumberText?.Dispose();
        m_newRecordText?.Dispose();
        m_rankIcon?.Dispose();
        m_rankAdditionalIcon?.Dispose();
        m_timedTask?.Dispose();


        m_scoreNumberText = null;
        m_newRecordText = null;
        m_rankIcon = null;
        m_rankAdditionalIcon = null;
        m_timedTask = null;
        m_asmStateFullPathHashArray = null;

        // The owner's AdvanceScoreElement listener is removed along with any others.
        m_onCompleteEvent?.RemoveAllListeners();
        m_onCompleteEvent = null;
    }


}
