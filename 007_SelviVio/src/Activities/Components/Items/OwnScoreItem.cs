/*
 * Shows the local player's score at _scoreIndex for this activity. It redraws on enable and
 * whenever an own-score change or a scoreboard update for this activity arrives.
 */
using System.Globalization;
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Data.Scoreboard;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using UnityEngine;

namespace SelviVio.Activities.Components.Items
{
	public class OwnScoreItem : BaseActivityComponent
    {
        [SerializeField] private BaseTextLocalizer _textScore;
        [SerializeField] private int               _scoreIndex;
        
        private void OnEnable()
        {
            UpdateView();
            
            ScoreboardModel.OnOwnScoresChanged += OwnScoresChangedHandler;
            ScoreboardModel.AddHandler(ScoreboardHandler);
        }

        private void OnDisable()
        {
            ScoreboardModel.OnOwnScoresChanged -= OwnScoresChangedHandler;
            ScoreboardModel.RemoveHandler(ScoreboardHandler);
        }
        
        // Private methods
        
        private void OwnScoresChangedHandler(int activityId, ScoreboardRowData data)
        { 
            // Events for other activities are ignored.
            if (ActivityId == activityId)
                UpdateView();
        }

        private void ScoreboardHandler(ScoreboardData data)
        {
            if (data.ActivityId == ActivityId)
                UpdateView();
        }

        private void UpdateView()
        {
            var scoreVisual = ScoreboardModel.GetOwnVisualScore(ActivityId, _scoreIndex);
            // The score is formatted with the invariant culture and passed as the localizer's id,
            // so the digits don't depend on the device locale.
            _textScore.ChangeId(scoreVisual.ToString(CultureInfo.InvariantCulture));
        }
	}
}
