// Stand-in for Unity.Collections' NativeArray<T>: a fixed-length array over a managed T[] (no
// native memory); copies of the struct share the same elements, as in Unity.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Unity.Collections
{
    public enum Allocator
    {
        Invalid = 0,
        None = 1,
        Temp = 2,
        TempJob = 3,
        Persistent = 4,
    }

    public struct NativeArray<T> : IDisposable, IEnumerable<T> where T : struct
    {
        private T[] _items;

        public NativeArray(int length, Allocator allocator) => _items = new T[length];

        public NativeArray(T[] array, Allocator allocator) => _items = (T[])array.Clone();

        public int Length => _items?.Length ?? 0;

        public T this[int index]
        {
            get => Items[index];
            set => Items[index] = value;
        }

        private T[] Items => _items ?? throw new ObjectDisposedException(nameof(NativeArray<T>), "The NativeArray has been deallocated.");

        public T[] ToArray() => (T[])Items.Clone();

        public void Dispose() => _items = null;

        public IEnumerator<T> GetEnumerator() => ((IEnumerable<T>)Items).GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
