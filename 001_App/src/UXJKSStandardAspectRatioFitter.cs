using UnityEngine.UI;

/// <summary>
/// JKS 전용으로 사용해야 하는 기기에서 16:9 비율을 강제하는 클래스.<br/>
/// 소소하게 2:1 기기에서 피처들이 잘려나갈 수 있는 문제를 수정하기 위함.
/// </summary>
public class UXJKSStandardAspectRatioFitter : UXFormattedAspectRatioFitter
{
    /// <summary>
    /// The ratio is 16/9, about 1.778.
    /// </summary>
    protected void RefreshAsStandard()
    {
        AspectRatioFitter.aspectRatio = 16.0f / 9.0f;
    }

    protected override void OnCreate()
    {
        base.OnCreate();

        // FitInParent keeps the whole 16:9 box inside the parent, so on a 2:1 screen the sides are
        // left empty instead of content being cut off.
        AspectRatioFitter.aspectMode = AspectRatioFitter.AspectMode.FitInParent;
        RefreshAsStandard();
    }
}
