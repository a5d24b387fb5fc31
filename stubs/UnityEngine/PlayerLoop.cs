// Stand-in for Unity's player loop: frames with a fixed time step that call the MonoBehaviour
// messages (found by reflection), run coroutines, delayed calls and destruction, as Unity orders them.
// The host and the tests drive it with RunFrame / RunUntil.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class PlayerLoop
    {
        public const float FrameStep = 1f / 30f;
        static readonly List<GameObject> live = new List<GameObject>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<KeyValuePair<float, Action>> delayed = new List<KeyValuePair<float, Action>>();
        /// <summary>Called once a frame after LateUpdate (tweens hook in here).</summary>
        public static event Action onFrame;
        /// <summary>Work that is waited on in real time (web requests): the loop sleeps a little while any is pending.</summary>
        public static Func<bool> realTimeWork = () => false;

        internal static void Register(GameObject go) { live.Add(go); }
        internal static void Unregister(GameObject go) { live.Remove(go); }
        public static GameObject[] AllLive() { return live.Where(g => !g.destroyed).ToArray(); }
        internal static void Delay(float seconds, Action action) { delayed.Add(new KeyValuePair<float, Action>(Time.time + seconds, action)); }

        /// <summary>Ends every object and clears the engine's state (time, PlayerPrefs cache, scenes), as a fresh start.</summary>
        public static void Reset()
        {
            // An OnDestroy may make a new object (a singleton asked for its Instance): it is ended too.
            while (live.Any(g => g.transform.parentValue == null))
                foreach (GameObject go in live.ToArray()) if (go.transform.parentValue == null) DestroyNow(go, true);
            live.Clear(); routines.Clear(); destroyQueue.Clear(); delayed.Clear();
            onFrame = null;
            realTimeWork = () => false;
            Time.Reset();
            PlayerPrefs.Reload();
            SceneManagement.SceneManager.Reset();
        }

        public static void RunFrame()
        {
            Time.Advance(FrameStep);
            GameObject[] objects = AllLive();
            var behaviours = new List<MonoBehaviour>();
            foreach (GameObject go in objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                    if (c is MonoBehaviour mb && mb.enabledValue && mb.awoken && !mb.destroyed) behaviours.Add(mb);
            }
            foreach (MonoBehaviour mb in behaviours)
            {
                if (mb.started || !mb.isActiveAndEnabled || mb.destroyed) continue;
                mb.started = true;
                object r = Messages.Call(mb, "Start");
                if (r is IEnumerator e && mb.isActiveAndEnabled) mb.StartCoroutine(e);
            }
            foreach (var d in delayed.Where(d => d.Key <= Time.time).ToArray())
            {
                delayed.Remove(d);
                Guard(d.Value);
            }
            foreach (MonoBehaviour mb in behaviours) RunInvokes(mb);
            foreach (MonoBehaviour mb in behaviours) if (mb.isActiveAndEnabled && mb.started) Messages.Call(mb, "Update");
            foreach (Coroutine co in routines.ToArray()) if (!co.endOfFrame && co.Ready()) co.Step();
            foreach (MonoBehaviour mb in behaviours) if (mb.isActiveAndEnabled && mb.started) Messages.Call(mb, "LateUpdate");
            Guard(() => onFrame?.Invoke());
            foreach (Coroutine co in routines.ToArray()) if (co.endOfFrame && !co.done) { co.endOfFrame = false; co.Step(); }
            foreach (Object o in destroyQueue.ToArray()) DestroyNow(o, true);
            destroyQueue.Clear();
            if (realTimeWork()) System.Threading.Thread.Sleep(1);
        }

        /// <summary>Runs frames until the condition holds or the frame budget runs out; returns whether it held. A frame that
        /// waits on real-time work (an answer of the network) is not counted, for up to a minute, so a slow machine gets its answers.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 20000)
        {
            var waited = System.Diagnostics.Stopwatch.StartNew();
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                RunFrame();
                if (realTimeWork() && waited.Elapsed.TotalSeconds < 60) i--;
            }
            return condition();
        }

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }


        public static void Quit()
        {
            foreach (GameObject go in AllLive())
                foreach (Component c in go.components.ToArray()) if (c is MonoBehaviour mb && mb.awoken) Messages.Call(mb, "OnApplicationQuit");
        }


        static void RunInvokes(MonoBehaviour mb)
        {
            foreach (Invocation inv in mb.invokes.ToArray())
            {
                if (inv.at > Time.time || !mb.isActiveAndEnabled) continue;
                if (inv.repeat < 0) mb.invokes.Remove(inv); else inv.at += Mathf.Max(inv.repeat, FrameStep);
                Messages.Call(mb, inv.method);
            }
        }

        internal static void Guard(Action a)
        {
            try { a(); }
            catch (Exception ex) { Debug.LogException(ex); }
        }

        internal static void StartRoutine(Coroutine co) { routines.Add(co); co.Step(); }
        internal static void EndRoutine(Coroutine co) { routines.Remove(co); }

        internal static void DestroyAtEndOfFrame(Object obj) { if (!destroyQueue.Contains(obj)) destroyQueue.Add(obj); }

        internal static void DestroyNow(Object obj, bool now)
        {
            if (obj == null) return;
            if (obj is GameObject go)
            {
                var all = new List<GameObject>();
                Subtree(go, all);
                foreach (GameObject g in all)
                    foreach (Component c in g.components) if (c is MonoBehaviour mb && mb.onEnabledCalled) Messages.Disable(mb);
                foreach (GameObject g in all)
                    foreach (Component c in g.components.ToArray())
                    {
                        if (c is MonoBehaviour mb && mb.awoken) { mb.StopAllCoroutines(); Messages.Call(mb, "OnDestroy"); }
                    }
                go.transform.parentValue?.children.Remove(go.transform);
                go.transform.parentValue = null;
                foreach (GameObject g in all)
                {
                    foreach (Component c in g.components) c.destroyed = true;
                    g.destroyed = true;
                    live.Remove(g);
                }
            }
            else if (obj is Component c)
            {
                if (c is Transform) { DestroyNow(c.gameObject, true); return; }
                if (c is MonoBehaviour mb)
                {
                    if (mb.onEnabledCalled) Messages.Disable(mb);
                    mb.StopAllCoroutines();
                    if (mb.awoken) Messages.Call(mb, "OnDestroy");
                }
                c.gameObject?.components.Remove(c);
                c.destroyed = true;
            }
            else obj.destroyed = true;
        }

        internal static void Subtree(GameObject go, List<GameObject> list)
        {
            list.Add(go);
            foreach (Transform t in go.transform.children.ToArray()) Subtree(t.gameObjectValue, list);
        }
    }

    public static class Time
    {
        public static float time { get; private set; }
        public static float deltaTime { get; private set; }
        public static float timeScale = 1f;
        public static int frameCount { get; private set; }
        internal static void Advance(float step) { deltaTime = step * timeScale; time += step; frameCount++; }
        internal static void Reset() { time = 0; deltaTime = 0; frameCount = 0; timeScale = 1f; }
    }

    /// <summary>Calls MonoBehaviour messages by reflection, with Unity's active/enabled rules.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type t, string name)
        {
            lock (cache)
            {
                if (cache.TryGetValue((t, name), out MethodInfo m)) return m;
                for (Type x = t; x != null && x != typeof(MonoBehaviour) && m == null; x = x.BaseType)
                    m = x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(mi => mi.Name == name).OrderBy(mi => mi.GetParameters().Length).FirstOrDefault();
                cache[(t, name)] = m;
                return m;
            }
        }

        public static object Call(Component c, string name, params object[] args)
        {
            MethodInfo m = Find(c.GetType(), name);
            if (m == null) return null;
            try
            {
                var ps = m.GetParameters();
                object[] a = ps.Length == 0 ? null : ps.Select((p, i) => i < args.Length ? args[i] : p.HasDefaultValue ? p.DefaultValue : null).ToArray();
                return m.Invoke(c, a);
            }
            catch (TargetInvocationException ex)
            {
                Debug.LogException(ex.InnerException ?? ex);
                return null;
            }
        }

        public static void Wake(Component c)
        {
            if (!(c is MonoBehaviour mb) || mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabledValue && !mb.onEnabledCalled && mb.gameObject.activeInHierarchy && !mb.destroyed)
            {
                mb.onEnabledCalled = true;
                Call(mb, "OnEnable");
            }
        }

        public static void Enable(MonoBehaviour mb) { Wake(mb); }

        public static void Disable(MonoBehaviour mb)
        {
            if (!mb.onEnabledCalled) return;
            mb.onEnabledCalled = false;
            Call(mb, "OnDisable");
        }

        /// <summary>After an active flag or parent changed: wakes and enables what became active, disables what did not stay so.</summary>
        public static void ActiveChanged(GameObject root)
        {
            if (root.isAsset) return;
            var all = new List<GameObject>();
            PlayerLoop.Subtree(root, all);
            foreach (GameObject g in all)
            {
                bool active = g.activeInHierarchy;
                foreach (Component c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb)) continue;
                    if (active) Wake(mb);
                    else if (mb.onEnabledCalled)
                    {
                        Disable(mb);
                        mb.StopAllCoroutines();
                    }
                }
            }
        }
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        internal readonly IEnumerator root;
        internal string methodName;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal bool done, endOfFrame;
        float waitUntilTime = -1f;
        Coroutine waitCoroutine;
        AsyncOperation waitOperation;
        int steppedFrame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            root = routine;
            stack.Push(routine);
        }

        internal bool Ready()
        {
            if (done) return false;
            if (waitCoroutine != null) return waitCoroutine.done;
            if (waitOperation != null) return waitOperation.isDone;
            if (waitUntilTime >= 0) return Time.time >= waitUntilTime;
            return steppedFrame != Time.frameCount;
        }

        internal void Stop()
        {
            done = true;
            owner.coroutines.Remove(this);
            PlayerLoop.EndRoutine(this);
        }

        internal void Step()
        {
            waitCoroutine = null; waitOperation = null; waitUntilTime = -1f;
            steppedFrame = Time.frameCount;
            try
            {
                while (!done)
                {
                    if (owner.destroyed) { Stop(); return; }
                    IEnumerator top = stack.Peek();
                    if (!top.MoveNext())
                    {
                        stack.Pop();
                        if (stack.Count == 0) { Stop(); return; }
                        continue;
                    }
                    object y = top.Current;
                    switch (y)
                    {
                        case null: return;
                        case WaitForSeconds ws: waitUntilTime = Time.time + ws.seconds; return;
                        case WaitForSecondsRealtime wr: waitUntilTime = Time.time + wr.waitTime; return;
                        case WaitForEndOfFrame _: endOfFrame = true; return;
                        case WaitForFixedUpdate _: return;
                        case Coroutine c: if (!c.done) { waitCoroutine = c; return; } continue;
                        case AsyncOperation op: if (!op.isDone) { waitOperation = op; return; } continue;
                        case IEnumerator e: stack.Push(e); continue;
                        default: return;
                    }
                }
            }
            catch (Exception ex)
            {
                Stop();
                Debug.LogException(ex);
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current { get { return null; } }
        public bool MoveNext() { return keepWaiting; }
        public virtual void Reset() { }
    }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        public float waitTime;
        float end = -1f;
        public WaitForSecondsRealtime(float time) { waitTime = time; }
        public override bool keepWaiting
        {
            get
            {
                if (end < 0) end = Time.time + waitTime;
                if (Time.time < end) return true;
                end = -1f;
                return false;
            }
        }
    }
    public sealed class WaitUntil : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return !predicate(); } }
    }
    public sealed class WaitWhile : CustomYieldInstruction
    {
        readonly Func<bool> predicate;
        public WaitWhile(Func<bool> predicate) { this.predicate = predicate; }
        public override bool keepWaiting { get { return predicate(); } }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal Func<bool> doneCheck = () => true;
        internal Func<float> progressCheck;
        bool completedRaised;
        Action<AsyncOperation> completedHandlers;
        public bool isDone
        {
            get
            {
                bool d = doneCheck();
                if (d && !completedRaised) { completedRaised = true; completedHandlers?.Invoke(this); }
                return d;
            }
        }
        public float progress { get { return progressCheck != null ? progressCheck() : isDone ? 1f : 0f; } }
        public bool allowSceneActivation = true;
        public event Action<AsyncOperation> completed
        {
            add { if (completedRaised) value(this); else completedHandlers += value; }
            remove { completedHandlers -= value; }
        }
    }
}
