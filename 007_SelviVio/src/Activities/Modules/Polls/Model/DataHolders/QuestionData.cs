/*
 * Inspector-serialized question: text, answer strings, int right-answer values and a score that
 * defaults to 1.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SelviVio.Activities.Modules.Polls.Model.DataHolders
{
    [Serializable]
    public class QuestionData
    {
        [SerializeField] public string _question = string.Empty;
        [SerializeField] public List<string> _answers = new List<string>();
        [SerializeField] public List<int> _rightAnswers = new List<int>();
        [SerializeField] public float _score = 1f;
    }
}
