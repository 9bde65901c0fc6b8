// Stand-in for Firebase's core (FirebaseApp, AppOptions, FirebaseException): named app objects
// kept in a process-wide registry. Nothing is contacted; the services hang off the app by name.
using System;
using System.Collections.Generic;

namespace Firebase
{
    public sealed class AppOptions
    {
        public string AppId { get; set; }
        public string ApiKey { get; set; }
        public Uri DatabaseUrl { get; set; }
        public string MessageSenderId { get; set; }
        public string StorageBucket { get; set; }
        public string ProjectId { get; set; }
    }

    public sealed class FirebaseApp
    {
        internal const string DefaultName = "__FIRAPP_DEFAULT";

        private static readonly Dictionary<string, FirebaseApp> Apps = new Dictionary<string, FirebaseApp>();

        private FirebaseApp(AppOptions options, string name)
        {
            Options = options ?? new AppOptions();
            Name = name;
        }

        public string Name { get; }

        public AppOptions Options { get; }

        public static FirebaseApp DefaultInstance => Create(new AppOptions(), DefaultName);

        public static FirebaseApp Create(AppOptions options) => Create(options, DefaultName);

        /// <summary>An app of the same name made earlier is returned as it is.</summary>
        public static FirebaseApp Create(AppOptions options, string name)
        {
            if (string.IsNullOrEmpty(name)) throw new ArgumentException("An app name is required.", nameof(name));
            lock (Apps)
            {
                if (!Apps.TryGetValue(name, out var app))
                {
                    app = new FirebaseApp(options, name);
                    Apps[name] = app;
                }
                return app;
            }
        }
    }

    public class FirebaseException : Exception
    {
        public FirebaseException()
        {
        }

        public FirebaseException(int errorCode) => ErrorCode = errorCode;

        public FirebaseException(int errorCode, string message) : base(message) => ErrorCode = errorCode;

        public int ErrorCode { get; }
    }
}
