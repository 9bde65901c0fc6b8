/*
 * Fills one scoreboard row with the owner's name, an own-row marker and its formatted scores.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Data.Scoreboard;
using SelviVio.Activities.Model.Enumerations;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using UnityEngine;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.Activities.Components.Items
{
	public class ScoreboardRowItem : MonoBehaviour
	{
		[SerializeField] private BaseTextLocalizer				_textName;
		[SerializeField] private List<BaseTextLocalizer>		_textScores = new();
		
		[SerializeField] private GameObject						_gameObjectIsOwnContainer;

		public void Set(ScoreboardRowData data, int activityId)
		{
			_textName.ChangeId(data.OwnerName);
			_gameObjectIsOwnContainer.SetActive(ScoreboardModel.IsOwnScores(activityId, data));

			SetScores(data.Scores, activityId);
		}
		
		// Private methods

		private void SetScores(IReadOnlyList<float> dataScores, int activityId)
		{
			// Only as many scores as there are text fields are shown; extra scores or extra fields
			// are left untouched.
			var numScores = Mathf.Min(dataScores.Count, _textScores.Count);

			for (var i = 0; i < numScores; i++)
			{
				var scoreData = dataScores[i];
				// The raw score is converted per column index, so each column can scale
				// differently.
				var scoreVisual = ScoreboardModel.ConvertToVisualScore(activityId, scoreData, i);
				
				// Each column's kind picks the format: a plain invariant number or minutes and
				// seconds. Any other kind throws.
				switch (ScoreboardModel.GetScoreKind(activityId, i))
				{
					case ScoreKind.Default:
						_textScores[i].ChangeId(scoreVisual.ToString(CultureInfo.InvariantCulture));
						break;

					case ScoreKind.Time:
						_textScores[i].ChangeId(StringUtil.GetTimeMmSs(scoreVisual));
						break;
					
					default:
						throw new ArgumentOutOfRangeException();
				}
			}
		}
	}
}
