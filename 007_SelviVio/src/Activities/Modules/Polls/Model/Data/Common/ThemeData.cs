/*
 * Title and theme strings built by ThemeActivity and shown as localization ids by
 * ThemePopupSubview.
 */
namespace SelviVio.Activities.Modules.Polls.Model.Data.Common
{
    public class ThemeData
    {
        public string Title { get; set; }
        public string Theme { get; set; }
    }
}
