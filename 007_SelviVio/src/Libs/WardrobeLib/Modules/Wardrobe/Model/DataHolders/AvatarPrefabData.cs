using System;
using PrinoNo.RenderingLib.Modules.Lod.Components;
using UnityEngine;
using UnityEngine.AddressableAssets;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.DataHolders
{
	/// <summary>
	/// One avatar prefab of the wardrobe: its parts to drive, the wardrobe category it is listed
	/// under, the player role it needs and its preview picture.
	/// </summary>
	[Serializable]
	public class AvatarPrefabData
	{
		public Animator _animator;
		public DistanceLodGroup _distanceLodGroup;
		public Transform _transform;
		public int _category;
		public int _playerRoleId;
		public AssetReferenceSprite _spriteReference;
	}
}
