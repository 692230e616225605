// Stand-in for Unity's UI layout (UnityEngine.UI): LayoutGroup, HorizontalLayoutGroup,
// VerticalLayoutGroup, GridLayoutGroup, with UnityEngine's RectOffset. Own code, plain: after
// LateUpdate (and before the stand-in feeds a pointer event) each screen-space root canvas is put
// over the screen, and each layout group whose children changed places its active children in a
// row, a column or a grid, from its padding, spacing and alignment. Sizes are the children's own
// (a grid's cells set them); children are not stretched to fill the group.
using System.Collections.Generic;
using System.Linq;
using System.Text;
using StandIn;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    [System.Serializable]
    public class RectOffset
    {
        [SerializeField] private int m_Left;
        [SerializeField] private int m_Right;
        [SerializeField] private int m_Top;
        [SerializeField] private int m_Bottom;

        public int left { get { return m_Left; } set { m_Left = value; } }
        public int right { get { return m_Right; } set { m_Right = value; } }
        public int top { get { return m_Top; } set { m_Top = value; } }
        public int bottom { get { return m_Bottom; } set { m_Bottom = value; } }
        internal int horizontal { get { return m_Left + m_Right; } }
        internal int vertical { get { return m_Top + m_Bottom; } }
    }
}

namespace UnityEngine.UI
{
    /// <summary>The stand-in's layout pass and UI rect geometry.</summary>
    internal static class UILayout
    {
        private static bool s_hooked;

        internal static void Hook()
        {
            if (s_hooked) return;
            s_hooked = true;
            Player.OnLateUpdate += RebuildAll;
        }

        /// <summary>The rect in the object's local space: stretched anchors take their share of the parent's size.</summary>
        internal static Rect RectOf(RectTransform rt)
        {
            Vector2 size = SizeOf(rt, 0);
            return new Rect(-rt.pivot.x * size.x, -rt.pivot.y * size.y, size.x, size.y);
        }

        private static Vector2 SizeOf(RectTransform rt, int depth)
        {
            Vector2 size = rt.sizeDelta;
            RectTransform parent = rt.parent as RectTransform;
            if (parent == null || depth > 64) return size;
            Vector2 span = rt.anchorMax - rt.anchorMin;
            if (span.x == 0 && span.y == 0) return size;
            Vector2 ps = SizeOf(parent, depth + 1);
            return new Vector2(size.x + ps.x * span.x, size.y + ps.y * span.y);
        }

        /// <summary>The screen point of the object's centre (a UI rect's centre, else its position).</summary>
        internal static Vector2 ScreenPointOf(GameObject go)
        {
            RectTransform rt = go.transform as RectTransform;
            if (rt == null) return new Vector2(go.transform.position.x, go.transform.position.y);
            Rect r = RectOf(rt);
            Vector3 w = rt.TransformPoint(new Vector3(r.center.x, r.center.y, 0f));
            return new Vector2(w.x, w.y);
        }

        internal static void RebuildAll()
        {
            foreach (Object o in Player.FindObjects(typeof(Canvas), false).ToList())
            {
                Canvas c = (Canvas)o;
                if (c.enabled) c.Place();
            }
            foreach (Object o in Player.FindObjects(typeof(LayoutGroup), false).ToList())
            {
                LayoutGroup g = (LayoutGroup)o;
                if (g.enabled) g.RebuildIfChanged();
            }
        }
    }

    public abstract class LayoutGroup : UIBehaviour
    {
        [SerializeField] private protected RectOffset m_Padding = new RectOffset();
        [SerializeField] private protected TextAnchor m_ChildAlignment = TextAnchor.UpperLeft;

        private string m_lastLayout;

        public RectOffset padding { get { return m_Padding; } set { m_Padding = value; m_lastLayout = null; } }

        private RectTransform rectTransform { get { return transform as RectTransform; } }

        protected override void OnEnable()
        {
            UILayout.Hook();
            m_lastLayout = null;
        }

        /// <summary>The active children that the group places.</summary>
        private List<RectTransform> rectChildren
        {
            get
            {
                List<RectTransform> list = new List<RectTransform>();
                foreach (Transform t in transform)
                {
                    RectTransform rt = t as RectTransform;
                    if (rt != null && t.gameObject.activeInHierarchy) list.Add(rt);
                }
                return list;
            }
        }

        /// <summary>Lays out again only when the children or the group's own values changed, as a dirty flag would.</summary>
        internal void RebuildIfChanged()
        {
            RectTransform self = rectTransform;
            if (self == null) return;
            if (Key(self) == m_lastLayout) return;
            Layout(rectChildren, UILayout.RectOf(self));
            m_lastLayout = Key(self);
        }

        private string Key(RectTransform self)
        {
            StringBuilder sb = new StringBuilder();
            sb.Append(UILayout.RectOf(self)).Append(m_Padding.left).Append(',').Append(m_Padding.right).Append(',')
                .Append(m_Padding.top).Append(',').Append(m_Padding.bottom).Append(m_ChildAlignment).Append(Signature());
            foreach (RectTransform c in rectChildren)
                sb.Append('|').Append(c.GetInstanceID()).Append(c.sizeDelta).Append(c.pivot);
            return sb.ToString();
        }

        private protected virtual string Signature() { return string.Empty; }

        internal abstract void Layout(List<RectTransform> children, Rect area);

        /// <summary>0, 0.5 or 1 along x for the alignment.</summary>
        private protected float AlignX() { return ((int)m_ChildAlignment % 3) * 0.5f; }

        /// <summary>0 (upper), 0.5 or 1 (lower) along y for the alignment.</summary>
        private protected float AlignY() { return ((int)m_ChildAlignment / 3) * 0.5f; }

        /// <summary>Puts the child so that its rect's top-left corner is at (left, top) in the group's space.</summary>
        private protected static void PlaceTopLeft(RectTransform child, float left, float top)
        {
            // Unity's layout groups set every placed child's anchors to the top-left. This stub
            // changes only stretched children, so a child anchored at a single point elsewhere
            // keeps its anchors and only its local position moves.
            if (child.anchorMin != child.anchorMax)
            {
                // A driven child is anchored at the group's top-left, keeping its size.
                Vector2 size = UILayout.RectOf(child).size;
                child.anchorMin = new Vector2(0f, 1f);
                child.anchorMax = new Vector2(0f, 1f);
                child.sizeDelta = size;
            }
            Rect r = UILayout.RectOf(child);
            Vector3 p = child.localPosition;
            child.localPosition = new Vector3(left + r.width * child.pivot.x, top - r.height * (1f - child.pivot.y), p.z);
        }
    }

    public abstract class HorizontalOrVerticalLayoutGroup : LayoutGroup
    {
        [SerializeField] private protected float m_Spacing;

        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        private protected override string Signature() { return "s" + m_Spacing; }

        /// <summary>Places the children one after another along x (horizontal) or down y (vertical).</summary>
        private protected void Line(List<RectTransform> children, Rect area, bool horizontal)
        {
            float innerW = area.width - m_Padding.horizontal;
            float innerH = area.height - m_Padding.vertical;
            float total = 0f;
            foreach (RectTransform c in children)
            {
                Rect r = UILayout.RectOf(c);
                total += horizontal ? r.width : r.height;
            }
            if (children.Count > 1) total += m_Spacing * (children.Count - 1);
            float along = horizontal ? (innerW - total) * AlignX() : (innerH - total) * AlignY();
            foreach (RectTransform c in children)
            {
                Rect r = UILayout.RectOf(c);
                float left, top;
                if (horizontal)
                {
                    left = area.xMin + m_Padding.left + along;
                    top = area.yMax - m_Padding.top - (innerH - r.height) * AlignY();
                    along += r.width + m_Spacing;
                }
                else
                {
                    left = area.xMin + m_Padding.left + (innerW - r.width) * AlignX();
                    top = area.yMax - m_Padding.top - along;
                    along += r.height + m_Spacing;
                }
                PlaceTopLeft(c, left, top);
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void Layout(List<RectTransform> children, Rect area) { Line(children, area, true); }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override void Layout(List<RectTransform> children, Rect area) { Line(children, area, false); }
    }

    public class GridLayoutGroup : LayoutGroup
    {
        public enum Corner { UpperLeft = 0, UpperRight = 1, LowerLeft = 2, LowerRight = 3 }
        public enum Axis { Horizontal = 0, Vertical = 1 }
        public enum Constraint { Flexible = 0, FixedColumnCount = 1, FixedRowCount = 2 }

        [SerializeField] private protected Vector2 m_CellSize = new Vector2(100f, 100f);
        [SerializeField] private protected Vector2 m_Spacing = Vector2.zero;
        [SerializeField] private protected Corner m_StartCorner = Corner.UpperLeft;
        [SerializeField] private protected Axis m_StartAxis = Axis.Horizontal;
        [SerializeField] private protected Constraint m_Constraint = Constraint.Flexible;
        [SerializeField] private protected int m_ConstraintCount = 2;

        private protected override string Signature()
        {
            return "c" + m_CellSize + m_Spacing + m_StartCorner + m_StartAxis + m_Constraint + m_ConstraintCount;
        }

        /// <summary>Cells of cellSize, filled along the start axis from the start corner.</summary>
        internal override void Layout(List<RectTransform> children, Rect area)
        {
            int n = children.Count;
            if (n == 0) return;
            float innerW = area.width - m_Padding.horizontal;
            float innerH = area.height - m_Padding.vertical;
            int cols, rows;
            if (m_Constraint == Constraint.FixedColumnCount)
            {
                cols = Mathf.Max(1, m_ConstraintCount);
                rows = (n + cols - 1) / cols;
            }
            else if (m_Constraint == Constraint.FixedRowCount)
            {
                rows = Mathf.Max(1, m_ConstraintCount);
                cols = (n + rows - 1) / rows;
            }
            else if (m_StartAxis == Axis.Horizontal)
            {
                cols = Mathf.Max(1, Mathf.FloorToInt((innerW + m_Spacing.x + 0.001f) / (m_CellSize.x + m_Spacing.x)));
                rows = (n + cols - 1) / cols;
            }
            else
            {
                rows = Mathf.Max(1, Mathf.FloorToInt((innerH + m_Spacing.y + 0.001f) / (m_CellSize.y + m_Spacing.y)));
                cols = (n + rows - 1) / rows;
            }
            // Column and row counts are not cut to the number of children here, so when fewer
            // children than a row holds are present, the empty cells still count in usedW and
            // usedH and shift an aligned grid. Unity's GridLayoutGroup clamps the counts to the
            // child count before aligning and mirroring.
            float usedW = cols * m_CellSize.x + (cols - 1) * m_Spacing.x;
            float usedH = rows * m_CellSize.y + (rows - 1) * m_Spacing.y;
            float startX = area.xMin + m_Padding.left + (innerW - usedW) * AlignX();
            float startY = area.yMax - m_Padding.top - (innerH - usedH) * AlignY();
            bool fromRight = m_StartCorner == Corner.UpperRight || m_StartCorner == Corner.LowerRight;
            bool fromBottom = m_StartCorner == Corner.LowerLeft || m_StartCorner == Corner.LowerRight;
            for (int i = 0; i < n; i++)
            {
                int col, row;
                if (m_StartAxis == Axis.Horizontal) { col = i % cols; row = i / cols; }
                else { row = i % rows; col = i / rows; }
                if (fromRight) col = cols - 1 - col;
                if (fromBottom) row = rows - 1 - row;
                RectTransform c = children[i];
                c.anchorMin = new Vector2(0f, 1f);
                c.anchorMax = new Vector2(0f, 1f);
                c.sizeDelta = m_CellSize;
                PlaceTopLeft(c, startX + col * (m_CellSize.x + m_Spacing.x), startY - row * (m_CellSize.y + m_Spacing.y));
            }
        }
    }
}
