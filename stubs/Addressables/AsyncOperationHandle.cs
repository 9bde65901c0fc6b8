// Stand-in for the ResourceManager's operation handles: a handle is a view of one operation that
// the Addressables stand-in finishes on a later frame. It can be awaited (Task), yielded from a
// coroutine (it keeps the coroutine waiting while not done), and subscribed to (Completed, at once
// when already done). Releasing the operation makes every copy of its handle invalid.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public enum AsyncOperationStatus
    {
        None,
        Succeeded,
        Failed,
    }

    public struct DownloadStatus
    {
        public long TotalBytes;
        public long DownloadedBytes;
        public bool IsDone;

        public float Percent => TotalBytes > 0 ? (float)DownloadedBytes / TotalBytes : IsDone ? 1f : 0f;
    }

    /// <summary>One operation: its outcome, the callbacks waiting for it, and what releasing it gives back.</summary>
    internal sealed class Operation
    {
        private readonly List<(Delegate key, Action<Operation> run)> _callbacks = new List<(Delegate, Action<Operation>)>();
        private Action _completeTasks;
        private object _task;

        internal Operation(string debugName) => DebugName = debugName;

        internal readonly string DebugName;
        internal object Result;
        internal AsyncOperationStatus Status;
        internal Exception Exception;
        internal bool Released;
        internal bool AutoRelease;
        internal long TotalBytes;

        /// <summary>Run once when the operation is released: gives back what it holds.</summary>
        internal Action OnRelease;

        internal bool IsDone => Status != AsyncOperationStatus.None;

        /// <summary>
        /// Progress jumps from 0 to 1 when the operation completes in this stub, unlike
        /// Addressables, which reports progress between the two while a load runs.
        /// </summary>
        internal float PercentComplete => IsDone ? 1f : 0f;

        /// <summary>
        /// DownloadedBytes jumps from zero to TotalBytes on completion in this stub, unlike
        /// Addressables, which counts the bytes as a download goes on.
        /// </summary>
        internal DownloadStatus GetDownloadStatus() =>
            new DownloadStatus { TotalBytes = TotalBytes, DownloadedBytes = IsDone ? TotalBytes : 0, IsDone = IsDone };

        internal void AddCallback(Delegate key, Action<Operation> run)
        {
            // A callback added after the operation is done runs at once, inside the add, in this
            // stub, unlike Addressables, which runs it on the ResourceManager's next update.
            if (IsDone) Invoke(run);
            else _callbacks.Add((key, run));
        }

        internal void RemoveCallback(Delegate key)
        {
            var index = _callbacks.FindLastIndex(c => Equals(c.key, key));
            if (index >= 0) _callbacks.RemoveAt(index);
        }

        internal void Complete(object result, Exception exception)
        {
            if (IsDone) return;
            Result = exception == null ? result : null;
            Exception = exception;
            Status = exception == null ? AsyncOperationStatus.Succeeded : AsyncOperationStatus.Failed;
            var callbacks = _callbacks.ToArray();
            _callbacks.Clear();
            foreach (var (_, run) in callbacks)
                Invoke(run);
            var completeTasks = _completeTasks;
            _completeTasks = null;
            completeTasks?.Invoke();
            if (AutoRelease && !Released) Release();
        }

        /// <summary>The task ends with the result (default when the operation failed), never with an exception.</summary>
        internal Task<T> GetTask<T>()
        {
            if (_task is Task<T> cached) return cached;
            if (IsDone)
            {
                var done = Task.FromResult(Result is T r ? r : default);
                _task = done;
                return done;
            }
            var source = new TaskCompletionSource<T>();
            _completeTasks += () => source.TrySetResult(Result is T r ? r : default);
            _task = source.Task;
            return source.Task;
        }

        internal void Release()
        {
            Released = true;
            var onRelease = OnRelease;
            OnRelease = null;
            onRelease?.Invoke();
        }

        private void Invoke(Action<Operation> run)
        {
            try
            {
                run(this);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }

        internal static Exception Invalid() => new Exception("Attempting to use an invalid operation handle");
    }

    public struct AsyncOperationHandle : IEnumerator, IEquatable<AsyncOperationHandle>
    {
        internal readonly Operation Op;

        internal AsyncOperationHandle(Operation op) => Op = op;

        private Operation Valid => IsValid() ? Op : throw Operation.Invalid();

        public event Action<AsyncOperationHandle> Completed
        {
            add => Valid.AddCallback(value, o => value(new AsyncOperationHandle(o)));
            remove => Op?.RemoveCallback(value);
        }

        /// <summary>An invalid (released or default) handle counts as done, so nothing waits on it for ever.</summary>
        public bool IsDone => !IsValid() || Op.IsDone;

        public float PercentComplete => IsValid() ? Op.PercentComplete : 1f;

        public object Result => Valid.Result;

        public AsyncOperationStatus Status => Valid.Status;

        public Task<object> Task => Valid.GetTask<object>();

        public bool IsValid() => Op != null && !Op.Released;

        public DownloadStatus GetDownloadStatus() => IsValid() ? Op.GetDownloadStatus() : new DownloadStatus { IsDone = true };

        public AsyncOperationHandle<T> Convert<T>() => new AsyncOperationHandle<T>(Op);

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => !IsDone;

        void IEnumerator.Reset()
        {
        }

        public bool Equals(AsyncOperationHandle other) => ReferenceEquals(Op, other.Op);

        public override bool Equals(object obj) => obj is AsyncOperationHandle other && Equals(other);

        public override int GetHashCode() => Op?.GetHashCode() ?? 0;
    }

    public struct AsyncOperationHandle<TObject> : IEnumerator, IEquatable<AsyncOperationHandle<TObject>>
    {
        internal readonly Operation Op;

        internal AsyncOperationHandle(Operation op) => Op = op;

        private Operation Valid => IsValid() ? Op : throw Operation.Invalid();

        public event Action<AsyncOperationHandle<TObject>> Completed
        {
            add => Valid.AddCallback(value, o => value(new AsyncOperationHandle<TObject>(o)));
            remove => Op?.RemoveCallback(value);
        }

        public event Action<AsyncOperationHandle> CompletedTypeless
        {
            add => Valid.AddCallback(value, o => value(new AsyncOperationHandle(o)));
            remove => Op?.RemoveCallback(value);
        }

        public string DebugName => IsValid() ? Op.DebugName : "InvalidHandle";

        /// <summary>An invalid (released or default) handle counts as done, so nothing waits on it for ever.</summary>
        public bool IsDone => !IsValid() || Op.IsDone;

        public float PercentComplete => IsValid() ? Op.PercentComplete : 1f;

        public TObject Result => Valid.Result is TObject result ? result : default;

        public AsyncOperationStatus Status => Valid.Status;

        public Exception OperationException => Valid.Exception;

        public Task<TObject> Task => Valid.GetTask<TObject>();

        public bool IsValid() => Op != null && !Op.Released;

        public DownloadStatus GetDownloadStatus() => IsValid() ? Op.GetDownloadStatus() : new DownloadStatus { IsDone = true };

        public static implicit operator AsyncOperationHandle(AsyncOperationHandle<TObject> handle) => new AsyncOperationHandle(handle.Op);

        object IEnumerator.Current => null;

        bool IEnumerator.MoveNext() => !IsDone;

        void IEnumerator.Reset()
        {
        }

        public bool Equals(AsyncOperationHandle<TObject> other) => ReferenceEquals(Op, other.Op);

        public override bool Equals(object obj) => obj is AsyncOperationHandle<TObject> other && Equals(other);

        public override int GetHashCode() => Op?.GetHashCode() ?? 0;
    }
}

namespace UnityEngine.ResourceManagement.Exceptions
{
    public class OperationException : Exception
    {
        public OperationException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }
}
