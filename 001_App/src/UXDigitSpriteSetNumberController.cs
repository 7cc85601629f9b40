/*
 * Shows a non-negative long with one sprite per decimal digit, where array element 0 is the ones
 * digit. OnCreate runs after the base class has created the images and counted them. It then
 * derives the largest value that fits and renders the stored value once, with ReflectSilent
 * switched on for that render. The NumberValue setter only re-renders when the value changes,
 * unless forcing is on. Leading zeros can be hidden by deactivating the high digit sprites.
 */
using Unity.Mathematics;
using UnityEngine;

/// <summary>
/// デジットランナー(数値スプライト表示)コントローラ。
/// </summary>
public class UXDigitSpriteSetNumberController : UXSpriteSetStateGroupController
{
    // メンバ変数.
    private const long c_nTechnicalNumberValueLimit = long.MaxValue;

    /// <summary>
    /// 実際に表現できる最大数。
    /// </summary>
    private long m_nRealNumberValueLimit;

    /// <summary>
    /// 表現できる入力。
    /// </summary>
    public long RealNumberValueLimit { get { return m_nRealNumberValueLimit; } }

    /// <summary>
    /// 表現している数値。
    /// </summary>
    long m_nNumberValue;

    /// <summary>
    /// 表現している数値。
    /// </summary>
    public long NumberValue
    {
        get
        {
            return m_nNumberValue;
        }

        set
        {
            // The value is rendered before it is stored. The stored value is not clamped even when
            // the displayed one is. Because the default is 0, setting 0 without forcing does
            // nothing.
            if (m_bForceRefreshOnNumberValueChange
                || value != m_nNumberValue)
            {
                RefreshNumberValue(value);
                m_nNumberValue = value;
            }
        }
    }

    /// <summary>
    /// NumberValueの設定を同値でも強制リフレッシュするか。
    /// </summary>
    bool m_bForceRefreshOnNumberValueChange;

    /// <summary>
    /// NumberValueの設定を同値でも強制リフレッシュするか。
    /// </summary>
    public bool ForceRefreshOnNumberValueChange
    {
        get { return m_bForceRefreshOnNumberValueChange; }
        set
        {
            m_bForceRefreshOnNumberValueChange = value;
        }
    }

    /// <summary>
    /// Number Valueを反映する。
    /// </summary>
    /// <param name="_lValue"></param>
    protected void RefreshNumberValue(long _lValue)
    {
        // Negative values display as 0, and values above m_nRealNumberValueLimit display as the
        // limit.
        _lValue = math.clamp(_lValue, 0, m_nRealNumberValueLimit);

        int nLastActiveDigit = 0;
        // 0乗が1であることに注意。
        long digit = 1;
        for (int i = 0; i < m_nImageCount; i++)
        {
            var spriteSet = m_stateImageArray[i];

            // Worked example, 305 on four images: i=0 gives 5, i=1 gives 0, i=2 gives 3 and i=3
            // gives 0. nLastActiveDigit ends as 2.
            int nDigitValue = (int)(_lValue / digit % 10);
            bool bDigitValue = nDigitValue != 0;
            spriteSet.State = nDigitValue;

            if (bDigitValue)
            {
                nLastActiveDigit = i;
            }

            digit *= 10;
        }

        if(m_stripLeadingZeros)
        {
            // The allowance is compared as an index, so an allowance of n keeps at least n+1
            // sprites. For 305 with allowance 0, sprites 0 to 2 show and sprite 3 hides. For 0,
            // the ones digit stays visible. Without stripping, IsActive is never touched.
            nLastActiveDigit = Mathf.Max(nLastActiveDigit, m_allowLeadingZerosDigitCount);

            for (int i = 0; i < m_nImageCount; i++)
            {
                var spriteSet = m_stateImageArray[i];
                spriteSet.IsActive = i <= nLastActiveDigit;
            }
        }
    }

    /// <summary>
    /// 数値表示時に左端のゼロを削除するか。
    /// </summary>
    [SerializeField] bool m_stripLeadingZeros;

    /// <summary>
    /// 左端のゼロ削除時に残す最低桁数。
    /// </summary>
    int m_allowLeadingZerosDigitCount;

    /// <summary>
    /// 左端のゼロ削除時に残す最低桁数。
    /// </summary>
    public int AllowLeadingZerosDigitCount
    {
        get { return m_allowLeadingZerosDigitCount; }
        set { m_allowLeadingZerosDigitCount = value; }
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        // 無理な数を表現する場合は警告。
        int nMaxDigitCount = MathUtils.CalcDigitCount(c_nTechnicalNumberValueLimit);
        // The warning fires when the image count exceeds the digit count of long.MaxValue.
        if (m_nImageCount > nMaxDigitCount)
        {
            Debug.LogWarning(string.Format("Available digit count ({0}) surpasses technical limit of {1} ({2})! Cannot use all digits!"
                , m_nImageCount, nMaxDigitCount, c_nTechnicalNumberValueLimit));
        }

        long nRealLimit = MathUtils.MaxValueRepresentableForDigitCount(m_nImageCount);
        m_nRealNumberValueLimit = math.min(c_nTechnicalNumberValueLimit, nRealLimit);

        // The initial render happens with ReflectSilent on, and the caller's previous setting is
        // restored afterwards.
        var tmp = ReflectSilent;
        ReflectSilent = true;
        RefreshNumberValue(m_nNumberValue);
        ReflectSilent = tmp;
    }
}
