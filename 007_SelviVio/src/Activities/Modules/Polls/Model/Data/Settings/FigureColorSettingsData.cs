/*
 * Firestore settings for the figure-color poll, adding nothing beyond DelayBefore.
 */
using Firebase.Firestore;

namespace SelviVio.Activities.Modules.Polls.Model.Data.Settings
{
    [FirestoreData]
    public class FigureColorSettingsData : BasePollSettingsData
    {
    }
}
