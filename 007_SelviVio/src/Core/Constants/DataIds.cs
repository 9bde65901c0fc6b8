/*
 * Integer ids for kinds of stored and shared data, grouped by where the data lives: server shared,
 * per activity on the server or in a session, per user, per session, and local. An id is unique
 * only inside its group, so the same number recurs across groups. For example, EventSettings,
 * ActivitySettings, Badge and GameSettings are all 1. The arrays at the end list which ids belong
 * to each scope.
 */
#region


#endregion

namespace SelviVio.Core.Constants
{
    public static class DataIds
    {
        #region Server shared

        public const int Universal = 0;
        public const int EventSettings = 1;
        public const int VideoStreams = 2;
        public const int Weather = 3;
        public const int SpecialObjects = 4;
        public const int Activities = 5;
        public const int Sanctions = 6;

        #endregion


        #region Server activity shared

        public const int ActivitySettings = 1;
        public const int ActivityScoreboard = 2;
        public const int ActivityServerCustom0 = 3;
        public const int ActivityServerCustom1 = 4;
        public const int ActivityServerCustom2 = 5;

        #endregion


        #region Session activity local

        public const int ActivitySessionCustom0 = 1;
        public const int ActivitySessionCustom1 = 2;
        public const int ActivitySessionCustom2 = 3;

        #endregion


        #region Server user stored

        public const int Badge = 1;
        public const int PlayerRole = 2;
        public const int AvatarUser = 3;

        #endregion


        #region Session shared

        /// <summary>
        /// Numbering continues after the server user stored ids (1 to 3), so these ids can sit
        /// beside them in SessionUserIds without clashing.
        /// </summary>
        public const int Sit = 4;
        public const int RoomArea = 5;
        public const int VoiceChat = 6;

        #endregion


        #region Local

        public const int GameSettings = 1;
        public const int SpecialValues = 2;
        public const int AvatarLocal = 3;

        #endregion


        public static readonly int[] ServerSharedIds = { Universal, EventSettings, VideoStreams, Weather, SpecialObjects, Activities, Sanctions };
        public static readonly int[] SessionSharedIds = { Universal };
        public static readonly int[] ServerUserIds = { Universal };
        public static readonly int[] SessionUserIds = { Universal, Badge, PlayerRole, AvatarUser, Sit, RoomArea, VoiceChat };
    }
}
