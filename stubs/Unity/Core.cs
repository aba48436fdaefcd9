// Stand-in of Unity's object model (Object, GameObject, Component, Transform, MonoBehaviour) and of its
// coroutines, for running the app's scripts off-engine. The frame loop that drives them is StandIn.Engine.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }

    public class Object
    {
        string objName = "";
        internal bool destroyed;
        public virtual string name { get => objName; set => objName = value; }

        public static implicit operator bool(Object o) => o is not null && !o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = a is null || a.destroyed, bNull = b is null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object o) => o is Object other ? this == other : o is null && !this;
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (obj is null) return;
            if (t <= 0f) Engine.destroyQueue.Add(obj);
            else Engine.After(t, true, () => Engine.destroyQueue.Add(obj));
        }
        public static void DontDestroyOnLoad(Object target)
        {
            // Whatever object is passed, its topmost root is moved. Unity only accepts a root
            // object, or a component on one, and warns otherwise.
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            Transform root = go.transform;
            while (root.parent != null) root = root.parent;
            root.gameObject.MoveToScene(Engine.dontDestroyScene);
        }
        public static T Instantiate<T>(T original) where T : Object => Engine.Clone(original, null, true);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Engine.Clone(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Engine.Clone(original, parent, worldPositionStays);
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal Scene sceneRef; // set on root objects; children use their root's
        bool active = true;
        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            bool rect = components.Contains(typeof(RectTransform));
            transform = rect ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            if (Engine.building == null) MoveToScene(SceneManager.GetActiveScene());
            else if (Engine.building.scene != null) MoveToScene(Engine.building.scene);
            foreach (Type t in components) if (!typeof(Transform).IsAssignableFrom(t)) AddComponent(t);
        }

        public GameObject gameObject => this;
        public bool activeSelf => active;
        public bool activeInHierarchy => active && (transform.parent == null ? scene != null : transform.parent.gameObject.activeInHierarchy);
        public Scene scene { get { Transform r = transform; while (r.parent != null) r = r.parent; return r.gameObject.sceneRef; } }

        internal void MoveToScene(Scene s)
        {
            Transform t = transform;
            sceneRef?.roots.Remove(this);
            sceneRef = s;
            if (s != null && t.parent == null && !s.roots.Contains(this)) s.roots.Add(this);
        }

        public void SetActive(bool value)
        {
            if (active == value) return;
            bool was = activeInHierarchy;
            active = value;
            Engine.ActiveChanged(this, was);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
        public Component AddComponent(Type t)
        {
            var c = (Component)Activator.CreateInstance(t);
            c.gameObject = this;
            components.Add(c);
            if (activeInHierarchy && Engine.building == null) Engine.Awaken(c);
            return c;
        }
        internal void RemoveComponent(Component c) => components.Remove(c);

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));
        public Component GetComponent(Type t) => components.FirstOrDefault(c => !c.destroyed && t.IsInstanceOfType(c));
        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();
        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var list = new List<T>();
            Collect(this, list, includeInactive);
            return list.ToArray();
        }
        static void Collect<T>(GameObject go, List<T> list, bool includeInactive)
        {
            if (!includeInactive && !go.activeInHierarchy && go.scene != null) return;
            list.AddRange(go.components.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform child in go.transform.children) Collect(child.gameObject, list, includeInactive);
        }
        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                T c = t.gameObject.GetComponent<T>();
                if (c != null) return c;
            }
            return default;
        }

        public static GameObject Find(string name) => Engine.AllObjects().FirstOrDefault(g => g.name == name);
        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.AllObjects().Where(g => g.tag == tag).ToArray();
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
    }

    public class Behaviour : Component
    {
        bool isEnabled = true;
        internal bool awoken, started, enabledCalled;
        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (isEnabled == value) return;
                isEnabled = value;
                if (gameObject.activeInHierarchy && Engine.building == null)
                {
                    if (value) Engine.Awaken(this); else Engine.Disable(this);
                }
            }
        }
        public bool isActiveAndEnabled => isEnabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(this, routine);
            Engine.coroutines.Add(co);
            co.Step();
            return co;
        }
        public void StopCoroutine(Coroutine routine) { if (routine != null) routine.done = true; }
        public void StopAllCoroutines() { foreach (var co in Engine.coroutines) if (co.owner == this) co.done = true; }
    }

    public class Transform : Component, IEnumerable
    {
        Transform parentT;
        internal readonly List<Transform> children = new List<Transform>();
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        Quaternion localRot = Quaternion.identity;

        public Transform parent { get => parentT; set => SetParent(value, true); }
        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
        public Transform Find(string n)
        {
            Transform t = this;
            foreach (string part in n.Split('/'))
            {
                t = t?.children.FirstOrDefault(c => c.gameObject.name == part);
            }
            return t;
        }
        /// <summary>
        /// On a root object this does nothing. Unity reorders the scene's roots instead.
        /// </summary>
        public void SetSiblingIndex(int index)
        {
            var list = parentT != null ? parentT.children : null;
            if (list == null) return;
            list.Remove(this);
            list.Insert(Math.Clamp(index, 0, list.Count), this);
        }
        public void SetParent(Transform p) => SetParent(p, true);
        public void SetParent(Transform p, bool worldPositionStays)
        {
            Vector3 world = position;
            bool was = gameObject.activeInHierarchy;
            Scene oldScene = gameObject.scene;
            parentT?.children.Remove(this);
            gameObject.sceneRef?.roots.Remove(gameObject);
            gameObject.sceneRef = null;
            parentT = p;
            if (p != null) p.children.Add(this);
            else gameObject.MoveToScene(oldScene);
            if (worldPositionStays) position = world;
            if (Engine.building == null) Engine.ActiveChanged(gameObject, was);
        }
        public Vector3 position
        {
            // World position is the parent's position plus the local offset, ignoring the parent's
            // rotation and scale. Unity composes all three.
            get => parentT == null ? localPosition : parentT.position + localPosition;
            set => localPosition = parentT == null ? value : value - parentT.position;
        }
        /// <summary>
        /// The world rotation is the local rotation as set, so a parent's rotation never adds in,
        /// unlike Unity.
        /// </summary>
        public Quaternion rotation { get => localRot; set => localRot = value; }
        public Vector3 eulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }
        public Vector3 localEulerAngles { get => localRot.eulerAngles; set => localRot = Quaternion.Euler(value); }
        public void Rotate(Vector3 eulers) => localRot = Quaternion.Euler(localRot.eulerAngles + eulers);
        /// <summary>
        /// Adds to localPosition along the unrotated axes. Unity's default moves along the object's
        /// own rotated axes.
        /// </summary>
        public void Translate(Vector3 translation) => localPosition = localPosition + translation;
    }

    public class RectTransform : Transform
    {
        /// <summary>
        /// These are stored only; no layout is computed from anchors, offsets or size.
        /// </summary>
        public Vector2 anchorMin, anchorMax, offsetMin, offsetMax, sizeDelta;
        public Vector2 anchoredPosition
        {
            get => new Vector2(localPosition.x, localPosition.y);
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    // ---- coroutines and what they wait on ----
    public class YieldInstruction { }
    public sealed class WaitForEndOfFrame : YieldInstruction { }
    public sealed class WaitForFixedUpdate : YieldInstruction { }
    public sealed class WaitForSeconds : YieldInstruction { internal readonly float seconds; public WaitForSeconds(float seconds) { this.seconds = seconds; } }
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly float until;
        public WaitForSecondsRealtime(float time) { until = Time.realtimeSinceStartup + time; }
        public override bool keepWaiting => Time.realtimeSinceStartup < until - 1e-4f;
    }
    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }
    public class AsyncOperation : YieldInstruction
    {
        Action<AsyncOperation> handlers;
        public bool isDone { get; private set; }
        public event Action<AsyncOperation> completed
        {
            add { if (isDone) value(this); else handlers += value; }
            remove { handlers -= value; }
        }
        /// <summary>
        /// Unity has no public way to finish an operation. Here the caller marks it done and runs
        /// the waiting handlers once.
        /// </summary>
        public void Complete()
        {
            isDone = true;
            var h = handlers; handlers = null;
            h?.Invoke(this);
        }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        Func<bool> waiting; // true while the coroutine must keep waiting
        internal bool done;
        internal Coroutine(MonoBehaviour owner, IEnumerator routine) { this.owner = owner; stack.Push(routine); }

        internal void Step()
        {
            while (!done)
            {
                if (waiting != null && waiting()) return;
                waiting = null;
                bool more;
                try { more = stack.Peek().MoveNext(); }
                catch (Exception e) { Debug.LogException(e); done = true; return; }
                if (!more)
                {
                    stack.Pop();
                    if (stack.Count == 0) done = true;
                    continue;
                }
                object y = stack.Peek().Current;
                switch (y)
                {
                    case WaitForSeconds w: { float until = Time.time + w.seconds; waiting = () => Time.time < until - 1e-4f; break; }
                    case Coroutine c: waiting = () => !c.done; break;
                    case AsyncOperation op: waiting = () => !op.isDone; break;
                    case CustomYieldInstruction cy: waiting = () => cy.keepWaiting; break;
                    case IEnumerator e: stack.Push(e); continue;
                    // Anything else, including null, WaitForEndOfFrame and WaitForFixedUpdate,
                    // resumes on the next frame. Unity resumes WaitForEndOfFrame later in the same
                    // frame.
                    default: { int frame = Time.frameCount; waiting = () => Time.frameCount == frame; break; }
                }
                if (!waiting()) continue;
                return;
            }
        }
    }
}
