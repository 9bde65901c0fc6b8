// Stand-in for Photon Voice's Speaker, which plays the voice of one remote player (Actor), and
// WebRtcAudioDsp, the audio processing settings of the recorder. No audio is processed: a Speaker
// plays while VoiceConnection keeps it linked to another user's Actor.
using System;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Voice.Unity
{
    public class Speaker : MonoBehaviour
    {
        /// <summary>Raised when the remote voice played by this speaker goes away.</summary>
        public Action<Speaker> OnRemoteVoiceRemoveAction;

        public Player Actor { get; protected internal set; }

        public bool IsLinked => Actor != null;

        public bool IsPlaying => IsLinked && isActiveAndEnabled;
    }

    public class WebRtcAudioDsp : MonoBehaviour
    {
        [SerializeField] private bool aec = true;
        [SerializeField] private bool aecMobile;
        [SerializeField] private bool aecMobileComfortNoise;
        [SerializeField] private bool highPass;
        [SerializeField] private bool noiseSuppression;
        [SerializeField] private bool agc = true;
        [SerializeField] private bool vad = true;

        public bool AEC
        {
            get => aec;
            set => aec = value;
        }

        public bool AECMobile
        {
            get => aecMobile;
            set => aecMobile = value;
        }

        public bool AECMobileComfortNoise
        {
            get => aecMobileComfortNoise;
            set => aecMobileComfortNoise = value;
        }

        public bool HighPass
        {
            get => highPass;
            set => highPass = value;
        }

        public bool NoiseSuppression
        {
            get => noiseSuppression;
            set => noiseSuppression = value;
        }

        public bool AGC
        {
            get => agc;
            set => agc = value;
        }

        public bool VAD
        {
            get => vad;
            set => vad = value;
        }
    }
}
