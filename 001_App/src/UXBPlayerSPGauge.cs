/*
 * Shows one fill gauge that tracks the player's SP charge ratio, or the remaining loyalty skill
 * timer while that skill runs. The ready animation plays only when SP is full and the skill is
 * inactive. Value-change callbacks on specialSkillCharge and specialSkillTimer feed the ratios,
 * and OnCreate pushes their current values once. The gauge sprite and aura and particle colours
 * follow the active buddy through the game manager's change event. Visibility is set once at
 * creation from the save data.
 */
using UnityEngine;
using App;

/// <summary>
/// プレイヤーSPゲージ関連制御
/// </summary>
public sealed class UXBPlayerSPGauge : UXFormattedComponent
{
    [SerializeField]
    private UXNormalizedFillGauge m_normalizedFillGauge;

    //---------- SP ----------

    private float m_fSPRatio = 0.0f; //現在のSP割合
    public float SPRatio
    {
        get { return m_fSPRatio; }
        set
        {
            // The raw value is compared with the stored clamped one, so an out-of-range value such
            // as 1.2 against a stored 1.0 still passes and stores 1.0 again.
            if (Mathf.Approximately(m_fSPRatio, value))
            {
                return;
            }
            m_fSPRatio = MathUtils.ClampToTSpace(value);
            // A refresh happens only when SP is the value on display; during the skill, only the
            // stored ratio changes.
            if (!m_bIsLoyaltySkillActive)
            {
                RefreshSkillGaugeState();
            }
        }
    }

    private float m_fSkillTimerRatio;
    public float SkillTimerRatio
    {
        get { return m_fSkillTimerRatio; }
        set
        {
            if (Mathf.Approximately(m_fSkillTimerRatio, value))
            {
                return;
            }
            m_fSkillTimerRatio = MathUtils.ClampToTSpace(value);
            if (m_bIsLoyaltySkillActive)
            {
                RefreshSkillGaugeState();
            }
        }
    }


    private void RefreshSkillGaugeState()
    {
        // Example: with the skill inactive and SP 1.0, the fill is 1.0 and the gauge is ready;
        // with the skill active and the timer at 0.4, the fill is 0.4 and the gauge is not ready.
        m_normalizedFillGauge.NormalizedFillAmount = m_bIsLoyaltySkillActive ? m_fSkillTimerRatio : m_fSPRatio;
        IsReady = (m_bIsLoyaltySkillActive == false) && (Mathf.Approximately(m_fSPRatio, 1.0f));
    }

    private bool m_bIsLoyaltySkillActive = false;
    public bool IsLoyaltySkillActive
    {
        set
        {
            // Switching modes refreshes at once, so the fill jumps to whichever ratio is now on
            // display.
            if (value == m_bIsLoyaltySkillActive)
            {
                return;
            }
            m_bIsLoyaltySkillActive = value;
            RefreshSkillGaugeState();
        }
    }

    #region Buddy Aura
    //バディが変わったときのゲージの光具合の画像変更

    [SerializeField]
    private UXSpriteSetStateImage m_buddyGaugeSpriteSetImage;
    [SerializeField]
    private UXFormattedImage m_buddyAuraColorImage;
    [SerializeField]
    private Color[] m_buddyAuraColorArray;
    [SerializeField]
    private UXFormattedImage m_buddyParticleColorImage;
    [SerializeField]
    private Color[] m_buddyParticleColorArray;

    public void SetActiveBuddyChanged(App.BuddyType _eBuddyType)
    {
        // The buddy type is used as an index into the sprite state and both colour arrays, so each
        // array needs an entry for every index that can arrive.
        var nIndex = (int)_eBuddyType;
        m_buddyGaugeSpriteSetImage.State = nIndex;
        m_buddyAuraColorImage.Color = m_buddyAuraColorArray[nIndex];
        m_buddyParticleColorImage.Color = m_buddyParticleColorArray[nIndex];
    }
    #endregion

    #region Animator
    [SerializeField]
    private UXPlayOnOffAnimatorAutoDisable m_readyAnimator;

    private bool IsReady
    {
        set { m_readyAnimator.IsPlaying = value; }
        get { return m_readyAnimator.IsPlaying; }
    }

    #endregion Animator

    #region Gauge Active
    [SerializeField]
    private GameObject m_gaugeGO;

    private bool IsGaugeActive
    {
        get { return m_gaugeGO.activeSelf; }
        set { m_gaugeGO.SetActive(value); }
    }
    #endregion
    #region Controller
    private App.Core.GameManager m_gameManager;
    private App.ParameterCollectionPlayer m_playerParameter;
    protected override bool RunCreateOnAwake { get { return false; } }
    public void Create(App.Core.GameManager _gameManager, App.ParameterCollectionPlayer _playerParameter)
    {
        m_gameManager = _gameManager;
        m_playerParameter = _playerParameter;
        Create();
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        m_normalizedFillGauge.Create();
        m_buddyGaugeSpriteSetImage.Create();
        m_buddyAuraColorImage.Create();
        m_buddyParticleColorImage.Create();

        m_readyAnimator.Create();

        // Visibility is read only here, so an unlock later on does not show the gauge until it is
        // created again.
        IsGaugeActive = Rensaren.GameFrame.CartridgeBase<App.Core.SaveDataOrganizer>.Instance.saveData.HasUnlockedLoyaltySkills;

        SetActiveBuddyChanged(m_gameManager.activeBuddy);
        m_gameManager.ActiveBuddyChangedEvent.AddListener(SetActiveBuddyChanged);

        // Sets the fill and ready state from the default values before any callback data arrives.
        RefreshSkillGaugeState();

        // The gauge follows the player's SP charge, and while the skill runs, its timer.
        m_playerParameter.specialSkillCharge.SetValueChangeCallback(OnSPChanged);
        m_playerParameter.specialSkillTimer.SetValueChangeCallback(OnSkillTimerChanged);
        // Pushes the current values once, so the gauge is correct without waiting for a change.
        OnSPChanged(m_playerParameter.specialSkillCharge.t, m_playerParameter.specialSkillCharge.max);
        OnSkillTimerChanged(m_playerParameter.specialSkillTimer.t, m_playerParameter.specialSkillTimer.max);
    }

    private void OnSPChanged(float _fValue, float _fMax)
    {
        SPRatio = MathUtils.DivideByZeroSafe(_fValue, _fMax);
    }

    private void OnSkillTimerChanged(float _fValue, float _fMax)
    {
        // The active flag is set before the ratio. When the skill ends, the fill switches back to
        // SP at once; when it starts, the refresh that follows the ratio update shows the new
        // timer value.
        IsLoyaltySkillActive = 0.0f < _fValue;
        SkillTimerRatio = MathUtils.DivideByZeroSafe(_fValue, _fMax);
    }

    protected override void DoDispose()
    {
        base.DoDispose();
        // Both callbacks are cleared with null, so neither parameter calls into this disposed
        // gauge.
        if (null != m_playerParameter)
        {
            m_playerParameter.specialSkillCharge.SetValueChangeCallback(null);
            m_playerParameter.specialSkillTimer.SetValueChangeCallback(null);
        }
        if (null != m_gameManager && null != m_gameManager.ActiveBuddyChangedEvent)
        {
            m_gameManager.ActiveBuddyChangedEvent.RemoveListener(SetActiveBuddyChanged);
        }
        m_gaugeGO = null;

        if (null != m_readyAnimator)
        {
            m_readyAnimator.Dispose();
            m_readyAnimator = null;
        }
        if ((null != m_buddyGaugeSpriteSetImage))
        {
            m_buddyGaugeSpriteSetImage.Dispose();
            m_buddyGaugeSpriteSetImage = null;
        }

        m_buddyAuraColorArray = null;
        if (null != m_buddyAuraColorImage)
        {
            m_buddyAuraColorImage.Dispose();
            m_buddyAuraColorImage = null;
        }

        m_buddyParticleColorArray = null;
        if (null != m_buddyParticleColorImage)
        {
            m_buddyParticleColorImage.Dispose();
            m_buddyParticleColorImage = null;
        }

        if (null != m_normalizedFillGauge)
        {
            m_normalizedFillGauge.Dispose();
            m_normalizedFillGauge = null;
        }
        m_gameManager = null;
        m_playerParameter = null;
    }
    #endregion
}
