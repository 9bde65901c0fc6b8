/*
 * Plays video from a URL through a lazily created AVPro MediaPlayer placed under the holder, and
 * points two shared materials at its output texture. Play records the loop flag and opens the
 * media. The first ready frame then assigns the texture, applies looping and raises
 * OnVideoStarted. Stop mutes and stops the player and schedules a delayed close, which a version
 * counter lets a later Play or Stop cancel.
 */
using System;
using UnityEngine;
using RenderHeads.Media.AVProVideo;
using PrinoNo.AssFramework.App.Modules.Debug;
using PrinoNo.AssFramework.App.Modules.Debug.Model.Enumerations;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.App.Modules.World.Model.VideoPlayer
{
    public class AvProVideoPlayer : IVideoPlayer
    {
        private readonly Transform _holder;
        private RenderHeads.Media.AVProVideo.MediaPlayer _avProPlayerInstance;
        private readonly string _loggerName;
        private bool isLoop;
        /// <summary>
        /// Raised by every Play and Stop. A delayed close runs only if the counter has not changed
        /// since its own Stop.
        /// </summary>
        private int _stopVersion;


        public event Action OnVideoStarted;

        private readonly Material _materialUnlitShared;
        private readonly Material _materialChromakeyShared;

        public AvProVideoPlayer(Transform holder, Material materialUnlitShared, Material materialChromakeyShared)
        {
            _holder = holder;
            _loggerName = GetType().Name + " :: ";
            _materialUnlitShared = materialUnlitShared;
            _materialChromakeyShared = materialChromakeyShared;

            // Touching the property here creates the underlying player object, which registers the
            // event handler and platform options once per player object.
            _ = AvProPlayer;
        }

        /// <summary>
        /// Called through the MediaPlayer's event list. The texture is assigned before
        /// OnVideoStarted fires, so subscribers see materials that already show the video; errors
        /// are only logged.
        /// </summary>
        private void AvProEventHandler
            (MediaPlayer player, MediaPlayerEvent.EventType eventType, ErrorCode errorCode)
        {
            switch (eventType)
            {
                case MediaPlayerEvent.EventType.FirstFrameReady:
                    Debug.Log("videoservice MediaPlayerEvent.EventType.FirstFrameReady");
                    UpdateTexture();
                    AvProPlayer.Control.SetLooping(isLoop);
                    OnVideoStarted?.Invoke();
                    break;
                case MediaPlayerEvent.EventType.Error:
                    DebugModule.Log($"{_loggerName}AvPro internal error. Code: {errorCode}", DebugLevel.Low);
                    break;
                case MediaPlayerEvent.EventType.ResolutionChanged:
                    UpdateTexture();
                    break;
            }
        }

        /// <summary>
        /// Scaled by 1000, mirroring SetTimeMs, which divides by 1000. A duration of 12.5 reads as
        /// 12500.
        /// </summary>
        public float CurrentVideoDuration => (float)AvProPlayer.Info.GetDuration() * 1000f;

        public void Pause()
        {
            AvProPlayer.Pause();
        }

        /// <summary>
        /// The loop flag is stored here but only applied on FirstFrameReady. Unmuting after Play
        /// undoes the mute that Stop sets.
        /// </summary>
        public void Play(string url, bool loop)
        {
            isLoop = loop;
            _stopVersion++;

            AvProPlayer.OpenMedia(MediaPathType.AbsolutePathOrURL, url, true);
            AvProPlayer.Play();
            AvProPlayer.AudioMuted = false;
        }

        public void SetTimeMs(float time)
        {
            // 2500 ms becomes a fast seek to 2.5.
            AvProPlayer.Control.SeekFast(time / 1000f);
        }

        public void SetVolume(float volume)
        {
            AvProPlayer.Control.SetVolume(volume);
        }

        /// <summary>
        /// Example: Stop raises the counter to 4 and captures 4. A Play within the second raises it
        /// to 5, so the callback sees 4 != 5 and leaves the new media open.
        /// </summary>
        public void Stop()
        {
            AvProPlayer.AudioMuted = true;
            AvProPlayer.Stop();

            // Media is closed after a one-second delay rather than at once, unless Play is called
            // first, with the player itself hosting the delayed call.
            var stopVersion = ++_stopVersion;
            CoroutinesUtil.CallAfter(1f, AvProPlayer, () =>
            {
                if (stopVersion == _stopVersion)
                {
                    AvProPlayer.CloseMedia();
                }
            });
        }

        public void ApplyToMaterial(Material material)
        {
            if (material == null)
            {
                return;
            }
        }

        /// <summary>
        /// Unity's null check also treats a destroyed component as null, so the next access builds
        /// and wires a replacement object and component.
        /// </summary>
        private MediaPlayer AvProPlayer
        {
            get
            {
                if (_avProPlayerInstance == null)
                {
                    var instanceHolder = new GameObject("AVPro player");
                    instanceHolder.transform.SetParent(_holder);

                    _avProPlayerInstance = instanceHolder.AddComponent<MediaPlayer>();

                    // Auto open and auto start are off, so media loads and plays only through
                    // Play.
                    _avProPlayerInstance.AutoOpen = false;
                    _avProPlayerInstance.AutoStart = false;

                    _avProPlayerInstance.Events.AddListener(AvProEventHandler);

                    _avProPlayerInstance.PlatformOptionsIOS.audioMode = MediaPlayer.OptionsApple.AudioMode.Unity;
                    _avProPlayerInstance.PlatformOptionsIOS.textureFormat = MediaPlayer.OptionsApple.TextureFormat.BGRA;
                    _avProPlayerInstance.PlatformOptionsWindows.videoApi = RenderHeads.Media.AVProVideo.Windows.VideoApi.WinRT;
                }

                return _avProPlayerInstance;
            }
        }

        /// <summary>
        /// Points both shared materials at the current texture. When the producer needs a vertical
        /// flip, offset (0,1) and scale (1,-1) map v to 1 - v. Without a producer the texture
        /// becomes null and no flip is applied.
        /// </summary>
        private void UpdateTexture()
        {
            var producer = AvProPlayer.TextureProducer;
            var texture = producer?.GetTexture();

            var isVerticalFlip = producer?.RequiresVerticalFlip() ?? false;

            var offset = isVerticalFlip ? Vector2.up : Vector2.zero;
            var scale = new Vector2(1, isVerticalFlip ? -1 : 1);

            _materialUnlitShared.mainTexture = texture;
            _materialChromakeyShared.mainTexture = texture;
            
            _materialUnlitShared.mainTextureOffset = offset;
            _materialUnlitShared.mainTextureScale = scale;

            _materialChromakeyShared.mainTextureOffset = offset;
            _materialChromakeyShared.mainTextureScale = scale;
        }
    }
}
