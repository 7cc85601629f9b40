using UnityEngine;

/// <summary>
/// A timer advanced by hand each frame (DeltaTick with the caller's time, or DeltaTime with the
/// frame's time). A tick that reaches the limit returns true and starts the count again, so a
/// timer ticked every frame fires once per limit. Active is true from ResetWithLimit until the
/// limit is next reached; Prop is the progress of that run (1 once it has ended).
/// </summary>
public class Timer
{
    private float m_fLimit;
    private float m_fElapsedTime = 0f;
    private bool m_bActive = false;
    private readonly bool m_bIgnoreTimeScale;

    /// <param name="_fLimit">seconds until the timer fires</param>
    /// <param name="_bIgnoreTimeScale">DeltaTime counts unscaled time when true</param>
    public Timer(float _fLimit, bool _bIgnoreTimeScale)
    {
        m_fLimit = _fLimit;
        m_bIgnoreTimeScale = _bIgnoreTimeScale;
    }

    public bool Active => m_bActive;

    public float Prop
    {
        get
        {
            if (!m_bActive || m_fLimit <= 0f)
            {
                return 1f;
            }
            return Mathf.Clamp01(m_fElapsedTime / m_fLimit);
        }
    }

    /// <summary>
    /// Sets a new limit and starts counting from zero.
    /// </summary>
    public void ResetWithLimit(float _fLimit)
    {
        m_fLimit = _fLimit;
        m_fElapsedTime = 0f;
        m_bActive = true;
    }

    /// <summary>
    /// Adds _fDeltaTime; returns true when the limit is reached, and counts again from what
    /// passed the limit.
    /// </summary>
    public bool DeltaTick(float _fDeltaTime)
    {
        m_fElapsedTime += _fDeltaTime;
        if (m_fElapsedTime < m_fLimit)
        {
            return false;
        }

        m_fElapsedTime = (0f < m_fLimit) ? (m_fElapsedTime % m_fLimit) : 0f;
        m_bActive = false;
        return true;
    }

    /// <summary>
    /// DeltaTick with this frame's time (unscaled when the timer ignores the time scale).
    /// </summary>
    public bool DeltaTime()
    {
        return DeltaTick(m_bIgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime);
    }
}
