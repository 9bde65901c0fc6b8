/*
 * A ScriptableObject asset, created from the editor menu, that stores wardrobe asset data and
 * hands it to WardrobeModule whenever HandleLoaded is invoked.
 */
using PrinoNo.AddressablesLib.Model.Data;
using UnityEngine;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data
{
    [CreateAssetMenu(fileName = "WardrobeAssets.asset", menuName = "selviVio/WardrobeAssets")]
    public class WardrobeAssetsObject : BaseContentObject
    {
        public WardrobeAssetsData _data = new WardrobeAssetsData();
        
        public override void HandleLoaded()
        {
            WardrobeModule.ChangeWardrobeAssets(_data);
        }
    }
}
