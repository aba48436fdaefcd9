// Host side of the Unity stand-in: the scene and prefab registry, the frame loop with Unity's lifecycle
// order, simulated time, input, cloning for Instantiate, and the log. The example and the tests drive it.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Object = UnityEngine.Object;

namespace StandIn
{
    public static class Settings
    {
        public static string Get(string name, string fallback) => Environment.GetEnvironmentVariable(name) ?? fallback;
    }

    public static class Engine
    {
        internal class Building { public Scene scene; }
        internal static Building building;
        internal static Scene dontDestroyScene = new Scene("DontDestroyOnLoad", -1);
        internal static readonly List<Scene> loaded = new List<Scene>();
        internal static Scene activeScene;
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<(float due, bool realtime, Action act)> timers = new List<(float, bool, Action)>();
        static readonly List<Action> sceneOps = new List<Action>();
        static readonly Dictionary<string, (int index, Action build)> scenes = new Dictionary<string, (int, Action)>();
        static readonly Dictionary<string, Func<GameObject>> prefabBuilders = new Dictionary<string, Func<GameObject>>();
        static readonly Dictionary<string, GameObject> prefabs = new Dictionary<string, GameObject>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static float fixedAccumulator;
        static (bool press, Vector2 at, GameObject target)? pendingMouse;
        static GameObject mouseTarget;

        /// <summary>Every line the scripts log, in order.</summary>
        public static readonly List<string> Log = new List<string>();
        public static bool QuitRequested { get; internal set; }

        public static void RegisterScene(string name, int buildIndex, Action build) => scenes[name] = (buildIndex, build);
        public static void RegisterPrefab(string path, Func<GameObject> build) { prefabBuilders[path] = build; prefabs.Remove(path); }

        internal static void Write(string line, bool error)
        {
            Log.Add(line);
            (error ? Console.Error : Console.Out).WriteLine(line);
        }

        /// <summary>Unloads everything and starts the app again from build index 0.</summary>
        public static void Boot(int buildIndex = 0)
        {
            Reset();
            LoadNow(scenes.First(s => s.Value.index == buildIndex).Key, LoadSceneMode.Single);
        }

        public static void Reset()
        {
            foreach (Scene s in loaded.ToList()) UnloadNow(s);
            foreach (GameObject g in dontDestroyScene.roots.ToList()) DestroyNow(g);
            loaded.Clear(); activeScene = null; coroutines.Clear(); destroyQueue.Clear(); timers.Clear(); sceneOps.Clear();
            prefabs.Clear(); Log.Clear(); pendingMouse = null; mouseTarget = null; fixedAccumulator = 0;
            QuitRequested = false;
            Time.Reset(); Input.Reset(); PlayerPrefs.Reload(); Physics2D.Reset(); Phone.Reset();
        }

        public static void Run(float seconds)
        {
            int frames = (int)Math.Round(seconds * 60);
            for (int i = 0; i < frames && !QuitRequested; i++) Frame();
        }

        public static void Frame()
        {
            Time.Advance();
            var ops = sceneOps.ToList(); sceneOps.Clear();
            foreach (Action op in ops) op();
            ApplyMouse();
            foreach (MonoBehaviour b in Behaviours())
                if (b.awoken && !b.started && b.isActiveAndEnabled) { b.started = true; Call(b, "Start"); }
            fixedAccumulator += Time.deltaTime;
            while (fixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                fixedAccumulator -= Time.fixedDeltaTime;
                Time.inFixedStep = true;
                Broadcast("FixedUpdate");
                Physics2D.Step(Time.fixedDeltaTime);
                Time.inFixedStep = false;
            }
            Broadcast("Update");
            foreach (Coroutine co in coroutines.ToList())
            {
                if (!co.owner || !co.owner.gameObject.activeInHierarchy) co.done = true;
                if (!co.done) co.Step();
            }
            coroutines.RemoveAll(c => c.done);
            Broadcast("LateUpdate");
            foreach (var t in timers.ToList())
                if ((t.realtime ? Time.realtimeSinceStartup : Time.time) >= t.due - 1e-4f) { timers.Remove(t); t.act(); }
            Phone.RunUiThread();
            FlushDestroys();
        }

        /// <summary>Runs an action after a delay in scaled (or real) time, at the end of a frame.</summary>
        public static void After(float seconds, bool scaled, Action action) =>
            timers.Add(((scaled ? Time.time : Time.realtimeSinceStartup) + seconds, !scaled, action));

        static void Broadcast(string method)
        {
            foreach (MonoBehaviour b in Behaviours())
                if (b.started && b.isActiveAndEnabled && !b.destroyed) Call(b, method);
        }

        internal static IEnumerable<MonoBehaviour> Behaviours() =>
            AllObjects().SelectMany(g => g.components.OfType<MonoBehaviour>().ToList()).ToList();

        /// <summary>Active objects of all loaded scenes, DontDestroyOnLoad last, in hierarchy order.</summary>
        internal static IEnumerable<GameObject> AllObjects()
        {
            var list = new List<GameObject>();
            void Walk(GameObject g)
            {
                if (g.destroyed || !g.activeSelf) return;
                list.Add(g);
                foreach (Transform c in g.transform.children.ToList()) Walk(c.gameObject);
            }
            foreach (Scene s in loaded.Append(dontDestroyScene).ToList())
                foreach (GameObject g in s.roots.ToList()) Walk(g);
            return list;
        }

        /// <summary>Calls a script message (Awake, Update, OnMouseDown ...) if the script has it.</summary>
        public static void Call(Component c, string method, params object[] args)
        {
            Type type = c.GetType();
            if (!methods.TryGetValue((type, method), out MethodInfo m))
            {
                for (Type t = type; t != null && m == null && t != typeof(MonoBehaviour); t = t.BaseType)
                    m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .Where(x => x.Name == method).OrderByDescending(x => x.GetParameters().Length).FirstOrDefault();
                methods[(type, method)] = m;
            }
            if (m == null) return;
            try { m.Invoke(c, m.GetParameters().Length == 0 ? null : args.Take(m.GetParameters().Length).ToArray()); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); }
        }

        /// <summary>Sends a message to every script on an object.</summary>
        public static void Send(GameObject go, string method, params object[] args)
        {
            foreach (MonoBehaviour b in go.components.OfType<MonoBehaviour>().ToList())
                if (b.isActiveAndEnabled) Call(b, method, args);
        }

        internal static void Awaken(Component c)
        {
            if (c is not Behaviour b || b.destroyed) return;
            if (!b.awoken) { b.awoken = true; if (b is MonoBehaviour) Call(b, "Awake"); }
            if (b.enabled && !b.enabledCalled && b.gameObject.activeInHierarchy) { b.enabledCalled = true; if (b is MonoBehaviour) Call(b, "OnEnable"); }
        }

        internal static void Disable(Behaviour b)
        {
            if (!b.enabledCalled) return;
            b.enabledCalled = false;
            if (b is MonoBehaviour) Call(b, "OnDisable");
        }

        static IEnumerable<GameObject> Subtree(GameObject g) =>
            new[] { g }.Concat(g.transform.children.ToList().SelectMany(c => Subtree(c.gameObject)));

        internal static void Activate(GameObject root)
        {
            foreach (GameObject g in Subtree(root).ToList())
                if (g.activeInHierarchy) foreach (Component c in g.components.ToList()) Awaken(c);
        }

        internal static void ActiveChanged(GameObject go, bool was)
        {
            if (building != null || was == go.activeInHierarchy) return;
            if (!was) { Activate(go); return; }
            foreach (GameObject g in Subtree(go).ToList())
                foreach (Behaviour b in g.components.OfType<Behaviour>().ToList())
                {
                    Disable(b);
                    foreach (Coroutine co in coroutines) if (co.owner == b) co.done = true;
                }
        }

        static void FlushDestroys()
        {
            while (destroyQueue.Count > 0)
            {
                Object o = destroyQueue[0];
                destroyQueue.RemoveAt(0);
                if (o.destroyed) continue;
                if (o is GameObject g) DestroyNow(g);
                else if (o is Component c && c is not Transform)
                {
                    if (c is Behaviour b) { Disable(b); if (b.awoken && b is MonoBehaviour) Call(b, "OnDestroy"); }
                    c.gameObject.RemoveComponent(c);
                    c.destroyed = true;
                }
            }
        }

        static void DestroyNow(GameObject g)
        {
            if (g.destroyed) return;
            if (g.activeInHierarchy)
                foreach (GameObject x in Subtree(g).Where(x => x.activeInHierarchy).ToList())
                    foreach (Behaviour b in x.components.OfType<Behaviour>().ToList()) Disable(b);
            foreach (GameObject x in Subtree(g).ToList())
            {
                foreach (Component c in x.components.ToList())
                {
                    if (c is MonoBehaviour b && b.awoken) Call(b, "OnDestroy");
                    c.destroyed = true;
                }
                x.destroyed = true;
            }
            g.transform.parent?.children.Remove(g.transform);
            g.sceneRef?.roots.Remove(g);
            coroutines.ForEach(co => { if (co.owner.destroyed) co.done = true; });
        }

        /// <summary>An object of a loaded scene by name, active or not.</summary>
        public static GameObject FindAny(string name)
        {
            var list = new List<GameObject>();
            foreach (Scene s in loaded.Append(dontDestroyScene)) foreach (GameObject g in s.roots) list.AddRange(Subtree(g));
            return list.FirstOrDefault(g => g.name == name && !g.destroyed);
        }

        // ---- scenes ----
        internal static bool Exists(string name) => scenes.ContainsKey(name);
        internal static string NameOf(int index) => scenes.FirstOrDefault(s => s.Value.index == index).Key;
        internal static void Queue(Action op) => sceneOps.Add(op);

        internal static void LoadNow(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single) foreach (Scene s in loaded.ToList()) UnloadNow(s);
            var scene = new Scene(name, scenes[name].index);
            loaded.Add(scene);
            if (mode == LoadSceneMode.Single || activeScene == null) activeScene = scene;
            building = new Building { scene = scene };
            try { scenes[name].build(); }
            finally { building = null; }
            foreach (GameObject root in scene.roots.ToList()) Activate(root);
        }

        internal static void UnloadNow(Scene s)
        {
            foreach (GameObject g in s.roots.ToList()) DestroyNow(g);
            loaded.Remove(s);
            s.isLoaded = false;
            if (activeScene == s) activeScene = loaded.FirstOrDefault();
        }

        // ---- prefabs and Instantiate ----
        internal static GameObject Prefab(string path)
        {
            if (prefabs.TryGetValue(path, out GameObject p)) return p;
            if (!prefabBuilders.TryGetValue(path, out Func<GameObject> build)) return null;
            building = new Building();
            try { p = build(); }
            finally { building = null; }
            return prefabs[path] = p;
        }

        /// <summary>Builds prefab objects: not in any scene, no lifecycle, only for Instantiate.</summary>
        public static T AsPrefab<T>(Func<T> build)
        {
            Building was = building;
            building = new Building();
            try { return build(); }
            finally { building = was; }
        }

        internal static T Clone<T>(T original, Transform parent, bool worldPositionStays) where T : Object
        {
            GameObject source = original as GameObject ?? (original as Component).gameObject;
            var map = new Dictionary<Object, Object>();
            Building was = building;
            building = new Building();
            GameObject copy;
            try
            {
                copy = CopyTree(source, map);
                copy.name = source.name + "(Clone)";
                foreach (var pair in map.Where(p => p.Key is Component).ToList()) CopyFields((Component)pair.Key, (Component)pair.Value, map);
            }
            finally { building = was; }
            // With worldPositionStays, only the world position is restored after parenting, and
            // rotation and scale keep the copied local values. Unity's Instantiate in world space
            // keeps the source's whole world pose.
            if (parent != null) { copy.transform.SetParent(parent, false); if (worldPositionStays) copy.transform.position = source.transform.position; }
            else if (building == null) copy.MoveToScene(SceneManager.GetActiveScene());
            else copy.MoveToScene(building.scene);
            if (building == null && copy.activeInHierarchy) Activate(copy);
            return original is GameObject ? (T)(Object)copy : (T)map[original];
        }

        static GameObject CopyTree(GameObject src, Dictionary<Object, Object> map)
        {
            var g = new GameObject(src.name, src.transform is RectTransform ? new[] { typeof(RectTransform) } : Type.EmptyTypes) { tag = src.tag };
            if (!src.activeSelf) g.SetActive(false);
            map[src] = g;
            map[src.transform] = g.transform;
            foreach (Component c in src.components.Where(c => c is not Transform && !c.destroyed))
            {
                var n = (Component)Activator.CreateInstance(c.GetType());
                n.gameObject = g;
                g.components.Add(n);
                map[c] = n;
            }
            foreach (Transform child in src.transform.children)
            {
                GameObject cg = CopyTree(child.gameObject, map);
                cg.transform.SetParent(g.transform, false);
            }
            return g;
        }

        static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
        {
            bool engineType = from.GetType().Assembly == typeof(Engine).Assembly;
            for (Type t = from.GetType(); t != null && t != typeof(Object); t = t.BaseType)
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && !engineType) continue;
                    if (t == typeof(Component) || f.Name is "parentT" or "children") continue;
                    if (t == typeof(Behaviour) && f.FieldType == typeof(bool) && f.Name != "isEnabled") continue;
                    if (!engineType && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                    f.SetValue(to, CloneValue(f.GetValue(from), map));
                }
        }

        internal static object CloneValue(object v, Dictionary<Object, Object> map)
        {
            switch (v)
            {
                case null: return null;
                case Object o: return map.TryGetValue(o, out Object m) ? m : o;
                case UnityEngine.Events.UnityEventBase e: return e.CloneFor(map);
                case Array a:
                    {
                        var r = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                        for (int i = 0; i < a.Length; i++) r.SetValue(CloneValue(a.GetValue(i), map), i);
                        return r;
                    }
                case System.Collections.IList l when v.GetType().IsGenericType:
                    {
                        var r = (System.Collections.IList)Activator.CreateInstance(v.GetType());
                        foreach (object x in l) r.Add(CloneValue(x, map));
                        return r;
                    }
                // A new dictionary of the same type is built from the same entries, and its keys
                // and values are not remapped. Unity does not serialize dictionaries, so a clone
                // there keeps whatever the field initializer made.
                case System.Collections.IDictionary d: return Activator.CreateInstance(v.GetType(), d);
                // Every other reference-type value, including instances of plain classes, is
                // shared by the original and the clone. Unity's Instantiate gives fields of a
                // [Serializable] class type their own copies.
                default: return v;
            }
        }

        // ---- input from the host ----
        /// <summary>Presses the mouse at a screen point (or on a given collider object) for the next frame.</summary>
        public static void Press(Vector2 screen, GameObject target = null) => pendingMouse = (true, screen, target);
        public static void Release() => pendingMouse = (false, Input.mousePosition, null);

        static void ApplyMouse()
        {
            if (pendingMouse is not var (press, at, target)) return;
            pendingMouse = null;
            Input.mousePosition = new Vector3(at.x, at.y, 0);
            if (press)
            {
                Input.Set(true);
                mouseTarget = target;
                if (mouseTarget == null && Camera.main != null)
                    mouseTarget = Physics2D.Raycast(Camera.main.ScreenToWorldPoint(Input.mousePosition), Vector2.zero).collider?.gameObject;
                if (mouseTarget != null && mouseTarget.GetComponent<Collider2D>() != null) Send(mouseTarget, "OnMouseDown");
            }
            else
            {
                Input.Set(false);
                // Only OnMouseDown and OnMouseUp are sent from here. Unity also sends
                // OnMouseUpAsButton, OnMouseDrag, OnMouseEnter, OnMouseOver and OnMouseExit.
                if (mouseTarget && mouseTarget.GetComponent<Collider2D>() != null) Send(mouseTarget, "OnMouseUp");
                mouseTarget = null;
            }
        }

        /// <summary>Pointer events of the EventSystem on a UI object, sent to the first handler up the hierarchy.</summary>
        public static void Pointer<T>(GameObject go, Action<T, PointerEventData> call) where T : class
        {
            var data = new PointerEventData();
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var handlers = t.gameObject.components.OfType<T>().Where(h => h is not Behaviour b || b.isActiveAndEnabled).ToList();
                if (handlers.Count == 0) continue;
                foreach (T h in handlers)
                {
                    try { call(h, data); } catch (Exception e) { Debug.LogException(e); }
                }
                return;
            }
        }

        public static void Click(GameObject go) => Pointer<IPointerClickHandler>(go, (h, d) => h.OnPointerClick(d));
        public static void PointerDown(GameObject go) => Pointer<IPointerDownHandler>(go, (h, d) => h.OnPointerDown(d));
        public static void PointerUp(GameObject go) => Pointer<IPointerUpHandler>(go, (h, d) => h.OnPointerUp(d));

        /// <summary>The phone sends the app to the background (true) or back (false).</summary>
        public static void Pause(bool paused)
        {
            foreach (MonoBehaviour b in Behaviours()) if (b.isActiveAndEnabled) Call(b, "OnApplicationPause", paused);
            foreach (MonoBehaviour b in Behaviours()) if (b.isActiveAndEnabled) Call(b, "OnApplicationFocus", !paused);
        }
    }
}
