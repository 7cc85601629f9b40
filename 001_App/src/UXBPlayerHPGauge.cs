/*
 * Drives the player HP gauge on top of the delta gauge base class. OnCreate creates the recovery
 * and low-HP animators, clamps the low-HP threshold, resizes every sliced gauge once, and binds
 * the player's hp parameter. Each HP ratio event from the base class is cached and compared to the
 * threshold, which switches the low-HP animation and asks the owning status pane for a DANGER or
 * NORMAL face. Create(master, parameter) must be called because creation does not run on Awake.
 */
using System;
using UnityEngine;

/// <summary>
/// プレイヤーHPゲージ、真っ赤を含む2色ゲージを切り替えて使うタイプのデルタ式ゲージ制御
/// </summary>
public class UXBPlayerHPGauge : UXDeltaHPRatioGaugeController
{
    [SerializeField]
    private UXSlicedGauge[] m_slicedGaugeArray;

    [SerializeField]
    private UXPlayOnOffAnimatorAutoDisable m_recoveryAnimator;

    [SerializeField]
    private UXPlayOnOffAnimatorAutoDisable m_lowHPAnimator;

    //残りHP何割で白→赤になるか、この値(0.3とか0.15とか)より残りHP割合が下回ると赤で表示になる
    [SerializeField]
    private float m_lowHPRatio = 0.3f;

    /// <summary>
    /// Starts at full, so the gauge counts as not low until the first ratio event arrives.
    /// </summary>
    private float m_fCachedHPRatio = 1.0f;

    /// <summary>
    /// Applied once in OnCreate through RebuildAllGaugesNormalized; later edits take effect only on
    /// the next creation.
    /// </summary>
    [Range(0.2f, 1.0f)]
    [SerializeField]
    private float m_gaugeLength = 1.0f;


    #region UXSlicedGauge
    /// <summary>
    /// 長さを変更するメソッドを呼んで再描画
    /// </summary>
    private void RebuildAllGaugesNormalized(float _fNormalizedSize)
    {
        for (int i = 0; i < m_slicedGaugeArray.Length; ++i)
        {
            m_slicedGaugeArray[i].RebuildGaugeNormalized(_fNormalizedSize);
        }
    }
    #endregion

    #region Expression Animtion

    private bool IsRecovering
    {
        set { m_recoveryAnimator.IsPlaying = value; }
        get { return m_recoveryAnimator.IsPlaying; }
    }

    private bool IsLowHP
    {
        // Requests a facial expression on every set, even an unchanged one, so each HP ratio event
        // sends one request to the master.
        set
        {
            m_lowHPAnimator.IsPlaying = value;
            m_master.RequestFacialExpression(value ? AppConsts.UI.eFacialExpression.DANGER : AppConsts.UI.eFacialExpression.NORMAL);
        }
        get
        {
            return m_lowHPAnimator.IsPlaying;
        }
    }

    private void ReflectIsLowHPRatio()
    {
        // The comparison is inclusive: with a threshold of 0.3, a ratio of 0.3 is low, and 0.31 is
        // not.
        IsLowHP = m_fCachedHPRatio <= m_lowHPRatio;
    }
    #endregion

    #region Controller

    private UXBPlayerStatusPane m_master;
#pragma warning disable 0414
    private App.ParameterCollectionPlayer m_playerParameter;
#pragma warning restore 0414

    protected override bool RunCreateOnAwake { get { return false; } }
    public void Create(UXBPlayerStatusPane _master, App.ParameterCollectionPlayer _playerParameter)
    {
        m_master = _master;
        m_playerParameter = _playerParameter;
        Create();
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        m_recoveryAnimator.Create();
        // Clamped in place before the first comparison reads it.
        MathUtils.ClampToTSpaceDirect(ref m_lowHPRatio);
        m_lowHPAnimator.Create();
        OnHPRatioChangedEvent.AddListener(delegate (float _fHPRatio)
        {
            m_fCachedHPRatio = _fHPRatio;
            ReflectIsLowHPRatio();
        });

        RebuildAllGaugesNormalized(m_gaugeLength);

        // The listener is added before the parameter is bound, so any ratio event raised by the
        // binding is already handled.
        SetTargetActorParameter(m_playerParameter.hp);
    }

    protected override void DoDispose()
    {
        if (null != m_slicedGaugeArray)
        {
            for (int i = 0; i < m_slicedGaugeArray.Length; ++i)
            {
                m_slicedGaugeArray[i] = null;
            }
            m_slicedGaugeArray = null;
        }

        if (null != m_recoveryAnimator)
        {
            m_recoveryAnimator.Dispose();
            m_recoveryAnimator = null;
        }

        if (null != m_lowHPAnimator)
        {
            m_lowHPAnimator.Dispose();
            m_lowHPAnimator = null;
        }

        m_master = null;
        m_playerParameter = null;

        // The fields are cleared before the base class teardown runs.
        base.DoDispose();
    }
    #endregion
}
