/*
 * Serializable badge settings: company category ids, a list of category colors that defaults to a
 * single yellow entry, and a flag for using the last category as "other".
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SelviVio.Core.Model.Users.Configs
{
	[Serializable]
	public class BadgesConfig
	{
		#region Serialize Public Fields
		
		[SerializeField] public List<string> _companyCategoriesIds = new();
		[SerializeField] public List<Color> _categoryColors = new() { Color.yellow };
		[SerializeField] public bool _useLastCategoryAsOther = true;
		
		#endregion Serialize Public Fields
		

		#region Public Properties

		public bool HasCompanyCategories => _companyCategoriesIds.Count > 0;
		/// <summary>
		/// Returns -1 when the list is empty, so check HasCompanyCategories before using it as an
		/// index.
		/// </summary>
		public int LastIndex => _companyCategoriesIds.Count - 1;

		#endregion Public Properties
	}
}
