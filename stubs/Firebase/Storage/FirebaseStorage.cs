// Stand-in for Firebase Storage: objects are files under a local folder (FirebaseStorage.Folder),
// one per process whatever the bucket; a download URL is the file:// URI of the stored file.
// Tasks are returned already completed; failures are StorageException with the SDK's error numbers.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;

namespace Firebase.Storage
{
    public sealed class FirebaseStorage
    {
        private static readonly Dictionary<string, FirebaseStorage> Instances = new Dictionary<string, FirebaseStorage>();
        internal static readonly Dictionary<string, string> ContentTypes = new Dictionary<string, string>();

        private FirebaseStorage(FirebaseApp app, string url)
        {
            App = app;
            Url = url;
        }

        /// <summary>The host's part: the folder that holds the stored objects.</summary>
        public static string Folder { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "firebase-storage-stand-in");

        public FirebaseApp App { get; }

        /// <summary>The bucket URL, "gs://bucket".</summary>
        public string Url { get; }

        public static FirebaseStorage DefaultInstance => GetInstance(FirebaseApp.DefaultInstance);

        public StorageReference RootReference => new StorageReference(this, string.Empty);

        public static FirebaseStorage GetInstance(FirebaseApp app, string url = null)
        {
            if (app == null) throw new ArgumentNullException(nameof(app));
            url ??= "gs://" + (app.Options.StorageBucket ?? string.Empty);
            lock (Instances)
            {
                var key = app.Name + "|" + url;
                if (!Instances.TryGetValue(key, out var storage))
                {
                    storage = new FirebaseStorage(app, url);
                    Instances[key] = storage;
                }
                return storage;
            }
        }

        /// <summary>The host's part: deletes every stored object (the whole Folder).</summary>
        public static void ResetAll()
        {
            lock (ContentTypes) ContentTypes.Clear();
            if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
        }
    }

    public sealed class StorageReference
    {
        private readonly string _relative;

        internal StorageReference(FirebaseStorage storage, string relative)
        {
            Storage = storage;
            _relative = relative;
        }

        public FirebaseStorage Storage { get; }

        /// <summary>The object's path from the bucket root, e.g. "/accounts/uid/avatar.png".</summary>
        public string Path => "/" + _relative;

        public string Name => _relative.Substring(_relative.LastIndexOf('/') + 1);

        public StorageReference Parent
        {
            get
            {
                if (_relative.Length == 0) return null;
                var slash = _relative.LastIndexOf('/');
                return new StorageReference(Storage, slash < 0 ? string.Empty : _relative.Substring(0, slash));
            }
        }

        private string FilePath => System.IO.Path.Combine(new[] { FirebaseStorage.Folder }.Concat(_relative.Split('/')).ToArray());

        public StorageReference Child(string pathString)
        {
            if (pathString == null) throw new ArgumentNullException(nameof(pathString));
            var segments = pathString.Split('/', StringSplitOptions.RemoveEmptyEntries);
            if (segments.Any(s => s == "." || s == ".."))
                throw new ArgumentException($"Invalid storage path '{pathString}'.");
            var joined = string.Join("/", (_relative.Length == 0 ? segments : new[] { _relative }.Concat(segments)));
            return new StorageReference(Storage, joined);
        }

        /// <summary>Stores the bytes as this object, replacing any earlier content.</summary>
        public Task<StorageMetadata> PutBytesAsync(byte[] bytes, MetadataChange customMetadata = null)
        {
            // The SDK also has PutBytesAsync overloads that take a progress handler and a
            // cancellation token; this stub has no such overloads.
            if (bytes == null) throw new ArgumentNullException(nameof(bytes));
            if (_relative.Length == 0) return Fail<StorageMetadata>(StorageException.ErrorUnknown, "Cannot upload to the root reference.");
            var file = FilePath;
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(file));
            File.WriteAllBytes(file, bytes);
            lock (FirebaseStorage.ContentTypes)
            {
                FirebaseStorage.ContentTypes[_relative] = customMetadata?.ContentType ?? "application/octet-stream";
            }
            return Task.FromResult(Metadata());
        }

        /// <summary>A file:// URI of the stored file; fails with ErrorObjectNotFound when nothing is stored here.</summary>
        public Task<Uri> GetDownloadUrlAsync()
        {
            var file = FilePath;
            return File.Exists(file) ? Task.FromResult(new Uri(System.IO.Path.GetFullPath(file))) : NotFound<Uri>();
        }

        public Task DeleteAsync()
        {
            var file = FilePath;
            if (!File.Exists(file)) return NotFound<bool>();
            File.Delete(file);
            lock (FirebaseStorage.ContentTypes) FirebaseStorage.ContentTypes.Remove(_relative);
            return Task.CompletedTask;
        }

        public override string ToString() => Storage.Url + Path;

        private StorageMetadata Metadata()
        {
            string contentType;
            lock (FirebaseStorage.ContentTypes)
            {
                FirebaseStorage.ContentTypes.TryGetValue(_relative, out contentType);
            }
            return new StorageMetadata
            {
                Reference = this,
                Name = Name,
                Path = Path,
                ContentType = contentType ?? "application/octet-stream",
            };
        }

        private Task<T> NotFound<T>() => Fail<T>(StorageException.ErrorObjectNotFound, $"Object does not exist at location {Path}.");

        private static Task<T> Fail<T>(int errorCode, string message) => Task.FromException<T>(new StorageException(errorCode, message));
    }

    /// <summary>
    /// Only ContentType is kept in this stub; the SDK's MetadataChange also carries cache control,
    /// content disposition, encoding, language and custom metadata.
    /// </summary>
    public sealed class MetadataChange
    {
        public string ContentType { get; set; }
    }

    /// <summary>
    /// This stub holds only reference, name, path and content type; the SDK's metadata also reports
    /// bucket, size, hashes and creation and update times.
    /// </summary>
    public sealed class StorageMetadata
    {
        public StorageReference Reference { get; internal set; }
        public string Name { get; internal set; }
        public string Path { get; internal set; }
        public string ContentType { get; internal set; }
    }

    public sealed class StorageException : Exception
    {
        public const int ErrorUnknown = -13000;
        public const int ErrorObjectNotFound = -13010;
        public const int ErrorBucketNotFound = -13011;
        public const int ErrorProjectNotFound = -13012;
        public const int ErrorQuotaExceeded = -13013;
        public const int ErrorNotAuthenticated = -13020;
        public const int ErrorNotAuthorized = -13021;
        public const int ErrorRetryLimitExceeded = -13030;
        public const int ErrorInvalidChecksum = -13031;
        public const int ErrorCanceled = -13040;

        public StorageException(int errorCode, string message) : base(message) => ErrorCode = errorCode;

        public int ErrorCode { get; }
    }
}
