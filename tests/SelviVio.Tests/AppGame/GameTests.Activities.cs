/*
 * Drives the running game through admin panels and chat to check behaviour tied to activities: the
 * roles panel granting an event role, the lottery started from a special-object toggle, and
 * paintball hit paint on another attendee's avatar. Each scenario creates a simulated other
 * attendee and grants the local user roles with GiveRoles. It then advances frames with Host until
 * a condition holds, and ends by clearing roles and making the attendee exit. Wake publishes the
 * shared activities list the way the admin panel does and waits until the activity's state matches
 * the request.
 */
using System.Collections.Generic;
using System.Linq;
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Data.Activities;
using SelviVio.Activities.Model.Enumerations;
using SelviVio.Activities.Model.Utils;
using SelviVio.Activities.Modules.Lottery.Components;
using SelviVio.Activities.Modules.Lottery.Model.Data;
using SelviVio.App.Modules.Character;
using SelviVio.App.Screens.Common.Popups;
using SelviVio.App.Screens.Game.Admin.Components;
using SelviVio.App.Screens.Game.Admin.Subviews;
using SelviVio.Core.Constants;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Services.Chat.Model.Utils;
using SelviVio.Core.Services.Server;
using SelviVio.Core.Systems.Communication;
using SelviVio.Libs.SerializationLib.Model.Data.Common;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Player;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SelviVio.Player.Commands;
using static SelviVio.Tests.AppGame.GameScene;
using Object = UnityEngine.Object;

namespace SelviVio.Tests.AppGame
{
    public partial class GameTests
    {
        /// <summary>The admin panel's wake (or sleep) of an activity, as it sends it, and the frames until it runs (or sleeps).</summary>
        private static void Wake(int activityId, bool wake = true)
        {
            var activities = SharedModel.GetOrInitServer<ActivitiesData>(5);
            // Removing any entry for the id first means waking an already listed activity replaces
            // its entry rather than adding a second one, and sleeping simply leaves it out.
            activities.NonSleepingActivities.RemoveAll(a => a.ActivityId == activityId);
            // The start time is the current server time, so the activity counts as started at the
            // moment of the wake.
            if (wake) activities.NonSleepingActivities.Add(new ActivityData { ActivityId = activityId, StartServerTime = ServerService.GetServerTime() });
            CommunicationSystem.SendServerShared(activities);
            // The predicate compares "is Running" with wake, so it waits for Running when waking
            // and for any other state when sleeping, for up to 60 frames.
            Assert.True(Host.FramesUntil(() => (ActivitiesStatesModel.GetActivityState(activityId) == ActivityState.Running) == wake, 60));
        }

        [Fact]
        public void TheRolesPanelFindsAUserAndGivesThemTheEventsOwnRolesTicked()
        {
            var eve = new OtherAttendee(621);
            eve.Ping("Eve Stone");
            GiveRoles(1L << PlayerRoleIds.SuperAdmin);
            Press(KeyCode.O);
            Run("click PlayerRolesSubview._buttonToActivateSubview");
            // The toggle list is read from the subview's private field through Get.
            var toggles = (List<Toggle>)Find<PlayerRolesSubview>().Get("_toggles");
            // A toggle per role name, the event's own roles last; they wait with the selected user's part.
            Assert.Equal(Scenes.LotteryWinnerRole + 1, toggles.Count);
            Assert.DoesNotContain(toggles, t => t.gameObject.activeInHierarchy);

            Run("type PlayerRolesSubview._searchPerformer._inputFieldSearch Eve");
            // KeepUp inside the wait keeps the attendee present while the search result item
            // appears, for up to 90 frames.
            Assert.True(Host.FramesUntil(() => { eve.KeepUp(); return Object.FindObjectOfType<RolesUserItem>() != null; }, 90));
            // Selecting the first result, ticking the Captain toggle and applying sends the role,
            // which the attendee's entry in UsersModel shows within 30 frames.
            Run("click RolesUserItem#1._button");
            Run("on PlayerRolesSubview._toggles[Captain]");
            Run("click PlayerRolesSubview._selectedPlayerUi._buttonApply");
            Assert.True(Host.FramesUntil(() => { eve.KeepUp(); return UsersModel.HasPlayerRole(621, Scenes.CaptainRole); }, 30));
            // Clearing roles and making the attendee exit leave the scene without this test's
            // extra role or user.
            GiveRoles(0);
            eve.Exit();
        }

        [Fact]
        public void TheLotterySwitchedOnRunsTheAdminsDrawAndAWinningCandidateSwapsTheirRole()
        {
            var bob = new OtherAttendee(631);
            bob.Ping("Bob Lot");
            var board = Find<LotteryVisualizer>();
            GiveRoles(1L << PlayerRoleIds.SuperAdmin);
            Press(KeyCode.O);
            Run("click SpecialObjectsSubview._buttonToActivateSubview");
            // Switching on the third special object's toggle starts the lottery, and the
            // attendee's chat receives a candidates request within 390 frames.
            Run("on SpecialObjectItem#3._toggle");
            Assert.True(Host.FramesUntil(() => { bob.Chat.Exchange(); return bob.Chat.Last<RequestCandidatesData>() != null; }, 30 * 13));
            // After the attendee enters, a winner message follows within 90 frames, and 180 frames
            // later the board shows the attendee's name.
            bob.EnterLottery();
            Assert.True(Host.FramesUntil(() => { bob.Chat.Exchange(); return bob.Chat.Last<LotteryWinnerData>() != null; }, 30 * 3));
            Host.Frames(30 * 6);
            Assert.Equal("Bob Lot", board.GetComponentInChildren<Text>().text);

            // Bob holds a draw in which I take part and win.
            GiveRoles(1L << PlayerRoleIds.SuperAdmin | 1L << Scenes.LotteryPlayerRole);
            // The attendee now runs the draw; its candidates request with RandomRange 1 gets a
            // candidate message back from this client within 10 frames, because the local user
            // holds the lottery-player role.
            bob.Chat.Publish(ChannelsUtil.GetVolatileSharedChannelName(), new RequestCandidatesData { SenderUserId = 631, RandomRange = 1 });
            Assert.True(Host.FramesUntil(() => { bob.Chat.Exchange(); return bob.Chat.Last<LotteryCandidateData>() != null; }, 10));
            // The winner message names the local user; within 210 frames the winner role is set,
            // the player role is gone and a message popup is open.
            bob.Chat.Publish(ChannelsUtil.GetVolatileSharedChannelName(), new LotteryWinnerData { SenderUserId = 631, WinnerUserId = Me, WinnerName = "Ann Lee" });
            Assert.True(Host.FramesUntil(() => UsersModel.HasCurrentPlayerRole(Scenes.LotteryWinnerRole), 30 * 7));
            Assert.False(UsersModel.HasCurrentPlayerRole(Scenes.LotteryPlayerRole));
            Assert.True(BasicPopups.Message.gameObject.activeSelf);

            // Turning the toggle off hides the board within 10 frames.
            Run("off SpecialObjectItem#3._toggle");
            Assert.True(Host.FramesUntil(() => !board.gameObject.activeSelf, 10));
            GiveRoles(0);
            bob.Exit();
        }

        [Fact]
        public void WhilePaintballRunsAUsersAvatarShowsThePaintOfTheHitsTheyTookThisRun()
        {
            var di = new OtherAttendee(641);
            di.Ping("Di Paint");
            // The paint is read from the attendee's character mesh named "Body", found before
            // paintball is woken.
            var body = CharacterModule.GetOtherLocalCharacter(641).GetComponentsInChildren<SkinnedMeshRenderer>().First(r => r.name == "Body");
            Wake(Scenes.PaintballId);
            // Di's client counts the hit that she took and sends it.
            di.Chat.Publish(ChannelsUtil.GetVolatileNearbyRoomsChannelName(1), new UniversalSessionUserData
            {
                UserId = 641, Version = 5, Data = new UniversalSerializedData { Long = ActivitiesUtil.GetActivityStartId(Scenes.PaintballId), Int = 1 },
            });
            // The published hit carries the paintball run's start id in Long and a count of 1 in
            // Int; one exchange delivers it and three frames let the avatar update.
            di.Chat.Exchange();
            Host.Frames(3);
            // The detail map's pixel alphas are checked as the sequence 255 then 0.
            Assert.Equal(new byte[] { 255, 0 }, ((Texture2D)body.sharedMaterial.GetTexture("_SimpleDetailMap")).GetPixels32().Select(p => p.a));
            // Her next ping keeps her look, and so the paint.
            di.Ping("Di Paint");
            Assert.NotNull(body.sharedMaterial.GetTexture("_SimpleDetailMap"));

            // Sleeping paintball removes the detail texture, so the paint is shown only while the
            // run is active.
            Wake(Scenes.PaintballId, false);
            Assert.Null(body.sharedMaterial.GetTexture("_SimpleDetailMap"));
            di.Exit();
        }
    }
}
