/*
 * Animates a number from a start value to an end value over a TimedTask. Each intermediate value
 * goes through CachedLerpValue into the abstract DoOnRefreshCachedLerpValue, which subclasses use
 * to display it. StartExec clamps both ends into MinValue..MaxValue, builds per-digit tables when
 * counting per digit, and restarts the timer. The timer's progress callback then either eases
 * between the two numbers or rolls one decimal digit at a time, ones place first. Changing a limit
 * re-clamps the stored values, and FinishInstant jumps straight to the end.
 */
using System;

using Unity.Mathematics;

using UnityEngine;

/// <summary>
/// 数値をのロールアップを疑似的に演出する演出用クラス。
/// </summary>
public abstract class RollingCounterTaskBase : IDisposable
{
    #region Options

    /// <summary>
    /// カウント方法の種類。
    /// </summary>
    public enum CountMethod
    {
        LerpValues,
        /// <summary>
        /// Rolls each decimal digit in turn, lowest place first, for a step count derived from its
        /// start and end digits.
        /// </summary>
        CountPerDigit
    }

    public const CountMethod DefaultCountMethod = CountMethod.LerpValues;

    CountMethod m_eActiveCountMethod;

    public virtual CountMethod ActiveCountMethod { get => m_eActiveCountMethod; set => m_eActiveCountMethod = value; }
    #endregion //Options

    #region CachedState

    /// <summary>
    /// Number of decimal digits in the end value; it sizes every per-digit array below.
    /// </summary>
    int m_nEndValueDigitCount;

    int m_nCountPerDigitTotalOperationCount;
    int[] m_nCountPerDigitOperationStartDigitValue;
    int[] m_nCountPerDigitOperationEndDigitValue;
    int[] m_nCountPerDigitOperationCurrentDigitValue;
    /// <summary>
    /// Despite its name, each entry is a running total: entry i is the number of steps up to and
    /// including digit i.
    /// </summary>
    int[] m_nCountPerDigitOperationCountPerDigit;

    TimedTask m_timedTask;

    //Exec State
    long m_nStartValue;
    long m_nEndValue;

    /// <summary>
    /// Logs an error and does nothing once disposal has released the timer.
    /// </summary>
    public void ReplaceTimerDuration(float _fDuration)
    {
        if (m_timedTask == null)
        {
            Debug.LogError("m_timedTask null!");
            return;
        }

        m_timedTask.ReplaceTimerDuration(_fDuration);
    }

    /// <summary>
    /// 演出開始。
    /// </summary>
    public void StartExec(long _nStartValue, long _nEndValue)
    {
        // Both ends are clamped, so a roll never leaves MinValue..MaxValue even when the caller
        // passes values outside it.
        m_nStartValue = math.clamp(_nStartValue, m_nMinValue, m_nMaxValue);
        m_nEndValue = math.clamp(_nEndValue, m_nMinValue, m_nMaxValue);

        m_allowLeadingZerosDigitCount = 0;
        if (this.ActiveCountMethod == CountMethod.CountPerDigit)
        {
            //こいつは桁毎至上主義なので桁ごとの動作回数を指定する方式にしましょう。
            m_nEndValueDigitCount = MathUtils.CalcDigitCount (m_nEndValue);

            // Example: start 25 and end 83 give ones 5 to 3, clamped to 1 step (running total 1),
            // and tens 2 to 8, 6 steps (running total 7).
            m_nCountPerDigitTotalOperationCount = 0;
            m_nCountPerDigitOperationStartDigitValue = new int[m_nEndValueDigitCount];
            m_nCountPerDigitOperationEndDigitValue = new int[m_nEndValueDigitCount];
            m_nCountPerDigitOperationCurrentDigitValue = new int[m_nEndValueDigitCount];
            m_nCountPerDigitOperationCountPerDigit = new int[m_nEndValueDigitCount];

            long nDigitDivisor = 1; //初期値は1の位
            {
                int nDigitStart;
                int nDigitEnd;
                int nOperationCount;
                for (int nDigitIdx = 0; nDigitIdx < m_nEndValueDigitCount; ++nDigitIdx)
                {
                    nDigitStart = (int)((m_nStartValue / nDigitDivisor) % 10);
                    nDigitEnd = (int)((m_nEndValue / nDigitDivisor) % 10);

                    m_nCountPerDigitOperationStartDigitValue[nDigitIdx] = nDigitStart;
                    m_nCountPerDigitOperationEndDigitValue[nDigitIdx] = nDigitEnd;

                    // An end digit of 0 always takes a full 10-step cycle, which the progress code
                    // runs as 1 through 10 and then wraps to 0.
                    if (nDigitEnd == 0)
                    {
                        nOperationCount = 10;
                    }
                    else
                    {
                        // A digit that must go down or stay the same still takes at least 1 step,
                        // and the progress code lerps it directly, for example 5 down to 3.
                        nOperationCount = Mathf.Clamp(nDigitEnd - nDigitStart, 1, 10);
                    }
                    
                    m_nCountPerDigitTotalOperationCount += nOperationCount; //合計にその桁の計算回数を加算。

                    m_nCountPerDigitOperationCountPerDigit[nDigitIdx] = m_nCountPerDigitTotalOperationCount;

                    //桁変えて次回の準備
                    nDigitDivisor *= 10;
                }
            }
        }

        // FinishInstant does nothing unless the timer is running, so the restart must come first
        // for equal ends to publish the end value at once.
        m_timedTask.RestartExec();

        if (m_nStartValue == m_nEndValue)
            this.FinishInstant();
    }

    /// <summary>
    /// 現在値から指定された値まで補完。
    /// </summary>
    /// <param name="_nEndValue"></param>
    public void StartContinuous(long _nEndValue)
    {
        // Starts from the value currently shown, so a call made mid-roll continues from the
        // display instead of jumping back.
        StartExec(m_nCachedLerpValue, _nEndValue);
    }

    void RefreshOnTimerProgress (float _fT) {
        CountMethod eCountMethod = this.ActiveCountMethod;
        switch (eCountMethod) {
            case CountMethod.LerpValues: {
                    _fT = MathUtils.SmootherStep (_fT);
                    // Example: start 100, end 0 and eased progress 0.5 give round(50) = 50.
                    long nValue = (long)math.round (math.lerp (m_nStartValue, m_nEndValue, _fT));
                    if (m_nStartValue == m_nEndValue)
                        nValue = m_nStartValue;
                    else {
                        long nMin, nMax;

                        if (m_nStartValue < m_nEndValue) {
                            nMin = m_nStartValue;
                            nMax = m_nEndValue;
                        }
                        else {
                            nMin = m_nEndValue;
                            nMax = m_nStartValue;
                        }

                        // Clamping between the smaller and the larger end keeps rounding or easing
                        // overshoot inside the range in either direction. The checks below pin the
                        // exact ends at progress 0 and 1.
                        nValue = math.clamp (nValue, nMin, nMax);

                        if (_fT <= 0f)
                            nValue = m_nStartValue;

                        if (_fT >= 1f)
                            nValue = m_nEndValue;
                    }

                    this.CachedLerpValue = nValue;
                    return;
                }

            case CountMethod.CountPerDigit: {
                    // Progress is mapped through MathUtils.InverseNormalize over 0..total steps
                    // and truncated. With running totals 1 and 7 from the example, step 4 falls in
                    // the tens digit.
                    int nNormalizedOperatingTime = (int)MathUtils.InverseNormalize (_fT, 0, m_nCountPerDigitTotalOperationCount);

                    int nCurrentOperatingDigitIdx = 0;
                    {
                        for (int nDigitIdx = 0; nDigitIdx < m_nEndValueDigitCount; ++nDigitIdx) {
                            // The first digit whose running total is not below the current step is
                            // the one rolling; if no digit qualifies, the index stays 0.
                            if (nNormalizedOperatingTime <= m_nCountPerDigitOperationCountPerDigit[nDigitIdx]) {
                                nCurrentOperatingDigitIdx = nDigitIdx;
                                break;
                            }
                        }
                    }

                    int nRetValue = 0;
                    {
                        for (int nDigitIdx = 0; nDigitIdx < m_nEndValueDigitCount; ++nDigitIdx) {
                            //Low Precision

                            //現在計算中の桁より上の桁数分の計算は終わらせておく。
                            if (nDigitIdx < nCurrentOperatingDigitIdx) {
                                // Lower indices are lower-place digits, which roll first, so they
                                // already show their end digit.
                                m_nCountPerDigitOperationCurrentDigitValue[nDigitIdx] = m_nCountPerDigitOperationEndDigitValue[nDigitIdx];
                            }
                            //現在計算中の桁より下の桁数分の計算はまだ行われていない。
                            else if (nDigitIdx > nCurrentOperatingDigitIdx) {
                                // Higher-place digits have not started yet and still show their
                                // start digit.
                                m_nCountPerDigitOperationCurrentDigitValue[nDigitIdx] = m_nCountPerDigitOperationStartDigitValue[nDigitIdx];
                            }
                            //現在計算中の桁。
                            else {
                                int nPreviousOperationCountPerDigit = (nCurrentOperatingDigitIdx == 0) ? 0 : m_nCountPerDigitOperationCountPerDigit[nCurrentOperatingDigitIdx - 1];
                                int nCurrentOperationCountPerDigit = m_nCountPerDigitOperationCountPerDigit[nCurrentOperatingDigitIdx];

                                // The fraction of this digit's own step range that has elapsed,
                                // measured between the previous and current running totals.
                                float fNormalizedCurrentOperationCountPerDigit = MathUtils.Normalize(nNormalizedOperatingTime, nPreviousOperationCountPerDigit, nCurrentOperationCountPerDigit);

                                bool bEndIsZero = (m_nCountPerDigitOperationEndDigitValue[nDigitIdx] == 0);

                                int nStart = (bEndIsZero && (m_nCountPerDigitOperationEndDigitValue[nDigitIdx] == 0)) ? 1 : m_nCountPerDigitOperationStartDigitValue[nDigitIdx];
                                int nEnd = (bEndIsZero) ? 10 : m_nCountPerDigitOperationEndDigitValue[nDigitIdx];

                                // Example: tens rolling 2 to 8 at fraction 0.5 gives ceil(5) = 5.
                                // An end digit of 0 lerps from 1 to 10, and the 10 wraps to 0
                                // below.
                                m_nCountPerDigitOperationCurrentDigitValue[nDigitIdx] = Mathf.CeilToInt(Mathf.Lerp(nStart, nEnd, fNormalizedCurrentOperationCountPerDigit));

                                if (m_nCountPerDigitOperationCurrentDigitValue[nDigitIdx] > 9)
                                    m_nCountPerDigitOperationCurrentDigitValue[nDigitIdx] = 0;
                            }

                            // Digits are recombined as digit times 10^index. In the example, ones
                            // 3 and tens 5 give 53 mid-roll.
                            nRetValue += Mathf.FloorToInt(Mathf.Pow(10, nDigitIdx)) * m_nCountPerDigitOperationCurrentDigitValue[nDigitIdx];
                        }
                    }
                    // Exposed through AllowLeadingZerosDigitCount; the digit-sprite subclass
                    // copies it into its controller before each value.
                    m_allowLeadingZerosDigitCount = nCurrentOperatingDigitIdx;

                    this.CachedLerpValue = nRetValue;
                    return;
                }
        }
    }

    /// <summary>
    /// 演出を即座に中断。
    /// </summary>
    public void FinishInstant()
    {
        // Does nothing while the timer is stopped, so a finished or never-started roll keeps its
        // current value.
        if (!m_timedTask.IsRunning)
            return;

        m_timedTask.StopExec();
        CachedLerpValue = m_nEndValue;
    }

    long m_nMinValue = long.MinValue;
    public long MinValue
    {
        get => m_nMinValue;
        set
        {
            m_nMinValue = value;
            ReflectValueLimits();
        }
    }

    long m_nMaxValue = long.MaxValue;
    public virtual long MaxValue
    {
        get => m_nMaxValue;
        set
        {
            m_nMaxValue = value;
            ReflectValueLimits();
        }
    }

    /// <summary>
    /// Called from both limit setters. Assigning CachedLerpValue here also redraws the subclass
    /// display, so the subclass's target must exist before any limit is set.
    /// </summary>
    void ReflectValueLimits()
    {
        m_nStartValue = math.clamp(m_nStartValue, m_nMinValue, m_nMaxValue);
        m_nEndValue = math.clamp(m_nEndValue, m_nMinValue, m_nMaxValue);
        CachedLerpValue = math.clamp(CachedLerpValue, m_nMinValue, m_nMaxValue);
    }

    /// <summary>
    /// 現在計算されている値をキャッシュしたもの。ここから値が変わった際に各自対応させる。
    /// </summary>
    long m_nCachedLerpValue;
    public long CachedLerpValue
    {
        get => m_nCachedLerpValue;
        // The subclass hook runs before the field is stored, so inside the hook CachedLerpValue
        // still returns the previous value.
        set
        {
            DoOnRefreshCachedLerpValue(value);
            m_nCachedLerpValue = value;
        }
    }

    protected abstract void DoOnRefreshCachedLerpValue(long _nValue);

    int m_allowLeadingZerosDigitCount;
    public int AllowLeadingZerosDigitCount => m_allowLeadingZerosDigitCount;


    #endregion //CachedState

    #region ctor/dtor

    /// <summary>
    /// Binding the progress event to RefreshOnTimerProgress makes every timer tick recompute and
    /// push the displayed value.
    /// </summary>
    protected RollingCounterTaskBase(float _fDuration = 1f)
    {
        m_timedTask = new TimedTask(_fDuration, false);
        m_timedTask.OnRefreshTimerProgressEvent.AddListener(this.RefreshOnTimerProgress);
    }

    public void Dispose()
    {
        this.OnDispose();
    }

    /// <summary>
    /// Subclasses override this and call the base first. Once the timer is released,
    /// ReplaceTimerDuration only logs.
    /// </summary>
    protected virtual void OnDispose()
    {
        if (m_timedTask != null)
        {
            m_timedTask.Dispose();
            m_timedTask = null;
        }
    }
    #endregion //ctor/dtor
}
