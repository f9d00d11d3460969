// Stand-in for Unity's player loop (engine stand-in, no rendering): EngineLoop is the host's frame entry
// (not a Unity type); also UnityEngine.Time, coroutines and the yield instructions.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Threading;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class EngineLoop
    {
        static readonly ConcurrentQueue<Action> posted = new ConcurrentQueue<Action>();
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();

        public static int MainThreadId { get; private set; } = Environment.CurrentManagedThreadId;
        public static SynchronizationContext Context { get; } = new LoopContext();

        static readonly List<Action> updating = new List<Action>();

        /// <summary>Raised once per frame after the Updates (UniRx, DOTween); a handler removed during
        /// the frame is not called any more.</summary>
        public static event Action Updating
        {
            add => updating.Add(value);
            remove => updating.Remove(value);
        }

        /// <summary>Runs the action on the loop thread during the next Step (thread-safe).</summary>
        public static void Post(Action action) => posted.Enqueue(action);

        /// <summary>One frame: time, posted work, scene loads, Starts, Updates, Updating, animations,
        /// coroutines, then end-of-frame destruction.</summary>
        public static void Step(float deltaTime = 1f / 60f)
        {
            SynchronizationContext.SetSynchronizationContext(Context);
            // The main thread is whichever thread last called Step, where Unity's main thread is
            // fixed for the player's life.
            MainThreadId = Environment.CurrentManagedThreadId;
            // deltaTime is the caller's argument times timeScale, not a measured clock interval as
            // in Unity.
            Time.Advance(deltaTime);
            for (int n = posted.Count; n > 0 && posted.TryDequeue(out var a); n--)
                Safe(a);
            SceneManager.Process();
            foreach (var b in behaviours.ToArray())
                if (b.enabledCalled && !b.started && !b.destroyed)
                {
                    b.started = true;
                    Messages.Call(b, "Start");
                }
            // Only Start and Update get a pass in a frame; unlike Unity, FixedUpdate, LateUpdate
            // and OnGUI are never called.
            foreach (var b in behaviours.ToArray())
                if (b.started && b.enabledCalled && !b.destroyed)
                    Messages.Call(b, "Update");
            foreach (var h in updating.ToArray())
                if (updating.Contains(h))
                    Safe(h);
            foreach (var b in behaviours.ToArray())
                if (b is Animation an && an.enabledCalled && !an.destroyed)
                    Safe(() => an.Advance(Time.deltaTime));
            foreach (var c in coroutines.ToArray())
            {
                if (c.IsDone)
                    continue;
                if (c.owner is object && (c.owner.destroyed || !c.owner.gameObject.activeInHierarchy))
                    c.Finish();
                else if (c.Ready())
                    c.Advance();
            }
            coroutines.RemoveAll(c => c.IsDone);
            for (bool any = true; any;)
            {
                any = false;
                foreach (var d in doomed.ToArray())
                    if (d.Value <= Time.time)
                    {
                        doomed.Remove(d);
                        any = true;
                        Lifecycle.DestroyNow(d.Key);
                    }
            }
        }

        public static Coroutine StartCoroutine(IEnumerator routine) => Start(routine, null);

        public static void StopCoroutine(Coroutine coroutine) => coroutine?.Finish();

        /// <summary>Makes a host-built GameObject a prefab-like asset: outside every scene, never awoken,
        /// kept across scene loads, found by nothing; Instantiate copies it into the active scene.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            bool was = go.activeInHierarchy;
            go.transform.root.gameObject.sceneHandle = SceneManager.AssetHandle;
            if (was)
                Lifecycle.Deactivate(go);
            return go;
        }

        /// <summary>Raised by Reset, so the other stand-ins can drop their state too.</summary>
        internal static event Action Resetting;

        /// <summary>Destroys every object at once and clears all engine state, for a clean test.</summary>
        public static void Reset()
        {
            Resetting?.Invoke();
            Application.ClearLogHandlers();
            foreach (var g in objects.ToArray())
                if (g.transform.parentT is null)
                    Lifecycle.DestroyNow(g);
            objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            doomed.Clear();
            while (posted.TryDequeue(out _))
            {
            }
            updating.Clear();
            Resources.Clear();
            SceneManager.Reset();
            Time.Reset();
            Application.isQuitting = false;
            Application.OpenedURLs.Clear();
        }

        internal static Coroutine Start(IEnumerator routine, MonoBehaviour owner)
        {
            if (routine == null)
                throw new NullReferenceException("routine is null");
            var c = new Coroutine { owner = owner };
            c.stack.Push(routine);
            coroutines.Add(c);
            c.Advance();
            return c;
        }

        internal static void StopAll(MonoBehaviour owner)
        {
            foreach (var c in coroutines.ToArray())
                if (ReferenceEquals(c.owner, owner))
                    c.Finish();
        }

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            if (obj)
                doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        internal static void Safe(Action a)
        {
            try
            {
                a();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        sealed class LoopContext : SynchronizationContext
        {
            public override void Post(SendOrPostCallback d, object state) => EngineLoop.Post(() => d(state));

            /// <summary>
            /// From another thread Send only queues the callback and returns at once, where Unity's
            /// own context blocks the caller until the main thread has run it.
            /// </summary>
            public override void Send(SendOrPostCallback d, object state)
            {
                if (Environment.CurrentManagedThreadId == MainThreadId)
                    d(state);
                else
                    EngineLoop.Post(() => d(state));
            }

            public override SynchronizationContext CreateCopy() => this;
        }
    }

    public static class Time
    {
        static float scale = 1f;

        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        public static float timeScale
        {
            get => scale;
            set => scale = Math.Max(0f, value);
        }

        internal static void Advance(float dt)
        {
            deltaTime = dt * scale;
            time += deltaTime;
            frameCount++;
        }

        internal static void Reset()
        {
            deltaTime = time = 0f;
            frameCount = 0;
            scale = 1f;
        }
    }

    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal MonoBehaviour owner;
        object wait;
        int frame;
        float until;

        public bool IsDone { get; private set; }

        internal void Finish()
        {
            IsDone = true;
            stack.Clear();
        }

        internal bool Ready()
        {
            if (frame >= Time.frameCount)
                return false;
            switch (wait)
            {
                case WaitForSeconds _: return Time.time + 1e-5f >= until;
                case Coroutine c: return c.IsDone;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        // Runs until the next yield; a nested IEnumerator runs inside.
        internal void Advance()
        {
            frame = Time.frameCount;
            while (!IsDone)
            {
                var top = stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Finish();
                    Debug.LogException(e);
                    return;
                }
                if (IsDone)
                    return;
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0)
                        Finish();
                    continue;
                }
                wait = top.Current;
                if (wait is IEnumerator nested)
                {
                    stack.Push(nested);
                    continue;
                }
                if (wait is WaitForSeconds w)
                    until = Time.time + w.seconds;
                return;
            }
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) => this.seconds = seconds;
    }

    public class AsyncOperation : YieldInstruction
    {
        public float progress { get; internal set; }
        public bool isDone { get; private set; }
        public bool allowSceneActivation { get; set; } = true;

        internal void Complete()
        {
            progress = 1f;
            isDone = true;
        }
    }
}
