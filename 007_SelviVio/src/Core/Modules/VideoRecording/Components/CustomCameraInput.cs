/*
 * Feeds a recorder with frames taken from a camera's render texture. On every dispatch frame it
 * acquires a frame buffer, blits the camera's target texture into it, and commits the buffer with
 * the clock's timestamp. It subscribes in the constructor and keeps recording until Dispose
 * removes the handler.
 */
using System;
using NatCorder;
using NatCorder.Clocks;
using NatCorder.Dispatch;
using UnityEngine;

namespace SelviVio.Core.Modules.VideoRecording.Components
{
    public class CustomCameraInput : IDisposable
    {
        private readonly IMediaRecorder _mediaRecorder;
        private readonly Camera _camera;
        private readonly IClock _clock;
        
        public CustomCameraInput(IMediaRecorder mediaRecorder, IClock clock, Camera camera)
        {
            _mediaRecorder = mediaRecorder;
            _camera = camera;
            _clock = clock;
            
            DispatchUtility.onFrame += OnFrame;
        }
        
        public void Dispose() 
            => DispatchUtility.onFrame -= OnFrame;

        private void OnFrame()
        {
            var frameBuffer = _mediaRecorder.AcquireFrame();
            Graphics.Blit(_camera.targetTexture, frameBuffer);
            _mediaRecorder.CommitFrame(frameBuffer, _clock.Timestamp);
        }
    }
}
