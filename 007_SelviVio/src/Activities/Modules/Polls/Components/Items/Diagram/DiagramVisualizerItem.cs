/*
 * Shows diagram poll results. It gathers matching session answers: one respondent per configured
 * team when _teams is set, otherwise every observed player. It counts each selected answer index
 * and turns the counts into fractions of all selections. It then renders one legend row per
 * answer, the question and the pie chart.
 */
using SelviVio.Activities.Modules.Polls.Entities;
using SelviVio.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.EnumAttributes;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using System;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Patterns.Pool;
using PrinoNo.EnumLib.Model.Interfaces;


namespace SelviVio.Activities.Modules.Polls.Components.Items.Diagram {
	public class DiagramVisualizerItem : BasePollVisualizerItem<DiagramPollActivity, DiagramPollSettingsData>, IWithEnumAttributes {
		[SerializeField, PlayerRoleEnum] private List<int> _teams = null;

		[SerializeField] protected TextProLocalizer	_textQuestion			= null;
		[SerializeField] private Transform			_transformItemsContainer= null;
		[SerializeField] private DiagramLegendItem	_itemPrefab				= null;
		[SerializeField] private DiagramItem		_diagramItem			= null;

		private readonly Pool<DiagramLegendItem> _pool	= new Pool<DiagramLegendItem>();
		private readonly List<DiagramLegendItem> _items	= new List<DiagramLegendItem>();

		protected override void UpdateView() {
			// In team mode each team role contributes at most one respondent's answers.
			var userDataCollection = (_teams != null && _teams.Count > 0)
				? GetSuitableUserDataCollectionFor(_teams)
				: GetSuitableUserDataCollection()
			;
			var percents = GetPercents(userDataCollection);
			string[] answers = Settings.Answers;
			PoolUtil.InitIfNotYet(_pool, _itemPrefab, _transformItemsContainer);
			PoolUtil.DeactivateAndClear(_items, _pool);
			// percents has one entry per element of Settings.Answers, so answers[i] stays in
			// range.
			for (int i = 0; i < percents.Count; i++) {
				var item = _pool.CreateOrActivate();
				item.Set(answers[i], i, percents[i]);
				item.transform.SetAsLastSibling();
				_items.Add(item);
			}
			_textQuestion.ChangeId(Settings.Question);
			_diagramItem.FillWith(percents);
		}

		private List<float> GetPercents(IEnumerable<UniversalSessionUserData> userDataCollection) {
			float total = 0f;
			var res = GetBlankPercents();
			foreach (var item in userDataCollection) {
				// Players who have not answered have no int array and are skipped.
				if (item.Data.IntArray == null) {
					continue;
				}
				foreach (var answerIndex in item.Data.IntArray) {
					// Indices outside the answer list are ignored rather than counted.
					if (answerIndex < 0 || answerIndex >= res.Count) {
						continue;
					}
					res[answerIndex]++;
					total++;
				}
			}
			// Fractions are of all selections, not of respondents: answers [0,1] and [0] give
			// counts 2 and 1, so 0.67 and 0.33. With no selections the zeros are returned and no
			// division happens.
			return total > 0f
				? res.ConvertAll((p) => p / total)
				: res
			;
		}

		private List<float> GetBlankPercents() {
			// One zero per configured answer.
			return new List<float>(Array.ConvertAll(Settings.Answers, (a) => 0f));
		}
	}
}
