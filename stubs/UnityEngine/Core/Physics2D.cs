// Stand-in for Unity's 2D physics, plain: bodies integrate velocity, colliders are world boxes, triggers, surface effectors.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum RigidbodyType2D
    {
        Dynamic = 0,
        Kinematic = 1,
        Static = 2
    }

    public enum ForceMode2D
    {
        Force = 0,
        Impulse = 1
    }

    /// <summary>
    /// Step moves bodies by their velocity without resolving contacts, so solid colliders pass
    /// through one another, unlike Unity, which keeps Dynamic bodies and solid colliders apart.
    /// </summary>
    public sealed class Rigidbody2D : Component
    {
        internal Vector2 force;

        public RigidbodyType2D bodyType { get; set; }
        public Vector2 velocity { get; set; }
        public float angularVelocity { get; set; }
        public float gravityScale { get; set; } = 1;
        public float mass { get; set; } = 1;

        public void AddForce(Vector2 force) => AddForce(force, ForceMode2D.Force);

        /// <summary>A force acts over the next fixed step; an impulse changes the velocity at once.</summary>
        public void AddForce(Vector2 force, ForceMode2D mode)
        {
            if (bodyType != RigidbodyType2D.Dynamic)
            {
                return;
            }

            if (mode == ForceMode2D.Impulse)
            {
                velocity += force / mass;
            }
            else
            {
                this.force += force;
            }
        }
    }

    public abstract class Collider2D : Behaviour
    {
        public bool isTrigger { get; set; }
        public Vector2 offset { get; set; }
        public Rigidbody2D attachedRigidbody => GetComponentInParent<Rigidbody2D>(true);
        internal bool Live => !destroyed && on && go.IsLive;
        internal abstract Vector2 Half(Vector3 scale);

        public Bounds bounds
        {
            get
            {
                Box(out Vector2 min, out Vector2 max);
                return new Bounds(new Vector3((min.x + max.x) / 2, (min.y + max.y) / 2, transform.position.z), new Vector3(max.x - min.x, max.y - min.y, 0));
            }
        }

        /// <summary>The world box: position plus scaled offset, half size scaled by lossyScale (rotation ignored).</summary>
        internal void Box(out Vector2 min, out Vector2 max)
        {
            Vector3 s = transform.lossyScale;
            Vector3 p = transform.position;
            Vector2 h = Half(s);
            float cx = p.x + offset.x * s.x;
            float cy = p.y + offset.y * s.y;
            min = new Vector2(cx - h.x, cy - h.y);
            max = new Vector2(cx + h.x, cy + h.y);
        }
    }

    public sealed class BoxCollider2D : Collider2D
    {
        public Vector2 size { get; set; } = new Vector2(1, 1);
        internal override Vector2 Half(Vector3 s) => new Vector2(Math.Abs(size.x * s.x) / 2, Math.Abs(size.y * s.y) / 2);
    }

    public sealed class CircleCollider2D : Collider2D
    {
        public float radius { get; set; } = 0.5f;
        /// <summary>
        /// The circle is handled as its bounding square, so the square's corners count as touching,
        /// unlike Unity, which tests the true circle.
        /// </summary>
        internal override Vector2 Half(Vector3 s) => new Vector2(1, 1) * (radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)));
    }

    /// <summary>Moves Dynamic bodies touching its object's collider along x at speed; a solid surface also carries them.</summary>
    public sealed class SurfaceEffector2D : Behaviour
    {
        /// <summary>
        /// In this stub the speed is written straight into the x velocity of bodies touching the
        /// collider. Unity's effector instead applies force along the surface tangent, scaled by
        /// forceScale, and only through a collider whose usedByEffector is set.
        /// </summary>
        public float speed { get; set; }
    }

    public struct LayerMask
    {
        private static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Product", "CrushingProduct" };

        public int value { get; set; }
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
        /// <summary>
        /// Layer names come from the fixed table above, unlike Unity, which reads them from the
        /// project's layer settings.
        /// </summary>
        public static int NameToLayer(string layerName) => layerName == null ? -1 : Array.IndexOf(names, layerName);
    }

    public static class Physics2D
    {
        private static Dictionary<(int, int), (Collider2D, Collider2D)> touching = new Dictionary<(int, int), (Collider2D, Collider2D)>();

        public static Vector2 gravity { get; set; } = new Vector2(0, -9.81f);
        private static List<Collider2D> Colliders() => World.LiveComponents().OfType<Collider2D>().Where(c => c.Live).ToList();
        internal static void Clear() => touching.Clear();

        /// <summary>Fills results with the live colliders on the mask's layers whose box meets the circle.</summary>
        public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask)
        {
            int n = 0;
            // The circle is measured against each collider's axis-aligned world box, whereas Unity
            // tests the collider's real shape.
            foreach (Collider2D c in Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0 && Distance(c, point) <= radius).Take(results.Length))
            {
                results[n++] = c;
            }

            return n;
        }

        private static float Distance(Collider2D c, Vector2 p)
        {
            c.Box(out Vector2 min, out Vector2 max);
            return new Vector2(Math.Max(min.x - p.x, Math.Max(0, p.x - max.x)), Math.Max(min.y - p.y, Math.Max(0, p.y - max.y))).magnitude;
        }

        internal static bool Overlap(Collider2D a, Collider2D b, float slack)
        {
            a.Box(out Vector2 aMin, out Vector2 aMax);
            b.Box(out Vector2 bMin, out Vector2 bMax);
            return aMin.x < bMax.x + slack && bMin.x < aMax.x + slack && aMin.y < bMax.y + slack && bMin.y < aMax.y + slack;
        }

        /// <summary>
        /// One fixed step: gravity and forces for Dynamic bodies; effectors set the x speed of Dynamic bodies touching
        /// their collider (a solid one carries them on its top); bodies move; then the trigger messages.
        /// </summary>
        internal static void Step(float dt)
        {
            List<Rigidbody2D> bodies = World.LiveComponents().OfType<Rigidbody2D>().Where(b => !b.destroyed && b.go.IsLive).ToList();
            foreach (Rigidbody2D b in bodies.Where(b => b.bodyType == RigidbodyType2D.Dynamic))
            {
                b.velocity += (gravity * b.gravityScale + b.force / b.mass) * dt;
                b.force = new Vector2(0, 0);
            }

            List<Collider2D> colliders = Colliders();
            foreach (SurfaceEffector2D e in World.LiveComponents().OfType<SurfaceEffector2D>().Where(e => e.on && e.go.IsLive).ToList())
            {
                Collider2D surface = e.GetComponent<Collider2D>();
                if (surface == null || !surface.Live)
                {
                    continue;
                }

                surface.Box(out Vector2 _, out Vector2 top);
                foreach (Collider2D c in colliders.Where(c => c != surface && c.attachedRigidbody?.bodyType == RigidbodyType2D.Dynamic && Overlap(c, surface, 0.01f)))
                {
                    Rigidbody2D b = c.attachedRigidbody;
                    bool carried = !surface.isTrigger && !c.isTrigger && b.velocity.y <= 0;
                    c.Box(out Vector2 bottom, out Vector2 _);
                    b.transform.position += new Vector3(0, carried ? Math.Max(0, top.y - bottom.y) : 0, 0);
                    b.velocity = new Vector2(e.speed, carried ? 0 : b.velocity.y);
                }
            }

            foreach (Rigidbody2D b in bodies.Where(b => b.bodyType != RigidbodyType2D.Static && !b.destroyed))
            {
                b.transform.position += new Vector3(b.velocity.x * dt, b.velocity.y * dt, 0);
                b.transform.rotation = Rot.Mul(Rot.Euler(new Vector3(0, 0, b.angularVelocity * dt)), b.transform.rotation);
            }

            Triggers(Colliders());
        }

        /// <summary>Pairs of a trigger and another collider, one with a body, get Enter once, Stay each step, Exit when apart or gone.</summary>
        private static void Triggers(List<Collider2D> colliders)
        {
            Rigidbody2D[] owners = colliders.Select(c => c.attachedRigidbody).ToArray();
            var now = new Dictionary<(int, int), (Collider2D, Collider2D)>();
            for (int i = 0; i < colliders.Count; i++)
            {
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider2D a = colliders[i];
                    Collider2D b = colliders[j];
                    if ((a.isTrigger || b.isTrigger) && (owners[i] != null || owners[j] != null) && !ReferenceEquals(owners[i], owners[j])
                        && !ReferenceEquals(a.go, b.go) && Overlap(a, b, 0))
                    {
                        now[(Math.Min(a.GetInstanceID(), b.GetInstanceID()), Math.Max(a.GetInstanceID(), b.GetInstanceID()))] = (a, b);
                    }
                }
            }

            Dictionary<(int, int), (Collider2D, Collider2D)> before = touching;
            touching = now;
            foreach (KeyValuePair<(int, int), (Collider2D, Collider2D)> pair in now)
            {
                Notify(pair.Value, before.ContainsKey(pair.Key) ? "OnTriggerStay2D" : "OnTriggerEnter2D");
            }

            foreach (KeyValuePair<(int, int), (Collider2D, Collider2D)> pair in before.Where(p => !now.ContainsKey(p.Key)))
            {
                Notify(pair.Value, "OnTriggerExit2D");
            }
        }

        /// <summary>Each live collider's object, and its body's object when that is another one, gets the message.</summary>
        private static void Notify((Collider2D, Collider2D) pair, string message)
        {
            foreach ((Collider2D self, Collider2D other) in new[] { pair, (pair.Item2, pair.Item1) })
            {
                GameObject bodyObject = self.Live ? self.attachedRigidbody?.go : null;
                foreach (GameObject g in new[] { self.Live ? self.go : null, bodyObject != self.go ? bodyObject : null })
                {
                    if (g != null && g.IsLive)
                    {
                        Array.ForEach(g.components.ToArray(), c => Messages.Send(c, message, other, true));
                    }
                }
            }
        }
    }
}
