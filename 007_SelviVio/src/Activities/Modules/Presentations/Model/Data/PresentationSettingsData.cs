/*
 * Firestore-mapped settings for a presentation activity, adding a slides URL that defaults to an
 * empty string.
 */
using Firebase.Firestore;
using SelviVio.Activities.Model.Data;

namespace SelviVio.Activities.Modules.Presentations.Model.Data
{
  [FirestoreData]
  public class PresentationSettingsData : BaseSettingsData
  {
    [FirestoreProperty]
    public string SlidesUrl { get; set; } = string.Empty;
  }
}
