// Stand-in for Unity's 2D physics queries and contact messages (own code, from what src/ calls):
// Physics2D (OverlapCircleAll, OverlapPointAll, gravity), Collision2D, and the plain world that runs
// in each fixed step (StandIn.Player.OnFixedUpdate): bodies move, dynamic bodies are pushed out of
// solid colliders, and touching pairs send OnTrigger*2D / OnCollision*2D Enter, Stay and Exit to the
// scripts of both objects (and of the objects that hold their bodies), as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public static class Physics2D
    {
        public const int AllLayers = -1;
        public const int DefaultRaycastLayers = -5;

        public static Vector2 gravity { get; set; } = new Vector2(0f, -9.81f);

        public static bool queriesHitTriggers { get; set; } = true;

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
        {
            return OverlapCircleAll(point, radius, DefaultRaycastLayers);
        }

        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            Shape2D circle = Shape2D.Circle(point, radius);
            Vector2 n;
            float d;
            // Colliders come back in the order they were registered, not sorted by z as in Unity,
            // and no minimum or maximum depth can be given.
            return Physics2DWorld.Query(layerMask).Where(c => Shape2D.Overlap(circle, c.WorldShape(), out n, out d)).ToArray();
        }

        public static Collider2D[] OverlapPointAll(Vector2 point)
        {
            return OverlapPointAll(point, DefaultRaycastLayers);
        }

        public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask)
        {
            return Physics2DWorld.Query(layerMask).Where(c => c.WorldShape().Contains(point)).ToArray();
        }
    }

    /// <summary>What a script's OnCollision*2D hears about the other side of a contact.</summary>
    public class Collision2D
    {
        internal Collider2D m_collider;
        internal Collider2D m_otherCollider;
        internal Vector2 m_relativeVelocity;

        /// <summary>The other object's collider.</summary>
        public Collider2D collider { get { return m_collider; } }

        /// <summary>The object of the other collider's body (or of the collider when it has none).</summary>
        public GameObject gameObject
        {
            get
            {
                Rigidbody2D rb = m_collider.Body;
                return rb != null ? rb.gameObject : m_collider.gameObject;
            }
        }

        public Transform transform { get { return gameObject.transform; } }

        public Vector2 relativeVelocity { get { return m_relativeVelocity; } }
    }
}

namespace StandIn
{
    using UnityEngine;
    using Object = UnityEngine.Object;

    /// <summary>The plain 2D world: bodies and colliders in play, and the contacts of the last step.</summary>
    internal static class Physics2DWorld
    {
        private struct Pair : IEquatable<Pair>
        {
            public Collider2D a, b;
            public bool trigger;

            public bool Equals(Pair o) { return ReferenceEquals(a, o.a) && ReferenceEquals(b, o.b) && trigger == o.trigger; }
            public override bool Equals(object o) { return o is Pair && Equals((Pair)o); }
            public override int GetHashCode() { return a.GetHashCode() * 31 + b.GetHashCode() + (trigger ? 1 : 0); }
        }

        private static readonly List<Rigidbody2D> s_bodies = new List<Rigidbody2D>();
        private static readonly List<Collider2D> s_colliders = new List<Collider2D>();
        private static readonly HashSet<Collider2D> s_colliderSet = new HashSet<Collider2D>();
        private static HashSet<Pair> s_contacts = new HashSet<Pair>();
        private static bool s_hooked;

        private static void Hook()
        {
            if (s_hooked) return;
            s_hooked = true;
            Player.OnFixedUpdate += Step;
            Player.OnReset += Clear;
        }

        internal static void Register(Rigidbody2D rb) { Hook(); s_bodies.Add(rb); }

        internal static void Register(Collider2D c)
        {
            Hook();
            if (s_colliderSet.Add(c)) s_colliders.Add(c);
        }

        private static void Clear()
        {
            s_contacts.Clear();
            s_colliders.Clear();
            s_colliderSet.Clear();
            s_bodies.RemoveAll(b => Object.IsNull(b));
            foreach (Rigidbody2D b in s_bodies) b.ClearRuntime();
        }

        private static List<Collider2D> LiveColliders()
        {
            // Forget destroyed and switched-off colliders; OnEnable puts them back.
            for (int i = s_colliders.Count - 1; i >= 0; i--)
            {
                Collider2D c = s_colliders[i];
                if (Object.IsNull(c) || !c.isActiveAndEnabled)
                {
                    s_colliders.RemoveAt(i);
                    s_colliderSet.Remove(c);
                }
            }
            return s_colliders.Where(c => c.Live).ToList();
        }

        internal static IEnumerable<Collider2D> Query(int layerMask)
        {
            foreach (Collider2D c in LiveColliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && !Physics2D.queriesHitTriggers) continue;
                yield return c;
            }
        }

        private static bool Moves(Rigidbody2D rb) { return rb != null && rb.bodyType != RigidbodyType2D.Static; }

        private static bool Dynamic(Rigidbody2D rb) { return rb != null && rb.bodyType == RigidbodyType2D.Dynamic; }

        private static void Step()
        {
            float dt = Time.fixedDeltaTime;
            s_bodies.RemoveAll(b => Object.IsNull(b));
            foreach (Rigidbody2D rb in s_bodies.ToList())
                if (rb.Live) rb.Step(dt, Physics2D.gravity);

            List<Collider2D> cols = LiveColliders();
            Rigidbody2D[] bodies = cols.Select(c => c.Body).ToArray();
            Shape2D[] shapes = cols.Select(c => c.WorldShape()).ToArray();
            HashSet<Pair> now = new HashSet<Pair>();
            List<KeyValuePair<Pair, Vector2>> solids = new List<KeyValuePair<Pair, Vector2>>();
            // Pairs are tested whatever their layers, so the layer collision matrix that Unity
            // applies to contacts has no effect here.
            for (int i = 0; i < cols.Count; i++)
            {
                for (int j = i + 1; j < cols.Count; j++)
                {
                    Rigidbody2D ra = bodies[i], rb = bodies[j];
                    if (ra != null && ReferenceEquals(ra, rb)) continue;
                    bool trigger = cols[i].isTrigger || cols[j].isTrigger;
                    // A trigger needs a moving body on one side; a collision a dynamic one.
                    if (trigger ? !(Moves(ra) || Moves(rb)) : !(Dynamic(ra) || Dynamic(rb))) continue;
                    Vector2 normal;
                    float depth;
                    if (!Shape2D.Overlap(shapes[i], shapes[j], out normal, out depth)) continue;
                    Pair p = new Pair { a = cols[i], b = cols[j], trigger = trigger };
                    now.Add(p);
                    if (!trigger && depth > 0) solids.Add(new KeyValuePair<Pair, Vector2>(p, normal * depth));
                }
            }
            Resolve(solids);

            HashSet<Pair> before = s_contacts;
            s_contacts = now;
            foreach (Pair p in before.Where(p => !now.Contains(p)).ToList()) Send(p, "Exit");
            foreach (Pair p in now.ToList())
            {
                if (!s_contacts.Contains(p)) continue;
                Send(p, before.Contains(p) ? "Stay" : "Enter");
            }
        }

        /// <summary>Pushes dynamic bodies out of the solid shapes they went into.</summary>
        private static void Resolve(List<KeyValuePair<Pair, Vector2>> solids)
        {
            foreach (KeyValuePair<Pair, Vector2> s in solids)
            {
                Rigidbody2D ra = s.Key.a.Body, rb = s.Key.b.Body;
                bool da = Dynamic(ra), db = Dynamic(rb);
                Vector2 push = s.Value;
                Vector2 n = push.normalized;
                // Two dynamic bodies each take half the push whatever their masses, and no bounce
                // or friction is applied, while Unity's solver weighs the push by mass and uses
                // the physics materials.
                if (da && db) { ra.Push(push * 0.5f, n); rb.Push(-push * 0.5f, -n); }
                else if (da) ra.Push(push, n);
                else if (db) rb.Push(-push, -n);
            }
        }

        private static void Send(Pair p, string phase)
        {
            if (p.trigger)
            {
                Deliver(p.a, "OnTrigger" + phase + "2D", p.b);
                Deliver(p.b, "OnTrigger" + phase + "2D", p.a);
            }
            else
            {
                Vector2 va = Velocity(p.a), vb = Velocity(p.b);
                Deliver(p.a, "OnCollision" + phase + "2D", new Collision2D { m_collider = p.b, m_otherCollider = p.a, m_relativeVelocity = vb - va });
                Deliver(p.b, "OnCollision" + phase + "2D", new Collision2D { m_collider = p.a, m_otherCollider = p.b, m_relativeVelocity = va - vb });
            }
        }

        private static Vector2 Velocity(Collider2D c)
        {
            Rigidbody2D rb = Object.IsNull(c) ? null : c.Body;
            return rb == null ? Vector2.zero : rb.velocity;
        }

        /// <summary>To the collider's object and, when its body sits elsewhere, to the body's object.</summary>
        private static void Deliver(Collider2D self, string message, object arg)
        {
            if (Object.IsNull(self) || self.gameObject == null || !self.gameObject.activeInHierarchy) return;
            GameObject go = self.gameObject;
            Messages.Send(go, message, arg);
            Rigidbody2D rb = self.Body;
            if (rb != null && !ReferenceEquals(rb.gameObject, go) && rb.gameObject.activeInHierarchy)
                Messages.Send(rb.gameObject, message, arg);
        }
    }
}
