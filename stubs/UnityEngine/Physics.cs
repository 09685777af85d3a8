// Stand-in for the Unity engine (UnityEngine): physics. Nothing falls or collides; colliders keep
// their shape and raycasts are answered against the enabled colliders of the active objects in the
// scene by their bounds (axis-aligned boxes). Rigidbodies keep the state code sets. The layers are
// the ones the game's project settings name.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }
    public enum ForceMode { Force, Acceleration, Impulse, VelocityChange }
    public enum CollisionDetectionMode { Discrete, Continuous, ContinuousDynamic, ContinuousSpeculative }

    public struct LayerMask
    {
        /// <summary>The project's layers, by number.</summary>
        static readonly Dictionary<string, int> layers = new Dictionary<string, int>
        {
            { "Default", 0 }, { "TransparentFX", 1 }, { "Ignore Raycast", 2 }, { "Water", 4 }, { "UI", 5 },
            { "Ground", 8 }, { "Players", 9 }, { "3DUI", 10 }, { "Checkpoints", 11 }, { "FX", 12 },
            { "Untouchable", 14 }, { "Ally", 15 }, { "EPlayers", 17 }
        };
        public static int NameToLayer(string layerName) { return layers.TryGetValue(layerName, out int layer) ? layer : -1; }
    }

    public struct Bounds
    {
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public Vector3 center { get; set; }
        public Vector3 size { get; set; }
        public Vector3 extents { get { return size * 0.5f; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }
        public bool Contains(Vector3 p) { return p.x >= min.x && p.x <= max.x && p.y >= min.y && p.y <= max.y && p.z >= min.z && p.z <= max.z; }

        /// <summary>The distance along the ray to where it enters the box, when it does.</summary>
        public bool IntersectRay(Ray ray, out float distance)
        {
            float near = 0, far = float.MaxValue;
            distance = 0;
            for (int i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], lo = min[i], hi = max[i];
                if (Math.Abs(d) < 1e-6f) { if (o < lo || o > hi) return false; continue; }
                float t1 = (lo - o) / d, t2 = (hi - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
                if (near > far) return false;
            }
            distance = near;
            return true;
        }
    }

    public struct Ray
    {
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
        public Vector3 origin { get; set; }
        public Vector3 direction { get; set; }
        public Vector3 GetPoint(float distance) { return origin + direction * distance; }
    }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
        public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
        public Vector3 point { get; internal set; }
        public float distance { get; internal set; }
    }

    public class Collider : Component
    {
        public bool enabled { get; set; } = true;
        public bool isTrigger { get; set; }
        public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }
        /// <summary>The shape's box in world space, scaled by the object.</summary>
        public Bounds bounds { get { return new Bounds(transform.TransformPoint(Center), Vector3.Scale(Size, Abs(transform.lossyScale))); } }
        internal virtual Vector3 Center { get { return Vector3.zero; } }
        internal virtual Vector3 Size { get { return Vector3.one; } }
        static Vector3 Abs(Vector3 v) { return new Vector3(Math.Abs(v.x), Math.Abs(v.y), Math.Abs(v.z)); }
    }

    public class BoxCollider : Collider
    {
        public Vector3 center { get; set; }
        public Vector3 size { get; set; } = Vector3.one;
        internal override Vector3 Center { get { return center; } }
        internal override Vector3 Size { get { return size; } }
    }

    /// <summary>Upright (along Y), as the game's characters use it.</summary>
    public class CapsuleCollider : Collider
    {
        public Vector3 center { get; set; }
        public float radius { get; set; } = 0.5f;
        public float height { get; set; } = 2f;
        internal override Vector3 Center { get { return center; } }
        internal override Vector3 Size { get { return new Vector3(radius * 2, Math.Max(height, radius * 2), radius * 2); } }
    }

    /// <summary>Its mesh is missing art: it answers as a unit box.</summary>
    public class MeshCollider : Collider
    {
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity { get; set; }
        public CollisionDetectionMode collisionDetectionMode { get; set; }
        /// <summary>
        /// Sets the rotation at once here, while Unity applies MoveRotation during the next physics
        /// step.
        /// </summary>
        public void MoveRotation(Quaternion rot) { transform.rotation = rot; }
        /// <summary>
        /// Empty: no force is applied and velocity stays as it was, unlike Unity, which pushes the
        /// body away from explosionPosition.
        /// </summary>
        public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier = 0f, ForceMode mode = ForceMode.Force) { }
    }

    public class Collision
    {
        public Collider collider { get; internal set; }
        public GameObject gameObject { get { return collider != null ? collider.gameObject : null; } }
        public Transform transform { get { return collider != null ? collider.transform : null; } }
    }

    public static class Physics
    {
        public const int DefaultRaycastLayers = ~(1 << 2);

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = RaycastAll(ray, maxDistance, layerMask, queryTriggerInteraction);
            hitInfo = hits.FirstOrDefault();
            return hits.Length > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers)
        {
            return RaycastAll(new Ray(origin, direction), maxDistance, layerMask).Length > 0;
        }

        /// <summary>Every hit, nearest first.</summary>
        static RaycastHit[] RaycastAll(Ray ray, float maxDistance = float.PositiveInfinity, int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var hits = new List<RaycastHit>();
            foreach (Collider c in Engine.FindObjects(typeof(Collider)))
            {
                if (!c.enabled || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && queryTriggerInteraction == QueryTriggerInteraction.Ignore) continue;
                // IntersectRay clamps the entry distance at 0, so a collider that contains the
                // ray's origin is hit at distance 0 here. Unity's raycasts don't detect colliders
                // whose inside holds the ray's origin.
                if (c.bounds.IntersectRay(ray, out float distance) && distance <= maxDistance)
                    hits.Add(new RaycastHit { collider = c, distance = distance, point = ray.GetPoint(distance) });
            }
            return hits.OrderBy(h => h.distance).ToArray();
        }
    }
}
