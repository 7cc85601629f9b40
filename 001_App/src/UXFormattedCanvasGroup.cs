/*
 * Wraps the required CanvasGroup as an alpha-fadeable component, with Alpha forwarding to the
 * group's GetAlpha and SetAlpha helpers. The group is looked up once during reference caching, so
 * Alpha works only after that and before dispose.
 */
using UnityEngine;

[RequireComponent(typeof(CanvasGroup))]
public class UXFormattedCanvasGroup : UXFormattedComponent, IUXAlphaFadeable
{
    private CanvasGroup m_canvasGroup;

    public CanvasGroup CanvasGroup
    {
        get { return m_canvasGroup; }
    }

    public float Alpha
    {
        get { return CanvasGroup.GetAlpha(); }
        set { CanvasGroup.SetAlpha(value); }
    }

    #region 라이프사이클

    protected override void OnCacheReferences()
    {
        base.OnCacheReferences();

        if (null == m_canvasGroup)
            m_canvasGroup = GetComponent<CanvasGroup>();
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        m_canvasGroup = null;
    }

    #endregion 라이프사이클
}
