// Stand-in for the Spine runtime's skeleton data (Spine.SkeletonData, BoneData, Animation,
// EventData, Event, ExposedList): own code, the members src/ calls. The data is read from a bundle's
// ".skel" asset file (see Unity/SkeletonDataAsset.cs), plain JSON in this small form:
//
//   {
//     "bones": [ { "name": "root" },
//                { "name": "dian", "parent": "root", "x": 0.5, "y": 2.25 } ],
//     "skins": [ "default", "red" ],
//     "animations": [
//       { "name": "idle", "duration": 1.0 },
//       { "name": "attack", "duration": 0.8,
//         "events": [ { "name": "fire", "time": 0.4 } ] }
//     ]
//   }
//
// bones: in parent-first order; x and y are the bone's offset from its parent (no rotation or
// scale), so a bone's world position is the sum along its chain. skins: the skin names that
// Skeleton.SetSkin accepts ("default" is always there). animations: each with its length in
// seconds and its events (name and time in seconds). Every key is optional except the names.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Spine
{
    /// <summary>A list whose items are an array (the runtime exposes them for speed).</summary>
    public class ExposedList<T>
    {
        private T[] m_items;

        internal ExposedList(List<T> items) { m_items = items.ToArray(); }

        public T[] Items { get { return m_items; } }

        internal int Count { get { return m_items.Length; } }
    }

    public class BoneData
    {
        internal string m_name;
        internal BoneData m_parent;
        internal float m_x, m_y;

    }

    public class EventData
    {
        public string name;

        internal EventData(string name) { this.name = name; }

        public string Name { get { return name; } }
    }

    /// <summary>An event key of an animation: raised through AnimationState when its time passes.</summary>
    public class Event
    {
        public EventData data;
        internal float m_time;

        internal Event(float time, EventData data)
        {
            m_time = time;
            this.data = data;
        }

        public EventData Data { get { return data; } }

        public override string ToString() { return data.name; }
    }

    public class Animation
    {
        internal readonly string m_name;
        internal readonly float m_duration;
        /// <summary>The animation's event keys, by time.</summary>
        internal readonly List<Event> m_events = new List<Event>();

        internal Animation(string name, float duration)
        {
            m_name = name;
            m_duration = duration;
        }

        public string Name { get { return m_name; } }
        public float Duration { get { return m_duration; } }

        public override string ToString() { return m_name; }
    }

    public class SkeletonData
    {
        internal readonly List<BoneData> m_bones = new List<BoneData>();
        internal readonly List<string> m_skins = new List<string>();
        internal readonly List<Animation> m_animations = new List<Animation>();
        private ExposedList<Animation> m_animationList;

        public ExposedList<Animation> Animations
        {
            get
            {
                if (m_animationList == null) m_animationList = new ExposedList<Animation>(m_animations);
                return m_animationList;
            }
        }

        internal Animation FindAnimation(string animationName)
        {
            foreach (Animation a in m_animations) if (a.m_name == animationName) return a;
            return null;
        }

        internal bool HasSkin(string skinName) { return m_skins.Contains(skinName); }

        /// <summary>Reads the plain ".skel" form described at the top of this file.</summary>
        internal static SkeletonData Read(string json, string name)
        {
            JsonObject root = JsonNode.Parse(json, null, new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }).AsObject();
            SkeletonData d = new SkeletonData();
            d.m_skins.Add("default");
            JsonArray bones = root["bones"] as JsonArray;
            if (bones != null)
            {
                foreach (JsonNode n in bones)
                {
                    BoneData b = new BoneData { m_name = Str(n, "name"), m_x = Num(n, "x"), m_y = Num(n, "y") };
                    string parent = Str(n, "parent");
                    if (parent != null)
                    {
                        b.m_parent = d.m_bones.Find(p => p.m_name == parent);
                        if (b.m_parent == null) throw new FormatException(name + ".skel: bone " + b.m_name + " comes before its parent " + parent);
                    }
                    d.m_bones.Add(b);
                }
            }
            JsonArray skins = root["skins"] as JsonArray;
            if (skins != null)
                foreach (JsonNode n in skins)
                {
                    string s = n is JsonObject ? Str(n, "name") : n.GetValue<string>();
                    if (!d.m_skins.Contains(s)) d.m_skins.Add(s);
                }
            JsonArray animations = root["animations"] as JsonArray;
            if (animations != null)
            {
                foreach (JsonNode n in animations)
                {
                    Animation a = new Animation(Str(n, "name"), Num(n, "duration"));
                    JsonArray events = n["events"] as JsonArray;
                    if (events != null)
                    {
                        foreach (JsonNode e in events)
                        {
                            a.m_events.Add(new Event(Num(e, "time"), new EventData(Str(e, "name"))));
                        }
                        a.m_events.Sort((x, y) => x.m_time.CompareTo(y.m_time));
                    }
                    d.m_animations.Add(a);
                }
            }
            return d;
        }

        private static string Str(JsonNode n, string key)
        {
            JsonNode v = n[key];
            return v == null ? null : v.GetValue<string>();
        }

        private static float Num(JsonNode n, string key)
        {
            JsonNode v = n[key];
            if (v == null) return 0f;
            string s;
            if (((JsonValue)v).TryGetValue(out s)) return float.Parse(s, CultureInfo.InvariantCulture);
            return (float)v.GetValue<double>();
        }
    }
}
