/*
 * Covers video streams and selfie capture. The stream scenarios publish versioned VideoStreamsData
 * on a server-shared chat channel as an admin chat user, then watch the nearby screen's media
 * player. They check the HUD's volume, alternative and refresh controls, and how the screen
 * recovers when streams vanish and return around pauses and room changes. The selfie scenarios
 * drive the photo, video-mode and capture keys, check render-texture sizes and files saved in the
 * downloads folder, and delete each saved file in a finally block. The last scenario checks the
 * in-app browser shown without its bottom bar.
 */
using SelviVio.Player;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PrinoNo.AssFramework.App.Modules.Cameras;
using PrinoNo.AssFramework.App.Modules.Cameras.Model.Enumerations;
using PrinoNo.FoldersLib;
using RenderHeads.Media.AVProVideo;
using SelviVio.App.Modules.Character;
using SelviVio.App.Modules.World;
using SelviVio.App.Modules.World.Components;
using SelviVio.App.Modules.World.Model;
using SelviVio.App.Modules.World.Model.Data;
using SelviVio.App.Screens.Common.Popups;
using SelviVio.App.Screens.Common.Popups.Message;
using SelviVio.App.Screens.Game.Gameplay.Subviews.Selfie;
using SelviVio.App.Screens.Game.Gameplay.Subviews.VideoSettings;
using SelviVio.Core.Modules.PhotoRecording;
using SelviVio.Core.Modules.VideoRecording;
using SelviVio.Core.Services.Chat.Model.Utils;
using SelviVio.Tests.Chat;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static SelviVio.Player.Commands;
using static SelviVio.Tests.AppGame.GameScene;

namespace SelviVio.Tests.AppGame
{
    public partial class GameTests
    {
        [Fact]
        public void AStreamSentToTheEventPlaysOnTheNearScreenWithTheHudsVolumeAlternativeAndRefresh()
        {
            // Teleporting into the hall puts the local character in the screen's room, so the
            // published stream plays there.
            CharacterModule.TeleportMe(1);
            var admin = new OtherChatUser(605);
            admin.Publish(ChannelsUtil.GetServerSharedChannelName(2), new VideoStreamsData
            {
                Version = 50,
                VideoStreams = new List<VideoStreamData>
                {
                    new VideoStreamData
                    {
                        VideoId = 1, DirectUrl = "https://video.example/hall.m3u8", DirectUrlAlternative = "https://video.example/hall-low.m3u8",
                        ChromakeyShaderData = new ChromakeyShaderData(),
                    },
                },
            });
            // One exchange delivers the publication; within 30 frames the model reports a stream
            // and the player opens the direct URL and plays it.
            admin.Exchange();
            var player = Find<VideoStreamPerformer>().GetComponentInChildren<MediaPlayer>();
            Assert.True(Host.FramesUntil(() => VideoStreamsModel.IsAnyStream, 30));
            Assert.Equal("https://video.example/hall.m3u8", player.MediaPath.Path);
            Assert.True(player.Control.IsPlaying());

            var hud = Find<VideoSettingsHudSubview>();
            Assert.True(((Button)hud.Get("_buttonRefresh")).gameObject.activeSelf);
            // With a stream shown the refresh button is active, and O switches the player to the
            // alternative URL within 10 frames.
            Press(KeyCode.O);
            Assert.True(Host.FramesUntil(() => player.MediaPath.Path == "https://video.example/hall-low.m3u8", 10));

            var volume = WorldModule.VideoStreamsVolume;
            // Minus lowers the streams volume by 0.1, compared to three decimal places.
            Press(KeyCode.Minus);
            Assert.Equal(volume - 0.1f, WorldModule.VideoStreamsVolume, 3);

            // V takes the stream away within 10 frames and stops the player; the stream comes back
            // within 200 frames.
            Press(KeyCode.V);
            Assert.True(Host.FramesUntil(() => !VideoStreamsModel.IsAnyStream, 10));
            Assert.False(player.Control.IsPlaying());
            Assert.True(Host.FramesUntil(() => VideoStreamsModel.IsAnyStream, 200));
            Press(KeyCode.O);
        }

        [Fact]
        public void AStreamTakenAwayWhileItsScreenIsPausedPreparingOrJustStoppedPlaysAgainOncePublished()
        {
            CharacterModule.TeleportMe(1);
            var admin = new OtherChatUser(605);
            var channel = ChannelsUtil.GetServerSharedChannelName(2);
            // Each Streams call increments version, so publications carry 51, 52 and so on; with
            // no URLs it publishes an empty list, which takes the stream away.
            var version = 50;
            VideoStreamsData Streams(params string[] urls) => new VideoStreamsData
            {
                Version = ++version,
                VideoStreams = urls.Select(u => new VideoStreamData { VideoId = 1, DirectUrl = u, ChromakeyShaderData = new ChromakeyShaderData() }).ToList(),
            };
            var player = Find<VideoStreamPerformer>().GetComponentInChildren<MediaPlayer>();
            admin.Publish(channel, Streams("https://video.example/a.m3u8"));
            admin.Exchange();
            Assert.True(Host.FramesUntil(() => VideoStreamsModel.IsAnyStream, 30));

            // On the stage, out of the screen's room, the screen pauses; the stream goes meanwhile.
            CharacterModule.TeleportMe(3);
            // Leaving the screen's room ends the stream within 30 frames, before the empty list is
            // even published.
            Assert.True(Host.FramesUntil(() => !VideoStreamsModel.IsAnyStream, 30));
            admin.Publish(channel, Streams());
            admin.Exchange();
            // Back in the hall the screen waits for a stream, which then plays.
            CharacterModule.TeleportMe(1);
            // Three frames pass in the hall before the new stream is published.
            Host.Frames(3);
            admin.Publish(channel, Streams("https://video.example/b.m3u8"));
            admin.Exchange();
            Assert.True(Host.FramesUntil(() => VideoStreamsModel.IsAnyStream, 30));

            // A new stream comes while it plays and goes before its first frame; the screen stops,
            // and the next stream comes within the second after which the stopped video is closed.
            admin.Publish(channel, Streams("https://video.example/c.m3u8"));
            // The c stream and the empty list go out in the same exchange, so the c stream is
            // removed before it shows a frame.
            admin.Publish(channel, Streams());
            admin.Exchange();
            admin.Publish(channel, Streams("https://video.example/d.m3u8"));
            admin.Exchange();
            Assert.True(Host.FramesUntil(() => VideoStreamsModel.IsAnyStream, 30));
            // The 45 frames run past the point where the stopped video would be closed, and the
            // player must still hold d and be playing.
            Host.Frames(45);
            Assert.Equal("https://video.example/d.m3u8", player.MediaPath.Path);
            Assert.True(player.Control.IsPlaying());
        }

        [Fact]
        public void ThePhotoKeyOpensTheSelfieCameraWhoseShotIsPreviewedThenSavedAsAPng()
        {
            Press(KeyCode.P);
            Assert.True(CamerasModule.IsSelfieMode);
            Assert.True(Shown<SelfieMiddleSubview>());
            var camera = CamerasModule.GetCameraData(CameraKind.My)._camera;
            // The expected size is 1280x720 below a 1080-pixel screen height and 1920x1080
            // otherwise; the camera starts with width and height swapped, for example 1080x1920,
            // and O turns it to 1920x1080.
            var size = Screen.height < 1080 ? (1280, 720) : (1920, 1080);
            Assert.Equal((size.Item2, size.Item1), (camera.targetTexture.width, camera.targetTexture.height));
            Press(KeyCode.O);
            Assert.Equal(size, (camera.targetTexture.width, camera.targetTexture.height));

            // Return takes the shot; within 5 frames the preview shows, and the photo has the
            // landscape size.
            Press(KeyCode.Return);
            Assert.True(Host.FramesUntil(() => Shown<PhotoResultTopSubview>(), 5));
            Assert.Equal(size, (PhotoRecordingModule.RecordedPhoto.width, PhotoRecordingModule.RecordedPhoto.height));
            Run("click PhotoResultTopSubview._buttonSave");
            try
            {
                Assert.Equal(FoldersWrapper.GetDownloadsPath(), Path.GetDirectoryName(PhotoRecordingModule.LastSavedPath));
                // The file lies directly in the downloads folder and begins with the PNG signature
                // bytes 0x89, 'P', 'N', 'G'.
                Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, File.ReadAllBytes(PhotoRecordingModule.LastSavedPath).Take(4));
            }
            finally
            {
                // The finally block deletes the file even when an assertion fails.
                File.Delete(PhotoRecordingModule.LastSavedPath);
            }
            // Saving shows a message, and its OK button also closes the preview.
            Run("click MessagePopupSubview._buttonOk");
            Assert.False(Shown<PhotoResultTopSubview>());

            // O swaps the camera back to portrait and Escape leaves selfie mode, so the mode is
            // the default again and the camera has no target texture.
            Press(KeyCode.O);
            Press(KeyCode.Escape);
            Assert.False(Shown<SelfieMiddleSubview>());
            Assert.Equal(CamerasModule.DefaultMode, CamerasModule.CurrentMode);
            Assert.Null(camera.targetTexture);
        }

        [Fact]
        public void ASelfieVideoStopsByItselfAfterTwentySecondsAndIsSavedWithAMessage()
        {
            Press(KeyCode.P);
            Press(KeyCode.V);
            Press(KeyCode.Return);
            var selfie = Find<SelfieMiddleSubview>();
            // P, V and Return start a video, and while recording the video-mode toggle is not
            // interactable.
            Assert.False(((Toggle)selfie.Get("_toggleVideoMode")).interactable);

            Host.Frames(595);
            Assert.False(((Toggle)selfie.Get("_toggleVideoMode")).interactable);
            // Recording is still on after 595 frames and stops by itself within the next 10, so
            // the limit falls between frames 596 and 605; the message popup follows within 2
            // frames.
            Assert.True(Host.FramesUntil(() => ((Toggle)selfie.Get("_toggleVideoMode")).interactable, 10));
            Assert.True(Host.FramesUntil(() => Shown<MessagePopupSubview>(), 2));
            try
            {
                Assert.StartsWith(FoldersWrapper.GetDownloadsPath(), VideoRecordingModule.LastSavedPath);
                Assert.True(File.Exists(VideoRecordingModule.LastSavedPath));
            }
            finally
            {
                File.Delete(VideoRecordingModule.LastSavedPath);
            }
            Run("click MessagePopupSubview._buttonOk");
            // V returns to photo mode and Escape leaves the selfie camera.
            Press(KeyCode.V);
            Press(KeyCode.Escape);
        }

        [Fact]
        public void ASelfieVideoBeingRecordedWhenTheWardrobeHidesThePanelIsStoppedAndSaved()
        {
            Press(KeyCode.P);
            Press(KeyCode.V);
            Press(KeyCode.Return);
            Host.Frames(30);
            // After 30 frames of recording, the avatar button opens the wardrobe, which hides the
            // selfie panel; the recording stops and its file exists within 10 frames.
            Run("click GameplayScreen._buttonAvatar");
            Assert.False(Shown<SelfieMiddleSubview>());
            Assert.True(Host.FramesUntil(() => File.Exists(VideoRecordingModule.LastSavedPath), 10));
            File.Delete(VideoRecordingModule.LastSavedPath);

            // Back at the HUD, the panel's photo mode is put back.
            Run("click WardrobePopupSubview._buttonNext");
            Press(KeyCode.P);
            Press(KeyCode.V);
            Press(KeyCode.Escape);
        }

        [Fact]
        public void TheAppBrowserWithoutItsBottomBarShowsNoButtons()
        {
            BasicPopups.NativeBrowsing.Show("https://sponsor.example/offer");
            Host.Frames(2);
            // After two frames neither the Go nor the Hide button is active; the popup is then
            // hidden directly.
            Assert.False(((Button)BasicPopups.NativeBrowsing.Get("_buttonGo")).gameObject.activeInHierarchy);
            Assert.False(((Button)BasicPopups.NativeBrowsing.Get("_buttonHide")).gameObject.activeInHierarchy);
            BasicPopups.NativeBrowsing.gameObject.SetActive(false);
        }
    }
}
