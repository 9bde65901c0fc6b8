/*
 * Manages per-activity scoreboards and the current player's own row. Entities register per
 * activity id and supply score kinds, multipliers, row counts and team settings; without an
 * entity, defaults apply. Scores are stored as the visual score times a multiplier and divided
 * back on read. GetOrInitOwnScores first runs GetScoreboard, which clears the board when the
 * activity restarted, and then picks the own row: in team mode the server row owned by the
 * player's role, otherwise a locally kept row created on first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SelviVio.Activities.Model.Data.Scoreboard;
using SelviVio.Activities.Model.Enumerations;
using SelviVio.Activities.Model.Interfaces;
using SelviVio.Activities.Model.Utils;
using SelviVio.Core.Model.Activities;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.EnumAttributes;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using PrinoNo.EnumLib.Model;
using SelviVio.Core.Constants;

namespace SelviVio.Activities.Model
{
    public static class ScoreboardModel
    {
        /// <summary>
        /// Used when there is no entity, no list or no entry for a score index: visual 3 is stored
        /// as 51, and stored 51 reads back as 3.
        /// </summary>
        private const int DefaultScoreMultiplier = 17;

        // ReSharper disable once InconsistentNaming
        private static readonly Dictionary<int, ScoreboardRowData> OwnScoresByActivityId = new();
        // ReSharper disable once InconsistentNaming
        private static readonly Dictionary<int, IActivityEntityWithScoreboard> EntityByActivityId = new();

        public static event Action<int, ScoreboardRowData> OnOwnScoresChanged = (_, _) => { };

        public static void RegisterEntity(IActivityEntityWithScoreboard entity)
        {
            // A later entity with the same activity id replaces the earlier one.
            EntityByActivityId[entity.ActivityId] = entity;
        }
        public static void UnregisterEntity(int activityId)
        {
            EntityByActivityId.Remove(activityId);
        }
        public static int GetNumRowsToShow(int activityId)
        {
            // 0 when no entity is registered for the id.
            return GetEntityOrNull(activityId)?.NumRowsToShow ?? 0;
        }
        public static ScoreKind GetScoreKind(int activityId, int scoreIndex = 0)
        {
            IList<ScoreKind> kinds = GetEntityOrNull(activityId)?.ScoreKinds;
            // A missing entity, a missing list or an index past its end all fall back to
            // ScoreKind.Default.
            if (kinds == null || kinds.Count <= scoreIndex)
            {
                return ScoreKind.Default;
            }
            return kinds[scoreIndex];
        }
        public static float ConvertToVisualScore(int activityId, float score, int scoreIndex = 0)
        {
            return score / GetVisual2ScoreMultiplier(activityId, scoreIndex);
        }
        public static float GetOwnVisualScore(int activityId, int scoreIndex = 0)
        {
            // scoreIndex must be below the length of Scores, which for a locally created row is
            // NumScores (1 without an entity).
            float score = GetOrInitOwnScores(activityId).Scores[scoreIndex];
            return ConvertToVisualScore(activityId, score, scoreIndex);
        }
        public static void AddVisualScore(int activityId, int visualScoreToAdd = 1, int scoreIndex = 0)
        {
            // Round-trips through the visual scale: with multiplier 17, stored 34 reads as 2, and
            // adding 1 stores 51.
            var newScore = GetOwnVisualScore(activityId, scoreIndex) + visualScoreToAdd;
            SetVisualScore(activityId, newScore, scoreIndex);
        }
        public static void SetVisualScore(int activityId, float visualScore, int scoreIndex = 0)
        {
            ScoreboardRowData scores = GetOrInitOwnScores(activityId);
            // In team mode, when a matching server row was found, this is the very object in the
            // scoreboard's Rows, so the write changes the scoreboard itself; otherwise it changes
            // only the locally kept row.
            scores.Scores[scoreIndex] = visualScore * GetVisual2ScoreMultiplier(activityId, scoreIndex);
            OnOwnScoresChanged(activityId, scores);
        }
        public static ScoreboardData GetScoreboard(int activityId, bool resetIfNeed = true)
        {
            ScoreboardData data = ActivitiesModel.GetOrInitServer<ScoreboardData>(activityId, DataIds.ActivityScoreboard);
            // Passing false skips the restart check and leaves ActivityStartId untouched.
            if (resetIfNeed)
            {
                ResetScoreboardIfNeed(data, activityId);
            }
            return data;
        }
        public static void AddHandler(Action<ScoreboardData> handler)
        {
            ActivitiesModel.DataEvents.AddHandler(handler);
        }
        public static void RemoveHandler(Action<ScoreboardData> handler)
        {
            ActivitiesModel.DataEvents.RemoveHandler(handler);
        }
        public static bool IsOwnScores(int activityId, ScoreboardRowData scores)
        {
            // In team mode rows are owned by the role value, so every player with the same role
            // matches the same row.
            return scores.OwnerId == GetOwnId(activityId);
        }
        private static int GetOwnId(int activityId)
        {
            int? teamPlayerRole = GetTeamPlayerRole(activityId);

            return teamPlayerRole == null ? UsersModel.CurrentUserId : teamPlayerRole.Value;
        }
        private static string GetOwnName(int activityId)
        {
            int? teamPlayerRole = GetTeamPlayerRole(activityId);
            
            // In team mode the row is named after the role's enum name; otherwise the current
            // badge name is used.
            return teamPlayerRole == null ? UsersModel.CurrentBadge.Name : EnumModel.GetEnumName<PlayerRoleEnumAttribute>(teamPlayerRole.Value);
        }
        private static int GetVisual2ScoreMultiplier(int activityId, int scoreIndex)
        {
            IList<int> multipliers = GetEntityOrNull(activityId)?.Visual2ScoreMultipliers;
            if (multipliers == null || multipliers.Count <= scoreIndex)
            {
                return DefaultScoreMultiplier;
            }
            return multipliers[scoreIndex];
        }
        private static int GetNumScores(int activityId)
        {
            return GetEntityOrNull(activityId)?.NumScores ?? 1;
        }
        /// <summary>
        /// Order matters: GetScoreboard may clear the board and drop the cached row first, the team
        /// step then adopts the server row for the role, and a new zeroed row is created only when
        /// neither step left one.
        /// </summary>
        private static ScoreboardRowData GetOrInitOwnScores(int activityId)
        {
            var scoreboard = GetScoreboard(activityId);
            UpdateFromScoreboardIfUseTeams(scoreboard, activityId);

            if (!OwnScoresByActivityId.ContainsKey(activityId))
            {
                // Captures owner id and name once; later role or badge changes don't update this
                // cached row unless the team step replaces it.
                OwnScoresByActivityId[activityId] = new ScoreboardRowData
                {
                    OwnerId = GetOwnId(activityId),
                    OwnerName = GetOwnName(activityId),
                    Scores = new float[GetNumScores(activityId)]
                };
            }
            return OwnScoresByActivityId[activityId];
        }
        private static int? GetTeamPlayerRole(int activityId)
        {
            IActivityEntityWithScoreboard entity;
            // Null when no entity is registered or it doesn't use teams; GetOwnId and GetOwnName
            // then fall back to the current user.
            if (!EntityByActivityId.TryGetValue(activityId, out entity) || !entity.UseTeams)
            {
                return null;
            }

            return UsersModel.GetPlayerRoleFrom(UsersModel.CurrentUserId, entity.TeamsPlayerRoles);
        }
        private static void UpdateFromScoreboardIfUseTeams(ScoreboardData scoreboard, int activityId)
        {
            int? role = GetTeamPlayerRole(activityId);
            if (role == null)
            {
                return;
            }
            // Adopts the server row object itself; with no match the cached row stays as it was.
            ScoreboardRowData row = scoreboard.Rows.Find(r => r.OwnerId == role.Value);
            if (row != null)
            {
                OwnScoresByActivityId[activityId] = row;
            }
        }

        private static void ResetScoreboardIfNeed(ScoreboardData data, int activityId)
        {
            long startActivityId = ActivitiesUtil.GetActivityStartId(activityId);
            IActivityEntityWithScoreboard entityWithScoreboard = GetEntityOrNull(activityId);
            // Only entities flagged ToResetScoreboard are cleared, and only when the activity has
            // restarted, i.e. its start id changed.
            if (entityWithScoreboard is {ToResetScoreboard: true} && startActivityId != data.ActivityStartId)
            {
                data.Rows.Clear();
                // Dropping the cached row makes the next GetOrInitOwnScores build a new zeroed
                // row, unless the team step finds a server row.
                OwnScoresByActivityId.Remove(activityId);
            }
            // Always stored, so the next call with the same start id doesn't clear the board
            // again.
            data.ActivityStartId = startActivityId;
        }

        private static IActivityEntityWithScoreboard GetEntityOrNull(int activityId)
        {
            return EntityByActivityId.GetOrNull(activityId);
        }
    }
}
