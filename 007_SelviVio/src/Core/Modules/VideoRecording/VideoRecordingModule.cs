/*
 * Records a camera picture and an audio listener into an MP4 file. StartRecording takes the size
 * from the camera's render texture, or from the screen if it has none. It builds a 30 fps recorder
 * with the engine's audio settings and attaches the frame and audio inputs. With a render texture
 * it uses CustomCameraInput, otherwise NatCorder's CameraInput. StopRecording picks the final
 * path, then disposes the audio input, the camera input and the recorder. When the recorder
 * reports its file, RecordedHandler moves it there and raises OnRecorded. The static fields allow
 * one recording at a time.
 */
using System;
using System.IO;
using NatCorder;
using NatCorder.Clocks;
using NatCorder.Inputs;
using SelviVio.Core.Constants;
using SelviVio.Core.Modules.VideoRecording.Components;
using UnityEngine;
using PrinoNo.AssFramework.Core.Modules;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.Core.Modules.VideoRecording
{
    public class VideoRecordingModule : BaseModule<VideoRecordingModule>
    {
        public static string LastSavedPath { get; private set; }

        public static event Action OnRecorded = () => {};

        private static MP4Recorder _mp4Recorder;
        private static IDisposable _currentCameraInput;
        private static AudioInput _audioInput;
        
        
        public static void StartRecording(Camera cameraToRecord, Camera cameraAudio)
        {
            var audioListener = cameraAudio.GetComponent<AudioListener>();

            var targetRenderTexture = cameraToRecord.targetTexture;
            
            // Start recording
            int width = targetRenderTexture != null ? targetRenderTexture.width : Screen.width;
            int height = targetRenderTexture != null ? targetRenderTexture.height : Screen.height;

            // For example, 1920x1080 gives 2,073,600 pixels times 2.85, about 5.9 million.
            var bitrate = (int)(width * height * 2.85f);
            
            var sampleRate = AudioSettings.outputSampleRate;
            var speakerMode = (int)AudioSettings.speakerMode;
            // One clock is shared by the video and audio inputs, so their timestamps use the same
            // time base.
            var clock = new RealtimeClock();
            _mp4Recorder = new MP4Recorder(width, height, 30, sampleRate, speakerMode, RecordedHandler, bitrate, 1);

            if (targetRenderTexture != null)
            {
                _currentCameraInput = new CustomCameraInput(_mp4Recorder, clock, cameraToRecord);
            }
            else
            {
                _currentCameraInput  = new CameraInput(_mp4Recorder, clock, cameraToRecord);
            }

            _audioInput = new AudioInput(_mp4Recorder, clock, audioListener);
        }
        
        public static void StopRecording()
        {
            var fileName = DateTime.Now.Ticks + ".mp4";
            // The path is chosen before the recorder is disposed, so RecordedHandler has a
            // destination when the recorder reports the finished file.
            LastSavedPath = Path.Combine(Paths.SelviVioVideoPath, fileName);
            
            // Stop recording
            _audioInput.Dispose();
            _currentCameraInput.Dispose();
            _mp4Recorder.Dispose();
        }
        
        /// <summary>
        /// Receives the recorder's output path. It relies on LastSavedPath having been set by
        /// StopRecording, and moves the file into the video directory before notifying listeners.
        /// </summary>
        private static void RecordedHandler(string path)
        {
            PathsUtil.CreateDirectoryIfNotExist(Paths.SelviVioVideoPath);
            File.Move(path, LastSavedPath);
            OnRecorded.Invoke();
        }
    }
}
