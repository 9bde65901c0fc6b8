/*
 * Turns a text asset into keys, one per trimmed non-blank line; a null asset gives an empty list.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SelviVio.Core.Services.Content.Model.Utils
{
	public static class DependenciesUtil
	{
		public static List<string> GetKeys(TextAsset textAsset)
		{
			if (textAsset == null)
			{
				return new List<string>();
			}

			return textAsset.text
				.Split('\n')
				.Select(l => l.Trim())
				.Where(l => !string.IsNullOrEmpty(l))
				.ToList();
		}
	}
}
