// Stand-in for UnityEngine.Events (own code): UnityEvent and UnityEvent<T> with runtime listeners
// and the persistent listeners a prefab wires in the Inspector, read from the plain prefab form as
// [{"target": "@path", "method": "Name", "arg": value}].
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using StandIn;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);
    public delegate void UnityAction<T0, T1, T2>(T0 arg0, T1 arg1, T2 arg2);

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string methodName;
        public string argument;
    }

    [Serializable]
    public abstract class UnityEventBase : ICustomData
    {
        [SerializeField] internal List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();

        public int GetPersistentEventCount() { return m_PersistentCalls.Count; }
        public string GetPersistentMethodName(int index) { return m_PersistentCalls[index].methodName; }
        public Object GetPersistentTarget(int index) { return m_PersistentCalls[index].target; }

        protected void InvokePersistent(object dynamicArg)
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
            {
                if (Object.IsNull(call.target)) continue;
                object arg = call.argument != null ? (object)call.argument : dynamicArg;
                Messages.Invoke(call.target, call.methodName, arg);
            }
        }

        void ICustomData.Read(JsonNode node, Func<string, Type, object> reference)
        {
            JsonArray calls = node is JsonObject && ((JsonObject)node).ContainsKey("calls") ? node["calls"].AsArray() : node.AsArray();
            foreach (JsonNode n in calls)
            {
                JsonObject o = n.AsObject();
                string method = o["method"].GetValue<string>();
                Type targetType = typeof(GameObject);
                string path = o["target"].GetValue<string>();
                object target = reference(path, typeof(GameObject));
                // The method's own component is the target, as the Inspector picks it.
                GameObject go = target as GameObject;
                Object t = go;
                if (go != null)
                    foreach (Component c in go.m_components)
                        if (c is MonoBehaviour && (Messages.Find(c.GetType(), method, 0) != null || Messages.Find(c.GetType(), method, 1) != null)) { t = c; break; }
                m_PersistentCalls.Add(new PersistentCall { target = t, methodName = method, argument = o.ContainsKey("arg") ? o["arg"].ToString() : null });
            }
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        private readonly List<UnityAction> m_calls = new List<UnityAction>();

        public void AddListener(UnityAction call) { m_calls.Add(call); }
        /// <summary>
        /// List.Remove drops only the first equal delegate, while Unity's RemoveListener removes
        /// every runtime listener with the same target and method.
        /// </summary>
        public void RemoveListener(UnityAction call) { m_calls.Remove(call); }
        public void RemoveAllListeners() { m_calls.Clear(); }

        public void Invoke()
        {
            InvokePersistent(null);
            foreach (UnityAction a in m_calls.ToArray()) a();
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0> : UnityEventBase
    {
        private readonly List<UnityAction<T0>> m_calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) { m_calls.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { m_calls.Remove(call); }
        public void RemoveAllListeners() { m_calls.Clear(); }

        public void Invoke(T0 arg0)
        {
            InvokePersistent(arg0);
            foreach (UnityAction<T0> a in m_calls.ToArray()) a(arg0);
        }
    }

    [Serializable]
    public abstract class UnityEvent<T0, T1> : UnityEventBase
    {
        private readonly List<UnityAction<T0, T1>> m_calls = new List<UnityAction<T0, T1>>();

        public void AddListener(UnityAction<T0, T1> call) { m_calls.Add(call); }
        public void RemoveListener(UnityAction<T0, T1> call) { m_calls.Remove(call); }
        public void RemoveAllListeners() { m_calls.Clear(); }

        public void Invoke(T0 arg0, T1 arg1)
        {
            // Persistent calls get no event argument here, and only a stored arg string reaches
            // them. Unity's two-argument event passes both arguments to a dynamic persistent call.
            InvokePersistent(null);
            foreach (UnityAction<T0, T1> a in m_calls.ToArray()) a(arg0, arg1);
        }
    }
}
