/*
 * Firestore-serialized flipchart settings that add a leader role id and a flag for whether results
 * are counted to the base settings.
 */
using Firebase.Firestore;
using SelviVio.Activities.Model.Data;

namespace SelviVio.Activities.Modules.Flipchart.Model.Data
{
  [FirestoreData]
  public class FlipchartBaseSettingsData : BaseSettingsData
  {
    [FirestoreProperty]
    public int LeaderRoleId { get; set; }

    [FirestoreProperty]
    public bool NeedToCountResults { get; set; }
  }
}
