// Stand-in for Unity's physics: bodies moved by their velocity, gravity and forces, every collider
// treated as its axis-aligned box in world space, casts, trigger and collision messages, and solid
// bodies pushed out of static colliders (what lets a unit or the T-Rex stand on the ground).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool useGravity = true;
        public float mass = 1;
        public bool isKinematic;
        public float drag;
        internal bool moving;
        internal Vector3 moveTarget;

        // The body is at that position after the next physics step.
        public void MovePosition(Vector3 position)
        {
            moving = true;
            moveTarget = position;
        }

        static Vector3 Change(Vector3 v, ForceMode mode, float mass)
        {
            switch (mode)
            {
                case ForceMode.Force: return v * (Time.fixedDeltaTime / mass);
                case ForceMode.Acceleration: return v * Time.fixedDeltaTime;
                case ForceMode.Impulse: return v / mass;
                default: return v;
            }
        }

        public void AddForce(Vector3 force, ForceMode mode) { velocity += Change(force, mode, mass); }
        /// <summary>
        /// Torque is divided by mass here, while Unity divides it by the body's inertia tensor, so
        /// spin rates differ from Unity's for most bodies.
        /// </summary>
        public void AddTorque(Vector3 torque, ForceMode mode) { angularVelocity += Change(torque, mode, mass); }

        // Pushes away from the explosion point lowered by upwardsModifier, weaker with distance, nothing beyond radius.
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier, ForceMode mode)
        {
            Vector3 p = transform.position;
            float distance = Vector3.Distance(p, explosionPosition);
            // A radius of 0 pushes nothing here unless the body sits exactly on the explosion
            // point, while Unity applies the full force at any distance when the radius is 0.
            if (distance > explosionRadius) return;
            Vector3 direction = (p - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
            AddForce(direction * (explosionForce * (1 - distance / explosionRadius)), mode);
        }
    }

    public class ConstantForce : Behaviour
    {
        public Vector3 force;
    }

    public struct Bounds
    {
        public Vector3 center;
        public Vector3 extents;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; extents = size * 0.5f; }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal abstract Vector3 LocalSize { get; }
        internal abstract Vector3 LocalCenter { get; }

        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

        public Bounds bounds
        {
            get
            {
                Transform t = transform;
                Vector3 e = Vector3.Scale(LocalSize, t.lossyScale) * 0.5f;
                Vector3 ax = t.right * e.x, ay = t.up * e.y, az = t.forward * e.z;
                Vector3 extents = new Vector3(
                    Math.Abs(ax.x) + Math.Abs(ay.x) + Math.Abs(az.x),
                    Math.Abs(ax.y) + Math.Abs(ay.y) + Math.Abs(az.y),
                    Math.Abs(ax.z) + Math.Abs(ay.z) + Math.Abs(az.z));
                return new Bounds(t.TransformPoint(LocalCenter), extents * 2);
            }
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center;
        public Vector3 size = Vector3.one;
        internal override Vector3 LocalSize { get { return size; } }
        internal override Vector3 LocalCenter { get { return center; } }
    }

    // Upright (y) capsule.
    public class CapsuleCollider : Collider
    {
        public Vector3 center;
        public float radius = 0.5f;
        public float height = 2;
        internal override Vector3 LocalSize { get { return new Vector3(2 * radius, Math.Max(height, 2 * radius), 2 * radius); } }
        internal override Vector3 LocalCenter { get { return center; } }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public float distance;
        public Vector3 point;
        public Collider collider;
        public Transform transform { get { return collider == null ? null : collider.transform; } }
    }

    public class Collision
    {
        public Collider collider;
        public GameObject gameObject { get { return collider.gameObject; } }
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);
        static HashSet<long> touching = new HashSet<long>();

        internal static void Clear() { touching.Clear(); }

        static List<Collider> Colliders()
        {
            List<Collider> list = new List<Collider>();
            foreach (GameObject g in Frames.objects)
                if (g.activeInHierarchy)
                    foreach (Component c in g.components)
                        if (c is Collider col && col.enabled) list.Add(col);
            return list;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance)
        {
            return Cast(new Ray(origin, direction), 0, maxDistance, out hitInfo);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo)
        {
            return Cast(ray, radius, float.PositiveInfinity, out hitInfo);
        }

        // The nearest collider along the ray (its box grown by radius); one the ray starts inside is passed over.
        static bool Cast(Ray ray, float radius, float maxDistance, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float best = float.PositiveInfinity;
            Vector3 grow = new Vector3(radius, radius, radius);
            foreach (Collider c in Colliders())
            {
                Bounds b = c.bounds;
                Vector3 min = b.min - grow, max = b.max + grow;
                if (Inside(ray.origin, min, max)) continue;
                float enter = 0, exit = float.PositiveInfinity;
                bool miss = false;
                for (int i = 0; i < 3 && !miss; i++)
                {
                    float o = Axis(ray.origin, i), d = Axis(ray.direction, i), lo = Axis(min, i), hi = Axis(max, i);
                    if (Math.Abs(d) < 1e-8f) { miss = o < lo || o > hi; continue; }
                    float t1 = (lo - o) / d, t2 = (hi - o) / d;
                    enter = Math.Max(enter, Math.Min(t1, t2));
                    exit = Math.Min(exit, Math.Max(t1, t2));
                    miss = enter > exit;
                }
                if (miss || enter > maxDistance || enter >= best) continue;
                best = enter;
                hitInfo = new RaycastHit { distance = enter, point = ray.origin + ray.direction * enter, collider = c };
            }
            return hitInfo.collider != null;
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            List<Collider> result = new List<Collider>();
            foreach (Collider c in Colliders())
            {
                Bounds b = c.bounds;
                Vector3 closest = Vector3.Max(b.min, Vector3.Min(b.max, position));
                if ((closest - position).sqrMagnitude <= radius * radius) result.Add(c);
            }
            return result.ToArray();
        }

        static float Axis(Vector3 v, int i) { return i == 0 ? v.x : i == 1 ? v.y : v.z; }

        static bool Inside(Vector3 p, Vector3 min, Vector3 max)
        {
            return p.x > min.x && p.x < max.x && p.y > min.y && p.y < max.y && p.z > min.z && p.z < max.z;
        }

        // How far the boxes overlap on each axis (negative: apart).
        static Vector3 Overlap(Bounds a, Bounds b)
        {
            return Vector3.Min(a.max, b.max) - Vector3.Max(a.min, b.min);
        }

        internal static void Step()
        {
            float dt = Time.fixedDeltaTime;
            List<Rigidbody> bodies = new List<Rigidbody>();
            foreach (GameObject g in Frames.objects.ToArray())
                if (g.activeInHierarchy && g.GetComponent<Rigidbody>() is Rigidbody rb) bodies.Add(rb);
            foreach (Rigidbody rb in bodies)
            {
                Transform t = rb.transform;
                if (!rb.isKinematic)
                {
                    if (rb.useGravity) rb.velocity += gravity * dt;
                    foreach (Component c in rb.gameObject.components)
                        if (c is ConstantForce f && f.enabled) rb.velocity += f.force * (dt / rb.mass);
                    rb.velocity *= 1 / (1 + rb.drag * dt);
                    // Spin is never damped here, while Unity's bodies lose angular velocity
                    // through angularDrag, which defaults to 0.05.
                    if (rb.angularVelocity.sqrMagnitude > 0)
                        t.rotation = Quaternion.AngleAxis(rb.angularVelocity.magnitude * dt * Mathf.Rad2Deg, rb.angularVelocity) * t.rotation;
                }
                if (rb.moving) t.position = rb.moveTarget;
                else if (!rb.isKinematic) t.position += rb.velocity * dt;
                rb.moving = false;
            }

            List<Collider> colliders = Colliders();
            Rigidbody[] owner = colliders.ConvertAll(c => c.attachedRigidbody).ToArray();
            for (int i = 0; i < colliders.Count; i++)
            {
                Rigidbody rb = owner[i];
                if (colliders[i].isTrigger || rb == null || rb.isKinematic) continue;
                for (int j = 0; j < colliders.Count; j++)
                {
                    // Bodies are pushed out only by colliders that have no Rigidbody, so two
                    // bodies pass through each other here, while Unity's solver separates them.
                    if (colliders[j].isTrigger || owner[j] != null) continue;
                    Bounds mine = colliders[i].bounds, other = colliders[j].bounds;
                    Vector3 o = Overlap(mine, other);
                    if (o.x <= 1e-5f || o.y <= 1e-5f || o.z <= 1e-5f) continue;
                    Vector3 away = mine.center - other.center;
                    Vector3 push = o.x <= o.y && o.x <= o.z ? new Vector3(away.x < 0 ? -o.x : o.x, 0, 0)
                        : o.y <= o.z ? new Vector3(0, away.y < 0 ? -o.y : o.y, 0)
                        : new Vector3(0, 0, away.z < 0 ? -o.z : o.z);
                    rb.transform.position += push;
                    if (push.x != 0) rb.velocity.x = 0;
                    if (push.y != 0) rb.velocity.y = 0;
                    if (push.z != 0) rb.velocity.z = 0;
                }
            }

            // Pairs that have just begun to overlap (touching counts), at least one side with a Rigidbody.
            HashSet<long> now = new HashSet<long>();
            List<Collider[]> begun = new List<Collider[]>();
            for (int i = 0; i < colliders.Count; i++)
                for (int j = i + 1; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody ra = owner[i], rb = owner[j];
                    if ((ra == null && rb == null) || ra == rb) continue;
                    Vector3 o = Overlap(a.bounds, b.bounds);
                    if (o.x < -1e-4f || o.y < -1e-4f || o.z < -1e-4f) continue;
                    long key = ((long)a.GetInstanceID() << 32) | (uint)b.GetInstanceID();
                    now.Add(key);
                    if (!touching.Contains(key)) begun.Add(new[] { a, b });
                }
            touching = now;
            // Only OnTriggerEnter and OnCollisionEnter are sent, once when a pair starts to
            // overlap; Unity also sends the Stay and Exit messages, and those never arrive here.
            foreach (Collider[] pair in begun)
            {
                // A kinematic body touching a static collider gets OnCollisionEnter here, while
                // Unity's collision matrix sends no collision message for that pair.
                bool trigger = pair[0].isTrigger || pair[1].isTrigger;
                Notify(pair[0], pair[1], trigger);
                Notify(pair[1], pair[0], trigger);
            }
        }

        static void Notify(Collider self, Collider other, bool trigger)
        {
            if (!self.gameObject.activeInHierarchy) return;
            object arg = trigger ? (object)other : new Collision { collider = other };
            // Disabled scripts get nothing here, while Unity sends trigger and collision messages
            // to disabled MonoBehaviours too.
            foreach (Component c in self.gameObject.components.ToArray())
                if (c is MonoBehaviour mb && mb.enabled && mb.started && !mb.destroyed)
                    Frames.Send(mb, trigger ? "OnTriggerEnter" : "OnCollisionEnter", arg);
        }
    }
}
