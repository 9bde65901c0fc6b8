// Stand-in for Unity's ScriptableRenderContext and the drawing descriptions that go with it
// (culling parameters and results, drawing/filtering/sorting settings, render state, shader tags,
// render queue ranges): the context runs the commands of the buffers it is given and draws nothing.
using System;

namespace UnityEngine.Rendering
{
    public struct ScriptableRenderContext
    {
        /// <summary>
        /// Hands the buffer to RunRecorded at once, while Unity's context only queues a copy of the
        /// commands, which run when Submit is called.
        /// </summary>
        public void ExecuteCommandBuffer(CommandBuffer commandBuffer) => commandBuffer.RunRecorded();

        public void DrawGizmos(Camera camera, GizmoSubset gizmoSubset)
        {
        }

        public void DrawSkybox(Camera camera)
        {
        }

        public void DrawRenderers(CullingResults cullingResults, ref DrawingSettings drawingSettings, ref FilteringSettings filteringSettings)
        {
        }

        public void DrawRenderers(CullingResults cullingResults, ref DrawingSettings drawingSettings, ref FilteringSettings filteringSettings,
                                  ref RenderStateBlock stateBlock)
        {
        }

        /// <summary>
        /// Does nothing here, while in Unity it sends everything scheduled on the context,
        /// including the draws that DrawGizmos, DrawSkybox and DrawRenderers leave empty in this
        /// stub.
        /// </summary>
        public void Submit()
        {
        }
    }

    public struct ScriptableCullingParameters
    {
        public CullingOptions cullingOptions { get; set; }
        public int maximumVisibleLights { get; set; }
        public float shadowDistance { get; set; }
        public int cullingMask { get; set; }
    }

    public struct CullingResults
    {
    }

    public struct ShaderTagId : IEquatable<ShaderTagId>
    {
        private readonly string _name;

        public ShaderTagId(string name) => _name = name;

        public static readonly ShaderTagId none = default;

        public string name => _name;

        public bool Equals(ShaderTagId other) => _name == other._name;

        public override bool Equals(object obj) => obj is ShaderTagId other && Equals(other);

        public override int GetHashCode() => _name?.GetHashCode() ?? 0;

        public static bool operator ==(ShaderTagId a, ShaderTagId b) => a.Equals(b);

        public static bool operator !=(ShaderTagId a, ShaderTagId b) => !a.Equals(b);

        public static explicit operator ShaderTagId(string name) => new ShaderTagId(name);

        public override string ToString() => _name;
    }

    public struct SortingSettings
    {
        public SortingSettings(Camera camera)
        {
            this.camera = camera;
        }

        public Camera camera { get; set; }
    }

    public struct DrawingSettings
    {
        public const int maxShaderPasses = 16;
        private ShaderTagId[] _passNames;

        /// <summary>
        /// The sortingSettings argument is dropped, while Unity keeps it in the sortingSettings
        /// property.
        /// </summary>
        public DrawingSettings(ShaderTagId shaderPassName, SortingSettings sortingSettings)
        {
            _passNames = new ShaderTagId[maxShaderPasses];
            _passNames[0] = shaderPassName;
        }

        public void SetShaderPassName(int index, ShaderTagId shaderPassName)
        {
            _passNames ??= new ShaderTagId[maxShaderPasses];
            _passNames[index] = shaderPassName;
        }
    }

    public struct FilteringSettings
    {
        /// <summary>
        /// excludeMotionVectorObjects is ignored, while Unity stores it in a property of the same
        /// name.
        /// </summary>
        public FilteringSettings(RenderQueueRange? renderQueueRange = null, int layerMask = -1, uint renderingLayerMask = uint.MaxValue,
                                 int excludeMotionVectorObjects = 0)
        {
            this.renderQueueRange = renderQueueRange ?? RenderQueueRange.all;
            this.layerMask = layerMask;
            this.renderingLayerMask = renderingLayerMask;
        }

        public RenderQueueRange renderQueueRange { get; set; }
        public int layerMask { get; set; }
        public uint renderingLayerMask { get; set; }
    }

    public struct BlendState
    {
        public bool alphaToMask { get; set; }
    }

    public struct RenderStateBlock
    {
        public RenderStateBlock(RenderStateMask mask)
        {
            this.mask = mask;
            blendState = default;
        }

        public RenderStateMask mask { get; set; }
        public BlendState blendState { get; set; }
    }

    public struct RenderQueueRange : IEquatable<RenderQueueRange>
    {
        public const int minimumBound = 0;
        public const int maximumBound = 5000;

        public RenderQueueRange(int lowerBound, int upperBound)
        {
            this.lowerBound = lowerBound;
            this.upperBound = upperBound;
        }

        public static RenderQueueRange all => new RenderQueueRange(minimumBound, maximumBound);
        public static RenderQueueRange opaque => new RenderQueueRange(minimumBound, 2500);
        public static RenderQueueRange transparent => new RenderQueueRange(2501, maximumBound);

        public int lowerBound { get; set; }
        public int upperBound { get; set; }

        public bool Equals(RenderQueueRange other) => lowerBound == other.lowerBound && upperBound == other.upperBound;

        public override bool Equals(object obj) => obj is RenderQueueRange other && Equals(other);

        public override int GetHashCode() => lowerBound * 7919 + upperBound;

        public static bool operator ==(RenderQueueRange a, RenderQueueRange b) => a.Equals(b);

        public static bool operator !=(RenderQueueRange a, RenderQueueRange b) => !a.Equals(b);

        public override string ToString() => $"({lowerBound}, {upperBound})";
    }
}
