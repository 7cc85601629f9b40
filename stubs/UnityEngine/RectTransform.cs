// Stand-in for UnityEngine.RectTransform: a transform with a rectangle set by anchors, pivot, anchored position and
// size delta against its parent's rectangle (nothing parented: a rectangle of its size delta alone).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        [SerializeField] internal Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] internal Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] internal Vector2 m_Pivot = new Vector2(0.5f, 0.5f);
        [SerializeField] internal Vector2 m_SizeDelta = new Vector2(100f, 100f);

        public Vector2 anchorMin { get => m_AnchorMin; set => m_AnchorMin = value; }
        public Vector2 anchorMax { get => m_AnchorMax; set => m_AnchorMax = value; }
        public Vector2 pivot { get => m_Pivot; set => m_Pivot = value; }
        public Vector2 sizeDelta { get => m_SizeDelta; set => m_SizeDelta = value; }

        // The pivot's place relative to the point between the anchors that the pivot picks; kept in the local position.
        public Vector2 anchoredPosition
        {
            get { var r = AnchorReference(); return new Vector2(m_LocalPosition.x - r.x, m_LocalPosition.y - r.y); }
            set { var r = AnchorReference(); m_LocalPosition = new Vector3(r.x + value.x, r.y + value.y, m_LocalPosition.z); }
        }

        // The upper right corner relative to the upper right anchor; setting it moves that corner only.
        public Vector2 offsetMax
        {
            get { var p = anchoredPosition; return new Vector2(p.x + m_SizeDelta.x * (1f - m_Pivot.x), p.y + m_SizeDelta.y * (1f - m_Pivot.y)); }
            set
            {
                var old = offsetMax;
                float dx = value.x - old.x, dy = value.y - old.y;
                var p = anchoredPosition;
                m_SizeDelta = new Vector2(m_SizeDelta.x + dx, m_SizeDelta.y + dy);
                anchoredPosition = new Vector2(p.x + dx * m_Pivot.x, p.y + dy * m_Pivot.y);
            }
        }

        // The rectangle in the object's own space: its lower left corner is the pivot's offset.
        public Rect rect
        {
            get { var size = Size(); return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y); }
        }

        // The rectangle's size: the anchors' share of the parent's size plus the size delta.
        internal Vector2 Size()
        {
            var p = ParentRect(out _);
            return new Vector2(p.x * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x, p.y * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
        }

        // The parent's size, and its rectangle's lower-left corner in its own space.
        Vector2 ParentRect(out Vector2 min)
        {
            if (m_parent is RectTransform p)
            {
                var size = p.Size();
                min = new Vector2(-p.m_Pivot.x * size.x, -p.m_Pivot.y * size.y);
                return size;
            }
            min = Vector2.zero;
            return Vector2.zero;
        }

        Vector2 AnchorReference()
        {
            var size = ParentRect(out var min);
            float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
            float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
            return new Vector2(min.x + size.x * ax, min.y + size.y * ay);
        }

        // Lower left, upper left, upper right, lower right, in world space.
        public void GetWorldCorners(Vector3[] fourCornersArray)
        {
            var size = Size();
            float x0 = -m_Pivot.x * size.x, y0 = -m_Pivot.y * size.y, x1 = x0 + size.x, y1 = y0 + size.y;
            fourCornersArray[0] = TransformPoint(new Vector3(x0, y0, 0f));
            fourCornersArray[1] = TransformPoint(new Vector3(x0, y1, 0f));
            fourCornersArray[2] = TransformPoint(new Vector3(x1, y1, 0f));
            fourCornersArray[3] = TransformPoint(new Vector3(x1, y0, 0f));
        }
    }
}

namespace UnityEngine
{
    // Stand-in for UnityEngine.DrivenTransformProperties and DrivenRectTransformTracker: which RectTransform values a
    // component drives. The tracker only marks them for the editor, so the stand-in keeps nothing.
    [System.Flags]
    public enum DrivenTransformProperties
    {
        None = 0,
        AnchorMinX = 1 << 7, AnchorMinY = 1 << 8, AnchorMaxX = 1 << 9, AnchorMaxY = 1 << 10,
        Anchors = AnchorMinX | AnchorMinY | AnchorMaxX | AnchorMaxY,
    }

    public struct DrivenRectTransformTracker
    {
        public void Add(Object driver, RectTransform rectTransform, DrivenTransformProperties drivenProperties) { }
        public void Clear() { }
    }
}
