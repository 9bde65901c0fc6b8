/*
 * Unity component that holds AvatarPrefabData and, on each editor validation, fills any empty
 * reference with the Animator and DistanceLodGroup found on itself or its children, and its own
 * transform.
 */
using PrinoNo.CoreLib.Patterns.DataHolder;
using PrinoNo.RenderingLib.Modules.Lod.Components;
using UnityEngine;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.DataHolders
{
	public class AvatarPrefabHolder : DataHolder<AvatarPrefabData>
	{
		#region Unity Events

		private void OnValidate()
		{
			if (_data._animator == null) _data._animator = GetComponentInChildren<Animator>();
			if (_data._distanceLodGroup == null) _data._distanceLodGroup = GetComponentInChildren<DistanceLodGroup>();
			if (_data._transform == null) _data._transform = transform;
		}

		#endregion
	}
}
