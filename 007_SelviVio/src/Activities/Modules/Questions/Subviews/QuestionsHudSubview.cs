/*
 * While enabled, connects QuestionsModel.OnWantActivateContest to the contest subview's StartWith,
 * so contest requests open that panel.
 */
using SelviVio.Activities.Modules.Questions.Model;
using SelviVio.Activities.Modules.Questions.Model.DataHolders;
using SelviVio.App.Screens.Common;
using UnityEngine;

namespace SelviVio.Activities.Modules.Questions.Subviews
{
  public class QuestionsHudSubview : BaseHudSubview
  {
    [SerializeField]
    private ContestTopSubview _contestSubview;
    
    protected override void OnEnable()
    {
      base.OnEnable();
      QuestionsModel.OnWantActivateContest += _contestSubview.StartWith;
    }

    protected override void OnDisable()
    {
      base.OnDisable();
      QuestionsModel.OnWantActivateContest -= _contestSubview.StartWith;
    }
  }
}
