/*
 * Firestore-mapped private data that carries one channel name as its only field of its own.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Core.Services.Chat.Model.Data.Messages
{
    [FirestoreData]
    public class InviteToChannelData : VolatilePrivateData
    {
        [FirestoreProperty] public string ChannelName { get; set; }
    }
}
