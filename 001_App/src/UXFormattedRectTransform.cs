/*
 * Base for formatting components that work on a RectTransform, which Unity guarantees through
 * RequireComponent. The reference is cached once when references are cached and released on
 * dispose, and the RectTransform property is valid only between those two points.
 */
using UnityEngine;

// TransformのRectTransformのキャッシュを行うコンポーネント
[RequireComponent(typeof(RectTransform))]
public abstract class UXFormattedRectTransform : UXFormattedComponent
{
    protected RectTransform m_rectTransform;

    protected RectTransform RectTransform { get { return m_rectTransform; } }

    protected override void OnCacheReferences()
    {
        base.OnCacheReferences();

        // The null check avoids looking the component up again when references are cached a second
        // time.
        if (null == m_rectTransform)
        {
            m_rectTransform = GetComponent<RectTransform>();
        }
    }

    protected override void DoDispose()
    {
        base.DoDispose();

        m_rectTransform = null;
    }
}
