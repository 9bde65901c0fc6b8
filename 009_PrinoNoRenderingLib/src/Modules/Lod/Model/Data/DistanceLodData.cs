/*
 * Holds the serializable settings read by DistanceLodGroup: subgroups, each with its own sphere
 * and one renderer set per detail level, plus shared distance bands, a static flag and position
 * and radius overrides.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace PrinoNo.RenderingLib.Modules.Lod.Model.Data
{
	[Serializable]
	public class DistanceLodData
	{
		[SerializeField] public int _editorPreviewLod;

		[SerializeField] public List<Subgroup> _subgroups = new();
		[SerializeField] public float[] _distances = Array.Empty<float>();
		/// <summary>
		/// This defaults to true, so a group does not follow its transform unless this is cleared.
		/// </summary>
		[SerializeField] public bool _isStatic = true;

		[SerializeField]
		public List<PositionRadiusOverride> _positionRadiusOverrides = new();

		[Serializable]
		public class Subgroup
		{
			[SerializeField] public string _id;

			/// <summary>
			/// Entry i is shown while the subgroup's sphere is in distance band i. Null entries are
			/// skipped.
			/// </summary>
			[SerializeField] public Renderers[] _indexedRenderers = Array.Empty<Renderers>();
			[SerializeField] public Vector3 _localPosition;
			/// <summary>
			/// Sphere radius in world units, copied into the culling group once at Start.
			/// </summary>
			[SerializeField] public float _radius;
		}

		[Serializable]
		public class Renderers
		{
			[SerializeField] public List<Renderer> _renderers = new();
		}

		[Serializable]
		public class PositionRadiusOverride
		{
			[SerializeField] public string _id;

			[SerializeField] public Vector3 _offset;

			[SerializeField] public float _radiusScale = 1;
		}
	}
}
