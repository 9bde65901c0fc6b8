using SelviVio.Player;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Activities.Model;
using SelviVio.Activities.Modules.Skirmish.Components.Performers;
using SelviVio.Activities.Modules.Skirmish.Components.Providers;
using SelviVio.Activities.Modules.Skirmish.Entities;
using SelviVio.Activities.Modules.Skirmish.Model;
using SelviVio.Activities.Modules.Skirmish.Model.Data;
using PrinoNo.CoreLib.Components.Conditions;
using SelviVio.Core.Model.Users.Enumerations;
using SelviVio.Libs.InputLib.Modules.Input.Components;
using SelviVio.Core.Modules.Navigation;
using SelviVio.Core.Services.Chat.Model.Utils;
using SelviVio.Core.Services.Server;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.DataHolders;
using SelviVio.Tests.Chat;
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

        private static Texture2D Texture(params Color32[] pixels)
        {
            var texture = new Texture2D(pixels.Length, 1);
            texture.SetPixels32(pixels);
            return texture;
        }

        [Fact]
        public void ShotsFlyOnEveryClientAndHitsScoreAndPaintTheHitPlayer()
        {
            const int id = 17;
            Color32 red = new Color32(255, 0, 0, 255), white = new Color32(255, 255, 255, 255), black = new Color32(0, 0, 0, 255);
            var avatarPrefab = Prefab<AvatarPrefabHolder>(a => World.Add<SkinnedMeshRenderer>(a.gameObject).sharedMaterial = new Material((Shader)null));
            var assets = ScriptableObject.CreateInstance<WardrobeAssetsObject>();
            assets._data._customAvatarPrefabs = new[] { avatarPrefab };
            assets.HandleLoaded();
            AvatarVisualizer avatar = null;
            Host.Build(() => avatar = World.Add<AvatarVisualizer>());
            avatar.UpdateView(new AvatarCustomizationData());
            var bulletPrefab = Prefab<BulletPerformer>(b => b.Set("_activityIdProvider", b.gameObject.AddComponent<PaintballActivityIdProvider>()));
            Transform sight = null;
            GamerModeCondition crosshair = null;
            Host.Build(() =>
            {
                crosshair = World.Add<ConditionsContainer>().gameObject.AddComponent<GamerModeCondition>();
                Part<PaintingPerformer, PaintballActivityIdProvider>(avatar.gameObject).Set("_userIdProviderMode", UserIdProviderMode.UseCurrentUserId)
                    .Set("_textureDetail", Texture(red, red)).Set("_texturesDetailMask", new List<Texture2D> { Texture(white, black), Texture(white, white) });
                sight = Part<BulletsStrikingPerformer, PaintballActivityIdProvider>().transform;
                sight.position = new Vector3(0, 1, 0);
                sight.GetComponent<BulletsStrikingPerformer>().Set("_transformRifleSight", sight);
                Part<BulletsSpawningPerformer, PaintballActivityIdProvider>()
                    .Set("_bulletPrefab", bulletPrefab).Set("_splashPrefab", Prefab<Transform>().gameObject).Set("_paintingTrace", Prefab<Transform>(t => t.name = "trace").gameObject);
                // A wall of the activity's layer, 8 m ahead, turned and scaled.
                var wall = World.Add<BoxCollider>();
                wall.gameObject.layer = LayerMask.NameToLayer("Activities0");
                wall.transform.SetPositionAndRotation(new Vector3(0, 1, 8.5f), Quaternion.Euler(0, 90, 0));
                wall.transform.localScale = new Vector3(1, 4, 4);
            });
            NavigationModule.StartTracking(sight);
            Activity<PaintballActivity>(id);
            SendSettings(id, new PaintballSettingsData { Speed = 10, MaxFlyDuration = 2, FallDelay = 1, FallMultiplier = 1 });
            Wake(id);
            Assert.True(crosshair.IsRespected);
            var room = ChannelsUtil.GetVolatileActivityChannelName(id);
            var ann = new OtherChatUser(2, room);

            InventoryModel.ApplyInventoryItem(id, 0);
            ann.Exchange();
            Host.Frames(12);
            var strike = ann.Last<BulletStrikeVolatileData>();
            Assert.Equal(new Vector3(0, 0, 10), (Vector3)strike.StartSpeed);
            var bullet = Assert.Single(Object.FindObjectsOfType<BulletPerformer>());
            Assert.InRange(bullet.transform.position.z, 4.5f, 5.5f);
            Assert.Equal(1f, bullet.transform.position.y, 3);
            Host.Frames(60);
            Assert.Empty(Object.FindObjectsOfType<BulletPerformer>());
            ann.Exchange();
            var trace = Object.FindObjectsOfType<Transform>().Single(t => t.name.StartsWith("trace"));
            Assert.True((trace.position - new Vector3(0, 1, 8)).magnitude < 0.01f);
            Assert.True(Vector3.Angle(Vector3.back, trace.forward) < 0.1f);
            Assert.Equal(trace.position, ((Pose)ann.Last<BulletObstacleVolatileData>().Pose).position);

            strike.SenderUserId = 2;
            strike.StartServerTime = ServerService.GetServerTime();
            ann.Publish(room, strike);
            BulletsModel.DispatchWantSplashOtherPlayer(new BulletOtherPlayerVolatileData { SenderUserId = Me, ActivityId = id, OtherId = 2 });
            ann.Exchange();
            Assert.Single(Object.FindObjectsOfType<BulletPerformer>());
            Assert.Equal(2, ann.Last<BulletOtherPlayerVolatileData>().OtherId);
            Assert.Equal(1, ScoreboardModel.GetOwnVisualScore(id));

            var renderer = avatar.GetComponentInChildren<SkinnedMeshRenderer>();
            ann.Publish(room, new BulletOtherPlayerVolatileData { SenderUserId = 2, ActivityId = id, OtherId = Me });
            ann.Exchange();
            Assert.Equal(new byte[] { 255, 0 }, ((Texture2D)renderer.sharedMaterial.GetTexture("_SimpleDetailMap")).GetPixels32().Select(p => p.a));
            ann.Publish(room, new BulletOtherPlayerVolatileData { SenderUserId = 2, ActivityId = id, OtherId = Me });
            ann.Exchange();
            Assert.Equal(new byte[] { 255, 255 }, ((Texture2D)renderer.sharedMaterial.GetTexture("_SimpleDetailMap")).GetPixels32().Select(p => p.a));

            Wake(id, false);
            avatar.GetComponentInChildren<PaintingPerformer>().enabled = false;
            Assert.False(crosshair.IsRespected);
            Assert.Null(renderer.sharedMaterial.GetTexture("_SimpleDetailMap"));
        }
    }
}
