/*
 * Abstract Firestore-mapped base for scoreboard settings that adds nothing to BaseSettingsData.
 */
using Firebase.Firestore;

namespace SelviVio.Activities.Model.Data.Scoreboard
{
    [FirestoreData]
    public abstract class BaseScoreboardSettingsData : BaseSettingsData
    {
    }
}
