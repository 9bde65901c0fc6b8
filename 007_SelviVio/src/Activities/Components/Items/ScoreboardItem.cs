/*
 * Shows this activity's scoreboard as pooled row items. Each refresh happens on enable and on
 * scoreboard updates for this activity. It returns all rows to the pool, then creates one row per
 * data row up to the activity's row limit. The whole view is hidden when there are no rows.
 */
using System.Collections.Generic;
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Data.Scoreboard;
using UnityEngine;
using PrinoNo.CoreLib.Patterns.Pool;

namespace SelviVio.Activities.Components.Items
{
	public class ScoreboardItem : BaseActivityComponent
	{
		[SerializeField] private GameObject		_gameObjectView;
		[SerializeField] private Transform		_transformItemsContainer;
		[SerializeField] private ScoreboardRowItem _rowPrefab;
		
		private readonly Pool<ScoreboardRowItem> _pool = new();
		private readonly List<ScoreboardRowItem> _items = new();

		private void Awake()
		{
			_pool.Init(_rowPrefab, _transformItemsContainer);
		}

		private void OnEnable()
        {
            UpdateView();
            AddHandlers();
        }

        private void OnDisable()
        {
            RemoveHandlers();
        }
        
        // Private methods
        
        private void AddHandlers()
        {
            ScoreboardModel.AddHandler(ScoreboardHandler);
        }

        private void RemoveHandlers()
        {
            ScoreboardModel.RemoveHandler(ScoreboardHandler);
        }

        private void ScoreboardHandler(ScoreboardData data)
        {
            if (data.ActivityId == ActivityId)
                UpdateView();
        }

        private void UpdateView()
        {
            // Clearing first means rows are rebuilt from scratch on each refresh rather than
            // updated in place.
            PoolUtil.DeactivateAndClear(_items, _pool);

            var scoreboardData = ScoreboardModel.GetScoreboard(ActivityId, true);
            var numRowsToShow = ScoreboardModel.GetNumRowsToShow(ActivityId);
            var dataRows = scoreboardData.Rows;
            // For example, 12 data rows with a limit of 10 show 10, and 3 rows with a limit of 10
            // show 3.
            var numRows = Mathf.Min(dataRows.Count, numRowsToShow);
            
            for (var i = 0; i < numRows; i++)
            {
                var rowData = dataRows[i];
                var uiRow = _pool.CreateOrActivate();
                uiRow.Set(rowData, ActivityId);
                // Moving each row to the end keeps sibling order equal to data order, even for
                // reused rows.
                uiRow.transform.SetAsLastSibling();
                _items.Add(uiRow);
            }
            
            var hasRows = numRows > 0;
            _gameObjectView.SetActive(hasRows);
        }
    }
}
