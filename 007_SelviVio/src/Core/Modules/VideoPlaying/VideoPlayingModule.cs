/*
 * A module that plays video through an AVPro MediaPlayer. In Awake it creates its player, which
 * adds a MediaPlayer component to the module's own GameObject. That component is set not to open
 * or start media on its own, to route iOS audio through Unity with BGRA textures, and to use the
 * WinRT video API on Windows. A legacy Windows check compares a normalized operating-system string
 * against fixed markers.
 */
using System;
using System.Linq;
using SelviVio.Core.Modules.VideoPlaying.Model.Data;
using RenderHeads.Media.AVProVideo;
using UnityEngine;
using PrinoNo.AssFramework.Core.Modules;
using Object = UnityEngine.Object;

namespace SelviVio.Core.Modules.VideoPlaying
{
    public partial class VideoPlayingModule : BaseMonoModule<VideoPlayingModule>
    {
        /// <summary>
        /// Starts with an empty handler, so it can be invoked without a null check.
        /// </summary>
        public static event Action OnTextureChanged = () => {};

        private IVideoPlayer VideoPlayer { get; set; }

        /// <summary>
        /// Matched against the lowercased operating-system string after spaces and tabs are
        /// removed.
        /// </summary>
        private static readonly string[] LegacyWindowsMarkers = {
            "windows7",
            "windows8"
        };
        
        public static void RequestPlaying(Object consumer, string url, bool isLoop = false, float timeOffset = -1)
        {
        }

        public static void CancelPlayingRequest(Object consumer)
        {
        }

        public static void ChangeVolume(float value)
        {
        }

        private static IVideoPlayer InitVideoPlayer()
        {
            return new VideoPlayerAvPro();
        }
        
        /// <summary>
        /// For example, "Windows 7 Service Pack 1" becomes "windows7servicepack1", which contains
        /// "windows7", so the result is true. Any OS string without either marker returns false.
        /// </summary>
        private static bool IsLegacyWindows()
        {
            var os = SystemInfo.operatingSystem;
            os = os.Replace(" ", string.Empty);
            os = os.Replace("\t", string.Empty);
            os = os.ToLower();
            
            return LegacyWindowsMarkers.Any(os.Contains);
        }

        /// <summary>
        /// The player is created here because its constructor adds the MediaPlayer to Instance's
        /// GameObject.
        /// </summary>
        private void Awake() 
            => VideoPlayer = InitVideoPlayer();

        private class VideoPlayerAvPro : IVideoPlayer
        {
            private MediaPlayer _mediaPlayer;

            public VideoPlayerAvPro()
            {
                _mediaPlayer = Instance.gameObject.AddComponent<MediaPlayer>();
                _mediaPlayer.AutoOpen = false;
                _mediaPlayer.AutoStart = false;
                _mediaPlayer.PlatformOptionsIOS.audioMode = MediaPlayer.OptionsApple.AudioMode.Unity;
                _mediaPlayer.PlatformOptionsIOS.textureFormat = MediaPlayer.OptionsApple.TextureFormat.BGRA;
                _mediaPlayer.PlatformOptionsWindows.videoApi = Windows.VideoApi.WinRT;
            }
        }

        private class VideoPlayerUmp : IVideoPlayer
        {
        }

        /// <summary>
        /// What the module's players have in common; they share no members.
        /// </summary>
        private interface IVideoPlayer
        {
        }
    }
}
