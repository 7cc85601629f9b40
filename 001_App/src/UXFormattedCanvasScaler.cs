/*
 * Exposes the required CanvasScaler on the same GameObject, looked up once during reference
 * caching and cleared after base disposal.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasScaler))]
public class UXFormattedCanvasScaler : UXFormattedComponent
{
    private CanvasScaler m_canvasScaler;

    public CanvasScaler CanvasScaler
    {
        get { return m_canvasScaler; }
    }

    protected override void OnCacheReferences()
    {
        base.OnCacheReferences();

        if (null == m_canvasScaler)
            m_canvasScaler = GetComponent<CanvasScaler>();
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        m_canvasScaler = null;
    }
}
