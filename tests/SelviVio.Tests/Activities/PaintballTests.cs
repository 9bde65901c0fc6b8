using System.Linq;
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Utils;
using SelviVio.Activities.Modules.Skirmish.Components.Performers;
using SelviVio.Activities.Modules.Skirmish.Model;
using SelviVio.Activities.Modules.Skirmish.Model.Data;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Services.Chat.Model.Utils;
using SelviVio.Core.Services.Server;
using SelviVio.Libs.InputLib.Modules.Input;
using SelviVio.Player;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;
using static SelviVio.Tests.Activities.ActivityScene;

namespace SelviVio.Tests.Activities
{
    public class PaintballTests : System.IDisposable
    {
        public PaintballTests() => Start();

        public void Dispose() => Stop();

        [Fact]
        public void ShotsFlyOnEveryClientAndHitsScoreAndCountForTheHitPlayer()
        {
            const int id = Scenes.PaintballId;
            Build(() => Scenes.Paintball(null, null, MainCamera));
            // The sight 8.5 m before the scene's barricade, which stands across its way.
            var barricade = Object.FindObjectsOfType<BoxCollider>().Single(c => c.name == "Barricade").transform.position;
            // The sight stands 8.5 m in front of the barricade on the z axis, so shots fly
            // straight into it.
            MainCamera.position = barricade + new Vector3(0, 0, -8.5f);
            Wake(id);
            Assert.True(InputModule.IsGamerMode);
            var room = ChannelsUtil.GetVolatileActivityChannelName(id);
            var ann = new OtherChatUser(2, room);

            InventoryModel.ApplyInventoryItem(id, 0);
            ann.Exchange();
            Host.Frames(12);
            var strike = ann.Last<BulletStrikeVolatileData>();
            Assert.Equal(new Vector3(0, 0, 10), (Vector3)strike.StartSpeed);
            var bullet = Assert.Single(Object.FindObjectsOfType<BulletPerformer>());
            // Twelve frames after the shot, the bullet is about five metres ahead, at the sight's
            // height.
            Assert.InRange(bullet.transform.position.z - MainCamera.position.z, 4.5f, 5.5f);
            Assert.Equal(MainCamera.position.y, bullet.transform.position.y, 3);
            Host.Frames(60);
            // Sixty frames later the bullet has reached the barricade and is gone.
            Assert.Empty(Object.FindObjectsOfType<BulletPerformer>());
            ann.Exchange();
            var trace = Object.FindObjectsOfType<Transform>().Single(t => t.name.StartsWith("PaintTrace"));
            // The trace sits 0.5 m in front of the barricade's position and faces back toward the
            // shooter.
            Assert.True((trace.position - (barricade + new Vector3(0, 0, -0.5f))).magnitude < 0.01f);
            Assert.True(Vector3.Angle(Vector3.back, trace.forward) < 0.1f);
            // The obstacle data sent to Ann holds the position of the trace.
            Assert.Equal(trace.position, ((Pose)ann.Last<BulletObstacleVolatileData>().Pose).position);

            // My own strike is sent back as Ann's, with her id and the current server time, so
            // that it is a fresh shot.
            strike.SenderUserId = 2;
            strike.StartServerTime = ServerService.GetServerTime();
            ann.Publish(room, strike);
            BulletsModel.DispatchWantSplashOtherPlayer(new BulletOtherPlayerVolatileData { SenderUserId = Me, ActivityId = id, OtherId = 2 });
            ann.Exchange();
            // Only Ann's bullet is in flight, since mine is already gone.
            Assert.Single(Object.FindObjectsOfType<BulletPerformer>());
            Assert.Equal(2, ann.Last<BulletOtherPlayerVolatileData>().OtherId);
            // My hit on Ann counts one point on my scoreboard.
            Assert.Equal(1, ScoreboardModel.GetOwnVisualScore(id));

            // Each hit that I take counts for this run, as the paint on my avatar shows it (GameTests).
            ann.Publish(room, new BulletOtherPlayerVolatileData { SenderUserId = 2, ActivityId = id, OtherId = Me });
            ann.Exchange();
            // The session keeps the run's start id in Long and the number of hits taken, 1, in
            // Int.
            Assert.Equal((ActivitiesUtil.GetActivityStartId(id), 1), (UsersModel.CurrentUniversalSession.Data.Long, UsersModel.CurrentUniversalSession.Data.Int));

            Wake(id, false);
            Assert.False(InputModule.IsGamerMode);
        }
    }
}
