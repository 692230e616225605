// Stand-in for Unity's Rigidbody2D (own code, from what src/ calls): a body that the plain 2D world
// (Physics2D.cs) moves by its velocity in each fixed step. Its settings live in serialized fields so
// that prefabs and Instantiate carry them; velocity is runtime state, as in Unity.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    public enum ForceMode2D { Force = 0, Impulse = 1 }

    [Flags]
    public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4, FreezePosition = 3, FreezeAll = 7 }

    public sealed class Rigidbody2D : Component
    {
        [SerializeField] private RigidbodyType2D m_BodyType = RigidbodyType2D.Dynamic;
        [SerializeField] private bool m_Simulated = true;
        [SerializeField] private float m_GravityScale = 1f;
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private float m_LinearDrag;
        [SerializeField] private RigidbodyConstraints2D m_Constraints;

        private Vector2 m_velocity;
        private Vector2 m_force;
        private Vector2? m_moveTarget;

        public Rigidbody2D() { Physics2DWorld.Register(this); }

        public RigidbodyType2D bodyType
        {
            get { return m_BodyType; }
            set { m_BodyType = value; if (value == RigidbodyType2D.Static) m_velocity = Vector2.zero; }
        }

        public bool isKinematic
        {
            get { return m_BodyType == RigidbodyType2D.Kinematic; }
            set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; }
        }

        /// <summary>A body that is not simulated neither moves nor touches anything.</summary>
        public bool simulated { get { return m_Simulated; } set { m_Simulated = value; } }

        public float gravityScale { get { return m_GravityScale; } set { m_GravityScale = value; } }

        public float mass { get { return m_Mass; } set { m_Mass = Mathf.Max(value, 0.0001f); } }

        public float drag { get { return m_LinearDrag; } set { m_LinearDrag = Mathf.Max(value, 0f); } }

        public RigidbodyConstraints2D constraints { get { return m_Constraints; } set { m_Constraints = value; } }

        public Vector2 velocity
        {
            get { return m_velocity; }
            set { if (m_BodyType != RigidbodyType2D.Static) m_velocity = value; }
        }

        public void AddForce(Vector2 force) { AddForce(force, ForceMode2D.Force); }

        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (m_BodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) m_velocity += force / m_Mass;
            else m_force += force;
        }

        /// <summary>The body is at the position at the end of the next fixed step.</summary>
        public void MovePosition(Vector2 position)
        {
            if (m_BodyType != RigidbodyType2D.Static) m_moveTarget = position;
        }

        internal bool Live
        {
            get { return !Object.IsNull(this) && gameObject != null && gameObject.activeInHierarchy && m_Simulated; }
        }

        /// <summary>One fixed step: MovePosition target, or gravity, forces, drag and velocity.</summary>
        internal void Step(float dt, Vector2 gravity)
        {
            if (m_BodyType == RigidbodyType2D.Static) { m_force = Vector2.zero; m_moveTarget = null; return; }
            Vector3 pos = transform.position;
            Vector2 next;
            if (m_moveTarget != null)
            {
                next = m_moveTarget.Value;
                m_moveTarget = null;
            }
            else
            {
                if (m_BodyType == RigidbodyType2D.Dynamic)
                {
                    m_velocity += (gravity * m_GravityScale + m_force / m_Mass) * dt;
                    if (m_LinearDrag > 0) m_velocity *= 1f / (1f + dt * m_LinearDrag);
                }
                if ((m_Constraints & RigidbodyConstraints2D.FreezePositionX) != 0) m_velocity.x = 0;
                if ((m_Constraints & RigidbodyConstraints2D.FreezePositionY) != 0) m_velocity.y = 0;
                next = new Vector2(pos.x, pos.y) + m_velocity * dt;
            }
            m_force = Vector2.zero;
            if ((m_Constraints & RigidbodyConstraints2D.FreezePositionX) != 0) next.x = pos.x;
            if ((m_Constraints & RigidbodyConstraints2D.FreezePositionY) != 0) next.y = pos.y;
            if (next.x != pos.x || next.y != pos.y) transform.position = new Vector3(next.x, next.y, pos.z);
        }

        /// <summary>Pushed out of a solid shape: moves the body and drops the speed into the surface.</summary>
        internal void Push(Vector2 delta, Vector2 normal)
        {
            Vector3 pos = transform.position;
            transform.position = new Vector3(pos.x + delta.x, pos.y + delta.y, pos.z);
            float into = Vector2.Dot(m_velocity, normal);
            if (into < 0) m_velocity -= normal * into;
        }

        internal void ClearRuntime()
        {
            m_force = Vector2.zero;
            m_moveTarget = null;
        }
    }
}
