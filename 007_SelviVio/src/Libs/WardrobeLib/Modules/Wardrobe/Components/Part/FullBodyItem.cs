/*
 * Full-body part that uses the base part behaviour with no added defaults.
 */
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components.Part
{
  public class FullBodyItem : BasePartItem<WardrobeAssetsData.FullBodyItemData>{}
}
