// Stand-in for Unity's UI package: ScrollRect places its content by normalized position and reports the content's moves;
// Scrollbar holds its value. Nothing is drawn and nothing is dragged.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [Serializable] public class ScrollRectEvent : UnityEvent<Vector2> { }
        [SerializeField] RectTransform m_Content;
        [SerializeField] RectTransform m_Viewport;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] ScrollRectEvent m_OnValueChanged = new ScrollRectEvent();

        public RectTransform content { get => m_Content; set => m_Content = value; }
        public RectTransform viewport { get => m_Viewport; set => m_Viewport = value; }
        public bool horizontal { get => m_Horizontal; set => m_Horizontal = value; }
        public bool vertical { get => m_Vertical; set => m_Vertical = value; }
        public ScrollRectEvent onValueChanged => m_OnValueChanged;

        // 0 shows the content's left/bottom end, 1 its right/top end (content no larger than the view: where it sits).
        public float horizontalNormalizedPosition { get => GetNormalizedPosition(0); set => SetNormalizedPosition(value, 0); }
        public float verticalNormalizedPosition { get => GetNormalizedPosition(1); set => SetNormalizedPosition(value, 1); }
        public Vector2 normalizedPosition => new Vector2(horizontalNormalizedPosition, verticalNormalizedPosition);

        Vector2 m_PrevPosition;

        RectTransform viewRect => m_Viewport != null ? m_Viewport : (RectTransform)transform;

        // The content's lower left corner and size in the view's space.
        void ContentBounds(out Vector2 min, out Vector2 size)
        {
            var corners = new Vector3[4];
            m_Content.GetWorldCorners(corners);
            var a = viewRect.InverseTransformPoint(corners[0]);
            var b = viewRect.InverseTransformPoint(corners[2]);
            min = new Vector2(Mathf.Min(a.x, b.x), Mathf.Min(a.y, b.y));
            size = new Vector2(Mathf.Abs(b.x - a.x), Mathf.Abs(b.y - a.y));
        }

        float GetNormalizedPosition(int axis)
        {
            if (m_Content == null) return 0f;
            ContentBounds(out var contentMin, out var contentSize);
            var view = viewRect.rect;
            float viewMin = axis == 0 ? view.x : view.y;
            float hidden = (axis == 0 ? contentSize.x - view.width : contentSize.y - view.height);
            float cMin = axis == 0 ? contentMin.x : contentMin.y;
            if (hidden <= 0.0001f) return viewMin > cMin + 0.0001f ? 1f : 0f;
            return (viewMin - cMin) / hidden;
        }

        void SetNormalizedPosition(float value, int axis)
        {
            if (m_Content == null) return;
            ContentBounds(out var contentMin, out var contentSize);
            var view = viewRect.rect;
            float viewMin = axis == 0 ? view.x : view.y;
            float hidden = (axis == 0 ? contentSize.x - view.width : contentSize.y - view.height);
            float offset = viewMin - value * hidden - (axis == 0 ? contentMin.x : contentMin.y);
            var p = m_Content.localPosition;
            if (axis == 0) p.x += offset; else p.y += offset;
            if (Mathf.Abs(offset) > 0.001f) m_Content.localPosition = p;
        }

        // As in the engine, a move of the content is reported once a frame, after the frame's updates.
        void LateUpdate()
        {
            if (m_Content == null) return;
            var position = m_Content.anchoredPosition;
            // Unity also reports a change of the view's or the content's bounds; this stub reports
            // only a change of the content's anchoredPosition, so a resize without a move raises
            // nothing.
            if (position == m_PrevPosition) return;
            m_PrevPosition = position;
            m_OnValueChanged.Invoke(normalizedPosition);
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            if (m_Content != null) m_PrevPosition = m_Content.anchoredPosition;
        }
    }

    public class Scrollbar : Selectable
    {
        [SerializeField] float m_Value;
        /// <summary>
        /// Unity's Scrollbar raises onValueChanged when its value changes; this stub has no such
        /// event and only clamps.
        /// </summary>
        public float value { get => m_Value; set => m_Value = Mathf.Clamp01(value); }
    }
}
