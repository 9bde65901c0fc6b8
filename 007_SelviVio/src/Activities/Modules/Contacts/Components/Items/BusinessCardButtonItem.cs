/*
 * A player button that opens the business card editor for its player.
 */
using SelviVio.Activities.Modules.Contacts.Model;

namespace SelviVio.Activities.Modules.Contacts.Components.Items {
    public class BusinessCardButtonItem : BaseCardButtonItem<Model.Data.BusinessCardData> {
        
    }
}
