/*
 * Binds the generic activity id provider to PaintballActivity without adding members.
 */
using SelviVio.Activities.Components.Providers;
using SelviVio.Activities.Modules.Skirmish.Entities;

namespace SelviVio.Activities.Modules.Skirmish.Components.Providers {

    public class PaintballActivityIdProvider : ActivityIdProvider<PaintballActivity> {

    }

}
