/*
 * Arms part that applies the skin-only material defaults before calling the base Start.
 */
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components.Part
{
  public class ArmsItem : BasePartItem<WardrobeAssetsData.ArmsItemData>
  {
    protected override void Start()
    {
      InitSkinOnlyIfNeed();
      
      base.Start();
    }
  }
}
