// Stand-in for the Unity engine: the player loop, run by the host (example, tests) through this host API.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public static string ResourcesPath = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static string PrefsPath = Environment.GetEnvironmentVariable("UNITY_PREFS") ?? Path.Combine("save", "prefs.json");
        /// <summary>Which keys are down this frame (Input.GetKeyDown asks it); null = none.</summary>
        public static Func<KeyCode, bool> KeyDown;
        /// <summary>Live scene objects (not prefab assets), children included.</summary>
        public static List<GameObject> Objects { get; } = new List<GameObject>();

        internal static readonly List<Behaviour> behaviours = new List<Behaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(Object obj, float at)> timedDestroys = new List<(Object, float)>();
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static readonly Queue<SceneLoad> loads = new Queue<SceneLoad>();
        internal static Scene activeScene;
        internal static int frame;
        internal static bool deferring;

        #region Scenes
        public static void RegisterScene(int buildIndex, string name, Action build) => scenes[buildIndex] = (name, build);
        internal static string SceneName(int buildIndex) => scenes.TryGetValue(buildIndex, out var s) ? s.name : null;
        internal static int SceneIndex(string name) => scenes.Where(s => s.Value.name == name).Select(s => s.Key).DefaultIfEmpty(-1).First();

        /// <summary>Destroys every object not kept by DontDestroyOnLoad, builds the scene, then wakes its objects.</summary>
        public static void LoadScene(int buildIndex)
        {
            if (!scenes.TryGetValue(buildIndex, out var s)) throw new ArgumentException($"Scene {buildIndex} is not registered");
            foreach (var go in Objects.ToArray())
                if (go.transform.parentT == null && !go.keepOnLoad && !go.destroyed) DestroyNow(go);
            activeScene = new Scene { handle = buildIndex + 1 };
            deferring = true;
            try { s.build?.Invoke(); }
            finally { deferring = false; }
            foreach (var go in Objects.ToArray())
                if (go.transform.parentT == null) go.Refresh();
            SceneManager.RaiseLoaded(activeScene);
        }

        internal static AsyncOperation QueueLoad(int buildIndex)
        {
            if (!scenes.ContainsKey(buildIndex)) throw new ArgumentException($"Scene {buildIndex} is not registered");
            var op = new SceneLoad(buildIndex);
            loads.Enqueue(op);
            return op;
        }

        sealed class SceneLoad : AsyncOperation
        {
            internal readonly int index;
            internal SceneLoad(int index) => this.index = index;
            internal void Set(float p, bool done)
            {
                progress = p;
                isDone = done;
            }
        }
        #endregion

        #region Frames
        /// <summary>
        /// Time advances by exactly the deltaTime passed in, not by measured wall-clock time, and a
        /// frame sends only Start, Update and LateUpdate, where Unity's player loop also runs
        /// FixedUpdate and the physics and rendering steps.
        /// </summary>
        public static void Frame(float deltaTime = 1f / 30f)
        {
            frame++;
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.time += Time.deltaTime;
            foreach (var b in behaviours.ToArray())
                if (b.live && !b.started && !QueuedForDestroy(b))
                {
                    b.started = true;
                    Send(b, "Start");
                }
            foreach (var b in behaviours.ToArray())
                if (b.live && b.started) Send(b, "Update");
            foreach (var c in coroutines.ToArray())
                if (!c.done && c.Ready()) c.Advance();
            coroutines.RemoveAll(c => c.done);
            foreach (var b in behaviours.ToArray())
                if (b.live && b.started) Send(b, "LateUpdate");
            foreach (var t in timedDestroys.Where(t => t.at <= Time.time).ToArray())
            {
                timedDestroys.Remove(t);
                destroyQueue.Add(t.obj);
            }
            while (destroyQueue.Count > 0)
            {
                var batch = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in batch)
                    if (!o.destroyed) DestroyNow(o);
            }
            // Here an async load reports progress 0.9 after a single frame, then loads on a later
            // frame once allowSceneActivation is true, whereas Unity's progress climbs over
            // however many frames the real load takes.
            if (loads.Count > 0)
            {
                var op = loads.Peek();
                if (op.progress < 0.9f) op.Set(0.9f, false);
                else if (op.allowSceneActivation)
                {
                    loads.Dequeue();
                    LoadScene(op.index);
                    op.Set(1f, true);
                }
            }
        }

        /// <summary>Runs frames until done() is true (true) or maxFrames have run (false).</summary>
        public static bool RunUntil(Func<bool> done, int maxFrames = 3000, float deltaTime = 1f / 30f)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (done()) return true;
                Frame(deltaTime);
            }
            return done();
        }

        /// <summary>Destroys everything now (DontDestroyOnLoad too), clears coroutines and time; scenes stay registered.</summary>
        public static void Reset()
        {
            foreach (var go in Objects.ToArray())
                if (go.transform.parentT == null && !go.destroyed) DestroyNow(go);
            Objects.Clear();
            behaviours.Clear();
            coroutines.Clear();
            destroyQueue.Clear();
            timedDestroys.Clear();
            loads.Clear();
            Resources.ClearCache();
            SceneManager.ClearEvents();
            activeScene = default;
            frame = 0;
            Time.time = 0;
            Time.deltaTime = 0;
            Time.timeScale = 1;
        }

        /// <summary>Sends a message (e.g. OnApplicationFocus, true) to every live behaviour, as the player does on focus/pause/quit.</summary>
        public static void Broadcast(string message, params object[] args)
        {
            foreach (var b in behaviours.ToArray())
                if (b.live) Send(b, message, args);
        }
        #endregion

        #region Messages
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();

        internal static void Send(Behaviour b, string message, params object[] args)
        {
            var key = (b.GetType(), message);
            if (!messages.TryGetValue(key, out var m))
            {
                for (var t = b.GetType(); m == null && t != typeof(Behaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(x => x.Name == message && x.GetParameters().Length == args.Length);
                messages[key] = m;
            }
            if (m == null) return;
            try
            {
                if (m.Invoke(b, args) is System.Collections.IEnumerator e && b is MonoBehaviour mb && mb.gameObject.activeInHierarchy)
                    mb.StartCoroutine(e);
            }
            catch (TargetInvocationException ex)
            {
                Log(ex.InnerException);
            }
        }

        internal static void Log(Exception ex) => Console.Error.WriteLine(ex);

        internal static void StopCoroutines(Behaviour owner, Func<Coroutine, bool> match)
        {
            foreach (var c in coroutines)
                if (ReferenceEquals(c.owner, owner) && (match == null || match(c))) c.done = true;
        }
        #endregion

        #region Destroy
        internal static void QueueDestroy(Object obj, float delay)
        {
            if (delay > 0)
            {
                timedDestroys.Add((obj, Time.time + delay));
                return;
            }
            obj.destroyQueued = true;
            destroyQueue.Add(obj);
        }

        static bool QueuedForDestroy(Component c)
        {
            if (c.destroyQueued) return true;
            for (var t = c.transform; t != null; t = t.parentT)
                if (t.go.destroyQueued) return true;
            return false;
        }

        internal static void DestroyNow(Object obj)
        {
            switch (obj)
            {
                case GameObject go:
                    DestroyTree(go);
                    go.transform.parentT?.children.Remove(go.transform);
                    go.transform.parentT = null;
                    break;
                case Component c:
                    Kill(c);
                    c.go.components.Remove(c);
                    break;
                default:
                    obj.destroyed = true;
                    break;
            }
        }

        static void DestroyTree(GameObject go)
        {
            if (go.destroyed) return;
            foreach (var c in go.components.ToArray()) Kill(c);
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.go);
            go.destroyed = true;
            Objects.Remove(go);
        }

        static void Kill(Component c)
        {
            if (c.destroyed) return;
            if (c is Behaviour b)
            {
                if (b.live)
                {
                    b.live = false;
                    Send(b, "OnDisable");
                }
                if (b.awoken) Send(b, "OnDestroy");
                if (b is MonoBehaviour mb) StopCoroutines(mb, null);
                behaviours.Remove(b);
            }
            c.destroyed = true;
        }
        #endregion
    }
}
