/*
 * Textures-override addition whose preview update runs the base update and then passes the item's
 * override data to AddTexturesOverride.
 */
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components.Addition
{
  public class TexturesOverrideItem : BaseAdditionItem<WardrobeAssetsData.TexturesOverrideItemData>
  {
    protected override void UpdatePreviewData(AvatarVisualizationData data)
    {
      base.UpdatePreviewData(data);
      
      data.AddTexturesOverride(_data._texturesOverrideData);
    }
  }
}
