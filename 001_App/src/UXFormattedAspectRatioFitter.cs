/*
 * Abstract base that gives subclasses the AspectRatioFitter on the same GameObject for setting its
 * mode and ratio. The lookup happens once during reference caching, and the reference is cleared
 * before base disposal.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AspectRatioFitter))]
public abstract class UXFormattedAspectRatioFitter : UXFormattedComponent
{
    private AspectRatioFitter m_aspectRatioFitter;

    protected AspectRatioFitter AspectRatioFitter
    {
        get { return m_aspectRatioFitter; }
    }

    protected override void OnCacheReferences()
    {
        base.OnCacheReferences();

        if (null == m_aspectRatioFitter)
            m_aspectRatioFitter = GetComponent<AspectRatioFitter>();
    }

    protected override void DoDispose()
    {
        m_aspectRatioFitter = null;

        base.DoDispose();
    }
}
