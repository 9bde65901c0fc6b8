/*
 * Turns a channel name into display data. A public name is parsed with ChannelsUtil, so
 * ".vsb_abc_.shn:Global" shows as "Global" with avatar address "abc". A non-public name is shown
 * as is, has no avatar, and is never special.
 */
using SelviVio.Core.Services.Chat.Model.Utils;

namespace SelviVio.Core.Services.Chat.Model.Data
{
    public class VisibleChannel
    {
        public string ChannelName { get; }
        public bool IsPublic { get; }
        public string ShownName { get; }
        public string AvatarAddress { get; }
        public bool IsSpecialChannel { get; }
        
        public VisibleChannel(string channelName, bool isPublic)
        {
            ChannelName = channelName;
            IsPublic = isPublic;

            ShownName = IsPublic ? ChannelsUtil.GetShownName(channelName) : channelName;
            AvatarAddress = IsPublic ? ChannelsUtil.GetAvatarAddress(channelName) : string.Empty;
            IsSpecialChannel = IsPublic && ChannelsUtil.IsSpecial(channelName);
        }
    }
}
