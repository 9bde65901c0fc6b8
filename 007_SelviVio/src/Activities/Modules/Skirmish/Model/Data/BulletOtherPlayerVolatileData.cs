using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Common;
using SelviVio.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Activities.Modules.Skirmish.Model.Data {

    /// <summary>
    /// A hit on another player; the point is kept relative to that player's position, so the
    /// splash lands on the player wherever each client shows them.
    /// </summary>
    [FirestoreData]
    public class BulletOtherPlayerVolatileData : VolatileActivityData {
        [FirestoreProperty] public int OtherId { get; set; }
        [FirestoreProperty] public Vector3SerializedData PositionRelativeToPlayer { get; set; } = new Vector3SerializedData();
        [FirestoreProperty] public string SenderName { get; set; } = string.Empty;
        [FirestoreProperty] public string OtherName { get; set; } = string.Empty;
    }

}
