/*
 * A content asset that, once loaded, adds its TSV text asset to LocalizationModule; loading the
 * same asset again adds nothing.
 */
using PrinoNo.AddressablesLib.Model.Data;
using SelviVio.Core.Modules.Localization;
using UnityEngine;


namespace SelviVio.Core.Modules.Localization.Model.Data
{
    [CreateAssetMenu(fileName = "68XX2_Localization.asset", menuName = "selviVio/Localization", order = 0)]
    public class LocalizationObject : BaseContentObject
    {
        [SerializeField]
        TextAsset _textAsset;
        
        public override void HandleLoaded() => LocalizationModule.AddLocalization(_textAsset);
    }
}
