using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Services.Chat.Model.Utils;
using SelviVio.Core.Systems.Communication.Model.Data;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Libs.SerializationLib.Model.Data.Volatile;

namespace SelviVio.Player
{
    /// <summary>
    /// Another attendee in room 1, played on its own chat client: it sends what the game sends
    /// (pings of its session data, private data to a user) and receives room 1's data.
    /// </summary>
    public sealed class OtherAttendee
    {
        public readonly int Id;
        public readonly OtherChatUser Chat;
        private int _version;

        public OtherAttendee(int id)
        {
            Id = id;
            Chat = new OtherChatUser(id, ChannelsUtil.GetVolatileNearbyRoomsChannelName(1), ChannelsUtil.GetVolatileRoomChannelName(1));
        }

        /// <summary>The ping that CommunicationSystem sends every interval, with newer versions each time.</summary>
        public void Ping(string name, string voiceChatName = "", int roomId = 1)
        {
            _version++;
            var ping = new UserPingData
            {
                SenderUserId = Id,
                UniversalSession = Stored(new UniversalSessionUserData()),
                Badge = Stored(new BadgeData { Name = name, Company = "South Studio" }),
                PlayerRole = Stored(new PlayerRoleData()),
                Avatar = Stored(new AvatarUserData()),
                Sit = Stored(new SitData()),
                RoomArea = Stored(new RoomAreaData { RoomId = roomId, AreaIndex = 1 }),
                VoiceChat = Stored(new VoiceChatData { VoiceChatName = voiceChatName }),
            };
            Chat.Publish(ChannelsUtil.GetVolatileNearbyRoomsChannelName(1), ping);
            Chat.Exchange();
        }

        public void Send(int userId, VolatileSerializedData data)
        {
            data.SenderUserId = Id;
            Chat.SendTo(userId, data);
            Chat.Exchange();
        }

        public void Publish(VolatileSerializedData data)
        {
            data.SenderUserId = Id;
            Chat.Publish(ChannelsUtil.GetVolatileNearbyRoomsChannelName(1), data);
            Chat.Exchange();
        }

        private T Stored<T>(T data) where T : UserStoredData
        {
            data.UserId = Id;
            data.Version = _version;
            return data;
        }
    }
}
