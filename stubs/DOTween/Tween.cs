// Stand-in for DOTween's tweens (DG.Tweening.Tween / Tweener): own code, the members src/ calls.
// Tweens really run: every frame (StandIn.Player.OnUpdate) each playing tween moves by the scaled
// delta time (the unscaled one when the project's Resources/DOTweenSettings asset sets
// defaultTimeScaleIndependent, as DOTween's own settings do), waits out its delay, starts (takes its start value from the target, fires OnStart),
// interpolates with its ease over its loops (Restart, Yoyo, Incremental; -1 loops forever), fires
// OnComplete at the end and is then killed unless SetAutoKill(false). Playing backwards to the start
// fires OnRewind. A tween whose target was destroyed is killed silently. Defaults as DOTween's:
// autoplay, autoKill true, Ease.OutQuad.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public enum LoopType { Restart = 0, Yoyo = 1, Incremental = 2 }

    public abstract class Tween
    {
        /// <summary>Frame times add up with rounding; a step this close to the end reaches it.</summary>
        private const float Epsilon = 1e-4f;

        internal Object m_target;
        internal float m_duration;
        internal float m_delay;
        internal float m_elapsedDelay;
        internal bool m_delayComplete;
        internal int m_loops = 1;
        internal LoopType m_loopType = LoopType.Restart;
        internal Ease m_ease = Ease.OutQuad;
        internal bool m_autoKill = true;
        internal bool m_playing = true;
        internal bool m_backwards;
        internal bool m_started;
        internal bool m_complete;
        internal bool m_killed;
        internal bool m_forwardSinceRewind = true;
        internal int m_createdFrame;
        internal bool m_independent;
        /// <summary>Time into the tween, loops included, delay excluded.</summary>
        internal float m_position;

        internal TweenCallback m_onStart;
        internal TweenCallback m_onComplete;
        internal TweenCallback m_onRewind;

        /// <summary>Time into the tween with its loops (not the delay); setting it jumps there.</summary>
        public float fullPosition
        {
            get { return m_position; }
            set
            {
                if (m_killed) return;
                Goto(value);
            }
        }

        internal float TotalDuration { get { return m_loops < 0 ? float.PositiveInfinity : m_duration * m_loops; } }

        internal abstract void Startup();
        internal abstract void Apply(int loop, float t);

        internal void EnsureStarted()
        {
            if (m_started) return;
            m_started = true;
            Startup();
        }

        /// <summary>Sets the target to the value at the current position.</summary>
        internal void ApplyPosition()
        {
            if (m_duration <= 0)
            {
                Apply(Math.Max(0, (m_loops < 0 ? 1 : m_loops) - 1), m_position > 0 || m_complete ? 1f : 0f);
                return;
            }
            int loop;
            float inLoop;
            if (m_loops >= 0 && m_position >= TotalDuration)
            {
                loop = m_loops - 1;
                inLoop = m_duration;
            }
            else
            {
                loop = (int)Math.Floor(m_position / m_duration);
                inLoop = m_position - loop * m_duration;
            }
            float t = inLoop / m_duration;
            if (m_loopType == LoopType.Yoyo && loop % 2 == 1) t = 1f - t;
            Apply(loop, Eases.Evaluate(m_ease, t));
        }

        internal void Goto(float position)
        {
            EnsureStarted();
            m_position = Math.Max(0f, Math.Min(position, TotalDuration));
            m_complete = m_loops >= 0 && m_position >= TotalDuration;
            if (m_position > 0) m_forwardSinceRewind = true;
            ApplyPosition();
        }

        /// <summary>Back to the start (target at its start value); OnRewind if it was not there.</summary>
        internal void Rewind(bool includeDelay)
        {
            bool wasAway = m_started && (m_position > 0 || m_complete);
            m_playing = false;
            m_backwards = false;
            m_complete = false;
            if (includeDelay)
            {
                m_elapsedDelay = 0;
                m_delayComplete = m_delay <= 0;
            }
            if (m_started)
            {
                m_position = 0;
                ApplyPosition();
            }
            if (wasAway) Call(m_onRewind);
        }

        /// <summary>Jumps to the end and fires OnComplete; endless loops have no end, so nothing happens.</summary>
        internal void Complete()
        {
            if (m_killed || m_complete || m_loops < 0) return;
            EnsureStarted();
            m_position = TotalDuration;
            ApplyPosition();
            m_complete = true;
            m_playing = false;
            Call(m_onComplete);
        }

        internal void Kill()
        {
            m_killed = true;
            m_playing = false;
        }

        /// <summary>One frame of the tween (called by the runner).</summary>
        internal void Update(float dt)
        {
            if (m_killed) return;
            if (!ReferenceEquals(m_target, null) && m_target == null) { Kill(); return; }
            if (!m_playing) return;
            if (!m_backwards && !m_delayComplete)
            {
                m_elapsedDelay += dt;
                if (m_elapsedDelay < m_delay - Epsilon) return;
                dt = m_elapsedDelay - m_delay;
                m_elapsedDelay = m_delay;
                m_delayComplete = true;
            }
            if (!m_started)
            {
                EnsureStarted();
                Call(m_onStart);
                if (m_killed || !m_playing) return;
            }
            if (m_backwards)
            {
                m_position -= dt;
                if (m_position <= Epsilon)
                {
                    m_position = 0;
                    ApplyPosition();
                    m_playing = false;
                    if (m_forwardSinceRewind)
                    {
                        m_forwardSinceRewind = false;
                        Call(m_onRewind);
                    }
                    return;
                }
                ApplyPosition();
                return;
            }
            m_position += dt;
            if (m_position > 0) m_forwardSinceRewind = true;
            if (m_loops >= 0 && m_position >= TotalDuration - Epsilon)
            {
                m_position = TotalDuration;
                ApplyPosition();
                m_complete = true;
                m_playing = false;
                Call(m_onComplete);
                if (m_autoKill) Kill();
                return;
            }
            ApplyPosition();
        }

        internal static void Call(TweenCallback c)
        {
            if (c == null) return;
            try { c(); }
            catch (Exception e) { StandIn.Player.Report(e); }
        }
    }

    public abstract class Tweener : Tween
    {
    }

    /// <summary>A Vector3 tween on a target: getter and setter, start and end (or shake points).</summary>
    internal sealed class Vector3Tweener : Tweener
    {
        private readonly Func<Vector3> m_getter;
        private readonly Action<Vector3> m_setter;
        private readonly Func<Vector3, Vector3> m_endFromStart;
        private readonly bool m_snapping;
        private Vector3 m_start;
        private Vector3 m_end;
        /// <summary>Shake: offsets from the start value at even steps of the tween, ending at zero.</summary>
        internal Vector3[] m_shake;

        internal Vector3Tweener(Object target, Func<Vector3> getter, Action<Vector3> setter, Func<Vector3, Vector3> endFromStart, float duration, bool snapping)
        {
            m_target = target;
            m_getter = getter;
            m_setter = setter;
            m_endFromStart = endFromStart;
            m_duration = duration;
            m_snapping = snapping;
        }

        internal override void Startup()
        {
            m_start = m_getter();
            m_end = m_endFromStart(m_start);
        }

        internal override void Apply(int loop, float t)
        {
            if (!ReferenceEquals(m_target, null) && m_target == null) return;
            Vector3 v;
            if (m_shake != null)
            {
                float f = Mathf.Clamp01(t) * (m_shake.Length - 1);
                int i = Math.Min((int)f, m_shake.Length - 2);
                v = m_start + Vector3.Lerp(m_shake[i], m_shake[i + 1], f - i);
            }
            else
            {
                v = m_start + (m_end - m_start) * t;
            }
            if (m_loopType == LoopType.Incremental && loop > 0) v += (m_end - m_start) * loop;
            if (m_snapping) v = new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z));
            m_setter(v);
        }
    }

    /// <summary>Runs every tween once a frame, after the scripts' Update (scaled time).</summary>
    internal static class TweenRunner
    {
        private static readonly List<Tween> s_tweens = new List<Tween>();
        private static DG.Tweening.Core.DOTweenSettings s_settings;
        private static bool s_settingsRead;

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Register()
        {
            StandIn.Player.OnUpdate += Update;
            StandIn.Player.OnReset += () => { s_tweens.Clear(); s_settingsRead = false; };
        }

        internal static T Add<T>(T t) where T : Tween
        {
            t.m_createdFrame = Time.frameCount;
            if (!s_settingsRead) { s_settings = Resources.Load<DG.Tweening.Core.DOTweenSettings>("DOTweenSettings"); s_settingsRead = true; }
            t.m_independent = s_settings != null && s_settings.defaultTimeScaleIndependent;
            t.m_delayComplete = t.m_delay <= 0;
            s_tweens.Add(t);
            return t;
        }

        private static void Update()
        {
            float dt = Time.deltaTime;
            foreach (Tween t in s_tweens.ToArray())
            {
                // A tween made this frame starts moving on the next one.
                if (t.m_killed || t.m_createdFrame == Time.frameCount) continue;
                try { t.Update(t.m_independent ? Time.unscaledDeltaTime : dt); }
                catch (Exception e) { t.Kill(); StandIn.Player.Report(e); }
            }
            s_tweens.RemoveAll(t => t.m_killed);
        }
    }
}

namespace DG.Tweening.Core
{
    /// <summary>DOTween's settings asset (Resources/DOTweenSettings), read when the first tween is made.</summary>
    public class DOTweenSettings : ScriptableObject
    {
        public bool defaultTimeScaleIndependent;
    }
}
