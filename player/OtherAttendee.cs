using System.Linq;
using Photon.Voice.Unity;
using SelviVio.Activities.Modules.Contacts.Model.Data;
using SelviVio.Activities.Model.Utils;
using SelviVio.Activities.Modules.Lottery.Model.Data;
using SelviVio.Activities.Modules.Skirmish.Model.Data;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Services.Chat.Model.Data;
using SelviVio.Core.Services.Chat.Model.Data.Messages;
using SelviVio.Core.Services.Chat.Model.Utils;
using SelviVio.Core.Systems.Communication.Model.Data;
using SelviVio.Core.Systems.Communication.Model.Enumerations;
using SelviVio.Libs.SerializationLib.Model.Data.Common;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Libs.SerializationLib.Model.Data.Volatile;
using UnityEngine;
using static SelviVio.Core.Systems.Communication.Model.Enumerations.VoiceChatEventKind;

namespace SelviVio.Player
{
    /// <summary>
    /// Another attendee in room 1, played on its own chat client: it sends what the game sends
    /// (pings of its session data, private data to a user, messages, its location, cards, voice
    /// events, a lottery answer) and receives room 1's data, the shared data and its private data.
    /// It joins the voice chats that it is told to, as another user of the voice server, and prints
    /// the private messages, cards and channel invitations that reach it.
    /// </summary>
    public sealed class OtherAttendee
    {
        /// <summary>The event's permanent channel, as the chat config names it.</summary>
        private static readonly string Global = ChannelsUtil.GetPermanentChannelName(new MetaVisibleChannel { _visibleName = "Global" });

        public readonly int Id;
        public readonly OtherChatUser Chat;

        /// <summary>The area of room 1 that its pings give, where its avatar stands.</summary>
        public int AreaIndex = 1;
        private int _version;
        private string _name = string.Empty;
        private long _roles;
        private float _nextPing;
        private int _answered;
        /// <summary>The room that its last ping gave.</summary>
        private int _roomId = 1;
        /// <summary>The voice chat that it is in, or null; and when its game leaves it while no one else is in it.</summary>
        private string _voiceRoom;
        private float _leaveEmptyVoiceAt;
        /// <summary>When its game takes the lottery winner's role, as the draw's board has shown it the winner.</summary>
        private float _winAt = float.PositiveInfinity;
        /// <summary>Its session data: the paintball hits that it took in the current run.</summary>
        private readonly UniversalSessionUserData _session = new UniversalSessionUserData();

        public OtherAttendee(int id)
        {
            Id = id;
            // Its game hears the activities' volatile data too, as ChatService subscribes their channels.
            Chat = new OtherChatUser(id, new[] { ChannelsUtil.GetVolatileNearbyRoomsChannelName(1), ChannelsUtil.GetVolatileRoomChannelName(1),
                ChannelsUtil.GetVolatileSharedChannelName() }.Concat(Enumerable.Range(1, Scenes.ActivityNames.Length - 1).Select(ChannelsUtil.GetVolatileActivityChannelName)).ToArray());
        }

        /// <summary>The ping that CommunicationSystem sends every interval, with newer versions each time; its voice chat's name unless another is given.</summary>
        public void Ping(string name, string voiceChatName = null, int roomId = 1)
        {
            _version++;
            _name = name;
            _roomId = roomId;
            _nextPing = Time.time + SharedModel.EventSettings.UserPingDataInterval;
            var ping = new UserPingData
            {
                SenderUserId = Id,
                UniversalSession = Stored(_session),
                Badge = Stored(new BadgeData { Name = name, Company = "South Studio" }),
                PlayerRole = Stored(new PlayerRoleData { Mask = _roles }),
                // Its look never changes, so its version stays, as its game sends a record anew only when it changes.
                Avatar = new AvatarUserData { UserId = Id, Version = 1 },
                Sit = Stored(new SitData()),
                RoomArea = Stored(new RoomAreaData { RoomId = roomId, AreaIndex = AreaIndex }),
                VoiceChat = Stored(new VoiceChatData { VoiceChatName = voiceChatName ?? _voiceRoom ?? string.Empty }),
            };
            Chat.Publish(ChannelsUtil.GetVolatileNearbyRoomsChannelName(1), ping);
            Chat.Exchange();
        }

        /// <summary>
        /// What the game on this attendee's machine does by itself, once a frame: it pings when the
        /// event's interval has passed, answers a search that its name or role matches, a role
        /// command for it and a request for its location, opens the voice chat that its accepted
        /// proposal asks for, gives its own to whom accepts its invitation, joins the one that it is
        /// told to join or is given, leaves an empty one after VoiceService's four seconds, and takes
        /// the winner's role five seconds after the lottery named it, as LotteryEntity does. What its
        /// chat shows, a private message, a card or an invitation to a channel, is printed.
        /// </summary>
        public void KeepUp()
        {
            Chat.Client.Service();
            if (Time.time >= _nextPing) Ping(_name);
            if (Time.time >= _winAt)
            {
                _winAt = float.PositiveInfinity;
                _roles = _roles & ~(1L << Scenes.LotteryPlayerRole) | 1L << Scenes.LotteryWinnerRole;
                Ping(_name);
            }
            for (; _answered < Chat.Received.Count; _answered++)
            {
                switch (Chat.Received[_answered].data)
                {
                    case SearchRequestData search when search.SenderUserId != Id && Matches(search):
                        Send(search.SenderUserId, new SearchResponseData { SearchText = search.SearchText, SearchRoleId = search.SearchRoleId, PlayerRoleData = Stored(new PlayerRoleData { Mask = _roles }) });
                        break;
                    case PlayerRoleCommandData command when command.UserId == Id:
                        _roles = command.PlayerRolesMask;
                        Send(command.SenderUserId, new PlayerRoleResponseData { PlayerRoleData = Stored(new PlayerRoleData { Mask = _roles }) });
                        Ping(_name);
                        break;
                    case LocationRequestData request when request.SenderUserId != Id:
                        Send(request.SenderUserId, new LocationResponseData { CurrentRoomId = _roomId, CurrentAreaIndex = AreaIndex });
                        break;
                    case VoiceChatEventData { EventKind: ProposeAccepted } accepted when accepted.SenderUserId != Id:
                        JoinVoice($"{Id}_{System.DateTime.UtcNow.Ticks}");
                        Voice(accepted.SenderUserId, JoinRoomCommand, _voiceRoom);
                        break;
                    case VoiceChatEventData { EventKind: InviteAccepted } accepted when accepted.SenderUserId != Id && _voiceRoom != null:
                        Voice(accepted.SenderUserId, JoinRoomCommand, _voiceRoom);
                        break;
                    case VoiceChatEventData { EventKind: JoinRoomCommand or RequestInviteAccepted } given when given.SenderUserId != Id:
                        JoinVoice(given.RoomName);
                        break;
                    case TextVisibleData text when text.SenderUserId != Id:
                        System.Console.WriteLine($"[{_name} receives] a private message from {text.BadgeData?.Name}: {text.Text}");
                        break;
                    case BaseCardData card when card.SenderUserId != Id:
                        System.Console.WriteLine($"[{_name} receives] a {(card is GreetingCardData ? "greeting" : "business")} card from {card.BadgeData?.Name}: {string.Join(" / ", card.StringArray)}");
                        break;
                    case BulletOtherPlayerVolatileData hit when hit.OtherId == Id:
                        // As PaintballActivity counts a hit on its own user: per run, sent with the session.
                        var start = ActivitiesUtil.GetActivityStartId(hit.ActivityId);
                        if (_session.Data.Long != start) _session.Data = new UniversalSerializedData { Long = start };
                        _session.Data.Int++;
                        _version++;
                        Chat.Publish(ChannelsUtil.GetVolatileActivityChannelName(hit.ActivityId), Stored(_session));
                        Chat.Exchange();
                        break;
                    case LotteryWinnerData won when won.WinnerUserId == Id:
                        _winAt = Time.time + 5f;
                        break;
                    case InviteToChannelData invite:
                        System.Console.WriteLine($"[{_name} receives] an invitation to the channel {ChannelsUtil.GetShownName(invite.ChannelName)}");
                        break;
                }
            }
            if (_voiceRoom == null) return;
            if (VoiceConnection.UsersIn(_voiceRoom).Count > 1) _leaveEmptyVoiceAt = Time.time + 4f;
            else if (Time.time > _leaveEmptyVoiceAt) LeaveVoice();
        }

        /// <summary>Says goodbye, as quitting does, leaving its voice chat; others drop its avatar.</summary>
        public void Exit()
        {
            if (_voiceRoom != null) VoiceConnection.RemoteLeaves(_voiceRoom, Id.ToString());
            Publish(new ExitGameData());
        }

        /// <summary>Joins a voice chat (leaving the one it was in) and pings with its name.</summary>
        private void JoinVoice(string roomName)
        {
            _voiceRoom = roomName;
            _leaveEmptyVoiceAt = Time.time + 4f;
            VoiceConnection.RemoteJoins(roomName, Id.ToString());
            Ping(_name);
        }

        private void LeaveVoice()
        {
            VoiceConnection.RemoteLeaves(_voiceRoom, Id.ToString());
            _voiceRoom = null;
            Ping(_name);
        }

        /// <summary>A message on the event's Global channel.</summary>
        public void Say(string text)
        {
            Chat.Publish(Global, new TextVisibleData { SenderUserId = Id, Text = text });
            Chat.Exchange();
        }

        /// <summary>Its place shared on the Global channel, as the chat's location button shares it.</summary>
        public void ShareLocation()
        {
            Chat.Publish(Global, new LocationVisibleData { SenderUserId = Id, DefaultRoomId = _roomId, DefaultAreaIndex = AreaIndex });
            Chat.Exchange();
        }

        /// <summary>A private message, which opens a private channel at the user's.</summary>
        public void Message(int userId, string text) => Send(userId, new TextVisibleData { Text = text });

        /// <summary>A voice chat event: a proposal, a request to be invited, a join command, or an answer.</summary>
        public void Voice(int userId, VoiceChatEventKind kind, string roomName = "") =>
            Send(userId, new VoiceChatEventData { EventKind = kind, RoomName = roomName });

        /// <summary>
        /// Accepts or declines the last voice proposal, invitation or request to join its voice chat
        /// that it was sent; as CommunicationSystem, it gives a request its room, and nothing when it is in none.
        /// </summary>
        public void AnswerVoice(bool accept)
        {
            var asked = Chat.Received.Select(r => r.data).OfType<VoiceChatEventData>()
                .LastOrDefault(d => d.SenderUserId != Id && (d.EventKind == Propose || d.EventKind == Invite || d.EventKind == RequestInvite))
                ?? throw new System.InvalidOperationException("no voice proposal, invitation or request came");
            if (asked.EventKind == RequestInvite)
            {
                if (!accept) Voice(asked.SenderUserId, RequestInviteRejected);
                else if (_voiceRoom != null) Voice(asked.SenderUserId, RequestInviteAccepted, _voiceRoom);
                return;
            }
            var answer = asked.EventKind == Propose ? accept ? ProposeAccepted : ProposeRejected : accept ? InviteAccepted : InviteRejected;
            Voice(asked.SenderUserId, answer);
        }

        /// <summary>A card of the first design, business or greeting, with its fields.</summary>
        public void Card<T>(int userId, params string[] fields) where T : BaseCardData, new() => Send(userId, new T { CardIndex = 0, StringArray = fields });

        /// <summary>Answers the last lottery draw's call for candidates.</summary>
        public void EnterLottery() =>
            Send((Chat.Last<RequestCandidatesData>() ?? throw new System.InvalidOperationException("no lottery draw called for candidates")).SenderUserId,
                new LotteryCandidateData { Name = _name });

        public void Send(int userId, VolatileSerializedData data)
        {
            data.SenderUserId = Id;
            if (data is WithBadgePrivateData withBadge) withBadge.BadgeData = Stored(new BadgeData { Name = _name, Company = "South Studio" });
            Chat.SendTo(userId, data);
            Chat.Exchange();
        }

        public void Publish(VolatileSerializedData data)
        {
            data.SenderUserId = Id;
            Chat.Publish(ChannelsUtil.GetVolatileNearbyRoomsChannelName(1), data);
            Chat.Exchange();
        }

        /// <summary>As CommunicationSystem matches a search: a role held, or a first or last name starting with the text.</summary>
        private bool Matches(SearchRequestData search)
        {
            if (search.SearchRoleId > 0) return (_roles & (1L << search.SearchRoleId)) != 0;
            var text = search.SearchText.Trim();
            return _name.Split(' ').Take(2).Any(n => n.StartsWith(text, System.StringComparison.OrdinalIgnoreCase));
        }

        private T Stored<T>(T data) where T : UserStoredData
        {
            data.UserId = Id;
            data.Version = _version;
            return data;
        }
    }
}
