/*
 * Keeps the last registered contest question list and hands it to OnWantActivateContest
 * subscribers on request.
 */
using System;
using System.Collections.Generic;
using SelviVio.Activities.Modules.Questions.Model.DataHolders;

namespace SelviVio.Activities.Modules.Questions.Model
{
  public static class QuestionsModel
  {
    public static event Action<List<QuestionData>> OnWantActivateContest = data => { };

    private static List<QuestionData> _contestQuestions;

    public static void RegisterContest(List<QuestionData> questions)
    {
      _contestQuestions = questions;
    }

    public static void DispatchWantActivateContest()
    {
      // Does nothing until RegisterContest has supplied a list.
      DispatchIfCan(_contestQuestions, OnWantActivateContest);
    }

    private static void DispatchIfCan<T>(T data, Action<T> action)
    {
      if (data != null && action != null)
      {
        action.Invoke(data);
      }
    }
  }
}
