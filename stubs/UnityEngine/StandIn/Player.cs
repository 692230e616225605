// The engine stand-in's own entry (not a Unity API): what the host and the tests call to set the
// paths, load a scene, step frames and quit, and the player loop that runs the game's scripts in
// Unity's order: Awake/OnEnable, Start, FixedUpdate, Update, coroutines, LateUpdate, end of frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static partial class Player
    {
        public const float FrameTime = 1f / 60f;

        private static readonly List<GameObject> s_roots = new List<GameObject>();
        private static readonly List<Behaviour> s_pendingStart = new List<Behaviour>();
        private static readonly List<KeyValuePair<Object, float>> s_pendingDestroy = new List<KeyValuePair<Object, float>>();
        private static string s_pendingScene;
        private static AsyncOperation s_pendingSceneOp;

        /// <summary>Builds the named scene's objects; the host sets it.</summary>
        public static Action<string> SceneBuilder;

        /// <summary>Hooks of the other stand-ins (tweens, animation), run each frame after Update.</summary>
        public static event Action OnUpdate;
        /// <summary>Run each frame after LateUpdate.</summary>
        public static event Action OnLateUpdate;
        /// <summary>Run after each fixed step's FixedUpdate (2D physics).</summary>
        public static event Action OnFixedUpdate;
        /// <summary>Called before a scene's objects are cleared.</summary>
        public static event Action OnReset;

        /// <summary>Every exception a script threw inside the loop; Unity logs them and goes on.</summary>
        public static readonly List<Exception> Errors = new List<Exception>();

        public static bool QuitRequested { get; internal set; }

        /// <summary>
        /// Sets Application.dataPath (the project's Assets folder) and persistentDataPath, and starts
        /// a fresh world: no objects, time zero.
        /// </summary>
        public static void Init(string assetsPath, string persistentPath)
        {
            Reset();
            Application.s_dataPath = System.IO.Path.GetFullPath(assetsPath).TrimEnd('/');
            Application.s_persistentDataPath = System.IO.Path.GetFullPath(persistentPath).TrimEnd('/');
            System.IO.Directory.CreateDirectory(Application.s_persistentDataPath);
            Application.isPlaying = true;
            QuitRequested = false;
            PlayerPrefs.Load();
        }

        /// <summary>Destroys every object and clears the loop's state (between tests).</summary>
        public static void Reset()
        {
            if (OnReset != null) OnReset();
            // Objects are removed with callbacks off, so no script gets OnDisable or OnDestroy
            // here, unlike a Unity scene unload, which sends OnDestroy.
            foreach (GameObject go in s_roots.ToList()) DestroyNow(go, false);
            s_roots.Clear();
            s_pendingStart.Clear();
            s_pendingDestroy.Clear();
            Coroutines.Clear();
            Invokes.Clear();
            AssetBundle.ForgetAll();
            Resources.ClearCache();
            // The random generator gets the same seed on every reset, so random sequences repeat
            // from run to run, while Unity seeds it differently on each start.
            UnityEngine.Random.InitState(0);
            Errors.Clear();
            s_pendingScene = null;
            s_pendingSceneOp = null;
            Time.ResetClock();
            Input.ResetAll();
        }

        /// <summary>Loads a scene at once: clears what is not DontDestroyOnLoad and builds it.</summary>
        public static void LoadScene(string name)
        {
            s_pendingScene = name;
            DoSceneLoad();
        }

        internal static void RequestScene(string name, AsyncOperation op)
        {
            s_pendingScene = name;
            s_pendingSceneOp = op;
        }

        private static void DoSceneLoad()
        {
            string name = s_pendingScene;
            AsyncOperation op = s_pendingSceneOp;
            s_pendingScene = null;
            s_pendingSceneOp = null;
            foreach (GameObject go in s_roots.ToList())
                if (!go.m_dontDestroy) DestroyNow(go, true);
            SceneManager.s_active = new Scene(name);
            Time.s_levelLoadTime = Time.time;
            if (SceneBuilder != null) SceneBuilder(name);
            if (op != null) op.Finish();
            SceneManager.RaiseLoaded(SceneManager.s_active);
        }

        /// <summary>Runs n frames of 1/60 s each.</summary>
        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        /// <summary>Runs frames until the condition holds or the frame budget runs out.</summary>
        public static bool StepUntil(Func<bool> condition, int maxFrames = 6000)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                Frame();
            }
            return condition();
        }

        /// <summary>Sends OnApplicationQuit to every live script, as a closing player does.</summary>
        public static void Quit()
        {
            foreach (Behaviour b in AllBehaviours().ToList())
                Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
            QuitRequested = true;
        }

        private static void Frame()
        {
            Time.BeginFrame();
            RunStarts();
            while (Time.NextFixedStep())
            {
                foreach (Behaviour b in ActiveBehaviours()) Call(b, "FixedUpdate");
                if (OnFixedUpdate != null) Guard(OnFixedUpdate);
                Coroutines.Resume(Coroutines.Phase.FixedUpdate);
            }
            Input.BeginFrame();
            foreach (Behaviour b in ActiveBehaviours()) Call(b, "Update");
            Coroutines.Resume(Coroutines.Phase.Update);
            Invokes.Run();
            if (OnUpdate != null) Guard(OnUpdate);
            RunStarts();
            foreach (Behaviour b in ActiveBehaviours()) Call(b, "LateUpdate");
            if (OnLateUpdate != null) Guard(OnLateUpdate);
            Coroutines.Resume(Coroutines.Phase.EndOfFrame);
            RunDestroys();
            Input.EndFrame();
            if (s_pendingScene != null) DoSceneLoad();
        }

        private static void Guard(Action a)
        {
            foreach (Action d in a.GetInvocationList())
            {
                try { d(); }
                catch (Exception e) { Report(e); }
            }
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            Errors.Add(e);
            Debug.LogException(e);
        }

        // ---- objects ----

        internal static IReadOnlyList<GameObject> Roots { get { return s_roots; } }

        internal static void AddRoot(GameObject go) { if (!s_roots.Contains(go)) s_roots.Add(go); }

        internal static void RemoveRoot(GameObject go) { s_roots.Remove(go); }

        internal static int RootIndex(GameObject go) { return s_roots.IndexOf(go); }

        /// <summary>Every live object of the scene, parents before children.</summary>
        public static IEnumerable<GameObject> AllObjects()
        {
            foreach (GameObject root in s_roots.ToList())
                foreach (GameObject go in Walk(root)) yield return go;
        }

        internal static IEnumerable<GameObject> Walk(GameObject go)
        {
            if (Object.IsNull(go)) yield break;
            yield return go;
            foreach (Transform c in go.transform.Children.ToList())
                foreach (GameObject g in Walk(c.gameObject)) yield return g;
        }

        internal static IEnumerable<Object> FindObjects(Type type, bool includeInactive)
        {
            foreach (GameObject go in AllObjects())
            {
                if (!includeInactive && !go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (Component c in go.m_components.ToList())
                    if (!Object.IsNull(c) && type.IsInstanceOfType(c)) yield return c;
            }
        }

        private static IEnumerable<Behaviour> AllBehaviours()
        {
            foreach (GameObject go in AllObjects())
                foreach (Component c in go.m_components.ToList())
                    if (c is Behaviour && !Object.IsNull(c)) yield return (Behaviour)c;
        }

        private static List<Behaviour> ActiveBehaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in AllObjects())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.m_components)
                {
                    Behaviour b = c as Behaviour;
                    if (b != null && b.enabled && b.m_started && !Object.IsNull(b)) list.Add(b);
                }
            }
            return list;
        }

        // ---- lifecycle ----

        /// <summary>The object became active in the hierarchy: Awake and OnEnable its scripts.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (GameObject g in Walk(go).ToList())
            {
                if (!g.activeInHierarchy) continue;
                foreach (Component c in g.m_components.ToList())
                {
                    Behaviour b = c as Behaviour;
                    if (b == null || Object.IsNull(b) || !g.activeInHierarchy) continue;
                    AwakeAndEnable(b);
                }
            }
        }

        private static void AwakeAndEnable(Behaviour b)
        {
            if (!b.m_awoken)
            {
                b.m_awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.m_onEnabled && !Object.IsNull(b) && b.gameObject.activeInHierarchy)
            {
                b.m_onEnabled = true;
                Call(b, "OnEnable");
                if (!b.m_started && !s_pendingStart.Contains(b)) s_pendingStart.Add(b);
            }
        }

        internal static void Deactivate(GameObject go)
        {
            foreach (GameObject g in Walk(go).ToList())
            {
                foreach (Component c in g.m_components.ToList())
                {
                    Behaviour b = c as Behaviour;
                    if (b == null || !b.m_onEnabled) continue;
                    b.m_onEnabled = false;
                    Call(b, "OnDisable");
                }
                foreach (Component c in g.m_components)
                    if (c is MonoBehaviour) Coroutines.StopAll((MonoBehaviour)c);
            }
        }

        internal static void ComponentAdded(Component c)
        {
            Behaviour b = c as Behaviour;
            if (b != null) AwakeAndEnable(b);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (b.enabled)
            {
                AwakeAndEnable(b);
            }
            else if (b.m_onEnabled)
            {
                b.m_onEnabled = false;
                Call(b, "OnDisable");
            }
        }

        private static void RunStarts()
        {
            while (s_pendingStart.Count > 0)
            {
                List<Behaviour> list = s_pendingStart.ToList();
                s_pendingStart.Clear();
                foreach (Behaviour b in list)
                {
                    if (Object.IsNull(b) || b.m_started) continue;
                    if (!b.isActiveAndEnabled) { continue; }
                    b.m_started = true;
                    Call(b, "Start");
                }
            }
        }

        internal static void Call(Behaviour b, string message)
        {
            if (Object.IsNull(b)) return;
            MethodInfo m = Messages.Find(b.GetType(), message, 0);
            if (m == null) return;
            try
            {
                object r = m.Invoke(b, null);
                if (message == "Start" && r is IEnumerator && b is MonoBehaviour && b.gameObject.activeInHierarchy)
                    Coroutines.Start((MonoBehaviour)b, (IEnumerator)r, null);
            }
            catch (Exception e) { Report(e); }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            s_pendingDestroy.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        private static void RunDestroys()
        {
            List<KeyValuePair<Object, float>> due = s_pendingDestroy.Where(p => p.Value <= Time.time).ToList();
            foreach (var p in due) s_pendingDestroy.Remove(p);
            foreach (var p in due) if (!Object.IsNull(p.Key)) DestroyNow(p.Key);
        }

        internal static void DestroyNow(Object obj) { DestroyNow(obj, true); }

        private static void DestroyNow(Object obj, bool callbacks)
        {
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.activeInHierarchy && callbacks) Deactivate(go);
                foreach (GameObject g in Walk(go).Reverse().ToList())
                {
                    foreach (Component c in g.m_components.ToList())
                    {
                        Behaviour b = c as Behaviour;
                        if (b != null && b.m_awoken && callbacks) Call(b, "OnDestroy");
                        if (c is MonoBehaviour) { Coroutines.StopAll((MonoBehaviour)c); Invokes.Cancel((MonoBehaviour)c, null); }
                        c.OnDestroyInternal();
                        c.m_destroyed = true;
                    }
                    g.OnDestroyInternal();
                    g.m_destroyed = true;
                }
                Transform p = go.transform.parent;
                if (p != null) p.Children.Remove(go.transform);
                s_roots.Remove(go);
                return;
            }
            Component comp = obj as Component;
            if (comp != null)
            {
                // Destroying a Transform removes its whole GameObject here, while Unity refuses to
                // destroy a Transform and logs an error instead.
                if (comp is Transform) { DestroyNow(comp.gameObject, callbacks); return; }
                Behaviour b = comp as Behaviour;
                if (b != null && b.m_onEnabled && callbacks) { b.m_onEnabled = false; Call(b, "OnDisable"); }
                if (b != null && b.m_awoken && callbacks) Call(b, "OnDestroy");
                if (comp is MonoBehaviour) { Coroutines.StopAll((MonoBehaviour)comp); Invokes.Cancel((MonoBehaviour)comp, null); }
                comp.OnDestroyInternal();
                comp.m_destroyed = true;
                if (comp.gameObject != null) comp.gameObject.m_components.Remove(comp);
                return;
            }
            obj.OnDestroyInternal();
            obj.m_destroyed = true;
        }
    }

    /// <summary>Unity's messages by name: private and inherited methods too.</summary>
    public static class Messages
    {
        private static readonly Dictionary<string, MethodInfo> s_cache = new Dictionary<string, MethodInfo>();

        public static MethodInfo Find(Type type, string name, int argCount)
        {
            string key = type.FullName + "|" + name + "|" + argCount;
            MethodInfo m;
            if (s_cache.TryGetValue(key, out m)) return m;
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length == argCount);
                if (m != null) break;
            }
            s_cache[key] = m;
            return m;
        }

        /// <summary>Calls the method on the target with no argument or with the value; null when absent.</summary>
        public static object Invoke(object target, string name, object value)
        {
            MethodInfo m = Find(target.GetType(), name, 1);
            if (m != null)
            {
                object arg = value;
                Type pt = m.GetParameters()[0].ParameterType;
                if (arg != null && !pt.IsInstanceOfType(arg)) arg = Convert.ChangeType(arg, pt);
                if (arg == null && pt.IsValueType) arg = Activator.CreateInstance(pt);
                return m.Invoke(target, new[] { arg });
            }
            m = Find(target.GetType(), name, 0);
            if (m != null) return m.Invoke(target, null);
            return null;
        }

        /// <summary>Sends to every enabled-or-not script of an object, as SendMessage does.</summary>
        public static bool Send(GameObject go, string name, object value)
        {
            bool any = false;
            foreach (Component c in go.m_components.ToList())
            {
                if (!(c is MonoBehaviour) || Object.IsNull(c)) continue;
                if (Find(c.GetType(), name, 1) == null && Find(c.GetType(), name, 0) == null) continue;
                any = true;
                try { Invoke(c, name, value); }
                catch (Exception e) { Player.Report(e); }
            }
            return any;
        }
    }

    internal static class Coroutines
    {
        internal enum Phase { FixedUpdate, Update, EndOfFrame }

        private static readonly List<Coroutine> s_running = new List<Coroutine>();

        internal static void Clear() { s_running.Clear(); }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            Coroutine co = new Coroutine { m_owner = owner, m_root = routine, m_methodName = methodName };
            co.m_stack.Push(routine);
            s_running.Add(co);
            Advance(co);
            return co;
        }

        internal static void Stop(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (Coroutine co in s_running.ToList())
                if (co.m_owner == owner && ReferenceEquals(co.m_root, routine)) Finish(co);
        }

        internal static void Stop(MonoBehaviour owner, Coroutine routine)
        {
            if (routine != null) Finish(routine);
        }

        internal static void StopByName(MonoBehaviour owner, string name)
        {
            foreach (Coroutine co in s_running.ToList())
                if (ReferenceEquals(co.m_owner, owner) && co.m_methodName == name) Finish(co);
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_running.ToList())
                if (ReferenceEquals(co.m_owner, owner)) Finish(co);
        }

        private static void Finish(Coroutine co)
        {
            co.m_done = true;
            s_running.Remove(co);
        }

        /// <summary>Runs the coroutine until it yields something to wait for.</summary>
        private static void Advance(Coroutine co)
        {
            while (!co.m_done)
            {
                if (co.m_stack.Count == 0) { Finish(co); return; }
                IEnumerator top = co.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Player.Report(e);
                    Finish(co);
                    return;
                }
                if (co.m_done) return;
                if (!more) { co.m_stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator && !(y is CustomYieldInstruction))
                {
                    co.m_stack.Push((IEnumerator)y);
                    continue;
                }
                co.m_wait = y;
                co.m_waitFrame = Time.frameCount;
                if (y is WaitForSeconds) co.m_waitUntil = Time.time + ((WaitForSeconds)y).m_Seconds;
                if (y is Coroutine && ((Coroutine)y).m_done) continue;
                return;
            }
        }

        private static bool Ready(Coroutine co, Phase phase)
        {
            object y = co.m_wait;
            if (y is WaitForEndOfFrame) return phase == Phase.EndOfFrame;
            if (y is WaitForFixedUpdate) return phase == Phase.FixedUpdate;
            if (phase != Phase.Update) return false;
            if (y == null) return Time.frameCount > co.m_waitFrame;
            if (y is WaitForSeconds) return Time.time >= co.m_waitUntil;
            if (y is Coroutine) return ((Coroutine)y).m_done;
            if (y is AsyncOperation) return ((AsyncOperation)y).isDone;
            if (y is WWW) return ((WWW)y).isDone;
            if (y is CustomYieldInstruction) return !((CustomYieldInstruction)y).keepWaiting;
            return Time.frameCount > co.m_waitFrame;
        }

        internal static void Resume(Phase phase)
        {
            // A coroutine that another one waits on may finish in this pass; loop until none is ready.
            bool any = true;
            int guard = 0;
            // A coroutine that yields WaitForEndOfFrame at the end of a frame waits for the next one.
            HashSet<Coroutine> ended = new HashSet<Coroutine>();
            while (any && guard++ < 100)
            {
                any = false;
                foreach (Coroutine co in s_running.ToList())
                {
                    if (co.m_done || !s_running.Contains(co)) continue;
                    if (Object.IsNull(co.m_owner) || !co.m_owner.gameObject.activeInHierarchy) { Finish(co); continue; }
                    if (!Ready(co, phase)) continue;
                    if (phase == Phase.Update && co.m_waitFrame == Time.frameCount && !(co.m_wait is Coroutine)) continue;
                    if (phase == Phase.EndOfFrame && !ended.Add(co)) continue;
                    co.m_wait = null;
                    Advance(co);
                    if (phase != Phase.FixedUpdate) any = true;
                }
                if (phase == Phase.FixedUpdate) break;
            }
        }
    }

    internal static class Invokes
    {
        private class Entry
        {
            public MonoBehaviour owner;
            public string method;
            public float due;
            public float repeat;
        }

        private static readonly List<Entry> s_entries = new List<Entry>();

        internal static void Clear() { s_entries.Clear(); }

        internal static void Add(MonoBehaviour owner, string method, float time, float repeat)
        {
            s_entries.Add(new Entry { owner = owner, method = method, due = Time.time + time, repeat = repeat });
        }

        internal static void Cancel(MonoBehaviour owner, string method)
        {
            s_entries.RemoveAll(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));
        }

        internal static bool Has(MonoBehaviour owner, string method)
        {
            return s_entries.Any(e => ReferenceEquals(e.owner, owner) && (method == null || e.method == method));
        }

        internal static void Run()
        {
            foreach (Entry e in s_entries.ToList())
            {
                if (!s_entries.Contains(e)) continue;
                if (Object.IsNull(e.owner)) { s_entries.Remove(e); continue; }
                if (Time.time < e.due) continue;
                if (!e.owner.gameObject.activeInHierarchy && e.repeat >= 0) continue;
                if (e.repeat > 0) e.due += e.repeat;
                else s_entries.Remove(e);
                try { Messages.Invoke(e.owner, e.method, null); }
                catch (Exception ex) { Player.Report(ex); }
            }
        }
    }
}
