/*
 * Random picks from Unity's shared generator: a list element, a symmetric value, a yaw rotation.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PrinoNo.CoreLib.Utils.UnityBased
{
    public static class RandomUtil
    {
        /// <summary>
        /// Throws on an empty list, since Random.Range(0, 0) gives index 0.
        /// </summary>
        public static T GetRandomFrom<T>(this IList<T> list)
        {
            // The int Range excludes its maximum, so the index is 0 to Count - 1.
            return list[Random.Range(0, list.Count)];
        }

        public static float GetRandomPlusMinus(float value)
        {
            return Random.Range(-value, value);
        }

        public static Quaternion GetRandomRotationY()
        {
            // Only the Y angle varies; the rotation stays level.
            return Quaternion.Euler(0f, Random.Range(0f, 360f), 0f);
        }
    }
}
