/*
 * Firestore-mapped contest settings with no fields beyond the scoreboard base.
 */
using Firebase.Firestore;
using SelviVio.Activities.Model.Data.Scoreboard;

namespace SelviVio.Activities.Modules.Questions.Model.Data
{
  [FirestoreData]
  public class ContestSettingsData : BaseScoreboardSettingsData
  {
  }
}
