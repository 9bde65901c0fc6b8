// Stand-in for Unity's GraphicsBuffer and AsyncGPUReadback: a buffer keeps its contents in a
// managed byte array (count * stride bytes), written by SetData and read by GetData; a readback
// copies the requested bytes at once and calls back on the next frame (or at WaitAllRequests).
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Unity.Collections;
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class GraphicsBuffer : IDisposable
    {
        [Flags]
        public enum Target
        {
            Vertex = 1,
            Index = 2,
            CopySource = 4,
            CopyDestination = 8,
            Structured = 16,
            Raw = 32,
            Append = 64,
            Counter = 128,
            IndirectArguments = 256,
            Constant = 512,
        }

        private byte[] _data;

        public GraphicsBuffer(Target target, int count, int stride)
        {
            if (count <= 0) throw new ArgumentException("Attempting to create a zero length graphics buffer", nameof(count));
            if (stride <= 0) throw new ArgumentException("Attempting to create a graphics buffer with a zero stride", nameof(stride));
            this.target = target;
            this.count = count;
            this.stride = stride;
            _data = new byte[count * stride];
        }

        public Target target { get; }
        public int count { get; }
        public int stride { get; }
        public string name { get; set; }

        public bool IsValid() => _data != null;

        private byte[] Data => _data ?? throw new ObjectDisposedException(nameof(GraphicsBuffer), "The graphics buffer has been released.");

        public void SetData<T>(T[] data) where T : struct => SetData(data, 0, 0, data.Length);

        public void SetData<T>(List<T> data) where T : struct => SetData(data.ToArray());

        public void SetData<T>(NativeArray<T> data) where T : struct => SetData(data.ToArray());

        /// <summary>Copies count elements from data[managedBufferStartIndex] to element graphicsBufferStartIndex (in units of T).</summary>
        public void SetData<T>(T[] data, int managedBufferStartIndex, int graphicsBufferStartIndex, int count) where T : struct
        {
            var bytes = MemoryMarshal.AsBytes(data.AsSpan(managedBufferStartIndex, count));
            var size = Unsafe.SizeOf<T>();
            bytes.CopyTo(Data.AsSpan(graphicsBufferStartIndex * size));
        }

        public void GetData<T>(T[] data) where T : struct => GetData(data, 0, 0, Math.Min(data.Length, Data.Length / Unsafe.SizeOf<T>()));

        public void GetData<T>(T[] data, int managedBufferStartIndex, int computeBufferStartIndex, int count) where T : struct
        {
            var size = Unsafe.SizeOf<T>();
            Data.AsSpan(computeBufferStartIndex * size, count * size).CopyTo(MemoryMarshal.AsBytes(data.AsSpan(managedBufferStartIndex, count)));
        }

        internal byte[] ReadBytes(int offset, int size) => Data.AsSpan(offset, size).ToArray();

        public void Release() => _data = null;

        public void Dispose() => Release();
    }
}

namespace UnityEngine.Rendering
{
    public struct AsyncGPUReadbackRequest
    {
        private readonly AsyncGPUReadback.Pending _pending;

        internal AsyncGPUReadbackRequest(AsyncGPUReadback.Pending pending) => _pending = pending;

        public bool done => _pending?.Done ?? true;

        public bool hasError => _pending == null || _pending.Data == null;

        public int layerDataSize => _pending?.Data?.Length ?? 0;

        public int width => layerDataSize;

        public int height => 1;

        public int depth => 1;

        /// <summary>
        /// Does nothing here. The request finishes only when the callback posted to the main-thread
        /// context runs or when WaitAllRequests runs, whereas Unity's Update polls the GPU for the
        /// result.
        /// </summary>
        public void Update()
        {
        }

        /// <summary>The bytes read back, seen as T; valid once done and without error.</summary>
        public NativeArray<T> GetData<T>(int layer = 0) where T : struct
        {
            if (!done || hasError) throw new InvalidOperationException("Cannot access the data as it is not available");
            return new NativeArray<T>(MemoryMarshal.Cast<byte, T>(_pending.Data).ToArray(), Allocator.None);
        }
    }

    public static class AsyncGPUReadback
    {
        private static readonly List<Pending> InFlight = new List<Pending>();

        public static AsyncGPUReadbackRequest Request(GraphicsBuffer src, Action<AsyncGPUReadbackRequest> callback = null) =>
            Request(src, src.count * src.stride, 0, callback);

        /// <summary>Copies size bytes from offset now; a range outside the buffer, or a released buffer, gives a request with an error.</summary>
        public static AsyncGPUReadbackRequest Request(GraphicsBuffer src, int size, int offset, Action<AsyncGPUReadbackRequest> callback = null)
        {
            byte[] data = null;
            if (src != null && src.IsValid() && size >= 0 && offset >= 0 && offset + size <= src.count * src.stride)
                data = src.ReadBytes(offset, size);
            var pending = new Pending(data, callback);
            InFlight.Add(pending);
            Host.MainThreadContext.Instance.Post(_ => pending.Finish(), null);
            return new AsyncGPUReadbackRequest(pending);
        }

        public static void WaitAllRequests()
        {
            foreach (var pending in InFlight.ToArray())
                pending.Finish();
        }

        internal sealed class Pending
        {
            internal readonly byte[] Data;
            private readonly Action<AsyncGPUReadbackRequest> _callback;
            internal bool Done;

            internal Pending(byte[] data, Action<AsyncGPUReadbackRequest> callback)
            {
                Data = data;
                _callback = callback;
            }

            internal void Finish()
            {
                if (Done) return;
                Done = true;
                InFlight.Remove(this);
                _callback?.Invoke(new AsyncGPUReadbackRequest(this));
            }
        }
    }
}
