/*
 * Samples positions and tests containment for box or sphere zones described by ZoneData. Every
 * public query first runs UpdateValuesIfNeed, which caches position, rotation, extents and radius
 * from the transform: once for static zones and once per frame for dynamic ones. Sampling maps a
 * normalized vector with components in -0.5..0.5 into zone-local space, then into world space.
 */
using SelviVio.Libs.GeometryLib.Model.Data;
using UnityEngine;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.Libs.GeometryLib.Model.Utils
{
    public static class ZoneUtil
    {
        public static Vector3 GetPosition(ZoneData data, Vector3 normalized)
        {
            UpdateValuesIfNeed(data);

            Vector3 local = data._shape switch
            {
                Enumerations.ZoneShape.Sphere => GetLocalInSphere(data.Radius, normalized),
                _ => GetLocalInBox(data.Extents * 2f, normalized)
            };

            return data.Position.ToWorldUnscaled(data.Rotation, local);
        }

        public static Pose GetRandomPose(ZoneData data)
        {
            // Y is zero, so random samples lie on the zone's local horizontal plane through its
            // center.
            Vector3 normalized = new Vector3(Random.value - 0.5f, 0, Random.value - 0.5f);
            return new Pose(GetPosition(data, normalized), data.Rotation);
        }

        public static bool IsInZone(this ZoneData data, Vector3 p)
        {
            UpdateValuesIfNeed(data);

            return data._shape switch
            {
                Enumerations.ZoneShape.Sphere => (p - data.Position).sqrMagnitude <= data.Radius * data.Radius,
                _ => IsInBox(data, p)
            };
        }

        public static void UpdateValues(ZoneData data)
        {
            Quaternion rotation = data._transform.rotation;
            data.Extents = data._bounds.extents;
            // Spheres take only the x extent as their radius.
            data.Radius = data.Extents.x;
            // _angles is applied on top of the transform rotation, but the bounds center below is
            // rotated by the transform rotation alone.
            data.Rotation = Quaternion.Euler(data._angles) * rotation;
            data.RotationInv = Quaternion.Inverse(data.Rotation);
            data.Position = data._transform.position.ToWorldUnscaled(rotation, data._bounds.center);
            data.LastUpdateValuesFrame = Time.frameCount;
        }

        private static void UpdateValuesIfNeed(ZoneData data)
        {
            // Static zones compare against 0, so they refresh only while the cache still holds -1.
            if (data.LastUpdateValuesFrame < (data._isDynamic ? Time.frameCount : 0))
                UpdateValues(data);
        }

        private static Vector3 GetLocalInBox(Vector3 size, Vector3 normalized) => new Vector3(size.x * normalized.x, size.y * normalized.y, size.z * normalized.z);

        /// <summary>
        /// Scales the unit direction by the largest absolute component times the diameter. For
        /// example, (0.5,0,0) gives r along x and (0.25,0,0.25) gives 0.5r along the diagonal. A
        /// zero vector yields the center.
        /// </summary>
        private static Vector3 GetLocalInSphere(float radius, Vector3 normalized) => Mathf.Max(Mathf.Abs(normalized.x), Mathf.Abs(normalized.y), Mathf.Abs(normalized.z)) * 2f * radius * normalized.normalized;

        private static bool IsInBox(ZoneData data, Vector3 p)
        {
            Vector3 pLocal = data.Position.ToLocalUnscaled(data.RotationInv, p);
            return (pLocal.x > 0 ? pLocal.x : -pLocal.x) <= data.Extents.x && (pLocal.y > 0 ? pLocal.y : -pLocal.y) <= data.Extents.y && (pLocal.z > 0 ? pLocal.z : -pLocal.z) <= data.Extents.z;
        }
    }
}
