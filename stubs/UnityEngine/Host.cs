// Stand-in for the Unity engine's player loop and scene management: what the example program
// (the host) calls to load levels, run frames, quit, pause, deliver triggers and set input.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Host
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        static readonly Dictionary<int, Action> levels = new Dictionary<int, Action>();
        static readonly Dictionary<string, MethodInfo[]> methods = new Dictionary<string, MethodInfo[]>();
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static bool loading;
        static int pendingLevel = -1;

        /// <summary>Every line logged through Debug, in order.</summary>
        public static readonly List<string> log = new List<string>();
        /// <summary>The controls drawn by the last OnGUI pass, as "Kind: text".</summary>
        public static List<string> gui = new List<string>();
        internal static List<string> guiDrawing = new List<string>();
        internal static readonly List<string> clicks = new List<string>();
        internal static string typed;
        public static string prefsPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PlayerPrefs.txt");
        public static string resourcesPath = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources");

        internal static float RealTime { get { return (float)clock.Elapsed.TotalSeconds; } }

        public static IEnumerable<GameObject> All { get { return objects.ToList(); } }
        public static GameObject Find(string name) { return objects.FirstOrDefault(g => g.name == name); }
        internal static IEnumerable<GameObject> Active() { return objects.Where(g => g.activeInHierarchy).ToList(); }

        public static void RegisterLevel(int index, Action build) { levels[index] = build; }
        public static void LoadLevel(int index) { pendingLevel = index; }

        static void DoLoadLevel(int index)
        {
            pendingLevel = -1;
            foreach (var g in objects.Where(g => g.transform.parent == null && !g.keep).ToList()) DestroyObject(g);
            Application.loadedLevel = index;
            loading = true;
            try { levels[index](); }
            finally { loading = false; }
            foreach (var g in objects.ToList())
                foreach (var c in g.components.ToList()) Wake(c);
        }

        /// <summary>Runs one frame of the player loop: 1/60 s of game time times Time.timeScale.</summary>
        public static void Frame()
        {
            if (pendingLevel >= 0) DoLoadLevel(pendingLevel);
            Time.frameCount++;
            // Frame time here is a fixed 1/60 s scaled by timeScale, whatever time really passed.
            // In Unity, deltaTime is the measured time of the frame, scaled by timeScale.
            Time.deltaTime = Time.timeScale / 60f;
            Time.time += Time.deltaTime;
            var scripts = Behaviours().OfType<MonoBehaviour>().ToList();
            foreach (var s in scripts.Where(s => !s.started && Live(s)))
            {
                s.started = true;
                Call(s, "Start", null);
            }
            if (Time.deltaTime > 0)
            {
                // FixedUpdate and the rigidbody step run exactly once per frame here, using the
                // frame's deltaTime. Unity runs them on a fixed timestep instead, so one frame can
                // hold zero, one or several fixed steps.
                Each(scripts, "FixedUpdate");
                foreach (var b in Active().Select(g => g.rigidbody).Where(b => b != null)) b.Step(Time.deltaTime);
            }
            Each(scripts, "Update");
            foreach (var r in routines.ToList())
                if (!r.done && r.Ready())
                {
                    r.Step();
                    if (r.done) routines.Remove(r);
                }
            foreach (var a in Behaviours().OfType<Animation>()) a.Tick(Time.deltaTime);
            foreach (var a in Behaviours().OfType<AudioSource>()) a.Tick(1 / 60f);
            Each(scripts, "LateUpdate");
            var renderers = Active().SelectMany(g => g.components.OfType<Renderer>()).Where(r => r.enabled).ToList();
            foreach (var cam in Behaviours().OfType<Camera>().ToList())
            {
                Camera.current = cam;
                // Every enabled renderer gets OnWillRenderObject once for each enabled camera,
                // visible or not. Unity sends it only to renderers that the camera actually sees.
                foreach (var r in renderers) Send(r.gameObject, "OnWillRenderObject", null);
            }
            Camera.current = null;
            guiDrawing = new List<string>();
            // OnGUI runs once per frame here. Unity calls it several times per frame, at least
            // once for each GUI event such as layout and repaint.
            Each(Behaviours().OfType<MonoBehaviour>().ToList(), "OnGUI");
            gui = guiDrawing;
            clicks.Clear();
            typed = null;
        }

        /// <summary>Runs frames at 60 a second of real time for the given seconds.</summary>
        public static void Run(float seconds)
        {
            var start = RealTime;
            for (int n = 1; n <= Math.Max(1, (int)Math.Round(seconds * 60)); n++)
            {
                Frame();
                var wait = start + n / 60f - RealTime;
                if (wait > 0) Thread.Sleep((int)(wait * 1000));
            }
        }

        public static void Quit()
        {
            foreach (var g in Active()) Send(g, "OnApplicationQuit", null);
            PlayerPrefs.Save();
        }

        public static void Pause(bool paused)
        {
            foreach (var g in Active()) Send(g, "OnApplicationPause", paused);
        }

        /// <summary>
        /// Only the target object gets the message, and no Rigidbody is needed. Unity sends trigger
        /// messages to the scripts of both objects involved.
        /// </summary>
        public static void TriggerEnter(GameObject target, GameObject other) { Send(target, "OnTriggerEnter", other.collider); }
        public static void TriggerExit(GameObject target, GameObject other) { Send(target, "OnTriggerExit", other.collider); }

        public static void SetButton(string name, bool down) { Input.Set(name, down); }
        public static void SetAxis(string name, float value) { Input.axes[name] = value; }
        public static void SetAcceleration(Vector3 value) { Input.acceleration = value; }
        public static void Click(string text) { clicks.Add(text); }
        public static void Type(string text) { typed = text; }

        static IEnumerable<Behaviour> Behaviours()
        {
            return Active().SelectMany(g => g.components.OfType<Behaviour>()).Where(b => b.enabled).ToList();
        }

        static bool Live(Behaviour b) { return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy; }

        static void Each(List<MonoBehaviour> scripts, string method)
        {
            foreach (var s in scripts)
                if (Live(s) && s.started) Call(s, method, null);
        }

        /// <summary>Brings a component's Awake, OnEnable and OnDisable up to date with its state.</summary>
        internal static void Wake(Component c)
        {
            if (loading || c.destroyed) return;
            if (!c.awoken && c.gameObject.activeInHierarchy)
            {
                c.awoken = true;
                Call(c, "Awake", null);
            }
            var b = c as Behaviour;
            if (b == null) return;
            bool on = c.awoken && b.enabled && c.gameObject.activeInHierarchy && !c.destroyed;
            if (on == b.enableSent) return;
            b.enableSent = on;
            Call(c, on ? "OnEnable" : "OnDisable", null);
        }

        internal static void DestroyObject(GameObject g)
        {
            if (g.destroyed) return;
            foreach (var t in g.transform.Descendants().ToList())
            {
                foreach (var c in t.gameObject.components.ToList()) DestroyComponent(c, false);
                t.gameObject.destroyed = true;
                objects.Remove(t.gameObject);
            }
            if (g.transform.parent != null) g.transform.parent.children.Remove(g.transform);
        }

        internal static void DestroyComponent(Component c, bool detach)
        {
            routines.RemoveAll(r => r.owner == c);
            var b = c as Behaviour;
            if (b != null && b.enableSent) { b.enableSent = false; Call(c, "OnDisable", null); }
            if (c.awoken) Call(c, "OnDestroy", null);
            c.destroyed = true;
            if (detach) c.gameObject.components.Remove(c);
        }

        internal static GameObject Clone(GameObject src, Transform parent, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name) { tag = src.tag, layer = src.layer, activeFlag = src.activeFlag };
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.parent = parent;
            go.transform.localPosition = src.transform.localPosition;
            go.transform.localRotation = src.transform.localRotation;
            go.transform.localScale = src.transform.localScale;
            foreach (var c in src.components.Where(c => !(c is Transform)))
            {
                var copy = c.CloneRaw();
                copy.gameObject = go;
                copy.awoken = copy.enableSent = copy.started = false;
                go.components.Add(copy);
                map[c] = copy;
            }
            foreach (var child in src.transform.children) Clone(child.gameObject, go.transform, map);
            return go;
        }

        internal static IEnumerable<FieldInfo> Fields(Type t)
        {
            for (; t != typeof(Component); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return f;
        }

        internal static MethodInfo Find(Type type, string name, bool withArgument)
        {
            MethodInfo[] found;
            var key = type.FullName + "." + name;
            if (!methods.TryGetValue(key, out found))
            {
                var list = new List<MethodInfo>();
                for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(Component); t = t.BaseType)
                    list.AddRange(t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(m => m.Name == name && m.GetParameters().Length <= 1 && !list.Any(o => o.GetBaseDefinition() == m.GetBaseDefinition())));
                methods[key] = found = list.ToArray();
            }
            return found.FirstOrDefault(m => m.GetParameters().Length == (withArgument ? 1 : 0)) ?? found.FirstOrDefault();
        }

        static bool Call(Component c, string name, object value)
        {
            var mb = c as MonoBehaviour;
            if (mb == null) return false;
            var m = Find(c.GetType(), name, value != null);
            if (m == null) return false;
            var ps = m.GetParameters();
            try
            {
                var result = m.Invoke(c, ps.Length == 0 ? null : new[] { value ?? (ps[0].ParameterType.IsValueType ? Activator.CreateInstance(ps[0].ParameterType) : null) });
                if (result is IEnumerator) mb.StartCoroutine((IEnumerator)result);
            }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
            return true;
        }

        internal static bool Send(GameObject g, string name, object value)
        {
            if (!g.activeInHierarchy) return false;
            bool found = false;
            foreach (var c in g.components.ToList()) found |= !c.destroyed && Call(c, name, value);
            return found;
        }

        internal static void Check(bool found, string name, SendMessageOptions options)
        {
            if (!found && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + name + " has no receiver!");
        }
    }
}
