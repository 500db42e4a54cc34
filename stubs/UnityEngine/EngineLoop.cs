// Stand-in for the part of the Unity engine that calls a script's messages: Awake and OnEnable when
// a component wakes, Start before its first frame, Update/LateUpdate every frame, coroutines, Invoke
// timers, and the end-of-frame destroys. Unity is not on this machine; the host (player/) calls
// BeginLoad/EndLoad around building its scene and Frame(dt) for each frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineLoop
    {
        class State { public bool Awoken, Started, Enabled; }
        class Timer { public MonoBehaviour Owner; public string Name; public float Due, Repeat; public Action Call; public bool Dead; }

        static readonly Dictionary<Component, State> s_States = new Dictionary<Component, State>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<Timer> s_Timers = new List<Timer>();
        static readonly List<Object> s_ToDestroy = new List<Object>();
        static readonly List<Component> s_Pending = new List<Component>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        static int s_Loading;
        /// <summary>Actions queued from other threads, run on the next frame (the host's main thread).</summary>
        static readonly Queue<Action> s_MainThread = new Queue<Action>();

        /// <summary>Raised after each frame, for the host's own per-frame work (tweens, widgets).</summary>
        public static event Action AfterFrame;
        /// <summary>Raised when the program asks to quit (Application.Quit).</summary>
        public static event Action QuitRequested;
        internal static void RequestQuit() => QuitRequested?.Invoke();

        public static void BeginLoad() => s_Loading++;
        public static void EndLoad()
        {
            if (--s_Loading > 0) return;
            Component[] pending = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (Component c in pending)
                if (!c.m_Destroyed && c.gameObject.activeInHierarchy) Wake(c);
        }

        internal static void ComponentAdded(Component c)
        {
            s_States[c] = new State();
            if (c is MonoBehaviour mb) s_Behaviours.Add(mb);
            if (s_Loading > 0) { s_Pending.Add(c); return; }
            if (c.gameObject.activeInHierarchy) Wake(c);
        }
        internal static void ComponentRemoved(Component c)
        {
            if (!s_States.TryGetValue(c, out State st)) return;
            if (st.Enabled) { st.Enabled = false; Call(c, "OnDisable"); }
            if (st.Awoken) Call(c, "OnDestroy");
            if (c is MonoBehaviour mb)
            {
                mb.StopAllCoroutines();
                CancelTimers(mb, null);
                s_Behaviours.Remove(mb);
            }
            s_States.Remove(c);
        }

        static void Wake(Component c)
        {
            if (!s_States.TryGetValue(c, out State st)) return;
            if (!st.Awoken)
            {
                st.Awoken = true;
                Call(c, "Awake");
            }
            if (!c.m_Destroyed && !st.Enabled && (!(c is Behaviour b) || b.enabled) && c.gameObject.activeInHierarchy)
            {
                st.Enabled = true;
                Call(c, "OnEnable");
            }
        }

        internal static void HierarchyActiveChanged(GameObject go, bool active)
        {
            var list = new List<Component>();
            Gather(go, list);
            if (s_Loading > 0 && active) { foreach (var c in list) if (!s_Pending.Contains(c)) s_Pending.Add(c); return; }
            foreach (Component c in list)
            {
                if (c.m_Destroyed || !s_States.TryGetValue(c, out State st)) continue;
                if (active) Wake(c);
                else
                {
                    if (st.Enabled) { st.Enabled = false; Call(c, "OnDisable"); }
                    if (c is MonoBehaviour mb) mb.StopAllCoroutines();
                }
            }
        }
        static void Gather(GameObject go, List<Component> list)
        {
            list.AddRange(go.m_Components);
            foreach (Transform child in go.transform.Children.ToArray())
                if (child.gameObject.activeSelf) Gather(child.gameObject, list);
        }

        internal static void EnabledChanged(Behaviour b)
        {
            if (!s_States.TryGetValue(b, out State st) || !b.gameObject.activeInHierarchy) return;
            if (s_Loading > 0 && !st.Awoken) return;
            if (b.enabled) Wake(b);
            else if (st.Enabled) { st.Enabled = false; Call(b, "OnDisable"); }
        }

        internal static void DestroyAtEndOfFrame(Object o) { lock (s_ToDestroy) s_ToDestroy.Add(o); }

        /// <summary>Runs an action on the main thread at the next frame.</summary>
        public static void RunOnMainThread(Action a) { lock (s_MainThread) s_MainThread.Enqueue(a); }

        /// <summary>One frame: Start, Update, coroutines, LateUpdate, end-of-frame coroutines, destroys.</summary>
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            while (true)
            {
                Action a;
                lock (s_MainThread) { if (s_MainThread.Count == 0) break; a = s_MainThread.Dequeue(); }
                Guard(a);
            }
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (!Live(mb, out State st) || st.Started) continue;
                st.Started = true;
                object r = Call(mb, "Start");
                if (r is IEnumerator e) mb.StartCoroutine(e);
            }
            // FixedUpdate runs exactly once per frame here, right after Start and before Update,
            // whatever deltaTime is. Unity instead calls it on its fixed timestep, so it can run
            // zero, one or several times in one frame.
            foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (Live(mb, out State st) && st.Started) Call(mb, "FixedUpdate");
            foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (Live(mb, out State st) && st.Started) Call(mb, "Update");
            RunTimers();
            StepCoroutines(false);
            foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (Live(mb, out State st) && st.Started) Call(mb, "LateUpdate");
            AfterFrame?.Invoke();
            StepCoroutines(true);
            Object[] dead;
            lock (s_ToDestroy) { dead = s_ToDestroy.ToArray(); s_ToDestroy.Clear(); }
            foreach (Object o in dead) Object.DestroyImmediate(o);
        }
        static bool Live(MonoBehaviour mb, out State st) => s_States.TryGetValue(mb, out st) && st.Enabled && !mb.m_Destroyed;

        /// <summary>Destroys every object not kept by DontDestroyOnLoad (a scene reload).</summary>
        public static void UnloadScene()
        {
            GameObject[] all;
            lock (GameObject.s_All) all = GameObject.s_All.Where(g => g.transform.parent == null && !g.m_DontDestroy).ToArray();
            foreach (GameObject g in all) Object.DestroyImmediate(g);
        }

        /// <summary>Calls the application's quit messages (OnApplicationQuit) on every live script.</summary>
        public static void ApplicationQuit()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray()) if (!mb.m_Destroyed) Call(mb, "OnApplicationQuit");
        }

        internal static MethodInfo FindMethod(Type t, string name, int argCount)
        {
            var key = (t, name, argCount);
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue(key, out MethodInfo m)) return m;
                for (Type x = t; x != null && m == null; x = x.BaseType)
                    m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(mi => mi.Name == name && mi.GetParameters().Length == argCount && !mi.IsGenericMethodDefinition);
                if (m == null && argCount == 1) m = FindMethod(t, name, 0);
                s_Methods[key] = m;
                return m;
            }
        }
        static object Call(Component c, string message)
        {
            if (!(c is MonoBehaviour)) return null;
            MethodInfo m = FindMethod(c.GetType(), message, 0);
            if (m == null) return null;
            try { return m.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); return null; }
        }
        internal static bool CallMessage(MonoBehaviour mb, string name, object arg)
        {
            MethodInfo m = FindMethod(mb.GetType(), name, arg == null ? 0 : 1);
            if (m == null) return false;
            try
            {
                object r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
                if (r is IEnumerator e && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException ?? e); }
            return true;
        }
        static void Guard(Action a)
        {
            try { a(); }
            catch (Exception e) { Debug.LogException(e); }
        }

        // ---- Invoke timers ----
        internal static void AddTimer(MonoBehaviour owner, float delay, Action call, string name = null, float repeat = -1f)
        {
            lock (s_Timers) s_Timers.Add(new Timer { Owner = owner, Name = name, Due = Time.time + Mathf.Max(0f, delay), Repeat = repeat, Call = call });
        }
        internal static void CancelTimers(MonoBehaviour owner, string name)
        {
            lock (s_Timers) foreach (Timer t in s_Timers) if (t.Owner == (object)owner && (name == null || t.Name == name)) t.Dead = true;
        }
        internal static bool HasTimer(MonoBehaviour owner, string name)
        {
            lock (s_Timers) return s_Timers.Any(t => !t.Dead && t.Owner == (object)owner && (name == null || t.Name == name));
        }
        static void RunTimers()
        {
            Timer[] due;
            lock (s_Timers) { s_Timers.RemoveAll(t => t.Dead); due = s_Timers.Where(t => t.Due <= Time.time).OrderBy(t => t.Due).ToArray(); }
            foreach (Timer t in due)
            {
                if (t.Dead) continue;
                if (t.Owner is object && t.Owner.m_Destroyed) { t.Dead = true; continue; }
                if (t.Repeat > 0f) t.Due += t.Repeat; else t.Dead = true;
                Guard(t.Call);
            }
        }

        // ---- Coroutines ----
        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine, string methodName)
        {
            var co = new Coroutine(owner, routine, methodName);
            owner.m_Coroutines.Add(co);
            s_Coroutines.Add(co);
            Advance(co);
            return co;
        }
        static void StepCoroutines(bool endOfFrame)
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.Done) { s_Coroutines.Remove(co); continue; }
                if (co.AtEndOfFrame != endOfFrame || !Ready(co)) continue;
                Advance(co);
            }
        }
        static bool Ready(Coroutine co)
        {
            object w = co.Waiting;
            switch (w)
            {
                case null: return true;
                case WaitForSeconds s: return Time.time >= co.WaitUntilTime;
                case WaitForSecondsRealtime r: return !r.keepWaiting;
                // The next fixed step comes in a later frame, after this frame's destroys.
                case WaitForFixedUpdate _: return Time.frameCount > co.WaitFrame;
                case CustomYieldInstruction c: return !c.keepWaiting;
                case Coroutine inner: return inner.Done;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }
        static void Advance(Coroutine co)
        {
            if (co.Done) return;
            if (co.Owner.m_Destroyed) { co.Stop(); return; }
            bool more;
            try { more = co.Routine.MoveNext(); }
            catch (Exception e) { Debug.LogException(e); co.Stop(); return; }
            if (!more) { co.Stop(); return; }
            object y = co.Routine.Current;
            co.AtEndOfFrame = y is WaitForEndOfFrame;
            if (y is IEnumerator nested) y = StartCoroutine(co.Owner, nested, null);
            if (y is WaitForSeconds s) co.WaitUntilTime = Time.time + s.Seconds;
            if (y is WaitForFixedUpdate) co.WaitFrame = Time.frameCount;
            co.Waiting = y is WaitForEndOfFrame ? null : y;
        }
        internal static void Remove(Coroutine co)
        {
            co.Owner.m_Coroutines.Remove(co);
        }

        // ---- Instantiate's field copy ----
        internal static void CopyFields(Component src, Component dst, Dictionary<object, object> map)
        {
            // Components whose type lives in this stub assembly have every instance field copied,
            // including private and readonly ones. Unity's Instantiate copies engine components
            // natively and copies script fields only through its serializer.
            bool stub = src.GetType().Assembly == typeof(EngineLoop).Assembly;
            for (Type t = src.GetType(); t != null && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !stub) continue;
                    bool serialized = stub || (f.IsPublic && !f.IsDefined(typeof(NonSerializedAttribute))) || f.IsDefined(typeof(SerializeField), true);
                    if (!serialized || f.IsLiteral) continue;
                    if (!stub && !Serializable(f.FieldType)) continue;
                    f.SetValue(dst, CopyValue(f.GetValue(src), map, 0));
                }
            }
        }
        static bool Serializable(Type t)
        {
            // Any value type counts as copyable here. Unity serializes a custom struct only when
            // it carries [Serializable].
            if (t.IsPrimitive || t.IsEnum || t == typeof(string) || t.IsValueType || typeof(Object).IsAssignableFrom(t)) return true;
            if (t.IsArray) return Serializable(t.GetElementType());
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(t.GetGenericArguments()[0]);
            return t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t);
        }
        static object CopyValue(object v, Dictionary<object, object> map, int depth)
        {
            if (v == null) return null;
            if (v is Object uo) return map.TryGetValue(uo, out object m) ? m : uo;
            Type t = v.GetType();
            // Nesting deeper than six levels is shared by reference instead of copied. Unity's
            // serializer has its own depth limit of ten.
            if (t.IsPrimitive || t.IsEnum || v is string || depth > 6) return v;
            if (v is Array a)
            {
                var na = (Array)a.Clone();
                if (!t.GetElementType().IsPrimitive) for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map, depth + 1), i);
                return na;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                var nl = (IList)Activator.CreateInstance(t);
                foreach (object e in (IList)v) nl.Add(CopyValue(e, map, depth + 1));
                return nl;
            }
            if (t.IsValueType || !t.IsDefined(typeof(SerializableAttribute), false) || t.GetConstructor(Type.EmptyTypes) == null) return v;
            object copy = Activator.CreateInstance(t);
            foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                if (!f.IsInitOnly) f.SetValue(copy, CopyValue(f.GetValue(v), map, depth + 1));
            return copy;
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour Owner;
        internal readonly IEnumerator Routine;
        internal readonly string MethodName;
        internal object Waiting;
        internal float WaitUntilTime;
        internal bool AtEndOfFrame;
        internal int WaitFrame;
        internal bool Done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine, string methodName) { Owner = owner; Routine = routine; MethodName = methodName; }
        internal void Stop() { Done = true; EngineLoop.Remove(this); }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// A widget the host can set as a user would (typing, dragging, switching, choosing), firing
    /// its change events, and read back (its text or value).
    /// </summary>
    public interface IUserValue
    {
        string UserValue { get; set; }
    }
}
