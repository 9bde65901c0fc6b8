// Stand-in for Unity's Mesh, MeshFilter and the renderers (Renderer, MeshRenderer,
// SkinnedMeshRenderer): holders that keep geometry, materials and flags and draw nothing. A mesh
// checks its indices and computes its bounds and normals; Renderer.material gives this renderer's
// own copy of the shared material on first access, as Unity does.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum MeshTopology
    {
        Triangles = 0,
        Quads = 2,
        Lines = 3,
        LineStrip = 4,
        Points = 5,
    }

    /// <summary>Arrays are replaced, never changed in place, so a member-by-member copy (Object.Instantiate) shares nothing that changes.</summary>
    public sealed class Mesh : Object
    {
        private const int UvChannels = 8;
        private Vector3[] _vertices = Array.Empty<Vector3>();
        private Vector3[] _normals = Array.Empty<Vector3>();
        private Color[] _colors = Array.Empty<Color>();
        private Vector2[][] _uvs = new Vector2[UvChannels][];
        private (int[] indices, MeshTopology topology)[] _subMeshes = { (Array.Empty<int>(), MeshTopology.Triangles) };
        private (string name, float[] frameWeights)[] _blendShapes = Array.Empty<(string, float[])>();

        public Mesh()
        {
            name = string.Empty;
        }

        public Bounds bounds { get; set; }

        public Vector3[] vertices
        {
            get => (Vector3[])_vertices.Clone();
            set => _vertices = value == null ? Array.Empty<Vector3>() : (Vector3[])value.Clone();
        }

        public Vector3[] normals
        {
            get => (Vector3[])_normals.Clone();
            set => _normals = value == null ? Array.Empty<Vector3>() : (Vector3[])value.Clone();
        }

        public Color[] colors
        {
            get => (Color[])_colors.Clone();
            set => _colors = value == null ? Array.Empty<Color>() : (Color[])value.Clone();
        }

        public Vector2[] uv
        {
            get => GetUvs(0);
            set => SetUvs(0, value);
        }

        /// <summary>The indices of every triangle submesh, one after another; setting makes one submesh.</summary>
        public int[] triangles
        {
            get => _subMeshes.Where(s => s.topology == MeshTopology.Triangles).SelectMany(s => s.indices).ToArray();
            set
            {
                subMeshCount = 1;
                SetTriangles(value, 0);
            }
        }

        public int subMeshCount
        {
            get => _subMeshes.Length;
            set
            {
                var resized = new (int[], MeshTopology)[Math.Max(0, value)];
                for (var i = 0; i < resized.Length; i++)
                    resized[i] = i < _subMeshes.Length ? _subMeshes[i] : (Array.Empty<int>(), MeshTopology.Triangles);
                _subMeshes = resized;
            }
        }

        public void SetVertices(List<Vector3> inVertices) => vertices = inVertices?.ToArray();

        public void SetVertices(Vector3[] inVertices) => vertices = inVertices;

        private Vector2[] GetUvs(int channel) => (Vector2[])(_uvs[channel] ?? Array.Empty<Vector2>()).Clone();

        private void SetUvs(int channel, Vector2[] value)
        {
            var copy = (Vector2[][])_uvs.Clone();
            copy[channel] = value == null ? null : (Vector2[])value.Clone();
            _uvs = copy;
        }

        public void SetTriangles(int[] triangles, int submesh, bool calculateBounds = true, int baseVertex = 0) =>
            SetIndices(triangles, MeshTopology.Triangles, submesh, calculateBounds, baseVertex);

        public void SetTriangles(List<int> triangles, int submesh, bool calculateBounds = true, int baseVertex = 0) =>
            SetIndices(triangles?.ToArray(), MeshTopology.Triangles, submesh, calculateBounds, baseVertex);

        public void SetIndices(List<int> indices, MeshTopology topology, int submesh, bool calculateBounds = true, int baseVertex = 0) =>
            SetIndices(indices?.ToArray(), topology, submesh, calculateBounds, baseVertex);

        /// <summary>As in Unity, indices that reach past the vertices are refused with an error.</summary>
        public void SetIndices(int[] indices, MeshTopology topology, int submesh, bool calculateBounds = true, int baseVertex = 0)
        {
            if (submesh < 0 || submesh >= _subMeshes.Length)
            {
                Debug.LogError("Failed setting triangles. Submesh index is out of bounds.");
                return;
            }
            var shifted = (indices ?? Array.Empty<int>()).Select(i => i + baseVertex).ToArray();
            if (shifted.Any(i => i < 0 || i >= _vertices.Length))
            {
                Debug.LogError("Failed setting triangles. Some indices are referencing out of bounds vertices.");
                return;
            }
            if (topology == MeshTopology.Triangles && shifted.Length % 3 != 0)
            {
                Debug.LogError("Failed setting triangles. The number of supplied triangle indices must be a multiple of 3.");
                return;
            }
            var copy = ((int[], MeshTopology)[])_subMeshes.Clone();
            copy[submesh] = (shifted, topology);
            _subMeshes = copy;
            if (calculateBounds) RecalculateBounds();
        }

        public int[] GetIndices(int submesh) => (int[])_subMeshes[submesh].indices.Clone();

        public void Clear() => Clear(true);

        public void Clear(bool keepVertexLayout)
        {
            _vertices = Array.Empty<Vector3>();
            _normals = Array.Empty<Vector3>();
            _colors = Array.Empty<Color>();
            _uvs = new Vector2[UvChannels][];
            _subMeshes = new (int[], MeshTopology)[_subMeshes.Length];
            for (var i = 0; i < _subMeshes.Length; i++) _subMeshes[i] = (Array.Empty<int>(), MeshTopology.Triangles);
            bounds = default;
        }

        public void RecalculateBounds()
        {
            if (_vertices.Length == 0)
            {
                bounds = default;
                return;
            }
            var b = new Bounds(_vertices[0], Vector3.zero);
            foreach (var v in _vertices) b.Encapsulate(v);
            bounds = b;
        }

        /// <summary>
        /// This stub gives no way to add blend shapes, so for any mesh the count is always 0 and
        /// GetBlendShapeName always throws; Unity adds them with Mesh.AddBlendShapeFrame.
        /// </summary>
        public int blendShapeCount => _blendShapes.Length;

        public string GetBlendShapeName(int shapeIndex)
        {
            if (shapeIndex < 0 || shapeIndex >= _blendShapes.Length) throw new ArgumentException("Index out of bounds.", nameof(shapeIndex));
            return _blendShapes[shapeIndex].name;
        }
    }

    public sealed class MeshFilter : Component
    {
        [SerializeField] private Mesh m_Mesh;
        private Mesh _instance;

        public Mesh sharedMesh
        {
            get => m_Mesh;
            set => m_Mesh = value;
        }

        /// <summary>This filter's own copy of the shared mesh, made on first access (an empty mesh when none is set).</summary>
        public Mesh mesh
        {
            get
            {
                if (m_Mesh != null && ReferenceEquals(m_Mesh, _instance)) return m_Mesh;
                _instance = m_Mesh != null ? Instantiate(m_Mesh) : new Mesh();
                _instance.name = (m_Mesh != null ? m_Mesh.name : string.Empty) + " Instance";
                return m_Mesh = _instance;
            }
            set => m_Mesh = value;
        }
    }

    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material[] m_Materials = Array.Empty<Material>();
        [SerializeField] private uint m_RenderingLayerMask = 1;
        [SerializeField] private bool m_ReceiveShadows = true;
        [SerializeField] private int m_SortingOrder;
        private readonly HashSet<Material> _instances = new HashSet<Material>();

        public bool enabled
        {
            get => m_Enabled;
            set => m_Enabled = value;
        }

        public bool forceRenderingOff { get; set; }

        public uint renderingLayerMask
        {
            get => m_RenderingLayerMask;
            set => m_RenderingLayerMask = value;
        }

        public bool receiveShadows
        {
            get => m_ReceiveShadows;
            set => m_ReceiveShadows = value;
        }

        public int sortingOrder
        {
            get => m_SortingOrder;
            set => m_SortingOrder = value;
        }

        /// <summary>Whether it would be drawn: enabled, not forced off and on an active object (no camera culling).</summary>
        public bool isVisible => m_Enabled && !forceRenderingOff && gameObject.activeInHierarchy;

        public Material sharedMaterial
        {
            get => m_Materials.Length > 0 ? m_Materials[0] : null;
            set
            {
                var copy = m_Materials.Length > 0 ? (Material[])m_Materials.Clone() : new Material[1];
                copy[0] = value;
                m_Materials = copy;
            }
        }

        /// <summary>A copy of the array, as in Unity: changing it changes nothing until it is assigned back.</summary>
        public Material[] sharedMaterials
        {
            get => (Material[])m_Materials.Clone();
            set => m_Materials = value == null ? Array.Empty<Material>() : (Material[])value.Clone();
        }

        /// <summary>The first material as this renderer's own copy, made from the shared one on first access.</summary>
        public Material material
        {
            get
            {
                if (m_Materials.Length == 0) return null;
                OwnMaterial(0);
                return m_Materials[0];
            }
            set => sharedMaterial = value;
        }

        public Material[] materials
        {
            get
            {
                for (var i = 0; i < m_Materials.Length; i++) OwnMaterial(i);
                return sharedMaterials;
            }
            set => sharedMaterials = value;
        }

        private void OwnMaterial(int index)
        {
            var shared = m_Materials[index];
            if (shared == null || _instances.Contains(shared)) return;
            var instance = new Material(shared) { name = shared.name + " (Instance)" };
            _instances.Add(instance);
            var copy = (Material[])m_Materials.Clone();
            copy[index] = instance;
            m_Materials = copy;
        }

        /// <summary>The mesh bounds in this object's space; a point where there is no mesh.</summary>
        internal virtual Bounds LocalBounds => new Bounds(Vector3.zero, Vector3.zero);

        /// <summary>The world-space box around the local bounds.</summary>
        public Bounds bounds
        {
            get
            {
                var local = LocalBounds;
                var t = transform;
                var result = new Bounds(t.TransformPoint(local.center), Vector3.zero);
                for (var i = 0; i < 8; i++)
                {
                    var corner = local.center + Vector3.Scale(local.extents,
                        new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                    result.Encapsulate(t.TransformPoint(corner));
                }
                return result;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
        internal override Bounds LocalBounds
        {
            get
            {
                var mesh = GetComponent<MeshFilter>()?.sharedMesh;
                return mesh != null ? mesh.bounds : base.LocalBounds;
            }
        }
    }

    public class SkinnedMeshRenderer : Renderer
    {
        [SerializeField] private Mesh m_Mesh;
        [SerializeField] private float[] m_BlendShapeWeights = Array.Empty<float>();
        [SerializeField] private Transform m_RootBone;
        [SerializeField] private Transform[] m_Bones = Array.Empty<Transform>();
        [SerializeField] private bool m_UpdateWhenOffscreen;

        /// <summary>Setting another mesh sets every blend-shape weight back to 0.</summary>
        public Mesh sharedMesh
        {
            get => m_Mesh;
            set
            {
                if (!ReferenceEquals(m_Mesh, value)) m_BlendShapeWeights = new float[value != null ? value.blendShapeCount : 0];
                m_Mesh = value;
            }
        }

        public Transform rootBone
        {
            get => m_RootBone;
            set => m_RootBone = value;
        }

        public Transform[] bones
        {
            get => (Transform[])m_Bones.Clone();
            set => m_Bones = value == null ? Array.Empty<Transform>() : (Transform[])value.Clone();
        }

        public bool updateWhenOffscreen
        {
            get => m_UpdateWhenOffscreen;
            set => m_UpdateWhenOffscreen = value;
        }

        public void SetBlendShapeWeight(int index, float value)
        {
            if (index < 0) return;
            var copy = new float[Math.Max(m_BlendShapeWeights.Length, index + 1)];
            Array.Copy(m_BlendShapeWeights, copy, m_BlendShapeWeights.Length);
            copy[index] = value;
            m_BlendShapeWeights = copy;
        }

        internal override Bounds LocalBounds => m_Mesh != null ? m_Mesh.bounds : base.LocalBounds;
    }
}
