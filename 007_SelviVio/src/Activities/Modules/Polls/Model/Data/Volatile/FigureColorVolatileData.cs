/*
 * Volatile room message carrying two int indices, one for a figure and one for a color, stored as
 * Firestore fields.
 */
using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Activities.Modules.Polls.Model.Data.Volatile
{
    [FirestoreData]
    public class FigureColorVolatileData : VolatileRoomData
    {
        [FirestoreProperty]
        public int FigureIndex { get; set; }
        
        [FirestoreProperty]
        public int ColorIndex { get; set; }
    }
}
