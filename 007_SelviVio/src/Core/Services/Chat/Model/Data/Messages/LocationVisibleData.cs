/*
 * Firestore-mapped visible chat message that carries a room id and an area index, both stored as
 * properties.
 */
using Firebase.Firestore;

namespace SelviVio.Core.Services.Chat.Model.Data.Messages
{
    [FirestoreData]
    public class LocationVisibleData : VisibleMessageData
    {
        [FirestoreProperty]
        public int DefaultRoomId { get; set; }
        [FirestoreProperty]
        public int DefaultAreaIndex { get; set; }
    }
}
