/*
 * Firestore settings for ThemeActivity: the popup title, an offset added to the role-based index,
 * and the theme strings that index wraps around.
 */
using Firebase.Firestore;
using SelviVio.Activities.Model.Data;

namespace SelviVio.Activities.Modules.Polls.Model.Data.Settings
{
    [FirestoreData]
    public class ThemeSettingsData : BaseSettingsData
    {
        [FirestoreProperty]
        public string Title { get; set; } = string.Empty;
        
        [FirestoreProperty]
        public int IndexOffset { get; set; } = 0;
        
        [FirestoreProperty]
        public string[] Themes { get; set; } = new string[0];
    }
}
