/*
 * Reads and writes flipchart results per role as shared event data on the server, and resets the
 * realtime flipchart when the stored results belong to an earlier run. Each role's results live
 * under their own data id, 1000 plus the role id, so role 3 maps to 1003. UpdateResults stamps the
 * data with the activity's current start id, and ClearResultsOfPreviousGame compares that stamp to
 * tell an old run from the current one.
 */
using SelviVio.Activities.Modules.Flipchart.Entities;
using SelviVio.Activities.Modules.Flipchart.Model.Data;
using SelviVio.Core.Model.Shared;
using SelviVio.Core.Services.Server;
using SelviVio.Core.Services.Server.Model.Enumerations;
using SelviVio.Core.Systems.Communication;
using SelviVio.Libs.SerializationLib.Model.Data.Stored.Shared;
using System;
using UnityEngine;

namespace SelviVio.Activities.Modules.Flipchart.Model
{
  public static class FlipchartResultsModel
  {
    public static void GetResults(int roleId, Action<FlipchartResultsData> onCompleted)
    {
      // A failed request reports null through the same callback, so callers must handle null.
      ServerService.RequestShared<FlipchartResultsData>(SharedModel.EventId, GetDataId(roleId), 
        onCompleted, () => onCompleted(null));
    }

    public static void UpdateResults(int roleId, int activityId, FlipchartResultsData data)
    {
      try
      {
        data.ActivityStartId = FlipchartActivity.GetActivityStartId(activityId);
        data.DataId = GetDataId(roleId);
        ServerService.UpdateShared(SharedModel.EventId, data);
      }
      catch (Exception e)
      {
        Debug.LogException(e);
      }
    }

    public static void ClearResultsOfPreviousGame(int roleId, int activityId, Action<bool> onComplete)
    {
      try
      {
        GetResults(roleId, data =>
        {
          // A reset happens only when results exist, hold at least one user card, and were saved
          // under a different start id; otherwise the callback gets false.
          if (data != null && data.IndexesOfUserCards.Count > 0 &&
              data.ActivityStartId != FlipchartActivity.GetActivityStartId(activityId))
          {
            // A blank realtime state has empty card arrays by default, so sending it clears the
            // board.
            CommunicationSystem.SendSessionActivity(new FlipChartRealtimeData
            {
              DataId = FlipChartRealtimeData.FlipChartDataId, ActivityId = activityId
            });

            onComplete?.Invoke(true);
          }
          else
          {
            onComplete?.Invoke(false);
          }
        });
      }
      catch (Exception e)
      {
        Debug.LogException(e);
        // On an exception the caller still gets an answer, which is false.
        onComplete?.Invoke(false);
      }
    }

    private static int GetDataId(int roleId) => 1000 + roleId;
  }
}
