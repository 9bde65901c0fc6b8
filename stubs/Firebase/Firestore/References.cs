// Stand-in for Cloud Firestore's references and queries (Query, CollectionReference,
// DocumentReference, WriteBatch), working on the in-memory store of FirebaseFirestore. A set is
// always a full overwrite; queries see only existing documents, filter by equality / "in" (on a
// field or on the document id) and give the documents ordered by id.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Firebase.Firestore
{
    /// <summary>
    /// Only equality and "in" filters exist in this stub; the SDK's Query also has range and array
    /// filters, OrderBy, Limit, cursors and listeners.
    /// </summary>
    public class Query
    {
        private readonly IReadOnlyList<Filter> _filters;

        internal Query(FirebaseFirestore firestore, string collectionPath, IReadOnlyList<Filter> filters)
        {
            Firestore = firestore;
            CollectionPath = collectionPath;
            _filters = filters;
        }

        public FirebaseFirestore Firestore { get; }

        internal string CollectionPath { get; }

        public Query WhereEqualTo(string path, object value) => WhereEqualTo(FieldPath.FromDotted(path), value);

        public Query WhereEqualTo(FieldPath fieldPath, object value)
        {
            return With(new Filter(fieldPath, new List<object> { Normalize(fieldPath, value) }));
        }

        public Query WhereIn(string path, IEnumerable<object> values) => WhereIn(FieldPath.FromDotted(path), values);

        /// <summary>Matches documents whose field (or id, for FieldPath.DocumentId) equals one of the values.</summary>
        public Query WhereIn(FieldPath fieldPath, IEnumerable<object> values)
        {
            if (values == null) throw new ArgumentNullException(nameof(values));
            var list = values.Select(v => Normalize(fieldPath, v)).ToList();
            if (list.Count == 0) throw new ArgumentException("Invalid Query. A non-empty array is required for 'in' filters.");
            return With(new Filter(fieldPath, list));
        }

        /// <summary>
        /// The source argument is ignored, and every read goes to the in-memory store, where the
        /// SDK would honour Source.Cache and Source.Server.
        /// </summary>
        public Task<QuerySnapshot> GetSnapshotAsync(Source source = Source.Default)
        {
            var failure = FirebaseFirestore.Failure<QuerySnapshot>();
            if (failure != null) return failure;
            var documents = FirebaseFirestore.List(CollectionPath)
                .Where(d => _filters.All(f => f.Matches(d.Path, d.Fields)))
                .Select(d => new DocumentSnapshot(new DocumentReference(Firestore, d.Path), d.Fields))
                .ToList();
            return Task.FromResult(new QuerySnapshot(documents));
        }

        private Query With(Filter filter) => new Query(Firestore, CollectionPath, _filters.Append(filter).ToList());

        /// <summary>Document-id values become full document paths; field values become stored values.</summary>
        private object Normalize(FieldPath fieldPath, object value)
        {
            if (!fieldPath.IsDocumentId) return FirestoreMapper.ToStored(value);
            if (value is DocumentReference reference) return reference.Path;
            if (value is string id && id.Length > 0 && !id.Contains('/')) return CollectionPath + "/" + id;
            throw new ArgumentException($"Invalid query: a document id filter needs a plain id string or a DocumentReference, not '{value}'.");
        }

        internal sealed class Filter
        {
            private readonly FieldPath _fieldPath;
            private readonly List<object> _values;

            public Filter(FieldPath fieldPath, List<object> values)
            {
                _fieldPath = fieldPath;
                _values = values;
            }

            public bool Matches(string documentPath, Dictionary<string, object> fields)
            {
                if (_fieldPath.IsDocumentId) return _values.Any(v => (string)v == documentPath);
                return FirestoreMapper.TryGetField(fields, _fieldPath, out var value) && _values.Any(v => FirestoreMapper.ValueEquals(value, v));
            }
        }
    }

    public sealed class CollectionReference : Query
    {
        internal CollectionReference(FirebaseFirestore firestore, string path) : base(firestore, path, Array.Empty<Filter>())
        {
        }

        public string Id => Path.Substring(Path.LastIndexOf('/') + 1);

        public string Path => CollectionPath;

        /// <summary>A new document with a random 20-character id.</summary>
        public DocumentReference Document()
        {
            const string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            var id = new string(Enumerable.Range(0, 20).Select(_ => chars[Random.Shared.Next(chars.Length)]).ToArray());
            return Document(id);
        }

        public DocumentReference Document(string path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            return new DocumentReference(Firestore, FirestorePath.Document(FirestorePath.Join(Path, path)));
        }

        public override bool Equals(object obj) => obj is CollectionReference other && other.Path == Path;

        public override int GetHashCode() => Path.GetHashCode();

        public override string ToString() => Path;
    }

    public sealed class DocumentReference : IEquatable<DocumentReference>
    {
        internal DocumentReference(FirebaseFirestore firestore, string path)
        {
            Firestore = firestore;
            Path = path;
        }

        public FirebaseFirestore Firestore { get; }

        public string Id => Path.Substring(Path.LastIndexOf('/') + 1);

        public string Path { get; }

        public CollectionReference Parent => new CollectionReference(Firestore, Path.Substring(0, Path.LastIndexOf('/')));

        public CollectionReference Collection(string path)
        {
            if (path == null) throw new ArgumentNullException(nameof(path));
            return new CollectionReference(Firestore, FirestorePath.Collection(FirestorePath.Join(Path, path)));
        }

        /// <summary>Replaces the whole document (it is created if missing).</summary>
        public Task SetAsync(object documentData)
        {
            // Unlike the SDK, there is no SetOptions overload for merging and no UpdateAsync, so a
            // write here can only replace the whole document.
            var fields = FirestoreMapper.ToDocument(documentData);
            var failure = FirebaseFirestore.Failure();
            if (failure != null) return failure;
            FirebaseFirestore.Apply(new[] { (Path, fields) });
            return Task.CompletedTask;
        }

        /// <summary>Deleting a missing document succeeds; the document's subcollections stay.</summary>
        public Task DeleteAsync()
        {
            var failure = FirebaseFirestore.Failure();
            if (failure != null) return failure;
            FirebaseFirestore.Apply(new[] { (Path, (Dictionary<string, object>)null) });
            return Task.CompletedTask;
        }

        /// <summary>A missing document gives a snapshot with Exists == false.</summary>
        public Task<DocumentSnapshot> GetSnapshotAsync(Source source = Source.Default)
        {
            var failure = FirebaseFirestore.Failure<DocumentSnapshot>();
            if (failure != null) return failure;
            return Task.FromResult(new DocumentSnapshot(this, FirebaseFirestore.Read(Path)));
        }

        public bool Equals(DocumentReference other) => other != null && other.Path == Path;

        public override bool Equals(object obj) => Equals(obj as DocumentReference);

        public override int GetHashCode() => Path.GetHashCode();

        public override string ToString() => Path;
    }

    /// <summary>Writes collected here are applied together by CommitAsync, or none of them is.</summary>
    public sealed class WriteBatch
    {
        private const int MaxWrites = 500;

        private readonly FirebaseFirestore _firestore;
        private readonly List<(string Path, Dictionary<string, object> Fields)> _writes = new List<(string, Dictionary<string, object>)>();

        internal WriteBatch(FirebaseFirestore firestore) => _firestore = firestore;

        /// <summary>
        /// The SDK's WriteBatch also has Update and a Set overload that takes SetOptions; this stub
        /// can only batch full overwrites and deletes.
        /// </summary>
        public WriteBatch Set(DocumentReference documentReference, object documentData)
        {
            if (documentReference == null) throw new ArgumentNullException(nameof(documentReference));
            _writes.Add((documentReference.Path, FirestoreMapper.ToDocument(documentData)));
            return this;
        }

        public WriteBatch Delete(DocumentReference documentReference)
        {
            if (documentReference == null) throw new ArgumentNullException(nameof(documentReference));
            _writes.Add((documentReference.Path, null));
            return this;
        }

        public Task CommitAsync()
        {
            var failure = FirebaseFirestore.Failure();
            if (failure != null) return failure;
            if (_writes.Count > MaxWrites)
                return Task.FromException(new FirestoreException(FirestoreError.InvalidArgument, $"A batch may hold at most {MaxWrites} writes."));
            FirebaseFirestore.Apply(_writes);
            return Task.CompletedTask;
        }
    }
}
