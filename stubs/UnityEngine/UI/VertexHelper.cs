// Stand-in for UnityEngine.UI's VertexHelper and UIVertex: the vertex and index lists a Graphic
// fills in OnPopulateMesh.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    [Serializable]
    public struct UIVertex
    {
        public Vector3 position;
        public Vector3 normal;
        public Vector4 tangent;
        public Color32 color;
        public Vector4 uv0;
        public Vector4 uv1;
        public Vector4 uv2;
        public Vector4 uv3;

        public static UIVertex simpleVert = new UIVertex
        {
            position = Vector3.zero,
            normal = Vector3.back,
            tangent = new Vector4(1f, 0f, 0f, -1f),
            color = new Color32(255, 255, 255, 255),
        };
    }
}

namespace UnityEngine.UI
{
    public class VertexHelper : IDisposable
    {
        /// <summary>
        /// Positions and Indices are exposed internally so that mesh readers can take them
        /// directly, and this stub has no FillMesh, which Unity's VertexHelper uses to copy its
        /// data into a Mesh.
        /// </summary>
        internal readonly List<Vector3> Positions = new List<Vector3>();
        private readonly List<Color32> _colors = new List<Color32>();
        private readonly List<Vector4> _uv0 = new List<Vector4>();
        private readonly List<Vector4> _uv1 = new List<Vector4>();
        private readonly List<Vector4> _uv2 = new List<Vector4>();
        private readonly List<Vector4> _uv3 = new List<Vector4>();
        private readonly List<Vector3> _normals = new List<Vector3>();
        private readonly List<Vector4> _tangents = new List<Vector4>();
        internal readonly List<int> Indices = new List<int>();

        public int currentVertCount => Positions.Count;

        public void Clear()
        {
            Positions.Clear();
            _colors.Clear();
            _uv0.Clear();
            _uv1.Clear();
            _uv2.Clear();
            _uv3.Clear();
            _normals.Clear();
            _tangents.Clear();
            Indices.Clear();
        }

        public void Dispose() => Clear();

        public void PopulateUIVertex(ref UIVertex vertex, int i)
        {
            vertex.position = Positions[i];
            vertex.color = _colors[i];
            vertex.uv0 = _uv0[i];
            vertex.uv1 = _uv1[i];
            vertex.uv2 = _uv2[i];
            vertex.uv3 = _uv3[i];
            vertex.normal = _normals[i];
            vertex.tangent = _tangents[i];
        }

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0, Vector4 uv1, Vector4 uv2, Vector4 uv3, Vector3 normal, Vector4 tangent)
        {
            Positions.Add(position);
            _colors.Add(color);
            _uv0.Add(uv0);
            _uv1.Add(uv1);
            _uv2.Add(uv2);
            _uv3.Add(uv3);
            _normals.Add(normal);
            _tangents.Add(tangent);
        }

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0, Vector4 uv1, Vector3 normal, Vector4 tangent) =>
            AddVert(position, color, uv0, uv1, Vector4.zero, Vector4.zero, normal, tangent);

        public void AddVert(Vector3 position, Color32 color, Vector4 uv0) =>
            AddVert(position, color, uv0, Vector4.zero, UIVertex.simpleVert.normal, UIVertex.simpleVert.tangent);

        public void AddVert(UIVertex v) => AddVert(v.position, v.color, v.uv0, v.uv1, v.uv2, v.uv3, v.normal, v.tangent);

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            Indices.Add(idx0);
            Indices.Add(idx1);
            Indices.Add(idx2);
        }
    }
}
