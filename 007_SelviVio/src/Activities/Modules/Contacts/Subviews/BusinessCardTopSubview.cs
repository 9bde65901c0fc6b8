/*
 * The business card editor, which sets the message shown after sending.
 */
namespace SelviVio.Activities.Modules.Contacts.Subviews {
    public class BusinessCardTopSubview : BaseCardTopSubview<Model.Data.BusinessCardData> {
        protected override string SentLocalizationId => "actv.YourBusinessCardSent";
    }
}
