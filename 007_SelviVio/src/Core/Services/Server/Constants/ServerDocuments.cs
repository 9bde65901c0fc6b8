/*
 * Firestore names: the user document name, and a field map whose Time field is filled with the
 * server's timestamp on write.
 */
using System.Collections.Generic;
using Firebase.Firestore;

namespace SelviVio.Core.Services.Server.Constants
{
    public static class ServerDocuments
    {
        public const string User = "user";
        public static readonly Dictionary<string, object> TimeData = new()
        {
            { "Time", FieldValue.ServerTimestamp }
        };
    }
}
