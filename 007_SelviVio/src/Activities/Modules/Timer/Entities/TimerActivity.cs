/*
 * Timer activity whose start and finish messages are the optional captions from its
 * TimerSettingsData.
 */
using SelviVio.Activities.Entities.Activity;
using SelviVio.Activities.Modules.Timer.Model.Data;

namespace SelviVio.Activities.Modules.Timer.Entities
{
    public class TimerActivity : ActivityWithSettings<TimerSettingsData>
    {
        protected override string StartMessage => Settings.OptionalStartCaption;
        protected override string FinishMessage => Settings.OptionalEndCaption;
    }

}
