/*
 * Contest activity that gathers its questions from a scene container and registers them with
 * QuestionsModel when it starts running.
 */
using System.Collections.Generic;
using SelviVio.Activities.Entities.Activity;
using SelviVio.Activities.Modules.Questions.Model;
using SelviVio.Activities.Modules.Questions.Model.DataHolders;
using SelviVio.Activities.Modules.Questions.Model.Data;
using UnityEngine;
using PrinoNo.CoreLib.Patterns.DataHolder;

namespace SelviVio.Activities.Modules.Questions.Entities
{
  public class ContestActivity : ActivityWithScoreboard<ContestSettingsData>
  {
    [SerializeField]
    private GameObject _questionsContainer;

    private List<QuestionData> _questions;

    /// <summary>
    /// Collected once on first use and reused after that.
    /// </summary>
    private List<QuestionData> Questions =>
      _questions ??= DataHolderUtil.GetAllFrom<QuestionData>(_questionsContainer, false, true);

    protected override void StartActivityRunning()
    {
      // Registering before the base call means the questions are available from the moment the
      // activity runs.
      QuestionsModel.RegisterContest(Questions);
      base.StartActivityRunning();
    }
  }
}
