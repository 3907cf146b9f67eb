// Stand-in for the Unity engine (UnityEngine): the frame loop, messages, coroutines and time; not Unity's code.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    // Stand-in only: the start program and the tests drive frames through this class.
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> pendingDestroy = new List<Object>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static long seq, stepMark, endMark;
        static float lastFixed, frameStart;
        internal static float deltaTime;
        internal static bool inFixedUpdate;

        public static bool IsQuitting { get; internal set; }

        // One frame: Start, FixedUpdate per 0.02 s elapsed, Update, coroutines, end of frame, Destroys.
        public static void Step()
        {
            float now = Time.time;
            deltaTime = now - frameStart;
            frameStart = now;
            stepMark = ++seq;
            SceneManager.ProcessOperations();

            foreach (var b in Behaviours())
                if (!b.started && b.isActiveAndEnabled && !b.destroyed)
                {
                    b.started = true;
                    if (Send(b, "Start") is IEnumerator routine) StartCoroutine(b, routine);
                }

            for (int n = 0; now - lastFixed >= Time.fixedDeltaTime; n++)
            {
                // After five FixedUpdates in one Step the rest of the backlog is dropped; Unity
                // instead limits catch-up through Time.maximumDeltaTime. For example, a 0.2 s
                // frame gives 5 FixedUpdates here, not 10.
                if (n == 5) { lastFixed = now; break; }
                lastFixed += Time.fixedDeltaTime;
                inFixedUpdate = true;
                try { SendAll("FixedUpdate", true); }
                finally { inFixedUpdate = false; }
            }

            SendAll("Update", true);
            Resume(false);
            endMark = ++seq;
            Resume(true);

            var doomed = pendingDestroy.ToArray();
            pendingDestroy.Clear();
            foreach (var o in doomed) DestroyNow(o);
            SceneManager.FinishUnloads();
        }

        // Sends OnApplicationPause(paused) to every active, enabled behaviour that has it.
        public static void Pause(bool paused) => SendAll("OnApplicationPause", false, paused);

        // Destroys every object, drops every coroutine and clears the quit flag.
        public static void Reset()
        {
            foreach (var g in objects.ToArray()) DestroyNow(g);
            objects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            SceneManager.Clear();
            TouchScreenKeyboard.Current = null;
            IsQuitting = false;
            lastFixed = frameStart = Time.time;
        }

        internal static void QueueDestroy(Object obj) { if (!pendingDestroy.Contains(obj)) pendingDestroy.Add(obj); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject g)
            {
                foreach (var child in g.transform.children.ToArray()) DestroyNow(child.gameObject);
                g.transform.parentTransform?.children.Remove(g.transform);
                foreach (var c in g.components) c.destroyed = true;
                objects.Remove(g);
                obj.destroyed = true;
            }
            else if (obj is Component c && !(c is Transform))
            {
                c.gameObject?.components.Remove(c);
                c.destroyed = true;
            }
        }

        // A snapshot: behaviours added while a phase runs wait for the next one.
        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var g in objects)
                foreach (var c in g.components)
                    if (c is MonoBehaviour b) list.Add(b);
            return list;
        }

        static void SendAll(string message, bool startedOnly, params object[] args)
        {
            foreach (var b in Behaviours())
                if ((b.started || !startedOnly) && !b.destroyed && b.isActiveAndEnabled) Send(b, message, args);
        }

        static object Send(MonoBehaviour b, string message, params object[] args)
        {
            var key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out var method))
            {
                // A message is found only when its method takes no parameters, or exactly one bool
                // when an argument is sent; other signatures are never called.
                var parameters = args.Length == 0 ? Type.EmptyTypes : new[] { typeof(bool) };
                for (var t = b.GetType(); method == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    method = t.GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, parameters, null);
                messages[key] = method;
            }
            if (method == null) return null;
            try { return method.Invoke(b, args); }
            catch (TargetInvocationException e) { Console.Error.WriteLine(e.InnerException); }
            return null;
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) throw new NullReferenceException("routine is null");
            if (!owner.gameObject.activeInHierarchy)
            {
                Console.Error.WriteLine($"Coroutine couldn't be started because the game object '{owner.name}' is inactive!");
                return null;
            }
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        // Like Unity, deactivating an object ends the coroutines of its and its children's behaviours.
        internal static void StopCoroutinesUnder(GameObject root)
        {
            foreach (var c in coroutines)
                for (var t = c.owner.go?.transform; !(t is null); t = t.parentTransform)
                    if (ReferenceEquals(t.gameObject, root)) { c.done = true; break; }
        }

        static void Resume(bool endOfFrame)
        {
            long mark = endOfFrame ? endMark : stepMark;
            foreach (var c in coroutines.ToArray())
            {
                if (c.done || c.yieldSeq >= mark) continue;
                if (c.owner.destroyed) { c.done = true; continue; }
                bool ready;
                try
                {
                    ready = c.wait is WaitForEndOfFrame ? endOfFrame : !endOfFrame && c.wait switch
                    {
                        WaitForSeconds _ => Time.time >= c.until,
                        WaitUntil u => u.predicate(),
                        Coroutine other => other.done,
                        AsyncOperation op => op.isDone,
                        _ => true,
                    };
                }
                catch (Exception e) { Console.Error.WriteLine(e); c.done = true; continue; }
                if (ready) Advance(c);
            }
            coroutines.RemoveAll(c => c.done);
        }

        static void Advance(Coroutine c)
        {
            try
            {
                while (!c.done)
                {
                    var top = c.stack.Peek();
                    if (!top.MoveNext())
                    {
                        c.stack.Pop();
                        if (c.stack.Count == 0) c.done = true;
                        continue;
                    }
                    if (top.Current is IEnumerator nested) { c.stack.Push(nested); continue; }
                    c.wait = top.Current;
                    c.yieldSeq = ++seq;
                    if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
                    return;
                }
            }
            catch (Exception e)
            {
                Console.Error.WriteLine(e);
                c.done = true;
            }
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal long yieldSeq;
        internal float until;
        internal bool done;
    }

    public class YieldInstruction { }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public sealed class WaitUntil : YieldInstruction
    {
        internal readonly Func<bool> predicate;
        public WaitUntil(Func<bool> predicate) { this.predicate = predicate; }
    }

    public static class Time
    {
        /// <summary>
        /// Unlike Unity, whose Time.time stays fixed through a frame, every read here takes the
        /// clock again, so two reads in one Update can differ and WaitForSeconds counts from the
        /// moment of the yield.
        /// </summary>
        static readonly System.Diagnostics.Stopwatch clock = System.Diagnostics.Stopwatch.StartNew();

        // Real seconds since the engine started.
        public static float time => (float)clock.Elapsed.TotalSeconds;
        // Real time since the previous Step; 0.02 inside FixedUpdate.
        public static float deltaTime => Engine.inFixedUpdate ? fixedDeltaTime : Engine.deltaTime;
        /// <summary>
        /// Fixed at 0.02 and read-only here, whereas Unity lets code set Time.fixedDeltaTime.
        /// </summary>
        public static float fixedDeltaTime => 0.02f;
    }
}
