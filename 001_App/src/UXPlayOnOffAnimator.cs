/*
 * Drives an Animator bool, named Play by default, from the IsPlaying property and keeps the
 * requested value in a field. The bool is only pushed while the Animator is active and enabled and
 * the name is non-empty. OnEnable pushes true again if playing was requested while the Animator
 * was inactive.
 */
using System;
using UnityEngine;
using Rensaren.GameFrame;
using UnityEngine.Events;

/// <summary>
/// オンオフアニメーターのPlayプロパティだけの実装を集めたもの。
/// </summary>
public class UXPlayOnOffAnimator : UXFormattedAnimator
{
    /// <summary>
    /// アニメーション終了時に戻す用のbool
    /// </summary>
    [SerializeField]
    private String m_playBoolName = "Play";

    private bool IsPlayBoolDefined
    {
        get
        {
            // Both null and empty count as undefined, which turns SetAnimatorPlay into a no-op.
            return 
                (null != m_playBoolName) &&
                (string.Empty != m_playBoolName);
        }
    }

    protected virtual void SetAnimatorPlay(bool _bPlay)
    {
        //アニメが有効になっているときのみPlayを設定できるものとする
        if (
            Animator.isActiveAndEnabled &&
            IsPlayBoolDefined)
        {
            Animator.SetBool(m_playBoolName, _bPlay);
        }
    }

    /// <summary>
    /// 自力で内部フィールドにPlay中の記録をしたい時に使える。
    /// </summary>
    protected void SetIsPlayingFlag()
    {
        // Sets only the field, without touching the Animator; the next OnEnable then applies true.
        m_bIsPlaying = true;
    }

    private bool m_bIsPlaying = false;
    public virtual bool IsPlaying
    {
        get
        {
            return m_bIsPlaying;
        }
        set
        {
            m_bIsPlaying = value;
            SetAnimatorPlay(value);
        }
    }

    protected virtual void OnEnable()
    {
        // Only true is re-applied on enable; a stored false is not pushed.
        if (m_bIsPlaying)
        {
            IsPlaying = true;
        }
    }

    /// <summary>
    /// 解放
    /// </summary>
    protected override void DoDispose()
    {
        m_playBoolName = null;

        base.DoDispose();
    }
}
