// Stand-in for Unity's CommandBuffer, CommandBufferPool, ProfilingSampler and ProfilingScope: a
// command buffer records commands by name and draws nothing; ScriptableRenderContext.
// ExecuteCommandBuffer runs what was recorded (only async readbacks and their waits do anything),
// and Clear drops the record.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
    public class CommandBuffer : IDisposable
    {
        private readonly List<(string name, Action run)> _commands = new List<(string, Action)>();

        public CommandBuffer()
        {
        }

        public string name { get; set; } = string.Empty;

        private void Record(string command, Action run = null) => _commands.Add((command, run));

        internal void RunRecorded()
        {
            foreach (var (_, run) in _commands.ToArray())
                run?.Invoke();
        }

        public void Clear() => _commands.Clear();

        /// <summary>
        /// Release and Dispose only clear the recorded commands, so the buffer stays usable
        /// afterwards; Unity's versions free the native buffer.
        /// </summary>
        public void Release() => Clear();

        public void Dispose() => Clear();

        public void BeginSample(string sampleName) => Record(nameof(BeginSample) + ":" + sampleName);

        public void EndSample(string sampleName) => Record(nameof(EndSample) + ":" + sampleName);

        /// <summary>
        /// The clear flags and colour are ignored; only the command's name is recorded, and running
        /// it does nothing.
        /// </summary>
        public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor) => Record(nameof(ClearRenderTarget));

        public void ClearRandomWriteTargets() => Record(nameof(ClearRandomWriteTargets));

        public void SetRandomWriteTarget(int index, GraphicsBuffer buffer) => Record(nameof(SetRandomWriteTarget));

        public void SetViewProjectionMatrices(Matrix4x4 view, Matrix4x4 proj) => Record(nameof(SetViewProjectionMatrices));

        public void SetGlobalTexture(int nameID, RenderTargetIdentifier value) => Record(nameof(SetGlobalTexture));

        public void DrawProcedural(GraphicsBuffer indexBuffer, Matrix4x4 matrix, Material material, int shaderPass,
                                   MeshTopology topology, int indexCount, int instanceCount = 1) =>
            Record(nameof(DrawProcedural));

        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest) => Record(nameof(Blit));

        public void Blit(RenderTargetIdentifier source, RenderTargetIdentifier dest, Material mat) => Record(nameof(Blit));

        public void GetTemporaryRT(int nameID, RenderTextureDescriptor desc) => Record(nameof(GetTemporaryRT));

        public void GetTemporaryRT(int nameID, RenderTextureDescriptor desc, FilterMode filter) => Record(nameof(GetTemporaryRT));

        public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer = 0, FilterMode filter = FilterMode.Point) =>
            Record(nameof(GetTemporaryRT));

        public void ReleaseTemporaryRT(int nameID) => Record(nameof(ReleaseTemporaryRT));

        /// <summary>When executed, reads size bytes from offset of the buffer; the callback comes on the next frame.</summary>
        public void RequestAsyncReadback(GraphicsBuffer src, int size, int offset, Action<AsyncGPUReadbackRequest> callback) =>
            Record(nameof(RequestAsyncReadback), () => AsyncGPUReadback.Request(src, size, offset, callback));

        public void RequestAsyncReadback(GraphicsBuffer src, Action<AsyncGPUReadbackRequest> callback) =>
            Record(nameof(RequestAsyncReadback), () => AsyncGPUReadback.Request(src, callback));

        /// <summary>When executed, finishes every pending readback at once, calling their callbacks.</summary>
        public void WaitAllAsyncReadbackRequests() => Record(nameof(WaitAllAsyncReadbackRequests), AsyncGPUReadback.WaitAllRequests);
    }

    public static class CommandBufferPool
    {
        private static readonly Stack<CommandBuffer> Free = new Stack<CommandBuffer>();

        public static CommandBuffer Get()
        {
            var cmd = Free.Count > 0 ? Free.Pop() : new CommandBuffer();
            cmd.name = string.Empty;
            return cmd;
        }

        public static CommandBuffer Get(string name)
        {
            var cmd = Get();
            cmd.name = name;
            return cmd;
        }

        public static void Release(CommandBuffer buffer)
        {
            buffer.Clear();
            if (!Free.Contains(buffer)) Free.Push(buffer);
        }
    }

    public class ProfilingSampler
    {
        public ProfilingSampler(string name) => this.name = name;

        public string name { get; set; }
    }

    /// <summary>Marks a named sample in the command buffer from construction to Dispose.</summary>
    public struct ProfilingScope : IDisposable
    {
        private readonly CommandBuffer _cmd;
        private readonly ProfilingSampler _sampler;

        public ProfilingScope(CommandBuffer cmd, ProfilingSampler sampler)
        {
            _cmd = cmd;
            _sampler = sampler;
            if (sampler != null) cmd?.BeginSample(sampler.name);
        }

        public void Dispose()
        {
            if (_sampler != null) _cmd?.EndSample(_sampler.name);
        }
    }
}
