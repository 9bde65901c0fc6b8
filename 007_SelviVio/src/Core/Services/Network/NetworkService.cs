/*
 * Wraps Photon PUN for the app. It connects with the current user's id and stored data as player
 * properties, joins numbered rooms, spawns prefabs through its own pool, and relays player data
 * changes. Requests that must wait for Photon are queued in static callback lists and released by
 * the Photon callbacks this component receives while enabled. Incoming player properties are
 * decoded back into SerializedData and published on the event bus. A list of room player ids
 * drives the player added and removed events. Requested interest groups are remembered so they can
 * be applied again once a room is joined.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using SelviVio.Core.Constants;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Services.Network.Model.Utils;
using SelviVio.Libs.SerializationLib.Model.Data;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using Photon.Pun;
using Photon.Realtime;
using UnityEngine;
using PrinoNo.AssFramework.Core.Services;
using PrinoNo.CoreLib.Data;
using PrinoNo.CoreLib.Patterns.EventBus;
using PrinoNo.CoreLib.Utils.UnityBased;
using Player = Photon.Realtime.Player;

namespace SelviVio.Core.Services.Network
{
    public class NetworkService : BaseMonoService<NetworkService>, IConnectionCallbacks, IMatchmakingCallbacks, IInRoomCallbacks
    {
        /// <summary>
        /// The enum name doubles as the Photon prefab id: Instantiate sends ToString() and
        /// GetPrefab matches on it.
        /// </summary>
        public enum PrefabIdKind
        {
            NetworkCharacter,
            MyLocalCharacter,
            OtherLocalCharacter
        }
        
        [Serializable]
        private class PrefabIdPair
        {
            public GameObject _prefab;
            public PrefabIdKind _prefabIdKind;
        }

        /// <summary>
        /// Each event starts with an empty handler, so raising it never finds a null delegate when
        /// nobody has subscribed.
        /// </summary>
        public static event Action<int, List<int>> OnRoomJoined = (roomId, roomUserIds) => { };
        public static event Action<int> OnPlayerAdded = userId => { };
        public static event Action<int> OnOtherPlayerRemoved = userId => { };
        public static event Action OnNumPlayersInGame = () => { };
        
        /// <summary>
        /// Photon calls Instantiate with the id string from NetworkService.Instantiate. GetPrefab
        /// reads Instance, so the service instance must exist when a network object spawns.
        /// </summary>
        private class PrefabPool : IPunPrefabPool
        {
            GameObject IPunPrefabPool.Instantiate(string prefabId, Vector3 position, Quaternion rotation) =>
                Instantiate(GetPrefab(prefabId), position, rotation);
            void IPunPrefabPool.Destroy(GameObject gameObject) => Destroy(gameObject);
        }
        
        private static readonly EventBus<SerializedData> EventBus = new();
        /// <summary>
        /// Actions to run on the next return to the master server. They are cleared after dispatch
        /// and on disconnect.
        /// </summary>
        private static readonly List<Action> OnConnectedToMaster = new();
        /// <summary>
        /// Success and fail pairs waiting for the outcome of the current room join.
        /// </summary>
        private static readonly List<SuccessFailActions> OnJoinRoom = new();
        /// <summary>
        /// User ids of the players in the current room, rebuilt on each join and emptied on leave.
        /// </summary>
        private static readonly List<int> RoomPlayerIds = new();
        
        [SerializeField] private List<PrefabIdPair> _prefabIdPairs;
        
        private static int _roomId;
        /// <summary>
        /// The last requested groups, kept so OnJoinedRoom can apply them after a join.
        /// </summary>
        private static byte[] _interestGroups;
        public static int NumPlayersInGame { get; private set; }
        
        public static IEventBusHandling<SerializedData> DataEvents => EventBus;

        public static bool NeedToConnect => !PhotonNetwork.IsConnected;
        
        /// <summary>
        /// Installs this pool unless one of this type is already set. It must run before anything
        /// is instantiated over the network.
        /// </summary>
        public static void Init()
        {
            if (PhotonNetwork.PrefabPool is null || PhotonNetwork.PrefabPool is not PrefabPool)
            {
                PhotonNetwork.PrefabPool = new PrefabPool();
            }
        }

        /// <summary>
        /// Properties are set on the local player before connecting so they go out with the join.
        /// The user id string becomes the Photon UserId, which other clients parse back as an int.
        /// </summary>
        public static void Connect()
        {
            PhotonNetwork.LocalPlayer.SetCustomProperties(PropertiesUtil.InitPropertiesFromUsersModel());
            PhotonNetwork.AuthValues = new AuthenticationValues
            {
                UserId = UsersModel.CurrentUserIdAsString
            };
            PhotonNetwork.ConnectUsingSettings();
        }

        public static void Disconnect() => PhotonNetwork.Disconnect();

        public static void LeaveRoomIfCan()
        {
            if (PhotonNetwork.InRoom)
            {
                LeaveRoom();
            }
        }
        
        public static void Instantiate(PrefabIdKind prefabIdKind, Pose pose) =>
            PhotonNetwork.Instantiate(prefabIdKind.ToString(), pose.position, pose.rotation);
        
        public static void CleanAllInstantiated() => PhotonNetwork.DestroyAll(true);

        /// <summary>
        /// Each area number is cast to a byte. In the default unchecked context, values above 255
        /// wrap; 300 becomes 44.
        /// </summary>
        public static void HandleAreaChanged(List<int> nearbyAreas)
        {
            SetInterestGroups(nearbyAreas.ConvertAll(i => (byte)i).ToArray());
        }

        /// <summary>
        /// If the room change fails, the client disconnects.
        /// </summary>
        public static void HandleRoomChanged(int roomId, List<int> nearbyAreas)
        {
            JoinRoom(roomId, () => HandleAreaChanged(nearbyAreas), Disconnect);
        }

        public static void UpdateServerUserStored(ServerUserData data, bool onlyLocal = false)
        {
            UpdateUserStored(data, PropertiesUtil.GetServerPropertyName, onlyLocal);
        }
        
        public static void UpdateSessionUserStored(SessionUserData data, bool onlyLocal = false)
        {
            UpdateUserStored(data, PropertiesUtil.GetSessionPropertyName, onlyLocal);
        }

        /// <summary>
        /// In a room, it leaves first and joins after Photon returns to the master server. When
        /// ready, it joins at once. While another join is in flight, it replaces the pending join
        /// callbacks with a retry, which then takes the leave-and-join path, so the earlier
        /// request's callbacks are dropped. Otherwise it queues the join for the next master
        /// connection, replacing any earlier queued action.
        /// </summary>
        private static void JoinRoom(int roomId, Action onSuccess, Action onFail)
        {
            if (PhotonNetwork.InRoom)
            {
                LeaveRoom(() => JoinRoomImpl(roomId, onSuccess, onFail), onFail);
            }
            else if (PhotonNetwork.IsConnectedAndReady)
            {
                JoinRoomImpl(roomId, onSuccess, onFail);
            }
            else if (PhotonNetwork.NetworkClientState == ClientState.Joining)
            {
                OnJoinRoom.Clear();
                OnJoinRoom.Add(new SuccessFailActions(() => JoinRoom(roomId, onSuccess, onFail), onFail));
            }
            else
            {
                OnConnectedToMaster.Clear();
                OnConnectedToMaster.Add(() => JoinRoomImpl(roomId, onSuccess, onFail));
            }
        }
         
        /// <summary>
        /// onSuccess is queued on OnConnectedToMaster so it runs once Photon is back on the master
        /// server after leaving.
        /// </summary>
        private static void LeaveRoom(Action onSuccess = null, Action onFail = null)
        {
            OnConnectedToMaster.Add(onSuccess);
            CallbacksUtil.HandleResult(PhotonNetwork.LeaveRoom(), OnConnectedToMaster, onSuccess, onFail);
        }
        
        /// <summary>
        /// Data belonging to other users is ignored. Out of a room, or when onlyLocal is set, the
        /// property is only cached on the local player, so it goes out with the next join. In a
        /// room, it is sent to the other players.
        /// </summary>
        private static void UpdateUserStored(UserStoredData data, Converter<int, string> converter, bool onlyLocal)
        {
            if (data.UserId != UsersModel.CurrentUserId)
            {
                return;
            }
            
            var properties = new Hashtable
            {
                { converter.Invoke(data.DataId), SerializedData.Serialize(data) }
            };
            if (onlyLocal || !IsInRoom)
            {
                PhotonNetwork.LocalPlayer.InternalCacheProperties(properties);
                return;
            }
            PhotonNetwork.SetPlayerCustomProperties(properties);
        }
        
        private static void DispatchRoomJoined()
        {
            TryCatchUtil.TryInvoke(OnRoomJoined, _roomId, RoomPlayerIds);
        }
        
        private static void DispatchPlayerAdded(int userId)
        {
            TryCatchUtil.TryInvoke(OnPlayerAdded, userId);
        }
        
        private static void DispatchPlayerRemoved(int userId)
        {
            TryCatchUtil.TryInvoke(OnOtherPlayerRemoved, userId);
        }
        
        /// <summary>
        /// The count is stored before the event fires, so handlers read the new value.
        /// </summary>
        private static void DispatchNumPlayersInGame(int num)
        {
            NumPlayersInGame = num;
            TryCatchUtil.TryInvoke(OnNumPlayersInGame);
        }

        void IMatchmakingCallbacks.OnJoinRandomFailed(short returnCode, string message)
        {
        }

        /// <summary>
        /// Clears the ids without raising a removed event for each player.
        /// </summary>
        void IMatchmakingCallbacks.OnLeftRoom()
        {
            ClearPlayers();
        }

        void IMatchmakingCallbacks.OnFriendListUpdate(List<FriendInfo> friendList)
        {
        }

        void IMatchmakingCallbacks.OnCreatedRoom()
        {
        }

        /// <summary>
        /// JoinOrCreateRoom may create the room, so a create failure also fails the pending join.
        /// </summary>
        void IMatchmakingCallbacks.OnCreateRoomFailed(short returnCode, string message)
        {
            CallbacksUtil.DispatchFailAndClear(OnJoinRoom);
        }

        void IMatchmakingCallbacks.OnJoinRoomFailed(short returnCode, string message)
        {
            CallbacksUtil.DispatchFailAndClear(OnJoinRoom);
        }

        /// <summary>
        /// Every pending action is dropped, so queued success and fail handlers never run after a
        /// disconnect.
        /// </summary>
        void IConnectionCallbacks.OnDisconnected(DisconnectCause cause)
        {
            OnConnectedToMaster.Clear();
            OnJoinRoom.Clear();
        }

        void IConnectionCallbacks.OnRegionListReceived(RegionHandler regionHandler)
        {
        }

        void IConnectionCallbacks.OnCustomAuthenticationResponse(Dictionary<string, object> data)
        {
        }

        void IConnectionCallbacks.OnCustomAuthenticationFailed(string debugMessage)
        {
        }

        /// <summary>
        /// Order matters. The room id comes from the room name. Interest groups can only be applied
        /// now that InRoom is true. The player list is rebuilt before OnRoomJoined so listeners
        /// receive it complete. Only then do the join success callbacks run.
        /// </summary>
        void IMatchmakingCallbacks.OnJoinedRoom()
        {
            _roomId = RoomUtil.GetRoomId(PhotonNetwork.CurrentRoom.Name);
            SetInterestGroups(_interestGroups);
            AddCurrentRoomPlayers();
            DispatchRoomJoined();
            CallbacksUtil.DispatchSuccessAndClear(OnJoinRoom);
        }

        /// <summary>
        /// The user id is parsed as an int, which relies on Connect having set numeric ids and on
        /// rooms publishing user ids.
        /// </summary>
        void IInRoomCallbacks.OnPlayerEnteredRoom(Player newPlayer)
        {
            HandleUserProperties(newPlayer.CustomProperties);
            AddPlayerIfNotYet(newPlayer.CustomProperties, int.Parse(newPlayer.UserId));
        }

        void IInRoomCallbacks.OnPlayerLeftRoom(Player otherPlayer)
        {
            RemovePlayerIfExist(int.Parse(otherPlayer.UserId));
        }

        void IConnectionCallbacks.OnConnected()
        {
        }

        /// <summary>
        /// Queued actions run before the player count is published.
        /// </summary>
        void IConnectionCallbacks.OnConnectedToMaster()
        {
            CallbacksUtil.DispatchAndClear(OnConnectedToMaster);
            DispatchNumPlayersInGame(PhotonNetwork.CountOfPlayers);
        }

        void IInRoomCallbacks.OnRoomPropertiesUpdate(Hashtable propertiesThatChanged)
        {
        }

        void IInRoomCallbacks.OnPlayerPropertiesUpdate(Player targetPlayer, Hashtable changedProps)
        {
            HandleUserProperties(changedProps);
        }

        void IInRoomCallbacks.OnMasterClientSwitched(Player newMasterClient)
        {
        }

        /// <summary>
        /// Includes the local player. No per-player added event is raised, because OnRoomJoined
        /// carries the whole list.
        /// </summary>
        private static void AddCurrentRoomPlayers()
        {
            ClearPlayers();
            foreach (var player in PhotonNetwork.CurrentRoom.Players.Values)
            {
                AddPlayer(player.CustomProperties, int.Parse(player.UserId), false);
            }
        }

        /// <summary>
        /// Guards against adding the same id twice, which would duplicate the added event.
        /// </summary>
        private static void AddPlayerIfNotYet(Hashtable properties, int userId)
        {
            if (!RoomPlayerIds.Contains(userId))
            {
                AddPlayer(properties, userId);
            }
        }
        
        private static void AddPlayer(Hashtable properties, int userId, bool toDispatch = true)
        {
            HandleUserProperties(properties);
            RoomPlayerIds.Add(userId);
            if (toDispatch)
            {
                DispatchPlayerAdded(userId);
            }
        }

        private static void RemovePlayerIfExist(int userId)
        {
            if (RoomPlayerIds.Contains(userId))
            {
                RemovePlayer(userId);
            }
        }
        
        private static void RemovePlayer(int userId)
        {
            RoomPlayerIds.Remove(userId);
            DispatchPlayerRemoved(userId);
        }

        private static void ClearPlayers()
        {
            RoomPlayerIds.Clear();
        }

        private static void HandleUserProperties(Hashtable hashtable)
        {
            HandleProperties(DataIds.ServerUserIds, hashtable, PropertiesUtil.GetServerPropertyName);
            HandleProperties(DataIds.SessionUserIds, hashtable, PropertiesUtil.GetSessionPropertyName);
        }
        
        /// <summary>
        /// Only keys present in the table are read, and values that deserialize to null are
        /// skipped. A changed set holding only "ss2" dispatches a single item.
        /// </summary>
        private static void HandleProperties(int[] dataIds, Hashtable hashtable, Converter<int, string> converter)
        {
            foreach (var dataId in dataIds)
            {
                var propertyName = converter.Invoke(dataId);
                if (!hashtable.ContainsKey(propertyName))
                {
                    continue;
                }
                var data = SerializedData.Deserialize(hashtable[propertyName]);
                if (data is not null)
                {
                    EventBus.Dispatching.Dispatch(data);
                }
            }
        }
        
        private static bool IsInRoom => PhotonNetwork.InRoom;

        private void OnEnable()
        {
            PhotonNetwork.AddCallbackTarget(this);
        }

        private void OnDisable()
        {
            PhotonNetwork.RemoveCallbackTarget(this);
        }
        
        public static GameObject GetPrefab(PrefabIdKind prefabIdKind) => GetPrefab(prefabIdKind.ToString());
        
        /// <summary>
        /// If no pair matches, Find returns null and reading _prefab throws.
        /// </summary>
        private static GameObject GetPrefab(string prefabId) =>
            Instance._prefabIdPairs.Find(p => p._prefabIdKind.ToString() == prefabId)._prefab;
        
        /// <summary>
        /// The callbacks are queued before the request is made. OnJoinRoom[^1] is the entry just
        /// added. PublishUserId lets other clients read each UserId for int.Parse.
        /// </summary>
        private static void JoinRoomImpl(int roomId, Action onSuccess, Action onFail)
        {
            OnJoinRoom.Add(new SuccessFailActions(onSuccess, onFail));

            var name = RoomUtil.GetRoomName(roomId);
            var options = new RoomOptions
            {
                PublishUserId = true
            };
            CallbacksUtil.HandleResult(PhotonNetwork.JoinOrCreateRoom(name, options, TypedLobby.Default), OnJoinRoom,
                OnJoinRoom[^1], onFail);
        }
        
        /// <summary>
        /// The groups are always stored. In a room, none are disabled and the given ones are
        /// enabled.
        /// </summary>
        private static void SetInterestGroups(params byte[] groups)
        {
            _interestGroups = groups;
            if (IsInRoom)
            {
                PhotonNetwork.SetInterestGroups(Array.Empty<byte>(), groups);
            }
        }
    }
}
