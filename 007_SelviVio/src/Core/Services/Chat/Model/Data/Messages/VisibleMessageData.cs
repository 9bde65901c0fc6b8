/*
 * Base class for visible chat messages. It stores the sender's badge as a Firestore property,
 * which serialization code can read and set through the two explicitly implemented interfaces.
 * SetBadgeData keeps the value only if it is a BadgeData; any other type leaves null.
 */
using System.Collections.Generic;
using Firebase.Firestore;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using SelviVio.Libs.SerializationLib.Model.Data.Volatile;
using SelviVio.Libs.SerializationLib.Model.Interfaces;

namespace SelviVio.Core.Services.Chat.Model.Data.Messages
{
    [FirestoreData]
    public abstract class VisibleMessageData : VolatileVisibleChatData, IVolatileNeedSetBadgeData, IVolatileWithUserStoredData
    {
        [FirestoreProperty] public BadgeData BadgeData { get; set; }

        /// <summary>
        /// Not mapped to Firestore, so the read flag is local only. It is only ever set to true
        /// here and never reset.
        /// </summary>
        public bool WasRead { get; private set; }
        
        public void MarkAsRead() 
            => WasRead = true;

        IEnumerable<UserStoredData> IVolatileWithUserStoredData.GetUserStored() 
            => new UserStoredData[] {BadgeData};

        void IVolatileNeedSetBadgeData.SetBadgeData(UserStoredData data) 
            => BadgeData = data as BadgeData;
    }
}
