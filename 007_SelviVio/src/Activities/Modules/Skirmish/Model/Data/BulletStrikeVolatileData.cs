using Firebase.Firestore;
using SelviVio.Libs.SerializationLib.Model.Data.Common;
using SelviVio.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Activities.Modules.Skirmish.Model.Data {

    /// <summary>
    /// A shot: where and when (server time) it started, its velocity and the flight settings it was
    /// fired with, so every client computes the same path.
    /// </summary>
    [FirestoreData]
    public class BulletStrikeVolatileData : VolatileActivityData {
        [FirestoreProperty] public Vector3SerializedData StartPosition { get; set; } = new Vector3SerializedData();
        [FirestoreProperty] public Vector3SerializedData StartSpeed { get; set; } = new Vector3SerializedData();
        [FirestoreProperty] public double StartServerTime { get; set; }
        [FirestoreProperty] public float MaxFlyDuration { get; set; }
        [FirestoreProperty] public float FallDelay { get; set; }
        [FirestoreProperty] public float FallMultiplier { get; set; }
    }

}
