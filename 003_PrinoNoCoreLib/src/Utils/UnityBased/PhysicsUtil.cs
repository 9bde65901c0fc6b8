using UnityEngine;

namespace PrinoNo.CoreLib.Utils.UnityBased
{
    public static class PhysicsUtil
    {
        /// <summary>
        /// One shared buffer for non-allocating casts; each cast overwrites it.
        /// </summary>
        public static readonly RaycastHit[] Results = new RaycastHit[64];

        public static int GetLayerMask(int layer)
        {
            return 1 << layer;
        }

        public static bool Contains(LayerMask mask, int layer)
        {
            return (mask & GetLayerMask(layer)) != 0;
        }
    }
}
