/*
 * Shows one avatar built from customization data: each UpdateView call removes the previous
 * instance, instantiates the prefab chosen by index from the shared wardrobe assets under this
 * object, then notifies listeners, who read it through the provider interface.
 */
using System;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.DataHolders;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Interfaces;
using UnityEngine;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components
{
    public class AvatarVisualizer : MonoBehaviour, IAvatarProvider
    {
        /// <summary>
        /// Starts with an empty handler so Invoke needs no null check.
        /// </summary>
        public event Action OnAvatarChanged = () => { };

        /// <summary>
        /// Works only after UpdateView has created an avatar.
        /// </summary>
        GameObject IAvatarProvider.GameObject => Avatar.gameObject;
        Animator IAvatarProvider.Animator => Avatar._data._animator;

        private static WardrobeAssetsData WardrobeAssets => WardrobeModule.WardrobeAssets;
        private AvatarPrefabHolder Avatar { get; set; }

        public void UpdateView(AvatarCustomizationData data)
        {
            DestroyAvatarIfNeed();

            // An index outside the prefab collection throws after the old avatar was already
            // destroyed.
            var prefab = WardrobeAssets._customAvatarPrefabs[data.PrefabIndex];
            Avatar = Instantiate(prefab, transform);
            OnAvatarChanged.Invoke();
        }

        private void DestroyAvatarIfNeed()
        {
            if (Avatar != null)
            {
                GameObjectUtil.Destroy(Avatar.gameObject);
            }
        }
    }
}
