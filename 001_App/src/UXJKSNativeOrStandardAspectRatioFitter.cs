using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// JKS 전용의 경우 Native(2:1)와 Standard(16:9) 중 하나를 파라미터로 제공하여 비율을 보정할 수 있는 클래스.
/// </summary>
public sealed class UXJKSNativeOrStandardAspectRatioFitter : UXJKSStandardAspectRatioFitter
{
    private bool m_bIsStandardMode;

    public bool IsStandardMode
    {
        get { return m_bIsStandardMode; }
        set
        {
            // Setting the current value returns early and does not refresh the ratio.
            if (value == m_bIsStandardMode)
                return;

            m_bIsStandardMode = value;
            ReflectMode();
        }
    }

    private RectTransform m_canvasScalerRectTransform;

    private void ReflectMode()
    {
        if (m_bIsStandardMode)
            RefreshAsStandard();
        else
            RefreshAsNative();
    }

    private void RefreshAsNative()
    {
        // The ratio is the parent canvas scaler's rect width over its height, e.g. 2400x1200 gives
        // 2.0. It is read only when the mode changes, not on resize.
        AspectRatioFitter.aspectRatio
            = MathUtils.DivideByZeroSafe(m_canvasScalerRectTransform.rect.width
                                       , m_canvasScalerRectTransform.rect.height);
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        // 인스펙터 시작값이 IsStandardMode를 사용하지 않더라도, 1:1이 한 번도 없으므로, 강제로 전환해 1회 초기화를 실시합니다.
        m_bIsStandardMode = true;


        // A CanvasScaler is required among the parents. The result is dereferenced below without a
        // check.
        CanvasScaler parentCanvasScaler = ComponentUtils.GetComponentInParentInactiveSafe<CanvasScaler>(this);
        Debug.Log($"parentCanvasScaler: {parentCanvasScaler}");
        m_canvasScalerRectTransform = parentCanvasScaler.GetComponent<RectTransform>();
        Debug.Log($"m_canvasScalerRectTransform: {m_canvasScalerRectTransform}");
    }

    protected override void DoDispose()
    {
        m_canvasScalerRectTransform = null;

        base.DoDispose();
    }
}
