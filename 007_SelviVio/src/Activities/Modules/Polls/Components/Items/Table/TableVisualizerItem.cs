/*
 * Shows the table poll leaderboard. It collects session answers: one per team role when _teams is
 * set, otherwise from every observed player. Each answer whose float array holds at least a score
 * and a time becomes a row. Rows are sorted by a combined score-then-speed key, and the first
 * NumInTable of them are shown through a pool. Rows are labelled with the role's enum name in team
 * mode, or with the player's badge name otherwise.
 */
using SelviVio.Activities.Modules.Polls.Entities;
using SelviVio.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Core.Model.Users.EnumAttributes;
using UnityEngine.UI;
using PrinoNo.EnumLib.Model.Interfaces;
using SelviVio.Core.Model.Users;
using System.Collections.Generic;
using UnityEngine;
using PrinoNo.CoreLib.Patterns.Pool;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.User;
using PrinoNo.EnumLib.Model;
using System.Linq;
using System;


namespace SelviVio.Activities.Modules.Polls.Components.Items.Table {
	public class TableVisualizerItem : BasePollVisualizerItem<TablePollActivity, TablePollSettingsData>, IWithEnumAttributes {
		[SerializeField] private Transform			_transformItemsContainer	= null;
		[SerializeField] private TableRowItem		_itemPrefab					= null;
		[SerializeField, PlayerRoleEnum] private List<int> _teams				= null;

		private readonly Pool<TableRowItem> _pool	= new Pool<TableRowItem>();
		private readonly List<TableRowItem> _items	= new List<TableRowItem>();

		protected override void UpdateView() {
			var list= GetRows((_teams != null && _teams.Count > 0)
									? GetSuitableUserDataCollectionFor(_teams)
									: GetSuitableUserDataCollection(),
				_teams
			);
			// With NumInTable 5 and only 3 rows, 3 are shown.
			int takeCount = Mathf.Min(Settings.NumInTable, list.Count);
			PoolUtil.InitIfNotYet(_pool, _itemPrefab, _transformItemsContainer);
			PoolUtil.DeactivateAndClear(_items, _pool);
			for (int i = 0; i < takeCount; i++) {
				var item = _pool.CreateOrActivate();
				item.Set(list[i]);
				item.transform.SetAsLastSibling();
				_items.Add(item);
			}
		}

		private static List<TableRowData> GetRows(IEnumerable<UniversalSessionUserData> userDataCollection,
			IReadOnlyCollection<int> teamsRoleIds = null
		) {
			var res = new List<TableRowData>();
			foreach (var userData in userDataCollection) {
				// An answer needs both a score and a time to form a row.
				if (userData.Data.FloatArray == null || userData.Data.FloatArray.Count() < 2) {
					continue;
				}
				res.Add(new TableRowData() {
					Name = GetRowName(userData.UserId, teamsRoleIds),
					Score = userData.Data.FloatArray[0],
					Time = userData.Data.FloatArray[1],
				});
			}
			res.Sort(CompareRows);
			return res;
		}

		private static string GetRowName(int userId, IReadOnlyCollection<int> teamsRoleIds) {
			// Without teams, rows are labelled by the player's badge name.
			if (teamsRoleIds == null || teamsRoleIds.Count == 0) {
				return UsersModel.GetBadge(userId).Name;
			}
			var role = UsersModel.GetPlayerRoleFrom(userId, teamsRoleIds);
			return role.HasValue
				? EnumModel.GetEnumName<PlayerRoleEnumAttribute>(role.Value)
				: string.Empty
			;
		}

		/// <summary>
		/// Each score point is worth 1000 time units, so score dominates and time breaks ties:
		/// score 3 with time 40 gives 2960, which beats score 2 with time 5 at 1995; at equal
		/// scores the faster row comes first.
		/// </summary>
		private static int CompareRows(TableRowData x, TableRowData y) {
			const float scoreSpeedMultiplier = 1000f;
			float xValue = x.Score * scoreSpeedMultiplier - x.Time;
			float yValue = y.Score * scoreSpeedMultiplier - y.Time;
			// Comparing y to x sorts in descending order, so the best row comes first.
			return yValue.CompareTo(xValue);
		}

		public class TableRowData {
			public string Name { get; set; }
			public float Score { get; set; }
			public float Time { get; set; }
		}
	}
}
