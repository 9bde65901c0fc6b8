// Stand-in for Unity's audio: AudioSource, AudioListener, AudioClip, AudioSettings and Microphone
// as plain holders. Nothing is heard; a source "plays" for its clip's length in game time; a clip
// keeps the samples set on it; the microphone is one named device whose recording clip stays silent.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AudioSpeakerMode
    {
        Mono = 1,
        Stereo = 2,
        Quad = 3,
        Surround = 4,
        Mode5point1 = 5,
        Mode7point1 = 6,
        Prologic = 7,
    }

    public static class AudioSettings
    {
        public static int outputSampleRate { get; set; } = 48000;
        public static AudioSpeakerMode speakerMode { get; set; } = AudioSpeakerMode.Stereo;
    }

    public sealed class AudioClip : Object
    {
        private float[] _data = Array.Empty<float>();

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        public float length => frequency > 0 ? (float)samples / frequency : 0f;

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip
            {
                name = name,
                samples = lengthSamples,
                channels = channels,
                frequency = frequency,
                _data = new float[Math.Max(0, lengthSamples * channels)],
            };

        /// <summary>Copies samples from offsetSamples on (wrapping round the clip, as Unity does) into data.</summary>
        public bool GetData(float[] data, int offsetSamples)
        {
            if (_data.Length == 0) return false;
            for (var i = 0; i < data.Length; i++) data[i] = _data[(offsetSamples * channels + i) % _data.Length];
            return true;
        }

        public bool SetData(float[] data, int offsetSamples)
        {
            if (_data.Length == 0) return false;
            var copy = (float[])_data.Clone();
            for (var i = 0; i < data.Length; i++) copy[(offsetSamples * channels + i) % copy.Length] = data[i];
            _data = copy;
            return true;
        }
    }

    public sealed class AudioSource : Behaviour
    {
        [SerializeField] private AudioClip m_audioClip;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private float m_Pitch = 1f;
        [SerializeField] private bool m_Loop;
        private bool _playing;
        private float _startTime;

        public AudioClip clip { get => m_audioClip; set => m_audioClip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public float pitch { get => m_Pitch; set => m_Pitch = value; }
        public bool loop { get => m_Loop; set => m_Loop = value; }

        /// <summary>From Play until Stop, or until the clip's length has passed when not looping.</summary>
        public bool isPlaying => _playing && m_audioClip != null && (m_Loop || Elapsed < m_audioClip.length);

        private float Elapsed => (Time.time - _startTime) * Math.Abs(m_Pitch);

        public float time
        {
            get => isPlaying ? (m_Loop && m_audioClip.length > 0 ? Elapsed % m_audioClip.length : Elapsed) : 0f;
            set => _startTime = Time.time - value / Math.Max(Math.Abs(m_Pitch), 1e-6f);
        }

        public void Play()
        {
            _playing = m_audioClip != null;
            _startTime = Time.time;
        }

        public void Stop() => _playing = false;

        public void Pause() => _playing = false;
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    /// <summary>One stand-in microphone; a recording gives a silent clip whose write position follows real time.</summary>
    public static class Microphone
    {
        private const string DeviceName = "Stand-in Microphone";
        private static readonly Dictionary<string, (AudioClip clip, float start, bool loop)> Recordings =
            new Dictionary<string, (AudioClip, float, bool)>();

        public static string[] devices => new[] { DeviceName };

        private static string Key(string deviceName) => string.IsNullOrEmpty(deviceName) ? DeviceName : deviceName;

        /// <summary>Null for a device that does not exist, as in Unity.</summary>
        public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
        {
            if (Key(deviceName) != DeviceName) return null;
            var clip = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false);
            Recordings[DeviceName] = (clip, Time.realtimeSinceStartup, loop);
            return clip;
        }

        public static int GetPosition(string deviceName) =>
            Recordings.TryGetValue(Key(deviceName), out var r) ? Math.Min(Position(r), r.clip.samples) % Math.Max(r.clip.samples, 1) : 0;

        private static int Position((AudioClip clip, float start, bool loop) r)
        {
            var position = (int)((Time.realtimeSinceStartup - r.start) * r.clip.frequency);
            return r.loop && r.clip.samples > 0 ? position % r.clip.samples : position;
        }
    }
}
