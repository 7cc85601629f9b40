/*
 * Fades an image between a locked and an unlocked alpha. UXAlphaFadeLockSetting is an asset that
 * holds the two alphas. UXLockAlphaFade clamps the chosen alpha to AlphaMin..AlphaMax and writes
 * it as the target of the UXUpdateAlphaFader on the same object. That fader changes the alpha over
 * updates and calls OnUpdateFaderFinished when it arrives, which raises OnFinishFade with the lock
 * state.
 */
using UnityEngine;
using System;

[CreateAssetMenu(fileName = "UXAlphaFadeLockSetting", menuName = "Component Formatting/IUXAlphaFadeable/UXAlphaFadeLockSetting")]
public class UXAlphaFadeLockSetting : UXLockUpdateSetting
{
    [Range(0.0f, 1.0f)]
    [SerializeField]
    float m_lockedAlpha = 0.5f;
    public float LockedAlpha { get { return m_lockedAlpha; } }

    [Range(0.0f, 1.0f)]
    [SerializeField]
    float m_unlockedAlpha = 1.0f;
    public float UnlockedAlpha { get { return m_unlockedAlpha; } }

    /// <summary>
    /// Unlocked returns the unlocked alpha (1.0 by default) and locked returns the locked alpha
    /// (0.5 by default).
    /// </summary>
    public float GetValueForLockStatus(bool _bLocked)
    {
        if (!_bLocked)
        {
            return m_unlockedAlpha;
        }
        return m_lockedAlpha;
    }
}

[RequireComponent(typeof(IUXAlphaFadeable))]
public class UXLockAlphaFade : UXFormattedComponent, IUXLockable
{

    [SerializeField]
    UXAlphaFadeLockSetting m_alphaFadeLockSetting;
    public UXAlphaFadeLockSetting AlphaFadeLockSetting { get { return m_alphaFadeLockSetting; } }

    [SerializeField]
    UXUpdateAlphaFader m_updateAlphaFader;
    public UXUpdateAlphaFader UpdateAlphaFader { get { return m_updateAlphaFader; } }

    float m_fAlphaMin = 0f;

    public float AlphaMin
    {
        get { return m_fAlphaMin; }
        set { m_fAlphaMin = value; }
    }

    float m_fAlphaMax = 1f;

    public float AlphaMax
    {
        get { return m_fAlphaMax; }
        set { m_fAlphaMax = value; }
    }

    /// <summary>
    /// Measures the current alpha against AlphaMin and AlphaMax through MathUtils.Normalize.
    /// </summary>
    public float CalcFadeT()
    {
        return MathUtils.Normalize(m_updateAlphaFader.CurrentAlpha, m_fAlphaMin, m_fAlphaMax);
    }

    public bool IsLocked
    {
        get
        {
            // The state is read from the current alpha, so during a fade this stays false until
            // the alpha reaches the locked value. It compares with the setting's locked alpha, not
            // with the clamped target.
            return Mathf.Approximately(m_updateAlphaFader.CurrentAlpha, m_alphaFadeLockSetting.GetValueForLockStatus(true));
        }
        set
        {
            // The fade speed comes from the setting's DeltaUpdate, and then the target is clamped.
            // For example, with AlphaMin 0.6, locking targets 0.6 instead of 0.5.
            m_updateAlphaFader.FadeSpeed = m_alphaFadeLockSetting.DeltaUpdate;

            m_updateAlphaFader.TargetAlpha = Mathf.Clamp(m_alphaFadeLockSetting.GetValueForLockStatus(value), m_fAlphaMin, m_fAlphaMax);
        }
    }

    public void Finish()
    {
        m_updateAlphaFader.Finish();
    }

    private CommonEvents.BoolChangedEvent m_onFinishFade = new CommonEvents.BoolChangedEvent();

    /// <summary>
    /// The fader calls this once it reaches its target. It passes IsLocked as read at that moment.
    /// </summary>
    public void OnUpdateFaderFinished()
    {
        m_onFinishFade.Invoke(IsLocked);
    }

    public CommonEvents.BoolChangedEvent OnFinishFade
    {
        get { return m_onFinishFade; }
    }

    protected override void OnCacheReferences()
    {
        base.OnCacheReferences();

        // The fader is created with this component as its master so that it can call
        // OnUpdateFaderFinished. It is disabled so it does not update until IsLocked sets a
        // target.
        m_updateAlphaFader = this.ObtainComponent<UXUpdateAlphaFader>();
        m_updateAlphaFader.Create(this);
        m_updateAlphaFader.enabled = false;
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        m_alphaFadeLockSetting = null;

        if (null != m_updateAlphaFader)
        {
            m_updateAlphaFader.Dispose();
            m_updateAlphaFader = null;
        }

        if (m_onFinishFade != null)
        {
            m_onFinishFade.RemoveAllListeners();
            m_onFinishFade = null;
        }
    }
}
