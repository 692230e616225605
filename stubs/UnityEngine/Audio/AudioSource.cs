// Stand-in for Unity's AudioSource (own code, from what src/ calls): no sound, but the play state
// and settings. The clip's time runs with unscaled game time times pitch (audio does not follow
// Time.timeScale in Unity); a clip that does not loop stops when its length has passed. One-shots
// run beside the clip and count as playing. It plays when enabled if playOnAwake is set and stops
// when disabled, as Unity does.
using System;
using System.Collections.Generic;
using StandIn;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        /// <summary>Play(ulong) reads its delay as samples at this rate.</summary>
        private const float SampleRate = 44100f;

        [SerializeField] private AudioClip m_audioClip;
        [SerializeField] private bool m_PlayOnAwake = true;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_Mute;

        private bool m_playing;
        private bool m_paused;
        private float m_time;
        private float m_delay;
        private readonly List<float> m_oneShots = new List<float>();

        private static readonly List<AudioSource> s_enabled = new List<AudioSource>();
        private static bool s_hooked;

        public AudioClip clip { get { return m_audioClip; } set { m_audioClip = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }

        public bool isPlaying { get { return (m_playing && !m_paused) || m_oneShots.Count > 0; } }

        /// <summary>Where the clip is, in seconds.</summary>
        public float time
        {
            get { return m_time; }
            set { m_time = m_audioClip == null ? 0f : Mathf.Clamp(value, 0f, m_audioClip.length); }
        }

        public void Play() { Begin(0f); }

        /// <summary>Unity's deprecated form: the delay is a count of samples at 44.1 kHz.</summary>
        public void Play(ulong delay) { Begin(delay / SampleRate); }

        public void PlayDelayed(float delay) { Begin(Mathf.Max(0f, delay)); }

        /// <summary>The time is on the audio clock, which here is the unscaled game clock.</summary>
        public void PlayScheduled(double time) { Begin(Mathf.Max(0f, (float)(time - Time.realtimeSinceStartup))); }

        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }

        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null || !isActiveAndEnabled) return;
            Hook();
            m_oneShots.Add(clip.length);
        }

        public void Pause() { m_paused = true; }

        public void UnPause() { m_paused = false; }

        public void Stop()
        {
            m_playing = false;
            m_paused = false;
            m_time = 0f;
            m_delay = 0f;
            m_oneShots.Clear();
        }

        private void Begin(float delay)
        {
            if (m_audioClip == null || !isActiveAndEnabled) return;
            Hook();
            m_playing = true;
            m_paused = false;
            m_time = 0f;
            m_delay = delay;
        }

        // Called by the player loop when the source becomes enabled and active, or stops being so.
        private void OnEnable()
        {
            Hook();
            if (!s_enabled.Contains(this)) s_enabled.Add(this);
            if (m_PlayOnAwake) Play();
        }

        private void OnDisable()
        {
            Stop();
            s_enabled.Remove(this);
        }

        private static void Hook()
        {
            if (s_hooked) return;
            s_hooked = true;
            Player.OnUpdate += UpdateAll;
            Player.OnReset += s_enabled.Clear;
        }

        private static void UpdateAll()
        {
            float dt = Time.unscaledDeltaTime;
            foreach (AudioSource s in s_enabled.ToArray())
            {
                if (Object.IsNull(s)) { s_enabled.Remove(s); continue; }
                if (s.isActiveAndEnabled) s.Advance(dt);
            }
        }

        private void Advance(float dt)
        {
            float step = dt * Mathf.Abs(m_Pitch);
            for (int i = m_oneShots.Count - 1; i >= 0; i--)
            {
                m_oneShots[i] -= step;
                if (m_oneShots[i] <= 0f) m_oneShots.RemoveAt(i);
            }
            if (!m_playing || m_paused) return;
            if (m_delay > 0f)
            {
                float wait = Mathf.Min(m_delay, dt);
                m_delay -= wait;
                step = (dt - wait) * Mathf.Abs(m_Pitch);
            }
            float length = m_audioClip == null ? 0f : m_audioClip.length;
            m_time += step;
            if (m_time < length) return;
            if (m_Loop && length > 0f) m_time = Mathf.Repeat(m_time, length);
            else { m_playing = false; m_time = 0f; }
        }
    }
}
