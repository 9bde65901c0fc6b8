/*
 * Head part that, before the base Start, replaces an uninitialised head's main materials with two
 * defaults. The first takes head details from set 1 with HeadMain1 colouring and has skin, lips
 * and eyes colour slots. The second renders as Head and applies no detail. It uses the
 * brows-and-lashes texture override, with slots for brows, lashes and one unused colour.
 */
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Enumerations;
using PrinoNo.RenderingLib.Modules.Materials.Model.Enumerations;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components.Part
{
  public class HeadItem : BasePartItem<WardrobeAssetsData.HeadItemData>
  {
    protected override void Start()
    {
      InitHeadMaterialsIfNeed();
      
      base.Start();
    }
    
    private void InitHeadMaterialsIfNeed()
    {
      if (!_data._wasInit)
      {
        // The whole array is replaced, so any materials set earlier are discarded while _wasInit
        // is false.
        _data._meshData._mainMaterialsData = new[]
        {
          new MainMaterialData
          {
            _detailApplying = DetailApplyingKind.Head,
            _detailSets = DetailSets.Set1,
            _coloringKind = ColoringKind.HeadMain1,
            _colorsData = new[]
            {
              new ColorData{_kind = ColorApplyingKind.Skin},
              new ColorData{_kind = ColorApplyingKind.Lips},
              new ColorData{_kind = ColorApplyingKind.Eyes},
            },
          },
          new MainMaterialData
          {
            _renderKind = RenderKind.Head,
            _detailApplying = DetailApplyingKind.None,
            _texturesOverrideKind = TexturesOverrideKind.BrowsAndLashes,
            _colorsData = new[]
            {
              new ColorData{_kind = ColorApplyingKind.Brows},
              new ColorData{_kind = ColorApplyingKind.Lashes},
              new ColorData{_kind = ColorApplyingKind.None},
            },
          },
        };
      }
    }
  }
}
