using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components.Part
{
  /// <summary>
  /// Legs part that applies the skin-only material defaults before calling the base Start.
  /// </summary>
  public class LegsItem : BasePartItem<WardrobeAssetsData.LegsItemData>
  {
    protected override void Start()
    {
      InitSkinOnlyIfNeed();
      
      base.Start();
    }
  }
}
