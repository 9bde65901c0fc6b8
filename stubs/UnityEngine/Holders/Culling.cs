// Stand-in for Unity's Light, LODGroup/LOD and CullingGroup: holders that keep what is set. A
// CullingGroup does compute, once a frame, each sphere's distance band from its reference point
// and raises onStateChanged when a band changes (every sphere counts as visible: there is no
// view to cull against).
using System;
using System.Linq;

namespace UnityEngine
{
    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2,
        Area = 3,
        Rectangle = 3,
        Disc = 4,
    }

    public enum LightShadows
    {
        None = 0,
        Hard = 1,
        Soft = 2,
    }

    public sealed class Light : Behaviour
    {
        [SerializeField] private LightType m_Type = LightType.Point;
        [SerializeField] private Color m_Color = Color.white;
        [SerializeField] private float m_Intensity = 1f;
        [SerializeField] private float m_Range = 10f;
        [SerializeField] private LightShadows m_Shadows;
        [SerializeField] private int m_CullingMask = -1;

        public LightType type { get => m_Type; set => m_Type = value; }
        public Color color { get => m_Color; set => m_Color = value; }
        public float intensity { get => m_Intensity; set => m_Intensity = value; }
        public float range { get => m_Range; set => m_Range = value; }
        public LightShadows shadows { get => m_Shadows; set => m_Shadows = value; }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
    }

    [Serializable]
    public struct LOD
    {
        public float screenRelativeTransitionHeight;
        public float fadeTransitionWidth;
        public Renderer[] renderers;

        public LOD(float screenRelativeTransitionHeight, Renderer[] renderers)
        {
            this.screenRelativeTransitionHeight = screenRelativeTransitionHeight;
            fadeTransitionWidth = 0f;
            this.renderers = renderers;
        }
    }

    public class LODGroup : Component
    {
        [SerializeField] private LOD[] m_LODs = Array.Empty<LOD>();
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private float m_Size = 1f;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public float size { get => m_Size; set => m_Size = value; }

        /// <summary>A copy, as in Unity: edits take effect only through SetLODs.</summary>
        public LOD[] GetLODs() => Copy(m_LODs);

        public void SetLODs(LOD[] lods) => m_LODs = Copy(lods ?? Array.Empty<LOD>());

        private static LOD[] Copy(LOD[] lods) =>
            lods.Select(l => new LOD(l.screenRelativeTransitionHeight, l.renderers == null ? null : (Renderer[])l.renderers.Clone())
            {
                fadeTransitionWidth = l.fadeTransitionWidth,
            }).ToArray();
    }

    public struct BoundingSphere
    {
        public Vector3 position;
        public float radius;

        public BoundingSphere(Vector3 pos, float rad)
        {
            position = pos;
            radius = rad;
        }

        public BoundingSphere(Vector4 packedSphere)
        {
            position = new Vector3(packedSphere.x, packedSphere.y, packedSphere.z);
            radius = packedSphere.w;
        }
    }

    public struct CullingGroupEvent
    {
        internal CullingGroupEvent(int index, int currentDistance, bool wasVisible, bool isVisible)
        {
            this.index = index;
            this.currentDistance = currentDistance;
            this.wasVisible = wasVisible;
            this.isVisible = isVisible;
        }

        public int index { get; }
        public bool isVisible { get; }
        public bool wasVisible { get; }
        public int currentDistance { get; }
    }

    public class CullingGroup : IDisposable
    {
        public delegate void StateChanged(CullingGroupEvent sphere);

        private BoundingSphere[] _spheres = Array.Empty<BoundingSphere>();
        private int _count;
        private float[] _distances = Array.Empty<float>();
        private Transform _referenceTransform;
        private Vector3 _referencePoint;
        private int[] _bands = Array.Empty<int>();
        private bool[] _known = Array.Empty<bool>();
        private bool _disposed;

        public CullingGroup()
        {
            FrameHooks.Add(() =>
            {
                if (_disposed) return false;
                if (enabled) Evaluate();
                return true;
            });
        }

        public bool enabled { get; set; } = true;
        /// <summary>
        /// Kept but never read: spheres are not culled against this camera here, whereas in Unity
        /// its view decides which spheres are visible.
        /// </summary>
        public Camera targetCamera { get; set; }
        public StateChanged onStateChanged { get; set; }

        public void Dispose()
        {
            _disposed = true;
            onStateChanged = null;
        }

        /// <summary>The array is kept, not copied: later changes to its elements are seen, as in Unity.</summary>
        public void SetBoundingSpheres(BoundingSphere[] array)
        {
            _spheres = array ?? Array.Empty<BoundingSphere>();
            _count = _spheres.Length;
        }

        public void SetBoundingSphereCount(int count) => _count = Math.Clamp(count, 0, _spheres.Length);

        /// <summary>Band i holds the spheres nearer than distances[i]; the last band, distances.Length, holds the rest.</summary>
        public void SetBoundingDistances(float[] distances) => _distances = distances == null ? Array.Empty<float>() : (float[])distances.Clone();

        public void SetDistanceReferencePoint(Transform transform) => _referenceTransform = transform;

        public void SetDistanceReferencePoint(Vector3 point)
        {
            _referenceTransform = null;
            _referencePoint = point;
        }

        public int GetDistance(int index) => index >= 0 && index < _bands.Length ? _bands[index] : 0;

        private int BandOf(BoundingSphere sphere, Vector3 reference)
        {
            var distance = Math.Max(0f, Vector3.Distance(sphere.position, reference) - sphere.radius);
            for (var i = 0; i < _distances.Length; i++)
                if (distance < _distances[i]) return i;
            return _distances.Length;
        }

        private void Evaluate()
        {
            if (_bands.Length != _count)
            {
                Array.Resize(ref _bands, _count);
                Array.Resize(ref _known, _count);
            }
            var reference = _referenceTransform != null ? _referenceTransform.position : _referencePoint;
            for (var i = 0; i < _count && !_disposed; i++)
            {
                var band = BandOf(_spheres[i], reference);
                if (_known[i] && _bands[i] == band) continue;
                // wasVisible is false only on a sphere's first evaluation. So each sphere raises
                // one event when it is first seen, and later ones only when its band changes.
                // Unity also raises events as spheres enter or leave the camera's view.
                var change = new CullingGroupEvent(i, band, _known[i], true);
                _bands[i] = band;
                _known[i] = true;
                onStateChanged?.Invoke(change);
            }
        }
    }
}
