// Stand-in for Unity's legacy Animation and its AnimationState (own code, from what src/ calls).
// The clips come from the prefab (plain form at the top of Animator.cs; an Animation also takes
// "default": the clip it plays when enabled if "playAutomatically" (true unless set), and
// "wrapMode"). Each playing state's time moves with scaled game time times its speed (backwards when
// the speed is negative), and the animation events it passes are sent to the object's scripts.
// A clip that does not loop stops at its end and rewinds, as WrapMode.Once does.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    public sealed class AnimationState
    {
        internal readonly ClipTime m_clipTime = new ClipTime();
        internal bool m_playing;
        private WrapMode m_wrapMode;
        private float m_speed = 1f;

        internal AnimationState(AnimationClip clip, WrapMode wrapMode)
        {
            m_clipTime.clip = clip;
            m_wrapMode = wrapMode;
        }

        public AnimationClip clip { get { return m_clipTime.clip; } }

        public string name { get { return clip.name; } }

        public float length { get { return clip.length; } }

        public float speed { get { return m_speed; } set { m_speed = value; } }

        /// <summary>Setting the time moves the clip there without sending the events in between.</summary>
        public float time
        {
            get { return m_clipTime.time; }
            set { m_clipTime.time = value; m_clipTime.fresh = false; }
        }

        public float normalizedTime
        {
            get { return length > 0f ? time / length : 0f; }
            set { time = value * length; }
        }

        public WrapMode wrapMode { get { return m_wrapMode; } set { m_wrapMode = value; } }

        /// <summary>Whether the state is playing.</summary>
        public bool enabled { get { return m_playing; } set { m_playing = value; } }

        private WrapMode Mode { get { return m_wrapMode != WrapMode.Default ? m_wrapMode : clip.wrapMode; } }

        internal void Advance(float dt, GameObject target)
        {
            WrapMode mode = Mode;
            bool loop = mode == WrapMode.Loop || mode == WrapMode.PingPong;
            ClipTime.End end = m_clipTime.Advance(dt * m_speed, loop, mode == WrapMode.ClampForever, target);
            if (end == ClipTime.End.Stopped)
            {
                m_playing = false;
                m_clipTime.time = 0f;
            }
        }
    }

    public sealed class Animation : Behaviour
    {
        // Plain data of a prefab (JSON keys "clips", "default", "playAutomatically", "wrapMode").
        [SerializeField] private AnimationClipSet clips = new AnimationClipSet();
        [SerializeField] private string @default;
        [SerializeField] private bool playAutomatically = true;
        [SerializeField] private WrapMode wrapMode;

        private Dictionary<string, AnimationState> m_states;

        private static readonly List<Animation> s_enabled = new List<Animation>();
        private static bool s_hooked;

        /// <summary>The default clip.</summary>
        public AnimationClip clip
        {
            get { return clips.Find(@default); }
            set { @default = value == null ? null : value.name; }
        }

        public AnimationState this[string name]
        {
            get
            {
                AnimationState s;
                return States().TryGetValue(name, out s) ? s : null;
            }
        }

        public bool isPlaying { get { return States().Values.Any(s => s.m_playing); } }

        public bool IsPlaying(string name)
        {
            AnimationState s = this[name];
            return s != null && s.m_playing;
        }

        public bool Play() { return Play(@default); }

        /// <summary>
        /// Plays the clip and stops the others. A state that is already playing goes on from where it
        /// is; one that is stopped goes on from its time (0 unless set), as Unity does.
        /// </summary>
        public bool Play(string name)
        {
            AnimationState state = name == null ? null : this[name];
            if (state == null) return false;
            foreach (AnimationState s in States().Values)
                if (!ReferenceEquals(s, state) && s.m_playing) { s.m_playing = false; s.m_clipTime.time = 0f; }
            if (!state.m_playing)
            {
                state.m_playing = true;
                state.m_clipTime.fresh = true;
            }
            return true;
        }

        /// <summary>Stops every state and rewinds it.</summary>
        public void Stop()
        {
            foreach (AnimationState s in States().Values) { s.m_playing = false; s.m_clipTime.time = 0f; }
        }

        public void Stop(string name)
        {
            AnimationState s = this[name];
            if (s != null) { s.m_playing = false; s.m_clipTime.time = 0f; }
        }

        private Dictionary<string, AnimationState> States()
        {
            if (m_states == null)
            {
                m_states = new Dictionary<string, AnimationState>();
                foreach (AnimationClip c in clips.list)
                    if (c != null && !m_states.ContainsKey(c.name)) m_states[c.name] = new AnimationState(c, wrapMode);
            }
            return m_states;
        }

        // Called by the player loop when the component becomes enabled and active, or stops being so.
        private void OnEnable()
        {
            if (!s_hooked)
            {
                s_hooked = true;
                Player.OnUpdate += UpdateAll;
                Player.OnReset += s_enabled.Clear;
            }
            if (!s_enabled.Contains(this)) s_enabled.Add(this);
            if (playAutomatically && clip != null) Play();
        }

        // A disabled or deactivated Animation stops its states and rewinds them, as Unity's does, so
        // a clip cut short plays from its start next time.
        private void OnDisable() { s_enabled.Remove(this); Stop(); }

        private static void UpdateAll()
        {
            float dt = Time.deltaTime;
            foreach (Animation a in s_enabled.ToArray())
            {
                if (Object.IsNull(a)) { s_enabled.Remove(a); continue; }
                if (!a.isActiveAndEnabled) continue;
                foreach (AnimationState s in a.States().Values.ToList())
                {
                    if (!s.m_playing || Object.IsNull(a) || !a.isActiveAndEnabled) continue;
                    s.Advance(dt, a.gameObject);
                }
            }
        }
    }
}
