// Stand-in for Unity's ScrollRect (UnityEngine.UI). Own code, plain: dragging moves the content
// with the pointer along the enabled axes; Clamped keeps it inside the view, Elastic lets it
// overshoot while dragged and eases it back afterwards, and inertia carries it on with a
// decelerating velocity. OnBeginDrag, OnDrag and OnEndDrag are virtual for subclasses.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity's ScrollRect, this one has no scroll-wheel handler, scrollbars or value-changed
    /// event, so only dragging and the easing in LateUpdate move the content.
    /// </summary>
    [RequireComponent(typeof(RectTransform))]
    public class ScrollRect : UIBehaviour, IInitializePotentialDragHandler, IBeginDragHandler, IDragHandler, IEndDragHandler
    {
        public enum MovementType { Unrestricted = 0, Elastic = 1, Clamped = 2 }

        [SerializeField] private RectTransform m_Content;
        [SerializeField] private RectTransform m_Viewport = null;
        [SerializeField] private bool m_Horizontal = true;
        [SerializeField] private bool m_Vertical = true;
        [SerializeField] private MovementType m_MovementType = MovementType.Elastic;
        [SerializeField] private float m_Elasticity = 0.1f;
        [SerializeField] private bool m_Inertia = true;
        [SerializeField] private float m_DecelerationRate = 0.135f;

        private Vector2 m_Velocity;
        private bool m_Dragging;
        private Vector2 m_PointerStartLocal;
        private Vector2 m_ContentStart;
        private Vector2 m_PrevPosition;

        public RectTransform content { get { return m_Content; } set { m_Content = value; } }
        public MovementType movementType { get { return m_MovementType; } set { m_MovementType = value; } }

        private RectTransform viewRect
        {
            get { return m_Viewport != null ? m_Viewport : transform as RectTransform; }
        }

        public virtual void OnInitializePotentialDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Velocity = Vector2.zero;
        }

        public virtual void OnBeginDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out m_PointerStartLocal);
            m_ContentStart = m_Content.anchoredPosition;
            m_PrevPosition = m_ContentStart;
            m_Dragging = true;
        }

        public virtual void OnEndDrag(PointerEventData eventData)
        {
            if (eventData.button != PointerEventData.InputButton.Left) return;
            m_Dragging = false;
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_Dragging || eventData.button != PointerEventData.InputButton.Left || !IsActive() || m_Content == null) return;
            Vector2 local;
            if (!RectTransformUtility.ScreenPointToLocalPointInRectangle(viewRect, eventData.position, null, out local)) return;
            Vector2 position = m_ContentStart + (local - m_PointerStartLocal);
            Vector2 offset = Offset(position - m_Content.anchoredPosition);
            position += offset;
            // Unity's ScrollRect damps the overshoot with a rubber-band curve scaled by the view's
            // size; this stub simply halves it.
            if (m_MovementType == MovementType.Elastic)
            {
                // Half the overshoot is taken back while dragging.
                position -= offset * 0.5f;
            }
            SetContent(position);
        }

        /// <summary>Eases back inside the view and carries inertia between drags.</summary>
        private void LateUpdate()
        {
            if (m_Content == null) return;
            float dt = Time.unscaledDeltaTime;
            Vector2 pos = m_Content.anchoredPosition;
            if (m_Dragging)
            {
                if (dt > 0f) m_Velocity = Vector2.Lerp(m_Velocity, (pos - m_PrevPosition) / dt, dt * 10f);
                m_PrevPosition = pos;
                return;
            }
            Vector2 offset = Offset(Vector2.zero);
            if (offset != Vector2.zero && m_MovementType == MovementType.Elastic)
            {
                // Unity eases back with SmoothDamp, using elasticity as the smooth time. Here each
                // frame closes dt/elasticity of the gap, capped at all of it, so the motion is
                // linear per frame.
                float k = m_Elasticity <= 0f ? 1f : Mathf.Clamp01(dt / m_Elasticity);
                pos += offset * k;
                m_Velocity = Vector2.zero;
            }
            else if (m_Inertia && m_Velocity != Vector2.zero)
            {
                m_Velocity *= Mathf.Pow(m_DecelerationRate, dt);
                if (m_Velocity.magnitude < 1f) m_Velocity = Vector2.zero;
                pos += m_Velocity * dt;
                if (m_MovementType == MovementType.Clamped) pos += OffsetAt(pos);
            }
            else
            {
                m_Velocity = Vector2.zero;
                if (offset != Vector2.zero && m_MovementType == MovementType.Clamped) pos += offset;
            }
            if (pos != m_Content.anchoredPosition) SetContent(pos);
            m_PrevPosition = m_Content.anchoredPosition;
        }

        private void SetContent(Vector2 position)
        {
            Vector2 p = m_Content.anchoredPosition;
            if (m_Horizontal) p.x = position.x;
            if (m_Vertical) p.y = position.y;
            if (m_MovementType == MovementType.Clamped) p += OffsetAt(p);
            m_Content.anchoredPosition = p;
        }

        private Vector2 Offset(Vector2 delta)
        {
            return OffsetAt(m_Content.anchoredPosition + delta);
        }

        /// <summary>How far the content at this position must move to fill the view (Unrestricted: none).</summary>
        private Vector2 OffsetAt(Vector2 position)
        {
            if (m_MovementType == MovementType.Unrestricted || m_Content == null) return Vector2.zero;
            RectTransform view = viewRect;
            Rect v = UILayout.RectOf(view);
            Rect c = UILayout.RectOf(m_Content);
            // The content's rect in the view's space, with the content at the given position.
            Vector3 shift = new Vector3(position.x, position.y, m_Content.localPosition.z) - m_Content.localPosition;
            Vector3 worldShift = m_Content.parent == null ? shift : m_Content.parent.TransformVector(shift);
            Vector3 min = view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(c.xMin, c.yMin)) + worldShift);
            Vector3 max = view.InverseTransformPoint(m_Content.TransformPoint(new Vector3(c.xMax, c.yMax)) + worldShift);
            Vector2 offset = Vector2.zero;
            if (m_Horizontal) offset.x = AxisOffset(min.x, max.x, v.xMin, v.xMax, true);
            if (m_Vertical) offset.y = AxisOffset(min.y, max.y, v.yMin, v.yMax, false);
            return offset;
        }

        /// <summary>A content smaller than the view stays at its start edge (left, or top).</summary>
        private static float AxisOffset(float cMin, float cMax, float vMin, float vMax, bool horizontalAxis)
        {
            // Unity places content that is smaller than the view by the content's pivot, not
            // always at the left or top edge.
            if (cMax - cMin <= vMax - vMin) return horizontalAxis ? vMin - cMin : vMax - cMax;
            if (cMin > vMin) return vMin - cMin;
            if (cMax < vMax) return vMax - cMax;
            return 0f;
        }
    }
}
