/*
 * Moves the alpha of an IUXAlphaFadeable on the same object toward TargetAlpha over updates.
 * Setting TargetAlpha enables the component. Each update lerps toward the target and snaps once
 * close; the component then disables itself and tells its UXLockAlphaFade master, if one is set,
 * that it has finished.
 */
using System;
using UnityEngine;

[RequireComponent(typeof(IUXAlphaFadeable))]
public class UXUpdateAlphaFader : UXFormattedComponent
{
    private UXLockAlphaFade m_master;

    [SerializeField]
    float m_fadeSpeed = 10f;
    public float FadeSpeed
    {
        get { return m_fadeSpeed; }
        set { m_fadeSpeed = value; }
    }

    IUXAlphaFadeable m_alphaFadeable;
    public float CurrentAlpha
    {
        get
        {
            return m_alphaFadeable.Alpha;
        }
        private set
        {
            m_alphaFadeable.Alpha = value;
        }
    }

    public bool IsCurrentAlphaMax
    {
        get
        {
            // Compares with 1.0, not with TargetAlpha.
            return Mathf.Approximately(CurrentAlpha, 1.0f);
        }
    }


    [SerializeField]
    float m_targetAlpha = 1f;
    public float TargetAlpha
    {
        get
        {
            return m_targetAlpha;
        }
        set
        {
            m_targetAlpha = value;
            // Enabling restarts the per-update fade even when the value is unchanged.
            enabled = true;
        }
    }

    private void ReflectAlpha()
    {
        // Lerp only ever closes part of the gap. Without this snap at the 0.01 threshold, the
        // alpha would never equal the target exactly and the component would never disable.
        if (MathUtils.ApproximatelyThreshold(CurrentAlpha, m_targetAlpha, 0.01f))
        {
            CurrentAlpha = m_targetAlpha;
        }

        if (CurrentAlpha == m_targetAlpha)
        {
            enabled = false;
            if (m_master != null)
                m_master.OnUpdateFaderFinished();
        }
    }

    public void Finish()
    {
        // Jumps straight to the target, so ReflectAlpha disables the component and notifies the
        // master at once.
        CurrentAlpha = m_targetAlpha;
        ReflectAlpha();
    }

    protected override bool RunCreateOnAwake { get { return false; } }

    public void Create(UXLockAlphaFade _master)
    {
        m_master = _master;
        Create();
    }

    protected override void OnCacheReferences()
    {
        base.OnCacheReferences();

        m_alphaFadeable = GetComponent<IUXAlphaFadeable>();
        // The fadeable is created here, during reference caching.
        m_alphaFadeable.Create();
    }

    protected override Action<float> UpdateAction
    {
        get { return _update; }
    }

    private void _update(float _fDeltaTime)
    {
        // The blend factor is speed times delta. At 10 and 0.016 s it is 0.16, so from 0 toward 1
        // the alpha goes to 0.16, then 0.29, and so on. Mathf.Lerp clamps the factor at 1, so a
        // large delta jumps straight to the target.
        CurrentAlpha = Mathf.Lerp(CurrentAlpha, m_targetAlpha, m_fadeSpeed * _fDeltaTime);

        ReflectAlpha();
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        m_master = null;

        if (null != m_alphaFadeable)
        {
            m_alphaFadeable.Dispose();
            m_alphaFadeable = null;
        }
    }
}
