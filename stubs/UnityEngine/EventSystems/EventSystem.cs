// Stand-in for Unity's UnityEngine.EventSystems core: UIBehaviour, EventSystem, the event data
// (BaseEventData, PointerEventData) and RaycastResult. Own code, written from what src/ calls.
// Pointer events are fed by StandIn.Player (StandIn/PlayerInput.cs), not by a device.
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
    }

    public class EventSystem : UIBehaviour
    {
        private static readonly List<EventSystem> s_systems = new List<EventSystem>();

        [SerializeField] private int m_DragThreshold = 5;

        /// <summary>The first enabled event system.</summary>
        public static EventSystem current
        {
            get
            {
                s_systems.RemoveAll(s => s == null);
                return s_systems.Count > 0 ? s_systems[0] : null;
            }
        }

        internal int pixelDragThreshold { get { return m_DragThreshold; } }

        protected override void OnEnable() { if (!s_systems.Contains(this)) s_systems.Add(this); }

        protected override void OnDisable() { s_systems.Remove(this); }

        /// <summary>
        /// Every active raycast-target Graphic whose rect holds the event's screen position, on a
        /// canvas with an enabled GraphicRaycaster and under no CanvasGroup that lets raycasts
        /// through; the topmost first (higher canvas sorting order, then later in the hierarchy).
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
                GraphicRaycaster raycaster = go.GetComponentInParent<GraphicRaycaster>();
                if (raycaster == null || !raycaster.enabled) continue;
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

        public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
    }

    /// <summary>One finger's event: where it is, where it pressed, and what it pressed and drags.</summary>
    public class PointerEventData : BaseEventData
    {
        public enum InputButton { Left = 0, Right = 1, Middle = 2 }

        public PointerEventData(EventSystem eventSystem) : base(eventSystem)
        {
            pointerId = -1;
            useDragThreshold = true;
            button = InputButton.Left;
        }

        internal readonly List<GameObject> m_Hovered = new List<GameObject>();

        public int pointerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
        public Vector2 pressPosition { get; set; }
        public InputButton button { get; set; }
        public bool eligibleForClick { get; set; }
        public bool useDragThreshold { get; set; }
        public bool dragging { get; set; }

        public GameObject pointerEnter { get; set; }
        public GameObject pointerPress { get; set; }
        public GameObject rawPointerPress { get; set; }
        public GameObject pointerDrag { get; set; }
        public RaycastResult pointerCurrentRaycast { get; set; }
        public RaycastResult pointerPressRaycast { get; set; }

        public override string ToString()
        {
            return "pointer " + pointerId + " at " + position + " delta " + delta + " press " + (pointerPress == null ? "none" : pointerPress.name);
        }
    }

    public struct RaycastResult
    {
        private GameObject m_GameObject;

        public GameObject gameObject { get { return m_GameObject; } set { m_GameObject = value; } }
        public float index;
        public int depth;
        public int sortingOrder;
        public Vector3 worldPosition;
        public Vector2 screenPosition;

        public override string ToString()
        {
            return "RaycastResult " + (m_GameObject == null ? "none" : m_GameObject.name);
        }
    }
}
