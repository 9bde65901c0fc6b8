/*
 * Builds the Photon player custom properties from the current user's stored data. Server-kind
 * items are keyed "sr" plus the data id and session-kind items "ss" plus the data id, and each
 * value is serialized. Ids with no stored data are left out. NetworkService reads the same keys
 * back from incoming player properties.
 */
using System;
using ExitGames.Client.Photon;
using SelviVio.Core.Constants;
using SelviVio.Core.Model.Users;
using SelviVio.Libs.SerializationLib.Model.Data;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;

namespace SelviVio.Core.Services.Network.Model.Utils
{
    public static class PropertiesUtil
    {
        /// <summary>
        /// The two prefixes keep a server item and a session item with the same id apart; id 3
        /// gives "sr3" and "ss3".
        /// </summary>
        public static string GetServerPropertyName(int dataId) => $"sr{dataId}";
        public static string GetSessionPropertyName(int dataId) => $"ss{dataId}";
        
        public static Hashtable InitPropertiesFromUsersModel()
        {
            // The capacity is only an upper bound, because entries with no data are skipped.
            var hashtable = new Hashtable(DataIds.ServerUserIds.Length + DataIds.SessionUserIds.Length);
            AddProperties(DataIds.ServerUserIds, hashtable,
                PropertiesUtil.GetServerPropertyName, UsersModel.GetOrNullServer);
            AddProperties(DataIds.SessionUserIds, hashtable,
                PropertiesUtil.GetSessionPropertyName, UsersModel.GetOrNullSession);
            return hashtable;
        }
        
        private static void AddProperties(int[] dataIds, Hashtable hashtable, Converter<int, string> converter,
            Func<int, int, UserStoredData> funcData)
        {
            foreach (var id in dataIds)
            {
                var value = funcData.Invoke(UsersModel.CurrentUserId, id);
                if (value is null)
                {
                    continue;
                }
                var propertyName = converter.Invoke(id);
                hashtable[propertyName] = SerializedData.Serialize(value);
            }
        }
    }
}
