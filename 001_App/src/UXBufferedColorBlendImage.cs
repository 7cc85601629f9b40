/*
 * Blends the graphic's RGB between a base and a target colour by a factor written to BlendT.
 * RefreshTargetColor starts a new blend from the colour last shown, so retargeting mid-blend does
 * not jump. ReflectTargetColorInstant sets the base to the target, so every later BlendT value
 * yields the target. The buffers exist only between OnCreate and DoDispose.
 */
using UnityEngine;

public class UXBufferedColorBlendImage : UXFormattedGraphic
{
    protected static class eBuffer
    {
        public const int Base = 0;
        public const int Target = 1;
        public const int Count = 2;
        public const int Default = Base;
    }

    private Color[] m_colorBuffers;

    private Color BaseColor
    {
        get { return m_colorBuffers[eBuffer.Base]; }
        set { m_colorBuffers[eBuffer.Base] = value; }
    }

    private Color TargetColor
    {
        get { return m_colorBuffers[eBuffer.Target]; }
        set { m_colorBuffers[eBuffer.Target] = value; }
    }

    /// <summary>
    /// The colour most recently written by BlendT; it becomes the next blend's starting point.
    /// </summary>
    private Color m_cCachedBlendColor = Color.white;

    public float BlendT
    {
        set
        {
            // Color.Lerp clamps the factor to 0..1; for example, a black base, a white target and
            // 0.25 give grey at 0.25.
            m_cCachedBlendColor = Color.Lerp(BaseColor, TargetColor, value);

            Graphic.SetRGB(m_cCachedBlendColor);
        }
    }

    public void RefreshTargetColor(Color _cTargetColor)
    {
        // The base comes from the cached blend colour, not the old base, so a blend cut off at 0.5
        // resumes from that midpoint.
        BaseColor = m_cCachedBlendColor;
        TargetColor = _cTargetColor;
    }

    public void ReflectTargetColorInstant()
    {
        BaseColor = TargetColor;
    }

    #region 라이프사이클 콜백

    protected override void OnCreate()
    {
        base.OnCreate();

        // Both buffers start as default colours until RefreshTargetColor fills them, so it should
        // be called before BlendT is written.
        m_colorBuffers = new Color[eBuffer.Count];
        // 이미지의 초기 상태와 실제 컬러가 다를 때에 대한 버그픽스
        m_cCachedBlendColor = Graphic.color;
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        m_colorBuffers = null;
    }

    #endregion 라이프사이클 콜백
}
