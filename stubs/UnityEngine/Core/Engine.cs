// Stand-in for the Unity engine: the part of the player that runs scripts. It keeps the scene's objects,
// calls the life cycle methods (Awake, OnEnable, Start, Update, LateUpdate, OnDisable, OnDestroy), steps
// coroutines, loads scenes through the builders the host registers, and destroys objects at the end of a frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
    public static partial class Engine
    {
        /// <summary>Raised by Reset(): every stand-in with static state clears it, so each test starts from a clean engine.</summary>
        public static event Action Resetting;

        /// <summary>Seconds of game time one frame advances.</summary>
        public static float FrameStep = 1f / 30f;

        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(Object obj, float at)> toDestroy = new List<(Object, float)>();
        static readonly Dictionary<string, Action> sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static string pendingScene;
        static AsyncOperation pendingOperation;
        static int suspended;

        internal static string ActiveScene = "";

        // ---- set-up ----

        public static void RegisterScene(string name, Action build) { sceneBuilders[name] = build; }

        /// <summary>Clears every object, scene, timer and the stand-ins' static state.</summary>
        public static void Reset()
        {
            objects.Clear();
            toDestroy.Clear();
            sceneBuilders.Clear();
            pendingScene = null;
            pendingOperation = null;
            suspended = 0;
            enabledNotified.Clear();
            ActiveScene = "";
            Time.Reset();
            Resetting?.Invoke();
        }

        /// <summary>Defers Awake/OnEnable until the returned scope ends, as a scene file is read whole before its scripts wake.</summary>
        public static IDisposable Suspend()
        {
            suspended++;
            return new Scope();
        }

        sealed class Scope : IDisposable
        {
            bool disposed;
            public void Dispose()
            {
                if (disposed) return;
                disposed = true;
                if (--suspended == 0) foreach (var go in objects.ToArray()) if (go.transform.parent == null) Sync(go);
            }
        }

        /// <summary>Makes a GameObject a prefab asset: outside the scene, never woken; Instantiate clones it into the scene.</summary>
        public static GameObject MakePrefab(GameObject go)
        {
            go.isPrefabAsset = true;
            go.inScene = false;
            go.transform.SetParentRaw(null);
            objects.Remove(go);
            foreach (Transform child in go.transform) RemoveTree(child.gameObject);
            return go;
        }

        static void RemoveTree(GameObject go)
        {
            objects.Remove(go);
            foreach (Transform child in go.transform) RemoveTree(child.gameObject);
        }

        // ---- frames ----

        /// <summary>Runs one frame on the main thread's task scheduler, so that task continuations a script
        /// schedules come back to the frame loop, as Unity's main-thread context does; the frame also has
        /// that context as its SynchronizationContext (TaskScheduler.FromCurrentSynchronizationContext).</summary>
        public static void RunFrame()
        {
            var frame = new Task(Frame);
            var outside = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(MainThreadContext.Instance);
            try { frame.RunSynchronously(MainThread.Instance); }
            finally { SynchronizationContext.SetSynchronizationContext(outside); }
            if (frame.IsFaulted) ExceptionDispatchInfo.Capture(frame.Exception.InnerException).Throw();
        }

        static void Frame()
        {
            // Game time grows by the fixed FrameStep each frame. Unity uses the real time that has
            // passed instead.
            Time.Advance(FrameStep);
            MainThread.Instance.RunQueued();
            if (pendingScene != null) LoadNow();

            foreach (var b in Behaviours())
                if (!b.started && b.isActiveAndEnabled)
                {
                    b.started = true;
                    if (Call(b, "Start") is System.Collections.IEnumerator routine) b.StartCoroutine(routine);
                }
            // FixedUpdate runs exactly once per frame, just before Update. Unity runs it on its
            // own fixed timestep, so it can run zero, one or several times in a frame.
            foreach (var b in Behaviours()) if (b.started && b.isActiveAndEnabled) Call(b, "FixedUpdate");
            foreach (var b in Behaviours()) if (b.started && b.isActiveAndEnabled) Call(b, "Update");
            StepCoroutines(false);
            foreach (var b in Behaviours()) if (b.started && b.isActiveAndEnabled) Call(b, "LateUpdate");
            StepCoroutines(true);

            foreach (var item in toDestroy.ToArray())
                if (item.at <= Time.time)
                {
                    toDestroy.Remove(item);
                    DestroyNow(item.obj);
                }
        }

        sealed class MainThread : TaskScheduler
        {
            public static readonly MainThread Instance = new MainThread();
            readonly Queue<Task> queue = new Queue<Task>();

            protected override void QueueTask(Task task) { lock (queue) queue.Enqueue(task); }
            protected override bool TryExecuteTaskInline(Task task, bool taskWasPreviouslyQueued) { return !taskWasPreviouslyQueued && TryExecuteTask(task); }
            protected override IEnumerable<Task> GetScheduledTasks() { lock (queue) return queue.ToArray(); }

            public void RunQueued()
            {
                Task[] due;
                lock (queue) { due = queue.ToArray(); queue.Clear(); }
                foreach (var task in due) TryExecuteTask(task);
            }
        }

        /// <summary>Posts to the main thread's queue, run at the start of the next frame.</summary>
        sealed class MainThreadContext : SynchronizationContext
        {
            public static readonly MainThreadContext Instance = new MainThreadContext();

            public override void Post(SendOrPostCallback d, object state) { new Task(() => d(state)).Start(MainThread.Instance); }
        }

        public static void RunFrames(int count) { for (int i = 0; i < count; i++) RunFrame(); }

        public static void RunFor(float seconds)
        {
            float end = Time.unscaledTime + seconds - FrameStep / 2;
            do RunFrame(); while (Time.unscaledTime < end);
        }

        /// <summary>Runs frames until the condition holds or the seconds pass; returns whether it holds.</summary>
        public static bool RunUntil(Func<bool> condition, float maxSeconds = 30f)
        {
            float end = Time.unscaledTime + maxSeconds;
            while (!condition())
            {
                if (Time.unscaledTime >= end) return false;
                RunFrame();
            }
            return true;
        }

        static void StepCoroutines(bool endOfFrame)
        {
            foreach (var b in Behaviours())
                foreach (var co in b.coroutines.ToArray())
                    if (co.Ready(endOfFrame)) co.Step();
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (var go in objects.ToArray())
                if (go.activeInHierarchy) list.AddRange(go.components.OfType<MonoBehaviour>());
            return list;
        }

        static object Call(Component c, string method)
        {
            var type = c.GetType();
            if (!methods.TryGetValue((type, method), out var m))
            {
                for (var t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                methods[(type, method)] = m;
            }
            if (m == null) return null;
            try { return m.Invoke(c, null); }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
                if (ThrowScriptExceptions) throw new Exception(type.Name + "." + method + " failed: " + e.InnerException.Message, e.InnerException);
                return null;
            }
        }

        /// <summary>When set (tests), an exception in a script is thrown out of the frame instead of only logged as Unity does.</summary>
        public static bool ThrowScriptExceptions;

        // ---- life cycle ----

        internal static void AddToScene(GameObject go)
        {
            go.inScene = true;
            if (!objects.Contains(go)) objects.Add(go);
            foreach (Transform child in go.transform) AddToScene(child.gameObject);
            if (suspended == 0 && go.transform.parent == null) Sync(go);
        }

        internal static void ComponentAdded(Component c) { if (suspended == 0 && c is MonoBehaviour) Sync(c.gameObject); }
        internal static void EnabledChanged(Behaviour b) { if (suspended == 0 && b.gameObject != null) Sync(b.gameObject); }
        internal static void ActivationChanged(GameObject go, bool wasActive) { if (suspended == 0 && wasActive != go.activeInHierarchy) Sync(go); }

        static readonly HashSet<MonoBehaviour> enabledNotified = new HashSet<MonoBehaviour>();

        /// <summary>Brings the behaviours of a subtree in line with its activation: Awake once, OnEnable/OnDisable on change.</summary>
        static void Sync(GameObject go)
        {
            if (go.destroyed || go.isPrefabAsset) return;
            bool active = go.activeInHierarchy;
            foreach (var b in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (b.destroyed) continue;
                if (active && !b.awoken)
                {
                    b.awoken = true;
                    Call(b, "Awake");
                }
                bool on = b.isActiveAndEnabled;
                if (on && !enabledNotified.Contains(b)) { enabledNotified.Add(b); Call(b, "OnEnable"); }
                else if (!on && enabledNotified.Contains(b))
                {
                    enabledNotified.Remove(b);
                    if (!go.activeInHierarchy) b.StopAllCoroutines();
                    Call(b, "OnDisable");
                }
            }
            foreach (Transform child in go.transform) Sync(child.gameObject);
        }

        // ---- destroy ----

        internal static void ScheduleDestroy(Object obj, float at) { toDestroy.Add((obj, at)); }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
                go.transform.SetParentRaw(null);
                objects.Remove(go);
                go.destroyed = true;
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour b)
            {
                b.StopAllCoroutines();
                if (enabledNotified.Remove(b)) Call(b, "OnDisable");
                if (b.awoken) Call(b, "OnDestroy");
            }
            c.destroyed = true;
        }

        // ---- scenes and queries ----

        internal static IEnumerable<GameObject> SceneObjects() { return objects.ToArray(); }

        internal static IEnumerable<Object> FindActive(Type type)
        {
            foreach (var go in objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                if (type.IsInstanceOfType(go)) yield return go;
                foreach (var c in go.components) if (type.IsInstanceOfType(c)) yield return c;
            }
        }

        internal static AsyncOperation RequestScene(string name)
        {
            pendingScene = name;
            return pendingOperation = new AsyncOperation();
        }

        static void LoadNow()
        {
            string name = pendingScene;
            var operation = pendingOperation;
            pendingScene = null;
            foreach (var go in objects.ToArray())
                if (go.transform.parent == null && !go.keptOnLoad) DestroyNow(go);
            ActiveScene = name;
            Debug.Log("Scene '" + name + "' loads");
            // An unregistered name only logs here after the old scene's objects are destroyed and
            // ActiveScene is set. Unity reports an unknown scene at the load call and keeps the
            // current scene.
            if (!sceneBuilders.TryGetValue(name, out var build)) Debug.LogError("Scene '" + name + "' is not registered");
            else using (Suspend()) build();
            operation.isDone = true;
        }
    }
}
