// Stand-in for the Unity engine's physics and navigation, without a physics engine: box colliders
// as oriented boxes, raycasts, trigger and collision messages when bounds start or stop
// overlapping, and NavMeshAgent moving straight to its destination (no path finding).
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;
        public abstract Bounds bounds { get; }
        internal abstract bool Cast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal);
        internal bool Live => this && enabled && gameObject.activeInHierarchy;
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        void Box(out Vector3 c, out Vector3[] axes, out float[] half)
        {
            var r = transform.rotation;
            var s = transform.lossyScale;
            c = transform.TransformPoint(center);
            axes = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward };
            half = new[] { Mathf.Abs(size.x * s.x) / 2, Mathf.Abs(size.y * s.y) / 2, Mathf.Abs(size.z * s.z) / 2 };
        }

        public override Bounds bounds
        {
            get
            {
                Box(out var c, out var a, out var h);
                var e = new Vector3(0, 0, 0);
                for (int i = 0; i < 3; i++) e += new Vector3(Mathf.Abs(a[i].x), Mathf.Abs(a[i].y), Mathf.Abs(a[i].z)) * h[i];
                return new Bounds(c, e * 2);
            }
        }

        // Slabs along the box's own axes; a ray from inside the box or from its surface misses it.
        internal override bool Cast(Vector3 origin, Vector3 direction, out float distance, out Vector3 normal)
        {
            Box(out var c, out var axes, out var half);
            var p = origin - c;
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            bool inside = true;
            distance = 0;
            normal = Vector3.zero;
            for (int i = 0; i < 3; i++)
            {
                float e = Vector3.Dot(axes[i], p), f = Vector3.Dot(axes[i], direction);
                if (Mathf.Abs(e) > half[i] + 1e-4f) inside = false;
                if (Mathf.Abs(f) < 1e-9f)
                {
                    if (Mathf.Abs(e) > half[i]) return false;
                    continue;
                }
                float t1 = (-half[i] - e) / f, t2 = (half[i] - e) / f;
                if (System.Math.Min(t1, t2) > near)
                {
                    near = System.Math.Min(t1, t2);
                    normal = f > 0 ? -axes[i] : axes[i];
                }
                far = System.Math.Min(far, System.Math.Max(t1, t2));
            }
            distance = near;
            return !inside && near <= far && near >= 0;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
        public Transform transform => collider.transform;
    }

    public class Collision
    {
        public Collider collider;
    }

    public static class Physics
    {
        static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

        /// <summary>
        /// The default mask of -1 takes every layer, Ignore Raycast included, unlike Unity, whose
        /// default mask leaves that layer out.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity, int layerMask = -1)
            => Raycast(origin, direction, out _, maxDistance, layerMask);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
            => Raycast(ray.origin, ray.direction, out hitInfo, maxDistance, layerMask);

        /// <summary>The nearest hit within maxDistance world units; triggers are not hit.</summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity, int layerMask = -1)
        {
            hitInfo = default;
            var d = direction.normalized;
            bool hit = false;
            // Unity's raycasts hit triggers by default. This stub never does, whatever the mask.
            foreach (var c in Colliders())
                if (!c.isTrigger && (layerMask & (1 << c.gameObject.layer)) != 0
                    && c.Cast(origin, d, out var t, out var n) && t <= maxDistance)
                {
                    maxDistance = t;
                    hitInfo = new RaycastHit { point = origin + d * t, normal = n, distance = t, collider = c };
                    hit = true;
                }
            return hit;
        }

        static Collider[] Colliders() => Host.objects.SelectMany(g => g.components.OfType<Collider>()).Where(c => c.Live).ToArray();

        static bool Overlap(Bounds a, Bounds b) => a.min.x < b.max.x && b.min.x < a.max.x
            && a.min.y < b.max.y && b.min.y < a.max.y && a.min.z < b.max.z && b.min.z < a.max.z;

        /// <summary>
        /// Pairs are found from overlapping world-axis bounds, not from the boxes themselves. Any
        /// two live colliders count, while Unity needs a Rigidbody on one of them. No Stay message
        /// is ever sent.
        /// </summary>
        internal static void Contacts()
        {
            var cs = Colliders();
            var now = new HashSet<(Collider, Collider)>();
            for (int i = 0; i < cs.Length; i++)
                for (int j = i + 1; j < cs.Length; j++)
                    if (Overlap(cs[i].bounds, cs[j].bounds)) now.Add((cs[i], cs[j]));
            var old = touching;
            touching = now;
            // Colliders keep their order, so a pair is always in the same order.
            foreach (var (a, b) in now.Where(p => !old.Contains(p)).ToArray())
                Contact(a, b, "Enter");
            // Only pairs with a trigger get Exit, so OnCollisionExit never arrives, unlike in
            // Unity.
            foreach (var (a, b) in old.Where(p => !now.Contains(p)).ToArray())
                if (a.Live && b.Live && (a.isTrigger || b.isTrigger)) Contact(a, b, "Exit");
        }

        static void Contact(Collider a, Collider b, string phase)
        {
            bool trigger = a.isTrigger || b.isTrigger;
            Tell(a, b, trigger, phase);
            Tell(b, a, trigger, phase);
        }

        static void Tell(Collider to, Collider other, bool trigger, string phase)
        {
            if (!to.Live) return;
            object arg = trigger ? other : new Collision { collider = other };
            foreach (var c in to.gameObject.components.ToArray()) Host.Send(c, (trigger ? "OnTrigger" : "OnCollision") + phase, arg);
        }
    }
}

namespace UnityEngine.AI
{
    public class NavMeshAgent : Behaviour
    {
        public float speed = 3.5f;
        public float acceleration = 8;
        public Vector3 destination { get; private set; }
        bool moving;

        public bool SetDestination(Vector3 target)
        {
            destination = target;
            moving = true;
            return true;
        }

        // Straight towards the destination in the horizontal plane, keeping the height.
        internal void Move()
        {
            if (!moving) return;
            var p = transform.position;
            // Moves at full speed from the first frame and ignores acceleration, which Unity uses
            // to speed up and slow down.
            transform.position = Vector3.MoveTowards(p, new Vector3(destination.x, p.y, destination.z), speed * Time.deltaTime);
        }
    }

    public class NavMeshObstacle : Behaviour { }
}
