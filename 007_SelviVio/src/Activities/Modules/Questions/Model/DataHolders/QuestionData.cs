/*
 * One contest question: prefabs for the question, the answer container and each answer, the
 * content to show, and the score awarded.
 */
using System;
using System.Collections.Generic;
using SelviVio.Activities.Modules.Questions.Model.Data;
using UnityEngine;

namespace SelviVio.Activities.Modules.Questions.Model.DataHolders
{
  [Serializable]
  public class QuestionData
  {
    [SerializeField]
    public GameObject _questionPrefab;
    [SerializeField]
    public GameObject _answersContainerPrefab;
    [SerializeField]
    public GameObject _answerPrefab;
    /// <summary>
    /// Zero-based index into _answers, compared with the index passed back by AnswerContentItem.
    /// </summary>
    [SerializeField]
    public int _rightIndex;
    [SerializeField]
    public ContentData _question = new();
    [SerializeField]
    public List<ContentData> _answers = new();
    [SerializeField]
    public float _score = 1;
  }
}
