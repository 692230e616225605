// Stand-in for Unity's Animator (own code, from what src/ calls): it keeps its parameters and plays
// plain clips whose animation events are sent to the scripts of its object.
//
// PLAIN DATA (on the component in the prefab form; Animation takes "clips" and "default" too):
//   {"type": "Animator",
//    "clips": [{"name": "Show", "length": 0.5, "loop": false,
//               "events": [{"time": 0.5, "function": "OnAnimEvent",
//                           "string": "s", "int": 1, "float": 0.5, "object": "asset:name"}]}],
//    "parameters": {"show": false, "Page": 0},
//    "states": [{"clip": "Show", "bool": "show", "value": true},
//               {"clip": "Hide", "bool": "show", "value": false},
//               {"clip": "Role", "int": "Page", "value": 0},
//               {"clip": "Pop", "trigger": "Pop"},
//               {"clip": "Run", "float": "Speed", "greater": 0.1}],
//    "default": "Idle",
//    "updateMode": "UnscaledTime", "speed": 1}
// Only "clips" is needed. An event's "string"/"int"/"float"/"object" is its argument; the function
// gets the one its parameter type asks for (or the AnimationEvent, or nothing). "loop" clips wrap;
// the others hold at their end. "parameters" are the default values (bool, or a number for int and
// float); a parameter that is not listed starts false / 0.
//
// How it runs: enabling the Animator (its object becoming active, as Unity rebinds it) resets the
// parameters to their defaults and plays "default" from the start. When a parameter changes
// (Set* to a new value, SetTrigger), the first state that tests that parameter and whose test now
// holds plays its clip from the start (a "float" test takes "greater" or "less"), unless that clip
// is already playing; a trigger is used up when its state plays. Play(name) plays a clip at once.
// Each frame after Update (in the fixed step for AnimatePhysics) the clip's time moves by scaled
// game time times speed (unscaled for UnscaledTime), and the events it passes are sent.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;
using StandIn;

namespace UnityEngine
{
    public enum AnimatorUpdateMode { Normal = 0, AnimatePhysics = 1, UnscaledTime = 2 }

    public sealed class Animator : Behaviour
    {
        // Plain data of a prefab (JSON keys "clips", "parameters", "states", "default").
        [SerializeField] private AnimationClipSet clips = new AnimationClipSet();
        [SerializeField] private AnimatorParameterSet parameters = new AnimatorParameterSet();
        [SerializeField] private AnimatorStateSet states = new AnimatorStateSet();
        [SerializeField] private string @default;
        [SerializeField] private AnimatorUpdateMode m_UpdateMode;
        [SerializeField] private float m_Speed = 1f;

        private Dictionary<string, float> m_values;
        private readonly HashSet<string> m_triggers = new HashSet<string>();
        private readonly List<string> m_changed = new List<string>();
        private ClipTime m_clip;

        private static readonly List<Animator> s_enabled = new List<Animator>();
        private static bool s_hooked;

        public AnimatorUpdateMode updateMode { get { return m_UpdateMode; } set { m_UpdateMode = value; } }

        public float speed { get { return m_Speed; } set { m_Speed = value; } }

        public void SetBool(string name, bool value) { Set(name, value ? 1f : 0f); }

        public bool GetBool(string name) { return Get(name) != 0f; }

        public void SetInteger(string name, int value) { Set(name, value); }

        public int GetInteger(string name) { return (int)Get(name); }

        public void SetFloat(string name, float value) { Set(name, value); }

        public float GetFloat(string name) { return Get(name); }

        public void SetTrigger(string name)
        {
            m_triggers.Add(name);
            m_changed.Add(name);
        }

        public void ResetTrigger(string name) { m_triggers.Remove(name); }

        public void Play(string stateName) { Play(stateName, -1, float.NegativeInfinity); }

        public void Play(string stateName, int layer) { Play(stateName, layer, float.NegativeInfinity); }

        /// <summary>Plays the clip of that name; without a normalized time, a clip already playing goes on.</summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            AnimationClip c = clips.Find(stateName);
            if (c == null) { Debug.LogWarning("Animator on " + name + " has no state " + stateName); return; }
            bool same = m_clip != null && ReferenceEquals(m_clip.clip, c);
            if (!same) Enter(c);
            if (!float.IsNegativeInfinity(normalizedTime))
            {
                m_clip.time = normalizedTime * c.length;
                m_clip.fresh = true;
            }
        }

        private Dictionary<string, float> Values()
        {
            if (m_values == null) m_values = parameters.Defaults();
            return m_values;
        }

        private float Get(string name)
        {
            float v;
            return Values().TryGetValue(name, out v) ? v : 0f;
        }

        private void Set(string name, float value)
        {
            Dictionary<string, float> values = Values();
            float old;
            if (values.TryGetValue(name, out old) && old == value) return;
            if (!values.ContainsKey(name) && value == 0f) { values[name] = 0f; return; }
            values[name] = value;
            m_changed.Add(name);
        }

        private void Enter(AnimationClip c)
        {
            m_clip = new ClipTime { clip = c };
        }

        /// <summary>Plays the state that the changed parameters now select, if any.</summary>
        private void Transition()
        {
            if (m_changed.Count == 0) return;
            List<string> changed = m_changed.ToList();
            m_changed.Clear();
            foreach (AnimatorStateData s in states.list)
            {
                if (!changed.Contains(s.parameter)) continue;
                bool holds;
                if (s.kind == AnimatorStateData.Trigger) holds = m_triggers.Contains(s.parameter);
                else if (s.kind == AnimatorStateData.Greater) holds = Get(s.parameter) > s.value;
                else if (s.kind == AnimatorStateData.Less) holds = Get(s.parameter) < s.value;
                else holds = Get(s.parameter) == s.value;
                if (!holds) continue;
                AnimationClip c = clips.Find(s.clip);
                if (c == null) { Debug.LogWarning("Animator on " + name + " has no clip " + s.clip); continue; }
                if (s.kind == AnimatorStateData.Trigger) m_triggers.Remove(s.parameter);
                else if (m_clip != null && ReferenceEquals(m_clip.clip, c)) return;
                Enter(c);
                return;
            }
        }

        private void Tick(float dt)
        {
            Transition();
            if (m_clip == null || m_clip.clip == null) return;
            m_clip.Advance(dt * m_Speed, m_clip.clip.Loops, true, gameObject);
        }

        // Called by the player loop when the component becomes enabled and active, or stops being so.
        private void OnEnable()
        {
            if (!s_hooked)
            {
                s_hooked = true;
                Player.OnUpdate += () => UpdateAll(false);
                Player.OnFixedUpdate += () => UpdateAll(true);
                Player.OnReset += s_enabled.Clear;
            }
            if (!s_enabled.Contains(this)) s_enabled.Add(this);
            m_values = parameters.Defaults();
            m_triggers.Clear();
            m_changed.Clear();
            AnimationClip c = clips.Find(@default);
            m_clip = c == null ? null : new ClipTime { clip = c };
        }

        private void OnDisable() { s_enabled.Remove(this); }

        private static void UpdateAll(bool fixedStep)
        {
            foreach (Animator a in s_enabled.ToArray())
            {
                if (Object.IsNull(a)) { s_enabled.Remove(a); continue; }
                if (!a.isActiveAndEnabled) continue;
                if ((a.m_UpdateMode == AnimatorUpdateMode.AnimatePhysics) != fixedStep) continue;
                float dt = a.m_UpdateMode == AnimatorUpdateMode.UnscaledTime ? Time.unscaledDeltaTime : Time.deltaTime;
                a.Tick(dt);
            }
        }
    }
}

namespace StandIn
{
    using UnityEngine;

    /// <summary>The defaults of an Animator's parameters (JSON: an object of name to bool or number).</summary>
    [Serializable]
    internal sealed class AnimatorParameterSet : ICustomData
    {
        public string[] names = new string[0];
        public float[] values = new float[0];

        public void Read(JsonNode node, Func<string, Type, object> reference)
        {
            List<string> n = new List<string>();
            List<float> v = new List<float>();
            foreach (KeyValuePair<string, JsonNode> kv in node.AsObject())
            {
                JsonValue jv = kv.Value.AsValue();
                bool b;
                n.Add(kv.Key);
                v.Add(jv.TryGetValue(out b) ? (b ? 1f : 0f) : (float)jv.GetValue<double>());
            }
            names = n.ToArray();
            values = v.ToArray();
        }

        public Dictionary<string, float> Defaults()
        {
            Dictionary<string, float> d = new Dictionary<string, float>();
            for (int i = 0; i < names.Length && i < values.Length; i++) d[names[i]] = values[i];
            return d;
        }
    }

    /// <summary>One state of an Animator: the clip it plays and the parameter test that selects it.</summary>
    [Serializable]
    internal sealed class AnimatorStateData
    {
        public const int Equal = 0, Trigger = 1, Greater = 2, Less = 3;

        public string clip;
        public string parameter;
        public int kind;
        public float value;
    }

    /// <summary>An Animator's states (JSON: an array of {"clip", and "bool"/"int"/"float"/"trigger": name, "value"/"greater"/"less"}).</summary>
    [Serializable]
    internal sealed class AnimatorStateSet : ICustomData
    {
        public AnimatorStateData[] list = new AnimatorStateData[0];

        public void Read(JsonNode node, Func<string, Type, object> reference)
        {
            List<AnimatorStateData> result = new List<AnimatorStateData>();
            foreach (JsonNode n in node.AsArray())
            {
                JsonObject o = n.AsObject();
                AnimatorStateData s = new AnimatorStateData { clip = o["clip"].GetValue<string>() };
                if (o.ContainsKey("trigger")) { s.parameter = o["trigger"].GetValue<string>(); s.kind = AnimatorStateData.Trigger; }
                else if (o.ContainsKey("bool")) { s.parameter = o["bool"].GetValue<string>(); s.value = o.ContainsKey("value") && !o["value"].GetValue<bool>() ? 0f : 1f; }
                else if (o.ContainsKey("int")) { s.parameter = o["int"].GetValue<string>(); s.value = (float)o["value"].GetValue<double>(); }
                else if (o.ContainsKey("float"))
                {
                    s.parameter = o["float"].GetValue<string>();
                    if (o.ContainsKey("greater")) { s.kind = AnimatorStateData.Greater; s.value = (float)o["greater"].GetValue<double>(); }
                    else if (o.ContainsKey("less")) { s.kind = AnimatorStateData.Less; s.value = (float)o["less"].GetValue<double>(); }
                    else s.value = (float)o["value"].GetValue<double>();
                }
                else throw new FormatException("An Animator state needs \"bool\", \"int\", \"float\" or \"trigger\": " + o.ToJsonString());
                result.Add(s);
            }
            list = result.ToArray();
        }
    }
}
