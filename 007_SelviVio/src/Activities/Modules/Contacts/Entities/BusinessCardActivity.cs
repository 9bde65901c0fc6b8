/*
 * The business card variant of the card activity. It supplies the popup texts shown when a card
 * arrives and after it is saved.
 */
using SelviVio.App.Constants;
using SelviVio.Activities.Modules.Contacts.Model.Data;

namespace SelviVio.Activities.Modules.Contacts.Entities {
    public class BusinessCardActivity : BaseCardActivity<BusinessCardData> {
        protected override string ReceivedLocalizationId => "actv.YouReceivedBusinessCard";
        protected override string SavedLocalizationId => LocalizationIds.BusinessCardSaved;
    }
}
