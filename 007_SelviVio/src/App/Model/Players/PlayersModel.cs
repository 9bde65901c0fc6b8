/*
 * Tracks which other users are observed, fed by room joins, players added and removed, room-area
 * and ping messages, exit messages and the list of rooms to observe. Each observed user has a room
 * id, a last-active time and a leave time, all stamped with _time, which is refreshed from the
 * real-time clock before stamping. Users are dropped when their room is no longer observed, when
 * they are missing from the joined room's list, when they exit, or when found stale; each addition
 * and removal raises an event.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Model.Shared.Data;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.Data;
using SelviVio.Core.Systems.Communication.Model.Data;
using UnityEngine;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.App.Model.Players
{
    public static class PlayersModel
    {
        /// <summary>
        /// Seconds of grace after last activity, before the ping interval is added.
        /// </summary>
        private const float MaxWithoutRoom = 5f;

        public static event Action<int> OnOtherObservedAdded = userId => {};
        public static event Action<int> OnOtherObservedRemoved = userId => {};

        /// <summary>
        /// The observed list. The three dictionaries hold entries only for users in it, since
        /// AddToObserved fills them and RemoveFromObserved clears them.
        /// </summary>
        private static readonly List<int> OtherObservedUserIds = new List<int>();
        
        private static readonly Dictionary<int, float> LastActiveTimeByUserId = new Dictionary<int, float>();
        private static readonly Dictionary<int, float> LeaveRoomTimeByUserId = new Dictionary<int, float>();
        private static readonly Dictionary<int, int> RoomIdByUserId = new Dictionary<int, int>();

        private static EventSettingsData EventSettings => SharedModel.EventSettings;

        private static int _lastRoomId;
        private static List<int> _lastRoomsToObserve = new List<int>();
        private static List<int> _lastRoomPlayers = new List<int>();

        private static float _time;

        public static void HandleRoomArea(RoomAreaData data)
        {
            // Room-area data counts only for users with a badge; pings below have no such check.
            if (UsersModel.ContainsBadge(data.UserId))
                HandleWith(data.UserId, data.RoomId);
        }

        public static void HandleUserPing(UserPingData data)
        {
            HandleWith(data.SenderUserId, data.RoomArea.RoomId);
        }

        public static void HandleExitGame(ExitGameData data)
        {
            RemoveIfNeed(data.SenderUserId);
        }

        public static void HandleRoomJoined(int roomId, List<int> roomPlayers)
        {
            _lastRoomId = roomId;
            // The player list is stored before the removal step because IsNotInRoomPlayers reads
            // it.
            _lastRoomPlayers = roomPlayers;
            UpdateTimeValue();

            // Only users recorded in this same room but missing from its list are removed; users
            // in other rooms stay.
            RemoveNotInRoomPlayers();
            foreach (var userId in roomPlayers.Where(IsNotCurrentUser))
                AddOrUpdate(userId, roomId);
        }

        public static void HandleOtherPlayerAdded(int userId)
        {
            UpdateTimeValue();
            AddOrUpdate(userId, _lastRoomId);
        }

        public static void HandleOtherPlayerRemoved(int userId)
        {
            UpdateTimeValue();
            // A removed player is not dropped here: only a leave time is recorded, and
            // RemoveObservedWithoutRoom decides later.
            UpdateLeaveRoomTime(userId);
        }

        public static void HandleNavigationRoom(List<int> roomsToObserve)
        {
            _lastRoomsToObserve = roomsToObserve;
            // FindAll copies the matches first, so removing from the list does not disturb the
            // iteration.
            OtherObservedUserIds
                .FindAll(IsNotObserved)
                .ForEach(RemoveFromObserved);
        }

        public static IEnumerable<int> GetOtherObservedPlayers() => OtherObservedUserIds;

        public static IEnumerable<int> GetAllObservedPlayers()
        {
            // Returns a new list on each call: the observed ids plus the current user, appended
            // last.
            return new List<int>(GetOtherObservedPlayers())
            {
                UsersModel.CurrentUserId
            };
        }

        public static void RemoveObservedWithoutRoom()
        {
            UpdateTimeValue();
            RemoveObservedWithoutRoomNonAlloc();
        }

        private static void RemoveObservedWithoutRoomNonAlloc()
        {
            for (int i = 0; i < OtherObservedUserIds.Count; i++)
            {
                int userId = OtherObservedUserIds[i];
                if (IsWithoutRoom(userId))
                {
                    RemoveFromObserved(userId);
                    // Remove shifts later ids down one slot, so stepping i back keeps the next id
                    // from being skipped. Looping by index avoids the list that FindAll would
                    // allocate.
                    i--;
                }
            }
        }

        private static void HandleWith(int userId, int roomId)
        {
            if (IsNotCurrentUser(userId))
            {
                UpdateTimeValue();
                // A user whose room is not observed is removed if present, rather than ignored.
                if (_lastRoomsToObserve.Contains(roomId))
                    AddOrUpdate(userId, roomId);
                else
                    RemoveIfNeed(userId);
            }
        }

        private static void UpdateTimeValue()
        {
            _time = Time.realtimeSinceStartup;
        }

        private static void AddOrUpdate(int userId, int roomId)
        {
            if (OtherObservedUserIds.Contains(userId))
                UpdateFor(userId, roomId);
            else
                AddToObserved(userId, roomId);
        }

        private static void RemoveIfNeed(int userId)
        {
            if (OtherObservedUserIds.Contains(userId))
                RemoveFromObserved(userId);
        }

        private static void UpdateLeaveRoomTime(int userId)
        {
            // Only marks a user whose stored room is the last joined room; users tracked in other
            // observed rooms are left alone.
            if (OtherObservedUserIds.Contains(userId) && GetRoomId(userId) == _lastRoomId)
                LeaveRoomTimeByUserId[userId] = _time;
        }

        private static void AddToObserved(int userId, int roomId)
        {
            OtherObservedUserIds.Add(userId);
            UpdateFor(userId, roomId);
            OnOtherObservedAdded(userId);
        }

        private static void RemoveFromObserved(int userId)
        {
            OtherObservedUserIds.Remove(userId);

            RoomIdByUserId.Remove(userId);
            LastActiveTimeByUserId.Remove(userId);
            LeaveRoomTimeByUserId.Remove(userId);

            OnOtherObservedRemoved(userId);
        }

        private static void UpdateFor(int userId, int roomId)
        {
            RoomIdByUserId[userId] = roomId;
            LastActiveTimeByUserId[userId] = _time;
            // float.MinValue means no leave has been recorded, so the leave test in IsWithoutRoom
            // cannot pass until UpdateLeaveRoomTime sets a real time.
            LeaveRoomTimeByUserId[userId] = float.MinValue;
        }

        private static void RemoveNotInRoomPlayers()
        {
            OtherObservedUserIds
                .FindAll(IsNotInRoomPlayers)
                .ForEach(RemoveFromObserved);
        }

        private static bool IsNotObserved(int userId)
        {
            var roomId = GetRoomId(userId);
            return !_lastRoomsToObserve.Contains(roomId);
        }

        private static bool IsWithoutRoom(int userId)
        {
            var lastActiveTime = CollectionsUtil.GetOrDefault(userId, LastActiveTimeByUserId);
            var leaveRoomTime = CollectionsUtil.GetOrDefault(userId, LeaveRoomTimeByUserId);

            var validTime = lastActiveTime + MaxWithoutRoom;
            var interval = EventSettings.UserPingDataInterval;

            // Example: last active at 100 s gives validTime 105. With a ping interval of 2, the
            // user is stale once _time passes 107, or at once if a leave time after 105 was
            // recorded.
            return leaveRoomTime > validTime || _time > validTime + interval;
        }

        private static bool IsNotInRoomPlayers(int userId)
        {
            var roomId = GetRoomId(userId);
            return _lastRoomId == roomId && !_lastRoomPlayers.Contains(userId);
        }

        private static int GetRoomId(int userId) => CollectionsUtil.GetOrDefault(userId, RoomIdByUserId);

        private static bool IsNotCurrentUser(int userId) => !(UsersModel.CurrentUserId == userId);
    }
}
