/*
 * Binds the generic activity-state condition to the business card activity type.
 */
using SelviVio.Activities.Components.Conditions;
using SelviVio.Activities.Modules.Contacts.Entities;

namespace SelviVio.Activities.Modules.Contacts.Components.Conditions {
    public class BusinessCardActivityStateCondition : BaseActivityStateCondition<BusinessCardActivity> { }
}
