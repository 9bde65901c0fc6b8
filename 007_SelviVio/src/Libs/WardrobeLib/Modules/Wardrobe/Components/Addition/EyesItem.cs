/*
 * Eyes addition whose preview update runs the base update and then applies the item's colour data
 * as the special colour.
 */
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components.Addition
{
  public class EyesItem : BaseAdditionItem<WardrobeAssetsData.EyesItemData>
  {
    protected override void UpdatePreviewData(AvatarVisualizationData data)
    {
      base.UpdatePreviewData(data);
      
      data.SetSpecialColor(_data._colorData);
    }
  }
}
