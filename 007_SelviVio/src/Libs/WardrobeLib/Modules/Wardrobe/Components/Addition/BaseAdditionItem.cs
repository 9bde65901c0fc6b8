using System.Linq;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components.Addition
{
  /// <summary>
  /// Base for items that are added onto a part (details, eyes, lips, nose, textures). Their preview
  /// shows the preview part with only this addition on it.
  /// </summary>
  public abstract class BaseAdditionItem<T> : BaseItem<T> where T : WardrobeAssetsData.BaseItemData, new()
  {
    /// <summary>
    /// The first head of the catalogue, since most additions sit on the face; an empty head while
    /// the catalogue has none.
    /// </summary>
    protected static WardrobeAssetsData.BasePartItemData PreviewPartData =>
      WardrobeModule.WardrobeAssets?._heads.FirstOrDefault() ?? new WardrobeAssetsData.HeadItemData();

    protected override void UpdatePreviewData(AvatarVisualizationData data)
    {
      data.Clear();
      data.AddPart(PreviewPartData, Enumerable.Empty<DetailMaterialData>());
    }
  }
}
