using Firebase.Firestore;
using SelviVio.Activities.Model.Data.Scoreboard;

namespace SelviVio.Activities.Modules.Skirmish.Model.Data {

    /// <summary>
    /// Paintball settings: the shot's speed in units per second, how long it flies at most, after
    /// how many seconds it starts to drop and how strongly gravity pulls it then.
    /// </summary>
    [FirestoreData]
    public class PaintballSettingsData : BaseScoreboardSettingsData {
        [FirestoreProperty] public float Speed { get; set; }
        [FirestoreProperty] public float MaxFlyDuration { get; set; }
        [FirestoreProperty] public float FallDelay { get; set; }
        [FirestoreProperty] public float FallMultiplier { get; set; }
    }

}
