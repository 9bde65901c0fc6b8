/*
 * When enabled, asks QuestionsModel to open the contest on the next frame, unless
 * IsActivityStartIdAsInUniversalSessionUser returns true. ContestTopSubview.GoResults stores the
 * start id in the universal session.
 */
using SelviVio.Activities.Components;
using SelviVio.Activities.Modules.Questions.Model;
using SelviVio.Activities.Modules.Questions.Model.DataHolders;
using UnityEngine;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.Activities.Modules.Questions.Components
{
  public class ContestActivator : BaseActivityComponent
  {
    private void OnEnable()
    {
      if (!IsActivityStartIdAsInUniversalSessionUser())
      {
        CoroutinesUtil.CallNextFrame(this, QuestionsModel.DispatchWantActivateContest);
      }
    }
  }
}
