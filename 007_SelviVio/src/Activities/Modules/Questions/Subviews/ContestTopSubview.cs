/*
 * Runs a contest from a question list. StartWith resets the timer and score and shows question 0.
 * Each question page is built from prefabs, and each answer calls AnswerHandler with its index,
 * which scores the answer and moves on. After the last question, the subview records the start id
 * in the user's universal session, publishes the time and score to the scoreboard and shows the
 * results until Finish hides it.
 */
using System.Collections.Generic;
using System.Globalization;
using SelviVio.Activities.Components.Providers;
using SelviVio.Activities.Model;
using SelviVio.Activities.Modules.Questions.Components;
using SelviVio.Activities.Modules.Questions.Model.DataHolders;
using SelviVio.App.Screens.Common;
using SelviVio.Core.Model.Users;
using SelviVio.Core.Modules.Localization.Components.Localizers;
using SelviVio.Core.Systems.Communication;
using UnityEngine;
using UnityEngine.UI;
using PrinoNo.CoreLib.Utils.DotnetOnlyBased;
using PrinoNo.CoreLib.Utils.UnityBased;

namespace SelviVio.Activities.Modules.Questions.Subviews
{
  public class ContestTopSubview : BaseTopSubview
  {
    [SerializeField]
    private ActivityIdProvider _activityIdProvider;
    [SerializeField]
    private Transform _pageContainer;
    [SerializeField]
    private GameObject _gameObjectResult;
    [SerializeField]
    private BaseTextLocalizer _textResult;
    [SerializeField]
    private BaseTextLocalizer _textTime;
    [SerializeField]
    private Button _buttonFinish;

    private GameObject _gameObjectQuestion;
    private GameObject _gameObjectAnswersContainer;
    private List<QuestionData> _questions;
    private int _questionIndex;
    private float _totalScore;
    private float _startTime;

    public void StartWith(List<QuestionData> questions)
    {
      _startTime = Time.realtimeSinceStartup;
      _questions = questions;
      _totalScore = 0f;
      _gameObjectResult.SetActive(false);
      gameObject.SetActive(true);
      GoQuestion(0);
    }

    protected override void OnEnable()
    {
      base.OnEnable();
      _buttonFinish.onClick.AddListener(FinishHandler);
    }

    protected override void OnDisable()
    {
      base.OnDisable();
      _buttonFinish.onClick.RemoveListener(FinishHandler);
    }

    private void GoQuestion(int index)
    {
      _questionIndex = index;
      ClearPage();
      FillPage(_questions[index]);
    }

    private void ClearPage()
    {
      // Answer items are children of the answers container, so destroying the container also
      // removes them.
      GameObjectUtil.DestroyAndSetNull(ref _gameObjectQuestion);
      GameObjectUtil.DestroyAndSetNull(ref _gameObjectAnswersContainer);
    }

    private void FillPage(QuestionData question)
    {
      _gameObjectQuestion = Instantiate(question._questionPrefab, _pageContainer);
      _gameObjectAnswersContainer = Instantiate(question._answersContainerPrefab, _pageContainer);
      _gameObjectQuestion.GetComponent<ContentItem>().
        Set(question._question);
      var container = _gameObjectAnswersContainer.transform;
      for (var index = 0; index < question._answers.Count; index++)
      {
        var answer = question._answers[index];
        // The loop index becomes the answer's index, so it lines up with _rightIndex.
        Instantiate(question._answerPrefab, container).
          GetComponent<AnswerContentItem>().
          Set(answer, index, AnswerHandler);
      }
    }

    private void AnswerHandler(int answerIndex)
    {
      UpdateScore(answerIndex);
      GoNextQuestionOrResults();
    }

    private void UpdateScore(int answerIndex)
    {
      var question = _questions[_questionIndex];
      // Scores 1, 2 and 1 with the first and third answered correctly give a total of 2.
      if (question._rightIndex == answerIndex)
      {
        _totalScore += question._score;
      }
    }

    private void GoNextQuestionOrResults()
    {
      // With 3 questions, index 2 is the last one and leads to the results.
      if (_questionIndex < _questions.Count - 1)
      {
        GoQuestion(_questionIndex + 1);
      }
      else
      {
        ClearPage();
        GoResults();
      }
    }

    private void GoResults()
    {
      var time = Time.realtimeSinceStartup - _startTime;
      // Storing the start id marks this run as finished in the session that is sent.
      UsersModel.CurrentUniversalSession.Data.Long = _activityIdProvider.ActivityStartId;
      CommunicationSystem.SendSessionUser(UsersModel.CurrentUniversalSession, _activityIdProvider.ActivityId);
      
      // The elapsed time goes in under index 1 and the total score under index 0.
      ScoreboardModel.SetVisualScore(_activityIdProvider.ActivityId, time, 1);
      ScoreboardModel.SetVisualScore(_activityIdProvider.ActivityId, _totalScore, 0);
      _textResult.ChangeId(_totalScore.ToString(CultureInfo.InvariantCulture));
      _textTime.ChangeId(StringUtil.GetTimeMmSs(time));
      _gameObjectResult.SetActive(true);
    }

    private void FinishHandler()
    {
      Hide();
    }
  }
}
