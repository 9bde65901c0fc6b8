/*
 * Ties the client's chat, network, voice and server services into one session and keeps them in
 * step with navigation. Init subscribes handlers to navigation, network, chat and voice events.
 * Connect queues the first shared-data requests and starts coroutines on the singleton instance
 * that reconnect services, ping the user's state, fetch server time, repeat periodic requests and
 * probe for duplicate logins. Send methods give outgoing data a version one above the stored copy,
 * broadcast it over chat, and persist server data through ServerService. Voice chat handshakes
 * travel as hidden private chat messages, and VoiceChatEventHandler turns the replies into the
 * static events.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SelviVio.Core.Constants;
using SelviVio.Core.Model.Activities;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Modules.Navigation;
using SelviVio.Core.Services.Chat;
using SelviVio.Core.Services.Network;
using SelviVio.Core.Services.Server;
using SelviVio.Core.Services.Server.Model.Enumerations;
using SelviVio.Core.Services.Voice;
using SelviVio.Core.Systems.Communication.Model.Data;
using SelviVio.Core.Systems.Communication.Model.Enumerations;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Activity;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Shared;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Libs.SerializationLib.Model.Enumerations;
using Photon.Pun;
using UnityEngine;
using PrinoNo.AssFramework.Core.Systems;
using PrinoNo.CoreLib.Patterns.Singleton;
using PrinoNo.CoreLib.Utils.UnityBased;
using Random = UnityEngine.Random;

namespace SelviVio.Core.Systems.Communication
{
    public class CommunicationSystem : BaseMonoSystem<CommunicationSystem>
    {
        /// <summary>
        /// Every event starts with an empty lambda, so the class can invoke it directly without a
        /// null check. The argument is the other user's id. Events from here to 42 concern requests
        /// this client sent and the replies to them.
        /// </summary>
        public static event Action<int> OnVoiceProposeSent = otherUserId => { };
        public static event Action<int> OnVoiceProposeAccepted = otherUserId => { };
        public static event Action<int> OnVoiceProposeRejected = otherUserId => { };
        public static event Action<int> OnInviteToVoiceSent = otherUserId => { };
        public static event Action<int> OnInviteToVoiceAccepted = otherUserId => { };
        public static event Action<int> OnInviteToVoiceRejected = otherUserId => { };
        public static event Action<int> OnRequestInviteToVoiceSent = otherUserId => { };
        public static event Action<int> OnRequestInviteVoiceAccepted = otherUserId => { };
        public static event Action<int> OnRequestInviteVoiceRejected = otherUserId => { };
        /// <summary>
        /// These three fire when another user sends this client a propose, an invite or an invite
        /// request.
        /// </summary>
        public static event Action<int> OnVoiceProposed = otherUserId => { };
        public static event Action<int> OnInviteToVoice = otherUserId => { };
        public static event Action<int> OnInviteToVoiceRequested = otherUserId => { };
        
        /// <summary>
        /// Filled by RequestSharedPermanently and scanned on every tick of
        /// RequestPermanentlyCoroutine. Entries are only appended; nothing in this class removes
        /// them.
        /// </summary>
        private static readonly List<RequestPermanentlyData> PermanentlyRequests = new List<RequestPermanentlyData>();
        
        /// <summary>
        /// Seconds. A duplicate-user probe whose server-time delta is this large or larger is
        /// ignored.
        /// </summary>
        private const float MaxDuplicateUsersDelay = 10f;
        /// <summary>
        /// Seconds between server-time requests until one is received.
        /// </summary>
        private const float RequestServerTimeInterval = 2.5f;
        
        /// <summary>
        /// Handle of the pending SwitchRoomCoroutine, or null when none is pending. A new room
        /// change uses it to cancel a switch that has not run yet.
        /// </summary>
        private static Coroutine _coroutineSwitchRoom;
        /// <summary>
        /// Once set it is never cleared here, so the duplicate reply and event happen at most once.
        /// </summary>
        private static bool _wereDuplicateUsersDetected;
        
        public static event Action OnConnectingStateChanged = () => { };
        public static event Action OnDuplicateUsersDetected = () => { };
        /// <summary>
        /// True while at least one service still needed connecting on the last keep-connection
        /// tick. It changes only through ChangeConnectingStateIfNeed.
        /// </summary>
        public static bool IsConnecting { get; private set; }
        /// <summary>
        /// Loop condition for the coroutines. Clearing it does not stop them at once; each loop
        /// exits when it next checks the flag, after its current wait.
        /// </summary>
        private static bool AreRoutinesStarted { get; set; }
        /// <summary>
        /// Read live on every use, so the periodic EventSettings refresh changes the intervals from
        /// the next iteration onward.
        /// </summary>
        private static EventSettingsData EventSettings => SharedModel.EventSettings;
        
        /// <summary>
        /// The first three calls retry until they get data. The next three register the same ids
        /// for periodic refresh. The app version is set before StartRoutines because the
        /// keep-connection coroutine runs its first iteration, and possibly a connect call, inside
        /// StartCoroutine.
        /// </summary>
        public static void Connect()
        {
            RequestSharedUntilSuccess<UniversalServerSharedData>(DataIds.Universal);
            RequestSharedUntilSuccess<EventSettingsData>(DataIds.EventSettings);
            RequestSharedUntilSuccess<SanctionsData>(DataIds.Sanctions);
            
            RequestSharedPermanently<UniversalServerSharedData>(DataIds.Universal, RequestPermanentlyKind.Every19ThInterval);
            RequestSharedPermanently<EventSettingsData>(DataIds.EventSettings, RequestPermanentlyKind.Every19ThInterval);
            RequestSharedPermanently<SanctionsData>(DataIds.Sanctions, RequestPermanentlyKind.Every19ThInterval);
            
            UpdatePhotonAppVersion();
            StartRoutines();
        }

        /// <summary>
        /// Voice and chat disconnect first, and instantiated network objects are cleaned before the
        /// network disconnects. If IsConnecting was true, the final call also fires
        /// OnConnectingStateChanged and runs HandleRoomChanged.
        /// </summary>
        public static void DisconnectAll()
        {
            VoiceService.Disconnect();
            ChatService.Disconnect();
            NetworkService.CleanAllInstantiated();
            NetworkService.Disconnect();
            StopRoutines();
            ChangeConnectingStateIfNeed(false);
        }

        public static void SendExitGame()
        {
            // Broadcasts the shared ExitGameData instance as a hidden public chat message.
            ChatService.SendHiddenPublic(ExitGameData.Instance);
        }

        private static void UpdatePhotonAppVersion()
        {
            // For example, an AppVersion of "1.2" and event id 7 give "1.2_7". Photon only matches
            // clients with the same app version, so clients of different events stay apart.
            string photonAppVersion = Values.AppVersion + '_' + SharedModel.EventId;
            PhotonNetwork.PhotonServerSettings.AppSettings.AppVersion = photonAppVersion;
        }

        private static void StartRoutines()
        {
            // Set before the coroutines start, because each loop checks this flag in its condition
            // and would exit at once if it were false.
            AreRoutinesStarted = true;
            LatentMonoSingleton<CommunicationSystem>.Instance.StartCoroutine(KeepConnectionCoroutine());
            LatentMonoSingleton<CommunicationSystem>.Instance.StartCoroutine(UserPingCoroutine());
            LatentMonoSingleton<CommunicationSystem>.Instance.StartCoroutine(RequestServerTimeCoroutine());
            LatentMonoSingleton<CommunicationSystem>.Instance.StartCoroutine(RequestPermanentlyCoroutine());
            LatentMonoSingleton<CommunicationSystem>.Instance.StartCoroutine(DuplicateUsersCoroutine());
        }

        private static void StopRoutines()
        {
            // Only the switch-room coroutine is stopped outright. The loops end on their own once
            // they see the cleared flag.
            AreRoutinesStarted = false;
            StopSwitchRoomIfNeed();
        }

        /// <summary>
        /// Connects at most one service per tick, in priority order network, chat, voice. Chat is
        /// tried only on a tick where the network no longer needs connecting. needToConnect is read
        /// before the connect call, so the state reported reflects the start of the tick.
        /// </summary>
        private static IEnumerator KeepConnectionCoroutine()
        {
            while (AreRoutinesStarted)
            {
                bool needToConnect = NetworkService.NeedToConnect || ChatService.NeedToConnect || VoiceService.NeedToConnect;
                
                if (NetworkService.NeedToConnect)
                    NetworkService.Connect();
                else if (ChatService.NeedToConnect)
                    ChatService.Connect();
                else if (VoiceService.NeedToConnect)
                    VoiceService.Connect();
                
                ChangeConnectingStateIfNeed(needToConnect);
                yield return CoroutinesUtil.GetWaitForSeconds(EventSettings.KeepConnectionInterval);
            }
        }

        private static IEnumerator UserPingCoroutine()
        {
            while (AreRoutinesStarted)
            {
                // A snapshot of the current user's state. The first ping goes out immediately,
                // before any wait, and then one follows every UserPingDataInterval seconds.
                var userPingData = new UserPingData
                {
                    UniversalSession = UsersModel.CurrentUniversalSession,
                    Badge = UsersModel.CurrentBadge,
                    PlayerRole = UsersModel.CurrentPlayerRole,
                    Avatar = UsersModel.CurrentAvatar,
                    Sit = UsersModel.CurrentSitData,
                    RoomArea = UsersModel.CurrentRoomArea,
                    VoiceChat = UsersModel.CurrentVoiceChatData
                };
                ChatService.SendHiddenPublic(userPingData);
                yield return CoroutinesUtil.GetWaitForSeconds(EventSettings.UserPingDataInterval);
            }
        }
        
        private static IEnumerator RequestServerTimeCoroutine()
        {
            // The condition is checked before the first request, so nothing is requested if the
            // server time is already known.
            while (!ServerService.WasServerTimeReceived && AreRoutinesStarted)
            {
                ServerService.RequestServerTime();
                yield return CoroutinesUtil.GetWaitForSeconds(RequestServerTimeInterval);
            }
        }
        
        private static IEnumerator RequestPermanentlyCoroutine()
        {
            // i counts ticks from 1. A request fires on ticks that are multiples of its Kind
            // value: a value of 3 fires on ticks 3, 6, 9 and so on. The bound keeps i++ from
            // wrapping to a negative number.
            for (int i = 1; i < int.MaxValue && AreRoutinesStarted; i++)
            {
                // The wait comes before the first batch, so nothing is re-requested until one full
                // interval has passed.
                yield return CoroutinesUtil.GetWaitForSeconds(EventSettings.RequestServerDataInterval);
                
                foreach (RequestPermanentlyData request in PermanentlyRequests)
                {
                    if (i % (int)request.Kind == 0)
                        request.RequestAction.Invoke();
                }
            }
        }

        private static IEnumerator DuplicateUsersCoroutine()
        {
            // The probe runs only for private events.
            if (!SharedModel.StartEventData._isPrivateEvent)
                yield break;
            
            // Waits until chat can send, then one more frame, and then sends a single probe.
            // Replies are handled by DuplicateUsersHandler.
            yield return new WaitUntil(() => ChatService.CanChat);
            yield return null;
            SendDuplicateUsers();
        }

        public static void Init()
        {
            // Handlers are added, not replaced, so each call registers another copy of every one.
            InitNavigationHandlers();
            InitNetworkHandlers();
            InitChatHandlers();
            InitVoiceHandlers();
        }

        private static void InitNavigationHandlers()
        {
            NavigationModule.OnAreaChanged += HandleAreaChanged;
            NavigationModule.OnRoomChanged += HandleRoomChanged;
        }

        private static void InitNetworkHandlers()
        {
            // User data can arrive through both the network and chat, and both routes feed the
            // same UsersModel.Handle.
            NetworkService.DataEvents.AddAbstractHandler<ServerUserData>(UsersModel.Handle);
            NetworkService.DataEvents.AddAbstractHandler<SessionUserData>(UsersModel.Handle);
        }

        private static void InitChatHandlers()
        {
            ChatService.DataEvents.AddAbstractHandler<ServerSharedData>(SharedModel.Handle);
            ChatService.DataEvents.AddAbstractHandler<SessionSharedData>(SharedModel.Handle);
            
            ChatService.DataEvents.AddAbstractHandler<ServerActivityData>(ActivitiesModel.Handle);
            ChatService.DataEvents.AddAbstractHandler<SessionActivityData>(ActivitiesModel.Handle);
            
            ChatService.DataEvents.AddAbstractHandler<ServerUserData>(UsersModel.Handle);
            ChatService.DataEvents.AddAbstractHandler<SessionUserData>(UsersModel.Handle);
            
            // Request and command messages go to handlers in this class instead of to a model.
            ChatService.DataEvents.AddHandler<PlayerRoleCommandData>(PlayerRoleCommandHandler);
            ChatService.DataEvents.AddHandler<SearchRequestData>(SearchRequestHandler);
            ChatService.DataEvents.AddHandler<VoiceChatEventData>(VoiceChatEventHandler);
            ChatService.DataEvents.AddHandler<BadgeRequestData>(BadgeRequestHandler);
            ChatService.DataEvents.AddHandler<LocationRequestData>(LocationRequestHandler);
            ChatService.DataEvents.AddHandler<DuplicateUsersData>(DuplicateUsersHandler);
        }

        private static void InitVoiceHandlers()
        {
            VoiceService.OnRoomJoined += VoiceRoomJoinedHandler;
            VoiceService.OnRoomLeave += VoiceRoomLeaveHandler;
        }

        public static void RequestSharedUntilSuccess<T>(int dataId, float tryingInterval = 5f) where T : ServerSharedData, new()
        {
            // Any failure except ResultIsNull schedules the same request again after
            // tryingInterval seconds on the singleton instance. There is no cap on attempts: with
            // the default of 5, retries run at 5, 10, 15 seconds until the request succeeds or the
            // server reports ResultIsNull. Success is delivered through SharedModel.Handle inside
            // RequestShared.
            RequestShared<T>(dataId, null, fk =>
            {
                if (fk != ServerFailKind.ResultIsNull)
                    CoroutinesUtil.CallAfter(tryingInterval, LatentMonoSingleton<CommunicationSystem>.Instance, () => RequestSharedUntilSuccess<T>(dataId, tryingInterval));
            });
        }
        
        public static void RequestSharedPermanently<T>(int dataId, RequestPermanentlyKind kind) where T : ServerSharedData, new()
        {
            // Nothing is requested now. The closure first runs on the RequestPermanentlyCoroutine
            // tick that matches kind, and failures are not retried.
            var requestData = new RequestPermanentlyData
            {
                Kind = kind,
                RequestAction = () => RequestShared<T>(dataId)
            };
            PermanentlyRequests.Add(requestData);
        }
        
        public static void RequestActivityUntilSuccess<T>(int activityId, int dataId, float tryingInterval = 5f) where T : ServerActivityData, new()
        {
            // Same retry rule as RequestSharedUntilSuccess, keyed by activity id and data id.
            RequestActivity<T>(activityId, dataId, null, fk =>
            {
                if (fk != ServerFailKind.ResultIsNull)
                    CoroutinesUtil.CallAfter(tryingInterval, LatentMonoSingleton<CommunicationSystem>.Instance, () => RequestActivityUntilSuccess<T>(activityId, dataId, tryingInterval));
            });
        }
        
        public static void RequestUserUntilSuccess<T>(int userId, int dataId, float tryingInterval = 3f) where T : ServerUserData, new()
        {
            // Same retry rule, keyed by user id and data id, with a default retry interval of 3
            // seconds.
            RequestUser<T>(userId, dataId, null, fk =>
            {
                if (fk != ServerFailKind.ResultIsNull)
                    CoroutinesUtil.CallAfter(tryingInterval, LatentMonoSingleton<CommunicationSystem>.Instance, () => RequestUserUntilSuccess<T>(userId, dataId, tryingInterval));
            });
        }
        
        /// <summary>
        /// Every request is scoped to the current EventId. Results go to the same model handlers
        /// that chat messages use.
        /// </summary>
        private static void RequestShared<T>(int dataId, Action onAnyFail = null, Action<ServerFailKind> onFail = null) where T : ServerSharedData, new() => 
            ServerService.RequestShared<T>(SharedModel.EventId, dataId, SharedModel.Handle, onAnyFail, onFail);
        
        private static void RequestActivity<T>(int activityId, int dataId, Action onAnyFail = null, Action<ServerFailKind> onFail = null) where T : ServerActivityData, new() => 
            ServerService.RequestActivity<T>(SharedModel.EventId, activityId, dataId, ActivitiesModel.Handle, onAnyFail, onFail);
        
        private static void RequestUser<T>(int userId, int dataId, Action onAnyFail = null, Action<ServerFailKind> onFail = null) where T : ServerUserData, new() => 
            ServerService.RequestUser<T>(SharedModel.EventId, userId, dataId, UsersModel.Handle, onAnyFail, onFail);

        public static void SendServerShared<T>(T data, Action onSuccess = null, Action onAnyFail = null) where T : ServerSharedData, new()
        {
            // Mutates the passed object: a stored version of 4 becomes 5. If nothing is stored
            // yet, the version is one above whatever GetOrInitServer creates. Chat gets the data
            // first for immediate broadcast, and then the server persists it. onSuccess and
            // onAnyFail concern only the server update.
            data.Version = SharedModel.GetOrInitServer<T>(data.DataId).Version + 1;
            ChatService.SendServerShared(data);
            ServerService.UpdateShared(SharedModel.EventId, data, onSuccess, onAnyFail);
        }
        
        public static void SendSessionShared<T>(T data) where T : SessionSharedData, new()
        {
            // Session data is only broadcast over chat and never persisted.
            data.Version = SharedModel.GetOrInitSession<T>(data.DataId).Version + 1;
            ChatService.SendSessionShared(data);
        }
        
        public static void SendServerActivity<T>(T data, Action onSuccess = null, Action onAnyFail = null) where T : ServerActivityData, new()
        {
            // Versioned per activity id and data id; otherwise the same as SendServerShared.
            data.Version = ActivitiesModel.GetOrInitServer<T>(data.ActivityId, data.DataId).Version + 1;
            ChatService.SendServerActivity(data);
            ServerService.UpdateActivity(SharedModel.EventId, data, onSuccess, onAnyFail);
        }
        
        public static void SendSessionActivity<T>(T data) where T : SessionActivityData, new()
        {
            data.Version = ActivitiesModel.GetOrInitSession<T>(data.ActivityId, data.DataId).Version + 1;
            ChatService.SendSessionActivity(data);
        }
        
        public static void SendServerUser<T>(T data, int activityId, Action onSuccess = null, Action onAnyFail = null) where T : ServerUserData, new()
        {
            // Fixes the level to Activity so the volatile copy is scoped to activityId.
            SendServerUser(data, VolatileLevel.Activity, onSuccess, onAnyFail, activityId);
        }
        
        public static void SendServerUser<T>(T data, VolatileLevel level = VolatileLevel.NearbyRooms, Action onSuccess = null, Action onAnyFail = null, int activityId = 0) where T : ServerUserData, new()
        {
            // Overwrites any UserId the caller set, so user data is always sent as the current
            // user's. The stored network copy is updated and the data is broadcast at level before
            // the server persists it. activityId defaults to 0 when the level is not Activity.
            data.UserId = UsersModel.CurrentUserId;
            data.Version = UsersModel.GetOrInitServer<T>(data.UserId, data.DataId).Version + 1;
            NetworkService.UpdateServerUserStored(data, false);
            ChatService.SendUserStoredAsVolatile(data, level, activityId);
            ServerService.UpdateUser(SharedModel.EventId, data, onSuccess, onAnyFail);
        }
        
        public static void SendSessionUser<T>(T data, int activityId) where T : SessionUserData, new()
        {
            SendSessionUser(data, VolatileLevel.Activity, activityId);
        }
        
        public static void SendSessionUser<T>(T data, VolatileLevel level = VolatileLevel.NearbyRooms, int activityId = 0) where T : SessionUserData, new()
        {
            // Same as SendServerUser without the server update.
            data.UserId = UsersModel.CurrentUserId;
            data.Version = UsersModel.GetOrInitSession<T>(data.UserId, data.DataId).Version + 1;
            NetworkService.UpdateSessionUserStored(data, false);
            ChatService.SendUserStoredAsVolatile(data, level, activityId);
        }

        public static void ProposeVoice(int otherUserId)
        {
            // Sends the propose privately, then raises OnVoiceProposeSent locally. The reply comes
            // back through VoiceChatEventHandler.
            SendVoiceChatEventData(otherUserId, VoiceChatEventKind.Propose);
            OnVoiceProposeSent(otherUserId);
        }
        
        public static void AcceptVoicePropose(int proposerUserId) =>
            SendVoiceChatEventData(proposerUserId, VoiceChatEventKind.ProposeAccepted);

        public static void RejectedVoicePropose(int proposerUserId) =>
            SendVoiceChatEventData(proposerUserId, VoiceChatEventKind.ProposeRejected);

        public static void InviteToVoice(int otherUserId)
        {
            // The invitee's reply is handled in VoiceChatEventHandler, and an acceptance triggers
            // a JoinRoomCommand back.
            SendVoiceChatEventData(otherUserId, VoiceChatEventKind.Invite);
            OnInviteToVoiceSent(otherUserId);
        }
        
        public static void AcceptInviteToVoice(int inviterUserId) =>
            SendVoiceChatEventData(inviterUserId, VoiceChatEventKind.InviteAccepted);

        public static void RejectedInviteToVoice(int inviterUserId) =>
            SendVoiceChatEventData(inviterUserId, VoiceChatEventKind.InviteRejected);

        public static void RequestInviteToVoice(int otherUserId)
        {
            // The other user answers with AcceptRequestInviteToVoice or
            // RejectedRequestInviteToVoice.
            SendVoiceChatEventData(otherUserId, VoiceChatEventKind.RequestInvite);
            OnRequestInviteToVoiceSent(otherUserId);
        }
        
        public static void AcceptRequestInviteToVoice(int requesterUserId)
        {
            // Nothing is sent when this client is not in a voice room, so the requester gets no
            // reply. When sent, the reply carries the room name, and the requester joins it
            // directly.
            string voiceChatName = VoiceService.CurrentRoomName;
            if (!string.IsNullOrEmpty(voiceChatName))
                SendVoiceChatEventData(requesterUserId, VoiceChatEventKind.RequestInviteAccepted, voiceChatName);
        }

        public static void RejectedRequestInviteToVoice(int requesterUserId) =>
            SendVoiceChatEventData(requesterUserId, VoiceChatEventKind.RequestInviteRejected);
        
        /// <summary>
        /// The Dispatch wrappers are called from the VoiceChatEventHandler paths.
        /// </summary>
        private static void DispatchVoiceProposeAccepted(int otherUserId) =>
            OnVoiceProposeAccepted(otherUserId);

        private static void DispatchVoiceProposeRejected(int otherUserId) =>
            OnVoiceProposeRejected(otherUserId);

        private static void DispatchInviteToVoiceAccepted(int otherUserId) =>
            OnInviteToVoiceAccepted(otherUserId);

        private static void DispatchInviteToVoiceRejected(int otherUserId) =>
            OnInviteToVoiceRejected(otherUserId);
        
        private static void DispatchRequestInviteVoiceAccepted(int otherUserId) =>
            OnRequestInviteVoiceAccepted(otherUserId);

        private static void DispatchRequestInviteVoiceRejected(int otherUserId) =>
            OnRequestInviteVoiceRejected(otherUserId);
        
        private static void DispatchVoiceProposed(int otherUserId) =>
            OnVoiceProposed(otherUserId);

        private static void DispatchInviteToVoice(int otherUserId) =>
            OnInviteToVoice(otherUserId);

        private static void DispatchInviteToVoiceRequested(int otherUserId)
        {
            OnInviteToVoiceRequested(otherUserId);
        }
        
        private static void SendVoiceChatEventData(int otherUserId, VoiceChatEventKind eventKind, string roomName = "")
        {
            // roomName is non-empty only for RequestInviteAccepted and JoinRoomCommand, the two
            // kinds the receiver joins by name.
            var voiceChatEventData = new VoiceChatEventData { EventKind = eventKind, RoomName = roomName};
            ChatService.SendHiddenPrivate(otherUserId, voiceChatEventData);
        }

        private static void PlayerRoleCommandHandler(PlayerRoleCommandData data)
        {
            // Acts only when this client is the command's target. It overwrites the role mask,
            // broadcasts the updated role as session user data, and replies privately to the
            // sender. The reply uses the shared response instance, which points at the current
            // role object.
            if (UsersModel.CurrentUserId == data.UserId)
            {
                UsersModel.CurrentPlayerRole.Mask = data.PlayerRolesMask;
                PlayerRoleResponseData.Instance.PlayerRoleData = UsersModel.CurrentPlayerRole;
                SendSessionUser(UsersModel.CurrentPlayerRole, VolatileLevel.NearbyRooms, 0);
                ChatService.SendHiddenPrivate(data.SenderUserId, PlayerRoleResponseData.Instance);
            }
        }

        private static void SearchRequestHandler(SearchRequestData data)
        {
            if (IsCurrentUserSuitable(data))
            {
                // Echoes the search text and role id, so the searcher can match this reply to its
                // query.
                var responseData = new SearchResponseData
                {
                    PlayerRoleData = UsersModel.CurrentPlayerRole,
                    SearchText = data.SearchText,
                    SearchRoleId = data.SearchRoleId
                };
                ChatService.SendHiddenPrivate(data.SenderUserId, responseData);
            }
        }

        private static void BadgeRequestHandler(BadgeRequestData data)
        {
            // Replies to every sender except this client itself, using the shared
            // BadgeResponseData instance.
            if (!UsersModel.IsSenderCurrentUser(data))
                ChatService.SendHiddenPrivate(data.SenderUserId, BadgeResponseData.Instance);
        }

        private static void LocationRequestHandler(LocationRequestData data)
        {
            if (UsersModel.IsSenderCurrentUser(data))
                return;
            
            // The shared instance is refilled before each send, so it always carries the position
            // at the moment of the request.
            LocationResponseData.Instance.CurrentRoomId = UsersModel.CurrentRoomArea.RoomId;
            LocationResponseData.Instance.CurrentAreaIndex = UsersModel.CurrentRoomArea.AreaIndex;
            ChatService.SendHiddenPrivate(data.SenderUserId, LocationResponseData.Instance);
        }

        private static void DuplicateUsersHandler(DuplicateUsersData data)
        {
            // SendDuplicateUsers addresses the current user's own id, so another client logged in
            // as the same user receives it. Own echoes fail the random-value check. Example: A
            // sends 500; B, logged in as the same user, receives it 2 seconds later holding 900. B
            // flags itself and sends 900 back, and A then flags itself too.
            if (!_wereDuplicateUsersDetected &&
                data.RandomValue != DuplicateUsersData.Instance.RandomValue && 
                ServerService.GetDeltaFromServerTime(data.ServerTime) < MaxDuplicateUsersDelay)
            {
                _wereDuplicateUsersDetected = true;
                SendDuplicateUsers();
                DispatchDuplicateUsers();
            }
        }

        private static void SendDuplicateUsers()
        {
            // Random.Range with int bounds excludes the maximum, so the value is between 1 and
            // int.MaxValue - 1 and never 0. It must be stored before sending, because the handler
            // compares incoming values with it.
            DuplicateUsersData.Instance.RandomValue = Random.Range(1, int.MaxValue);
            DuplicateUsersData.Instance.ServerTime = ServerService.GetServerTime();
            ChatService.SendHiddenPrivate(UsersModel.CurrentUserId, DuplicateUsersData.Instance);
        }
        
        private static void DispatchDuplicateUsers() => 
            OnDuplicateUsersDetected?.Invoke();

        private static bool IsCurrentUserSuitable(SearchRequestData data)
        {
            // A positive role id searches by role alone, and the search text is ignored.
            if (data.SearchRoleId > 0)
                return UsersModel.HasCurrentPlayerRole(data.SearchRoleId);

            // The trimmed text is prefix-matched, ignoring case, against the first two
            // space-separated words of the badge name. For "Anna Maria Lopez", "mar" matches
            // "Maria", but "lop" fails because the third word is never checked. Split always
            // returns at least one element, and a double space makes the second word empty. An
            // empty search text matches every user.
            string searchText = data.SearchText.Trim();
            string[] badgeNames = UsersModel.CurrentBadge.Name.Split(' ');
            string firstName = badgeNames.Length > 0 ? badgeNames[0] : string.Empty;
            string lastName = badgeNames.Length > 1 ? badgeNames[1] : string.Empty;

            return firstName.StartsWith(searchText, StringComparison.OrdinalIgnoreCase) ||
                   lastName.StartsWith(searchText, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// An area change within the same room reaches network and voice immediately. Only room
        /// changes are delayed.
        /// </summary>
        private static void HandleAreaChanged()
        {
            UpdateCurrentRoomArea(NavigationModule.RoomId, NavigationModule.AreaIndex);
            NetworkService.HandleAreaChanged(NavigationModule.NearbyAreas);
            VoiceService.HandleAreaChanged(NavigationModule.AreaIndex, NavigationModule.NearbyAreas);
        }

        private static void HandleRoomChanged()
        {
            // Records the new position first, then schedules the chat and network switch.
            UpdateCurrentRoomArea(NavigationModule.RoomId, NavigationModule.AreaIndex);
            StartSwitchRoomAndChannels(NavigationModule.RoomId, NavigationModule.RoomsToObserve, NavigationModule.NearbyAreas);
        }

        private static void UpdateCurrentRoomArea(int roomId, int areaIndex)
        {
            // Mutates the same CurrentRoomArea object that UserPingCoroutine sends, then
            // broadcasts it at the default NearbyRooms level.
            UsersModel.CurrentRoomArea.RoomId = roomId;
            UsersModel.CurrentRoomArea.AreaIndex = areaIndex;
            SendSessionUser(UsersModel.CurrentRoomArea);
        }

        private static void StartSwitchRoomAndChannels(int roomId, List<int> roomsToObserve, List<int> nearbyAreas)
        {
            // Cancels any pending switch first. Several room changes within the delay collapse
            // into the last one.
            StopSwitchRoomIfNeed();
            _coroutineSwitchRoom = LatentMonoSingleton<CommunicationSystem>.Instance.StartCoroutine(SwitchRoomCoroutine(roomId, roomsToObserve, nearbyAreas));
        }

        private static void StopSwitchRoomIfNeed()
        {
            CoroutinesUtil.StopIfNotNull(ref _coroutineSwitchRoom, LatentMonoSingleton<CommunicationSystem>.Instance);
        }

        private static IEnumerator SwitchRoomCoroutine(int roomId, List<int> roomsToObserve, List<int> nearbyAreas)
        {
            // Chat switches before the network. Voice is not switched here; it follows area
            // changes instead.
            yield return CoroutinesUtil.GetWaitForSeconds(EventSettings.DelayBeforeSwitchRoomAndChannels);
            ChatService.HandleRoomChanged(roomId, roomsToObserve);
            NetworkService.HandleRoomChanged(roomId, nearbyAreas);
            // Clearing the handle tells StopSwitchRoomIfNeed there is nothing left to stop.
            _coroutineSwitchRoom = null;
        }

        private static void VoiceRoomJoinedHandler(string voiceRoomName)
        {
            // Mirrors the voice room into session user data; an empty name means not in a voice
            // room.
            UpdateUserVoiceChatData(voiceRoomName);
        }

        private static void VoiceRoomLeaveHandler()
        {
            UpdateUserVoiceChatData(string.Empty);
        }
        
        private static void VoiceChatEventHandler(VoiceChatEventData data)
        {
            // Messages from this client itself are ignored. An unknown kind throws, and the
            // exception propagates to the chat dispatch.
            if (UsersModel.IsSenderCurrentUser(data))
                return;
            
            switch (data.EventKind)
            {
                case VoiceChatEventKind.Propose:
                    DispatchVoiceProposed(data.SenderUserId);
                    break;
                
                case VoiceChatEventKind.ProposeAccepted:
                    HandleVoiceProposeAccepted(data.SenderUserId);
                    break;
                
                case VoiceChatEventKind.ProposeRejected:
                    DispatchVoiceProposeRejected(data.SenderUserId);
                    break;
                
                case VoiceChatEventKind.Invite:
                    DispatchInviteToVoice(data.SenderUserId);
                    break;
                
                case VoiceChatEventKind.InviteAccepted:
                    // The inviter tells the invitee to join the inviter's current voice room by
                    // name.
                    SendVoiceChatEventData(data.SenderUserId, VoiceChatEventKind.JoinRoomCommand, VoiceService.CurrentRoomName);
                    DispatchInviteToVoiceAccepted(data.SenderUserId);
                    break;
                
                case VoiceChatEventKind.InviteRejected:
                    DispatchInviteToVoiceRejected(data.SenderUserId);
                    break;
                
                case VoiceChatEventKind.RequestInvite:
                    DispatchInviteToVoiceRequested(data.SenderUserId);
                    break;
                
                case VoiceChatEventKind.RequestInviteAccepted:
                case VoiceChatEventKind.RequestInviteRejected:
                    HandleRequestInviteAcceptedOrRejected(data);
                    break;
                
                case VoiceChatEventKind.JoinRoomCommand:
                    JoinVoiceChat(data);
                    break;
                
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
        
        private static void HandleVoiceProposeAccepted(int otherUserId)
        {
            // The user who receives ProposeAccepted creates a fresh room name and joins first.
            // JoinRoomCommand is sent from the first callback, so the other user joins a room that
            // already exists. The accepted event fires immediately, without waiting for the join.
            string roomName = VoiceService.GenerateVoiceChatName();
            
            VoiceService.JoinVoiceChat(roomName, () => SendVoiceChatEventData(otherUserId, VoiceChatEventKind.JoinRoomCommand, roomName),
                null);
            
            DispatchVoiceProposeAccepted(otherUserId);
        }
        
        private static void HandleRequestInviteAcceptedOrRejected(VoiceChatEventData data)
        {
            // Only an acceptance carries a room name, and it is joined straight away.
            if (data.EventKind == VoiceChatEventKind.RequestInviteAccepted)
            {
                JoinVoiceChat(data);
                DispatchRequestInviteVoiceAccepted(data.SenderUserId);
            }
            else
            {
                DispatchRequestInviteVoiceRejected(data.SenderUserId);
            }
        }
        
        private static void UpdateUserVoiceChatData(string voiceChatName)
        {
            // Mutates the current user's VoiceChatData in place before broadcasting it.
            VoiceChatData voiceChatData = UsersModel.CurrentVoiceChatData;
            voiceChatData.VoiceChatName = voiceChatName;
            SendSessionUser(voiceChatData);
        }
        
        /// <summary>
        /// Joins the room named in the message, with no-op callbacks for both outcomes.
        /// </summary>
        private static void JoinVoiceChat(VoiceChatEventData data) =>
            VoiceService.JoinVoiceChat(data.RoomName, () => { }, () => { });

        private static void ChangeConnectingStateIfNeed(bool isConnecting)
        {
            // Acts only on a real change, so repeated ticks with the same state raise nothing.
            if (IsConnecting == isConnecting)
                return;
            
            IsConnecting = isConnecting;
            // On the switch to not connecting, HandleRoomChanged reruns to re-send the current
            // room and area and to resync the chat and network channels. For example, a tick that
            // needs the network sets true; a later tick with nothing to connect sets false, fires
            // the event again, and resyncs.
            TryCatchUtil.TryInvoke(OnConnectingStateChanged);
            if (!IsConnecting)
                HandleRoomChanged();
        }
    }
}
