// Stand-in for Photon Voice's Recorder: its settings, and the recording state. Changing the
// microphone while recording asks for a restart (RequiresRestart) as Photon Voice does. No
// microphone is read; the level meter shows 0 unless the host feeds samples. The Photon
// microphone enumerator lists one device, named after Unity's first microphone if there is one.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace Photon.Voice
{
    public interface IDeviceEnumerator
    {
        bool IsSupported { get; }
        int Count { get; }
        void Refresh();
        string NameAtIndex(int i);
        int IDAtIndex(int i);
        bool IDIsValid(int id);
    }

    public interface ILevelMeter
    {
        float CurrentPeakAmp { get; }
    }

    /// <summary>Peak amplitude of the last samples processed; 0 while nothing is recorded.</summary>
    internal sealed class LevelMeter : ILevelMeter
    {
        public float CurrentPeakAmp { get; private set; }

        public void Process(float[] samples)
        {
            float peak = 0f;
            foreach (var sample in samples) peak = Math.Max(peak, Math.Abs(sample));
            CurrentPeakAmp = peak;
        }

        public void Reset()
        {
            CurrentPeakAmp = 0f;
        }
    }

    internal sealed class MicrophoneEnumerator : IDeviceEnumerator
    {
        private readonly List<string> _names = new List<string>();

        public MicrophoneEnumerator() => Refresh();

        /// <summary>
        /// This is always true here, whereas Photon Voice reports false on platforms where it
        /// cannot list microphones.
        /// </summary>
        public bool IsSupported => true;

        public int Count => _names.Count;

        public void Refresh()
        {
            _names.Clear();
            _names.Add(FirstUnityMicrophone() ?? "Microphone");
        }

        public string NameAtIndex(int i) => i >= 0 && i < _names.Count ? _names[i] : null;

        public int IDAtIndex(int i) => i >= 0 && i < _names.Count ? i : -1;

        public bool IDIsValid(int id) => id >= 0 && id < _names.Count;

        /// <summary>UnityEngine.Microphone.devices[0] when the Unity stand-in has a Microphone (looked up, so this does not depend on it).</summary>
        private static string FirstUnityMicrophone()
        {
            var type = typeof(MicrophoneEnumerator).Assembly.GetType("UnityEngine.Microphone");
            const BindingFlags flags = BindingFlags.Public | BindingFlags.Static;
            var devices = (type?.GetProperty("devices", flags)?.GetValue(null) ?? type?.GetField("devices", flags)?.GetValue(null)) as string[];
            return devices != null && devices.Length > 0 && !string.IsNullOrEmpty(devices[0]) ? devices[0] : null;
        }
    }
}

namespace Photon.Voice.Unity
{
    public class Recorder : MonoBehaviour
    {
        public enum MicType
        {
            Unity,
            Photon,
        }

        private static IDeviceEnumerator _photonMicrophoneEnumerator;

        [SerializeField] private bool transmitEnabled;
        [SerializeField] private bool voiceDetection;
        [SerializeField] private float voiceDetectionThreshold = 0.01f;
        [SerializeField] private byte interestGroup;
        [SerializeField] private bool reliableMode;
        [SerializeField] private MicType microphoneType;
        [SerializeField] private string unityMicrophoneDevice;
        [SerializeField] private int photonMicrophoneDeviceId = -1;
        [SerializeField] private bool reactOnSystemChanges;

        private readonly Photon.Voice.LevelMeter _levelMeter = new Photon.Voice.LevelMeter();

        public static IDeviceEnumerator PhotonMicrophoneEnumerator => _photonMicrophoneEnumerator ??= new Photon.Voice.MicrophoneEnumerator();

        public bool TransmitEnabled
        {
            get => transmitEnabled;
            set => transmitEnabled = value;
        }

        public bool VoiceDetection
        {
            get => voiceDetection;
            set => voiceDetection = value;
        }

        public float VoiceDetectionThreshold
        {
            get => voiceDetectionThreshold;
            set => voiceDetectionThreshold = value;
        }

        public byte InterestGroup
        {
            get => interestGroup;
            set => interestGroup = value;
        }

        public bool ReliableMode
        {
            get => reliableMode;
            set => reliableMode = value;
        }

        /// <summary>
        /// This setting is only stored here. In Photon Voice it makes the recorder restart when the
        /// system's audio devices change, which this stub never detects.
        /// </summary>
        public bool ReactOnSystemChanges
        {
            get => reactOnSystemChanges;
            set => reactOnSystemChanges = value;
        }

        public MicType MicrophoneType
        {
            get => microphoneType;
            set => SetSourceSetting(ref microphoneType, value);
        }

        public string UnityMicrophoneDevice
        {
            get => unityMicrophoneDevice;
            set => SetSourceSetting(ref unityMicrophoneDevice, value);
        }

        public int PhotonMicrophoneDeviceId
        {
            get => photonMicrophoneDeviceId;
            set => SetSourceSetting(ref photonMicrophoneDeviceId, value);
        }

        public bool IsRecording { get; private set; }

        /// <summary>True when a source setting changed while recording; RestartRecording applies it.</summary>
        public bool RequiresRestart { get; private set; }

        public Photon.Voice.ILevelMeter LevelMeter => _levelMeter;

        public void StartRecording()
        {
            if (IsRecording) return;
            IsRecording = true;
            RequiresRestart = false;
            _levelMeter.Reset();
        }

        public void StopRecording()
        {
            IsRecording = false;
            RequiresRestart = false;
            _levelMeter.Reset();
        }

        public void RestartRecording(bool force = false)
        {
            if (!IsRecording || (!force && !RequiresRestart)) return;
            StopRecording();
            StartRecording();
        }

        private void SetSourceSetting<T>(ref T field, T value)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return;
            field = value;
            if (IsRecording) RequiresRestart = true;
        }

        private void OnDestroy() => StopRecording();
    }
}
