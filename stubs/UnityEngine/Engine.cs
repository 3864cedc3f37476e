// Stand-in for the Unity engine (UnityEngine): Engine (the host's handle: scenes, frames, life cycle), Time, Application, Debug, Screen, PlayerPrefs.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine
{
    public static class Engine
    {
        static readonly Dictionary<string, Action> _scenes = new Dictionary<string, Action>();
        static readonly List<string> _urls = new List<string>();
        internal static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> _coroutines = new List<Coroutine>();
        internal static bool _building;
        internal static string _pendingLoad;

        public static string sceneName;
        public static Action<string> log = Console.WriteLine;

        public static List<GameObject> objects { get { return _objects.FindAll(g => !g._destroyed); } }
        public static List<string> openedUrls { get { return _urls; } }

        public static void RegisterScene(string name, Action build) { _scenes[name] = build; }

        // Destroys every root object not kept by DontDestroyOnLoad, builds the scene, then runs
        // Awake/OnEnable of its active objects (fields are all wired by then, as after loading).
        public static void LoadScene(string name)
        {
            Action build;
            if (!_scenes.TryGetValue(name, out build)) throw new UnityException("Scene '" + name + "' is not registered");
            foreach (GameObject g in _objects.ToArray())
                if (!g._destroyed && g.transform._parent == null && !g._kept) DestroyObject(g);
            Purge();
            sceneName = name;
            _building = true;
            try { build(); }
            finally { _building = false; }
            foreach (GameObject g in _objects.ToArray())
                foreach (Component c in g._comps.ToArray()) SyncComp(c);
        }

        public static void Frame(float dt)
        {
            Time.frameCount++;
            Time.deltaTime = dt;
            Time._time += dt;
            MonoBehaviour[] bs = _behaviours.ToArray();
            foreach (MonoBehaviour b in bs)
                if (b._live && !b._started)
                {
                    b._started = true;
                    var e = Call(b, "Start") as IEnumerator;
                    if (e != null) b.StartCoroutine(e);
                }
            foreach (MonoBehaviour b in bs) if (b._live && b._started) Call(b, "Update");
            foreach (Coroutine c in _coroutines.ToArray())
            {
                if (c.done) continue;
                if (c.owner._destroyed || !c.owner.gameObject.activeInHierarchy) { c.done = true; continue; }
                if (c.frame != Time.frameCount && Ready(c)) Step(c);
            }
            foreach (MonoBehaviour b in bs) if (b._live && b._started) Call(b, "LateUpdate");
            if (_pendingLoad != null)
            {
                string n = _pendingLoad;
                _pendingLoad = null;
                if (_scenes.ContainsKey(n)) LoadScene(n);
                else Debug.LogError("Level '" + n + "' couldn't be loaded");
            }
            Purge();
        }

        // Destroys everything (kept objects too) silently; the app quits: PlayerPrefs are saved
        // to their file and read again on next use.
        public static void Reset()
        {
            foreach (GameObject g in _objects)
            {
                g._destroyed = true;
                foreach (Component c in g._comps)
                {
                    c._destroyed = true;
                    if (c is MonoBehaviour) ((MonoBehaviour)c)._live = false;
                }
            }
            _objects.Clear();
            _behaviours.Clear();
            _coroutines.Clear();
            sceneName = null;
            _pendingLoad = null;
            _urls.Clear();
            Time._time = 0;
            Time.deltaTime = 0;
            Time.frameCount = 0;
            Input.hostTouches.Clear();
            Input._location = new LocationService();
            TouchScreenKeyboard.current = null;
            PlayerPrefs.Quit();
        }

        static void Purge()
        {
            _objects.RemoveAll(g => g._destroyed);
            _behaviours.RemoveAll(b => b._destroyed);
            _coroutines.RemoveAll(c => c.done);
        }

        internal static void Write(string s) { if (log != null) log(s); }

        internal static void Sync(GameObject g)
        {
            if (_building) return;
            foreach (Component c in g._comps.ToArray()) SyncComp(c);
            foreach (Transform t in g.transform._children.ToArray()) if (t.gameObject._activeSelf) Sync(t.gameObject);
        }

        internal static void SyncComp(Component c)
        {
            if (!_building && c is MonoBehaviour) ((MonoBehaviour)c).Sync();
        }

        internal static void DestroyObject(Object o)
        {
            if (o == null) return;
            var g = o as GameObject;
            var c = o as Component;
            if (g != null)
            {
                var all = new List<GameObject>();
                Tree(g, all);
                foreach (GameObject x in all) x._dying = true;
                foreach (GameObject x in all) foreach (Component k in x._comps.ToArray()) SyncComp(k);
                foreach (GameObject x in all) foreach (Component k in x._comps.ToArray()) Gone(k);
                foreach (GameObject x in all) x._destroyed = true;
                Transform p = g.transform._parent;
                if (p != null) { p._children.Remove(g.transform); g.transform._parent = null; }
            }
            else if (c != null)
            {
                if (c is Transform) { Debug.LogError("Can't destroy Transform component of '" + c.name + "'"); return; }
                c._destroyed = true;
                SyncComp(c);
                Gone(c);
                c._go._comps.Remove(c);
            }
            else o._destroyed = true;
        }

        static void Gone(Component c)
        {
            var m = c as MonoBehaviour;
            if (m != null && m._awoken && !_building) Call(m, "OnDestroy");
            c._destroyed = true;
            if (m != null) { m._live = false; Stop(m, null); }
        }

        static void Tree(GameObject g, List<GameObject> all)
        {
            all.Add(g);
            foreach (Transform t in g.transform._children) Tree(t.gameObject, all);
        }

        // Coroutines: null = next frame, WaitForSeconds = until that much game time has passed,
        // WWW = until the response is in (the frame waits for it), Coroutine = until it ends,
        // IEnumerator = run as a nested coroutine.
        static bool Ready(Coroutine c)
        {
            object w = c.wait;
            if (w is WaitForSeconds) return Time._time >= c.resumeAt - 1e-5;
            if (w is WWW) { ((WWW)w).Wait(); return true; }
            if (w is Coroutine) return ((Coroutine)w).done;
            return true;
        }

        internal static void Step(Coroutine c)
        {
            c.frame = Time.frameCount;
            while (!c.done)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e) { Debug.LogException(e); c.done = true; return; }
                if (c.done) return;
                if (!more)
                {
                    c.stack.Pop();
                    if (c.stack.Count == 0) c.done = true;
                    continue;
                }
                object y = top.Current;
                if (y is IEnumerator) { c.stack.Push((IEnumerator)y); continue; }
                c.wait = y;
                if (y is WaitForSeconds) c.resumeAt = Time._time + ((WaitForSeconds)y).seconds;
                return;
            }
        }

        internal static void Stop(MonoBehaviour m, string name)
        {
            foreach (Coroutine c in _coroutines)
                if (ReferenceEquals(c.owner, m) && (name == null || c.name == name)) c.done = true;
        }

        static readonly Dictionary<string, MethodInfo> _methods = new Dictionary<string, MethodInfo>();

        // The script's method of that name, whatever its access, looked up through base classes;
        // one taking argc parameters preferred, else one taking 0 or 1.
        internal static MethodInfo FindMethod(Type t, string name, int argc)
        {
            string key = t.FullName + ":" + name + ":" + argc;
            MethodInfo best;
            if (_methods.TryGetValue(key, out best)) return best;
            best = null;
            for (Type ty = t; ty != null && ty != typeof(MonoBehaviour); ty = ty.BaseType)
                foreach (MethodInfo m in ty.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name != name || m.IsGenericMethodDefinition) continue;
                    int n = m.GetParameters().Length;
                    if (n == argc) { best = m; goto found; }
                    if (n <= 1 && best == null) best = m;
                }
            found:
            return _methods[key] = best;
        }

        // Life-cycle message (no parameters); returns what it returned.
        internal static object Call(MonoBehaviour m, string name)
        {
            MethodInfo mi = FindMethod(m.GetType(), name, 0);
            return mi == null || mi.GetParameters().Length != 0 ? null : Invoke(m, mi, null);
        }

        // Calls the method; an exception is logged, as the engine does, and play goes on.
        internal static object Invoke(object target, MethodInfo m, object value)
        {
            object[] args = null;
            ParameterInfo[] ps = m.GetParameters();
            if (ps.Length == 1)
            {
                Type pt = ps[0].ParameterType;
                if (value == null && pt.IsValueType) value = Activator.CreateInstance(pt);
                else if (value != null && !pt.IsInstanceOfType(value) && pt.IsPrimitive && value is IConvertible) value = Convert.ChangeType(value, pt);
                args = new object[] { value };
            }
            try { return m.Invoke(target, args); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            catch (ArgumentException e) { Debug.LogException(e); }
            return null;
        }
    }

    public static class Time
    {
        internal static double _time;
        public static float time { get { return (float)_time; } }
        public static float deltaTime { get; internal set; }
        public static int frameCount { get; internal set; }
    }

    public static class Application
    {
        // Loads at the end of the current frame.
        public static void LoadLevel(string name) { Engine._pendingLoad = name; }

        /// <summary>
        /// Nothing is opened in this stub: the address is recorded in Engine.openedUrls and written
        /// to the host's log, whereas Unity hands it to the system to open, usually in a browser.
        /// </summary>
        public static void OpenURL(string url)
        {
            Engine.openedUrls.Add(url);
            Engine.Write("OpenURL " + url);
        }
    }

    public static class Debug
    {
        /// <summary>
        /// A writable field fixed at true in this stub, whereas Unity's isDebugBuild is read-only
        /// and is true only in the editor and in development builds.
        /// </summary>
        public static bool isDebugBuild = true;
        static string S(object m) { return m == null ? "Null" : m.ToString(); }
        public static void Log(object message) { Engine.Write(S(message)); }
        public static void LogError(object message) { Engine.Write("Error: " + S(message)); }
        public static void LogException(Exception e) { Engine.Write("Error: " + e); }
    }

    public static class Screen
    {
        /// <summary>
        /// Writable fields with fixed defaults in this stub, whereas Unity's Screen.width, height
        /// and dpi are read-only and report the real display, with dpi being 0 when it can't be
        /// found.
        /// </summary>
        public static int width = 960;
        public static int height = 640;
        public static float dpi = 160;
    }

    // Kept as JSON ({"key": ["int"|"string", "value"]}) in the file at path; null path = memory only.
    public static class PlayerPrefs
    {
        static string _path;
        static Dictionary<string, string[]> _d;

        public static string path { set { _path = value; _d = null; } }

        static Dictionary<string, string[]> D
        {
            get
            {
                if (_d == null)
                    _d = _path != null && File.Exists(_path)
                        ? JsonSerializer.Deserialize<Dictionary<string, string[]>>(File.ReadAllText(_path))
                        : new Dictionary<string, string[]>();
                return _d;
            }
        }

        static string Get(string key, string type)
        {
            string[] v;
            return D.TryGetValue(key, out v) && v[0] == type ? v[1] : null;
        }

        static void Set(string key, string type, string value) { D[key] = new[] { type, value }; }

        public static int GetInt(string key, int defaultValue) { string v = Get(key, "int"); return v == null ? defaultValue : int.Parse(v); }
        public static void SetInt(string key, int value) { Set(key, "int", value.ToString()); }
        public static void SetString(string key, string value) { Set(key, "string", value); }
        public static bool HasKey(string key) { return D.ContainsKey(key); }
        public static void DeleteAll() { D.Clear(); }

        public static void Save()
        {
            if (_path != null && _d != null) File.WriteAllText(_path, JsonSerializer.Serialize(_d));
        }

        internal static void Quit() { Save(); _d = null; }
    }
}
