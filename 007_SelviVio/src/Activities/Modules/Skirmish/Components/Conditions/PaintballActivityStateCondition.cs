/*
 * Binds the base activity state condition to PaintballActivity, adding no members of its own.
 */
using SelviVio.Activities.Components.Conditions;
using SelviVio.Activities.Modules.Skirmish.Entities;

namespace SelviVio.Activities.Modules.Skirmish.Components.Conditions {

    public class PaintballActivityStateCondition : BaseActivityStateCondition<PaintballActivity> {

    }

}
