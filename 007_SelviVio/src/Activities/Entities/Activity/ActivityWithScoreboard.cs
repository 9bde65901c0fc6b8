/*
 * Extends a settings-driven activity with a scoreboard kept in ScoreboardModel. The entity
 * registers with the model on Awake, unregisters on destroy, and asks the server for scoreboard
 * data alongside the settings. While running it listens for the local player's score changes. For
 * a positive total it updates or inserts the player's row, sorts the rows, trims them to the saved
 * row count and sends the whole scoreboard to the server. The finish message can be formatted with
 * the player's visual score.
 */
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Data.Scoreboard;
using SelviVio.Activities.Model.Enumerations;
using SelviVio.Activities.Model.Interfaces;
using SelviVio.Core.Model.Users.EnumAttributes;
using SelviVio.Core.Systems.Communication;
using System;
using System.Collections.Generic;
using UnityEngine;
using SelviVio.Core.Constants;

namespace SelviVio.Activities.Entities.Activity
{
    public abstract class ActivityWithScoreboard<T> : ActivityWithSettings<T>, IActivityEntityWithScoreboard where T : BaseScoreboardSettingsData, new()
    {
        [SerializeField] private bool _useScoreInFinishMessage = true;
        [SerializeField] private int _numScores = 1;
        [SerializeField] private int _numRows = 5;
        [SerializeField] private List<ScoreKind> _scoreKinds = new List<ScoreKind> { ScoreKind.Default };
        [SerializeField] private List<int> _visual2ScoreMultipliers = new List<int> { 17 };
        [Tooltip("If not empty, we use teams instead users")]
        [SerializeField, PlayerRoleEnum] private List<int> _teamsPlayerRoles = new List<int>();
        [SerializeField] private bool _toResetStoryboard = true;
        [SerializeField] private int _scoreIndexInFinishMessage;

        private bool _ownScoreHandlerAdded;

        public bool UseTeams => _teamsPlayerRoles.Count > 0;

        public int NumScores => _numScores;
        public int NumRowsToShow => _numRows;
        /// <summary>
        /// With teams there is one saved row per listed team role, whatever _numRows says; for
        /// example, three roles save three rows even when _numRows is 5.
        /// </summary>
        private int NumRowsToSave => UseTeams ? _teamsPlayerRoles.Count : _numRows;

        public IList<ScoreKind> ScoreKinds => _scoreKinds;
        public IList<int> Visual2ScoreMultipliers => _visual2ScoreMultipliers;
        public IEnumerable<int> TeamsPlayerRoles => _teamsPlayerRoles;

        public bool ToResetScoreboard => _toResetStoryboard;

        /// <summary>
        /// Evaluated on each access, so the finish message shows the score that is current when the
        /// run ends.
        /// </summary>
        protected override object[] FinishForFormat => GetFinishForFormat();

        /// <summary>
        /// Replaces the ids listed by ActivityWithSettings rather than appending to them.
        /// </summary>
        protected override List<int> ActivityServerDataIds { get; } = new List<int> { 0, 1, 2 };

        #region MonoBehaviour

        protected override void Awake()
        {
            base.Awake();
            ScoreboardModel.RegisterEntity(this);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            ScoreboardModel.UnregisterEntity(ActivityId);
        }

        #endregion

        #region BaseActivity

        protected override void StartActivityRunning()
        {
            base.StartActivityRunning();
            // The flag stops a repeated start from subscribing the handler twice.
            AddOwnScoreHandlerIfNotYet();
        }

        protected override void FinishActivityRunning()
        {
            base.FinishActivityRunning();
            RemoveOwnScoreHandlerIfNeed();
        }

        protected override void RequestActivityDataFromServer()
        {
            base.RequestActivityDataFromServer();
            CommunicationSystem.RequestActivityUntilSuccess<ScoreboardData>(ActivityId, DataIds.ActivityScoreboard, 5f);
        }

        #endregion

        #region Private

        private object[] GetFinishForFormat()
        {
            if (!_useScoreInFinishMessage)
            {
                // Falls back to the base format arguments, an empty array unless a class overrides
                // it.
                return base.FinishForFormat;
            }
            // Only one score is formatted, picked by _scoreIndexInFinishMessage among the player's
            // visual scores.
            return new object[] { ScoreboardModel.GetOwnVisualScore(ActivityId, _scoreIndexInFinishMessage) };
        }

        private void AddOwnScoreHandlerIfNotYet()
        {
            if (!_ownScoreHandlerAdded)
            {
                ScoreboardModel.OnOwnScoresChanged += OwnScoresChangedHandler;
                _ownScoreHandlerAdded = true;
            }
        }

        private void RemoveOwnScoreHandlerIfNeed()
        {
            if (_ownScoreHandlerAdded)
            {
                ScoreboardModel.OnOwnScoresChanged -= OwnScoresChangedHandler;
                _ownScoreHandlerAdded = false;
            }
        }

        private void OwnScoresChangedHandler(int activityId, ScoreboardRowData scores)
        {
            // Scores for other activities, and totals of zero or below, leave the scoreboard
            // untouched.
            if (ActivityId == activityId && scores.TotalScore > 0f)
            {
                ModifyScoreboardIfNeed(scores);
            }
        }

        private void ModifyScoreboardIfNeed(ScoreboardRowData scores)
        {
            ScoreboardData scoreboard = ScoreboardModel.GetScoreboard(ActivityId, true);
            List<ScoreboardRowData> rows = scoreboard.Rows;

            // The || short-circuits: when the player already has a row it is updated in place, and
            // no second row is added.
            if (UpdateInScoreboardIfNeed(rows, scores) ||
                AddToScoreboardIfNeed(rows, scores))
            {
                // Sorting, trimming and sending happen only when a row changed or was added;
                // otherwise nothing is sent.
                SortByScore(rows);
                TruncateIfNeed(rows);
                CommunicationSystem.SendServerActivity(scoreboard, null, null);
            }
        }

        private bool AddToScoreboardIfNeed(List<ScoreboardRowData> rows, ScoreboardRowData scores)
        {
            float ownTotalScore = scores.TotalScore;

            // A new row is accepted if it beats some existing total or the board still has room.
            // Example: with totals 10, 8 and 5 and three rows saved, a total of 6 is added and a
            // total of 4 is not.
            if (rows.Exists(r => r.TotalScore < ownTotalScore) || rows.Count < NumRowsToSave)
            {
                rows.Add(scores);
                return true;
            }
            return false;
        }

        private void TruncateIfNeed(List<ScoreboardRowData> rows)
        {
            if (rows.Count > NumRowsToSave)
            {
                // Keeps the first NumRowsToSave rows in sorted order. With six rows and five
                // saved, RemoveRange(5, 1) drops the last row, so which row goes depends on
                // ScoreboardRowData.Comparison.
                rows.RemoveRange(NumRowsToSave, rows.Count - NumRowsToSave);
            }
        }

        private static bool UpdateInScoreboardIfNeed(List<ScoreboardRowData> rows, ScoreboardRowData ownScore)
        {
            // Rows are matched by OwnerId. A match returns true even when the new scores equal the
            // old ones, so the board is still sorted and resent.
            ScoreboardRowData row = rows.Find(r => r.OwnerId == ownScore.OwnerId);

            if (row != null)
            {
                row.Scores = ownScore.Scores;
                return true;
            }
            return false;
        }

        private static void SortByScore(List<ScoreboardRowData> rows)
        {
            rows.Sort(ScoreboardRowData.Comparison);
        }

        #endregion
    }
}
