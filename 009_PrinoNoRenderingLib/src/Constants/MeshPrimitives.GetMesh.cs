namespace PrinoNo.RenderingLib.Constants
{
    using System;
    using UnityEngine;

    public static partial class MeshPrimitives
    {
        /// <summary>
        /// Creates the mesh on first use (or again after it was destroyed) and runs its fill action
        /// once on it; later calls return the same mesh.
        /// </summary>
        private static Mesh GetMesh(ref Mesh mesh, ref bool isReady, Action init)
        {
            if (mesh == null)
            {
                mesh = new Mesh();
                isReady = false;
            }

            if (!isReady)
            {
                init();
                isReady = true;
            }

            return mesh;
        }
    }
}
