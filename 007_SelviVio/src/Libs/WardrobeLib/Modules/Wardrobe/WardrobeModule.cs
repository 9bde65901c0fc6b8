/*
 * Holds the current wardrobe asset set and relays requests to enter or leave wardrobe mode to
 * static event subscribers; leaving also passes along the resulting AvatarCustomizationData.
 */
using SelviVio.Libs.WardrobeLib.Modules.Wardrobe.Model.Data;
using System;
using PrinoNo.AssFramework.Core.Modules;

namespace SelviVio.Libs.WardrobeLib.Modules.Wardrobe {
  public class WardrobeModule : BaseMonoModule<WardrobeModule> {
    #region Propiedades públicas
    /// <summary>
    /// Events start with an empty delegate, so raising them without subscribers does not throw.
    /// </summary>
    public static event Action OnEnterWardrobeMode = delegate { };
    public static event Action<AvatarCustomizationData> OnExitWardrobeMode = delegate { };

    public static WardrobeAssetsData WardrobeAssets { get; private set; }
    #endregion

    #region Operaciones públicas
    public static void ChangeWardrobeAssets(WardrobeAssetsData data) {
      WardrobeAssets = data;
    }

    public static void EnterWardrobeMode() {
      OnEnterWardrobeMode();
    }
    
    public static void ExitWardrobeMode(AvatarCustomizationData data) {
      OnExitWardrobeMode(data);
    }
    #endregion
  }
}
