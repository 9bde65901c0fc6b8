using SelviVio.Activities.Modules.Skirmish.Model.Data;
using SelviVio.Activities.Screens.Subviews.Activities.Items;
using SelviVio.Core.Systems.Communication;
using System;

namespace SelviVio.Activities.Modules.Skirmish.Components
{
  /// <summary>
  /// Settings popup for paintball: loads the stored shot settings, so the admin can wake the
  /// activity, and sends them back unchanged.
  /// </summary>
  public class PaintballSettingsItem : BaseScoreboardSettingsItem<PaintballSettingsData>
  {
    protected override void Send(Action onSuccess) => CommunicationSystem.SendServerActivity(Data, onSuccess);

    protected override void SetUiFromData()
    {
    }
  }
}
