/*
 * Plays the snowball fight in the shared game scene: the admin's wake is sent as shared server
 * data, another attendee is placed nine metres ahead of my throwing hand, and the E key throws.
 * Counting the progress-started event shows that a second press during the recharge starts no
 * throw, while the score and hit effect show the hits. The test wakes the fight again at the end
 * and lets the other attendee leave, as the shared scene needs.
 */
using SelviVio.Player;
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Data;
using SelviVio.Activities.Model.Data.Activities;
using SelviVio.Activities.Modules.Snowballs;
using SelviVio.Activities.Modules.Snowballs.Components.Performers;
using SelviVio.Activities.Modules.Snowballs.Model.Data;
using SelviVio.App.Modules.Character;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Services.Server;
using SelviVio.Core.Systems.Communication;
using SelviVio.Tests.AppGame;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static SelviVio.Tests.AppGame.GameScene;

namespace SelviVio.Tests.Activities
{
    /// <summary>
    /// The snowball fight in the player's game scene, with another attendee near me.
    /// </summary>
    [Collection(nameof(GameScene))]
    public class SnowballsTests
    {
        /// <summary>The admin's wake or sleep of the fight, as the admin panel sends it.</summary>
        private static void Wake(bool wake)
        {
            // Edits the shared activities data in place and sends the whole object back, as the
            // server would.
            var activities = SharedModel.GetOrInitServer<ActivitiesData>(5);
            if (wake)
                activities.NonSleepingActivities.Add(new ActivityData { ActivityId = Scenes.SnowballsId, StartServerTime = ServerService.GetServerTime() });
            else
                activities.NonSleepingActivities.Remove(activities.FindNonSleepingActivity(Scenes.SnowballsId));
            CommunicationSystem.SendServerShared(activities);
            // Six frames let the change arrive before the caller goes on.
            Host.Frames(6);
        }

        [Fact]
        public void ASnowballThatHitsAnotherAttendeeScoresAndTheNextThrowWaitsForTheRecharge()
        {
            const int id = Scenes.SnowballsId;
            // Settings go out before the wake, so the fight starts with them.
            CommunicationSystem.SendServerActivity(new SnowballsSettingsData { ActivityId = id, DataId = 1 });
            Wake(true);
            var bo = new OtherAttendee(621);
            bo.Ping("Bo Park");

            // I turn a little, and Bo stands nine metres ahead of my throwing hand.
            Input.PressKey(KeyCode.D);
            Host.Frames(5);
            Input.ReleaseKey(KeyCode.D);
            Host.Frames(30);
            var thrower = Object.FindObjectOfType<SnowballThrowingPerformer>();
            var hand = (Transform)thrower.Get("_transformHand");
            // Projects the hand's forward onto the ground plane and goes 9 units along it, so Bo
            // stands straight ahead even when the hand tilts.
            var spot = hand.position + Vector3.ProjectOnPlane(hand.forward, Vector3.up).normalized * 9;
            // Puts Bo at my character's height, not the hand's.
            spot.y = CharacterModule.GetMyLocalCharacter().Position.y;
            CharacterModule.GetOtherLocalCharacter(bo.Id).transform.position = spot;
            var effect = (GameObject)thrower.Get("_snowball").Get("_gameObjectHitEffect");

            var throws = 0;
            System.Action counted = () => throws++;
            // Counts throws through the event, since a press that starts no throw leaves nothing
            // else to see.
            SnowballsModule.OnSnowballProgressStarted += counted;
            Press(KeyCode.E);
            Host.Frames(15);
            // Fifteen frames after the first throw, this press starts none: throws stays at 1.
            Press(KeyCode.E);
            SnowballsModule.OnSnowballProgressStarted -= counted;
            Assert.Equal(1, throws);
            Assert.True(Host.FramesUntil(() => effect.activeSelf, 90));
            Assert.Equal(1, ScoreboardModel.GetOwnVisualScore(id));
            // After 70 more frames the hit effect is off and the score is still 1, so one hit
            // scores once.
            Host.Frames(70);
            Assert.False(effect.activeSelf);
            Assert.Equal(1, ScoreboardModel.GetOwnVisualScore(id));

            Press(KeyCode.E);
            // After the recharge, one more press scores again, reaching 2 within 90 frames.
            Assert.True(Host.FramesUntil(() => ScoreboardModel.GetOwnVisualScore(id) == 2, 90));

            Wake(false);
            bo.Exit();
        }
    }
}
