using SelviVio.Activities.Modules.Snowballs.Model.Data;
using SelviVio.Activities.Screens.Subviews.Activities.Items;
using SelviVio.Core.Systems.Communication;
using System;

namespace SelviVio.Activities.Modules.Snowballs.Components
{
  /// <summary>
  /// Settings popup for the snowball fight: loads the stored scoreboard settings, so the admin can
  /// wake the activity, and sends them back unchanged.
  /// </summary>
  public class SnowballsSettingsItem : BaseScoreboardSettingsItem<SnowballsSettingsData>
  {
    protected override void Send(Action onSuccess) => CommunicationSystem.SendServerActivity(Data, onSuccess);

    protected override void SetUiFromData()
    {
    }
  }
}
