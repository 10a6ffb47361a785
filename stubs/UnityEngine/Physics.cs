// Stands in for the Unity engine: rigidbodies, axis-aligned box colliders, raycasts, trigger and collision messages.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }

    [Flags]
    public enum RigidbodyConstraints { None = 0, FreezeRotationX = 16, FreezeRotationY = 32, FreezeRotationZ = 64 }

    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public Rigidbody attachedRigidbody => GetComponentInParent<Rigidbody>();
        internal bool Takes => enabled && !destroyed && gameObject.activeInHierarchy;
        /// <summary>
        /// A collider without its own Bounds is a point at its object's position here, while
        /// Unity's colliders have a shape.
        /// </summary>
        internal virtual void Bounds(out Vector3 min, out Vector3 max) => min = max = transform.position;
    }

    // An axis-aligned box at its object's position; the object's rotation is ignored.
    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        internal override void Bounds(out Vector3 min, out Vector3 max)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 middle = transform.position + Vector3.Scale(center, scale);
            Vector3 half = Vector3.Scale(size, scale) * 0.5f;
            half = new Vector3(Mathf.Abs(half.x), Mathf.Abs(half.y), Mathf.Abs(half.z));
            min = middle - half;
            max = middle + half;
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 linearVelocity = Vector3.zero, angularVelocity = Vector3.zero;
        public float mass = 1f, linearDamping;
        public bool useGravity = true;
        public RigidbodyConstraints constraints;
        internal Vector3 acceleration = Vector3.zero, velocityChange = Vector3.zero, stepMove = Vector3.zero;

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (mode == ForceMode.Force) acceleration += force / mass;
            if (mode == ForceMode.Acceleration) acceleration += force;
            if (mode == ForceMode.Impulse) velocityChange += force / mass;
            if (mode == ForceMode.VelocityChange) velocityChange += force;
        }

        public void MoveRotation(Quaternion rot) => transform.rotation = rot;

        /// <summary>
        /// Angular velocity and rotation constraints are never applied, so bodies do not turn as
        /// Unity's do.
        /// </summary>
        internal void Integrate(float dt)
        {
            Vector3 gravity = useGravity ? Physics.gravity : Vector3.zero;
            linearVelocity = (linearVelocity + velocityChange + (acceleration + gravity) * dt) * (1f / (1f + linearDamping * dt));
            acceleration = velocityChange = Vector3.zero;
            stepMove = linearVelocity * dt;
            transform.position += stepMove;
        }
    }

    public struct ContactPoint
    {
        public Vector3 point, normal;
    }

    public class Collision
    {
        public Collider collider;
        public ContactPoint[] contacts;
        public GameObject gameObject => collider.attachedRigidbody?.gameObject ?? collider.gameObject;
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        const float contactOffset = 0.01f;
        // Pairs touching at the last step, the moving collider first, with the normal toward it.
        internal static readonly Dictionary<(Collider, Collider), Vector3> contacts = new Dictionary<(Collider, Collider), Vector3>();

        internal static void Simulate()
        {
            float dt = Time.fixedDeltaTime;
            List<GameObject> active = PlayerLoop.SceneObjects().Where(g => g.activeInHierarchy).ToList();
            foreach (Rigidbody body in active.SelectMany(g => g.components.OfType<Rigidbody>()).ToList()) body.Integrate(dt);
            List<Collider> colliders = active.SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled).ToList();

            var now = new Dictionary<(Collider, Collider), Vector3>();
            for (int i = 0; i < colliders.Count; i++)
            {
                Rigidbody bodyA = colliders[i].attachedRigidbody;
                if (bodyA == null) continue;
                for (int j = 0; j < colliders.Count; j++)
                {
                    Collider a = colliders[i], b = colliders[j];
                    Rigidbody bodyB = b.attachedRigidbody;
                    if (i == j || bodyA == bodyB || (bodyB != null && j < i)) continue;
                    if (Overlap(a, b, out Vector3 normal, out float depth)) now[(a, b)] = normal;
                    if (depth > 0f && !a.isTrigger && !b.isTrigger) Separate(bodyA, bodyB, normal, depth);
                }
            }

            foreach (var pair in now)
            {
                bool stays = contacts.ContainsKey(pair.Key);
                Dispatch(pair.Key.Item1, pair.Key.Item2, pair.Value, stays ? "Stay" : "Enter");
            }
            foreach (var pair in contacts.Where(p => !now.ContainsKey(p.Key) && p.Key.Item1.Takes && p.Key.Item2.Takes).ToList())
            {
                Dispatch(pair.Key.Item1, pair.Key.Item2, pair.Value, "Exit");
            }
            contacts.Clear();
            foreach (var pair in now) contacts[pair.Key] = pair.Value;
        }

        // Overlap within the contact offset. The normal, pointing from b toward a, is the axis that the step's
        // movement crossed last, or else the shallowest one.
        static bool Overlap(Collider a, Collider b, out Vector3 normal, out float depth)
        {
            a.Bounds(out Vector3 minA, out Vector3 maxA);
            b.Bounds(out Vector3 minB, out Vector3 maxB);
            Vector3 move = (a.attachedRigidbody?.stepMove ?? Vector3.zero) - (b.attachedRigidbody?.stepMove ?? Vector3.zero);
            normal = Vector3.up;
            depth = 0f;
            float shallowest = float.MaxValue, entered = float.MinValue;
            for (int axis = 0; axis < 3; axis++)
            {
                float below = Axis(maxA, axis) - Axis(minB, axis), above = Axis(maxB, axis) - Axis(minA, axis);
                if (Math.Min(below, above) < -contactOffset)
                {
                    depth = 0f;
                    return false;
                }
                float m = Axis(move, axis);
                float side = m > 0f ? -1f : 1f;
                float gap = m > 0f ? m - below : -m - above;
                bool crossed = Math.Abs(m) > 1e-6f && gap >= -1e-4f;
                float rank = crossed ? gap / Math.Abs(m) : float.MinValue;
                if (!crossed && entered == float.MinValue && Math.Min(below, above) < shallowest)
                {
                    shallowest = Math.Min(below, above);
                    side = below < above ? -1f : 1f;
                }
                else if (!crossed || rank <= entered) continue;
                else entered = rank;
                depth = side < 0f ? below : above;
                normal = Unit(axis, side);
            }
            return true;
        }

        static float Axis(Vector3 v, int axis) => axis == 0 ? v.x : axis == 1 ? v.y : v.z;
        static Vector3 Unit(int axis, float side) => axis == 0 ? new Vector3(side, 0, 0) : axis == 1 ? new Vector3(0, side, 0) : new Vector3(0, 0, side);

        // Pushes the bodies apart and takes away the velocity that goes into the surface, with Unity's default friction.
        static void Separate(Rigidbody a, Rigidbody b, Vector3 normal, float depth)
        {
            // Two bodies split the depth evenly whatever their masses, while Unity's solver moves
            // the lighter body more.
            float share = b == null ? 1f : 0.5f;
            a.transform.position += normal * (depth * share);
            Stop(a, normal);
            if (b == null) return;
            b.transform.position -= normal * (depth * share);
            Stop(b, -normal);
        }

        static void Stop(Rigidbody body, Vector3 normal)
        {
            float into = Math.Min(0f, Vector3.Dot(body.linearVelocity, normal));
            Vector3 along = body.linearVelocity - normal * Vector3.Dot(body.linearVelocity, normal);
            body.linearVelocity -= normal * into + along * Math.Min(1f, -0.6f * into / Math.Max(along.magnitude, 1e-6f));
        }

        static void Dispatch(Collider a, Collider b, Vector3 normal, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            Deliver(a, trigger ? "OnTrigger" + phase : "OnCollision" + phase, trigger ? b : (object)Hit(b, normal, phase));
            Deliver(b, trigger ? "OnTrigger" + phase : "OnCollision" + phase, trigger ? a : (object)Hit(a, -normal, phase));
        }

        /// <summary>
        /// The contact point is the other collider's position, not a point on the touching surfaces
        /// as in Unity.
        /// </summary>
        static Collision Hit(Collider other, Vector3 normal, string phase) => new Collision
        {
            collider = other,
            contacts = phase == "Exit" ? new ContactPoint[0] : new[] { new ContactPoint { point = other.transform.position, normal = normal } },
        };

        // Messages go to the collider's object and, when it is another, to its rigidbody's.
        static void Deliver(Collider receiver, string message, object arg)
        {
            var targets = new List<GameObject> { receiver.gameObject };
            GameObject bodyObject = receiver.attachedRigidbody?.gameObject;
            if (bodyObject != null && bodyObject != receiver.gameObject) targets.Add(bodyObject);
            foreach (GameObject g in targets)
            {
                foreach (MonoBehaviour m in g.components.OfType<MonoBehaviour>().ToList())
                {
                    if (g.activeInHierarchy) PlayerLoop.Send(m, message, arg);
                }
            }
        }

        /// <summary>
        /// A layer mask of -1 takes in every layer, including Ignore Raycast, which Unity's default
        /// mask leaves out.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = -1) =>
            Raycast(origin, direction, out RaycastHit _, maxDistance, layerMask);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1) =>
            SphereCast(origin, 0f, direction, out hitInfo, maxDistance, layerMask);

        // Nearest hit of a sphere swept along the ray; a radius of 0 is a raycast. A collider round the origin is not hit.
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = -1)
        {
            hitInfo = default;
            Vector3 dir = direction.normalized;
            bool found = false;
            foreach (Collider c in PlayerLoop.SceneObjects().Where(g => g.activeInHierarchy && (layerMask & (1 << g.layer)) != 0).SelectMany(g => g.components.OfType<Collider>()).Where(c => c.enabled))
            {
                c.Bounds(out Vector3 min, out Vector3 max);
                // Growing the box by the radius on each axis gives it square corners, so near
                // edges and corners the hit comes sooner than with Unity's true sphere sweep.
                Vector3 grow = Vector3.one * radius;
                if (Enter(origin, dir, min - grow, max + grow, out float distance, out Vector3 normal) && distance <= maxDistance && (!found || distance < hitInfo.distance))
                {
                    found = true;
                    hitInfo = new RaycastHit { point = origin + dir * distance - normal * radius, normal = normal, distance = distance, collider = c };
                }
            }
            return found;
        }

        static bool Enter(Vector3 origin, Vector3 dir, Vector3 min, Vector3 max, out float distance, out Vector3 normal)
        {
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            normal = Vector3.zero;
            for (int axis = 0; axis < 3; axis++)
            {
                float o = Axis(origin, axis), d = Axis(dir, axis), lo = Axis(min, axis), hi = Axis(max, axis);
                if (Math.Abs(d) < 1e-8f)
                {
                    if (o < lo || o > hi)
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                if (Math.Min(t1, t2) > near)
                {
                    near = Math.Min(t1, t2);
                    float side = d > 0 ? -1f : 1f;
                    normal = Unit(axis, side);
                }
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near >= 0f && near <= far;
        }
    }
}
