/*
 * Gathers wardrobe asset data from a scene object and exposes it through IWardrobeAssetsProvider.
 * The serialized prefab list and a hidden WardrobeAssetsData instance live on the same component.
 * UpdateCharacterAssets copies the prefabs into that data and rebuilds each category list from
 * item components on this object and its children. WardrobeAssets then returns that same data
 * instance, which stays as last rebuilt until UpdateCharacterAssets runs again.
 */
using System.Collections.Generic;
using System.Linq;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components.Addition;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components.Part;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.DataHolders;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Interfaces;
using UnityEngine;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Entities
{
	public class MetaWardrobeAssetsEntity : MonoBehaviour, IMetaWardrobeAssets, IWardrobeAssetsProvider
    {
        [SerializeField]
        public List<AvatarPrefabHolder> _avatarPrefabs = new List<AvatarPrefabHolder>();
        /// <summary>
        /// Hidden in the Inspector but still serialized, so the snapshot built by
        /// UpdateCharacterAssets is saved with the object; WardrobeAssets returns this exact
        /// instance.
        /// </summary>
        [SerializeField, HideInInspector]
        public WardrobeAssetsData _data = new WardrobeAssetsData();


        WardrobeAssetsData IWardrobeAssetsProvider.WardrobeAssets => _data;
        
        Transform IMetaWardrobeAssets.Transform => transform;
        
        /// <summary>
        /// Replaces every collection in _data instead of merging, so items removed from the
        /// hierarchy drop out of the data; run it after the children change and before reading
        /// WardrobeAssets.
        /// </summary>
        void IMetaWardrobeAssets.UpdateCharacterAssets()
        {
            // ToArray copies the list, so later edits to _avatarPrefabs do not reach _data until
            // this method runs again.
            _data._avatarPrefabs = _avatarPrefabs.ToArray();
            
            // GetComponentsInChildren also searches this object itself and, with no argument,
            // skips inactive objects; each list keeps the search order and holds every item's
            // _data.
            _data._clothes = GetComponentsInChildren<ClothesItem>().Select(i => i._data).ToList();
            _data._haircuts = GetComponentsInChildren<HaircutItem>().Select(i => i._data).ToList();
            _data._details = GetComponentsInChildren<DetailItem>().Select(i => i._data).ToList();
            _data._eyes = GetComponentsInChildren<EyesItem>().Select(i => i._data).ToList();
            // Brows and lashes come from TexturesOverrideItem components rather than a dedicated
            // item type.
            _data._browsLashes = GetComponentsInChildren<TexturesOverrideItem>().Select(i => i._data).ToList();
            _data._noses = GetComponentsInChildren<NoseItem>().Select(i => i._data).ToList();
            _data._lips = GetComponentsInChildren<LipsItem>().Select(i => i._data).ToList();
            _data._heads = GetComponentsInChildren<HeadItem>().Select(i => i._data).ToList();
            _data._arms = GetComponentsInChildren<ArmsItem>().Select(i => i._data).ToList();
            _data._torsos = GetComponentsInChildren<TorsoItem>().Select(i => i._data).ToList();
            _data._legs = GetComponentsInChildren<LegsItem>().Select(i => i._data).ToList();
            _data._fullBodies = GetComponentsInChildren<FullBodyItem>().Select(i => i._data).ToList();
        }
    }
}
