// Stand-in for Photon Realtime's LoadBalancingClient: an in-process client-state engine for the
// one local client. Each operation answers at once (true or false) and, as the real server's
// answers would, moves the state and sends the callbacks on a later frame (posted to Unity's
// main-thread context): connect -> OnConnected, OnConnectedToMaster; join-or-create -> the local
// player alone in a new room, OnCreatedRoom, OnJoinedRoom; leave -> OnLeftRoom, then (a frame
// later) OnConnectedToMaster; disconnect -> OnDisconnected; player properties -> the server
// applies them and echoes OnPlayerPropertiesUpdate. Nothing goes over a network.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using UnityEngine;

namespace Photon.Realtime
{
    public class LoadBalancingClient
    {
        private readonly List<object> _targets = new List<object>();
        private readonly HashSet<byte> _interestGroups = new HashSet<byte>();
        private ClientState _state = ClientState.PeerCreated;
        /// <summary>
        /// Bumped by Connect and Disconnect: answers still pending from before are dropped. The
        /// callbacks of a state that was reached are still sent, as a server's event was already in.
        /// </summary>
        private int _epoch;

        public LoadBalancingClient()
        {
            LocalPlayer = new Player(string.Empty, -1, true, this);
        }

        public event Action<ClientState, ClientState> StateChanged;

        public ClientAppType ClientType { get; set; } = ClientAppType.Realtime;

        public string AppId { get; set; }

        public string AppVersion { get; set; }

        public AuthenticationValues AuthValues { get; set; }

        public string UserId
        {
            get => AuthValues?.UserId;
            set
            {
                AuthValues ??= new AuthenticationValues();
                AuthValues.UserId = value;
            }
        }

        public string NickName
        {
            get => LocalPlayer.NickName;
            set => LocalPlayer.NickName = value;
        }

        public Player LocalPlayer { get; }

        public Room CurrentRoom { get; private set; }

        public ClientState State
        {
            get => _state;
            private set
            {
                if (_state == value) return;
                var previous = _state;
                _state = value;
                try
                {
                    StateChanged?.Invoke(previous, value);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }

        public bool IsConnected => _state != ClientState.PeerCreated && _state != ClientState.Disconnected;

        public bool IsConnectedAndReady
        {
            get
            {
                switch (_state)
                {
                    case ClientState.PeerCreated:
                    case ClientState.Disconnected:
                    case ClientState.Disconnecting:
                    case ClientState.DisconnectingFromGameServer:
                    case ClientState.DisconnectingFromMasterServer:
                    case ClientState.DisconnectingFromNameServer:
                    case ClientState.Authenticating:
                    case ClientState.ConnectingToGameServer:
                    case ClientState.ConnectingToMasterServer:
                    case ClientState.ConnectingToNameServer:
                    case ClientState.Joining:
                    case ClientState.Leaving:
                        return false;
                }
                return true;
            }
        }

        public bool InRoom => _state == ClientState.Joined && CurrentRoom != null;

        /// <summary>The app's players outside rooms: this one client while it is connected and not in a room.</summary>
        public int PlayersOnMasterCount => IsConnected && CurrentRoom == null ? 1 : 0;

        public int PlayersInRoomsCount => CurrentRoom != null ? 1 : 0;

        /// <summary>The host's part: the interest groups the server has for this client in its room.</summary>
        public IReadOnlyCollection<byte> InterestGroups => _interestGroups;

        public void AddCallbackTarget(object target)
        {
            if (target != null && IndexOf(target) < 0) _targets.Add(target);
        }

        public void RemoveCallbackTarget(object target)
        {
            var index = IndexOf(target);
            if (index >= 0) _targets.RemoveAt(index);
        }

        public bool ConnectUsingSettings(AppSettings appSettings)
        {
            if (_state != ClientState.PeerCreated && _state != ClientState.Disconnected)
            {
                Debug.LogWarning($"ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: {_state}");
                return false;
            }
            if (appSettings == null)
            {
                Debug.LogError("ConnectUsingSettings failed. The appSettings can't be null.");
                return false;
            }
            AppId = appSettings.GetAppId(ClientType);
            AppVersion = appSettings.AppVersion;
            var epoch = ++_epoch;
            State = ClientState.ConnectingToNameServer;
            Later(epoch, () =>
            {
                State = ClientState.ConnectedToNameServer;
                Raise<IConnectionCallbacks>(t => t.OnConnected());
                if (epoch != _epoch) return;
                State = ClientState.Authenticating;
                if (epoch != _epoch) return;
                ArriveOnMaster(epoch);
            });
            return true;
        }

        public void Disconnect(DisconnectCause cause = DisconnectCause.DisconnectByClientLogic)
        {
            if (_state == ClientState.PeerCreated || _state == ClientState.Disconnected || _state == ClientState.Disconnecting) return;
            var epoch = ++_epoch;
            State = ClientState.Disconnecting;
            Later(epoch, () =>
            {
                ClearRoom();
                State = ClientState.Disconnected;
                Raise<IConnectionCallbacks>(t => t.OnDisconnected(cause));
            });
        }

        /// <summary>As nobody else is on this server, the room is always new: the local player is its first actor and its master.</summary>
        public bool OpJoinOrCreateRoom(EnterRoomParams enterRoomParams)
        {
            if (_state != ClientState.ConnectedToMasterServer && _state != ClientState.JoinedLobby)
            {
                Debug.LogError($"Operation JoinOrCreateRoom not called because client is not connected or not ready yet, client state: {_state}");
                return false;
            }
            var roomName = string.IsNullOrEmpty(enterRoomParams?.RoomName) ? Guid.NewGuid().ToString() : enterRoomParams.RoomName;
            var options = enterRoomParams?.RoomOptions ?? new RoomOptions();
            var playerProperties = enterRoomParams?.PlayerProperties;
            if (playerProperties != null && !ReferenceEquals(playerProperties, LocalPlayer.CustomProperties))
                LocalPlayer.InternalCacheProperties(playerProperties);
            var epoch = _epoch;
            State = ClientState.Joining;
            Later(epoch, () =>
            {
                if (_state != ClientState.Joining) return;
                var room = new Room(roomName, options) { MasterClientId = 1 };
                LocalPlayer.ActorNumber = 1;
                LocalPlayer.RoomReference = room;
                room.Players[LocalPlayer.ActorNumber] = LocalPlayer;
                _interestGroups.Clear();
                CurrentRoom = room;
                State = ClientState.Joined;
                Raise<IMatchmakingCallbacks>(t => t.OnCreatedRoom());
                Raise<IMatchmakingCallbacks>(t => t.OnJoinedRoom());
            });
            return true;
        }

        public bool OpLeaveRoom(bool becomeInactive, bool sendAuthCookie = false)
        {
            if (!InRoom)
            {
                Debug.LogWarning($"OpLeaveRoom not sent. Client is not in a room. State: {_state}");
                return false;
            }
            var epoch = _epoch;
            State = ClientState.Leaving;
            Later(epoch, () =>
            {
                if (_state != ClientState.Leaving) return;
                State = ClientState.DisconnectingFromGameServer;
                if (epoch != _epoch) return;
                ClearRoom();
                State = ClientState.ConnectingToMasterServer;
                Raise<IMatchmakingCallbacks>(t => t.OnLeftRoom());
                Later(epoch, () =>
                {
                    if (_state == ClientState.ConnectingToMasterServer) ArriveOnMaster(epoch);
                });
            });
            return true;
        }

        /// <summary>
        /// Changes the groups this client receives in its room. Removal comes first: null removes
        /// nothing, an empty array removes all. Then the groups to add are added.
        /// </summary>
        public bool OpChangeGroups(byte[] groupsToRemove, byte[] groupsToAdd)
        {
            if (!InRoom) return false;
            if (groupsToRemove != null)
            {
                if (groupsToRemove.Length == 0)
                {
                    _interestGroups.Clear();
                }
                else
                {
                    foreach (var group in groupsToRemove) _interestGroups.Remove(group);
                }
            }
            if (groupsToAdd != null) _interestGroups.UnionWith(groupsToAdd);
            return true;
        }

        /// <summary>The server applies the change when every expected value still holds, then sends OnPlayerPropertiesUpdate.</summary>
        public bool OpSetCustomPropertiesOfActor(int actorNr, Hashtable actorProperties, Hashtable expectedProperties = null)
        {
            if (!InRoom || actorProperties == null || actorProperties.Count == 0) return false;
            var room = CurrentRoom;
            var changed = Hashtable.CopyStringKeys(actorProperties, false);
            var expected = expectedProperties == null ? null : Hashtable.CopyStringKeys(expectedProperties, false);
            Later(_epoch, () =>
            {
                if (!ReferenceEquals(room, CurrentRoom) || !InRoom) return;
                var player = room.GetPlayer(actorNr);
                if (player == null) return;
                if (expected != null && expected.Any(p => !Equals(player.CustomProperties[p.Key], p.Value)))
                {
                    Debug.LogWarning($"SetCustomProperties of actor {actorNr} failed: the expected values do not match.");
                    return;
                }
                player.InternalCacheProperties(changed);
                Raise<IInRoomCallbacks>(t => t.OnPlayerPropertiesUpdate(player, changed));
            });
            return true;
        }

        private void ArriveOnMaster(int epoch)
        {
            if (string.IsNullOrEmpty(UserId)) UserId = Guid.NewGuid().ToString();
            LocalPlayer.UserId = UserId;
            State = ClientState.ConnectedToMasterServer;
            Raise<IConnectionCallbacks>(t => t.OnConnectedToMaster());
        }

        private void ClearRoom()
        {
            if (CurrentRoom == null) return;
            CurrentRoom = null;
            LocalPlayer.RoomReference = null;
            LocalPlayer.ActorNumber = -1;
            _interestGroups.Clear();
        }

        /// <summary>Runs a server answer on the next frame, unless a Connect or Disconnect came in between.</summary>
        private void Later(int epoch, Action step) =>
            Host.MainThreadContext.Instance.Post(_ =>
            {
                if (epoch == _epoch) step();
            }, null);

        private int IndexOf(object target) => _targets.FindIndex(t => ReferenceEquals(t, target));

        /// <summary>Sends a callback to each target that has the interface and is still registered; one failing target does not stop the others.</summary>
        private void Raise<T>(Action<T> call) where T : class
        {
            foreach (var target in _targets.ToList())
            {
                if (target is not T typed || IndexOf(target) < 0) continue;
                if (target is UnityEngine.Object unityObject && unityObject == null) continue;
                try
                {
                    call(typed);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
