/*
 * Follows an activity's state through ActivitiesStatesModel. The admin panel sets and wakes the
 * timer, its role condition moves it between Waking and Running, and the sleep button stops it.
 * The tests also check that settings sent again during a run don't restart it, and that the
 * countdown runs down from the activity's start. MessageShown reads the text of the message popup
 * as it appears.
 */
using System.Linq;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Enumerations;
using SelviVio.Activities.Modules.Timer.Components;
using SelviVio.Activities.Modules.Timer.Model.Data;
using SelviVio.Activities.Screens.Subviews.Activities;
using SelviVio.Activities.Screens.Subviews.Activities.Items;
using SelviVio.App.Screens.Common.Popups;
using SelviVio.App.Screens.Game.Admin.Subviews;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Player;
using TMPro;
using UnityEngine;
using Xunit;
using static SelviVio.Tests.Activities.ActivityScene;

namespace SelviVio.Tests.Activities
{
    public class LifecycleTests : System.IDisposable
    {
        private const int Id = Scenes.TimerId;

        public LifecycleTests() => Start();

        public void Dispose() => Stop();

        /// <summary>
        /// Gives null while the popup is hidden, so comparing it with a caption also checks that
        /// the popup is shown.
        /// </summary>
        private static string MessageShown =>
            BasicPopups.Message.gameObject.activeSelf ? BasicPopups.Message.Field<BaseTextLocalizer>("_textContent").Shown() : null;

        [Fact]
        public void TheAdminSetsAndWakesAnActivityThatRunsOnceAwakeWithItsConditionsAndStopsWithThem()
        {
            var timer = Build(() => Scenes.Timer(null));
            // The timer can run only while the current user holds role 3.
            RoleCondition(timer.gameObject, 3);
            var panel = Build(() =>
            {
                var admin = SceneBuilder.Add<AdminParentSubview>(null);
                Scenes.ActivitiesAdmin(admin.transform);
                return admin;
            });
            panel.Show();
            Host.Frame();
            // Picks the admin list for activities of the default kind, out of the lists built by
            // the admin scene.
            var list = panel.GetComponentsInChildren<ActivitiesAdminSubview>(true).Single(s => s.Field<ActivityKind>("_activityKind") == ActivityKind.Default);
            list._buttonToActivateSubview.Click();
            Host.Frame();
            var item = Assert.Single(list.GetComponentsInChildren<ActivityItem>());
            Assert.Equal("Timer", item.Field<TMP_Text>("_textName").text);

            item.Click("_buttonSettings");
            Host.Frames(3);
            var settings = list.GetComponentInChildren<TimerSettingsItem>();
            // The settings form starts at 90 seconds before any settings are sent.
            Assert.Equal("90", settings.Field<TMP_InputField>("_inputFieldActiveDurationInSeconds").text);
            settings.Field<TMP_InputField>("_inputFieldStartTimeCaption").text = "Go!";
            settings.Field<TMP_InputField>("_inputFieldEndTimeCaption").text = "Stop!";
            settings.Click("_buttonSend");
            Host.Frames(3);
            settings.Click("_buttonClose");
            item.Click("_buttonWakeUp");
            Host.Frames(6);
            // Awake, but with its condition unmet, the timer waits in the Waking state.
            Assert.Equal(ActivityState.Waking, ActivitiesStatesModel.GetActivityState(Id));

            ChangeMyRoles(BitMaskUtil.Add(0, 3));
            Host.Frames(6);
            Assert.Equal(ActivityState.Running, ActivitiesStatesModel.GetActivityState(Id));
            Assert.Equal("Go!", MessageShown);

            ChangeMyRoles(0);
            // No frames pass between the role change and these checks: stopping and the end
            // caption follow at once.
            Assert.Equal(ActivityState.Waking, ActivitiesStatesModel.GetActivityState(Id));
            Assert.Equal("Stop!", MessageShown);

            ChangeMyRoles(BitMaskUtil.Add(0, 3));
            Host.Frames(6);
            item.Click("_buttonSleep");
            Host.Frames(6);
            // The sleep button takes the timer out of Running to Sleeping.
            Assert.Equal(ActivityState.Sleeping, ActivitiesStatesModel.GetActivityState(Id));
        }

        [Fact]
        public void SettingsSentAgainWhileATimerRunsDoNotStartItAgain()
        {
            Build(() => Scenes.Timer(null));
            // The timer wakes before its settings arrive, and runs once they do.
            Wake(Id);
            Assert.Equal(ActivityState.Running, ActivitiesStatesModel.GetActivityState(Id));
            Assert.Equal("The countdown has started", MessageShown);

            // The new start caption "Again!" never shows: the timer keeps running, and the message
            // still shows the first caption.
            SendSettings(Id, new TimerSettingsData { ActiveDurationInSeconds = 90, OptionalStartCaption = "Again!" });
            Assert.Equal(ActivityState.Running, ActivitiesStatesModel.GetActivityState(Id));
            Assert.Equal("The countdown has started", MessageShown);
        }

        [Fact]
        public void TimerCountsDownFromTheActivityStartWhileItRuns()
        {
            var timer = Build(() => Scenes.Timer(null));
            var countdown = timer.GetComponentInChildren<TimerVisualizerItem>(true);

            Wake(Id);
            Assert.True(countdown.gameObject.activeSelf);
            Assert.Equal("Until the awards", countdown.Field<BaseTextLocalizer>("_textRunningCaption").Shown());
            var text = countdown.Field<TMP_Text>("_textTime");
            // The 90 default seconds show as 01:30.
            Assert.Equal("01:30", text.text);

            // 31 seconds and 20 frames at thirty frames a second leave 90 - 31 = 59 whole seconds,
            // and the extra frames keep the check off the second boundary.
            Host.Frames(30 * 31 + 20);
            Assert.Equal("00:59", text.text);
            Host.Frames(30 * 60);
            // Another sixty seconds run past zero, and the label stops at 00:00.
            Assert.Equal("00:00", text.text);

            Wake(Id, false);
            // Putting the timer to sleep hides the countdown.
            Assert.False(countdown.gameObject.activeSelf);
        }
    }
}
