/*
 * Drives a UXDigitSpriteSetNumberController with the rolling value that RollingCounterTaskBase
 * computes. The controller is created when the task is constructed and disposed with it. The upper
 * limit starts at the controller's RealNumberValueLimit and can only be lowered from there. In
 * per-digit mode the leading-zero count is copied to the controller before each value is assigned.
 */
using UnityEngine;

public class DigitSpriteSetRollingCounterTask : RollingCounterTaskBase
{
    UXDigitSpriteSetNumberController m_digitSpriteSet;

    #region Options

    public override CountMethod ActiveCountMethod
    {
        set
        {
            base.ActiveCountMethod = value;
            m_digitSpriteSet.AllowLeadingZerosDigitCount = AllowLeadingZerosDigitCount;
            // Forced refresh on a number change is on only for per-digit counting and off for
            // lerped counting.
            m_digitSpriteSet.ForceRefreshOnNumberValueChange = (CountMethod.CountPerDigit == ActiveCountMethod);
        }
    }

    protected override void DoOnRefreshCachedLerpValue(long _nValue)
    {
        // Set before NumberValue so the controller already holds the new count when the number
        // arrives.
        if (CountMethod.CountPerDigit == ActiveCountMethod)
            m_digitSpriteSet.AllowLeadingZerosDigitCount = AllowLeadingZerosDigitCount;

        m_digitSpriteSet.NumberValue = _nValue;
    }

    public override long MaxValue
    {
        set
        {
            // A value above the controller's limit is rejected with an error, and the previous
            // maximum stays in force.
            if (value > m_digitSpriteSet.RealNumberValueLimit)
            {
                Debug.LogError($"Supplied {nameof(this.MaxValue)}: {value} exceeds DigitSpriteSet's {nameof(UXDigitSpriteSetNumberController.RealNumberValueLimit)}: {m_digitSpriteSet.RealNumberValueLimit}");
                return;
            }
            base.MaxValue = value;
        }
    }
    #endregion //Options

    public DigitSpriteSetRollingCounterTask(UXDigitSpriteSetNumberController _digitSpriteSet, float _fDuration = 1f)
        : base(_fDuration)
    {
        m_digitSpriteSet = _digitSpriteSet;
        m_digitSpriteSet.Create();
        // Runs after the controller is assigned, because setting MaxValue clamps CachedLerpValue,
        // which calls back into DoOnRefreshCachedLerpValue and touches the controller.
        MaxValue = m_digitSpriteSet.RealNumberValueLimit; //初期値はリアルリミット値にする。
    }

    protected override void OnDispose()
    {
        base.OnDispose();

        if (null != m_digitSpriteSet)
        {
            m_digitSpriteSet.Dispose();
            m_digitSpriteSet = null;
        }
    }
}
