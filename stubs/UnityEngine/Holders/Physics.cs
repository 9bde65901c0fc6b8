// Stand-in for Unity's physics. Raycasts intersect the box, sphere and capsule colliders of the
// scene's active objects (enabled colliders on a layer of the mask, triggers too, as Unity's
// default "queries hit triggers" does), nearest first; as in Unity, a collider that holds the
// ray's origin is not hit. Rigidbody keeps its settings and velocity (AddForce changes the
// velocity as its ForceMode says) but nothing integrates it; MovePosition moves the transform.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ForceMode
    {
        Force = 0,
        Impulse = 1,
        VelocityChange = 2,
        Acceleration = 5,
    }

    public struct RaycastHit
    {
        internal RaycastHit(Collider collider, Ray ray, float distance, Vector3 normal)
        {
            this.collider = collider;
            point = ray.GetPoint(distance);
            this.distance = distance;
            this.normal = normal;
        }

        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; }
        public Transform transform => collider != null ? collider.transform : null;
    }

    public static class Physics
    {
        private const int DefaultRaycastLayers = ~(1 << 2);
        private static readonly List<RaycastHit> Hits = new List<RaycastHit>();

        public static Vector3 gravity { get; set; } = new Vector3(0f, -9.81f, 0f);

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers)
        {
            var found = Cast(new Ray(origin, direction), maxDistance, layerMask) > 0;
            hitInfo = found ? Hits[0] : default;
            return found;
        }

        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers)
        {
            var count = Math.Min(Cast(ray, maxDistance, layerMask), results.Length);
            Hits.CopyTo(0, results, 0, count);
            return count;
        }

        /// <summary>Fills Hits with the colliders that the ray meets within maxDistance, nearest first.</summary>
        private static int Cast(Ray ray, float maxDistance, int layerMask)
        {
            Hits.Clear();
            foreach (var go in GameObject.SceneObjects)
            {
                if (go.IsDestroyed || (layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy) continue;
                foreach (var component in go.Components)
                    if (component is Collider collider && collider.enabled && collider.Raycast(ray, out var hit, maxDistance))
                        Hits.Add(hit);
            }
            Hits.Sort((a, b) => a.distance.CompareTo(b.distance));
            return Hits.Count;
        }
    }

    /// <summary>A collider's shape; Raycast meets it in world space, from its transform's position, rotation and scale.</summary>
    public abstract class Collider : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Vector3 m_Center;

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public Vector3 center
        {
            get => m_Center;
            set => m_Center = value;
        }

        public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default;
            if (!Intersect(ray, out var distance, out var normal) || distance > maxDistance) return false;
            hitInfo = new RaycastHit(this, ray, distance, normal);
            return true;
        }

        /// <summary>The distance along the ray to where it enters the shape, and the surface normal there.</summary>
        private protected abstract bool Intersect(Ray ray, out float distance, out Vector3 normal);

        private protected static float MaxAbs(float a, float b) => Mathf.Max(Mathf.Abs(a), Mathf.Abs(b));

        /// <summary>Where a ray from outside the sphere enters it.</summary>
        private protected static bool IntersectSphere(Ray ray, Vector3 center, float radius, out float distance)
        {
            var offset = ray.origin - center;
            var b = Vector3.Dot(offset, ray.direction);
            var disc = b * b - offset.sqrMagnitude + radius * radius;
            distance = -b - Mathf.Sqrt(Mathf.Max(disc, 0f));
            return disc >= 0f && distance >= 0f;
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 size
        {
            get => m_Size;
            set => m_Size = value;
        }

        /// <summary>The slab test in the box's local space, where the ray's parameter is still the world distance.</summary>
        private protected override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            var origin = transform.InverseTransformPoint(ray.origin) - center;
            var direction = transform.InverseTransformVector(ray.direction);
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            var axis = 0;
            for (var i = 0; i < 3; i++)
            {
                var half = Mathf.Abs(m_Size[i]) / 2f;
                if (Mathf.Abs(direction[i]) < 1e-9f)
                {
                    if (Mathf.Abs(origin[i]) > half) far = float.NegativeInfinity;
                    continue;
                }
                var t1 = (-half - origin[i]) / direction[i];
                var t2 = (half - origin[i]) / direction[i];
                if (Mathf.Min(t1, t2) > near)
                {
                    near = Mathf.Min(t1, t2);
                    axis = i;
                }
                far = Mathf.Min(far, Mathf.Max(t1, t2));
            }
            var local = Vector3.zero;
            local[axis] = -Mathf.Sign(direction[axis]);
            normal = transform.TransformDirection(local);
            distance = near;
            return near >= 0f && near <= far;
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] private float m_Radius = 0.5f;

        public float radius
        {
            get => m_Radius;
            set => m_Radius = value;
        }

        /// <summary>Scaled by the largest of the transform's scales, as Unity keeps a sphere round.</summary>
        private protected override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            var scale = transform.lossyScale;
            var middle = transform.TransformPoint(center);
            var hit = IntersectSphere(ray, middle, m_Radius * MaxAbs(scale.x, MaxAbs(scale.y, scale.z)), out distance);
            normal = (ray.GetPoint(distance) - middle).normalized;
            return hit;
        }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_Height = 2f;
        [SerializeField] private int m_Direction = 1;

        public float radius
        {
            get => m_Radius;
            set => m_Radius = value;
        }

        public float height
        {
            get => m_Height;
            set => m_Height = value;
        }

        /// <summary>The axis: 0 for X, 1 for Y, 2 for Z.</summary>
        public int direction
        {
            get => m_Direction;
            set => m_Direction = value;
        }

        /// <summary>
        /// The first of where the ray enters the side or either end's sphere. The height scales
        /// with the axis's scale, the radius with the largest of the other two, as in Unity.
        /// </summary>
        private protected override bool Intersect(Ray ray, out float distance, out Vector3 normal)
        {
            var scale = transform.lossyScale;
            var local = Vector3.zero;
            local[m_Direction] = 1f;
            var axis = transform.TransformDirection(local);
            var radius = m_Radius * MaxAbs(scale[(m_Direction + 1) % 3], scale[(m_Direction + 2) % 3]);
            var half = Mathf.Max(m_Height * Mathf.Abs(scale[m_Direction]) / 2f - radius, 0f);
            var start = transform.TransformPoint(center) - axis * half;
            distance = float.PositiveInfinity;
            normal = Vector3.zero;
            if ((ray.origin - Nearest(start, axis, half, ray.origin)).sqrMagnitude <= radius * radius) return false;

            if (IntersectSphere(ray, start, radius, out var t)) distance = t;
            if (IntersectSphere(ray, start + axis * (2f * half), radius, out t)) distance = Mathf.Min(distance, t);
            // The side: the ray and its offset taken across the axis meet the circle of the radius.
            var offset = Vector3.ProjectOnPlane(ray.origin - start, axis);
            var across = Vector3.ProjectOnPlane(ray.direction, axis);
            var a = across.sqrMagnitude;
            var b = Vector3.Dot(offset, across);
            var disc = b * b - a * (offset.sqrMagnitude - radius * radius);
            if (a > 1e-12f && disc >= 0f)
            {
                t = (-b - Mathf.Sqrt(disc)) / a;
                var along = Vector3.Dot(ray.GetPoint(t) - start, axis);
                if (t >= 0f && along >= 0f && along <= 2f * half) distance = Mathf.Min(distance, t);
            }
            if (float.IsPositiveInfinity(distance)) return false;
            var point = ray.GetPoint(distance);
            normal = (point - Nearest(start, axis, half, point)).normalized;
            return true;
        }

        private static Vector3 Nearest(Vector3 start, Vector3 axis, float half, Vector3 point) =>
            start + axis * Mathf.Clamp(Vector3.Dot(point - start, axis), 0f, 2f * half);
    }

    public class Rigidbody : Component
    {
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private float m_Drag;
        [SerializeField] private bool m_IsKinematic;

        public float mass { get => m_Mass; set => m_Mass = value; }
        public float drag { get => m_Drag; set => m_Drag = value; }
        public bool isKinematic { get => m_IsKinematic; set => m_IsKinematic = value; }
        public Vector3 velocity { get; set; }

        public Vector3 position
        {
            get => transform.position;
            set => transform.position = value;
        }

        public Quaternion rotation
        {
            get => transform.rotation;
            set => transform.rotation = value;
        }

        /// <summary>Changes the velocity as one physics step of the force would; a kinematic body ignores forces.</summary>
        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            velocity += mode switch
            {
                ForceMode.Impulse => force / m_Mass,
                ForceMode.VelocityChange => force,
                ForceMode.Acceleration => force * Time.fixedDeltaTime,
                _ => force / m_Mass * Time.fixedDeltaTime,
            };
        }

        public void AddForce(float x, float y, float z, ForceMode mode = ForceMode.Force) => AddForce(new Vector3(x, y, z), mode);

        public void MovePosition(Vector3 position) => transform.position = position;

        public void Sleep() => velocity = Vector3.zero;

        public void WakeUp()
        {
        }
    }
}
