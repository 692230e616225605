// Stand-in for Unity's canvas types: Canvas, CanvasGroup, RenderMode and RectTransformUtility
// (UnityEngine), CanvasScaler and GraphicRaycaster (UnityEngine.UI). Own code. Plain geometry: a
// screen-space canvas is placed so that its world units are screen pixels (centre of the screen,
// scaled by the CanvasScaler's factor), so a screen point and a UI world point are the same thing;
// a world-space canvas stays where the game puts it. Nothing is drawn.
using StandIn;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        [SerializeField] private RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
        [SerializeField] private Camera m_Camera;
        [SerializeField] private int m_SortingOrder;
        [SerializeField] private string m_SortingLayerName = "Default";

        public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
        public Camera worldCamera { get { return m_Camera; } set { m_Camera = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value ?? "Default"; } }

        internal bool isRootCanvas { get { return ParentCanvas() == null; } }

        /// <summary>The top-most canvas above (or this one).</summary>
        internal Canvas rootCanvas
        {
            get
            {
                Canvas c = this;
                for (Canvas p = ParentCanvas(); p != null; p = p.ParentCanvas()) c = p;
                return c;
            }
        }

        /// <summary>The CanvasScaler's factor on a screen-space root canvas, else 1.</summary>
        internal float scaleFactor
        {
            get
            {
                Canvas root = rootCanvas;
                if (root.m_RenderMode == RenderMode.WorldSpace) return 1f;
                CanvasScaler scaler = root.GetComponent<CanvasScaler>();
                return scaler == null ? 1f : scaler.ComputeScaleFactor();
            }
        }

        internal Canvas ParentCanvas()
        {
            Transform p = transform.parent;
            return p == null ? null : p.gameObject.GetComponentInParent<Canvas>();
        }

        private void OnEnable()
        {
            UILayout.Hook();
            Place();
        }

        /// <summary>Puts a screen-space root canvas over the screen: world units are pixels.</summary>
        internal void Place()
        {
            if (m_RenderMode == RenderMode.WorldSpace || !isRootCanvas) return;
            RectTransform rt = transform as RectTransform;
            if (rt == null) return;
            float s = scaleFactor;
            if (s <= 0f) s = 1f;
            rt.rotation = Quaternion.identity;
            Vector3 parentScale = rt.parent == null ? Vector3.one : rt.parent.lossyScale;
            rt.localScale = new Vector3(Div(s, parentScale.x), Div(s, parentScale.y), Div(s, parentScale.z));
            rt.pivot = new Vector2(0.5f, 0.5f);
            rt.sizeDelta = new Vector2(Screen.width / s, Screen.height / s);
            rt.position = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
        }

        private static float Div(float a, float b) { return b == 0 ? a : a / b; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        [SerializeField] private float m_Alpha = 1f;
        [SerializeField] private bool m_Interactable = true;
        [SerializeField] private bool m_BlocksRaycasts = true;
        [SerializeField] private bool m_IgnoreParentGroups = false;

        public float alpha { get { return m_Alpha; } set { m_Alpha = Mathf.Clamp01(value); } }
        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
        public bool blocksRaycasts { get { return m_BlocksRaycasts; } set { m_BlocksRaycasts = value; } }

        /// <summary>No enabled group at or above the object forbids interaction.</summary>
        internal static bool AllowsInteractionAt(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.m_Interactable) return false;
                    if (g.m_IgnoreParentGroups) return true;
                }
            }
            return true;
        }

        /// <summary>No enabled group at or above the object lets raycasts through.</summary>
        internal static bool BlocksRaycastsAt(Transform t)
        {
            for (; t != null; t = t.parent)
            {
                foreach (CanvasGroup g in t.gameObject.GetComponents<CanvasGroup>())
                {
                    if (!g.enabled) continue;
                    if (!g.m_BlocksRaycasts) return false;
                    if (g.m_IgnoreParentGroups) return true;
                }
            }
            return true;
        }
    }

    /// <summary>Screen points and UI rects, on the pixel geometry described at the top of this file.</summary>
    public static class RectTransformUtility
    {
        /// <summary>The screen point on the rect's plane, in the rect's local space. The camera is not needed here.</summary>
        public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
        {
            localPoint = Vector2.zero;
            if (rect == null) return false;
            Vector3 world = new Vector3(screenPoint.x, screenPoint.y, rect.position.z);
            Vector3 local = rect.InverseTransformPoint(world);
            localPoint = new Vector2(local.x, local.y);
            return true;
        }

        public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
        {
            Vector2 local;
            if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local)) return false;
            return UILayout.RectOf(rect).Contains(local);
        }
    }
}

namespace UnityEngine.UI
{
    public class CanvasScaler : UIBehaviour
    {
        public enum ScaleMode { ConstantPixelSize = 0, ScaleWithScreenSize = 1, ConstantPhysicalSize = 2 }

        public enum ScreenMatchMode { MatchWidthOrHeight = 0, Expand = 1, Shrink = 2 }

        [SerializeField] private ScaleMode m_UiScaleMode = ScaleMode.ConstantPixelSize;
        [SerializeField] private float m_ScaleFactor = 1f;
        [SerializeField] private Vector2 m_ReferenceResolution = new Vector2(800f, 600f);
        [SerializeField] private ScreenMatchMode m_ScreenMatchMode = ScreenMatchMode.MatchWidthOrHeight;
        [SerializeField] private float m_MatchWidthOrHeight;

        public ScaleMode uiScaleMode { get { return m_UiScaleMode; } set { m_UiScaleMode = value; } }
        public Vector2 referenceResolution { get { return m_ReferenceResolution; } set { m_ReferenceResolution = value; } }
        public float matchWidthOrHeight { get { return m_MatchWidthOrHeight; } set { m_MatchWidthOrHeight = value; } }

        /// <summary>The canvas scale for the current screen size.</summary>
        internal float ComputeScaleFactor()
        {
            if (!enabled || m_UiScaleMode != ScaleMode.ScaleWithScreenSize) return m_UiScaleMode == ScaleMode.ConstantPixelSize && enabled ? m_ScaleFactor : 1f;
            if (m_ReferenceResolution.x <= 0 || m_ReferenceResolution.y <= 0) return 1f;
            float w = Screen.width / m_ReferenceResolution.x;
            float h = Screen.height / m_ReferenceResolution.y;
            switch (m_ScreenMatchMode)
            {
                case ScreenMatchMode.Expand: return Mathf.Min(w, h);
                case ScreenMatchMode.Shrink: return Mathf.Max(w, h);
                default:
                    float lw = (float)System.Math.Log(w, 2.0), lh = (float)System.Math.Log(h, 2.0);
                    return Mathf.Pow(2f, Mathf.Lerp(lw, lh, m_MatchWidthOrHeight));
            }
        }
    }

    /// <summary>Marks a canvas whose graphics EventSystem.RaycastAll may hit.</summary>
    [RequireComponent(typeof(Canvas))]
    public class GraphicRaycaster : UIBehaviour
    {
    }
}
