/*
 * Declares MetaAvatarEntity, a plain class with no base type, fields or methods, so it holds no
 * state and does no work.
 */
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components.Addition;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components.Part;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.DataHolders;
using UnityEngine;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Entities
{
	public class MetaAvatarEntity
    {
    }
}
