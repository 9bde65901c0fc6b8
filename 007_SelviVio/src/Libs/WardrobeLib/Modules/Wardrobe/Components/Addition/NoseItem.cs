/*
 * Nose addition whose preview update runs the base update and then sets each blend shape in the
 * item's data on the preview. Shapes are set in list order, using each shape's kind and value.
 */
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components.Addition
{
  public class NoseItem : BaseAdditionItem<WardrobeAssetsData.NoseItemData>
  {
    protected override void UpdatePreviewData(AvatarVisualizationData data)
    {
      base.UpdatePreviewData(data);
      
      var blendShapes = _data._blendShapesData;
      
      foreach (var shape in blendShapes)
      {
        data.SetBlendShape(shape._kind, shape._value);
      }
    }
  }
}
