// Stands in for the Unity player itself: the host's and tests' handle (settings, scene and prefab tables, the frame loop) and the object registry behind Object/GameObject/MonoBehaviour.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;

namespace UnityEngine
{
    public static class Engine
    {
        public static string PrefsFolder = Path.Combine(Path.GetTempPath(), "engine-standin", "prefs");
        public static string ResourcesFolder = Path.Combine(AppContext.BaseDirectory, "Resources");
        public static int Seed = 1;
        public static float FrameTime = 1f / 30f;
        public static int ScreenWidth = 1280;
        public static int ScreenHeight = 720;
        public static float ScreenDpi = 160f;
        public static RuntimePlatform Platform = RuntimePlatform.WindowsPlayer;
        public static SystemLanguage Language = SystemLanguage.English;
        public static NetworkReachability Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static Dictionary<string, string> HostMap = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
        public static bool QuitRequested;

        public static event Action BeforeFrame;
        public static event Action AfterFrame;
        internal static event Action Resetting;

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static int holdDepth;
        static int prefabDepth;
        static List<GameObject> collector;
        static readonly List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>>();
        static bool inFrame;

        static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>(StringComparer.OrdinalIgnoreCase);
        internal static readonly Dictionary<string, GameObject> templates = new Dictionary<string, GameObject>(StringComparer.OrdinalIgnoreCase);
        static readonly List<AsyncOperation> pendingLoads = new List<AsyncOperation>();
        internal static string loadedLevelName = "";

        // ---- host-name setting ----

        public static string ResolveHost(string host)
        {
            // Unity would contact any host it is given, but here a host must be in HostMap or be a
            // loopback address, and any other host is refused with a warning and gives null.
            if (string.IsNullOrEmpty(host)) return null;
            string mapped;
            if (HostMap.TryGetValue(host, out mapped)) return mapped;
            if (host == "127.0.0.1" || host == "localhost" || host == "::1") return host;
            Debug.LogWarning("Host '" + host + "' is not in Engine.HostMap: refused");
            return null;
        }

        public static string ResolveUrl(string url)
        {
            Uri u;
            if (!Uri.TryCreate(url, UriKind.Absolute, out u)) return null;
            if (u.IsFile) return url;
            string mapped;
            if (!HostMap.TryGetValue(u.Host + ":" + u.Port, out mapped)) mapped = ResolveHost(u.Host);
            if (mapped == null) return null;
            if (mapped.IndexOf(':') < 0 && !u.IsDefaultPort) mapped += ":" + u.Port;
            return u.Scheme + "://" + mapped + u.GetComponents(UriComponents.PathAndQuery | UriComponents.Fragment, UriFormat.UriEscaped);
        }

        // ---- tables ----

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void RegisterPrefab(string path, Func<GameObject> build)
        {
            prefabs[path] = build;
            templates.Remove(path);
        }

        internal static bool HasScene(string name) { return name != null && scenes.ContainsKey(name); }

        // ---- the frame loop ----

        public static void Step()
        {
            if (inFrame) throw new InvalidOperationException("Engine.Step called inside a frame");
            inFrame = true;
            try
            {
                if (BeforeFrame != null) BeforeFrame();
                // Each frame passes the fixed FrameTime to the clock rather than measured elapsed
                // time, and Step sends no FixedUpdate at all, unlike Unity.
                Time.Advance(FrameTime);
                MonoBehaviour[] list = behaviours.ToArray();
                foreach (MonoBehaviour mb in list)
                {
                    if (mb.enableSent && !mb.started && !mb.destroyed)
                    {
                        mb.started = true;
                        MessageTable.Call(mb, "Start");
                    }
                }
                foreach (MonoBehaviour mb in list)
                    if (mb.enableSent && mb.started) MessageTable.Call(mb, "Update");
                CoroutineRunner.Resume();
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (mb.enableSent && mb.started) MessageTable.Call(mb, "LateUpdate");
                // OnGUI is sent once a frame here, whereas Unity sends it several times a frame,
                // once for layout, once for repaint and once per input event.
                foreach (MonoBehaviour mb in behaviours.ToArray())
                    if (mb.enableSent && mb.started) MessageTable.Call(mb, "OnGUI");
                RunDestroyQueue();
                RunPendingLoads();
            }
            finally
            {
                inFrame = false;
            }
            if (AfterFrame != null) AfterFrame();
        }

        public static void Run(float seconds)
        {
            float end = Time.realtimeSinceStartup + seconds - FrameTime * 0.5f;
            while (Time.realtimeSinceStartup < end && !QuitRequested) Step();
        }

        public static bool RunUntil(Func<bool> done, float maxSeconds)
        {
            float end = Time.realtimeSinceStartup + maxSeconds;
            while (!done())
            {
                if (Time.realtimeSinceStartup >= end || QuitRequested) return done();
                Step();
            }
            return true;
        }

        public static void LoadFirstScene(string name)
        {
            if (!HasScene(name)) throw new ArgumentException("Scene '" + name + "' is not registered");
            LoadScene(name, false);
        }

        public static void Reset()
        {
            foreach (GameObject go in objects) Forget(go);
            foreach (GameObject go in templates.Values) if ((object)go != null) Forget(go);
            objects.Clear();
            behaviours.Clear();
            templates.Clear();
            scenes.Clear();
            prefabs.Clear();
            HostMap.Clear();
            CoroutineRunner.Clear();
            destroyQueue.Clear();
            pendingLoads.Clear();
            holdDepth = prefabDepth = 0;
            collector = null;
            inFrame = false;
            loadedLevelName = "";
            QuitRequested = false;
            Time.Reset();
            Random.Reseed();
            Resources.Reset();
            PlayerPrefs.Reset();
            Application.Reset();
            QualitySettings.Reset();
            if (Resetting != null) Resetting();
        }

        static void Forget(GameObject go)
        {
            go.destroyed = true;
            foreach (Component c in go.components) c.destroyed = true;
            foreach (Transform t in go.transform.children) Forget(t.gameObject);
        }

        // ---- object registry and messages ----

        internal static void OnCreated(GameObject go)
        {
            go.inScene = prefabDepth == 0;
            if (go.inScene) objects.Add(go);
            if (collector != null) collector.Add(go);
        }

        internal static void Adopt(MonoBehaviour mb)
        {
            if (!mb.owner.inScene) return;
            behaviours.Add(mb);
            SyncBehaviour(mb);
        }

        // Sends what the behaviour is owed after a change of state: Awake when first active, then OnEnable or OnDisable.
        internal static void SyncBehaviour(MonoBehaviour mb)
        {
            if (holdDepth > 0 || mb.destroyed || (object)mb.owner == null || !mb.owner.inScene) return;
            bool active = mb.owner.activeInHierarchy;
            if (active && !mb.awoken)
            {
                mb.awoken = true;
                MessageTable.Call(mb, "Awake");
                if (mb.destroyed) return;
                active = mb.owner.activeInHierarchy;
            }
            bool live = active && mb.enabled;
            if (live && !mb.enableSent)
            {
                mb.enableSent = true;
                MessageTable.Call(mb, "OnEnable");
            }
            else if (!live && mb.enableSent)
            {
                mb.enableSent = false;
                MessageTable.Call(mb, "OnDisable");
            }
        }

        internal static void SyncTree(GameObject go)
        {
            if (holdDepth > 0 || (object)go == null || !go.inScene || go.destroyed) return;
            foreach (Transform t in go.transform.Hierarchy())
                foreach (Component c in t.gameObject.components.ToArray())
                    if (c is MonoBehaviour) SyncBehaviour((MonoBehaviour)c);
        }

        static void SyncAll()
        {
            foreach (GameObject go in objects.ToArray())
                if (!go.destroyed)
                    foreach (Component c in go.components.ToArray())
                        if (c is MonoBehaviour) SyncBehaviour((MonoBehaviour)c);
        }

        internal static void QueueDestroy(Object obj, float delay)
        {
            destroyQueue.Add(new KeyValuePair<Object, float>(obj, Time.time + delay));
        }

        static void RunDestroyQueue()
        {
            for (int round = 0; round < 20; round++)
            {
                List<Object> due = new List<Object>();
                destroyQueue.RemoveAll(e =>
                {
                    if (e.Value > Time.time) return false;
                    due.Add(e.Key);
                    return true;
                });
                if (due.Count == 0) break;
                foreach (Object o in due) DestroyNow(o);
            }
            objects.RemoveAll(go => go.destroyed);
            behaviours.RemoveAll(mb => mb.destroyed);
        }

        internal static void DestroyNow(Object obj)
        {
            if ((object)obj == null || obj.destroyed) return;
            GameObject go = obj as GameObject;
            if ((object)go != null)
            {
                List<Transform> tree = new List<Transform>(go.transform.Hierarchy());
                foreach (Transform t in tree)
                    foreach (Component c in t.gameObject.components.ToArray())
                        SendDisable(c as MonoBehaviour);
                foreach (Transform t in tree)
                    foreach (Component c in t.gameObject.components.ToArray())
                        SendDestroy(c as MonoBehaviour);
                foreach (Transform t in tree)
                {
                    foreach (Component c in t.gameObject.components) c.destroyed = true;
                    t.gameObject.destroyed = true;
                }
                Transform p = go.transform.parentTransform;
                if (p != null) p.children.Remove(go.transform);
                return;
            }
            Component comp = obj as Component;
            if (comp is Transform)
            {
                Debug.LogError("Destroying the Transform component is not permitted; destroy the GameObject instead");
                return;
            }
            if ((object)comp != null && (object)comp.owner != null)
            {
                SendDisable(comp as MonoBehaviour);
                SendDestroy(comp as MonoBehaviour);
                comp.owner.components.Remove(comp);
            }
            obj.destroyed = true;
        }

        static void SendDisable(MonoBehaviour mb)
        {
            if (mb == null || !mb.enableSent) return;
            mb.enableSent = false;
            MessageTable.Call(mb, "OnDisable");
        }

        static void SendDestroy(MonoBehaviour mb)
        {
            if (mb == null || !mb.awoken || mb.destroyed) return;
            mb.StopAllCoroutines();
            MessageTable.Call(mb, "OnDestroy");
            mb.StopAllCoroutines();
        }

        // Sends a message to every live behaviour in the scene (OnApplicationQuit, OnApplicationPause, network messages).
        public static void Broadcast(string message, object value)
        {
            foreach (MonoBehaviour mb in behaviours.ToArray())
                if (mb.enableSent && !mb.destroyed) MessageTable.Call(mb, message, value);
        }

        // ---- scenes ----

        internal static AsyncOperation QueueLoad(string name, bool additive)
        {
            if (!HasScene(name))
            {
                Debug.LogError("Level '" + name + "' (-1) couldn't be loaded because it has not been added to the build settings.");
                return null;
            }
            AsyncOperation op = new AsyncOperation(false) { level = name, additive = additive };
            pendingLoads.Add(op);
            return op;
        }

        static void RunPendingLoads()
        {
            // Unity's asynchronous loads finish over later frames, but here every queued load
            // completes, in the order queued, at the end of the next frame step, and its done flag
            // is set at once.
            while (pendingLoads.Count > 0)
            {
                AsyncOperation load = pendingLoads[0];
                pendingLoads.RemoveAt(0);
                LoadScene(load.level, load.additive);
                load.done = true;
            }
        }

        static void LoadScene(string name, bool additive)
        {
            if (!additive)
            {
                foreach (GameObject go in objects.ToArray())
                    if (!go.destroyed && go.transform.parentTransform == null && !go.dontDestroyOnLoad) DestroyNow(go);
                objects.RemoveAll(go => go.destroyed);
                behaviours.RemoveAll(mb => mb.destroyed);
                loadedLevelName = name;
                Time.LevelLoaded();
            }
            List<GameObject> saved = collector;
            collector = new List<GameObject>();
            holdDepth++;
            try
            {
                scenes[name]();
                FillUnsetFields(collector);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                holdDepth--;
                collector = saved;
            }
            SyncAll();
        }

        // ---- prefabs ----

        internal static GameObject Prefab(string path)
        {
            GameObject t;
            if (templates.TryGetValue(path, out t) && t) return t;
            Func<GameObject> build;
            if (!prefabs.TryGetValue(path, out build)) return null;
            List<GameObject> saved = collector;
            collector = new List<GameObject>();
            prefabDepth++;
            try
            {
                t = build();
                if (t != null)
                {
                    t.name = path.Substring(path.LastIndexOf('/') + 1);
                    FillUnsetFields(collector);
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                t = null;
            }
            finally
            {
                prefabDepth--;
                collector = saved;
            }
            templates[path] = t;
            return t;
        }

        internal static bool IsProjectBehaviour(Component c)
        {
            return c is MonoBehaviour && c.GetType().Assembly != typeof(Engine).Assembly;
        }

        // The editor's wiring: a null serialized component field gets a new child object carrying that component.
        static void FillUnsetFields(List<GameObject> built)
        {
            // Unity leaves an unassigned serialized component field null at runtime. Here each
            // such field on a project behaviour, up to three levels deep, gets a new child object,
            // except fields of Transform, abstract or HideInInspector types and fields whose type
            // the owner itself satisfies.
            foreach (GameObject go in built.ToArray())
                foreach (Component c in go.components.ToArray())
                    if (IsProjectBehaviour(c)) Fill(c, 1);
        }

        static void Fill(Component owner, int level)
        {
            if (level > 3) return;
            Type ownerType = owner.GetType();
            foreach (FieldInfo f in InstanceCloner.SerializedFields(ownerType))
            {
                Type ft = f.FieldType;
                if (!typeof(Component).IsAssignableFrom(ft) || typeof(Transform).IsAssignableFrom(ft) || ft.IsAbstract) continue;
                if (ft.IsAssignableFrom(ownerType) || f.IsDefined(typeof(HideInInspector), true)) continue;
                if ((object)f.GetValue(owner) != null) continue;
                GameObject child = new GameObject(f.Name);
                child.transform.SetParent(owner.transform, false);
                Component c = child.AddComponent(ft);
                f.SetValue(owner, c);
                if (IsProjectBehaviour(c)) Fill(c, level + 1);
            }
        }

        // ---- helpers for the other parts ----

        internal static Type EngineType(string name)
        {
            return typeof(Engine).Assembly.GetType("UnityEngine." + name);
        }

        internal static Array TypedArray(Type type, IList items, Type fallback)
        {
            Array a = Array.CreateInstance(fallback.IsAssignableFrom(type) ? type : fallback, items.Count);
            items.CopyTo(a, 0);
            return a;
        }
    }
}
