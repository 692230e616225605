// Stand-in for Unity's AnimationClip, AnimationEvent and WrapMode (own code, from what src/ calls),
// and the plain clip data that Animator and Animation read from a prefab (the form is documented at
// the top of Animator.cs). A clip has a name, a length, a loop flag and its events; nothing is
// animated. StandIn.ClipTime moves a clip's time and sends the events it passes to the object's
// scripts, as Unity does: the function by name, with the argument its parameter type asks for.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text.Json.Nodes;
using StandIn;

namespace UnityEngine
{
    public enum WrapMode { Default = 0, Once = 1, Clamp = 1, Loop = 2, PingPong = 4, ClampForever = 8 }

    public sealed class AnimationEvent
    {
        public float time { get; set; }
        public string functionName { get; set; }
        public string stringParameter { get; set; }
        public float floatParameter { get; set; }
        public int intParameter { get; set; }
        public Object objectReferenceParameter { get; set; }

        internal AnimationEvent Copy() { return (AnimationEvent)MemberwiseClone(); }
    }

    public sealed class AnimationClip : Object
    {
        private float m_length;
        private WrapMode m_wrapMode;
        private AnimationEvent[] m_events = new AnimationEvent[0];

        public float length { get { return m_length; } }

        public WrapMode wrapMode { get { return m_wrapMode; } set { m_wrapMode = value; } }

        /// <summary>A copy of the clip's events, in time order, as Unity gives them.</summary>
        public AnimationEvent[] events
        {
            get { return m_events.Select(e => e.Copy()).ToArray(); }
            set { m_events = (value ?? new AnimationEvent[0]).Select(e => e.Copy()).OrderBy(e => e.time).ToArray(); }
        }

        internal bool Loops { get { return m_wrapMode == WrapMode.Loop || m_wrapMode == WrapMode.PingPong; } }

        internal AnimationEvent[] EventsInPlace { get { return m_events; } }

        /// <summary>Reads {"name", "length", "loop"?, "events"?: [{"time", "function", "string"?, "int"?, "float"?, "object"?}]}.</summary>
        internal static AnimationClip Read(JsonObject o, Func<string, Type, object> reference)
        {
            AnimationClip clip = new AnimationClip();
            clip.name = o["name"].GetValue<string>();
            clip.m_length = o.ContainsKey("length") ? (float)o["length"].GetValue<double>() : 0f;
            if (o.ContainsKey("loop") && o["loop"].GetValue<bool>()) clip.m_wrapMode = WrapMode.Loop;
            List<AnimationEvent> list = new List<AnimationEvent>();
            if (o.ContainsKey("events"))
            {
                foreach (JsonNode n in o["events"].AsArray())
                {
                    JsonObject e = n.AsObject();
                    AnimationEvent ev = new AnimationEvent();
                    ev.time = e.ContainsKey("time") ? (float)e["time"].GetValue<double>() : 0f;
                    ev.functionName = e["function"].GetValue<string>();
                    if (e.ContainsKey("string")) ev.stringParameter = e["string"].GetValue<string>();
                    if (e.ContainsKey("int")) ev.intParameter = (int)e["int"].GetValue<double>();
                    if (e.ContainsKey("float")) ev.floatParameter = (float)e["float"].GetValue<double>();
                    if (e.ContainsKey("object")) ev.objectReferenceParameter = (Object)reference(e["object"].GetValue<string>(), typeof(Object));
                    list.Add(ev);
                }
            }
            clip.m_events = list.OrderBy(ev => ev.time).ToArray();
            return clip;
        }
    }
}

namespace StandIn
{
    using UnityEngine;
    using Object = UnityEngine.Object;

    /// <summary>The clips of an Animator or Animation (JSON: an array of clips). Clips are shared, as assets are.</summary>
    [Serializable]
    internal sealed class AnimationClipSet : ICustomData
    {
        public AnimationClip[] list = new AnimationClip[0];

        public void Read(JsonNode node, Func<string, Type, object> reference)
        {
            list = node.AsArray().Select(n => AnimationClip.Read(n.AsObject(), reference)).ToArray();
        }

        public AnimationClip Find(string name)
        {
            if (name == null) return null;
            return list.FirstOrDefault(c => c != null && c.name == name);
        }
    }

    /// <summary>A clip's time, moved frame by frame; the events it passes are sent to the object's scripts.</summary>
    internal sealed class ClipTime
    {
        public AnimationClip clip;
        public float time;
        /// <summary>Set when play starts: an event right at the start time is sent too.</summary>
        public bool fresh = true;

        public enum End { Playing, Stopped, Held }

        /// <summary>
        /// Moves the time by delta (negative plays backwards) and sends the events passed on the way.
        /// A clip that loops wraps; one that holds (Animator, ClampForever) stays at its end; the others stop.
        /// </summary>
        public End Advance(float delta, bool loop, bool hold, GameObject target)
        {
            if (delta == 0f || clip == null) return End.Playing;
            float len = clip.length;
            bool inclusive = fresh;
            fresh = false;
            if (delta > 0f)
            {
                float to = time + delta;
                if (len <= 0f || to < len) { Send(time, Mathf.Min(to, len), inclusive, target); time = to; return End.Playing; }
                Send(time, len, inclusive, target);
                if (loop)
                {
                    to -= len;
                    while (to >= len) { Send(0f, len, true, target); to -= len; }
                    Send(0f, to, true, target);
                    time = to;
                    return End.Playing;
                }
                time = len;
                return hold ? End.Held : End.Stopped;
            }
            else
            {
                float to = time + delta;
                if (to > 0f) { Send(time, to, inclusive, target); time = to; return End.Playing; }
                Send(time, 0f, inclusive, target);
                if (loop && len > 0f)
                {
                    to += len;
                    while (to <= 0f) { Send(len, 0f, true, target); to += len; }
                    Send(len, to, true, target);
                    time = to;
                    return End.Playing;
                }
                time = 0f;
                return hold ? End.Held : End.Stopped;
            }
        }

        /// <summary>Sends the events between from (excluded unless inclusive) and to (included), in the order passed.</summary>
        private void Send(float from, float to, bool inclusive, GameObject target)
        {
            IEnumerable<AnimationEvent> passed;
            AnimationEvent[] all = clip.EventsInPlace;
            if (to >= from)
                passed = all.Where(e => (inclusive ? e.time >= from : e.time > from) && e.time <= to);
            else
                passed = all.Where(e => (inclusive ? e.time <= from : e.time < from) && e.time >= to).Reverse();
            foreach (AnimationEvent e in passed.ToList())
            {
                if (Object.IsNull(target)) return;
                Fire(target, e, clip);
            }
        }

        /// <summary>Calls the event's function on every script of the object, with the argument its parameter asks for.</summary>
        internal static void Fire(GameObject go, AnimationEvent e, AnimationClip clip)
        {
            bool any = false;
            foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
            {
                if (Object.IsNull(mb)) continue;
                MethodInfo m = Messages.Find(mb.GetType(), e.functionName, 1);
                object[] args = null;
                if (m != null)
                {
                    Type pt = m.GetParameters()[0].ParameterType;
                    if (pt == typeof(float)) args = new object[] { e.floatParameter };
                    else if (pt == typeof(int)) args = new object[] { e.intParameter };
                    else if (pt == typeof(string)) args = new object[] { e.stringParameter };
                    else if (pt == typeof(AnimationEvent)) args = new object[] { e.Copy() };
                    else if (typeof(Object).IsAssignableFrom(pt))
                        args = new object[] { pt.IsInstanceOfType(e.objectReferenceParameter) ? e.objectReferenceParameter : null };
                    else if (pt.IsEnum) args = new object[] { Enum.ToObject(pt, e.intParameter) };
                    else m = null;
                }
                if (m == null) m = Messages.Find(mb.GetType(), e.functionName, 0);
                if (m == null) continue;
                any = true;
                try { m.Invoke(mb, args); }
                catch (Exception ex) { Player.Report(ex); }
            }
            if (!any)
                Debug.LogError("Animation event " + e.functionName + " of clip " + (clip == null ? "?" : clip.name) + " on " + go.name + " has no receiver");
        }
    }
}
