/*
 * Per-account overrides for one event, mapped to Firestore: a replacement name, position and
 * company, plus a roles mask stored as a 64-bit long.
 */
using Firebase.Firestore;

namespace SelviVio.Core.Services.Server.Model.Data
{
    [FirestoreData]
    public class AccountEventData
    {
        [FirestoreProperty]
        public int EventId { get; set; }
        [FirestoreProperty]
        public string SpecialName { get; set; } = string.Empty;
        [FirestoreProperty]
        public string SpecialPosition { get; set; } = string.Empty;
        [FirestoreProperty]
        public string SpecialCompany { get; set; } = string.Empty;
        [FirestoreProperty]
        public long StartPlayerRolesMask { get; set; }
    }
}
