using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;
using UnityEngine;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Components
{
  /// <summary>
  /// Base for the items of the wardrobe hierarchy. Each item holds its catalogue entry and rebuilds
  /// its own preview of how the entry draws on an avatar whenever the entry changes.
  /// </summary>
  public abstract class BaseItem<T> : MonoBehaviour where T : WardrobeAssetsData.BaseItemData, new()
  {
    [SerializeField]
    public T _data = new T();

    private readonly AvatarVisualizationData _previewData = new AvatarVisualizationData();

    /// <summary>
    /// Items that set default data do it before calling this; the data then counts as set up, so
    /// the defaults are not applied again.
    /// </summary>
    protected virtual void Start()
    {
      _data._wasInit = true;
      HandleChanged();
    }

    public virtual void HandleChanged()
    {
      UpdatePreviewData(_previewData);
    }

    protected abstract void UpdatePreviewData(AvatarVisualizationData data);
  }
}
