/*
 * Shows a duration as minutes and seconds on a digit sprite set by packing both into one number,
 * minutes in the hundreds. When both display parents are assigned, it can swap the digits for an
 * infinity symbol. OnCreate creates the digit set and switches infinity off.
 */
using UnityEngine;

/// <summary>
/// 分、秒のデジットランナー専用コントローラ
/// </summary>
public class UXDigitSpriteSetMinSecTimeDisplay : UXFormattedComponent 
{
    // メンバ変数.
    [SerializeField] UXDigitSpriteSetNumberController m_digitSpriteSet;

    /// <summary>
    /// 実際に表現できる最大秒数。
    /// </summary>
    int c_nMaxDisplayDuration = 3599;

    /// <summary>
    /// 秒、小数点以下2桁単位。
    /// </summary>
    /// <param name="_fDuration"></param>
    public void RefreshDuration(float _fDuration)
    {
        // The range 0 to 3599 keeps minutes at 59 or below, so the packed value never exceeds
        // 5959.
        _fDuration = Mathf.Clamp(_fDuration, 0.0f, c_nMaxDisplayDuration);

        // Worked example: 125.678 s becomes 12567 hundredths. That gives 12567 / 6000 = 2 minutes
        // and 12567 % 6000 / 100 = 5 seconds, so NumberValue is 205. The fraction of a second is
        // dropped.
        var duration = (int)(_fDuration * 100.0f);
        var duration_min = duration / 6000;
        var duration_sec = duration % 6000 / 100;

        m_digitSpriteSet.NumberValue = 100 * duration_min + duration_sec;
    }

    const bool c_bDefaultDisplayInfinity = false;

    /// <summary>
    /// 無限(∞記号)表示を有効にしているか。
    /// </summary>
    public bool CanDisplayInfinity { get { return (null != m_realTimeDisplayParent) && (null != m_infinityParent); } }

    /// <summary>
    /// 実時間表示部親要素。
    /// </summary>
    [SerializeField] GameObject m_realTimeDisplayParent;

    /// <summary>
    /// 無限記号親要素。
    /// </summary>
    [SerializeField] GameObject m_infinityParent;

    /// <summary>
    /// 無限表示または実時間表示か。
    /// </summary>
    public bool DisplayInfinity
    {
        set
        {
            // If either parent is missing, a request for false returns without a message, and a
            // request for true logs an error.
            if(false == CanDisplayInfinity)
            {
                if(value)
                {
                    Debug.LogError(string.Format("Instance {0} does not support DisplayInfinity!", gameObject.name));
                }
                return;
            }

            m_realTimeDisplayParent.SetActive(false == value);
            m_infinityParent.SetActive(value);
        }
    }


    #region UXComponentBase methods


    /// <summary>
    /// 生成時処理。
    /// </summary>
    protected override void OnCreate()
    {
        base.OnCreate();

        m_digitSpriteSet.Create();
        // On a component without both parents, this default of false returns quietly.
        DisplayInfinity = c_bDefaultDisplayInfinity;
    }

    /// <summary>
    /// 破棄実行時処理。
    /// </summary>
    protected override void DoDispose()
    {
        base.DoDispose();
        
        if( null != m_digitSpriteSet)
        {
            m_digitSpriteSet.Dispose();
            m_digitSpriteSet = null;
        }

        m_realTimeDisplayParent = null;
        m_infinityParent = null;
    }
    #endregion // UXComponentBase methods
}
