using System.Collections.Generic;
using UnityEngine;

namespace PrinoNo.CoreLib.Utils.UnityBased
{
    public static class TransformUtil
    {
        /// <summary>
        /// float.MaxValue for an empty list, so a range check against it fails.
        /// </summary>
        public static float GetNearestDistance(List<Transform> transforms, Transform target)
        {
            var result = float.MaxValue;

            foreach (var transform in transforms)
                result = Mathf.Min(result, Vector3.Distance(transform.position, target.position));

            return result;
        }

        /// <summary>
        /// Like TransformPoint, but the transform's scale is ignored.
        /// </summary>
        public static Vector3 ToWorldUnscaled(this Transform transform, Vector3 localPosition)
        {
            return transform.position.ToWorldUnscaled(transform.rotation, localPosition);
        }

        public static Vector3 ToWorldUnscaled(this Vector3 position, Quaternion rotation, Vector3 localPosition)
        {
            return position + rotation * localPosition;
        }

        /// <summary>
        /// Like InverseTransformPoint, but the transform's scale is ignored.
        /// </summary>
        public static Vector3 ToLocalUnscaled(this Transform transform, Vector3 worldPosition)
        {
            return Quaternion.Inverse(transform.rotation) * (worldPosition - transform.position);
        }

        /// <summary>
        /// Takes the inverse rotation, so a caller that keeps it cached does not invert it again.
        /// </summary>
        public static Vector3 ToLocalUnscaled(this Vector3 position, Quaternion rotationInv, Vector3 worldPosition)
        {
            return rotationInv * (worldPosition - position);
        }
    }
}
