using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Enumerations;
using SelviVio.Activities.Modules.Timer.Components;
using SelviVio.Activities.Modules.Timer.Entities;
using SelviVio.Activities.Modules.Timer.Model.Data;
using SelviVio.App.Screens.Common.Popups;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using TMPro;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static SelviVio.Tests.Activities.ActivityScene;

namespace SelviVio.Tests.Activities
{
    public class LifecycleTests : System.IDisposable
    {
        public LifecycleTests() => Start();

        public void Dispose() => Stop();

        private static string MessageShown =>
            BasicPopups.Message.gameObject.activeSelf ? ((BaseTextLocalizer)BasicPopups.Message.Get("_textContent")).Shown() : null;

        [Fact]
        public void ActivityRunsOnceAwakeWithItsSettingsAndConditionsAndStopsWithThem()
        {
            const int id = 11;
            Activity<TimerActivity>(id, a => RoleCondition(a.gameObject, 3));
            SendSettings(id, new TimerSettingsData { OptionalStartCaption = "Go!", OptionalEndCaption = "Stop!" });

            Wake(id);
            Assert.Equal(ActivityState.Waking, ActivitiesStatesModel.GetActivityState(id));

            ChangeMyRoles(BitMaskUtil.Add(0, 3));
            Host.Frames(6);
            Assert.Equal(ActivityState.Running, ActivitiesStatesModel.GetActivityState(id));
            Assert.Equal("Go!", MessageShown);

            ChangeMyRoles(0);
            Assert.Equal(ActivityState.Waking, ActivitiesStatesModel.GetActivityState(id));
            Assert.Equal("Stop!", MessageShown);

            ChangeMyRoles(BitMaskUtil.Add(0, 3));
            Host.Frames(6);
            Wake(id, false);
            Assert.Equal(ActivityState.Sleeping, ActivitiesStatesModel.GetActivityState(id));
        }

        [Fact]
        public void TimerCountsDownFromTheActivityStartWhileItRuns()
        {
            const int id = 12;
            TimerVisualizerItem visualizer = null;
            Host.Build(() =>
            {
                visualizer = Part<TimerVisualizerItem, TimerActivityIdProvider>();
                visualizer.Set("_textTime", Text(visualizer.gameObject)).Set("_textRunningCaption", Localizer(visualizer.gameObject));
                ShownWhile<TimerActivityStateCondition>(visualizer.gameObject);
            });
            Activity<TimerActivity>(id);
            SendSettings(id, new TimerSettingsData { ActiveDurationInSeconds = 90, TimerRunningCaption = "Hurry" });

            Wake(id);
            Assert.True(visualizer.gameObject.activeSelf);
            Assert.Equal("Hurry", ((BaseTextLocalizer)visualizer.Get("_textRunningCaption")).Shown());
            var text = (TMP_Text)visualizer.Get("_textTime");
            Assert.Equal("01:30", text.text);

            Host.Frames(30 * 31 + 20);
            Assert.Equal("00:59", text.text);
            Host.Frames(30 * 60);
            Assert.Equal("00:00", text.text);

            Wake(id, false);
            Assert.False(visualizer.gameObject.activeSelf);
        }
    }
}
