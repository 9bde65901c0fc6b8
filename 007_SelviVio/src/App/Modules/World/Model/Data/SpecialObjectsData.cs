/*
 * Server-shared record with id 4, holding active integer ids in an array that starts empty.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Shared;

namespace SelviVio.App.Modules.World.Model.Data
{
    [FirestoreData]
    public class SpecialObjectsData : ServerSharedData
    {
        [FirestoreProperty]
        public int[] ActiveIds { get; set; } = System.Array.Empty<int>();

        public SpecialObjectsData()
        {
            DataId = 4;
        }
    }
}
