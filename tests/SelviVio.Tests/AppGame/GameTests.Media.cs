using System.Collections.Generic;
using RenderHeads.Media.AVProVideo;
using SelviVio.App.Modules.Character;
using SelviVio.App.Modules.World;
using SelviVio.App.Modules.World.Components;
using SelviVio.App.Modules.World.Model;
using SelviVio.App.Modules.World.Model.Data;
using SelviVio.App.Screens.Game.Gameplay.Subviews.VideoSettings;
using SelviVio.Core.Services.Chat.Model.Utils;
using SelviVio.Tests.Chat;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SelviVio.Tests.AppGame.GameScene;

namespace SelviVio.Tests.AppGame
{
    public partial class GameTests
    {
        [Fact]
        public void AStreamSentToTheEventPlaysOnTheNearScreenWithTheHudsVolumeAlternativeAndRefresh()
        {
            CharacterModule.TeleportMe(1);
            var admin = new OtherChatUser(605);
            admin.Publish(ChannelsUtil.GetServerSharedChannelName(2), new VideoStreamsData
            {
                Version = 50,
                VideoStreams = new List<VideoStreamData>
                {
                    new VideoStreamData { VideoId = 1, DirectUrl = "https://video.example/hall.m3u8", DirectUrlAlternative = "https://video.example/hall-low.m3u8" },
                },
            });
            admin.Exchange();
            var player = Find<VideoStreamPerformer>().GetComponentInChildren<MediaPlayer>();
            Assert.True(Host.FramesUntil(() => VideoStreamsModel.IsAnyStream, 30));
            Assert.Equal("https://video.example/hall.m3u8", player.MediaPath.Path);
            Assert.True(player.Control.IsPlaying());

            var hud = Find<VideoSettingsHudSubview>();
            Assert.True(((Button)hud.Get("_buttonRefresh")).gameObject.activeSelf);
            Press(KeyCode.O);
            Assert.True(Host.FramesUntil(() => player.MediaPath.Path == "https://video.example/hall-low.m3u8", 10));
            // O opens the admin panel too.
            Press(KeyCode.Escape);

            var volume = WorldModule.VideoStreamsVolume;
            Press(KeyCode.Minus);
            Assert.Equal(volume - 0.1f, WorldModule.VideoStreamsVolume, 3);

            Press(KeyCode.V);
            Assert.True(Host.FramesUntil(() => !VideoStreamsModel.IsAnyStream, 10));
            Assert.False(player.Control.IsPlaying());
            Assert.True(Host.FramesUntil(() => VideoStreamsModel.IsAnyStream, 200));
            Press(KeyCode.O);
            Press(KeyCode.Escape);
        }
    }
}
