// Stand-in for the Unity engine's player loop: the host drives it. Each frame is 1/60 s of game time.
// Lifecycle messages are called by name, as Unity does; coroutines, scenes and input live here.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        public const float FrameTime = 1f / 60f;

        static readonly List<Action> s_updaters = new List<Action>();
        static readonly List<Action> s_fixedSteppers = new List<Action>();

        static readonly List<GameObject> s_objects = new List<GameObject>();
        static readonly List<MonoBehaviour> s_behaviours = new List<MonoBehaviour>();
        static readonly List<Coroutine> s_coroutines = new List<Coroutine>();
        static readonly List<Object> s_destroyQueue = new List<Object>();
        static readonly Dictionary<string, Action> s_sceneBuilders = new Dictionary<string, Action>();
        static readonly Dictionary<string, Func<GameObject>> s_prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> s_prefabs = new Dictionary<string, GameObject>();
        static readonly List<(string name, LoadSceneMode mode, AsyncOperation op)> s_pendingLoads = new List<(string, LoadSceneMode, AsyncOperation)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> s_messageCache = new Dictionary<(Type, string, int), MethodInfo>();

        internal static readonly List<Scene> s_scenes = new List<Scene>();
        internal static Scene s_activeScene;
        internal static Scene s_buildingScene;
        internal static readonly Scene DontDestroyScene = new Scene(-1, "DontDestroyOnLoad");
        static int s_nextSceneHandle = 1;
        static int s_assetDepth;
        static int s_deferDepth;
        static readonly List<MonoBehaviour> s_deferred = new List<MonoBehaviour>();
        static float s_fixedAccumulator;

        public static int Frame { get; private set; }
        public static bool QuitRequested { get; internal set; }

        /// <summary>Runs once a frame after LateUpdate (DOTween's tweens, for one).</summary>
        public static void AddUpdater(Action updater) { s_updaters.Add(updater); }
        /// <summary>Runs at each fixed step after FixedUpdate (2D physics).</summary>
        public static void AddFixedStepper(Action stepper) { s_fixedSteppers.Add(stepper); }

        public static void RegisterScene(string name, Action builder) { s_sceneBuilders[name] = builder; }
        public static void RegisterPrefab(string path, Func<GameObject> builder) { s_prefabBuilders[path] = builder; s_prefabs.Remove(path); }

        // ---- objects ----

        internal static bool BuildingAsset => s_assetDepth > 0;
        internal static Scene TargetScene => s_buildingScene.IsValid() ? s_buildingScene : s_activeScene;

        internal static void Register(GameObject go) { if (!go.m_isAsset) s_objects.Add(go); }
        public static List<GameObject> LiveObjects() => s_objects.FindAll(go => !go.m_destroyed);

        /// <summary>Active objects only, and enabled behaviours (Unity's FindObjectsOfType).</summary>
        internal static List<Object> FindObjects(Type type)
        {
            var list = new List<Object>();
            foreach (var go in s_objects)
            {
                if (go.m_destroyed || !go.activeInHierarchy) continue;
                if (type == typeof(GameObject)) { list.Add(go); continue; }
                foreach (var c in go.m_components)
                    if (!c.m_destroyed && type.IsInstanceOfType(c) && (!(c is Behaviour b) || b.enabled)) list.Add(c);
            }
            return list;
        }

        internal static GameObject LoadPrefab(string path)
        {
            if (s_prefabs.TryGetValue(path, out var prefab)) return prefab;
            if (!s_prefabBuilders.TryGetValue(path, out var builder)) return null;
            prefab = BuildAsset(builder);
            s_prefabs[path] = prefab;
            return prefab;
        }

        /// <summary>Builds objects outside every scene (prefab templates), sending them no messages.</summary>
        public static T BuildAsset<T>(Func<T> build)
        {
            s_assetDepth++;
            try { return build(); }
            finally { s_assetDepth--; }
        }

        internal static void SetScene(Transform t, Scene scene)
        {
            t.gameObject.m_scene = scene;
            foreach (var c in t.m_children) SetScene(c, scene);
        }

        internal static void DontDestroyOnLoad(Object target)
        {
            var go = target as GameObject ?? (target as Component)?.gameObject;
            if (go == null || go.m_isAsset) return;
            go.transform.parent = null;
            SetScene(go.transform, DontDestroyScene);
        }

        // ---- lifecycle ----

        internal static MethodInfo FindMessage(Type type, string name, int args)
        {
            var key = (type, name, args);
            if (s_messageCache.TryGetValue(key, out var m)) return m;
            for (var t = type; t != null && t != typeof(MonoBehaviour) && t != typeof(object); t = t.BaseType)
            {
                foreach (var mi in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (mi.Name == name && mi.GetParameters().Length == args && !mi.IsGenericMethodDefinition) { m = mi; break; }
                if (m != null) break;
            }
            s_messageCache[key] = m;
            return m;
        }

        static object Call(MonoBehaviour mb, string message)
        {
            var m = FindMessage(mb.GetType(), message, 0);
            if (m == null) return null;
            try { return m.Invoke(mb, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        internal static bool SendMessageTo(GameObject go, string name, object value)
        {
            bool got = false;
            foreach (var c in go.m_components.ToArray())
            {
                if (!(c is MonoBehaviour mb) || c.m_destroyed) continue;
                var m = FindMessage(mb.GetType(), name, 1) is MethodInfo m1 && (value != null || !m1.GetParameters()[0].ParameterType.IsValueType)
                    ? m1 : FindMessage(mb.GetType(), name, 0);
                if (m == null) continue;
                got = true;
                try
                {
                    object r = m.Invoke(mb, m.GetParameters().Length == 1 ? new[] { value } : null);
                    if (r is IEnumerator routine) mb.StartCoroutine(routine);
                }
                catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
            }
            return got;
        }

        internal static void OnComponentAdded(Component c)
        {
            if (!(c is MonoBehaviour mb) || c.m_isAsset) return;
            s_behaviours.Add(mb);
            if (s_deferDepth > 0) s_deferred.Add(mb);
            else if (mb.gameObject.activeInHierarchy) Activate(mb);
        }

        /// <summary>Awake once, then OnEnable when enabled.</summary>
        static void Activate(MonoBehaviour mb)
        {
            if (mb.m_destroyed) return;
            if (!mb.m_awoken)
            {
                mb.m_awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && !mb.m_onEnableCalled && mb.gameObject.activeInHierarchy && !mb.m_destroyed)
            {
                mb.m_onEnableCalled = true;
                Call(mb, "OnEnable");
            }
        }

        static void Deactivate(MonoBehaviour mb, bool stopCoroutines)
        {
            if (mb.m_onEnableCalled)
            {
                mb.m_onEnableCalled = false;
                Call(mb, "OnDisable");
            }
            if (stopCoroutines) StopAllCoroutines(mb);
        }

        internal static void OnActiveChanged(GameObject go, bool nowActive)
        {
            if (go.m_isAsset || s_deferDepth > 0) return;
            var list = new List<MonoBehaviour>();
            Collect(go.transform, list);
            foreach (var mb in list)
            {
                if (nowActive) { if (mb.gameObject.activeInHierarchy) Activate(mb); }
                else Deactivate(mb, true);
            }
        }

        static void Collect(Transform t, List<MonoBehaviour> list)
        {
            foreach (var c in t.gameObject.m_components) if (c is MonoBehaviour mb && !mb.m_destroyed) list.Add(mb);
            foreach (var child in t.m_children.ToArray()) Collect(child, list);
        }

        internal static void OnEnabledChanged(MonoBehaviour mb)
        {
            if (mb.m_isAsset || !mb.m_awoken || !mb.gameObject.activeInHierarchy) return;
            if (mb.enabled) Activate(mb);
            else Deactivate(mb, false);
        }

        internal static void QueueDestroy(Object obj) => s_destroyQueue.Add(obj);

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_destroyed) return;
            if (obj is GameObject go)
            {
                var list = new List<MonoBehaviour>();
                Collect(go.transform, list);
                foreach (var mb in list) Deactivate(mb, true);
                foreach (var mb in list) if (mb.m_awoken && !mb.m_destroyed) Call(mb, "OnDestroy");
                go.transform.SetParent(null, false);
                MarkDestroyed(go.transform);
            }
            else if (obj is Component c && !(obj is Transform))
            {
                if (c is MonoBehaviour mb)
                {
                    Deactivate(mb, true);
                    if (mb.m_awoken) Call(mb, "OnDestroy");
                }
                c.m_destroyed = true;
                c.gameObject?.m_components.Remove(c);
            }
            else obj.m_destroyed = true;
        }

        static void MarkDestroyed(Transform t)
        {
            foreach (var child in t.m_children) MarkDestroyed(child);
            foreach (var c in t.gameObject.m_components) c.m_destroyed = true;
            t.gameObject.m_destroyed = true;
        }

        // ---- coroutines ----

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (routine == null) return null;
            var co = new Coroutine(owner, routine);
            if (owner.m_destroyed || !owner.gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                co.m_done = true;
                return co;
            }
            owner.m_coroutines.Add(co);
            s_coroutines.Add(co);
            Step(co);
            return co;
        }

        internal static void StopCoroutine(MonoBehaviour owner, Coroutine co) { if (co != null && co.m_owner == owner) co.m_done = true; }
        internal static void StopCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            foreach (var co in owner.m_coroutines) if (co.m_root == routine) co.m_done = true;
        }
        internal static void StopAllCoroutines(MonoBehaviour owner)
        {
            foreach (var co in owner.m_coroutines) co.m_done = true;
            owner.m_coroutines.Clear();
        }

        /// <summary>Runs the coroutine until it yields something to wait for.</summary>
        static void Step(Coroutine co)
        {
            while (!co.m_done)
            {
                var top = co.m_stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    co.m_done = true;
                    break;
                }
                if (!more)
                {
                    co.m_stack.Pop();
                    if (co.m_stack.Count == 0) { co.m_done = true; break; }
                    continue;
                }
                object y = top.Current;
                co.m_wait = y;
                co.m_yieldFrame = Frame;
                switch (y)
                {
                    case WaitForSeconds w: co.m_until = Time.time + w.m_seconds; return;
                    case CustomYieldInstruction c: if (!c.keepWaiting) continue; return;
                    case IEnumerator nested: co.m_stack.Push(nested); continue;
                    case Coroutine other: if (other.m_done) continue; return;
                    case AsyncOperation op: if (op.isDone) continue; return;
                    default: return;
                }
            }
            if (co.m_done) co.m_owner.m_coroutines.Remove(co);
        }

        static bool Ready(Coroutine co, bool endOfFrame)
        {
            switch (co.m_wait)
            {
                case WaitForEndOfFrame _: return endOfFrame;
                case WaitForSeconds _: return !endOfFrame && Time.time >= co.m_until - 1e-5f;
                case CustomYieldInstruction c: return !endOfFrame && !c.keepWaiting;
                case Coroutine other: return !endOfFrame && other.m_done;
                case AsyncOperation op: return !endOfFrame && op.isDone;
                default: return !endOfFrame && Frame > co.m_yieldFrame;
            }
        }

        static void RunCoroutines(bool endOfFrame, bool fixedStep)
        {
            foreach (var co in s_coroutines.ToArray())
            {
                if (co.m_done) continue;
                if (co.m_owner.m_destroyed || !co.m_owner.gameObject.activeInHierarchy) { co.m_done = true; continue; }
                // Coroutines never resume during the fixed-step pass here; that pass only ends
                // coroutines whose owner is destroyed or inactive. Unity resumes coroutines
                // waiting on WaitForFixedUpdate after FixedUpdate, and this stub has no such yield
                // type.
                if (!fixedStep && Ready(co, endOfFrame)) Step(co);
            }
            s_coroutines.RemoveAll(c => c.m_done);
        }

        // ---- scenes ----

        internal static AsyncOperation QueueLoad(string name, LoadSceneMode mode)
        {
            if (!s_sceneBuilders.ContainsKey(name))
            {
                Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
                return null;
            }
            var op = new AsyncOperation();
            s_pendingLoads.Add((name, mode, op));
            return op;
        }

        /// <summary>Loads a scene at once (the host's first scene).</summary>
        public static void LoadSceneNow(string name, LoadSceneMode mode = LoadSceneMode.Single)
        {
            if (!s_sceneBuilders.TryGetValue(name, out var builder)) throw new ArgumentException("no scene " + name);
            if (mode == LoadSceneMode.Single)
            {
                foreach (var go in s_objects.ToArray())
                    if (!go.m_destroyed && go.transform.parent == null && go.m_scene.handle != DontDestroyScene.handle) DestroyNow(go);
                s_scenes.Clear();
            }
            var scene = new Scene(s_nextSceneHandle++, name);
            s_scenes.Add(scene);
            if (mode == LoadSceneMode.Single || !s_activeScene.IsValid()) s_activeScene = scene;
            s_buildingScene = scene;
            try { Deserialize(builder); }
            finally { s_buildingScene = default(Scene); }
            SceneManager.RaiseLoaded(scene, mode);
        }

        /// <summary>As Unity loads a scene: every object is made and its fields set, then each is woken in order.</summary>
        public static void Deserialize(Action build)
        {
            s_deferDepth++;
            try { build(); }
            finally { s_deferDepth--; }
            if (s_deferDepth > 0) return;
            var woken = s_deferred.ToArray();
            s_deferred.Clear();
            foreach (var mb in woken) if (!mb.m_destroyed && mb.gameObject.activeInHierarchy) Activate(mb);
        }

        internal static bool UnloadScene(string name)
        {
            int i = s_scenes.FindIndex(s => s.name == name);
            if (i < 0) return false;
            var scene = s_scenes[i];
            foreach (var go in s_objects.ToArray())
                if (!go.m_destroyed && go.transform.parent == null && go.m_scene.handle == scene.handle) DestroyNow(go);
            s_scenes.RemoveAt(i);
            if (s_activeScene.handle == scene.handle) s_activeScene = s_scenes.Count > 0 ? s_scenes[0] : default(Scene);
            return true;
        }

        // ---- the frame ----

        /// <summary>One frame: loads, Start, FixedUpdate, Update, coroutines, LateUpdate, tweens, end of frame, destroys.</summary>
        public static void Step()
        {
            Frame++;
            Time.frameCount = Frame;
            Time.unscaledDeltaTime = FrameTime;
            // Every frame lasts exactly 1/60 s, scaled by timeScale, whereas Unity measures real
            // frame time. At timeScale 1, one frame adds about 0.0167 s, and the 0.02 s fixed step
            // below runs on five frames out of every six.
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Input.BeginFrame();

            // Every queued load, including a load started asynchronously, finishes at the start of
            // the next step, and its AsyncOperation then reports done. Unity's LoadSceneAsync can
            // spread loading over several frames and report progress along the way.
            if (s_pendingLoads.Count > 0)
            {
                var loads = s_pendingLoads.ToArray();
                s_pendingLoads.Clear();
                foreach (var l in loads)
                {
                    LoadSceneNow(l.name, l.mode);
                    l.op.Complete();
                }
            }

            foreach (var mb in s_behaviours.ToArray())
                if (!mb.m_started && !mb.m_destroyed && mb.enabled && mb.gameObject.activeInHierarchy)
                {
                    mb.m_started = true;
                    if (Call(mb, "Start") is IEnumerator routine) mb.StartCoroutine(routine);
                }

            s_fixedAccumulator += Time.deltaTime;
            // Unity limits how much time one frame can feed the fixed steps
            // (Time.maximumDeltaTime), but there is no such cap here. For example, timeScale 3
            // adds 0.05 s per frame, which gives two or three FixedUpdate passes per frame.
            while (s_fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                s_fixedAccumulator -= Time.fixedDeltaTime;
                float dt = Time.deltaTime;
                // Only deltaTime is switched for the fixed step, so Time.time keeps the frame's
                // value. Inside FixedUpdate, Unity reports Time.fixedTime as Time.time.
                Time.deltaTime = Time.fixedDeltaTime;
                ForEachActive("FixedUpdate");
                foreach (var s in s_fixedSteppers.ToArray()) s();
                RunCoroutines(false, true);
                Time.deltaTime = dt;
            }

            ForEachActive("Update");
            RunCoroutines(false, false);
            ForEachActive("LateUpdate");
            foreach (var u in s_updaters.ToArray()) u();
            RunCoroutines(true, false);

            while (s_destroyQueue.Count > 0)
            {
                var obj = s_destroyQueue[0];
                s_destroyQueue.RemoveAt(0);
                DestroyNow(obj);
            }
            s_objects.RemoveAll(go => go.m_destroyed);
            s_behaviours.RemoveAll(mb => mb.m_destroyed);
        }

        static void ForEachActive(string message)
        {
            foreach (var mb in s_behaviours.ToArray())
                if (mb.m_started && !mb.m_destroyed && mb.enabled && mb.gameObject.activeInHierarchy) Call(mb, message);
        }

        public static void Run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / FrameTime));
            for (int i = 0; i < frames && !QuitRequested; i++) Step();
        }
    }
}
