// Stand-in for Unity's ReflectionProbe and its enums (in UnityEngine.Rendering, as in Unity): a
// holder that keeps its settings; RenderProbe gives the probe a blank cube-sized texture and
// reports the render finished on the next frame.
namespace UnityEngine.Rendering
{
    public enum ReflectionProbeMode
    {
        Baked = 0,
        Realtime = 1,
        Custom = 2,
    }

    public enum ReflectionProbeRefreshMode
    {
        OnAwake = 0,
        EveryFrame = 1,
        ViaScripting = 2,
    }

    public enum ReflectionProbeTimeSlicingMode
    {
        AllFacesAtOnce = 0,
        IndividualFaces = 1,
        NoTimeSlicing = 2,
    }

    public enum ReflectionProbeClearFlags
    {
        Skybox = 1,
        SolidColor = 2,
    }

    public enum DefaultReflectionMode
    {
        Skybox = 0,
        Custom = 1,
    }
}

namespace UnityEngine
{
    using UnityEngine.Rendering;

    public sealed class ReflectionProbe : Behaviour
    {
        private static int _nextRenderId;

        [SerializeField] private int m_Resolution = 128;
        [SerializeField] private bool m_HDR = true;
        [SerializeField] private int m_CullingMask = -1;
        [SerializeField] private ReflectionProbeClearFlags m_ClearFlags = ReflectionProbeClearFlags.Skybox;
        [SerializeField] private Color m_BackgroundColor = new Color(0.192f, 0.302f, 0.475f, 0f);
        [SerializeField] private ReflectionProbeMode m_Mode = ReflectionProbeMode.Baked;
        [SerializeField] private ReflectionProbeRefreshMode m_RefreshMode = ReflectionProbeRefreshMode.OnAwake;
        [SerializeField] private ReflectionProbeTimeSlicingMode m_TimeSlicingMode = ReflectionProbeTimeSlicingMode.AllFacesAtOnce;
        [SerializeField] private Vector3 m_BoxSize = new Vector3(10f, 10f, 10f);
        [SerializeField] private Vector3 m_BoxOffset;
        [SerializeField] private float m_Intensity = 1f;
        [SerializeField] private float m_NearClip = 0.3f;
        [SerializeField] private Texture m_CustomBakedTexture;
        private RenderTexture _realtimeTexture;
        private int _lastRenderId;
        private int _lastRenderFrame;

        public int resolution { get => m_Resolution; set => m_Resolution = value; }
        public bool hdr { get => m_HDR; set => m_HDR = value; }
        public int cullingMask { get => m_CullingMask; set => m_CullingMask = value; }
        public ReflectionProbeClearFlags clearFlags { get => m_ClearFlags; set => m_ClearFlags = value; }
        public ReflectionProbeMode mode { get => m_Mode; set => m_Mode = value; }
        /// <summary>
        /// Only stored: nothing here renders a probe on awake or every frame, as Unity does for a
        /// realtime probe with those refresh modes; only RenderProbe sets up the texture.
        /// </summary>
        public ReflectionProbeRefreshMode refreshMode { get => m_RefreshMode; set => m_RefreshMode = value; }
        /// <summary>
        /// Only stored: a render reports finished one frame after RenderProbe whatever this mode
        /// is, while Unity with time slicing spreads a render over several frames.
        /// </summary>
        public ReflectionProbeTimeSlicingMode timeSlicingMode { get => m_TimeSlicingMode; set => m_TimeSlicingMode = value; }
        public Vector3 size { get => m_BoxSize; set => m_BoxSize = value; }
        public Vector3 center { get => m_BoxOffset; set => m_BoxOffset = value; }
        public float intensity { get => m_Intensity; set => m_Intensity = value; }
        public float nearClipPlane { get => m_NearClip; set => m_NearClip = value; }

        /// <summary>The realtime texture for a realtime probe, else the custom one.</summary>
        public Texture texture => m_Mode == ReflectionProbeMode.Realtime ? _realtimeTexture : m_CustomBakedTexture;

        public Bounds bounds => new Bounds(transform.position + m_BoxOffset, m_BoxSize);

        public int RenderProbe() => RenderProbe(null);

        public int RenderProbe(RenderTexture targetTexture)
        {
            if (targetTexture != null) _realtimeTexture = targetTexture;
            else if (_realtimeTexture == null || _realtimeTexture.width != m_Resolution)
                _realtimeTexture = new RenderTexture(m_Resolution, m_Resolution, 16) { name = "ReflectionProbe" };
            _lastRenderId = ++_nextRenderId;
            _lastRenderFrame = Time.frameCount;
            return _lastRenderId;
        }

        public bool IsFinishedRendering(int renderId) => renderId != _lastRenderId || Time.frameCount > _lastRenderFrame;
    }
}
