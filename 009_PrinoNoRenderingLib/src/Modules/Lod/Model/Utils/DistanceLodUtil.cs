using PrinoNo.RenderingLib.Modules.Lod.Model.Data;

namespace PrinoNo.RenderingLib.Modules.Lod.Model.Utils
{
	public static class DistanceLodUtil
	{
		/// <summary>
		/// Moves each subgroup named by an override by its offset and scales its radius; overrides
		/// whose id names no subgroup change nothing.
		/// </summary>
		public static void ApplyOverrides(DistanceLodData data)
		{
			foreach (var positionRadiusOverride in data._positionRadiusOverrides)
			{
				foreach (var subgroup in data._subgroups)
				{
					if (subgroup._id != positionRadiusOverride._id) continue;

					subgroup._localPosition += positionRadiusOverride._offset;
					subgroup._radius *= positionRadiusOverride._radiusScale;
				}
			}
		}
	}
}
