// Stand-in for the Unity player loop (the engine's own, not a Unity API): it keeps the scene,
// sends the messages, runs fixed steps with the trigger checks, coroutines, invokes and destroys.
// The start and the tests drive it with Frame, Run, RunUntil and Clear.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        // false: tests, every frame advances 1/50 s as fast as it goes; true: paced by the real clock.
        public static bool realTime;

        internal const float FixedStep = 0.02f;
        const double Epsilon = 1e-6;

        static readonly List<GameObject> s_Objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_Behaviours = new List<MonoBehaviour>();
        static readonly List<Collider2D> s_Colliders = new List<Collider2D>();
        static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        static readonly List<InvokeEntry> s_Invokes = new List<InvokeEntry>();
        static readonly List<PendingDestroy> s_Destroys = new List<PendingDestroy>();
        static HashSet<long> s_Overlaps = new HashSet<long>();

        internal static double s_Time;
        internal static double s_FixedTime;
        internal static float s_DeltaTime;
        internal static int s_FrameCount;
        internal static bool s_InFixed;

        internal static readonly Stopwatch s_Clock = Stopwatch.StartNew();
        static double s_LastRealFrame = -1;

        sealed class InvokeEntry
        {
            public MonoBehaviour owner;
            public MethodInfo method;
            public double time;
            public float rate;
            public bool repeat;
            public bool cancelled;
        }

        sealed class PendingDestroy
        {
            public Object target;
            public double time;
        }

        // Game time as scripts see it: the fixed step's time inside FixedUpdate and the triggers.
        internal static double CurrentTime
        {
            get { return s_InFixed ? s_FixedTime : s_Time; }
        }

        public static void Frame()
        {
            Input.BeginFrame();
            double dt = FixedStep;
            if (realTime)
            {
                double now = s_Clock.Elapsed.TotalSeconds;
                if (s_LastRealFrame < 0)
                {
                    dt = 1.0 / 60.0;
                }
                else
                {
                    double wait = s_LastRealFrame + 1.0 / 60.0 - now;
                    if (wait > 0)
                    {
                        Thread.Sleep(TimeSpan.FromSeconds(wait));
                        now = s_Clock.Elapsed.TotalSeconds;
                    }
                    dt = Math.Min(now - s_LastRealFrame, 0.25);
                }
                s_LastRealFrame = now;
            }
            s_FrameCount++;
            s_DeltaTime = (float)dt;
            s_Time += dt;
            Compact();

            while (s_FixedTime + Time.fixedDeltaTime <= s_Time + Epsilon)
            {
                s_FixedTime += Time.fixedDeltaTime;
                s_InFixed = true;
                try
                {
                    RunStarts();
                    foreach (MonoBehaviour mb in s_Behaviours.ToArray())
                    {
                        if (mb.m_Live && mb.m_Started && !mb.m_Destroyed)
                        {
                            Send(mb, Table(mb).fixedUpdate, null);
                        }
                    }
                    CheckOverlaps();
                }
                finally
                {
                    s_InFixed = false;
                }
            }

            RunStarts();
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Live && mb.m_Started && !mb.m_Destroyed)
                {
                    Send(mb, Table(mb).update, null);
                }
            }
            RunCoroutines();
            RunInvokes();
            RunDestroys();
        }

        public static void Run(float seconds)
        {
            double end = s_Time + seconds;
            while (s_Time < end - Epsilon)
            {
                Frame();
            }
        }

        public static bool RunUntil(Func<bool> condition, float maxSeconds)
        {
            double end = s_Time + maxSeconds;
            while (true)
            {
                if (condition())
                {
                    return true;
                }
                if (s_Time >= end - Epsilon)
                {
                    return false;
                }
                Frame();
            }
        }

        // A fresh scene: every scene object destroyed at once (OnDestroy runs), templates,
        // coroutines, invokes, pending destroys and keys dropped, Time back to 0.
        public static void Clear()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                List<GameObject> alive = s_Objects.FindAll(go => !go.m_Destroyed && go.m_InScene);
                if (alive.Count == 0)
                {
                    break;
                }
                foreach (GameObject go in alive)
                {
                    SendOnDestroy(go);
                }
                foreach (GameObject go in alive)
                {
                    MarkDestroyed(go);
                }
            }
            s_Objects.Clear();
            s_Behaviours.Clear();
            s_Colliders.Clear();
            Resources.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            s_Overlaps = new HashSet<long>();
            Input.Clear();
            s_Time = 0;
            s_FixedTime = 0;
            s_DeltaTime = 0f;
            s_FrameCount = 0;
            s_InFixed = false;
            s_LastRealFrame = -1;
            Application.isQuitRequested = false;
        }

        // ---- Scene registry ----

        internal static void AddSceneObject(GameObject go)
        {
            s_Objects.Add(go);
            foreach (Component c in go.m_Components)
            {
                RegisterComponent(c);
            }
        }

        internal static void RegisterComponent(Component c)
        {
            if (c is MonoBehaviour)
            {
                s_Behaviours.Add((MonoBehaviour)c);
            }
            else if (c is Collider2D)
            {
                s_Colliders.Add((Collider2D)c);
            }
        }

        internal static IEnumerable<GameObject> SceneObjects()
        {
            foreach (GameObject go in s_Objects.ToArray())
            {
                if (!go.m_Destroyed && go.m_InScene)
                {
                    yield return go;
                }
            }
        }

        internal static int RootIndex(GameObject go)
        {
            int index = 0;
            foreach (GameObject other in s_Objects)
            {
                if ((object)other == (object)go)
                {
                    return index;
                }
                if (!other.m_Destroyed && other.m_InScene && (object)other.m_Transform.m_Parent == null)
                {
                    index++;
                }
            }
            return 0;
        }

        static void Compact()
        {
            s_Objects.RemoveAll(go => go.m_Destroyed || !go.m_InScene);
            s_Behaviours.RemoveAll(c => c.m_Destroyed || !c.m_GameObject.m_InScene);
            s_Colliders.RemoveAll(c => c.m_Destroyed || !c.m_GameObject.m_InScene);
        }

        // ---- Messages ----

        internal sealed class MessageTable
        {
            public MethodInfo awake;
            public MethodInfo onEnable;
            public MethodInfo start;
            public MethodInfo update;
            public MethodInfo fixedUpdate;
            public MethodInfo onDestroy;
            public MethodInfo onTriggerEnter2D;
        }

        static readonly Dictionary<Type, MessageTable> s_Tables = new Dictionary<Type, MessageTable>();

        static MessageTable Table(MonoBehaviour mb)
        {
            Type type = mb.GetType();
            MessageTable table;
            if (!s_Tables.TryGetValue(type, out table))
            {
                table = new MessageTable();
                table.awake = FindMethod(type, "Awake", null);
                table.onEnable = FindMethod(type, "OnEnable", null);
                table.start = FindMethod(type, "Start", null);
                table.update = FindMethod(type, "Update", null);
                table.fixedUpdate = FindMethod(type, "FixedUpdate", null);
                table.onDestroy = FindMethod(type, "OnDestroy", null);
                table.onTriggerEnter2D = FindMethod(type, "OnTriggerEnter2D", typeof(Collider2D));
                s_Tables[type] = table;
            }
            return table;
        }

        // The most derived declaration wins, private ones too (no argument, or one of argType).
        static MethodInfo FindMethod(Type type, string name, Type argType)
        {
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition)
                    {
                        continue;
                    }
                    ParameterInfo[] ps = m.GetParameters();
                    if (argType == null ? ps.Length == 0 : ps.Length == 1 && ps[0].ParameterType.IsAssignableFrom(argType))
                    {
                        return m;
                    }
                }
            }
            return null;
        }

        // A message that throws is logged with its stack and the loop goes on.
        static void Send(MonoBehaviour mb, MethodInfo method, object arg)
        {
            if (method == null)
            {
                return;
            }
            try
            {
                method.Invoke(mb, arg == null ? null : new object[] { arg });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        // ---- Activation ----

        internal static void AwakeAndEnable(Component c)
        {
            MonoBehaviour mb = c as MonoBehaviour;
            if ((object)mb == null || mb.m_Destroyed)
            {
                return;
            }
            GameObject go = mb.m_GameObject;
            if (!go.m_InScene || !go.activeInHierarchy)
            {
                return;
            }
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Send(mb, Table(mb).awake, null);
            }
            if (mb.m_Enabled && !mb.m_Live && !mb.m_Destroyed && go.m_InScene && go.activeInHierarchy)
            {
                mb.m_Live = true;
                Send(mb, Table(mb).onEnable, null);
            }
        }

        // go has just become active in the hierarchy: Awake and OnEnable, parents first.
        internal static void Activate(GameObject go)
        {
            if (go.m_Destroyed || !go.m_InScene || !go.activeInHierarchy)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                AwakeAndEnable(c);
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    Activate(child.m_GameObject);
                }
            }
        }

        // go has just left the active hierarchy: its behaviours stop, their coroutines end.
        static void Deactivate(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb != null)
                {
                    // No OnDisable is sent here, unlike Unity, which calls it on each enabled
                    // behaviour whose object leaves the active hierarchy.
                    mb.m_Live = false;
                    StopAllCoroutines(mb);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                if (child.m_GameObject.m_ActiveSelf)
                {
                    Deactivate(child.m_GameObject);
                }
            }
        }

        internal static void OnHierarchyChanged(GameObject go, bool wasActive)
        {
            if (!go.m_InScene || go.m_Destroyed)
            {
                return;
            }
            bool isActive = go.activeInHierarchy;
            if (isActive && !wasActive)
            {
                Activate(go);
            }
            else if (wasActive && !isActive)
            {
                Deactivate(go);
            }
        }

        internal static void OnEnabledChanged(Behaviour behaviour)
        {
            MonoBehaviour mb = behaviour as MonoBehaviour;
            if ((object)mb == null || mb.m_Destroyed || !mb.m_GameObject.m_InScene)
            {
                return;
            }
            // Disabling only clears m_Live: Unity would send OnDisable here, which this loop never
            // does. Running coroutines go on, as they do in Unity when a behaviour is disabled.
            if (!mb.m_Enabled)
            {
                mb.m_Live = false;
            }
            else if (mb.m_GameObject.activeInHierarchy)
            {
                AwakeAndEnable(mb);
            }
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour mb in s_Behaviours.ToArray())
            {
                if (mb.m_Live && !mb.m_Started && !mb.m_Destroyed)
                {
                    mb.m_Started = true;
                    Send(mb, Table(mb).start, null);
                }
            }
        }

        // ---- Triggers ----

        static void CheckOverlaps()
        {
            // Any two live colliders under different roots whose boxes touch trigger each other,
            // and only OnTriggerEnter2D is sent, once for each newly overlapping pair, to both
            // sides. Unity also sends OnTriggerStay2D and OnTriggerExit2D, and it needs a
            // Rigidbody2D in the pair before any trigger message is sent.
            List<Collider2D> live = new List<Collider2D>();
            foreach (Collider2D c in s_Colliders)
            {
                if (IsLive(c))
                {
                    live.Add(c);
                }
            }
            int n = live.Count;
            Rect[] boxes = new Rect[n];
            Transform[] roots = new Transform[n];
            for (int i = 0; i < n; i++)
            {
                boxes[i] = live[i].Box();
                roots[i] = live[i].transform.root;
            }
            HashSet<long> overlaps = new HashSet<long>();
            List<KeyValuePair<Collider2D, Collider2D>> entered = new List<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < n; i++)
            {
                for (int j = i + 1; j < n; j++)
                {
                    if ((object)roots[i] == (object)roots[j])
                    {
                        continue;
                    }
                    Rect a = boxes[i];
                    Rect b = boxes[j];
                    if (a.xMin <= b.xMax && b.xMin <= a.xMax && a.yMin <= b.yMax && b.yMin <= a.yMax)
                    {
                        int idA = live[i].GetInstanceID();
                        int idB = live[j].GetInstanceID();
                        long key = ((long)Math.Min(idA, idB) << 32) | (uint)Math.Max(idA, idB);
                        overlaps.Add(key);
                        if (!s_Overlaps.Contains(key))
                        {
                            entered.Add(new KeyValuePair<Collider2D, Collider2D>(live[i], live[j]));
                        }
                    }
                }
            }
            s_Overlaps = overlaps;
            foreach (KeyValuePair<Collider2D, Collider2D> pair in entered)
            {
                // A pair whose collider an earlier callback switched off is not reported.
                if (!IsLive(pair.Key) || !IsLive(pair.Value))
                {
                    continue;
                }
                SendTrigger(pair.Key.m_GameObject, pair.Value);
                SendTrigger(pair.Value.m_GameObject, pair.Key);
            }
        }

        static bool IsLive(Collider2D c)
        {
            return !c.m_Destroyed && c.m_Enabled && c.m_GameObject.m_InScene && c.m_GameObject.activeInHierarchy;
        }

        static void SendTrigger(GameObject go, Collider2D other)
        {
            if (go.m_Destroyed)
            {
                return;
            }
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb != null && !mb.m_Destroyed && mb.m_Awoken)
                {
                    Send(mb, Table(mb).onTriggerEnter2D, other);
                }
            }
        }

        // ---- Coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null)
            {
                throw new ArgumentNullException("routine");
            }
            if (owner.m_Destroyed || !owner.m_GameObject.m_InScene || !owner.m_GameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the the game object '" + owner.name + "' is inactive!");
                return null;
            }
            Coroutine co = new Coroutine(owner, routine);
            s_Coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(Coroutine co)
        {
            while ((object)co != null)
            {
                co.m_Done = true;
                co = co.m_Child;
            }
        }

        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine co in s_Coroutines)
            {
                if ((object)co.m_Owner == (object)owner)
                {
                    co.m_Done = true;
                }
            }
        }

        // Runs the routine to its next yield and records what it waits for.
        static void Step(Coroutine co)
        {
            while (true)
            {
                co.m_WaitFor = null;
                co.m_Custom = null;
                co.m_Child = null;
                co.m_ResumeTime = -1;
                bool more;
                try
                {
                    more = co.m_Routine.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_Done = true;
                    return;
                }
                if (!more || co.m_Done)
                {
                    co.m_Done = true;
                    return;
                }
                object current = co.m_Routine.Current;
                WaitForSeconds seconds = current as WaitForSeconds;
                CustomYieldInstruction custom = current as CustomYieldInstruction;
                Coroutine other = current as Coroutine;
                IEnumerator nested = current as IEnumerator;
                if (seconds != null)
                {
                    co.m_ResumeFrame = s_FrameCount + 1;
                    co.m_ResumeTime = CurrentTime + seconds.m_Seconds;
                    return;
                }
                if (custom != null)
                {
                    if (!KeepWaiting(co, custom))
                    {
                        if (co.m_Done)
                        {
                            return;
                        }
                        continue;
                    }
                    co.m_Custom = custom;
                    return;
                }
                if (other != null)
                {
                    if (other.m_Done)
                    {
                        continue;
                    }
                    co.m_WaitFor = other;
                    return;
                }
                if (nested != null)
                {
                    Coroutine child = new Coroutine(co.m_Owner, nested);
                    s_Coroutines.Add(child);
                    Step(child);
                    if (child.m_Done)
                    {
                        continue;
                    }
                    co.m_WaitFor = child;
                    co.m_Child = child;
                    return;
                }
                // Any other yielded value waits exactly one frame and resumes after that frame's
                // Updates, as a yielded null does in Unity.
                co.m_ResumeFrame = s_FrameCount + 1;
                return;
            }
        }

        static bool KeepWaiting(Coroutine co, CustomYieldInstruction custom)
        {
            try
            {
                return custom.keepWaiting;
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                co.m_Done = true;
                return false;
            }
        }

        static bool IsReady(Coroutine co)
        {
            if ((object)co.m_WaitFor != null)
            {
                return co.m_WaitFor.m_Done;
            }
            if (co.m_Custom != null)
            {
                return !KeepWaiting(co, co.m_Custom) && !co.m_Done;
            }
            if (s_FrameCount < co.m_ResumeFrame)
            {
                return false;
            }
            return co.m_ResumeTime < 0 || s_Time >= co.m_ResumeTime - Epsilon;
        }

        static void RunCoroutines()
        {
            foreach (Coroutine co in s_Coroutines.ToArray())
            {
                if (co.m_Done)
                {
                    continue;
                }
                if (co.m_Owner.m_Destroyed)
                {
                    co.m_Done = true;
                    continue;
                }
                if (IsReady(co))
                {
                    Step(co);
                }
            }
            s_Coroutines.RemoveAll(co => co.m_Done);
        }

        // ---- Invoke ----

        internal static void AddInvoke(MonoBehaviour owner, string methodName, float delay, float rate, bool repeat)
        {
            MethodInfo method = null;
            for (Type t = owner.GetType(); t != null && method == null; t = t.BaseType)
            {
                method = t.GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            }
            if (method == null)
            {
                Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + methodName + " couldn't be called.");
                return;
            }
            InvokeEntry entry = new InvokeEntry();
            entry.owner = owner;
            entry.method = method;
            entry.time = CurrentTime + delay;
            entry.rate = rate;
            entry.repeat = repeat && rate > 0f;
            s_Invokes.Add(entry);
        }

        internal static void CancelInvoke(MonoBehaviour owner, string methodName)
        {
            foreach (InvokeEntry entry in s_Invokes)
            {
                if ((object)entry.owner == (object)owner && (methodName == null || entry.method.Name == methodName))
                {
                    entry.cancelled = true;
                }
            }
        }

        static void RunInvokes()
        {
            foreach (InvokeEntry entry in s_Invokes.ToArray())
            {
                if (entry.cancelled || entry.owner.m_Destroyed)
                {
                    entry.cancelled = true;
                    continue;
                }
                if (entry.time > s_Time + Epsilon)
                {
                    continue;
                }
                if (entry.repeat)
                {
                    entry.time += entry.rate;
                }
                else
                {
                    entry.cancelled = true;
                }
                Send(entry.owner, entry.method, null);
            }
            s_Invokes.RemoveAll(entry => entry.cancelled);
        }

        // ---- Destroy ----

        internal static void ScheduleDestroy(Object target, float delay)
        {
            PendingDestroy pending = new PendingDestroy();
            pending.target = target;
            pending.time = s_Time + delay;
            s_Destroys.Add(pending);
        }

        static void RunDestroys()
        {
            for (int pass = 0; pass < 10; pass++)
            {
                List<PendingDestroy> due = s_Destroys.FindAll(p => p.time <= s_Time + Epsilon);
                if (due.Count == 0)
                {
                    return;
                }
                s_Destroys.RemoveAll(p => p.time <= s_Time + Epsilon);
                foreach (PendingDestroy p in due)
                {
                    DestroyNow(p.target);
                }
            }
        }

        static void DestroyNow(Object target)
        {
            if (target.m_Destroyed)
            {
                return;
            }
            GameObject go = target as GameObject;
            Component component = target as Component;
            if ((object)go != null)
            {
                SendOnDestroy(go);
                Transform parent = go.m_Transform.m_Parent;
                if ((object)parent != null)
                {
                    parent.m_Children.Remove(go.m_Transform);
                    go.m_Transform.m_Parent = null;
                }
                MarkDestroyed(go);
            }
            else if (component is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted. Destroy the GameObject instead.");
            }
            else if ((object)component != null)
            {
                MonoBehaviour mb = component as MonoBehaviour;
                if ((object)mb != null && mb.m_Awoken)
                {
                    // Only OnDestroy is sent; Unity sends OnDisable first to a behaviour that is
                    // enabled on an active object.
                    mb.m_Live = false;
                    Send(mb, Table(mb).onDestroy, null);
                }
                component.m_Destroyed = true;
                component.m_GameObject.m_Components.Remove(component);
            }
            else
            {
                target.m_Destroyed = true;
            }
        }

        static void SendOnDestroy(GameObject go)
        {
            foreach (Component c in go.m_Components.ToArray())
            {
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb != null && mb.m_Awoken && !mb.m_Destroyed)
                {
                    // As when a single component is destroyed, only OnDestroy is sent here, with
                    // no OnDisable before it as Unity would send.
                    mb.m_Live = false;
                    Send(mb, Table(mb).onDestroy, null);
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                SendOnDestroy(child.m_GameObject);
            }
        }

        internal static void MarkDestroyed(GameObject go)
        {
            go.m_Destroyed = true;
            foreach (Component c in go.m_Components)
            {
                c.m_Destroyed = true;
                MonoBehaviour mb = c as MonoBehaviour;
                if ((object)mb != null)
                {
                    mb.m_Live = false;
                }
            }
            foreach (Transform child in go.m_Transform.m_Children.ToArray())
            {
                MarkDestroyed(child.m_GameObject);
            }
        }
    }
}
