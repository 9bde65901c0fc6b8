// Stand-in for Cloud Firestore's FirebaseFirestore: a working in-memory document database. All
// instances (one per app) share one store per process, keyed by full document path; a document
// holds plain values (see FirestoreMapper). Subcollections are independent of their parent
// document, as in Firestore. Every operation returns an already completed task. When the host
// names a SaveFile, the documents are kept there between runs, as the service keeps them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using System.Threading.Tasks;

namespace Firebase.Firestore
{
    public sealed class FirebaseFirestore
    {
        private static readonly Dictionary<string, FirebaseFirestore> Instances = new Dictionary<string, FirebaseFirestore>();
        private static readonly object StoreLock = new object();
        private static readonly Dictionary<string, Dictionary<string, object>> Documents =
            new Dictionary<string, Dictionary<string, object>>(StringComparer.Ordinal);
        private static bool _dataFileRead;

        private FirebaseFirestore(FirebaseApp app) => App = app;

        /// <summary>
        /// The host's part: a JSON file of documents read into the store before its first use (and
        /// again after ResetAll), in the format LoadDocuments takes. Null: the store starts empty.
        /// </summary>
        public static string DataFile { get; set; }

        /// <summary>
        /// The host's part: the JSON file where the documents are kept between runs; when it
        /// exists it is read in place of DataFile, and each write rewrites it. Null: memory only.
        /// </summary>
        public static string SaveFile { get; set; }

        /// <summary>
        /// The host's part: while set, every read and write fails with a FirestoreException of this
        /// code (e.g. Unavailable for a lost connection, PermissionDenied for rejecting rules).
        /// </summary>
        public static FirestoreError? SimulatedError { get; set; }

        public FirebaseApp App { get; }

        public FirebaseFirestoreSettings Settings { get; } = new FirebaseFirestoreSettings();

        public static FirebaseFirestore DefaultInstance => GetInstance(FirebaseApp.DefaultInstance);

        public static FirebaseFirestore GetInstance(FirebaseApp app)
        {
            if (app == null) throw new ArgumentNullException(nameof(app));
            lock (Instances)
            {
                if (!Instances.TryGetValue(app.Name, out var instance))
                {
                    instance = new FirebaseFirestore(app);
                    Instances[app.Name] = instance;
                }
                lock (StoreLock) EnsureDataFileRead();
                return instance;
            }
        }

        /// <summary>path: a collection path such as "events" or "eventsRelated/5/users".</summary>
        public CollectionReference Collection(string path) => new CollectionReference(this, FirestorePath.Collection(path));

        /// <summary>path: a document path such as "events/5".</summary>
        public DocumentReference Document(string path) => new DocumentReference(this, FirestorePath.Document(path));

        public WriteBatch StartBatch() => new WriteBatch(this);

        /// <summary>
        /// The host's part: adds (or replaces) documents given as JSON, e.g.
        /// {"events/5": {"IsActual": true, "EventId": 5}, "ids/user/map/uid": {"Id": 40000}}.
        /// Integral numbers become long, others double; {"__timestamp": "2026-01-01T00:00:00Z"} is a
        /// timestamp and {"__bytes": "base64"} a byte array.
        /// </summary>
        public static void LoadDocuments(string json)
        {
            var loaded = Parse(json, "JSON");
            lock (StoreLock)
            {
                EnsureDataFileRead();
                foreach (var pair in loaded) Documents[pair.Key] = pair.Value;
                Save();
            }
        }

        /// <summary>
        /// The host's part: empties the store, the SaveFile with it, and clears SimulatedError;
        /// DataFile (if set) is read again on the next use. Instances and their settings stay.
        /// </summary>
        public static void ResetAll()
        {
            lock (StoreLock)
            {
                Documents.Clear();
                SimulatedError = null;
                _dataFileRead = false;
                if (SaveFile != null && File.Exists(SaveFile)) File.Delete(SaveFile);
            }
        }

        internal static Task Failure()
        {
            var error = SimulatedError;
            return error == null ? null : Task.FromException(new FirestoreException(error.Value, SimulatedMessage(error.Value)));
        }

        internal static Task<T> Failure<T>()
        {
            var error = SimulatedError;
            return error == null ? null : Task.FromException<T>(new FirestoreException(error.Value, SimulatedMessage(error.Value)));
        }

        /// <summary>A copy of the document's fields, or null when it does not exist.</summary>
        internal static Dictionary<string, object> Read(string path)
        {
            lock (StoreLock)
            {
                EnsureDataFileRead();
                return Documents.TryGetValue(path, out var fields) ? (Dictionary<string, object>)FirestoreMapper.Copy(fields) : null;
            }
        }

        /// <summary>Copies of the existing documents directly in the collection, ordered by id.</summary>
        internal static List<(string Path, Dictionary<string, object> Fields)> List(string collectionPath)
        {
            var prefix = collectionPath + "/";
            lock (StoreLock)
            {
                EnsureDataFileRead();
                return Documents
                    .Where(p => p.Key.StartsWith(prefix, StringComparison.Ordinal) && p.Key.IndexOf('/', prefix.Length) < 0)
                    .OrderBy(p => p.Key.Substring(prefix.Length), StringComparer.Ordinal)
                    .Select(p => (p.Key, (Dictionary<string, object>)FirestoreMapper.Copy(p.Value)))
                    .ToList();
            }
        }

        /// <summary>Applies the writes together (a null field map deletes); server timestamps get one time.</summary>
        internal static void Apply(IReadOnlyList<(string Path, Dictionary<string, object> Fields)> writes)
        {
            var now = Timestamp.GetCurrentTimestamp().ToDateTimeOffset();
            lock (StoreLock)
            {
                EnsureDataFileRead();
                foreach (var (path, fields) in writes)
                {
                    if (fields == null)
                    {
                        Documents.Remove(path);
                    }
                    else
                    {
                        var copy = (Dictionary<string, object>)FirestoreMapper.Copy(fields);
                        Documents[path] = (Dictionary<string, object>)FirestoreMapper.ResolveSentinels(copy, now);
                    }
                }
                Save();
            }
        }

        private static void EnsureDataFileRead()
        {
            if (_dataFileRead) return;
            _dataFileRead = true;
            var file = SaveFile != null && File.Exists(SaveFile) ? SaveFile : DataFile;
            if (string.IsNullOrEmpty(file)) return;
            if (!File.Exists(file)) throw new FileNotFoundException("Firestore data file not found.", file);
            foreach (var pair in Parse(File.ReadAllText(file), file)) Documents[pair.Key] = pair.Value;
        }

        /// <summary>Writes every document to SaveFile, in the format that LoadDocuments takes.</summary>
        private static void Save()
        {
            if (SaveFile == null) return;
            Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(SaveFile)));
            using var stream = File.Create(SaveFile);
            using var json = new Utf8JsonWriter(stream, new JsonWriterOptions { Indented = true });
            json.WriteStartObject();
            foreach (var pair in Documents.OrderBy(p => p.Key, StringComparer.Ordinal))
            {
                json.WritePropertyName(pair.Key);
                ToJson(json, pair.Value);
            }
            json.WriteEndObject();
        }

        private static void ToJson(Utf8JsonWriter json, object value)
        {
            switch (value)
            {
                case null: json.WriteNullValue(); break;
                case bool b: json.WriteBooleanValue(b); break;
                case long l: json.WriteNumberValue(l); break;
                // A whole double keeps its point, so that it is read back as a double.
                case double d when d == Math.Floor(d) && Math.Abs(d) < 1e15: json.WriteRawValue(d.ToString("0.0", CultureInfo.InvariantCulture)); break;
                case double d: json.WriteNumberValue(d); break;
                case string text: json.WriteStringValue(text); break;
                case DateTimeOffset time:
                    json.WriteStartObject();
                    json.WriteString("__timestamp", time.UtcDateTime.ToString("O", CultureInfo.InvariantCulture));
                    json.WriteEndObject();
                    break;
                case byte[] bytes:
                    json.WriteStartObject();
                    json.WriteString("__bytes", Convert.ToBase64String(bytes));
                    json.WriteEndObject();
                    break;
                case List<object> list:
                    json.WriteStartArray();
                    foreach (var item in list) ToJson(json, item);
                    json.WriteEndArray();
                    break;
                case Dictionary<string, object> map:
                    json.WriteStartObject();
                    foreach (var pair in map)
                    {
                        json.WritePropertyName(pair.Key);
                        ToJson(json, pair.Value);
                    }
                    json.WriteEndObject();
                    break;
            }
        }

        private static Dictionary<string, Dictionary<string, object>> Parse(string json, string source)
        {
            var loaded = new Dictionary<string, Dictionary<string, object>>();
            var options = new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip };
            using var document = JsonDocument.Parse(json, options);
            foreach (var property in document.RootElement.EnumerateObject())
            {
                if (FromJson(property.Value) is not Dictionary<string, object> fields)
                    throw new FormatException($"Document '{property.Name}' in {source} must be a JSON object.");
                loaded[FirestorePath.Document(property.Name)] = fields;
            }
            return loaded;
        }

        private static object FromJson(JsonElement element)
        {
            switch (element.ValueKind)
            {
                case JsonValueKind.Object:
                    var properties = element.EnumerateObject().ToList();
                    if (properties.Count == 1 && properties[0].Value.ValueKind == JsonValueKind.String)
                    {
                        if (properties[0].Name == "__timestamp")
                        {
                            var time = DateTimeOffset.Parse(properties[0].Value.GetString(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
                            return Timestamp.FromDateTimeOffset(time).ToDateTimeOffset();
                        }
                        if (properties[0].Name == "__bytes") return Convert.FromBase64String(properties[0].Value.GetString());
                    }
                    var map = new Dictionary<string, object>();
                    foreach (var property in properties) map[property.Name] = FromJson(property.Value);
                    return map;
                case JsonValueKind.Array:
                    return element.EnumerateArray().Select(FromJson).ToList();
                case JsonValueKind.String:
                    return element.GetString();
                case JsonValueKind.Number:
                    return element.TryGetInt64(out var integer) ? (object)integer : element.GetDouble();
                case JsonValueKind.True:
                    return true;
                case JsonValueKind.False:
                    return false;
                default:
                    return null;
            }
        }

        private static string SimulatedMessage(FirestoreError error)
        {
            return error == FirestoreError.Unavailable
                ? "Failed to get document because the client is offline."
                : error == FirestoreError.PermissionDenied ? "Missing or insufficient permissions." : error.ToString();
        }
    }

    /// <summary>Checks and normalises slash-separated paths: collections have an odd number of segments, documents an even one.</summary>
    internal static class FirestorePath
    {
        public static string Collection(string path) => Check(path, odd: true);

        public static string Document(string path) => Check(path, odd: false);

        public static string Join(string parent, string relative) => parent + "/" + relative.Trim('/');

        private static string Check(string path, bool odd)
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentException("A path may not be empty.");
            var segments = path.Trim('/').Split('/');
            if (segments.Any(s => s.Length == 0)) throw new ArgumentException($"Invalid path '{path}': empty segment.");
            if (segments.Length % 2 == 1 != odd)
                throw new ArgumentException($"Invalid path '{path}': a {(odd ? "collection" : "document")} path needs an {(odd ? "odd" : "even")} number of segments.");
            return string.Join("/", segments);
        }
    }
}
