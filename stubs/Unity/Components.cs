// Stand-in of Unity's built-in components the scripts use (Camera, Animator, ParticleSystem, SpriteRenderer,
// Canvas, CanvasGroup) and of plain 2D physics (Rigidbody2D, BoxCollider2D, trigger messages, Raycast).
// Nothing is rendered; an Animator keeps its parameters and runs the events a scene adds to it.
using System;
using System.Collections.Generic;
using System.Linq;
using StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Acts as an orthographic camera with no rotation. ScreenToWorldPoint returns p.z unchanged as
    /// its z, and WorldToScreenPoint returns z 0. Unity instead uses the screen z as a distance
    /// from the camera and reports that distance in z.
    /// </summary>
    public class Camera : Behaviour
    {
        public Color backgroundColor;
        public float orthographicSize = 5f;
        public static Camera main => Engine.AllObjects().Where(g => g.tag == "MainCamera")
            .Select(g => g.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
        float UnitsPerPixel => 2f * orthographicSize / Screen.height;
        public Vector3 ScreenToWorldPoint(Vector3 p) =>
            new Vector3(transform.position.x + (p.x - Screen.width / 2f) * UnitsPerPixel, transform.position.y + (p.y - Screen.height / 2f) * UnitsPerPixel, p.z);
        public Vector3 WorldToScreenPoint(Vector3 p) =>
            new Vector3((p.x - transform.position.x) / UnitsPerPixel + Screen.width / 2f, (p.y - transform.position.y) / UnitsPerPixel + Screen.height / 2f, 0);
    }

    public class Animator : Behaviour
    {
        readonly Dictionary<string, object> parameters = new Dictionary<string, object>();
        readonly Dictionary<int, float> layerWeights = new Dictionary<int, float>();
        readonly List<(string param, object value, float delay, Action action)> events = new List<(string, object, float, Action)>();
        /// <summary>Triggers set so far, in order (there is no state machine to consume them).</summary>
        public readonly List<string> firedTriggers = new List<string>();

        /// <summary>What a clip's animation event does: runs an action a set time after a trigger is set
        /// (value null) or a bool is set to the value.</summary>
        public void AddEvent(string param, object value, float delay, Action action) => events.Add((param, value, delay, action));

        void Fire(string param, object value)
        {
            foreach (var e in events.Where(e => e.param == param && Equals(e.value, value)).ToList())
                Engine.After(e.delay, true, () => { if (this && isActiveAndEnabled) e.action(); });
        }
        public void SetTrigger(string name) { firedTriggers.Add(name); Fire(name, null); }
        public void SetBool(string name, bool value) { parameters[name] = value; Fire(name, value); }
        public bool GetBool(string name) => parameters.TryGetValue(name, out object v) && v is bool b && b;
        public void SetFloat(string name, float value) => parameters[name] = value;
        public void SetLayerWeight(int layerIndex, float weight) => layerWeights[layerIndex] = weight;
        public float GetLayerWeight(int layerIndex) => layerWeights.TryGetValue(layerIndex, out float w) ? w : 1f;
        public void Rebind() => parameters.Clear();
        public string Describe() =>
            string.Join(", ", parameters.Select(p => p.Key + "=" + p.Value).Concat(firedTriggers.Select(t => "trigger " + t))
                .Concat(layerWeights.Select(l => "layer" + l.Key + "=" + l.Value)));
    }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;
    }

    public class Renderer : Component
    {
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
    }

    public enum RenderMode { ScreenSpaceCamera = 1 }

    public class Canvas : Behaviour
    {
        public RenderMode renderMode;
        public Camera worldCamera;
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool blocksRaycasts = true;
    }

    // ---- plain 2D physics ----
    [Flags]
    public enum RigidbodyConstraints2D { FreezePositionX = 1, FreezePositionY = 2, FreezeRotation = 4 }

    public class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        public bool isKinematic;
        public RigidbodyConstraints2D constraints;
        internal Vector2 force;
        public void AddForce(Vector2 f) => force += f;
    }

    public class Collider2D : Behaviour
    {
        public bool isTrigger;
        public Vector2 offset;
        internal virtual (Vector2 min, Vector2 max) Bounds => ((Vector2)transform.position + offset, (Vector2)transform.position + offset);
        internal bool Contains(Vector2 p) { var b = Bounds; return p.x >= b.min.x && p.x <= b.max.x && p.y >= b.min.y && p.y <= b.max.y; }
        internal bool Overlaps(Collider2D o)
        {
            var a = Bounds; var b = o.Bounds;
            return a.min.x <= b.max.x && b.min.x <= a.max.x && a.min.y <= b.max.y && b.min.y <= a.max.y;
        }
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override (Vector2 min, Vector2 max) Bounds
        {
            get
            {
                Vector2 c = (Vector2)transform.position + offset;
                // The box uses only its own localScale and ignores rotation. Unity sizes it by the
                // lossy (world) scale and turns it with the transform.
                Vector2 half = new Vector2(size.x * Math.Abs(transform.localScale.x), size.y * Math.Abs(transform.localScale.y)) / 2f;
                return (c - half, c + half);
            }
        }
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public Vector2 point { get; internal set; }
        public static implicit operator bool(RaycastHit2D hit) => hit.collider != null;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        static List<Collider2D> Colliders() => Engine.AllObjects().SelectMany(g => g.GetComponents<Collider2D>()).Where(c => c.enabled).ToList();

        /// <summary>With a zero direction: the smallest collider under the point.</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            // The direction is ignored: only colliders that contain the origin count, and the
            // smallest by area wins, with point always equal to origin. Unity casts along the
            // direction and reports the nearest hit on the collider's surface.
            Collider2D hit = Colliders().Where(c => c.Contains(origin))
                .OrderBy(c => { var b = c.Bounds; return (b.max.x - b.min.x) * (b.max.y - b.min.y); }).FirstOrDefault();
            return new RaycastHit2D { collider = hit, point = origin };
        }

        internal static void Reset() => touching.Clear();

        internal static void Step(float dt)
        {
            foreach (Rigidbody2D rb in Engine.AllObjects().SelectMany(g => g.GetComponents<Rigidbody2D>()).ToList())
            {
                if (!rb.isKinematic) rb.velocity += (gravity * rb.gravityScale + rb.force / rb.mass) * dt;
                rb.force = Vector2.zero;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionX) != 0) rb.velocity.x = 0;
                if ((rb.constraints & RigidbodyConstraints2D.FreezePositionY) != 0) rb.velocity.y = 0;
                rb.transform.position += (Vector3)(rb.velocity * dt);
            }
            List<Collider2D> all = Colliders();
            var now = new HashSet<(Collider2D, Collider2D)>();
            // Only overlaps involving a trigger are tracked, and solid colliders never push apart
            // or send collision messages. No Rigidbody2D is needed here, while Unity sends trigger
            // messages only when at least one of the pair has one.
            for (int i = 0; i < all.Count; i++)
                for (int j = i + 1; j < all.Count; j++)
                    if ((all[i].isTrigger || all[j].isTrigger) && all[i].gameObject != all[j].gameObject && all[i].Overlaps(all[j]))
                        now.Add((all[i], all[j]));
            foreach (var pair in now.Where(p => !touching.Contains(p)).ToList()) Message(pair, "OnTriggerEnter2D");
            foreach (var pair in touching.Where(p => !now.Contains(p) && p.Item1.isActiveAndEnabled && p.Item2.isActiveAndEnabled).ToList())
                Message(pair, "OnTriggerExit2D");
            touching = now;
        }

        static void Message((Collider2D a, Collider2D b) pair, string method)
        {
            if (pair.a.isActiveAndEnabled) Engine.Send(pair.a.gameObject, method, pair.b);
            if (pair.b.isActiveAndEnabled) Engine.Send(pair.b.gameObject, method, pair.a);
        }
    }
}
