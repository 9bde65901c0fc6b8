/*
 * Settings item that sends contest settings as server activity data.
 */
using System;
using SelviVio.Activities.Modules.Questions.Model.Data;
using SelviVio.Activities.Screens.Subviews.Activities.Items;
using SelviVio.Core.Systems.Communication;

namespace SelviVio.Activities.Modules.Questions.Components
{
  public class ContestSettingsItem : BaseScoreboardSettingsItem<ContestSettingsData>
  {
    protected override void Send(Action onSuccess)
    {
      CommunicationSystem.SendServerActivity(Data, onSuccess, null);
    }

    /// <summary>
    /// There are no contest-specific UI fields to fill.
    /// </summary>
    protected override void SetUiFromData()
    {
    }
  }
}
