/*
 * Checks how activity scores move: a scoreboard received from another user is merged with my
 * rising score and sent back, gathered items score and come back, and snowball hits count only
 * while the fight runs. Each test builds or adds its activity, wakes it, and drives it through
 * ScoreboardModel, walking or direct module calls, and Dispose calls Stop.
 */
using System.Collections.Generic;
using System.Linq;
using SelviVio.Activities.Components.Items;
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Data.Scoreboard;
using SelviVio.Activities.Model.Utils;
using SelviVio.Activities.Modules.Gathering.Entities;
using SelviVio.Activities.Modules.Snowballs;
using SelviVio.Activities.Modules.Snowballs.Entities;
using SelviVio.Activities.Modules.Snowballs.Model.Data;
using SelviVio.App.Screens.Common.Popups;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Core.Services.Chat.Model.Utils;
using SelviVio.Player;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static SelviVio.Tests.Activities.ActivityScene;

namespace SelviVio.Tests.Activities
{
    public class ScoringTests : System.IDisposable
    {
        private const int Gathering = Scenes.GatheringId;

        public ScoringTests() => Start();

        public void Dispose() => Stop();

        [Fact]
        public void RisingOwnScoreSendsTheSortedTopRowsThatTheScoreboardShows()
        {
            Build(() => Scenes.Gathering(null));
            Wake(Gathering);
            // Scoreboard data for the gathering travels on this server activity channel, here with
            // data id 2, matching the DataId sent below.
            var channel = ChannelsUtil.GetServerActivityChannelName(Gathering, 2);
            var other = new OtherChatUser(5, channel);
            // Three rows from other users, highest first: 34, 17 and 10.
            other.Publish(channel, new ScoreboardData
            {
                ActivityId = Gathering, DataId = 2, Version = 1, ActivityStartId = ActivitiesUtil.GetActivityStartId(Gathering),
                Rows = new List<ScoreboardRowData>
                {
                    new ScoreboardRowData { OwnerId = 5, OwnerName = "Five", Scores = new[] { 34f } },
                    new ScoreboardRowData { OwnerId = 6, OwnerName = "Six", Scores = new[] { 17f } },
                    new ScoreboardRowData { OwnerId = 7, OwnerName = "Seven", Scores = new[] { 10f } },
                },
            });
            other.Exchange();

            // Raising my own score by 3 makes the client send a new scoreboard, which Exchange
            // then delivers.
            ScoreboardModel.AddVisualScore(Gathering, 3);
            other.Exchange();

            Assert.Equal(new[] { Me, 5, 6 }, other.Last<ScoreboardData>().Rows.Select(r => r.OwnerId));
            var rows = Object.FindObjectOfType<ScoreboardItem>().GetComponentsInChildren<ScoreboardRowItem>();
            Assert.Equal(new[] { "Me Myself", "Five", "Six" }, rows.Select(r => r.Field<BaseTextLocalizer>("_textName").Shown()));
            // The first score text shown per row is 3, 2 and 1, top to bottom.
            Assert.Equal(new[] { "3", "2", "1" }, rows.Select(r => r.Field<List<BaseTextLocalizer>>("_textScores")[0].Shown()));
            Assert.True(rows[0].Field<GameObject>("_gameObjectIsOwnContainer").activeSelf);
        }

        [Fact]
        public void GatheredItemsScoreAndRespawnWhileTheirGroupIsLow()
        {
            // Items appear at random places; a fixed seed keeps them apart.
            Random.InitState(11);
            Build(() => Scenes.Gathering(null));
            Wake(Gathering);
            // The fixed seed yields two items at the start.
            var items = Object.FindObjectsOfType<GatheringEntity>();
            Assert.Equal(2, items.Length);

            Walk(items[0].transform.position);
            Host.Frames(40);
            // Picking up one item scores 1, and the item count is 4 afterwards.
            Assert.Equal(1, ScoreboardModel.GetOwnVisualScore(Gathering));
            Assert.Equal(4, Object.FindObjectsOfType<GatheringEntity>().Length);

            // The second pickup raises the score to 2, and the count stays 4.
            Walk(items[1].transform.position);
            Host.Frames(40);
            Assert.Equal(2, ScoreboardModel.GetOwnVisualScore(Gathering));
            Assert.Equal(4, Object.FindObjectsOfType<GatheringEntity>().Length);

            Wake(Gathering, false);
            // Sleeping the activity is expected to turn on every remaining item's finish
            // destroyer.
            Assert.All(Object.FindObjectsOfType<GatheringEntity>(), e => Assert.True(e.Field<GameObject>("_gameObjectDestroyerByGameFinished").activeSelf));
        }

        [Fact]
        public void SnowballHitsScoreOnlyWhileTheFightRuns()
        {
            const int id = Scenes.SnowballsId;
            // Touching is added before the activity is used, so the test can switch it on and off.
            var activity = Activity<SnowballsActivity>(id, a => a.gameObject.AddComponent<Touching>());
            // The finish message takes the hit count as {0}.
            activity.Set("_finishMessage", "Hits: {0}");
            SendSettings(id, new SnowballsSettingsData());
            Wake(id);
            // This hit comes before Touching is on and is not counted: the score after the next
            // two hits is 2, not 3.
            SnowballsModule.ProcessHit(null);

            activity.GetComponent<Touching>().Set(true);
            Host.Frames(3);
            SnowballsModule.ProcessHit(null);
            SnowballsModule.ProcessHit(null);
            Assert.Equal(2, ScoreboardModel.GetOwnVisualScore(id));

            activity.GetComponent<Touching>().Set(false);
            // A hit after Touching is off leaves the score at 2 and shows the finish message with
            // that count.
            SnowballsModule.ProcessHit(null);
            Assert.Equal(2, ScoreboardModel.GetOwnVisualScore(id));
            Assert.Equal("Hits: 2", BasicPopups.Message.Field<BaseTextLocalizer>("_textContent").Shown());
        }
    }
}
