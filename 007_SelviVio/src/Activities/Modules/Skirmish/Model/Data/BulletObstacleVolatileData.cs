using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Common;
using SelviVio.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Activities.Modules.Skirmish.Model.Data {

    /// <summary>
    /// A hit on an obstacle: the pose of the paint mark on its surface.
    /// </summary>
    [FirestoreData]
    public class BulletObstacleVolatileData : VolatileActivityData {
        [FirestoreProperty] public PoseSerializedData Pose { get; set; } = new PoseSerializedData();
        [FirestoreProperty] public string SenderName { get; set; } = string.Empty;
    }

}
