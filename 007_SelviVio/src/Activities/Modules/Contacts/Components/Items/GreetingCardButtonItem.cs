/*
 * A player button that opens the greeting card editor for its player.
 */
using SelviVio.Activities.Modules.Contacts.Model;

namespace SelviVio.Activities.Modules.Contacts.Components.Items {
    public class GreetingCardButtonItem : BaseCardButtonItem<Model.Data.GreetingCardData> {
        
    }
}
