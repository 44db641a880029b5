// Stand-in for the Unity engine's player loop (messages, coroutines, destroys, scene loads): not Unity; the host's entry points for the game's scripts.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class UnityHost
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, double>> pendingDestroy = new List<KeyValuePair<Object, double>>();
        internal static readonly List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();
        static readonly Dictionary<int, KeyValuePair<string, Action>> scenes = new Dictionary<int, KeyValuePair<string, Action>>();
        static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();
        static int pendingScene = -1;
        static readonly List<AsyncOperation> pendingOps = new List<AsyncOperation>();
        static string resRoot, prefsFile;

        public static float FrameTime = 1f / 60f;
        public static readonly List<Exception> Exceptions = new List<Exception>();

        public static string ResourcesRoot
        {
            get { return resRoot ?? (resRoot = FindResources(Directory.GetCurrentDirectory()) ?? FindResources(AppContext.BaseDirectory)); }
            set { resRoot = value; Resources.cache.Clear(); }
        }

        public static string PrefsFile
        {
            get { return prefsFile; }
            set { prefsFile = value; PlayerPrefs.Unload(); }
        }

        static string FindResources(string dir)
        {
            for (DirectoryInfo d = new DirectoryInfo(dir); d != null; d = d.Parent)
            {
                string p = Path.Combine(d.FullName, "Assets", "Resources");
                if (Directory.Exists(p)) return p;
            }
            return null;
        }

        public static void Reset()
        {
            foreach (GameObject g in objects.ToArray()) if (g.transform.par is null) DestroyNow(g);
            objects.Clear();
            behaviours.Clear();
            routines.Clear();
            pendingDestroy.Clear();
            assets.Clear();
            scenes.Clear();
            pendingOps.Clear();
            pendingScene = -1;
            Exceptions.Clear();
            Time.ResetClock();
            Input.ResetState();
            PrefsFile = null;
            Resources.cache.Clear();
            SceneManager.active = new Scene();
            Application.quitRequested = false;
            Application.lastOpenedURL = null;
            Screen.width = 1280;
            Screen.height = 720;
            QualitySettings.SetQualityLevel(3);
        }

        public static void RegisterScene(int buildIndex, string name, Action build)
        {
            scenes[buildIndex] = new KeyValuePair<string, Action>(name, build);
        }

        public static void RegisterAsset(string path, Object asset)
        {
            assets.RemoveAll(a => a.Key == path);
            assets.Add(new KeyValuePair<string, Object>(path, asset));
            GameObject g = asset as GameObject;
            if (!(g is null) && !g.asset) g.Activation(() => g.asset = true);
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++) Frame();
        }

        public static void Frame()
        {
            Time.Advance(FrameTime);
            if (pendingScene >= 0) LoadPending();
            RunStarts();
            while (Time.timeScale > 0f && Time.ft + Time.fixedDeltaTime <= Time.t + 1e-6)
            {
                Time.ft += Time.fixedDeltaTime;
                Time.inFixed = true;
                Each("FixedUpdate");
                Resume(1);
                Time.inFixed = false;
            }
            RunStarts();
            Each("Update");
            Resume(2);
            Each("LateUpdate");
            // OnGUI runs once per frame here; Unity can call it several times per frame, once for
            // each GUI event such as layout and repaint.
            Each("OnGUI");
            foreach (KeyValuePair<Object, double> d in pendingDestroy.ToArray())
            {
                if (d.Value > Time.t + 1e-6) continue;
                pendingDestroy.RemoveAt(pendingDestroy.FindIndex(x => ReferenceEquals(x.Key, d.Key)));
                DestroyNow(d.Key);
            }
            if (pendingScene >= 0) LoadPending();
        }

        static void RunStarts()
        {
            foreach (MonoBehaviour b in behaviours.ToArray())
            {
                if (b.started || !b.awoken || !Live(b)) continue;
                b.started = true;
                Call(b, "Start");
            }
        }

        static bool Live(MonoBehaviour b) { return !b.destroyed && b.enabled && b.go.activeInHierarchy; }

        static void Each(string msg)
        {
            foreach (MonoBehaviour b in behaviours.ToArray()) if (b.started && Live(b)) Call(b, msg);
        }

        static void Resume(int phase)
        {
            foreach (Coroutine c in routines.ToArray())
                if (c.Ready(phase))
                {
                    c.wait = null;
                    c.Step();
                }
        }

        internal static void Wake(MonoBehaviour b)
        {
            if (!b.awoken)
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            if (b.enabled && !b.destroyed && b.go.activeInHierarchy) Enable(b);
        }

        internal static void Enable(MonoBehaviour b)
        {
            if (b.onEnabled) return;
            b.onEnabled = true;
            Call(b, "OnEnable");
        }

        internal static void Disable(MonoBehaviour b)
        {
            if (!b.onEnabled) return;
            b.onEnabled = false;
            Call(b, "OnDisable");
        }

        internal static void Activate(GameObject g)
        {
            foreach (Component c in g.comps.ToArray())
                if (c is MonoBehaviour b && !b.destroyed && g.activeInHierarchy) Wake(b);
        }

        internal static void Deactivate(GameObject g)
        {
            foreach (Component c in g.comps.ToArray())
                if (c is MonoBehaviour b)
                {
                    Disable(b);
                    b.StopAllCoroutines();
                }
        }

        internal static void DestroyNow(Object o)
        {
            if (o is null || o.destroyed) return;
            GameObject g = o as GameObject;
            if (!(g is null))
            {
                List<GameObject> list = new List<GameObject>();
                g.transform.Collect(list, true);
                foreach (GameObject x in list) if (x.activeInHierarchy) Deactivate(x);
                foreach (GameObject x in list)
                    foreach (Component c in x.comps.ToArray())
                        if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
                Transform p = g.transform.par;
                if (!(p is null)) Drop(p.children, g.transform);
                foreach (GameObject x in list)
                {
                    x.destroyed = true;
                    Drop(objects, x);
                    foreach (Component c in x.comps) Forget(c);
                }
                return;
            }
            Component comp = o as Component;
            if (comp is Transform)
            {
                Debug.LogError("Destroying the transform component is not permitted.");
                return;
            }
            if (comp is MonoBehaviour mb)
            {
                Disable(mb);
                if (mb.awoken) Call(mb, "OnDestroy");
            }
            if (!(comp is null)) Drop(comp.go.comps, comp);
            if (comp != null) Forget(comp);
            o.destroyed = true;
        }

        internal static void Drop<T>(List<T> list, T item) where T : class
        {
            int i = list.FindIndex(x => ReferenceEquals(x, item));
            if (i >= 0) list.RemoveAt(i);
        }

        static void Forget(Component c)
        {
            c.destroyed = true;
            if (c is MonoBehaviour b)
            {
                Drop(behaviours, b);
                b.StopAllCoroutines();
            }
        }

        internal static void RequestLoad(int index, AsyncOperation op)
        {
            if (!scenes.ContainsKey(index))
            {
                Debug.LogError("Scene with build index: " + index + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingScene = index;
            if (op != null) pendingOps.Add(op);
        }

        internal static int SceneIndex(string name)
        {
            foreach (KeyValuePair<int, KeyValuePair<string, Action>> s in scenes)
                if (s.Value.Key == name || name.EndsWith("/" + s.Value.Key) || name == s.Value.Key + ".unity") return s.Key;
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
            return -1;
        }

        static void LoadPending()
        {
            int index = pendingScene;
            pendingScene = -1;
            foreach (GameObject g in objects.ToArray())
                if (!g.destroyed && g.transform.par is null && !g.ddol && !g.asset) DestroyNow(g);
            SceneManager.active = new Scene(index, scenes[index].Key);
            Time.levelLoad = Time.t;
            try
            {
                scenes[index].Value();
            }
            catch (Exception e)
            {
                Report(e);
            }
            foreach (AsyncOperation op in pendingOps) op.isDone = true;
            pendingOps.Clear();
        }

        internal static MethodInfo FindMethod(Type t, string name, object arg)
        {
            string key = t.FullName + ":" + name + ":" + (arg == null ? "" : arg.GetType().FullName);
            if (methods.TryGetValue(key, out MethodInfo found)) return found;
            MethodInfo best = null;
            for (Type x = t; x != null && x != typeof(MonoBehaviour) && x != typeof(object) && best == null; x = x.BaseType)
                foreach (MethodInfo m in x.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.ContainsGenericParameters) continue;
                    ParameterInfo[] ps = m.GetParameters();
                    if (ps.Length == 0 && (best == null || arg == null)) best = m;
                    else if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))
                             && (best == null || arg != null)) best = m;
                }
            methods[key] = best;
            return best;
        }

        internal static void Call(object target, string msg) { Call(target, FindMethod(target.GetType(), msg, null), null); }

        internal static void Call(object target, MethodInfo m, object arg)
        {
            if (m == null) return;
            try
            {
                object r = m.Invoke(target, BindingFlags.DoNotWrapExceptions, null, m.GetParameters().Length == 0 ? null : new[] { arg }, null);
                if (r is IEnumerator e && target is MonoBehaviour b) b.StartCoroutine(e);
            }
            catch (Exception e)
            {
                Report(e);
            }
        }

        internal static bool Send(object target, string msg, object arg)
        {
            GameObject g = target as GameObject;
            if (g is null)
            {
                MethodInfo m = FindMethod(target.GetType(), msg, arg);
                Call(target, m, arg);
                return m != null;
            }
            if (!g.activeInHierarchy) return false;
            bool any = false;
            foreach (Component c in g.comps.ToArray())
            {
                if (!(c is MonoBehaviour) || c.destroyed) continue;
                MethodInfo m = FindMethod(c.GetType(), msg, arg);
                if (m == null) continue;
                any = true;
                Call(c, m, arg);
            }
            return any;
        }

        internal static void Report(Exception e)
        {
            Exceptions.Add(e);
            Debug.LogException(e);
        }
    }

    public static class Time
    {
        internal static double t, ut, ft, rt, levelLoad;
        internal static float dt;
        internal static int frames;
        internal static bool inFixed;
        static float fdt = 0.02f, scale = 1f;

        internal static void ResetClock()
        {
            t = ut = ft = rt = levelLoad = 0;
            dt = 0f;
            frames = 0;
            inFixed = false;
            fdt = 0.02f;
            scale = 1f;
        }

        internal static void Advance(float unscaled)
        {
            frames++;
            dt = unscaled * scale;
            t += dt;
            ut += unscaled;
            // Real time advances by the same fixed step as unscaled time, so realtimeSinceStartup
            // follows the simulated frames rather than the wall clock as it does in Unity.
            rt += unscaled;
            Input.NextFrame();
        }

        public static float time { get { return (float)(inFixed ? ft : t); } }
        public static float deltaTime { get { return inFixed ? fdt : dt; } }
        public static float unscaledTime { get { return (float)ut; } }
        public static float fixedTime { get { return (float)ft; } }
        public static float fixedDeltaTime { get { return fdt; } set { fdt = Mathf.Max(0.0001f, value); } }
        public static float timeScale { get { return scale; } set { scale = Mathf.Max(0f, value); } }
        public static float realtimeSinceStartup { get { return (float)rt; } }
        public static float timeSinceLevelLoad { get { return (float)(t - levelLoad); } }
    }

    public static class Debug
    {
        public static void Log(object message) { Console.Out.WriteLine(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { Log("Warning: " + message); }
        /// <summary>
        /// The context object is ignored here; in Unity it is attached to the log entry so the
        /// editor can highlight that object.
        /// </summary>
        public static void LogWarning(object message, Object context) { LogWarning(message); }
        public static void LogError(object message) { Log("Error: " + message); }
        public static void LogException(Exception e)
        {
            // Only the first line of the stack trace is printed, whereas Unity logs the whole
            // trace.
            string at = e.StackTrace == null ? "" : " " + e.StackTrace.Split('\n')[0].Trim();
            Log(e.GetType().Name + ": " + e.Message + at);
        }
        /// <summary>
        /// Empty body: nothing is drawn, unlike Unity, which draws the line in the Scene view.
        /// </summary>
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    public static class Application
    {
        public static string lastOpenedURL;
        public static bool quitRequested;
        /// <summary>
        /// Fixed, writable values here; in Unity these are read-only and come from the project's
        /// player settings.
        /// </summary>
        public static string version = "1.0";
        public static string productName = "Game";
        public static string bundleIdentifier = "com.example.game";
        public static SystemLanguage systemLanguage = SystemLanguage.English;

        /// <summary>
        /// The URL is only recorded and logged, unlike Unity, which opens it in the browser or the
        /// handling application.
        /// </summary>
        public static void OpenURL(string url)
        {
            lastOpenedURL = url;
            Debug.Log("OpenURL: " + url);
        }

        /// <summary>
        /// Only sets a flag and logs; the process keeps running, unlike Unity, where Quit closes
        /// the player.
        /// </summary>
        public static void Quit()
        {
            quitRequested = true;
            Debug.Log("Application.Quit");
        }

        public static void LoadLevel(int index) { SceneManager.LoadScene(index); }
        public static void LoadLevel(string name) { SceneManager.LoadScene(name); }
    }

    public static class Screen
    {
        /// <summary>
        /// Writable fields that default to 1280 by 720, unlike Unity, where these are read-only and
        /// report the actual screen or window size.
        /// </summary>
        public static int width = 1280, height = 720;
    }

    public static class QualitySettings
    {
        static int level = 3;
        /// <summary>
        /// A fixed list of six level names, unlike Unity, which takes the names from the project's
        /// quality settings.
        /// </summary>
        public static string[] names { get { return new[] { "Fastest", "Fast", "Simple", "Good", "Beautiful", "Fantastic" }; } }
        public static int GetQualityLevel() { return level; }
        public static void SetQualityLevel(int index) { level = Mathf.Clamp(index, 0, names.Length - 1); }
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        int index;
        string sceneName;
        internal Scene(int index, string name) { this.index = index + 1; sceneName = name; }
        public int buildIndex { get { return index - 1; } }
        public string name { get { return sceneName; } }
    }

    public static class SceneManager
    {
        internal static Scene active;

        public static Scene GetActiveScene() { return active; }
        public static void LoadScene(int sceneBuildIndex) { UnityHost.RequestLoad(sceneBuildIndex, null); }
        public static void LoadScene(string sceneName)
        {
            int i = UnityHost.SceneIndex(sceneName);
            if (i >= 0) UnityHost.RequestLoad(i, null);
        }
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            AsyncOperation op = new AsyncOperation();
            UnityHost.RequestLoad(sceneBuildIndex, op);
            return op;
        }
        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            AsyncOperation op = new AsyncOperation();
            int i = UnityHost.SceneIndex(sceneName);
            if (i >= 0) UnityHost.RequestLoad(i, op);
            return op;
        }
    }
}
