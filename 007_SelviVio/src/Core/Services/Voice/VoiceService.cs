/*
 * Runs one Photon Voice connection for the local user and moves it between a named voice chat room
 * and a voice zone room named after the zone id. It builds the microphone list, sets up the
 * recorder and WebRTC processing, and routes audio through send and interest groups. A zone takes
 * priority over chat: joining a zone replaces the room, and leaving the zone returns to the last
 * chat room or leaves the room. Joins made while disconnected are queued and run when the client
 * reaches the master server. All state is static and depends on Init having run on the scene
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Core.Model.Local;
using SelviVio.Core.Model.Local.Data;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Services.Voice.Model.Data;
using SelviVio.Core.Services.Voice.Model.Enumerations;
using Photon.Pun;
using Photon.Realtime;
using Photon.Voice.Unity;
using PrinoNo.AddressablesLib.Model;
using PrinoNo.AssFramework.Core.Services;
using PrinoNo.CoreLib.Data;
using PrinoNo.CoreLib.Utils.UnityBased;
using UnityEngine;

namespace SelviVio.Core.Services.Voice
{
    /// <summary>
    /// Static front for the scene instance: every member is static, and Instance supplies only the
    /// serialized components.
    /// </summary>
    public class VoiceService : BaseMonoService<VoiceService>, IMatchmakingCallbacks
    {
        [SerializeField] private GameObject _gameObjectVoicePure;
        [SerializeField] private VoiceConnection _voiceConnection;
        [SerializeField] private WebRtcAudioDsp _webRtcAudio;

        /// <summary>
        /// Seconds an empty chat room is kept before LeaveEmptyVoiceChatIfNeed leaves it, and also
        /// the wait between repeated leave attempts.
        /// </summary>
        private const float DelayToLeaveEmptyVoiceChat = 4f;
        /// <summary>
        /// The threshold is interpolated between these two bounds by the NoiseReduction setting;
        /// see GetVoiceDetectionThreshold.
        /// </summary>
        private const float VoiceDetectionThresholdMin = 0.01f;
        private const float VoiceDetectionThresholdMax = 0.1f;

        /// <summary>
        /// Each event starts with a no-op handler, so invoking it never meets a null delegate.
        /// </summary>
        public static event Action<string> OnRoomJoined = _ => {};
        public static event Action OnRoomLeave = () => {};
        public static event Action OnRoomUsersChanged = () => {};
        public static event Action OnVoiceZoneState = () => {};

        /// <summary>
        /// Flags that Init copies into the WebRTC DSP; they are also read when building the mic
        /// list and choosing voice detection.
        /// </summary>
        public class PlatformSpecificValues
        {
            public bool UsePhotonMicAsDefault { get; set; }
            public bool UsePhotonMics { get; set; }
            public bool UseWebRtc { get; set; }
            public bool UseAec { get; set; }
            public bool UseAecMobile { get; set; }
            public bool UseAecMobileComfortNoise { get; set; }
            public bool UseHighPass { get; set; }
            public bool UseNoiseSuppression { get; set; }
            public bool UseAgc { get; set; }
            public bool UseVad { get; set; }
        }

        /// <summary>
        /// Every flag is false until Init replaces this instance.
        /// </summary>
        private static PlatformSpecificValues PlatformValues { get; set; } = new PlatformSpecificValues();

        /// <summary>
        /// Kept in index order with MicItems, so a name's index is also the item index that
        /// CurrentMic uses.
        /// </summary>
        public static List<string> MicNames { get; } = new List<string>();
        private static List<MicItem> MicItems { get; } = new List<MicItem>();
        private static Recorder _recorder;
        private static int _lastAreaIndex;
        /// <summary>
        /// Cached because groups can be set before a room is joined; OnJoinedRoom applies the
        /// cached values again.
        /// </summary>
        private static byte _lastSendGroup;
        private static byte[] _lastInterestGroups;
        /// <summary>
        /// The room that RestoreLastState rejoins after reaching the master server; LeaveRoom
        /// empties it so that a deliberate leave is not undone.
        /// </summary>
        private static string _lastRoomName;
        /// <summary>
        /// The chat room LeaveVoiceZone returns to; an empty value means there is no room to go
        /// back to.
        /// </summary>
        private static string _lastVoiceChatRoomName;
        private static List<int> _lastNearbyAreas = new List<int>();
        /// <summary>
        /// Deadline for leaving an empty chat room; float.MaxValue while other users are present or
        /// a join is in progress.
        /// </summary>
        private static float _timeToLeaveEmptyRoom;
        private static bool _wasMicrophoneSelected;
        /// <summary>
        /// Pending join callbacks; OnJoinedRoom fires their success, a join failure fires their
        /// fail, and a disconnect drops them without firing.
        /// </summary>
        private static readonly List<SuccessFailActions> OnJoinRoomActions = new List<SuccessFailActions>();
        /// <summary>
        /// Actions run on the next transition to ConnectedToMasterServer, which happens after
        /// connecting and after leaving a room.
        /// </summary>
        private static readonly List<Action> OnConnectedToMaster = new List<Action>();
        private static VoiceZoneData _currentVoiceZone;
        /// <summary>
        /// Decides whether reaching the master server continues pending work or disconnects.
        /// </summary>
        private static bool _needConnection;
        /// <summary>
        /// Numeric user ids of linked remote speakers, with no duplicates.
        /// </summary>
        private static readonly List<int> CurrentOtherUsersIds = new List<int>();
        
        /// <summary>
        /// Must run before any other member, since _recorder and PlatformValues are set here. It
        /// starts the recorder in Unity mic mode and subscribes to client and model events.
        /// WantTransmit takes its first value from the recorder's serialized TransmitEnabled.
        /// </summary>
        public static void Init(PlatformSpecificValues values)
        {
            PlatformValues = values;
            
            _recorder = Instance._gameObjectVoicePure.GetComponent<Recorder>();
            _recorder.MicrophoneType = Recorder.MicType.Unity;
            Instance._webRtcAudio.AEC = values.UseAec;
            Instance._webRtcAudio.AECMobile = values.UseAecMobile;
            Instance._webRtcAudio.AECMobileComfortNoise = values.UseAecMobileComfortNoise;
            Instance._webRtcAudio.HighPass = values.UseHighPass;
            Instance._webRtcAudio.NoiseSuppression = values.UseNoiseSuppression;
            Instance._webRtcAudio.AGC = values.UseAgc;
            Instance._webRtcAudio.VAD = values.UseVad;
            Instance._webRtcAudio.enabled = values.UseWebRtc;
            
            Instance._voiceConnection.enabled = true;
            Instance._voiceConnection.Client.AddCallbackTarget(Instance);
            Instance._voiceConnection.Client.StateChanged += StateChangedHandler;
            Instance._voiceConnection.SpeakerLinked += SpeakerLinkedHandler;
            // Moves both objects to the scene root.
            Instance.transform.SetParent(null);
            _recorder.transform.SetParent(null);
            _recorder.gameObject.SetActive(true);
            WantTransmit = _recorder.TransmitEnabled;

            UsersModel.DataEvents.AddHandler<PlayerRoleData>(PlayerRoleHandler);
            SharedModel.DataEvents.AddHandler<SanctionsData>(SanctionsHandler);
            LocalModel.DataEvents.AddHandler<GameSettingsData>(GameSettingsHandler);
            
            // Applies the current noise setting and sanction state to the recorder immediately.
            UpdateVoiceDetection();
            UpdateRecorderTransmit();
        }
        
        /// <summary>
        /// Index into MicItems and MicNames; it falls back to 0 even when the list is empty, so
        /// reads must check bounds.
        /// </summary>
        public static int CurrentMic { get; private set; }

        /// <summary>
        /// Order matters: names come from the items, and the current index is looked up among the
        /// names. The microphone is not applied here; that happens on the first join or on a
        /// settings change.
        /// </summary>
        public static void RefreshMicList()
        {
            RefreshMicItems();
            RefreshMicNames();
            RefreshCurrentMic();
        }

        private static void SelectCurrentMicIfCan()
        {
            // Example: with no devices, CurrentMic is 0 and the count is 0, so no selection is
            // made.
            if (CurrentMic >= 0 && CurrentMic < MicItems.Count)
            {
                SelectCurrentMic();
            }
        }

        /// <summary>
        /// The Photon branch sets a device id and leaves the WebRTC DSP as it is. The Unity branch
        /// sets a device name and turns the DSP back on or off according to the platform flag.
        /// </summary>
        private static void SelectCurrentMic()
        {
            MicItem item = MicItems[CurrentMic];
            if (item.MicType == Recorder.MicType.Photon)
            {
                _recorder.MicrophoneType = Recorder.MicType.Photon;
                _recorder.PhotonMicrophoneDeviceId = item.Id;
            }
            else
            {
                _recorder.MicrophoneType = Recorder.MicType.Unity;
                _recorder.UnityMicrophoneDevice = item.Name;
                Instance._webRtcAudio.enabled = PlatformValues.UseWebRtc;
            }
            _wasMicrophoneSelected = true;
            // System device changes are not followed in the macOS player.
            _recorder.ReactOnSystemChanges = Application.platform != RuntimePlatform.OSXPlayer;
            _recorder.ReliableMode = true;

            // The recording is restarted only when the recorder reports that its new settings need
            // a restart.
            if (_recorder.RequiresRestart)
            {
                _recorder.RestartRecording();
            }
        }

        /// <summary>
        /// Photon items come first, so they take the lowest indices, followed by Unity devices.
        /// </summary>
        private static void RefreshMicItems()
        {
            MicItems.Clear();
            if (PlatformValues.UsePhotonMics)
            {
                AddPhotonMicItems();
            }
            AddUnityMicItems();
        }

        private static void RefreshMicNames()
        {
            MicNames.Clear();
            MicNames.AddRange(MicItems.Select(i => i.Name));
        }
        
        /// <summary>
        /// Tries the saved LastMicName first, then the first Photon item if Photon is the default,
        /// then index 0. Example: the saved name is missing, the flag is set and only Unity items
        /// exist; FindIndex returns -1, so the index becomes 0.
        /// </summary>
        private static void RefreshCurrentMic()
        {
            CurrentMic = MicNames.IndexOf(GameSettings.LastMicName);
            if (CurrentMic < 0 && PlatformValues.UsePhotonMicAsDefault)
            {
                CurrentMic = MicItems.FindIndex(i => i.MicType == Recorder.MicType.Photon);
            }
            CurrentMic = CurrentMic < 0 ? 0 : CurrentMic;
        }
        
        private static void AddPhotonMicItems()
        {
            // When enumeration is unsupported, a single default Photon item is added instead.
            if (Recorder.PhotonMicrophoneEnumerator.IsSupported)
            {
                Recorder.PhotonMicrophoneEnumerator.Refresh();
                for (var i = 0; i < Recorder.PhotonMicrophoneEnumerator.Count; i++)
                {
                    var name = Recorder.PhotonMicrophoneEnumerator.NameAtIndex(i);
                    var id = Recorder.PhotonMicrophoneEnumerator.IDAtIndex(i);
                    if (Recorder.PhotonMicrophoneEnumerator.IDIsValid(id))
                    {
                        // Entries with invalid ids are skipped; a device named "Mic" is listed as
                        // "Mic Photon".
                        MicItems.Add(new MicItem { Id = id, Name = name + " " + MicItem.PhotonSuffix });
                    }
                }
            }
            else
            {
                MicItems.Add(new MicItem());
            }
        }

        private static void AddUnityMicItems()
        {
            MicItems.AddRange(Array.ConvertAll(Microphone.devices,
                d => new MicItem() { MicType = Recorder.MicType.Unity, Name = d}));
        }

        /// <summary>
        /// Compares by reference, because VoiceZoneData does not override equality. The zone state
        /// event fires at once, while the join waits until no addressables are loading.
        /// </summary>
        public static void JoinVoiceZoneIfNeed(VoiceZoneData data)
        {
            if (_currentVoiceZone != data)
            {
                _currentVoiceZone = data;
                DispatchVoiceZoneState();
                // The deferred call reads _currentVoiceZone again, so a later join or leave before
                // it runs takes effect instead.
                AddressablesLoaderModel.CallWhenNoLoading(JoinVoiceZoneIfCan);
            }
        }
        
        /// <summary>
        /// Only clears the zone when the same instance is passed in; leaving a zone that was
        /// already replaced does nothing.
        /// </summary>
        public static void LeaveVoiceZoneIfNeed(VoiceZoneData data)
        {
            if (_currentVoiceZone == data)
            {
                _currentVoiceZone = null;
                DispatchVoiceZoneState();
                AddressablesLoaderModel.CallWhenNoLoading(LeaveVoiceZone);
            }
        }

        /// <summary>
        /// Groups are cached before joining and applied in OnJoinedRoom. Example: zone id 3 joins
        /// room "3".
        /// </summary>
        private static void JoinVoiceZoneIfCan()
        {
            if (_currentVoiceZone != null)
            {
                SetGroupsForVoiceZone(_currentVoiceZone, _lastAreaIndex, _lastNearbyAreas);
                JoinRoomImpl(_currentVoiceZone._id.ToString());
            }
        }

        /// <summary>
        /// Does nothing if a new zone was joined while this call waited. _needConnection is cleared
        /// first; rejoining the chat room sets it again through JoinRoomImpl.
        /// </summary>
        private static void LeaveVoiceZone()
        {
            if (_currentVoiceZone == null)
            {
                _needConnection = false;
                if (string.IsNullOrEmpty(_lastVoiceChatRoomName))
                {
                    LeaveRoomIfNotYet();
                    return;
                }
                JoinVoiceChat(_lastVoiceChatRoomName);
            }
        }

        private void Update()
        {
            LeaveEmptyVoiceChatIfNeed();
        }
        
        /// <summary>
        /// Acts only in a chat room with no zone active. After each attempt the deadline moves
        /// ahead by the delay. Example: the last user leaves at t=10, so the deadline is 14 and the
        /// room is left on the first frame after 14.
        /// </summary>
        private static void LeaveEmptyVoiceChatIfNeed()
        {
            if (IsInVoiceChat && Instance._voiceConnection.ClientState != ClientState.Leaving &&
                Time.time > _timeToLeaveEmptyRoom)
            {
                _timeToLeaveEmptyRoom = Time.time + DelayToLeaveEmptyVoiceChat;
                LeaveVoiceChat();
            }
        }
        
        public static bool NeedToConnect => _needConnection && !Instance._voiceConnection.Client.IsConnected;
        
        public static string CurrentRoomName => Instance._voiceConnection.Client.CurrentRoom?.Name;

        /// <summary>
        /// Zone rooms are never counted as voice chat, so the empty-room timer does not close them.
        /// </summary>
        public static bool IsInVoiceChat => IsInRoom && IsNotInVoiceZone;

        public static bool IsNotInVoiceChat => !IsInVoiceChat;

        /// <summary>
        /// False when no instance exists.
        /// </summary>
        public static bool IsInRoom => HasInstance && Instance._voiceConnection.Client.InRoom;

        private static bool IsConnectedAndReady => Instance._voiceConnection.Client.IsConnectedAndReady;

        public static bool IsInVoiceZone => _currentVoiceZone != null;
        
        private static bool IsNotInVoiceZone => _currentVoiceZone == null;

        /// <summary>
        /// Fails at once unless connected and ready. Recording starts before the join, and the
        /// deadline is parked at float.MaxValue so the empty-room check cannot fire during the
        /// join. PublishUserId makes remote actors carry the user ids that the speaker handlers
        /// parse.
        /// </summary>
        private static void JoinRoom(string roomName, Action onSuccess = null, Action onFail = null)
        {
            if (IsConnectedAndReady)
            {
                SelectMicrophoneIfNotYet();
                StartRecording();
                _timeToLeaveEmptyRoom = float.MaxValue;
                OnJoinRoomActions.Add(new SuccessFailActions(onSuccess, onFail));
                EnterRoomParams enterRoomParams = new EnterRoomParams()
                {
                    RoomName = roomName,
                    RoomOptions = new RoomOptions(){ PublishUserId = true},
                };
                Instance._voiceConnection.Client.OpJoinOrCreateRoom(enterRoomParams).HandleResult(
                    OnJoinRoomActions, OnJoinRoomActions[OnJoinRoomActions.Count - 1],
                    onFail);
            }
            else
            {
                onFail?.Invoke();
            }
        }

        /// <summary>
        /// Sets _needConnection first. If already in the named room (compared case-sensitively),
        /// only onSuccess runs and the room is not rejoined. A different room is left first and the
        /// join runs on reaching the master server. When not connected, the join is queued and a
        /// connection is started.
        /// </summary>
        private static void JoinRoomImpl(string roomName, Action onSuccess = null, Action onFail = null)
        {
            _needConnection = true;
            if (IsInRoom)
            {
                if (CurrentRoomName.Equals(roomName))
                {
                    onSuccess?.Invoke();
                }
                else
                {
                    LeaveRoom(() => JoinRoom(roomName, onSuccess, onFail), onFail);
                }
            }
            else if (IsConnectedAndReady)
            {
                JoinRoom(roomName, onSuccess, onFail);
            }
            else
            {
                OnConnectedToMaster.Add(() => JoinRoom(roomName, onSuccess, onFail));
                Connect();
            }
        }

        /// <summary>
        /// onSuccess is queued on the master-server list because a client that leaves a room
        /// returns to the master server. _lastRoomName is emptied so that RestoreLastState does not
        /// rejoin the room.
        /// </summary>
        private static void LeaveRoom(Action onSuccess = null, Action onFail = null)
        {
            StopRecording();
            _lastRoomName = string.Empty;
            OnConnectedToMaster.Add(onSuccess);
            Instance._voiceConnection.Client.OpLeaveRoom(false).HandleResult(
                OnConnectedToMaster, onSuccess,
                onFail);
        }
        
        /// <summary>
        /// Clears _lastRoomName in both branches, so no later restore brings the old room back.
        /// </summary>
        private static void LeaveRoomIfNotYet()
        {
            if (IsInRoom)
            {
                LeaveRoom();
            }
            else
            {
                _lastRoomName = string.Empty;
            }
        }

        /// <summary>
        /// The user id is the current user id as a string, which the speaker handlers parse back to
        /// an int.
        /// </summary>
        public static void Connect()
        {
            Instance._voiceConnection.Settings = PhotonNetwork.PhotonServerSettings.AppSettings;
            Instance._voiceConnection.Client.UserId = UsersModel.CurrentUserIdAsString;
            Instance._voiceConnection.ConnectUsingSettings();
        }

        /// <summary>
        /// Example: user 42 gets "42_" followed by the current UTC tick count.
        /// </summary>
        public static string GenerateVoiceChatName()
        {
            return string.Join("_", UsersModel.CurrentUserId, DateTime.UtcNow.Ticks);
        }
        
        /// <summary>
        /// Chat rooms send to group 0 and listen to group 0 only; new byte[1] holds a single 0. The
        /// name is saved as the fallback for when a zone is left.
        /// </summary>
        public static void JoinVoiceChat(string roomName, Action onSuccess = null, Action onFail = null)
        {
            _lastVoiceChatRoomName = roomName;
            SetSendingGroup(0);
            SetInterestGroups(new byte[1]);
            JoinRoomImpl(roomName, onSuccess, onFail);
        }
        
        /// <summary>
        /// Read-only view of the live list, so its contents change as speakers link and unlink.
        /// </summary>
        public static IEnumerable<int> GetCurrentRoomOtherUsers()
        {
            return CurrentOtherUsersIds.AsReadOnly();
        }
        
        /// <summary>
        /// Clears _needConnection before leaving, so reaching the master server afterwards
        /// disconnects the client.
        /// </summary>
        public static void LeaveVoiceChat()
        {
            _needConnection = false;
            _lastVoiceChatRoomName = string.Empty;
            LeaveRoom();
        }
        
        /// <summary>
        /// The room name is captured before leaving, because CurrentRoom is gone once the leave
        /// completes.
        /// </summary>
        public static void RejoinRoom()
        {
            if (IsInRoom)
            {
                string roomName = Instance._voiceConnection.Client.CurrentRoom.Name;
                LeaveRoom(() => { JoinRoom(roomName); });
            }
        }
        
        /// <summary>
        /// What the user asked for; the recorder transmits only if the user is also not under
        /// sanctions.
        /// </summary>
        public static bool WantTransmit { get; private set; }

        public static bool IsSufficientRecorderLevel => _recorder.LevelMeter.CurrentPeakAmp >= _recorder.VoiceDetectionThreshold;
        
        /// <summary>
        /// Send group 255 is set for zone modes that are neither global nor nearby-based.
        /// </summary>
        public static bool IsNotSilentSendGroup => _lastSendGroup != 255;
        
        public static void ChangeTransmitState(bool wantTransmit)
        {
            WantTransmit = wantTransmit;
            UpdateRecorderTransmit();
        }
        
        public static void Disconnect()
        {
            if (HasInstance)
            {
                Instance._voiceConnection.Client?.Disconnect();
            }
        }
        
        /// <summary>
        /// Areas are cached even outside a zone so that a later zone join uses the latest values;
        /// the caller's list is kept by reference.
        /// </summary>
        public static void HandleAreaChanged(int areaIndex, List<int> nearbyAreas)
        {
            _lastAreaIndex = areaIndex;
            _lastNearbyAreas = nearbyAreas;
            if (IsInRoom && IsInVoiceZone)
            {
                SetGroupsForVoiceZone(_currentVoiceZone, areaIndex, nearbyAreas);
            }
        }

        private static void SetSendingGroup(byte sendGroup)
        {
            _lastSendGroup = sendGroup;
            // The recorder's InterestGroup is the group its audio is sent to.
            _recorder.InterestGroup = sendGroup;
        }

        /// <summary>
        /// The groups are cached and sent only while in a room. Passing an empty remove array tells
        /// Photon to drop all current interest groups before adding the new ones.
        /// </summary>
        private static void SetInterestGroups(params byte[] groups)
        {
            _lastInterestGroups = groups;
            if (IsInRoom)
            {
                Instance._voiceConnection.Client.OpChangeGroups(Array.Empty<byte>(), groups);
            }
        }

        /// <summary>
        /// Interest groups always include 0; nearby areas are added only in SpeakersAndNearby mode.
        /// Example: area 5 with nearby [4, 6] gives send group 5 and interest [0, 4, 6].
        /// </summary>
        private static void SetGroupsForVoiceZone(VoiceZoneData zone, int areaIndex, List<int> nearbyAreas)
        {
            bool areNearbyAreasMode = zone._mode == VoiceZoneMode.SpeakersAndNearby;
            byte sendGroup = (byte)areaIndex;
            var interestGroups = new List<byte>() { 0 };
            if (areNearbyAreasMode)
            {
                interestGroups.AddRange(nearbyAreas.ConvertAll(a => (byte) a));
            }
            SetGroupsForVoiceZone(zone, sendGroup, interestGroups.ToArray());
        }
        
        /// <summary>
        /// The send group is 0 when the user has a global voice role or the mode is All, the area
        /// group in SpeakersAndNearby mode, and 255 otherwise.
        /// </summary>
        private static void SetGroupsForVoiceZone(VoiceZoneData zone, byte sendGroup, byte[] interestGroups)
        {
            VoiceZoneMode mode = zone._mode;
            bool isGlobalMode = UsersModel.HasCurrentGlobalVoiceRole || mode == VoiceZoneMode.All;
            bool areNearbyAreasMode = mode == VoiceZoneMode.SpeakersAndNearby;
            SetSendingGroup(isGlobalMode ? (byte)0 : areNearbyAreasMode ? sendGroup : (byte)255);
            SetInterestGroups(interestGroups);
        }
        
        #region Events

        void IMatchmakingCallbacks.OnFriendListUpdate(List<FriendInfo> friendList)
        {
        }

        void IMatchmakingCallbacks.OnCreatedRoom()
        {
        }

        void IMatchmakingCallbacks.OnCreateRoomFailed(short returnCode, string message)
        {
        }

        /// <summary>
        /// The cached groups are applied now because OpChangeGroups is skipped outside a room.
        /// HandleUsersChanged starts the empty-room timer when no speakers are linked yet.
        /// </summary>
        void IMatchmakingCallbacks.OnJoinedRoom()
        {
            _lastRoomName = _voiceConnection.Client.CurrentRoom.Name;
            OnJoinRoomActions.DispatchSuccessAndClear();
            SetSendingGroup(_lastSendGroup);
            SetInterestGroups(_lastInterestGroups);
            DispatchRoomJoined(_lastRoomName);
            HandleUsersChanged();
        }

        void IMatchmakingCallbacks.OnJoinRoomFailed(short returnCode, string message)
        {
            OnJoinRoomActions.DispatchFailAndClear();
        }

        void IMatchmakingCallbacks.OnJoinRandomFailed(short returnCode, string message)
        {
            OnJoinRoomActions.DispatchFailAndClear();
        }

        /// <summary>
        /// The timer is reset here too, but IsInVoiceChat is false once the room is left, so no
        /// leave is triggered.
        /// </summary>
        void IMatchmakingCallbacks.OnLeftRoom()
        {
            CurrentOtherUsersIds.Clear();
            DispatchRoomLeave();
            HandleUsersChanged();
        }

        /// <summary>
        /// Any other user present parks the deadline; an empty room schedules a leave after the
        /// delay.
        /// </summary>
        private static void HandleUsersChanged()
        {
            _timeToLeaveEmptyRoom = CurrentOtherUsersIds.Count > 0
                ? float.MaxValue
                : Time.time + DelayToLeaveEmptyVoiceChat;
            DispatchRoomUsersChanged();
        }
        
        private static void DispatchRoomJoined(string voiceRoomName)
        {
            TryCatchUtil.TryInvoke(OnRoomJoined, voiceRoomName);
        }

        private static void DispatchRoomLeave()
        {
            TryCatchUtil.TryInvoke(OnRoomLeave);
        }

        private static void DispatchRoomUsersChanged()
        {
            TryCatchUtil.TryInvoke(OnRoomUsersChanged);
        }
        
        private static void DispatchVoiceZoneState()
        {
            TryCatchUtil.TryInvoke(OnVoiceZoneState);
        }

        /// <summary>
        /// On Disconnected, pending callbacks are dropped without firing. On reaching the master
        /// server, queued actions run before RestoreLastState. After a room switch, LeaveRoom has
        /// already emptied _lastRoomName, so only the queued join runs. After an unplanned drop and
        /// reconnect, the last room is rejoined.
        /// </summary>
        private static void StateChangedHandler(ClientState previousState, ClientState state)
        {
            if (state == ClientState.Disconnected)
            {
                OnJoinRoomActions.Clear();
                OnConnectedToMaster.Clear();
            }
            else if (state == ClientState.ConnectedToMasterServer)
            {
                if (_needConnection)
                {
                    OnConnectedToMaster.DispatchAndClear();
                    RestoreLastState();
                }
                else
                {
                    // Reached, for example, after LeaveVoiceChat: the client returns to the master
                    // server with no connection needed.
                    Disconnect();
                }
            }
        }

        /// <summary>
        /// Every linked speaker gets the remove handler. Actors whose user id is not numeric are
        /// not counted, and duplicates are ignored.
        /// </summary>
        private static void SpeakerLinkedHandler(Speaker speaker)
        {
            speaker.OnRemoteVoiceRemoveAction += RemoteVoiceRemoveHandler;
            if (int.TryParse(speaker.Actor.UserId, out int uid))
            {
                if (!CurrentOtherUsersIds.Contains(uid))
                {
                    CurrentOtherUsersIds.Add(uid);
                    HandleUsersChanged();
                }
            }
        }

        private static void RemoteVoiceRemoveHandler(Speaker speaker)
        {
            if (int.TryParse(speaker.Actor.UserId, out int uid))
            {
                if (CurrentOtherUsersIds.Contains(uid))
                {
                    CurrentOtherUsersIds.Remove(uid);
                    HandleUsersChanged();
                }
            }
        }
        
        private static void PlayerRoleHandler(PlayerRoleData data)
        {
            // Reacts only to the local user's role, and only while inside a zone room.
            if (data.UserId == UsersModel.CurrentUserId && IsInRoom && IsInVoiceZone)
            {
                // Recomputes the send group after a role change, reusing the interest groups
                // already set.
                SetGroupsForVoiceZone(_currentVoiceZone, (byte)_lastAreaIndex, _lastInterestGroups);
            }
        }
        
        private static void SanctionsHandler(SanctionsData _)
        {
            UpdateRecorderTransmit();
        }

        /// <summary>
        /// The microphone is reselected only when the resolved index changed. Voice detection is
        /// always updated because NoiseReduction may have changed.
        /// </summary>
        private static void GameSettingsHandler(GameSettingsData _)
        {
            int lastMic = CurrentMic;
            RefreshCurrentMic();
            if (CurrentMic != lastMic)
            {
                SelectCurrentMicIfCan();
            }
            UpdateVoiceDetection();
        }
        
        #endregion

        #region Helper

        private static void RestoreLastState()
        {
            // _lastRoomName is empty after any deliberate leave, so only a room lost to a
            // disconnect is rejoined.
            if (!string.IsNullOrEmpty(_lastRoomName) && IsConnectedAndReady)
            {
                JoinRoom(_lastRoomName);
            }
        }
        
        /// <summary>
        /// Only the first join applies the microphone; later changes come through
        /// GameSettingsHandler.
        /// </summary>
        private static void SelectMicrophoneIfNotYet()
        {
            if (!_wasMicrophoneSelected)
            {
                SelectCurrentMicIfCan();
                UpdateVoiceDetection();
            }
        }

        private static void StartRecording()
        {
            _recorder.StartRecording();
        }

        private static void StopRecording()
        {
            _recorder.StopRecording();
        }

        private static GameSettingsData GameSettings => LocalModel.GetOrInit<GameSettingsData>();

        private static void UpdateVoiceDetection()
        {
            _recorder.VoiceDetectionThreshold = GetVoiceDetectionThreshold();
            // Recorder voice detection is turned off only for a Unity mic with both WebRTC and its
            // VAD enabled.
            _recorder.VoiceDetection = _recorder.MicrophoneType == Recorder.MicType.Photon || 
                                       !PlatformValues.UseWebRtc || !PlatformValues.UseVad;
        }
        
        private static float GetVoiceDetectionThreshold()
        {
            // Example: NoiseReduction 0.5 gives 0.01 + 0.5 × 0.09 = 0.055.
            return Mathf.Lerp(VoiceDetectionThresholdMin, VoiceDetectionThresholdMax, GameSettings.NoiseReduction);
        }

        private static void UpdateRecorderTransmit()
        {
            _recorder.TransmitEnabled = WantTransmit && SharedModel.IsNotUnderSanctions(UsersModel.CurrentUserId);
        }
        
        #endregion
    }
}
