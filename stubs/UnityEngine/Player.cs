// Stand-in for the Unity player: keeps the scene's objects and runs the frame loop on a simulated
// clock (fixed 1/60 s frames). Per frame: pending Starts, FixedUpdate with the physics step every
// 0.02 s of scaled time, OnMouseDown, Update, coroutines, Invoke, LateUpdate, tweens, OnGUI (once; GUI
// draws nothing), end-of-frame coroutines, destroys, then a pending scene load.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Player
    {
        /// <summary>
        /// Every frame advances the clock by this fixed amount, whereas Unity's deltaTime follows
        /// how long each real frame took.
        /// </summary>
        public const float FrameTime = 1f / 60f;
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<(Object obj, float time)> toDestroy = new List<(Object, float)>();
        static readonly List<InvokeEntry> invokes = new List<InvokeEntry>();
        static float fixedAccumulator;
        internal static string pendingScene;
        /// <summary>Folder of the `*.scene` files; set by the host.</summary>
        public static string ScenesDir = "Scenes";
        /// <summary>Everything written with Debug.Log and the stand-ins' reports, in order.</summary>
        public static readonly List<string> Log = new List<string>();
        /// <summary>Exceptions the scripts threw (logged and survived, as in Unity).</summary>
        public static readonly List<Exception> Errors = new List<Exception>();
        /// <summary>Runs once a frame after LateUpdate (tweens).</summary>
        public static event Action Tick;
        /// <summary>Runs each fixed step after FixedUpdate (physics).</summary>
        public static event Action FixedTick;
        /// <summary>Runs when everything is cleared for a new start (stand-ins drop their statics).</summary>
        public static event Action Cleared;
        public static bool QuitRequested;
        /// <summary>How many scenes have loaded (a scene loaded again counts too).</summary>
        public static int SceneLoads { get; private set; }

        internal class InvokeEntry { public MonoBehaviour target; public string method; public float time, repeat; }

        internal static void Add(GameObject go) => objects.Add(go);
        internal static IEnumerable<GameObject> Objects() => objects.Where(g => !g.destroyed).ToArray();
        internal static IEnumerable<GameObject> Roots() => Objects().Where(g => g.transform.parent == null);
        internal static int RootIndex(GameObject go) => Roots().ToList().IndexOf(go);
        internal static IEnumerable<Object> Find(Type type, bool includeInactive)
        {
            foreach (var g in Objects())
                if (includeInactive || g.activeInHierarchy)
                {
                    if (type.IsInstanceOfType(g)) yield return g;
                    foreach (var c in g.components.ToArray()) if (type.IsInstanceOfType(c)) yield return c;
                }
        }

        /// <summary>Empties the world: every object, the clock, the queues (a fresh start).</summary>
        public static void Reset()
        {
            objects.Clear(); toDestroy.Clear(); invokes.Clear(); Coroutines.All.Clear();
            Log.Clear(); Errors.Clear();
            pendingScene = null; fixedAccumulator = 0; QuitRequested = false; SceneLoads = 0;
            Time.Reset();
            Input.Reset();
            Resources.Clear();
            PlayerPrefs.Reload();
            SceneManager.activeSceneName = "";
            Cleared?.Invoke();
            Physics.Init();
        }

        /// <summary>Loads the first scene now, as the player does at launch.</summary>
        public static void Start(string scene)
        {
            pendingScene = scene;
            LoadPendingScene();
        }

        public static void RunSeconds(float seconds)
        {
            int frames = Math.Max(1, (int)Math.Round(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        public static void Frame()
        {
            Time.BeginFrame(FrameTime);
            CallStarts();
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.FixedStep();
                Time.inFixed = true;
                foreach (var mb in Running()) Messages.Send(mb, "FixedUpdate", null, false);
                FixedTick?.Invoke();
                Time.inFixed = false;
                CallStarts();
            }
            CallStarts();
            // A press over a collider (the first the main camera's ray hits) sends it OnMouseDown, before Update.
            if (Input.GetMouseButtonDown(0) && Camera.main != null && Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out var pressed))
                foreach (var mb in pressed.collider.gameObject.GetComponents<MonoBehaviour>()) Messages.Send(mb, "OnMouseDown", null, true);
            foreach (var mb in Running()) Messages.Send(mb, "Update", null, false);
            Coroutines.Resume(false);
            RunInvokes();
            foreach (var mb in Running()) Messages.Send(mb, "LateUpdate", null, false);
            Tick?.Invoke();
            // Unity may call OnGUI several times a frame, once per GUI event such as layout and
            // repaint, but here each running script gets it exactly once.
            foreach (var mb in Running()) Messages.Send(mb, "OnGUI", null, false);
            Coroutines.Resume(true);
            DestroyDue();
            LoadPendingScene();
            Input.EndFrame();
        }

        static IEnumerable<MonoBehaviour> Running()
        {
            var list = new List<MonoBehaviour>();
            foreach (var g in objects.ToArray())
                if (!g.destroyed && g.activeInHierarchy)
                    foreach (var c in g.components.ToArray())
                        if (c is MonoBehaviour mb && mb.enabledValue && mb.started && !mb.destroyed) list.Add(mb);
            return list.Where(mb => mb && mb.enabledValue && mb.gameObject.activeInHierarchy);
        }

        static void CallStarts()
        {
            while (true)
            {
                var pending = new List<MonoBehaviour>();
                foreach (var g in objects.ToArray())
                    if (!g.destroyed && g.activeInHierarchy)
                        foreach (var c in g.components.ToArray())
                            if (c is MonoBehaviour mb && mb.awoken && mb.enabledValue && !mb.started && !mb.destroyed) pending.Add(mb);
                if (pending.Count == 0) return;
                foreach (var mb in pending)
                    if (mb && !mb.started && mb.enabledValue && mb.gameObject.activeInHierarchy)
                    {
                        mb.started = true;
                        Messages.Send(mb, "Start", null, true);
                    }
            }
        }

        /// <summary>Awake and OnEnable for a new component of an active object.</summary>
        internal static void Awaken(Component c)
        {
            if (c.gameObject.isAsset || !c.gameObject.activeInHierarchy || !(c is MonoBehaviour mb)) return;
            if (!mb.awoken) { mb.awoken = true; Messages.Send(mb, "Awake", null, false); }
            if (mb.enabledValue && !mb.onEnableCalled && mb) { mb.onEnableCalled = true; Messages.Send(mb, "OnEnable", null, false); }
        }

        internal static void ActivationChanged(GameObject go, bool nowActive)
        {
            if (go.isAsset) return;
            void Walk(GameObject g)
            {
                if (!g.activeSelfValue || g.destroyed) return;
                foreach (var c in g.components.ToArray())
                {
                    if (!(c is MonoBehaviour mb) || mb.destroyed) continue;
                    if (nowActive) Awaken(mb);
                    else
                    {
                        if (mb.onEnableCalled) { mb.onEnableCalled = false; Messages.Send(mb, "OnDisable", null, false); }
                        Coroutines.StopAll(mb);
                    }
                }
                foreach (Transform t in g.transform.children.ToArray()) Walk(t.gameObject);
            }
            if (go.activeSelfValue == nowActive || !nowActive) Walk(go);
        }

        internal static void EnabledChanged(MonoBehaviour mb)
        {
            if (mb.gameObject.isAsset || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabledValue) Awaken(mb);
            else if (mb.onEnableCalled) { mb.onEnableCalled = false; Messages.Send(mb, "OnDisable", null, false); }
        }

        internal static void Destroy(Object obj, float t) => toDestroy.Add((obj, Time.time + t));

        static void DestroyDue()
        {
            var due = toDestroy.Where(d => d.time <= Time.time + 1e-6f).ToList();
            foreach (var d in due) toDestroy.Remove(d);
            foreach (var d in due) DestroyNow(d.obj);
        }

        internal static void DestroyNow(Object obj)
        {
            if (!obj) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToArray()) DestroyComponent(c);
                go.transform.parent?.children.Remove(go.transform);
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c && !(c is Transform))
            {
                DestroyComponent(c);
                c.gameObject.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.onEnableCalled) { mb.onEnableCalled = false; Messages.Send(mb, "OnDisable", null, false); }
                Coroutines.StopAll(mb);
                invokes.RemoveAll(i => i.target == mb);
                if (mb.awoken) Messages.Send(mb, "OnDestroy", null, false);
            }
            c.destroyed = true;
        }

        static void LoadPendingScene()
        {
            while (pendingScene != null)
            {
                string name = pendingScene;
                pendingScene = null;
                foreach (var root in Roots().ToArray()) if (!root.keepOnLoad) DestroyNow(root);
                toDestroy.RemoveAll(d => !d.obj);
                SceneManager.activeSceneName = name;
                SceneLoads++;
                Time.timeSinceLevelLoadStart = Time.time;
                SceneFile.LoadScene(System.IO.Path.Combine(ScenesDir, name + ".scene"));
            }
        }

        internal static void Invoke(MonoBehaviour mb, string method, float time, float repeat) =>
            invokes.Add(new InvokeEntry { target = mb, method = method, time = Time.time + time, repeat = repeat });
        internal static void CancelInvoke(MonoBehaviour mb, string method) => invokes.RemoveAll(i => i.target == mb && (method == null || i.method == method));
        internal static bool IsInvoking(MonoBehaviour mb, string method) => invokes.Any(i => i.target == mb && (method == null || i.method == method));

        static void RunInvokes()
        {
            foreach (var i in invokes.ToArray())
            {
                if (!i.target) { invokes.Remove(i); continue; }
                if (i.time > Time.time + 1e-6f || !invokes.Contains(i)) continue;
                if (i.repeat > 0) i.time += i.repeat; else invokes.Remove(i);
                Messages.Send(i.target, i.method, null, true);
            }
        }

        internal static void Report(Exception e)
        {
            if (e is TargetInvocationException t && t.InnerException != null) e = t.InnerException;
            Errors.Add(e);
            Debug.LogException(e);
        }
    }

    /// <summary>Calls a script's message (Awake, Update, OnCollisionEnter, a SendMessage name...) by name.</summary>
    internal static class Messages
    {
        static readonly Dictionary<(Type, string), MethodInfo[]> cache = new Dictionary<(Type, string), MethodInfo[]>();

        static MethodInfo[] Lookup(Type type, string name)
        {
            if (cache.TryGetValue((type, name), out var m)) return m;
            var list = new List<MethodInfo>();
            for (var t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length <= 1 && !list.Any(o => o.GetBaseDefinition() == mi.GetBaseDefinition() && o.GetParameters().Length == mi.GetParameters().Length))
                        list.Add(mi);
            return cache[(type, name)] = list.ToArray();
        }

        public static bool Has(MonoBehaviour mb, string name) => Lookup(mb.GetType(), name).Length > 0;

        /// <summary>True when the script has the method; a returned IEnumerator runs as a coroutine when asked.</summary>
        public static bool Send(MonoBehaviour mb, string name, object arg, bool startCoroutine)
        {
            var methods = Lookup(mb.GetType(), name);
            if (methods.Length == 0) return false;
            var m = methods.FirstOrDefault(x => x.GetParameters().Length == (arg == null ? 0 : 1)) ?? methods[0];
            object result;
            try
            {
                var ps = m.GetParameters();
                object[] args = ps.Length == 0 ? null : new[] { arg ?? (ps[0].HasDefaultValue ? ps[0].DefaultValue : null) };
                result = m.Invoke(mb, args);
            }
            catch (Exception e) { Player.Report(e); return true; }
            if (startCoroutine && result is IEnumerator routine) mb.StartCoroutine(routine);
            return true;
        }

        public static object Call(MonoBehaviour mb, string name, object arg)
        {
            var m = Lookup(mb.GetType(), name).FirstOrDefault();
            return m?.Invoke(mb, m.GetParameters().Length == 0 ? null : new[] { arg });
        }
    }
}
