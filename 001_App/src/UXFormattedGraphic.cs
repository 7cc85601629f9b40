/*
 * Abstract base for components that drive a UI Graphic: it caches the required Graphic once during
 * reference caching. Alpha changes only alpha through the GetAlpha and SetAlpha helpers, while
 * Color reads and assigns the whole colour, alpha included.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Graphic))]
public abstract class UXFormattedGraphic : UXFormattedComponent, IUXAlphaFadeable
{
    private Graphic m_graphic;

    public Graphic Graphic
    {
        get { return m_graphic; }
    }

    public float Alpha
    {
        get { return Graphic.GetAlpha(); }
        set { Graphic.SetAlpha(value); }
    }

    public Color Color
    {
        get { return Graphic.color; }
        set { Graphic.color = value; }
    }

    #region 라이프사이클

    protected override void OnCacheReferences()
    {
        base.OnCacheReferences();

        if (null == m_graphic)
            m_graphic = GetComponent<Graphic>();
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        m_graphic = null;
    }

    #endregion 라이프사이클
}
