// Stand-in for Unity's UnityEngine.EventSystems core: UIBehaviour, EventSystem, the event data
// (BaseEventData, PointerEventData) and RaycastResult. Own code, written from what src/ calls.
// Pointer events are fed by StandIn.Player (PlayerInput.cs), not by a device.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.UI;

namespace UnityEngine.EventSystems
{
    /// <summary>Base of the UI components; its messages are virtual so the UI types can override them.</summary>
    public abstract class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void Start() { }
        protected virtual void OnDisable() { }
        protected virtual void OnDestroy() { }

        public virtual bool IsActive() { return isActiveAndEnabled; }

        public bool IsDestroyed() { return this == null; }
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_systems = new List<EventSystem>();
        private GameObject m_selected;

        [SerializeField] private int m_DragThreshold = 5;
        [SerializeField] private bool m_sendNavigationEvents = true;

        public static EventSystem current
        {
            get { return s_systems.Count > 0 ? s_systems[0] : null; }
            set
            {
                if (value == null) return;
                s_systems.Remove(value);
                s_systems.Insert(0, value);
            }
        }

        public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }
        public bool sendNavigationEvents { get { return m_sendNavigationEvents; } set { m_sendNavigationEvents = value; } }

        public GameObject currentSelectedGameObject { get { return m_selected; } }

        public GameObject firstSelectedGameObject { get; set; }

        public bool alreadySelecting { get { return false; } }

        protected override void OnEnable() { if (!s_systems.Contains(this)) s_systems.Add(this); }

        protected override void OnDisable() { s_systems.Remove(this); }

        public void SetSelectedGameObject(GameObject selected) { SetSelectedGameObject(selected, null); }

        public void SetSelectedGameObject(GameObject selected, BaseEventData pointer)
        {
            if (m_selected == selected) return;
            BaseEventData data = pointer ?? new BaseEventData(this);
            ExecuteEvents.Execute(m_selected, data, ExecuteEvents.deselectHandler);
            m_selected = selected;
            ExecuteEvents.Execute(m_selected, data, ExecuteEvents.selectHandler);
        }

        /// <summary>Whether a pointer is pressed or resting on a UI object (the stand-in's last pointer).</summary>
        public bool IsPointerOverGameObject() { return IsPointerOverGameObject(-1); }

        public bool IsPointerOverGameObject(int pointerId)
        {
            return StandIn.Player.PointerOverObject != null;
        }

        /// <summary>
        /// Every active raycast target Graphic whose rect holds the event's screen position, the
        /// topmost first (higher canvas sorting order, then later in the hierarchy).
        /// </summary>
        public void RaycastAll(PointerEventData eventData, List<RaycastResult> raycastResults)
        {
            raycastResults.Clear();
            UILayout.RebuildAll();
            List<RaycastResult> hits = new List<RaycastResult>();
            int order = 0;
            foreach (GameObject go in StandIn.Player.AllObjects())
            {
                order++;
                if (!go.activeInHierarchy) continue;
                Graphic g = go.GetComponent<Graphic>();
                if (g == null || !g.enabled || !g.raycastTarget) continue;
                if (!CanvasGroup.BlocksRaycastsAt(go.transform)) continue;
                Canvas canvas = go.GetComponentInParent<Canvas>();
                if (canvas == null) continue;
                RectTransform rt = go.transform as RectTransform;
                if (rt == null || !RectTransformUtility.RectangleContainsScreenPoint(rt, eventData.position, null)) continue;
                RaycastResult r = new RaycastResult();
                r.gameObject = go;
                r.sortingOrder = canvas.rootCanvas.sortingOrder;
                r.depth = order;
                r.screenPosition = eventData.position;
                r.worldPosition = rt.position;
                hits.Add(r);
            }
            hits = hits.OrderByDescending(h => h.sortingOrder).ThenByDescending(h => h.depth).ToList();
            for (int i = 0; i < hits.Count; i++)
            {
                RaycastResult r = hits[i];
                r.index = i;
                raycastResults.Add(r);
            }
        }
    }

    public class BaseEventData
    {
        private readonly EventSystem m_EventSystem;
        private bool m_Used;

        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }

        public EventSystem currentInputModule { get { return m_EventSystem; } }

        public GameObject selectedObject
        {
            get { return m_EventSystem == null ? null : m_EventSystem.currentSelectedGameObject; }
            set { if (m_EventSystem != null) m_EventSystem.SetSelectedGameObject(value, this); }
        }

        public bool used { get { return m_Used; } }

        public void Use() { m_Used = true; }

        public void Reset() { m_Used = false; }
    }

    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public enum FramePressState { Pressed, Released, PressedAndReleased, NotChanged }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            eligibleForClick = false;
            pointerId = -1;
            position = Vector2.zero;
            delta = Vector2.zero;
            pressPosition = Vector2.zero;
            clickTime = 0f;
            clickCount = 0;
            scrollDelta = Vector2.zero;
            useDragThreshold = true;
            dragging = false;
            button = InputButton.Left;
        }

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public Vector2 scrollDelta { get; set; }
        public float clickTime { get; set; }
        public int clickCount { get; set; }
        public bool eligibleForClick { get; set; }
        public bool useDragThreshold { get; set; }
        public bool dragging { get; set; }
        public InputButton button { get; set; }

        public GameObject pointerEnter { get; set; }
        public GameObject lastPress { get; private set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }
        public List<GameObject> hovered = new List<GameObject>();

        private GameObject m_PointerPress;

        public GameObject pointerPress
        {
            get { return m_PointerPress; }
            set
            {
                if (m_PointerPress == value) return;
                lastPress = m_PointerPress;
                m_PointerPress = value;
            }
        }

        public Camera enterEventCamera { get { return null; } }
        public Camera pressEventCamera { get { return null; } }

        public bool IsPointerMoving() { return delta.sqrMagnitude > 0f; }

        public bool IsScrolling() { return scrollDelta.sqrMagnitude > 0f; }

        public override string ToString()
        {
            return "pointer " + pointerId + " at " + position + " delta " + delta + " press " + (pointerPress == null ? "none" : pointerPress.name);
        }
    }

    public struct RaycastResult
    {
        private GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } set { m_GameObject = value; } }
        public float distance;
        public float index;
        public int depth;
        public int sortingLayer;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector3 worldNormal;
        public Vector2 screenPosition;

        public bool isValid { get { return m_GameObject != null; } }

        public void Clear()
        {
            m_GameObject = null;
            distance = 0;
            index = 0;
            depth = 0;
            sortingLayer = 0;
            sortingOrder = 0;
            worldPosition = Vector3.zero;
            worldNormal = Vector3.up;
            screenPosition = Vector2.zero;
        }

        public override string ToString()
        {
            return "RaycastResult " + (m_GameObject == null ? "none" : m_GameObject.name);
        }
    }
}
