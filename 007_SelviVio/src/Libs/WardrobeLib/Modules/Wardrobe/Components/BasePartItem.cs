/*
 * Base for wardrobe body parts that carry detail items. HandleChanged runs the base handling, then
 * resizes the detail list to one slot per main material and stores each slot's detail id as a
 * default. Each preview update clears the data, then adds the part with the materials of the
 * non-null details. Subclasses may call InitSkinOnlyIfNeed to give the first main material skin
 * defaults.
 */
using System.Linq;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components.Addition;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Enumerations;
using UnityEngine;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components
{
  public abstract class BasePartItem<T> : BaseItem<T> where T : WardrobeAssetsData.BasePartItemData, new()
  {
    [SerializeField]
    public DetailItem[] _detailItems = System.Array.Empty<DetailItem>();

    public override void HandleChanged()
    {
      base.HandleChanged();
      UpdateDetailIds();
    }

    protected override void UpdatePreviewData(AvatarVisualizationData data)
    {
      data.Clear();

      data.AddPart(_data, _detailItems.Where(d => d != null).Select(d => d._data._detailMaterialData));
    }

    protected void InitSkinOnlyIfNeed()
    {
      // Needs at least one main material with three colour slots, otherwise the indexing below
      // throws.
      if (!_data._wasInit)
      {
        _data._meshData._mainMaterialsData[0]._detailApplying = DetailApplyingKind.Skin;
        _data._meshData._mainMaterialsData[0]._detailSets = DetailSets.Set1;
        _data._meshData._mainMaterialsData[0]._colorsData[0]._kind = ColorApplyingKind.Skin;
        _data._meshData._mainMaterialsData[0]._colorsData[1]._kind = ColorApplyingKind.None;
        _data._meshData._mainMaterialsData[0]._colorsData[2]._kind = ColorApplyingKind.None;
      }
    }

    private void UpdateDetailIds()
    {
      var details = _detailItems;
      var size = _data._meshData._mainMaterialsData.Length;
      
      var ids = new int[size];
      var liveDetails = new DetailItem[size];

      for (var i = 0; i < size; i++)
      {
        // Missing slots become null with id 0, and details past the material count are dropped;
        // for example, 3 materials and 2 details give ids [a, b, 0].
        var detail = details.Length > i ? details[i] : null;
        
        liveDetails[i] = detail;
        ids[i] = detail == null ? 0 : detail._data._id;
      }

      _detailItems = liveDetails;
      _data._defaultDetailIds = ids;
    }
  }
}
