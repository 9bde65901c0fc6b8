/*
 * Adds a detail addition to the avatar preview after the base update. The material's
 * detail-applying kind picks the call: a special detail, or a custom detail keyed by the preview
 * part's id. Special is checked first, and any other kind adds no detail.
 */
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Utils;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components.Addition
{
  public class DetailItem : BaseAdditionItem<WardrobeAssetsData.DetailItemData>
  {
    protected override void UpdatePreviewData(AvatarVisualizationData data)
    {
      base.UpdatePreviewData(data);

      var dataMaterial = _data._detailMaterialData;
      
      var detailApplying = dataMaterial._detailApplying;

      if (WardrobeUtil.IsSpecial(detailApplying))
      {
        data.SetSpecialDetail(detailApplying, dataMaterial);
      }
      
      else if (WardrobeUtil.IsCustom(detailApplying))
      {
        data.SetCustomDetail(PreviewPartData._id, detailApplying, dataMaterial);
      }
    }
  }
}
