/*
 * Firestore-serialized gathering settings that add nothing to the scoreboard settings base.
 */
using Firebase.Firestore;
using SelviVio.Activities.Model.Data.Scoreboard;

namespace SelviVio.Activities.Modules.Gathering.Model.Data
{
  [FirestoreData]
  public class GatheringSettingsData : BaseScoreboardSettingsData
  {
  }
}
