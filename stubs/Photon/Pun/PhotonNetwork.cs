// Stand-in for Photon PUN's PhotonNetwork: the static facade over one in-process
// LoadBalancingClient (see Realtime/LoadBalancingClient.cs), plus PUN's networked objects:
// Instantiate goes through the PrefabPool and sets up every PhotonView of the new object as this
// client's; those objects are destroyed through the pool on DestroyAll and when the client
// leaves the room or disconnects. A hidden PhotonHandler writes the observed components of this
// client's views SerializationRate times a second (see PhotonView.cs).
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Photon.Realtime;
using UnityEngine;

namespace Photon.Pun
{
    /// <summary>
    /// Forwards player, room and state queries to the shared NetworkingClient and keeps two tables
    /// of its own: Views, keyed by view ID, and Instantiated, the objects made through Instantiate.
    /// A view ID is the actor number (1 while not in a room) times 1000 plus a sub-ID cycling from
    /// 1 to 999, skipping IDs still in use. The PhotonMono handler object is created on the first
    /// connect or instantiate.
    /// </summary>
    public static class PhotonNetwork
    {
        public const string PunVersion = "2.0-standin";

        private static IPunPrefabPool _prefabPool;
        private static ServerSettings _serverSettings;
        private static PhotonHandler _handler;
        private static int _lastViewSubId;
        private static readonly Dictionary<int, PhotonView> Views = new Dictionary<int, PhotonView>();
        private static readonly List<GameObject> Instantiated = new List<GameObject>();

        static PhotonNetwork()
        {
            NetworkingClient = new LoadBalancingClient();
            NetworkingClient.StateChanged += ClientStateChanged;
        }

        public static LoadBalancingClient NetworkingClient { get; }

        /// <summary>How many times a second the views of this client are serialized.</summary>
        public static int SerializationRate { get; set; } = 10;

        public static IPunPrefabPool PrefabPool
        {
            get => _prefabPool ??= new DefaultPool();
            set => _prefabPool = value;
        }

        public static ServerSettings PhotonServerSettings
        {
            get
            {
                // Created empty on first use, whereas PUN loads the PhotonServerSettings asset
                // from Resources.
                if (_serverSettings == null)
                {
                    _serverSettings = ScriptableObject.CreateInstance<ServerSettings>();
                    _serverSettings.name = "PhotonServerSettings";
                }
                return _serverSettings;
            }
        }

        public static AuthenticationValues AuthValues
        {
            get => NetworkingClient.AuthValues;
            set => NetworkingClient.AuthValues = value;
        }

        public static Player LocalPlayer => NetworkingClient.LocalPlayer;

        public static string NickName
        {
            get => NetworkingClient.NickName;
            set => NetworkingClient.NickName = value;
        }

        public static Room CurrentRoom => NetworkingClient.CurrentRoom;

        public static ClientState NetworkClientState => NetworkingClient.State;

        public static bool IsConnected => NetworkingClient.IsConnected;

        public static bool IsConnectedAndReady => NetworkingClient.IsConnectedAndReady;

        public static bool InRoom => NetworkingClient.InRoom;

        public static bool IsMasterClient => InRoom && LocalPlayer.IsMasterClient;

        public static int CountOfPlayersOnMaster => NetworkingClient.PlayersOnMasterCount;

        public static int CountOfPlayersInRooms => NetworkingClient.PlayersInRoomsCount;

        public static int CountOfPlayers => NetworkingClient.PlayersInRoomsCount + NetworkingClient.PlayersOnMasterCount;

        public static bool ConnectUsingSettings()
        {
            EnsureHandler();
            // StartInOfflineMode is not consulted here, whereas PUN switches to offline mode when
            // it is set.
            return NetworkingClient.ConnectUsingSettings(PhotonServerSettings.AppSettings);
        }

        public static void Disconnect() => NetworkingClient.Disconnect();

        public static bool JoinOrCreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby, string[] expectedUsers = null)
        {
            if (!IsConnectedAndReady || NetworkClientState != ClientState.ConnectedToMasterServer && NetworkClientState != ClientState.JoinedLobby)
            {
                Debug.LogError($"JoinOrCreateRoom failed. Client is not on the Master Server or not ready for operations (State: {NetworkClientState}). Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
                return false;
            }
            return NetworkingClient.OpJoinOrCreateRoom(new EnterRoomParams
            {
                RoomName = roomName,
                RoomOptions = roomOptions,
                Lobby = typedLobby,
                PlayerProperties = LocalPlayer.CustomProperties,
                ExpectedUsers = expectedUsers,
            });
        }

        public static bool LeaveRoom(bool becomeInactive = true)
        {
            if (CurrentRoom == null)
                Debug.LogWarning($"PhotonNetwork.CurrentRoom is null. You don't have to call LeaveRoom() when you're not in one. State: {NetworkClientState}");
            return NetworkingClient.OpLeaveRoom(becomeInactive);
        }

        /// <summary>Null clears every property of the local player.</summary>
        public static bool SetPlayerCustomProperties(Hashtable customProperties)
        {
            if (customProperties == null)
            {
                customProperties = new Hashtable();
                foreach (var key in LocalPlayer.CustomProperties.Keys) customProperties[key] = null;
            }
            return LocalPlayer.SetCustomProperties(customProperties);
        }

        public static void SetInterestGroups(byte[] disableGroups, byte[] enableGroups)
        {
            if (!NetworkingClient.OpChangeGroups(disableGroups, enableGroups))
                Debug.LogWarning($"SetInterestGroups() failed: the client is not in a room. State: {NetworkClientState}");
        }

        public static void AddCallbackTarget(object target) => NetworkingClient.AddCallbackTarget(target);

        public static void RemoveCallbackTarget(object target) => NetworkingClient.RemoveCallbackTarget(target);

        /// <summary>
        /// The data argument is ignored here, whereas PUN hands it to the new object's views as
        /// InstantiationData.
        /// </summary>
        public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group = 0, object[] data = null)
        {
            if (CurrentRoom == null)
            {
                Debug.LogError($"PhotonNetwork.Instantiate() can only instantiate objects when connected to a Game Server (in a room). Client state: {NetworkClientState}");
                return null;
            }
            var go = PrefabPool.Instantiate(prefabName, position, rotation);
            if (go == null)
            {
                Debug.LogError($"Failed to network-Instantiate: {prefabName}");
                return null;
            }
            var views = go.GetComponentsInChildren<PhotonView>(true);
            if (views.Length == 0)
            {
                Debug.LogError($"PhotonNetwork.Instantiate() can only instantiate objects with a PhotonView component. This prefab does not have one: {prefabName}");
                PrefabPool.Destroy(go);
                return null;
            }
            foreach (var view in views)
            {
                view.SetUp(AllocateViewId(), LocalPlayer, group);
                Views[view.ViewID] = view;
            }
            Instantiated.Add(go);
            EnsureHandler();
            // A pool returns its objects inactive (PUN's own does); they are activated once set up.
            if (!go.activeSelf) go.SetActive(true);
            return go;
        }

        public static void Destroy(GameObject targetGo)
        {
            if (targetGo == null) return;
            var view = targetGo.GetComponent<PhotonView>();
            if (view == null || !Instantiated.Any(g => ReferenceEquals(g, targetGo)))
            {
                Debug.LogError($"Failed to 'network-remove' GameObject because it's not network-instantiated: {targetGo.name}");
                return;
            }
            if (!view.IsMine)
            {
                Debug.LogError($"Failed to 'network-remove' GameObject. Client is neither owner nor MasterClient taking over for owner who left: {view}");
                return;
            }
            RemoveInstantiated(targetGo);
        }

        public static void Destroy(PhotonView targetView)
        {
            if (targetView != null) Destroy(targetView.gameObject);
        }

        /// <summary>Destroys every object this client network-instantiated (alone in its room, it owns them all).</summary>
        public static void DestroyAll(bool localOnly = false)
        {
            // localOnly is ignored, and there is no master-client check, whereas PUN lets only the
            // master client call DestroyAll.
            foreach (var go in Instantiated.ToList()) RemoveInstantiated(go);
        }

        internal static void Unregister(PhotonView view)
        {
            if (view.ViewID != 0 && Views.TryGetValue(view.ViewID, out var registered) && ReferenceEquals(registered, view))
                Views.Remove(view.ViewID);
        }

        /// <summary>Writes every active view of this client that synchronizes, as PUN does before sending.</summary>
        internal static void SerializeViews()
        {
            if (!InRoom) return;
            foreach (var view in Views.Values.ToList())
            {
                if (view == null || !view.IsMine || view.Synchronization == ViewSynchronization.Off || !view.isActiveAndEnabled) continue;
                // The timestamp comes from local Time.time in milliseconds, whereas PUN uses the
                // server timestamp.
                view.SerializeOnce(new PhotonMessageInfo(LocalPlayer, (int)(Time.time * 1000f), view));
            }
        }

        private static void RemoveInstantiated(GameObject go)
        {
            Instantiated.RemoveAll(g => ReferenceEquals(g, go));
            if (go == null) return;
            foreach (var view in go.GetComponentsInChildren<PhotonView>(true)) Unregister(view);
            PrefabPool.Destroy(go);
        }

        private static int AllocateViewId()
        {
            var actor = LocalPlayer.ActorNumber > 0 ? LocalPlayer.ActorNumber : 1;
            for (var i = 0; i < 999; i++)
            {
                _lastViewSubId = _lastViewSubId % 999 + 1;
                var id = actor * 1000 + _lastViewSubId;
                if (!Views.ContainsKey(id)) return id;
            }
            throw new System.InvalidOperationException("PhotonNetwork: all view ids of this player are in use.");
        }

        /// <summary>Leaving the game server (leaving the room or disconnecting) cleans up the networked objects, as PUN does.</summary>
        private static void ClientStateChanged(ClientState previous, ClientState state)
        {
            if (state == ClientState.DisconnectingFromGameServer || state == ClientState.Disconnecting || state == ClientState.Disconnected)
                DestroyAll(true);
        }

        private static void EnsureHandler()
        {
            if (_handler != null) return;
            var go = new GameObject("PhotonMono");
            Object.DontDestroyOnLoad(go);
            _handler = go.AddComponent<PhotonHandler>();
        }
    }

    public interface IPunPrefabPool
    {
        GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation);
        void Destroy(GameObject gameObject);
    }

    /// <summary>
    /// PUN's default pool, without Resources: prefabs are looked up in ResourceCache by id (the
    /// host fills it). It returns the new object inactive.
    /// </summary>
    public class DefaultPool : IPunPrefabPool
    {
        public readonly Dictionary<string, GameObject> ResourceCache = new Dictionary<string, GameObject>();

        public GameObject Instantiate(string prefabId, Vector3 position, Quaternion rotation)
        {
            if (!ResourceCache.TryGetValue(prefabId, out var prefab) || prefab == null)
            {
                Debug.LogError($"DefaultPool failed to load \"{prefabId}\". Add it to DefaultPool.ResourceCache or use a custom IPunPrefabPool.");
                return null;
            }
            var wasActive = prefab.activeSelf;
            if (wasActive) prefab.SetActive(false);
            var instance = Object.Instantiate(prefab, position, rotation);
            if (wasActive) prefab.SetActive(true);
            return instance;
        }

        public void Destroy(GameObject gameObject) => Object.Destroy(gameObject);
    }

    public class ServerSettings : ScriptableObject
    {
        public AppSettings AppSettings = new AppSettings();
        public bool StartInOfflineMode;
    }

    /// <summary>PUN's hidden object that drives the periodic serialization of the views.</summary>
    internal sealed class PhotonHandler : MonoBehaviour
    {
        private float _nextSerializeTime;

        private void LateUpdate()
        {
            if (Time.time < _nextSerializeTime) return;
            _nextSerializeTime = Time.time + 1f / Mathf.Max(1, PhotonNetwork.SerializationRate);
            PhotonNetwork.SerializeViews();
        }
    }
}
