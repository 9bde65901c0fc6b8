// Stand-in for NatCorder's recorder inputs. CameraInput commits one frame to the recorder on
// each DispatchUtility.onFrame until disposed (nothing is drawn: the stand-in has no GPU).
// AudioInput keeps its listener and commits nothing: the stand-in player has no audio.
using System;
using NatCorder.Clocks;
using NatCorder.Dispatch;
using UnityEngine;

namespace NatCorder.Inputs
{
    public sealed class CameraInput : IDisposable
    {
        private readonly IMediaRecorder _recorder;
        private readonly IClock _clock;

        public CameraInput(IMediaRecorder recorder, IClock clock, params Camera[] cameras)
        {
            _recorder = recorder;
            _clock = clock;
            DispatchUtility.onFrame += OnFrame;
        }

        public void Dispose() => DispatchUtility.onFrame -= OnFrame;

        private void OnFrame()
        {
            var frame = _recorder.AcquireFrame();
            _recorder.CommitFrame(frame, _clock.Timestamp);
        }
    }

    public sealed class AudioInput : IDisposable
    {
        public AudioInput(IMediaRecorder recorder, IClock clock, AudioListener audioListener)
        {
        }

        public void Dispose()
        {
        }
    }
}
