using SelviVio.Player;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Activities.Components.Items;
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Data.Scoreboard;
using SelviVio.Activities.Model.Utils;
using SelviVio.Activities.Modules.Gathering.Components;
using SelviVio.Activities.Modules.Gathering.Entities;
using SelviVio.Activities.Modules.Gathering.Model.Data;
using SelviVio.Activities.Modules.Snowballs;
using SelviVio.Activities.Modules.Snowballs.Entities;
using SelviVio.Activities.Modules.Snowballs.Model.Data;
using SelviVio.App.Screens.Common.Popups;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Core.Modules.Navigation.Model.DataHolders;
using SelviVio.Core.Services.Chat.Model.Utils;
using SelviVio.Tests.Chat;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static SelviVio.Tests.Activities.ActivityScene;

namespace SelviVio.Tests.Activities
{
    public class ScoringTests : System.IDisposable
    {
        public ScoringTests() => Start();

        public void Dispose() => Stop();

        [Fact]
        public void RisingOwnScoreSendsTheSortedTopRowsThatTheScoreboardShows()
        {
            const int id = 13;
            Activity<GatheringActivity>(id, a => a.Set("_spawnGroups", new List<SpawnGroup>()).Set("_numRows", 2));
            SendSettings(id, new GatheringSettingsData());
            Wake(id);
            var other = new OtherChatUser(5, ChannelsUtil.GetServerActivityChannelName(id, 2));
            other.Publish(ChannelsUtil.GetServerActivityChannelName(id, 2), new ScoreboardData
            {
                ActivityId = id, DataId = 2, Version = 1, ActivityStartId = ActivitiesUtil.GetActivityStartId(id),
                Rows = new List<ScoreboardRowData>
                {
                    new ScoreboardRowData { OwnerId = 5, OwnerName = "Five", Scores = new[] { 34f } },
                    new ScoreboardRowData { OwnerId = 6, OwnerName = "Six", Scores = new[] { 17f } },
                },
            });
            other.Exchange();
            ScoreboardItem board = null;
            Host.Build(() =>
            {
                var rowPrefab = Prefab<ScoreboardRowItem>(r => r.Set("_textName", Localizer(r.gameObject))
                    .Set("_textScores", new List<BaseTextLocalizer> { Localizer(r.gameObject) }).Set("_gameObjectIsOwnContainer", Child(r.gameObject)));
                board = Part<ScoreboardItem, GatheringActivityIdProvider>();
                board.Set("_gameObjectView", Child(board.gameObject)).Set("_transformItemsContainer", Child(board.gameObject).transform).Set("_rowPrefab", rowPrefab);
            });

            ScoreboardModel.AddVisualScore(id, 3);
            other.Exchange();

            Assert.Equal(new[] { Me, 5 }, other.Last<ScoreboardData>().Rows.Select(r => r.OwnerId));
            var rows = board.GetComponentsInChildren<ScoreboardRowItem>();
            Assert.Equal(new[] { "Me Myself", "Five" }, rows.Select(r => ((BaseTextLocalizer)r.Get("_textName")).Shown()));
            Assert.Equal(new[] { "3", "2" }, rows.Select(r => ((List<BaseTextLocalizer>)r.Get("_textScores"))[0].Shown()));
            Assert.True(((GameObject)rows[0].Get("_gameObjectIsOwnContainer")).activeSelf);
        }

        [Fact]
        public void GatheredItemsScoreAndRespawnWhileTheirGroupIsLow()
        {
            const int id = 14;
            var prefab = Prefab<GatheringEntity>(e =>
            {
                e.gameObject.AddComponent<Touching>();
                var gathered = Child(e.gameObject, "gathered");
                gathered.SetActive(false);
                var finished = Child(e.gameObject, "finished");
                finished.SetActive(false);
                e.Set("_gameObjectDestroyerByTrigger", gathered).Set("_gameObjectDestroyerByGameFinished", finished);
            });
            var group = new SpawnGroup { _locationId = 1, _prefabs = new List<GameObject> { prefab.gameObject }, _numToSpawn = 2, _maxNumToReSpawn = 1 };
            Host.Build(() =>
            {
                var location = World.Add<LocationHolder>();
                location._data._zone._transform = location.transform;
            });
            Activity<GatheringActivity>(id, a => a.Set("_spawnGroups", new List<SpawnGroup> { group }));
            SendSettings(id, new GatheringSettingsData());
            Wake(id);
            var items = Object.FindObjectsOfType<GatheringEntity>();
            Assert.Equal(2, items.Length);

            items[0].GetComponent<Touching>().Set(true);
            Host.Frames(40);
            Assert.Equal(1, ScoreboardModel.GetOwnVisualScore(id));
            Assert.Equal(4, Object.FindObjectsOfType<GatheringEntity>().Length);

            items[1].GetComponent<Touching>().Set(true);
            Host.Frames(40);
            Assert.Equal(2, ScoreboardModel.GetOwnVisualScore(id));
            Assert.Equal(4, Object.FindObjectsOfType<GatheringEntity>().Length);

            Wake(id, false);
            Assert.All(Object.FindObjectsOfType<GatheringEntity>(), e => Assert.True(((GameObject)e.Get("_gameObjectDestroyerByGameFinished")).activeSelf));
        }

        [Fact]
        public void SnowballHitsScoreOnlyWhileTheFightRuns()
        {
            const int id = 15;
            var activity = Activity<SnowballsActivity>(id, a => a.gameObject.AddComponent<Touching>());
            activity.Set("_finishMessage", "Hits: {0}");
            SendSettings(id, new SnowballsSettingsData());
            Wake(id);
            SnowballsModule.ProcessHit(null);

            activity.GetComponent<Touching>().Set(true);
            Host.Frames(3);
            SnowballsModule.ProcessHit(null);
            SnowballsModule.ProcessHit(null);
            Assert.Equal(2, ScoreboardModel.GetOwnVisualScore(id));

            activity.GetComponent<Touching>().Set(false);
            SnowballsModule.ProcessHit(null);
            Assert.Equal(2, ScoreboardModel.GetOwnVisualScore(id));
            Assert.Equal("Hits: 2", ((BaseTextLocalizer)BasicPopups.Message.Get("_textContent")).Shown());
        }
    }
}
