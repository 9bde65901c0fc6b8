using System.Collections.Generic;
using System.Linq;
using SelviVio.Activities.Model;
using SelviVio.Activities.Modules.Skirmish.Components.Performers;
using SelviVio.Activities.Modules.Skirmish.Components.Providers;
using SelviVio.Activities.Modules.Skirmish.Model;
using SelviVio.Activities.Modules.Skirmish.Model.Data;
using SelviVio.Core.Model.Users.Enumerations;
using SelviVio.Core.Services.Chat.Model.Utils;
using SelviVio.Core.Services.Server;
using SelviVio.Libs.InputLib.Modules.Input;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.DataHolders;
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

        private static Texture2D Texture(params Color32[] pixels)
        {
            var texture = new Texture2D(pixels.Length, 1);
            texture.SetPixels32(pixels);
            return texture;
        }

        [Fact]
        public void ShotsFlyOnEveryClientAndHitsScoreAndPaintTheHitPlayer()
        {
            const int id = Scenes.PaintballId;
            Color32 red = new Color32(255, 0, 0, 255), white = new Color32(255, 255, 255, 255), black = new Color32(0, 0, 0, 255);
            // My avatar, painted where I am hit.
            AvatarVisualizer avatar = null;
            Host.Build(() =>
            {
                var avatarPrefab = World.Add<AvatarPrefabHolder>();
                World.Add<SkinnedMeshRenderer>(avatarPrefab.gameObject).sharedMaterial = new Material((Shader)null);
                var assets = ScriptableObject.CreateInstance<WardrobeAssetsObject>();
                assets._data._customAvatarPrefabs = new[] { Host.MakePrefab(avatarPrefab) };
                assets.HandleLoaded();
                avatar = World.Add<AvatarVisualizer>();
            });
            avatar.UpdateView(new AvatarCustomizationData());
            Host.Build(() => Part<PaintingPerformer, PaintballActivityIdProvider>(avatar.gameObject).Set("_userIdProviderMode", UserIdProviderMode.UseCurrentUserId)
                .Set("_textureDetail", Texture(red, red)).Set("_texturesDetailMask", new List<Texture2D> { Texture(white, black), Texture(white, white) }));
            Build(() => Scenes.Paintball(null, null, MainCamera));
            // The sight 8.5 m before the scene's barricade, which stands across its way.
            var barricade = Object.FindObjectsOfType<BoxCollider>().Single(c => c.name == "Barricade").transform.position;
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
            Assert.InRange(bullet.transform.position.z - MainCamera.position.z, 4.5f, 5.5f);
            Assert.Equal(MainCamera.position.y, bullet.transform.position.y, 3);
            Host.Frames(60);
            Assert.Empty(Object.FindObjectsOfType<BulletPerformer>());
            ann.Exchange();
            var trace = Object.FindObjectsOfType<Transform>().Single(t => t.name.StartsWith("PaintTrace"));
            Assert.True((trace.position - (barricade + new Vector3(0, 0, -0.5f))).magnitude < 0.01f);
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
            Assert.False(InputModule.IsGamerMode);
            Assert.Null(renderer.sharedMaterial.GetTexture("_SimpleDetailMap"));
        }
    }
}
