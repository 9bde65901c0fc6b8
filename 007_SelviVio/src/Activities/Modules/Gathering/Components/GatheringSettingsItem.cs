/*
 * Settings item for gathering: Send passes Data to the server unchanged, and SetUiFromData leaves
 * the UI untouched.
 */
using SelviVio.Activities.Modules.Gathering.Model.Data;
using SelviVio.Activities.Screens.Subviews.Activities.Items;
using SelviVio.Core.Systems.Communication;
using System;

namespace SelviVio.Activities.Modules.Gathering.Components
{
  public class GatheringSettingsItem : BaseScoreboardSettingsItem<GatheringSettingsData>
  {
    protected override void Send(Action onSuccess) => CommunicationSystem.SendServerActivity(Data, onSuccess);

    protected override void SetUiFromData()
    {
    }
  }
}
