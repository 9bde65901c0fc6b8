// Stand-in for RenderHeads AVPro Video's MediaPlayer: no decoder. OpenMedia keeps the path; on
// the next frame the media "loads" (a local file that does not exist fails with an Error event,
// anything else opens), a blank texture becomes the video frame and the events MetaDataReady,
// ReadyToPlay, ResolutionChanged, Started (when playing) and FirstFrameReady are raised. While
// playing, the position advances with Time.deltaTime over a fixed duration, then loops or
// finishes (FinishedPlaying).
using System;
using System.IO;
using UnityEngine;
using UnityEngine.Events;

namespace RenderHeads.Media.AVProVideo
{
    public enum MediaPathType
    {
        AbsolutePathOrURL,
        RelativeToProjectFolder,
        RelativeToStreamingAssetsFolder,
        RelativeToDataFolder,
        RelativeToPersistentDataFolder,
    }

    public enum ErrorCode
    {
        None = 0,
        LoadFailed = 100,
        DecodeFailed = 200,
    }

    public static class Windows
    {
        public enum VideoApi
        {
            MediaFoundation,
            DirectShow,
            WinRT,
        }
    }

    [Serializable]
    public class MediaPath
    {
        public MediaPathType PathType = MediaPathType.AbsolutePathOrURL;
        public string Path = string.Empty;

        public MediaPath()
        {
        }

        public MediaPath(string path, MediaPathType pathType)
        {
            Path = path;
            PathType = pathType;
        }

        /// <summary>The path with its folder in front, for the relative kinds.</summary>
        public string GetResolvedFullPath()
        {
            switch (PathType)
            {
                case MediaPathType.RelativeToProjectFolder: return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(Application.dataPath) ?? string.Empty, Path);
                case MediaPathType.RelativeToStreamingAssetsFolder: return System.IO.Path.Combine(Application.streamingAssetsPath, Path);
                case MediaPathType.RelativeToDataFolder: return System.IO.Path.Combine(Application.dataPath, Path);
                case MediaPathType.RelativeToPersistentDataFolder: return System.IO.Path.Combine(Application.persistentDataPath, Path);
                default: return Path;
            }
        }
    }

    [Serializable]
    public class MediaPlayerEvent : UnityEvent<MediaPlayer, MediaPlayerEvent.EventType, ErrorCode>
    {
        public enum EventType
        {
            MetaDataReady,
            ReadyToPlay,
            Started,
            FirstFrameReady,
            FinishedPlaying,
            Closing,
            Error,
            ResolutionChanged,
        }
    }

    public interface IMediaControl
    {
        bool IsPlaying();
        bool IsFinished();
        void SetLooping(bool looping);
        void SeekFast(double time);
        void SetVolume(float volume);
    }

    public interface IMediaInfo
    {
        /// <summary>Length in seconds; 0 while nothing is loaded.</summary>
        double GetDuration();
    }

    public interface ITextureProducer
    {
        /// <summary>The current video frame; null until the first frame is ready.</summary>
        Texture GetTexture(int index = 0);
        bool RequiresVerticalFlip();
    }

    public class MediaPlayer : MonoBehaviour
    {
        /// <summary>The host's part: the length in seconds that every opened media gets (nothing reads the file).</summary>
        public static double DurationForTests = 10.0;

        /// <summary>The size of the blank video frame.</summary>
        private const int FrameWidth = 256;
        private const int FrameHeight = 144;

        [SerializeField] private MediaPath _mediaPath = new MediaPath();
        [SerializeField] private bool _autoOpen = true;
        [SerializeField] private bool _autoPlayOnStart = true;
        [SerializeField] private bool _audioMuted;
        [SerializeField] private bool _loop;
        [SerializeField] private float _audioVolume = 1f;
        [SerializeField] private MediaPlayerEvent _events = new MediaPlayerEvent();
        /// <summary>
        /// Nothing in this stub reads the iOS or Windows options. In AVPro Video they choose how
        /// the platform decodes and delivers the video when media opens.
        /// </summary>
        [SerializeField] private OptionsApple _optionsIOS = new OptionsApple();
        [SerializeField] private OptionsWindows _optionsWindows = new OptionsWindows();

        private Playback _playback;

        public bool AutoOpen
        {
            get => _autoOpen;
            set => _autoOpen = value;
        }

        public bool AutoStart
        {
            get => _autoPlayOnStart;
            set => _autoPlayOnStart = value;
        }

        public bool AudioMuted
        {
            get => _audioMuted;
            set => _audioMuted = value;
        }

        public MediaPath MediaPath => _mediaPath;

        public MediaPlayerEvent Events => _events ??= new MediaPlayerEvent();

        public OptionsApple PlatformOptionsIOS => _optionsIOS;

        public OptionsWindows PlatformOptionsWindows => _optionsWindows;

        public IMediaControl Control => State;

        public IMediaInfo Info => State;

        public ITextureProducer TextureProducer => State;

        private Playback State => _playback ??= new Playback(this);

        /// <summary>Keeps the path and loads it on the next frame; false for an empty path.</summary>
        public bool OpenMedia(MediaPathType pathType, string path, bool autoPlay = true)
        {
            if (string.IsNullOrEmpty(path)) return false;
            CloseMedia();
            _mediaPath = new MediaPath(path, pathType);
            State.Open(autoPlay);
            return true;
        }

        public void CloseMedia()
        {
            if (State.IsOpen) Raise(MediaPlayerEvent.EventType.Closing);
            State.Close();
        }

        public void Play() => State.Play();

        public void Pause() => State.Pause();

        /// <summary>Stops playback where it is (as Pause does); the media stays open.</summary>
        public void Stop() => State.Pause();

        private void Start()
        {
            if (_autoOpen && !State.IsOpen && !string.IsNullOrEmpty(_mediaPath?.Path))
                OpenMedia(_mediaPath.PathType, _mediaPath.Path, _autoPlayOnStart);
        }

        private void Update() => State.Tick(Time.deltaTime);

        private void OnDestroy() => State.Close();

        private void Raise(MediaPlayerEvent.EventType type, ErrorCode error = ErrorCode.None) => Events.Invoke(this, type, error);

        [Serializable]
        public class OptionsApple
        {
            public enum AudioMode
            {
                SystemDirect,
                Unity,
            }

            public enum TextureFormat
            {
                BGRA,
                YCbCr420,
            }

            public AudioMode audioMode = AudioMode.SystemDirect;
            public TextureFormat textureFormat = TextureFormat.BGRA;
        }

        [Serializable]
        public class OptionsWindows
        {
            public Windows.VideoApi videoApi = Windows.VideoApi.MediaFoundation;
        }

        /// <summary>The open media: what the decoder would report and produce.</summary>
        private sealed class Playback : IMediaControl, IMediaInfo, ITextureProducer
        {
            private readonly MediaPlayer _player;
            private bool _loadPending;
            private bool _loaded;
            private bool _playRequested;
            private bool _playing;
            private bool _finished;
            private double _time;
            private double _duration;
            private Texture2D _frame;

            public Playback(MediaPlayer player) => _player = player;

            public bool IsOpen => _loadPending || _loaded;

            public void Open(bool autoPlay)
            {
                _loadPending = true;
                _playRequested = autoPlay;
            }

            public void Close()
            {
                _loadPending = _loaded = _playRequested = _playing = _finished = false;
                _time = _duration = 0;
                _frame = null;
            }

            public void Play()
            {
                if (_loadPending)
                {
                    _playRequested = true;
                    return;
                }
                if (!_loaded || _playing) return;
                if (_finished) _time = 0;
                _finished = false;
                _playing = true;
                _player.Raise(MediaPlayerEvent.EventType.Started);
            }

            public void Pause()
            {
                _playRequested = false;
                _playing = false;
            }

            public void Tick(float deltaTime)
            {
                if (_loadPending)
                {
                    Load();
                    return;
                }
                if (!_playing) return;
                _time += deltaTime;
                if (_time < _duration) return;
                if (_player._loop && _duration > 0)
                {
                    _time %= _duration;
                    return;
                }
                _time = _duration;
                _playing = false;
                _finished = true;
                _player.Raise(MediaPlayerEvent.EventType.FinishedPlaying);
            }

            private void Load()
            {
                _loadPending = false;
                var path = _player._mediaPath.GetResolvedFullPath();
                var isUrl = path.Contains("://") && !path.StartsWith("file://", StringComparison.OrdinalIgnoreCase);
                var localPath = path.StartsWith("file://", StringComparison.OrdinalIgnoreCase) ? new Uri(path).LocalPath : path;
                if (!isUrl && !File.Exists(localPath))
                {
                    _playRequested = false;
                    _player.Raise(MediaPlayerEvent.EventType.Error, ErrorCode.LoadFailed);
                    return;
                }

                _loaded = true;
                _duration = DurationForTests;
                _time = 0;
                _frame = new Texture2D(FrameWidth, FrameHeight) { name = "AVPro frame" };
                _player.Raise(MediaPlayerEvent.EventType.MetaDataReady);
                _player.Raise(MediaPlayerEvent.EventType.ReadyToPlay);
                _player.Raise(MediaPlayerEvent.EventType.ResolutionChanged);
                if (_playRequested) Play();
                _player.Raise(MediaPlayerEvent.EventType.FirstFrameReady);
            }

            public bool IsPlaying() => _playing;

            public bool IsFinished() => _finished;

            public void SetLooping(bool looping) => _player._loop = looping;

            public void SeekFast(double time)
            {
                // The position lands exactly on the clamped time. AVPro Video's fast seek may
                // instead land on a nearby keyframe, trading accuracy for speed.
                _time = Math.Clamp(time, 0, _duration);
                _finished = false;
            }

            public void SetVolume(float volume) => _player._audioVolume = Mathf.Clamp01(volume);

            public double GetDuration() => _duration;

            /// <summary>
            /// Only index 0 gives a texture here. AVPro Video can deliver more than one texture for
            /// some output formats, such as separate planes for YCbCr output.
            /// </summary>
            public Texture GetTexture(int index = 0) => index == 0 ? _frame : null;

            /// <summary>
            /// This is always false in this stub. In AVPro Video the answer depends on the platform
            /// and the decoding path, so any frame-flipping code is never exercised here.
            /// </summary>
            public bool RequiresVerticalFlip() => false;
        }
    }
}
