/*
 * An event record mapped to Firestore. It holds localized texts, picture and page links, a content
 * steps address, private and actual flags, and two integer counters. Every string property starts
 * as empty rather than null when an instance is created.
 */
using Firebase.Firestore;

namespace SelviVio.Core.Services.Server.Model.Data
{
    [FirestoreData]
    public class EventData
    {
        [FirestoreProperty]
        public int EventId { get; set; }
        [FirestoreProperty]
        public string NameLocalizations { get; set; } = string.Empty;
        [FirestoreProperty]
        public string DateLocalizations { get; set; } = string.Empty;
        [FirestoreProperty]
        public string AboutLocalizations { get; set; } = string.Empty;
        [FirestoreProperty]
        public string PictureUrl { get; set; } = string.Empty;
        [FirestoreProperty]
        public string PageUrl { get; set; } = string.Empty;
        [FirestoreProperty]
        public string ContentStepsAddress { get; set; } = string.Empty;
        [FirestoreProperty]
        public bool IsPrivate { get; set; }
        [FirestoreProperty]
        public bool IsActual { get; set; }
        [FirestoreProperty]
        public int EventVersion { get; set; }
        [FirestoreProperty]
        public int EventsGeneration { get; set; }
    }
}
