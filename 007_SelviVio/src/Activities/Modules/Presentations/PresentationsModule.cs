/*
 * Holds static, per-activity state for loaded presentations: the player role needed to control
 * each one, its slides, and the loaded ids in load order. HandlePresentationLoaded and
 * HandlePresentationFinished add and remove entries and raise OnPresentationStateUpdated, and the
 * queries read the same three collections. StartPresentationControl raises
 * OnStartPresentationControl with an id the current player may control.
 */
using System;
using System.Collections.Generic;
using SelviVio.Activities.Model;
using SelviVio.Activities.Model.Data;
using SelviVio.Core.Model.Activities;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Modules.Localization;
using UnityEngine;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;

namespace SelviVio.Activities.Modules.Presentations
{
  public class PresentationsModule : BaseActivitiesModule<PresentationsModule>
  {
    /// <summary>
    /// Both events start with an empty handler, so raising them with no subscribers does nothing.
    /// </summary>
    public static event Action OnPresentationStateUpdated = () => { };
    public static event Action<int> OnStartPresentationControl = activityId => { };

    private static readonly Dictionary<int, int> PlayerRoleForControlByActivityId = new();
    private static readonly Dictionary<int, string[]> SlidesByActivityId = new();
    private static readonly List<int> LoadedPresentationIds = new List<int>();
    
    /// <summary>
    /// True when a loaded presentation has a control role id above zero. The ContainsKey check
    /// stops the lookup from throwing when an id is in the list but missing from the dictionary.
    /// </summary>
    public static bool HasCanAskPresentation()
    {
      return LoadedPresentationIds.Exists(id =>
        PlayerRoleForControlByActivityId.ContainsKey(id) &&
        PlayerRoleForControlByActivityId[id] > 0);
    }

    public static bool HasCanControlPresentation()
    {
      return GetCanControlPresentationIndex() >= 0;
    }

    public static string[] GetSlidesOrNull(int activityId)
    {
      return CollectionsUtil.GetOrNull(activityId, SlidesByActivityId);
    }

    public static bool IsLoaded(int activityId)
    {
      return SlidesByActivityId.ContainsKey(activityId);
    }

    public static void HandlePresentationLoaded(int activityId, int playerRoleForControl, string[] slides)
    {
      // Loading the same id twice overwrites the dictionary entries but adds the id to the list a
      // second time. The Remove in HandlePresentationFinished takes out only one occurrence.
      PlayerRoleForControlByActivityId[activityId] = playerRoleForControl;
      SlidesByActivityId[activityId] = slides;
      LoadedPresentationIds.Add(activityId);
      OnPresentationStateUpdated?.Invoke();
    }

    public static void HandlePresentationFinished(int activityId)
    {
      PlayerRoleForControlByActivityId.Remove(activityId);
      SlidesByActivityId.Remove(activityId);
      LoadedPresentationIds.Remove(activityId);
      OnPresentationStateUpdated?.Invoke();
    }

    private static int GetCanControlPresentationIndex()
    {
      return LoadedPresentationIds.FindIndex(CanControlPresentation);
    }

    public static void StartPresentationControl()
    {
      // FindIndex returns the first match in load order, or -1 when the current player holds none
      // of the control roles. In that case no event is raised.
      var index = GetCanControlPresentationIndex();
      if (index >= 0)
      {
        OnStartPresentationControl?.Invoke(LoadedPresentationIds[index]);
      }
    }

    private static bool CanControlPresentation(int id)
    {
      return
        PlayerRoleForControlByActivityId.ContainsKey(id) &&
        UsersModel.HasCurrentPlayerRole(PlayerRoleForControlByActivityId[id]);
    }
  }
}
