/*
 * Builds and parses chat channel names. Each name is a prefix plus parts joined with underscores.
 * Visible names start with ".vsb", followed by an avatar address and the visible name after
 * ".shn:". Hidden names start with ".hdn", followed by numeric ids. The parsers expect names in
 * the layout the builders produce.
 */
using System;
using System.Linq;
using SelviVio.Core.Services.Chat.Model.Data;

namespace SelviVio.Core.Services.Chat.Model.Utils
{
    public static class ChannelsUtil
    {
        private const char Underscore = '_';

        /// <summary>
        /// For example, ".vsb.s_abc_.shn:Lobby" returns "Lobby": the text after the ".shn:" marker,
        /// so underscores inside the visible name are kept. Hidden names return empty. If the
        /// marker is missing, IndexOf gives -1, so the result starts at index 4.
        /// </summary>
        public static string GetShownName(string channelName)
        {
            if (IsHidden(channelName))
                return string.Empty;

            var start = channelName.IndexOf(".shn:", StringComparison.Ordinal) + ".shn:".Length;
            return channelName.Substring(start);
        }
        
        /// <summary>
        /// Returns the second part between underscores, so ".vsb_abc_.shn:X" gives "abc". A channel
        /// built without an avatar address gives an empty string.
        /// </summary>
        public static string GetAvatarAddress(string channelName)
        {
            if (IsHidden(channelName))
                return string.Empty;

            return channelName.Split(Underscore)[1];
        }

        /// <summary>
        /// For example, "a:b" returns "b" and "a:b:c" also returns "b". A name without a colon
        /// returns the current user's id.
        /// </summary>
        public static string GetNameForPrivate(string currentUserId, string photonChannelName)
        {
            var parts = photonChannelName.Split(':');
            if (parts.Length <= 1)
                return currentUserId;

            return parts[1];
        }

        /// <summary>
        /// The special flag selects the ".vsb.s" prefix that IsSpecial checks for.
        /// </summary>
        public static string GetChannelName(MetaVisibleChannel channel)
            => GetVisibleChannelName(channel._isSpecial ? ".vsb.s" : ".vsb", channel.AvatarAddress, channel._visibleName);
        
        public static string GetUsersChannelName(int userId, string avatarAddress, string visibleName)
            => GetVisibleChannelName($".vsb.u{userId}", avatarAddress, visibleName);

        public static string GetPermanentChannelName(MetaVisibleChannel channel)
            => GetVisibleChannelName(".vsb.p", channel.AvatarAddress, channel._visibleName);

        public static string GetServerSharedChannelName(int dataId)
            => GetChannelName(".hdn.sr.sh", dataId);
        
        /// <summary>
        /// For example, activity 3 with data id 7 gives ".hdn.sr.a_3_7".
        /// </summary>
        public static string GetServerActivityChannelName(int activityId, int dataId)
            => GetChannelName(".hdn.sr.a", activityId, dataId);
        
        public static string GetSessionSharedChannelName(int dataId)
            => GetChannelName(".hdn.ss.sh", dataId);
        
        public static string GetSessionActivityChannelName(int activityId, int dataId)
            => GetChannelName(".hdn.ss.a", activityId, dataId);

        public static string GetVolatileSharedChannelName()
            => ".hdn.v.sh";
        
        public static string GetVolatileNearbyRoomsChannelName(int roomId)
            => GetChannelName(".hdn.v.nr", roomId);
        
        public static string GetVolatileRoomChannelName(int roomId)
            => GetChannelName(".hdn.v.r", roomId);
        
        public static string GetVolatileActivityChannelName(int activityId)
            => GetChannelName(".hdn.v.a", activityId);

        /// <summary>
        /// Every name starting with ".hdn" counts as hidden, and the shown-name and avatar parsers
        /// return empty for it.
        /// </summary>
        public static bool IsHidden(string channelName)
            => channelName.StartsWith(".hdn");
        
        public static bool IsServerActivity(string channelName)
            => channelName.StartsWith(".hdn.sr.a");
        
        public static bool IsSessionActivity(string channelName)
            => channelName.StartsWith(".hdn.ss.a");

        /// <summary>
        /// Only ".vsb.s" counts as special. User channels (".vsb.u") and permanent channels
        /// (".vsb.p") do not.
        /// </summary>
        public static bool IsSpecial(string channelName)
            => channelName.StartsWith(".vsb.s");

        public static bool IsSpecial(VisibleChannel channel)
            => channel.IsSpecialChannel;

        /// <summary>
        /// Matches all four volatile kinds: shared, nearby rooms, room and activity.
        /// </summary>
        public static bool IsVolatile(string channelName)
            => channelName.StartsWith(".hdn.v");
        
        public static bool IsVolatileActivity(string channelName)
            => channelName.StartsWith(".hdn.v.a");
        
        public static bool IsVolatileNearbyRooms(string channelName)
            => channelName.StartsWith(".hdn.v.nr");
        
        /// <summary>
        /// Does not match nearby-room names: in ".hdn.v.nr", the text after ".hdn.v." starts with
        /// "n", not "r".
        /// </summary>
        public static bool IsVolatileRoom(string channelName)
            => channelName.StartsWith(".hdn.v.r");

        private static string GetVisibleChannelName(string prefix, string avatarAddress, string visibleName)
        {
            var suffix = GetNameSuffix(visibleName);
            return GetChannelName(prefix, avatarAddress, suffix);
        }

        /// <summary>
        /// Numbers are written with their default string form, and a null value becomes an empty
        /// part between underscores.
        /// </summary>
        private static string GetChannelName(params object[] values) 
            => string.Join("_", values);

        private static string GetNameSuffix(string visibleName) 
            => ".shn:" + visibleName;
    }
}
