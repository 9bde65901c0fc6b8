// Stand-in for NatCorder's recorders (IMediaRecorder, MP4Recorder): no encoder; the recorder
// counts the frames committed to it and, when disposed, writes a small placeholder file under
// Application.temporaryCachePath (a text summary of what was recorded) and hands its path to
// the recording callback on the main thread, as the real recorder does once the MP4 is written.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

namespace NatCorder
{
    public interface IMediaRecorder : IDisposable
    {
        /// <summary>The frame buffer to draw the next video frame into.</summary>
        RenderTexture AcquireFrame();

        /// <summary>Adds the acquired frame to the video at the given time in nanoseconds.</summary>
        void CommitFrame(RenderTexture frame, long timestamp);
    }

    public sealed class MP4Recorder : IMediaRecorder
    {
        private readonly int _width;
        private readonly int _height;
        private readonly float _framerate;
        private readonly int _sampleRate;
        private readonly int _channelCount;
        private readonly int _bitrate;
        private readonly int _keyframeInterval;
        private readonly Action<string> _recordingCallback;
        private RenderTexture _frameBuffer;
        private int _frameCount;
        private long _firstTimestamp;
        private long _lastTimestamp;
        private bool _disposed;

        public MP4Recorder(int width, int height, float framerate, int sampleRate, int channelCount,
            Action<string> recordingCallback, int bitrate = (int)(960 * 540 * 11.4f), int keyframeInterval = 3)
        {
            _width = width;
            _height = height;
            _framerate = framerate;
            _sampleRate = sampleRate;
            _channelCount = channelCount;
            _recordingCallback = recordingCallback;
            _bitrate = bitrate;
            _keyframeInterval = keyframeInterval;
        }

        public RenderTexture AcquireFrame() => _frameBuffer ??= new RenderTexture(_width, _height, 24);

        public void CommitFrame(RenderTexture frame, long timestamp)
        {
            if (_disposed || frame == null) return;
            if (_frameCount == 0) _firstTimestamp = timestamp;
            _lastTimestamp = timestamp;
            _frameCount++;
        }

        /// <summary>Finishes the recording: writes the file and calls back with its path on a later frame.</summary>
        public void Dispose()
        {
            if (_disposed) return;
            _disposed = true;
            var path = Path.Combine(Application.temporaryCachePath,
                "recording_" + DateTime.UtcNow.Ticks.ToString(CultureInfo.InvariantCulture) + ".mp4");
            var durationMs = _frameCount > 1 ? (_lastTimestamp - _firstTimestamp) / 1_000_000 : 0;
            File.WriteAllText(path, string.Format(CultureInfo.InvariantCulture,
                "stand-in recording\nsize {0}x{1}\nframerate {2}\nframes {3}\nduration_ms {4}\naudio {5} Hz x{6}\nbitrate {7}\nkeyframe_interval {8}\n",
                _width, _height, _framerate, _frameCount, durationMs, _sampleRate, _channelCount, _bitrate, _keyframeInterval));
            var callback = _recordingCallback;
            if (callback != null) Host.MainThreadContext.Instance.Post(_ => callback(path), null);
        }
    }
}
