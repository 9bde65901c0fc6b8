// Stand-in for Photon Voice's VoiceConnection and its client: the voice client is its own
// in-process LoadBalancingClient (see Realtime/LoadBalancingClient.cs) that connects with the
// app's voice id. No voice goes anywhere; with no remote client, no Speaker is ever linked.
using System;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Voice
{
    public class LoadBalancingTransport : LoadBalancingClient
    {
        public LoadBalancingTransport()
        {
            ClientType = ClientAppType.Voice;
        }
    }
}

namespace Photon.Voice.Unity
{
    public class VoiceConnection : MonoBehaviour
    {
        public AppSettings Settings;

        /// <summary>Raised when a remote voice is linked to a Speaker.</summary>
        public Action<Speaker> SpeakerLinked;

        [SerializeField] private Recorder primaryRecorder;

        private LoadBalancingTransport _client;

        public LoadBalancingTransport Client => _client ??= new LoadBalancingTransport();

        public ClientState ClientState => Client.State;

        public Recorder PrimaryRecorder
        {
            get => primaryRecorder;
            set => primaryRecorder = value;
        }

        public bool ConnectUsingSettings(AppSettings overwriteSettings = null)
        {
            var settings = overwriteSettings ?? Settings;
            if (settings == null)
            {
                Debug.LogError("VoiceConnection: Settings are null, cannot connect.");
                return false;
            }
            return Client.ConnectUsingSettings(settings);
        }

        private void OnApplicationQuit() => _client?.Disconnect(DisconnectCause.ApplicationQuit);
    }
}
