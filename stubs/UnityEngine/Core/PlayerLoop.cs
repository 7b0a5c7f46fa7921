// Stand-in for Unity's player loop and UnityEngine.Time: the host and tests step frames and time by hand (engine not available).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        internal static double s_time, s_unscaled, s_fixed_time, s_level_load;
        internal static float s_delta, s_unscaled_delta, s_smooth;
        internal static bool s_in_fixed;
        static float s_scale = 1f;

        public static float deltaTime { get { return s_in_fixed ? fixedDeltaTime : s_delta; } }
        public static float unscaledDeltaTime { get { return s_unscaled_delta; } }
        public static float smoothDeltaTime { get { return s_smooth; } }
        public static float time { get { return (float)(s_in_fixed ? s_fixed_time : s_time); } }
        public static float unscaledTime { get { return (float)s_unscaled; } }
        /// <summary>
        /// Advances only when Frame is called, so this equals unscaledTime; Unity reads the real
        /// clock here, which keeps running between frames and while paused.
        /// </summary>
        public static float realtimeSinceStartup { get { return (float)s_unscaled; } }
        public static float fixedTime { get { return (float)s_fixed_time; } }
        public static float timeSinceLevelLoad { get { return (float)(s_time - s_level_load); } }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; internal set; }
        public static float timeScale { get { return s_scale; } set { s_scale = Math.Max(0f, value); } }

        internal static void Reset()
        {
            s_time = s_unscaled = s_fixed_time = s_level_load = 0;
            s_delta = s_unscaled_delta = s_smooth = 0f;
            s_scale = 1f;
            fixedDeltaTime = 0.02f;
            frameCount = 0;
        }
    }

    public static class PlayerLoop
    {
        public static float DefaultDeltaTime = 1f / 30f;
        internal static Action OnReset;

        enum Msg { Awake, OnEnable, Start, Update, LateUpdate, FixedUpdate, OnDisable, OnDestroy, OnApplicationPause, OnApplicationQuit, OnApplicationFocus }
        const int k_looped_first = (int)Msg.Start;

        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public string name;
            public double time;
            public float rate;
            public bool cancelled;
        }

        static readonly List<Component> s_behaviours = new List<Component>();
        static readonly List<InvokeEntry> s_invokes = new List<InvokeEntry>();
        static readonly List<Object> s_destroy_now = new List<Object>();
        static readonly List<KeyValuePair<Object, double>> s_destroy_later = new List<KeyValuePair<Object, double>>();
        static readonly Dictionary<Type, MethodInfo[]> s_msgs = new Dictionary<Type, MethodInfo[]>();
        static readonly Dictionary<KeyValuePair<Type, string>, List<MethodInfo>> s_methods = new Dictionary<KeyValuePair<Type, string>, List<MethodInfo>>();
        static readonly HashSet<Type> s_engine_bases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(object) };

        public static void Frame(float unscaledDelta = -1f)
        {
            if (unscaledDelta < 0f) unscaledDelta = DefaultDeltaTime;
            Time.frameCount++;
            Time.s_unscaled_delta = unscaledDelta;
            Time.s_unscaled += unscaledDelta;
            // deltaTime is not capped here, so one long frame runs as many fixed steps as it takes
            // to catch up; Unity clamps deltaTime to Time.maximumDeltaTime, which also limits the
            // fixed steps per frame.
            Time.s_delta = unscaledDelta * Time.timeScale;
            Time.s_time += Time.s_delta;
            Time.s_smooth = Time.frameCount == 1 ? Time.s_delta : Time.s_smooth + (Time.s_delta - Time.s_smooth) * 0.2f;

            RunStarts();
            while (Time.fixedDeltaTime > 0f && Time.s_fixed_time + Time.fixedDeltaTime <= Time.s_time + 1e-7)
            {
                Time.s_fixed_time += Time.fixedDeltaTime;
                Time.s_in_fixed = true;
                try
                {
                    Broadcast(Msg.FixedUpdate);
                    Coroutine.Run(Coroutine.Phase.Fixed);
                }
                finally { Time.s_in_fixed = false; }
            }
            Broadcast(Msg.Update);
            Coroutine.Run(Coroutine.Phase.Update);
            RunInvokes();
            Broadcast(Msg.LateUpdate);
            Coroutine.Run(Coroutine.Phase.EndOfFrame);
            RunDestroys();
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        public static void Advance(float seconds)
        {
            double end = Time.s_unscaled + seconds;
            while (Time.s_unscaled < end - 1e-6) Frame((float)Math.Min(DefaultDeltaTime, end - Time.s_unscaled));
        }

        public static void Quit() { Broadcast(Msg.OnApplicationQuit); }

        public static void Pause(bool paused)
        {
            Broadcast(Msg.OnApplicationPause, paused);
            Broadcast(Msg.OnApplicationFocus, !paused);
        }

        public static void Reset()
        {
            for (int pass = 0; pass < 3; pass++)
                foreach (GameObject go in GameObject.s_objects.ToArray())
                    if (!go.m_destroyed && !go.IsAsset && go.transform.m_parent == null) DestroyNow(go);
            GameObject.s_objects.RemoveAll(go => go.m_destroyed || !go.IsAsset);
            foreach (Coroutine co in Coroutine.s_running.ToArray()) co.Stop();
            Coroutine.s_running.Clear();
            s_behaviours.Clear();
            s_invokes.Clear();
            s_destroy_now.Clear();
            s_destroy_later.Clear();
            Time.Reset();
            if (OnReset != null) OnReset();
        }

        // ---- lifecycle ----

        internal static void RefreshTree(GameObject go)
        {
            foreach (Component c in go.m_components.ToArray()) Refresh(c);
            foreach (Transform child in go.transform.m_children.ToArray()) RefreshTree(child.gameObject);
        }

        // Brings a component's Awake/OnEnable/OnDisable state in line with its object's activity and enabled flag.
        internal static void Refresh(Component c)
        {
            GameObject go = c.m_go;
            if (c.m_destroyed || go == null) return;
            bool active = !go.m_dying && go.activeInHierarchy && !go.IsAsset;
            if (active && !c.m_awoken)
            {
                c.m_awoken = true;
                MethodInfo[] msgs = Messages(c.GetType());
                for (int i = k_looped_first; i < msgs.Length; i++)
                    if (msgs[i] != null && i != (int)Msg.OnDisable && i != (int)Msg.OnDestroy) { s_behaviours.Add(c); break; }
                Send(c, Msg.Awake);
                if (c.m_destroyed) return;
            }
            bool want = active && c.m_awoken && c.EnabledSelf;
            if (!active && c is MonoBehaviour && ((MonoBehaviour)c).m_coroutines.Count > 0) ((MonoBehaviour)c).StopAllCoroutines();
            if (want == c.m_live) return;
            c.m_live = want;
            Send(c, want ? Msg.OnEnable : Msg.OnDisable);
        }

        static void RunStarts()
        {
            bool again = true;
            while (again)
            {
                again = false;
                foreach (Component c in s_behaviours.ToArray())
                {
                    if (c.m_started || !c.m_live || c.m_destroyed) continue;
                    c.m_started = again = true;
                    object r = Send(c, Msg.Start);
                    if (r is IEnumerator && c is MonoBehaviour) ((MonoBehaviour)c).StartCoroutine((IEnumerator)r);
                }
            }
        }

        static void Broadcast(Msg msg, object arg = null)
        {
            bool app = msg >= Msg.OnApplicationPause;
            foreach (Component c in s_behaviours.ToArray())
                if (!c.m_destroyed && (app ? c.m_go.activeInHierarchy : c.m_live && c.m_started)) Send(c, msg, arg);
        }

        static object Send(Component c, Msg msg, object arg = null)
        {
            MethodInfo m = Messages(c.GetType())[(int)msg];
            return m == null ? null : Call(c, m, arg);
        }

        static MethodInfo[] Messages(Type t)
        {
            MethodInfo[] msgs;
            lock (s_msgs)
            {
                if (s_msgs.TryGetValue(t, out msgs)) return msgs;
            }
            string[] names = Enum.GetNames(typeof(Msg));
            msgs = new MethodInfo[names.Length];
            for (int i = 0; i < names.Length; i++) msgs[i] = FindMethod(t, names[i], i == (int)Msg.OnApplicationPause || i == (int)Msg.OnApplicationFocus, true);
            lock (s_msgs) s_msgs[t] = msgs;
            return msgs;
        }

        // Instance method by name (any visibility), most-derived first, with at most one parameter; prefers the arity asked for.
        internal static MethodInfo FindMethod(Type type, string name, bool withArg, bool exact = false)
        {
            List<MethodInfo> list;
            KeyValuePair<Type, string> key = new KeyValuePair<Type, string>(type, name);
            lock (s_methods)
            {
                if (!s_methods.TryGetValue(key, out list))
                {
                    list = new List<MethodInfo>();
                    for (Type t = type; t != null && !s_engine_bases.Contains(t); t = t.BaseType)
                        foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                            if (m.Name == name && m.GetParameters().Length <= 1 && !m.ContainsGenericParameters) list.Add(m);
                    s_methods[key] = list;
                }
            }
            foreach (MethodInfo m in list)
                if (m.GetParameters().Length == (withArg ? 1 : 0)) return m;
            return list.Count > 0 && !exact ? list[0] : null;
        }

        internal static object Call(object target, MethodInfo m, object arg)
        {
            ParameterInfo[] ps = m.GetParameters();
            object[] args = null;
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                args = new object[] { arg == null && pt.IsValueType ? Activator.CreateInstance(pt) : arg };
            }
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
                return null;
            }
            catch (ArgumentException e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string name, float time, float rate)
        {
            s_invokes.Add(new InvokeEntry { owner = owner, name = name, time = Time.s_time + time, rate = rate });
        }

        internal static void CancelInvokes(MonoBehaviour owner, string name)
        {
            foreach (InvokeEntry e in s_invokes)
                if (e.owner == (object)owner && (name == null || e.name == name)) e.cancelled = true;
            s_invokes.RemoveAll(e => e.cancelled);
        }

        internal static bool IsInvoking(MonoBehaviour owner, string name)
        {
            return s_invokes.Exists(e => !e.cancelled && e.owner == (object)owner && (name == null || e.name == name));
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry e in s_invokes.ToArray())
            {
                if (Object.IsNull(e.owner)) e.cancelled = true;
                if (e.cancelled || !e.owner.m_go.activeInHierarchy) continue;
                while (!e.cancelled && e.time <= Time.s_time + 1e-7)
                {
                    if (e.rate > 0f) e.time += e.rate;
                    else e.cancelled = true;
                    MethodInfo m = FindMethod(e.owner.GetType(), e.name, false, true);
                    if (m == null)
                    {
                        Debug.LogError("Trying to Invoke method: " + e.owner.GetType().Name + "." + e.name + " couldn't be called.");
                        e.cancelled = true;
                    }
                    else Call(e.owner, m, null);
                }
            }
            s_invokes.RemoveAll(e => e.cancelled);
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object obj, float t)
        {
            if (t > 0f) s_destroy_later.Add(new KeyValuePair<Object, double>(obj, Time.s_time + t));
            else s_destroy_now.Add(obj);
        }

        static void RunDestroys()
        {
            for (int i = 0; i < s_destroy_later.Count; i++)
            {
                if (s_destroy_later[i].Value > Time.s_time + 1e-7) continue;
                s_destroy_now.Add(s_destroy_later[i].Key);
                s_destroy_later.RemoveAt(i--);
            }
            for (int i = 0; i < s_destroy_now.Count; i++) DestroyNow(s_destroy_now[i]);
            s_destroy_now.Clear();
            s_behaviours.RemoveAll(c => c.m_destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if (Object.IsNull(obj)) return;
            GameObject go = obj as GameObject;
            if (go != null)
            {
                if (go.m_dying) return;
                DestroyTree(go);
                Transform t = go.transform;
                if (t.m_parent != null) Object.RemoveRef(t.m_parent.m_children, t);
                t.m_parent = null;
            }
            else if (obj is Transform) Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            else if (obj is Component)
            {
                Component c = (Component)obj;
                DestroyComponent(c);
                if (c.m_go != null) Object.RemoveRef(c.m_go.m_components, c);
            }
            else obj.m_destroyed = true;
        }

        // As in Unity, the whole tree gets OnDisable, then OnDestroy, while it is still intact; only then is it freed.
        static void DestroyTree(GameObject go)
        {
            List<GameObject> tree = new List<GameObject>();
            Collect(go, tree);
            List<Component> comps = new List<Component>();
            foreach (GameObject g in tree) comps.AddRange(g.m_components);
            foreach (Component c in comps) Disable(c);
            foreach (Component c in comps) Teardown(c);
            foreach (Component c in comps) c.m_destroyed = true;
            foreach (GameObject g in tree)
            {
                g.m_destroyed = true;
                Object.RemoveRef(GameObject.s_objects, g);
            }
        }

        static void Collect(GameObject go, List<GameObject> tree)
        {
            go.m_dying = true;
            tree.Add(go);
            foreach (Transform child in go.transform.m_children) Collect(child.gameObject, tree);
        }

        static void DestroyComponent(Component c)
        {
            Disable(c);
            Teardown(c);
            c.m_destroyed = true;
        }

        static void Disable(Component c)
        {
            if (c.m_destroyed || !c.m_live) return;
            c.m_live = false;
            Send(c, Msg.OnDisable);
        }

        static void Teardown(Component c)
        {
            if (c.m_destroyed) return;
            MonoBehaviour mb = c as MonoBehaviour;
            if (mb != null)
            {
                mb.StopAllCoroutines();
                CancelInvokes(mb, null);
            }
            if (c.m_awoken) Send(c, Msg.OnDestroy);
        }
    }
}
