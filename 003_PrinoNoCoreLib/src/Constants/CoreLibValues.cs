/*
 * Shared read-only (0.5, 0.5) and (0.5, 0.5, 0.5) vectors, built once.
 */
using UnityEngine;

namespace PrinoNo.CoreLib.Constants
{
    public static class CoreLibValues
    {
        public static readonly Vector2 Half2 = new Vector2(0.5f, 0.5f);
        public static readonly Vector3 Half3 = new Vector3(0.5f, 0.5f, 0.5f);
    }
}
