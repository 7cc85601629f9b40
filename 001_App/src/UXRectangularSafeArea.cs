/*
 * Clamps world-space points to the rectangle of its RectTransform and reports that rectangle's
 * size and edges in world units. Sizes are the rect's width and height multiplied by the root
 * canvas scale factor, and the rectangle is taken as centred on the transform's world position.
 * OnCacheReferences must run before any of these methods, since they read the cached transform and
 * canvas.
 */
using UnityEngine;
using UnityEngine.UI;

public class UXRectangularSafeArea : UXFormattedComponent
{
    private RectTransform       m_rect;
    private Image               m_previewImage;
    private Canvas              m_rootCanvas;

    #region LimitPointPosition
    //Absolute position of world point!
    public void LimitPointPositionInsideAbs(ref Vector3 _vCheckAbsPos)
    {
        if(!enabled)
        {
            return;
        }

        Vector3 v3RectPos = m_rect.position;

        float fRootCanvasScaleFactor = m_rootCanvas.scaleFactor;
        float fWidthHalf          = 0.5f * fRootCanvasScaleFactor * m_rect.rect.width;
        float fHeightHalf         = 0.5f * fRootCanvasScaleFactor * m_rect.rect.height;

        float fLeftLimit          = v3RectPos.x - fWidthHalf;
        if(_vCheckAbsPos.x < fLeftLimit)
        {
            _vCheckAbsPos.x = fLeftLimit;
        }

        float fRightLimit         = v3RectPos.x + fWidthHalf;
        if (_vCheckAbsPos.x > fRightLimit)
        {
            _vCheckAbsPos.x = fRightLimit;
        }

        float fBottomLimit        = v3RectPos.y - fHeightHalf;
        if (_vCheckAbsPos.y < fBottomLimit)
        {
            _vCheckAbsPos.y = fBottomLimit;
        }

        float fTopLimit           = v3RectPos.y + fHeightHalf;
        if (_vCheckAbsPos.y > fTopLimit)
        {
            _vCheckAbsPos.y = fTopLimit;
        }
    }

    //Absolute position of world point!
    public void LimitPointPositionInsideAbsX(ref Vector3 _vCheckAbsPos)
    {
        if (!enabled)
        {
            return;
        }

        Vector3 v3RectPos = m_rect.position;

        float fRootCanvasScaleFactor = m_rootCanvas.scaleFactor;
        float fWidthHalf = 0.5f * fRootCanvasScaleFactor * m_rect.rect.width;

        float fLeftLimit = v3RectPos.x - fWidthHalf;
        if (_vCheckAbsPos.x < fLeftLimit)
        {
            _vCheckAbsPos.x = fLeftLimit;
        }

        float fRightLimit = v3RectPos.x + fWidthHalf;
        if (_vCheckAbsPos.x > fRightLimit)
        {
            _vCheckAbsPos.x = fRightLimit;
        }
    }
    #endregion//LimitPointPosition

    /// <summary>
    /// Returns the full width and height in world units, the bottom edge and the centre x. Unlike
    /// the clamping methods, it does not check enabled.
    /// </summary>
    public void GetPositioningDetails(out float _fWidth, out float _fHeight, out float _fBottomLimit, out float _fCenterX)
    {
        Vector3 v3RectPos = m_rect.position;

        float fRootCanvasScaleFactor = m_rootCanvas.scaleFactor;
        float fWidthHalf            = 0.5f * fRootCanvasScaleFactor * m_rect.rect.width;
        float fHeightHalf           = 0.5f * fRootCanvasScaleFactor * m_rect.rect.height;

        _fWidth         = fRootCanvasScaleFactor * m_rect.rect.width;
        _fHeight        = fRootCanvasScaleFactor * m_rect.rect.height;
        _fBottomLimit   = v3RectPos.y - fHeightHalf;
        _fCenterX       = v3RectPos.x;
    }
    protected override void OnCacheReferences()
    {
        m_rect                  = gameObject.GetComponent<RectTransform>();
        m_previewImage          = gameObject.GetComponent<Image>();
        if (null != m_previewImage)
        {
            // Any Image on the area is switched off once references are cached, so the area itself
            // is not drawn.
            m_previewImage.enabled = false;
        }
        m_rootCanvas            = m_rect.GetComponentInParentInactiveSafe<Canvas>();
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        m_rect                  = null;
        m_previewImage          = null;
        m_rootCanvas            = null;
    }
}
