/*
 * Builds three shared meshes from fixed data: a cube of side 1, a flat 32-sector disk of radius
 * 0.5, and one triangle larger than the square from -1 to 1. Each public property passes GetMesh
 * its mesh field and its ready flag by reference, together with an action that writes vertices and
 * indices into that field. The actions read the fields directly, so each one may run only after
 * its field holds a Mesh.
 */
namespace PrinoNo.RenderingLib.Constants
{
    using System.Collections.Generic;
    using UnityEngine;

    public static partial class MeshPrimitives
    {
        /// <summary>
        /// Sets the disk's rim vertex count. The disk gets 1 + N vertices and 3N indices, so 32
        /// gives 33 vertices and 96 indices.
        /// </summary>
        private const int NumDiskSectors = 32;

        /// <summary>
        /// Holds thirty-six indices, two triangles per face, into the eight CubeVertices. Corners
        /// are shared between faces, so each corner has one position for all three faces that touch
        /// it.
        /// </summary>
        public static readonly int[] CubeIndices = new[]
        {
            0, 1, 2, // front: triangle 1
            0, 2, 3, // front: triangle 2
            3, 2, 6, // right: triangle 1
            3, 6, 7, // right: triangle 2
            7, 6, 5, // back: triangle 1
            7, 5, 4, // back: triangle 2
            4, 5, 1, // left: triangle 1
            4, 1, 0, // left: triangle 2
            1, 5, 6, // top: triangle 1
            1, 6, 2, // top: triangle 2
            4, 0, 3, // bottom: triangle 1
            4, 3, 7 // bottom: triangle 2
        };

        /// <summary>
        /// Corners of a cube of side 1 centered on the origin. The indices above depend on this
        /// order: for example, vertices 0 to 3 form the z = -0.5 face.
        /// </summary>
        private static readonly List<Vector3> CubeVertices = new()
        {
            new Vector3(-0.5f, -0.5f, -0.5f),
            new Vector3(-0.5f, 0.5f, -0.5f),
            new Vector3(0.5f, 0.5f, -0.5f),
            new Vector3(0.5f, -0.5f, -0.5f),
            new Vector3(-0.5f, -0.5f, 0.5f),
            new Vector3(-0.5f, 0.5f, 0.5f),
            new Vector3(0.5f, 0.5f, 0.5f),
            new Vector3(0.5f, -0.5f, 0.5f)
        };

        private static Mesh _cube;
        private static Mesh _disk;
        private static Mesh _fullscreenTriangle;

        private static bool _isReadyCube;
        private static bool _isReadyDisk;
        private static bool _isReadyFullscreenTriangle;

        private static readonly System.Action SetCube = () =>
        {
            _cube.SetVertices(CubeVertices);
            // Passing false skips recalculating the mesh bounds in this call.
            _cube.SetIndices(CubeIndices, MeshTopology.Triangles, 0, false);
        };

        private static readonly System.Action SetDisk = () =>
        {
            List<Vector3> vertices = new()
            {
                Vector3.zero
            };
            List<int> indices = new();
            for (int i = 0; i < NumDiskSectors; i++)
            {
                // Angles are evenly spaced around the circle. For example, i = 8 gives a quarter
                // turn and the rim point (0, 0, 0.5).
                float angle = 2 * Mathf.PI * i / NumDiskSectors;
                float x = Mathf.Cos(angle) * 0.5f;
                float z = Mathf.Sin(angle) * 0.5f;
                vertices.Add(new Vector3(x, 0, z));

                // Each sector is the triangle center, next rim vertex, current rim vertex. Rim
                // vertex i sits at index 1 + i, and the last sector wraps back to index 1, so i =
                // 31 gives 0, 1, 32.
                indices.Add(0);
                indices.Add(i < NumDiskSectors - 1
                    ? 2 + i
                    : 1);
                indices.Add(1 + i);
            }

            _disk.SetVertices(vertices);
            _disk.SetTriangles(indices, 0);
        };

        private static readonly System.Action SetFullscreenTriangle = () =>
        {
            // Covers x and y from -1 to 1, because the long edge runs along x + y = 2 and passes
            // through the corner (1, 1).
            _fullscreenTriangle.SetVertices(new List<Vector3>
            {
                new Vector3(-1.0f, -1.0f, 0.0f),
                new Vector3(3.0f, -1.0f, 0.0f),
                new Vector3(-1.0f, 3.0f, 0.0f)
            });

            _fullscreenTriangle.SetIndices(new[] {0, 1, 2}, MeshTopology.Triangles, 0, false);
        };

        public static Mesh Cube => GetMesh(ref _cube, ref _isReadyCube, SetCube);

        public static Mesh Disk => GetMesh(ref _disk, ref _isReadyDisk, SetDisk);

        public static Mesh FullscreenTriangle => GetMesh(
            ref _fullscreenTriangle,
            ref _isReadyFullscreenTriangle,
            SetFullscreenTriangle
        );
    }
}
