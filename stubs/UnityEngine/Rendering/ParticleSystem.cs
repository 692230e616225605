// Stand-in for Unity's ParticleSystem (own code, from what src/ calls): no particles, only the play
// state. It plays on becoming active when playOnAwake is set, its time runs with game time, and a
// system that does not loop stops once its duration has passed. Simulate advances it and leaves it
// paused, as Unity does.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public sealed class ParticleSystem : Component
    {
        // Plain data of a prefab (JSON keys "playOnAwake", "looping", "duration").
        [SerializeField] private bool playOnAwake = true;
        [SerializeField] private bool looping = true;
        [SerializeField] private float duration = 5f;

        private enum State { Stopped, Playing, Paused }

        private State m_state;
        private float m_time;
        private bool m_wasActive;

        private static readonly List<ParticleSystem> s_all = new List<ParticleSystem>();
        private static bool s_hooked;

        public ParticleSystem()
        {
            s_all.Add(this);
            if (!s_hooked)
            {
                s_hooked = true;
                Player.OnUpdate += UpdateAll;
                Player.OnReset += () => s_all.RemoveAll(p => Object.IsNull(p));
            }
        }

        public bool isPlaying { get { return m_state == State.Playing; } }

        public float time { get { return m_time; } set { m_time = Mathf.Max(0f, value); } }

        public void Play() { Play(true); }

        public void Play(bool withChildren)
        {
            Touch();
            if (m_state == State.Stopped) m_time = 0f;
            m_state = State.Playing;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Play(false);
        }

        public void Stop() { Stop(true); }

        public void Stop(bool withChildren)
        {
            Touch();
            m_state = State.Stopped;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Stop(false);
        }

        public void Clear() { Clear(true); }

        public void Clear(bool withChildren)
        {
            if (withChildren) foreach (ParticleSystem c in Children()) c.Clear(false);
        }

        public void Simulate(float t, bool withChildren, bool restart)
        {
            Touch();
            if (restart) m_time = 0f;
            Advance(t);
            m_state = State.Paused;
            if (withChildren) foreach (ParticleSystem c in Children()) c.Simulate(t, false, restart);
        }

        /// <summary>A script that acts on the system first overrides what playOnAwake would do this frame.</summary>
        private void Touch() { m_wasActive = gameObject != null && gameObject.activeInHierarchy; }

        private IEnumerable<ParticleSystem> Children()
        {
            foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>(true))
                if (!ReferenceEquals(p, this)) yield return p;
        }

        private void Advance(float dt)
        {
            m_time += dt;
            if (m_time < duration) return;
            if (looping) m_time = Mathf.Repeat(m_time, duration);
            else { m_time = duration; m_state = State.Stopped; }
        }

        private static void UpdateAll()
        {
            s_all.RemoveAll(p => Object.IsNull(p));
            foreach (ParticleSystem p in s_all.ToArray())
            {
                bool active = p.gameObject != null && p.gameObject.activeInHierarchy;
                if (active && !p.m_wasActive)
                {
                    p.m_time = 0f;
                    p.m_state = p.playOnAwake ? State.Playing : State.Stopped;
                }
                else if (!active && p.m_wasActive) p.m_state = State.Stopped;
                p.m_wasActive = active;
                if (active && p.m_state == State.Playing) p.Advance(Time.deltaTime);
            }
        }
    }
}
