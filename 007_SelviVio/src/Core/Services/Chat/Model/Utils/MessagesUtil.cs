/*
 * Prepares outgoing volatile messages and counts visible messages that have not been read yet.
 */
using System.Collections.Generic;
using System.Linq;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Services.Chat.Model.Data.Messages;
using SelviVio.Libs.SerializationLib.Model.Data;
using SelviVio.Libs.SerializationLib.Model.Data.Volatile;
using SelviVio.Libs.SerializationLib.Model.Interfaces;

namespace SelviVio.Core.Services.Chat.Model.Utils
{
    public static class MessagesUtil
    {
        /// <summary>
        /// Changes the passed object before serializing it: it sets the sender id to the current
        /// user and adds the current badge for message types that need one. The caller's instance
        /// therefore keeps these values afterwards.
        /// </summary>
        public static object[] PrepareMessage(VolatileSerializedData data)
        {
            data.SenderUserId = UsersModel.CurrentUserId;

            if (data is IVolatileNeedSetBadgeData needBadgeData)
                needBadgeData.SetBadgeData(UsersModel.CurrentBadge);
            
            return SerializedData.Serialize(data);
        }

        /// <summary>
        /// Counts messages whose read flag is still false; an empty sequence gives 0.
        /// </summary>
        public static int GetNumNonRead(IEnumerable<VisibleMessageData> messages) 
            => messages.Count(IsNonRead);

        private static bool IsNonRead(VisibleMessageData message)
            => !message.WasRead;
    }
}
