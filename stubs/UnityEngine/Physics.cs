// Stand-in for Unity's physics and navigation (plain: every collider is its world axis-aligned
// box, the whole world is walkable, no rigid-body simulation); not the game's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Casts, landing and overlap events all work on the same live-collider boxes, and agents move
    /// only when MoveAll runs.
    /// </summary>
    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int mask) => new LayerMask { value = mask };
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? Host.LayerNames[layer] ?? "" : "";
        public override string ToString() => value.ToString();
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform => collider?.transform;
        public Vector3 point { get; internal set; }
        public Vector3 normal { get; internal set; }
        public float distance { get; internal set; }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject => collider.gameObject;
        public Transform transform => collider.transform;
    }

    public abstract class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        internal abstract (Vector3 min, Vector3 max) Box();
        internal bool Live => enabled && !destroyed && gameObject.activeInHierarchy;

        internal (Vector3, Vector3) Around(Vector3 localCenter, Vector3 size)
        {
            var c = transform.TransformPoint(localCenter);
            var half = Vector3.Scale(size, transform.lossyScale) * 0.5f;
            half = new Vector3(MathF.Abs(half.x), MathF.Abs(half.y), MathF.Abs(half.z));
            return (c - half, c + half);
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override (Vector3, Vector3) Box() => Around(center, size);
    }

    public class Rigidbody : Component
    {
        public bool isKinematic { get; set; }
        public bool useGravity { get; set; } = true;
        public Vector3 linearVelocity { get; set; }
        public Vector3 angularVelocity { get; set; }
    }

    public class CharacterController : Collider
    {
        Vector3 _moved;
        int _movedFrame = -1;

        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        public Vector3 center { get; set; }
        public bool isGrounded { get; private set; }
        public Vector3 velocity => _movedFrame == Time.frameCount && Time.deltaTime > 0 ? _moved / Time.deltaTime : Vector3.zero;

        internal override (Vector3, Vector3) Box() => Around(center, new Vector3(radius * 2, MathF.Max(height, radius * 2), radius * 2));

        /// <summary>Moves the transform; moving down stops on the top of the highest solid collider below.</summary>
        public void Move(Vector3 motion)
        {
            var start = transform.position;
            var (min, max) = Box();
            var target = start + motion;
            isGrounded = false;
            if (motion.y < 0)
            {
                float bottom = min.y, newBottom = bottom + motion.y;
                float best = float.NegativeInfinity;
                foreach (var c in Physics.Colliders())
                {
                    if (c == this || c.isTrigger || c.gameObject == gameObject) continue;
                    var (bmin, bmax) = c.Box();
                    bool under = bmin.x < max.x + motion.x && bmax.x > min.x + motion.x && bmin.z < max.z + motion.z && bmax.z > min.z + motion.z;
                    if (under && bmax.y <= bottom + 1e-3f && bmax.y >= newBottom && bmax.y > best) best = bmax.y;
                }
                if (best > float.NegativeInfinity)
                {
                    target.y = start.y + (best - bottom);
                    isGrounded = true;
                }
            }
            transform.position = target;
            if (_movedFrame != Time.frameCount) { _moved = Vector3.zero; _movedFrame = Time.frameCount; }
            _moved += target - start;
        }
    }

    public static class Physics
    {
        const int DefaultRaycastLayers = ~(1 << 2);

        internal static IEnumerable<Collider> Colliders() => Host.components.OfType<Collider>().Where(c => c.Live).ToArray();

        static IEnumerable<RaycastHit> Hits(Vector3 origin, Vector3 direction, float maxDistance, int layerMask, float radius)
        {
            direction = direction.normalized;
            foreach (var c in Colliders())
            {
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                var (min, max) = c.Box();
                var grow = new Vector3(radius, radius, radius);
                if (Slab(origin, direction, min - grow, max + grow, out float t, out Vector3 normal) && t <= maxDistance)
                    yield return new RaycastHit { collider = c, distance = t, normal = normal, point = origin + direction * t };
            }
        }

        static bool Slab(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tEnter, out Vector3 normal)
        {
            tEnter = float.NegativeInfinity;
            float tExit = float.PositiveInfinity;
            normal = Vector3.zero;
            float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, mins = { min.x, min.y, min.z }, maxs = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (MathF.Abs(ds[i]) < 1e-8f)
                {
                    if (os[i] < mins[i] || os[i] > maxs[i]) return false;
                    continue;
                }
                float t1 = (mins[i] - os[i]) / ds[i], t2 = (maxs[i] - os[i]) / ds[i];
                float sign = -1f;
                if (t1 > t2) { (t1, t2) = (t2, t1); sign = 1f; }
                if (t1 > tEnter)
                {
                    tEnter = t1;
                    normal = new Vector3(i == 0 ? sign : 0, i == 1 ? sign : 0, i == 2 ? sign : 0);
                }
                tExit = MathF.Min(tExit, t2);
            }
            // A ray that starts inside the box ignores it.
            return tEnter >= 0 && tEnter <= tExit;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            var hits = Hits(origin, direction, maxDistance, layerMask, 0f).OrderBy(h => h.distance).ToArray();
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers) =>
            Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        /// <summary>
        /// Colliders already overlapping the sphere at the start are left out here, unlike Unity,
        /// which reports them with distance 0.
        /// </summary>
        public static RaycastHit[] SphereCastAll(Ray ray, float radius, float maxDistance, int layerMask) =>
            Hits(ray.origin, ray.direction, maxDistance, layerMask, radius).ToArray();

        static readonly HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        static bool Body(Collider c) => c.GetComponent<Rigidbody>() != null || c.GetComponent<CharacterController>() != null;

        /// <summary>Sends OnTriggerEnter and OnCollisionEnter for pairs that started to overlap.</summary>
        internal static void DetectEnters()
        {
            // Only enter messages exist here, while Unity also sends Stay and Exit messages for
            // triggers and collisions.
            var all = Colliders().ToArray();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < all.Length; i++)
                for (int j = i + 1; j < all.Length; j++)
                {
                    Collider a = all[i], b = all[j];
                    if (a.gameObject == b.gameObject) continue;
                    var (amin, amax) = a.Box();
                    var (bmin, bmax) = b.Box();
                    if (!(amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z)) continue;
                    now.Add((a, b));
                    if (touching.Contains((a, b))) continue;
                    if ((a.isTrigger && Body(b)) || (b.isTrigger && Body(a)))
                    {
                        SendAll(a.gameObject, "OnTriggerEnter", b);
                        SendAll(b.gameObject, "OnTriggerEnter", a);
                    }
                    else if (!a.isTrigger && !b.isTrigger && (a.GetComponent<Rigidbody>() != null || b.GetComponent<Rigidbody>() != null))
                    {
                        SendAll(a.gameObject, "OnCollisionEnter", new Collision { collider = b });
                        SendAll(b.gameObject, "OnCollisionEnter", new Collision { collider = a });
                    }
                }
            touching.Clear();
            touching.UnionWith(now);
        }

        static void SendAll(GameObject go, string message, object arg)
        {
            // Disabled behaviours get nothing here, unlike Unity, which also sends these messages
            // to disabled MonoBehaviours.
            foreach (var c in go.components.OfType<Behaviour>().ToArray())
                if (c.isActiveAndEnabled) Host.Send(c, message, arg);
        }
    }
}

namespace UnityEngine.AI
{
    public struct NavMeshHit
    {
        public Vector3 position { get; internal set; }
    }

    public static class NavMesh
    {
        public const int AllAreas = -1;

        /// <summary>The plain navigation mesh covers everything, so the point itself is on it.</summary>
        public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask)
        {
            // maxDistance and areaMask have no effect here.
            hit = new NavMeshHit { position = sourcePosition };
            return true;
        }
    }

    public class NavMeshAgent : Behaviour
    {
        bool _hasDestination;

        public float speed { get; set; } = 3.5f;
        public float stoppingDistance { get; set; }
        public Vector3 destination { get; private set; }
        public bool pathPending => false;
        public float remainingDistance => _hasDestination ? Vector3.Distance(transform.position, destination) : 0f;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            _hasDestination = true;
            return true;
        }

        /// <summary>Each agent walks straight to its destination at its speed, facing where it goes.</summary>
        internal static void MoveAll()
        {
            // Agents here ignore stoppingDistance and turn instantly, unlike Unity's, which stop
            // within stoppingDistance and turn at their angular speed.
            foreach (var agent in Host.components.OfType<NavMeshAgent>().ToArray())
            {
                if (!agent.isActiveAndEnabled || !agent._hasDestination) continue;
                var to = agent.destination - agent.transform.position;
                float dist = to.magnitude, step = agent.speed * Time.deltaTime;
                var flat = new Vector3(to.x, 0, to.z);
                if (flat.magnitude > 1e-4f)
                    agent.transform.rotation = Quaternion.Euler(0, MathF.Atan2(flat.x, flat.z) * Mathf.Rad2Deg, 0);
                agent.transform.position = dist <= step ? agent.destination : agent.transform.position + to / dist * step;
            }
        }
    }
}
