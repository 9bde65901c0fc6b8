/*
 * A Firestore-serializable card payload. It holds the prefab index, which receivers wrap by
 * modulo, and the texts to show on the card, which are empty by default.
 */
using System;
using Firebase.Firestore;
using SelviVio.Core.Systems.Communication.Model.Data;

namespace SelviVio.Activities.Modules.Contacts.Model.Data {
    [FirestoreData]
    public abstract class BaseCardData : WithBadgePrivateData {
        [FirestoreProperty]
        public int CardIndex { get; set; }
        [FirestoreProperty]
        public string[] StringArray { get; set; } = Array.Empty<string>();
    }
}
