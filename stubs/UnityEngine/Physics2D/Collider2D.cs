// Stand-in for Unity's 2D colliders (own code, from what src/ calls): Collider2D, BoxCollider2D,
// CircleCollider2D, CapsuleCollider2D and PolygonCollider2D. Each gives a plain world shape: a circle,
// or an axis-aligned box (capsule and polygon are taken as their bounds). World shape = the
// transform's position + offset scaled by lossyScale (rotation only widens a box's bounds).
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public enum CapsuleDirection2D { Vertical = 0, Horizontal = 1 }

    public class Collider2D : Behaviour
    {
        [SerializeField] private bool m_IsTrigger;
        [SerializeField] private Vector2 m_Offset;

        public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

        public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }

        public Bounds bounds
        {
            get
            {
                Shape2D s = WorldShape();
                float z = transform.position.z;
                Vector2 c = (s.min + s.max) * 0.5f, size = s.max - s.min;
                return new Bounds(new Vector3(c.x, c.y, z), new Vector3(size.x, size.y, 0));
            }
        }

        /// <summary>The body the collider moves with: the nearest Rigidbody2D on it or a parent.</summary>
        internal Rigidbody2D Body
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        /// <summary>Enabled, on an active object, and not on a body that is switched off.</summary>
        internal bool Live
        {
            get
            {
                if (Object.IsNull(this) || !isActiveAndEnabled) return false;
                Rigidbody2D rb = Body;
                return rb == null || rb.simulated;
            }
        }

        // Unity's physics callbacks keep colliders in the world while they are enabled and active.
        private void OnEnable() { Physics2DWorld.Register(this); }

        internal virtual Shape2D LocalShape() { return Shape2D.Box(m_Offset, Vector2.zero); }

        internal Shape2D WorldShape()
        {
            Shape2D local = LocalShape();
            Transform t = transform;
            Vector3 scale = t.lossyScale;
            float sx = Mathf.Abs(scale.x), sy = Mathf.Abs(scale.y);
            Vector3 p = t.position;
            if (local.circle)
            {
                // The offset is scaled per axis but is not turned by the transform's rotation, so
                // on a rotated object the shape stays where an unrotated one would be, whereas
                // Unity rotates the offset with the object.
                Vector2 c = new Vector2(p.x + local.center.x * scale.x, p.y + local.center.y * scale.y);
                return Shape2D.Circle(c, local.radius * Mathf.Max(sx, sy));
            }
            Vector2 center = new Vector2(p.x + local.center.x * scale.x, p.y + local.center.y * scale.y);
            Vector2 half = new Vector2((local.max.x - local.min.x) * 0.5f * sx, (local.max.y - local.min.y) * 0.5f * sy);
            float angle = t.rotation.eulerAngles.z * Mathf.Deg2Rad;
            // A rotated box becomes the axis-aligned box around it, so contacts and queries can
            // hit its empty corners, where Unity tests the rotated box itself. For example, a 1 by
            // 1 box at 45 degrees gets half sizes of about 0.707 and becomes a square about 1.414
            // wide.
            if (Mathf.Abs(Mathf.Sin(angle)) > 1e-4f)
            {
                float c = Mathf.Abs(Mathf.Cos(angle)), s = Mathf.Abs(Mathf.Sin(angle));
                half = new Vector2(c * half.x + s * half.y, s * half.x + c * half.y);
            }
            return Shape2D.Box(center, half * 2f);
        }
    }

    public class BoxCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = Vector2.one;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        internal override Shape2D LocalShape() { return Shape2D.Box(offset, m_Size); }
    }

    public class CircleCollider2D : Collider2D
    {
        [SerializeField] private float m_Radius = 0.5f;

        public float radius { get { return m_Radius; } set { m_Radius = Mathf.Max(value, 0f); } }

        internal override Shape2D LocalShape() { return Shape2D.Circle(offset, m_Radius); }
    }

    public class CapsuleCollider2D : Collider2D
    {
        [SerializeField] private Vector2 m_Size = new Vector2(0.5f, 1f);
        [SerializeField] private CapsuleDirection2D m_Direction;

        public Vector2 size { get { return m_Size; } set { m_Size = value; } }

        public CapsuleDirection2D direction { get { return m_Direction; } set { m_Direction = value; } }

        /// <summary>
        /// direction is never read, so it does not change the shape here, while in Unity it decides
        /// which axis gets the rounded ends.
        /// </summary>
        internal override Shape2D LocalShape()
        {
            // A capsule as wide as it is long is a circle; otherwise its bounds.
            if (Mathf.Approximately(m_Size.x, m_Size.y)) return Shape2D.Circle(offset, m_Size.x * 0.5f);
            return Shape2D.Box(offset, m_Size);
        }
    }

    public class PolygonCollider2D : Collider2D
    {
        [SerializeField] private Vector2[] m_Points =
        {
            new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f)
        };

        public Vector2[] points
        {
            get { return (Vector2[])m_Points.Clone(); }
            set { m_Points = value == null ? new Vector2[0] : (Vector2[])value.Clone(); }
        }

        internal override Shape2D LocalShape()
        {
            if (m_Points.Length == 0) return Shape2D.Box(offset, Vector2.zero);
            Vector2 min = m_Points[0], max = m_Points[0];
            foreach (Vector2 p in m_Points)
            {
                min = new Vector2(Mathf.Min(min.x, p.x), Mathf.Min(min.y, p.y));
                max = new Vector2(Mathf.Max(max.x, p.x), Mathf.Max(max.y, p.y));
            }
            return Shape2D.Box(offset + (min + max) * 0.5f, max - min);
        }
    }
}

namespace StandIn
{
    using UnityEngine;

    /// <summary>A plain 2D shape: a circle, or an axis-aligned box from min to max.</summary>
    internal struct Shape2D
    {
        public bool circle;
        public Vector2 center;
        public float radius;
        public Vector2 min, max;

        public static Shape2D Circle(Vector2 c, float r)
        {
            return new Shape2D { circle = true, center = c, radius = r, min = c - new Vector2(r, r), max = c + new Vector2(r, r) };
        }

        public static Shape2D Box(Vector2 c, Vector2 size)
        {
            Vector2 h = new Vector2(Mathf.Abs(size.x), Mathf.Abs(size.y)) * 0.5f;
            return new Shape2D { circle = false, center = c, min = c - h, max = c + h };
        }

        private const float Skin = 1e-4f;

        public bool Contains(Vector2 p)
        {
            if (circle) return (p - center).sqrMagnitude <= radius * radius + Skin;
            return p.x >= min.x - Skin && p.x <= max.x + Skin && p.y >= min.y - Skin && p.y <= max.y + Skin;
        }

        private Vector2 Closest(Vector2 p)
        {
            return new Vector2(Mathf.Clamp(p.x, min.x, max.x), Mathf.Clamp(p.y, min.y, max.y));
        }

        /// <summary>
        /// True when the shapes touch or overlap; normal points from b to a, and a moved by
        /// normal * depth no longer overlaps b.
        /// </summary>
        public static bool Overlap(Shape2D a, Shape2D b, out Vector2 normal, out float depth)
        {
            normal = Vector2.zero;
            depth = 0;
            if (a.circle && b.circle)
            {
                Vector2 d = a.center - b.center;
                float dist = d.magnitude, r = a.radius + b.radius;
                if (dist > r + Skin) return false;
                normal = dist > 1e-6f ? d / dist : Vector2.up;
                depth = r - dist;
                return true;
            }
            if (!a.circle && !b.circle)
            {
                float ox = Mathf.Min(a.max.x, b.max.x) - Mathf.Max(a.min.x, b.min.x);
                float oy = Mathf.Min(a.max.y, b.max.y) - Mathf.Max(a.min.y, b.min.y);
                if (ox < -Skin || oy < -Skin) return false;
                Vector2 ca = (a.min + a.max) * 0.5f, cb = (b.min + b.max) * 0.5f;
                if (ox < oy) { normal = new Vector2(ca.x >= cb.x ? 1 : -1, 0); depth = ox; }
                else { normal = new Vector2(0, ca.y >= cb.y ? 1 : -1); depth = oy; }
                return true;
            }
            bool flip = !a.circle;
            Shape2D circ = flip ? b : a, box = flip ? a : b;
            Vector2 n;
            float dep;
            if (!CircleBox(circ, box, out n, out dep)) return false;
            normal = flip ? -n : n;
            depth = dep;
            return true;
        }

        private static bool CircleBox(Shape2D c, Shape2D box, out Vector2 normal, out float depth)
        {
            Vector2 q = box.Closest(c.center);
            Vector2 d = c.center - q;
            float dist = d.magnitude;
            normal = Vector2.zero;
            depth = 0;
            if (dist > 1e-6f)
            {
                if (dist > c.radius + Skin) return false;
                normal = d / dist;
                depth = c.radius - dist;
                return true;
            }
            // The centre is inside the box: out through the nearest face.
            float left = c.center.x - box.min.x, right = box.max.x - c.center.x;
            float down = c.center.y - box.min.y, up = box.max.y - c.center.y;
            float m = Mathf.Min(Mathf.Min(left, right), Mathf.Min(down, up));
            if (m == left) normal = Vector2.left;
            else if (m == right) normal = Vector2.right;
            else if (m == down) normal = Vector2.down;
            else normal = Vector2.up;
            depth = m + c.radius;
            return true;
        }
    }
}
