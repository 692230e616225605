// Stand-in for CnControls' SimpleButton: own code, the members src/MainUIButton.cs overrides or
// reads. While enabled it registers a virtual button named ButtonName; pointer down presses it,
// pointer up releases it (CnInputManager.GetButton / GetButtonDown / GetButtonUp read it).
using UnityEngine;
using UnityEngine.EventSystems;

namespace CnControls
{
    public class SimpleButton : MonoBehaviour, IPointerUpHandler, IPointerDownHandler
    {
        public string ButtonName = "Jump";

        protected VirtualButton _virtualButton;

        private void OnEnable()
        {
            _virtualButton = _virtualButton ?? new VirtualButton(ButtonName);
            CnInputManager.RegisterVirtualButton(_virtualButton);
        }

        private void OnDisable()
        {
            CnInputManager.UnregisterVirtualButton(_virtualButton);
        }

        public virtual void OnPointerDown(PointerEventData eventData)
        {
            _virtualButton.Press();
        }

        public virtual void OnPointerUp(PointerEventData eventData)
        {
            _virtualButton.Release();
        }
    }
}
