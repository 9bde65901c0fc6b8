/*
 * Shows each group's figure-and-colour choice. It takes at most one answering player per role in
 * _groups and reads the first two ints of their answer as indexes into the serialized sprite and
 * colour lists. For each valid answer it builds a pooled card labelled with the role's enum name.
 */
using SelviVio.Activities.Modules.Polls.Entities;
using SelviVio.Activities.Modules.Polls.Model.Data.Settings;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Model.Users.EnumAttributes;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PrinoNo.CoreLib.Patterns.Pool;
using PrinoNo.EnumLib.Model;
using PrinoNo.EnumLib.Model.Interfaces;


namespace SelviVio.Activities.Modules.Polls.Components.Items.FigureColor {
	public class FigureColorVisualizerItem : BasePollVisualizerItem<FigureColorPollActivity, FigureColorSettingsData>, IWithEnumAttributes {
		[SerializeField] private Transform					_transformItemsContainer	= null;
		[SerializeField] private FigureColorItem			_itemPrefab					= null;
		[SerializeField, PlayerRoleEnum] private List<int>	_groups						= null;
		[SerializeField] private List<Sprite>				_sprites					= null;
		[SerializeField] private List<Color>				_colors						= null;

		private readonly Pool<FigureColorItem> _pool	= new Pool<FigureColorItem>();
		private readonly List<FigureColorItem> _items	= new List<FigureColorItem>();

		protected override void UpdateView() {
			// _groups must be assigned; unlike the diagram and table views, there is no fallback
			// to all players.
			var list = GetSuitableUserDataCollectionFor(_groups);
			PoolUtil.InitIfNotYet(_pool, _itemPrefab, _transformItemsContainer);
			PoolUtil.DeactivateAndClear(_items, _pool);
			foreach (var userData in list) {
				// An answer needs at least a sprite index and a colour index.
				if (userData.Data.IntArray == null || userData.Data.IntArray.Count() < 2) {
					continue;
				}
				int spriteIndex = userData.Data.IntArray[0];
				int colorIndex = userData.Data.IntArray[1];
				// An index outside the inspector lists skips that player instead of throwing.
				if (spriteIndex < 0 || spriteIndex >= _sprites.Count || colorIndex < 0 || colorIndex >= _colors.Count) {
					continue;
				}
				var sprite = _sprites[spriteIndex];
				var color = _colors[colorIndex];
				int? roleId = UsersModel.GetPlayerRoleFrom(userData.UserId, _groups);
				// The label is the role's enum name, or empty if no role from _groups matches.
				string teamName = roleId != null
					? EnumModel.GetEnumName<PlayerRoleEnumAttribute>(roleId.Value)
					: string.Empty
				;
				var item = _pool.CreateOrActivate();
				item.Set(sprite, color, teamName);
				_items.Add(item);
			}
		}
	}
}
