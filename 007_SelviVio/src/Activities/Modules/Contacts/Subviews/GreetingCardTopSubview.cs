/*
 * The greeting card editor, which sets the message shown after sending.
 */
namespace SelviVio.Activities.Modules.Contacts.Subviews {
    public class GreetingCardTopSubview : BaseCardTopSubview<Model.Data.GreetingCardData> {
        protected override string SentLocalizationId => "actv.GreetingCardSent";
    }
}
