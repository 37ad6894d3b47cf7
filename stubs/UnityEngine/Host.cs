// Stand-in for the Unity engine: the player loop that the host (runner or test) drives, the message
// calls, coroutines, destruction, prefabs, scenes (built by what the host registers) and quitting; and Time.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        /// <summary>
        /// Only the deltaTime passed to Step advances this value, unlike Unity, where it follows
        /// the real clock even when frames stall.
        /// </summary>
        public static float realtimeSinceStartup { get; internal set; }
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedTime { get; internal set; }
        public static float timeScale { get; set; } = 1f;
        public static int frameCount { get; internal set; }
    }

    public static class Host
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object obj, float at)> pendingDestroy = new List<(Object, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        internal static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static string pendingScene;
        static float fixedAccumulator;

        // Every exception that a message or coroutine threw; the engine logs it and goes on, as Unity does.
        public static readonly List<Exception> exceptions = new List<Exception>();
        public static string activeScene = "";
        public static event Action resetting;

        internal static IEnumerable<GameObject> AllObjects() { return objects.ToArray(); }

        internal static void Register(GameObject go, bool recursive)
        {
            objects.Add(go);
            if (recursive) foreach (Transform c in go.transform.children) Register(c.gameObject, true);
        }

        public static void Step(float deltaTime)
        {
            Time.frameCount++;
            Time.unscaledDeltaTime = deltaTime;
            Time.deltaTime = deltaTime * Time.timeScale;
            Time.unscaledTime += deltaTime;
            Time.realtimeSinceStartup += deltaTime;
            Time.time += Time.deltaTime;

            RunStarts();
            fixedAccumulator += Time.deltaTime;
            // Catch-up is not capped here, so a large deltaTime runs as many FixedUpdates as fit,
            // whereas Unity limits a frame's catch-up by Time.maximumDeltaTime.
            while (fixedAccumulator >= Time.fixedDeltaTime && Time.fixedDeltaTime > 0)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.fixedTime += Time.fixedDeltaTime;
                float dt = Time.deltaTime;
                Time.deltaTime = Time.fixedDeltaTime;
                foreach (Behaviour b in LiveBehaviours()) Invoke(b, "FixedUpdate");
                Physics.Simulate(Time.fixedDeltaTime);
                Time.deltaTime = dt;
            }
            foreach (Behaviour b in LiveBehaviours()) Invoke(b, "Update");
            TickCoroutines();
            foreach (Behaviour b in LiveBehaviours()) Invoke(b, "LateUpdate");
            EndOfFrame();
        }

        public static void Run(int frames, float deltaTime = 1f / 60f)
        {
            for (int i = 0; i < frames; i++) Step(deltaTime);
        }

        static List<Behaviour> LiveBehaviours()
        {
            List<Behaviour> list = new List<Behaviour>();
            foreach (GameObject go in objects)
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components)
                    if (c is Behaviour b && b.started && b.enabledValue && !b.destroyed) list.Add(b);
            }
            return list;
        }

        static void RunStarts()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.activeInHierarchy) continue;
                foreach (Component c in go.components.ToArray())
                {
                    if (!(c is Behaviour b) || b.started || !b.enabledValue || b.destroyed || !b.awoken) continue;
                    b.started = true;
                    object r = Invoke(b, "Start");
                    if (r is IEnumerator e && b is MonoBehaviour mb) StartCoroutine(mb, e);
                }
            }
        }

        static void EndOfFrame()
        {
            foreach (var (obj, at) in pendingDestroy.ToArray())
                if (at <= Time.time && !obj.destroyed) { pendingDestroy.Remove((obj, at)); DestroyNow(obj); }
            pendingDestroy.RemoveAll(p => p.obj.destroyed);
            if (pendingScene != null)
            {
                string s = pendingScene;
                pendingScene = null;
                // A name with no registered builder still destroys the current roots and becomes
                // activeScene here, whereas Unity logs an error and keeps the current scene
                // loaded.
                LoadScene();
                activeScene = s;
                if (scenes.TryGetValue(s, out Action build)) build();
            }
        }

        // ---- messages ----

        internal static object Invoke(object target, string name, object arg = null)
        {
            MethodInfo m = FindMethod(target.GetType(), name);
            if (m == null) return null;
            ParameterInfo[] ps = m.GetParameters();
            object[] args = ps.Length == 0 ? null : new[] { arg };
            if (ps.Length > 1) return null;
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Report(e.InnerException ?? e); return null; }
        }

        internal static void Report(Exception e)
        {
            exceptions.Add(e);
            Console.WriteLine("Exception: " + e);
        }

        static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo found)) return found;
            MethodInfo m = null;
            for (Type t = type; t != null && m == null && t != typeof(object); t = t.BaseType)
            {
                foreach (MethodInfo mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !mi.IsGenericMethod) { m = mi; if (mi.GetParameters().Length == 0) break; }
            }
            methods[(type, name)] = m;
            return m;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine c = new Coroutine { owner = owner, routine = routine };
            coroutines.Add(c);
            Advance(c);
            return c;
        }

        static void Advance(Coroutine c)
        {
            bool more;
            try { more = c.routine.MoveNext(); }
            catch (Exception e) { Report(e); more = false; }
            if (!more) { c.done = true; coroutines.Remove(c); return; }
            object y = c.routine.Current;
            c.waitingOn = y;
            if (y is WaitForSeconds w) c.waitUntil = Time.time + w.seconds;
            else if (y is IEnumerator e && !(y is CustomYieldInstruction)) c.waitingOn = StartCoroutine(c.owner, e);
        }

        static bool Ready(Coroutine c)
        {
            object y = c.waitingOn;
            if (y is WaitForSeconds) return Time.time >= c.waitUntil;
            if (y is CustomYieldInstruction cy) return !cy.keepWaiting;
            if (y is Coroutine inner) return inner.done;
            return true;
        }

        static void TickCoroutines()
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner.destroyed) { c.done = true; coroutines.Remove(c); continue; }
                if (!c.owner.gameObject.activeInHierarchy) { c.done = true; coroutines.Remove(c); continue; }
                if (Ready(c)) Advance(c);
            }
        }

        // ---- destruction ----

        internal static void ScheduleDestroy(Object obj, float delay)
        {
            pendingDestroy.Add((obj, Time.time + delay));
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                bool active = go.activeInHierarchy;
                foreach (Component c in go.components.ToArray()) DestroyComponent(c, active);
                if (go.transform.parentValue != null) go.transform.parentValue.children.Remove(go.transform);
                go.transform.parentValue = null;
                go.destroyed = true;
                objects.Remove(go);
                foreach (string key in new List<string>(prefabs.Keys)) if (prefabs[key] == (object)go) prefabs.Remove(key);
            }
            else if (obj is Transform t) DestroyNow(t.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c, c.gameObject.activeInHierarchy);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c is Behaviour b && b.awoken)
            {
                if (active && b.enabledValue) Invoke(b, "OnDisable");
                Invoke(b, "OnDestroy");
            }
            c.destroyed = true;
            foreach (Coroutine co in coroutines.ToArray()) if (co.owner == (object)c) { co.done = true; coroutines.Remove(co); }
        }

        // ---- scenes, prefabs, reset ----

        // Destroys every root that is not marked DontDestroyOnLoad: a scene change.
        public static void LoadScene()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && !go.isAsset && go.transform.parentValue == null && !go.persistent) DestroyNow(go);
        }

        internal static void QueueScene(string name) { pendingScene = name; }

        /// <summary>Stand-in only: what the host builds when the scene of that name is loaded.</summary>
        public static void RegisterScene(string name, Action build) { scenes[name] = build; }

        /// <summary>Stand-in only: the app is left; every live behaviour gets OnApplicationQuit.</summary>
        public static void Quit()
        {
            foreach (Behaviour b in LiveBehaviours()) Invoke(b, "OnApplicationQuit");
        }

        public static GameObject NewPrefab(string path)
        {
            GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1), false);
            go.isAsset = true;
            objects.Add(go);
            prefabs[path] = go;
            return go;
        }

        public static void Reset()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed && go.transform.parentValue == null) DestroyNow(go);
            objects.Clear();
            coroutines.Clear();
            pendingDestroy.Clear();
            prefabs.Clear();
            scenes.Clear();
            pendingScene = null;
            activeScene = "";
            exceptions.Clear();
            fixedAccumulator = 0;
            Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.time = Time.unscaledTime = Time.realtimeSinceStartup = Time.fixedTime = 0;
            Time.timeScale = 1f;
            Time.fixedDeltaTime = 0.02f;
            Time.frameCount = 0;
            Resources.ClearCache();
            PlayerPrefs.DeleteAll();
            resetting?.Invoke();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// This struct carries only the name, while Unity's Scene also reports path, build index and
    /// load state.
    /// </summary>
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        public static void LoadScene(string sceneName) { Host.QueueScene(sceneName); }
        public static Scene GetActiveScene() { return new Scene { name = Host.activeScene }; }
    }
}
