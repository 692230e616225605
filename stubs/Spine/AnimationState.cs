// Stand-in for the Spine runtime's AnimationState and TrackEntry: own code, the members src/ calls.
// Each track plays one entry at a time and may queue more. Update(delta) advances each track's
// current entry by delta times the state's and the entry's time scale and raises, on the entry and
// then on the state: Event when an event key's time passes, Complete at each loop's end (a
// non-looping entry once, at its end, after which it holds its last pose until replaced, cleared
// or its TrackEnd), Start when an entry becomes current and End when it is replaced, cleared or
// reaches TrackEnd. A queued entry (AddAnimation) starts when the one before it has played delay
// seconds (a delay of zero or less counts from the end of its first loop), and an empty track
// starts it at once, after its delay.
using System;
using System.Collections.Generic;

namespace Spine
{
    public class TrackEntry
    {
        internal AnimationState m_state;
        internal Animation m_animation;
        internal int m_trackIndex;
        internal double m_time;
        internal float m_delay;
        internal bool m_started;
        internal bool m_ended;
        internal bool m_completedOnce;
        internal bool m_played;
        internal TrackEntry m_next;

        public event AnimationState.TrackEntryDelegate Start;
        public event AnimationState.TrackEntryDelegate End;
        public event AnimationState.TrackEntryDelegate Complete;
        public event AnimationState.TrackEntryEventDelegate Event;

        public Animation Animation { get { return m_animation; } }
        public bool Loop { get; set; }
        public float TimeScale { get; set; }
        /// <summary>Track time at which the entry ends (held forever by default).</summary>
        public float TrackEnd { get; set; }

        /// <summary>True once the entry has played its animation through at least once.</summary>
        public bool IsComplete { get { return m_time + 1e-5 >= m_animation.m_duration; } }

        /// <summary>Raises this entry's Complete (the game calls it by hand too).</summary>
        public void OnComplete()
        {
            if (Complete != null) Complete(this);
        }

        internal void RaiseStart() { if (Start != null) Start(this); }
        internal void RaiseEnd() { if (End != null) End(this); }
        internal void RaiseEvent(Event e) { if (Event != null) Event(this, e); }

        public override string ToString() { return m_animation == null ? "<none>" : m_animation.m_name; }
    }

    public class AnimationState
    {
        public delegate void TrackEntryDelegate(TrackEntry trackEntry);
        public delegate void TrackEntryEventDelegate(TrackEntry trackEntry, Event e);

        private const double Tolerance = 1e-5;

        private readonly SkeletonData m_data;
        private readonly List<TrackEntry> m_tracks = new List<TrackEntry>();

        public event TrackEntryDelegate Start;
        public event TrackEntryDelegate End;
        public event TrackEntryDelegate Complete;
        public event TrackEntryEventDelegate Event;

        internal float TimeScale { get; set; }

        internal AnimationState(SkeletonData data)
        {
            m_data = data;
            TimeScale = 1f;
        }

        public TrackEntry GetCurrent(int trackIndex)
        {
            return trackIndex >= 0 && trackIndex < m_tracks.Count ? m_tracks[trackIndex] : null;
        }

        private Animation Find(string animationName)
        {
            Animation a = m_data.FindAnimation(animationName);
            if (a == null) throw new ArgumentException("Animation not found: " + animationName, "animationName");
            return a;
        }

        public TrackEntry SetAnimation(int trackIndex, string animationName, bool loop)
        {
            return SetAnimation(trackIndex, Find(animationName), loop);
        }

        /// <summary>Plays the animation on the track now, ending what played there.</summary>
        internal TrackEntry SetAnimation(int trackIndex, Animation animation, bool loop)
        {
            if (animation == null) throw new ArgumentNullException("animation");
            TrackEntry entry = NewEntry(trackIndex, animation, loop);
            SetCurrent(trackIndex, entry);
            return entry;
        }

        public TrackEntry AddAnimation(int trackIndex, string animationName, bool loop, float delay)
        {
            return AddAnimation(trackIndex, Find(animationName), loop, delay);
        }

        /// <summary>Queues the animation after the track's last entry; an empty track plays it at once, after delay.</summary>
        internal TrackEntry AddAnimation(int trackIndex, Animation animation, bool loop, float delay)
        {
            if (animation == null) throw new ArgumentNullException("animation");
            TrackEntry entry = NewEntry(trackIndex, animation, loop);
            TrackEntry last = GetCurrent(trackIndex);
            if (last == null)
            {
                entry.m_delay = Math.Max(0f, delay);
                SetCurrent(trackIndex, entry);
                return entry;
            }
            while (last.m_next != null) last = last.m_next;
            entry.m_delay = delay <= 0 ? Math.Max(0f, last.m_animation.m_duration + delay) : delay;
            last.m_next = entry;
            return entry;
        }

        public void ClearTrack(int trackIndex)
        {
            TrackEntry current = GetCurrent(trackIndex);
            if (current == null) return;
            m_tracks[trackIndex] = null;
            current.m_next = null;
            EndEntry(current);
        }

        public void ClearTracks()
        {
            for (int i = 0; i < m_tracks.Count; i++) ClearTrack(i);
        }

        /// <summary>Advances every track by delta seconds (times the time scales), raising the events.</summary>
        internal void Update(float delta)
        {
            if (delta < 0) delta = 0;
            delta *= TimeScale;
            for (int i = 0; i < m_tracks.Count; i++)
            {
                TrackEntry entry = m_tracks[i];
                if (entry != null) Advance(entry, delta * entry.TimeScale);
            }
        }

        private TrackEntry NewEntry(int trackIndex, Animation animation, bool loop)
        {
            return new TrackEntry
            {
                m_state = this,
                m_animation = animation,
                m_trackIndex = trackIndex,
                Loop = loop,
                TimeScale = 1f,
                TrackEnd = float.MaxValue
            };
        }

        private void SetCurrent(int trackIndex, TrackEntry entry)
        {
            while (m_tracks.Count <= trackIndex) m_tracks.Add(null);
            TrackEntry old = m_tracks[trackIndex];
            m_tracks[trackIndex] = entry;
            if (old != null)
            {
                old.m_next = null;
                EndEntry(old);
            }
            if (m_tracks[trackIndex] != entry) return;
            entry.m_started = true;
            entry.RaiseStart();
            Raise(Start, entry);
        }

        private void EndEntry(TrackEntry entry)
        {
            if (entry.m_ended) return;
            entry.m_ended = true;
            entry.RaiseEnd();
            Raise(End, entry);
        }

        private bool IsCurrent(TrackEntry entry)
        {
            return !entry.m_ended && GetCurrent(entry.m_trackIndex) == entry;
        }

        private void Advance(TrackEntry entry, double delta)
        {
            // Waits out a delay the entry was given when it started on an empty track.
            if (entry.m_delay > 0)
            {
                if (delta + Tolerance < entry.m_delay) { entry.m_delay -= (float)delta; return; }
                delta = Math.Max(0, delta - entry.m_delay);
                entry.m_delay = 0;
            }
            double from = entry.m_time;
            double to = from + delta;
            TrackEntry next = entry.m_next;
            double switchAt = next != null ? Math.Max(next.m_delay, 0f) : double.MaxValue;
            double end = Math.Min(entry.TrackEnd, switchAt);
            bool reachesEnd = to + Tolerance >= end;
            double until = reachesEnd ? end : to;
            entry.m_time = until;
            Play(entry, from, until);
            if (!IsCurrent(entry) || !reachesEnd) return;
            if (next != null && end == switchAt && entry.m_next == next)
            {
                // The queued entry takes over and gets the time that is left.
                next.m_delay = 0;
                SetCurrent(entry.m_trackIndex, next);
                if (IsCurrent(next) && to > until) Advance(next, to - until);
                return;
            }
            m_tracks[entry.m_trackIndex] = null;
            EndEntry(entry);
        }

        /// <summary>
        /// Raises the events whose time lies in (from, to] (0 itself too at the very start) and
        /// Complete at loop ends. Times are compared a hair early (Tolerance) so that frame steps
        /// that add up to a key's time reach it despite rounding; the windows still follow on
        /// from each other, so nothing is raised twice.
        /// </summary>
        private void Play(TrackEntry entry, double from, double to)
        {
            double duration = entry.m_animation.m_duration;
            bool first = !entry.m_played;
            entry.m_played = true;
            from += Tolerance;
            to += Tolerance;
            if (duration <= 0)
            {
                if (first || entry.Loop && to > from) CompleteEntry(entry);
                return;
            }
            if (!entry.Loop)
            {
                if (entry.m_completedOnce) return;
                RaiseEvents(entry, from, Math.Min(to, duration), first);
                if (IsCurrent(entry) && to >= duration) CompleteEntry(entry);
                return;
            }
            // Looping: loop by loop.
            double loopStart = Math.Floor(from / duration) * duration;
            double t = from;
            bool includeStart = first;
            while (IsCurrent(entry))
            {
                double loopEnd = loopStart + duration;
                RaiseEvents(entry, t - loopStart, Math.Min(to, loopEnd) - loopStart, includeStart);
                if (!IsCurrent(entry) || to < loopEnd) return;
                CompleteEntry(entry);
                loopStart = loopEnd;
                t = loopEnd;
                includeStart = true;
                if (to <= loopEnd) return;
            }
        }

        private void RaiseEvents(TrackEntry entry, double from, double to, bool includeFrom)
        {
            foreach (Event e in entry.m_animation.m_events)
            {
                if (!IsCurrent(entry)) return;
                bool inside = (e.m_time > from || includeFrom && e.m_time >= from - 2 * Tolerance) && e.m_time <= to;
                if (!inside) continue;
                entry.RaiseEvent(e);
                Raise(Event, entry, e);
            }
        }

        private void CompleteEntry(TrackEntry entry)
        {
            entry.m_completedOnce = true;
            entry.OnComplete();
            Raise(Complete, entry);
        }

        private static void Raise(TrackEntryDelegate d, TrackEntry entry)
        {
            if (d != null) d(entry);
        }

        private static void Raise(TrackEntryEventDelegate d, TrackEntry entry, Event e)
        {
            if (d != null) d(entry, e);
        }
    }
}
