/*
 * Serializable zone settings (shape, box bounds, extra Euler angles and an anchor transform), plus
 * non-serialized world values that ZoneUtil caches from them.
 */
using SelviVio.Libs.GeometryLib.Model.Enumerations;
using System;
using UnityEngine;

namespace SelviVio.Libs.GeometryLib.Model.Data
{
    [Serializable]
    public class ZoneData
    {
        public bool _isDynamic;

        public Vector3 _angles;
        public ZoneShape _shape;
        public Bounds _bounds = new Bounds(Vector3.zero, Vector3.one);

        public Transform _transform;

        [NonSerialized] public Vector3 Extents;
        [NonSerialized] public float Radius;
        [NonSerialized] public Vector3 Position;
        [NonSerialized] public Quaternion Rotation;
        [NonSerialized] public Quaternion RotationInv;
        /// <summary>
        /// Starts at -1 so that the first query always fills the cache.
        /// </summary>
        [NonSerialized] public int LastUpdateValuesFrame = -1;
    }
}
