/*
 * An account profile mapped to Firestore fields. Each string starts as empty rather than null when
 * an instance is created.
 */
using Firebase.Firestore;

namespace SelviVio.Core.Services.Server.Model.Data
{
    [FirestoreData]
    public class AccountData
    {
        [FirestoreProperty]
        public string Name { get; set; } = string.Empty;
        [FirestoreProperty]
        public string Company { get; set; } = string.Empty;
        [FirestoreProperty]
        public string Position { get; set; } = string.Empty;
        [FirestoreProperty]
        public string CustomPhotoUrl { get; set; } = string.Empty;
    }
}
