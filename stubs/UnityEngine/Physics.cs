// Stand-in for Unity's 2D physics, plainly: dynamic bodies under gravity (-9.81, mass 1), box
// shaped colliders, bodies pushed out of solid colliders, OnCollisionEnter2D/OnTriggerEnter2D on
// first touch, and raycasts that hit at distance 0 when they start inside or on an edge. Also the
// renderers (bounds from a size the prefab sets), Camera and the 3D Collider type.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Every Rigidbody2D here acts as a dynamic body, with no body type, drag or angular motion,
    /// and every collider shape is an axis-aligned box that ignores rotation.
    /// </summary>
    public sealed class Rigidbody2D : Component
    {
        public Vector2 velocity;
        public float gravityScale = 1f;
        public float mass = 1f;
        [NonSerialized] internal Vector2 force;

        public Vector2 position
        {
            get => transform.position;
            set => transform.position = new Vector3(value.x, value.y, transform.position.z);
        }

        /// <summary>
        /// A force acts over the next physics step: velocity gains force / mass times the step.
        /// </summary>
        public void AddForce(Vector2 f) => force += f;
    }

    public abstract class Collider2D : Behaviour
    {
        public Vector2 offset;
        public bool isTrigger;

        internal abstract Vector2 Size { get; }

        public Rigidbody2D attachedRigidbody
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Rigidbody2D rb = t.gameObject.GetComponent<Rigidbody2D>();
                    if (rb != null) return rb;
                }
                return null;
            }
        }

        internal Box WorldBox()
        {
            Vector3 p = transform.position;
            Vector2 s = Size;
            return new Box(p.x + offset.x - s.x / 2, p.y + offset.y - s.y / 2, p.x + offset.x + s.x / 2, p.y + offset.y + s.y / 2);
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size => size;
    }

    /// <summary>
    /// The capsule is tested as a plain box of its size, without Unity's rounded ends.
    /// </summary>
    public sealed class CapsuleCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        internal override Vector2 Size => size;
    }

    public struct ContactPoint2D
    {
        public Vector2 point { get; internal set; }
    }

    public sealed class Collision2D
    {
        public Collider2D collider { get; internal set; }
        public Collider2D otherCollider { get; internal set; }
        public ContactPoint2D[] contacts { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
        public Rigidbody2D rigidbody => collider.attachedRigidbody;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider { get; internal set; }
        public float distance { get; internal set; }
        public Vector2 point { get; internal set; }
        public Transform transform => collider == null ? null : collider.transform;
    }

    internal struct Box
    {
        public float minX, minY, maxX, maxY;
        public Box(float minX, float minY, float maxX, float maxY) { this.minX = minX; this.minY = minY; this.maxX = maxX; this.maxY = maxY; }
        public bool Overlaps(Box o, float slack) => minX < o.maxX + slack && o.minX < maxX + slack && minY < o.maxY + slack && o.minY < maxY + slack;
    }

    public static class Physics2D
    {
        public static Vector2 gravity = new Vector2(0, -9.81f);
        const float Skin = 0.001f;
        static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

        internal static void Reset()
        {
            touching = new HashSet<(Collider2D, Collider2D)>();
            cacheKey = (-1, -1);
        }

        static List<Collider2D> cache = new List<Collider2D>();
        static (int, int) cacheKey;

        /// <summary>
        /// The enabled colliders on active objects, gathered once a frame (and again when objects
        /// were added).
        /// </summary>
        static List<Collider2D> Colliders()
        {
            if (cacheKey == (Time.frameCount, Engine.objects.Count)) return cache.FindAll(c => c.enabled && !c.destroyed && c.gameObject.activeInHierarchy);
            List<Collider2D> all = new List<Collider2D>();
            foreach (GameObject g in Engine.objects)
            {
                if (g.destroyed || !g.activeInHierarchy) continue;
                foreach (Component c in g.components)
                {
                    if (c is Collider2D col && col.enabled && !col.destroyed) all.Add(col);
                }
            }
            cache = all;
            cacheKey = (Time.frameCount, Engine.objects.Count);
            return new List<Collider2D>(all);
        }

        /// <summary>
        /// Moves every body by its velocity, x then y, pushing it out of the solid colliders it runs
        /// into, then sends the enter messages for pairs that touch now and did not before.
        /// </summary>
        internal static void Step(float dt)
        {
            if (dt <= 0) return;
            List<Collider2D> all = Colliders();
            Dictionary<Collider2D, Rigidbody2D> bodyOf = new Dictionary<Collider2D, Rigidbody2D>();
            foreach (Collider2D col in all) bodyOf[col] = col.attachedRigidbody;
            foreach (Collider2D col in all)
            {
                Rigidbody2D rb = bodyOf[col];
                // A body moves only if a solid collider sits on its own object, so one whose
                // colliders are all triggers or on children, or that has no collider, stays put,
                // unlike Unity.
                if (rb != null && !col.isTrigger && rb.transform == col.transform) Move(rb, col, all, bodyOf, dt);
            }
            HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
            List<KeyValuePair<Collider2D, Collider2D>> entered = new List<KeyValuePair<Collider2D, Collider2D>>();
            for (int i = 0; i < all.Count; i++)
            {
                Collider2D a = all[i];
                if (bodyOf[a] == null) continue;
                for (int j = 0; j < all.Count; j++)
                {
                    Collider2D b = all[j];
                    if (bodyOf[b] == bodyOf[a] || (bodyOf[b] != null && j < i)) continue;
                    if (!a.WorldBox().Overlaps(b.WorldBox(), (a.isTrigger || b.isTrigger) ? 0f : Skin)) continue;
                    now.Add((a, b));
                    if (!touching.Contains((a, b))) entered.Add(new KeyValuePair<Collider2D, Collider2D>(a, b));
                }
            }
            touching = now;
            // Only enter messages come from the touching set; no Stay or Exit messages are sent,
            // unlike Unity.
            foreach (var pair in entered) SendEnter(pair.Key, pair.Value);
        }

        static void Move(Rigidbody2D rb, Collider2D body, List<Collider2D> all, Dictionary<Collider2D, Rigidbody2D> bodyOf, float dt)
        {
            rb.velocity += rb.force / rb.mass * dt;
            rb.force = Vector2.zero;
            rb.velocity += gravity * rb.gravityScale * dt;
            Vector3 p = rb.transform.position;
            rb.transform.position = new Vector3(p.x + rb.velocity.x * dt, p.y, p.z);
            foreach (Collider2D other in all)
            {
                if (other.isTrigger || !other.enabled || bodyOf[other] == rb) continue;
                Box a = body.WorldBox(), b = other.WorldBox();
                if (!a.Overlaps(b, -Skin)) continue;
                bool fromLeft = rb.velocity.x > 0 || (rb.velocity.x == 0 && a.minX < b.minX);
                // After a sideways push-out the horizontal velocity is left as it was, whereas in
                // Unity the contact stops motion into the wall.
                MoveBy(rb, fromLeft ? b.minX - a.maxX : b.maxX - a.minX, 0);
            }
            p = rb.transform.position;
            rb.transform.position = new Vector3(p.x, p.y + rb.velocity.y * dt, p.z);
            foreach (Collider2D other in all)
            {
                if (other.isTrigger || !other.enabled || bodyOf[other] == rb) continue;
                Box a = body.WorldBox(), b = other.WorldBox();
                if (!a.Overlaps(b, -Skin)) continue;
                bool fromAbove = rb.velocity.y < 0 || (rb.velocity.y == 0 && a.minY > b.minY);
                MoveBy(rb, 0, fromAbove ? b.maxY - a.minY : b.minY - a.maxY);
                rb.velocity = new Vector2(fromAbove ? Friction(rb, dt) : rb.velocity.x, 0);
            }
        }

        /// <summary>
        /// A body resting on a solid loses speed along it as with Unity's default friction (0.4).
        /// </summary>
        static float Friction(Rigidbody2D rb, float dt)
        {
            float loss = 0.4f * Math.Abs(gravity.y * rb.gravityScale) * dt;
            return Math.Abs(rb.velocity.x) <= loss ? 0 : rb.velocity.x - Math.Sign(rb.velocity.x) * loss;
        }

        static void MoveBy(Rigidbody2D rb, float dx, float dy)
        {
            Vector3 p = rb.transform.position;
            rb.transform.position = new Vector3(p.x + dx, p.y + dy, p.z);
        }

        static void SendEnter(Collider2D a, Collider2D b)
        {
            if (a.destroyed || b.destroyed) return;
            if (a.isTrigger || b.isTrigger)
            {
                Engine.SendToObject(a.gameObject, "OnTriggerEnter2D", b);
                Engine.SendToObject(b.gameObject, "OnTriggerEnter2D", a);
                return;
            }
            ContactPoint2D[] contacts = Contacts(a.WorldBox(), b.WorldBox());
            Engine.SendToObject(a.gameObject, "OnCollisionEnter2D", new Collision2D { collider = b, otherCollider = a, contacts = contacts });
            Engine.SendToObject(b.gameObject, "OnCollisionEnter2D", new Collision2D { collider = a, otherCollider = b, contacts = contacts });
        }

        /// <summary>
        /// The two ends of the edge where the boxes meet: a flat edge when one rests on the other,
        /// an upright one when they meet side by side.
        /// </summary>
        static ContactPoint2D[] Contacts(Box a, Box b)
        {
            float x0 = Math.Max(a.minX, b.minX), x1 = Math.Min(a.maxX, b.maxX);
            float y0 = Math.Max(a.minY, b.minY), y1 = Math.Min(a.maxY, b.maxY);
            if (y1 - y0 <= x1 - x0)
            {
                float y = (y0 + y1) / 2;
                return new[] { new ContactPoint2D { point = new Vector2(x0, y) }, new ContactPoint2D { point = new Vector2(x1, y) } };
            }
            float x = (x0 + x1) / 2;
            return new[] { new ContactPoint2D { point = new Vector2(x, y0) }, new ContactPoint2D { point = new Vector2(x, y1) } };
        }

        /// <summary>
        /// Only collider, distance and point are filled in; Unity's hit also carries a normal and a
        /// fraction.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance, int layerMask)
        {
            RaycastHit2D best = new RaycastHit2D();
            float bestT = float.MaxValue;
            float len = direction.magnitude;
            if (len == 0) return best;
            Vector2 d = direction / len;
            foreach (Collider2D col in Colliders())
            {
                if ((layerMask & (1 << col.gameObject.layer)) == 0) continue;
                float t = Intersect(origin, d, col.WorldBox());
                if (t >= 0 && t <= distance && t < bestT)
                {
                    bestT = t;
                    best = new RaycastHit2D { collider = col, distance = t, point = origin + d * t };
                }
            }
            return best;
        }

        static float Intersect(Vector2 o, Vector2 d, Box b)
        {
            if (o.x >= b.minX - Skin && o.x <= b.maxX + Skin && o.y >= b.minY - Skin && o.y <= b.maxY + Skin) return 0;
            float tMin = 0, tMax = float.MaxValue;
            if (!Slab(o.x, d.x, b.minX, b.maxX, ref tMin, ref tMax)) return -1;
            if (!Slab(o.y, d.y, b.minY, b.maxY, ref tMin, ref tMax)) return -1;
            return tMin;
        }

        static bool Slab(float o, float d, float min, float max, ref float tMin, ref float tMax)
        {
            if (Math.Abs(d) < 1e-9f) return o >= min && o <= max;
            float t1 = (min - o) / d, t2 = (max - o) / d;
            if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
            tMin = Math.Max(tMin, t1);
            tMax = Math.Min(tMax, t2);
            return tMin <= tMax;
        }
    }

    public class Collider : Component
    {
        public bool enabled = true;
    }

    public sealed class Material
    {
        public Color color = Color.white;
        /// <summary>
        /// The property name is ignored: any name sets the one color, unlike Unity's per-property
        /// shader values.
        /// </summary>
        public void SetColor(string name, Color value) => color = value;
    }

    public class Renderer : Component
    {
        public bool enabled = true;

        /// <summary>
        /// What the renderer draws, in world units; set by the prefab, since the art is not here.
        /// </summary>
        public Vector2 size = Vector2.one;

        [NonSerialized] Material materialField;

        public Material material => materialField ?? (materialField = new Material());

        public Bounds bounds => new Bounds(transform.position, new Vector3(size.x, size.y, 0));
    }

    public sealed class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public sealed class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        /// <summary>
        /// Read-only here, while Unity's aspect can also be set.
        /// </summary>
        public float aspect => Screen.width / (float)Screen.height;

        public static Camera main
        {
            get
            {
                foreach (GameObject g in Engine.objects)
                {
                    if (!g.destroyed && g.tag == "MainCamera" && g.activeInHierarchy)
                    {
                        Camera c = g.GetComponent<Camera>();
                        if (c != null && c.enabled) return c;
                    }
                }
                return null;
            }
        }
    }
}
