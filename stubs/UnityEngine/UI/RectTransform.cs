// Stand-in for UnityEngine's RectTransform members (anchors, size and pivot laid over the Transform's local position).
namespace UnityEngine
{
    /// <summary>
    /// The rectangle's size is the parent's size times the anchor spread plus sizeDelta; the pivot
    /// sits at the Transform's local position, anchoredPosition away from the anchor point inside
    /// the parent. A root RectTransform with a Canvas covers the screen.
    /// </summary>
    public partial class RectTransform : Transform
    {
        public enum Axis
        {
            Horizontal
        }

        [SerializeField] private Vector2 m_AnchorMin = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_AnchorMax = new Vector2(0.5f, 0.5f);
        [SerializeField] private Vector2 m_SizeDelta = new Vector2(100f, 100f);
        [SerializeField] private Vector2 m_Pivot = new Vector2(0.5f, 0.5f);

        /// <summary>Changing an anchor keeps anchoredPosition, so the rectangle moves with its anchor.</summary>
        public Vector2 anchorMin
        {
            get { return m_AnchorMin; }
            set { Vector2 keep = anchoredPosition; m_AnchorMin = value; anchoredPosition = keep; }
        }

        public Vector2 anchorMax
        {
            get { return m_AnchorMax; }
            set { Vector2 keep = anchoredPosition; m_AnchorMax = value; anchoredPosition = keep; }
        }

        public Vector2 sizeDelta
        {
            get { return m_SizeDelta; }
            set { m_SizeDelta = value; }
        }

        public Vector2 anchoredPosition
        {
            get
            {
                Vector3 local = localPosition;
                Vector2 anchor = AnchorPoint();
                return new Vector2(local.x - anchor.x, local.y - anchor.y);
            }
            set
            {
                Vector3 local = localPosition;
                Vector2 anchor = AnchorPoint();
                localPosition = new Vector3(anchor.x + value.x, anchor.y + value.y, local.z);
            }
        }

        /// <summary>The lower left corner relative to the lower left anchor.</summary>
        public Vector2 offsetMin
        {
            get
            {
                Vector2 a = anchoredPosition;
                return new Vector2(a.x - m_SizeDelta.x * m_Pivot.x, a.y - m_SizeDelta.y * m_Pivot.y);
            }
            set
            {
                Vector2 move = value - offsetMin;
                Vector2 a = anchoredPosition;
                m_SizeDelta -= move;
                anchoredPosition = new Vector2(a.x + move.x * (1f - m_Pivot.x), a.y + move.y * (1f - m_Pivot.y));
            }
        }

        /// <summary>The upper right corner relative to the upper right anchor.</summary>
        public Vector2 offsetMax
        {
            get
            {
                Vector2 a = anchoredPosition;
                return new Vector2(a.x + m_SizeDelta.x * (1f - m_Pivot.x), a.y + m_SizeDelta.y * (1f - m_Pivot.y));
            }
            set
            {
                Vector2 move = value - offsetMax;
                Vector2 a = anchoredPosition;
                m_SizeDelta += move;
                anchoredPosition = new Vector2(a.x + move.x * m_Pivot.x, a.y + move.y * m_Pivot.y);
            }
        }

        /// <summary>The rectangle in local space, its origin at the pivot.</summary>
        public Rect rect
        {
            get
            {
                Vector2 size = Size();
                return new Rect(-m_Pivot.x * size.x, -m_Pivot.y * size.y, size.x, size.y);
            }
        }

        /// <summary>Sets sizeDelta so that the rectangle has the given width (Horizontal is the only axis callers use).</summary>
        public void SetSizeWithCurrentAnchors(Axis axis, float size)
        {
            m_SizeDelta.x = size - ParentSize().x * (m_AnchorMax.x - m_AnchorMin.x);
        }

        /// <summary>Whether a world-space point (screen pixels for an overlay canvas) lies in the rectangle.</summary>
        internal bool ContainsWorldPoint(Vector2 point)
        {
            Vector3 local = InverseTransformPoint(new Vector3(point.x, point.y, position.z));
            Vector2 size = Size();
            return local.x >= -m_Pivot.x * size.x && local.x <= (1f - m_Pivot.x) * size.x
                && local.y >= -m_Pivot.y * size.y && local.y <= (1f - m_Pivot.y) * size.y;
        }

        private Vector2 Size()
        {
            if (!(parent is RectTransform))
            {
                Canvas canvas = GetComponent<Canvas>();
                if (canvas != null)
                    return new Vector2(Screen.width / canvas.scaleFactor, Screen.height / canvas.scaleFactor);
            }
            Vector2 parentSize = ParentSize();
            return new Vector2(parentSize.x * (m_AnchorMax.x - m_AnchorMin.x) + m_SizeDelta.x,
                               parentSize.y * (m_AnchorMax.y - m_AnchorMin.y) + m_SizeDelta.y);
        }

        private Vector2 ParentSize()
        {
            RectTransform parentRect = parent as RectTransform;
            return parentRect != null ? parentRect.Size() : Vector2.zero;
        }

        /// <summary>
        /// The point between the anchors at this pivot's share, in the parent's local space (origin
        /// at the parent's pivot). Without a RectTransform parent it is the parent's origin.
        /// </summary>
        private Vector2 AnchorPoint()
        {
            RectTransform parentRect = parent as RectTransform;
            if (parentRect == null)
                return Vector2.zero;
            Vector2 parentSize = parentRect.Size();
            float ax = m_AnchorMin.x + (m_AnchorMax.x - m_AnchorMin.x) * m_Pivot.x;
            float ay = m_AnchorMin.y + (m_AnchorMax.y - m_AnchorMin.y) * m_Pivot.y;
            return new Vector2((ax - parentRect.m_Pivot.x) * parentSize.x, (ay - parentRect.m_Pivot.y) * parentSize.y);
        }
    }
}
