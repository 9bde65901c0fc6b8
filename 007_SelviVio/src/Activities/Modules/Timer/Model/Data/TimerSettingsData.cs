/*
 * Firestore-mapped timer settings: an active duration in seconds plus three caption strings. Each
 * caption defaults to an empty string rather than null.
 */
using Firebase.Firestore;
using SelviVio.Activities.Model.Data;

namespace SelviVio.Activities.Modules.Timer.Model.Data
{
    [FirestoreData]
    public class TimerSettingsData : BaseSettingsData
    {
        [FirestoreProperty] public int ActiveDurationInSeconds { get; set; }
        [FirestoreProperty] public string OptionalStartCaption { get; set; } = string.Empty;
        [FirestoreProperty] public string OptionalEndCaption { get; set; } = string.Empty;
        [FirestoreProperty] public string TimerRunningCaption { get; set; } = string.Empty;
    }
}
