// Stand-in for Cloud Firestore's small value types: Source, FirestoreError/FirestoreException,
// FieldPath, FieldValue (the server-timestamp sentinel), Timestamp, the settings object and the
// [FirestoreData]/[FirestoreProperty] mapping attributes.
using System;
using System.Linq;

namespace Firebase.Firestore
{
    public enum Source
    {
        Default,
        Server,
        Cache,
    }

    /// <summary>The gRPC status codes, with their numbers.</summary>
    public enum FirestoreError
    {
        Ok = 0,
        Cancelled = 1,
        Unknown = 2,
        InvalidArgument = 3,
        DeadlineExceeded = 4,
        NotFound = 5,
        AlreadyExists = 6,
        PermissionDenied = 7,
        ResourceExhausted = 8,
        FailedPrecondition = 9,
        Aborted = 10,
        OutOfRange = 11,
        Unimplemented = 12,
        Internal = 13,
        Unavailable = 14,
        DataLoss = 15,
        Unauthenticated = 16,
    }

    public sealed class FirestoreException : Exception
    {
        public FirestoreException(FirestoreError errorCode) : this(errorCode, errorCode.ToString())
        {
        }

        public FirestoreException(FirestoreError errorCode, string message) : base(message) => ErrorCode = errorCode;

        public FirestoreError ErrorCode { get; }
    }

    /// <summary>
    /// Only PersistenceEnabled exists in this stub; the SDK's settings also hold Host, SslEnabled
    /// and CacheSizeBytes.
    /// </summary>
    public sealed class FirebaseFirestoreSettings
    {
        public bool PersistenceEnabled { get; set; } = true;
    }

    [AttributeUsage(AttributeTargets.Class | AttributeTargets.Struct)]
    public sealed class FirestoreDataAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Property)]
    public sealed class FirestorePropertyAttribute : Attribute
    {
        public FirestorePropertyAttribute()
        {
        }

        public FirestorePropertyAttribute(string name) => Name = name;

        /// <summary>The stored field name; the property's own name when null.</summary>
        public string Name { get; set; }
    }

    public sealed class FieldPath : IEquatable<FieldPath>
    {
        internal const string DocumentIdName = "__name__";

        internal readonly string[] Segments;

        public FieldPath(params string[] segments)
        {
            if (segments == null || segments.Length == 0 || segments.Any(string.IsNullOrEmpty))
                throw new ArgumentException("A field path needs at least one segment, none of them empty.");
            Segments = segments.ToArray();
        }

        /// <summary>Stands for the document's id (its name) in queries.</summary>
        public static FieldPath DocumentId { get; } = new FieldPath(DocumentIdName);

        internal bool IsDocumentId => Segments.Length == 1 && Segments[0] == DocumentIdName;

        /// <summary>A dotted path "a.b" addresses field b inside map a.</summary>
        internal static FieldPath FromDotted(string path)
        {
            if (string.IsNullOrEmpty(path)) throw new ArgumentException("A field path may not be empty.");
            return new FieldPath(path.Split('.'));
        }

        public bool Equals(FieldPath other) => other != null && Segments.SequenceEqual(other.Segments);

        public override bool Equals(object obj) => Equals(obj as FieldPath);

        public override int GetHashCode() => ToString().GetHashCode();

        public override string ToString() => string.Join(".", Segments);
    }

    /// <summary>Sentinel values that the store replaces at write time.</summary>
    public sealed class FieldValue
    {
        /// <summary>
        /// Only the ServerTimestamp sentinel exists in this stub; the SDK's FieldValue also offers
        /// Delete, ArrayUnion, ArrayRemove and Increment.
        /// </summary>
        private FieldValue()
        {
        }

        /// <summary>Replaced by the store's clock (UTC) when the write is applied.</summary>
        public static FieldValue ServerTimestamp { get; } = new FieldValue();
    }

    /// <summary>A point in time as Firestore stores it (UTC, microsecond precision).</summary>
    public readonly struct Timestamp : IEquatable<Timestamp>, IComparable<Timestamp>
    {
        private readonly DateTimeOffset _value;

        private Timestamp(DateTimeOffset value)
        {
            var utc = value.ToUniversalTime();
            // The last decimal digit of the ticks is dropped, so only whole microseconds are kept
            // (12345 ticks become 12340). The SDK's Timestamp keeps the full 100-nanosecond
            // precision of a DateTime.
            _value = new DateTimeOffset(utc.Ticks - utc.Ticks % 10, TimeSpan.Zero);
        }

        public static Timestamp GetCurrentTimestamp() => new Timestamp(DateTimeOffset.UtcNow);

        public static Timestamp FromDateTimeOffset(DateTimeOffset dateTimeOffset) => new Timestamp(dateTimeOffset);

        public static Timestamp FromDateTime(DateTime dateTime)
        {
            if (dateTime.Kind != DateTimeKind.Utc) throw new ArgumentException("The DateTime must be UTC.", nameof(dateTime));
            return new Timestamp(new DateTimeOffset(dateTime));
        }

        public DateTimeOffset ToDateTimeOffset() => _value;

        public bool Equals(Timestamp other) => _value == other._value;

        public override bool Equals(object obj) => obj is Timestamp other && Equals(other);

        public override int GetHashCode() => _value.GetHashCode();

        public int CompareTo(Timestamp other) => _value.CompareTo(other._value);

        public static bool operator ==(Timestamp a, Timestamp b) => a.Equals(b);

        public static bool operator !=(Timestamp a, Timestamp b) => !a.Equals(b);

        public override string ToString() => _value.ToString("yyyy-MM-dd'T'HH:mm:ss.ffffff'Z'");
    }
}
