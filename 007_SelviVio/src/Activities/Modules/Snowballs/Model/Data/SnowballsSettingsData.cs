/*
 * Firestore-mapped snowballs settings that add nothing to the base scoreboard settings.
 */
using Firebase.Firestore;
using SelviVio.Activities.Model.Data.Scoreboard;

namespace SelviVio.Activities.Modules.Snowballs.Model.Data
{
    [FirestoreData]
    public class SnowballsSettingsData : BaseScoreboardSettingsData
    {
    }
}
