/*
 * Drives one world video screen. It picks the stream whose VideoId matches the configured id and
 * then runs a NoVideo, Preparing, Paused and Playing state machine on each late update. Navigation
 * events turn the component on only for the configured locations and rooms, and turning it off
 * pauses or stops playback. While playing, volume fades between the minimum and maximum distance
 * from the character to the nearest configured point. Streams whose IsVideoStream() is false have
 * their playback time aligned to the server start time.
 */
using System;
using System.Collections.Generic;
using SelviVio.App.Modules.World.Model;
using SelviVio.App.Modules.World.Model.Data;
using SelviVio.App.Modules.World.Model.EnumAttributes;
using SelviVio.App.Modules.World.Model.VideoPlayer;
using SelviVio.Core.Modules.Navigation;
using SelviVio.Core.Modules.Navigation.Model.Data;
using SelviVio.Core.Modules.Navigation.Model.Utils;
using SelviVio.Core.Services.Server;
using PrinoNo.AssFramework.App.Modules.Debug;
using PrinoNo.AssFramework.App.Modules.Debug.Model.Enumerations;
using PrinoNo.AssFramework.App.Modules.PlayerLoop;
using PrinoNo.AssFramework.App.Modules.PlayerLoop.Model.Interfaces;
using PrinoNo.CoreLib.Patterns.Listing;
using PrinoNo.CoreLib.Utils.UnityBased;
using PrinoNo.EnumLib.Model.Interfaces;
using UnityEngine;

namespace SelviVio.App.Modules.World.Components
{
    public class VideoStreamPerformer : ListedMonoBehaviour<VideoStreamPerformer>, ILateUpdateLooped, IWithEnumAttributes
    {
        /// <summary>
        /// Handle matches this id against VideoStreamData.VideoId.
        /// </summary>
        [VideoStreamEnum]
        [SerializeField] private int _videoId = 1;
        
        [SerializeField] private List<ScreenRendererData> _screenRendererDatas;

        /// <summary>
        /// HideVideo reads this flag to choose between stopping and pausing.
        /// </summary>
        [SerializeField] private bool _toStopVideoOnHide;

        [SerializeField] private LocationsGroup _locationsGroup = new LocationsGroup();
        /// <summary>
        /// A tracked location in this group turns the component off, even when one of the other
        /// groups matches.
        /// </summary>
        [SerializeField] private LocationsGroup _locationsGroupToDisable = new LocationsGroup();
        [SerializeField] private RoomsGroup _roomsGroup = new RoomsGroup();
        
        [SerializeField] private List<Transform> _transformPoints = new List<Transform>();
        /// <summary>
        /// These distances are measured from the character to the nearest of _transformPoints.
        /// </summary>
        [SerializeField] private float _minDistance = 5f;
        [SerializeField] private float _maxDistance = 20f;

        [SerializeField] private Material _materialUnlit;
        [SerializeField] private Material _materialChromakey;
        private VideoStreamMaterialsPerformer _materialsPerformer;

        /// <summary>
        /// The default value is NoVideo, the first enum member.
        /// </summary>
        private State _state;
        private float _videoStreamVolume;

        private VideoStreamData _lastVideoStream;
        private IVideoPlayer _videoPlayer;

        public List<ScreenRendererData> ScreenRendererDatas => _screenRendererDatas;

        #region WorldModelHandler
        public void Handle(VideoStreamsData videoStreams)
        {
            // When no stream matches, the textures of the serialized materials are cleared.
            var videoStream = videoStreams.VideoStreams.Find(s => s.VideoId == _videoId);
            if (videoStream == null)
            {
                _materialUnlit.mainTexture = null;
                _materialChromakey.mainTexture = null;
            }

            // This is a reference comparison. A new data object with the same URL, loop flag and
            // start time still refreshes the shader parameters and screens, but it does not
            // restart playback.
            if (_lastVideoStream != videoStream)
            {
                var needPrepareAndPlay = true;
                if (_lastVideoStream != null && videoStream != null &&
                    GetDirectUrl(_lastVideoStream) == GetDirectUrl(videoStream) &&
                    _lastVideoStream.IsLoop == videoStream.IsLoop &&
                    _lastVideoStream.StartServerTime == videoStream.StartServerTime)
                {
                    needPrepareAndPlay = false;
                }

                _lastVideoStream = videoStream;
                _materialsPerformer.ApplyStreamDataParametersToChromakeyShader(_lastVideoStream);

                // A restart happens here only while Playing; from NoVideo or Paused, the
                // late-update states pick up the new stream. The return skips the material update,
                // which HandleVideoStarted performs.
                if (needPrepareAndPlay && _lastVideoStream != null && _state == State.Playing)
                {
                    PrepareAndStartVideo();
                    return;
                }

                _materialsPerformer.UpdateScreensMaterial(_lastVideoStream, _state == State.Playing);
            }
        }
        #endregion

        #region VolumeModelHandler
        public void ChangeVideoStreamsVolume(float volume)
        {
            // The stored volume takes effect on the next ProcessPlaying.
            _videoStreamVolume = volume;
        }
        #endregion

        #region NavigationModelHandler
        public void Disable()
        {
            enabled = false;
        }

        public void UpdateEnablingState()
        {
            // A location in _locationsGroupToDisable always disables the component. Otherwise it
            // is enabled when the room is in _roomsGroup or the location is in _locationsGroup.
            // Disabling runs OnDisable, which hides the video.
            enabled = !_locationsGroupToDisable.Contains(NavigationModule.TrackedLocationId) &&
                      (RoomsGroupUtil.Contains(_roomsGroup, NavigationModule.RoomId) || 
                       _locationsGroup.Contains(NavigationModule.TrackedLocationId));
        }
        #endregion

        void ILateUpdateLooped.ProcessLateUpdate()
        {
            // Nothing happens until the character transform exists.
            if (NavigationModule.TransformCharacter == null) return;

            switch (_state)
            {
                // Preparing waits for the player's OnVideoStarted.
                case State.Preparing:
                    break;
                case State.NoVideo:
                    ProcessNoVideo();
                    break;
                case State.Paused:
                    ProcessPaused();
                    break;
                case State.Playing:
                    ProcessPlaying();
                    break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Subscriptions live from Awake until OnDestroy, so navigation changes can re-enable a
            // disabled component.
            NavigationModule.OnTrackedLocationChanged += UpdateEnablingState;
            NavigationModule.OnRoomChanged += UpdateEnablingState;
            VideoStreamsModel.OnAlternativeModeChanged += AlternativeModeChangedHandler;
            
            _materialsPerformer = new VideoStreamMaterialsPerformer(_materialUnlit, _materialChromakey, _screenRendererDatas);
            
            _videoPlayer = VideoPlayerFactory.GetVideoPlayer(
                transform, 
                _materialsPerformer.MaterialUnlitInstance,
                _materialsPerformer.MaterialChromakeyInstance);
            // Material swaps are forwarded to the player.
            _materialsPerformer.OnMaterialChanged += _videoPlayer.ApplyToMaterial;
            _videoPlayer.OnVideoStarted += HandleVideoStarted;

            // Starting disabled also defers Start, and with it the first Handle call, until
            // UpdateEnablingState first enables the component.
            enabled = false;
        }

        #region OnApplicationPauseAndFocus
        private void OnApplicationPause(bool pause)
        {
            // On resume, only a playing stream whose IsVideoStream() is false is resynchronized to
            // server time.
            if (!pause && 
                _state == State.Playing && 
                _lastVideoStream != null &&
                !_lastVideoStream.IsVideoStream())
            {
                UpdateVideoTimeByServerTime();
            }
        }
        
        private void OnApplicationFocus(bool focus)
        {
            // Losing focus is handled the same as pausing.
            OnApplicationPause(!focus);
        }
        #endregion

        protected override void OnEnable()
        {
            base.OnEnable();
            
            // The global volume is re-read on every enable.
            _videoStreamVolume = WorldModule.VideoStreamsVolume;
            // The component is in the player loop only while enabled, so ProcessLateUpdate stops
            // when it is disabled.
            PlayerLoopModule.Add(this);
        }

        protected override void OnDisable()
        {
            base.OnDisable();

            PlayerLoopModule.Remove(this);
            HideVideo();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            _materialsPerformer.Dispose();
            NavigationModule.OnTrackedLocationChanged -= UpdateEnablingState;
            NavigationModule.OnRoomChanged -= UpdateEnablingState;
            VideoStreamsModel.OnAlternativeModeChanged -= AlternativeModeChangedHandler;
        }

        private void Start()
        {
            Handle(WorldModule.VideoStreams);
        }
        
        private void ProcessNoVideo()
        {
            // This uses DirectUrl even when the alternative URL would be played.
            if (_lastVideoStream != null &&
                !string.IsNullOrEmpty(_lastVideoStream.DirectUrl) &&
                TransformUtil.GetNearestDistance(_transformPoints, NavigationModule.TransformCharacter) < _maxDistance)
            {
                PrepareAndStartVideo();
            }
        }

        private void ProcessPaused()
        {
            // Unlike ProcessNoVideo, resuming also needs the current room to be in _roomsGroup.
            if (_lastVideoStream != null &&
                RoomsGroupUtil.Contains(_roomsGroup, NavigationModule.RoomId) &&
                TransformUtil.GetNearestDistance(_transformPoints, NavigationModule.TransformCharacter) < _maxDistance)
            {
                PrepareAndStartVideo();
            }
        }

        private void ProcessPlaying()
        {
            var transformCharacter = NavigationModule.TransformCharacter;
            var distance = TransformUtil.GetNearestDistance(_transformPoints, transformCharacter);
            // A missing stream or an empty URL stops playback completely.
            if (_lastVideoStream == null || string.IsNullOrEmpty(_lastVideoStream.DirectUrl))
            {
                StopVideo();
                return;
            }

            // Beyond _maxDistance the video pauses or stops, depending on _toStopVideoOnHide.
            if (distance > _maxDistance)
            {
                HideVideo();
                return;
            }
            
            // With a minimum of 5 and a maximum of 20, a distance of 12.5 gives 0.5 and any
            // distance of 5 or less gives 1. The global volume 0.8 times 0.5 times a stream volume
            // of 1 then yields 0.4.
            var volumeFactor = Mathf.InverseLerp(_maxDistance, _minDistance, distance);
            var volume = _videoStreamVolume * volumeFactor * _lastVideoStream.Volume;

            _videoPlayer.SetVolume(volume);
        }

        private void HideVideo()
        {
            if (_toStopVideoOnHide)
            {
                StopVideo();
                return;
            }
            PauseVideo();
        }

        private void PrepareAndStartVideo()
        {
            DebugModule.Log("VideoStreamPerformer :: PrepareAndStartVideo", DebugLevel.Medium);

            // ProcessLateUpdate does nothing until HandleVideoStarted leaves this state.
            _state = State.Preparing;
            PlayUrl(GetDirectUrl(_lastVideoStream));
        }

        private void HandleVideoStarted()
        {
            // Repeated start events are ignored once Playing.
            if (_state == State.Playing)
            {
                return;
            }
            
            _materialsPerformer.UpdateScreensMaterial(_lastVideoStream, true);
            VideoStreamsModel.HandleVideoStart(gameObject, _lastVideoStream);

            _state = State.Playing;
            
            if (_lastVideoStream == null ||
                _lastVideoStream.IsVideoStream())
            {
                return;
            }

            UpdateVideoTimeByServerTime();
        }

        private void UpdateVideoTimeByServerTime()
        {
            // A start time of zero or less skips the sync. The delta is scaled by 1000 and wrapped
            // by the duration, so a delta of 130 with a duration of 60000 gives 10000.
            if (_lastVideoStream.StartServerTime > 0)
            {
                var delta = ServerService.GetDeltaFromServerTime(_lastVideoStream.StartServerTime);
                if (delta > 0)
                {
                    _videoPlayer.SetTimeMs(delta * 1000f % _videoPlayer.CurrentVideoDuration);
                }
            }
        }

        private void StopVideo()
        {
            // The screens and the model are updated even when already stopped; the player is
            // stopped only once.
            _materialsPerformer.UpdateScreensMaterial(_lastVideoStream, false);
            VideoStreamsModel.HandleVideoStopOrPause(gameObject);
            
            if (_state != State.NoVideo)
            {
                _videoPlayer.Stop();
                _state = State.NoVideo;   
            }
        }

        private void PauseVideo()
        {
            // The player pauses only from Playing or Preparing, so NoVideo stays NoVideo.
            VideoStreamsModel.HandleVideoStopOrPause(gameObject);
            
            if (_state == State.Playing || 
                _state == State.Preparing)
            {
                _videoPlayer.Pause();
                _state = State.Paused;
            }
        }

        private void PlayUrl(string url)
        {
            if (url.ToLower().StartsWith("http://"))
            {
                url = url
                    .Remove(0, "http://".Length)
                    .Insert(0, "https://");
            }
            
            _videoPlayer.Play(url, _lastVideoStream.IsLoop);
        }

        private void AlternativeModeChangedHandler()
        {
            // A restart makes GetDirectUrl choose again between DirectUrl and
            // DirectUrlAlternative.
            if (_state == State.Playing && _lastVideoStream != null && _lastVideoStream.HasAlternative)
            {
                PrepareAndStartVideo();
            }
        }

        private static string GetDirectUrl(VideoStreamData videoStream)
        {
            // A null stream maps to an empty URL, so the comparison in Handle works without null
            // checks.
            if (videoStream == null) return string.Empty;
            
            return !VideoStreamsModel.UseAlternative || !videoStream.HasAlternative
                ? videoStream.DirectUrl
                : videoStream.DirectUrlAlternative;
        }

        private enum State
        {
            NoVideo,
            Preparing,
            Paused,
            Playing
        }
    }
}
