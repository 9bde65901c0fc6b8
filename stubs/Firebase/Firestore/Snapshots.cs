// Stand-in for Cloud Firestore's DocumentSnapshot and QuerySnapshot: copies of the stored fields
// taken at read time, read back through FirestoreMapper (ConvertTo, GetValue).
using System;
using System.Collections;
using System.Collections.Generic;

namespace Firebase.Firestore
{
    public sealed class DocumentSnapshot
    {
        private readonly Dictionary<string, object> _fields;

        internal DocumentSnapshot(DocumentReference reference, Dictionary<string, object> fields)
        {
            Reference = reference;
            _fields = fields;
        }

        public DocumentReference Reference { get; }

        public string Id => Reference.Id;

        public bool Exists => _fields != null;

        /// <summary>The document as T (a [FirestoreData] class or a dictionary); default when it does not exist.</summary>
        public T ConvertTo<T>()
        {
            return Exists ? (T)FirestoreMapper.FromStored(_fields, typeof(T), null) : default;
        }

        /// <summary>The fields as plain values (timestamps as Timestamp); null when the document does not exist.</summary>
        public Dictionary<string, object> ToDictionary() => Exists ? ConvertTo<Dictionary<string, object>>() : null;

        public bool ContainsField(string path) => ContainsField(FieldPath.FromDotted(path));

        public bool ContainsField(FieldPath path) => Exists && FirestoreMapper.TryGetField(_fields, path, out _);

        /// <summary>A field ("a.b" for nested maps) as T; throws InvalidOperationException when it is missing.</summary>
        public T GetValue<T>(string path) => GetValue<T>(FieldPath.FromDotted(path));

        public T GetValue<T>(FieldPath path)
        {
            if (!TryGetValue<T>(path, out var value))
                throw new InvalidOperationException($"Field '{path}' not found in document '{Reference.Path}'.");
            return value;
        }

        public bool TryGetValue<T>(string path, out T value) => TryGetValue(FieldPath.FromDotted(path), out value);

        public bool TryGetValue<T>(FieldPath path, out T value)
        {
            if (Exists && FirestoreMapper.TryGetField(_fields, path, out var stored))
            {
                value = (T)FirestoreMapper.FromStored(stored, typeof(T), path.ToString());
                return true;
            }
            value = default;
            return false;
        }
    }

    public sealed class QuerySnapshot : IEnumerable<DocumentSnapshot>
    {
        private readonly List<DocumentSnapshot> _documents;

        internal QuerySnapshot(List<DocumentSnapshot> documents) => _documents = documents;

        public IEnumerable<DocumentSnapshot> Documents => _documents;

        public int Count => _documents.Count;

        public IEnumerator<DocumentSnapshot> GetEnumerator() => _documents.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
