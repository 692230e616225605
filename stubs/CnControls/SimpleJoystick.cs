// Stand-in for CnControls' SimpleJoystick: own code, the members src/JoystickUI.cs overrides or
// reads. It registers a horizontal and a vertical virtual axis (named by HorizontalAxisName and
// VerticalAxisName) while enabled. Pressing and dragging moves the Stick image by the finger's
// offset from where it pressed, at most MovementRange screen pixels, and sets the axes to that
// offset over MovementRange (-1 to 1); releasing puts the stick back and the axes to zero.
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace CnControls
{
    public class SimpleJoystick : MonoBehaviour, IDragHandler, IPointerUpHandler, IPointerDownHandler
    {
        public float MovementRange = 50f;
        public string HorizontalAxisName = "Horizontal";
        public string VerticalAxisName = "Vertical";
        public Image Stick;

        protected VirtualAxis HorizintalAxis;
        protected VirtualAxis VerticalAxis;

        private Vector3 m_stickStart;
        private Vector2 m_pressPosition;
        private bool m_pressed;

        protected virtual void Awake()
        {
            HorizintalAxis = new VirtualAxis(HorizontalAxisName);
            VerticalAxis = new VirtualAxis(VerticalAxisName);
            if (Stick != null) m_stickStart = Stick.transform.localPosition;
        }

        private void OnEnable()
        {
            CnInputManager.RegisterVirtualAxis(HorizintalAxis);
            CnInputManager.RegisterVirtualAxis(VerticalAxis);
        }

        private void OnDisable()
        {
            CnInputManager.UnregisterVirtualAxis(HorizintalAxis);
            CnInputManager.UnregisterVirtualAxis(VerticalAxis);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            m_pressed = true;
            m_pressPosition = eventData.position;
            OnDrag(eventData);
        }

        public virtual void OnDrag(PointerEventData eventData)
        {
            if (!m_pressed)
            {
                m_pressed = true;
                m_pressPosition = eventData.position;
            }
            Vector2 offset = eventData.position - m_pressPosition;
            if (offset.magnitude > MovementRange && offset.magnitude > 0) offset = offset.normalized * MovementRange;
            if (Stick != null) Stick.transform.localPosition = m_stickStart + new Vector3(offset.x, offset.y, 0f);
            float range = MovementRange > 0 ? MovementRange : 1f;
            HorizintalAxis.Value = Mathf.Clamp(offset.x / range, -1f, 1f);
            VerticalAxis.Value = Mathf.Clamp(offset.y / range, -1f, 1f);
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            m_pressed = false;
            if (Stick != null) Stick.transform.localPosition = m_stickStart;
            if (HorizintalAxis != null) HorizintalAxis.Value = 0f;
            if (VerticalAxis != null) VerticalAxis.Value = 0f;
        }
    }
}
