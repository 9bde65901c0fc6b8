// Stand-in for Photon Voice's VoiceConnection and its client: the voice client is its own
// in-process LoadBalancingClient (see Realtime/LoadBalancingClient.cs) that connects with the
// app's voice id. No voice goes anywhere. The voice server's other users are this process's
// other users, whom the host puts into rooms by name (RemoteJoins, RemoteLeaves): a client in a
// room links a Speaker for each other user there, a frame after either comes, as the server's
// remote voice info would come, and calls its remove action when either goes.
using System;
using System.Collections.Generic;
using System.Linq;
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
        /// <summary>The room that each other user is in, by user id.</summary>
        private static readonly Dictionary<string, string> RemoteRooms = new Dictionary<string, string>();
        private static readonly List<VoiceConnection> Connections = new List<VoiceConnection>();

        public AppSettings Settings;

        /// <summary>Raised when a remote voice is linked to a Speaker.</summary>
        public Action<Speaker> SpeakerLinked;

        [SerializeField] private Recorder primaryRecorder;

        private LoadBalancingTransport _client;
        /// <summary>The speakers linked in the room that the client was last in, by user id.</summary>
        private readonly Dictionary<string, Speaker> _speakers = new Dictionary<string, Speaker>();
        private Room _speakersRoom;

        public LoadBalancingTransport Client
        {
            get
            {
                if (_client != null) return _client;
                _client = new LoadBalancingTransport();
                _client.StateChanged += (_, _) => Later();
                Connections.Add(this);
                return _client;
            }
        }

        public ClientState ClientState => Client.State;

        public Recorder PrimaryRecorder
        {
            get => primaryRecorder;
            set => primaryRecorder = value;
        }

        /// <summary>The host's part: another user of this process joins the voice room of that name (leaving the one it was in) with its voice.</summary>
        public static void RemoteJoins(string roomName, string userId)
        {
            RemoteRooms[userId] = roomName;
            Later();
        }

        /// <summary>The host's part: another user of this process leaves the voice room of that name.</summary>
        public static void RemoteLeaves(string roomName, string userId)
        {
            if (RemoteRooms.TryGetValue(userId, out var room) && room == roomName) RemoteRooms.Remove(userId);
            Later();
        }

        /// <summary>The host's part: the ids of the users in the voice room of that name, this process's clients and the others.</summary>
        public static List<string> UsersIn(string roomName) =>
            Connections.Where(c => c != null && c._client.InRoom && c._client.CurrentRoom.Name == roomName).Select(c => c._client.UserId)
                .Concat(RemoteRooms.Where(r => r.Value == roomName).Select(r => r.Key)).ToList();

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

        /// <summary>Each client's speakers follow the other users in its room on the next frame.</summary>
        private static void Later() =>
            Host.MainThreadContext.Instance.Post(_ =>
            {
                foreach (var connection in Connections.Where(c => c != null).ToList()) connection.LinkSpeakers();
            }, null);

        /// <summary>Removes the speakers of users gone from the client's room (all of them once it left that room), then links one for each user come.</summary>
        private void LinkSpeakers()
        {
            var room = _client.InRoom ? _client.CurrentRoom : null;
            foreach (var userId in _speakers.Keys.Where(u => room != _speakersRoom || RemoteRooms.GetValueOrDefault(u) != room.Name).ToList())
            {
                var speaker = _speakers[userId];
                _speakers.Remove(userId);
                _speakersRoom?.Players.Remove(speaker.Actor.ActorNumber);
                speaker.OnRemoteVoiceRemoveAction?.Invoke(speaker);
                Destroy(speaker.gameObject);
            }
            _speakersRoom = room;
            if (room == null) return;
            foreach (var userId in RemoteRooms.Where(r => r.Value == room.Name && !_speakers.ContainsKey(r.Key)).Select(r => r.Key).ToList())
            {
                var actor = new Player(userId, room.Players.Keys.DefaultIfEmpty(0).Max() + 1, false, _client) { UserId = userId, RoomReference = room };
                room.Players[actor.ActorNumber] = actor;
                var speaker = new GameObject("Speaker " + userId).AddComponent<Speaker>();
                speaker.transform.SetParent(transform);
                speaker.Actor = actor;
                _speakers[userId] = speaker;
                SpeakerLinked?.Invoke(speaker);
            }
        }

        private void OnApplicationQuit() => _client?.Disconnect(DisconnectCause.ApplicationQuit);

        private void OnDestroy() => Connections.Remove(this);
    }
}
