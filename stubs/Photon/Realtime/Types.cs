// Stand-in for Photon Realtime's data types, enums and callback interfaces: players with custom
// properties, rooms, room options, app settings. The callbacks are delivered by LoadBalancingClient.
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;

namespace Photon.Realtime
{
    public enum ClientState
    {
        PeerCreated,
        Authenticating,
        Authenticated,
        JoinedLobby,
        DisconnectingFromMasterServer,
        ConnectingToGameServer,
        ConnectedToGameServer,
        Joining,
        Joined,
        Leaving,
        DisconnectingFromGameServer,
        ConnectingToMasterServer,
        Disconnecting,
        Disconnected,
        ConnectedToMasterServer,
        ConnectingToNameServer,
        ConnectedToNameServer,
        DisconnectingFromNameServer,
        ConnectWithFallbackProtocol,
    }

    public enum DisconnectCause
    {
        None,
        ExceptionOnConnect,
        Exception,
        ServerTimeout,
        ClientTimeout,
        DisconnectByServerLogic,
        DisconnectByServerReasonUnknown,
        InvalidAuthentication,
        CustomAuthenticationFailed,
        AuthenticationTicketExpired,
        MaxCcuReached,
        InvalidRegion,
        OperationNotAllowedInCurrentState,
        DisconnectByClientLogic,
        DisconnectByOperationLimit,
        DisconnectByDisconnectMessage,
        ApplicationQuit,
    }

    /// <summary>Which of an app's ids a client connects with.</summary>
    public enum ClientAppType
    {
        Realtime,
        Voice,
    }

    public interface IConnectionCallbacks
    {
        void OnConnected();
        void OnConnectedToMaster();
        void OnDisconnected(DisconnectCause cause);
        void OnRegionListReceived(RegionHandler regionHandler);
        void OnCustomAuthenticationResponse(Dictionary<string, object> data);
        void OnCustomAuthenticationFailed(string debugMessage);
    }

    public interface IMatchmakingCallbacks
    {
        void OnFriendListUpdate(List<FriendInfo> friendList);
        void OnCreatedRoom();
        void OnCreateRoomFailed(short returnCode, string message);
        void OnJoinedRoom();
        void OnJoinRoomFailed(short returnCode, string message);
        void OnJoinRandomFailed(short returnCode, string message);
        void OnLeftRoom();
    }

    public interface IInRoomCallbacks
    {
        void OnPlayerEnteredRoom(Player newPlayer);
        void OnPlayerLeftRoom(Player otherPlayer);
        void OnRoomPropertiesUpdate(Hashtable propertiesThatChanged);
        void OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps);
        void OnMasterClientSwitched(Player newMasterClient);
    }

    [Serializable]
    public class AppSettings
    {
        public string AppIdRealtime;
        public string AppIdVoice;
        public string AppVersion;
        public bool UseNameServer = true;
        public string FixedRegion;
        public string Server;

        public string GetAppId(ClientAppType type) => type == ClientAppType.Voice ? AppIdVoice : AppIdRealtime;
    }

    public class AuthenticationValues
    {
        public AuthenticationValues()
        {
        }

        public AuthenticationValues(string userId) => UserId = userId;

        public string UserId { get; set; }

        public override string ToString() => $"AuthenticationValues UserId: {UserId}";
    }

    public class TypedLobby
    {
        public static readonly TypedLobby Default = new TypedLobby();

        public TypedLobby()
        {
        }

        public TypedLobby(string name) => Name = name;

        public string Name { get; set; }
    }

    public class RoomOptions
    {
        public bool IsVisible { get; set; } = true;
        public bool IsOpen { get; set; } = true;
        public int MaxPlayers;
        public Hashtable CustomRoomProperties;
        public bool PublishUserId;
    }

    public class EnterRoomParams
    {
        public string RoomName;
        public RoomOptions RoomOptions;
        public TypedLobby Lobby;
        public Hashtable PlayerProperties;
        public string[] ExpectedUsers;
    }

    /// <summary>A player of a room; the local one exists while the client lives, with actor number -1 outside a room.</summary>
    public class Player
    {
        internal LoadBalancingClient Client;
        internal Room RoomReference;

        internal Player(string nickName, int actorNumber, bool isLocal, LoadBalancingClient client)
        {
            NickName = nickName;
            ActorNumber = actorNumber;
            IsLocal = isLocal;
            Client = client;
        }

        public int ActorNumber { get; internal set; }

        public bool IsLocal { get; }

        /// <summary>
        /// Here NickName is a plain property. In Photon Realtime, setting the local player's
        /// NickName also sends it to the room as a player property; in this stub the name is only
        /// stored.
        /// </summary>
        public string NickName { get; set; }

        public string UserId { get; internal set; }

        public bool IsMasterClient => RoomReference != null && RoomReference.MasterClientId == ActorNumber;

        public Hashtable CustomProperties { get; set; } = new Hashtable();

        /// <summary>
        /// Outside a room the local player's properties are only cached (they go with the next join);
        /// in a room they go to the server, which applies them and sends OnPlayerPropertiesUpdate to
        /// every client, this one included, on a later frame.
        /// </summary>
        public bool SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, object webFlags = null)
        {
            if (propertiesToSet == null || propertiesToSet.Count == 0) return false;
            var customProps = Hashtable.CopyStringKeys(propertiesToSet, false);
            // This stub ignores expectedValues outside a room, and it ignores webFlags both in and
            // outside a room. Photon Realtime caches for the local player only when both are null,
            // returns false otherwise, and passes webFlags on in a room.
            if (RoomReference == null || Client == null || !Client.InRoom)
            {
                if (!IsLocal) return false;
                InternalCacheProperties(customProps);
                return true;
            }
            return Client.OpSetCustomPropertiesOfActor(ActorNumber, customProps, expectedValues);
        }

        /// <summary>Merges the string keys into CustomProperties; a null value removes its key.</summary>
        public void InternalCacheProperties(Hashtable properties)
        {
            // This stub skips every non-string key. Photon Realtime here also takes the nickname,
            // user id and inactive flag from the byte-keyed actor properties.
            if (properties == null || properties.Count == 0) return;
            foreach (var pair in properties.ToList())
            {
                if (pair.Key is not string) continue;
                if (pair.Value == null) CustomProperties.Remove(pair.Key);
                else CustomProperties[pair.Key] = pair.Value;
            }
        }

        public override string ToString() => $"#{ActorNumber:00} '{NickName}'";
    }

    public class Room
    {
        internal Room(string name, RoomOptions options)
        {
            Name = name;
            options ??= new RoomOptions();
            IsOpen = options.IsOpen;
            IsVisible = options.IsVisible;
            MaxPlayers = options.MaxPlayers;
            PublishUserId = options.PublishUserId;
            if (options.CustomRoomProperties != null) CustomProperties = Hashtable.CopyStringKeys(options.CustomRoomProperties, true);
        }

        public string Name { get; internal set; }

        public Dictionary<int, Player> Players { get; } = new Dictionary<int, Player>();

        public int PlayerCount => Players.Count;

        /// <summary>
        /// MaxPlayers, IsOpen and IsVisible have plain setters here. In Photon Realtime, setting
        /// them in an online room also sends the change to the server; here the change stays on
        /// this object.
        /// </summary>
        public int MaxPlayers { get; set; }

        public bool IsOpen { get; set; }

        public bool IsVisible { get; set; }

        public bool PublishUserId { get; }

        public int MasterClientId { get; internal set; }

        public Hashtable CustomProperties { get; } = new Hashtable();

        public Player GetPlayer(int id) => Players.TryGetValue(id, out var player) ? player : null;

        public override string ToString() => $"Room: '{Name}' {(IsVisible ? "visible" : "hidden")},{(IsOpen ? "open" : "closed")} {PlayerCount}/{MaxPlayers} players.";
    }

    public class FriendInfo
    {
        public string UserId { get; internal set; }
        public bool IsOnline { get; internal set; }
        public string Room { get; internal set; }
        public bool IsInRoom => IsOnline && !string.IsNullOrEmpty(Room);
    }

    /// <summary>The region list of the name server; this stand-in never pings regions, so it stays empty.</summary>
    public class RegionHandler
    {
    }
}
