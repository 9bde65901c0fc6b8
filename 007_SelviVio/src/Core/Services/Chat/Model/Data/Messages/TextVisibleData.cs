/*
 * Firestore-mapped visible chat message whose only persisted field of its own is its text. Its
 * badge and read state come from VisibleMessageData.
 */
using Firebase.Firestore;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Libs.SerializationLib.Model.Interfaces;

namespace SelviVio.Core.Services.Chat.Model.Data.Messages
{
    [FirestoreData]
    public class TextVisibleData : VisibleMessageData
    {
        [FirestoreProperty]
        public string Text { get; set; }
    }
}
